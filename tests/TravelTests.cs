/*
 * Starts the mod once inside the stubs with a second asset handler that adds OtherModStops to the
 * stops asset, then checks the API states, the stops a network lists, and what a ticket does. The
 * constructor empties that dictionary and the received mail and returns the player to the station;
 * money, mailbox and days carry over between tests.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Pathoschild.Stardew.CentralStation;
using Pathoschild.Stardew.CentralStation.Framework;
using Pathoschild.Stardew.CentralStation.Framework.ContentModels;
using StardewModdingAPI;
using StardewValley;
using Xunit;

namespace Tests
{
    public sealed class TravelTests
    {
        private const string Station = TravelValidationApi.StationLocation;

        private static readonly Dictionary<string, StopModel> OtherModStops = new();
        private static readonly ModEntry Mod = StartMod();

        public TravelTests()
        {
            OtherModStops.Clear();
            Game1.player.mailReceived.Clear();
            Game1.currentLocation = Game1.getLocationFromName(Station);
        }

        [Fact]
        public void TestInterfacePassesAndRestoresThePlayer()
        {
            var api = (TravelValidationApi)Mod.GetApi();
            Game1.player.mailbox.Add("willyBoatFixed");
            Assert.Equal(("READY", "READY", "PASSED"), (api.Preflight("")["State"], api.Setup("")["State"], api.Verify("")["State"]));
            // After the API calls, the mailbox, received mail and day count must be as the test
            // set them.
            Assert.Equal(("willyBoatFixed", 0, 0u), (string.Join(",", Game1.player.mailbox), Game1.player.mailReceived.Count, Game1.stats.DaysPlayed));
        }

        /// <summary>Default stops lead here (station), are locked (Desert) or on another network (Railroad).</summary>
        [Fact]
        public void AvailableStopsShareANetworkHaveAnOwnerPassTheirConditionAndLeaveHere()
        {
            ModHelper.LoadedMods.Add("other.Loaded");
            // Town shares the Bus bit and its owner is loaded, so it is listed; Mine is train only
            // and Beach's owner was never marked loaded.
            OtherModStops["other.Loaded_Town"] = new() { ToLocation = "Town", Network = StopNetworks.Bus | StopNetworks.Boat };
            OtherModStops["other.Loaded_Mine"] = new() { ToLocation = "Mine", Network = StopNetworks.Train };
            OtherModStops["other.Missing_Beach"] = new() { ToLocation = "Beach", Network = StopNetworks.Bus };
            IEnumerable<string> available = new StopManager(Mod.Helper).GetAvailableStops(StopNetworks.Bus).Select(pair => pair.Key);
            Assert.Equal(new[] { "dortatro.QuantumFarm.Travel_BusStop", "other.Loaded_Town" }, available);
            Assert.Equal("FAILED", ((TravelValidationApi)Mod.GetApi()).Verify("")["State"]);
        }

        [Fact]
        public void TravelChargesTheFareAndLandsOnTheStopsTileTheBusDoorOrBelowTheTicketTile()
        {
            Game1.player.mailReceived.Add("ccVault");
            Game1.player.Money = 100;
            // 100g is short of Desert's 500g fare, so the player stays at 0,0 facing up with money
            // unchanged.
            Travel("dortatro.QuantumFarm.Travel_Desert");
            Assert.Equal((Station, Point.Zero, 0, 100), Player());
            Travel("dortatro.QuantumFarm.Travel_BusStop");
            Assert.Equal(("BusStop", new Point(12, 10), 2, 100), Player());
            // From BusStop the station stop is offered, landing one tile below the ticket tile at
            // 5,3.
            Travel(Station);
            Assert.Equal((Station, new Point(5, 4), 2, 100), Player());
            Game1.player.Money = 600;
            // With 600g the 500g fare is paid and Desert's own ToTile is used.
            Travel("dortatro.QuantumFarm.Travel_Desert");
            Assert.Equal(("Desert", new Point(18, 27), 2, 100), Player());
        }

        /// <summary>Starts the mod as the loader does, and another mod that adds the test's stops.</summary>
        private static ModEntry StartMod()
        {
            ModEntry mod = new() { Helper = new ModHelper() };
            mod.Entry(mod.Helper);
            // Runs on every stops load after the mod's own handler; with no cache each load
            // rebuilds the defaults, and Add throws on a key already present.
            mod.Helper.Events.Content.AssetRequested += (sender, e) =>
            {
                if (e.NameWithoutLocale.IsEquivalentTo(StopManager.StopsAsset))
                    e.Edit(asset => OtherModStops.ToList().ForEach(pair => asset.GetData<Dictionary<string, StopModel>>().Add(pair.Key, pair.Value)));
            };
            return mod;
        }

        private static void Travel(string stopId)
        {
            // Tile actions are found by name alone, so the menu opens wherever the player is.
            Game1.currentLocation.performAction(Station, Game1.player, default);
            Game1.currentLocation.answerDialogue(stopId);
        }

        private static (string, Point, int, int) Player() => (Game1.currentLocation.Name, Game1.player.TilePoint, Game1.player.FacingDirection, Game1.player.Money);
    }
}
