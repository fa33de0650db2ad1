/*
 * Checks whether a mail may be deleted from the mail server, and runs before that delete. It first
 * checks the input DataSet, then reads the mail server settings and requires a fetch server name,
 * plus a port for POP and IMAP. Depending on the object type, it checks the stored mail account
 * credentials. Last, it reads the account's GENO_CORRES flag and requires it to equal 1. Every
 * check that fails here adds a message to moBaton.Messages and leaves the result as APP_ERROR.
 */
using Wrench_DataContract;
using Wrench_Shared;
using Wrench_Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Security.Cryptography;
using Wrench_Radar;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_FileManager;
using Newtonsoft.Json;
using System.Linq.Expressions;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    /// <summary>
    /// Contains the business logic related to Mail server configuration
    /// </summary>
    public partial class CMail
    {
        /// <summary>
        /// eRC starts as APP_ERROR and becomes SUCCESSFUL only on the last line of the try block,
        /// so every early return and every caught exception reports failure.
        /// </summary>
        private ReturnCode ValidateDeleteMailFromMailServer(ref DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            ReturnCode eRC = ReturnCode.APP_ERROR;
            DataSet oPrimaryData = null;
            DataSet oSecondaryData = null;
            List<string> oArrList;
            List<string> oSQLs;
            int iMailServerType = -1;
            int iObjectType = -1;
            int iObjectKey = -1;
            int iMailAccountKey = -1;
            // These -1 defaults are overwritten by the TryParse calls below, which write 0 when
            // parsing fails.
            int iSentCorrespondence = -1;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);
                oDBManager = new CDBManager(ref moBaton);
                CSecurity oSecurity = new CSecurity(ref moBaton);
                //Validating inputs
                if (oDsInput == null || oDsInput.Tables.Count < 2 || oDsInput.Tables["INPUT_MAIN"].Rows.Count <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2));
                    return eRC;
                }
                // No message is added here when the detailed data check fails; the result is
                // simply passed back.
                if (ValidateDataDeleteFromMailServer(oDsInput) == ReturnCode.APP_ERROR)
                {
                    return eRC;
                }
                // Only the first INPUT_MAIN row is read. For example, an OBJECT_ID of "abc" leaves
                // iObjectKey at 0.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"].ToString(), out iObjectType);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ID"].ToString(), out iObjectKey);
                //Validate Mail Server Type
                oSQLs = new List<string>();
                oPrimaryData = new DataSet();
                // The base query is narrowed to the three fields the server checks need, and only
                // its first row is used.
                oSQLs.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.BIZLOGIC, 5), "MAIL_SERVER_TYPE, MAIL_FETCH_SERVER_NAME, MAIL_FETCH_PORT"));
                oPrimaryData = oDBManager.GetData(oSQLs, false);

                if (oPrimaryData == null || oPrimaryData.Tables.Count < 1 || oPrimaryData.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 34));
                    return eRC;

                }
                int.TryParse(oPrimaryData.Tables[0].Rows[0]["MAIL_SERVER_TYPE"].ToString(), out iMailServerType);
                // POP and IMAP need both a fetch server name and a port. Exchange needs only the
                // name. Any other value, including 0 from a failed parse, gets message 33.
                if (iMailServerType == (int)MailServerType.POP || iMailServerType == (int)MailServerType.IMAP)
                {
                    if (oPrimaryData.Tables[0].Rows[0]["MAIL_FETCH_SERVER_NAME"].ToString() == string.Empty || oPrimaryData.Tables[0].Rows[0]["MAIL_FETCH_PORT"].ToString() == string.Empty)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 34));
                        return eRC;
                    }
                }
                else if (iMailServerType == (int)MailServerType.EXCHANGE)
                {
                    if (oPrimaryData.Tables[0].Rows[0]["MAIL_FETCH_SERVER_NAME"].ToString() == string.Empty )
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 34));
                        return eRC;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 33));
                    return eRC;
                }
                #region NextLevelValidations
                // For an incoming document, the mail account key and credentials are read from the
                // document's record, and the key must be positive.
                if (iObjectType == (int)ObjectType.DOCUMENT_IN)
                {
                    oArrList = new List<string>();
                    oSQLs = new List<string>();
                    oSecondaryData = new DataSet();
                    oArrList.Add(iObjectKey.ToString());
                    oSQLs.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DOCFILE, 1, oArrList), "MAIL_GENO_KEY,MAIL_ID,MAIL_PASSWORD,DOC_REV_SERIES_ID"));
                    oSecondaryData = oDBManager.GetData(oSQLs, false);
                    if (oSecondaryData == null || oSecondaryData.Tables.Count < 1 || oSecondaryData.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 36));
                        return eRC;
                    }
                    int.TryParse(oSecondaryData.Tables[0].Rows[0]["MAIL_GENO_KEY"].ToString(), out iMailAccountKey);
                    if (iMailAccountKey <= 0 || oSecondaryData.Tables[0].Rows[0]["MAIL_PASSWORD"].ToString() == string.Empty || oSecondaryData.Tables[0].Rows[0]["MAIL_ID"].ToString() == string.Empty)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 36));
                        return eRC;
                    }

                }
                else if (iObjectType == (int)ObjectType.DOCUMENT)
                {
                    // For this type, the object key itself serves as the mail account key. It is
                    // looked up with the same workspace query used below for GENO_CORRES.
                    iMailAccountKey = iObjectKey;
                    oArrList = new List<string>();
                    oSQLs = new List<string>();
                    oSecondaryData = new DataSet();
                    oArrList.Add(iObjectKey.ToString());
                    oSQLs.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WORKSPACE, 6, oArrList), "IN_MAIL_ID,PASSWORD"));
                    oSecondaryData = oDBManager.GetData(oSQLs, false);
                    if (oSecondaryData == null || oSecondaryData.Tables.Count < 1 || oSecondaryData.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 39));
                        return eRC;
                    }
                    // Empty DB values become empty strings through ToString, so both missing and
                    // blank credentials fail with message 39.
                    if (oSecondaryData.Tables[0].Rows[0]["PASSWORD"].ToString() == string.Empty || oSecondaryData.Tables[0].Rows[0]["IN_MAIL_ID"].ToString() == string.Empty)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 39));
                        return eRC;
                    }
                }
                #endregion NextLevelValidations
                // Fetch the Geno value
                oArrList = new List<string>();
                oSQLs = new List<string>();
                oSecondaryData = new DataSet();
                oArrList.Add(iMailAccountKey.ToString());
                // This is the same workspace query as in the DOCUMENT branch, narrowed to other
                // fields.
                oSQLs.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WORKSPACE, 6, oArrList), "GENO_CORRES,REVISION_SERIES_ID"));
                oSecondaryData = oDBManager.GetData(oSQLs, false);
                if (oSecondaryData == null || oSecondaryData.Tables.Count < 1 || oSecondaryData.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2));
                    return eRC;
                }
                int.TryParse(oSecondaryData.Tables[0].Rows[0]["GENO_CORRES"].ToString(), out iSentCorrespondence);
                // Only an exact 1 passes. A blank or non-numeric GENO_CORRES parses to 0 and fails
                // with message 40.
                if (iSentCorrespondence != 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 40));
                    return eRC;
                }
                eRC = ReturnCode.SUCCESSFUL;
            }
            catch (Exception oEx)
            {
                // The exception text is passed as the argument of message 1, so the caller sees it
                // instead of the exception.
                oArrList = new List<string>();
                oArrList.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, oArrList));
            }
            finally
            {
                // Running in finally pairs this End trace with the Begin trace on every path,
                // including the early returns.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oDBManager = null;
                oSQLs = null;
                oArrList = null;
                oPrimaryData = null;
                oSecondaryData = null;
            }
            // This line is reached only after the catch block; paths that return inside the try
            // block have already returned their value.
            return eRC;
        }
    }
}
