namespace Selririx.Moefan.Models.Entities
{
	/// <summary>
	/// Entry condition of a quest, as a kind name and a display text.
	/// </summary>
	public class QuestInrushCondition : BaseEntity
	{
		/// <summary>
		/// クエスト条件種別名
		/// </summary>
		public string name = null;

		/// <summary>
		/// クエスト条件説明文
		/// </summary>
		public string description = null;
	}
}
