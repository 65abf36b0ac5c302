/*
 * Entity for a customer row. OwnerAdapter reads name and pickup from it and leaves first_name,
 * last_name, company, region, telephone, tag and date_created unmapped.
 */
using System;

namespace QuabeVan.Data
{
    public class Customer
    {
        public int customer_id { get; set; }
        public int? skybox { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string company { get; set; }
        public int? region_id { get; set; }
        public string email { get; set; }
        public string mobile { get; set; }
        public string home_tel { get; set; }
        public string office_tel { get; set; }
        public Nullable<System.DateTime> date_created { get; set; }
        public Nullable<int> tag { get; set; }
        public Nullable<bool> is_business { get; set; }

        /// <summary>
        /// Combined name column, which OwnerAdapter maps instead of first_name and last_name.
        /// </summary>
        public string name { get; set; }

        public string pickup { get; set; }
    }
}
