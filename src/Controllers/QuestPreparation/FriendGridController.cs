/*
 * One selectable cell of the helper list. The first Initialize fills it from a UserQuestHelper: it
 * looks up the leader monster's parameter and shows that monster as Owner.Other, with details on
 * and the protect and favorite marks off. It then sets the nickname, the level and the gacha
 * points, which depend on whether the helper is a friend. The parameterless Initialize empties the
 * cell and sets IsGridNotChosen. Either way, a tap on the monster cell raises onSelected with this
 * grid.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Controllers.QuestPreparation
{
	/// <summary>
	/// One helper cell of the helper select: the helper's leader monster with name, level and the
	/// gacha points a helper gives. Initialized without a helper it is the "no helper" cell.
	/// </summary>
	public class FriendGridController : SelririxMonoBehaviour
	{
		public UserMonsterCellController userMonsterCellController;
		public Text nameText;
		public Text levelText;
		public Text gachaPointText;

		/// <summary>
		/// The empty default handler lets OnTap call onSelected(this) without a null check when
		/// nobody has subscribed.
		/// </summary>
		public event Action<FriendGridController> onSelected = c => { };

		public bool IsGridNotChosen { get; private set; }

		public void Initialize(UserQuestHelper userQuestHelper, Configuration configuration)
		{
			IsGridNotChosen = false;
			// Get throws InvalidOperationException when no parameter matches the leader's monster,
			// so the cell is left unfilled.
			MonsterParameter parameter = new MonsterParameterDao(new ConfigurationDao()).FindBy(userQuestHelper.user.leaderUserMonster.monster).Get();
			userMonsterCellController.SetMonster(new WrappedUserMonster(userQuestHelper.user.leaderUserMonster, parameter));
			userMonsterCellController.OwnerType = UserMonsterCellController.Owner.Other;
			userMonsterCellController.DetailEnable = true;
			userMonsterCellController.MarkableProtect = false;
			userMonsterCellController.MarkableFavorite = false;
			userMonsterCellController.InfoType = UserMonsterCellController.Info.LevelOrRarity;
			userMonsterCellController.LoadImage();
			userMonsterCellController.UpdateInfo();
			userMonsterCellController.onTap += c => OnTap();

			nameText.text = userQuestHelper.user.GetNickname();
			levelText.text = string.Format("Lv.{0}", userQuestHelper.user.level);
			// Example: a friend with giveGachaPointForFriend 10 shows "+10", and any other helper
			// shows giveGachaPointForOther instead.
			gachaPointText.text = string.Format("+{0}", userQuestHelper.isFriend ? configuration.giveGachaPointForFriend : configuration.giveGachaPointForOther);
		}

		public void Initialize()
		{
			IsGridNotChosen = true;
			userMonsterCellController.UnSet();
			userMonsterCellController.onTap += c => OnTap();
			nameText.text = string.Empty;
			levelText.text = string.Empty;
			gachaPointText.text = string.Empty;
		}

		public UserMonsterCellController GetUserMonsterCellController()
		{
			return userMonsterCellController;
		}

		public void OnTap()
		{
			onSelected(this);
		}
	}
}
