// Rewritten from its callers: one card of a Swiper or VerticalSwiper.
namespace Selririx.Moefan.Views.Swipe
{
	public class SwiperCell : Selririx.Framework.SelririxMonoBehaviour
	{
		/// <summary>
		/// Distance from the card shown in the centre, in cards (0 for the centre card).
		/// </summary>
		public float SmoothDiff { get; set; }
	}
}
