/*
 * Shows and hides a cut-in built from background and player prefabs, which Awake instantiates as
 * children and then hides at once. Appear re-enables it at the stage centre. Disappear either
 * hides it or fires the player's disappear trigger. IsSkip reports whether the player's start clip
 * is over.
 */
using UnityEngine;

namespace LORNEREX
{
	public class ExtendCutin : MonoBehaviour
	{
		GameObject _extendBG = null;
		GameObject _extendPlayer = null;
		Animator _animatorExtendBG = null;
		Animator _animatorExtendPlayer = null;

		int _hashAppearTrigger;
		int _hashDisappearTrigger;

		void Awake()
		{
			_extendBG = Object.Instantiate(
				ResourceManager.Instance.FindAsset<GameObject>("share_other", "extend_BG.prefab", false), transform);
			_extendPlayer = Object.Instantiate(
				ResourceManager.Instance.FindAsset<GameObject>("share_other", "extend_player.prefab", false), transform);
			_animatorExtendBG = _extendBG.GetComponent<Animator>();
			_animatorExtendPlayer = _extendPlayer.GetComponent<Animator>();

			_hashAppearTrigger = Animator.StringToHash("appearTrigger");
			_hashDisappearTrigger = Animator.StringToHash("disappearTrigger");

			Disappear(true);
		}

		public void Appear(StageData stageData)
		{
			// Disabling and then re-enabling the object restarts the child Animators even if the
			// cut-in is already showing.
			if (gameObject.activeSelf)
			{
				gameObject.SetActive(false);
			}
			if (stageData)
			{
				// Centres the cut-in on the stage grid: a 10 by 20 stage puts it at (5, 10, 0).
				transform.localPosition = new Vector3(stageData.GetXNum() / 2.0f, stageData.GetYNum() / 2.0f, 0.0f);
			}
			gameObject.SetActive(true);
		}

		public bool IsSkip()
		{
			// Returns false only while the cut-in is visible and the player's first layer is on
			// the start clip; a hidden cut-in always counts as skippable.
			if (gameObject.activeSelf)
			{
				AnimatorClipInfo[] clipInfos = _animatorExtendPlayer.GetCurrentAnimatorClipInfo(0);
				foreach (AnimatorClipInfo clipInfo in clipInfos)
				{
					if(clipInfo.clip.name == "extend_player@start")
					{
						return false;
					}
				}
			}
			return true;
		}

		public void Disappear(bool immediate = false)
		{
			if (gameObject.activeSelf)
			{
				if (immediate)
				{
					gameObject.SetActive(false);
				}
				else
				{
					// Only the player Animator gets the trigger, and the object stays active.
					_animatorExtendPlayer.SetTrigger(_hashDisappearTrigger);
				}
			}
		}
	}
}
