// Leaderboards and achievements through the game's RankingManager and TrophyManager on the Steam stand-in, whose
// files under persistentDataPath play the Steam server.
using System.IO;
using System.Linq;
using LORNEREX;
using Steamworks;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class RankingTests
    {
        [Fact]
        public void ChallengeScoreIsRankedWithItsRatioAndALowerScoreKeepsTheBest()
        {
            using (var run = new GameRun())
            {
                // The game only finds boards, so the board is configured as on the server, with three other players.
                Directory.CreateDirectory(run.DataPath);
                File.WriteAllText(Path.Combine(run.DataPath, "steam_leaderboards.json"), @"{""leaderboards"":[{""name"":""RANKING_BOARD_11"",""entries"":[
                    {""steamId"":1001,""name"":""Ann"",""score"":900},{""steamId"":1002,""name"":""Bo"",""score"":500},
                    {""steamId"":1003,""name"":""Cy"",""score"":100}]}]}");
                run.Boot();
                RankingManager.Instance.UploadScore(13, 1, 600, 3);
                // Second of four after the upload. Without the error window (art) the new-high-score dialog waits
                // for ever, so the next upload is the next run.
                run.StepUntil(() => RankingManager.Instance.GetRatio() >= 0f);
                Assert.Equal(0.5f, RankingManager.Instance.GetRatio());

                StandIn.Reset();
                run.Boot();
                RankingManager.Instance.UploadScore(13, 1, 450, 3);
                run.StepUntil(() => RankingManager.Instance.IsFinished());
                Assert.Equal(0.5f, RankingManager.Instance.GetRatio());

                RankingManager.Instance.GetRankingData(RankingManager.Category.ChallengeSolo);
                run.StepUntil(() => RankingManager.Instance.IsFinished());
                var top = RankingManager.Instance.GetRankingDataTop();
                Assert.Equal(new[] { 900, 600, 500, 100, 0 }, top.Take(5).Select(e => e.m_nScore));
                Assert.Equal(new[] { 1, 2, 3, 4, 0 }, top.Take(5).Select(e => e.m_nGlobalRank));
                var own = RankingManager.Instance.GetRankingDataOwn();
                Assert.Equal(SteamUser.GetSteamID(), own.m_steamIDUser);
                Assert.Equal(SteamUser.GetSteamID(), top[1].m_steamIDUser);
                Assert.Equal((2, 600), (own.m_nGlobalRank, own.m_nScore));
            }
        }

        [Fact]
        public void StageClearAchievementIsStoredForTheUser()
        {
            using (var run = new GameRun())
            {
                run.Boot();
                TrophyManager.Instance.UnlockStageClearTrophy(6);

                // A fresh Steam start reads the user's achievements back from the stand-in's file.
                StandIn.Reset();
                new GameObject("Steam").AddComponent<SteamManager>();
                Assert.True(SteamUserStats.GetAchievement("NEW_ACHIEVEMENT_2_7", out bool achieved));
                Assert.True(achieved);
            }
        }
    }
}
