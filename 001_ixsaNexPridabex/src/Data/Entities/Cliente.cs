/*
 * Extends the customer row with a photo and a female flag mirrored from Sexo. It also offers
 * display strings that join the address with the postal code and the landline with the mobile
 * number. Each joined string is rebuilt from the current row values on every read.
 */
namespace ixsaNex.Pridabex.Data.Entities
{
    /// <summary>
    /// Modelo usado para crear y/o modificar clientes. Básicamente ofrecemos propiedades del cliente y para el origen la plantilla
    /// para sacar y activar sólamente los campos activos del cliente.
    /// </summary>
    public class Cliente : ClienteRow
    {
        public byte[] Foto { get; set; }

        /// <summary>
        /// Reads and writes the inverse of Sexo, so Sexo false means SexoMujer true and setting
        /// either keeps the two consistent.
        /// </summary>
        public bool SexoMujer
        {
            get
            {
                return !Sexo;
            }
            set
            {
                Sexo = !value;
            }
        }

        public string DomicilioAndCP
        {
            get
            {
                string resultado = string.Empty;

                // At most one of the three branches can match. With both parts null or empty, none
                // matches and the result stays empty. Example: Domicilio "Calle 1" and Cp "12345"
                // give "Calle 1 / 12345".
                if (!string.IsNullOrEmpty(Domicilio) && string.IsNullOrEmpty(Cp))
                {
                    resultado = Domicilio;
                };

                if (string.IsNullOrEmpty(Domicilio) && !string.IsNullOrEmpty(Cp))
                {
                    resultado = Cp;
                }

                if (!string.IsNullOrEmpty(Domicilio) && !string.IsNullOrEmpty(Cp))
                {
                    resultado = string.Format("{0} / {1}", Domicilio, Cp);
                }

                return resultado;
            }
        }

        public string TelefonoFormatted
        {
            get
            {
                string resultado = string.Empty;

                // Follows the same rule as DomicilioAndCP. A landline of 111 alone gives "111",
                // and a landline of 111 with a mobile of 222 gives "111 / 222".
                if (!string.IsNullOrEmpty(TelefonoFijo) && string.IsNullOrEmpty(TelefonoMovil))
                {
                    resultado = TelefonoFijo;
                };

                if (string.IsNullOrEmpty(TelefonoFijo) && !string.IsNullOrEmpty(TelefonoMovil))
                {
                    resultado = TelefonoMovil;
                }

                if (!string.IsNullOrEmpty(TelefonoFijo) && !string.IsNullOrEmpty(TelefonoMovil))
                {
                    resultado = string.Format("{0} / {1}", TelefonoFijo, TelefonoMovil);
                }

                return resultado;
            }
        }

        public bool IsClienteVarios
        {
            get
            {
                // Decided by Biz.Consts.IsClienteVarios from the current ClienteID.
                return Biz.Consts.IsClienteVarios(ClienteID);
            }
        }
    }
}
