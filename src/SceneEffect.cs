/*
 * Declares an empty scene that adds nothing to SceneInterface.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LORNEREX
{
	public class SceneEffect : SceneInterface
	{
	}
}
