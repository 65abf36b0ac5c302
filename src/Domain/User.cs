/*
 * Domain user whose constructor fills the text fields with empty strings and RoleId with 0, so
 * display code sees no nulls there. Password, ResetToken and Enabled still start null.
 */
namespace QuabeVan.Domain
{
    public class User
    {
        public User()
        {
            Username = string.Empty;
            FirstName = string.Empty;
            LastName = string.Empty;
            RoleName = string.Empty;
            RoleId = 0;
            Email = string.Empty;
            Mobile = string.Empty;
        }

        public string Username { get; set; }

        /// <summary>
        /// Plain text input that UserAdapter hashes before storing.
        /// </summary>
        public string Password { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public int? RoleId { get; set; }

        public string RoleName { get; set; }

        public string Email { get; set; }

        public string Mobile { get; set; }

        public string ResetToken { get; set; }
        public bool? Enabled { get; set; }
    }

}
