/*
 * Picks a size class for an enemy from its battle sprite's proportions and instantiates the
 * matching enemy object as a child. It then shifts the parent sideways by an amount tied to that
 * class, away from the center.
 */
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using UnityEngine;

namespace Selririx.Moefan.Views.Battle
{
	public class EnemyLayoutSetting : SelririxMonoBehaviour
	{
		public enum EnemySize
		{
			XLarge,
			Large,
			Middle,
			Small,
			None
		}

		/// <summary>
		/// Stays None until Initalize runs.
		/// </summary>
		private EnemySize enemySize = EnemySize.None;

		public void Initalize(Monster monster)
		{
			long monsterImageId = monster.GetBattleImageId();
			Sprite sprite = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadBattleImage(monsterImageId);

			float width = sprite.rect.width;
			float height = sprite.rect.height;

			int xAdjustValue = 0;
			int centerXValue = 50;

			GameObject go = null;

			// Wider than tall gives XLarge with no shift. Square gives Large with a shift of 80. A
			// taller sprite is split by its height-to-width ratio: for example, 200x300 (1.5)
			// gives Middle with no shift, and 250x300 (1.2) gives Small with a shift of 180.
			if (width > height) {
				enemySize = EnemySize.XLarge;
				go = InstantiateAsChild(SceneSelririxMonoBehaviour<BattleResourceManager>.Instance.LoadEnemyObject(EnemySize.XLarge));
				xAdjustValue = 0;
			} else if (width == height) {
				enemySize = EnemySize.Large;
				go = InstantiateAsChild(SceneSelririxMonoBehaviour<BattleResourceManager>.Instance.LoadEnemyObject(EnemySize.Large));
				xAdjustValue = 80;
			} else {
				// モンスターが縦に長い場合
				float heightWidthRatio = height / width;
				if (heightWidthRatio >= 1.4f) {
					enemySize = EnemySize.Middle;
					go = InstantiateAsChild(SceneSelririxMonoBehaviour<BattleResourceManager>.Instance.LoadEnemyObject(EnemySize.Middle));
					xAdjustValue = 0;
				} else {
					enemySize = EnemySize.Small;
					go = InstantiateAsChild(SceneSelririxMonoBehaviour<BattleResourceManager>.Instance.LoadEnemyObject(EnemySize.Small));
					xAdjustValue = 180;
				}
			}

			Vector3 originalPosition = go.transform.parent.transform.localPosition;
			// Parents strictly within 50 of the center get no shift, and parents left of -50 shift
			// further left. Any other parent, including one at exactly -50 or 50, shifts right.
			if (originalPosition.x < centerXValue && originalPosition.x > -(centerXValue)) {
				xAdjustValue = 0;
			} else if (originalPosition.x < -(centerXValue)) {
				xAdjustValue *= -1;
			}
			// The shift adds to the parent's current local position, so each call to Initalize
			// moves it again.
			go.transform.parent.transform.localPosition = new Vector3(originalPosition.x + xAdjustValue, originalPosition.y, originalPosition.z);
		}

		public EnemySize GetEnemySize()
		{
			return enemySize;
		}
	}
}
