/*
 * Manages the party layout: a fixed list of own-monster cells, a separate friend cell, and a
 * leader-skill panel. Initialize takes the team size including the friend, uses that many minus
 * one of the pre-placed cells, and fills them from a saved organization by matching each detail's
 * priority to the slot index. OrganizedMonsterCells is the working list that every add, remove and
 * lookup scans, so Initialize must run first. Slot 0 is the leader, and each change to it
 * refreshes the leader-skill panel. Taps on filled cells are forwarded through onCellTap.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.TeamOrganization
{
    /// <summary>
    /// モンスター編成レイアウトを操作するコントローラです
    /// </summary>
    public class TeamOrganizationLayoutController : SelririxMonoBehaviour
    {
        /// <summary>
        /// 編成用のモンスターセル
        /// </summary>
        public List<UserMonsterCellController> OrganizeMonsterCells;
        /// <summary>
        /// Created in Initialize and holds the first teamCapacity entries of OrganizeMonsterCells;
        /// the friend cell is never in it.
        /// </summary>
        public List<UserMonsterCellController> OrganizedMonsterCells { get; private set; }
        public UserMonsterCellController FriendUserMonsterCell;

        public Image leaderSkillLabelImage;
        public Text leaderSkillNameText;
        public Text leaderSkillDescriptionText;

        /// <summary>
        /// Receives the monster of a tapped cell; empty cells never trigger it.
        /// </summary>
        public Action<WrappedUserMonster> onCellTap;

        /// <summary>
        /// Counts own slots only, e.g. a team size of 5 gives 4 slots, indexes 0 to 3.
        /// </summary>
        private int teamCapacity;
        private readonly string NonLeaderSkillText = "なし";
        // 設定されたフレンドモンスター
        private WrappedUserMonster friendUserMonster;


        /// <summary>
        /// TeamOrganizationLayout を初期化します
        /// teamOrgnaizationがOptionでDefinedの場合設定されている
        /// モンスターをセットする
        /// </summary>
        /// <param name="teamCapacity">フレンドを含む編成人数</param>
        /// <param name="teamOrgnaization">保存されている編成</param>
        public void Initialize(int teamCapacity, Option<Models.Entities.TeamOrganization> teamOrgnaization)
        {
            // OrganizeMonsterCells must hold at least this many cells, or the indexing in the loop
            // below throws.
            this.teamCapacity = teamCapacity - 1; // フレンドモンスター分はいらない

            this.OrganizedMonsterCells = new List<UserMonsterCellController>();

            // The panel starts at the "no leader skill" text and stays there if slot 0 is not
            // filled below.
            this.leaderSkillNameText.text = this.NonLeaderSkillText;
            this.leaderSkillDescriptionText.text = string.Empty;

            var details = new List<TeamOrganizationDetail>();

            if (teamOrgnaization.IsDefined())
            {
                var _teamOrgnaization = teamOrgnaization.Get();
                // A defined organization may still carry empty or null details; a null list is
                // treated as empty.
                details = _teamOrgnaization.details ?? new List<TeamOrganizationDetail>(); // 空かnullの時ある
            }

            // These DAOs are created per call and used only for loading the saved organization.
            var configurationDao = new ConfigurationDao();
            
            var userMonsterDao = new UserMonsterDao();
            
            var parameterDao = new MonsterParameterDao(configurationDao);
            
            // Cells are wired to the tap handler and added to the working list even when their
            // slot stays empty.
            for (int i = 0; i < this.teamCapacity;i++)
            {
                var cellController = this.OrganizeMonsterCells[i]; // cell生成済み、インスタンス生成

                this.OrganizedMonsterCells.Add(cellController); // cellInstanceは生成済み
                cellController.onTap += this.OnCellTap; // cellのタップを編成画面に伝える
                
                // detail配列の中に、自分の配置順(priority)順のdetailがあったら
                var option = details.FindOption(l => l.priority == i);
                // A slot is filled only when a detail's priority equals its index; slots without a
                // matching detail stay as they are.
                if (option.IsDefined())
                {
                    var detail = option.Get();

                    // If the saved userMonsterId is not found, the slot is left empty instead of
                    // failing.
                    var monsterOption = userMonsterDao.FindById(detail.userMonsterId); // userMonster取得
                    if(monsterOption.IsDefined())
                    {
                        var userMonster = monsterOption.Get(); // userMonster取得完了
                        // パーティーをセット
                        var parameter = parameterDao.FindBy(userMonster.monster);

                        this.SetMonsterIntoCell( new WrappedUserMonster(userMonster, parameter.Get()), cellController); // userMonster cellにセット

                        // Only slot 0 drives the leader-skill panel.
                        if (i == 0)
                        {
                            this.SetLeaderSkillText(cellController);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// 指定されたモンスターをcellにセットする
        /// </summary>
        /// <param name="monster"></param>
        /// <param name="cell"></param>
        private void SetMonsterIntoCell(WrappedUserMonster monster, UserMonsterCellController cell)
        {
            // Disables the protect and favorite marks and enables the detail view, then reloads
            // the image, marks and info in that order.
            cell.SetMonster(monster);
            cell.MarkableProtect = false;
            cell.MarkableFavorite = false;
            cell.DetailEnable = true;
            
            cell.LoadImage();
            cell.UpdateMark();
            cell.UpdateInfo();
        }

        /// <summary>
        /// フレンドモンスターを設定する
        /// パーティーにセット
        /// </summary>
        /// <param name="friendUserMonster"></param>
        public void SetFriendMonster(WrappedUserMonster friendUserMonster)
        {
            // The friend is held separately and set on its own cell, so it is never counted by the
            // slot searches below.
            this.friendUserMonster = friendUserMonster;

            SetMonsterIntoCell(friendUserMonster, FriendUserMonsterCell);
        }

        /// <summary>
        /// フレンドモンスターの設定を解除する
        /// </summary>
        public void UnsetFriendMonster()
        {
            this.friendUserMonster = null;

            this.FriendUserMonsterCell.UnSet();
        }

        /// <summary>
        /// この編成レイアウトがモンスターをn体全て含んでいるかどうか調べる
        /// いっぱいだったらtrue
        /// </summary>
        /// <returns></returns>
        public bool IsFullCapacity(WrappedUserMonster monster)
        {
            // Returns true only when every slot is filled and none of them holds the given
            // monster. For example, 4 filled slots with the monster in slot 2 gives false.
            foreach (var cell in this.OrganizedMonsterCells)
            {

                if (cell.IsSet() == false)
                {
                    return false;
                }

                //すでにパーティーにセットされているかどうかのチェック
                if (cell.WrappedUserMonster.IsSameMonster(monster))
                {
                    return false;
                }

            }

            return true;
        }

        /// <summary>
        /// モンスターを空いている最初のCellに追加する
        /// すでにセットされている場合は何もしない
        /// </summary>
        /// <param name="monster"></param>
        public void AddMonster(UserMonsterCellController cellController, WrappedUserMonster monster)
        {
            // The scan stops at the first empty cell, so a match only cancels the add if it sits
            // before that cell; when every slot is filled and none matches, nothing is added.
            for (int i = 0; i < this.OrganizedMonsterCells.Count; i++)
            {
                var cell = this.OrganizedMonsterCells[i];
                if (cell.IsSet() && cell.WrappedUserMonster.IsSameMonster(monster))
                {
                    return;
                }

                if (cell.IsSet() == false)
                {
                    // 空いていたらパーティにセットする
                    this.SetMonsterIntoCell(monster, cell);

                    // Filling slot 0 also updates the leader-skill panel.
                    if (i == 0)
                    {
                        this.SetLeaderSkillText(cell);
                    }

                    return;
                }
            }
        }

        /// <summary>
        /// Index i of the argument maps to slot i, so the list needs at least as many entries as
        /// there are slots. An empty option clears that slot, and slot 0 refreshes the leader panel
        /// in every case.
        /// </summary>
        public void SetMonsters(List<Option<WrappedUserMonster>> cellControllers)
        {
            // モンスターのセルの数だけ回転させる
            for (int i = 0; i < this.OrganizedMonsterCells.Count; i++)
            {
                var cell = this.OrganizedMonsterCells[i];

                // 引数で受け取ったモンスターが設定されていたらセットし、
                // されていなかったら、セットしない
                Option<WrappedUserMonster> option = cellControllers[i];
                if (option.IsDefined())
                {
                    this.SetMonsterIntoCell(option.Get(), cell);

                }
                else
                {
                    cell.UnSet();
                }

                if (i == 0)
                {
                    this.SetLeaderSkillText(cell);
                }
            }

        }

        /// <summary>
        /// Monsterを指定されたパーティから取り除きます。
        /// </summary>
        /// <param name="monster"></param>
        public void RemoveMonster(WrappedUserMonster monster)
        {
            // Clears every slot holding the monster, not just the first one. If slot 0 is cleared,
            // the panel switches to the "なし" display.
            for (int i = 0; i < this.OrganizedMonsterCells.Count; i++)
            {
                var cell = this.OrganizedMonsterCells[i];
                if (cell.IsSet() && cell.WrappedUserMonster.IsSameMonster(monster))
                {
                    cell.UnSet();

                    if (i == 0)
                    {
                        this.SetLeaderSkillText(cell);
                    }
                }
            }
        }

        /// <summary>
        /// モンスターをパーティ編成から解除します。
        /// </summary>
        public void RemoveMonsters()
        {
            // Only cell contents change; the list itself is not modified while it is iterated.
            var organizedCells = this.OrganizedMonsterCells;

            foreach (var cell in organizedCells)
            {
                if (cell.IsSet())
                {
                    RemoveMonster(cell.WrappedUserMonster);
                }
            }
        }

        /// <summary>
        /// パーティにモンスターが含まれているかどうかをチェックする
        /// </summary>
        /// <param name="monster"></param>
        /// <returns></returns>
        public bool Exists(WrappedUserMonster monster)
        {
            foreach (var cell in this.OrganizedMonsterCells)
            {
                if (cell.IsSet() && cell.WrappedUserMonster.IsSameMonster(monster))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 特定のモンスターがリーダーかどうか
        /// </summary>
        /// <param name="monster"></param>
        /// <returns></returns>
        public bool IsLeaderSetMonster(WrappedUserMonster monster)
        {
            // Slot 0 is the leader. With a team size of 1 the list is empty, and this indexing
            // throws.
            const int start_array_index = 0;
            var cell = this.OrganizedMonsterCells[start_array_index];
            return cell.IsSet() && cell.WrappedUserMonster.IsSameMonster(monster);

        }

        /// <summary>
        /// クリックして選択されたモンスターが何匹目か返す
        /// </summary>
        /// <param name="monster"></param>
        /// <returns></returns>
        public int GetSelectedNumber(WrappedUserMonster monster)
        {
            // Returns the zero-based slot index, e.g. 0 for the leader, or -1 when the monster is
            // in no slot.
            for (int i = 0; i < this.OrganizedMonsterCells.Count; i++)
            {
                var cell = this.OrganizedMonsterCells[i];
                if (cell.IsSet() && cell.WrappedUserMonster.IsSameMonster(monster))
                {
                    return i;
                }

            }
            return -1;
        }

        /// <summary>
        /// モンスター編成画面でモンスターがタップされた時に呼ぶメソッド
        /// </summary>
        /// <param name="monsterCellController"></param>
        public void OnCellTap(UserMonsterCellController monsterCellController)
        {
            // Taps on empty cells, or taps with no subscriber, are dropped.
            if (monsterCellController.IsSet() && onCellTap != null)
            {
                this.onCellTap(monsterCellController.WrappedUserMonster);
            }
        }

        /// <summary>
        /// リーダースキル表示をセットする
        /// </summary>
        /// <param name="cell"></param>
        private void SetLeaderSkillText(UserMonsterCellController cell)
        {
            // There are three display states: unlocked shows the skill in white, locked shows it
            // in gray, and an empty cell or a monster without a leader skill shows "なし" in gray.
            // Lock state comes from LeaderSkill, while the name and description come from
            // Monster.leaderSkill.
            if (cell.IsSet() && cell.WrappedUserMonster.LeaderSkill.IsDefined())
            {
                var leaderSkill = cell.WrappedUserMonster.LeaderSkill.Get();
                // リーダースキルが開放されているモンスターかどうかを判定
                if (leaderSkill.IsLocked())
                {
                    // リーダースキルが未開放の場合、灰色で表示する。
                    this.leaderSkillLabelImage.color = Color.gray;
                    this.leaderSkillNameText.text = cell.WrappedUserMonster.Monster.leaderSkill.name;
                    this.leaderSkillNameText.color = Color.gray;
                    this.leaderSkillDescriptionText.text = cell.WrappedUserMonster.Monster.leaderSkill.description;
                    this.leaderSkillDescriptionText.color = Color.gray;
                }
                else
                {
                    // リーダースキルが開放されている場合、リーダースキルの名前と説明を表示
                    this.leaderSkillLabelImage.color = Color.white;
                    this.leaderSkillNameText.text = cell.WrappedUserMonster.Monster.leaderSkill.name;
                    this.leaderSkillNameText.color = Color.white;
                    this.leaderSkillDescriptionText.text = cell.WrappedUserMonster.Monster.leaderSkill.description;
                    this.leaderSkillDescriptionText.color = Color.white;
                }
            }
            else
            {
                this.leaderSkillLabelImage.color = Color.gray;
                this.leaderSkillNameText.text = this.NonLeaderSkillText;
                this.leaderSkillNameText.color = Color.gray;
                this.leaderSkillDescriptionText.text = "なし";
                this.leaderSkillDescriptionText.color = Color.gray;
            }
        }

    }



}
