/*
 * Provides SwitchOn and SwitchOff hooks; their bodies are empty, so the calls change nothing.
 */
namespace Selririx.Moefan.Controllers.Battle
{
    using Selririx.Framework;

    public class BattleSystemSettingsController : SelririxMonoBehaviour
    {
        public void SwitchOff()
        {
        }

        public void SwitchOn()
        {
        }
    }
}
