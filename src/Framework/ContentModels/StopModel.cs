/*
 * Holds one travel stop from the stops asset: destination, fare, unlock query, and arrival tile
 * and facing.
 */
using System;
using Microsoft.Xna.Framework;

namespace Pathoschild.Stardew.CentralStation.Framework.ContentModels
{
    internal sealed class StopModel
    {
        public string ToLocation { get; set; }
        public StopNetworks Network { get; set; }
        public int Cost { get; set; }

        public string Condition { get; set; }

        public Point? ToTile { get; set; }

        public string ToFacingDirection { get; set; } = "down";
    }

    /// <summary>
    /// Bit values, so Bus | Boat is 6 and matches a request for Bus.
    /// </summary>
    [Flags]
    internal enum StopNetworks
    {
        Train = 1,
        Bus = 2,
        Boat = 4
    }
}
