/*
 * Drives the game's main camera. Each frame it feeds the flow camera's texture to a backdrop
 * material and reacts to the stage's wind-stop timer through Animator triggers and a BGM AISAC
 * value. It also shakes the parent transform and eases the camera between stage framings. In
 * OnRenderImage it applies a three-level bloom, followed by either a radial blur or a glitch pass.
 * Awake must run first, because it creates the effect materials and caches the shader property IDs
 * and animator hashes that every later method uses.
 */
using UnityEngine;

namespace LORNEREX
{
	public class GameCamera : MonoBehaviour
	{
		public enum GlitchLV
		{
			Weak,
			Strong,
			Violent
		}

		public enum ShakeLV
		{
			Weak,
			Strong,
			Violent,
			DrunkBeam,
			DrunkWBeam
		}

		[SerializeField]
		private BGCamera _bgCamera;

		[SerializeField]
		private FlowCamera _flowCamera;

		[SerializeField]
		private GameObject _backdrop;

		private Material _backdropMaterial;
		private Material _materialSubColor;
		private Material _materialBlur;
		private Material _materialCompose;
		private Material _materialRadialBlur;
		private Material _materialGlitch;

		[SerializeField]
		private Texture2D _whiteNoise;

		[SerializeField]
		private Texture2D _perlinFbmNoise;

		[SerializeField]
		private float _bloomThresholdR = 1.1f;

		[SerializeField]
		private float _bloomThresholdG = 1.1f;

		[SerializeField]
		private float _bloomThresholdB = 0.9f;

		[SerializeField]
		private float _bloomSize = 0.016f;

		[SerializeField]
		private float _bloomIntensity = 0.5f;

		[SerializeField]
		private float _radialBlurOffsetX = 0.5f;

		[SerializeField]
		private float _radialBlurOffsetY = 0.5f;

		[SerializeField]
		private float _radialBlurOffsetLength = 0.15f;

		[SerializeField]
		private float _radialBlurIntensity = 0.1f;

		[SerializeField]
		private float _glitchInterval;

		[SerializeField]
		private float _glitchIntensity;

		[SerializeField]
		private float _glitchAberration;

		[SerializeField]
		private Color _glitchColor = Color.white;

		/// <summary>
		/// Shader property IDs and Animator trigger hashes are filled in Awake; they hold -1 until
		/// then.
		/// </summary>
		private int _p2idFlowTexture = -1;

		private int _p2idBloom1Texture = -1;

		private int _p2idBloom2Texture = -1;

		private int _p2idBloom3Texture = -1;

		private int _p2idParam = -1;

		private int _p2idRadialBlurParam = -1;

		private int _p2idWNoiseTexture = -1;

		private int _p2idPFNoiseTexture = -1;

		private int _p2idGlitchColor = -1;

		private int _p2idIdleTrigger = -1;

		private int _p2idRadialblurDrunkTrigger = -1;

		private int _p2idRadialblurBombTrigger = -1;

		private int _p2idStopFlowTrigger = -1;

		private int _p2idRestartFlowTrigger = -1;

		private int _p2idGlitchWeakTrigger = -1;

		private int _p2idGlitchStrongTrigger = -1;

		private int _p2idGlitchViolentTrigger = -1;

		private Animator _animator;

		private Camera _camera;

		/// <summary>
		/// When false, OnRenderImage copies source to destination unchanged and skips every effect
		/// pass.
		/// </summary>
		public bool _enableImgeEffect = true;

		/// <summary>
		/// Wind-stop time seen on the previous Update, so that stop and restart triggers fire only
		/// when the value crosses zero.
		/// </summary>
		private float _stopFlowRest;

		private float _shakeTime;

		private float _shakeDuration;

		private float _shakeMagnitude;

		private float _shakeAttenuation;

		/// <summary>
		/// Runs from 1 down to 0 over half a second while the camera eases from _interporateFrom to
		/// _interporateTo.
		/// </summary>
		private float _interporate;

		private Vector3 _interporateFrom;

		private Vector3 _interporateTo;

		/// <summary>
		/// Target aspect ratio used by TransformWorld to letterbox or pillarbox the viewport.
		/// </summary>
		public float baseWidth = 16f;

		public float baseHeight = 9f;

