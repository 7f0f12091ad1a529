/*
 * Lets story commands cover the screen with a chosen color and fade it in or out through a shared
 * global fade controller.
 */
using UnityEngine;
using System;

using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.GlobalMenu;

namespace Selririx.Moefan.Controllers.Common.Story
{
    public class StoryScreeenController : SelririxMonoBehaviour
    {
        public GlobalFadeController globalFadeController;
        private Color color;

        public void Awake()
        {
            // The cover is white until SetColor is called.
            color = Color.white;
        }

        public void SetColor(Color color)
        {
            this.color = color;
            // A zero-length fade-out applies the new color at once, and later fade-outs reuse it.
            this.FadeOut(0, color, null);
        }

        public void FadeIn(float time, Action callback = null)
        {
            this.globalFadeController.FadeIn(time, callback);
        }

        public void FadeOut(float time, Action callback = null)
        {
            this.FadeOut(time, this.color, callback);
        }

        private void FadeOut(float time, Color color, Action callback)
        {
            globalFadeController.FadeOut(time, color, callback);
        }

        public void FadeReset()
        {
            this.globalFadeController.FadeReset();
        }
    }
}
