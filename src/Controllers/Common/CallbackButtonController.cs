/*
 * A button that passes a stored numeric id to a listener when clicked. Awake caches the Image and
 * the Button. Start registers one onClick handler: it plays the "OnClick" tween when
 * animationPlayer is set, then calls the callback with the id if a callback is set. The handler
 * reads the id and the callback at click time, so values from later SetId and SetListener calls
 * apply. SetSprite replaces the sprite of the Image.
 */
using System;
using Selririx.Framework;
using Selririx.Moefan.Views.Tween.Player.Impl;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Common
{
    [RequireComponent(typeof(Image), typeof(Button))]
    public class CallbackButtonController : SelririxMonoBehaviour
    {
        public BasicTweenPlayer animationPlayer;

        public bool Interactable { get { return button.interactable; } set { button.interactable = value; } }

        private Action<long> callback;
        private long id;
        private Image image;
        private Button button;

        private void Awake()
        {
            image = GetComponent<Image>();
            button = GetComponent<Button>();
        }

        // Use this for initialization
        private void Start()
        {
            button.onClick.AddListener(() =>
            {
                if (animationPlayer != null)
                {
                    animationPlayer.Play("OnClick");
                }

                if (callback != null)
                {
                    callback(id);
                }
            });
        }

        // Update is called once per frame
        private void Update()
        {
        }

        public void SetSprite(Sprite sprite)
        {
            image.sprite = sprite;
        }

        public void SetId(long id)
        {
            this.id = id;
        }

        public void SetListener(Action<long> callback)
        {
            this.callback = callback;
        }
    }
}
