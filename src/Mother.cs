using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LORNEREX
{
	/// <summary>
	/// The boot object: creates the resident managers beside itself, initialises them in order, then
	/// loads the first scene and switches scenes on each scene's terminate action.
	/// </summary>
	public class Mother : Singleton<Mother>
	{
		private string currentSceneName = "";
		private SceneInterface currentScene = null;
		private bool isChangingScene = false;

		void Awake()
		{
			// Steam comes up first: GlobalData.Init reads the client language.
			CreateManager<SteamManager>();
			CreateManager<CSteamWorkshop>();
			CreateManager<Resident>();
			CreateManager<DebugUtility>();
			CreateManager<ResourceManager>();
			CreateManager<GlobalData>();
			CreateManager<AudioManager>();
			CreateManager<EffectManager>();
			CreateManager<WorldManager>();
			CreateManager<ModelManager>();
			// FlowManager draws its particles through its own Renderer and MeshFilter.
			GameObject flow = new GameObject( "FlowManager" );
			flow.SetActive( false );
			// Its flow material is art that is not here: a blank one stands in.
			flow.AddComponent<MeshRenderer>().sharedMaterial = new Material( Shader.Find( "Unlit/Texture" ) );
			flow.AddComponent<MeshFilter>();
			flow.AddComponent<FlowManager>();
			flow.SetActive( true );
			CreateManager<RankingManager>();
			CreateManager<InputManager>();
			CreateManager<SystemUIManager>();
			CreateManager<GameUIManager>();
			CreateManager<TrophyManager>();
			// The stage's still for the pause and continue screens is taken by its own camera.
			new GameObject( "CaptureCamera", typeof( Camera ), typeof( CaptureCamera ) );
			CreateManager<DisvisibleTitleBar>();
		}

		private static T CreateManager<T>() where T : Component
		{
			return new GameObject( typeof( T ).Name ).AddComponent<T>();
		}

		IEnumerator Start()
		{
			// The save data and language are in place before any manager reads them.
			GlobalData.Instance.Init( false );
			Resident resident = FindObjectOfType<Resident>();
			yield return resident.Initialize( null );
			SystemUIManager.Instance.Init();
			GameUIManager.Instance.Init();
			OnTerminate( SceneName.GetSceneName( SceneName.SceneID.SceneLogo ) );
		}

		void Update()
		{
			InputManager input = InputManager.Instance;
			if ( input.IsSoftReset() )
			{
				ReturnTitle();
			}
			if ( input.IsApplicationQuit() )
			{
				Application.Quit();
			}
			if ( input.IsScreenModeSwitch() )
			{
				Screen.fullScreen = !Screen.fullScreen;
			}
		}

		public string CurrentSceneName()
		{
			return currentSceneName;
		}

		/// <summary>
		/// Hides every shared screen, returns pooled objects, stops the music and leaves editor mode (as the editor's own
		/// return to the title does), then goes to the title.
		/// </summary>
		public void ReturnTitle()
		{
			SystemUIManager.Instance.Hide();
			GameUIManager.Instance.Hide();
			// CleanUp needs the extend cut-in that WorldManager.Initialize makes from its prefab.
			if ( WorldManager.Instance.ExtendCutin() )
			{
				WorldManager.Instance.CleanUp();
			}
			ModelManager.Instance.ReturnAll();
			EffectManager.Instance.ReturnAll();
			EffectManager.Instance.CleanUp();
			AudioManager.Instance.StopBGM();
			GlobalData.Instance.SetEditStage( null );
			OnTerminate( SceneName.GetSceneName( SceneName.SceneID.SceneTitle ) );
		}

		public bool CallShowControllerSupportStart( bool isForce )
		{
			return currentScene ? currentScene.ShowControllerSupportStart( isForce ) : true;
		}

		public void CallShowControllerSupportEnd()
		{
			if ( currentScene )
			{
				currentScene.ShowControllerSupportEnd();
			}
		}

		/// <summary>
		/// The terminate action handed to each scene. Scenes call it every frame once they are done,
		/// so calls while a switch is running are ignored.
		/// </summary>
		private void OnTerminate( string nextSceneName )
		{
			if ( isChangingScene )
			{
				return;
			}
			isChangingScene = true;
			StartCoroutine( ChangeScene( nextSceneName ) );
		}

		private IEnumerator ChangeScene( string nextSceneName )
		{
			// The switch runs after the caller's frame, not inside the scene's own Update.
			yield return null;
			if ( currentSceneName != "" )
			{
				yield return SceneManager.UnloadSceneAsync( currentSceneName );
			}
			SceneManager.LoadScene( nextSceneName, LoadSceneMode.Additive );
			Scene scene = SceneManager.GetSceneByName( nextSceneName );
			currentSceneName = nextSceneName;
			currentScene = null;
			foreach ( GameObject root in scene.GetRootGameObjects() )
			{
				currentScene = root.GetComponent<SceneInterface>();
				if ( currentScene )
				{
					currentScene.Initialize( OnTerminate );
					break;
				}
			}
			isChangingScene = false;
		}
	}
}
