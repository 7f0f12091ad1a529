/*
 * Fields of one gacha. Gacha.cs reads isFirst and tradePatternType from here to decide the draw
 * price and whether the user can afford it.
 */
namespace Selririx.Moefan.Models.Entities
{
    public partial class Gacha
    {
        public long id;
        public string name;
        public string description;
        public bool isFirst;
        public string displayGroup;
        public long closeRemainingSeconds;
        public int drawingCount;
        public int step;
        public GachaTradePatternType tradePatternType;
    }
}
