/*
 * Shows a ranking badge by mapping a CastleCompletedRank to one of four inspector-assigned sprites
 * on a single Image, and hides the Image for any rank outside first, second, third and others.
 */
using Selririx.Framework;
using static Selririx.Moefan.Models.Entities.User;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.CastleQuest
{
    //====================================================================
    // カステルクエスト ランキング ランクバッジ
    //====================================================================
    public class CastleQuestBadgeController : SelririxMonoBehaviour
    {
        public Image badgeImage;
        public Sprite rank1Sprite;
        public Sprite rank2Sprite;
        public Sprite rank3Sprite;
        public Sprite rankOtherSprite;

        public void SetCastleCompletedRank(CastleCompletedRank castleCompletedRank)
        {
            // The image is enabled first so that a badge hidden by an earlier call shows again.
            // Only the final else branch turns it off, for a rank value that has no sprite.
            badgeImage.enabled = true;
            if (castleCompletedRank == CastleCompletedRank.RankFirst)
            {
                badgeImage.sprite = rank1Sprite;
            }
            else if (castleCompletedRank == CastleCompletedRank.RankSecond)
            {
                badgeImage.sprite = rank2Sprite;
            }
            else if (castleCompletedRank == CastleCompletedRank.RankThird)
            {
                badgeImage.sprite = rank3Sprite;
            }
            else if (castleCompletedRank == CastleCompletedRank.RankOthers)
            {
                badgeImage.sprite = rankOtherSprite;
            }
            else
            {
                badgeImage.enabled = false;
            }
        }
    }
}
