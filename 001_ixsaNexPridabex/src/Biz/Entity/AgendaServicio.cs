/*
 * One service booked in an appointment (its AgendaServicios row), with the name, price and times
 * of the service.
 */
using System;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.Biz.Entity
{
	[Serializable]
	public class AgendaServicio : AgendaServiciosRow
	{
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
