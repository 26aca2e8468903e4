/*
 * Describes one grid cell of a stage: its model, whether it is drawn and collides, its one-way or
 * damage kind, its footprint, a link to a parent cell, and an optional wind field. Cells are
 * filled from editor data through SetBlockData and SetWindData, and model names are resolved
 * lazily when GetModelFileName is read. A cell that is drawn but not collidable counts as
 * decoration; resolving its name moves it into decoModelFileName and hides the cell. WindData
 * keeps the wind as a direction plus a separate strength.
 */
namespace LORNEREX
{
    using UnityEngine;

    [System.Serializable]
    public struct BlockData
    {

        [SerializeField]
        public string modelFileName;
        [SerializeField]
        public string decoModelFileName;
        [SerializeField]
        public bool isHard;
        [SerializeField]
        public bool isDisp;
        [SerializeField]
        public bool isContact;
        [SerializeField]
        public bool isOneway;
        [SerializeField]
        public bool isDamage;
        [SerializeField]
        public BLOCK_SIZE blockSize;
        /// <summary>
        /// Read through GetParent only while isChild is set; (-1, -1) is the value for no parent.
        /// </summary>
        [SerializeField]
        Vector3 parentBlockPos;
        [SerializeField]
        bool isChild;
        [SerializeField]
        WindData windData;

        public BlockData(bool isActive)
        {
			// A struct constructor must assign every field before use, so all fields start from
			// their defaults and only the ones below are overridden; isHard, isDamage and
			// decoModelFileName stay false or null.
			this = default(BlockData);
            isDisp = isActive;
            isContact = isActive;
            isOneway = false;
            blockSize = BLOCK_SIZE.SIZE1x1;
            isChild = false;
            parentBlockPos = new Vector3(-1.0f, -1.0f);
            modelFileName = "";
            // Zeros the wind so a new cell has no wind direction, strength or display flag.
            windData.init();
        }

        public void SetHard(bool tf)
        {
            isHard = tf;
        }

        public string GetModelFileName()
        {
            // Reading the name may rewrite this struct, so calling it on a copy changes only the
            // copy. For a decoration cell the first read returns an empty string, because the name
            // has moved to decoModelFileName.
            SetModelFileName();
            return modelFileName;
        }

        public string GetDecoModelFileName()
        {
            return decoModelFileName;
        }

        public void SetDecoModelFileName()
        {
            // Only a drawn, non-colliding cell is converted. Clearing isDisp makes IsDeco false
            // afterwards, so a second call does nothing.
            if (IsDeco())
            {
                decoModelFileName = modelFileName;
                modelFileName = "";
                isDisp = false;
            }
        }

        public void SetModelFileName()
        {
            // 装飾モデルの場合は別モデルに返還
            if (IsDeco())
            {
                SetDecoModelFileName();
                return;
            }

            // A name already set from editor data is kept; only an empty or null one is built from
            // the size and kind.
            if (modelFileName == null || modelFileName == "")
            {
                string tmpStr = "bl_";

                // The size picks the middle part, and SIZE2x1, SIZE3x1 and any unlisted size share
                // the 1x1 model; a SIZE2x2 damage cell, for example, becomes bl_2x2_200000.
                switch (blockSize)
                {
                    case BLOCK_SIZE.SIZE1x1:
                        tmpStr = tmpStr + "1x1_";
                        break;
                    case BLOCK_SIZE.SIZE2x2:
                        tmpStr = tmpStr + "2x2_";
                        break;
                    case BLOCK_SIZE.SIZE3x3:
                        tmpStr = tmpStr + "3x3_";
                        break;
                    case BLOCK_SIZE.SIZE2x1:
                        tmpStr = tmpStr + "1x1_";
                        break;
                    case BLOCK_SIZE.SIZE3x1:
                        tmpStr = tmpStr + "1x1_";
                        break;
                    case BLOCK_SIZE.SIZE2x28:
                        tmpStr = tmpStr + "2x28_";
                        break;
                    case BLOCK_SIZE.SIZE4x2:
                        tmpStr = tmpStr + "4x2_";
                        break;
                    case BLOCK_SIZE.SIZE4x4:
                        tmpStr = tmpStr + "4x4_";
                        break;
                    default:
                        tmpStr = tmpStr + "1x1_";
                        break;
                }

                // Damage is tested first, so a cell flagged both damage and one-way gets the
                // damage suffix.
                if (isDamage)
                {
                    tmpStr = tmpStr + "200000";
                }
                else if (isOneway)
                {
                    tmpStr = tmpStr + "100000";
                }
                else
                {
                    tmpStr = tmpStr + "000000";
                }

                modelFileName = tmpStr;
            }
        }

        public bool IsDisp()
        {
            return isDisp;
        }

        public bool IsContact()
        {
            return isContact;
        }

        public bool IsDeco()
        {
            // Decoration means drawn with no collision.
            return isDisp && !isContact;
        }

        /// <summary>
        /// 装飾モデル情報があるか
        /// </summary>
        public bool IsDecoFile()
        {
            // Same test as IsDecoModel.
            return decoModelFileName != null && decoModelFileName != "";
        }

        public bool IsOneway()
        {
            return isOneway;
        }

        public bool IsDamage()
        {
            return isDamage;
        }

