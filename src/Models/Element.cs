// Rewritten from its callers: monster and skill elements, parsed from server names; the numbers
// follow Elements.GetSortNum.
namespace Selririx.Moefan.Models
{
    public enum Element
    {
        None = 0,
        Fire = 1,
        Water = 2,
        Air = 3,
        Earth = 4,
        All = 5
    }
}
