namespace PelvaNix
{
    public partial class CNotifications
    {
        #region Enumerations

        /// <summary>Channels a notification goes out by (the OPERATION_ID of an Sms request).</summary>
        public enum Operations
        {
            SMS = 1,
        }

        #endregion
    }
}
