// Stand-in for FMOD for Unity (FMODUnity): src only imports the namespace and uses none of its types, so this marker
// type is all that is needed for the using directive to resolve.
namespace FMODUnity
{
    internal static class FMODMarker
    {
    }
}
