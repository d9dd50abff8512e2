// Stand-in for the mod loader (SMAPI): every content load raises AssetRequested, with no cache.
using System;
using System.Collections.Generic;
using StardewModdingAPI.Events;

namespace StardewModdingAPI
{
    public abstract class Mod
    {
        public IModHelper Helper { get; set; }

        public abstract void Entry(IModHelper helper);

        public virtual object GetApi() => null;
    }

    public interface IModHelper
    {
        ModHelper Events { get; }
        ModHelper GameContent { get; }
        ModHelper ModRegistry { get; }
    }

    public enum AssetLoadPriority { Exclusive }

    public sealed class ModHelper : IModHelper
    {
        private static event EventHandler<AssetRequestedEventArgs> Requested;

        public static HashSet<string> LoadedMods { get; } = new();
        public ModHelper Events => this;
        public ModHelper Content => this;
        public ModHelper GameContent => this;
        public ModHelper ModRegistry => this;

        public event EventHandler<AssetRequestedEventArgs> AssetRequested { add => Requested += value; remove => Requested -= value; }

        public bool IsLoaded(string uniqueId) => LoadedMods.Contains(uniqueId);

        public T Load<T>(string assetName)
        {
            AssetRequestedEventArgs e = new() { NameWithoutLocale = new AssetName(assetName) };
            Requested?.Invoke(null, e);
            // An asset nothing loads becomes a new empty T here; SMAPI instead fails when neither
            // a mod nor the game provides it.
            AssetData asset = new() { Data = e.Loader?.Invoke() ?? Activator.CreateInstance(typeof(T)) };
            e.Edits.ForEach(edit => edit(asset));
            return (T)asset.Data;
        }
    }
}

namespace StardewModdingAPI.Events
{
    public sealed class AssetRequestedEventArgs : EventArgs
    {
        internal readonly List<Action<AssetData>> Edits = new();
        internal Func<object> Loader;

        public AssetName NameWithoutLocale { get; init; }

        /// <summary>
        /// Priority is ignored, last loader winning; SMAPI weighs it across mods loading one asset.
        /// </summary>
        public void LoadFrom(Func<object> load, AssetLoadPriority priority) => this.Loader = load;

        public void Edit(Action<AssetData> apply) => this.Edits.Add(apply);
    }

    public sealed record AssetName(string Name)
    {
        public bool IsEquivalentTo(string name) => string.Equals(this.Name, name, StringComparison.OrdinalIgnoreCase);
    }

    public sealed class AssetData
    {
        public object Data { get; set; }

        public T GetData<T>() => (T)this.Data;
    }
}
