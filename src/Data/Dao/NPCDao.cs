/*
 * Holds a fixed in-memory list of two NPCs built in the constructor, with no file behind it, and
 * finds one by id as an Option.
 */
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using JsonFx.Json;

namespace Selririx.Moefan.Data.Dao
{
	public class NPCDao
	{
		private List<NPC> list = new List<NPC>();
		public NPCDao()
		{
			list.Add(new NPC(1, "リネア"));
			list.Add(new NPC(2, "クロゥリア"));
		}

		public Option<NPC> findById(long id)
		{
			return list.FindOption( v => v.id == id);
		}
	}
}
