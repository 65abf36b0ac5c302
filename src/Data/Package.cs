/*
 * Entity for a package row, linked to at most one manifest through the nullable manifest_id.
 */
namespace QuabeVan.Data
{
    using System;
    
    public class Package
    {
        public int package_id { get; set; }
        public Nullable<int> manifest_id { get; set; }
        public Nullable<int> skybox { get; set; }
        public string tracking_number { get; set; }
        public string description { get; set; }
        public string shipper { get; set; }
        public Nullable<int> pieces { get; set; }
        public Nullable<decimal> weight { get; set; }
        public Nullable<decimal> value { get; set; }
        public Nullable<decimal> value_ttd { get; set; }
        /// <summary>
        /// Apart from package_id, this is the only non-nullable value column. PackageAdapter sets
        /// it when a row is built and never changes it on update.
        /// </summary>
        public System.DateTime date_recieved { get; set; }
        public Nullable<decimal> duty { get; set; }
        public Nullable<decimal> vat { get; set; }
        public Nullable<decimal> opt { get; set; }
        public Nullable<decimal> fuel_fee { get; set; }
        public Nullable<decimal> brokerage_fee { get; set; }
        public Nullable<decimal> freight { get; set; }
        public Nullable<decimal> insurance { get; set; }
        /// <summary>
        /// Read together with container_type, which holds "bag" or "skid" for packages built from a
        /// dictionary.
        /// </summary>
        public Nullable<int> container_no { get; set; }
        public string container_type { get; set; }
        public Nullable<decimal> shipping_fee { get; set; }
    
        public virtual Manifest Manifest { get; set; }
    }

}
