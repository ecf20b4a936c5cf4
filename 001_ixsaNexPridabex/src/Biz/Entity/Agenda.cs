/*
 * An appointment as the diary shows it: the Agenda row joined with the client and employee names,
 * and the services booked in it (filled by SPs from AgendaServicios and Servicio).
 */
using System;
using System.Collections.Generic;

namespace ixsaNex.Pridabex.Biz.Entity
{
	[Serializable]
	public class Agenda
	{
		public int AgendaID { get; set; }
		public DateTime FechaInicio { get; set; }
		public DateTime FechaFin { get; set; }
		public Guid? ClienteID { get; set; }
		public string ClienteNombre { get; set; }
		public string ClienteApellidos { get; set; }
		public Guid? RecursoID { get; set; }
		public string EmpleadoNombre { get; set; }
		public string Comentario { get; set; }
		public int? TicketID { get; set; }
		public int? CitaRecursivaID { get; set; }
		public bool Ausencia { get; set; }

		/// <summary>
		/// Services of the appointment ordered by start time; empty when it has none.
		/// </summary>
		public List<AgendaServicio> Servicios { get; set; } = new List<AgendaServicio>();
	}
}
