// The loader's part and the harness's: loads the mod from its manifest and a save, calls the test
// interface, then activates the station's ticket action and picks the given stop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using StardewModdingAPI;
using StardewValley;

namespace Example
{
    internal static class Program
    {
        /// <summary>Arguments: [--days N] [--money N] [--mail FLAG]... [STOP_ID]</summary>
        private static void Main(string[] args)
        {
            string folder = AppContext.BaseDirectory;
            JsonElement manifest = JsonDocument.Parse(File.ReadAllText(Path.Combine(folder, "manifest.json"))).RootElement;
            ModHelper.LoadedMods.Add(manifest.GetProperty("UniqueID").GetString());
            Type entry = Assembly.LoadFrom(Path.Combine(folder, manifest.GetProperty("EntryDll").GetString())).GetTypes().Single(type => type.IsSubclassOf(typeof(Mod)));
            Mod mod = (Mod)Activator.CreateInstance(entry);
            mod.Helper = new ModHelper();
            mod.Entry(mod.Helper);

            Farmer player = Game1.player;
            string stopId = null;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--days": Game1.stats.DaysPlayed = uint.Parse(args[++i]); break;
                    case "--money": player.Money = int.Parse(args[++i]); break;
                    case "--mail": player.mailReceived.Add(args[++i]); break;
                    default: stopId = args[i]; break;
                }
            }
            const string station = "dortatro.QuantumFarm.Travel_CentralStation";
            GameLocation location = Game1.currentLocation = Game1.getLocationFromName(station);

            object api = mod.GetApi();
            foreach (string method in new[] { "Preflight", "Setup", "Update", "Verify", "Cleanup" })
            {
                Console.WriteLine(method);
                object result = api.GetType().GetMethod(method).Invoke(api, new object[] { "example" });
                foreach (var pair in result as IDictionary<string, string> ?? new Dictionary<string, string>())
                    Console.WriteLine($"  {pair.Key}: {pair.Value}");
            }

            location.performAction(station, player, default);
            foreach (Response choice in Game1.questionChoices)
                Console.WriteLine($"Ticket {choice.responseKey}: {choice.responseText}");
            if (stopId != null)
                location.answerDialogue(Game1.questionChoices.Single(choice => choice.responseKey == stopId));
            string facing = new[] { "up", "right", "down", "left" }[player.FacingDirection];
            Console.WriteLine($"Player in {Game1.currentLocation.Name} at {player.TilePoint.X}, {player.TilePoint.Y} facing {facing} with {player.Money} money");
        }
    }
}
