/*
 * Produces an afterimage effect with two render textures that swap roles every frame. Update flips
 * the toggle and points the camera at the current texture. OnRenderImage then gives the other
 * texture, holding the previous frame, to the afterimage shader together with the aspect ratio and
 * an RGB set chosen by game mode. Both textures are cleared to black on enable and released on
 * destroy.
 */
using UnityEngine;

namespace LORNEREX
{
    public class FlowCamera : MonoBehaviour
    {
        /// <summary>
        /// Divisor applied to the screen size for both render textures. It must not be zero; for
        /// example, 2 on a 1920 by 1080 screen gives 960 by 540 textures.
        /// </summary>
        [Space(15)]
        [SerializeField]
        private int _renderTextureDiv = 1;

        [Header("-- Normal ----- ")]
        [SerializeField]
        float _afterimageR = 1.0f;
        [SerializeField]
        float _afterimageG = 1.0f;
        [SerializeField]
        float _afterimageB = 1.0f;

        [Header("-- Challenge -- ")]
        [SerializeField]
        float _afterimageR_c = 0.0f;
        [SerializeField]
        float _afterimageG_c = 0.0f;
        [SerializeField]
        float _afterimageB_c = 0.0f;

        /// <summary>
        /// Shader property IDs, looked up once in Awake so the per-frame code needs no string
        /// lookups.
        /// </summary>
        int p2idBBTexture = -1;
        int p2idParam = -1;

        Camera _camera = null;
        /// <summary>
        /// Selects this frame's target: false renders into A and reads B as the previous frame, and
        /// true does the reverse.
        /// </summary>
        bool _toggle = false;

        RenderTexture _renderTextureA = null;
        RenderTexture _renderTextureB = null;

        Material _materialAfterimage = null;

        void Awake()
        {
            _camera = GetComponent<Camera>();
            _toggle = false;

            {
                // The size is taken once, here, so both textures keep the screen size seen at
                // Awake.
                int w = Screen.width / _renderTextureDiv;
                int h = Screen.height / _renderTextureDiv;
                _renderTextureA = new RenderTexture(w, h, 24);
                _renderTextureA.Create();
                _renderTextureB = new RenderTexture(w, h, 24);
                _renderTextureB.Create();

                // Find shader.
                Shader shaderAfterimage = Shader.Find("Hidden/ImageEffectAfterimage");
                if (shaderAfterimage)
                {
                    _materialAfterimage = new Material(shaderAfterimage);
                }
            }

            p2idBBTexture = Shader.PropertyToID("_BBTexture");
            p2idParam = Shader.PropertyToID("_Param");
        }

        private void OnEnable()
        {
            // Clearing on each enable keeps the first frames after re-enabling from blending with
            // an image left over from earlier.
            if (_renderTextureA != null)
            {
                Graphics.SetRenderTarget(_renderTextureA);
                GL.Clear(true, true, Color.black);
            }
            if (_renderTextureB != null)
            {
                Graphics.SetRenderTarget(_renderTextureB);
                GL.Clear(true, true, Color.black);
            }
        }

        // 破棄された時に呼ばれるメソッド
        private void OnDestroy()
        {
            if (_renderTextureA != null)
            {
                _renderTextureA.Release();
            }
            if (_renderTextureB != null)
            {
                _renderTextureB.Release();
            }
        }

        // 更新中
        private void Update()
        {
            // Flipping before rendering turns last frame's target into the old texture that
            // OnRenderImage reads.
            _toggle = !_toggle;

            if (_camera)
            {
                _camera.targetTexture = GetCurrentRenderTexture();
            }
        }

        // レンダリング終了時に呼ばれるメソッド
        private void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            // Challenge and editor modes use the _c colour set, and every other mode uses the
            // normal set.
            bool isChallenge = GlobalData.Instance.GetGameMode() == GAME_MODE.CHALLENGE ||
                GlobalData.Instance.GetGameMode() == GAME_MODE.EDITOR;

            // Set Texture And Setting.
            _materialAfterimage.SetTexture(p2idBBTexture, GetOldRenderTexture());
            // The aspect ratio goes in x of _Param and the colour in y, z and w; for example, 1920
            // by 1080 gives about 1.778.
            float asp = (float)source.width / source.height;
            if (!isChallenge)
            {
                _materialAfterimage.SetVector(p2idParam, new Vector4(asp, _afterimageR, _afterimageG, _afterimageB));
            }
            else
            {
                _materialAfterimage.SetVector(p2idParam, new Vector4(asp, _afterimageR_c, _afterimageG_c, _afterimageB_c));
            }

            // 画像エフェクト描画.
            Graphics.Blit(source, destination, _materialAfterimage);
        }

        public RenderTexture GetCurrentRenderTexture()
        {
            return _toggle ? _renderTextureB : _renderTextureA;
        }

        public RenderTexture GetOldRenderTexture()
        {
            return _toggle ? _renderTextureA : _renderTextureB;
        }
    }
}
