/*
 * Checks that the travel content is in place and reports the result as string key/value pairs.
 * Preflight, Setup and Verify each run the same check and differ only in the success label. Update
 * reports COMPLETE without checking, and Cleanup does nothing. The check loads location data, stop
 * data and the travel map. It then requires an exact registration and an exact six-stop table,
 * progression conditions that lock and unlock correctly, at least one available destination, at
 * least three map layers and a tile whose action mentions the station. The progression checks
 * briefly change the master player's mail lists and the days-played stat, and restore them in
 * finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Netcode;
using Pathoschild.Stardew.CentralStation.Framework;
using Pathoschild.Stardew.CentralStation.Framework.ContentModels;
using StardewModdingAPI;
using StardewValley;
using StardewValley.GameData.Locations;
using xTile;
using xTile.Layers;
using xTile.ObjectModel;

namespace Pathoschild.Stardew.CentralStation
{
    public sealed class TravelValidationApi
    {
        /// <summary>
        /// Serves as the location ID, as the station's own stop ID, and as the substring that a
        /// return-warp tile's Action property must contain.
        /// </summary>
        internal const string StationLocation = "dortatro.QuantumFarm.Travel_CentralStation";
        private readonly IModHelper Helper;
        /// <summary>
        /// Supplies the availability-filtered stop list used for the destination check.
        /// </summary>
        private readonly StopManager StopManager;

        internal TravelValidationApi(IModHelper helper, StopManager stopManager)
        {
            this.Helper = helper;
            this.StopManager = stopManager;
        }

        /// <summary>
        /// Runs the full status check; State is READY only if every check passes.
        /// </summary>
        public IDictionary<string, string> Preflight(string suiteId)
        {
            return this.Status("READY");
        }

        public IDictionary<string, string> Setup(string suiteId)
        {
            return this.Status("READY");
        }

        public IDictionary<string, string> Update(string suiteId)
        {
            // Reports completion without running any check.
            return new Dictionary<string, string> { ["State"] = "COMPLETE" };
        }

        public IDictionary<string, string> Verify(string suiteId)
        {
            // Runs the same checks as Preflight, but reports PASSED on success.
            return this.Status("PASSED");
        }

        public void Cleanup(string suiteId)
        {
        }

        /// <summary>
        /// State is successState only if every check passes, otherwise FAILED; the other entries
        /// expose each check separately so a failure can be traced to its cause.
        /// </summary>
        private IDictionary<string, string> Status(string successState)
        {
            // All three assets are loaded on every call rather than held in fields.
            var locations = Game1.content.Load<Dictionary<string, LocationData>>("Data/Locations");
            var stops = Game1.content.Load<Dictionary<string, StopModel>>("Mods/dortatro.QuantumFarm.Travel/Stops");
            Map map = this.Helper.GameContent.Load<Map>("Maps/dortatro.QuantumFarm.Travel");
            // Requires both the entry and a CreateOnLoad map path equal to the travel map; a null
            // CreateOnLoad makes the comparison false.
            bool locationRegistered = locations.TryGetValue(StationLocation, out LocationData location)
                && location.CreateOnLoad?.MapPath == "Maps/dortatro.QuantumFarm.Travel";
            // The count of 6 rejects any extra stop, and each IsStop compares every field; for
            // example, the Desert stop must cost 500, arrive at (18, 27) and face down.
            bool exactStops = stops.Count == 6
                && IsStop(stops, StationLocation, StationLocation, StopNetworks.Train | StopNetworks.Bus | StopNetworks.Boat, 0, null, null, "down")
                && IsStop(stops, "dortatro.QuantumFarm.Travel_BoatTunnel", "BoatTunnel", StopNetworks.Boat, 0, "PLAYER_HAS_MAIL Host willyBoatFixed", null, "down")
                && IsStop(stops, "dortatro.QuantumFarm.Travel_GingerIsland", "IslandSouth", StopNetworks.Boat, 1000, "PLAYER_HAS_MAIL Host willyBoatFixed", new Point(21, 43), "up")
                && IsStop(stops, "dortatro.QuantumFarm.Travel_BusStop", "BusStop", StopNetworks.Bus, 0, null, null, "down")
                && IsStop(stops, "dortatro.QuantumFarm.Travel_Desert", "Desert", StopNetworks.Bus, 500, "LOCATION_ACCESSIBLE Desert", new Point(18, 27), "down")
                && IsStop(stops, "dortatro.QuantumFarm.Travel_Railroad", "Railroad", StopNetworks.Train, 0, "LOCATION_ACCESSIBLE Railroad", null, "down");
            // Stops with a blank condition are skipped; every other condition must be one of the
            // three listed strings.
            bool exactConditions = stops.Values.Where(stop => !string.IsNullOrWhiteSpace(stop.Condition)).All(stop =>
                stop.Condition is "PLAYER_HAS_MAIL Host willyBoatFixed" or "LOCATION_ACCESSIBLE Desert" or "LOCATION_ACCESSIBLE Railroad");
            bool progressionBehaves = ValidateProgressionLocksAndUnlocks();
            // Passes if the stop manager returns at least one stop across all three networks.
            bool hasDestination = this.StopManager.GetAvailableStops(StopNetworks.Train | StopNetworks.Bus | StopNetworks.Boat).Any();
            bool returnWarp = HasReturnWarp(map, out _);
            bool passed = locationRegistered && exactStops && exactConditions && progressionBehaves && hasDestination
                && map.Layers.Count >= 3 && returnWarp;
            return new Dictionary<string, string>
            {
                ["State"] = passed ? successState : "FAILED",
                ["Scenario"] = "owned travel stops, fares, networks, and progression restrictions",
                ["LocationRegistered"] = locationRegistered.ToString(),
                ["DefaultStops"] = stops.Count.ToString(),
                ["ExactDefaultStops"] = exactStops.ToString(),
                ["ProgressionConditions"] = exactConditions.ToString(),
                ["ProgressionLocksAndUnlocks"] = progressionBehaves.ToString(),
                ["MenuHasDestination"] = hasDestination.ToString(),
                ["MapLayers"] = map.Layers.Count.ToString(),
                ["ReturnWarp"] = returnWarp.ToString(),
                ["LastAssertion"] = hasDestination
                    ? returnWarp ? "Central Station menu and owned return route are available." : "Central Station return route is missing."
                    : "Central Station has no destination that survives the ticket-menu availability filter.",
            };
        }

        /// <summary>
        /// The &amp;&amp; chain stops at the first failing check; the Desert condition is tested by
        /// toggling the ccVault mail flag.
        /// </summary>
        private static bool ValidateProgressionLocksAndUnlocks()
        {
            return ValidateMailCondition("PLAYER_HAS_MAIL Host willyBoatFixed", "willyBoatFixed")
                && ValidateMailCondition("LOCATION_ACCESSIBLE Desert", "ccVault")
                && ValidateRailroadCondition();
        }

        /// <summary>
        /// Passes only if the condition is false without mailId and true once mailId is in
        /// mailReceived; the three flags record where the mail was beforehand.
        /// </summary>
        private static bool ValidateMailCondition(string condition, string mailId)
        {
            Farmer player = Game1.MasterPlayer;
            bool wasReceived = player.mailReceived.Contains(mailId);
            bool wasInMailbox = player.mailbox.Contains(mailId);
            bool wasForTomorrow = player.mailForTomorrow.Contains(mailId);
            try
            {
                // Removing the mail from all three lists ensures the locked check sees no copy of
                // it.
                player.mailReceived.Remove(mailId);
                player.mailbox.Remove(mailId);
                player.mailForTomorrow.Remove(mailId);
                bool locked = !GameStateQuery.CheckConditions(condition, Game1.currentLocation, Game1.player);
                player.mailReceived.Add(mailId);
                bool unlocked = GameStateQuery.CheckConditions(condition, Game1.currentLocation, Game1.player);
                return locked && unlocked;
            }
            finally
            {
                player.mailReceived.Remove(mailId);
                player.mailbox.Remove(mailId);
                player.mailForTomorrow.Remove(mailId);
                if (wasReceived)
                    player.mailReceived.Add(mailId);
                if (wasInMailbox)
                    player.mailbox.Add(mailId);
                if (wasForTomorrow)
                    player.mailForTomorrow.Add(mailId);
            }
        }

        /// <summary>
        /// Tests the boundary of the Railroad condition: locked at day 31, unlocked at day 32.
        /// </summary>
        private static bool ValidateRailroadCondition()
        {
            uint previousDays = Game1.stats.DaysPlayed;
            try
            {
                Game1.stats.DaysPlayed = 31u;
                bool locked = !GameStateQuery.CheckConditions("LOCATION_ACCESSIBLE Railroad", Game1.currentLocation, Game1.player);
                Game1.stats.DaysPlayed = 32u;
                bool unlocked = GameStateQuery.CheckConditions("LOCATION_ACCESSIBLE Railroad", Game1.currentLocation, Game1.player);
                return locked && unlocked;
            }
            finally
            {
                // Restores the real day count even if a query throws.
                Game1.stats.DaysPlayed = previousDays;
            }
        }

        /// <summary>
        /// Returns false for a missing ID; a null expected condition or tile requires the stop's
        /// value to be null too.
        /// </summary>
        private static bool IsStop(IReadOnlyDictionary<string, StopModel> stops, string id, string location, StopNetworks network, int cost, string condition, Point? tile, string facing)
        {
            return stops.TryGetValue(id, out StopModel stop)
                && stop.ToLocation == location
                && stop.Network == network
                && stop.Cost == cost
                && stop.Condition == condition
                && stop.ToTile == tile
                && stop.ToFacingDirection == facing;
        }

        /// <summary>
        /// Scans the layers in order, each column by x then each row by y, skips empty tiles, and
        /// returns the first tile whose Action contains the station ID (ordinal match).
        /// </summary>
        internal static bool HasReturnWarp(Map map, out Point actionTile)
        {
            foreach (Layer layer in map.Layers)
            {
                for (int x = 0; x < layer.LayerWidth; x++)
                {
                    for (int y = 0; y < layer.LayerHeight; y++)
                    {
                        if (layer.Tiles[x, y] is { } tile
                            && tile.Properties.TryGetValue("Action", out PropertyValue action)
                            && action.ToString().Contains(StationLocation, StringComparison.Ordinal))
                        {
                            actionTile = new Point(x, y);
                            return true;
                        }
                    }
                }
            }
            // A default Point is (0, 0), so callers must check the return value before using
            // actionTile.
            actionTile = default;
            return false;
        }
    }
}
