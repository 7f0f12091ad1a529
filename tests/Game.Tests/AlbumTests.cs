/*
 * Drives the monster catalogue and the story album through Host.Execute commands, then checks the
 * Host.Show text, the count of active cells and the data the DAOs saved. Every test starts with
 * Open, which signs in, marks the album sub-tutorial finished and brings the wanted scene up from
 * Home.
 */
using System.Linq;
using Selririx.Moefan.Controllers.Album;
using Selririx.Moefan.Controllers.Common.MonsterCell.Detail;
using Selririx.Moefan.Controllers.Common.MonsterGet;
using Selririx.Moefan.Controllers.MonsterList.Filter;
using Selririx.Moefan.Controllers.ScenarioAlbum;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The monster catalogue (Album, from Home's menu) and the story album (ScenarioAlbum).
	public class AlbumTests : SignedInTest
	{
		/// <summary>
		/// finishedAlbum is saved before Home loads. The catalogue is reached only through Home's
		/// SubCommandController button, and other scenes are reached by loading them. setUp goes to
		/// SignInToGacha unchanged, so a test can change the player before sign-in.
		/// </summary>
		void Open(string scene, System.Action<GameServer.Player> setUp = null)
		{
			SignInToGacha(setUp);
			var dao = new SubTutorialStatusDao();
			var status = dao.LoadOrNew();
			status.finishedAlbum = true;
			dao.Save(status);
			Load("Home");
			if (scene == "Album") {
				Host.Execute("tap SubCommandController.OnAlbumButtonDown");
			} else {
				Load(scene);
			}
			RunUntilScene(scene);
			Host.Settle();
		}

		/// <summary>
		/// Counts only components whose GameObject is active in the hierarchy, so cells that exist
		/// but are hidden are left out.
		/// </summary>
		static T[] Active<T>() where T : Component
		{
			return Object.FindObjectsOfType<T>().Where(c => c.gameObject.activeInHierarchy).ToArray();
		}

		[Fact]
		public void CatalogueShowsTheOwnedCountAndSortsAndFilters()
		{
			Open("Album");
			// gotCount is 1 with five cells shown. After the water filter is confirmed, two cells
			// remain, and the water kind is stored in the Album sort-filter config, so the filter
			// outlasts the scene.
			Assert.Contains("gotCount: 1", Host.Show());
			Assert.Equal(5, Active<AlbumMonsterCellController>().Length);
			Host.Execute("tap AlbumMonsterCatalogController.OnTapSortAndFilter");
			Host.Execute("tap ElementWater");
			Host.Execute("tap okButton");
			Host.Settle();
			Assert.Equal(2, Active<AlbumMonsterCellController>().Length);
			var config = new UserMonsterListSortFilterConfigDao().FindByDetailKind(UserMonsterListSortFilterConfig.DetailKind.Album).Get();
			Assert.Contains(MonsterListFilterOptionController.Kind.ElementWater, config.GetFilterKinds());
		}

		[Fact]
		public void TheSavedFilterIsActiveOnTheNextVisit()
		{
			Open("Album");
			Host.Execute("tap AlbumMonsterCatalogController.OnTapSortAndFilter");
			Host.Execute("tap ElementWater");
			Host.Execute("tap okButton");
			// Loaded directly, not through Home, the catalogue still applies the saved filter: two
			// cells are shown, and the button label marks the filter as in use.
			Load("Album");
			Assert.Equal(2, Active<AlbumMonsterCellController>().Length);
			Assert.Contains("buttonLabelText: フィルター使用中", Host.Show());
		}

		[Fact]
		public void OpensAMonsterDetailAndReturnsHome()
		{
			Open("Album");
			Host.Execute("tap AlbumMonsterCellController.OnCellTap");
			Assert.NotEmpty(Active<UserMonsterDetailWindowController>());
			Assert.Contains("monsterNameValue: スライム", Host.Show());
			Host.Execute("tap AlbumMonsterCatalogController.OnTapReturnButton");
			RunUntilScene("Home");
		}

		[Fact]
		public void BrowsesAlbumsAndChapters()
		{
			Open("ScenarioAlbum");
			// The number after a tapped method picks the matching cell, counting from 1. So album
			// cell 2 switches the label from メインストーリー to 特別編.
			Assert.Equal(2, Active<ScenarioAlbumCellController>().Length);
			Assert.Contains("albumLabelText: メインストーリー", Host.Show());
			Assert.Equal(3, Active<ScenarioAlbumEpisodeCellController>().Length);
			Host.Execute("tap ScenarioAlbumCellController.HandleOnClick 2");
			Assert.Contains("albumLabelText: 特別編", Host.Show());
		}

		[Fact]
		public void ReplaysAQuestStoryAndComesBack()
		{
			Open("ScenarioAlbum");
			// Episode 3 is a quest story played in BattleStory, and skipping it returns to
			// ScenarioAlbum.
			Host.Execute("tap ScenarioAlbumEpisodeCellController.HandleOnClick 3");
			RunUntilScene("BattleStory");
			Host.Execute("wait 3");
			Assert.Contains("talk: 村はずれに魔物が出たみたい。", Host.Show());
			Host.Execute("tap BattleStoryStageController.Skip");
			RunUntilScene("ScenarioAlbum");
		}

		[Theory]
		[InlineData(1, "TutorialStory1")]
		[InlineData(2, "TutorialDate1")]
		public void ReplaysTheTutorialStoryAndDate(int episode, string scene)
		{
			Open("ScenarioAlbum");
			Host.Execute("tap ScenarioAlbumEpisodeCellController.HandleOnClick " + episode);
			RunUntilScene(scene);
		}

		[Fact]
		public void PlaysAnAdvertisementStory()
		{
			Open("ScenarioAlbum");
			Host.Execute("tap ScenarioAlbumCellController.HandleOnClick 2");
			Host.Execute("tap ScenarioAlbumEpisodeCellController.HandleOnClick");
			Host.Execute("wait 3");
			Assert.Contains("新しい仲間が来たよ！", Host.Show());
		}

		[Fact]
		public void ShowsAMonsterFirstGetScene()
		{
			Open("ScenarioAlbum");
			// A monster's window titles its first episode 初ゲット. That cell replays the get
			// direction in place, and nextStepButtons0 closes it back to the window's cells.
			Host.Execute("tap MonsterScenarioAlbumCellController.HandleOnClick");
			Host.Execute("tap AlbumMonsterCellController.OnCellTap");
			Assert.Contains("titleText: 初ゲット", Host.Show());
			Host.Execute("tap MonsterScenarioCellController.OnClick");
			Host.Execute("wait 3");
			Assert.NotEmpty(Active<MonsterGetDirectionController>());
			Assert.Contains("monsterNameValue: スライム", Host.Show());
			Host.Execute("tap nextStepButtons0");
			Host.Execute("wait 1");
			Assert.Empty(Active<MonsterGetDirectionController>());
			Assert.NotEmpty(Active<MonsterScenarioCellController>());
		}

		[Fact]
		public void ReplaysAMonsterDateAndComesBack()
		{
			// With love level 3 on the first monster, set before sign-in, the window shows 素敵なデート.
			// Its second cell plays the date in DateTalk, and skipping comes back with the window
			// open again.
			Open("ScenarioAlbum", p => p.Monsters[0].LoveLevel = 3);
			Host.Execute("tap MonsterScenarioAlbumCellController.HandleOnClick");
			Host.Execute("tap AlbumMonsterCellController.OnCellTap");
			Host.Execute("wait 1");
			Assert.Contains("titleText: 素敵なデート", Host.Show());
			Host.Execute("tap MonsterScenarioCellController.OnClick 2");
			RunUntilScene("DateTalk");
			Host.Execute("tap DateTalkStageController.Skip");
			RunUntilScene("ScenarioAlbum");
			Host.Settle();
			Assert.NotEmpty(Active<MonsterScenarioAlbumDetailWindowController>());
		}

		[Fact]
		public void ClosesAMonsterStoryWindowAndGoesBackHome()
		{
			Open("ScenarioAlbum");
			Host.Execute("tap MonsterScenarioAlbumCellController.HandleOnClick");
			Host.Execute("tap AlbumMonsterCellController.OnCellTap");
			Host.Execute("tap MonsterScenarioAlbumDetailWindowController.OnCloseButton");
			Host.Settle();
			Assert.Empty(Active<MonsterScenarioAlbumDetailWindowController>());
			// Escape, held through one 0.1 second engine run and then released, acts as the back
			// key. Once the window is closed, it takes ScenarioAlbum back to Home.
			Input.SetKey(KeyCode.Escape, true);
			Engine.Run(0.1f);
			Input.SetKey(KeyCode.Escape, false);
			RunUntilScene("Home");
		}
	}
}
