/*
 * Entity for a user row with no numeric id. password holds the output of PasswordHash.CreateHash,
 * and reset_token is neither read nor written by UserAdapter.
 */
namespace QuabeVan.Data
{
    using System;
    
    public class User
    {
        public string username { get; set; }
        public string password { get; set; }
        public Nullable<int> role_id { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string email { get; set; }
        public string mobile { get; set; }
        public string reset_token { get; set; }
        public Nullable<bool> enabled { get; set; }
    
        public virtual Role Role { get; set; }
    }
}
