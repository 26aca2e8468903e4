/*
 * Builds and removes the 2D collision of a stage from its block grid. CreateBlocks clears the
 * per-column ground heights, then scans the grid once for solid blocks and once for damage blocks.
 * Each scan walks rows for floor and ceiling edges and columns for right and left wall edges,
 * gathering the exposed faces of adjacent cells into runs. AddEdgeCollider turns each run into one
 * EdgeCollider2D on the matching parent object, with a trigger copy for damage edges.
 * DestroyBlocks removes those colliders, and GetBottomPos reports the lowest floor top a build
 * found in a column.
 */
namespace LORNEREX
{
    using UnityEngine;
    using System.Collections.Generic;

    /// <summary>
    /// Edges go to eight parent objects, one per side for solid and for damage surfaces, and every
    /// non-trigger edge shares physicsMaterial2D.
    /// </summary>
    public class BlockManager : Singleton<BlockManager>
    {
        // 床の当たり判定親オブジェクト
        [SerializeField]
        GameObject floorColliderParent = null;
        // 右壁の当たり判定親オブジェクト
        [SerializeField]
        GameObject rightWallColliderParent = null;
        // 左壁の当たり判定親オブジェクト
        [SerializeField]
        GameObject leftWallColliderParent = null;
        // 天井の当たり判定親オブジェクト
        [SerializeField]
        GameObject ceilColliderParent = null;
        // ダメージ床の当たり判定親オブジェクト
        [SerializeField]
        GameObject floorDamageColliderParent = null;
        // ダメージ右壁の当たり判定親オブジェクト
        [SerializeField]
        GameObject rightWallDamageColliderParent = null;
        // ダメージ左壁の当たり判定親オブジェクト
        [SerializeField]
        GameObject leftWallDamageColliderParent = null;
        // ダメージ天井の当たり判定親オブジェクト
        [SerializeField]
        GameObject ceilDamageColliderParent = null;
        // コライダーオブジェクトにアタッチする物理マテリアル
        [SerializeField]
        PhysicsMaterial2D physicsMaterial2D = null;
        
        // -----------------------------------------------
        // public関数
        // -----------------------------------------------
        public int GetBottomPos(int x)
        {
            // Ground height is the world y of the lowest exposed floor top in column x; a column
            // with no floor block reports 1.
            if (bottomPos.ContainsKey(x))
            {
                return bottomPos[x];
            }

            return 1;
        }

        /// <summary>
        /// 全てのブロックを削除
        /// </summary>
        public void DestroyBlocks()
        {
            // 当たり判定削除
            foreach (EdgeCollider2D c in floorColliderParent.GetComponentsInChildren<EdgeCollider2D>())
            {
                // GetComponentsInChildren also returns colliders on the parent itself, which is
                // where AddEdgeCollider puts them. Destroy takes effect at the end of the frame,
                // so the old colliders still exist if the stage is rebuilt in the same frame.
                Destroy(c);
            }
            foreach (EdgeCollider2D c in rightWallColliderParent.GetComponentsInChildren<EdgeCollider2D>())
            {
                Destroy(c);
            }
            foreach (EdgeCollider2D c in leftWallColliderParent.GetComponentsInChildren<EdgeCollider2D>())
            {
                Destroy(c);
            }
            foreach (EdgeCollider2D c in ceilColliderParent.GetComponentsInChildren<EdgeCollider2D>())
            {
                Destroy(c);
            }

            // ダメージ当たり判定削除
            foreach (EdgeCollider2D c in floorDamageColliderParent.GetComponentsInChildren<EdgeCollider2D>())
            {
                // Only EdgeCollider2D components are removed; the parents stay for the next build,
                // and bottomPos is left as it is until CreateBlocks clears it.
                Destroy(c);
            }
            foreach (EdgeCollider2D c in rightWallDamageColliderParent.GetComponentsInChildren<EdgeCollider2D>())
            {
                Destroy(c);
            }
            foreach (EdgeCollider2D c in leftWallDamageColliderParent.GetComponentsInChildren<EdgeCollider2D>())
            {
                Destroy(c);
            }
            foreach (EdgeCollider2D c in ceilDamageColliderParent.GetComponentsInChildren<EdgeCollider2D>())
            {
                Destroy(c);
            }
        }

        /// <summary>
        /// ブロックの生成
        /// </summary>
        public void CreateBlocks(ref StageData stageData)
        {
            // Clearing first lets both scans take the minimum height per column afresh, since the
            // solid and damage floor passes both write to it.
            bottomPos.Clear();

            // ノーマルブロックの生成
            CreateColliders(ref stageData);
            // ダメージブロック生成
            CreateDamageColliders(ref stageData);
        }

