// Rewritten from its callers: weekday helpers for opening schedules.
using System;
using System.Collections.Generic;

namespace Selririx.Moefan.Utils
{
	public static class DateUtil
	{
		public static bool IsInDaysOfWeek(List<DayOfWeek> daysOfWeek, DateTime time)
		{
			return daysOfWeek.Contains(time.DayOfWeek);
		}

		// English day names, full or three letters, any case: "mon", "Monday".
		public static DayOfWeek GetDayOfWeek(string name)
		{
			foreach (DayOfWeek day in System.Enum.GetValues(typeof(DayOfWeek))) {
				var full = day.ToString();
				if (string.Equals(name, full, StringComparison.OrdinalIgnoreCase) || string.Equals(name, full.Substring(0, 3), StringComparison.OrdinalIgnoreCase)) {
					return day;
				}
			}
			throw new ArgumentException("unknown day of week: " + name);
		}
	}
}
