/*
 * Holds queue names, as string constants, for use across services.
 */
namespace Brisalia.Security.Contracts.VBUS
{
    public static class Queues
    {
        public const string AnalyticEvents = "AnaliticEvents";
    }
}
