/*
 * Declares the employee password check and change the program calls through Service.Security.
 * SecurityService implements them.
 */
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.Biz
{
    public interface ISecurity
    {
        bool Login(EmpleadoRowKey key, string password);
        bool ChangePassword(EmpleadoRowKey key, string oldPassword, string newPassword);
    }
}
