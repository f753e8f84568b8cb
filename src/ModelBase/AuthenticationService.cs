/*
 * Checks a user name and password against the Users table of the open company file and returns
 * the user with the roles of its UsersRole rows. Passwords are stored as the program writes them
 * (Users window, password change) and compared as they are.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Business.Entities.Entities;
using Dapper;
using InventoryPlus;

namespace ModelBase.Bases
{
    public class User
    {
        public long Id { get; set; }
        public string Username { get; set; }
        public string Email { get; set; }
        public string LocalCulture { get; set; }
        public string[] Roles { get; set; }
    }

    public interface IAuthenticationService
    {
        User AuthenticateUser(string userName, string clearTextPassword);
        void ResetUsers();
    }

    public class AuthenticationService : IAuthenticationService
    {
        private List<Users> _users;

        /// <summary>
        /// Throws UnauthorizedAccessException when no user that is not deleted has this name
        /// (any case) and password.
        /// </summary>
        public User AuthenticateUser(string userName, string clearTextPassword)
        {
            if (_users == null)
                _users = DBHelper.Instance.DbConnection.GetList<Users>(new { IsDeleted = false }).ToList();
            Users user = _users.FirstOrDefault(s => string.Equals(s.Username, (userName ?? "").Trim(), StringComparison.OrdinalIgnoreCase) && s.Password == clearTextPassword);
            if (user == null)
                throw new UnauthorizedAccessException("Access denied. Please provide some valid credentials.");
            return new User
            {
                Id = user.Id,
                Username = user.Username,
                Email = user.Email,
                LocalCulture = user.LocalCulture,
                Roles = DBHelper.Instance.DbConnection.GetList<UsersRole>(new { UsersId = user.Id }).Select(s => s.Role).ToArray()
            };
        }

        public void ResetUsers()
        {
            _users = null;
        }
    }
}
