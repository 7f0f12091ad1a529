/*
 * Result of a quest point recovery: the stone spent and the user before and after.
 */
namespace Selririx.Moefan.Models.Entities
{
	public class RecoverQuestPointResult
	{
		/// <summary>
		/// 消費ムービーストーンポイント
		/// </summary>
		public long reduceStone = 0;

		public User beforeUser = null;

		public User afterUser = null;
	}
}
