// Stand-in for CRIWARE ADX2's players (CriAtomExPlayer, CriAtomExPlayback, CriAtomSource, CriAtomExVoicePool,
// CriAtomExRawPcmVoicePool): nothing is heard. A playback is in Prep on the frame it starts (and through a fader's
// fade-in start offset), Playing afterwards, and Removed when its cue has run its length (the stand-in does not
// decode cues: each plays for CueSeconds) or when stopped (after the fade-out time when a fader is attached).
// Raw PCM data set and entered is consumed at the voice pool's rate (channels x sampling rate x 2 bytes per
// second) and counted. Time is the engine stand-in's unscaled clock, frozen while a player is paused.
using System;
using System.Collections.Generic;
using UnityEngine;

public struct CriAtomExPlayback
{
    public enum Status
    {
        Prep,
        Playing,
        Removed,
    }

    public uint id;

    public CriAtomExPlayback(uint id)
    {
        this.id = id;
    }

    public Status status => CriAtomExPlayer.Voice.Find(id)?.GetStatus() ?? Status.Removed;

    public void Stop(bool ignoresReleaseTime)
    {
        CriAtomExPlayer.Voice.Find(id)?.Remove();
    }
}

public class CriAtomExPlayer
{
    public enum Status
    {
        Stop,
        Prep,
        Playing,
        PlayEnd,
        Error,
    }

    /// <summary>How long a cue plays: the stand-in does not decode cues, so every cue has this length.</summary>
    internal const float CueSeconds = 2.0f;

    private readonly List<Voice> voices = new List<Voice>();
    private CriAtomExAcb acb;
    private string cueName;
    private bool fader;
    private int fadeInMs;
    private int fadeOutMs;
    private int fadeInStartOffsetMs;
    private float volume = 1.0f;
    private readonly Dictionary<string, float> aisacControls = new Dictionary<string, float>();
    private uint voicePoolIdentifier;
    private int entryPoolSize;
    private bool stopOnEmpty;
    private bool rawPcm;
    private Status endStatus = Status.Stop;
    private bool error;
    private bool paused;
    private float pausedAt;
    private float pausedTotal;
    private long dataBytes;
    private readonly List<long> entryEnds = new List<long>();
    internal int entriesAccepted;

    internal float Clock => (paused ? pausedAt : Time.unscaledTime) - pausedTotal;

    internal void SetCue(CriAtomExAcb acb, string cueName)
    {
        this.acb = acb;
        this.cueName = cueName;
    }

    internal void SetAisacControl(string controlName, float value)
    {
        aisacControls[controlName] = value;
    }

    public void AttachFader()
    {
        fader = true;
    }

    public void SetFadeInTime(int ms)
    {
        fadeInMs = ms;
    }

    public void SetFadeOutTime(int ms)
    {
        fadeOutMs = ms;
    }

    public void SetFadeInStartOffset(int ms)
    {
        fadeInStartOffsetMs = ms;
    }

    public void SetVolume(float volume)
    {
        this.volume = volume;
    }

    /// <summary>Parameters apply to playing voices at once; there is no mixer to update.</summary>
    public void UpdateAll()
    {
    }

    public void SetVoicePoolIdentifier(uint identifier)
    {
        voicePoolIdentifier = identifier;
    }

    public void PrepareEntryPool(int capacity, bool stopOnEmpty)
    {
        entryPoolSize = capacity;
        this.stopOnEmpty = stopOnEmpty;
    }

    public void SetFormat(CriAtomEx.Format format)
    {
        rawPcm = format == CriAtomEx.Format.RAW_PCM_S16;
    }

    /// <summary>Sets the data the next Start plays from (raw PCM).</summary>
    public void SetData(IntPtr buffer, int size)
    {
        dataBytes = Math.Max(0, size);
        entryEnds.Clear();
    }

