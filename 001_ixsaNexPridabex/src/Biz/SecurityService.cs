/*
 * Checks an employee's password against the hash stored in Empleado.password by
 * Utilities.EncryptPassword, and changes it only after the old password has been checked.
 */
using System;
using ixsaNex.Pridabex.DalCompact;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.Biz
{
    public class SecurityService : CommonService, ISecurity
    {
        /// <summary>
        /// False for a wrong password or an unknown employee.
        /// </summary>
        public bool Login(EmpleadoRowKey key, string password)
        {
            var empleado = new EmpleadoRow();
            try
            {
                EmpleadoRowDAL.Get(key, empleado);
            }
            catch (ArgumentException)
            {
                return false;
            }
            return empleado.Password == Utilities.EncryptPassword(password);
        }

        public bool ChangePassword(EmpleadoRowKey key, string oldPassword, string newPassword)
        {
            if (!Login(key, oldPassword))
                return false;
            return Update("Empleado", "password", Utilities.EncryptPassword(newPassword), "empleadoID", key.EmpleadoID);
        }
    }
}
