using Dapper;

namespace Business.Entities.Entities
{
    /// <summary>
    /// A right of a user, table UsersRole; Role is a Utility.AccessRights member name.
    /// DisplayName and IsSelected serve the role list of the users window.
    /// </summary>
    public class UsersRole
    {
        public long Id { get; set; }
        public long UsersId { get; set; }
        public string Role { get; set; }

        [NotMapped]
        public string DisplayName { get; set; }
        [NotMapped]
        public bool IsSelected { get; set; }
    }
}
