// Stand-in for the game (Stardew Valley, its game data and Netcode), with one player.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Netcode;
using StardewModdingAPI;
using StardewValley.GameData.Locations;
using xTile;

namespace Netcode
{
    public sealed class NetStringList : List<string> { }
}

namespace StardewValley.GameData.Locations
{
    public sealed class LocationData
    {
        public CreateLocationData CreateOnLoad { get; set; }
        public Point? DefaultArrivalTile { get; set; }
    }

    public sealed class CreateLocationData
    {
        public string MapPath { get; set; }
    }
}

namespace StardewValley
{
    public static class Game1
    {
        private static readonly Dictionary<string, GameLocation> Locations = new();
        public static ModHelper content = new();
        public static Farmer player = new();
        public static Stats stats = new();
        public static GameLocation currentLocation;
        public static Response[] questionChoices;

        public static Farmer MasterPlayer => player;

        public static GameLocation getLocationFromName(string name)
        {
            // Any name gets a location made on demand here, where the game returns null for a name
            // it doesn't know.
            if (!Locations.TryGetValue(name, out GameLocation location))
                Locations[name] = location = new GameLocation(GameLocation.GetData(name)?.CreateOnLoad?.MapPath ?? "Maps/" + name, name);
            return location;
        }

        public static void warpFarmer(string locationName, int tileX, int tileY, int facingDirection)
        {
            // The warp takes effect at once here; the game warps after a screen transition.
            currentLocation = getLocationFromName(locationName);
            player.TilePoint = new Point(tileX, tileY);
            player.FacingDirection = facingDirection;
        }

        /// <summary>
        /// Prints the text instead of opening a dialogue box.
        /// </summary>
        public static void drawObjectDialogue(string dialogue) => Console.WriteLine(dialogue);
    }

    public sealed class Stats
    {
        public uint DaysPlayed { get; set; }
    }

    public sealed class Farmer
    {
        public NetStringList mailReceived { get; } = new();
        public NetStringList mailbox { get; } = new();
        public NetStringList mailForTomorrow { get; } = new();
        public int Money { get; set; }
        public Point TilePoint { get; set; }
        public int FacingDirection { get; set; }
    }

    public sealed record Response(string responseKey, string responseText);

    public sealed class GameLocation
    {
        private static readonly Dictionary<string, Func<GameLocation, string[], Farmer, Point, bool>> TileActions = new();
        private Action<Farmer, string> AfterQuestion;

        public GameLocation(string mapPath, string name) => (this.Name, this.Map) = (name, Game1.content.Load<Map>(mapPath));

        public string Name { get; }
        public Map Map { get; }

        public static LocationData GetData(string name) => Game1.content.Load<Dictionary<string, LocationData>>("Data/Locations").GetValueOrDefault(name);

        public static void RegisterTileAction(string key, Func<GameLocation, string[], Farmer, Point, bool> action) => TileActions[key] = action;

        public bool performAction(string action, Farmer who, Point tile)
        {
            string[] args = action.Split(' ');
            return TileActions[args[0]](this, args, who, tile);
        }

        public void createQuestionDialogue(string question, Response[] answerChoices, Action<Farmer, string> afterQuestion)
        {
            Game1.questionChoices = answerChoices;
            this.AfterQuestion = afterQuestion;
        }

        public void answerDialogue(string responseKey) => this.AfterQuestion(Game1.player, responseKey);
    }

    public static class GameStateQuery
    {
        public static bool CheckConditions(string query, GameLocation location, Farmer player)
        {
            string[] args = (query ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Only PLAYER_HAS_MAIL and LOCATION_ACCESSIBLE are understood here, so any other query
            // is false, though the game supports many more.
            return args.Length == 0 || args[0] switch
            {
                "PLAYER_HAS_MAIL" => HasMail(args[1] == "Host" ? Game1.MasterPlayer : player, args[2]),
                "LOCATION_ACCESSIBLE" => args[1] == "Desert" ? HasMail(Game1.MasterPlayer, "ccVault") : args[1] != "Railroad" || Game1.stats.DaysPlayed > 31,
                _ => false
            };
        }

        private static bool HasMail(Farmer who, string id) => who.mailReceived.Contains(id) || who.mailbox.Contains(id) || who.mailForTomorrow.Contains(id);
    }
}
