using System;

namespace Pathoschild.Stardew.CentralStation
{
    /// <summary>The travel networks that a stop is on.</summary>
    [Flags]
    internal enum StopNetworks
    {
        Train = 1,
        Bus = 2,
        Boat = 4
    }
}
