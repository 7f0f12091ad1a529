/*
 * Persists one resource download plan, in Plan.dat by default. The name constructor lets a
 * subclass use another file, and both tutorial checks return false unless overridden.
 */
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Data.Dao
{

	public class ResourceDownloadPlanDao : DaoBase<ResourceDownloadPlan>
	{
		public ResourceDownloadPlanDao() : base("Plan.dat"){}
		
		public ResourceDownloadPlanDao(string name) : base(name){}

		public virtual bool IsBeforeTutorialPlan(){return false;}

		public virtual bool IsAfterTutorialPlan(){return false;}
	}
}
