/*
 * Ranks log items for ordering. Top is -1 so it comes before PINLogs at 0.
 */
namespace ConfigInfo
{
    public enum SortOrders
    {
        Top = -1,
        PINLogs = 0,
        OTSLogs = 1,
        EventLogs = 2,
        HPEventLogs = 3,
        ProtectTools = 4,
        McAfee = 5,
        RoxioCreator = 6,
        SynapticsDebug = 7,
        WindowsErrorReports = 8,
        PlugAndPlay = 9,
        Miscellaneous = 10,
    }
}
