/*
 * Message numbers are grouped by the enum that names them. A member's int value is the number
 * looked up.
 */
namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CMaster.ManageOrigin.cs, CProjects_ManageResource.cs.
    /// </summary>
    public static class CMsgBank
    {
        public enum MSGNO
        {
            PARMMISSING = 1,
            SYSERROR = 2,
            WRCH_READ = 3,
        }
        public enum MSGTYPE
        {
            /// <summary>
            /// CRITICAL copies its value from the shared MessageType enum, so it follows that enum.
            /// </summary>
            CRITICAL = (int)Wrench_Shared.CEnumerator.MessageType.CRITICAL,
        }
        public enum eMaster
        {
            eInvalidOriginType = 1,
        }
        public enum eVendor
        {
            eInvalidVendorRegID = 1,
        }
    }
}
