/*
 * Keeps a last-in-first-out stack of callbacks for the Android back key (KeyCode.Escape). Screens
 * push an action when they open; each frame Update pops and runs the top action when the key is
 * released, unless input is blocked, an action is already running, the current user has not
 * finished the tutorial, or the loading indicator is showing.
 * BlockBackKeyAction/UnblockBackKeyAction pause handling, and ClearBackKeyActions resets both the
 * stack and the flags. SetApplicationExitAction installs an entry that re-arms itself, giving a
 * quit confirmation popup at the bottom level.
 */
using Selririx.Framework;
using Selririx.Moefan.Views.UI.PopupWindow;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Selririx.Moefan.Managers
{
    /// <summary>
    /// Android Back Key Manager
    /// </summary>
    public class AndroidBackKeyManager : ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>
    {
        /// <summary>
        /// The most recently pushed action runs first, so the newest screen handles the key before
        /// the ones beneath it.
        /// </summary>
        private Stack<Action> backKeyActions;
        /// <summary>
        /// Set only around the call in ExecBackKeyAction; if an action throws, it stays true and
        /// the key stays disabled until ClearBackKeyActions resets it.
        /// </summary>
        private bool isExecutingBackKeyAction;
        private bool isBlockingToExecuteBackKeyAction;

        void Awake()
        {
            backKeyActions = new Stack<Action>();
            isExecutingBackKeyAction = false;
            isBlockingToExecuteBackKeyAction = false;
        }

        void Update()
        {
            // The && chain short-circuits, so the key and the stack are only checked once the
            // gating conditions pass.
            if (CanUseBackKey() && IsBackKeyTapped() && HasBackKeyAction())
            {
                ExecBackKeyAction();
            }
        }

        private bool CanUseBackKey()
        {
            if (isBlockingToExecuteBackKeyAction)
            {
                return false;
            }

            // バックキーアクション中の場合は無効化
            if (isExecutingBackKeyAction)
            {
                return false;
            }

            // チュートリアル終了前は無効化
            if (UserDataManager.Instance.ExistCurrentUser && !UserDataManager.Instance.CurrentUser.IsFinishTutorial())
            {
                // This gate applies only when a current user exists; with no user loaded the back
                // key is not held back by the tutorial.
                return false;
            }

            // ローディング表示中の場合は無効化
            if (GlobalMenuManager.Instance.IsShowingLoadIndicator)
            {
                return false;
            }

            // 有効化
            return true;
        }

        /// <summary>
        /// バックキーが押されたことを判定い
        /// </summary>
        /// <returns>押されたらtrue</returns>
        private bool IsBackKeyTapped()
        {
            // GetKeyUp is true only on the frame the key is released, so holding the key runs one
            // action, not one per frame.
            return Input.GetKeyUp(KeyCode.Escape);
        }

        /// <summary>
        /// バックキーアクションがあるか判定
        /// </summary>
        /// <returns>アクションが存在すればtrue</returns>
        private bool HasBackKeyAction()
        {
            return backKeyActions.Count > 0;
        }

        /// <summary>
        /// 積まれているバックキーアクションの数
        /// </summary>
        public int BackKeyActionCount
        {
            get { return backKeyActions.Count; }
        }

        /// <summary>
        /// バックキーアクションを実行
        /// </summary>
        private void ExecBackKeyAction()
        {
            // バックキーアクション中状態
            isExecutingBackKeyAction = true;

            // 先頭のアクションを取得してバックキーアクション実行
            Action backKeyAction = PopBackKeyAction();
            // The action is popped before it runs, so an action that pushes a replacement (as the
            // exit action does) keeps that new entry on the stack.
            backKeyAction();

            // バックキーアクション中状態解除
            isExecutingBackKeyAction = false;
        }

        /// <summary>
        /// 先頭のバックキーアクションを削除
        /// </summary>
        public void DeleteFirstBackKeyAction()
        {
            if (HasBackKeyAction())
            {
                // Stack.Pop throws on an empty stack, so this check makes the call a no-op when
                // nothing is stacked.
                PopBackKeyAction();
            }
        }

        private Action PopBackKeyAction()
        {
            var action = backKeyActions.Pop();
            // The hash code is logged on both push and pop so the two log lines for the same
            // delegate can be matched.
            Debug.Log("AndroidBackKeyManager.PopBackKeyAction: " + action.GetHashCode());
            return action;
        }

        /// <summary>
        /// バックキーアクションを積む
        /// </summary>
        /// <param name="backKeyAction">置くバックキーアクション</param>
        public void PushBackKeyAction(Action backKeyAction)
        {
            Debug.Log("AndroidBackKeyManager.PushBackKeyAction: " + backKeyAction.GetHashCode());
            backKeyActions.Push(backKeyAction);
        }

        /// <summary>
        /// アプリ終了確認ポップアップを開いたときに設定する戻るキーアクションを準備
        /// </summary>
        public void SetApplicationExitAction()
        {
            // Trace: back on the base screen pops this entry and opens the popup, then pushes a
            // dismiss entry. Back again pops that entry, closes the popup and re-pushes the exit
            // action; OK quits; Cancel runs the second callback.
            PushBackKeyAction(() =>
            {
               PopupWindowView popup = GlobalMenuManager.Instance.OpenConfirmPopupWindow(PopupWindowStyle.Normal,
                                                                                         "確認",
                                                                                         "アプリを終了しますか？",
                                                                                         () =>
                                                                                         {
                                                                                             Application.Quit();
                                                                                         },
                                                                                         () =>
                                                                                         {
                                                                                             // While the popup is open the top entry is the
                                                                                             // dismiss action pushed below, so it is removed
                                                                                             // before re-arming, leaving exactly one exit entry.
                                                                                             DeleteFirstBackKeyAction();
                                                                                             SetApplicationExitAction();
                                                                                         },
                                                                                         canUseAndroidBackKey: true);
                // Pushed after the popup opens, so it sits above any entries and is the next one
                // the back key runs.
                PushBackKeyAction(() =>
                {
                    popup.Dismiss();
                    SetApplicationExitAction();
                });
            });
        }

        /// <summary>
        /// バックキーアクション一覧を削除
        /// </summary>
        public void ClearBackKeyActions()
        {
            // Also clears both flags, so this is the way to recover a stuck executing state as
            // well as dropping every action.
            backKeyActions.Clear();

            // バックキーアクション中状態解除
            isExecutingBackKeyAction = false;
            isBlockingToExecuteBackKeyAction = false;
        }

        /// <summary>
        /// バックキーアクションを一時的に止める
        /// </summary>
        public void BlockBackKeyAction()
        {
            // Checked first in CanUseBackKey and stays set until UnblockBackKeyAction or
            // ClearBackKeyActions.
            isBlockingToExecuteBackKeyAction = true;
        }

        /// <summary>
        /// バックキーアクションのブロックを解除
        /// </summary>
        public void UnblockBackKeyAction()
        {
            isBlockingToExecuteBackKeyAction = false;
        }
    }
}
