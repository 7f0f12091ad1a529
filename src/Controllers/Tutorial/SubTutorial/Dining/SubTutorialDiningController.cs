/*
 * Starts the dining sub-tutorial by passing the base class its talk key and a function that sets
 * finishedDining on the given object and returns it.
 */
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Controllers.Tutorial.SubTutorial.Dining
{
    public class SubTutorialDiningController : SubTutorialSimpleController 
    {
        public void StartSubTutorial()
        {
            StartSubTutorial(
                "SubTutorial/Dining/sub_tutorial_dining_01",
                s => { s.finishedDining = true; return s; }
            );
        }
    }
}
