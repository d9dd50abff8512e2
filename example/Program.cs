// The loader's part, the harness's, then the ticket menu.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using StardewModdingAPI;
using StardewValley;

// Reads manifest.json next to the program and marks its UniqueID as loaded before the mod starts,
// so ModRegistry.IsLoaded reports that id as present.
JsonElement manifest = JsonDocument.Parse(File.ReadAllText(AppContext.BaseDirectory + "manifest.json")).RootElement;
ModHelper.LoadedMods.Add(manifest.GetProperty("UniqueID").GetString());
// Single throws unless the assembly holds exactly one Mod subclass.
Type entry = Assembly.LoadFrom(AppContext.BaseDirectory + manifest.GetProperty("EntryDll").GetString()).GetTypes().Single(type => type.IsSubclassOf(typeof(Mod)));
Mod mod = (Mod)Activator.CreateInstance(entry);
mod.Helper = new ModHelper();
mod.Entry(mod.Helper);

Farmer player = Game1.player;
// Options are read in pairs such as --money 600, and unknown ones are skipped; an unpaired last
// argument is not read here but kept as the ticket to answer.
for (int i = 0; i < args.Length - 1; i += 2)
{
    switch (args[i])
    {
        case "--days": Game1.stats.DaysPlayed = uint.Parse(args[i + 1]); break;
        case "--money": player.Money = int.Parse(args[i + 1]); break;
        case "--mail": player.mailReceived.Add(args[i + 1]); break;
    }
}
const string station = "dortatro.QuantumFarm.Travel_CentralStation";
GameLocation location = Game1.currentLocation = Game1.getLocationFromName(station);

object api = mod.GetApi();
foreach (string method in new[] { "Preflight", "Setup", "Update", "Verify", "Cleanup" })
{
    Console.WriteLine(method);
    // Each method is found by name and given one string; a result that is not a string dictionary
    // prints nothing.
    foreach (var pair in api.GetType().GetMethod(method).Invoke(api, new[] { "example" }) as IDictionary<string, string> ?? new Dictionary<string, string>())
        Console.WriteLine($"  {pair.Key}: {pair.Value}");
}

// Runs the station's tile action with tile 0,0, which fills Game1.questionChoices with the stops
// on offer.
location.performAction(station, player, default);
foreach (Response choice in Game1.questionChoices)
    Console.WriteLine($"Ticket {choice.responseKey}: {choice.responseText}");
if (args.Length % 2 == 1)
    location.answerDialogue(args[^1]);
Console.WriteLine($"Player in {Game1.currentLocation.Name} at {player.TilePoint.X}, {player.TilePoint.Y} facing {new[] { "up", "right", "down", "left" }[player.FacingDirection]} with {player.Money} money");
