/*
 * Shows wind effects on a stage from a fixed pool of effect objects. CreateWinds builds the pool,
 * sorts every tile with positive wind power into one of four quarter buckets around the stage
 * centre, then places each pooled object through SetWindData. SetWindData takes the buckets in
 * turn and shows each tile once before any repeats. The pool, buckets and counters persist between
 * calls. CreateWinds appends without clearing, so DestroyWinds is what empties the pool and
 * buckets before a new stage.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace LORNEREX
{
    public class WindsManager : Singleton<WindsManager>
    {
        [SerializeField] private GameObject windPrefab;

        /// <summary>
        /// Pool size: at most ten effects appear, however many wind tiles the stage has.
        /// </summary>
        private const int windObjNum = 10;
        /// <summary>
        /// The windNum field counts wind tiles found by the last CreateWinds, and windCnt counts
        /// placements since the last reset; windCnt % 4 picks the bucket.
        /// </summary>
        private int windNum = 0;
        private int windCnt = 0;
        /// <summary>
        /// Bucket 0 holds x &lt; centerX and y &lt; centerY, 1 holds x &lt; centerX and y &gt;=
        /// centerY, 2 holds x &gt;= centerX and y &lt; centerY, and 3 holds the rest. Keys are (x,
        /// y, random).
        /// </summary>
        private Dictionary<Vector3, WindData>[] windDatas = new Dictionary<Vector3, WindData>[]
        {
            new Dictionary<Vector3, WindData>(),
            new Dictionary<Vector3, WindData>(),
            new Dictionary<Vector3, WindData>(),
            new Dictionary<Vector3, WindData>(),
        };
        private List<WindObject> winds = new List<WindObject>();
        private int centerX;
        private int centerY;
        /// <summary>
        /// Added to each tile's integer coordinates, shifting every effect by half a unit in x and
        /// y.
        /// </summary>
        private Vector3 windPosDef = new Vector3(0.5f, 0.5f, 0f);

        /// <summary>
        /// Counters and centres are left as they are; CreateWinds resets them.
        /// </summary>
        public void DestroyWinds()
        {
            foreach (var wind in winds)
            {
                Destroy(wind.gameObject);
            }

            winds.Clear();

            for (int i = 0; i < 4; i++)
            {
                windDatas[i].Clear();
            }
        }
        public void CreateWinds(ref StageData stageData)
        {
            // Without a prefab nothing is built and the buckets keep their contents.
            if (windPrefab == null)
            {
                return;
            }

            windNum = 0;
            windCnt = 0;
            // Integer division: a width of 7 gives centerX 3, so columns 0-2 are left and 3-6
            // right.
            centerX = stageData.GetXNum() / 2;
            centerY = stageData.GetYNum() / 2;
            var trans = this.transform;
            // One BlockData is reused for every tile and filled by GetBlockData through ref.
            BlockData winBlk = new BlockData(false);

            for (int i = 0; i < windObjNum; i++)
            {
                var obj =  Instantiate(windPrefab, trans);
                obj.transform.localPosition = Vector2.zero;
                obj.transform.localRotation = Quaternion.identity;
                // Each object starts with zero power and inactive until SetWindData places it.
                obj.GetComponent<WindObject>().SetWindPower(0f);
                obj.layer = 15;
                obj.SetActive(false);
                winds.Add(obj.GetComponent<WindObject>());
            }

            for (int y = 0; y < stageData.GetYNum(); y++)
            {
                for (int x = 0; x < stageData.GetXNum(); x++)
                {
                    // Only tiles that GetBlockData reports and whose wind power is above zero
                    // become candidates.
                    if (stageData.GetBlockData(ref winBlk, x,y) && winBlk.GetWindPower() > 0f)
                    {
                        winBlk.SetWindDisp(false);

                        if (x < centerX)
                        {
                            if (y < centerY)
                            {
                                // The random z makes the later sort by z give a fresh random tile
                                // order within each bucket on every CreateWinds.
                                windDatas[0].Add(new Vector3(x, y, Random.value), winBlk.GetWindData());
                            }
                            else
                            {
                                windDatas[1].Add(new Vector3(x, y, Random.value), winBlk.GetWindData());
                            }
                        }
                        else
                        {
                            if (y < centerY)
                            {
                                windDatas[2].Add(new Vector3(x, y, Random.value), winBlk.GetWindData());
                            }
                            else
                            {
                                windDatas[3].Add(new Vector3(x, y, Random.value), winBlk.GetWindData());
                            }
                        }

                        // Counts tiles across all four buckets, which sets when SetWindData
                        // resets.
                        windNum++;
                    }
                }
            }

            // Each pooled effect is placed on a wind tile, taking the quarters in turn.
            for (int i = 0; i < winds.Count; i++)
            {
                var wind = winds[i];
                SetWindData(ref wind);
            }
        }

        /// <summary>
        /// Sorts the current bucket's keys by their random z and puts the object on the first tile
        /// not yet shown, then marks that tile shown. If the bucket is empty or fully shown, the
        /// object is not placed, and a new one stays inactive, but windCnt still advances.
        /// </summary>
        private void SetWindData(ref WindObject windObj)
        {
            List<Vector3> keyList = new List<Vector3>(windDatas[windCnt % 4].Keys);
            keyList.Sort((a, b) => a.z.CompareTo(b.z));

            foreach (var pos in keyList)
            {
                var windData = windDatas[windCnt % 4][pos];

                if (!windData.dispFlg)
                {
                    var calcPos = new Vector3((float)pos.x, (float)pos.y, 0f); 
                    windObj.transform.localPosition = windPosDef + calcPos;
                    windObj.transform.localRotation = windData.GetWindRot();
                    windObj.SetWindPower(windData.windPower);
                    windObj.gameObject.SetActive(true);
                
                    windData.dispFlg = true;
                    windDatas[windCnt % 4][pos] = windData;

                    break;
                }
            }

            windCnt++;

            // Example with one tile in each of buckets 0-2 (windNum 3): objects 0-2 take them and
            // windCnt reaches 3. Object 3 finds bucket 3 empty, and windCnt 4 > 3 clears every
            // shown flag. Objects 4-6 then reuse those same tiles, object 7 again stays hidden,
            // and objects 8-9 repeat buckets 0-1. With windNum 0, each call resets and every
            // object stays inactive.
            if (windCnt > windNum)
            {
                for (int i = 0; i < 4; i++)
                {
                    List<Vector3> clearKeyList = new List<Vector3>(windDatas[i].Keys);
                    clearKeyList.Sort((a, b) => a.z.CompareTo(b.z));

                    foreach (var pos in clearKeyList)
                    {
                        var windData = windDatas[i][pos];
                        windData.dispFlg = false;
                        windDatas[i][pos] = windData;
                    }
                }

                windCnt = 0;
            }
        }
    }
}
