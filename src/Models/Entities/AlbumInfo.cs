/*
 * Holds a single album summary count as a public field.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class AlbumInfo
    {
        public long myWifeRaceCount;

        public AlbumInfo()
        {
        }
    }
}
