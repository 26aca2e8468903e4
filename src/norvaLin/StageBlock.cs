using UnityEngine;

namespace norvaLin
{
    /// <summary>
    /// One map cell of the test stage. The prefab carries every part a cell can need; SetBlockType
    /// keeps the ones the cell's flags ask for and moves each into the shared container for its
    /// kind, so the stage's models, winds and colliders end up grouped.
    /// </summary>
    public class StageBlock : MonoBehaviour
    {
        [SerializeField] private Transform wind;
        [SerializeField] private Transform model;
        [SerializeField] private Transform topColl;
        [SerializeField] private Transform leftColl;
        [SerializeField] private Transform rightColl;
        [SerializeField] private Transform bottomColl;

        /// <summary>
        /// up: the cell holds a block. GenerateBlocks flipped the CSV rows, so its bottom flag is
        /// the face toward y + 1 (the upper face, which gets the top collider) and its top flag
        /// the face toward y - 1 (the lower face). left and right: side colliders, off at the map
        /// edges. An empty cell shows the wind instead, turned to angle degrees (90 points up).
        /// The parts keep their world positions when they are moved.
        /// </summary>
        public void SetBlockType(bool up, bool bottom, bool left, bool right, bool top, float angle,
            Transform winds, Transform models, Transform topColls, Transform sideColls, Transform bottomColls)
        {
            SetPart(model, up, models);
            SetPart(topColl, bottom, topColls);
            SetPart(bottomColl, top, bottomColls);
            SetPart(leftColl, left, sideColls);
            SetPart(rightColl, right, sideColls);
            if (wind)
            {
                wind.localEulerAngles = new Vector3(0, 0, angle);
            }
            SetPart(wind, !up, winds);
        }

        /// <summary>
        /// A missing part is skipped; a missing container leaves the part under this block.
        /// </summary>
        private void SetPart(Transform part, bool active, Transform container)
        {
            if (part == null)
            {
                return;
            }
            part.gameObject.SetActive(active);
            if (active && container)
            {
                part.SetParent(container, true);
            }
        }
    }
}
