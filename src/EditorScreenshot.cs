using System.IO;
using UnityEngine;

namespace LORNEREX
{
    /// <summary>
    /// Takes the picture of an edit slot: the screenshot camera's view, saved as the PNG that
    /// EditSaveData.LoadSprite reads for the slot's icon.
    /// </summary>
    public class EditorScreenshot : MonoBehaviour
    {
        /// <summary>
        /// Falls back to the edit mode manager's screenshot camera, then to a camera on this object.
        /// </summary>
        [SerializeField] private Camera captureCamera = null;

        [SerializeField] private int width = 480;

        [SerializeField] private int height = 270;

        /// <summary>
        /// The file is written before this returns, because the caller reads it back at once
        /// (EditSaveData.Init right after the save).
        /// </summary>
        public void CaptureScreenShot(int id)
        {
            Camera cam = GetCamera();
            if (cam == null)
            {
                return;
            }

            RenderTexture renderTexture = new RenderTexture(width, height, 24);
            renderTexture.Create();
            RenderTexture prevTarget = cam.targetTexture;
            RenderTexture prevActive = RenderTexture.active;

            cam.targetTexture = renderTexture;
            cam.Render();

            RenderTexture.active = renderTexture;
            Texture2D texture2D = new Texture2D(width, height, TextureFormat.RGBA32, false);
            texture2D.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            texture2D.Apply();

            cam.targetTexture = prevTarget;
            RenderTexture.active = prevActive;
            renderTexture.Release();
            Destroy(renderTexture);

            // The same place LoadSprite reads, e.g. id 7 gives
            // ".../BB4F_EditData/0007/Screenshot/bb4f_screenshot.png".
            string path = string.Format("{0}/{1}/{2}", Application.persistentDataPath, EditSaveData.GetScreenshotDirName(id), EditSaveData.ScreenshotFileName);
            if (!Directory.Exists(Path.GetDirectoryName(path)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
            }
            File.WriteAllBytes(path, texture2D.EncodeToPNG());

            Destroy(texture2D);
        }

        private Camera GetCamera()
        {
            if (captureCamera != null)
            {
                return captureCamera;
            }
            if (Singleton<StageEditModeManager>.Instance != null && Singleton<StageEditModeManager>.Instance.screenShotCamera != null)
            {
                return Singleton<StageEditModeManager>.Instance.screenShotCamera;
            }
            return GetComponent<Camera>();
        }
    }
}
