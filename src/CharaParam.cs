/*
 * Movement parameters for a character. Horizontal speeds come from jumpH divided by jumpTime, and
 * vertical speed and gravity come from jumpV and jumpTime. Every derived value is scaled by the
 * product of speedUpRate and speedDownRate.
 */
using UnityEngine;

namespace LORNEREX
{
    [System.Serializable]
    public struct CharaParam
    {
        [SerializeField]
        private float fallWalkSpeedRate;
        [SerializeField]
        private float crouchWalkSpeedRate;

        public float speedUpRate;
        public float speedDownRate;

        [SerializeField]
        private float jumpV; //ジャンプ力（高さ）
        [SerializeField]
        private float jumpH; //ジャンプ力（横移動）
        [SerializeField]
        private float jumpTime;	//ジャンプ滞空時間//これらとGravityScaleからジャンプ力Vジャンプ時間を算出する

        public void ResetSpeedRate()
        {
            speedUpRate = 1f;
            speedDownRate = 1f;
        }

        /// <summary>
        /// If both rates are left at 0, every derived speed is 0; ResetSpeedRate sets both to 1.
        /// </summary>
        public float GetSpeedRate()
        {
            return speedUpRate * speedDownRate;
        }

        public float GetWalkSpeed() { return GetJumpSpeedX(); }  //走る速度
        public float GetFallWalkSpeed() { return GetJumpSpeedX() * fallWalkSpeedRate; } //落下中の走る速度
        public float GetCrouchWalkSpeed() { return GetJumpSpeedX() * crouchWalkSpeedRate; } //しゃがみ中の歩行速度

        /// <summary>
        /// Falling speed is the full jump speed made negative.
        /// </summary>
        public float GetFallSpeedY()
        {
            return -GetJumpSpeedY(1f);
        } //落下する速度

        public float GetJumpV() { return jumpV; }  //ジャンプ力
        public float GetJumpH() { return jumpH; } //ジャンプ力（横移動）
        public float GetJumpTime() { return jumpTime; }  //ジャンプ滞空時間

        /// <summary>
        /// E.g. jumpH 4, jumpTime 0.5 and rate 1 give 8; either value at 0 gives 0.
        /// </summary>
        public float GetJumpSpeedX()  //左右への移動量
        {
            if (jumpH != 0 && jumpTime != 0)
            {
                return jumpH / jumpTime * GetSpeedRate();

            }
            return 0;
        }
        /// <summary>
        /// Speed is sqrt(2·v·g), e.g. v 2 with g 16 gives 8. The rate enters only through the
        /// gravity inside the root.
        /// </summary>
        public float GetJumpSpeedY(float vRate = 1f)  //ジャンプ(ずり上がっていく)速度　
        {
            if (jumpV != 0)
            {
                return Mathf.Sqrt((jumpV * vRate) * 2 * GetJumpGravity(vRate));

            }
            return 0;
        }

        /// <summary>
        /// Gravity is 2v/t² times the rate, e.g. v 2 and t 0.5 give 16.
        /// </summary>
        public float GetJumpGravity(float vRate = 1f) //EnemyObjectの_rigidbody.gravityScaleに反映する
        {
            if (jumpV != 0 && jumpTime != 0)
            {

                return ((2 * jumpV * vRate) / (jumpTime * jumpTime)) * GetSpeedRate();
            }
            return 0;
        }

        public float GetBubbleJumpLowSpeedY()
        {
            if (jumpV != 0)
            {
                // A quarter of the gravity under the root gives half the jump speed, e.g. 4
                // instead of 8.
                return Mathf.Sqrt((jumpV) * 2 * GetJumpGravity(1f) * 0.25f);
            }
            return 0;
        }
    }
}
