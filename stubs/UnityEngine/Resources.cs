// Part of the engine stand-in (a stand-in for Unity's UnityEngine assembly).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Loads the placeholder prefabs under DataPath/Resources (see Placeholders): Load("UI/UI_Login")
    /// reads DataPath/Resources/UI/UI_Login.prefab. The result is an asset: Instantiate puts a copy in the scene.
    /// </summary>
    public static class Resources
    {
        public static Object Load(string path)
        {
            return Placeholders.Load(path, null);
        }

        public static ResourceRequest LoadAsync(string path)
        {
            return new ResourceRequest(Load(path));
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation();
        }
    }

    /// <summary>
    /// A bundle file is a placeholder too: its assets are the placeholder prefabs found by name anywhere
    /// under DataPath/Resources (NAME.prefab); a missing asset of an art type loads blank.
    /// </summary>
    public sealed class AssetBundle : Object
    {
        private bool _unloaded;

        internal AssetBundle(string bundleName)
        {
            name = bundleName;
            Engine.RegisterAsset(this);
        }

        public AssetBundleRequest LoadAsync(string name, Type type)
        {
            return new AssetBundleRequest(_unloaded || IsDestroyed ? null : Placeholders.LoadByName(name, type));
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            _unloaded = true;
        }
    }
}
