/*
 * Plays sound effects, character voices and background music through CRI ADX from one singleton
 * component. Initialize must finish as a coroutine before any other call: it registers the ACF,
 * loads the se, voice and bgm cue sheets, and only then adds the four CriAtomSource components
 * that every play, stop and pause method uses. Each play method first checks that the cue exists
 * in its source's sheet. If it doesn't, the method returns a playback with id uint.MaxValue, which
 * StopSE and StopVoice ignore. BGM remembers its current cue name for IsPlayingBGM.
 */
using System.Collections;
using UnityEngine;

namespace LORNEREX
{
	public class AudioManager : MonoBehaviour
	{
		public static AudioManager Instance
		{
			get
			{
				return AudioManager._instance;
			}
		}

		/// <summary>
		/// The first instance to wake becomes Instance, and any later copy destroys its own
		/// GameObject.
		/// </summary>
		private void Awake()
		{
			if (AudioManager._instance)
			{
				Object.Destroy(base.gameObject);
				return;
			}
			AudioManager._instance = this;
		}

		public IEnumerator Initialize()
		{
			CriAtomEx.RegisterAcf(null, CriWare.streamingAssetsPath + "/Audio/bubble_snd.acf");
			// The saved volumes reach the categories now that the ACF holds them.
			GlobalData.Instance.InitSoundVol();
			yield return null;
			// Each sheet is awaited before the next one starts, so they load one at a time; only
			// bgm has a separate AWB stream file.
			this._cueSheetSE = CriAtom.AddCueSheetAsync("se", CriWare.streamingAssetsPath + "/Audio/se.acb", null, null, false);
			while (this._cueSheetSE.IsLoading)
			{
				yield return null;
			}
			this._cueSheetVoice = CriAtom.AddCueSheetAsync("voice", CriWare.streamingAssetsPath + "/Audio/voice.acb", null, null, false);
			while (this._cueSheetVoice.IsLoading)
			{
				yield return null;
			}
			this._cueSheetBGM = CriAtom.AddCueSheetAsync("bgm", CriWare.streamingAssetsPath + "/Audio/bgm.acb", CriWare.streamingAssetsPath + "/Audio/bgm.awb", null, false);
			while (this._cueSheetBGM.IsLoading)
			{
				yield return null;
			}
			// Two sources share the se sheet: one for PlaySysSE (UI sounds) and one for the other
			// PlaySE calls, so the two kinds can be stopped or paused separately.
			this._criAtomSourceSystemSE = base.gameObject.AddComponent<CriAtomSource>();
			this._criAtomSourceSystemSE.cueSheet = "se";
			this._criAtomSourceSystemSE.use3dPositioning = false;
			this._criAtomSourceSE = base.gameObject.AddComponent<CriAtomSource>();
			this._criAtomSourceSE.cueSheet = "se";
			this._criAtomSourceSE.use3dPositioning = false;
			this._criAtomSourceVoice = base.gameObject.AddComponent<CriAtomSource>();
			this._criAtomSourceVoice.cueSheet = "voice";
			this._criAtomSourceVoice.use3dPositioning = false;
			this._criAtomSourceBGM = base.gameObject.AddComponent<CriAtomSource>();
			this._criAtomSourceBGM.cueSheet = "bgm";
			this._criAtomSourceBGM.use3dPositioning = false;
			// The fader lets StopBGM fade the old cue out, and these times match the 100 that
			// StopBGM() passes.
			this._criAtomSourceBGM.player.AttachFader();
			this._criAtomSourceBGM.player.SetFadeInTime(0);
			this._criAtomSourceBGM.player.SetFadeOutTime(100);
			this._criAtomSourceBGM.player.SetFadeInStartOffset(100);
			yield break;
		}

		public bool IsExistsSE(string cueName)
		{
			// Returns false when the source has no sheet name or the sheet isn't loaded.
			CriAtomExAcb criAtomExAcb = null;
			if (!string.IsNullOrEmpty(this._criAtomSourceSE.cueSheet))
			{
				criAtomExAcb = CriAtom.GetAcb(this._criAtomSourceSE.cueSheet);
			}
			return !(criAtomExAcb == null) && criAtomExAcb.Exists(cueName);
		}

		public void PlaySE(UI_SE kind)
		{
			this.PlaySysSE(kind.GetDescription());
		}

