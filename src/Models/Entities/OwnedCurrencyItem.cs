namespace Selririx.Moefan.Models.Entities
{
    partial class OwnedCurrencyItem
    {
    }
}
