// Stand-in for CRIWARE Sofdec2 (CriMana.Player, CriManaMovieControllerForUI): no decoding and no picture. A movie
// set with SetFile goes Stop -> Prep (Prepare) -> Ready on the next frame -> Playing (Start) -> PlayEnd after
// MovieSeconds; Stop returns it to Stop. Time is the engine stand-in's unscaled clock, frozen while paused.
using System.IO;
using UnityEngine;

namespace CriMana
{
    public class Player
    {
        public enum Status
        {
            Stop,
            Prep,
            Ready,
            Playing,
            PlayEnd,
        }

        /// <summary>How long a movie plays: the stand-in does not read the movie file, so every movie has this length.</summary>
        internal const float MovieSeconds = 3.0f;

        private Status phase = Status.Stop;
        private float phaseStart;
        private bool startWhenReady;
        private bool paused;
        private float pausedAt;
        private float pausedTotal;
        private float volume = 1.0f;

        internal string moviePath;

        private float Clock => (paused ? pausedAt : Time.unscaledTime) - pausedTotal;

        public Status status
        {
            get
            {
                float now = Clock;
                if (phase == Status.Prep && now > phaseStart)
                {
                    Enter(startWhenReady ? Status.Playing : Status.Ready, now);
                }
                if (phase == Status.Playing && now - phaseStart >= MovieSeconds)
                {
                    Enter(Status.PlayEnd, phaseStart + MovieSeconds);
                }
                return phase;
            }
        }

        private void Enter(Status next, float at)
        {
            phase = next;
            phaseStart = at;
        }

        /// <summary>Accepted only while stopped or finished; a relative path is under the streaming assets folder.</summary>
        public bool SetFile(CriFsBinder binder, string moviePath)
        {
            Status s = status;
            if (string.IsNullOrEmpty(moviePath) || (s != Status.Stop && s != Status.PlayEnd))
            {
                return false;
            }
            this.moviePath = Path.IsPathRooted(moviePath) ? moviePath : Path.Combine(CriWare.streamingAssetsPath, moviePath);
            Enter(Status.Stop, Clock);
            return true;
        }

        public void Prepare()
        {
            Status s = status;
            if (moviePath != null && (s == Status.Stop || s == Status.PlayEnd))
            {
                startWhenReady = false;
                Enter(Status.Prep, Clock);
            }
        }

        public void Start()
        {
            Status s = status;
            if (s == Status.Ready)
            {
                Enter(Status.Playing, Clock);
            }
            else if (s == Status.Prep || ((s == Status.Stop || s == Status.PlayEnd) && moviePath != null))
            {
                if (s != Status.Prep)
                {
                    Enter(Status.Prep, Clock);
                }
                startWhenReady = true;
            }
        }

        public void Stop()
        {
            startWhenReady = false;
            Enter(Status.Stop, Clock);
        }

        public void Pause(bool sw)
        {
            if (sw == paused)
            {
                return;
            }
            if (sw)
            {
                pausedAt = Time.unscaledTime;
            }
            else
            {
                pausedTotal += Time.unscaledTime - pausedAt;
            }
            paused = sw;
        }

        public void SetVolume(float volume)
        {
            this.volume = volume;
        }
    }
}

/// <summary>Component that plays a movie into a UI graphic through its own player.</summary>
public class CriManaMovieControllerForUI : MonoBehaviour
{
    private CriMana.Player ownPlayer;
    private CriManaMovieControllerForUI playerOwner;

    /// <summary>Created with the component; a copied component gets its own player.</summary>
    public CriMana.Player player
    {
        get
        {
            if (ownPlayer == null || !ReferenceEquals(playerOwner, this))
            {
                ownPlayer = new CriMana.Player();
                playerOwner = this;
            }
            return ownPlayer;
        }
    }

    public void Play()
    {
        player.Start();
    }

    public void Stop()
    {
        player.Stop();
    }

    public void Pause(bool sw)
    {
        player.Pause(sw);
    }

    private void OnDestroy()
    {
        if (ownPlayer != null && ReferenceEquals(playerOwner, this))
        {
            ownPlayer.Stop();
        }
    }
}
