/*
 * Data record for a key, holding its id, name and description.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class AreaKey : BaseEntity
    {
        public long id;

        public string name;

        public string description;
    }
}
