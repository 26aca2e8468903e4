/*
 * Drives one UI icon that shows either a player control icon or a numbered food icon over a base
 * frame sprite chosen by BASE_KIND. It can also show a cursor and turn, put and delete overlays,
 * each with its own animation. Awake starts everything hidden. The SetIcon overloads all route
 * into the sprite-based overload. SetDisp then toggles the root and every overlay in one call,
 * while the *Play methods only start animations and never change visibility. Most references are
 * checked before use, so an unassigned inspector slot is skipped.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace LORNEREX
{
    public class CtrlIconObj : MonoBehaviour
    {
        [SerializeField] private GameObject parentObj = null;
        [SerializeField] private Image image = null;
        [SerializeField] private Image imageBase = null;
        [SerializeField] private TextMeshProUGUI noTxt = null;
        [SerializeField] private GameObject cursorObj = null;

        [SerializeField] private Animation buttonCursorAnimL = null;

        [SerializeField] private Animation buttonCursorAnimR = null;

        /// <summary>
        /// Indexed by the PLAYER_CTRL value cast to int, so the array needs an entry for every
        /// control value that is passed in.
        /// </summary>
        [SerializeField] private Sprite[] playerIcons = new Sprite[4] { null,null,null,null };

        /// <summary>
        /// Index 0 holds the normal food icon and index 1 the big food icon, as picked in
        /// SetIcon(bool, int).
        /// </summary>
        [SerializeField] private Sprite[] foodIcons = new Sprite[2] { null, null};

        [SerializeField] private Image turnImage = null;
        [SerializeField] private Animation turnAnim = null;
        [SerializeField] private Image putImage = null;
        [SerializeField] private Animation putAnim = null;
        [SerializeField] private Image deleteImage = null;
        [SerializeField] private Animation deleteAnim = null;

        /// <summary>
        /// Base frame sprites indexed by BASE_KIND; the length NUM (3) gives NORMAL, HARD and SKULL
        /// one slot each.
        /// </summary>
        [SerializeField] private Sprite[] iconBeses = new Sprite[(int)BASE_KIND.NUM] { null, null,null };

        /// <summary>
        /// NUM equals the count of real kinds and sizes iconBeses, so a new kind must go before
        /// NUM.
        /// </summary>
        public enum BASE_KIND
        {
            NORMAL = 0,
            HARD = 1,
            SKULL = 2,
            NUM,
        }
        /// <summary>
        /// Starts hidden: the root, cursor, number text and all three overlays are turned off,
        /// while the image itself is left enabled for the first SetIcon.
        /// </summary>
        private  void Awake()
        {
            parentObj?.SetActive(false);

            if (image)
            {
                image.enabled = true;
            }

            cursorObj?.SetActive(false);

            noTxt?.gameObject.SetActive(false);

            this.SetDispTurn(false);

            this.SetDispPut(false);

            this.SetDispDelete(false);
        }

        /// <summary>
        /// A player icon never shows the number text and always uses the NORMAL base.
        /// </summary>
        public void SetIcon(PLAYER_CTRL pl)
        {
            SetIcon(false, playerIcons[(int)pl], BASE_KIND.NORMAL);
        }

        /// <summary>
        /// The text is written before SetIcon makes it visible. For example, isBigFood true with no
        /// 3 shows "3" over foodIcons[1].
        /// </summary>
        public void SetIcon(bool isBigFood,int no)
        {
            noTxt.SetText(no.ToString());

            SetIcon(true, foodIcons[isBigFood ? 1 : 0], BASE_KIND.NORMAL);
        }

        /// <summary>
        /// A null sprite disables the image instead of drawing an empty one. The base sprite is
        /// replaced from iconBeses in every case, even when the main image is hidden.
        /// </summary>
        public void SetIcon(bool dispNo, Sprite sprite, BASE_KIND kind = BASE_KIND.NORMAL)
        {
            noTxt?.gameObject.SetActive(dispNo);

            if (image)
            {
                if (sprite)
                {
                    image.sprite = sprite;
                    image.enabled = true;
                }
                else
                {
                    image.enabled = false;
                }

            }

            if (imageBase)
            {
                imageBase.sprite = iconBeses[(int)kind];
            }
        }

        /// <summary>
        /// Every overlay state is applied whatever tf is, so the chosen cursor, turn, put and
        /// delete states are already set when the root is shown again.
        /// </summary>
        public void SetDisp(bool tf, bool cursor, bool turn, bool put, bool delete)
        {
            parentObj?.SetActive(tf);

            this.SetDispCursor(cursor);

            this.SetDispTurn(turn);

            this.SetDispPut(put);

            this.SetDispDelete(delete);
        }

        public void SetDispCursor(bool tf)
        {
            cursorObj?.SetActive(tf);
        }
        /// <summary>
        /// Toggles the overlay's GameObject rather than Image.enabled, so any children of the
        /// overlay hide with it.
        /// </summary>
        public void SetDispTurn(bool tf)
        {
            if (turnImage)
            {
                turnImage.gameObject.SetActive(tf);
            }
        }
        public void SetDispPut(bool tf)
        {
            if (putImage)
            {
                putImage.gameObject.SetActive(tf);
            }
        }
        public void SetDispDelete(bool tf)
        {
            if (deleteImage)
            {
                deleteImage.gameObject.SetActive(tf);
            }
        }

        /// <summary>
        /// Only the chosen side's animation is started; the other side's animation is left as it
        /// is.
        /// </summary>
        public void CursorPlay(bool isLeft)
        {
            if (isLeft)
            {
                buttonCursorAnimL?.Play();
               
            }
            else
            {
                buttonCursorAnimR?.Play();
            }
        }

        /// <summary>
        /// Starts the animation without touching the overlay's active state, which SetDispTurn
        /// controls.
        /// </summary>
        public void TurnPlay()
        {
            turnAnim?.Play();
        }

        public void PutPlay()
        {
            putAnim?.Play();
        }

        public void DeletePlay()
        {
            deleteAnim?.Play();
        }
    }
}
