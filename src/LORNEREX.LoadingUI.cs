/*
 * Full-screen loading overlay that, once parented, fills its parent, moves to the last sibling so
 * it draws over earlier siblings, and starts hidden; SetLoadingDisp toggles the text and plays or
 * stops the animation together.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX
{
	public class LoadingUI : UIPartController
	{
		#region inspector
		[SerializeField]
		GameObject		loadingText			;
		[SerializeField]
		Animation		loadingAnim			;
		#endregion

		public void Init( Transform parent )
		{
			transform.SetParent( parent ); 
			GetComponent<RectTransform>().offsetMin = Vector2.zero;
			GetComponent<RectTransform>().offsetMax = Vector2.zero;
			transform.localScale = Vector3.one;
			transform.SetAsLastSibling();

			SetLoadingDisp( false );
		}

		public void SetLoadingDisp( bool tf )
		{
			if( loadingText ){
				loadingText.SetActive( tf );
			}
			if( loadingAnim ){
				if( tf ){
					loadingAnim.Play();
				}else{
					loadingAnim.Stop();
				}
			}
		}
	}
}
