/*
 * Holds one resource row: its Guid, name, int type key and an optional active flag, with
 * properties that read and write the public fields.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    public class RecursoRow
    {
        public RecursoRow()
        {

        }
        public Guid _recursoID;
        public string _nombre;
        public int _recursoTipoID;
        /// <summary>
        /// Activo is nullable, so code testing it must handle null separately from false.
        /// </summary>
        public bool? _activo;

        #region Metodos
        public Guid RecursoID
        {
            get { return this._recursoID; }
            set { this._recursoID = value; }
        }
        public string Nombre
        {
            get { return this._nombre; }
            set { this._nombre = value; }
        }
        public int RecursoTipoID
        {
            get { return this._recursoTipoID; }
            set { this._recursoTipoID = value; }
        }
        public bool? Activo
        {
            get { return this._activo; }
            set { this._activo = value; }
        }
        #endregion
    }
}
