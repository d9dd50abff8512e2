/*
 * Adds a central station by answering asset requests: the station joins Data/Locations with a
 * small map holding one ticket tile, and default stops are supplied. The ticket tile runs
 * OnTicketAction, which snapshots stops on every network into a question menu whose answer goes to
 * Travel to charge the fare and warp the player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Pathoschild.Stardew.CentralStation.Framework;
using Pathoschild.Stardew.CentralStation.Framework.ContentModels;
using StardewModdingAPI;
using StardewModdingAPI.Events;
using StardewValley;
using StardewValley.GameData.Locations;
using xTile;
using xTile.Layers;

namespace Pathoschild.Stardew.CentralStation
{
    internal sealed class ModEntry : Mod
    {
        /// <summary>
        /// This one id serves as location name, tile action key, the ticket tile's Action value and
        /// a stop key, so these stay equal.
        /// </summary>
        private const string StationId = TravelValidationApi.StationLocation;
        private const string MapAsset = "Maps/dortatro.QuantumFarm.Travel";

        /// <summary>The bus door tile on the game's BusStop map.</summary>
        private static readonly Point BusDoorTile = new(12, 10);

        private StopManager StopManager;

        public override void Entry(IModHelper helper)
        {
            this.StopManager = new StopManager(helper);
            helper.Events.Content.AssetRequested += this.OnAssetRequested;
            GameLocation.RegisterTileAction(StationId, this.OnTicketAction);
        }

        public override object GetApi()
        {
            return new TravelValidationApi(this.Helper, this.StopManager);
        }

        private void OnAssetRequested(object sender, AssetRequestedEventArgs e)
        {
            if (e.NameWithoutLocale.IsEquivalentTo("Data/Locations"))
                e.Edit(asset => asset.GetData<Dictionary<string, LocationData>>()[StationId] = new() { CreateOnLoad = new() { MapPath = MapAsset } });
            else if (e.NameWithoutLocale.IsEquivalentTo(MapAsset))
                e.LoadFrom(BuildMap, AssetLoadPriority.Exclusive);
            else if (e.NameWithoutLocale.IsEquivalentTo(StopManager.StopsAsset))
                e.LoadFrom(BuildStops, AssetLoadPriority.Exclusive);
        }

        private static Map BuildMap()
        {
            Map map = new();
            foreach (string layerId in new[] { "Back", "Buildings", "Front" })
                map.Layers.Add(new Layer(layerId, 10, 10));
            // Layer 1 is Buildings by the order above; tiles are indexed [x, y], so the ticket
            // sits at 5,3 and the tests expect arrival at 5,4 below it.
            map.Layers[1].Tiles[5, 3] = new Tile { Properties = { ["Action"] = new(StationId) } };
            return map;
        }

        private static Dictionary<string, StopModel> BuildStops()
        {
            // The station's own stop is on every network but drops out while the player is in the
            // station, since its destination is then the current location.
            return new()
            {
                [StationId] = new() { ToLocation = StationId, Network = StopNetworks.Train | StopNetworks.Bus | StopNetworks.Boat },
                ["dortatro.QuantumFarm.Travel_BoatTunnel"] = new() { ToLocation = "BoatTunnel", Network = StopNetworks.Boat, Condition = "PLAYER_HAS_MAIL Host willyBoatFixed" },
                ["dortatro.QuantumFarm.Travel_GingerIsland"] = new() { ToLocation = "IslandSouth", Network = StopNetworks.Boat, Cost = 1000, Condition = "PLAYER_HAS_MAIL Host willyBoatFixed", ToTile = new Point(21, 43), ToFacingDirection = "up" },
                ["dortatro.QuantumFarm.Travel_BusStop"] = new() { ToLocation = "BusStop", Network = StopNetworks.Bus },
                ["dortatro.QuantumFarm.Travel_Desert"] = new() { ToLocation = "Desert", Network = StopNetworks.Bus, Cost = 500, Condition = "LOCATION_ACCESSIBLE Desert", ToTile = new Point(18, 27) },
                ["dortatro.QuantumFarm.Travel_Railroad"] = new() { ToLocation = "Railroad", Network = StopNetworks.Train, Condition = "LOCATION_ACCESSIBLE Railroad" },
            };
        }

        private bool OnTicketAction(GameLocation location, string[] args, Farmer who, Point tile)
        {
            // Materialized now, so the answer is looked up in this snapshot and not re-checked; an
            // unknown answer key throws.
            Dictionary<string, StopModel> stops = new(this.StopManager.GetAvailableStops(StopNetworks.Train | StopNetworks.Bus | StopNetworks.Boat));
            location.createQuestionDialogue(
                "Where to?",
                stops.Select(pair => new Response(pair.Key, $"{pair.Value.ToLocation} ({pair.Value.Cost}g)")).ToArray(),
                (farmer, answer) => this.Travel(farmer, stops[answer]));
            return true;
        }

        private void Travel(Farmer who, StopModel stop)
        {
            // Too little money only shows a message: nothing is charged and the player stays put.
            if (who.Money < stop.Cost)
            {
                Game1.drawObjectDialogue($"You need {stop.Cost}g for this ticket.");
                return;
            }
            Point? belowTicket = TravelValidationApi.HasReturnWarp(Game1.getLocationFromName(stop.ToLocation).Map, out Point ticket) ? ticket + new Point(0, 1) : null;
            Point? busDoor = stop.Network.HasFlag(StopNetworks.Bus) && stop.ToLocation == "BusStop" ? BusDoorTile : null;
            // The tests expect ToTile for Desert, the bus door for BusStop and one tile below the
            // ticket for the station; Point.Zero is passed when the location has no default
            // arrival tile.
            Point tile = TravelArrivalPolicy.Choose(stop.ToTile, belowTicket, busDoor, GameLocation.GetData(stop.ToLocation)?.DefaultArrivalTile ?? Point.Zero);
            who.Money -= stop.Cost;
            // Facing is the index in up, right, down, left, so the default down gives 2 and
            // unknown text gives -1.
            Game1.warpFarmer(stop.ToLocation, tile.X, tile.Y, Array.IndexOf(new[] { "up", "right", "down", "left" }, stop.ToFacingDirection));
        }
    }
}
