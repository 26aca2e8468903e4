// Stand-in for Live2D Cubism (Live2D.Cubism.Core): src only imports the namespace and uses none of its types, so this marker
// type is all that is needed for the using directive to resolve.
namespace Live2D.Cubism.Core
{
    internal static class Live2DMarker
    {
    }
}
