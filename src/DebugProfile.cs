/*
 * Draws an on-screen debug panel of buttons that toggle scene objects and rendering settings while
 * the game runs. The "capture" button must be pressed first. It looks up the scene objects, light
 * and cameras once and stores them in fields. Every other button acts only on those stored
 * references and does nothing where a lookup came back empty. Each button flips a state, so a
 * second press restores the previous setting, except shadows, which step through three modes.
 */
using UnityEngine;

namespace LORNEREX
{
    public class DebugProfile : MonoBehaviour
    {
        /// <summary>
        /// These cached references stay null until "capture" is pressed, and each toggle button
        /// checks its reference before using it.
        /// </summary>
        GameObject _world = null;
        GameObject _game = null;
        ModelController[] _models = null;
        BlockModelController[] _blocks = null;
        GameObject _flowman = null;
        GameObject _flowcam = null;
        Light _dlight = null;
        Camera _bgCamera = null;
        Camera _gameCamera = null;
        GameCamera _gameCameraClass = null;
        /// <summary>
        /// OnGUI can run several times per frame, but GUI.Button returns true only for the event in
        /// which the click completes, so each press toggles once.
        /// </summary>
        private void OnGUI()
        {
            if(GUI.Button(new Rect(256f, 80f, 64f, 32f), "capture"))
            {
                // GameObject.Find and FindObjectsOfType return only active objects. Capturing
                // again after hiding an object with its own button therefore sets that field to
                // null, and the button stops working until a later capture finds the object
                // active.
                _world = GameObject.Find("World_Root");
                _game = GameObject.Find("Game");
                _models = FindObjectsOfType<ModelController>();
                _blocks = FindObjectsOfType<BlockModelController>();
                _flowman = GameObject.Find("FlowManager");
                _flowcam = GameObject.Find("FlowCamera");
                // A light or camera that is not found leaves the field's earlier value in place
                // rather than clearing it.
                GameObject light = GameObject.Find("Directional Light");
                if (light != null)
                {
                    _dlight = light.GetComponent<Light>();
                }
                GameObject camera = GameObject.Find("BGCamera");
                if(camera != null)
                {
                    _bgCamera = camera.GetComponent<Camera>();
                }
                // The same GameObject supplies the GameCamera script used by "game ie" and the
                // Camera used by "msaa" and "hdr".
                camera = GameObject.Find("GameCamera");
                if (camera != null)
                {
                    _gameCameraClass = camera.GetComponent<GameCamera>();
                    _gameCamera = camera.GetComponent<Camera>();
                }
            }
            if (GUI.Button(new Rect(256f,130f,64f,32f),"world"))
            {
                if (_world != null)
                {
                    _world.SetActive( !_world.activeSelf);
                }
            }
            if (GUI.Button(new Rect(256f, 180f, 64f, 32f), "game"))
            {
                if (_game != null)
                {
                    _game.SetActive(!_game.activeSelf);
                }
            }
            if (GUI.Button(new Rect(256f, 230f, 64f, 32f), "flow"))
            {
                if (_flowman != null)
                {
                    _flowman.SetActive(!_flowman.activeSelf);
                }
                if (_flowcam != null)
                {
                    _flowcam.SetActive(!_flowcam.activeSelf);
                }
            }
            if (GUI.Button(new Rect(256f, 280f, 64f, 32f), "shadow"))
            {
                if (_dlight != null)
                {
                    // Successive presses cycle None to Hard to Soft and back to None.
                    if (_dlight.shadows == LightShadows.None)
                    {
                        _dlight.shadows = LightShadows.Hard;
                    }
                    else if (_dlight.shadows == LightShadows.Hard)
                    {
                        _dlight.shadows = LightShadows.Soft;
                    }
                    else if (_dlight.shadows == LightShadows.Soft)
                    {
                        _dlight.shadows = LightShadows.None;
                    }
                }
            }
            if (GUI.Button(new Rect(256f, 330f, 64f, 32f), "msaa"))
            {
                // Each camera's MSAA flag is flipped on its own, so if the two started out
                // different they stay different after every press.
                if (_bgCamera != null)
                {
                    _bgCamera.allowMSAA = !_bgCamera.allowMSAA;
                }
                if (_gameCamera != null)
                {
                    _gameCamera.allowMSAA = !_gameCamera.allowMSAA;
                }
            }
            if (GUI.Button(new Rect(256f, 380f, 64f, 32f), "hdr"))
            {
                if (_gameCamera != null)
                {
                    _gameCamera.allowHDR = !_gameCamera.allowHDR;
                }
            }
            if (GUI.Button(new Rect(256f, 430f, 64f, 32f), "blocks"))
            {
                if (_blocks != null)
                {
                    // Each block flips independently. Blocks that end up active get the APPEAR
                    // motion trigger so they replay their entry motion, while hidden ones get
                    // nothing.
                    foreach (BlockModelController be in _blocks)
                    {
                        be.gameObject.SetActive(!be.gameObject.activeSelf);
                        if (be.gameObject.activeSelf)
                        {
                            be.SetMotionTrigger(ModelController.MOTION_TRIGGER.APPEAR);
                        }
                    }
                }
            }

            if (GUI.Button(new Rect(356f, 80f, 64f, 32f), "models renderer"))
            {
                if (_blocks != null)
                {
                    // Flips enabled on every Renderer under each captured model, nested children
                    // included, which hides or shows the meshes without stopping their scripts.
                    foreach (ModelController model in _models)
                    {
                        Renderer[] renderers = model.GetComponentsInChildren<Renderer>();
                        foreach (Renderer renderer in renderers)
                        {
                            renderer.enabled = !renderer.enabled;
                        }
                    }
                }
            }

            if (GUI.Button(new Rect(356f, 130f, 64f, 32f), "models animator"))
            {
                if (_blocks != null)
                {
                    foreach (ModelController model in _models)
                    {
                        Animator[] animators = model.GetComponentsInChildren<Animator>();
                        // The model receives APPEAR once for each of its animators that ends up
                        // enabled, so a model with two such animators gets it twice.
                        foreach (Animator animator in animators)
                        {
                            animator.enabled = !animator.enabled;
                            if (animator.enabled)
                            {
                                model.SetMotionTrigger(ModelController.MOTION_TRIGGER.APPEAR);
                            }
                        }
                    }
                }
            }

            if (GUI.Button(new Rect(356f, 180f, 64f, 32f), "game ie"))
            {
                // Flips the image-effect flag on the captured GameCamera component; what the flag
                // changes is decided inside GameCamera.
                if (_gameCameraClass != null)
                {
                    _gameCameraClass._enableImgeEffect = !_gameCameraClass._enableImgeEffect;
                }
            }
        }
    }
}
