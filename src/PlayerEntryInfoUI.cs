/// <summary>
/// プレイヤーエントリー情報UI
/// </summary>
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX
{
	/// <summary>
	/// Drives two sub-panels through one Animator: the skill icon panel, set with the IconOpen and
	/// IconClose bools, and the OK panel, set with OkOpen and OkClose. The idle checks read layer
	/// 0's current state name.
	/// </summary>
	public class PlayerEntryInfoUI : UIPartController
	{
		private void Awake()
		{
			Init();
		}

		private void Update()
		{

		}

		// スキル選択を開始
		public void SkillSelOpen()
		{
			// アクティブ化するとき
			gameObject.SetActive(true);

			// アニメーションを開始
			if (!animator)
			{
				// The animator is fetched lazily on first use. If the object has none, every open
				// and close call returns without doing anything.
				animator = GetComponent<Animator>();
			}
			if (!animator)
				return;
			animator.enabled = true;
			// The open and close bools are always set as an opposite pair, so only one transition
			// condition for the panel is true at a time.
			animator.SetBool("IconOpen", true);
			animator.SetBool("IconClose", false);
		}

		// スキル選択終了
		public void SkillSelClose()
		{
			// アニメーションを開始
			if (!animator)
			{
				animator = GetComponent<Animator>();
			}
			if (!animator)
				return;
			animator.enabled = true;
			animator.SetBool("IconClose", true);
			animator.SetBool("IconOpen", false);
		}

		// ボタン待機中か
		public bool IsIdleSkillSel()
		{
			// Returns false unless isOpened is set, the object is active and an animator exists.
			// Otherwise it is true only while layer 0 is in the UIIconIdle state.
			if (isOpened)
			{
				if (this.gameObject.activeSelf && animator)
				{
					return animator.GetCurrentAnimatorStateInfo(0).IsName("UIIconIdle");
				}
			}
			return false;
		}

		// スタートボタン表示
		public void OkOpen()
		{
			// アクティブ化するとき
			gameObject.SetActive(true);

			// アニメーションを開始
			if (!animator)
			{
				animator = GetComponent<Animator>();
			}
			if (!animator)
				return;
			animator.enabled = true;
			animator.SetBool("OkOpen", true);
			animator.SetBool("OkClose", false);
		}

		// スタートボタン終了
		public void OkClose()
		{
			// アニメーションを開始
			if (!animator)
			{
				animator = GetComponent<Animator>();
			}
			if (!animator)
				return;
			animator.enabled = true;
			animator.SetBool("OkClose", true);
			animator.SetBool("OkOpen", false);
		}

		// ボタン待機中か
		public bool IsIdleOk()
		{
			// Same rules as IsIdleSkillSel, but checks for the UIOkIdle state.
			if (isOpened)
			{
				if (this.gameObject.activeSelf && animator)
				{
					return animator.GetCurrentAnimatorStateInfo(0).IsName("UIOkIdle");
				}
			}
			return false;
		}

	}
}
