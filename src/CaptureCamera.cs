using System.Collections;
using UnityEngine;

namespace LORNEREX
{
	/// <summary>
	/// Keeps a still of the stage for the pause and continue screens to show behind them. Capture
	/// asks for one; the camera's view is copied at the end of that frame, once the stage has been
	/// drawn, so GetRenderTexture gives null until then (the callers poll it each frame).
	/// </summary>
	public class CaptureCamera : Singleton<CaptureCamera>
	{
		/// <summary>
		/// Falls back to a camera on this object.
		/// </summary>
		[SerializeField]
		private Camera _camera = null;

		private RenderTexture _renderTexture = null;

		private bool _captured = false;

		private void Awake()
		{
			if (_camera == null)
			{
				_camera = GetComponent<Camera>();
			}
		}

		private void OnDestroy()
		{
			if (_renderTexture != null)
			{
				_renderTexture.Release();
				_renderTexture = null;
			}
		}

		public void Capture()
		{
			_captured = false;
			StopAllCoroutines();
			StartCoroutine(CaptureSub());
		}

		/// <summary>
		/// Null while a capture is waiting for its frame, and before the first capture.
		/// </summary>
		public RenderTexture GetRenderTexture()
		{
			return _captured ? _renderTexture : null;
		}

		private IEnumerator CaptureSub()
		{
			yield return new WaitForEndOfFrame();

			if (_camera == null)
			{
				yield break;
			}

			// The texture follows the screen size, so a new one is made after a resolution change.
			if (_renderTexture == null || _renderTexture.width != Screen.width || _renderTexture.height != Screen.height)
			{
				if (_renderTexture != null)
				{
					_renderTexture.Release();
				}
				_renderTexture = new RenderTexture(Screen.width, Screen.height, 24);
				_renderTexture.Create();
			}

			RenderTexture prevTarget = _camera.targetTexture;
			_camera.targetTexture = _renderTexture;
			_camera.Render();
			_camera.targetTexture = prevTarget;

			_captured = true;
		}
	}
}
