/*
 * Loads a mail template's master and detail rows into a DataSet, for either form or generic
 * templates. The method picks a pair of stored SQL statements by template type and passes the
 * template id as their substitution value. It runs both statements through the database manager in
 * one call and then names the first two result tables. It returns Success only when the first
 * table has rows; otherwise it returns BizLogicError, and any exception message is added to the
 * shared baton.
 */
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix {
    public partial class CMail {


        /// <summary>
        /// The ref DataSet is replaced on every call; for any other template type no SQL is built,
        /// so it comes back as an empty DataSet with BizLogicError.
        /// </summary>
        public ReturnCode GetMailTemplateDetails(Mail.MailTemplateType eMailtype, Int32 iMailTemplateId, ref DataSet oDsMailTemplateDtls) {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDB = null;
            List<String> arrMsgParam = new List<String>();
            List<String> arrSQLParam = new List<String>();
            List<String> arrTablesName = new List<String>();
            // Starts as failure, so every path that misses the row check below returns
            // BizLogicError.
            ReturnCode nRetVal = ReturnCode.BizLogicError;

            try {
                oDB = new CDBManager(ref moBaton);
                arrSQLParam = new List<String>();

                if(eMailtype == Mail.MailTemplateType.FormTemplate) {

                    arrTablesName = new List<string>();
                    arrTablesName.Add(iMailTemplateId.ToString());

                    // The renaming below treats the first result table as master and the second as
                    // details, so the statements are added in that order.
                    arrSQLParam.Add(CSQLManager.GetSQL(Modules.BIZ_LOGIC_CMail, 47, arrTablesName));
                    arrSQLParam.Add(CSQLManager.GetSQL(Modules.BIZ_LOGIC_CMail, 48, arrTablesName));

                } else if(eMailtype == Mail.MailTemplateType.GenericTemplate) {

                    arrTablesName = new List<string>();
                    arrTablesName.Add(iMailTemplateId.ToString());

                    arrSQLParam.Add(CSQLManager.GetSQL(Modules.BIZ_LOGIC_CMail, 52, arrTablesName));
                    arrSQLParam.Add(CSQLManager.GetSQL(Modules.BIZ_LOGIC_CMail, 53, arrTablesName));
                } 

                oDsMailTemplateDtls = new DataSet();
                if(arrSQLParam.Count > 0) {
                    oDsMailTemplateDtls = oDB.GetData(arrSQLParam);
                }

                // Only the master table's rows are checked; a template with no detail rows still
                // counts as success.
                if(oDsMailTemplateDtls != null && oDsMailTemplateDtls.Tables.Count > 0 && oDsMailTemplateDtls.Tables[0].Rows.Count > 0) {
                    oDsMailTemplateDtls.Tables[0].TableName = "MAIL_TEMPLATE_MSTR";
                    oDsMailTemplateDtls.Tables[1].TableName = "MAIL_TEMPLATE_DTLS";
                    nRetVal = ReturnCode.Success;
                }
            } catch(Exception oExp) {

                arrMsgParam = new List<String>();
                arrMsgParam.Add(oExp.Message);
                // The exception is not rethrown; callers learn of it only from the return code and
                // this baton message.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZ_LOGIC_CMail, 1, arrMsgParam, 1));
            } finally {
                // Runs on every exit path, including after an exception.
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiag = null;
                arrMsgParam = null;
                arrTablesName = null;
                arrSQLParam = null;
            }
            return nRetVal;
        } // GetMailTemplateDetails ()
    }
}
