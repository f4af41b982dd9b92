/*
 * Width-to-height ratio constants, where None (zero) means no fixed ratio.
 */
namespace VirtualKeyboardCreator.Helpers
{
	public class AspectRatio
	{
		public const double None = 0;
		public const double Landscape = 4.0f / 3.0f;
		public const double Portrait = 0.77;
	}
}
