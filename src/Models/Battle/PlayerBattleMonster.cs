/*
 * Wraps a player's monster for battle. Damage, recovery, extra-status corrections and resist
 * lookups are passed to event handlers that the owner attaches. Preemptive-attack corrections
 * start from the monster's own parameters and are then run through each enabled extra status in
 * turn. SetPlayerMonsterTeam must be called before GetTeam is used.
 */
using UnityEngine;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using System.Collections.Generic;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Battle
{
    /// <summary>
    /// プレイヤーが戦闘で保持するモンスター.
    /// </summary>
    [System.Serializable]
    public class PlayerBattleMonster : BattleMonster
    {
        /// <summary>
        /// モンスターチーム.null禁止.
        /// </summary>
        private PlayerMonsterTeam playerMonsterTeam;
        /// <summary>
        /// Starts with an empty handler, so ReceiveDamage can raise it even when no subscriber is
        /// attached.
        /// </summary>
        public event System.Action<BattleObject, int> onReceiveDamage = (a, b) => { };
        /// <summary>
        /// 回復を扱うイベントリスナー.
        /// </summary>
        public event System.Func<BattleObject, RecoverPower, RecoverResult> onReceiveRecover;
        /// <summary>
        /// 状態異常を扱うイベントリスナー.
        /// </summary>
        public event System.Func<PlayerBattleMonster, MonsterParameterCorrection> onApplyExtraStatus;
        /// <summary>
        /// 抵抗化ステータスを扱うイベントリスナー.
        /// </summary>
        public event System.Action<List<ExtraStatus>, PlayerBattleMonster> onGetResistExtraStatus;

        public PlayerBattleMonster(WrappedUserMonster param) : base(param)
        {
        }

        public override MonsterParameterCorrection ApplyExtraStatus()
        {
            // The base values recorded here come from Param, the monster's own stats.
            var correction = new MonsterParameterCorrection();
            correction.originalParameter = new MonsterOriginalParameter();
            correction.originalParameter.attackCount = 1;//先制攻撃では1で固定
            correction.originalParameter.attackPower = Param.AttackPower;
            correction.originalParameter.curePower = Param.CurePower;
            correction.originalParameter.element = Param.Element;
            correction.originalParameter.speed = Param.Speed;
			// When a handler is attached, its result replaces the correction built above,
			// including originalParameter. With several handlers, only the last one's return value
			// is used.
			if (onApplyExtraStatus != null) correction = onApplyExtraStatus(this);
            // Each enabled extra status receives the previous result, so they apply in turn.
            foreach (var extra in GetEnableExtraStatus())
            {
                correction = extra.ExtraStatus.Apply(correction);
            }
            return correction;
        }

        public override bool IsPlayer()
        {
            return true;
        }

        public override bool IsEnemy()
        {
            return false;
        }

        public override BattleMonsterAction Action()
        {
            if (this.CanAction())
            {
                return base.Action();
            }
            else
            {
                // A monster that cannot act still returns an action. Its only content is the
                // after-attack callback, so follow-up processing still runs.
                var action = BattleMonsterAction.Create();
                action.AddOnActionAfter(this.OnAttackAfter);
                return action;
            }
        }

        public override BattleMonsterParameter GetParameter()
        {
            return base.GetParameter();
        }

        public override void ReceiveDamage(BattleObject target, int damage)
        {
            this.onReceiveDamage(target, damage);
        }

        public override RecoverResult ReceiveRecover(BattleObject target, RecoverPower recoverPower)
        {
            return this.onReceiveRecover(target, recoverPower);
        }

        public override RecoverRecastResult ReceiveRecoverRecast(BattleObject target, int recoverPower, Element element)
        {
            // Recast recovery applies only when the element is All or matches this monster's
            // element.
            if (element == Element.All || Param.Element == element)
            {
                this.Skills.ForEach((l) => l.RecoverRecast(recoverPower, false));
                // The result lists this monster when the recovery applied and an empty list
                // otherwise. recoverPower is reported either way.
                return new RecoverRecastResult(recoverPower, new List<BattleMonster>() { this });
            }
            return new RecoverRecastResult(recoverPower, new List<BattleMonster>());
        }

        /// <summary>
        /// モンスターチームの設定をする.
        /// </summary>
        /// <param name="playerMonsterTeam">自分が所属するチーム.</param>
        public void SetPlayerMonsterTeam(PlayerMonsterTeam playerMonsterTeam)
        {
            this.playerMonsterTeam = playerMonsterTeam;
        }

        public override Option<BattleObject> GetTeam()
        {
            // Always returns Some, wrapping whatever team was last set.
            return new Some<BattleObject>(this.playerMonsterTeam);
        }

        public override List<ExtraStatus> GetResistExtraStatus()
        {
            var extra = base.GetResistExtraStatus();
            if (this.onGetResistExtraStatus != null)
            {
                // Handlers receive the base list itself and may add to or remove from it before
                // filtering.
                this.onGetResistExtraStatus(extra, this);
            }
            // Only entries that are ResistExtraStatusBase instances are returned. Anything else a
            // handler added is dropped.
            return extra.Filter((l) => l is Status.ResistExtraStatusBase);
        }
    }
}
