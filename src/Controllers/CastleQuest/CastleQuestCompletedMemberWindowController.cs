/*
 * Overlay that lists another player's first-clear party. Initialize takes the ranking user and
 * their monsters, writes a header with that user's nickname, builds one tappable monster cell per
 * member, and registers a back-key action that closes the window. Start plays the fade-in tween
 * once the component first runs. OnOk closes the overlay and removes the first back-key action,
 * which pairs with the push done in Initialize.
 */
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Tween.Player.Impl;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.CastleQuest
{
    //====================================================================
    // カステルクエスト 結果画面 初踏破パーティ 表示オーバーレイ
    //====================================================================
    public class CastleQuestCompletedMemberWindowController: OverlayWindowContentController
    {
        public BasicTweenPlayer tweenPlayer;
        public GameObject userMonsterCellPrefab;

        public Text headerText;
        public GameObject userMonsterCellContainer;

        private CastleQuestRankingUser castleRankingUser;
        private List<UserMonster> members;
        
        
        private ConfigurationDao configurationDao;
        private MonsterParameterDao monsterParameterDao;

        void Start()
        {
            tweenPlayer.Play("FadeIn", null);
        }
        
        public void Initialize(CastleQuestRankingUser castleRankingUser, List<UserMonster> members)
        {
            this.castleRankingUser = castleRankingUser;
            this.members = members;

            this.configurationDao = new ConfigurationDao();
            // The parameter DAO is built on the configuration DAO, so both are created here,
            // before InitializeMembers looks up any parameters.
            this.monsterParameterDao = new MonsterParameterDao(configurationDao);
            
            InitializeHeader();
            InitializeMembers();
            
            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(() => Close());
        }

        private void InitializeHeader()
        {
            this.headerText.text = StringExtensions.Formats("{0}さんの初踏破チーム", castleRankingUser.GetNickname());
        }

        private void InitializeMembers()
        {
            // Cells are appended in list order, so an empty members list leaves the container
            // empty.
            foreach (var userMonster in members)
            {
                var cell = Instantiate(userMonsterCellPrefab);
                userMonsterCellContainer.AppendChild(cell);
                
                var cellController = cell.GetComponent<UserMonsterCellController>();

                // Each member's monster is paired with its parameters so the cell can show level
                // and detail. The lookup result is unwrapped with Get, so parameters are expected
                // to exist for every member.
                var monsterParameter = monsterParameterDao.FindBy(userMonster.monster).Get();
                var wrapped = new WrappedUserMonster(userMonster, monsterParameter);

                cellController.DetailEnable = true;
                cellController.OwnerType = UserMonsterCellController.Owner.Other;
                cellController.InfoType = UserMonsterCellController.Info.Level;
                cellController.SetMonster(wrapped);
                cellController.LoadImage();
                cellController.UpdateInfo();
                // Tapping a cell opens that member's detail view. Each lambda captures its own
                // cellController, so each cell shows its own monster.
                cellController.onTap += (obj) =>
                {
                    cellController.ShowDetail();
                };
            }
        }

        public void OnOk()
        {
            this.Close();
            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
        }
    }
}
