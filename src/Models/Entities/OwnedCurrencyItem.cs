/*
 * A currency item the user owns, with its id, name, description and count.
 */
namespace Selririx.Moefan.Models.Entities
{
    public partial class OwnedCurrencyItem
    {
        public long id;
        public string name;
        public string description;
        public long itemCount;
    }
}
