/*
 * An entity holding an id and a name, both set only through its constructor.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class NPC : BaseEntity
    {
        public long id;
        public string name;

        public NPC(long id, string name)
        {
            this.id = id;
            this.name = name;
        }
    }
}
