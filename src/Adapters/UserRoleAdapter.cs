/*
 * Maps role rows to domain roles. Roles can be created by name but not updated, because
 * UpdateToDataObj throws NotSupportedException.
 */
using Prodigysoft.Data.Adapters;
using System;
using DM = QuabeVan.Domain;
using DAC = QuabeVan.Data;

namespace QuabeVan.Adapters
{
    public class UserRoleAdapter : IDataAdapter<DAC.Role, DM.UserRole>
    {
        public DM.UserRole ConvertToPresentation(DAC.Role dataObj)
        {
            DM.UserRole UserRoleObj = new DM.UserRole();

            UserRoleObj.RoleId = dataObj.role_id;
            UserRoleObj.RoleName = dataObj.role_name;

            return UserRoleObj;
        }

        public void UpdateToDataObj(DM.UserRole presentationObject, ref DAC.Role dataObj)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Only role_name is copied. role_id stays at 0, and Users is an empty set from the Role
        /// constructor.
        /// </summary>
        public DAC.Role ConverttoDataObject(DM.UserRole presentationObject)
        {
            DAC.Role dataObj = new DAC.Role();

            dataObj.role_name = presentationObject.RoleName;

            return dataObj;
        }
    }
}
