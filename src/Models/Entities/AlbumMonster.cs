/*
 * Pairs a monster with a flag telling whether it is owned.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class AlbumMonster
    {
        public bool isOwned;
        public Monster monster;

        public AlbumMonster()
        {
        }
    }
}
