/*
 * The signed-in user of the program: a principal installed on the threads at start, whose identity
 * is replaced at sign-in (CustomIdentity) and sign-out (AnonymousIdentity). Roles are the names of
 * Utility.AccessRights members.
 */
using System;
using System.Linq;
using System.Security.Principal;

namespace ModelBase.Bases
{
    public class CustomIdentity : IIdentity
    {
        public CustomIdentity(long id, string name, string email, DateTime loginTime, string[] roles)
        {
            Id = id;
            Name = name;
            Email = email;
            LoginTime = loginTime;
            Roles = roles;
        }

        public long Id { get; private set; }
        public string Name { get; private set; }
        public string Email { get; private set; }
        public DateTime LoginTime { get; private set; }
        public string[] Roles { get; private set; }

        public string AuthenticationType { get { return "Custom authentication"; } }

        /// <summary>
        /// Authenticated exactly when Name has text, so an AnonymousIdentity, whose name is empty,
        /// reports false.
        /// </summary>
        public bool IsAuthenticated { get { return !string.IsNullOrEmpty(Name); } }
    }

    public class AnonymousIdentity : CustomIdentity
    {
        /// <summary>
        /// Stands for nobody signed in: id 0, empty name and email, no roles, and the login time
        /// taken when it is built.
        /// </summary>
        public AnonymousIdentity()
            : base(0, string.Empty, string.Empty, DateTime.Now, new string[] { })
        {
        }
    }

    public class CustomPrincipal : IPrincipal
    {
        private CustomIdentity _identity;

        public CustomIdentity Identity
        {
            // Never returns null: while no identity is set, or after null is assigned, each read
            // builds a fresh AnonymousIdentity, so IsInRole is false for every role.
            get { return _identity ?? new AnonymousIdentity(); }
            set { _identity = value; }
        }

        IIdentity IPrincipal.Identity
        {
            get { return this.Identity; }
        }

        public bool IsInRole(string role)
        {
            // Exact, case-sensitive match of the role name against the current identity's Roles.
            return Identity.Roles.Contains(role);
        }
    }
}
