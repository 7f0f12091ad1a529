/*
 * Plain data holder for token fields, all kept as strings, expires_in included.
 */
namespace Selririx.Moefan.Models
{
    public class Auth
    {
        public string token_type;
        public string refresh_token;
        public string expires_in;
        public string access_token;
    }
}
