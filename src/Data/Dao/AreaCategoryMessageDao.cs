/*
 * Returns a random area category message from the AreaCategoryMessage.dat list.
 */
using System;
using System.Linq;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using JsonFx.Json;

namespace Selririx.Moefan.Data.Dao
{
	public class AreaCategoryMessageDao : DaoListBase<AreaCategoryMessage>
	{
		public AreaCategoryMessageDao()
			: base("AreaCategoryMessage.dat") { }
		
		public Option<AreaCategoryMessage> Find()
		{
			var cms = SelectAll();
			// An empty list yields None instead of indexing into it.
			if(cms.Count <= 0) return new None<AreaCategoryMessage>();
			// The int overload of Range excludes its upper bound, so with 4 messages the index is
			// 0 to 3.
			return new Some<AreaCategoryMessage>(cms[UnityEngine.Random.Range(0, cms.Count)]);
		}
	}
}
