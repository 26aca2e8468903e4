/*
 * Tile showing one wind entry: SetData stores the entry and swaps the image sprite to its icon.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX
{
    public class EditWindObj : MonoBehaviour
    {
        [SerializeField] Image    image;

        EditWindData windData;

        int ID = 0;

        int posX;
        int posY;

        public void SetData ( EditWindData data)
        {
            windData = data;
            // With null data the reference is cleared but the previous sprite stays.
            if ( windData )
            {
                ChangeSprite ();
            }
        }

        void ChangeSprite ()
        {
            if ( image ) {
                image.sprite = windData?.iconData?.sprite;
            }
        }
    }
}
