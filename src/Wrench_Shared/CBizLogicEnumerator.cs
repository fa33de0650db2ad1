/*
 * Three nested enums of small integer codes: triggering types, a single process value and
 * notification SQL keys. Every enum starts at 1, so default(enum), which is 0, matches no named
 * member.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CNotifications.ProcessConfiguredNotification.cs.
    /// </summary>
    public static class CBizLogicEnumerator
    {
        /// <summary>
        /// Event is 1 and EventGrouped is 2; neither member is a flag value meant to be combined
        /// with the other.
        /// </summary>
        public enum NotificationTiggeringType
        {
            Event = 1,
            EventGrouped = 2,
        }
        public enum Process
        {
            ProcessRunNotification = 1,
        }
        /// <summary>
        /// The values run from 1 to 25 in alphabetical order of the names, with the NTFGet keys
        /// first and then the NTFProcessNotification keys. Inserting a name in alphabetical place
        /// and renumbering would change what every later stored or passed number means.
        /// </summary>
        public enum SQLs
        {
            NTFGetKPISnagRecipients = 1,
            NTFGetObservationsSnagRecipients = 2,
            NTFGetPPSnagRecipients = 3,
            NTFGetQualityIssueSnagRecipients = 4,
            NTFGetRFIRecipientsToGroup = 5,
            NTFGetSnagRecipients = 6,
            NTFGetTenderRecipients = 7,
            NTFGetTenderVendorRecipients = 8,
            NTFProcessNotificationKPIOpenTrack = 9,
            NTFProcessNotificationKPIPendingNornal = 10,
            NTFProcessNotificationKPIStartNornalGrouped = 11,
            NTFProcessNotificationObservationOpenTrack = 12,
            NTFProcessNotificationObservationPendingNornal = 13,
            NTFProcessNotificationQualityIssueOpenTrack = 14,
            NTFProcessNotificationQualityIssuePendingNornal = 15,
            NTFProcessNotificationQualityIssueStartNornalGrouped = 16,
            NTFProcessNotificationRFIOpenNornal = 17,
            NTFProcessNotificationSnagOpenTrack = 18,
            NTFProcessNotificationSnagPendingNornal = 19,
            NTFProcessNotificationSnagStartFeedbackNornalGrouped = 20,
            NTFProcessNotificationSnagStartNornalGrouped = 21,
            NTFProcessNotificationSnagStartPPNornalGrouped = 22,
            NTFProcessNotificationTenderActionPending = 23,
            NTFProcessNotificationTenderPendingNornal = 24,
            NTFProcessNotificationTenderVendorOpenNornal = 25,
        }
    }
}
