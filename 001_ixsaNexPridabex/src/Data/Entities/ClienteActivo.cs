/*
 * Carries a customer's surname, name and photo, with a date for that photo, as plain fields each
 * wrapped by a property over the same storage. Whatever is assigned comes back unchanged.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    /// <summary>
    /// Summary description for ClienteActivo.
    /// </summary>
    public class ClienteActivo
    {
        #region Private properties
        #endregion

        #region public properties
        public String _apellidos;

        public String Apellidos
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _apellidos; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _apellidos = value; }
        }

        public String _nombre;

        public String Nombre
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _nombre; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _nombre = value; }
        }

        public byte[] _foto;

        /// <summary>
        /// Foto returns the same array reference it was given, so changing the bytes through one
        /// reference changes what every holder sees. Copy the array when an independent image is
        /// needed.
        /// </summary>
        public byte[] Foto
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _foto; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _foto = value; }
        }

        public DateTime? _fechaFoto;

        /// <summary>
        /// FechaFoto is nullable and no code here links it to Foto, so a photo may have no date, or
        /// a date may have no photo.
        /// </summary>
        public DateTime? FechaFoto
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _fechaFoto; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _fechaFoto = value; }
        }



        #endregion
    }
}
