/*
 * Stores one received-present record as plain fields. ItemId and GetItemKind read the raw itemKind
 * string through Item.GetKind and give typed views of it.
 */
namespace Selririx.Moefan.Models.Entities
{
	public class UserPresentReceivedHistory : global::Selririx.Moefan.Models.Entities.BaseEntity
	{
		public long id;
		
		public string itemKind;
		
		public long itemId;
		
		public long itemCount;
		
		public string name;
		
		public string description;
		
		public string receivedTime;
		
		public UserPresentReceivedHistory()
		{
		}
		
		/// <summary>
		/// The Stone kind gives None, so stone gifts carry no item id. Every other kind
		/// wraps the raw itemId.
		/// </summary>
		public global::Selririx.Moefan.Utils.Option<long> ItemId
		{
			get
			{
				global::Selririx.Moefan.Models.Entities.Item.Kind kind = this.GetItemKind();
				global::Selririx.Moefan.Models.Entities.Item.Kind kind2 = kind;
				global::Selririx.Moefan.Utils.Option<long> result;
				if (global::Selririx.Moefan.Models.Entities.Item.Kind.Stone == kind2)
				{
					result = new global::Selririx.Moefan.Utils.None<long>();
				}
				else
				{
					result = new global::Selririx.Moefan.Utils.Some<long>(this.itemId);
				}
				return result;
			}
		}
		
		/// <summary>
		/// Converts itemKind on every call with no caching, so changing the field changes both this
		/// result and what ItemId returns.
		/// </summary>
		public global::Selririx.Moefan.Models.Entities.Item.Kind GetItemKind()
		{
			return global::Selririx.Moefan.Models.Entities.Item.GetKind(this.itemKind);
		}
	}
}
