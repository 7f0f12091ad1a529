/*
 * Loads story audio by forwarding each request to the shared AudioResourceManager instance. A
 * sound effect is requested by a name string, which is first converted to an SEKey with the
 * ignore-case flag set. Background music is requested directly by its BGMResourceKey.
 */
using UnityEngine;

using Selririx;
using Selririx.Framework;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Managers
{
    /**
     * ストーリー用リソース読み込みクラス.
     */
    public class StoryResourceManager : Selririx.Framework.SingletonSelririxMonoBehaviour<StoryResourceManager> {
        //--------------------------------------------------
        #region LifeCycle

        public StoryResourceManager() {
        }

        #endregion

        #region Methods

        /*** 効果音の読み込み. */
        public UnityEngine.AudioClip ReadSE(string name) {
            var key = Enum<SEKey>.Parse(name, true);
            return ApplicationSelririxMonoBehaviour<AudioResourceManager>.Instance.ReadSE(key);
        }

	    /*** BGMの読み込み. */
        public UnityEngine.AudioClip ReadBgm(BGMResourceKey type) {
            return ApplicationSelririxMonoBehaviour<AudioResourceManager>.Instance.ReadBGM(type);
        }

        #endregion
    }
}
