// The host: does what Unity does for the game. It registers each scene with the stage controller(s) on its
// root object, loads Boot, runs the frame loop, and turns typed commands into taps, text input and reads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GameHost
{
	// Scene name (SceneNames) → the stage controller types on its root, by full name; one not in the build is skipped.
	static readonly Dictionary<string, string[]> Scenes = new Dictionary<string, string[]> {
		{ "Boot", new[] { "Selririx.Moefan.Controllers.Boot.BootStageController" } },
		{ "Title", new[] { "Selririx.Moefan.Controllers.Title.TitleController" } },
		{ "Home", new[] { "Selririx.Moefan.Controllers.Home.HomeStageController" } },
		{ "Load", new[] { "Selririx.Moefan.Controllers.Load.LoadStageController" } },
		{ "ResourceDownload", new[] { "Selririx.Moefan.Controllers.ResourceDownload.ResourceDownloadStageController" } },
		{ "GameStart", new[] { "Selririx.Moefan.Controllers.GameStart.GameStartController" } },
		{ "QuestTop", new[] { "Selririx.Moefan.Controllers.Quest.QuestTopController" } },
		{ "QuestPreparation", new[] { "Selririx.Moefan.Controllers.QuestPreparation.QuestPreparationController" } },
		{ "CastleQuestTop", new[] { "Selririx.Moefan.Controllers.CastleQuest.CastleQuestTopController" } },
		{ "Battle", new[] { "Selririx.Moefan.Controllers.Battle.BattleController" } },
		{ "BattleResult", new[] { "Selririx.Moefan.Controllers.BattleResult.BattleResultController" } },
		{ "BattleStory", new[] { "Selririx.Moefan.Controllers.BattleStory.BattleStoryStageController" } },
		{ "MonsterList", new[] { "Selririx.Moefan.Controllers.MonsterList.MonsterCatalogController" } },
		{ "EnhancementMonster", new[] { "Selririx.Moefan.Controllers.MonsterList.MonsterEnhancementController" } },
		{ "EvolutionMonster", new[] { "Selririx.Moefan.Controllers.MonsterList.Evolution.MonsterEvolutionController" } },
		{ "EvolutionDirector", new[] { "Selririx.Moefan.Controllers.MonsterList.Evolution.EvolutionDirectorStageController", "Selririx.Moefan.Managers.Evolve.EvolveSoundManager" } },
		{ "Gacha", new[] { "Selririx.Moefan.Controllers.Gacha.GachaController" } },
		{ "GachaDirector", new[] { "Selririx.Moefan.Controllers.GachaDirector.GachaDirectorStageController" } },
		{ "GachaResult", new[] { "Selririx.Moefan.Controllers.GachaResult.GachaResultStageController" } },
		{ "DateTop", new[] { "Selririx.Moefan.Controllers.Date.DateTopStageController" } },
		{ "DateTalk", new[] { "Selririx.Moefan.Controllers.Date.DateTalkStageController" } },
		{ "DateResult", new[] { "Selririx.Moefan.Controllers.Date.DateResultStageController" } },
		{ "Mission", new[] { "Selririx.Moefan.Controllers.Mission.MissionTopController" } },
		{ "Friend", new[] { "Selririx.Moefan.Controllers.Friend.FriendStageController" } },
		{ "SerialCode", new[] { "Selririx.Moefan.Controllers.SerialCode.SerialCodeStageController" } },
		{ "Kitchen", new[] { "Selririx.Moefan.Controllers.Kitchen.KitchenStageController" } },
		{ "Dining", new[] { "Selririx.Moefan.Controllers.Dining.DiningTopController" } },
		{ "Album", new[] { "Selririx.Moefan.Controllers.Album.AlbumMonsterCatalogController" } },
		{ "ScenarioAlbum", new[] { "Selririx.Moefan.Controllers.ScenarioAlbum.ScenarioAlbumStageController" } },
		{ "TutorialStory1", new[] { "Selririx.Moefan.Controllers.Tutorial.Story1.TutorialStory1Controller" } },
		{ "TutorialDate1", new[] { "Selririx.Moefan.Controllers.Tutorial.Date1.TutorialDateController" } },
		{ "TutorialMonsterSelect1", new[] { "Selririx.Moefan.Controllers.Tutorial.MonsterSelect1.TutorialMonsterSelect1Controller" } },
		{ "DebuggersTop", new[] { "Selririx.Moefan.DebugMode.DebuggerTopController" } },
		{ "MemoryLoadingTest", new[] { "Selririx.Moefan.DebugMode.MemoryLoadingTestController" } },
		{ "MonsterTest", new[] { "Selririx.Moefan.Controllers.MonsterTest.MonsterTestController" } },
		{ "MonsterPositionCheck", new[] { "Selririx.Moefan.Controllers.MonsterTest.MonsterPositionCheckController" } },
		{ "EffectTest", new[] { "Selririx.Moefan.DebugMode.EffectTester" } },
		{ "BackgroundCheck", new[] { "Selririx.Moefan.Controllers.Background.BackgroundCheckController" } },
		{ "SoundCheck", new[] { "Selririx.Moefan.DebugMode.SoundPlayCheckController" } },
		{ "DateScenarioCheck", new[] { "Selririx.Moefan.Controllers.MonsterTest.DateScenarioCheckStageController" } },
		{ "DateResultCheck", new[] { "Selririx.Moefan.Controllers.MonsterTest.DateResultCheckStageController" } },
		{ "ScenarioCheck", new[] { "Selririx.Moefan.Controllers.MonsterTest.ScenarioCheckStageController" } },
		{ "MonsterHomePositionCheck", new[] { "Selririx.Moefan.Controllers.MonsterTest.MonsterHomePositionCheckController" } },
	};

	// Quiet time that ends a settle: the loop stops once nothing was busy for this long (simulated seconds).
	const float QuietSeconds = 5f;
	const float SettleSeconds = 30f;

	static bool waitsForWorkers;

	// A `wait` runs at once and a `show` right after it prints the screen as it stands, so a text that stays a few
	// seconds can be read.
	bool waited;

	public static void Register()
	{
		// The game hands file work to its worker threads (the *ThreadManager classes) and a coroutine of theirs polls
		// for the result once a frame, as in Unity; while one polls, frames keep pace with real time.
		if (!waitsForWorkers) {
			waitsForWorkers = true;
			// (the login's database download waits on MultiThreadManager's workers from its DownloadProcessor)
			Engine.AddBusyCheck(() => Engine.RunningCoroutines.Any(r => r.GetType().DeclaringType?.Name.EndsWith("ThreadManager") == true || r.GetType().DeclaringType?.Name == "DownloadProcessor"));
		}
		var game = typeof(Selririx.Framework.SelririxMonoBehaviour).Assembly;
		// The project's script order: the album's list starts before the album hands it the saved filter.
		Engine.SetScriptOrder(game.GetType("Selririx.Moefan.Controllers.Album.FilterAlbumMonsterListController"), -1);
		foreach (var scene in Scenes) {
			var types = scene.Value.Select(n => game.GetType(n)).Where(t => t != null).ToArray();
			if (types.Length > 0) {
				Engine.RegisterScene(scene.Key, types);
			}
		}
	}

	public void Start()
	{
		Register();
		Engine.LoadScene("Boot");
	}

	public void Settle()
	{
		Engine.Settle(SettleSeconds, QuietSeconds);
	}

	public string Execute(string line)
	{
		var parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 0) {
			return "";
		}
		if (parts[0] != "wait" && !(waited && parts[0] == "show")) {
			Settle();
		}
		// The game has quit (Application.Quit): the app has ended there and no command runs.
		if (Application.QuitRequested) {
			return "";
		}
		waited = parts[0] == "wait";
		try {
			return Run(parts, line);
		} catch (Exception e) {
			// As in Unity, a handler's exception is logged and the game goes on.
			Debug.LogException(e is TargetInvocationException ? e.InnerException : e);
			return "";
		}
	}

	string Run(string[] parts, string line)
	{
		switch (parts[0]) {
		case "tap":
			return parts.Length > 1 ? Tap(parts[1], parts.Length > 2 ? parts[2] : null) : "tap: name missing";
		case "type":
			return parts.Length > 1 ? Type(parts[1], parts.Length > 2 ? parts[2] : "") : "type: name missing";
		case "wait":
			Engine.Run(float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture));
			return "";
		case "show":
			return Show();
		case "link":
			return parts.Length > 1 ? Link(parts[1]) : "link: address missing";
		case "open":
			// as the editor's play opens a scene
			if (parts.Length < 2 || !Engine.IsRegistered(parts[1])) {
				return "open: no registered scene " + (parts.Length > 1 ? parts[1] : "");
			}
			Engine.LoadScene(parts[1]);
			return "";
		case "back":
			// the device's back key: a shown web view, a native view over the game, takes it (Android's key code 4)
			var webView = NewestWebView();
			if (webView != null) {
				webView.SendKeyCode(4);
				return "";
			}
			// else the game's Input sees it (Android's Escape): down for a frame, then up
			Input.SetKey(KeyCode.Escape, true);
			Engine.Frame();
			Input.SetKey(KeyCode.Escape, false);
			Engine.Frame();
			return "";
		case "press":
			return Press(line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Skip(1).Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray());
		default:
			return "unknown command: " + parts[0];
		}
	}

	static IEnumerable<GameObject> Active()
	{
		return Engine.AllObjects.Where(o => o != null && o.activeInHierarchy);
	}

	string Tap(string target, string index)
	{
		var dot = target.LastIndexOf('.');
		var n = index == null ? 0 : int.Parse(index) - 1;
		var byName = Active().Where(o => o.name == target).Skip(n).FirstOrDefault();
		if (byName != null || dot < 0) {
			if (byName == null) {
				return "tap: no active object " + target;
			}
			// A press reaches IMGUI first: each active behaviour's OnGUI sees a MouseDown event, as in Unity.
			Event.current = new Event { type = EventType.MouseDown };
			foreach (var b in Active().SelectMany(o => o.GetComponents<MonoBehaviour>()).Where(b => b != null && b.enabled).ToArray()) {
				try {
					b.GetType().GetMethod("OnGUI", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null)?.Invoke(b, null);
				} catch (TargetInvocationException e) {
					Debug.LogException(e.InnerException, b);
				}
			}
			Event.current = new Event { type = EventType.Repaint };
			var data = new PointerEventData(EventSystem.current) { position = Vector2.zero };
			foreach (var h in byName.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
			foreach (var h in byName.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
			foreach (var h in byName.GetComponents<IPointerClickHandler>()) h.OnPointerClick(data);
			foreach (var b in byName.GetComponents<MonoBehaviour>()) {
				b.GetType().GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null)?.Invoke(b, null);
			}
			return "";
		}
		var typeName = target.Substring(0, dot);
		var methodName = target.Substring(dot + 1);
		var component = Active().SelectMany(o => o.GetComponents<MonoBehaviour>())
			.Where(c => c != null && c.enabled && c.GetType().Name == typeName).Skip(n).FirstOrDefault();
		if (component == null) {
			return "tap: no active " + typeName;
		}
		foreach (var m in component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(m => m.Name == methodName)) {
			var ps = m.GetParameters();
			if (ps.Length == 0) {
				m.Invoke(component, null);
				return "";
			}
			if (ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(component)) {
				m.Invoke(component, new object[] { component });
				return "";
			}
		}
		return "tap: no public method " + target;
	}

	string Type(string name, string text)
	{
		// `type NAME N TEXT` fills the N-th active field of that name
		var n = Regex.Match(text, @"^(\d+) ");
		var field = Active().Where(o => o.name == name).SelectMany(o => o.GetComponents<InputField>()).Skip(n.Success ? int.Parse(n.Groups[1].Value) - 1 : 0).FirstOrDefault();
		if (field == null) {
			return "type: no active input field " + name;
		}
		field.text = text.Substring(n.Length);
		field.SendEndEdit();
		return "";
	}

	// A tap on a link (e.g. uniwebview://close) of the newest open web page: the page's message reaches the game.
	string Link(string address)
	{
		var view = NewestWebView();
		if (view == null) {
			return "link: no open web view";
		}
		view.SendMessageFromPage(address);
		return "";
	}

	// The newest open web view: a native view over the game, the one on top.
	static UniWebView NewestWebView()
	{
		return Active().SelectMany(o => o.GetComponents<UniWebView>()).LastOrDefault();
	}

	// One continuous press through the points (screen pixels: x y ...), a frame at each, then the release.
	string Press(float[] xy)
	{
		for (int i = 0; i + 1 < xy.Length; i += 2) {
			Input.mousePosition = new Vector3(xy[i], xy[i + 1], 0f);
			Input.SetMouseButton(0, true);
			Engine.Frame();
		}
		Input.SetMouseButton(0, false);
		Engine.Frame();
		return "";
	}

	public string Show()
	{
		var sb = new StringBuilder();
		sb.Append("scene: ").Append(Engine.CurrentScene).Append('\n');
		foreach (var o in Active()) {
			foreach (var text in o.GetComponents<Text>()) {
				if (text.enabled) {
					sb.Append(o.name).Append(": ").Append(text.text).Append('\n');
				}
			}
			foreach (var view in o.GetComponents<UniWebView>()) {
				sb.Append("webview: ").Append(view.url ?? view.baseUrl).Append('\n');
				foreach (Match link in Regex.Matches(view.htmlString ?? "", "href=\"([^\"]*)\"")) {
					sb.Append("link: ").Append(System.Net.WebUtility.HtmlDecode(link.Groups[1].Value)).Append('\n');
				}
			}
		}
		return sb.ToString();
	}
}
