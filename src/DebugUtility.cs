/*
 * Keeps one instance the way AudioManager does; its Initialize coroutine destroys that instance's
 * GameObject at once.
 */
using System.Collections;
using UnityEngine;

namespace LORNEREX
{
	public class DebugUtility : MonoBehaviour
	{
		public static DebugUtility Instance
		{
			get
			{
				return DebugUtility._instance;
			}
		}

		private void Awake()
		{
			if (DebugUtility._instance)
			{
				Object.Destroy(base.gameObject);
				return;
			}
			DebugUtility._instance = this;
		}

		public IEnumerator Initialize()
		{
			Object.Destroy(base.gameObject);
			yield break;
		}

		private static DebugUtility _instance;
	}
}
