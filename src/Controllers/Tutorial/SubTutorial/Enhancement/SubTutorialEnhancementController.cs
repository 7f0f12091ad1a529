/*
 * Starts the enhancement sub-tutorial by passing the base class its talk key and a function that
 * sets finishedEnhancement on the given object and returns it.
 */
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Controllers.Tutorial.SubTutorial.Enhancement
{
    public class SubTutorialEnhancementController : SubTutorialSimpleController
    {
        public void StartSubTutorial()
        {
            StartSubTutorial(
                "SubTutorial/Enhancement/sub_tutorial_enhancement_01",
                s => { s.finishedEnhancement = true; return s; }
            );
        }
    }
}
