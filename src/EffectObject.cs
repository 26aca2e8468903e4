/*
 * Plays a pooled visual effect by firing Animator triggers, and stops it either at once or by
 * letting a stop animation run. Play restarts the effect from a clean state: an unpooled effect
 * that is already showing is stopped immediately, then reactivated, optionally given the reset
 * trigger, and finally sent one of ten play triggers chosen by play ID. Trigger hashes are static
 * and computed by the first instance to wake, so all instances share them. Pause and Resume only
 * change whether the Animator keeps its state while disabled.
 */
using UnityEngine;

namespace LORNEREX
{
    public class EffectObject : PoolableObject, IPausableObject
    {
        /// <summary>
        /// Set once the static trigger hashes below are filled, so later instances skip recomputing
        /// them in Awake.
        /// </summary>
        static bool _hash = false;
        static int _hashPlay = 0;
        static int _hashPlay2 = 0;
        static int _hashPlay3 = 0;
        static int _hashPlay4 = 0;
        static int _hashPlay5 = 0;
        static int _hashPlay6 = 0;
        static int _hashPlay7 = 0;
        static int _hashPlay8 = 0;
        static int _hashPlay9 = 0;
        static int _hashPlay10 = 0;
        static int _hashStop = 0;
        static int _hashReset = 0;

        Animator _animator = null;

        void Awake()
        {
            if (!_hash)
            {
                _hashPlay = Animator.StringToHash("play");
                _hashPlay2 = Animator.StringToHash("play2");
                _hashPlay3 = Animator.StringToHash("play3");
                _hashPlay4 = Animator.StringToHash("play4");
                _hashPlay5 = Animator.StringToHash("play5");
                _hashPlay6 = Animator.StringToHash("play6");
                _hashPlay7 = Animator.StringToHash("play7");
                _hashPlay8 = Animator.StringToHash("play8");
                _hashPlay9 = Animator.StringToHash("play9");
                _hashPlay10 = Animator.StringToHash("play10");
                _hashStop = Animator.StringToHash("stop");
                _hashReset = Animator.StringToHash("reset");

                _hash = true;
            }

            // Play, Stop, Pause and Resume use this Animator without a null check, so the
            // GameObject must carry one.
            _animator = GetComponent<Animator>();
        }

        public void Play(EffectManager.PLAY_ID playID, bool reset)
        {
            // 自分がプールされておらず、再生中の場合は再生を停止させる
            if (!IsPool() && IsPlay())
            {
                Stop(true);
            }

            // アクティブにする
            Activate(true);

            // リセットする
            if (reset)
            {
                _animator.SetTrigger(_hashReset);
            }

            // PLAY_ID_2 through PLAY_ID_10 map to play2 through play10; any other ID falls through
            // to the plain play trigger.
            if (playID == EffectManager.PLAY_ID.PLAY_ID_2)
            {
                _animator.SetTrigger(_hashPlay2);
            }
            else if (playID == EffectManager.PLAY_ID.PLAY_ID_3)
            {
                _animator.SetTrigger(_hashPlay3);
            }
            else if (playID == EffectManager.PLAY_ID.PLAY_ID_4)
            {
                _animator.SetTrigger(_hashPlay4);
            }
            else if (playID == EffectManager.PLAY_ID.PLAY_ID_5)
            {
                _animator.SetTrigger(_hashPlay5);
            }
            else if (playID == EffectManager.PLAY_ID.PLAY_ID_6)
            {
                _animator.SetTrigger(_hashPlay6);
            }
            else if (playID == EffectManager.PLAY_ID.PLAY_ID_7)
            {
                _animator.SetTrigger(_hashPlay7);
            }
            else if (playID == EffectManager.PLAY_ID.PLAY_ID_8)
            {
                _animator.SetTrigger(_hashPlay8);
            }
            else if (playID == EffectManager.PLAY_ID.PLAY_ID_9)
            {
                _animator.SetTrigger(_hashPlay9);
            }
            else if (playID == EffectManager.PLAY_ID.PLAY_ID_10)
            {
                _animator.SetTrigger(_hashPlay10);
            }
            else
            {
                _animator.SetTrigger(_hashPlay);
            }
        }

        /// <summary>
        /// Playing means being active, so an effect still running its stop animation counts as
        /// playing.
        /// </summary>
        public bool IsPlay()
        {
            return IsActivate();
        }

        // 停止する
        public void Stop(bool immediate)
        {
            // プールに戻す場合は停止させる
            if(immediate)
            {
                // プールに戻す場合
                if (IsPool())
                {
                    Return();
                }
                else
                {
                    Activate(false);
                }
            }
            else
            {
                // 再生中
                if(IsPlay())
                {
                    _animator.SetTrigger(_hashStop);
                }
            }
        }

        public void Pause()
        {
            // While this is true, disabling the GameObject keeps the Animator's current state and
            // parameters instead of resetting them.
            _animator.keepAnimatorControllerStateOnDisable = true;
        }

        public void Resume()
        {
            _animator.keepAnimatorControllerStateOnDisable = false;
        }
    }
}
