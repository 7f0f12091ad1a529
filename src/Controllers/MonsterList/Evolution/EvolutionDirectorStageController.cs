/*
 * Plays one evolution and then returns to the evolution list. It takes the EvolutionResult stored
 * under MemoryStorageManager.StorageKey.EvolutionResult and builds before and after
 * WrappedUserMonsters from its two monsters and their parameters. It sets the global menu layout
 * to None, initializes studio2Controller, and fades in. When the fade ends, studio2Controller
 * renders the evolution and then loads the EvolutionMonster scene. When nothing is stored, Start
 * loads that scene at once and shows nothing.
 */
using Selririx.Framework;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Controllers.MonsterList.Evolution {
    /// <summary>
    /// Root of the EvolutionDirector scene: plays the evolution stored by MonsterEvolutionConfirmController,
    /// then goes back to the evolution list.
    /// </summary>
    public class EvolutionDirectorStageController : SelririxMonoBehaviour {

        public Studio2Controller studio2Controller;

        private void Start () {
            Option<EvolutionResult> result = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.PopLoad<EvolutionResult> (MemoryStorageManager.StorageKey.EvolutionResult);
            if (!result.IsDefined ()) {
                Finish ();
                return;
            }

            var monsterParameterDao = new MonsterParameterDao (new ConfigurationDao ());
            EvolutionResult evolution = result.Get ();
            // GetOrException(null) throws InvalidOperationException when FindBy finds no parameter
            // for the monster, so Start stops before the menu or the studio is touched.
            var before = new WrappedUserMonster (evolution.before, monsterParameterDao.FindBy (evolution.before).GetOrException (null));
            var after = new WrappedUserMonster (evolution.after, monsterParameterDao.FindBy (evolution.after).GetOrException (null));

            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.SetLayout (GlobalMenuManager.Layout.None);
            studio2Controller.Initialize (before, after, evolution.isFirst);
            // Render starts only once the fade-in has completed, and gets Finish as its callback.
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeIn (0.5f, () => studio2Controller.Render (Finish));
        }

        private void Finish () {
            ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load (SceneNames.EvolutionMonster);
        }
    }
}
