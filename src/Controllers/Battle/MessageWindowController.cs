/*
 * Shows a Message line by line in a window, setting the title and each line's text and waiting
 * that line's interval before moving on. A caller runs ShowMessage as a coroutine, which activates
 * the window and raises onStartMessage, and later calls HideMessage, which raises onFinishMessage
 * with the last message shown and deactivates the window.
 */
using System;
using System.Collections;
using Selririx.Moefan.Models;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Battle
{
    public class MessageWindowController : Selririx.Framework.SelririxMonoBehaviour
    {
        public Image messageWindow;
        public Text titleText;
        public Text messageText;

        /// <summary>
        /// Kept so that HideMessage can pass it to onFinishMessage; it is null if HideMessage runs
        /// before any message has been shown.
        /// </summary>
        Message message;

        /// <summary>
        /// Empty default handlers let both events be invoked without a null check.
        /// </summary>
        public event Action<Message> onStartMessage = delegate { };
        public event Action<Message> onFinishMessage = delegate { };

        void Start()
        {

        }

        public IEnumerator ShowMessage(Message message)
        {
             // Steps the inner enumerator by hand so its waits pass through unchanged within the
             // caller's coroutine.
             IEnumerator e = ShowMessage(message, false);
            while (e.MoveNext())
            {
                yield return e.Current;
            }
        }

        public IEnumerator ShowMessage(Message message, bool useFade)
        {
            gameObject.SetActive(true);
            if (useFade)
            {

            }
            IEnumerator showMessage = DoShowMessage(message);
            while (showMessage.MoveNext())
            {
                yield return showMessage.Current;
            }
        }

        IEnumerator DoShowMessage(Message message)
        {
            this.message = message;
            onStartMessage(message);
            foreach (var lineMessage in message)
            {
                titleText.text = message.GetTitle();
                messageText.text = lineMessage.Text;
                // Each line stays visible for its own interval before the next one replaces it.
                yield return new WaitForSeconds(lineMessage.Interval.Seconds);
            }
        }

        public void HideMessage()
        {
            HideMessage(false);
        }

        public void HideMessage(bool useFade)
        {
            this.onFinishMessage(this.message);
            if (useFade)
            {
               gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Hides the texts, sets the window fully transparent, tweens it back to its original color
        /// over one second, and then shows the texts again.
        /// </summary>
        IEnumerator FadeIn()
        {
            titleText.enabled = false;
            messageText.enabled = false;
            gameObject.SetActive(true);
            Color origin = messageWindow.color;
            messageWindow.color = new Color(0, 0, 0, 0);
            iTween.ColorTo(messageWindow.gameObject, iTween.Hash("color", origin, "time", 1.0f));
            yield return new WaitForSeconds(1.0f);
            titleText.enabled = true;
            messageText.enabled = true;
        }

        IEnumerator FadeOut()
        {
            titleText.enabled = false;
            messageText.enabled = false;
            Color origin = messageWindow.color;
            iTween.ColorTo(messageWindow.gameObject, iTween.Hash("color", new Color(0, 0, 0, 0), "time", 1.0f));
            yield return new WaitForSeconds(1.0f);
            // Restores the original color after the fade so the next FadeIn tweens back to it
            // instead of to transparent.
            messageWindow.color = origin;
            titleText.enabled = true;
            messageText.enabled = true;
            gameObject.SetActive(false);
        }
    }
}