        [SerializeField]
        public float GetWindX()
        {
            // The setters keep windVector at unit length or zero, so this is the horizontal share
            // of the strength: a rightward wind of power 3 gives 3 here and 0 from GetWindY.
            return GetWindVector().x * windData.windPower;
        }

        [SerializeField]
        public float GetWindY()
        {
            return GetWindVector().y * windData.windPower;
        }

        public void ResetBlock()
        {
            // Clears the flags and the decoration name but leaves modelFileName, blockSize, the
            // parent link and the wind in place, so IsActive can still be true through wind.
            isDisp = false;
            isContact = false;
            isOneway = false;
            isDamage = false;
            decoModelFileName = "";
            isHard = false;
        }

        public bool IsChild()
        {
            return isChild;
        }

        public void SetParent(bool _isChild, Vector3 pos)
        {
            isChild = _isChild;
            parentBlockPos = pos;
        }

        public Vector3 GetParent()
        {
            if (!isChild)
            {
                // The stored position is ignored unless isChild is set.
                return new Vector3(-1.0f, -1.0f);
            }

            return parentBlockPos;
        }
        
        /// <summary>
        /// ブロックが生成する要素があるか
        /// </summary>
        public bool IsActive()
        {
            // A cell counts if it is drawn, collides, has a wind direction or keeps a decoration
            // model; wind strength alone doesn't count.
            return (isDisp || isContact || GetWindVector() != Vector2.zero || IsDecoModel());
        }
        
        public void SetBlockData(EditBlockData data)
        {
            // When data evaluates false the copy is skipped and the cell is left unchanged. A
            // single block kind sets at most one of isOneway and isDamage, and a copied cell
            // always becomes drawn, colliding and not a child.
            if (data)
            {
                this.modelFileName = data.modelFileName;
                this.decoModelFileName = data.decoModelFileName;
                this.blockSize = data.blockSize;
                this.isDisp = true;
                this.isContact = true;
                this.isChild = false;
                this.isOneway = (data.blockKind == BLOCK_KIND.ONEWAY);
                this.isDamage = (data.blockKind == BLOCK_KIND.DAMAGE);
                this.isHard = data.isHard;
            }
        }

        public bool IsDecoModel()
        {
            return decoModelFileName != null && decoModelFileName != "";
        }

        // -----------------------------------------------------------
        // ブロック風
        // -----------------------------------------------------------
        public WindData GetWindData()
        {
            return windData;
        }

        public void InitWindData()
        {
            windData.init();
        }

        public Vector2 GetWindVector()
        {
            return windData.windVector;
        }

        /// <summary>
        /// A vector such as (3, 4) is stored as (0.6, 0.8), so strength lives only in windPower.
        /// </summary>
        public void SetWindVector(Vector2 vec)
        {
            // 必ず単位ベクトルで保持する
            windData.windVector = vec.normalized;
        }

        public void SetWindVector(DIR dir)
        {
            switch (dir)
            {
                case DIR.UP:
                    windData.windVector = Vector2.up;
                    break;
                case DIR.DOWN:
                    windData.windVector = Vector2.down;
                    break;
                case DIR.RIGHT:
                    windData.windVector = Vector2.right;
                    break;
                case DIR.LEFT:
                    windData.windVector = Vector2.left;
                    break;
                // Any other direction removes the wind direction, which also makes IsActive ignore
                // the wind.
                default:
                    windData.windVector = Vector2.zero;
                    break;
            }
        }

        public float GetWindPower()
        {
            return windData.windPower;
        }

        public void SetwindPower(float pow)
        {
            windData.windPower = pow;
            // Negative strength is clamped to zero.
            if (windData.windPower < 0.0f)
            {
                windData.windPower = 0.0f;
            }
        }

        public void SetwindPower(EditWindData.WindPower power)
        {
            // Takes the preset value as given, without the clamp of the float overload.
            windData.windPower = EditWindData.GetWindPower(power);
        }

        public void AddwindPower(float pow)
        {
            // A negative amount can lower the strength, but never below zero.
            windData.windPower += pow;
            if (windData.windPower < 0.0f)
            {
                windData.windPower = 0.0f;
            }
        }

        public bool IsWindDisp()
        {
            return windData.dispFlg;
        }

        public void SetWindDisp(bool tf)
        {
            windData.dispFlg = tf;
        }

        public void SetWindData(EditWindData data)
        {
            if (data)
            {
                // Sets the direction before the strength; both are taken only when data evaluates
                // true.
                SetWindVector(data.windDir);
                SetwindPower(data.windPower);
            }
        }
        
        public Quaternion GetWindRot()
        {
            // Rotates the up axis onto the wind direction; a rightward wind, for example, gives
            // -90 degrees about Z.
            return Quaternion.FromToRotation(Vector3.up, windData.windVector);
        }
    }

    [System.Serializable]
    public struct WindData
    {
        [SerializeField]
        public Vector2 windVector;
        [SerializeField]
        public float windPower;
        public bool dispFlg;

        public Quaternion GetWindRot()
        {
            return Quaternion.FromToRotation(Vector3.up, windVector);
        }

        public void init()
        {
            // Resets to no wind: zero direction, zero strength, not displayed.
            windVector = Vector2.zero;
            windPower = 0.0f;
            dispFlg = false;
        }
    }
}
