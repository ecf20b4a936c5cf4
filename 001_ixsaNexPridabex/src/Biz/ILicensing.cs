/*
 * Declares licence operations: a validity check, registration of company data with a key, and a
 * seed-and-code upgrade, each returning a bool.
 */
using ixsaNex.Pridabex.Data;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.Biz
{
    #region Interface


        /// <summary>
        /// Interface que define las operaciones relacionadas con la administración
        /// de licensias
        /// </summary>

    public interface ILicensing
    {
        bool IsValid();
        bool Register(EmpresaRow data, string key);
        bool UpgradeCode(string seed, string code);
    }

    #endregion

}
