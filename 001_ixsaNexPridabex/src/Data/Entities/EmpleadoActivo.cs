/*
 * Holds what is needed to show an employee: a Guid, first name, surnames, nickname, photo bytes
 * and a nullable sex flag, each behind a pass-through property.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    public class EmpleadoActivo
    {
        public EmpleadoActivo()
        {
        }
        public Guid _empleadoID;
        public string _nombre;
        public string _apellidos;
        public string _apodo;
        /// <summary>
        /// The photo is a byte array held by reference. The property returns that same array, so
        /// changes to its contents show through every holder.
        /// </summary>
        public byte[] _foto;
        /// <summary>
        /// Sexo is a nullable bool, so it has three states: true, false and unset.
        /// </summary>
        public bool? _sexo;

        public Guid EmpleadoID
        {
            get { return this._empleadoID; }
            set { this._empleadoID = value; }
        }
        public string Nombre
        {
            get { return this._nombre; }
            set { this._nombre = value; }
        }
        public string Apellidos
        {
            get { return this._apellidos; }
            set { this._apellidos = value; }
        }
        public string Apodo
        {
            get { return this._apodo; }
            set { this._apodo = value; }
        }
        public byte[] Foto
        {
            get { return this._foto; }
            set { this._foto = value; }
        }
        public bool? Sexo
        {
            get { return this._sexo; }
            set { this._sexo = value; }
        }
    }
}