    /// <summary>Queues more data after what is playing; refused when the entry pool is full.</summary>
    public bool EntryData(IntPtr buffer, int size)
    {
        Consume();
        if (buffer == IntPtr.Zero || size <= 0 || entryEnds.Count >= entryPoolSize)
        {
            return false;
        }
        long start = entryEnds.Count > 0 ? entryEnds[entryEnds.Count - 1] : dataBytes;
        entryEnds.Add(start + size);
        entriesAccepted++;
        return true;
    }

    public int GetNumEntries()
    {
        Consume();
        return entryEnds.Count;
    }

    public CriAtomExPlayback Start()
    {
        error = false;
        Voice voice;
        if (rawPcm)
        {
            CriAtomExVoicePool pool = CriAtomExVoicePool.Find(voicePoolIdentifier);
            if (pool == null || dataBytes <= 0)
            {
                error = true;
                return new CriAtomExPlayback(uint.MaxValue);
            }
            voice = new Voice(this, 0.0f, -1.0f, (long)pool.channels * pool.samplingRate * 2);
        }
        else
        {
            if (acb == null || !acb.Exists(cueName))
            {
                error = true;
                return new CriAtomExPlayback(uint.MaxValue);
            }
            voice = new Voice(this, fader ? fadeInStartOffsetMs / 1000.0f : 0.0f, CueSeconds, 0);
        }
        voices.Add(voice);
        return new CriAtomExPlayback(voice.id);
    }

    public void Stop()
    {
        Stop(fader ? fadeOutMs / 1000.0f : 0.0f);
    }

    internal void Stop(float fade)
    {
        error = false;
        foreach (Voice v in voices.ToArray())
        {
            v.StopAfter(fade);
        }
        endStatus = Status.Stop;
    }

    internal void Pause(bool sw)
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

    public Status GetStatus()
    {
        if (error)
        {
            return Status.Error;
        }
        bool prep = false;
        foreach (Voice v in voices.ToArray())
        {
            CriAtomExPlayback.Status s = v.GetStatus();
            if (s == CriAtomExPlayback.Status.Playing)
            {
                return Status.Playing;
            }
            prep |= s == CriAtomExPlayback.Status.Prep;
        }
        return prep ? Status.Prep : endStatus;
    }

    /// <summary>Moves raw PCM data from the queue to the voice at the pool's byte rate.</summary>
    private void Consume()
    {
        foreach (Voice v in voices.ToArray())
        {
            v.GetStatus();
        }
    }

    /// <summary>Returns false when the queue has run dry and the pool was prepared to stop on empty.</summary>
    internal bool ConsumeBytes(ref long consumed, long amount)
    {
        long total = entryEnds.Count > 0 ? entryEnds[entryEnds.Count - 1] : dataBytes;
        consumed = Math.Min(total, consumed + amount);
        while (entryEnds.Count > 0 && entryEnds[0] <= consumed)
        {
            entryEnds.RemoveAt(0);
        }
        return !(stopOnEmpty && consumed >= total);
    }

    internal void Ended(Voice v, bool stopped)
    {
        voices.Remove(v);
        if (voices.Count == 0 && !stopped)
        {
            endStatus = Status.PlayEnd;
        }
    }

    /// <summary>One playing voice; found by its playback id.</summary>
    internal class Voice
    {
        private static readonly Dictionary<uint, Voice> all = new Dictionary<uint, Voice>();
        private static uint nextId = 1;

        internal readonly uint id;
        private readonly CriAtomExPlayer player;
        private readonly float start;
        private readonly float prep;
        private readonly float length;
        internal readonly long bytesPerSecond;
        private float? stopAt;
        private long consumed;
        private float consumedUntil;

        internal Voice(CriAtomExPlayer player, float prep, float length, long bytesPerSecond)
        {
            id = nextId++;
            if (nextId == uint.MaxValue)
            {
                nextId = 1;
            }
            this.player = player;
            start = player.Clock;
            this.prep = prep;
            this.length = length;
            this.bytesPerSecond = bytesPerSecond;
            consumedUntil = start + prep;
            all[id] = this;
        }

        internal static Voice Find(uint id)
        {
            return all.TryGetValue(id, out Voice v) ? v : null;
        }

