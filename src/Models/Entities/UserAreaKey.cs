/*
 * Count of one AreaKey the user holds.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class UserAreaKey : BaseEntity
    {
        public int count;
        public AreaKey areaKey;
    }
}
