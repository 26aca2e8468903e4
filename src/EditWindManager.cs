/*
 * Builds and keeps a grid of wind tiles under this transform, keyed by their (x, y) cell, and
 * forwards wind data to single cells. The per-cell setters silently skip cells not yet created by
 * Init. Tiles start with the UP/MIDDLE entry from the UI manager; later updates take given data,
 * the edit manager's current editWindData, or the UI manager's none entry. The background color
 * follows an on/off flag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX
{
    public class EditWindManager : MonoBehaviour
    {
        /// <summary>
        /// Keyed by integer cell coordinates stored as floats; values are the spawned tiles.
        /// </summary>
        Dictionary<Vector2, EditWindObj> editWindObjs = new Dictionary<Vector2, EditWindObj>();
        
        /// <summary>
        /// Spacing between tiles in anchored-position units.
        /// </summary>
        [SerializeField] int EDIT_BLOCK_SIZE = 45;

        /// <summary>
        /// Loaded on the first Init and reused afterwards.
        /// </summary>
        GameObject windObjPrefab = null;

        [SerializeField] Image backGround;
        [SerializeField] Color backGroundActiveCol;
        [SerializeField] Color backGroundDeActiveCol;
        bool isBackGround = false;

        const uint MAX_W = 128;
        const uint MAX_H = 128;

        public void SetBackGround (bool tf)
        {
            isBackGround = tf;
            backGround.color = isBackGround ? backGroundActiveCol : backGroundDeActiveCol;
        }

        void Awake ()
        {
            SetBackGround(false);
        }

        public void Init ( uint w, uint h ) 
        {
            // A size above 128 in either axis leaves the grid untouched.
            if ( w > MAX_W || h > MAX_H ) {
                return;
            }

            if ( windObjPrefab == null ) {
                string charaPath = "share_stage_editor";
                windObjPrefab = ResourceManager.Instance.FindAsset <GameObject>
                                                            ( charaPath, "prefabs/EditWindObj.prefab", false);
            }
            
            Vector2 windObjPos = Vector2.zero;
            EditWindData data = Singleton<StageEditModeUIManager>.Instance.GetWindData ( DIR.UP, EditWindData.WindPower.MIDDLE );

            for ( uint i = 0; i < w; i++ ) {
                for ( uint j = 0; j < h; j++ ) {
                    windObjPos = new Vector2 ( i, j);
                    // Existing cells are kept, so a repeat Init only fills in missing cells and
                    // never removes any; nothing spawns if the prefab failed to load.
                    if ( !editWindObjs.ContainsKey (windObjPos) && windObjPrefab ) {
                        EditWindObj windObj = Instantiate (windObjPrefab, transform).GetComponent<EditWindObj>();
                        if ( windObj ) {                            
                            windObj.SetData(data);
                            // Cell (3, 2) with the default spacing of 45 lands at (135, 90).
                            windObj.GetComponent<RectTransform>().anchoredPosition = windObjPos * EDIT_BLOCK_SIZE;
                            editWindObjs.Add(windObjPos, windObj);
                        }
                    }
                }
            }
        }

        public EditWindObj GetEditWindObj(uint curX, uint curY)
        {
            Vector2 pos = new Vector2(curX,curY);
            if (!editWindObjs.ContainsKey (pos)) {
                return null;
            }

            return editWindObjs[pos];
        }

        public void SetEditWindObjData(EditWindData data, uint curX, uint curY)
        {
            Vector2 pos = new Vector2(curX,curY);
            if ( editWindObjs.ContainsKey (pos) ) {
                editWindObjs[pos].SetData(data);
            }
        }
        public void SetEditWindObjData(uint curX, uint curY)
        {
            SetEditWindObjData(Singleton<StageEditModeManager>.Instance.editWindData, curX, curY);
        }
        public void ResetEditWindObjData (uint curX, uint curY)
        {
            Vector2 pos = new Vector2(curX,curY);
            if ( editWindObjs.ContainsKey ( pos ) ) {
                editWindObjs[pos].SetData(Singleton<StageEditModeUIManager>.Instance.GetWindDataNone());
            }
        }
    }
}
