/*
 * Builds the stage from two CSV text assets: one marks which cells are solid, the other gives a
 * wind angle per cell. Start reads each asset into the shared string buffer and converts it at
 * once to an int grid. The conversion flips rows so that y = 0 is the bottom row. It then clones
 * one StageBlock per map cell, 0.5 units apart, and works out which sides of each solid cell face
 * an empty neighbour. Those flags, the angle and the shared parent transforms go to SetBlockType.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace norvaLin
{
    public class GenerateBlocks : MonoBehaviour
    {
        [SerializeField] private Transform winds;
        [SerializeField] private Transform models;
        [SerializeField] private Transform topColls;
        [SerializeField] private Transform sideColls;
        [SerializeField] private Transform bottomColls;
        /// <summary>
        /// Scratch grid shared by both CSV reads. Each read replaces it, so it must be converted
        /// before the next readCSVData call.
        /// </summary>
        private string[,] mapDataArrays;
        public StageBlock block;
        /// <summary>
        /// Indexed [y, x] with y = 0 as the bottom row; any value above 0 marks a solid cell.
        /// </summary>
        [SerializeField] private int[,] blockArray;
        public int block_w;
        public int block_h;

        /// <summary>
        /// Wind angle per cell, indexed like blockArray. It can be smaller than the block grid.
        /// </summary>
        [SerializeField] private int[,] windArray;
        public int wind_w;
        public int wind_h;

        [SerializeField] private TextAsset mapData;
        [SerializeField] private TextAsset windData;

        void Start()
        {
            // Width and height come back through ref. If an asset is null they keep their previous
            // values, and the loops below use them.
            readCSVData(mapData, ref mapDataArrays, ref block_w, ref block_h);
            convert2DArrayType(ref mapDataArrays, ref blockArray, block_w, block_h);
            readCSVData(windData, ref mapDataArrays, ref wind_w, ref wind_h);
            convert2DArrayType(ref mapDataArrays, ref windArray, wind_w, wind_h);
            for (int y = 0; y < block_h; y++ )
            {
                for (int x = 0; x < block_w; x++ )
                {
                    StageBlock b = Instantiate(block, transform);
                    Vector3 pos = new Vector3(x * 0.5f, y * 0.5f, 0);
                    b.transform.localPosition = pos;
                    b.name = "block_" + x + "_" + y;
                    
                    // Every side flag below needs a solid cell whose neighbour in that direction
                    // exists and holds 0. Cells on the grid border therefore get no face on that
                    // side; for example, x = 0 always has left false.
                    bool up = (blockArray[y, x] > 0) ? true : false;
                    bool left = (up && (x > 0) && (blockArray[y, x - 1] == 0));
                    bool right = (up && (x < block_w-1) && (blockArray[y, x + 1] == 0));
                    // Because rows were flipped, y + 1 is the cell one row higher on screen
                    // (position uses y * 0.5). Its emptiness sets the flag named bottom, and y - 1
                    // sets top.
                    bool bottom = (up && (y < block_h-1) && (blockArray[y + 1, x] == 0));
                    bool top = (up && (y > 0) && (blockArray[y - 1, x] == 0));
                    // Cells outside the wind grid keep the 90 degree default.
                    float angle = 90;
                    if (wind_w > x && wind_h > y)
                    {
                        angle = windArray[y, x];   
                    }
                    // The arguments go in the order up, bottom, left, right, top, not the order
                    // the flags were computed in.
                    b.SetBlockType(up,bottom,left,right,top,angle, winds, models, topColls, sideColls, bottomColls);
                }
            }
        }

        /// <summary>
        /// Splits on both CR and LF and drops empty entries, so CRLF endings and blank lines add no
        /// rows. The width comes from the first line, with empty fields dropped, and extra fields
        /// on later lines are ignored. Example: "1,0\r\n0,1" gives a 2 by 2 grid. A null asset
        /// leaves data, width and height untouched.
        /// </summary>
        void readCSVData(TextAsset textAsset, ref string[,] data, ref int data_w, ref int data_h)
        {
            if (textAsset != null)
            {
                string textData = textAsset.text;
                string[] lines = textData.Split(new char[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);

                char[] separator = new char[] { ',' };
                int square_h = lines.Length;
                int square_w = lines[0].Split(separator, System.StringSplitOptions.RemoveEmptyEntries).Length;
                data = new string[square_h, square_w];

                for (int h_num = 0; h_num < square_h; h_num++)
                {
                    string[] values = lines[h_num].Split(separator, System.StringSplitOptions.RemoveEmptyEntries);
                    for (int w_num = 0; w_num < square_w; w_num++)
                    {
                        data[h_num, w_num] = values[w_num];
                    }
                }
                data_h = square_h;
                data_w = square_w;
            }
        }

        /// <summary>
        /// Returns without assigning iarrays when either size is below 1. It reverses row order, so
        /// the last CSV line becomes y = 0 and the file reads the way it looks on screen. Example
        /// with h = 3: iarrays[0, x] = sarrays[2, x]. int.Parse throws on any non-integer field.
        /// </summary>
        void convert2DArrayType(ref string[,] sarrays, ref int[,] iarrays, int w, int h)
        {
            if (h < 1 || w < 1)
            {
                return;
            }
            iarrays = new int[h, w];

            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    iarrays[y, x] = int.Parse(sarrays[h - 1 - y, x]);

                }
            }
        }
    }
}
