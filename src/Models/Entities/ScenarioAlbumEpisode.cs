/*
 * An album episode whose kind and resource play position arrive as strings. Static methods map
 * each string to its enum, and the instance overloads apply them to the stored fields.
 */
namespace Selririx.Moefan.Models.Entities
{
	public class ScenarioAlbumEpisode : BaseEntity
	{
		public long id = 0;
		public long scenarioAlbumChapterId = 0;
		public string title = null;
		public int displayOrder = 0;
		public string kind = null;
		public long resourceId = 0;
		public string resourcePlayPosition = null;
		public long backgroundImageId = 0;

		public enum Kind
		{
			Quest,
			Tutorial,
			Advertisement,
		}

		public static Kind GetKind(string name)
		{
			// Matches exact, case-sensitive names. Any other string, including null, throws
			// InvalidEnumArgumentException, so "quest" fails where "Quest" succeeds.
			switch (name)
			{
				case "Quest":
					{
						return Kind.Quest;
					}
				case "Tutorial":
					{
						return Kind.Tutorial;
					}
				case "Advertisement":
					{
						return Kind.Advertisement;
					}
				default:
					{
						throw new System.ComponentModel.InvalidEnumArgumentException();
					}
			}
		}

		public Kind GetKind()
		{
			return GetKind(this.kind);
		}

		public enum ResourcePlayPosition
		{
			Begin,
			End,
		}

		public static ResourcePlayPosition GetResourcePlayPosition(string name)
		{
			// Follows the same rule as GetKind: only "Begin" and "End" are accepted, and anything
			// else throws.
			switch (name)
			{
				case "Begin":
					{
						return ResourcePlayPosition.Begin;
					}
				case "End":
					{
						return ResourcePlayPosition.End;
					}
				default:
					{
						throw new System.ComponentModel.InvalidEnumArgumentException();
					}
			}
		}

		public ResourcePlayPosition GetResourcePlayPosition()
		{
			return GetResourcePlayPosition(this.resourcePlayPosition);
		}
	}
}
