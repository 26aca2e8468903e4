using UnityEngine;
using LORNEREX;

/// <summary>
/// Camera of a UI canvas. It keeps the UI inside the same 16:9 viewport as the game camera, so
/// on a screen of another shape the UI lines up with the game picture and its bars.
/// </summary>
public class UICamera : MonoBehaviour
{
	public float baseWidth = 16f;

	public float baseHeight = 9f;

	private Camera _camera;

	private void Awake()
	{
		_camera = GetComponent<Camera>();
	}

	/// <summary>
	/// GlobalData calls TransformWorld only when the resolution changes, so a camera made after
	/// that fits itself to the current screen.
	/// </summary>
	private void Start()
	{
		TransformWorld(Screen.width, Screen.height);
	}

	public void TransformWorld(int screen_width, int screen_height)
	{
		if ((bool)_camera)
		{
			// With display type 0, the monitor's resolution replaces the size passed in, as for
			// the game camera.
			if (GlobalData.Instance != null && GlobalData.Instance.saveData != null && GlobalData.Instance.saveData.param.displayType == 0)
			{
				screen_width = Screen.currentResolution.width;
				screen_height = Screen.currentResolution.height;
			}
			// For 1920x1200 the scale is min(133.3, 120) = 120, giving a width fraction of 1 and a
			// height of 0.9, so the rect y is 0.05 with bars at top and bottom.
			float num = Mathf.Min((float)screen_height / baseHeight, (float)screen_width / baseWidth);
			float num2 = baseWidth * num / (float)screen_width;
			float num3 = baseHeight * num / (float)screen_height;
			_camera.rect = new Rect((1f - num2) * 0.5f, (1f - num3) * 0.5f, num2, num3);
		}
	}
}
