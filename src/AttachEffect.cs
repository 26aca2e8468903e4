using UnityEngine;

namespace LORNEREX
{
    /// <summary>
    /// Marks an effect attached to a character. PausableObjects leaves the scripts on an object
    /// carrying it running through a pause, so the attached effect keeps following its owner.
    /// </summary>
    public class AttachEffect : MonoBehaviour
    {
    }
}
