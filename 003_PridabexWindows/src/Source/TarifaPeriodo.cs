/*
 * Holds one row of a tarifa schedule: an optional tarifa number, an optional weekday and a time,
 * plus strings formatted for display.
 */
using System;

namespace Pridabex.Windows.Source
{

  class TarifaPeriodo
  {
    #region Auto Props
    public int? TarifaPeriodoID { get; set; }

    private int? _tarifaID;
    public int? TarifaID
    {
      get { return _tarifaID; }
      set { _tarifaID = value; }
    }

    public DayOfWeek? DayOfWeek { get; set; }

    private TimeSpan _hora;
    public TimeSpan Hora
    {
      get { return _hora; }
      set { _hora = value; }
    }
    public string HoraString
    {
      get
      {
        // The time is added to DateTime.MinValue and printed as a short time; e.g. 9:30 under
        // es-ES gives "9:30", padded to "09:30", then to "    09:30 " (10 characters).
        DateTime dateResult = new DateTime();
        dateResult = dateResult.Add(_hora);
        return dateResult.ToShortTimeString().PadLeft(5, '0').PadLeft(9, ' ').PadRight(10, ' ');
      }
    }

    public int Value { get; set; }

    public string Content
    {
      get
      {
        if(!_tarifaID.HasValue)
          return string.Empty;

        return string.Format("{0}", TarifaID);
      }
    }

    #endregion

    #region Calculadas
    public bool? Activo { get; set; }
    #endregion
  }
}
