/*
 * Animates one wind effect by writing flow values into its renderer through a
 * MaterialPropertyBlock. The material asset itself is left unchanged.
 */
using UnityEngine;

namespace LORNEREX
{
    public class WindObject : MonoBehaviour
    {
        [SerializeField] private Renderer _renderer = default;

        private float FLOW_SPEED = 10f;

        /// <summary>
        /// Shared by every WindObject and created on the first SetWindPower call, together with the
        /// cached shader property ids.
        /// </summary>
        static MaterialPropertyBlock matBlock;
        static int shaderFlowX;
        static int shaderFlowY;

        public void SetWindPower(float speed)
        {
            if (matBlock == null)
            {
                matBlock = new MaterialPropertyBlock();
                shaderFlowX = Shader.PropertyToID("_FlowX");
                shaderFlowY = Shader.PropertyToID("_FlowY");
            }
            matBlock.SetFloat(shaderFlowX, 0f);
            // Flow runs only along Y, scaled by FLOW_SPEED: speed 0.5 gives _FlowY = -5 and speed
            // 0 stops it. Direction across the stage comes from the object's rotation, set by the
            // caller.
            matBlock.SetFloat(shaderFlowY, -speed * FLOW_SPEED);

            if (_renderer)
            {
                _renderer.SetPropertyBlock(matBlock);
            }
        }
    }
}
