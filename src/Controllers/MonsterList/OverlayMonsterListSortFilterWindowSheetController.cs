/*
 * Base controller for a monster-list sort/filter window sheet: it keeps an active flag as a
 * reactive value, exposes it through IsActive, toggles the sheet's game object and plays tap
 * sounds.
 */
namespace Selririx.Moefan.Controllers.MonsterList
{
    using UniRx;

    public class OverlayMonsterListSortFilterWindowSheetController : Selririx.Framework.SelririxMonoBehaviour
    {
        #region Contents...

        /// <summary>
        /// Starts false; UniRx subscribers to this property are notified when the value changes.
        /// </summary>
        protected ReactiveProperty<bool> isActive = new ReactiveProperty<bool>(false);
        
        #endregion

        #region Protected functions...

        #region Event handlers...

        protected void Show(bool yes)
        {
            this.gameObject.SetActive(yes);
        }

        /// <summary>
        /// The default true plays the positive tap sound; false plays the negative one.
        /// </summary>
        protected void PlayButtonSE(bool on = true)
        {
            if (on)
            {
                Selririx.Moefan.Managers.AudioManager.PlayForSE(Selririx.Moefan.Managers.SEKey.CommonPositiveTap);
            }
            else
            {
                Selririx.Moefan.Managers.AudioManager.PlayForSE(Selririx.Moefan.Managers.SEKey.CommonNegativeTap);
            }
        }
        #endregion
        #endregion

        #region Public properties...

        /// <summary>
        /// Setting this only updates the reactive flag; the game object is shown or hidden only
        /// through Show.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return this.isActive.Value;
            }

            set
            {
                this.isActive.Value = value;
            }
        }
        
    #endregion
    }
    
}
