/*
 * Copies a serialized color onto this object's Image every frame, in edit mode too, so that color
 * overrides any other change to the Image's color.
 */
using UnityEngine;

using UnityEngine.UI;


namespace LORNEREX
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(Image))]
    public class ColorSynchronizer : MonoBehaviour
    {
        [SerializeField]
        private Color _color;
        private Image targetImage;
        private void Awake()
        {
            // The Image is cached once; RequireComponent keeps one on this object.
            targetImage = GetComponent<Image>();
        }

        // Update is called once per frame
        void Update()
        {
            if (targetImage)
            {
                targetImage.color = _color;
            }
        }
    }
}
