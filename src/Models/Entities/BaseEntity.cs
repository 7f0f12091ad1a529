/*
 * Base for entities that keep times as text; the two Parse overloads convert between DateTime and
 * DateFormat, and reading throws FormatException for any other layout.
 */
using System;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Entities
{
    public class BaseEntity
    {
        protected static readonly string DateFormat = "yyyy-MM-dd HH:mm:ss";

        protected DateTime Parse(string date)
        {
            return DateTime.ParseExact(date, DateFormat, System.Globalization.DateTimeFormatInfo.InvariantInfo);
        }

        protected string Parse(DateTime date)
        {
            return date.ToString(DateFormat);
        }

    }
}
