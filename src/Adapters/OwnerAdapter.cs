/*
 * Maps customer rows to the domain Owner and back. It uses the customer's combined name and pickup
 * columns, not its first name, last name or telephone columns.
 */
using Prodigysoft.Data.Adapters;
using DM = QuabeVan.Domain;
using DAC = QuabeVan.Data;

namespace QuabeVan.Adapters
{
    public class OwnerAdapter : IDataAdapter<DAC.Customer, DM.Owner>
    {
        /// <summary>
        /// Only seven Owner properties are filled; Company, Address, Region and the rest keep their
        /// defaults.
        /// </summary>
        public DM.Owner ConvertToPresentation(DAC.Customer dataObj)
        {
            DM.Owner owner = new DM.Owner();

            owner.Id = dataObj.customer_id;
            owner.Name = dataObj.name;
            owner.Email = dataObj.email;
            owner.SkyBox = dataObj.skybox;
            owner.Mobile = dataObj.mobile;
            owner.Area = dataObj.pickup;
            owner.IsBusiness = dataObj.is_business;

            return owner;
        }

        /// <summary>
        /// Leaves customer_id and skybox unchanged, so an owner's skybox can be set at creation but
        /// not changed here.
        /// </summary>
        public void UpdateToDataObj(DM.Owner presentationObject, ref DAC.Customer dataObj)
        {
            dataObj.name = presentationObject.Name;
            dataObj.email = presentationObject.Email;
            dataObj.is_business = presentationObject.IsBusiness;
            dataObj.mobile = presentationObject.Mobile;
            dataObj.pickup = presentationObject.Area;
        }

        /// <summary>
        /// customer_id is not set and stays at 0, and Area is stored as pickup.
        /// </summary>
        public DAC.Customer ConverttoDataObject(DM.Owner presentationObject)
        {
            DAC.Customer dataObj = new DAC.Customer();

            dataObj.name = presentationObject.Name;
            dataObj.email = presentationObject.Email;
            dataObj.is_business = presentationObject.IsBusiness;
            dataObj.mobile = presentationObject.Mobile;
            dataObj.pickup = presentationObject.Area;
            dataObj.skybox = presentationObject.SkyBox;

            return dataObj;
        }
    }
}
