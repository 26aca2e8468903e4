/*
 * On Awake, sets this GameObject's Image to SwapImage when GlobalData reports cross-button enter,
 * otherwise to DefaultImage. GlobalData.Instance must already exist.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX
{
    public class SwapButtonImage : MonoBehaviour
    {
		Image image;

		[SerializeField] private Sprite DefaultImage;
		[SerializeField] private Sprite SwapImage;

		void Awake()
		{
			image = GetComponent<Image>();
			if(GlobalData.Instance.IsCrossButtonEnter())
			{
				image.sprite = SwapImage;
			}
			else
			{
				image.sprite = DefaultImage;
			}
            
		}
    }
}
