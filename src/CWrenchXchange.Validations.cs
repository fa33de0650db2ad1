/*
 * Gives the Xchange validation messages their fixed message bank numbers, 101 to 107, as an enum
 * nested in the partial CWrenchXchange.
 */
namespace PelvaNix
{
    public partial class CWrenchXchange
    {
        /// <summary>Message bank numbers of the Xchange validations (module WRENCH_XCHANGE).</summary>
        public enum Validations
        {
            /// <summary>
            /// Each value is set explicitly, so reordering members keeps every message number.
            /// </summary>
            NO_INCOMING_TRANS_PARTIES = 101,
            GENERATE_OTP_FAILED = 102,
            VALIDATE_XCHANGE_ENABLED = 103,
            XCHANGE_ENABLED_ORG_EMAIL = 104,
            XCHANGE_ENABLED_APPROVAL_PENDING = 105,
            XCHANGE_ENABLED_REQUEST_DECLINED = 106,
            XCHANGE_ENABLED = 107,
        }
    }
}
