// Stand-in for DOTween (DG.Tweening): src only imports the namespace and uses none of its types, so this marker
// type is all that is needed for the using directive to resolve.
namespace DG.Tweening
{
    internal static class DOTweenMarker
    {
    }
}
