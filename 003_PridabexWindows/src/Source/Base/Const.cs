using System;
using ixsaNex.Pridabex.Biz;

namespace Pridabex.Windows.Source.Base
{
    public static class Const
    {
        /// <summary>
        /// The two generic customers ('clientes varios') that a sale or appointment without a
        /// named customer goes to, one per sex. Same ids as ixsaNex.Pridabex.Biz.Consts.
        /// </summary>
        public static readonly Guid ClienteVariosHombre = new Guid("04addd47-af00-4edb-859e-fea1de2d7d4e");
        public static readonly Guid ClienteVariosMujer = new Guid("a98db5e6-a531-4974-92a5-f302bee04553");

        /// <summary>
        /// Length a new appointment gets before a service is chosen.
        /// </summary>
        public static readonly TimeSpan DefaultTimeService = new TimeSpan(0, 30, 0);

        /// <summary>
        /// Limits of an install without a valid licence.
        /// </summary>
        public const int MaxBonos = 5;
        public const int MaxEmpleados = 3;
        public const int MaxProveedores = 5;
        public const decimal MaxCajaDia = 300;

        public static bool IsClienteVarios(this Guid clienteID)
        {
            return Consts.IsClienteVarios(clienteID);
        }
    }
}
