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
            if (objEmail.OPERATION_ID == (int)CEnumerator.Action.DELETE)
            {
                return Execute(Sql("DELETE FROM EMAIL_MSTR WHERE EMAIL_ID = {0}", objEmail.EMAIL_ID));
            }
            if (objEmail.EMAIL_ID.GetValueOrDefault() == 0)
            {
                return Scalar("INSERT INTO EMAIL_MSTR (EMAIL_SUBJECT, EMAIL_BODY) VALUES ({0}, {1}) RETURNING EMAIL_ID", objEmail.EMAIL_SUBJECT, objEmail.EMAIL_BODY);
            }
            return Execute(Sql("UPDATE EMAIL_MSTR SET EMAIL_SUBJECT = {1}, EMAIL_BODY = {2} WHERE EMAIL_ID = {0}", objEmail.EMAIL_ID, objEmail.EMAIL_SUBJECT, objEmail.EMAIL_BODY)) < 0 ? -1 : objEmail.EMAIL_ID.Value;
        }
    }
}
