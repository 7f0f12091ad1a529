// Rewritten from its callers: the battle speed button's settings; the value is the time scale
// (TimeManager.Accelerate) and is what BattleUserConfigArea stores.
namespace Selririx.Moefan.Controllers.Battle
{
    public enum GameSpeed
    {
        Pause = 0,
        Normal = 1,
        Fast = 2,
        Faaaaaaaaaast = 3,
    }
}
