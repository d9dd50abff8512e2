/*
 * Picks the arrival tile in fixed priority: configured tile, then network action tile, then
 * vanilla bus door tile, and finally the default warp tile.
 */
using Microsoft.Xna.Framework;

namespace Pathoschild.Stardew.CentralStation.Framework
{
    internal static class TravelArrivalPolicy
    {
        public static Point Choose(Point? configuredTile, Point? networkActionTile, Point? vanillaBusDoorTile, Point defaultWarpTile)
        {
            return configuredTile
                ?? networkActionTile
                ?? vanillaBusDoorTile
                ?? defaultWarpTile;
        }
    }
}
