/*
 * Tracks whether a pooled object is out on rent and shows or hides it. SetPool must run first: it
 * marks the object as pooled, stores its pool parent and deactivates it, and until then Rent fails
 * and Return does nothing. Rent records a non-negative rent number and activates the object.
 * Return sets that number back to -1, moves the object under the pool parent and deactivates it.
 */
using UnityEngine;

namespace LORNEREX
{
    public class PoolableObject : MonoBehaviour
    {
        /// <summary>
        /// Normal toggles the whole GameObject; Weak leaves it active and toggles its Animator, its
        /// MonoBehaviours and its direct children instead.
        /// </summary>
        public enum ActivateMode
        {
            Normal,

            /// <summary>
            /// 警告：別の処理がアクティブ切り替えすると、アクティベートが連動していない状態になります
            /// </summary>
            Weak,
            }

        // 値
        private int _rentN = -1;
        private ActivateMode _activateMode = ActivateMode.Normal;

        // 機能
        private bool _isPool = false;
        private Transform _transformPool;

        //------------------------------------------------------------------------------
        private void OnDisable()
        {
            if(_activateMode == ActivateMode.Weak)
            {
                var b = gameObject.activeInHierarchy;
            }
        }

        public void SetActivateMode(ActivateMode e)
        {
            _activateMode = e;
        }

        public void Activate(bool b)
        {
            if(_activateMode == ActivateMode.Normal)
            {
                gameObject.SetActive(b);
            }
            else
            {
                if(_activateMode == ActivateMode.Weak)
                {
                    var animator = GetComponent<Animator>();
                    if(animator != null)
                    {
                        animator.enabled = b;
                    }
                    // This includes this component itself, which is why IsActivate reads
                    // this.enabled in Weak mode.
                    var components = GetComponents<MonoBehaviour>();
                    foreach(var comp in components)
                    {
                        comp.enabled = b;
                    }
                    for(int i = 0; i < gameObject.transform.childCount; i++)
                    {
                        var child = gameObject.transform.GetChild(i);
                        // Only direct children are toggled; the object itself stays active.
                        child.gameObject.SetActive(b);
                    }
                }
            }
        }

        public bool IsActivate()
        {
            if(_activateMode == ActivateMode.Normal)
            {
                return gameObject.activeSelf;
            }
            else
            {
                if(_activateMode == ActivateMode.Weak)
                {
                    return this.enabled;
                }
            }
            // Reached only for a mode value other than the two declared.
            return false;
        }

        //------------------------------------------------------------------------------
        public void SetPool(ActivateMode activateMode, Transform parent)
        {
            _isPool = true;
            _transformPool = parent;
            _rentN = -1;
            gameObject.transform.SetParent(_transformPool);
            SetActivateMode(activateMode);
            Activate(false);
        }

        public bool IsPool()
        {
            return _isPool;
        }

        public int RentN()
        {
            return _rentN;
        }

        /**
		@brief	借りる.
		@param  activate アクティベートするか
		@param  n        何番目に借りるか
		*/
        public bool Rent(bool activate, int n)
        {
            // Fails when the object is not pooled or is already rented, so one object cannot be
            // rented twice.
            if(!_isPool || _rentN >= 0)
            {
                return false;
            }
            // A negative n is raised to 0, e.g. n = -3 gives 0, so a rented object never reads as
            // free.
            _rentN = Mathf.Max(n, 0);
            Activate(activate);
            return true;
        }

        /**
		@brief	返す.
		*/
        public void Return()
        {
            // Returning an unpooled or unrented object does nothing, so a second Return has no
            // effect.
            if(!_isPool || _rentN < 0)
            {
                return;
            }
            _rentN = -1;
            // Moves the object back under the pool parent in case the renter reparented it.
            gameObject.transform.SetParent(_transformPool);
            Activate(false);
        }
    }
}
