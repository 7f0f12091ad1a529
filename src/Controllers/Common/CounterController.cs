/*
 * Shows a long value in a Text with an optional cap, comma grouping, plus sign and suffix. Num is
 * the target value, while CurrentNum is what is currently displayed. SetNum jumps straight to a
 * value. AddNum with a positive time sets Num at once and starts a coroutine that steps the
 * displayed value frame by frame using TimeManager's delta time. The coroutine fires onSetNum
 * whenever the shown integer changes and onAddNumAfter at the end. Skip or IsRequestedToForward
 * ends the animation early, snapping the display to Num.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Selririx.Moefan.Utils;
using Selririx.Moefan.Managers;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.Common
{
    /// <summary>
    /// 数値カウンターコントローラー.
    /// </summary>
    public class CounterController : SelririxMonoBehaviour
    {
        /// <summary>
        /// 制御先テキスト.
        /// </summary>
        public Text text;

        /// <summary>
        /// 初期表示値.
        /// </summary>
        public int initialNum;
        
        /// <summary>
        /// 接尾語
        /// </summary>
        public string numSuffix = string.Empty;

        /// <summary>
        /// カウンターが動くのをスキャップさせるか.
        /// </summary>
        private bool isSkip;

        /// <summary>
        /// [+]記号付きで表示.
        /// </summary>
        public bool isShowingPlusSign = false;
        
        /// <summary>
        /// カンマ付きで表示するか.
        /// </summary>
        public bool isShowingComma = false;
        
        /// <summary>
        /// 制限する最大値.
        /// </summary>
        public Option<long> MaxNum;

        /// <summary>
        /// 数値が設定される時に呼ばれるコールバック.
        /// </summary>
        private Action<long> onSetNumCallback = (num) => { };
        
        /// <summary>
        /// 数値が加算された後に呼ばれるコールバック.
        /// </summary>
        private Action<long, long, long> onAddNumAfterCallback = (startNum, deltaNum, finalNum) => { };
        
        /// <summary>
        /// アニメーション遷移中（加算中）に進めるボタンを押下し遷移ボタンがDisableになるかどうかのフラグ.
        /// </summary>
        public bool IsRequestedToForward { get; set; }

        /// <summary>
        /// 現在設定されている表示値.
        /// </summary>
        public long Num { get; private set; }

        /// <summary>
        /// 現在表示されている表示値.
        /// </summary>
        public long CurrentNum { get; private set; }
        
        /// <summary>
        /// 数値が設定される時に呼ばれるコールバックイベント登録.
        /// </summary>
        public event Action<long> onSetNum { add { onSetNumCallback += value; } remove { onSetNumCallback -= value; } }
        
        /// <summary>
        /// 数値が加算された後に呼ばれるコールバックイベント登録.
        /// </summary>
        public event Action<long, long, long> onAddNumAfter { add { onAddNumAfterCallback += value; } remove { onAddNumAfterCallback -= value; } }

        /// <summary>
        /// 起動時処理.
        /// </summary>
        void Awake()
        {
            IsRequestedToForward = false;
            // Awake resets the cap to none, so a MaxNum assigned before Awake is discarded; it has
            // to be set afterwards.
            MaxNum = new None<long>();
            // The inspector's initialNum is shown right away and already fires onSetNum to any
            // handlers attached so far.
            SetNum(initialNum);
        }

        /// <summary>
        /// 最大値制限.
        /// </summary>
        /// <returns>最大値を制限した数値.</returns>
        /// <param name="num">判定する数値.</param>
        private long LimitNumAsMax(long num)
        {
            // Upper bound only; for example, with MaxNum 999, 1200 becomes 999 while -5 stays -5,
            // and with no cap the input is returned unchanged.
            return MaxNum
                .Map(maxNum => StructUtil.Wrap((num > maxNum) ? maxNum : num))
                .GetOrElse(num);
        }

        /// <summary>
        /// 表示値を設定.
        /// </summary>
        /// <param name="num">設定する表示値.</param>
        public void SetNum(long num)
        {
            Num = LimitNumAsMax(num);
            SetTextNum(Num);
            onSetNumCallback(Num);
        }

        /// <summary>
        /// 表示値を加算.
        /// </summary>
        /// <param name="deltaNum">加算する表示値.</param>
        /// <param name="time">加算するまでにかける時間.</param>
        public void AddNum(long deltaNum, float time = 0f)
        {
            long startNum = Num;
            // For example, Num 900, deltaNum 200 and MaxNum 999 give finalNum 999.
            long finalNum = LimitNumAsMax(Num + deltaNum);
            if (time <= 0f)
            {
                SetNum(finalNum);
            }
            else
            {
                // Num jumps to the final value at once, so readers of Num see the target while
                // CurrentNum lags behind during the animation.
                Num = finalNum;
                AddTextNum(startNum, deltaNum, time);
            }
        }

        /// <summary>
        /// カウンターアニメーションを終える.
        /// </summary>
        public void Skip()
        {
            isSkip = true;
        }

        /// <summary>
        /// 表示する文字の整形.
        /// </summary>
        /// <returns>整形された文字.</returns>
        /// <param name="num">表示する数値.</param>
        private string FormatNum(long num)
        {
            // "{0:#,0}" adds group separators, so 1234567 becomes "1,234,567" under a culture that
            // uses commas.
            string formatNum = isShowingComma ? string.Format("{0:#,0}", num) : num.ToString();
            // Zero and negative values get no plus sign; negatives keep their own minus sign.
            if(isShowingPlusSign && num > 0)
            {
                formatNum = "+" + formatNum;
            }
            return formatNum + numSuffix;
        }

        /// <summary>
        /// テキストフィールドの数値を設定.
        /// </summary>
        /// <param name="num">テキストフィールドに設定する数値.</param>
        private void SetTextNum(long num)
        {
            CurrentNum = num;
            // CurrentNum is updated even when no Text is assigned.
            if(text != null)
            {
                text.text = FormatNum(CurrentNum);
            }
        }

        /// <summary>
        /// テキストフィールドの数値を加算.
        /// </summary>
        /// <param name="startNum">起点の数値.</param>
        /// <param name="deltaNum">加算する数値.</param>
        /// <param name="time">加算にかける時間.</param>
        private void AddTextNum(long startNum, long deltaNum, float time)
        {
            StartCoroutine(DoAddTextNum(startNum, deltaNum, time));
        }

        /// <summary>
        /// テキストフィールドの数値を加算（コルーチン）.
        /// </summary>
        /// <returns>数値を加算するコルーチン.</returns>
        /// <param name="startNum">起点の数値.</param>
        /// <param name="deltaNum">加算する数値.</param>
        /// <param name="time">加算にかける時間.</param>
        IEnumerator DoAddTextNum(long startNum, long deltaNum, float time)
        {
            // Speed is the raw, uncapped delta divided by time; for example, deltaNum 300 over 2
            // seconds gives 150 per second, so a capped end is reached sooner.
            float nps = deltaNum / time;

            float start = startNum;
            float end = LimitNumAsMax(startNum + deltaNum);

            Func<bool> checker;
            // The loop condition follows the direction of change; when start equals end, the check
            // fails at once and only the final snap runs.
            if (start < end)
            {
                checker = () => start < end;
            }
            else
            {
                checker = () => start > end;
            }

            long previous = startNum;
            long current = startNum;
            // The flag is cleared here, so a Skip made before the animation starts has no effect
            // on it.
            isSkip = false;
            while (checker())
            {
                // This flag is not reset here; while it stays true, every animation ends
                // immediately.
                if (IsRequestedToForward) { break; }

                previous = current;
                // Casting to long truncates toward zero, and only a change in the integer updates
                // the text and fires onSetNum.
                current = (long)start;
                if (current != previous)
                {
                    SetTextNum(current);
                    onSetNumCallback(current);
                }
                // The step is added after displaying, so the first frame still shows startNum.
                start += nps * TimeManager.Instance.DeltaTime;
                yield return new WaitForEndOfFrame();
                if(isSkip)
                {
                    break;
                }
            }
            // Whichever way the loop ended, the display snaps to Num, then onAddNumAfter receives
            // the start value, the raw delta and the capped final value.
            SetTextNum(Num);
            onSetNumCallback(Num);
            onAddNumAfterCallback(startNum, deltaNum, Num);
        }
    } // class CounterController
} // namespace Selririx.Moefan.Controllers.Common
