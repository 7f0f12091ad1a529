// Rewritten from its callers: where the tutorial overlay points its arrow.
namespace Selririx.Moefan.Controllers.Tutorial
{
	public enum ArrowPosition
	{
		None,
		Top,
		Bottom
	}
}
