/*
 * Generic holder that pairs an entity identifier of type T with a start and an end date.
 */
using System;
namespace Pridabex.Windows.Controller
{
    public class RefreshHistoralDataEntity<T>
    {
        public T EntityID { get; set; }
        public DateTime FechaInicial { get; set; }
        public DateTime FechaFinal { get; set; }
    }
}
