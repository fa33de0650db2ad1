/*
 * Builds download URLs for a list of link IDs, and defines and checks the three-table input
 * dataset used to create links. CreateLinkURL gets internal and external base URLs from GetAtomURL
 * and looks up the user name stored for the login "system". It then fills one row per ID with
 * encrypted-token URLs and hands the table back through a ref DataSet. GetSchemaCreateLink builds
 * an empty dataset with the table and column names that ValidateDataCreateLink checks through
 * CTools.ValidateInputDataTable. CreateLinkURL and ValidateDataCreateLink report problems as
 * messages on moBaton.Messages, and all three methods wrap their work in diagnostic entry and exit
 * calls.
 */
using Microsoft.SqlServer.Server;
using Wrench_MessageBank;
using Wrench_FileManager;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Text;
using System.Web;

namespace PelvaNix
{
    public partial class CUtility
    {
        #region "Public functions"
        /// <summary>
        /// Returns Success once every ID has a row, and Failure if the base URL lookup fails or
        /// anything throws, including a null iLinkIDs array. oDsLinkURL is replaced only on
        /// success, and an empty array yields a dataset holding one table with no rows.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode CreateLinkURL(int[] iLinkIDs, ref DataSet oDsLinkURL)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode lRetCode = CEnumerator.ReturnCode.Failure;

            string sAtomIntURL = string.Empty;
            string sAtomExtURL = string.Empty;
            string sLoginName = string.Empty;
            string sUserName = string.Empty;
            string sEncIntURL = string.Empty;
            string sToken = string.Empty;
            CCryptography oEncription;

            CTools oTools = null;
            DataRow oRowLinkURL = null;
            DataSet oParDataSet = new DataSet();
            DataTable oDtLinkURL = new DataTable();
            List<string> oErrorParam = null;
            int iLinkID = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oTools = new CTools(ref moBaton);
                oEncription = new CCryptography(ref moBaton);

                //Get Atmos URL
                lRetCode = GetAtomURL(oTools.GetNativeServerID(), ref sAtomIntURL, ref sAtomExtURL);

