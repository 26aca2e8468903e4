using UnityEngine;

public class Crt
{
    private int _x = 0;
    private int _y = 0;
    private int _w = 0;
    private int _h = 0;
    private int _ww = 0;
    private int _hh = 0;

    private RenderTexture _renderTexture = null;
    private Material _material = null;

    public void Initialize(int x, int y, int w, int h, int ww, int hh)
    {
        // Releases the texture from any earlier call, so calling Initialize again does not leave
        // the old one allocated.
        Terminate();

        _x = x;
        _y = y;
        _w = w;
        _h = h;
        _ww = ww;
        _hh = hh;

        // The target is four times the rect size, with a 24-bit depth buffer. For example, w=320
        // and h=240 give 1280x960.
        _renderTexture = new RenderTexture(_w * 4, _h * 4, 24);
        _renderTexture.Create();
        _renderTexture.wrapMode = TextureWrapMode.Clamp;
        _renderTexture.filterMode = FilterMode.Bilinear;

        Shader shader = Shader.Find("Hidden/Crt");

        _material = new Material(shader);
    }

    public void Terminate()
    {
        if (_renderTexture != null)
        {
            _renderTexture.Release();
            _renderTexture = null;
        }
    }

    public RenderTexture GetRenderTexture()
    {
        return _renderTexture;
    }

    public void UpdateRenderTexture(Texture2D src)
    {
        // Does nothing before Initialize or after Terminate.
        if (_renderTexture != null && _material != null)
        {
            _material.SetVector("_Size", new Vector4(_ww, _hh, 0, 0));
            _material.SetVector("_Rect", new Vector4(_x, _y, _w, _h));
            _material.SetVector("_Param", new Vector4(1, 0, 0, 0));
            Graphics.Blit(src, _renderTexture, _material);
        }
    }
}
