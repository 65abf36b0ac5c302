/*
 * Domain role pairing a role id with its display name.
 */
namespace QuabeVan.Domain
{
    public class UserRole
    {
        public int RoleId { get; set; }

        public string RoleName { get; set; }
    }
}
