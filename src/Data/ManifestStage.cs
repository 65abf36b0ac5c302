/*
 * Entity for a manifest stage, with the manifests in that stage held in a collection that starts
 * empty.
 */
namespace QuabeVan.Data
{
    using System.Collections.Generic;
    
    public class ManifestStage
    {
        public ManifestStage()
        {
            this.Manifests = new HashSet<Manifest>();
        }
    
        public int manifest_stage_id { get; set; }
        public string stage_name { get; set; }
    
        public virtual ICollection<Manifest> Manifests { get; set; }
    }
}
