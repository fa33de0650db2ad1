using Wrench_DataContract.Master;
using Wrench_Shared;

namespace PelvaNix
{
    /// <summary>The e-mail texts of the legacy admin (EMAIL_MSTR).</summary>
    public class CDBocEmail : CDBoc
    {
        /// <summary>Removes (OPERATION_ID Delete), adds (no EMAIL_ID) or changes an e-mail: its EMAIL_ID (1 for a removal), or -1.</summary>
        public int EmailMaintainance(Email objEmail)
        {
            return Save("EMAIL_MSTR", "EMAIL_ID", objEmail.EMAIL_ID, objEmail.OPERATION_ID == (int)CEnumerator.Action.DELETE, ("EMAIL_SUBJECT", objEmail.EMAIL_SUBJECT), ("EMAIL_BODY", objEmail.EMAIL_BODY));
        }
    }
}
