/*
 * An obtained monster, with flags for first acquisition and for being placed in the present box.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class GotUserMonster : BaseEntity
    {
        public bool isFirst;
        public bool isInPresentBox;
        public UserMonster monster;
    }
}
