using System;
using System.Collections.Generic;
using Dapper;

namespace Business.Entities.Entities
{
    /// <summary>
    /// A user of table Users; the password is kept as typed. Roles holds the user's UsersRole rows.
    /// </summary>
    public class Users
    {
        public long Id { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public string LocalCulture { get; set; }
        public long? modifiedBy { get; set; }
        public DateTime? modifiedOn { get; set; }
        public bool IsDeleted { get; set; }

        [NotMapped]
        public List<UsersRole> Roles { get; set; }
    }
}
