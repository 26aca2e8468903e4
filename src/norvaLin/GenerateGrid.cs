/*
 * Draws a grid by cloning a LineRenderer prefab under this object: xNum vertical lines and yNum
 * horizontal lines, offset by half a unit so they fall between integer cell centres.
 */
using UnityEngine;

namespace norvaLin
{
    public class GenerateGrid : MonoBehaviour
    {
        public int xNum;
        public int yNum;
        public LineRenderer gridLine;
        void Start()
        {
            for(int x = 0; x < xNum; x++ )
            {
                LineRenderer line = Instantiate(gridLine, transform);
                line.positionCount = 2;

                // Vertical line x runs at x - 0.5 from -0.5 to yNum - 0.5. With xNum = 3 the lines
                // sit at -0.5, 0.5 and 1.5.
                Vector3 pos1 = new Vector3(x - 0.5f, -0.5f, 0);
                Vector3 pos2 = new Vector3(x - 0.5f, yNum - 0.5f, 0);
                line.SetPosition(0, pos1);
                line.SetPosition(1, pos2);
            }

            for (int y = 0; y < yNum; y++)
            {
                LineRenderer line = Instantiate(gridLine, transform);
                line.positionCount = 2;

                Vector3 pos1 = new Vector3(-0.5f, y - 0.5f, 0);
                // Horizontal lines mirror the vertical ones: line y sits at y - 0.5 and spans to
                // xNum - 0.5.
                Vector3 pos2 = new Vector3(xNum-0.5f, y - 0.5f, 0);
                line.SetPosition(0, pos1);
                line.SetPosition(1, pos2);
            }
        }
    }
}