        internal void StopAfter(float seconds)
        {
            float at = player.Clock + seconds;
            if (seconds <= 0.0f)
            {
                Remove(true);
                return;
            }
            stopAt = stopAt.HasValue ? Math.Min(stopAt.Value, at) : at;
        }

        internal void Remove(bool stopped = true)
        {
            if (all.Remove(id))
            {
                player.Ended(this, stopped);
            }
        }

        /// <summary>Raw PCM: takes the data played since the last look; false when the voice ran dry and ends.</summary>
        private bool Consume(float now)
        {
            if (bytesPerSecond <= 0 || now <= consumedUntil)
            {
                return true;
            }
            long amount = (long)Math.Round((now - consumedUntil) * (double)bytesPerSecond);
            consumedUntil = now;
            return player.ConsumeBytes(ref consumed, amount);
        }

        internal CriAtomExPlayback.Status GetStatus()
        {
            float now = player.Clock;
            if (stopAt.HasValue && now >= stopAt.Value)
            {
                Remove(true);
                return CriAtomExPlayback.Status.Removed;
            }
            if (now - start <= prep)
            {
                return CriAtomExPlayback.Status.Prep;
            }
            if ((length >= 0.0f && now - start >= prep + length) || !Consume(now))
            {
                Remove(false);
                return CriAtomExPlayback.Status.Removed;
            }
            return CriAtomExPlayback.Status.Playing;
        }
    }
}

public abstract class CriAtomExVoicePool : IDisposable
{
    private static readonly Dictionary<uint, CriAtomExVoicePool> pools = new Dictionary<uint, CriAtomExVoicePool>();

    internal int channels;
    internal int samplingRate;

    public uint identifier { get; }

    protected CriAtomExVoicePool(uint identifier, int channels, int samplingRate)
    {
        this.identifier = identifier;
        this.channels = channels;
        this.samplingRate = samplingRate;
        pools[identifier] = this;
    }

    internal static CriAtomExVoicePool Find(uint identifier)
    {
        return pools.TryGetValue(identifier, out CriAtomExVoicePool pool) ? pool : null;
    }

    public void Dispose()
    {
        if (Find(identifier) == this)
        {
            pools.Remove(identifier);
        }
    }
}

public class CriAtomExRawPcmVoicePool : CriAtomExVoicePool
{
    public enum RawPcmFormat
    {
        Sint16,
    }

    public CriAtomExRawPcmVoicePool(int numVoices, int maxChannels, int maxSamplingRate, RawPcmFormat format, uint identifier = 0)
        : base(identifier, maxChannels, maxSamplingRate)
    {
    }
}

/// <summary>Component that plays cues of one cue sheet through its own player.</summary>
public class CriAtomSource : MonoBehaviour
{
    public enum Status
    {
        Stop,
        Prep,
        Playing,
        PlayEnd,
        Error,
    }

    private CriAtomExPlayer ownPlayer;
    private CriAtomSource playerOwner;

    public string cueSheet { get; set; } = "";
    public bool use3dPositioning { get; set; } = true;
    public float pan3dAngle { get; set; }

    /// <summary>Created with the component; a copied component gets its own player.</summary>
    public CriAtomExPlayer player
    {
        get
        {
            if (ownPlayer == null || !ReferenceEquals(playerOwner, this))
            {
                ownPlayer = new CriAtomExPlayer();
                playerOwner = this;
            }
            return ownPlayer;
        }
    }

    public Status status => (Status)(int)player.GetStatus();

    public CriAtomExPlayback Play(string cueName)
    {
        player.SetCue(CriAtom.GetAcb(cueSheet), cueName);
        return player.Start();
    }

    public void Stop()
    {
        player.Stop();
    }

    public void Pause(bool sw)
    {
        player.Pause(sw);
    }

    public void SetAisacControl(string controlName, float value)
    {
        player.SetAisacControl(controlName, value);
    }

    private void OnDestroy()
    {
        if (ownPlayer != null && ReferenceEquals(playerOwner, this))
        {
            ownPlayer.Stop(0.0f);
        }
    }
}
