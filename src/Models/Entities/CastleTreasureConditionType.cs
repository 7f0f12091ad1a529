namespace Selririx.Moefan.Models.Entities
{
    /// <summary>
    /// What a castle treasure asks for; CastleTreasure.conditionType names it.
    /// </summary>
    public enum CastleTreasureConditionType
    {
        Completed
    }
}
