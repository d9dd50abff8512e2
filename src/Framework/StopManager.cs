/*
 * Lists the stops a ticket can be bought for: each call asks the content helper for the stops
 * asset and filters it lazily, so the checks use the location and player current when the result
 * is enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using Pathoschild.Stardew.CentralStation.Framework.ContentModels;
using StardewModdingAPI;
using StardewValley;

namespace Pathoschild.Stardew.CentralStation.Framework
{
    internal sealed class StopManager
    {
        public const string StopsAsset = "Mods/dortatro.QuantumFarm.Travel/Stops";
        private readonly IModHelper Helper;

        public StopManager(IModHelper helper)
        {
            this.Helper = helper;
        }

        public IEnumerable<KeyValuePair<string, StopModel>> GetAvailableStops(StopNetworks networks)
        {
            return this.Helper.GameContent.Load<Dictionary<string, StopModel>>(StopsAsset).Where(pair =>
                (pair.Value.Network & networks) != 0
                && ContentIdPolicy.IsValid(pair.Key, this.Helper.ModRegistry.IsLoaded(pair.Key.Split('_')[0]))
                && GameStateQuery.CheckConditions(pair.Value.Condition, Game1.currentLocation, Game1.player)
                && pair.Value.ToLocation != Game1.currentLocation.Name);
        }
    }
}
