/*
 * Starts the date sub-tutorial by passing the base class its talk key and a function that sets
 * finishedDate on the given object and returns it.
 */
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Controllers.Tutorial.SubTutorial.Date
{
    public class SubTutorialDateController : SubTutorialSimpleController
    {
        public void StartSubTutorial()
        {
            StartSubTutorial(
                "SubTutorial/Date/sub_tutorial_date_01",
                s => { s.finishedDate = true; return s; }
            );
        }
    }
}
