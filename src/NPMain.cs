/*
 * Declares an empty MonoBehaviour with no fields or methods of its own.
 */
using UnityEngine;

namespace LORNEREX
{
    public class NPMain : MonoBehaviour
    {
	}
}
