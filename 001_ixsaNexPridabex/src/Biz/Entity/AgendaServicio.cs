/*
 * One service booked in an appointment, with the name, price and times of the service.
 */
using System;

namespace ixsaNex.Pridabex.Biz.Entity
{
	[Serializable]
	public class AgendaServicio
	{
		public int AgendaServicioID { get; set; }
		public int AgendaID { get; set; }
		public DateTime HoraInicio { get; set; }
		public DateTime HoraFin { get; set; }
		public long ServicioID { get; set; }
		public string Nombre { get; set; }
		public decimal Pvp { get; set; }

		/// <summary>
		/// Time the service takes; five minutes when the service has none.
		/// </summary>
		public TimeSpan TiempoMedio { get; set; }

		/// <summary>
		/// Time to leave after the service, null when the service has none.
		/// </summary>
		public TimeSpan? TiempoTransicion { get; set; }
	}
}
