/*
 * Holds a raw image for the game view; when attached under a parent, its rect is stretched to fill
 * that parent at unit scale.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace LORNEREX
{
	public class ElmemexGameUI : UIPartController
	{
		#region inspector
		[SerializeField]
		public RawImage		rawImage			;

		#endregion

		void Awake()
		{
			Init();
		}

		override public void Init()
		{
		}

		override public void Init( Transform parent )
		{
			transform.SetParent( parent ); 
			GetComponent<RectTransform>().offsetMin = Vector2.zero;
			GetComponent<RectTransform>().offsetMax = Vector2.zero;
			transform.localScale = Vector3.one;
			Init();
		}
	}
}
