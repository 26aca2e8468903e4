using System.Collections;
using UnityEngine;

namespace LORNEREX
{
	/// <summary>
	/// Background camera of the world scene. It draws the room into a texture of its own, which the
	/// game camera shows on its backdrop, and fades and blurs that picture: the fades when the world
	/// shows and hides, the blur while a stage is played in front of it.
	/// </summary>
	public class BGCamera : MonoBehaviour
	{
		/// <summary>
		/// Divisor for the render-texture size, so it must not be zero.
		/// </summary>
		[SerializeField]
		private int _renderTextureDiv = 1;

		[SerializeField]
		private float _fadeTime = 0.5f;

		[SerializeField]
		private float _blurTime = 0.5f;

		[SerializeField]
		private float _blurSize = 0.004f;

		/// <summary>
		/// Each pass blurs wider than the one before, as the game camera's bloom does.
		/// </summary>
		[SerializeField]
		private int _blurPasses = 3;

		private Camera _camera;

		private RenderTexture _renderTexture;

		private Material _materialBlur;

		private Material _materialSubColor;

		private int _p2idParam = -1;

		/// <summary>
		/// 0 is black and 1 the full picture. It starts black, so the room only shows after FI.
		/// </summary>
		private float _fade = 0f;

		/// <summary>
		/// 0 is sharp and 1 the full blur.
		/// </summary>
		private float _blur = 0f;

		/// <summary>
		/// The texture is made here, before any Start, because the game camera's Start reads it.
		/// </summary>
		private void Awake()
		{
			_camera = GetComponent<Camera>();

			int w = Mathf.Max(Screen.width / _renderTextureDiv, 1);
			int h = Mathf.Max(Screen.height / _renderTextureDiv, 1);
			_renderTexture = new RenderTexture(w, h, 24);
			_renderTexture.Create();
			if ((bool)_camera)
			{
				_camera.targetTexture = _renderTexture;
			}

			Shader shader = Shader.Find("Hidden/ImageEffectBlur");
			if ((bool)shader)
			{
				_materialBlur = new Material(shader);
			}
			shader = Shader.Find("Hidden/ImageEffectSubColor");
			if ((bool)shader)
			{
				_materialSubColor = new Material(shader);
			}
			_p2idParam = Shader.PropertyToID("_Param");
		}

		private void OnDestroy()
		{
			if ((bool)_camera)
			{
				_camera.targetTexture = null;
			}
			if (_renderTexture != null)
			{
				_renderTexture.Release();
			}
		}

		private void OnRenderImage(RenderTexture source, RenderTexture destination)
		{
			if (_fade <= 0f)
			{
				Graphics.SetRenderTarget(destination);
				GL.Clear(true, true, Color.black);
				return;
			}
			if (_blur <= 0f && _fade >= 1f)
			{
				Graphics.Blit(source, destination);
				return;
			}
			// Aspect ratio goes to the shaders in the Param x slot, as in the game camera.
			float x = (float)source.width / (float)source.height;
			RenderTexture picture = source;
			RenderTexture temporary = null;
			RenderTexture temporary2 = null;
			if (_blur > 0f && (bool)_materialBlur)
			{
				temporary = RenderTexture.GetTemporary(source.width, source.height);
				temporary2 = RenderTexture.GetTemporary(source.width, source.height);
				Graphics.Blit(source, temporary);
				for (int i = 0; i < _blurPasses; i++)
				{
					// Pass 0 and pass 1 blur the two directions.
					_materialBlur.SetVector(_p2idParam, new Vector4(x, _blurSize * _blur * (i + 1), 0f, 0f));
					Graphics.Blit(temporary, temporary2, _materialBlur, 0);
					Graphics.Blit(temporary2, temporary, _materialBlur, 1);
				}
				picture = temporary;
			}
			if (_fade < 1f && (bool)_materialSubColor)
			{
				// SubColor takes the Param yzw values off the colour (the game camera's bloom
				// threshold), so taking 1 - fade off every channel darkens the picture toward black.
				float sub = 1f - _fade;
				_materialSubColor.SetVector(_p2idParam, new Vector4(x, sub, sub, sub));
				Graphics.Blit(picture, destination, _materialSubColor);
			}
			else
			{
				Graphics.Blit(picture, destination);
			}
			if (temporary != null)
			{
				RenderTexture.ReleaseTemporary(temporary);
				RenderTexture.ReleaseTemporary(temporary2);
			}
		}

		public RenderTexture GetRenderTexture()
		{
			return _renderTexture;
		}

		/// <summary>
		/// Back to the state before the world shows: black and sharp, ready for FI.
		/// </summary>
		public void ResetTransition()
		{
			_fade = 0f;
			_blur = 0f;
		}

		/// <summary>
		/// Fade in from where the fade stands; it ends at once if the picture is already shown.
		/// </summary>
		public IEnumerator FI()
		{
			while (_fade < 1f)
			{
				_fade = Mathf.MoveTowards(_fade, 1f, Step(_fadeTime));
				yield return null;
			}
		}

		/// <summary>
		/// Fade out to black from where the fade stands.
		/// </summary>
		public IEnumerator FO()
		{
			while (_fade > 0f)
			{
				_fade = Mathf.MoveTowards(_fade, 0f, Step(_fadeTime));
				yield return null;
			}
		}

		/// <summary>
		/// Blurs the room behind the stage. The caller hides the background root when this ends,
		/// and the texture keeps the last picture drawn, so one more frame is drawn at the full
		/// blur before it returns. In a challenge the room is hidden, so the blur is set at once.
		/// </summary>
		public IEnumerator BlurStart(bool isChallenge, int stageNo, StageData stageData)
		{
			if (isChallenge)
			{
				_blur = 1f;
			}
			while (_blur < 1f)
			{
				_blur = Mathf.MoveTowards(_blur, 1f, Step(_blurTime));
				yield return null;
			}
			yield return null;
		}

		/// <summary>
		/// Clears the blur when the stage ends and the room shows again.
		/// </summary>
		public IEnumerator BlurEnd()
		{
			while (_blur > 0f)
			{
				_blur = Mathf.MoveTowards(_blur, 0f, Step(_blurTime));
				yield return null;
			}
		}

		/// <summary>
		/// The share of a transition taking the given time that passes this frame; a time of zero
		/// or less finishes at once.
		/// </summary>
		private float Step(float time)
		{
			return (time > 0f) ? Time.deltaTime / time : 1f;
		}
	}
}
