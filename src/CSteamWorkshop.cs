using System;
using System.Collections;
using System.Collections.Generic;
using Steamworks;
using UnityEngine;

/// <summary>
/// Steam Workshop (UGC) wrapper for the stage editor's workshop tabs. Each request is started by one
/// call and polled through its Is/Get call; every request ends, on success or failure, so the tabs'
/// polling loops (some without a time-out) always leave. Results arrive when SteamManager runs the
/// callbacks. Only one request of each kind runs at a time: a new one replaces the previous one.
/// </summary>
public class CSteamWorkshop : Singleton<CSteamWorkshop>
{
    /// <summary>
    /// Size of the buffer for an installed item's folder path.
    /// </summary>
    private const uint FOLDER_PATH_SIZE = 1024;

    //クエリ完了時に呼ばれる
    private CallResult<SteamUGCQueryCompleted_t> m_SteamUGCQueryCompleted;
    //アイテム詳細の取得完了時に呼ばれる
    private CallResult<SteamUGCRequestUGCDetailsResult_t> m_SteamUGCRequestUGCDetailsResult;
    //投票完了時に呼ばれる
    private CallResult<SetUserItemVoteResult_t> m_SetUserItemVoteResult;
    //アイテムのダウンロード完了時に呼ばれる
    private Callback<DownloadItemResult_t> m_DownloadItemResult;
    //ユーザー情報の取得完了時に呼ばれる
    private Callback<PersonaStateChange_t> m_PersonaStateChange;

    /// <summary>
    /// The last query; kept until the next query (or destruction) so its results can be read by index.
    /// </summary>
    private UGCQueryHandle_t queryHandle = UGCQueryHandle_t.Invalid;
    private bool isGetQueryUGCResult = false;
    private uint queryUGCResultNum = 0;

    /// <summary>
    /// The details of the last GetUGCDetails request; on failure only the id and the result are set.
    /// </summary>
    private SteamUGCDetails_t ugcDetails;
    private bool isGetUGCDetails = false;

    private CSteamID userInformationId;
    private bool isGetUserInformation = false;

    private PublishedFileId_t downloadFileId = PublishedFileId_t.Invalid;
    private bool isDownloadItem = false;

    /// <summary>
    /// Called once when the vote request ends, whatever its result.
    /// </summary>
    private Action voteCallback;

    void Awake()
    {
        m_SteamUGCQueryCompleted = CallResult<SteamUGCQueryCompleted_t>.Create(OnSteamUGCQueryCompleted);
        m_SteamUGCRequestUGCDetailsResult = CallResult<SteamUGCRequestUGCDetailsResult_t>.Create(OnSteamUGCRequestUGCDetailsResult);
        m_SetUserItemVoteResult = CallResult<SetUserItemVoteResult_t>.Create(OnSetUserItemVoteResult);
        m_DownloadItemResult = Callback<DownloadItemResult_t>.Create(OnDownloadItemResult);
        m_PersonaStateChange = Callback<PersonaStateChange_t>.Create(OnPersonaStateChange);
    }

    void OnDestroy()
    {
        m_SteamUGCQueryCompleted.Dispose();
        m_SteamUGCRequestUGCDetailsResult.Dispose();
        m_SetUserItemVoteResult.Dispose();
        m_DownloadItemResult.Dispose();
        m_PersonaStateChange.Dispose();
        ReleaseQuery();
    }

    #region Subscribed items
    /// <summary>
    /// The ids of the subscribed items; an empty list (never null) when there are none or Steam is not initialized.
    /// </summary>
    public List<PublishedFileId_t> GetListOfSubscribedItemsFileIds()
    {
        List<PublishedFileId_t> fileIds = new List<PublishedFileId_t>();
        if (!SteamManager.Initialized)
        {
            Debug.LogWarning("Steamの初期化失敗");
            return fileIds;
        }

        PublishedFileId_t[] ids = new PublishedFileId_t[SteamUGC.GetNumSubscribedItems()];
        uint num = SteamUGC.GetSubscribedItems(ids, (uint)ids.Length);
        for (uint i = 0; i < num; i++)
        {
            fileIds.Add(ids[i]);
        }
        return fileIds;
    }