		public CriAtomExPlayback PlaySysSE(string cueName)
		{
			if (!this.IsExistsSE(cueName))
			{
				return this.invalidPlayback;
			}
			// The source keeps its last pan angle, so each unpositioned play resets it to centre.
			this._criAtomSourceSystemSE.pan3dAngle = 0f;
			return this._criAtomSourceSystemSE.Play(cueName);
		}

		public CriAtomExPlayback PlaySE(string cueName)
		{
			if (!this.IsExistsSE(cueName))
			{
				return this.invalidPlayback;
			}
			this._criAtomSourceSE.pan3dAngle = 0f;
			return this._criAtomSourceSE.Play(cueName);
		}

		public CriAtomExPlayback PlaySE(string cueName, float posX)
		{
			if (!this.IsExistsSE(cueName))
			{
				return this.invalidPlayback;
			}
			this._criAtomSourceSE.pan3dAngle = this.GetPanAngle(WorldManager.Instance.GetGameCameraPosition().x, posX, WorldManager.Instance.GetGameCameraWidth());
			return this._criAtomSourceSE.Play(cueName);
		}

		public void StopSE(CriAtomExPlayback playback)
		{
			// Ids 0 and uint.MaxValue mean there is nothing to stop; uint.MaxValue is what the
			// play methods return for a missing cue.
			if (playback.id == 0U || playback.id == uint.MaxValue)
			{
				return;
			}
			playback.Stop(false);
		}

		public bool IsExistsVoice(string cueName)
		{
			CriAtomExAcb criAtomExAcb = null;
			if (!string.IsNullOrEmpty(this._criAtomSourceVoice.cueSheet))
			{
				criAtomExAcb = CriAtom.GetAcb(this._criAtomSourceVoice.cueSheet);
			}
			return !(criAtomExAcb == null) && criAtomExAcb.Exists(cueName);
		}

		private string VoiceIDtoString(VOICE_ID kind, PLAYER_CTRL pl)
		{
			// IDs numbered 100 or more name a cue directly. Lower ones get a per-player prefix, so
			// for PL_3 the cue is "VOICE03" plus the description, and PL_1 or any other value gets
			// "VOICE01".
			if ((int)kind >= 100)
			{
				return kind.GetDescription();
			}
			if (pl == PLAYER_CTRL.PL_2)
			{
				return "VOICE02" + kind.GetDescription();
			}
			if (pl == PLAYER_CTRL.PL_3)
			{
				return "VOICE03" + kind.GetDescription();
			}
			if (pl == PLAYER_CTRL.PL_4)
			{
				return "VOICE04" + kind.GetDescription();
			}
			return "VOICE01" + kind.GetDescription();
		}

		public void PlayVoice(VOICE_ID kind, PLAYER_CTRL pl = PLAYER_CTRL.PL_1)
		{
			this.PlayVoice(this.VoiceIDtoString(kind, pl));
		}

		private CriAtomExPlayback PlayVoice(string cueName)
		{
			if (!this.IsExistsVoice(cueName))
			{
				return this.invalidPlayback;
			}
			this._criAtomSourceVoice.pan3dAngle = 0f;
			return this._criAtomSourceVoice.Play(cueName);
		}

		public void PlayVoice(VOICE_ID kind, float posX, PLAYER_CTRL pl = PLAYER_CTRL.PL_1)
		{
			this.PlayVoice(this.VoiceIDtoString(kind, pl), posX);
		}

		private CriAtomExPlayback PlayVoice(string cueName, float posX)
		{
			if (!this.IsExistsVoice(cueName))
			{
				return this.invalidPlayback;
			}
			this._criAtomSourceVoice.pan3dAngle = this.GetPanAngle(WorldManager.Instance.GetGameCameraPosition().x, posX, WorldManager.Instance.GetGameCameraWidth());
			return this._criAtomSourceVoice.Play(cueName);
		}

		public void StopVoice(CriAtomExPlayback playback)
		{
			this.StopSE(playback);
		}

		public void StopAllSEAndVoice()
		{
			this._criAtomSourceSystemSE.Stop();
			this._criAtomSourceSE.Stop();
			this._criAtomSourceVoice.Stop();
		}

		/// <summary>
		/// Only the gameplay SE and voice sources are paused; the system SE source and BGM keep
		/// playing.
		/// </summary>
		public void PauseAllSEAndVoice(bool tf)
		{
			this._criAtomSourceSE.Pause(tf);
			this._criAtomSourceVoice.Pause(tf);
		}

