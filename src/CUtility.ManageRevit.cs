/*
 * Removes a saved link after checking that the caller may delete it, and dispatches replication
 * actions for one directory path by a numeric mode. RemoveLink calls ValidateRemoveLink, which
 * checks the input and then compares the link's creator with the login name on moBaton.
 * ManageRevit reads the first INPUT_DIRECTORY row and gets replica server IDs from
 * GetRemoteServerDetails. It then hands the row set, error string and server list to a
 * CFileManager call. GetSchemaManageRevit builds the table layout that ManageRevit expects.
 * Failures are reported by adding messages to moBaton.Messages and returning a Failure code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CUtility
    {
        /// <summary>
        /// Returns Success only if the input has a row, ValidateDataRemoveLink succeeds, the link's
        /// record is found, and the caller created it or is an admin. Each failed check adds one
        /// message and returns Failure.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateRemoveLink(DataSet oDsInput)
        {
            Wrench_Shared.CEnumerator.ReturnCode functionReturnValue = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            string sMethodName = string.Empty;
            CTools oCTools;
            List<string> sErrorParameters = null;
            int iLinkID = -1;
            DataSet dsResult = null;
            List<string> lstSQLParam = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);

                // DataTableCollection's string indexer returns null for an unknown name, so a
                // missing INPUT_MAIN table throws here and ends in the catch block with the
                // exception message rather than this message.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Utility, (int)Wrench_MessageBank.CMsgManager.Utility.UTILITY_INPUT_NOT_SUPPLIED, null), "", -1, -1, "");
                    return functionReturnValue;
                }
                if (ValidateDataRemoveLink(oDsInput) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                    return functionReturnValue;
                // The parse result is not checked here, and TryParse sets 0 on failure, so "abc"
                // becomes 0. RemoveLink rejects non-numeric IDs before calling this method.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["LINK_ID"].ToString(), out iLinkID);
                CDBManager oCDBManager = new CDBManager(ref moBaton);
                oCTools = new CTools(ref moBaton);
                lstSQLParam = new List<string>();
                lstSQLParam.Add(iLinkID.ToString());
                CSQLManager.GetSQL(CEnumerator.Modules.Utility, (int)CSQLManager.Utility.UTILITY_REMOVELINK_VALIDATE, lstSQLParam);
                // Only the first row's CREATED_BY value is read from this result.
                dsResult = oCDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Utility, (int)Wrench_SQLBank.CSQLManager.Utility.UTILITY_REMOVELINK_VALIDATE, lstSQLParam), "CREATED_BY"), false);

                // No rows means no record matched the ID, which is reported with the link
                // authorisation message.
                if (dsResult == null || dsResult.Tables.Count == 0 || dsResult.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Utility, (int)Wrench_MessageBank.CMsgManager.Utility.UTILITY_LINK_AUTH, null), "", -1, -1, "");
                    return functionReturnValue;
                }
                // C# string inequality is ordinal and case-sensitive. A creator "abc" and a login
                // "ABC" count as different, so deletion then depends on the admin check alone.
                if ((dsResult.Tables[0].Rows[0]["CREATED_BY"].ToString() != moBaton.msLoginName) && (!oCTools.IsAdminUser(moBaton.msLoginName)))
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Utility, (int)Wrench_MessageBank.CMsgManager.Utility.UTILITY_UNAUTHORIZED_LINK_DELETION, null), "", -1, -1, "");
                    return functionReturnValue;
                }


                functionReturnValue = Wrench_Shared.CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // functionReturnValue is still Failure here, so an exception always produces a
                // Failure return with its message attached.
                sErrorParameters = new List<string>();
                sErrorParameters.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Utility, (int)Wrench_MessageBank.CMsgManager.Utility.UTILITY_EXCEPTION, sErrorParameters, 1), "", -1, -1, "");
            }
            finally
            {
                // The finally block also runs on the early returns above, so every exit logs the
                // Exit diagnosis that pairs with Entry.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                sErrorParameters = null;
            }
            return functionReturnValue;
        }
        /// <summary>
        /// Deletes the link only after ValidateRemoveLink passes, by sending six delete statements
        /// built with the same link ID to ExecuteSQL as one list.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode RemoveLink(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager;
            Wrench_Shared.CEnumerator.ReturnCode functionReturnValue = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            string sMethodName = string.Empty;
            string iSQL = string.Empty;
            List<string> sSQLs = null;
            List<string> lstSQLParam = null;
            List<string> sErrorParameters = null;
            int iLinkID = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);

                // A LINK_ID that does not parse as an integer is rejected here with the
                // input-not-supplied message. For example, "abc" fails TryParse and stops before
                // any validation query runs.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 ||
                    (!int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["LINK_ID"].ToString(), out iLinkID)))
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Utility, (int)Wrench_MessageBank.CMsgManager.Utility.UTILITY_INPUT_NOT_SUPPLIED, null), "", -1, -1, "");
                    return functionReturnValue;
                }

                oCDBManager = new CDBManager(ref moBaton);
                // The validation method adds its own message on failure, so no further message is
                // added here.
                if (ValidateRemoveLink(oDsInput) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                {
                    return functionReturnValue;
                }
                // Each GetSQL call gets the same one-item parameter list holding the link ID as
                // text. The statements go to ExecuteSQL in the order they are added.
                sSQLs = new List<string>();
                lstSQLParam = new List<string>();
                lstSQLParam.Add(iLinkID.ToString());
                // Remove Link
                sSQLs.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Utility, (int)Wrench_SQLBank.CSQLManager.Utility.UTILITY_REMOVELINK_DELETEDOCUMENTLINKS, lstSQLParam));
                sSQLs.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Utility, (int)Wrench_SQLBank.CSQLManager.Utility.UTILITY_REMOVELINK_DELETEPHYSICALFILELINKS, lstSQLParam));
                sSQLs.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Utility, (int)Wrench_SQLBank.CSQLManager.Utility.UTILITY_REMOVELINK_DELETESEARCHRESULTDETAILS, lstSQLParam));
                sSQLs.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Utility, (int)Wrench_SQLBank.CSQLManager.Utility.UTILITY_REMOVELINK_DELETEJOINS, lstSQLParam));
                sSQLs.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Utility, (int)Wrench_SQLBank.CSQLManager.Utility.UTILITY_REMOVELINK_DELETESEARCHLITERALS, lstSQLParam));
                sSQLs.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Utility, (int)Wrench_SQLBank.CSQLManager.Utility.UTILITY_REMOVELINK_DELETETILELAYOUT, lstSQLParam));

                // Any batch failure is reported with one message that does not say which statement
                // failed.
                if (oCDBManager.ExecuteSQL(sSQLs) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Utility, (int)Wrench_MessageBank.CMsgManager.Utility.UTILITY_REMOVE_LINK_FAILED, null), "", -1, -1, "");
                    return functionReturnValue;
                }

                functionReturnValue = Wrench_Shared.CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                sErrorParameters = new List<string>();
                sErrorParameters.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Utility, (int)Wrench_MessageBank.CMsgManager.Utility.UTILITY_EXCEPTION, sErrorParameters, 1), "", -1, -1, "");
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oCDBManager = null;
                sSQLs = null;
                lstSQLParam = null;
                sErrorParameters = null;
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Runs one of four actions chosen by REVIT_REPLICATION in the first INPUT_DIRECTORY row.
        /// Values 1 to 4 return the result of the matching CFileManager call, and any other value
        /// returns Success with no action.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode ManageRevit(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oCTools;
            Wrench_Shared.CEnumerator.ReturnCode functionReturnValue = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            string sMethodName = string.Empty;
            System.Xml.XmlQualifiedName sQualifiedName = null;
            string sErrorTo = string.Empty;
            string sPhysicalPath = string.Empty;
            string sServerIDs = string.Empty;
            string sError = string.Empty;
            List<int> iServerIds = new List<int>();
            CFileManager oCFileManager = new CFileManager(ref moBaton);

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);
                oCTools = new CTools(ref moBaton);
                int iRevitReplication = -1;

                // TryParse writes 0 on failure, so an empty or non-numeric REVIT_REPLICATION
                // becomes 0, not -1, and falls through to the final Success return.
                int.TryParse(oDsInput.Tables["INPUT_DIRECTORY"].Rows[0]["REVIT_REPLICATION"].ToString(), out iRevitReplication);
                // The server lookup runs before the mode is checked, so it runs even when no
                // action follows. If it fails, the method returns Failure. The sError and sServerIDs it
                // fills are passed on to whichever action runs.
                if (GetRemoteServerDetails(oDsInput.Tables["INPUT_DIRECTORY"].Rows[0]["DIRECTORY_PATH"].ToString(), ref sError, ref iServerIds, ref sServerIDs) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                    return Wrench_Shared.CEnumerator.ReturnCode.Failure;
                // Each branch returns the CFileManager result unchanged, so its Success or Failure
                // is this method's result.
                if (iRevitReplication == 1)
                {
                    return oCFileManager.PushRevitSecurityToremoteServer(oDsInput, sError, sServerIDs);
                }
                else if (iRevitReplication == 2)
                {
                    return oCFileManager.SyncCentralFiles(oDsInput, sError, sServerIDs);
                }
                else if (iRevitReplication == 3)
                {
                    return oCFileManager.PushRevitFilesToremoteServer(oDsInput, sError, sServerIDs);
                }
                else if (iRevitReplication == 4)
                {
                    return oCFileManager.CheckVPNConnection(oDsInput, sError, sServerIDs);
                }
                // Reached for modes such as 0 or 5, after the server lookup has already run.
                return Wrench_Shared.CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // Unlike the other catch blocks here, the raw exception message is added without
                // being wrapped in a module message.
                moBaton.Messages.Add(ex.Message);
                return Wrench_Shared.CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                iServerIds = null;
                oCFileManager = null;
            }
        }

        /// <summary>
        /// Builds an empty DataSet with one INPUT_DIRECTORY table of PROCESS_ID, DIRECTORY_PATH and
        /// REVIT_REPLICATION. There is no catch block, so any exception passes to the caller after
        /// the finally block logs the exit.
        /// </summary>
        public DataSet GetSchemaManageRevit()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet odsSchema = new DataSet();
            DataTable odtSchemaTable = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);
                CTools oCTools = new CTools(ref moBaton);
                odtSchemaTable = new DataTable();
                odtSchemaTable.TableName = "INPUT_DIRECTORY";
                oCTools.AddInputDataColumn(ref odtSchemaTable, "PROCESS_ID", DBManager.DataTypes.Int);
                oCTools.AddInputDataColumn(ref odtSchemaTable, "DIRECTORY_PATH", DBManager.DataTypes.NVarChar);
                oCTools.AddInputDataColumn(ref odtSchemaTable, "REVIT_REPLICATION", DBManager.DataTypes.Int, true);
                odsSchema.Tables.Add(odtSchemaTable);
                // With PROCESS_ID as primary key, adding a second row with the same PROCESS_ID
                // throws a ConstraintException.
                odsSchema.Tables["INPUT_DIRECTORY"].PrimaryKey = new DataColumn[] { odsSchema.Tables["INPUT_DIRECTORY"].Columns["PROCESS_ID"] };
                // Accepting changes leaves the returned schema with no pending row or table
                // changes.
                odsSchema.AcceptChanges();
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                odtSchemaTable = null;
            }
            return odsSchema;
        }

        /// <summary>
        /// Finds the replica server IDs configured for the order that owns the file at FilePath,
        /// leaving out the server that FILE_INDEX records for that path. It fills ServerIds and the
        /// comma-joined ServerIDs. It returns Success even when no rows match, and Error is never
        /// written.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode GetRemoteServerDetails(string FilePath, ref string Error, ref List<int> ServerIds, ref string ServerIDs)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            string sMethodName = string.Empty;
            string sSQL = string.Empty;
            DataSet odsResult = new DataSet();
            int iServerID = -1;
            List<string> sSQLs = null;
            CDBManager oCDBManager = new CDBManager(ref moBaton);
            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);
                // A new list replaces whatever list the caller passed in, so earlier entries are
                // not kept.
                ServerIds = new List<int>();
                // Doubling single quotes keeps the path inside the SQL string literal; for
                // example, a'b becomes a''b. A null path is treated as an empty string.
                sSQL = $"SELECT ORS.SERVER_ID FROM ORDER_REPLICA_SERVER_CONFIG ORS INNER JOIN DOC_INFO DI ON DI.ORDER_ID=ORS.ORDER_ID WHERE DI.FILE_ID=(SELECT FILE_ID FROM FILE_INDEX WHERE VAULT_PATH='{(FilePath ?? string.Empty).Replace("'", "''")}') AND ORS.SERVER_ID!=(SELECT SERVER_ID FROM FILE_INDEX WHERE VAULT_PATH='{(FilePath ?? string.Empty).Replace("'", "''")}')";
                odsResult = oCDBManager.GetData(sSQL, false);
                if (odsResult != null && odsResult.Tables.Count > 0 && odsResult.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow odr in odsResult.Tables[0].Rows)
                    {
                        // A SERVER_ID that fails to parse is added as 0.
                        int.TryParse(odr["SERVER_ID"].ToString(), out iServerID);
                        // The value is appended to whatever string the caller passed in;
                        // ManageRevit passes an empty string. For rows 3 and 7 the string becomes
                        // "3,7,".
                        ServerIDs = ServerIDs + iServerID + ",";
                        ServerIds.Add(iServerID);
                    }
                    // The row-count check guarantees at least one trailing comma, which is cut off
                    // here, turning "3,7," into "3,7".
                    ServerIDs = ServerIDs.Substring(0, ServerIDs.Length - 1);
                }
                return ReturnCode.Success;
            }
            catch (Exception ex)
            {
                List<string> sErrorParameters = new List<string>();

                sErrorParameters.Add(ex.Message);
                // This method reports exceptions with the Vault module's exception message, unlike
                // the Utility messages used elsewhere here.
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Vault, (int)Wrench_MessageBank.CMsgManager.Vault.VAULT_EXCEPTION, sErrorParameters, 1), "", -1, -1, "");
                return Wrench_Shared.CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oCDBManager = null;
                odsResult = null;
                sSQLs = null;
            }
        }
    }
}
