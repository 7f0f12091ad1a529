/*
 * Wraps a list of Help entries; the list starts null.
 */
using System.Collections.Generic;

namespace Selririx.Moefan.Models
{
	public class HelpList
	{
		public List<Entities.Help> helps;
		
		public HelpList()
		{
		}
	}
}
