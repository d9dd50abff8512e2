using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Pathoschild.Stardew.CentralStation;
using Pathoschild.Stardew.CentralStation.Framework;
using Pathoschild.Stardew.CentralStation.Framework.ContentModels;
using StardewModdingAPI;
using StardewValley;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public sealed class TravelTests
    {
        private const string Station = "dortatro.QuantumFarm.Travel_CentralStation";

        /// <summary>The stops that another mod adds to the stops asset in this test.</summary>
        private static readonly Dictionary<string, StopModel> OtherModStops = new();
        private static readonly ModEntry Mod = StartMod();
        private readonly TravelValidationApi Api = (TravelValidationApi)Mod.GetApi();

        /// <summary>Loads a fresh save: day one, no money, no mail, in the station.</summary>
        public TravelTests()
        {
            OtherModStops.Clear();
            Game1.player.mailReceived.Clear();
            Game1.player.Money = 0;
            Game1.stats.DaysPlayed = 1;
            Game1.currentLocation = Game1.getLocationFromName(Station);
        }

        [Fact]
        public void TestInterfacePassesAndRestoresThePlayer()
        {
            Game1.player.mailbox.Add("willyBoatFixed");
            IDictionary<string, string> verify = this.Api.Verify("test");
            Assert.Equal("PASSED", verify["State"]);
            Assert.DoesNotContain("False", verify.Values);
            Assert.Equal("READY", this.Api.Preflight("test")["State"]);
            Assert.Equal("READY", this.Api.Setup("test")["State"]);
            Assert.Equal(new[] { "willyBoatFixed" }, Game1.player.mailbox);
            Assert.Empty(Game1.player.mailReceived);
            Assert.Equal(1u, Game1.stats.DaysPlayed);
        }

        [Fact]
        public void AnotherModsSeventhStopFailsTheCheck()
        {
            OtherModStops["other.Mod_Town"] = new() { ToLocation = "Town", Network = StopNetworks.Bus };
            Assert.Equal("FAILED", this.Api.Verify("test")["State"]);
        }

        /// <summary>The default stops lead here (the station), are locked (Desert) or on another network (Railroad).</summary>
        [Fact]
        public void AvailableStopsShareANetworkHaveAnOwnerPassTheirConditionAndLeaveHere()
        {
            ModHelper.LoadedMods.Add("other.Loaded");
            OtherModStops["other.Loaded_Town"] = new() { ToLocation = "Town", Network = StopNetworks.Bus | StopNetworks.Boat };
            OtherModStops["other.Loaded_Mine"] = new() { ToLocation = "Mine", Network = StopNetworks.Train };
            OtherModStops["other.Missing_Beach"] = new() { ToLocation = "Beach", Network = StopNetworks.Bus };
            Assert.Equal(
                new[] { "dortatro.QuantumFarm.Travel_BusStop", "other.Loaded_Town" },
                new StopManager(Mod.Helper).GetAvailableStops(StopNetworks.Bus).Select(pair => pair.Key));
        }

        [Fact]
        public void ContentIdPolicyRules()
        {
            Assert.True(ContentIdPolicy.IsValid("other.Mod_Stop", true));
            Assert.False(ContentIdPolicy.IsValid("other.Mod_Stop", false));
            Assert.True(ContentIdPolicy.IsValid("dortatro.QuantumFarm.Travel_Stop", false));
            Assert.False(ContentIdPolicy.IsValid("dortatro.QuantumFarm.Travel", false));
            Assert.True(ContentIdPolicy.IsValid("dortatro.QuantumFarm.Travel", false, true));
        }

        [Fact]
        public void TravelChargesTheFareOrRefusesIt()
        {
            Game1.player.mailReceived.Add("ccVault");
            Game1.player.Money = 100;
            var before = Player();
            Travel("dortatro.QuantumFarm.Travel_Desert");
            Assert.Equal(before, Player());
            Game1.player.Money = 600;
            Travel("dortatro.QuantumFarm.Travel_Desert");
            Assert.Equal(("Desert", new Point(18, 27), 2, 100), Player());
        }

        [Fact]
        public void StopWithoutTileLandsAtTheBusDoorOrBelowTheTicketTile()
        {
            Travel("dortatro.QuantumFarm.Travel_BusStop");
            Assert.Equal(("BusStop", new Point(12, 10), 2, 0), Player());
            Travel(Station);
            Assert.Equal((Station, new Point(5, 4), 2, 0), Player());
        }

        [Fact]
        public void ArrivalTileOrder()
        {
            Point configured = new(1, 1), action = new(2, 2), busDoor = new(3, 3), warp = new(4, 4);
            Assert.Equal(configured, TravelArrivalPolicy.Choose(configured, action, busDoor, warp));
            Assert.Equal(action, TravelArrivalPolicy.Choose(null, action, busDoor, warp));
            Assert.Equal(busDoor, TravelArrivalPolicy.Choose(null, null, busDoor, warp));
            Assert.Equal(warp, TravelArrivalPolicy.Choose(null, null, null, warp));
        }

        /// <summary>Starts the mod as the loader does, beside another mod that adds stops.</summary>
        private static ModEntry StartMod()
        {
            ModHelper.LoadedMods.Add("dortatro.QuantumFarm");
            ModEntry mod = new() { Helper = new ModHelper() };
            mod.Entry(mod.Helper);
            mod.Helper.Events.Content.AssetRequested += (sender, e) =>
            {
                if (e.NameWithoutLocale.IsEquivalentTo(StopManager.StopsAsset))
                    e.Edit(asset => OtherModStops.ToList().ForEach(pair => asset.GetData<Dictionary<string, StopModel>>().Add(pair.Key, pair.Value)));
            };
            return mod;
        }

        /// <summary>Activates the ticket action where the player stands and picks the stop.</summary>
        private static void Travel(string stopId)
        {
            GameLocation location = Game1.currentLocation;
            location.performAction(Station, Game1.player, default);
            location.answerDialogue(Game1.questionChoices.Single(choice => choice.responseKey == stopId));
        }

        private static (string Location, Point Tile, int Facing, int Money) Player()
        {
            return (Game1.currentLocation.Name, Game1.player.TilePoint, Game1.player.FacingDirection, Game1.player.Money);
        }
    }
}
