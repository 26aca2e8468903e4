/*
 * Plays one movie file inside a UI image through a movie controller, tracked by a small state
 * machine layered over the player's own status. SetFilePath prepares a file and moves to INIT, and
 * Play, Pause and Stop move between PLAY, PAUSE and STOP. Update finishes the steps that must wait
 * for the player: it starts playback once preparation ends, and drops STOP to NONE once the player
 * reports Stop. A new file is accepted only while the movie counts as stopped.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX
{
	public class UGUIMovie : MonoBehaviour
	{
		enum STATE
		{
			NONE,
			INIT,
			PLAY,
			STOP,
			PAUSE,
			NUM,
		}


		private string movieFilePath = "Movie/bb_title.usm";

		[SerializeField]
		private CriManaMovieControllerForUI movieCtrl = null;

		[SerializeField]
		private Image movieImage = null;

		private STATE state;


		private bool isPlay;

		//================================================================================
		// 初期化
		//================================================================================
		void Awake()
		{
			// Hidden until Play, so no frame shows before the movie is ready.
			movieImage.enabled = false;
		}

		public void Init(Transform parent)
		{
			// Keeps the world position when reparenting, then zeroes both offsets so the rect
			// matches its anchors in the new parent, and resets the scale.
			transform.SetParent(parent, true);
			GetComponent<RectTransform>().offsetMin = Vector2.zero;
			GetComponent<RectTransform>().offsetMax = Vector2.zero;
			transform.localScale = Vector3.one;
		}

		//--------------------------------
		// ファイルセット
		//--------------------------------
		public bool SetFilePath(MOVIE_KIND kind, bool play)
		{
			switch (kind)
			{
				case MOVIE_KIND.TITLE:
					{
						return SetFilePath("Movie/bb_title.usm", play);
					}
				case MOVIE_KIND.OPENING:
					{
						return SetFilePath("Movie/bb_opening.usm", play);
					}
				case MOVIE_KIND.ENDING:
					{
						return SetFilePath("Movie/bb_ending.usm", play);
					}
				default:
					{
						return false;
					}
			}
		}

		public bool SetFilePath(string filePath, bool play)
		{
			// Refuses a new file while the movie is playing, paused or still preparing; NONE, STOP
			// or an ended player all count as stopped.
			if (!IsPlayStop())
			{
				return false;
			}

			movieImage.enabled = false;

			if (!movieCtrl)
			{
				return false;
			}

			movieFilePath = filePath;

			if (string.IsNullOrEmpty(movieFilePath)
				|| !movieCtrl.player.SetFile(null, movieFilePath))
			{
				return false;
			}

			// Preparation finishes later, and IsPlayReady turns true only once the player reports
			// Ready.
			movieCtrl.player.Prepare();

			// With play true, Update calls Play every frame while in INIT, and Play succeeds on
			// the first frame the player is Ready.
			isPlay = play;
			state = STATE.INIT;

			return true;
		}
		
				
		//--------------------------------
		// 再生
		//--------------------------------
		public bool Play()
		{
			if (!IsPlayReady())
			{
				return false;
			}

			movieImage.enabled = true;

			// Movie audio follows the current BGM volume, read once when playback starts.
			movieCtrl.player.SetVolume(AudioManager.Instance.GetVolBGM());


			movieCtrl.Play();
			
			state = STATE.PLAY;

			return true;
		}

		public bool Pause(bool tf)
		{
			if (IsPlaying()
				|| IsPlayPause())
			{
				movieCtrl.Pause(tf);
				
				if (tf)
				{
					state = STATE.PAUSE;
				}
				else
				{
					state = STATE.PLAY;
				}
			}

			// Returns true only when the movie ended up paused, so a successful Pause(false)
			// returns false.
			return IsPlayPause();
		}

		public bool Stop()
		{
			if (IsPlaying()
				|| IsPlayPause()
				|| IsPlayEnd())
			{
				movieCtrl.Stop();
			}

			// Set even when the controller was not told to stop, so the return value is always
			// true; Update later moves STOP to NONE once the player reports Stop.
			state = STATE.STOP;

			return IsPlayStop();
		}



		//--------------------------------
		// 再生状態判定
		//--------------------------------
		public bool IsPlayReady()
		{
			return (state == STATE.INIT
			        && movieCtrl.player.status == CriMana.Player.Status.Ready);
		}

		public bool IsPlaying()
		{
			return (state == STATE.PLAY
			        && movieCtrl.player.status == CriMana.Player.Status.Playing);
		}

		public bool IsPlayEnd()
		{
			// Reads only the player status and ignores state, so a movie that finished on its own
			// counts as ended.
			return (movieCtrl.player.status == CriMana.Player.Status.PlayEnd
			        || movieCtrl.player.status == CriMana.Player.Status.Stop);
		}

		public bool IsPlayStop()
		{
			return (state == STATE.NONE
			        || state == STATE.STOP
			        || IsPlayEnd());
		}

		public bool IsPlayPause()
		{
			return (state == STATE.PAUSE
			        && !IsPlayEnd());
		}
				
		void Update()
		{
			var status = movieCtrl.player.status;
			
			//状態管理
			switch (state)
			{
				case STATE.INIT:
				{
					if (isPlay)
					{
						Play();
					}

					break;
				}
				case STATE.STOP:
				{
					if (movieCtrl.player.status == CriMana.Player.Status.Stop)
					{
					    //停止
						state = STATE.NONE;
					}

					break;
				}
			}
		}
	}
}