    /// <summary>
    /// The install folder of an item; "" when the item is not installed.
    /// </summary>
    public string GetListOfSubscribedItemsPath(PublishedFileId_t fileId)
    {
        ulong sizeOnDisk;
        string folder;
        uint timeStamp;
        if (!SteamManager.Initialized || !SteamUGC.GetItemInstallInfo(fileId, out sizeOnDisk, out folder, FOLDER_PATH_SIZE, out timeStamp))
        {
            return "";
        }
        return folder;
    }
    #endregion

    #region Item details
    /// <summary>
    /// Requests one item's details; GetSteamUGCDetailsData(ref) returns true once the request has ended.
    /// </summary>
    public void GetUGCDetails(PublishedFileId_t fileId)
    {
        isGetUGCDetails = false;
        SteamAPICall_t call = SteamManager.Initialized ? SteamUGC.RequestUGCDetails(fileId, 0) : SteamAPICall_t.Invalid;
        if (call == SteamAPICall_t.Invalid)
        {
            m_SteamUGCRequestUGCDetailsResult.Cancel();
            SetUGCDetailsFailure(fileId, EResult.k_EResultFail);
            return;
        }
        ugcDetails = new SteamUGCDetails_t();
        ugcDetails.m_nPublishedFileId = fileId;
        m_SteamUGCRequestUGCDetailsResult.Set(call);
    }

    private void OnSteamUGCRequestUGCDetailsResult(SteamUGCRequestUGCDetailsResult_t result, bool failure)
    {
        if (failure)
        {
            SetUGCDetailsFailure(ugcDetails.m_nPublishedFileId, EResult.k_EResultFail);
            return;
        }
        if (result.m_details.m_eResult != EResult.k_EResultOK)
        {
            Debug.LogWarning(string.Format("アイテム詳細の取得失敗 : {0} ({1})", result.m_details.m_nPublishedFileId, result.m_details.m_eResult));
        }
        ugcDetails = result.m_details;
        isGetUGCDetails = true;
    }

    private void SetUGCDetailsFailure(PublishedFileId_t fileId, EResult eResult)
    {
        Debug.LogWarning(string.Format("アイテム詳細の取得失敗 : {0} ({1})", fileId, eResult));
        ugcDetails = new SteamUGCDetails_t();
        ugcDetails.m_nPublishedFileId = fileId;
        ugcDetails.m_eResult = eResult;
        isGetUGCDetails = true;
    }

    /// <summary>
    /// False while the GetUGCDetails request runs; then true, with details filled (on failure only
    /// the id and m_eResult are set).
    /// </summary>
    public bool GetSteamUGCDetailsData(ref SteamUGCDetails_t details)
    {
        if (!isGetUGCDetails)
        {
            return false;
        }
        details = ugcDetails;
        return true;
    }
    #endregion

    #region Query
    /// <summary>
    /// Starts a query of this game's items (first page); IsGetQueryUGCResult turns true when it has
    /// ended, and GetQueryUGCResultNum is then 0 on failure.
    /// </summary>
    public void CreateUGCQuery(EUGCQuery queryType)
    {
        ReleaseQuery();
        m_SteamUGCQueryCompleted.Cancel();
        isGetQueryUGCResult = false;
        queryUGCResultNum = 0;
        if (!SteamManager.Initialized)
        {
            Debug.LogWarning("Steamの初期化失敗");
            isGetQueryUGCResult = true;
            return;
        }

        AppId_t appId = SteamUtils.GetAppID();
        queryHandle = SteamUGC.CreateQueryAllUGCRequest(queryType, EUGCMatchingUGCType.k_EUGCMatchingUGCType_Items_ReadyToUse, appId, appId, 1);
        SteamAPICall_t call = queryHandle == UGCQueryHandle_t.Invalid ? SteamAPICall_t.Invalid : SteamUGC.SendQueryUGCRequest(queryHandle);
        if (call == SteamAPICall_t.Invalid)
        {
            Debug.LogWarning("クエリの送信失敗");
            ReleaseQuery();
            isGetQueryUGCResult = true;
            return;
        }
        m_SteamUGCQueryCompleted.Set(call);
    }

    private void OnSteamUGCQueryCompleted(SteamUGCQueryCompleted_t result, bool failure)
    {
        if (failure || result.m_eResult != EResult.k_EResultOK)
        {
            Debug.LogWarning(string.Format("クエリの取得失敗 : {0}", failure ? "IO failure" : result.m_eResult.ToString()));
            queryUGCResultNum = 0;
        }
        else
        {
            queryUGCResultNum = result.m_unNumResultsReturned;
        }
        isGetQueryUGCResult = true;
    }

