using Microsoft.Xna.Framework;

namespace Pathoschild.Stardew.CentralStation.Framework.ContentModels
{
    internal sealed class StopModel
    {
        public string ToLocation { get; set; }
        public StopNetworks Network { get; set; }
        public int Cost { get; set; }

        /// <summary>A game-state query that must pass for the stop to be offered.</summary>
        public string Condition { get; set; }

        /// <summary>The arrival tile, or null to let <see cref="TravelArrivalPolicy"/> pick one.</summary>
        public Point? ToTile { get; set; }

        public string ToFacingDirection { get; set; } = "down";
    }
}
