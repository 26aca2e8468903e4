/*
 * Thin wrappers over the shared UGUIMovie player created in Init. Each control or query returns
 * false when the player is missing, except IsMoviePlayStop, which treats a missing player as
 * stopped.
 */
using UnityEngine;

namespace LORNEREX
{
    // -------------------------------------
    // システム周りUI管理用
    // - 動画周り
    // -------------------------------------
    public partial class SystemUIManager : Singleton<SystemUIManager>
    {
        // 動画プレイヤーを取得
        public UGUIMovie GetMoviePlayer()
        {
            return uguiMovie;
        }

        // 動画ファイルをセットする
        public bool SetMovieFile(MOVIE_KIND kind, bool play)
        {
            if (!uguiMovie)
            {
                return false;
            }

            // Passes the play flag straight to SetFilePath and returns the player's own result.
            return uguiMovie.SetFilePath(kind, play);
        }

        public bool IsMoviePlayReady()
        {
            return (uguiMovie && uguiMovie.IsPlayReady());
        }

        public bool MoviePlay()
        {
            return (uguiMovie && uguiMovie.Play());
        }

        public bool MoviePause(bool tf)
        {
            return (uguiMovie && uguiMovie.Pause(tf));
        }

        public bool MovieIsPause()
        {
            return (uguiMovie && uguiMovie.IsPlayPause());
        }

        public bool MovieStop()
        {
            return (uguiMovie && uguiMovie.Stop());
        }

        public bool IsMoviePlaying()
        {
            return (uguiMovie && uguiMovie.IsPlaying());
        }
        
        public bool IsMoviePlayStop()
        {
            // Inverted guard: a missing player counts as stopped, so code that waits for playback
            // to end does not wait forever.
            return (!uguiMovie || uguiMovie.IsPlayStop());
        }
    }
}
