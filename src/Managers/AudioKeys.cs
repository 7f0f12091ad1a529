// Rewritten from its callers: sound keys. AudioResourceManager builds file names from the numbers
// (SE "se_mon{000}", SE 1, 2, 3 and 5 ship in Resources; ME "MON_ME{n}_fix"; BGM intro n and loop
// 10000 + n give "MON_bgm{00}_intro/_loop", bgm 01 ships in Resources; voice "{000}"), and story
// scripts give BGMKey as an int; the numbers themselves are not in src and are assigned here.
namespace Selririx.Moefan.Managers
{
    public enum SEKey
    {
        CommonPositiveTap = 1,
        CommonNegativeTap = 2,
        TitleStartTap = 3,
        CommonMessageWindowTap = 4,
        CommonMessagePopUp = 5,
        CommonErrorPopUp = 6,
        QuestButtonTap = 7,
        HomeMenuButtonAppear = 8,
        HomeMenuButtonDisappear = 9,
        BattlePlayerTap = 10,
        BattleEnemyTap = 11,
        BattlePlayerNormalAttack = 12,
        BattleTreasureDrop = 13,
        BattleWarning = 14,
        BattleResultCountUpExp = 15,
        BattleResultCountUpGold = 16,
        BattleResultTreasureOpen = 17,
        BoaSE1 = 18,
        EnhancementStart = 19,
        EnhancementFinish = 20,
        EnhancementStatuseplus = 21,
        Moefanpoint = 22,
        EvolveStart = 23,
        EvolveProgress = 24,
        EvolveProgressFinish = 25,
        EvolveFinish = 26,
        GachaNormalStart = 27,
        GachaPremiumStart = 28,
        GachaSE1 = 29,
        GachaSE2 = 30,
        GachaSE3 = 31,
        GachaSE4 = 32,
        GachaSE6 = 34,
        CookingCompleteFood = 35,
        CookingMealFood1 = 36,
        CookingMealFood2 = 37,
        CookingStar = 38
    }

    public enum BGMKey
    {
        Title = 1,
        Home = 2,
        Date = 3,
        Osawari = 4,
        BattleMob1 = 5,
        BattleMob2 = 6,
        BattleBoss1 = 7,
        BattleBoss2 = 8,
        BattleStory = 9
    }

    public enum BGMResourceKey
    {
        Title_Intro = 1,
        BattleMob1_Intro = 5,
        BattleMob2_Intro = 6,
        BattleBoss1_Intro = 7,
        BattleBoss2_Intro = 8,
        Title_Loop = 10001,
        Home = 10002,
        Date = 10003,
        Osawari = 10004,
        BattleMob1_Loop = 10005,
        BattleMob2_Loop = 10006,
        BattleBoss1_Loop = 10007,
        BattleBoss2_Loop = 10008,
        BattleStory = 10009
    }

    public enum MEKey
    {
        GachaFinish = 1,
        GachaFinishForSuperRare = 2,
        DateFinish = 3,
        EvolveFinish = 4
    }

    public enum VoiceType
    {
        Attack1 = 1,
        Attack2 = 2,
        Skill1 = 3,
        Skill2 = 4,
        Skill3 = 5,
        DamageSmall = 6,
        DamageMedium = 7,
        DamageLarge = 8,
        WaveStart = 9
    }

    public enum AudioSourceType
    {
        BGM,
        SE,
        Voice
    }
}
