using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Models.Enums
{
    /// <summary>
    /// Draw methods as the gacha direction tells them apart: Free is the draw paid with gacha points
    /// (no stones, no tickets); every other method is a charge draw.
    /// </summary>
    public static class DrawTradePatternMethod
    {
        public const GachaTradePatternType.Method Free = GachaTradePatternType.Method.GachaPoint;
    }
}
