/// <summary>
/// ランキング情報UI
/// </summary>
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace LORNEREX
{
	/// <summary>
	/// Displays one leaderboard row. The kind field only labels the row's role and is returned by
	/// GetKind.
	/// </summary>
	public class RankingInfoUI : MonoBehaviour
	{
		public enum KIND
		{
			MINE = 0,		// 自分の
			TOP1_3,			// 1,2,3
			TOP4_10,		// 4-10位
			TOP11_100,		// 11-100まで
			NO_DATA,		// データが存在しない
			OUTSIDE_RANGE	// ランキング範囲外
		};

		// 種類
		[SerializeField]
		private KIND kind = KIND.NO_DATA;

		[SerializeField]
		private TextMeshProUGUI rankTxt = null;
		[SerializeField]
		private Text nameTxt = null;
		[SerializeField]
		private TextMeshProUGUI scoreTxt = null;

		[SerializeField]
		private Image mineFrameImage = null;

		private int OutofRangeBoder = 200000;

		public KIND GetKind()
		{
			return kind;
		}

		// 初期化
		public void Clear(int num)
		{
			if (rankTxt)
			{
				// A rank of zero or less shows "-". For example, Clear(0) shows "-" and Clear(5)
				// shows "5".
				rankTxt.text = num<=0?"-":num.ToString();
			}

			if (nameTxt)
			{
				nameTxt.text = "----------------";
			}

			if (scoreTxt)
			{
				scoreTxt.text = "ー";
			}

			if (mineFrameImage)
			{
				mineFrameImage.enabled = false;
			}
		}

		// 情報設定
		public void SetInfo(Steamworks.LeaderboardEntry_t data, bool isMine = false, bool _isMyRank = false)
		{
			if (mineFrameImage)
			{
				// The own-row frame follows isMine even when the entry has no rank.
				mineFrameImage.enabled = isMine;
			}

			// A global rank of 0 is treated as no entry. Only the name and score are reset in that
			// case, and the rank text keeps what it had.
			if (data.m_nGlobalRank != 0)
			{

				if (rankTxt)
				{
					rankTxt.text = data.m_nGlobalRank.ToString();
				}

				if (nameTxt)
				{
					// The display name is looked up from the entry's Steam user id through
					// SteamFriends.
					nameTxt.text = Steamworks.SteamFriends.GetFriendPersonaName(data.m_steamIDUser);
				}

				if (scoreTxt)
				{
					// "N0" formats the score as a whole number with group separators. With a
					// comma-grouping culture, 1234567 becomes "1,234,567".
					scoreTxt.text = data.m_nScore.ToString("N0",GlobalData.Instance.GetCulture());
				}
			}
			else
			{
				if (nameTxt)
				{
					nameTxt.text = "----------------";
				}

				if (scoreTxt)
				{
					scoreTxt.text = "ー";
				}
			}
		}
	}
}