		private void Awake()
		{
			Shader shader = Shader.Find("Hidden/ImageEffectSubColor");
			if ((bool)shader)
			{
				_materialSubColor = new Material(shader);
			}
			shader = Shader.Find("Hidden/ImageEffectBlur");
			if ((bool)shader)
			{
				_materialBlur = new Material(shader);
			}
			shader = Shader.Find("Hidden/ImageEffectCompose");
			if ((bool)shader)
			{
				_materialCompose = new Material(shader);
			}
			shader = Shader.Find("Hidden/ImageEffectRadialBlur");
			if ((bool)shader)
			{
				_materialRadialBlur = new Material(shader);
			}
			shader = Shader.Find("Hidden/ImageEffectGlitch");
			if ((bool)shader)
			{
				_materialGlitch = new Material(shader);
			}
			_animator = GetComponent<Animator>();
			_camera = GetComponent<Camera>();
			_p2idFlowTexture = Shader.PropertyToID("_FlowTexture");
			_p2idBloom1Texture = Shader.PropertyToID("_Bloom1Texture");
			_p2idBloom2Texture = Shader.PropertyToID("_Bloom2Texture");
			_p2idBloom3Texture = Shader.PropertyToID("_Bloom3Texture");
			_p2idParam = Shader.PropertyToID("_Param");
			_p2idRadialBlurParam = Shader.PropertyToID("_RadialBlurParam");
			_p2idWNoiseTexture = Shader.PropertyToID("_WNoiseTex");
			_p2idPFNoiseTexture = Shader.PropertyToID("_PFNoiseTex");
			_p2idGlitchColor = Shader.PropertyToID("_GlitchColor");
			_p2idIdleTrigger = Animator.StringToHash("idleTrigger");
			_p2idRadialblurDrunkTrigger = Animator.StringToHash("radialblurDrunkTrigger");
			_p2idRadialblurBombTrigger = Animator.StringToHash("radialblurBombTrigger");
			_p2idStopFlowTrigger = Animator.StringToHash("stopFlowTrigger");
			_p2idRestartFlowTrigger = Animator.StringToHash("restartFlowTrigger");
			_p2idGlitchWeakTrigger = Animator.StringToHash("glitchWeakTrigger");
			_p2idGlitchStrongTrigger = Animator.StringToHash("glitchStrongTrigger");
			_p2idGlitchViolentTrigger = Animator.StringToHash("glitchViolentTrigger");
		}

		private void OnDestroy()
		{
		}

		private void Start()
		{
			// Start runs after the first OnEnable, where _backdropMaterial was still null and
			// SetRenderTexture did nothing, so the texture is assigned here.
			_backdropMaterial = _backdrop.GetComponent<Renderer>().material;
			_backdropMaterial.mainTexture = _bgCamera.GetRenderTexture();
		}

		private void OnEnable()
		{
			SetRenderTexture();
		}

