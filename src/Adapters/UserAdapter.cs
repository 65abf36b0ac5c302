/*
 * Converts user rows to domain users and back. Passwords go through PasswordHash on the way into
 * the data entity, so the row's password column is only ever set to the result of
 * PasswordHash.CreateHash.
 */
using Prodigysoft.Data.Adapters;
using DM = QuabeVan.Domain;
using DAC = QuabeVan.Data;
using QuabeVan.Util;

namespace QuabeVan.Adapters
{
    public class UserAdapter : IDataAdapter<DAC.User, DM.User>
    {
        /// <summary>
        /// password and reset_token are not copied, so Password comes back null. RoleName stays
        /// empty when the Role entity is not present.
        /// </summary>
        public DM.User ConvertToPresentation(DAC.User dataObj)
        {
            DM.User UserObj = new DM.User();

            UserObj.FirstName = dataObj.first_name;
            UserObj.LastName = dataObj.last_name;
            UserObj.Username = dataObj.username;
            UserObj.Email = dataObj.email;
            UserObj.Mobile = dataObj.mobile;
            UserObj.RoleId = dataObj.role_id;
            UserObj.Enabled = dataObj.enabled;
            if (dataObj.Role != null) UserObj.RoleName = dataObj.Role.role_name;

            return UserObj;
        }

        /// <summary>
        /// username and enabled are not touched. A null or empty Password keeps the existing hash;
        /// any other value replaces it with a new hash.
        /// </summary>
        public void UpdateToDataObj(DM.User presentationObject, ref DAC.User dataObj)
        {
            dataObj.first_name = presentationObject.FirstName;
            dataObj.last_name = presentationObject.LastName;
            dataObj.email = presentationObject.Email;
            dataObj.mobile = presentationObject.Mobile;
            dataObj.role_id = presentationObject.RoleId;

            if (!string.IsNullOrEmpty(presentationObject.Password))
            {
                dataObj.password = Util.PasswordHash.CreateHash(presentationObject.Password);
            }
        }

        /// <summary>
        /// Unlike the update path, this always hashes Password, with no empty check.
        /// </summary>
        public DAC.User ConverttoDataObject(DM.User presentationObject)
        {
            DAC.User dataObj = new DAC.User();

            dataObj.username = presentationObject.Username;

            dataObj.password = PasswordHash.CreateHash(presentationObject.Password);

            dataObj.last_name = presentationObject.LastName;
            dataObj.first_name = presentationObject.FirstName;
            dataObj.email = presentationObject.Email;
            dataObj.mobile = presentationObject.Mobile;
            dataObj.role_id = presentationObject.RoleId;
            dataObj.enabled = presentationObject.Enabled;

            return dataObj;
        }
    }
}
