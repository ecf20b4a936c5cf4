/*
 * Turns an int year into a lazy sequence of its twelve CalendarMonth values for binding; a value
 * that is not a boxed int makes the cast throw.
 */
namespace Pridabex.Windows.Data
{
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using Pridabex.Windows.Controls;

internal class YearToMonthConverter : IValueConverter
{
	#region methods

	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		return GetMonths((int)value);
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		return null;
	}

	#endregion
	#region methods

	private static IEnumerable<CalendarMonth> GetMonths(int year)
	{
		// j runs from 1 to 12, one month each.
		for (int j = 1; j < 13; j++)
		{
			var month = new CalendarMonth(year, j);
			yield return month;
		}
	}

	#endregion
}
}
