using System;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>SQL numbers of the vendor prequalification attachments (bank Modules.VENDOR_MANAGEMENT).</summary>
        public enum VendorManagementOperations
        {
            DELETE_VENDOR_PREQUALIFICATION_ATTACHMENT_PREQUAL_DTLS_ID = 20265,
            UPDATE_VENDOR_PREQUALIFICATION_ATTACHMENT_PREQUALIFICATIONDETAIL = 20266,
        }
    }
}
