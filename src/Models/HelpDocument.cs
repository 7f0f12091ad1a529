/*
 * Holds a help title and description, both starting as empty strings.
 */
namespace Selririx.Moefan.Models
{
	public class HelpDocument
	{
		public string title = string.Empty;
		
		public string description = string.Empty;
		
		public HelpDocument()
		{
		}
	}
}
