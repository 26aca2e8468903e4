/*
 * Loads Unity asset bundles from the Win64 folder under StreamingAssets and caches each bundle's
 * assets. The cache is keyed by bundle name and by lowercase asset path with the bundle's source
 * folder stripped. Initialize reads the manifest, orders every share_ bundle after its share_
 * dependencies and loads them through LoadAssets; other bundles come in through LoadAssets or its
 * Rx form LoadAssetsAsync. Both loaders share the _assetLoading flag, so one bundle loads at a
 * time and a waiting request re-checks the cache once the flag clears. UnloadAssets drops every
 * bundle without the share_ prefix, and FindAsset reads the cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UniRx;
using Events = UnityEngine.Events;

// AssetBundleの読み込みに関するクラス

namespace LORNEREX
{
    public class ResourceManager : MonoBehaviour
    {
        // アセットバンドルのプラットフォーム別フォルダ
        private const string Platform = "Win64";

        // 常駐アセット用AssetBundle名のPrefix
        private const string SharePrefix = "share_";

        // アセットバンドル
        private Dictionary<string, AssetBundle> _assetBundles = null;
        // アセット
        private Dictionary<string, Dictionary<string, UnityEngine.Object>> _assets = null;

        // アセットを読み込み中フラグ（同時に複数リクエストできないようにする）
        private bool _assetLoading = false;

        // Singleton
        private static ResourceManager _instance = null;
        public static ResourceManager Instance { get { return _instance; } }

        void Awake()
        {
            // The first instance wins; later copies destroy their GameObject.
            if (_instance)
            {
                GameObject.Destroy(gameObject);
                return;
            }
            _instance = this;
        }

        /// <summary>
        /// Creates _assets and _assetBundles, so it must finish before the other members use the
        /// cache.
        /// </summary>
        public IEnumerator Initialize()
        {
            // 読み込みをスキップするAssetBundlenoリスト(1度しか呼ばれないので、利用したい…はずだが、１フレームだけ影響ありのため未使用)
            List<String> ignoreList = new List<string>();


            GlobalData.Instance.GetLanguage();
            // The manifest sits in a bundle named after the platform folder itself, Win64/Win64,
            // under the asset name AssetBundleManifest.
            string directoryPath = Application.streamingAssetsPath + "/" + Platform;

            // Manifestを取得
            AssetBundleCreateRequest manifestAssetBundleCreateReq = AssetBundle.LoadFromFileAsync(directoryPath + "/" + Platform);
            while (!manifestAssetBundleCreateReq.isDone)
            {
                yield return null;
            }

            AssetBundleManifest manifest = (AssetBundleManifest)manifestAssetBundleCreateReq.assetBundle.LoadAsset("AssetBundleManifest");

            _assetBundles = new Dictionary<string, AssetBundle>();
            _assets = new Dictionary<string, Dictionary<string, UnityEngine.Object>>();

            // 常駐アセットバンドルを依存関係ソート
            List<string> shareAssetBundleNames = new List<string>();
            // Every bundle in the manifest is offered to RecursiveInsertShare, which skips
            // non-share names and never adds a name twice.
            foreach (string assetBundleName in manifest.GetAllAssetBundles())
            {
                RecursiveInsertShare(shareAssetBundleNames, manifest, assetBundleName, ignoreList);
            }

            // 依存関係順に読み込み
            foreach (string assetBundleName in shareAssetBundleNames)
            {
                // Loading in list order means each share_ bundle's share_ dependencies are already
                // loaded when it loads.
                yield return LoadAssets(assetBundleName);
            }

            // Manifestを開放
            manifestAssetBundleCreateReq.assetBundle.Unload(true);
        }

        // 常駐アセットの依存関係と順序を維持して配列にする再帰関数
        private void RecursiveInsertShare(List<string> sort, AssetBundleManifest manifest, string assetBundleName, List<string> ignoreList)
        {
            // Only names starting with share_ are considered; a non-share dependency is neither
            // listed nor followed. Example: if share_a depends on share_b, offering share_a adds
            // share_b and then share_a, and offering share_b later adds nothing.
            if (assetBundleName.IndexOf(SharePrefix) == 0)
            {
                // 除外名称以外を登録
                bool bIgnore = false;
                foreach (string ignoreName in ignoreList)
                {
                    if (ignoreName == assetBundleName)
                    {
                        bIgnore = true;
                        break;
                    }
                }

                if (!bIgnore)
                {
                    // 依存関係を持つAssetBundleは依存先を先に登録する
                    string[] dps = manifest.GetDirectDependencies(assetBundleName);
                    foreach (string d in dps)
                    {
                        RecursiveInsertShare(sort, manifest, d, ignoreList);
                    }

                    // 念の為、ダブルチェック
                    if (!sort.Contains(assetBundleName))
                    {
                        sort.Add(assetBundleName);
                    }
                }
            }
        }

        // アセットバンドルからアセットを取得します
        public System.Collections.IEnumerator LoadAssets(string assetBundleName , Events.UnityAction callback = null)
        {
            // すでに読み込み済みだったら即時終了
            if ((_assets != null) && _assets.ContainsKey(assetBundleName))
            {
                // The callback runs only when the bundle ends up in the cache; the missing-folder,
                // missing-file and failed-load exits return without calling it.
                if (callback != null)
                    callback();

                yield break;
            }

            // 読み込み中の場合は、他が終わるまでリトライ
            while (_assetLoading)
            {
                // Waits one frame at a time until the other load clears _assetLoading. The cache
                // is then checked again because that load may have been this same bundle.
                yield return null;
            }

            // もしかしすると他で読み込まれたかもしれないので、再度チェック
            if ((_assets != null) && _assets.ContainsKey(assetBundleName))
            {
                if (callback != null)
                    callback();

                yield break;
            }

            // 読み込みフラグをON
            _assetLoading = true;

            // ディレクトリが存在しなければ終了
            string directoryPath = Application.streamingAssetsPath + "/" + Platform;
            if (!Directory.Exists(directoryPath))
            {
                _assetLoading = false;
                yield break;
            }

            // 非同期ロードで効率化
            // 非圧縮型で高速化。
            if (!File.Exists(directoryPath + "/" + assetBundleName))
            {
                _assetLoading = false;
                yield break;
            }
            // The whole file is read into memory, and LoadFromMemoryAsync builds the bundle from
            // those bytes.
            byte[] data = File.ReadAllBytes(directoryPath + "/" + assetBundleName);
            var assetBundleCreateReq = AssetBundle.LoadFromMemoryAsync(data);
            while (!assetBundleCreateReq.isDone)
            {
                yield return null;
            }
            // A bundle that fails to build leaves no cache entry, so a later call tries again.
            if (!assetBundleCreateReq.assetBundle)
            {
                _assetLoading = false;
                yield break;
            }

            // Time.deltaTime is added once per loaded asset and holds one value for the whole
            // frame, so the loop yields after a number of assets rather than after a measured
            // time. Example: at about 0.0167 s per frame, the third asset brings the sum to about
            // 0.05, over 0.042, so the loop yields and resets.
            float deltaTime = 0.0f;

            // キャッシュに登録
            Dictionary<string, UnityEngine.Object> objects = new Dictionary<string, UnityEngine.Object>();
            // Within share_ui, .png assets are neither loaded nor cached, so FindAsset returns
            // null for them.
            foreach (string assetName in assetBundleCreateReq.assetBundle.GetAllAssetNames())
            {
                // 画像群はここでは除外しておく
                if ((Path.GetExtension(assetName) == ".png") && (assetBundleName == "share_ui"))
                    continue;

                // ロード
                UnityEngine.Object assetObj = assetBundleCreateReq.assetBundle.LoadAsset(assetName);

                // キャッシュ格納
                string key = assetName.ToLower();   // キーは小文字で統一
                // Example: assets/project/assetbundlesraw/share_ui/menu/title.prefab becomes
                // menu/title.prefab.
                key = key.Replace("assets/project/assetbundlesraw/" + assetBundleName + "/", "");    // 読み込み時のパスを削除
                // Add throws if two asset names produce the same key.
                objects.Add(key, assetObj);

                // 読み込みが重たいので一定時間ごとに描画しておく。
                deltaTime += Time.deltaTime;
                if (deltaTime > 0.042f)
                {
                    yield return null;
                    deltaTime = 0.0f;
                }

            }
            // Both dictionaries get the bundle before the callback runs and before the flag
            // clears.
            _assets.Add(assetBundleName, objects);
            _assetBundles.Add(assetBundleName, assetBundleCreateReq.assetBundle);

            if (callback != null)
                callback();

            _assetLoading = false;
        }

        public System.IObservable<int> LoadAssetsAsync(string assetBundleName)
        {
            // PublishLast with Connect starts the coroutine at once and shares that one run. Each
            // subscriber, even a late one, receives the last value and completion, or the error.
            // The value is 1 when the bundle was already cached and 0 when it was loaded by this
            // call.
            var observable =
                Observable.FromCoroutine<int>((observer) => LoadAssetsObservable( observer,assetBundleName))
                    .PublishLast();
            observable.Connect();
            return observable;
        }
        /// <summary>
        /// Follows the same flow as LoadAssets but reports through the observer: each failure calls
        /// OnError with a message, every asset loads through its own LoadAssetAsync request, and
        /// .png assets of share_ui are not skipped.
        /// </summary>
        public System.Collections.IEnumerator LoadAssetsObservable(System.IObserver<int> observer, string assetBundleName)
        {
            // すでに読み込み済みだったら即時終了
            if ((_assets != null) && _assets.ContainsKey(assetBundleName))
            {
                observer.OnNext(1);
                observer.OnCompleted();
                yield break;
            }

            // 読み込み中の場合は、他が終わるまでリトライ
            while (_assetLoading)
            {
                yield return null;
            }

            // もしかしすると他で読み込まれたかもしれないので、再度チェック
            if ((_assets != null) && _assets.ContainsKey(assetBundleName))
            {
                observer.OnNext(1);
                observer.OnCompleted();
                yield break;
            }

            // 読み込みフラグをON
            _assetLoading = true;

            // ディレクトリが存在しなければ終了
            string directoryPath = Application.streamingAssetsPath + "/" + Platform;
            if (!Directory.Exists(directoryPath))
            {
                observer.OnError(new Exception("Error : Asset Bundles folder not found. : " + directoryPath));
                _assetLoading = false;
                yield break;
            }

            // 非同期ロードで効率化
            // 非圧縮型で高速化。
            if (!File.Exists(directoryPath + "/" + assetBundleName))
            {
                observer.OnError(new Exception("Error : Asset Bundle not found. : " + directoryPath + "/" + assetBundleName));
                _assetLoading = false;
                yield break;
            }
            byte[] data = File.ReadAllBytes(directoryPath + "/" + assetBundleName);
            var assetBundleCreateReq = AssetBundle.LoadFromMemoryAsync(data);
            while (!assetBundleCreateReq.isDone)
            {
                yield return null;
            }
            if (!assetBundleCreateReq.assetBundle)
            {
                observer.OnError(new Exception("Error : Asset Bundle not found. : " + directoryPath + "/" + assetBundleName));
                _assetLoading = false;
                yield break;
            }

            // キャッシュに登録
            Dictionary<string, UnityEngine.Object> objects = new Dictionary<string, UnityEngine.Object>();
            foreach (string assetPath in assetBundleCreateReq.assetBundle.GetAllAssetNames())
            {
                AssetBundleRequest assetReq = assetBundleCreateReq.assetBundle.LoadAssetAsync(assetPath);
                while (!assetReq.isDone)
                {
                    yield return null;
                }

                // キャッシュ格納
                string key = assetPath.ToLower();   // キーは小文字で統一
                key = key.Replace("assets/project/assetbundlesraw/" + assetBundleName + "/", "");    // 読み込み時のパスを削除
                objects.Add(key, assetReq.asset);
            }
            _assets.Add(assetBundleName, objects);
            _assetBundles.Add(assetBundleName, assetBundleCreateReq.assetBundle);

            observer.OnNext(0);
            observer.OnCompleted();
            _assetLoading = false;
        }
        // アセットバンドルとアセットを解放します
        // 解放できなかったアセットはシーン内にインスタンスされているアセットから参照されているので、
        // アセットの解放、及びシーンの終了のタイミングでシーン内のアセットを全て破棄しておくこと
        public void UnloadAssets()
        {
            // 常駐アセットバンドルを除いて解放
            if (_assetBundles != null)
            {
                // 常駐アセットバンドル以外を格納する
                List<KeyValuePair<string, AssetBundle>> removeAssetBunflesList = new List<KeyValuePair<string, AssetBundle>>();

                // Non-share pairs are collected first and removed in a second loop because a
                // Dictionary cannot be changed while it is being enumerated.
                foreach (KeyValuePair<string, AssetBundle> pair in _assetBundles)
                {
                    if (pair.Key.IndexOf(SharePrefix) != 0)
                    {
                        removeAssetBunflesList.Add(pair);
                    }
                }

                // 常駐アセットバンドル以外を解放
                foreach (KeyValuePair<string, AssetBundle> pair in removeAssetBunflesList)
                {
                    // Unload(true) also destroys the objects that were loaded from the bundle.
                    _assetBundles[pair.Key].Unload(true);
                    _assetBundles.Remove(pair.Key);
                }
            }

            // 常駐アセットバンドルを除いて解放
            if (_assets != null)
            {
                List<KeyValuePair<string, Dictionary<string, UnityEngine.Object>>> removeList = new List<KeyValuePair<string, Dictionary<string, UnityEngine.Object>>>();
                foreach (KeyValuePair<string, Dictionary<string, UnityEngine.Object>> pair in _assets)
                {
                    if (pair.Key.IndexOf(SharePrefix) != 0)
                    {
                        removeList.Add(pair);
                    }
                }
                foreach (KeyValuePair<string, Dictionary<string, UnityEngine.Object>> pair in removeList)
                {
                    _assets.Remove(pair.Key);
                }
            }

            // 未使用のアセットを解放
            Resources.UnloadUnusedAssets();

            // 読み込みフラグをOFF
            _assetLoading = false;
        }

        // 読み込み済みのアセットを検索します（見つからなければnull）
        public T FindAsset<T>(string assetBundleName, string assetName, bool isError = false) where T : UnityEngine.Object
        {
            // Keys are stored in lowercase with the bundle path prefix removed, so the name passed
            // in must be the short path. The isError parameter is unused, and _assets must have been
            // created by Initialize first.
            assetName = assetName.ToLower();   // キーは小文字で統一

            if (!_assets.ContainsKey(assetBundleName))
            {
                return default(T);
            }

            if (!_assets[assetBundleName].ContainsKey(assetName))
            {
                return default(T);
            }

            // The direct cast throws InvalidCastException when the stored object is not a T,
            // rather than returning null.
            return (T)_assets[assetBundleName][assetName];
        }
    }
}
