/*
 * A background camera controller that adds nothing to AbstractEffectAdditiveCameraController.
 */
namespace Selririx.Moefan.Controllers.Battle
{
    using Selririx.Framework;

    public class EffectAdditiveCameraBackgroundController : AbstractEffectAdditiveCameraController
    {
    }
}
