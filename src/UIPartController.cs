/*
 * Drives a UI panel's open, close and hide lifecycle through the Animator on the same GameObject,
 * with isOpened tracking whether the panel is logically open. Open activates the object, sets the
 * Open and Close bools and then calls the overridable Init; Close and SetHide clear the flag and
 * set the closing bools. Each parameter setter re-enables the Animator, and Update disables it
 * again once a closed panel reaches UIHide, so hidden panels stop animating.
 */
using UnityEngine;

namespace LORNEREX
{
    public class UIPartController : MonoBehaviour
    {
        /// <summary>
        /// Cached in Awake and fetched again lazily by the setters; if the object has no Animator,
        /// the setters return without touching isOpened.
        /// </summary>
        protected Animator animator = null;
        protected bool isOpened = false;

        private float playbackTime = 0;

        /// <summary>
        /// Passing true freezes the Animator by disabling it, but any later setter call re-enables
        /// it.
        /// </summary>
        public void Pause(bool tf)
        {
            if (animator)
            {
                animator.enabled = !tf;
            }
        }

        private void Awake()
        {
            animator = GetComponent<Animator>();
        }

        public virtual void Init()
        {
        }

        /// <summary>
        /// Zeroing both offsets makes the panel fill its new parent's anchor rectangle.
        /// </summary>
        public virtual void Init(Transform parent)
        {
            GetComponent<RectTransform>().SetParent(parent);
            GetComponent<RectTransform>().offsetMin = Vector2.zero;
            GetComponent<RectTransform>().offsetMax = Vector2.zero;
            GetComponent<RectTransform>().localScale = Vector3.one;
        }


        void Update()
        {
            AnimatorStateUpdate();
        }

        protected void AnimatorStateUpdate()
        {
            // The enabled check lets a hidden panel be switched off once rather than every frame.
            if(animator && animator.enabled)
            {
                if(IsHide())
                {
                    animator.enabled = false;
                }
            }
        }


        /// <summary>
        /// True only while open, active and with layer 0's current state named UIIdle.
        /// </summary>
        public bool IsIdle()
        {
            if(isOpened)
            {
                if(gameObject.activeSelf && animator)
                {
                    return animator.GetCurrentAnimatorStateInfo(0).IsName("UIIdle");
                }
                else
                    return false;
            }
            else
                return false;
        }

        public void ResetIdle()
        {
            if (IsIdle())
            {
                animator.enabled = true;
                animator.Play("UIIdle", 0, 0);
            }
        }

        /// <summary>
        /// A closed panel that is inactive or has no Animator counts as hidden, because nothing
        /// remains to animate.
        /// </summary>
        public bool IsHide()
        {
            if (!isOpened)
            {
                if (gameObject.activeSelf && animator)
                {
                    return animator.GetCurrentAnimatorStateInfo(0).IsName("UIHide");
                }
                else
                    return true;
            }
            else
                return false;
        }

        public bool IsOpen()
        {
            return isOpened;
        }

        public void Open()
        {
            gameObject.SetActive(true);

            // Fetched here too in case Awake has not run yet.
            if (!animator)
                animator = GetComponent<Animator>();

            // Without an Animator the object is shown but isOpened stays false and Init is
            // skipped.
            if (!animator)
                return;

            // Update or Pause may have disabled the Animator, and a disabled Animator would not
            // act on the new parameters.
            animator.enabled = true;

            animator.SetBool("Open", true);
            animator.SetBool("Close", false);
            isOpened = true;

            // Init runs after isOpened is set, so overrides see the panel as open.
            Init();
        }

        public void Close()
        {
            if (!animator)
                animator = GetComponent<Animator>();

            if (!animator)
                return;

            animator.enabled = true;

            animator.SetBool("Close", true);
            animator.SetBool("Open", false);
            // The GameObject stays active; Update disables the Animator once UIHide is reached.
            isOpened = false;
        }

        public void SetTrigger(string trg)
        {
            if (!animator)
                animator = GetComponent<Animator>();

            if (!animator)
                return;

            animator.enabled = true;

            animator.SetTrigger(trg);
        }

        public void ResetTrigger(string trg)
        {
            if (!animator)
                animator = GetComponent<Animator>();

            if (!animator)
                return;

            animator.enabled = true;

            animator.ResetTrigger(trg);
        }

        public void SetInteger(string name, int num)
        {
            if (!animator)
                animator = GetComponent<Animator>();

            if (!animator)
                return;

            animator.enabled = true;

            animator.SetInteger(name, num);
        }

        public void SetHide()
        {
            if (!animator)
                animator = GetComponent<Animator>();

            if (!animator)
                return;

            animator.enabled = true;

            animator.SetTrigger("HideTrigger");

            // 下記も全リセットして即時Inactiveの代わりにする
            animator.SetBool("Open", false);
            animator.SetBool("Close", true);
            animator.SetBool("OkOpen", false);
            animator.SetBool("OkClose", true);
            animator.SetBool("IconOpen", false);
            animator.SetBool("IconClose", true);

            isOpened = false;
        }
    }
}
