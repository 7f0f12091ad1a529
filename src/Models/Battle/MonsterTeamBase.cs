/*
 * A base class for a team that owns a typed list of battle monsters and attaches or detaches a
 * before-action listener on every member at once.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Models.Battle
{
    /// <summary>
    /// モンスターチームの基底クラス.
    /// </summary>
    public abstract class MonsterTeamBase<T> : BattleObject, MonsterTeam where T : BattleMonster
    {
        protected List<T> monsters;

        public MonsterTeamBase(List<T> monsters)
        {
            // The caller's list is stored as given, so any later change to that list changes the
            // team.
            this.monsters = monsters;
        }

        public virtual List<T> GetMonsters()
        {
            return this.monsters;
        }

        /// <summary>
        /// チームの全モンスターに、行動前処理リスナーを追加する.
        /// </summary>
        /// <param name="action">行動処理.</param>
        public void AddOnAction(Action<BattleMonsterAction> action)
        {
            // Goes through GetMonsters, so an override decides which monsters receive the
            // listener.
            this.GetMonsters().ForEach((e) =>
            {
                e.onActionBeforeListener += action;
            });
        }

        /// <summary>
        /// チームの全モンスターから、行動前処理リスナーを削除する.
        /// </summary>
        /// <param name="action">行動処理.</param>
        public void RemoveOnAction(Action<BattleMonsterAction> action)
        {
            this.GetMonsters().ForEach((e) =>
            {
                // Removal works only with the same delegate instance that was added.
                e.onActionBeforeListener -= action;
            });
        }
    }
}
