/*
 * Holds the state of one calendar cell (its date, whether it falls outside the shown month, and
 * its attached data) and raises change notifications for binding. IsToday and IsWeekend are
 * derived from the date, so the Date setter raises them only when their derived values actually
 * change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Pridabex.Windows.Controls
{
  public class DiaryMonthDay : INotifyPropertyChanged
  {
    private DateTime _date;
    private bool _isOtherMonth;
    private List<object> _data;

    public DiaryMonthDay(DateTime date)
    {
      _date = date;
    }

    public DiaryMonthDay(DateTime date, bool isOtherMonth)
      : this(date)
    {
      _isOtherMonth = isOtherMonth;
    }

    public DateTime Date
    {
      get { return _date; }
      internal set
      {
        if (_date == value)
          return;

        var oldDate = _date;
        _date = value;
        OnPropertyChanged("Date");

        // For example, moving from Friday to Saturday raises IsWeekend, but moving from Saturday
        // to Sunday does not, because both days are weekend days.
        if (IsDateToday(oldDate) != IsDateToday(_date)) OnPropertyChanged("IsToday");
        if (IsDateWeekend(oldDate) != IsDateWeekend(_date)) OnPropertyChanged("IsWeekend");
      }
    }

    public bool IsOtherMonth
    {
      get { return _isOtherMonth; }
      internal set
      {
        if (_isOtherMonth == value)
          return;

        _isOtherMonth = value;
        OnPropertyChanged("IsOtherMonth");
      }
    }

    public bool IsToday
    {
      get { return IsDateToday(_date); }
    }

    public bool IsWeekend
    {
      get { return IsDateWeekend(_date); }
    }

    public List<object> Data
    {
      get { return _data; }
      // Data is raised on every assignment, even when the same list is assigned again; changes
      // made inside the list raise nothing.
      internal set
      {
        _data = value;
        OnPropertyChanged("Data");
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string info)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(info));
    }

    private bool IsDateWeekend(DateTime date)
    {
      return date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday;
    }

    /// <summary>
    /// This is evaluated against the current clock on every read, so IsToday has no stored value to
    /// go stale.
    /// </summary>
    private bool IsDateToday(DateTime date)
    {
      return DiaryDateHelper.CompareYearMonthDay(date, DateTime.Now) == 0;
    }
  }
}
