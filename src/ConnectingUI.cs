/*
 * Controls a connecting overlay. Init attaches it under a parent, stretched to fill it and drawn
 * last, and starts it hidden. SetConnectingDisp shows or hides the backdrop and parts and plays or
 * stops the animation together. Each serialized reference is optional and skipped when unassigned.
 */
using UnityEngine;


namespace LORNEREX
{
    public class ConnectingUI : UIPartController
    {
        [SerializeField]
        private GameObject connectingBack = null;
        [SerializeField]
        private GameObject connectingParts = null;
        [SerializeField]
        private Animation connectingAnim = null;

        public override void Init(Transform parent)
        {
            GetComponent<RectTransform>().SetParent(parent);
            GetComponent<RectTransform>().offsetMin = Vector2.zero;
            GetComponent<RectTransform>().offsetMax = Vector2.zero;
            GetComponent<RectTransform>().localScale = Vector3.one;
            // Being the last sibling draws it above the parent's other children.
            GetComponent<RectTransform>().SetAsLastSibling();

            SetConnectingDisp(false);
        }

        public void SetConnectingDisp(bool tf)
        {
            if (connectingBack)
            {
                connectingBack.SetActive(tf);
            }

            if (connectingParts)
            {
                connectingParts.SetActive(tf);
            }

            if (connectingAnim)
            {
                if (tf)
                {
                    connectingAnim.Play();
                }
                else
                {
                    connectingAnim.Stop();
                }
            }
        }

        public bool IsConnectingDisp()
        {
            // Visibility is read from the parts object only, so without it this reports false even
            // if the backdrop is shown.
            if (connectingParts)
            {
                return connectingParts.activeSelf;
            }

            return false;
        }
    }
}
