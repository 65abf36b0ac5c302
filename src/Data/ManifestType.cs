/*
 * Entity for a manifest type; m_type_id links to Manifest.m_type_id, and Manifests starts as an
 * empty set.
 */
namespace QuabeVan.Data
{
    using System.Collections.Generic;
    
    public class ManifestType
    {
        public ManifestType()
        {
            this.Manifests = new HashSet<Manifest>();
        }
    
        public int m_type_id { get; set; }
        public string name { get; set; }
    
        public virtual ICollection<Manifest> Manifests { get; set; }
    }
}
