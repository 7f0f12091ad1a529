/*
 * Binds a single DateFinishResult record to the DateFinishResult.dat store with no added queries.
 */
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;

namespace Selririx.Moefan.Data.Dao
{
	public class DateFinishResultDao : DaoBase<DateFinishResult>
	{
		public DateFinishResultDao()
			: base("DateFinishResult.dat") { }
	}
}
