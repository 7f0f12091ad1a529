/*
 * Bundles the global menu's tutorial targets into one object, so they can be handed around
 * together. Each of the seven entries (main quest, go-main-quest, gacha, monsters, monster list,
 * menu, option) is a GameObject paired with a Button. Every property is assigned once in the
 * constructor and has a private setter, so the references cannot be swapped after creation.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Common.GlobalMenu
{
	public class GlobalMenuTutorialContainer
	{
		/// <summary>
		/// Each GameObject property is paired with the Button property declared right after it.
		/// </summary>
		public GameObject MainQuestGameObject { get; private set; }
		public Button MainQuestButton { get; private set; }
		public GameObject GoMainQuestGameObject { get; private set; }
		public Button GoMainQuestButton { get; private set; }
		public GameObject GachaGameObject { get; private set; }
		public Button GachaButton { get; private set; }
		public GameObject MonstersGameObject { get; private set; }
		public Button MonstersButton { get; private set; }
		public GameObject MonsterListGameObject { get; private set; }
		public Button MonsterListButton { get; private set; }
		public GameObject MenuGameObject { get; private set; }
		public Button MenuButton { get; private set; }
		public GameObject OptionGameObject { get; private set; }
		public Button OptionButton { get; private set; }
		/// <summary>
		/// Arguments alternate GameObject then Button for each entry; two same-typed arguments
		/// passed in the wrong order still compile. Values are stored as given, so a null argument
		/// is simply returned later by its property.
		/// </summary>
		public GlobalMenuTutorialContainer
		(
			GameObject mainQuestGameObject,
			Button mainQuestButton,
			GameObject goMainQuestGameObject,
			Button goMainQuestButton,
			GameObject gachaGameObject,
			Button gachaButton,
			GameObject monstersGameObject,
			Button monstersButton,
			GameObject monsterListGameObject,
			Button monsterListButton,
			GameObject menuGameObject,
			Button menuButton,
			GameObject optionGameObject,
			Button optionButton
		)
		{
			this.MainQuestGameObject = mainQuestGameObject;
			this.MainQuestButton = mainQuestButton;
			this.GoMainQuestGameObject = goMainQuestGameObject;
			this.GoMainQuestButton = goMainQuestButton;
			this.GachaGameObject = gachaGameObject;
			this.GachaButton = gachaButton;
			this.MonstersGameObject = monstersGameObject;
			this.MonstersButton = monstersButton;
			this.MonsterListGameObject = monsterListGameObject;
			this.MonsterListButton = monsterListButton;
			this.MenuGameObject = menuGameObject;
			this.MenuButton = menuButton;
			this.OptionGameObject = optionGameObject;
			this.OptionButton = optionButton;
		}
	}
}
