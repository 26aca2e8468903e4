/*
 * A test scene that, when the left mouse button is pressed, calls Terminate with the title scene's
 * ID.
 */
using UnityEngine;

namespace LORNEREX
{
    /// <summary>
    ///   <para>テストシーンです</para>
    /// </summary>
    public class SceneTestZaldenor : SceneInterface
    {
        private void Update()
        {
            if(Input.GetKeyDown(KeyCode.Mouse0))
                Terminate(SceneName.SceneID.SceneTitle);
        }
    }
}
