/*
 * Defines string fields that name services, each set to text identical to its own field name, so
 * code can write ServiceNameCollection.RealtimeProcessing instead of a literal. The fields are
 * static but neither const nor readonly, so any code can reassign them at run time, and every
 * later reader then sees the new text.
 */
namespace Elneto.Utilities
{
    /// <summary>
    /// Being static, the class has no instances, and all access goes through the type name.
    /// </summary>
    public static class ServiceNameCollection
    {
        //internal services
        public static string RealtimeProcessing = "RealtimeProcessing";
        public static string FTPToolCommunications = "FTPToolCommunications";
        public static string UDPToolCommunications = "UDPToolCommunications";        
        public static string AFRMRILToolCommunications = "AFRMRILToolCommunications";
        public static string RemoteToolCommunications = "RemoteToolCommunications";

        public static string RemoteDepthMonitor = "RemoteDepthMonitor";
        public static string PPMServerToPPMViewer = "PPMServerToPPMViewer";        
        public static string IxoServerToIxoViewer = "IxoServerToIxoViewer";
        public static string EmServerToEmViewer = "EmServerToEmViewer";

        public static string RawDataModeForPPM = "RawDataModeForPPM";
        public static string RawDataModeForManchester = "RawDataModeForManchester";
        public static string RawDataModeForEM = "RawDataModeForEM";
                
        public static string ParallelDetectionServers = "ParallelDetectionServers";
        public static string DownlinkServerToEMServer = "DownlinkServerToEMServer";
        public static string DownlinkServerToIxoServer = "DownlinkServerToIxoServer";
        public static string DownlinkServerToRtManager = "DownlinkServerToRtManager";

        /// <summary>
        /// Spelling differs within this group: TelemetryNotificationsForPPM and
        /// TelemetryNotificationsForManchester are plural and the other three are singular, so code
        /// comparing these texts must match that spelling exactly.
        /// </summary>
        public static string TelemetryNotificationsForPPM = "TelemetryNotificationsForPPM";
        public static string TelemetryNotificationForIxo = "TelemetryNotificationForIxo";
        public static string TelemetryNotificationForNPMSLR = "TelemetryNotificationForNPMSLR";
        public static string TelemetryNotificationForEM = "TelemetryNotificationForEM";
        public static string TelemetryNotificationsForManchester = "TelemetryNotificationsForManchester";

        /// <summary>
        /// These three names differ only in External or To and in MRC or MGC, so a one-word slip
        /// selects a different entry.
        /// </summary>
        public static string MessageLogServerExternalForMRCCommunications = "MessageLogServerExternalForMRCCommunications";
        public static string MessageLogServerToMRCCommunications = "MessageLogServerToMRCCommunications";
        public static string MessageLogServerExternalForMGCCommunications = "MessageLogServerExternalForMGCCommunications";

        public static string MessageLogServerInternal = "MessageLogServerInternal";

        public static string MessageLogServerReplyToMGCCommunications = "MessageLogServerReplyToMGCCommunications";
    }
}