		private void Update()
		{
			_backdropMaterial.SetTexture(_p2idFlowTexture, _flowCamera.GetCurrentRenderTexture());
			float num = 0f;
			if (Singleton<StageManager>.IsExist())
			{
				num = Singleton<StageManager>.Instance.RestWindStopTime();
			}
			// Fires only on a change of state: if last frame's value was 0 and this frame's is
			// 2.5, the stop trigger fires and the BGM AISAC goes to 0.75; the restart branch is
			// the reverse transition.
			if (_stopFlowRest <= 0f && num > 0f)
			{
				if ((bool)_animator)
				{
					_animator.SetTrigger(_p2idStopFlowTrigger);
				}
				if ((bool)AudioManager.Instance)
				{
					AudioManager.Instance.SetAisacBGM("Any", 0.75f);
				}
			}
			else if (_stopFlowRest > 0f && num <= 0f)
			{
				if ((bool)_animator)
				{
					_animator.SetTrigger(_p2idRestartFlowTrigger);
				}
				if ((bool)AudioManager.Instance)
				{
					AudioManager.Instance.SetAisacBGM("Any", 0f);
				}
			}
			_stopFlowRest = num;
			Transform parent = base.transform.parent;
			// The shake is frozen while the stage is paused, so _shakeTime does not run down
			// during a pause.
			if (!Singleton<StageManager>.IsExist() || !Singleton<StageManager>.Instance.IsPause())
			{
				if (parent != null && _shakeTime > 0f)
				{
					// The amplitude decays as a power of the remaining fraction; for ShakeLV.Weak
					// (0.75 s, 0.35, exponent 2), halfway through it is 0.35 × 0.5² = 0.0875.
					float num2 = _shakeMagnitude * Mathf.Pow(_shakeTime / _shakeDuration, _shakeAttenuation);
					float x = Random.Range(-1f, 1f) * num2;
					float y = Random.Range(-1f, 1f) * num2;
					// The parent is offset rather than the camera itself, so the shake does not
					// interfere with the position set by TransformStage or its easing.
					parent.localPosition = new Vector3(x, y, 0f);
					_shakeTime -= Time.deltaTime;
					if (_shakeTime <= 0f)
					{
						parent.localPosition = Vector3.zero;
						_shakeTime = 0f;
					}
				}
			}
			if (_interporate > 0f)
			{
				_interporate = Mathf.Max(_interporate - Time.deltaTime * 2f, 0f);
				// The arguments are reversed because _interporate falls: at 1 this gives the start
				// position, at 0 the target, with SmoothStep easing both ends.
				base.transform.position = Vector3.Lerp(_interporateTo, _interporateFrom, Mathf.SmoothStep(0f, 1f, _interporate));
			}
		}

		private void OnRenderImage(RenderTexture source, RenderTexture destination)
		{
			if (!_enableImgeEffect)
			{
				Graphics.Blit(source, destination);
				return;
			}
			float x = (float)source.width / (float)source.height;
			_materialSubColor.SetVector(_p2idParam, new Vector4(x, _bloomThresholdR, _bloomThresholdG, _bloomThresholdB));
			_materialBlur.SetVector(_p2idParam, new Vector4(x, _bloomSize, 0f, 0f));
			_materialCompose.SetVector(_p2idParam, new Vector4(x, _bloomIntensity, 0f, 0f));
			// Bloom chain at half, quarter and eighth resolution, using two textures per level so
			// the two blur passes can ping-pong; the full-size temporary7 holds the composed image
			// when a further effect follows.
			RenderTexture temporary = RenderTexture.GetTemporary(source.width / 2, source.height / 2);
			RenderTexture temporary2 = RenderTexture.GetTemporary(source.width / 2, source.height / 2);
			RenderTexture temporary3 = RenderTexture.GetTemporary(source.width / 4, source.height / 4);
			RenderTexture temporary4 = RenderTexture.GetTemporary(source.width / 4, source.height / 4);
			RenderTexture temporary5 = RenderTexture.GetTemporary(source.width / 8, source.height / 8);
			RenderTexture temporary6 = RenderTexture.GetTemporary(source.width / 8, source.height / 8);
			RenderTexture temporary7 = RenderTexture.GetTemporary(source.width, source.height);
			// The SubColor pass keeps only the bright parts, using the per-channel thresholds, and
			// writes them at half size. The blur then runs pass 0 and pass 1, ending back in
			// temporary.
			Graphics.Blit(source, temporary, _materialSubColor);
			Graphics.Blit(temporary, temporary2, _materialBlur, 0);
			Graphics.Blit(temporary2, temporary, _materialBlur, 1);
			// The blur size grows with each smaller level (×2, then ×3), which widens the glow at
			// the coarser levels.
			_materialBlur.SetVector(_p2idParam, new Vector4(x, _bloomSize * 2f, 0f, 0f));
			Graphics.Blit(temporary, temporary3, _materialBlur, 0);
			Graphics.Blit(temporary3, temporary4, _materialBlur, 1);
			_materialBlur.SetVector(_p2idParam, new Vector4(x, _bloomSize * 3f, 0f, 0f));
			Graphics.Blit(temporary4, temporary5, _materialBlur, 0);
			Graphics.Blit(temporary5, temporary6, _materialBlur, 1);
			_materialCompose.SetTexture(_p2idBloom1Texture, temporary);
			_materialCompose.SetTexture(_p2idBloom2Texture, temporary4);
			_materialCompose.SetTexture(_p2idBloom3Texture, temporary6);
			// Radial blur takes priority: the glitch pass runs only when _radialBlurIntensity is
			// not positive, so the two effects never run in the same frame.
			if (_radialBlurIntensity > 0f)
			{
				_materialRadialBlur.SetVector(_p2idParam, new Vector4(x, 0f, 0f, 0f));
				_materialRadialBlur.SetVector(_p2idRadialBlurParam, new Vector4(_radialBlurOffsetX, _radialBlurOffsetY, _radialBlurOffsetLength, _radialBlurIntensity));
				Graphics.Blit(source, temporary7, _materialCompose);
				Graphics.Blit(temporary7, destination, _materialRadialBlur);
			}
			else if (_glitchIntensity > 0f)
			{
				_materialGlitch.SetVector(_p2idParam, new Vector4(x, _glitchInterval, _glitchIntensity, _glitchAberration));
				_materialGlitch.SetTexture(_p2idWNoiseTexture, _whiteNoise);
				_materialGlitch.SetTexture(_p2idPFNoiseTexture, _perlinFbmNoise);
				_materialGlitch.SetVector(_p2idGlitchColor, new Vector4(_glitchColor.r, _glitchColor.g, _glitchColor.b, _glitchColor.a));
				Graphics.Blit(source, temporary7, _materialCompose);
				Graphics.Blit(temporary7, destination, _materialGlitch);
			}
			else
			{
				Graphics.Blit(source, destination, _materialCompose);
			}
			// Every temporary is released on all three branches, including the ones that were not
			// used this frame.
			RenderTexture.ReleaseTemporary(temporary);
			RenderTexture.ReleaseTemporary(temporary2);
			RenderTexture.ReleaseTemporary(temporary3);
			RenderTexture.ReleaseTemporary(temporary4);
			RenderTexture.ReleaseTemporary(temporary5);
			RenderTexture.ReleaseTemporary(temporary6);
			RenderTexture.ReleaseTemporary(temporary7);
		}

