/*
 * A daily open window given as begin and end strings. Each check builds a new HourMinuteRange
 * anchored on DateTime.Now.
 */
using System;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Entities
{
    public class OpenRange
    {
        public string begin;
		public string end;

        public HourMinuteRange GetRange()
        {
            return new HourMinuteRange(DateTime.Now, this.begin, this.end);
        }

		public bool IsInRange(DateTime now)
		{
			return this.GetRange().IsInRange(now);
		}
    }
}
