/*
 * Renders a cloud of dust particles whose motion is computed on the GPU. Awake builds one mesh
 * holding a separate quad per particle, fills a compute buffer with random start positions inside
 * the area box, and hands that buffer to the renderer's material. Update binds the same buffer,
 * the two noise textures, and time and flow values to kernel 0 of the compute shader, dispatches
 * it, then pushes size and alpha settings to the material. The buffer is shared by both sides
 * until OnDestroy releases it, after which Update does nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.InteropServices;

namespace LORNEREX
{
public class Dust : MonoBehaviour
{
    //----------
    #region Constant
    int p2idParticleBuffer  = -1;
    int p2idWNoiseTexture   = -1;
    int p2idPNoiseTexture   = -1;
    int p2idRectParam       = -1;
    int p2idTime            = -1;
    int p2idFlowParam       = -1;
    int p2idParticleParam1  = -1;
    int p2idParticleParam2  = -1;
    #endregion
    //----------
    #region External Parameter
    [SerializeField]    private int _numParticles = 1024;                 //!<  パーティクル数
    /// <summary>
    /// Full size of a box centred on zero: each start coordinate is drawn from minus half to plus
    /// half, so an x size of 4 gives -2 to 2.
    /// </summary>
    [SerializeField]    private Vector3 _rectSizeParticles = Vector3.one; //!< パーティクルを発生させるエリア

    [SerializeField]    private float _flowTurbulence   = 300.0f;
    [SerializeField]    private float _flowDrag = 0.95f;
    [SerializeField]    private float _flowLife = 1.0f;

    /// <summary>
    /// _particleLimiter, _particleSizeCurve, _particleSize and _particleAlpha fill ParticleParam1
    /// in that order, with the limiter first turned into a particle count; _particleAlphaCurve
    /// alone fills ParticleParam2.x.
    /// </summary>
    [SerializeField]   private float _particleLimiter = 1.0f;
    [SerializeField]   private float _particleSizeCurve = 0.5f;
    [SerializeField]   private float _particleSize = 0.1f;

    [SerializeField]   private float _particleAlpha = 1.0f;
    [SerializeField]   private float _particleAlphaCurve = 1.0f;
    #endregion
    //----------
    #region External Object or File
    [SerializeField] private ComputeShader _cs;         //!< コンピュートシェーダー
    [SerializeField] private Texture2D _texWNoise;
    [SerializeField] private Texture2D _texPNoise;
    #endregion
    //----------
    #region Internal Object or File
    Material _material;     //!<パーティクル描画用のマテリアル
    ComputeBuffer _cbParticles;    //!< パーティクル座標配列
    #endregion
    //----------
    // --- Mothod
    #region Unity Method
    void Awake()
    {
        // StringをHashに変換する必要がある。
        p2idParticleBuffer   = Shader.PropertyToID("ParticleBuffer");
        p2idWNoiseTexture    = Shader.PropertyToID("WNoiseTexture");
        p2idPNoiseTexture    = Shader.PropertyToID("PNoiseTexture");
        p2idRectParam        = Shader.PropertyToID("RectParam");
        p2idTime             = Shader.PropertyToID("Time");
        p2idFlowParam        = Shader.PropertyToID("FlowParam");
        p2idParticleParam1   = Shader.PropertyToID("ParticleParam1");
        p2idParticleParam2   = Shader.PropertyToID("ParticleParam2");


        _material = GetComponent<Renderer>().material;

        //----- パーティクル描画用メッシュ作成
        Mesh mesh = new Mesh();

        // Every particle gets six vertices of its own, two triangles that share none: 1024
        // particles give 6144 vertices, and vertex i belongs to particle i / 6. All quads are the
        // same unit square around the origin with matching UVs, so the mesh by itself places
        // nothing.
        List<Vector3> verticles = new List<Vector3>();
        List<Vector2> uvs       = new List<Vector2>();
        for ( int i = 0 ; i < _numParticles ; i++ )
        {               
            verticles.Add(new Vector3(-0.5f, 0.5f, 0));
            verticles.Add(new Vector3(0.5f, 0.5f, 0));
            verticles.Add(new Vector3(0.5f, -0.5f, 0));

            verticles.Add(new Vector3(0.5f, -0.5f, 0));
            verticles.Add(new Vector3(-0.5f, -0.5f, 0));
            verticles.Add(new Vector3(-0.5f, 0.5f, 0));
 
            uvs.Add(new Vector2(0, 1));
            uvs.Add(new Vector2(1, 1));
            uvs.Add(new Vector2(1, 0));
 
            uvs.Add(new Vector2(1, 0));
            uvs.Add(new Vector2(0, 0));
            uvs.Add(new Vector2(0, 1));
        }
        
        // Indices run 0 to 6n-1, one per vertex, because no vertex is reused.
        int[] indicies = new int[_numParticles * 6];
 
        for (int i = 0; i < _numParticles * 6; i++)
        { //インデックス作成
            indicies[i] = i;
        }
 
        mesh.SetVertices(verticles);
        mesh.SetUVs(0, uvs);           
        mesh.SetIndices(indicies, MeshTopology.Triangles, 0);
        
        MeshFilter mf = GetComponent<MeshFilter>();
        mf.mesh = mesh;
        // A size of 1000 extends the bounds 500 units each way from the object.
        mf.mesh.bounds = new Bounds(Vector3.zero, Vector3.one * 1000); //Frustum Cullingを回避するにはBoundを充分に大きくとる必要がある
    
        //----- パーティクル情報初期化
        _cbParticles = new ComputeBuffer( _numParticles, Marshal.SizeOf( typeof( ParticleInfo ) ) );
 
        ParticleInfo[] particles = new ParticleInfo[_numParticles];
 
        for ( int i = 0 ; i < _numParticles; i++ ) 
        {
            particles[i] = new ParticleInfo();
            particles[i]._life      = Random.Range(0.0f, 1.0f);
            particles[i]._initPos   =
              new Vector3( Random.Range(-_rectSizeParticles.x/2, _rectSizeParticles.x/2),
                           Random.Range(-_rectSizeParticles.y/2, _rectSizeParticles.y/2),
                           Random.Range(-_rectSizeParticles.z/2, _rectSizeParticles.z/2));
            particles[i]._pos       = particles[i]._initPos;
            particles[i]._velocity  = Vector3.zero;
        }
 
        // Uploads the initial state once; nothing in this class writes the buffer from the CPU
        // again.
        _cbParticles.SetData(particles);       
 
        _material.SetBuffer( p2idParticleBuffer, _cbParticles);       

      
    }
 
    void OnDestroy()
    {
        // The null check covers an Awake that stopped before the buffer was made; clearing the
        // field after Release makes the Update guard skip all work.
        if ( _cbParticles != null )
        {
            _cbParticles.Release();
            _cbParticles = null;
        }       
    }
 
    // Update is called once per frame
    void Update()
    {
        if ( _cbParticles != null )
        {
            _cs.SetBuffer(      0,  p2idParticleBuffer,  _cbParticles);     //KernelIndexは0 
            _cs.SetTexture(     0,  p2idWNoiseTexture,   _texWNoise);
            _cs.SetTexture(     0,  p2idPNoiseTexture,   _texPNoise);
      
            _cs.SetVector(      p2idRectParam,
                      new Vector4(  _rectSizeParticles.x, 
                                    _rectSizeParticles.y, 
                                    _rectSizeParticles.z,
                                    0));
            // x and y are in seconds; z and w divide them by 0.01666 to count 60 fps frames. At 30
            // fps deltaTime is about 0.0333, so w is about 2.
            _cs.SetVector(      p2idTime, 
                      new Vector4(  Time.time, 
                                    Time.deltaTime,
                                    Time.time / 0.01666f,         //60fpsの時を１とした経過時間、もしくは経過フレーム数
                                    Time.deltaTime / 0.01666f));  //60fpsの時を１とした経過フレーム数
            // Life is floored at 0.1, so a _flowLife of 0 or less is sent as 0.1.
            _cs.SetVector(      p2idFlowParam,
                      new Vector4(  _flowTurbulence,
                                    _flowDrag,
                                    Mathf.Max(_flowLife, 0.10f),
                                    0 ));

            // Thread groups along x are _numParticles / 8 with integer division: 1024 particles
            // give 128 groups.
            _cs.Dispatch ( 0, _numParticles / 8, 1, 1);
      
            //パーティクル時の描画周り情報の更新
            _material.SetVector(p2idParticleParam1,
                                new Vector4( Mathf.Clamp01(_particleLimiter) * _numParticles,
                                             _particleSizeCurve,
                                             _particleSize,
                                             _particleAlpha ) );
            // ParticleParam1.x above is a particle count: the limiter is clamped to 0..1 first, so
            // 0.5 with 1024 particles sends 512.
            _material.SetVector(p2idParticleParam2,
                                new Vector4( _particleAlphaCurve, 0, 0, 0));
        }
    }   
    #endregion
    //---------
    #region Original Class
    struct ParticleInfo
    {
        /// <summary>
        /// The buffer's stride comes from this struct, one float and three Vector3s, 4 + 3 × 12 =
        /// 40 bytes per particle, laid out in this field order.
        /// </summary>
        public float _life;          //!< 1~0.0f 時間直線的に変動して行き0.0fで初期化
        public Vector3 _initPos;     //!< 基準地
        public Vector3 _pos;         //!< 現在地
        public Vector3 _velocity;
    };
    #endregion
    //---------
}
}
