/*
 * Barrier status built on MightyBarrier with AttackType.Physics and 0 as its arguments. It changes
 * only the setting, which reports resist id 23 with its label.
 */
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Battle.Status
{
    /// <summary>
    /// 魔法の攻撃無効の状態異常(範囲指定のみ)
    /// </summary>
    public class ResistCurePowerAttackStatus : MightyBarrier
    {
        public ResistCurePowerAttackStatus() : base(AttackType.Physics, 0) { }

        public override ExtraStatusSetting Setting()
        {
            return ExtraStatusSetting.CreateResist(23, "魔法攻撃無効");
        }
    }
}
