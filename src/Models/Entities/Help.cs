/*
 * A help category holding a list of tips; each tip has a title and body text.
 */
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Entities
{
    public class Help
    {
        public string category;
        public List<Tips> tips;

        public class Tips
		{
			public string title;
			public string body;
		}
    }
}
