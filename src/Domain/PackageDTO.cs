/*
 * Flat, string-only package record whose member names mirror the keys read by
 * PackageAdapter.ConvertFromHashSet, such as mid for the manifest id and ttvalue for ValueTtd.
 * Every value is text, so numbers must be parseable by Convert for that path to succeed.
 */
namespace QuabeVan.Domain
{
    public class PackageDTO
    {
        /// <summary>
        /// This is a public field rather than a property, unlike every other member. A bag key
        /// takes precedence over skid in ConvertFromHashSet.
        /// </summary>
        public string bag;

        public string skybox
        {
            get;
            set;
        }

        /// <summary>
        /// customer, dutyPercent, mtype, totalCost and hasOpt have no matching key read by
        /// ConvertFromHashSet.
        /// </summary>
        public string customer
        {
            get;
            set;
        }

        public string trackingNo
        {
            get;
            set;
        }

        public string dutyPercent
        {
            get;
            set;
        }

        public string description
        {
            get;
            set;
        }

        public string shipper
        {
            get;
            set;
        }

        public string value
        {
            get;
            set;
        }

        public string pieces
        {
            get;
            set;
        }

        public string weight
        {
            get;
            set;
        }

        /// <summary>
        /// Manifest id, read as the mid key.
        /// </summary>
        public string mid
        {
            get;
            set;
        }

        public string mtype
        {
            get;
            set;
        }

        public string ttvalue
        {
            get;
            set;
        }

        public string duty
        {
            get;
            set;
        }

        public string vat
        {
            get;
            set;
        }

        public string shippingValue
        {
            get;
            set;
        }

        public string opt
        {
            get;
            set;
        }

        public string fuelFee
        {
            get;
            set;
        }

        public string brokerageFee
        {
            get;
            set;
        }

        public string freight
        {
            get;
            set;
        }

        public string insurance
        {
            get;
            set;
        }

        public string totalCost
        {
            get;
            set;
        }

        /// <summary>
        /// Used as the container number only when no bag key exists.
        /// </summary>
        public string skid
        {
            get;
            set;
        }

        public string hasOpt
        {
            get;
            set;
        }
    }
}
