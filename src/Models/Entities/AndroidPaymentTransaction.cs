/*
 * Carries an Android payment transaction's payload string as a public field.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class AndroidPaymentTransaction
    {
        public string payload;

        public AndroidPaymentTransaction()
        {
        }
    }
}
