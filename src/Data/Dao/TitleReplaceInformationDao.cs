/*
 * Reports whether a stored title replacement is active at the given time. It is false when none is
 * stored, otherwise the record's open-range check decides.
 */
using System;
using Selririx.Moefan.Models.Entities;



namespace Selririx.Moefan.Data.Dao
{
	
	public class TitleReplaceInformationDao : DaoBase<TitleReplaceInformation>
	{
		public TitleReplaceInformationDao() : base("TitleReplaceInformation.dat"){}
		
		public bool IsInEvent(DateTime now)
		{
			var option = Load();
			return option.IsDefined() && option.Get().IsInOpenRange(now);
		}
	}
}
