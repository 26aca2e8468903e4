// The debug scenes import the Cute namespace and use none of its types; this marker type is all
// that is needed for the using directive to resolve.
namespace Cute
{
	internal static class CuteMarker
	{
	}
}
