/*
 * Holds the battle speed and cycles it by click: Normal, then Fast, then Faaaaaaaaaast, then back
 * to Normal. Every change goes through ChangeSpeed, which records the previous speed, passes the
 * speed's enum value to TimeManager.Accelerate and updates the speed icon. OnGamePause and
 * OnGameResume use the recorded previous speed to go back to where the game was.
 */
namespace Selririx.Moefan.Controllers.Battle
{
    using Selririx.Framework;
    using Selririx.Moefan.Controllers.Common;
    using Selririx.Moefan.Managers;
    using UnityEngine;
    using UnityEngine.UI;

    public class BattleSystemGameSpeedController : SelririxMonoBehaviour
    {
        /// <summary>
        /// The speed to restore on resume. Example: at Fast, a pause sets before to Fast and speed
        /// to Pause; a resume then calls ChangeSpeed(Fast).
        /// </summary>
        private GameSpeed before;
        /// <summary>
        /// Starts at Normal, so before starts at the enum's default value until the first real
        /// change.
        /// </summary>
        private GameSpeed speed = GameSpeed.Normal;
        public Image baseImage;
        public Image fastImage;
        public Image moreFastImage;

        private void ChangeImage(Image changeImage)
        {
            // Normal, Pause and a null image all clear the override, so the base image shows its
            // own sprite.
            if (((changeImage == null) || (this.speed == GameSpeed.Normal)) || (this.speed == GameSpeed.Pause))
            {
                this.baseImage.overrideSprite = null;
            }
            else
            {
                this.baseImage.overrideSprite = changeImage.sprite;
            }
        }

        public void ChangeSpeed(GameSpeed current)
        {
            // Only one step is remembered, so changing speed twice in a row loses the speed from
            // before the first change. Setting the speed it already has leaves before as it was.
            if (this.speed != current) this.before = this.speed;
            this.speed = current;
            // The enum's underlying integer is passed on as is, so reordering or renumbering
            // GameSpeed changes what TimeManager receives.
            TimeManager.Instance.Accelerate((int) this.speed);
            switch (this.speed)
            {
                case GameSpeed.Normal:
                    this.ChangeImage(null);
                    return;

                case GameSpeed.Fast:
                    this.ChangeImage(this.fastImage);
                    return;

                case GameSpeed.Faaaaaaaaaast:
                    this.ChangeImage(this.moreFastImage);
                    return;

                case GameSpeed.Pause:
                    this.ChangeImage(null);
                    return;
            }
        }

        public GameSpeed GetSpeed()
        {
            return this.speed;
        }

        public void OnGamePause()
        {
            this.ChangeSpeed(GameSpeed.Pause);
        }

        /// <summary>
        /// After this, before holds Pause, so a second resume with no new pause would set the speed
        /// back to Pause.
        /// </summary>
        public void OnGameResume()
        {
            this.ChangeSpeed(this.before);
        }

        public void OnMouseDown()
        {
            // CanPress is false until BattleSystemController sets it, so clicks before then are
            // ignored.
            if (this.CanPress)
            {
                switch (this.speed)
                {
                    case GameSpeed.Normal:
                        this.ChangeSpeed(GameSpeed.Fast);
                        return;

                    case GameSpeed.Fast:
                        this.ChangeSpeed(GameSpeed.Faaaaaaaaaast);
                        return;

                    case GameSpeed.Faaaaaaaaaast:
                        this.ChangeSpeed(GameSpeed.Normal);
                        return;

                    // While paused a tap keeps the speed at Pause, and before stays the speed to
                    // resume.
                    case GameSpeed.Pause:
                        this.ChangeSpeed(GameSpeed.Pause);
                        return;
                }
            }
        }

        /// <summary>
        /// Also records the current speed as before, as every change does.
        /// </summary>
        public void ResetSpeed()
        {
            this.ChangeSpeed(GameSpeed.Normal);
        }

        public bool CanPress { get; set; }
    }
}
