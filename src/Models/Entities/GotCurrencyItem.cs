/*
 * A received currency item, with its id, name, description and count.
 */
namespace Selririx.Moefan.Models.Entities
{
    public partial class GotCurrencyItem
    {
        public long id;
        public string name;
        public string description;
        public long itemCount;
    }
}
