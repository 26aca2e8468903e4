/*
 * Asset holding one wind entry's icon, direction, power level and block size, with static
 * conversions between a numeric speed and a power level.
 */
using UnityEngine;

namespace LORNEREX
{
    [CreateAssetMenu(menuName = "ScriptableObject/EditWindData", fileName = "EditWindData")]
    public class EditWindData : ScriptableObject
    {
        public enum WindPower {
            NONE = 0,
            LOW,
            MIDDLE,
            HIGH,

            /// <summary>
            /// NUM counts the levels and, like NONE, maps to speed 0.
            /// </summary>
            NUM,
        }

        [SerializeField] public EditIconData iconData;
        [SerializeField] public DIR windDir;
        [SerializeField] public WindPower windPower;

        public const float WIND_SPEED_LOW = 3f;
        public const float WIND_SPEED_MIDDLE = 5f;
        public const float WIND_SPEED_HIGH = 10f;

        [SerializeField] public BLOCK_SIZE blockSize;

        /// <summary>
        /// Thresholds are inclusive from the top: 10 or more is HIGH, 5 up to 10 is MIDDLE,
        /// anything above 0 is LOW, and 0 or less is NONE, so 4.9 gives LOW.
        /// </summary>
        public static WindPower GetWindPower ( float speed )
        {
            if ( speed >= WIND_SPEED_HIGH ) {
                return WindPower.HIGH;
            }
            else if ( speed >= WIND_SPEED_MIDDLE ) {
                return WindPower.MIDDLE;
            }
            else if ( speed > 0 ) {
                return WindPower.LOW;
            }
            else {
                return WindPower.NONE;
            }
        }

        /// <summary>
        /// For NONE, LOW, MIDDLE and HIGH, passing the result back through the float overload
        /// returns the same level.
        /// </summary>
        public static float GetWindPower ( WindPower power )
        {
            switch ( power ) {
                case WindPower.LOW :    return WIND_SPEED_LOW;
                case WindPower.MIDDLE : return WIND_SPEED_MIDDLE;
                case WindPower.HIGH :   return WIND_SPEED_HIGH;
                default :             return 0.0f;
            }
        }

        public override string ToString()
        {
            return JsonUtility.ToJson(this);
        }
    }
}