    private void ReleaseQuery()
    {
        if (queryHandle != UGCQueryHandle_t.Invalid)
        {
            SteamUGC.ReleaseQueryUGCRequest(queryHandle);
            queryHandle = UGCQueryHandle_t.Invalid;
        }
    }

    public bool IsGetQueryUGCResult()
    {
        return isGetQueryUGCResult;
    }

    public uint GetQueryUGCResultNum()
    {
        return queryUGCResultNum;
    }

    /// <summary>
    /// The details of result index of the last query; false (details unchanged) when there is none.
    /// </summary>
    public bool GetSteamUGCDetailsData(uint index, ref SteamUGCDetails_t details)
    {
        SteamUGCDetails_t result;
        if (!isGetQueryUGCResult || index >= queryUGCResultNum || !SteamUGC.GetQueryUGCResult(queryHandle, index, out result))
        {
            return false;
        }
        details = result;
        return true;
    }
    #endregion

    #region User information
    /// <summary>
    /// True when the user's name is being fetched (poll IsGetUserInformation); false when it is
    /// already known or cannot be fetched.
    /// </summary>
    public bool GetUserInformation(CSteamID steamId, bool requireNameOnly)
    {
        userInformationId = steamId;
        isGetUserInformation = !SteamManager.Initialized || !SteamFriends.RequestUserInformation(steamId, requireNameOnly);
        return !isGetUserInformation;
    }

    private void OnPersonaStateChange(PersonaStateChange_t result)
    {
        if (result.m_ulSteamID == userInformationId.m_SteamID)
        {
            isGetUserInformation = true;
        }
    }

    public bool IsGetUserInformation()
    {
        return isGetUserInformation;
    }
    #endregion

    #region Download
    /// <summary>
    /// Downloads (installs) an item; IsDownloadItem turns true when it has ended, on failure too.
    /// </summary>
    public void DownloadItem(PublishedFileId_t fileId)
    {
        downloadFileId = fileId;
        isDownloadItem = false;
        if (!SteamManager.Initialized || !SteamUGC.DownloadItem(fileId, true))
        {
            Debug.LogWarning(string.Format("アイテムのダウンロード失敗 : {0}", fileId));
            isDownloadItem = true;
        }
    }

    private void OnDownloadItemResult(DownloadItemResult_t result)
    {
        if (result.m_nPublishedFileId != downloadFileId)
        {
            return;
        }
        if (result.m_eResult != EResult.k_EResultOK)
        {
            Debug.LogWarning(string.Format("アイテムのダウンロード失敗 : {0} ({1})", result.m_nPublishedFileId, result.m_eResult));
        }
        isDownloadItem = true;
    }

    public bool IsDownloadItem()
    {
        return isDownloadItem;
    }
    #endregion

    #region Vote
    /// <summary>
    /// Votes an item up or down; callback is called once when the vote has ended, on failure too
    /// (never before this call returns).
    /// </summary>
    public void VoteContent(PublishedFileId_t fileId, bool voteUp, Action callback)
    {
        voteCallback = callback;
        SteamAPICall_t call = SteamManager.Initialized ? SteamUGC.SetUserItemVote(fileId, voteUp) : SteamAPICall_t.Invalid;
        if (call == SteamAPICall_t.Invalid)
        {
            Debug.LogWarning(string.Format("投票失敗 : {0}", fileId));
            m_SetUserItemVoteResult.Cancel();
            StartCoroutine(EndVoteNextFrame());
            return;
        }
        m_SetUserItemVoteResult.Set(call);
    }

    private void OnSetUserItemVoteResult(SetUserItemVoteResult_t result, bool failure)
    {
        if (failure || result.m_eResult != EResult.k_EResultOK)
        {
            Debug.LogWarning(string.Format("投票失敗 : {0} ({1})", result.m_nPublishedFileId, failure ? "IO failure" : result.m_eResult.ToString()));
        }
        EndVote();
    }

    private IEnumerator EndVoteNextFrame()
    {
        yield return null;
        EndVote();
    }

    private void EndVote()
    {
        Action callback = voteCallback;
        voteCallback = null;
        if (callback != null)
        {
            callback();
        }
    }
    #endregion
}
