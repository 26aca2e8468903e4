/*
 * Shows one of two logo prefabs, picked by the language value. Once the logo is idle, any pad 1
 * key or two seconds of idle time closes it. After it hides, the scene moves to the title scene.
 */
using UnityEngine;

namespace LORNEREX
{
	public class SceneLogo : SceneInterface
	{
		private bool _ready = false;

		[SerializeField]
		private GameObject	logoPrefab = null;
		[SerializeField]
		private GameObject  logoPrefabJPN = null;
		private UIPartController  logo = null;

		private const float dispWait = 2.0f;
		private float dispTimer = 0.0f;

		void Start ()
		{
			dispTimer = dispWait;

			// A language value of 0 picks logoPrefabJPN, and any other value picks logoPrefab. If
			// the chosen prefab is unset, _ready stays false and Update never advances.
			if ( ( int )GlobalData.Instance.GetLanguage() == 0 )
			{
				if ( logoPrefabJPN )
				{
					// タイトル生成
					GameObject obj = GameObject.Instantiate( logoPrefabJPN, this.transform );
					if ( obj )
					{
						logo = obj.GetComponent<UIPartController>();
						if ( logo )
						{
							logo.Open();
						}
						// _ready is set even when the instance has no UIPartController. Update
						// then goes to the title scene at once because logo is null.
						_ready = true;
					}
				}
			}
			else
			if ( logoPrefab )
			{
				// タイトル生成
				GameObject obj = GameObject.Instantiate( logoPrefab, this.transform );
				if ( obj )
				{
					logo = obj.GetComponent<UIPartController>();
					if ( logo )
					{
						logo.Open();
					}
					_ready = true;
				}
			}
		}

		void Update ()
		{
			if ( ! _ready )
			{
				return;
			}

			if ( logo == null )
			{
				Terminate( SceneName.SceneID.SceneTitle );
				return;
			}

			if ( logo.IsHide() )
			{
				logo.gameObject.SetActive( false );
				Terminate( SceneName.SceneID.SceneTitle );
				return;
			}

			if( logo.IsIdle() )
			{
				// The timer only runs while the logo is idle. Time spent opening does not count
				// toward the 2.0 s.
				dispTimer -= Time.deltaTime;
				if( InputManager.Instance.IsNpadTriggerKey( InputManager.KeyID.ANY, InputManager.PadID.PAD_1 ) ||
					dispTimer <= 0.0f )
				{
					logo.Close();
				}
			}
		}
	}
}
