/*
 * Icon cell for a monster that may appear in a quest. Given a monster, it loads that monster's
 * icon by battleImageMonsterId and hides the question-mark object. Given none, or when loading
 * throws an IOException, the cell keeps its question-mark look.
 */
using System.IO;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.CastleQuest
{
    //====================================================================
    // カステルクエスト 結果確認選択難易度画面 出現モンスターアイコンセル
    //====================================================================
    public class CastleQuestEncountMonsterCellController : SelririxMonoBehaviour
    {
        public Image monsterIconImage;
        public GameObject questionIconObject;

        public void Initialize(Option<Monster> maybeMonster)
        {
            if (maybeMonster.IsDefined())
            {
                var monster = maybeMonster.Get();
                
                // An IOException from icon loading is swallowed, so a missing icon leaves the cell
                // unchanged instead of breaking the overlay that holds it.
                try
                {
                    Sprite monsterSprite = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadIconImage(monster.battleImageMonsterId);
                    monsterIconImage.overrideSprite = monsterSprite;
                    questionIconObject.SetActive(false);
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
