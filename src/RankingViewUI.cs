/*
 * Shows one area's leaderboard across pages, with one page object from infoPages active at a time.
 * When rankings are on in the save data, GetRankingData starts a RankingManager request and sets
 * isGetRanking. Update then polls that flag until the request finishes. On success it fills the
 * player's own row and the top rows. After that, Update handles paging and closing. While
 * isPageEnd is set, the view closes only by pressing right on the last page.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX
{
	public class RankingViewUI : UIPartController
	{
		[SerializeField]
		Image				titleImg;
		[SerializeField]
		Image				singleImg;
		[SerializeField]
		Image				multiImg;

		/// <summary>
		/// SetRankingInfoes writes rows 0–99, so the serialized array needs at least 100 entries.
		/// </summary>
		[SerializeField]
		RankingInfoUI[]		rankingInfoUIs = new RankingInfoUI[100];

		[SerializeField]
		TextMeshProUGUI		pageNowTxt;
		[SerializeField]
		TextMeshProUGUI		pageMaxTxt;
		[SerializeField]
		GameObject[]		infoPages;

		[SerializeField]
		Animation			buttonCursorAnimL;
		[SerializeField]
		Animation			buttonCursorAnimR;

		[SerializeField]
		GameObject			ctrlInfo;

		[SerializeField]
		RankingInfoUI		rankingInfoMine;
		/// <summary>
		/// The player's global rank. 0 means no entry, which turns off the row highlight.
		/// </summary>
		uint				rankMine = 0;

		/// <summary>
		/// Zero-based; the page counter shows pageNo + 1.
		/// </summary>
		int					pageNo;
		int					pageMax;
		bool				isPageEnd;
		bool				isGetRanking = false;

		public void SetPageNo(int no)
		{
			pageNo = no;
			pageNowTxt.SetCharNonAlloc(pageNo + 1, false);
		}

		public void SetPageMax()
		{
			SetPageMax(infoPages.Length);
		}

		/// <summary>
		/// One fewer than infoPages, so AddPage's clamp never reaches the last page.
		/// </summary>
		public void SetPageMaxNotOpenHard()
		{
			SetPageMax(infoPages.Length -1);
		}

		public void SetPageMax(int max)
		{
			pageMax = max;
			pageMaxTxt.SetCharNonAlloc(pageMax, false);
		}
		
		public void SetDispCtrlInfo(bool tf)
		{
			if (ctrlInfo)
			{
				ctrlInfo.SetActive(tf);
			}
		}

		public void SetPageEnd(bool tf)
		{
			isPageEnd = tf;
		}

		/// <summary>
		/// Only area ID 13 shows the single or multi image according to multi; every other area
		/// hides both.
		/// </summary>
		public void SetTitleImage(int areaID, bool multi, Sprite spr)
		{
			titleImg.sprite = spr;
			if (areaID == 13)
			{
				if (singleImg)
				{
					singleImg.enabled = !multi;
				}
				if (multiImg)
				{
					multiImg.enabled = multi;
				}
			}
			else
			{
				if (singleImg)
				{
					singleImg.enabled = false;
				}
				if (multiImg)
				{
					multiImg.enabled = false;
				}
			}
		}

		/// <summary>
		/// Requests category 2 for multi and 1 for single. With rankings off in the save data
		/// nothing is requested, and Update skips polling.
		/// </summary>
		public void GetRankingData(int areaID, bool multi)
		{
			if (GlobalData.Instance.saveData.param.rankingOnOff)
			{
				RankingManager.Instance.GetRankingData(RankingManager.GetCategory(areaID, multi ? 2 : 1));
				isGetRanking = true;
			}
			else
			{
				isGetRanking = false;
			}
		}

		void Awake()
		{
			if (singleImg)
			{
				singleImg.enabled = false;
			}
			if (multiImg)
			{
				multiImg.enabled = false;
			}
			isGetRanking = false;
			Init();
		}

		/// <summary>
		/// Blanks the player's row with -1 and numbers the list rows from 1; e.g. the third row is
		/// cleared as rank 3.
		/// </summary>
		public override void Init()
		{
			pageNo = 0;
			SetInfoTxt();
			rankingInfoMine.Clear(-1);
			int cnt = 1;
			foreach (var e in rankingInfoUIs)
			{
				e.Clear(cnt);
				cnt++;
			}
		}

		bool IsEndPage()
		{
			return pageNo >= pageMax-1;
		}

		/// <summary>
		/// Clamps to the last page. If pageMax is 0 the result is -1, and SetInfoTxt leaves the
		/// pages unchanged.
		/// </summary>
		void AddPage()
		{
			pageNo = pageNo < pageMax-1 ? pageNo + 1 : pageMax-1;
			SetInfoTxt();
			if (buttonCursorAnimR)
			{
				buttonCursorAnimR.Play();
			}
		}

		void SubPage()
		{
			pageNo = pageNo > 0 ? pageNo - 1 : 0;
			SetInfoTxt();
			if (buttonCursorAnimL)
			{
				buttonCursorAnimL.Play();
			}
		}

		void SetInfoTxt()
		{
			if (pageNo < 0 || pageNo >= infoPages.Length) return;
			for (int i = 0; i < infoPages.Length; i++)
			{
				infoPages[i].SetActive(i == pageNo);
			}
			pageNowTxt.SetCharNonAlloc(pageNo + 1, false);
		}

		public override void Init(Transform parent)
		{
			GetComponent<RectTransform>().SetParent(parent, true);
			GetComponent<RectTransform>().offsetMin = Vector2.zero;
			GetComponent<RectTransform>().offsetMax = Vector2.zero;
			GetComponent<RectTransform>().localScale = Vector3.one;
		}

		void SetRankingMine(Steamworks.LeaderboardEntry_t ranking)
		{
			rankMine = 0;
			// A global rank of 0 or below means no entry, so the row is blanked and rankMine stays
			// 0.
			if (ranking.m_nGlobalRank <= 0)
			{
				rankingInfoMine.Clear(-1);
				return;
			}
			rankMine = (uint)ranking.m_nGlobalRank;
			rankingInfoMine.SetInfo(ranking, false, true);
		}

		void SetRankingInfoes(Steamworks.LeaderboardEntry_t[] ranking)
		{
			// A null or empty result clears every row with its 1-based rank number.
			if (ranking == null || ranking.Length == 0)
			{
				uint tmp = 1;
				foreach (var e in rankingInfoUIs)
				{
					e.Clear((int)tmp);
					tmp++;
				}
				return;
			}

			// The row is highlighted only when rankMine is above 0, that is, when the player has an
			// entry.
			for (int i = 0; i < 100; i++)
			{
				if (i < ranking.Length)
				{
					if (rankMine > 0 && rankMine == ranking[i].m_nGlobalRank)
					{
						rankingInfoUIs[i].SetInfo(ranking[i], true, false);
					}
					else
					{
						rankingInfoUIs[i].SetInfo(ranking[i], false, false);
					}
				}
				else
				{
					rankingInfoUIs[i].Clear(i+1);
				}
			}
		}

		void Update()
		{
			AnimatorStateUpdate();

			// Polls once per request. On a failed result the rows keep their previous contents,
			// and the flag is cleared either way.
			if (isGetRanking)
			{
				if(!RankingManager.Instance.IsFinished())
				{
					return;
				}

				if(RankingManager.Instance.GetResult() == RankingManager.Result.Succeeded)
				{
					var ranking = RankingManager.Instance.GetRankingDataOwn();
					SetRankingMine(ranking);
					var rankings = RankingManager.Instance.GetRankingDataTop();
					SetRankingInfoes(rankings);
				}

				isGetRanking = false;
			}

			if (!SettingUIManager.Instance.IsHide(SettingUIManager.UI_KIND.BUTTON_SETTING_MENU)) return;
			if (!IsIdle()) return;

			// While isPageEnd is set, Enter and cancel are ignored.
			if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.ENTER, InputManager.PadID.PAD_1))
			{
				if (!isPageEnd)
				{
					AudioManager.Instance.PlaySE(UI_SE.DECIDE);
					Close();
				}
			}
			else if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.CANCEL, InputManager.PadID.PAD_1))
			{
				if (!isPageEnd)
				{
					AudioManager.Instance.PlaySE(UI_SE.RETURN);
					Close();
				}
			}
			else if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.RIGHT, InputManager.PadID.PAD_1))
			{
				if (IsEndPage() && isPageEnd)
				{
					AudioManager.Instance.PlaySE(UI_SE.RETURN);
					Close();
				}
				else
				{
					AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
					AddPage();
				}
			}
			else if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.LEFT, InputManager.PadID.PAD_1))
			{
				AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
				SubPage();
			}
		}
	}
}
