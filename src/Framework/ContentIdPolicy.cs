/*
 * Accepts a content ID when it has a registered owner, when it starts with the hosted travel ID
 * plus an underscore, or, if allowed, equals that ID exactly.
 */
namespace Pathoschild.Stardew.CentralStation.Framework
{
    internal static class ContentIdPolicy
    {
        private const string HostedTravelId = "dortatro.QuantumFarm.Travel";

        public static bool IsValid(string id, bool hasRegisteredOwner, bool allowHostedOwnerId = false)
        {
            return hasRegisteredOwner || (allowHostedOwnerId && id.Equals(HostedTravelId, System.StringComparison.Ordinal))
                || id.StartsWith(HostedTravelId + "_", System.StringComparison.Ordinal);
        }
    }
}
