/*
 * Plain holder of a username and password pair for a backup account.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class BackupAccount
    {
        public string username;
        public string password;
    }
}