		public void PlayBGM(BGM_ID id, bool restart = true)
		{
			this.PlayBGM(id.GetDescription(), restart);
		}

		public void PlayBGM(string cueName, bool restart = true)
		{
			// With restart false, a matching cue that is already playing is left running.
			// Otherwise the current BGM fades out over 100 and the new cue starts.
			if (!restart && this.IsPlayingBGM(cueName))
			{
				return;
			}
			this.StopBGM();
			this._criAtomSourceBGM.Play(cueName);
			this._cueNameBGM = cueName;
		}

		public bool IsPlayingBGM(BGM_ID id)
		{
			return this.IsPlayingBGM(id.GetDescription());
		}

		public bool IsPlayingBGM(string cueName = "")
		{
			// Every "_2" is removed from both names before comparing, so "ABC_2" matches "ABC". An
			// empty cueName matches any cue, but the player must still be Playing.
			string a = cueName.Replace("_2", "");
			string b = this._cueNameBGM.Replace("_2", "");
			return (a == "" || a.Equals(b)) && this._criAtomSourceBGM.player.GetStatus() == CriAtomExPlayer.Status.Playing;
		}

		public void StopBGM()
		{
			this.StopBGM(100);
		}

		public void StopBGM(int fadeTime)
		{
			this._criAtomSourceBGM.player.SetFadeOutTime(fadeTime);
			this._criAtomSourceBGM.player.SetFadeInStartOffset(fadeTime);
			this._criAtomSourceBGM.Stop();
			this._cueNameBGM = "";
		}

		public bool IsStopBGM()
		{
			return this._criAtomSourceBGM.status == CriAtomSource.Status.Stop;
		}

		public float GetVolBGM()
		{
			return CriAtom.GetCategoryVolume("bgm");
		}

		public float GetVolSE()
		{
			return CriAtom.GetCategoryVolume("se");
		}

		public float GetVolVOICE()
		{
			return CriAtom.GetCategoryVolume("voice");
		}

		public void SetVolBGM(float vol)
		{
			// The stored setting is scaled by 0.6, so 0.5 becomes 0.3; the Get methods read the
			// category directly and don't undo this factor.
			CriAtom.SetCategoryVolume("bgm", vol * 0.6f);
		}

		public void SetVolSE(float vol)
		{
			CriAtom.SetCategoryVolume("se", vol * 0.6f);
		}

		public void SetVolVOICE(float vol)
		{
			CriAtom.SetCategoryVolume("voice", vol * 0.6f);
		}

		public void SetAisacBGM(string name, float to)
		{
			// UpdateAll applies the new AISAC value to sound that is already playing.
			this._criAtomSourceBGM.SetAisacControl(name, to);
			if (this._criAtomSourceBGM.player != null)
			{
				this._criAtomSourceBGM.player.UpdateAll();
			}
		}

		/// <summary>
		/// Clamps the offset from the camera centre to half the width, divides by that half, and
		/// scales by 12 to give -12 to 12. For example, with width 20, centre 0 and posX 5, the
		/// result is 0.5 × 12 = 6; posX 30 clamps to 1 and gives 12. A width of zero or less gives
		/// centre pan.
		/// </summary>
		private float GetPanAngle(float centerX, float posX, float width = 0f)
		{
			if (width <= 0f)
			{
				return 0f;
			}
			float value = Mathf.Clamp(posX - centerX, -width * 0.5f, width * 0.5f) / (width * 0.5f);
			return Mathf.Clamp(Mathf.Clamp(value, -15f, 15f) * 12f, -12f, 12f);
		}

		public const float VOL_REG = 0.6f;

		private CriAtomSource _criAtomSourceSystemSE;

		private CriAtomSource _criAtomSourceSE;

		private CriAtomSource _criAtomSourceVoice;

		private CriAtomSource _criAtomSourceBGM;

		private CriAtomCueSheet _cueSheetSE;

		private CriAtomCueSheet _cueSheetVoice;

		private CriAtomCueSheet _cueSheetBGM;

		private string _cueNameBGM = "";

		private const int bgmFadeTime = 100;

		private static AudioManager _instance;

		/// <summary>
		/// Returned for missing cues; StopSE treats its id, uint.MaxValue, as nothing to stop.
		/// </summary>
		private CriAtomExPlayback invalidPlayback = new CriAtomExPlayback(uint.MaxValue);

		private const float PanPosMax = 15f;

		private const float PanVolMax = 12f;
	}
}