                // On this early return the finally block still logs the exit diagnosis, and
                // oDsLinkURL is left as the caller passed it.
                if (lRetCode != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, (int)CEnumerator.Messages.GET_ATMOS_URL_FAIL, null, 1));
                    return lRetCode;
                }

                //Connect to database
                CDBManager oDBConnection = new CDBManager(ref moBaton);

                // A fixed login is used, so the non-empty login test inside the loop passes and
                // every row gets a guest token.
                sLoginName = "system";
                oParDataSet = new DataSet();
                // Builds the filter LOGIN_NAME = sLoginName for the USER_MSTR lookup.
                CSQLManager.MakeParm(ref oParDataSet, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.VarChar, sLoginName, CEnumerator.DBManager.DBOperators.Equal);

                // The return value is not checked, so the token is built with whatever sUserName
                // holds after this call.
                oDBConnection.GetFieldValue("USER_MSTR", "USER_NAME", ref sUserName, oParDataSet);

                //Create a datatable to save link and URL
                oDtLinkURL = CreateLinkURLTable();

                // Each ID yields exactly one row, added in the order of the input array.
                for (int i = 0; i < iLinkIDs.Length; i++)
                {
                    oRowLinkURL = oDtLinkURL.NewRow();
                    iLinkID = iLinkIDs[i];

                    oRowLinkURL["LINK_ID"] = iLinkID;

                    if (!string.IsNullOrEmpty(sLoginName))
                    {
                        // For ID 42 the plain token is "42_ATOM_system_ATOM_" followed by the user
                        // name, and it is trimmed before encryption.
                        sToken = iLinkID.ToString() + "_ATOM_" + sLoginName + "_ATOM_" + sUserName;

                        //Encrypt token
                        sToken = oEncription.EncryptString(sToken.Trim());
                    }

                    // The restricted token encrypts only the ID, unlike the guest token, which
                    // also carries the login and user name.
                    sEncIntURL = oEncription.EncryptString(iLinkID.ToString());

                    // The path is appended straight after the base value with no separator added.
                    // URL-encoding keeps characters that are reserved in query strings from
                    // breaking the token parameter.
                    if (!string.IsNullOrEmpty(sAtomIntURL))
                    {
                        oRowLinkURL["RESTRICTED_INT_URL"] = sAtomIntURL + "Document/DownloadDocsAndAttachmentFiles?token=" + HttpUtility.UrlEncode(sEncIntURL);
                        if (sToken.Length > 0)
                        {
                            oRowLinkURL["INT_URL"] = sAtomIntURL + "Guest/DownloadDocs?token=" + HttpUtility.UrlEncode(sToken);
                        }
                    }
                    // External URLs are set independently of the internal ones, so a row can hold
                    // only one pair when one base URL is empty.
                    if (!string.IsNullOrEmpty(sAtomExtURL))
                    {
                        oRowLinkURL["RESTRICTED_EXT_URL"] = sAtomExtURL + "Document/DownloadDocsAndAttachmentFiles?token=" + HttpUtility.UrlEncode(sEncIntURL);
                        if (sToken.Length > 0)
                        {
                            oRowLinkURL["EXT_URL"] = sAtomExtURL + "Guest/DownloadDocs?token=" + HttpUtility.UrlEncode(sToken);
                        }
                    }

                    oDtLinkURL.Rows.Add(oRowLinkURL);
                }

                // The table is wrapped in a new dataset. AcceptChanges then marks its rows
                // Unchanged, so callers see no pending Added state.
                oDsLinkURL = new DataSet();
                oDsLinkURL.Tables.Add(oDtLinkURL);
                oDsLinkURL.AcceptChanges();
                if (lRetCode != CEnumerator.ReturnCode.Warning)
                {
                    lRetCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception oExc)
            {
                // The exception text becomes the message parameter, and the result is forced to
                // Failure.
                oErrorParam = new List<string>();
                oErrorParam.Add(oExc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, (int)CEnumerator.Messages.CREATE_LINK_URL_UNHANDLED_EXCEPTION, oErrorParam, 1));
                lRetCode = CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oParDataSet = null;
                // This clears only the local reference; the table stays reachable through
                // oDsLinkURL.
                oDtLinkURL = null;
            }

            return lRetCode;
        }


        /// <summary>
        /// Get schema of the CreateLink structure
        /// </summary>
        private DataSet GetSchemaCreateLink()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oSchemaDS = new DataSet();
            DataTable oSchemaDT = null;

            // There is no catch here, so any exception reaches the caller after the exit diagnosis
            // runs.
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                CTools oTools = new CTools(ref moBaton);

                //Main table schema
                oSchemaDT = new DataTable();
                oSchemaDT.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oSchemaDT, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, true, true);
                oTools.AddInputDataColumn(ref oSchemaDT, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref oSchemaDT, "EXPIRY_DATE", CEnumerator.DBManager.DataTypes.DateTime, true);
                oTools.AddInputDataColumn(ref oSchemaDT, "VERSION_SPECIFIC", CEnumerator.DBManager.DataTypes.Integer, true);
                oTools.AddInputDataColumn(ref oSchemaDT, "ALLOW_EXTERNAL_ACCESS", CEnumerator.DBManager.DataTypes.Integer, true);
                oTools.AddInputDataColumn(ref oSchemaDT, "ENABLE_OTP", CEnumerator.DBManager.DataTypes.Integer, true);
                oTools.AddInputDataColumn(ref oSchemaDT, "DIRECT_DOWNLOAD", CEnumerator.DBManager.DataTypes.Integer, true);
                oSchemaDS.Tables.Add(oSchemaDT);

                //Add attachment to be linked
                oSchemaDT = new DataTable();
                // This table shares the PROCESS_ID column name with INPUT_MAIN, but no
                // DataRelation links them.
                oSchemaDT.TableName = "INPUT_LINK_OBJECT_ADD";
                oTools.AddInputDataColumn(ref oSchemaDT, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref oSchemaDT, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Integer);
                oSchemaDS.Tables.Add(oSchemaDT);

                //Add distribution option
                oSchemaDT = new DataTable();
                oSchemaDT.TableName = "INPUT_LINK_DISTRIBUTION_OPTION_ADD";
                oTools.AddInputDataColumn(ref oSchemaDT, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref oSchemaDT, "DISTRIBUTION_OPTION", CEnumerator.DBManager.DataTypes.Integer);
                oSchemaDS.Tables.Add(oSchemaDT);

                //Set primary key
                oSchemaDS.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oSchemaDS.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oSchemaDT = null;
            }

            return oSchemaDS;
        }

        /// <summary>
        /// Validate the input Dataset for create link
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataCreateLink(DataSet oDsInputData)
        {
            // Returns Success only when all three tables pass validation, and Failure for null
            // input, for a failed table or when an exception is thrown.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            string sTablename = string.Empty;
            string sFieldList = string.Empty;
            string sKeyFieldList = string.Empty;
            StringBuilder oSb = new StringBuilder();
            CEnumerator.ReturnCode lRetCode = CEnumerator.ReturnCode.Failure;
            List<CMessage> oErrMessages = null;
            List<string> oErrorParam = null;
            bool bTablePass = false;
            bool bFilePass = false;
            bool bLinkDistributionOption = false;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                if (oDsInputData != null)
                {
                    oErrMessages = new List<CMessage>();

                    // Too few tables adds a message, but validation still goes on table by table.
                    if (oDsInputData.Tables.Count < 3)
                    {
                        oErrMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, (int)CEnumerator.Messages.MISSING_INPUT_DATA, null, 1));
                    }

                    CTools oTools = new CTools(ref moBaton);

                    //INPUT_MAIN
                    sTablename = "INPUT_MAIN";
                    oSb.Append("PROCESS_ID,OBJECT_TYPE,EXPIRY_DATE,VERSION_SPECIFIC,ALLOW_EXTERNAL_ACCESS,ENABLE_OTP,DIRECT_DOWNLOAD");
                    sFieldList = oSb.ToString();
                    // Key fields for the main table are a subset of its field list, unlike the
                    // other two tables, whose full field lists serve as keys.
                    sKeyFieldList = "PROCESS_ID,OBJECT_TYPE";

                    bTablePass = oTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic_Utility, ref oErrMessages, ref oDsInputData, sTablename, sFieldList, sKeyFieldList);
                    // The builder is recreated for each table so that one table's field list does
                    // not carry into the next.
                    oSb = null;
                    sKeyFieldList = string.Empty;

                    //INPUT_LINK_OBJECT_ADD
                    oSb = new StringBuilder();
                    sTablename = "INPUT_LINK_OBJECT_ADD";
                    oSb.Append("PROCESS_ID,OBJECT_ID");
                    sFieldList = oSb.ToString();
                    sKeyFieldList = oSb.ToString();

                    bFilePass = oTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic_Utility, ref oErrMessages, ref oDsInputData, sTablename, sFieldList, sKeyFieldList);
                    oSb = null;
                    sKeyFieldList = string.Empty;

                    //INPUT_LINK_DISTRIBUTION_OPTION_ADD
                    oSb = new StringBuilder();
                    sTablename = "INPUT_LINK_DISTRIBUTION_OPTION_ADD";
                    oSb.Append("PROCESS_ID,DISTRIBUTION_OPTION");

                    // The DataTableCollection indexer returns null for a missing name. A missing
                    // or empty distribution table is therefore validated with no key fields, while
                    // one with rows uses both columns as keys.
                    if (oDsInputData.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"] != null && 
                        oDsInputData.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].Rows.Count > 0)
                    {
                        sKeyFieldList = oSb.ToString();
                    }
                    else
                    {
                        sKeyFieldList = string.Empty;
                    }
                    sFieldList = oSb.ToString();

                    bLinkDistributionOption = oTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic_Utility, ref oErrMessages, ref oDsInputData, sTablename, sFieldList, sKeyFieldList);

                    // A failure in any one table leaves the result at Failure.
                    if (bTablePass && bFilePass && bLinkDistributionOption)
                    {
                        lRetCode = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    // Null input is reported straight to the baton, since no local message list
                    // exists yet.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, (int)CEnumerator.Messages.MISSING_INPUT_DATA, null, 1));
                }
            }
            catch (Exception oExc)
            {
                oErrorParam = new List<string>();
                oErrorParam.Add(oExc.Message.ToString());
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Utility, (int)CEnumerator.Messages.CREATE_LINK_URL_UNHANDLED_EXCEPTION, oErrorParam, 1));
            }
            finally
            {
                // Collected validation messages are added in the finally block, so they are kept
                // even when an exception occurs, and they follow any exception message.
                if (oErrMessages != null && oErrMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oErrMessages);
                }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oErrorParam = null;
                oSb = null;
                oErrMessages = null;
            }

            return lRetCode;
        }

        #endregion
    }
}