        // -----------------------------------------------
        // private関数
        // -----------------------------------------------
        /// <summary>
        /// ブロックのコライダー生成処理
        /// </summary>
        void CreateColliders(ref StageData stageData)
        {
            // Scratch cell that each GetBlockData call fills in.
            BlockData data = new BlockData(false);
            // Collects the endpoints of the current run of exposed faces; it is flushed into a
            // collider whenever the run breaks and at the end of each row or column.
            List<Vector2> pos = new List<Vector2>();

            // 床
            for (int y = (stageData.GetYNum() - 1); y >= 0; --y)
            {
                // Floor pass: rows from the top down, cells left to right. A cell gives its top
                // edge only if it collides, isn't damage and has no solid block directly above it.
                // One-way blocks count here, so they get a floor but no ceiling or walls.
                for (int x = 0; x < stageData.GetXNum(); ++x)
                {
                    // 上のブロックは通常ブロック && y = w の通常ブロックある
                    if (stageData.GetBlockData(ref data, x, (y + 1))
                        && data.IsContact() && !data.IsOneway() && !data.IsDamage())
                    {
                        // A solid block above covers this top face, so the run so far ends here.
                        // Sorting by descending x puts the rightmost endpoint first and the
                        // leftmost last, and those are the two ends AddEdgeCollider keeps.
                        pos.Sort((a, b) => (int)(b.x - a.x));
                        AddEdgeCollider(ref pos, ref floorColliderParent);
                        pos.Clear();
                    }
                    // y = w が通常ブロックある
                    else if (stageData.GetBlockData(ref data, x, y) && data.IsContact() && !data.IsDamage())
                    {
                        // With collPosDef, the top edge of cell (x, y) spans world x to x + 1 at
                        // height y + 1; cell 3 in row 2 adds (3, 3) and (4, 3). Neighbours share
                        // endpoints, so a run stays one straight segment.
                        pos.Add(new Vector2(x + -0.5f, y + 0.5f) + collPosDef);
                        pos.Add(new Vector2(x + 0.5f, y + 0.5f) + collPosDef);
                        // Keeps the smallest top height seen in each column, the lowest ground.
                        if (bottomPos.ContainsKey(x))
                        {
                            if (bottomPos[x] > (y + 1))
                            {
                                bottomPos[x] = y + 1;
                            }
                        }
                        else
                        {
                            bottomPos.Add(x, y + 1);
                        }
                    }
                    else
                    {
                        pos.Sort((a, b) => (int)(b.x - a.x));
                        AddEdgeCollider(ref pos, ref floorColliderParent);
                        pos.Clear();
                    }
                }

                // Closes any run still open at the row's end so runs never join across rows.
                pos.Sort((a, b) => (int)(b.x - a.x));
                AddEdgeCollider(ref pos, ref floorColliderParent);
                pos.Clear();
            }

            // 天井
            for (int y = 1; y < stageData.GetYNum(); ++y)
            {
                // Ceiling pass: rows from 1 upward, cells right to left. A cell gives its bottom
                // edge at world y when it is solid, not one-way and not damage, and the cell below
                // isn't solid. Row 0 never gets ceiling edges.
                for (int x = (stageData.GetXNum() - 1); x >= 0; --x)
                {
                    // 下のブロックは通常ブロック && y = h の通常ブロックある
                    if (stageData.GetBlockData(ref data, x, (y - 1))
                        && data.IsContact() && !data.IsOneway() && !data.IsDamage())
                    {
                        pos.Sort((a, b) => (int)(b.x - a.x));
                        AddEdgeCollider(ref pos, ref ceilColliderParent);
                        pos.Clear();
                    }
                    // y = h が通常ブロック
                    else if (stageData.GetBlockData(ref data, x, y) && data.IsContact() && !data.IsOneway() && !data.IsDamage())
                    {
                        pos.Add(new Vector2(x + -0.5f, y + -0.5f) + collPosDef);
                        pos.Add(new Vector2(x + 0.5f, y + -0.5f) + collPosDef);
                    }
                    else
                    {
                        pos.Sort((a, b) => (int)(b.x - a.x));
                        AddEdgeCollider(ref pos, ref ceilColliderParent);
                        pos.Clear();
                    }
                }

                pos.Sort((a, b) => (int)(b.x - a.x));
                AddEdgeCollider(ref pos, ref ceilColliderParent);
                pos.Clear();
            }


            // 右壁の当たり判定生成
            pos.Add(new Vector2(1.5f, 0.5f) + collPosDef);
            // A fixed vertical edge at world x = 2 from y = 1 to y = YNum - 1, added whatever the
            // grid holds. With 10 rows it runs from (2, 9) down to (2, 1) after sorting by
            // descending y.
            pos.Add(new Vector2(1.5f, (stageData.GetYNum() - 1) + -0.5f) + collPosDef);
            pos.Sort((a, b) => (int)(b.y - a.y));
            AddEdgeCollider(ref pos, ref rightWallColliderParent);
            pos.Clear();

            // Right faces: columns from XNum - 2 down to 1, cells bottom to top. A solid cell adds
            // its right edge at world x + 1 unless the cell to its right is solid, and the
            // outermost columns 0 and XNum - 1 are never scanned.
            for (int x = stageData.GetXNum() - 2; x > 0; --x)
            {
                for (int y = 0; y < stageData.GetYNum(); ++y)
                {
                    // 前のブロックは通常ブロック && y = w の通常ブロックある
                    if (stageData.GetBlockData(ref data, (x + 1), y)
                        && data.IsContact() && !data.IsOneway() && !data.IsDamage())
                    {
                        // Sorting by descending y puts the top endpoint first and the bottom one
                        // last.
                        pos.Sort((a, b) => (int)(b.y - a.y));
                        AddEdgeCollider(ref pos, ref rightWallColliderParent);
                        pos.Clear();
                    }
                    // y = h が通常ブロック
                    else if (stageData.GetBlockData(ref data, x, y) && data.IsContact() && !data.IsOneway() && !data.IsDamage())
                    {
                        pos.Add(new Vector2(x + 0.5f, y + 0.5f) + collPosDef);
                        pos.Add(new Vector2(x + 0.5f, y + -0.5f) + collPosDef);
                    }
                    else
                    {
                        pos.Sort((a, b) => (int)(b.y - a.y));
                        AddEdgeCollider(ref pos, ref rightWallColliderParent);
                        pos.Clear();
                    }
                }

                pos.Sort((a, b) => (int)(b.y - a.y));
                AddEdgeCollider(ref pos, ref rightWallColliderParent);
                pos.Clear();
            }



            // 左壁の当たり判定生成
            pos.Add(new Vector2((stageData.GetXNum() - 2) + -0.5f, 0.5f) + collPosDef);
            // A fixed vertical edge at world x = XNum - 2 over the same height span as the right
            // boundary.
            pos.Add(new Vector2((stageData.GetXNum() - 2) + -0.5f, (stageData.GetYNum() - 1) + -0.5f) + collPosDef);
            pos.Sort((a, b) => (int)(b.y - a.y));
            AddEdgeCollider(ref pos, ref leftWallColliderParent);
            pos.Clear();

            // Left faces: columns 1 to XNum - 3, cells top to bottom. A solid cell adds its left
            // edge at world x unless the cell to its left is solid.
            for (int x = 1; x < stageData.GetXNum() - 2; ++x)
            {
                for (int y = (stageData.GetYNum() - 1); y >= 0; --y)
                {
                    // 前のブロックは通常ブロック && y = w の通常ブロックある
                    if (stageData.GetBlockData(ref data, (x - 1), y)
                        && data.IsContact() && !data.IsOneway() && !data.IsDamage())
                    {
                        pos.Sort((a, b) => (int)(b.y - a.y));
                        AddEdgeCollider(ref pos, ref leftWallColliderParent);
                        pos.Clear();
                    }
                    // y = h が通常ブロック
                    else if (stageData.GetBlockData(ref data, x, y) && data.IsContact() && !data.IsOneway() && !data.IsDamage())
                    {
                        pos.Add(new Vector2(x + -0.5f, y + 0.5f) + collPosDef);
                        pos.Add(new Vector2(x + -0.5f, y + -0.5f) + collPosDef);
                    }
                    else
                    {
                        pos.Sort((a, b) => (int)(b.y - a.y));
                        AddEdgeCollider(ref pos, ref leftWallColliderParent);
                        pos.Clear();
                    }
                }

                pos.Sort((a, b) => (int)(b.y - a.y));
                AddEdgeCollider(ref pos, ref leftWallColliderParent);
                pos.Clear();
            }
        }


