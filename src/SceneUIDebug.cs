using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Cute;

namespace LORNEREX
{
	/// <summary>
	/// Adds nothing beyond empty Start and Update.
	/// </summary>
	public class SceneUIDebug : SceneInterface
	{
		// Use this for initialization
		void Start ()
		{
		}

		// Update is called once per frame
		void Update ()
		{
		}
	}
}
