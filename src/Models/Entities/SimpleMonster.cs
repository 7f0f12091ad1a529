/*
 * Reduced monster data. Its raw category and element strings are mapped to enums on request, and
 * it has two rules for choosing an image id.
 */
namespace Selririx.Moefan.Models.Entities
{
	public class SimpleMonster : BaseEntity
	{
		public long id = 0;
		public string name = null;
		public string category = null;
		public int subCategory = 0;
		public int rarity = 0;
		public string element = null;
		public long baseMonsterId = 0;

		public Monster.Category GetCategory()
		{
			return Monster.GetCategory(this.category);
		}

		public Element GetElement()
		{
			return Elements.GetElement(this.element);
		}

		/// <summary>
		/// モンスターのモデルデータの画像パターン部分をダウンロードする回数を減らすため、
		/// 基原種IDが存在している場合はそちらのパターン部分のIDを参照する
		/// </summary>
		public long GetImageId()
		{
			// A zero baseMonsterId means there is no base monster, so the monster's own id is
			// used: id 120 with base 100 gives 100, and id 120 with base 0 gives 120.
			if(this.baseMonsterId == 0L)
			{
				return this.id;
			}
			else
			{
				return this.baseMonsterId;
			}
		}
		
		/// <summary>
		/// クエスト、クエスト成功、ガチャで、モンスターのモデルデータをロードするために使用
		/// 基原種が存在してもモンスターのIDを返却する
		/// </summary>
		public long GetBattleImageId()
		{
			return this.id;
		}
	}
}
