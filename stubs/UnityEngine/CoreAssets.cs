// Stand-in for UnityEngine's asset loading: Resources (files under GAME_RESOURCES, default Resources/ beside the
// program), AssetBundle (a bundle is a zip file whose entries are its assets; a missing or unreadable bundle comes
// back null, as in Unity), TextAsset and AssetBundleManifest (the entry "AssetBundleManifest": one line per bundle,
// "name: dependency dependency ...").
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] data;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            data = Encoding.UTF8.GetBytes(text);
        }

        internal TextAsset(string name, byte[] data)
        {
            this.name = name;
            this.data = data;
        }

        public string text => Encoding.UTF8.GetString(data);
    }

    public static class Resources
    {
        private static string Folder
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_RESOURCES");
                return string.IsNullOrEmpty(path) ? Path.Combine(AppContext.BaseDirectory, "Resources") : path;
            }
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string dir = Path.GetDirectoryName(Path.Combine(Folder, path));
            if (!Directory.Exists(dir))
            {
                return null;
            }
            string file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault();
            // Only TextAsset, or a type it derives from, can be loaded here, and any other
            // requested type gives null; Unity also loads textures, prefabs and other asset types.
            if (file == null || !systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                return null;
            }
            return new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is freed in this stub; Unity unloads the assets that are no longer
            // referenced.
            return new AsyncOperation();
        }
    }

    public class AssetBundleManifest : Object
    {
        private readonly Dictionary<string, string[]> dependencies = new Dictionary<string, string[]>();

        internal AssetBundleManifest(string text)
        {
            foreach (string line in text.Split('\n').Where(l => l.Contains(':')))
            {
                string[] parts = line.Split(':');
                dependencies[parts[0].Trim()] = parts[1].Split(' ', StringSplitOptions.RemoveEmptyEntries);
            }
        }

        public string[] GetAllAssetBundles() => dependencies.Keys.ToArray();
        public string[] GetDirectDependencies(string assetBundleName) => dependencies.TryGetValue(assetBundleName, out string[] d) ? d : Array.Empty<string>();
    }

    public class AssetBundle : Object
    {
        private readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();

        private static AssetBundle Read(Stream stream)
        {
            try
            {
                using (var zip = new ZipArchive(stream, ZipArchiveMode.Read))
                {
                    var bundle = new AssetBundle();
                    foreach (ZipArchiveEntry e in zip.Entries.Where(e => e.Name.Length > 0))
                    {
                        using (var ms = new MemoryStream())
                        {
                            e.Open().CopyTo(ms);
                            bundle.entries[e.FullName] = ms.ToArray();
                        }
                    }
                    return bundle;
                }
            }
            catch (InvalidDataException)
            {
                Debug.LogError("Failed to read data for the AssetBundle.");
                return null;
            }
        }

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            using (FileStream fs = File.OpenRead(path))
            {
                return Read(fs);
            }
        }

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            return Read(new MemoryStream(binary));
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            // The bundle is read in full before the request is returned, while in Unity the load
            // goes on in the background.
            return new AssetBundleCreateRequest(LoadFromFile(path));
        }

        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary)
        {
            return new AssetBundleCreateRequest(LoadFromMemory(binary));
        }

        public string[] GetAllAssetNames()
        {
            return entries.Keys.ToArray();
        }

        public Object LoadAsset(string name)
        {
            string key = entries.Keys.FirstOrDefault(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase));
            if (key == null)
            {
                return null;
            }
            if (key == "AssetBundleManifest")
            {
                return new AssetBundleManifest(Encoding.UTF8.GetString(entries[key])) { name = key };
            }
            return new TextAsset(Path.GetFileNameWithoutExtension(key), entries[key]);
        }

        public AssetBundleRequest LoadAssetAsync(string name)
        {
            return new AssetBundleRequest(LoadAsset(name));
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            // The argument is ignored, so assets already loaded stay alive; Unity destroys them
            // when it is true.
            entries.Clear();
            destroyed = true;
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundleCreateRequest(AssetBundle bundle)
        {
            assetBundle = bundle;
        }

        public AssetBundle assetBundle { get; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest(Object asset)
        {
            this.asset = asset;
        }

        public Object asset { get; }
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}
