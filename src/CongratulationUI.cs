/*
 * Shows a panel and drives its Animator. Open activates the object and sets a flag, Update then
 * fires the Open trigger once, and when the animator later reaches the UIHide state the object
 * deactivates itself. IsOpen and IsHide check the current state of animator layer 0 and report
 * false while the object is inactive or has no Animator.
 */
using UnityEngine;


namespace LORNEREX
{
    public class CongratulationUI : MonoBehaviour
    {
        private Animator animator;
        private bool isOpen;


        private void Awake()
        {
            if (!animator)
            {
                animator = GetComponent<Animator>();
            }
            isOpen = false;
        }

        public void Open()
        {
            gameObject.SetActive(true);
            isOpen = true;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            isOpen = false;
        }

        private void Update()
        {
            // isOpen is a one-shot request: it is cleared right after the trigger is set, which
            // lets the later branch hide the panel once UIHide is reached.
            if (isOpen && !IsOpen())
            {
                if (animator)
                {
                    animator.SetTrigger("Open");
                }
                isOpen = false;
                return;
            }
            else if (!isOpen && IsHide())
            {
                Hide();
            }
        }

        public bool IsOpen()
        {
            if (this.gameObject.activeSelf && animator)
            {
                return animator.GetCurrentAnimatorStateInfo(0).IsName("UIOpen");
            }
            return false;
        }

        public bool IsHide()
        {
            if (this.gameObject.activeSelf && animator)
            {
                return animator.GetCurrentAnimatorStateInfo(0).IsName("UIHide");
            }
            return false;
        }
    }
}
