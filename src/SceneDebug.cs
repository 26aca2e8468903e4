/*
 * Declares an empty scene that adds nothing to SceneInterface.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Cute;

namespace LORNEREX
{
	public class SceneDebug : SceneInterface
	{
	}
}
