/*
 * Runs a singleton GPU particle effect that moves particles over a stage grid by per-cell wind
 * vectors. Initialize builds a mesh of separate quads, one per particle, and Setup fills a
 * particle compute buffer with random start states and a flow-map buffer from the stage's block
 * wind values, binding both to the compute shader and the material. Each frame, Update picks
 * normal or challenge/editor tuning, adjusts it for the saved flow strength and the stage's wind
 * power rate, runs the compute kernel and sends draw parameters to the material. Run and Stop
 * toggle the renderer, which gates Update; Terminate releases the buffers before Setup rebuilds
 * them and on destroy.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using UnityEngine;

using DG.Tweening;


namespace LORNEREX {
	public class FlowManager : MonoBehaviour {
		/// <summary>
		/// Field order and size set the compute buffer stride through Marshal.SizeOf: one float and
		/// three Vector3 come to 40 bytes.
		/// </summary>
		private struct ParticleInfo {
			public float _life;
			public Vector3 _initPos;
			public Vector3 _pos;
			public Vector3 _velocity;
		}
		/// <summary>
		/// Shader property IDs are filled in Awake and stay -1 until then.
		/// </summary>
		private int p2idTime = -1;
		private int p2idFlowParam = -1;
		private int p2idParticleParam = -1;
		private int p2idColor1 = -1;
		private int p2idColor2 = -1;
		private Renderer _renderer;
		private Material _material;
		/// <summary>
		/// Holds the material's original main texture so Setup can put it back in normal mode after
		/// clearing it in challenge or editor mode.
		/// </summary>
		private Texture _texFlowBU;

		[Space(15)]
		[SerializeField]
		private int _numParticles = 1024;

		[Space(15)]
		[SerializeField]
		private ComputeShader _cs;
		[SerializeField]
		private Texture2D _texWNoise;
		[SerializeField]
		private Texture2D _texPNoise;

		private ComputeBuffer _cbParticles;
		private ComputeBuffer _cbFlowMap;

		private bool _pause;
		/// <summary>
		/// Reset to zero by Run and advanced by Update only while not paused.
		/// </summary>
		private float _accTime;


		[Header("-- Normal ----- ")]
		[SerializeField]
		private float _flowTurbulence = 300f;

		[SerializeField]
		private float _flowDrag = 0.95f;

		[SerializeField]
		private float _flowLife = 1f;

		[SerializeField]
		private float _flowPower = 3.2f;

		[SerializeField]
		private float _particleLimiter = 1f;

		[SerializeField]
		private float _particleSizeCurve = 0.5f;

		[SerializeField]
		private float _particleSize = 0.1f;

		[SerializeField]
		private float _particleAlpha = 1f;

		[SerializeField]
		private Color _particleColor1 = new Color(1f, 1f, 1f, 1f);

		[SerializeField]
		private Color _particleColor2 = new Color(1f, 1f, 1f, 1f);


		/// <summary>
		/// The _Stop values apply when the wind power rate is exactly zero; only the RGB of the
		/// stop colors is used, and alpha comes from the normal color.
		/// </summary>
		[SerializeField]
		private float _flowTurbulence_Stop = 300f;

		[SerializeField]
		private float _particleSize_Stop = 0.1f;

		[SerializeField]
		private Color _particleColor1_Stop = new Color(1f, 1f, 1f, 1f);

		[SerializeField]
		private Color _particleColor2_Stop = new Color(1f, 1f, 1f, 1f);


		/// <summary>
		/// Reverse colors apply when the wind power rate is negative, again RGB only.
		/// </summary>
		[SerializeField]
		private Color _particleColor1_Reverse = new Color(1f, 1f, 1f, 1f);

		[SerializeField]
		private Color _particleColor2_Reverse = new Color(1f, 1f, 1f, 1f);


		/// <summary>
		/// The _c fields mirror the normal ones and are chosen whenever the game mode is CHALLENGE
		/// or EDITOR.
		/// </summary>
		[Header("-- Challenge -- ")]
		[SerializeField]
		private float _flowTurbulence_c = 300f;

		[SerializeField]
		private float _flowDrag_c = 0.95f;

		[SerializeField]
		private float _flowLife_c = 1f;

		[SerializeField]
		private float _flowPower_c = 3.2f;

		[SerializeField]
		private float _particleLimiter_c = 1f;

		[SerializeField]
		private float _particleSizeCurve_c = 0.5f;

		[SerializeField]
		private float _particleSize_c = 0.1f;

		[SerializeField]
		private float _particleAlpha_c = 1f;

		[SerializeField]
		private Color _particleColor1_c = new Color(1f, 1f, 1f, 1f);

		[SerializeField]
		private Color _particleColor2_c = new Color(1f, 1f, 1f, 1f);


		[SerializeField]
		private float _flowTurbulence_Stop_c = 300f;

		[SerializeField]
		private float _particleSize_Stop_c = 0.1f;

		[SerializeField]
		private Color _particleColor1_Stop_c = new Color(1f, 1f, 1f, 1f);

		[SerializeField]
		private Color _particleColor2_Stop_c = new Color(1f, 1f, 1f, 1f);


		[SerializeField]
		private Color _particleColor1_Reverse_c = new Color(1f, 1f, 1f, 1f);

		[SerializeField]
		private Color _particleColor2_Reverse_c = new Color(1f, 1f, 1f, 1f);


		private static FlowManager _instance;

		public static FlowManager Instance
		{
			get { return FlowManager._instance; }
		}


		/// <summary>
		/// The first instance becomes the singleton; a later one destroys its whole GameObject and
		/// returns before caching anything. Renderer.material yields this renderer's own material
		/// instance, so later SetVector and SetBuffer calls don't touch the shared asset.
		/// </summary>
		private void Awake()
		{
			if (FlowManager._instance == null) {
				FlowManager._instance = this;
			}
			else {
				GameObject.Destroy(this.gameObject);
				return;
			}

			p2idTime = Shader.PropertyToID("Time");
			p2idFlowParam = Shader.PropertyToID("FlowParam");
			p2idParticleParam = Shader.PropertyToID("ParticleParam");
			p2idColor1 = Shader.PropertyToID("Color1");
			p2idColor2 = Shader.PropertyToID("Color2");

			_renderer = GetComponent<Renderer>();
			_material = _renderer.material;
			_texFlowBU = _material.mainTexture;
		}

		/// <summary>
		/// Completes at once despite being a coroutine. Each particle gets six unshared vertices
		/// forming two triangles of a unit quad at the origin, with index n pointing to vertex n.
		/// Bounds are widened to a 1000-unit cube so culling uses that box rather than the unit
		/// square the stored vertices occupy.
		/// </summary>
		public System.Collections.IEnumerator Initialize() {

			Mesh mesh = new Mesh();

			List<Vector3> _vtx = new List<Vector3>();
			List<Vector2> _uv = new List<Vector2>();
			for (int n = 0; n < _numParticles; ++n) {
				_vtx.Add(new Vector3(-0.5f, 0.5f, 0f));
				_vtx.Add(new Vector3(0.5f, 0.5f, 0f));
				_vtx.Add(new Vector3(0.5f, -0.5f, 0f));
				_vtx.Add(new Vector3(0.5f, -0.5f, 0f));
				_vtx.Add(new Vector3(-0.5f, -0.5f, 0f));
				_vtx.Add(new Vector3(-0.5f, 0.5f, 0f));
				_uv.Add(new Vector2(0f, 1f));
				_uv.Add(new Vector2(1f, 1f));
				_uv.Add(new Vector2(1f, 0f));
				_uv.Add(new Vector2(1f, 0f));
				_uv.Add(new Vector2(0f, 0f));
				_uv.Add(new Vector2(0f, 1f));
			}
			int[] _index = new int[_numParticles * 6];
			for (int n = 0; n < _numParticles * 6; ++n) {
				_index[n] = n;
			}

			mesh.SetVertices(_vtx);
			mesh.SetUVs(0, _uv);
			mesh.SetIndices(_index, MeshTopology.Triangles, 0);

			var comp = GetComponent<MeshFilter> ();
			comp.mesh = mesh;
			comp.mesh.bounds = new Bounds(Vector3.zero, Vector3.one * 1000.0f);

			yield break;
		}

		/// <summary>
		/// Can be called repeatedly; nulling the fields also makes Update skip dispatching until
		/// Setup runs again.
		/// </summary>
		public void Terminate() {

			if (_cbParticles != null ) {
				_cbParticles.Release();
				_cbParticles = null;
			}
			if ( _cbFlowMap != null ) {
				_cbFlowMap.Release();
				_cbFlowMap = null;
			}
		}

		// 終了処理　シーン遷移
		void OnDestroy() {
			Terminate();
		}

		/// <summary>
		/// Leaves the current buffers untouched when the stage is null or has an empty grid;
		/// otherwise it releases them before allocating new ones.
		/// </summary>
		public void Setup( StageData stageData ) {

			if (stageData == null) {
				return;
			}

			if (stageData.GetYNum() <= 0 || stageData.GetXNum() <= 0) {
				return;
			}

			Terminate();

		
			_cbParticles = new ComputeBuffer(_numParticles, Marshal.SizeOf(typeof(ParticleInfo)));

			ParticleInfo[] particleArray = new ParticleInfo[_numParticles];
			for (int n = 0; n < _numParticles; ++n) {
				particleArray[n] = new ParticleInfo();

				// Life starts anywhere in 0 to 1, and positions spread over the grid with depth
				// from -2 to 2.
				particleArray[n]._life = UnityEngine.Random.Range(0f, 1f);
				particleArray[n]._initPos = new Vector3(
														UnityEngine.Random.Range(0f, stageData.GetXNum()),
														UnityEngine.Random.Range(0f, stageData.GetYNum()),
														UnityEngine.Random.Range(-2f, 2f)
														);

				particleArray[n]._pos = particleArray[n]._initPos;

				// Start velocity points outward from the grid centre, scaled by 3; on a 10 by 8
				// grid a particle at (7, 2, 1) gets (2, -2, 1) * 3 = (6, -6, 3).
				particleArray[n]._velocity = particleArray[n]._initPos - new Vector3(stageData.GetXNum() / 2f, stageData.GetYNum() / 2f, 0f);
				particleArray[n]._velocity *= 3f;
			}
			_cbParticles.SetData(particleArray);

			// The flow map is row-major, one Vector2 per cell at y * XNum + x, so on a 10-wide
			// grid cell (3, 2) sits at index 23.
			_cbFlowMap = new ComputeBuffer(stageData.GetXNum() * stageData.GetYNum(), Marshal.SizeOf(typeof(Vector2)));
			Vector2[] flowArray = new Vector2[stageData.GetXNum() * stageData.GetYNum()];

			// 風2 read from data
			BlockData blockData = new BlockData( false );
			for (int n_y = 0; n_y < stageData.GetYNum(); ++n_y) {
				for (int n_x = 0; n_x < stageData.GetXNum(); ++n_x) {
					stageData.GetBlockData(ref blockData, n_x, n_y);
					flowArray[n_y * stageData.GetXNum() + n_x].x = blockData.GetWindX();
					flowArray[n_y * stageData.GetXNum() + n_x].y = blockData.GetWindY();
				}
			}

			_cbFlowMap.SetData(flowArray);

			_cs.SetBuffer(0, "ParticleBuffer", _cbParticles);
			_cs.SetBuffer(0, "FlowMapBuffer", _cbFlowMap);
			_cs.SetTexture(0, "WNoiseTexture", _texWNoise);
			_cs.SetTexture(0, "PNoiseTexture", _texPNoise);
			_cs.SetVector("StageParam", new Vector4(stageData.GetXNum(), stageData.GetYNum(), 0f, 0f));



			// Challenge and editor modes share the challenge look, which draws without the main
			// texture.
			bool isChallenge = (GlobalData.Instance.GetGameMode() == GAME_MODE.CHALLENGE || GlobalData.Instance.GetGameMode() == GAME_MODE.EDITOR );

			/// 調査用にどの程度動いているか想像の付きやすい表示にする
			_material.mainTexture = isChallenge == false ? _texFlowBU : null;


			_material.SetBuffer("ParticleBuffer", _cbParticles);
		}

		/// <summary>
		/// Enabling the renderer is what lets Update start dispatching, and the zeroed particle
		/// parameters hold until Update's first pass sets them.
		/// </summary>
		public void Run() {
			_renderer.enabled = true;

			_accTime = 0f;

			_material.SetVector(p2idParticleParam, new Vector4(0f, 0f, 0f, 0f));
		}

		public void Stop() {
			_renderer.enabled = false;
		}

		void Update() {

			// Runs only after Setup has built both buffers and Run has enabled the renderer.
			if (this._renderer.enabled == true && this._cbParticles != null && this._cbFlowMap != null) {

				bool isChallenge = (GlobalData.Instance.GetGameMode() == GAME_MODE.CHALLENGE || GlobalData.Instance.GetGameMode() == GAME_MODE.EDITOR );

				float turbulence = isChallenge == false ? _flowTurbulence	: _flowTurbulence_c;
				float drag		 = isChallenge == false ? _flowDrag			: _flowDrag_c;
				float life		 = isChallenge == false ? _flowLife			: _flowLife_c;
				float power		 = isChallenge == false ? _flowPower		: _flowPower_c;
				float limit		 = isChallenge == false ? _particleLimiter	: _particleLimiter_c;
				float sizeCurve	 = isChallenge == false ? _particleSizeCurve : _particleSizeCurve_c;
				float size		 = isChallenge == false ? _particleSize		: _particleSize_c;
				float alpha		 = isChallenge == false ? _particleAlpha	: _particleAlpha_c;
				Color color1	 = isChallenge == false ? _particleColor1	: _particleColor1_c;
				Color color2	 = isChallenge == false ? _particleColor2	: _particleColor2_c;

				float turbulence_stop	= isChallenge == false ? _flowTurbulence_Stop	: _flowTurbulence_Stop_c;
				float size_stop			= isChallenge == false ? _particleSize_Stop		: _particleSize_Stop_c;
				Color color1_stop		= isChallenge == false ? _particleColor1_Stop	: _particleColor1_Stop_c;
				Color color2_stop		= isChallenge == false ? _particleColor2_Stop	: _particleColor2_Stop_c;

				Color color1_reverse	= isChallenge == false ? _particleColor1_Reverse : _particleColor1_Reverse_c;
				Color color2_reverse	= isChallenge == false ? _particleColor2_Reverse : _particleColor2_Reverse_c;




				// The base threshold is limit times the particle count; a saved flow strength
				// replaces it: 0 gives -1, 1 gives 0.35 of the count with half alpha (358.4 for
				// 1024), 2 gives 0.7 of the count, and 3 gives the full count with triple alpha;
				// any other value keeps the base.
				float threshold = limit * _numParticles;
				float col_alpha = alpha;
				if (GlobalData.Instance != null &&
						GlobalData.Instance.saveData != null) {

					int flowStrength = GlobalData.Instance.saveData.param.flowStrength;
					if (flowStrength == 0) {
						threshold = -1; // no render
					}
					else if (flowStrength == 1) {
						threshold = 0.35f * _numParticles;
						// 適当な調整値な感じ 半透明ブレンドが足し算じゃ無いから
						col_alpha *= 0.5f; 
					}
					else if (flowStrength == 2) {
						threshold = 0.7f * _numParticles;
					}
					else if (flowStrength == 3) {
						threshold = 1f * _numParticles;

						col_alpha *= 3f; 
					}
				}

				// Without a StageManager the rate stays 1. It scales power, so a negative rate
				// also flips its sign; zero switches turbulence, size and colors to the stop set.
				float pow_rate = 1.0f;
				if (Singleton<StageManager>.IsExist() == true) {
					pow_rate = StageManager.Instance.WindPowerUpRate();
				}

				power = power * pow_rate;
				if (pow_rate == 0f) { // ストップ
					turbulence		= turbulence_stop;
					size			= size_stop;
					color1.r		= color1_stop.r;
					color1.g		= color1_stop.g;
					color1.b		= color1_stop.b;
					color2.r		= color2_stop.r;
					color2.g		= color2_stop.g;
					color2.b		= color2_stop.b;
				}
				else if (pow_rate < 0f) { // 反転
					color1.r = color1_reverse.r;
					color1.g = color1_reverse.g;
					color1.b = color1_reverse.b;
					color2.r = color2_reverse.r;
					color2.g = color2_reverse.g;
					color2.b = color2_reverse.b;
				}

				// While paused the kernel still runs each frame, but with a zero time step.
				float delta = _pause == false ? Time.deltaTime : 0f;

				_accTime += delta;

				// The last two components divide by 0.01666, so a delta of 0.03332 becomes 2.0.
				_cs.SetVector(this.p2idTime, new Vector4(_accTime, delta, _accTime / 0.01666f, delta / 0.01666f));
				// Life is held at a minimum of 0.1 before it reaches the kernel.
				_cs.SetVector(this.p2idFlowParam, new Vector4(turbulence, drag, Mathf.Max(life, 0.1f), power));
				_cs.Dispatch(0, _numParticles / 8, 1, 1);

				// Threshold, size curve, size and alpha go to the material each frame, after the
				// dispatch has updated the particle buffer it reads.
				_material.SetVector(this.p2idParticleParam, new Vector4(threshold, sizeCurve, size, col_alpha));
				_material.SetVector(this.p2idColor1, color1);
				_material.SetVector(this.p2idColor2, color2);
			}
		}


		/// <summary>
		/// Only freezes the time step; the renderer and dispatch keep running.
		/// </summary>
		public void Pause(bool pause) {
			this._pause = pause;
		}
	}
}
