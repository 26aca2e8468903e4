// Stand-in for CRIWARE ADX2's library-level types (CriWare, CriFsBinder, CriAtom, CriAtomEx, CriAtomCueSheet,
// CriAtomExAcb): no sound. Cue sheets load at once; an ACB's cue names are the printable strings found in the
// file (an ACB keeps its cue names as plain strings), so a missing file gives a sheet with no ACB. Category
// volumes are held and read back.
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public static class CriWare
{
    public static string streamingAssetsPath => Application.streamingAssetsPath;
}

/// <summary>File binder; the stand-in reads files straight from disk, so a binder is never needed.</summary>
public class CriFsBinder
{
}

public static class CriAtom
{
    private static readonly Dictionary<string, CriAtomCueSheet> cueSheets = new Dictionary<string, CriAtomCueSheet>();
    private static readonly Dictionary<string, float> categoryVolumes = new Dictionary<string, float>();

    public static CriAtomCueSheet AddCueSheetAsync(string name, string acbFile, string awbFile, CriFsBinder binder = null, bool loadAwbOnMemory = false)
    {
        var sheet = new CriAtomCueSheet(name, acbFile, awbFile);
        sheet.acb = CriAtomExAcb.LoadAcbFile(binder, acbFile, awbFile);
        if (sheet.acb == null)
        {
            Debug.LogWarning("[CRIWARE] cue sheet '" + name + "': ACB file not found: " + acbFile);
        }
        cueSheets[name] = sheet;
        return sheet;
    }

    public static CriAtomExAcb GetAcb(string cueSheetName)
    {
        return cueSheetName != null && cueSheets.TryGetValue(cueSheetName, out CriAtomCueSheet sheet) ? sheet.acb : null;
    }

    public static void SetCategoryVolume(string name, float volume)
    {
        categoryVolumes[name] = volume;
    }

    /// <summary>A category never set plays at full volume (1), as an ACF category does by default.</summary>
    public static float GetCategoryVolume(string name)
    {
        return categoryVolumes.TryGetValue(name, out float volume) ? volume : 1.0f;
    }
}

public static class CriAtomEx
{
    public enum Format
    {
        RAW_PCM_S16,
    }

    internal static string acfPath;

    public static void RegisterAcf(CriFsBinder binder, string acfPath)
    {
        CriAtomEx.acfPath = acfPath;
    }
}

public class CriAtomCueSheet
{
    public string name;
    public string acbFile;
    public string awbFile;
    public CriAtomExAcb acb;

    internal CriAtomCueSheet(string name, string acbFile, string awbFile)
    {
        this.name = name;
        this.acbFile = acbFile;
        this.awbFile = awbFile;
    }

    /// <summary>Loading finishes inside AddCueSheetAsync.</summary>
    public bool IsLoading => false;
}

public class CriAtomExAcb
{
    private readonly HashSet<string> cueNames;

    private CriAtomExAcb(HashSet<string> cueNames)
    {
        this.cueNames = cueNames;
    }

    internal static CriAtomExAcb LoadAcbFile(CriFsBinder binder, string acbPath, string awbPath)
    {
        if (string.IsNullOrEmpty(acbPath) || !File.Exists(acbPath))
        {
            return null;
        }
        var names = new HashSet<string>();
        var run = new StringBuilder();
        foreach (byte b in File.ReadAllBytes(acbPath))
        {
            if (b >= 0x20 && b < 0x7f)
            {
                run.Append((char)b);
                continue;
            }
            if (run.Length > 0)
            {
                names.Add(run.ToString().Trim());
                run.Clear();
            }
        }
        if (run.Length > 0)
        {
            names.Add(run.ToString().Trim());
        }
        return new CriAtomExAcb(names);
    }

    public bool Exists(string cueName)
    {
        return !string.IsNullOrEmpty(cueName) && cueNames.Contains(cueName);
    }
}
