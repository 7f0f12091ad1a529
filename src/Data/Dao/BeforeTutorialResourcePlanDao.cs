/*
 * Marks the resource download plan stored in BeforeTutorialResourcePlan.dat as the before-tutorial
 * plan by overriding both plan-kind checks.
 */
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Data.Dao
{
    public class BeforeTutorialResourcePlanDao : ResourceDownloadPlanDao
    {
        public BeforeTutorialResourcePlanDao()
            : base("BeforeTutorialResourcePlan.dat")
        {
            
        }

        public override bool IsBeforeTutorialPlan()
        {
            return true;
        }

        public override bool IsAfterTutorialPlan()
        {
            return false;
        }
    }
}
