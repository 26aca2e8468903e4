// Stand-in for UIEffect (Coffee.UIEffects): src only imports the namespace and uses none of its types, so this marker
// type is all that is needed for the using directive to resolve.
namespace Coffee.UIEffects
{
    internal static class CoffeeMarker
    {
    }
}
