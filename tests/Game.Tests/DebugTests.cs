/*
 * Each test runs host commands through Tap, which treats an empty reply as success and any text as
 * failure. It then reads the screen with show or checks what the overlay saved in
 * ConnectSettingDao and AccountDao. The scenario-check tests write their input files into a
 * desktop that WithDesktop points at the data folder, using Story with TALK replaced by each
 * file's line.
 */
using System;
using System.IO;
using System.Linq;
using Selririx.Moefan.Controllers.Background;
using Selririx.Moefan.Data.Dao;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	// The developer tools: the debug overlay that DebugWindowManager keeps in the global menu, the debugger top scene and
	// the check scenes it and the others open.
	public class DebugTests : SignedInTest
	{
		/// <summary>
		/// A scenario with one background, one monster in the centre and a single talk command,
		/// whose value TALK is replaced per file.
		/// </summary>
		const string Story = "{\"setting\":{\"backgroundId\":1,\"characters\":[{\"id\":1,\"name\":\"スライム\",\"type\":\"Monster\",\"position\":\"Center\"}]},\"scenario\":{\"commands\":[{\"type\":\"Talk\",\"no\":1,\"value\":\"TALK\"}]}}";

		/// <summary>
		/// A non-empty reply fails the test at that command; the open command shows such a reply
		/// for an unknown scene.
		/// </summary>
		void Tap(params string[] commands)
		{
			foreach (var c in commands) {
				Assert.Equal("", Host.Execute(c));
			}
		}

		// The check scenes read scenario files that a writer exports to the desktop; here the desktop is in the data folder
		// (named by the user-dirs file that XDG_CONFIG_HOME points at).
		void WithDesktop(Action<string> run)
		{
			var desktop = Path.Combine(DataDir, "Desktop");
			Write(Path.Combine(DataDir, "config"), "user-dirs.dirs", "XDG_DESKTOP_DIR=\"" + desktop + "\"\n");
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(DataDir, "config"));
			try {
				Directory.CreateDirectory(desktop);
				// Asserted before run, so a runtime that ignores XDG_CONFIG_HOME fails here rather
				// than inside a check scene.
				Assert.Equal(desktop, Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
				run(desktop);
			} finally {
				// Cleared in finally, so later tests see the default desktop even when run throws.
				Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
			}
		}

		static void Write(string dir, string file, string text)
		{
			Directory.CreateDirectory(dir);
			File.WriteAllText(Path.Combine(dir, file), text);
		}

		[Fact]
		public void OverlayShowsTheSaveDataAndChangesTheSettings()
		{
			SignIn();
			// The overlay is hidden until ShowDebugMode. Each change is both shown and saved: the
			// connect type becomes _Debug, the account's resource version goes from 1 to 0, and
			// SetFPS15 sets Application.targetFrameRate to 15.
			Assert.DoesNotContain("UserId", Host.Execute("show"));
			Tap("tap SelririxDebug.ShowDebugMode");
			var show = Host.Execute("show");
			Assert.Contains("UserId:\n " + Player.Id, show);
			Assert.Contains("ResourceVer:\n 1", show);
			Assert.Contains("本番に接続してます", show);
			Tap("tap SelririxDebug.ChangeConnectType");
			Assert.Contains("デバッグに接続してます", Host.Execute("show"));
			Assert.Equal("_Debug", new ConnectSettingDao().Load().Get().connectType);
			Tap("tap SelririxDebug.ResourceVersionDown");
			Assert.Contains("ResourceVer:\n 0", Host.Execute("show"));
			Assert.Equal(0, new AccountDao().Load().Get().resourceVersion);
			Tap("tap SelririxDebug.SetFPS15");
			Assert.Equal(15, Application.targetFrameRate);
			Tap("tap SelririxDebug.EndDebugMode");
			Assert.DoesNotContain("UserId", Host.Execute("show"));
		}

		[Fact]
		public void TheFourCornerGestureOpensTheOverlay()
		{
			SignIn();
			// one press through top right, bottom left, bottom right, bottom left of the 1920x1080 area on the 405x720 screen
			Tap("press 384 453 21 267 384 267 21 267");
			Assert.Contains("UserId:\n " + Player.Id, Host.Execute("show"));
		}

		[Fact]
		public void AHandlersExceptionIsLoggedAndTheHostReadsOn()
		{
			SignIn();
			// An unknown connect type makes ChangeConnectType throw ArgumentException. Standard
			// error is swapped for a writer to catch the log and restored in finally. Tap still
			// gets an empty reply and Home stays shown, so the host keeps reading commands.
			new ConnectSettingDao().Save(new ConnectSetting { connectType = "nowhere" });
			var log = new StringWriter();
			var stderr = Console.Error;
			Console.SetError(log);
			try {
				Tap("tap SelririxDebug.ChangeConnectType");
			} finally {
				Console.SetError(stderr);
			}
			Assert.Contains("ArgumentException", log.ToString());
			Assert.StartsWith("scene: Home", Host.Execute("show"));
		}

		[Fact]
		public void OverlayResetsFilesSwitchesAccountsAndReturns()
		{
			SignIn();
			var icon = Path.Combine(DataDir, "DAT/Resources/Monster/0000000001/image_icon_cmp.png");
			Assert.True(File.Exists(icon));
			// AllReset removes downloaded resources such as the monster icon but keeps the DAT
			// folder. With no old accounts, the account list says so.
			Tap("tap SelririxDebug.AllReset");
			Assert.False(File.Exists(icon));
			Assert.True(Directory.Exists(Path.Combine(DataDir, "DAT")));
			Tap("tap SelririxDebug.ChangeAccount");
			Assert.Contains("accountText: No old accounts", Host.Execute("show"));
			Tap("tap DebugOldAccounts.Close", "tap SelririxDebug.ReturnTitle");
			RunUntilScene("Title");
			Tap("tap SelririxDebug.ReturnHome");
			RunUntilScene("Home");
		}

		[Fact]
		public void DebuggerTopOpensEachCheckScene()
		{
			SignIn();
			Tap("tap SelririxDebug.GotoDebugger");
			RunUntilScene("DebuggersTop");
			Assert.Contains("adIdText: 広告ID:  トラッキング: False", Host.Execute("show"));
			foreach (var go in new[] { "MonsterTest", "MonsterPositionCheck", "EffectTest", "BackgroundCheck", "SoundCheck", "MemoryLoadingTest" }) {
				// DebuggersTop is loaded again each round because the previous GoTo left it.
				Load("DebuggersTop");
				Tap("tap DebuggerTopController.GoTo" + go);
				RunUntilScene(go);
			}
		}

		[Fact]
		public void MemoryLoadingTestLoadsAnEmoteAndGoesToTop()
		{
			SignIn();
			Load("MemoryLoadingTest");
			// Without an id, the scene asks for one. With id 1, the message lists the newest line
			// first, completion above start. Going to top restarts through Boot to Title.
			Tap("tap MemoryLoadingTestController.HandleOnClickLoadEmote");
			Assert.Contains("messageText: please input monster id.", Host.Execute("show"));
			Tap("type monsterIdInputField 1", "tap MemoryLoadingTestController.HandleOnClickLoadEmote");
			Assert.Contains("messageText: complete load emote.\nstart load emote. :1\n", Host.Execute("show"));
			Tap("tap MemoryLoadingTestController.HandleGoToTop");
			RunUntilScene("Boot");
			RunUntilScene("Title");
		}

		[Fact]
		public void MonsterTestBrowsesAndSearchesTheCharacters()
		{
			SignIn();
			Load("MonsterTest");
			Assert.Contains("monsterNameText: スライム", Host.Execute("show"));
			Tap("tap MonsterTestController.OnNextButton");
			Assert.Contains("monsterNameText: ハーピー", Host.Execute("show"));
			// Searching NPC101 jumps to an NPC character, and Prev then steps back from the found
			// one.
			Tap("type searchMonsterIdInputField NPC101", "tap MonsterTestController.OnTapSearchMonsterId");
			var show = Host.Execute("show");
			Assert.Contains("monsterNameText: マスクドティルティン", show);
			Assert.Contains("monsterCategoryText: NPC", show);
			Tap("tap MonsterTestController.OnPrevButton");
			Assert.Contains("monsterNameText: イチゴウ", Host.Execute("show"));
		}

		[Fact]
		public void PositionChecksPlayTheDateAndReadTheTouchArea()
		{
			SignIn();
			Load("MonsterPositionCheck");
			Tap("type monsterIdText 1", "tap MonsterPositionCheckController.OnPlay", "wait 8");
			Assert.Contains("talk: 今日はデートだね！一緒に行こう♪", Host.Execute("show"));
			Load("MonsterHomePositionCheck");
			// The home check shows its touch area as four tab-separated numbers for copying.
			Tap("type monsterIdText 1", "tap MonsterHomePositionCheckController.OnChangeEmoteCharacter", "tap MonsterHomePositionCheckController.UpdateTouchPosition");
			Assert.Contains("copyAndPeast: 200\t300\t320\t800", Host.Execute("show"));
		}

		[Fact]
		public void TheHostOpensACheckSceneByName()
		{
			SignIn();
			Tap("open MonsterHomePositionCheck");
			Assert.StartsWith("scene: MonsterHomePositionCheck", Host.Execute("show"));
			// An unknown scene is reported as the reply text, not thrown.
			Assert.Equal("open: no registered scene Nowhere", Host.Execute("open Nowhere"));
		}

		[Fact]
		public void EffectTesterReplacesTheShownEffect()
		{
			Load("EffectTest");
			// Runs without sign-in. Showing the effect twice leaves one child under
			// InstanceComponent, so a new effect replaces the shown one.
			Tap("tap EffectTester.DisplayEffect", "tap EffectTester.DisplayEffect");
			Host.Settle();
			Assert.Equal(1, GameObject.Find("InstanceComponent").transform.childCount);
		}

		[Fact]
		public void BackgroundCheckStepsThroughTheAreasAndModes()
		{
			SignIn();
			Load("BackgroundCheck");
			// Settles, then demands exactly one BackgroundController, since Single throws
			// otherwise, and gives its class name.
			Func<string> shown = () => { Host.Settle(); return Object.FindObjectsOfType<BackgroundController>().Single().GetType().Name; };
			Assert.Equal("FrozenWorldNormalController", shown());
			Tap("tap BackgroundCheckController.OnChangeMode");
			Assert.Equal("FrozenWorldBossController", shown());
			Tap("tap BackgroundCheckController.Next"); // area 0 has no boss background: back to normal
			Assert.Equal("PandemoniumNormalController", shown());
			Tap("tap BackgroundCheckController.Next");
			Assert.Equal("CherryBlossomWorldNormalController", shown());
			// Two Prev steps from the third area return to the first area in normal mode.
			Tap("tap BackgroundCheckController.Prev", "tap BackgroundCheckController.Prev");
			Assert.Equal("FrozenWorldNormalController", shown());
		}

		[Fact]
		public void SoundCheckListsThePlaysAndStopsTheBgm()
		{
			SignIn();
			Load("SoundCheck");
			var box = Object.FindObjectOfType<Talmevia.uGUI.ComboBox>();
			Assert.Equal(new[] { "home", "title" }, box.Items.Select(i => i.Caption).OrderBy(c => c));
			// Captions are sorted before comparing, so their order in the box does not matter;
			// title is chosen by its index in Items.
			box.SelectedIndex = Array.FindIndex(box.Items, i => i.Caption == "title");
			Tap("tap SoundPlayCheckController.Play");
			Assert.Contains(Object.FindObjectsOfType<AudioSource>(), a => a.isPlaying && a.clip.name.EndsWith("bgm_title"));
			Tap("tap SoundPlayCheckController.Stop");
			// After Stop, no AudioSource plays at all, not just the title bgm.
			Assert.DoesNotContain(Object.FindObjectsOfType<AudioSource>(), a => a.isPlaying);
		}

		[Fact]
		public void DateChecksPlayTheExportedScenarioAndResult()
		{
			SignIn();
			WithDesktop(desktop => {
				var dir = Path.Combine(desktop, "デートシナリオ出力先", "0000000001");
				// The files go under the date export folder for monster 0000000001: the talks
				// before and after the touch scene, and a great result.
				Write(dir, "0_OsawariBefore.json", Story.Replace("TALK", "いってきます"));
				Write(dir, "0_OsawariAfter.json", Story.Replace("TALK", "ただいま"));
				Write(dir, "date_result_great.json", "{\"timeLine\":\"嬉しい\",\"talk\":\"たのしかった!\"}");
				Load("DateScenarioCheck");
				Tap("type monsterIdText 1", "type loveLevelText 0", "tap DateScenarioCheckStageController.OnPlayButton", "wait 8");
				Assert.Contains("talk: いってきます", Host.Execute("show"));
				Tap("tap StoryPlayerController.PressedNext", "wait 3");
				Assert.Contains("talk: ただいま", Host.Execute("show"));
				Tap("tap DateScenarioCheckStageController.GoToDateResultCheck");
				RunUntilScene("DateResultCheck");
				Tap("type monsterId 1", "tap dateResult", "tap DateResultCheckStageController.OnPlayButton");
				// the result talk closes by itself after a few seconds
				Assert.True(Engine.RunUntil(() => Host.Show().Contains("talk: たのしかった!"), 3));
			});
		}

		[Fact]
		public void ScenarioCheckPlaysTheExportedQuestScenario()
		{
			SignIn();
			WithDesktop(desktop => {
				// Quest 10011 gets only a begin story and its title. With no end.json, the end
				// button reports it missing, while begin plays through to the finished message.
				var dir = Path.Combine(desktop + "\\クエストシナリオ出力先", "0000010011");
				Write(dir, "begin.json", Story.Replace("TALK", "はじまり"));
				Write(dir, "begin_title.json", "{\"title\":\"村はずれ\",\"subTitle\":\"はじまり\"}");
				Load("ScenarioCheck");
				Tap("type questIdText 10011", "tap ScenarioCheckStageController.PlayStoryForEnd");
				Assert.Contains("infoText: end.json がないです", Host.Execute("show"));
				Tap("tap ScenarioCheckStageController.PlayStoryForBegin", "wait 5");
				Assert.Contains("talk: はじまり", Host.Execute("show"));
				Tap("tap StoryPlayerController.PressedNext", "wait 5");
				Assert.Contains("infoText: シナリオ再生終了", Host.Execute("show"));
			});
		}
	}
}
