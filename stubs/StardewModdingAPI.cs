// Stand-in for the mod loader (SMAPI): the Mod base class and one helper, shared by every mod, for
// the loaded-mod registry and the content pipeline. Each load raises AssetRequested (no cache), then
// applies the requested load, else an empty asset, and the requested edits.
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

        /// <summary>The unique IDs of the mods that the loader has loaded.</summary>
        public static HashSet<string> LoadedMods { get; } = new();

        public ModHelper Events => this;
        public ModHelper Content => this;
        public ModHelper GameContent => this;
        public ModHelper ModRegistry => this;

        public event EventHandler<AssetRequestedEventArgs> AssetRequested { add => Requested += value; remove => Requested -= value; }

        public bool IsLoaded(string uniqueId) => LoadedMods.Contains(uniqueId);

        public T Load<T>(string assetName)
        {
            AssetRequestedEventArgs e = new(assetName);
            Requested?.Invoke(null, e);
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

        internal AssetRequestedEventArgs(string name) => this.NameWithoutLocale = new AssetName(name);

        public AssetName NameWithoutLocale { get; }

        public void LoadFrom(Func<object> load, AssetLoadPriority priority) => this.Loader = load;

        public void Edit(Action<AssetData> apply) => this.Edits.Add(apply);
    }

    public sealed record AssetName(string Name)
    {
        public bool IsEquivalentTo(string assetName) => string.Equals(this.Name, assetName, StringComparison.OrdinalIgnoreCase);
    }

    public sealed class AssetData
    {
        public object Data { get; set; }

        public T GetData<T>() => (T)this.Data;
    }
}
