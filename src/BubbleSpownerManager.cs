/*
 * Builds one spawner for each entry in the stage's spawner list, offsetting each start position by
 * half a unit in x and y. It keeps the spawners so they can all be started or destroyed together.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LORNEREX
{
    public class BubbleSpownerManager : Singleton<BubbleSpownerManager>
    {
        [SerializeField]
        private BubbleSpowner prefab;

        private List<BubbleSpowner> spowners = new List<BubbleSpowner>();

        public void CreateSpowner(ref StageData stageData)
        {
            BubbleSpownerInfo info;
            var offset = new Vector3(0.5f, 0.5f, 0f);
            // A null list becomes an empty one, so the loop runs zero times; through ref, the
            // caller's stageData keeps that new list.
            if (stageData.spownerList == null)
            {
                stageData.spownerList = new List<BubbleSpownerInfo>();
            }
            foreach (var spownInfo in stageData.spownerList)
            {
                var spowner = Instantiate(prefab);
                if (spowner)
                {
                    // The struct is copied, so the offset doesn't change the stage data entry,
                    // e.g. (3, 4, 0) becomes (3.5, 4.5, 0) only in this spawner.
                    info = spownInfo;
                    info.startPos += offset;
                    // Create parents the spawner under this manager, so its startPos is relative
                    // to the manager.
                    spowner.Create(this.transform, info);
                    spowners.Add(spowner);
                }
            }
        }

        public void DestroySpowners()
        {
            foreach (var spowner in spowners)
            {
                // The whole GameObject is destroyed here, not just the component.
                Destroy(spowner.gameObject);
            }
            // Cleared after destroying, so a later SpownerActStart doesn't reach destroyed
            // spawners.
            spowners.Clear();
        }

        public void SpownerActStart()
        {
            foreach (var spowner in spowners)
            {
                spowner.SetStart();
            }
        }
    }
}
