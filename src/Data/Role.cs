/*
 * Entity for a user role, holding its users in a collection that starts as an empty set.
 */
namespace QuabeVan.Data
{
    using System.Collections.Generic;
    
    public class Role
    {
        public Role()
        {
            this.Users = new HashSet<User>();
        }
    
        public int role_id { get; set; }
        public string role_name { get; set; }
    
        public virtual ICollection<User> Users { get; set; }
    }
}