        /// <summary>
        /// ダメージブロックのコライダー生成処理
        /// </summary>
        void CreateDamageColliders(ref StageData stageData)
        {
            // Same scan layout as CreateColliders, but only cells that collide and are damage
            // count, and each scanned edge gets the trigger copy.
            BlockData data = new BlockData(false);
            List<Vector2> pos = new List<Vector2>();

            // 床
            for (int y = (stageData.GetYNum() - 2); y >= 0; --y)
            {
                // The damage floor pass starts one row lower than the solid one, at YNum - 2. Only
                // a damage block above hides a face, so a damage block under a solid block still
                // gets a top edge.
                for (int x = 0; x < stageData.GetXNum(); ++x)
                {
                    // 上のブロックはダメージブロック && y = w のダメージブロックある
                    if (stageData.GetBlockData(ref data, x, (y + 1))
                        && data.IsContact() && data.IsDamage())
                    {
                        pos.Sort((a, b) => (int)(b.x - a.x));
                        AddEdgeCollider(ref pos, ref floorDamageColliderParent, true);
                        pos.Clear();
                    }
                    // y = w がダメージブロックある
                    else if (stageData.GetBlockData(ref data, x, y) && data.IsContact() && data.IsDamage())
                    {
                        pos.Add(new Vector2(x + -0.5f, y + 0.5f) + collPosDef);
                        pos.Add(new Vector2(x + 0.5f, y + 0.5f) + collPosDef);
                        // Damage tops also lower the ground height of their column, sharing
                        // bottomPos with the solid floor pass.
                        if (bottomPos.ContainsKey(x))
                        {
                            if (bottomPos[x] > (y + 1))
                            {
                                bottomPos[x] = y + 1;
                            }
                        }
                        else
                        {
                            bottomPos.Add(x, y + 1);
                        }
                    }
                    else
                    {
                        pos.Sort((a, b) => (int)(b.x - a.x));
                        AddEdgeCollider(ref pos, ref floorDamageColliderParent, true);
                        pos.Clear();
                    }
                }

                pos.Sort((a, b) => (int)(b.x - a.x));
                AddEdgeCollider(ref pos, ref floorDamageColliderParent, true);
                pos.Clear();
            }

            // 天井
            for (int y = 1; y < stageData.GetYNum(); ++y)
            {
                // One-way cells are excluded both as the cover below and as the cell itself.
                for (int x = (stageData.GetXNum() - 1); x >= 0; --x)
                {
                    // 下のブロックはダメージブロック && y = h のダメージブロックある
                    if (stageData.GetBlockData(ref data, x, (y - 1))
                        && data.IsContact() && !data.IsOneway() && data.IsDamage())
                    {
                        pos.Sort((a, b) => (int)(b.x - a.x));
                        AddEdgeCollider(ref pos, ref ceilDamageColliderParent, true);
                        pos.Clear();
                    }
                    // y = h がダメージブロック
                    else if (stageData.GetBlockData(ref data, x, y) && data.IsContact() && !data.IsOneway() && data.IsDamage())
                    {
                        pos.Add(new Vector2(x + -0.5f, y + -0.5f) + collPosDef);
                        pos.Add(new Vector2(x + 0.5f, y + -0.5f) + collPosDef);
                    }
                    else
                    {
                        pos.Sort((a, b) => (int)(b.x - a.x));
                        AddEdgeCollider(ref pos, ref ceilDamageColliderParent, true);
                        pos.Clear();
                    }
                }

                pos.Sort((a, b) => (int)(b.x - a.x));
                AddEdgeCollider(ref pos, ref ceilDamageColliderParent, true);
                pos.Clear();
            }


            // 右壁の当たり判定生成
            pos.Add(new Vector2(1.5f, 0.5f) + collPosDef);
            // This boundary edge goes to the solid right-wall parent with no trigger copy, at the
            // same position as the one CreateColliders adds there.
            pos.Add(new Vector2(1.5f, (stageData.GetYNum() - 1) + -0.5f) + collPosDef);
            pos.Sort((a, b) => (int)(b.y - a.y));
            AddEdgeCollider(ref pos, ref rightWallColliderParent);
            pos.Clear();

            // Damage right faces go to the damage parent with triggers, in the same order as the
            // solid pass.
            for (int x = stageData.GetXNum() - 2; x > 0; --x)
            {
                for (int y = 0; y < stageData.GetYNum(); ++y)
                {
                    // 前のブロックはダメージブロック && y = w のダメージブロックある
                    if (stageData.GetBlockData(ref data, (x + 1), y)
                        && data.IsContact() && !data.IsOneway() && data.IsDamage())
                    {
                        pos.Sort((a, b) => (int)(b.y - a.y));
                        AddEdgeCollider(ref pos, ref rightWallDamageColliderParent, true);
                        pos.Clear();
                    }
                    // y = h がダメージブロック
                    else if (stageData.GetBlockData(ref data, x, y) && data.IsContact() && !data.IsOneway() && data.IsDamage())
                    {
                        pos.Add(new Vector2(x + 0.5f, y + 0.5f) + collPosDef);
                        pos.Add(new Vector2(x + 0.5f, y + -0.5f) + collPosDef);
                    }
                    else
                    {
                        pos.Sort((a, b) => (int)(b.y - a.y));
                        AddEdgeCollider(ref pos, ref rightWallDamageColliderParent, true);
                        pos.Clear();
                    }
                }

                pos.Sort((a, b) => (int)(b.y - a.y));
                AddEdgeCollider(ref pos, ref rightWallDamageColliderParent, true);
                pos.Clear();
            }



            // 左壁の当たり判定生成
            pos.Add(new Vector2((stageData.GetXNum() - 2) + -0.5f, 0.5f) + collPosDef);
            // As with the right boundary, this edge goes to the solid left-wall parent without a
            // trigger.
            pos.Add(new Vector2((stageData.GetXNum() - 2) + -0.5f, (stageData.GetYNum() - 1) + -0.5f) + collPosDef);
            pos.Sort((a, b) => (int)(b.y - a.y));
            AddEdgeCollider(ref pos, ref leftWallColliderParent);
            pos.Clear();

            for (int x = 1; x < stageData.GetXNum() - 2; ++x)
            {
                for (int y = (stageData.GetYNum() - 1); y >= 0; --y)
                {
                    // 前のブロックはダメージブロック && y = w のダメージブロックある
                    if (stageData.GetBlockData(ref data, (x - 1), y)
                        && data.IsContact() && !data.IsOneway() && data.IsDamage())
                    {
                        pos.Sort((a, b) => (int)(b.y - a.y));
                        AddEdgeCollider(ref pos, ref leftWallDamageColliderParent, true);
                        pos.Clear();
                    }
                    // y = h がダメージブロック
                    else if (stageData.GetBlockData(ref data, x, y) && data.IsContact() && !data.IsOneway() && data.IsDamage())
                    {
                        pos.Add(new Vector2(x + -0.5f, y + 0.5f) + collPosDef);
                        pos.Add(new Vector2(x + -0.5f, y + -0.5f) + collPosDef);
                    }
                    else
                    {
                        pos.Sort((a, b) => (int)(b.y - a.y));
                        AddEdgeCollider(ref pos, ref leftWallDamageColliderParent, true);
                        pos.Clear();
                    }
                }

                pos.Sort((a, b) => (int)(b.y - a.y));
                AddEdgeCollider(ref pos, ref leftWallDamageColliderParent, true);
                pos.Clear();
            }
        }

