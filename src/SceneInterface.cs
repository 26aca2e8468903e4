/*
 * Base for scenes: the owner hands a callback to Initialize, and Terminate, by scene ID or by
 * name, passes the next scene's name to that callback.
 */
using UnityEngine;
using UnityEngine.Events;

namespace LORNEREX
{
	public class SceneInterface : MonoBehaviour
	{
		private UnityAction<string> _actionTerminate = null;
		
		public void Initialize( UnityAction<string> actionTerminate )
		{
			_actionTerminate = actionTerminate;
		}

		public void Terminate( SceneName.SceneID sceneID )
		{
			Terminate( SceneName.GetSceneName( sceneID ) );
		}

		protected void Terminate( string nextSceneName )
		{
			// Before Initialize, or with a null callback, Terminate does nothing.
			if ( _actionTerminate != null )
			{
				_actionTerminate( nextSceneName );
			}
		}

		public virtual bool ShowControllerSupportStart( bool isForce )
		{
			return true;
		}

		public virtual void ShowControllerSupportEnd()
		{
			;
		}
	}
}
