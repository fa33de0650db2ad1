using System;
using System.Collections.Generic;
using Wrench_DataContract.Mail;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using SQL = Wrench_DataContract.Utilities.SQL;

namespace PelvaNix
{
    public partial class CMail
    {
        #region UpdateRecepientStatus

        /// <summary>MAIL bank number of the recipients' send status.</summary>
        private const int SQL_EXT_MAIL_RECIPIENT_STATUS = 9504;

        /// <summary>
        /// Records the outcome of an external send on the mail's external recipients: MAIL_STATUS
        /// (1 sent, 0 failed) and REMARKS (the error, if any).
        /// </summary>
        /// <param name="oReceipientDetails">The mail, its send status and the remarks.</param>
        /// <returns>Success when recorded, otherwise Failure.</returns>
        private CEnumerator.ReturnCode UpdateRecepientStatus(ReceipientDetails oReceipientDetails)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.Failure;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                List<string> lstParams = new List<string> { oReceipientDetails.MAIL_ID.ToString(), oReceipientDetails.MAIL_STATUS.ToString(), oReceipientDetails.REMARKS ?? string.Empty };
                eReturn = new CDBManager(ref moBaton).ExecuteSQL(new List<SQL> { new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.MAIL, SQL_EXT_MAIL_RECIPIENT_STATUS), Parameter = lstParams } });
            }
            catch (Exception oException)
            {
                moBaton.Messages.Add(new CMessage(oException.Message));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
            }
            return eReturn;
        }

        #endregion UpdateRecepientStatus
    }
}
