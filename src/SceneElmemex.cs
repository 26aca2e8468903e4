/*
 * On Start, instantiates the serialized module prefab under this object, gives it this object's
 * SpriteRenderer when one exists, and enables its input, audio and cheat handling.
 */
using UnityEngine;

namespace LORNEREX
{
	public class SceneElmemex : SceneInterface
	{
		[SerializeField]
		private ElmemexModuleRunner _elmemexModulePrefab;

		private bool _ready = false;

		void Start ()
		{
			if ( _elmemexModulePrefab != null )
			{
				var elmemexModule = GameObject.Instantiate( _elmemexModulePrefab, transform );

				if ( elmemexModule != null )
				{
					var spriteRenderer = GetComponent<SpriteRenderer>();

					if ( spriteRenderer != null )
					{
						elmemexModule.AttachSpriteRenderer( spriteRenderer );
					}

					elmemexModule.EnableInput();
					elmemexModule.EnableAudio();
					elmemexModule.EnableCheat();
				}
			}

			// This is set even when no prefab is assigned, so Update's guard only covers frames
			// before Start.
			_ready = true;
		}

		void Update ()
		{
			if ( ! _ready )
			{
				return;
			}
		}
	}
}
