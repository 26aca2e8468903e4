/*
 * Creates and owns the in-game UI panels. Init loads each panel prefab from the share_ui bundle,
 * instantiates it and hands it this object's transform as its parent, and the getters expose the
 * resulting components. Hide closes or deactivates whichever panels exist. A panel whose asset or
 * component is missing stays null, so Hide and callers of the getters must allow for null.
 */
using UnityEngine;
using DG.Tweening;

namespace LORNEREX
{
	public class GameUIManager : Singleton<GameUIManager>
	{
		WorldUIManager	worldUI;
		StageUIManager	stageUI;
		ElmemexGameUI		elmemexGameUI;
		ElmemexPauseUI	elmemexPauseUI;
		ChallengeTitleUI	challengeTitleUI;
		ChallengeResultUI	challengeResultUI;

		# region 
		UICamera		_uiCamera;
		#endregion

		/// <summary>
		/// Each panel is null-checked because Init leaves a field null when its prefab is not
		/// found.
		/// </summary>
		public void Hide()
		{
			if( worldUI ){
				worldUI.SetMode( WorldUIManager.UI_MODE.HIDE );
			}
			if( stageUI ){
				stageUI.CloseAllUI();
			}
			if( elmemexGameUI ){
				elmemexGameUI.Close();
			}
			if( elmemexPauseUI ){
				elmemexPauseUI.Close();
			}
			if( challengeTitleUI ){
				challengeTitleUI.Activate( false );
			}
			if( challengeResultUI ){
				challengeResultUI.Activate( false );
			}
		}

		/// <summary>
		/// Must run before the getters or UICamera return anything; calling it again instantiates a
		/// second set of panels and overwrites the fields.
		/// </summary>
		public void Init()
		{
			string bundle = "share_ui";
			string path   = "Prefabs_Win";
			GameObject obj;

			{
				obj = ResourceManager.Instance.FindAsset<GameObject>( bundle, path+"/ChallengeTitleUI.prefab" );
				// The two challenge panels start deactivated; the other panels are left in
				// whatever state their own Init gives them.
				if( obj )	challengeTitleUI = GameObject.Instantiate( obj ).GetComponent<ChallengeTitleUI>();
				if( challengeTitleUI ){
					challengeTitleUI.Init( transform ); 
					challengeTitleUI.Activate( false );
				}
			}
			{
				obj = ResourceManager.Instance.FindAsset<GameObject>( bundle, path+"/ChallengeResultUI.prefab" );
				if( obj )	challengeResultUI = GameObject.Instantiate( obj ).GetComponent<ChallengeResultUI>();
				if( challengeResultUI ){
					challengeResultUI.Init( transform ); 
					challengeResultUI.Activate( false );
				}
			}
			{
				obj = ResourceManager.Instance.FindAsset<GameObject>( bundle, path+"/WorldUI.prefab" );
				if( obj )	worldUI = GameObject.Instantiate( obj ).GetComponent<WorldUIManager>();
				if( worldUI )		worldUI.Init( transform );
			}
			{
				obj = ResourceManager.Instance.FindAsset<GameObject>( bundle, path+"/StageUI.prefab" );
				if( obj )	stageUI = GameObject.Instantiate( obj ).GetComponent<StageUIManager>();
				if( stageUI )		stageUI.Init( transform );
			}		
			{
				obj = ResourceManager.Instance.FindAsset<GameObject>( bundle, path+"/ElmemexGameUI.prefab" );
				if( obj ) 	elmemexGameUI = GameObject.Instantiate( obj ).GetComponent<ElmemexGameUI>();
				if( elmemexGameUI )	elmemexGameUI.Init( transform );
			}
			{
				obj = ResourceManager.Instance.FindAsset<GameObject>( bundle, path+"/ElmemexPauseUI.prefab" );
				if( obj ) 	elmemexPauseUI = GameObject.Instantiate( obj ).GetComponent<ElmemexPauseUI>();
				if( elmemexPauseUI )	elmemexPauseUI.Init( transform );
			}
			// Searched after the panels are instantiated, so it can find a camera inside one of
			// the new children as well as one already under this object.
			_uiCamera = gameObject.GetComponentInChildren<UICamera>();
		}

		public ElmemexGameUI GetElmemexGameUI(){ return elmemexGameUI; }
		public ElmemexPauseUI GetElmemexPauseUI(){ return elmemexPauseUI; }
		public ChallengeTitleUI GetChallengeTitleUI(){ return challengeTitleUI; }
		public ChallengeResultUI GetChallengeResultUI(){ return challengeResultUI; }


		#region UICamera
		public UICamera UICamera()
		{
			return _uiCamera;
		}
		#endregion
	}
}
