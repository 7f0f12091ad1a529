/*
 * A monster used as a recipe material; GetElement converts its element string through Elements.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class MaterialMonster
    {
        public long id;
        public string name;
        public int rarity;
        public string element;

        public Element GetElement()
        {
            return Elements.GetElement(element);
        }
    }
}
