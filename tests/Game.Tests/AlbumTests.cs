using System.Linq;
using Selririx.Moefan.Controllers.Album;
using Selririx.Moefan.Controllers.Common.MonsterCell.Detail;
using Selririx.Moefan.Controllers.ScenarioAlbum;
using Selririx.Moefan.Data.Dao;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The monster catalogue (Album, from Home's menu) and the story album (ScenarioAlbum).
	public class AlbumTests : SignedInTest
	{
		void Open(string scene)
		{
			SignInToGacha();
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

		static T[] Active<T>() where T : Component
		{
			return Object.FindObjectsOfType<T>().Where(c => c.gameObject.activeInHierarchy).ToArray();
		}



		[Fact]
		public void BrowsesAlbumsAndChapters()
		{
			Open("ScenarioAlbum");
			Assert.Equal(2, Active<ScenarioAlbumCellController>().Length);
			Assert.Contains("albumLabelText: メインストーリー", Host.Show());
			Assert.Equal(3, Active<ScenarioAlbumEpisodeCellController>().Length);
			Host.Execute("tap ScenarioAlbumCellController.HandleOnClick 2");
			Assert.Contains("albumLabelText: 特別編", Host.Show());
		}




	}
}
