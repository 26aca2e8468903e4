using Steamworks;
using UnityEngine;

/// <summary>
/// リーダーボード検索のサンプル
/// </summary>
class CSteamLeaderboards : MonoBehaviour
{
    //検索結果のコールバックを保持
    private CallResult<LeaderboardFindResult_t> m_findResult;

    void Start()
    {
        //SteamManagerの初期化完了後にリーダーボードの検索開始
        if (SteamManager.Initialized)
        {
            Debug.Log(string.Format("Steamの初期化成功, AppID : {0}", SteamUtils.GetAppID()));

            // The search starts only after Steam reports it is initialized, because the stats
            // calls need a running client.
            FindLeaderboard();
        }
        else
        {
            Debug.LogWarning("Steamの初期化失敗");
        }
    }

    //リーダーボードを検索
    void FindLeaderboard()
    {
        Debug.Log("リーダーボードの検索開始");

        //リーダーボードが見つかったら呼ばれる
        m_findResult = CallResult<LeaderboardFindResult_t>.Create();
        m_findResult.Set
            (
                SteamUserStats.FindLeaderboard("RankingSample"),
                OnFindLeaderboard
            );
    }

    //リーダーボードが見つかった
    void OnFindLeaderboard(LeaderboardFindResult_t result, bool failure)
    {
        //リーダーボードが見つからなかった場合
        if (failure || result.m_bLeaderboardFound == 0)
        {
            // Both a failed call and a "not found" reply end here, so the handle is used only
            // after this check.
            Debug.LogWarning("リーダーボードが見つかりませんでした");
            return;
        }

        //リーダーボードのトークン
        var hLeaderboard = result.m_hSteamLeaderboard;

        //リーダーボード情報
        Debug.Log("リーダーボードの名前 : " + SteamUserStats.GetLeaderboardName(hLeaderboard));
        // Count, sort method and display type are read from the handle returned in the result.
        Debug.Log(string.Format("リーダーボードに登録されている数 : {0}", SteamUserStats.GetLeaderboardEntryCount(hLeaderboard)));
        Debug.Log(string.Format("リーダーボードの並べ替え方法 : {0}", SteamUserStats.GetLeaderboardSortMethod(hLeaderboard)));
        Debug.Log(string.Format("リーダーボードの表示タイプ : {0}", SteamUserStats.GetLeaderboardDisplayType(hLeaderboard)));
    }
}
