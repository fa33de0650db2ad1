using System.Data;
using Wrench_DataContract.Mail;
using Wrench_Shared;

namespace PelvaNix
{
    public partial class CMail
    {
        #region Default mail
        /// <summary>
        /// Reads the subject and text of the default mail configured for the header's operation,
        /// sub-operation and content type. Both stay as given when no default mail is configured.
        /// </summary>
        /// <param name="oMailHeader">Operation, sub-operation and content type of the mail.</param>
        /// <param name="sSubject">Receives the subject.</param>
        /// <param name="sMessage">Receives the text.</param>
        /// <returns>Success when a default mail was found, else Failure.</returns>
        public CEnumerator.ReturnCode GetDefaultMail(MailHeader oMailHeader, ref string sSubject, ref string sMessage)
        {
            DataSet oDsMailConfig = null;
            CEnumerator.ReturnCode eResult = GetDefaultMailStructure(oMailHeader, ref oDsMailConfig);
            if (eResult == CEnumerator.ReturnCode.Success)
            {
                DataRow oRow = oDsMailConfig.Tables[0].Rows[0];
                sSubject = oRow["SUBJECT"].ToString();
                sMessage = oRow["MESSAGE"].ToString();
            }
            return eResult;
        }
        #endregion
    }
}
