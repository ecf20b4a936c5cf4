/*
 * Holds one comment on a ticket line: the comment's key, the line's key, a date, the item name, an
 * optional price, the employee as text and the comment text.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    public class Comentario
    {
        public Comentario()
        {
        }

        public int _ticketComentarioID;
        public int _ticketlineaID;
        public DateTime _fecha;
        public string _nombre;
        /// <summary>
        /// Pvp is nullable, so a comment row may carry no price; it then reads null, not 0.
        /// </summary>
        public decimal? _pvp;
        public string _empleado;
        /// <summary>
        /// The field is _comentario but its property is TextoComentario, so code that binds by
        /// member name must use TextoComentario.
        /// </summary>
        public string _comentario;

        public int TicketComentarioID
        {
            get { return this._ticketComentarioID; }
            set { this._ticketComentarioID = value; }
        }
        public int TicketlineaID
        {
            get { return this._ticketlineaID; }
            set { this._ticketlineaID = value; }
        }
        public DateTime Fecha
        {
            get { return this._fecha; }
            set { this._fecha = value; }
        }
        public string Nombre
        {
            get { return this._nombre; }
            set { this._nombre = value; }
        }
        public decimal? Pvp
        {
            get { return this._pvp; }
            set { this._pvp = value; }
        }
        public string Empleado
        {
            get { return this._empleado; }
            set { this._empleado = value; }
        }
        public string TextoComentario
        {
            get { return this._comentario; }
            set { this._comentario = value; }
        }
       
    }
}
