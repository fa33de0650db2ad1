namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>Numbers of the meeting-minute queries in the MEETING SQL bank (CMeeting.GetMinutesDetails and the meeting counts).</summary>
        public enum ModuleList
        {
            Minutes_Minute_Details = 3001,
            Minutes_Actionee = 3002,
            Minutes_Non_Invitee = 3003,
            Minutes_Attachments = 3004,
            Minutes_Comments = 3005,
            Minutes_By_Id = 3006,
            Meeting_Minute_Fetch = 3007,
            Approve_minutes = 3008,
            Get_Meeting = 3009,
            Scheduled_Count = 3010,
            PreReSchedule_Count = 3011,
        }
    }
}
