/*
 * Album button whose look is driven by an Animator bool named "Played"; it starts unplayed, and
 * Played and UnPlayed set or clear that bool, fetching the Animator lazily if the field is unset.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX
{
    [ExecuteInEditMode] 

    public class AlbumButtonController : UIButtonController
    {
        private void Awake()
        {
            animator = GetComponent<Animator>();
            SetEnable(true);
            UnPlayed();

        }

        public override void Init()
        {
            SetEnable(true);
        }

        private void Update()
        {

        }

        public void SetPlayed( bool tf )
        {
            if( tf ) Played();
            else   UnPlayed();
        }

        public bool IsPlayed()
        {
            if( animator )
            {
                // Reports the current layer-0 state rather than the "Played" bool, so it is true
                // only once the state named "Selected" is active.
                return animator.GetCurrentAnimatorStateInfo(0).IsName( "Selected" );
            }
            return false;
        }

        public void Played()
        {
            // Activates the object so the animator can run; UnPlayed does not deactivate it.
            gameObject.SetActive( true );
            if( !animator )
            {
                animator = GetComponent<Animator>();
            }

            if( !animator )  return;

            animator.SetBool("Played", true);
        }

        public void UnPlayed()
        {
            if( !animator )
            {
                animator = GetComponent<Animator>();
            }

            if( !animator )  return;

            animator.SetBool("Played", false);
        }

    }
}
