/*
 * Declares an empty scene that adds nothing to SceneInterface.
 */
using UnityEngine;

namespace LORNEREX
{
	public class SceneProfile : SceneInterface
	{
	}
}
