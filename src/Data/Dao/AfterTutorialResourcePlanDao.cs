/*
 * A resource download plan stored in AfterTutorialResourcePlan.dat that marks itself as the
 * after-tutorial plan.
 */
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Utils;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Views.UI.PopupWindow;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Data.Dao
{
  public class AfterTutorialResourcePlanDao : ResourceDownloadPlanDao
  {
    public AfterTutorialResourcePlanDao() : base("AfterTutorialResourcePlan.dat")
    {
    }

    /// <summary>
    /// The two flags are fixed for this type, and exactly one is true.
    /// </summary>
    public override bool IsBeforeTutorialPlan()
    {
      return false;
    }

    public override bool IsAfterTutorialPlan()
    {
      return true;
    }
  }
}
