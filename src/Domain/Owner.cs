/*
 * Domain view of a customer as a package owner. OwnerAdapter fills only Id, Name, Email, SkyBox,
 * Mobile, Area and IsBusiness; the other properties keep their defaults, such as an empty Guid for
 * UI.
 */
using System;

namespace QuabeVan.Domain
{
    public class Owner
    {
        public int Id { get; set; }
        public int? SkyBox { get; set; }
        public string Name { get; set; }
        public string Company { get; set; }
        public string Department { get; set; }
        public string Address { get; set; }
        public string Region { get; set; }
        public string Home { get; set; }
        public string Office { get; set; }
        public string Mobile { get; set; }
        public string Other { get; set; }
        public string Email { get; set; }
        public int? Key { get; set; }
        public string Code { get; set; }
        public int Focus { get; set; }
        /// <summary>
        /// Holds the customer's pickup column.
        /// </summary>
        public string Area { get; set; }
        public Guid UI { get; set; }
        public DateTime Added { get; set; }
        public Nullable<System.DateTime> Due { get; set; }
        /// <summary>
        /// Non-nullable, unlike the customer's tag column.
        /// </summary>
        public int Tag { get; set; }
        public Nullable<bool> IsBusiness { get; set; }
    }
}
