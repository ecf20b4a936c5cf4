/*
 * Holds one supplier row of a search result: a Guid key plus name, CIF, contact and two phone
 * numbers. Each value lives in a public field and is exposed through a property that reads and
 * writes that same field with no checks.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    public class ProveedorSearchResult
    {
        /// <summary>
        /// Leaves every field at its default, so the strings stay null until a caller sets them.
        /// </summary>
        public ProveedorSearchResult()
        {

        }

        #region variables privadas
        /// <summary>
        /// The fields are public, so a write through either the field or its property changes the
        /// same value.
        /// </summary>
        public Guid _proveedorID;
        public string _nombre;
        public string _cif;
        public string _contacto;
        public string _telefonoFijo;
        public string _telefonoMovil;
        #endregion

        #region Metodos publicos
        public Guid ProveedorID
        {
            get { return this._proveedorID; }
            set { this._proveedorID = value; }
        }
        public string Nombre
        {
            get { return this._nombre; }
            set { this._nombre = value; }
        }
        public string Cif
        {
            get { return this._cif; }
            set { this._cif = value; }
        }
        public string Contacto
        {
            get { return this._contacto; }
            set { this._contacto = value; }
        }
        public string TelefonoFijo
        {
            get { return this._telefonoFijo; }
            set { this._telefonoFijo = value; }
        }
        public string TelefonoMovil
        {
            get { return this._telefonoMovil; }
            set { this._telefonoMovil = value; }
        }
        #endregion
    }
}
