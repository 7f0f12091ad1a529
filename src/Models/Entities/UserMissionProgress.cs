/*
 * Mission progress values kept as strings, exposed as Options and as parsed longs.
 */
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Entities
{
    public class UserMissionProgress : BaseEntity
    {
        public long id;
        public string value;
        public string conditionalValue;
        public string valueUpdatedTime;

        public Option<string> Value { get { return value == null ? (Option<string>)new None<string>() : new Some<string>(value); } }
        public Option<string> ConditionalValue { get { return conditionalValue == null ? (Option<string>)new None<string>() : new Some<string>(conditionalValue); } }

        /// <summary>
        /// Parsed on each read: null gives None, "42" gives 42, and non-numeric text makes
        /// long.Parse throw FormatException when the property is read.
        /// </summary>
        public Option<long> ValueNum { get { return Value.Map(v => StructUtil.Wrap(long.Parse(v))); } }
        public Option<long> ConditionalValueNum { get { return ConditionalValue.Map(v => StructUtil.Wrap(long.Parse(v))); } }
    }
}
