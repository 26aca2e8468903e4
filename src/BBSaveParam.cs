/*
 * Holds saved settings and progress as public fields serialized by Unity's JsonUtility. Init
 * restores defaults. It grows arrays that are shorter than expected with Array.Resize, which keeps
 * existing elements, rebuilds area stats whose area id doesn't match their slot, and recreates the
 * key configs.
 */
using System;
using UnityEngine;

namespace LORNEREX
{
	[Serializable]
	public class BBSaveParam
	{
		public void ResizeArray()
		{
		}

		public void Init()
		{
			this.areaID = 0;
			this.stageNo = 0;
			this.isHardMode = false;
			// These index loops reset existing elements only, so each array keeps its length.
			for (int i = 0; i < this.skillLevels.Length; i++)
			{
				this.skillLevels[i] = 0;
			}
			if (this.areaStats.Length < 17)
			{
				Array.Resize<AreaStats>(ref this.areaStats, 17);
			}
			int num = 1;
			int num2 = 0;
			// Slots 0 to 13 hold areas 0 to 13 for one player, and slots 14 to 16 all hold area 13
			// for 2 to 4 players (j = 15 gives 15 - 13 + 1 = 3). An entry whose area id matches
			// keeps its stats; only a player count of 0 or less is raised to 1.
			for (int j = 0; j < this.areaStats.Length; j++)
			{
				if (j <= 13)
				{
					num = 1;
					num2 = j;
				}
				else
				{
					num = j - 13 + 1;
					num2 = 13;
				}
				if (this.areaStats[j] == null || this.areaStats[j].GetAreaID() != num2)
				{
					this.areaStats[j] = new AreaStats(num2, num);
				}
				else if (this.areaStats[j].playerNum <= 0)
				{
					this.areaStats[j].playerNum = 1;
				}
			}
			this.BGMVol = 1f;
			this.SEVol = 1f;
			this.VOICEVol = 1f;
			this.flowStrength = 2;
			this.displayType = 0;
			this.resolutionType.Width = 1280;
			this.resolutionType.Height = 720;
			this.resolutionType.index = 3;
			for (int k = 0; k < this.selSkillKind.Length; k++)
			{
				this.selSkillKind[k] = SKILL_KIND.NONE;
			}
			for (int l = 0; l < this.ctrlType.Length; l++)
			{
				this.ctrlType[l] = CTRL_TYPE.TYPE_A;
			}
			this.selAreaID = 1;
			this.playerCursor = false;
			for (int m = 0; m < this.isPlayMovie.Length; m++)
			{
				this.isPlayMovie[m] = false;
			}
			if (this.isPlayAlbumContent.Length < 23)
			{
				Array.Resize<bool>(ref this.isPlayAlbumContent, 23);
			}
			if (this.isDispOpenAlbumContent.Length < 23)
			{
				Array.Resize<bool>(ref this.isDispOpenAlbumContent, 23);
			}
			for (int n = 0; n < this.isPlayAlbumContent.Length; n++)
			{
				this.isPlayAlbumContent[n] = false;
			}
			for (int num3 = 0; num3 < this.isDispOpenAlbumContent.Length; num3++)
			{
				this.isDispOpenAlbumContent[num3] = false;
				// Entries 0, 1, 12 and 14 start visible, and all others start hidden.
				if (num3 == 0 || num3 == 1 || num3 == 12 || num3 == 14)
				{
					this.isDispOpenAlbumContent[num3] = true;
				}
			}
			for (int num4 = 0; num4 < this.isCongratulation.Length; num4++)
			{
				this.isCongratulation[num4] = false;
			}
			// The edit-mode status arrays are only grown to 999 and never cleared, so existing
			// statuses survive Init.
			if (this.editImageStatus.Length < 999)
			{
				Array.Resize<StageEditModeManager.CONTENT_STATUS>(ref this.editImageStatus, 999);
			}
			if (this.editBlockStatus.Length < 999)
			{
				Array.Resize<StageEditModeManager.CONTENT_STATUS>(ref this.editBlockStatus, 999);
			}
			if (this.editEnemyStatus.Length < 999)
			{
				Array.Resize<StageEditModeManager.CONTENT_STATUS>(ref this.editEnemyStatus, 999);
			}
			this.isChallengeOpen = false;
			this.rankingOnOff = true;
			this.originalAspect = false;
			this.originalScanline = false;
			this.originalHiScore = 0L;
			// Each of the five slots gets a new config with defaults for the TYPE_KEYBOARD,
			// TYPE_XONE and TYPE_PS4 pad types.
			for (int num5 = 0; num5 < 5; num5++)
			{
				this.keyconfigSettings[num5] = new KeyconfigSetting();
				this.keyconfigSettings[num5].SetKeyConfigDefault(InputManager.PadType.TYPE_KEYBOARD);
				this.keyconfigSettings[num5].SetKeyConfigDefault(InputManager.PadType.TYPE_XONE);
				this.keyconfigSettings[num5].SetKeyConfigDefault(InputManager.PadType.TYPE_PS4);
			}
		}

		[SerializeField]
		public int areaID;

		[SerializeField]
		public bool isHardMode;

		[SerializeField]
		public int stageNo;

		[SerializeField]
		public int[] skillLevels = new int[6];

		/// <summary>
		/// Seventeen slots, matching the layout that Init fills.
		/// </summary>
		[SerializeField]
		public AreaStats[] areaStats = new AreaStats[17];

		[SerializeField]
		public float BGMVol;

		[SerializeField]
		public float SEVol;

		[SerializeField]
		public float VOICEVol;

		[SerializeField]
		public int flowStrength;

		[SerializeField]
		public int selAreaID;

		[SerializeField]
		public SKILL_KIND[] selSkillKind = new SKILL_KIND[4];

		[SerializeField]
		public CTRL_TYPE[] ctrlType = new CTRL_TYPE[4];

		[SerializeField]
		public bool playerCursor;

		[SerializeField]
		public bool[] isPlayMovie = new bool[3];

		[SerializeField]
		public bool[] isPlayAlbumContent = new bool[23];

		[SerializeField]
		public bool[] isDispOpenAlbumContent = new bool[23];

		[SerializeField]
		public bool[] isCongratulation = new bool[2];

		[SerializeField]
		public bool isChallengeOpen;

		/// <summary>
		/// True even before Init runs.
		/// </summary>
		[SerializeField]
		public bool rankingOnOff = true;

		[SerializeField]
		public bool originalAspect;

		[SerializeField]
		public bool originalScanline;

		[SerializeField]
		public long originalHiScore;

		/// <summary>
		/// Init leaves this array, keyboardMultiOnOff and isDispEditManual unchanged.
		/// </summary>
		[SerializeField]
		public bool[] trophyFlag = new bool[6];

		[SerializeField]
		public bool keyboardMultiOnOff;

		[SerializeField]
		public int displayType;

		[SerializeField]
		public ResolutionType resolutionType;

		[SerializeField]
		public KeyconfigSetting[] keyconfigSettings = new KeyconfigSetting[5];

		[SerializeField]
		public bool isDispEditManual;

		[SerializeField]
		public StageEditModeManager.CONTENT_STATUS[] editImageStatus = new StageEditModeManager.CONTENT_STATUS[999];

		[SerializeField]
		public StageEditModeManager.CONTENT_STATUS[] editBlockStatus = new StageEditModeManager.CONTENT_STATUS[999];

		[SerializeField]
		public StageEditModeManager.CONTENT_STATUS[] editEnemyStatus = new StageEditModeManager.CONTENT_STATUS[999];
	}
}
