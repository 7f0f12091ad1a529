/*
 * Holds account credentials, access and refresh tokens and a resource version; new instances start
 * with id -1 and version 0.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class Account
    {
        public long id;
        public string username;
        public string password;
        public string accessToken;
        public string refreshToken;
        public long resourceVersion;

        public Account()
        {
            id = -1;
            resourceVersion = 0;
        }
    }
}
