// Stand-in for UnityEngine.UI (uGUI) components: they hold what the game sets (sprite, colour, text, slider value,
// scroll position, layout settings) and answer from it. Nothing is drawn or laid out.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;

        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }

        public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
    }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
    }

    public class Selectable : UIBehaviour
    {
    }

    public class Slider : Selectable
    {
        private float minValueHeld;
        private float maxValueHeld = 1f;
        private bool wholeNumbersHeld;
        private float valueHeld;

        public float maxValue
        {
            get { return maxValueHeld; }
            set
            {
                maxValueHeld = value;
                this.value = valueHeld;
            }
        }

        public bool wholeNumbers
        {
            get { return wholeNumbersHeld; }
            set
            {
                wholeNumbersHeld = value;
                this.value = valueHeld;
            }
        }

        // As in Unity, the value is kept inside [minValue, maxValue] and rounded when wholeNumbers is set.
        public virtual float value
        {
            get { return valueHeld; }
            set
            {
                float v = Mathf.Clamp(value, minValueHeld, maxValueHeld);
                if (wholeNumbersHeld)
                {
                    v = Mathf.Round(v);
                }
                valueHeld = v;
            }
        }
    }

    public class Scrollbar : Selectable
    {
    }

    public class ScrollRect : UIBehaviour
    {
        // 1 is the top, 0 the bottom; a new scroll view starts at the top.
        public float verticalNormalizedPosition { get; set; } = 1f;
    }

    public abstract class LayoutGroup : UIBehaviour
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public int constraintCount { get; set; } = 2;
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class ContentSizeFitter : UIBehaviour
    {
    }
}
