// Rewritten from its callers: the scene names (the host registers each with its stage controller).
// BattleResult, Album and Kitchen are loaded by code missing from src; their names are guesses.
namespace Selririx.Moefan.Managers
{
    public enum SceneNames
    {
        Boot,
        Title,
        ResourceDownload,
        GameStart,
        Load,
        Home,
        QuestTop,
        CastleQuestTop,
        QuestPreparation,
        Battle,
        BattleResult,
        BattleStory,
        DateTop,
        DateTalk,
        DateResult,
        Gacha,
        GachaDirector,
        GachaResult,
        MonsterList,
        EnhancementMonster,
        EvolutionMonster,
        EvolutionDirector,
        Album,
        Kitchen,
        Dining,
        Friend,
        Mission,
        ScenarioAlbum,
        SerialCode,
        TutorialStory1,
        TutorialDate1,
        TutorialMonsterSelect1
    }
}
