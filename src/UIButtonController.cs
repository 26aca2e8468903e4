/*
 * Drives a button's look through its Animator: a "Disabled" bool shows the enabled state and a
 * "Select" bool shows selection. An optional cursor object and a "new" marker sit beside them, and
 * the marker is shown only while the button is enabled. The Animator states Idle and Selected on
 * layer 0 report progress, and the Animator is looked up lazily wherever it is needed.
 */
using UnityEngine;

namespace LORNEREX
{
	[ExecuteInEditMode]
	public class UIButtonController : MonoBehaviour
	{
		[SerializeField]
		int infoTxtID = -1;

		[SerializeField]
		GameObject cursorObj = null;

		[SerializeField]
		GameObject newObj = null;

		protected Animator animator = null;

		bool isEnable = false;

		const string disabledBool = "Disabled";

		public int GetInfoTxtID()
		{
			return infoTxtID;
		}

		public void SetActiveCursor(bool tf)
		{
			if (cursorObj)
			{
				cursorObj.SetActive(tf);
			}
		}
		

		public void SetEnable (bool tf, bool isForce = false)
		{
			// An unchanged value is skipped unless forced; Awake and Init force it so the state
			// reaches the Animator.
			if (!isForce
				&& isEnable == tf)
			{
				return;
			}

			if (!animator)
			{
				animator = GetComponent<Animator>();
			}

			if (!animator)
			{
				return;
			}

			// Returns before recording tf, so a call made while inactive leaves isEnable unchanged
			// and a later call tries again.
			if (!gameObject.activeInHierarchy
				|| !animator
				|| !animator.enabled)
			{
				return;
			}

			isEnable = tf;
			animator.SetBool(disabledBool, !isEnable);
		}

		public bool IsEnable()
		{
			return isEnable;
		}

		public void SetNew(bool tf)
		{
			if (newObj)
			{
				// The marker reads the enabled state only at this call, so a later SetEnable does
				// not update it.
				newObj.SetActive(tf
				                 && IsEnable());
			}
		}

		void Awake()
		{
			animator = GetComponent<Animator>();

			SetEnable (true, true);
		}


		public virtual void Init ()
		{
			SetEnable (true, true);
		}

		// Update is called once per frame
		void Update ()
		{
		}


		//================================================================================
		// Animation
		//================================================================================
		public bool IsIdle ()
		{
			// Without an Animator the button counts as idle but never as selected.
			if (animator)
			{
				return animator.GetCurrentAnimatorStateInfo(0).IsName("Idle");
			}

			return true;
		}

		public bool IsSelected()
		{
			if (animator)
			{
				return animator.GetCurrentAnimatorStateInfo(0).IsName("Selected");
			}

			return false;
		}


		public void Select ()
		{
			gameObject.SetActive(true);

			if (!animator)
			{
				animator = GetComponent<Animator>();
			}

			if (!animator)
			{
				return;
			}

			animator.SetBool ("Select", true);
		}

		public void UnSelected ()
		{
			if (!animator)
			{
				animator = GetComponent<Animator>();
            }
			
			if (!animator)
			{
				return;
			}

			animator.SetBool ("Select", false);
		}
	}
}