		public void SetRenderTexture()
		{
			// Guarded because OnEnable can call this before Start has fetched the backdrop
			// material.
			if ((bool)_backdropMaterial && (bool)_bgCamera)
			{
				_backdropMaterial.mainTexture = _bgCamera.GetRenderTexture();
			}
		}

		public void TransformWorld()
		{
			base.transform.position = new Vector3(0f, 20f, -75f);
			if ((bool)_camera)
			{
				// Letterboxing example: at 1920×1200 the scale is min(133.3, 120) = 120, giving a
				// width fraction of 1 and a height fraction of 0.9, so the rect is (0, 0.05, 1,
				// 0.9).
				float num = Mathf.Min((float)Screen.height / baseHeight, (float)Screen.width / baseWidth);
				float num2 = baseWidth * num / (float)Screen.width;
				float num3 = baseHeight * num / (float)Screen.height;
				_camera.rect = new Rect((1f - num2) * 0.5f, (1f - num3) * 0.5f, num2, num3);
				_camera.fieldOfView = 30f;
			}
		}

		public void TransformWorld(int screen_width, int screen_height)
		{
			if ((bool)_camera)
			{
				// A displayType of 0 ignores the arguments and uses the monitor's current
				// resolution. Unlike the parameterless overload, this one leaves position and
				// field of view untouched.
				if (GlobalData.Instance.saveData.param.displayType == 0)
				{
					screen_width = Screen.currentResolution.width;
					screen_height = Screen.currentResolution.height;
				}
				float num = Mathf.Min((float)screen_height / baseHeight, (float)screen_width / baseWidth);
				float num2 = baseWidth * num / (float)screen_width;
				float num3 = baseHeight * num / (float)screen_height;
				_camera.rect = new Rect((1f - num2) * 0.5f, (1f - num3) * 0.5f, num2, num3);
			}
		}

