namespace Selririx.Moefan.Models.Entities
{
	/// <summary>
	/// A gacha ticket gained as a reward. It carries both the amount gained and the amount held.
	/// </summary>
	public class GotGachaTicket : BaseEntity
	{
		/// <summary>
		/// ガチャチケットID
		/// </summary>
		public int id = 0;

		/// <summary>
		/// ガチャチケット名
		/// </summary>
		public string name = null;

		/// <summary>
		/// 所持ガチャチケット数
		/// </summary>
		public int ownedAmount = 0;

		/// <summary>
		/// 獲得ガチャチケット数
		/// </summary>
		public int gotAmount = 0;
	}
}