        /// <summary>
        /// Turns a run into one straight EdgeCollider2D from its first to its last point, which is
        /// why callers sort each run first. A missing parent or fewer than two points is skipped,
        /// so flushing an empty run costs nothing. The solid copy takes the shared physics material
        /// and is marked for use by an effector on the parent.
        /// </summary>
        void AddEdgeCollider(ref List<Vector2> edgePosList, ref GameObject parent, bool isDamage = false)
        {
            if (parent == null)
            {
                return;
            }
            if(edgePosList.Count < 2)
            {
                return;
            }
            var collider = parent.AddComponent<EdgeCollider2D>();
            collider.points = new Vector2[]{ edgePosList[0], edgePosList[edgePosList.Count - 1] };
            collider.sharedMaterial = physicsMaterial2D;
            collider.usedByEffector = true;
            collider.isTrigger = false;


            // ダメージ形の場合
            // ダメージ対象用を設定する
            if (isDamage)
            {
                // ダメージ型のトリガーをさらに設定する
                var colliderD = parent.AddComponent<EdgeCollider2D>();
                // A second collider on the same segment, set as a trigger, so scripts on the
                // parent that handle trigger callbacks see bodies touching the edge while the
                // solid copy still blocks them.
                colliderD.points = new Vector2[] { edgePosList[0], edgePosList[edgePosList.Count - 1] };
                colliderD.isTrigger = true;
            }
        }

        /// <summary>
        /// Half-cell offset that moves the ±0.5 cell corners onto integer world coordinates, so
        /// cell (x, y) covers world x to x + 1 and y to y + 1.
        /// </summary>
        Vector2 collPosDef = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// Column index mapped to the lowest floor-top height, filled by the floor passes and read
        /// through GetBottomPos.
        /// </summary>
        Dictionary<int, int> bottomPos = new Dictionary<int, int>();
    }
}
