// The stage editor's Workshop requests through the CSteamWorkshop that Mother makes and the Steam stand-in, polled
// frame by frame the way the workshop tabs poll them.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using LORNEREX;
using Steamworks;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class WorkshopTests
    {
        private static void WriteItem(GameRun run, ulong id, string title, string owner, uint up, uint down, string stage)
        {
            string dir = Path.Combine(run.DataPath, "steam_workshop", id.ToString());
            Directory.CreateDirectory(Path.Combine(dir, "content"));
            File.WriteAllText(Path.Combine(dir, "item.json"), "{\"title\":\"" + title + "\",\"ownerSteamId\":" + (76561198000000000 + id) +
                ",\"ownerName\":\"" + owner + "\",\"votesUp\":" + up + ",\"votesDown\":" + down + ",\"timeCreated\":" + id + "}");
            File.WriteAllText(Path.Combine(dir, "content", StageEditModeManager.StageDataFileName), stage);
        }

        [Fact]
        public void VoteQueryListsByVotesDownloadsTheStageAndAVoteChangesTheVotes()
        {
            using (var run = new GameRun())
            {
                WriteItem(run, 100, "Low Stage", "Alice", 1, 3, "{\"stage\":100}");
                WriteItem(run, 200, "Top Stage", "Bob", 5, 0, "{\"stage\":200}");
                run.Boot();
                CSteamWorkshop ws = CSteamWorkshop.Instance;  // the manager Mother makes, as the tabs find it

                ws.CreateUGCQuery(EUGCQuery.k_EUGCQuery_RankedByVote);
                run.StepUntil(ws.IsGetQueryUGCResult);
                var rows = new List<string>();
                for (uint i = 0; i < ws.GetQueryUGCResultNum(); i++)
                {
                    var d = new SteamUGCDetails_t();
                    Assert.True(ws.GetSteamUGCDetailsData(i, ref d));
                    if (ws.GetUserInformation(new CSteamID(d.m_ulSteamIDOwner), true))
                    {
                        run.StepUntil(ws.IsGetUserInformation);
                    }
                    rows.Add(d.m_rgchTitle + " / " + SteamFriends.GetFriendPersonaName(new CSteamID(d.m_ulSteamIDOwner)));
                }
                Assert.Equal(new[] { "Top Stage / Bob", "Low Stage / Alice" }, rows);

                var low = new PublishedFileId_t(100);
                ws.DownloadItem(low);
                run.StepUntil(ws.IsDownloadItem);
                Assert.Equal("{\"stage\":100}", File.ReadAllText(Path.Combine(ws.GetListOfSubscribedItemsPath(low), StageEditModeManager.StageDataFileName)));

                bool voted = false;
                ws.VoteContent(low, true, () => voted = true);
                run.StepUntil(() => voted);
                ws.GetUGCDetails(low);
                var details = new SteamUGCDetails_t();
                run.StepUntil(() => ws.GetSteamUGCDetailsData(ref details));
                Assert.Equal(("Low Stage", 2u, 3u), (details.m_rgchTitle, details.m_unVotesUp, details.m_unVotesDown));

                // What the evaluation tab fetches again after the vote: only the stage not yet rated.
                ws.CreateUGCQuery(EUGCQuery.k_EUGCQuery_NotYetRated);
                run.StepUntil(ws.IsGetQueryUGCResult);
                Assert.True(ws.GetSteamUGCDetailsData(0, ref details));
                Assert.Equal((1u, 200ul), (ws.GetQueryUGCResultNum(), details.m_nPublishedFileId.m_PublishedFileId));
            }
        }

        // The download tab's fetch, started as its Update starts it, when the Steam client goes away while an item
        // downloads: the download's result never comes, and the fetch gives up after its time-out.
        [Fact]
        public void AFetchWhoseDownloadNeverEndsGivesUpAfterTheTimeout()
        {
            using (var run = new GameRun())
            {
                WriteItem(run, 100, "Low Stage", "Alice", 1, 3, "{\"stage\":100}");
                run.Boot();
                run.StepUntil(() => Mother.Instance.CurrentSceneName() == "SceneWorld" && !InputManager.Instance.disableSoftReset);
                CSteamWorkshop ws = CSteamWorkshop.Instance;
                // The connecting indicator that share_ui's prefab gives SystemUIManager.
                var connecting = new GameObject("ConnectingUI").AddComponent<ConnectingUI>();
                typeof(ConnectingUI).GetField("connectingParts", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(connecting, new GameObject("parts"));
                typeof(SystemUIManager).GetField("connectingUI", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(SystemUIManager.Instance, connecting);
                ws.DownloadItem(new PublishedFileId_t(100));
                run.StepUntil(ws.IsDownloadItem);

                var tab = new GameObject("WorkshopTab").AddComponent<EditWorkshopDownloadTabObj>();
                MethodInfo fetch = typeof(EditWorkshopTabObj).GetMethod("GetWorkshopItems", BindingFlags.Instance | BindingFlags.NonPublic);
                tab.StartCoroutine((IEnumerator)fetch.Invoke(tab, new object[] { EUGCQuery.k_EUGCQuery_RankedByVote }));
                run.StepUntil(() => !ws.IsDownloadItem());  // the fetch has asked for the item
                SteamAPI.Shutdown();
                Assert.True(SystemUIManager.Instance.IsConnectingDisp());
                run.StepUntil(() => !SystemUIManager.Instance.IsConnectingDisp(), 61 * 60);
                Assert.False(ws.IsDownloadItem());
            }
        }

        // The tabs poll details and downloads: a request that fails must end at once, not at the time-out.
        [Fact]
        public void RequestsForAMissingItemOrWithoutSteamStillEnd()
        {
            using (var run = new GameRun())
            {
                run.Boot();
                CSteamWorkshop ws = CSteamWorkshop.Instance;  // the manager Mother makes, as the tabs find it
                var missing = new PublishedFileId_t(999);
                ws.GetUGCDetails(missing);
                var details = new SteamUGCDetails_t();
                run.StepUntil(() => ws.GetSteamUGCDetailsData(ref details), 5);
                Assert.Equal((999ul, EResult.k_EResultFileNotFound), (details.m_nPublishedFileId.m_PublishedFileId, details.m_eResult));
                ws.DownloadItem(missing);
                Assert.True(ws.IsDownloadItem());
                Assert.Equal("", ws.GetListOfSubscribedItemsPath(missing));

                Object.Destroy(Object.FindObjectOfType<SteamManager>().gameObject);  // Steam shuts down
                run.Step();
                ws.CreateUGCQuery(EUGCQuery.k_EUGCQuery_RankedByVote);
                Assert.Equal((true, 0u), (ws.IsGetQueryUGCResult(), ws.GetQueryUGCResultNum()));
                bool voted = false;
                ws.VoteContent(missing, true, () => voted = true);
                Assert.False(voted);
                run.Step(2);
                Assert.True(voted);
            }
        }
    }
}
