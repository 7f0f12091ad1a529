/*
 * Shows one check-mark badge on a monster cell by setting the Image's override sprite to match the
 * requested mark type. Numbered marks read a stored number, which SetNumber writes just before it
 * redraws. The main, sub and leader marks each use their own sprite field, and numbered marks pick
 * from a list.
 */
using System;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Common.MonsterCell
{
    public class CheckMarkInfoController : SelririxMonoBehaviour
    {
        public enum CheckMarkType
        {
            MainMark,
            SubMark,
            LeaderMark,
            NumberMark,
        }

        public Image checkMarkImage;
        public Sprite mainCheckSprite;
        public Sprite subCheckSprite;
        public Sprite leaderCheckSprite;
        public List<Sprite> numberCheckSprites;

        /// <summary>
        /// Starts at 0, and 0 draws no number sprite until SetNumber is given a value from 1 to 10.
        /// </summary>
        private int checkNumber;

        private void Awake()
        {
            checkNumber = 0;
        }

        public void UpdateView(CheckMarkType checkMarkType)
        {
            switch (checkMarkType)
            {
                case CheckMarkType.MainMark:
                    checkMarkImage.overrideSprite = mainCheckSprite;
                    break;
                case CheckMarkType.SubMark:
                    checkMarkImage.overrideSprite = subCheckSprite;
                    break;
                case CheckMarkType.LeaderMark:
                    checkMarkImage.overrideSprite = leaderCheckSprite;
                    break;
                case CheckMarkType.NumberMark:
                    // Only the values 1 to 10 map to a sprite; number 3, for example, uses
                    // numberCheckSprites[2]. Any other value leaves the previous override sprite
                    // showing. The list needs at least ten entries to cover the whole range.
                    if (checkNumber > 0 && checkNumber <= 10)
                    {
                        checkMarkImage.overrideSprite = numberCheckSprites[checkNumber - 1];
                    }
                    break;
                default:
                    throw new InvalidOperationException();
            }
        }
        public void SetNumber(int number)
        {
            checkNumber = number;
            this.UpdateView(CheckMarkType.NumberMark);
        }

        public void Show()
        {
            checkMarkImage.enabled = true;
        }

        public void Hide()
        {
            checkMarkImage.enabled = false;
        }
    }
}