		public void TransformStage(StageData stageData, bool interpolate)
		{
			int num = ((stageData != null) ? stageData.DispNumX : 1);
			int num2 = ((stageData != null) ? stageData.DispNumY : 1);
			// The column and row counts are clamped to at least 8 and 7. With null stageData, the
			// values 1 and 1 become 8 and 7, the scale is max(0.16, 0.25) = 0.25, and the position
			// is (4, 7, -40).
			if (num < 8)
			{
				num = 8;
			}
			if (num2 < 7)
			{
				num2 = 7;
			}
			float num3 = (float)num / 50f;
			float num4 = (float)num2 / 28f;
			// The larger ratio decides the framing, so the wider or taller dimension fits. For
			// 60×20, the scale is max(1.2, 0.714) = 1.2 and the position is (30, 33.6, -192).
			float num5 = ((num3 > num4) ? num3 : num4);
			Vector3 vector = new Vector3((float)num * 0.5f, 28f * num5, -160f * num5);
			if (interpolate)
			{
				_interporate = 1f;
				_interporateFrom = base.transform.position;
				_interporateTo = vector;
			}
			else
			{
				_interporate = 0f;
				base.transform.position = vector;
			}
			if ((bool)_camera)
			{
				_camera.fieldOfView = 10f;
			}
		}

		public float GetCameraWidth()
		{
			// After TransformStage this equals the clamped column count, since x is set to half of
			// it; during easing it gives the intermediate value, and after the parameterless
			// TransformWorld it is 0.
			return base.transform.position.x * 2f;
		}

		/// <summary>
		/// Resets the camera to its neutral state: it unpauses the flow, resets the BGM AISAC,
		/// clears any shake offset, and zeroes _stopFlowRest so the next wind stop fires its
		/// trigger again.
		/// </summary>
		public void Idle()
		{
			if (base.gameObject.activeInHierarchy && (bool)_animator)
			{
				_animator.SetTrigger(_p2idIdleTrigger);
			}
			if ((bool)FlowManager.Instance)
			{
				FlowManager.Instance.Pause(pause: false);
			}
			if ((bool)AudioManager.Instance)
			{
				AudioManager.Instance.SetAisacBGM("Any", 0f);
			}
			Transform parent = base.transform.parent;
			if (parent != null)
			{
				parent.localPosition = Vector3.zero;
			}
			_stopFlowRest = 0f;
			_shakeTime = 0f;
		}

		public void RadialBlurDrunk()
		{
			if ((bool)_animator)
			{
				_animator.SetTrigger(_p2idRadialblurDrunkTrigger);
			}
		}

		public void RadialBlurBomb()
		{
			float num = 0f;
			if (Singleton<StageManager>.IsExist())
			{
				num = Singleton<StageManager>.Instance.RestWindStopTime();
			}
			// Suppressed while wind-stop time remains, so the bomb blur does not override the
			// stop-flow animation; Glitch uses the same rule.
			if (!(num > 0f) && (bool)_animator)
			{
				_animator.SetTrigger(_p2idRadialblurBombTrigger);
			}
		}

		public void Glitch(GlitchLV e)
		{
			float num = 0f;
			if (Singleton<StageManager>.IsExist())
			{
				num = Singleton<StageManager>.Instance.RestWindStopTime();
			}
			if (!(num > 0f) && (bool)_animator)
			{
				switch (e)
				{
				case GlitchLV.Weak:
					_animator.SetTrigger(_p2idGlitchWeakTrigger);
					break;
				case GlitchLV.Strong:
					_animator.SetTrigger(_p2idGlitchStrongTrigger);
					break;
				case GlitchLV.Violent:
					_animator.SetTrigger(_p2idGlitchViolentTrigger);
					break;
				}
			}
		}

		public void Shake(ShakeLV e)
		{
			switch (e)
			{
			case ShakeLV.Weak:
				Shake(0.75f, 0.35f, 2f);
				break;
			case ShakeLV.Strong:
				Shake(1.2f, 0.9f, 3f);
				break;
			case ShakeLV.Violent:
				Shake(1.5f, 1.5f, 3f);
				break;
			case ShakeLV.DrunkBeam:
				Shake(2f, 0.9f, 3f);
				break;
			case ShakeLV.DrunkWBeam:
				Shake(3.5f, 0.5f, 2f);
				break;
			}
		}

		/// <summary>
		/// A new shake replaces any shake still running rather than adding to it.
		/// </summary>
		private void Shake(float duration, float magnitude, float attenuation)
		{
			_shakeTime = duration;
			_shakeDuration = duration;
			_shakeMagnitude = magnitude;
			_shakeAttenuation = attenuation;
		}
	}
}
