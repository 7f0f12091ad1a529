/*
 * A mission definition whose optional requiredValue string is offered both as an Option and as a
 * parsed number.
 */
namespace Selririx.Moefan.Models.Entities
{
    using Selririx.Moefan.Utils;

    public class Mission : BaseEntity
    {
        public long id;
        public string name;
        public string description;
        public string requiredValue;
        public MissionReward reward;

        public Option<string> RequiredValue
        {
            get
            {
                if (requiredValue == null)
                {
                    return new None<string>();
                }
                return new Some<string>(requiredValue);
            }
        }
        public Option<long> RequiredValueNum
        {
            // Parses only a value that is present, so "30" gives Some 30. A non-numeric string
            // throws FormatException.
            get { return RequiredValue.Map(v => { return StructUtil.Wrap(long.Parse(v)); }); }
        }
    }
}
