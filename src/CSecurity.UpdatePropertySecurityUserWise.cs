/*
 * Validates and applies changes to the object detail rows under a user-wise property security
 * header, and defines and checks the input for removing such a property.
 * UpdatePropertySecurityUserWise checks its dataset and calls
 * ValidateUpdatePropertySecurityUserWise. That method runs
 * ValidateDataUpdatePropertySecurityUserWise, then database existence, flag, duplicate and admin
 * checks. Only after that does the update method build statements for
 * INPUT_ADD_PROPERTY_OBJECT_DTL rows and update statements for INPUT_UPDATE_PROPERTY_OBJECT_DTL
 * rows, run them in one transaction, and commit or roll back in its finally block. All methods get
 * diagnostics and helpers from this.moBaton, which also carries the message list, login name and
 * client time zone. GetSchemaRemoveUserPropertySecurityUserWise and
 * ValidateDataRemoveUserPropertySecurityUserWise stand apart from the update path and cover the
 * same two INPUT_MAIN columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Radar;
using System.Data;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.DirectoryServices;
using System.Net.Mail;
using Microsoft.Exchange.WebServices.Data;
using Newtonsoft.Json.Linq;

namespace PelvaNix
{
    public partial class CSecurity
    {
        #region "Private Methods"

        /// <summary>
        /// Method Name : ValidateUpdatePropertySecurityUserWise
        /// Description : This method Validate the input dataset
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        private CEnumerator.ReturnCode ValidateUpdatePropertySecurityUserWise(DataSet oDsInput)
        {
            CDiagnostics oAMDiagnostics = new CDiagnostics(ref this.moBaton);
            CDBManager oDBManager = null;
            // Starts as Failure and becomes Success only at the end when every check passed, so an
            // early return or an exception reports Failure.
            CEnumerator.ReturnCode enmRetVal = CEnumerator.ReturnCode.Failure;
            DataSet oDsInputTmp = null;
            List<string> sMetaValues = null;
            // Each failing check below clears this flag and adds its own message instead of
            // returning, so one call reports every problem it finds.
            bool isValidated = true;

            try
            {
                oAMDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartMethod);

                // Input Parameter Check
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    // Thrown to reach the catch below, which wraps the text in message BL 1 and
                    // leaves Failure. The input needs at least two tables and an INPUT_MAIN table
                    // with one row or more.
                    throw new Exception(CMsgManager.GetMessage(CEnumerator.Modules.BL, 2));
                }

                // Data type, Mandatory, Default Value & Key fields checking
                if (ValidateDataUpdatePropertySecurityUserWise(oDsInput) == CEnumerator.ReturnCode.Failure)
                {
                    // Returns Failure before any database lookup when the data checks fail.
                    return enmRetVal;
                }

                // SEC_USER_PROPERTY_ID exists or not
                oDBManager = new CDBManager(ref this.moBaton);
                oDsInputTmp = new DataSet();
                // Only the first INPUT_MAIN row is read; its SEC_USER_PROPERTY_ID is the header
                // that every add and update row below belongs to.
                CSQLManager.MakeParm(ref oDsInputTmp, "SEC_USER_PROPERTY_ID", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SEC_USER_PROPERTY_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // A count below one means no matching header row in SEC_USER_PROPERTY_HDR.
                if (oDBManager.GetRowCount("SEC_USER_PROPERTY_HDR", "SEC_USER_PROPERTY_ID", oDsInputTmp) < 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SEC, 280), CEnumerator.MessageType.Error);
                    isValidated = false;
                }

                // SEC_USER_PROPERTY_OBJECT_DTL exists or not
                for (int nRow = 0; nRow < oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows.Count; nRow++)
                {
                    // Each reference check runs only when its column has text, so a blank ORDER_ID
                    // or GENO_KEY skips that lookup.
                    if (oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[nRow]["ORDER_ID"].ToString().Length > 0)
                    {
                        // A fresh parameter set is made for each lookup so the filter from an
                        // earlier check does not carry over into this one.
                        oDsInputTmp = new DataSet();
                        CSQLManager.MakeParm(ref oDsInputTmp, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[nRow]["ORDER_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        if (oDBManager.GetRowCount("ORDER_MASTER", "ORDER_ID", oDsInputTmp) < 1)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SEC, 281), CEnumerator.MessageType.Error);
                            isValidated = false;
                        }
                    }

                    if (oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[nRow]["GENO_KEY"].ToString().Length > 0)
                    {
                        oDsInputTmp = new DataSet();
                        CSQLManager.MakeParm(ref oDsInputTmp, "GENO_KEY", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[nRow]["GENO_KEY"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        if (oDBManager.GetRowCount("GENEALOGY", "GENO_KEY", oDsInputTmp) < 1)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SEC, 273), CEnumerator.MessageType.Error);
                            isValidated = false;
                        }
                    }

                    if (oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[nRow]["EXCLUDE_ACTIVE_WF_USER"].ToString().Length > 0)
                    {
                        int nExcludeActiveWfUser = -1;
                        int.TryParse(oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[nRow]["EXCLUDE_ACTIVE_WF_USER"].ToString(), out nExcludeActiveWfUser);

                        // Only 0 and 1 are accepted. For example, a value of 2 adds message BL 234
                        // and clears the flag.
                        if (nExcludeActiveWfUser != 1 && nExcludeActiveWfUser != 0)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL, 234), CEnumerator.MessageType.Error);
                            isValidated = false;
                        }
                    }

                    // Duplicate check for a new row. It counts stored detail rows under the same
                    // header with the same ORDER_ID and GENO_KEY. A blank value adds no filter, so
                    // with both blank, any stored detail row under the header counts as a match.
                    oDsInputTmp = new DataSet();
                    CSQLManager.MakeParm(ref oDsInputTmp, "SEC_USER_PROPERTY_ID", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SEC_USER_PROPERTY_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[nRow]["ORDER_ID"].ToString().Length > 0)
                    {
                        CSQLManager.MakeParm(ref oDsInputTmp, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[nRow]["ORDER_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    }
                    if (oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[nRow]["GENO_KEY"].ToString().Length > 0)
                    {
                        CSQLManager.MakeParm(ref oDsInputTmp, "GENO_KEY", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[nRow]["GENO_KEY"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    }
                    // Any match means the new row would repeat a stored combination, reported as
                    // message BL 37.
                    if (oDBManager.GetRowCount("SEC_USER_PROPERTY_OBJECT_DTL", "SEC_USER_PROPERTY_ID", oDsInputTmp) > 0)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL, 37), CEnumerator.MessageType.Error);
                        isValidated = false;
                    }
                }

                // Update rows get the same reference and flag checks as add rows, plus a check
                // that the row being updated exists.
                for (int nRow = 0; nRow < oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows.Count; nRow++)
                {
                    oDsInputTmp = new DataSet();
                    CSQLManager.MakeParm(ref oDsInputTmp, "SEC_OBJECT_DTL_ID", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows[nRow]["SEC_OBJECT_DTL_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // A SEC_OBJECT_DTL_ID with no stored detail row is reported with the same
                    // message, SEC 280, as a missing header.
                    if (oDBManager.GetRowCount("SEC_USER_PROPERTY_OBJECT_DTL", "SEC_OBJECT_DTL_ID", oDsInputTmp) < 1)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SEC, 280), CEnumerator.MessageType.Error);
                        isValidated = false;
                    }

                    if (oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows[nRow]["ORDER_ID"].ToString().Length > 0)
                    {
                        oDsInputTmp = new DataSet();
                        CSQLManager.MakeParm(ref oDsInputTmp, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows[nRow]["ORDER_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        if (oDBManager.GetRowCount("ORDER_MASTER", "ORDER_ID", oDsInputTmp) < 1)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SEC, 281), CEnumerator.MessageType.Error);
                            isValidated = false;
                        }
                    }

                    if (oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows[nRow]["GENO_KEY"].ToString().Length > 0)
                    {
                        oDsInputTmp = new DataSet();
                        CSQLManager.MakeParm(ref oDsInputTmp, "GENO_KEY", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows[nRow]["GENO_KEY"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        if (oDBManager.GetRowCount("GENEALOGY", "GENO_KEY", oDsInputTmp) < 1)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SEC, 273), CEnumerator.MessageType.Error);
                            isValidated = false;
                        }
                    }

                    if (oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows[nRow]["EXCLUDE_ACTIVE_WF_USER"].ToString().Length > 0)
                    {
                        int nExcludeActiveWfUser = -1;
                        int.TryParse(oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows[nRow]["EXCLUDE_ACTIVE_WF_USER"].ToString(), out nExcludeActiveWfUser);

                        if (nExcludeActiveWfUser != 1 && nExcludeActiveWfUser != 0)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL, 234), CEnumerator.MessageType.Error);
                            isValidated = false;
                        }
                    }

                    // The duplicate check for update rows looks for other detail rows under the
                    // same header with the same combination, leaving out the row being updated.
                    // A row that gives neither value keeps its stored combination and is not checked.
                    if (oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows[nRow]["ORDER_ID"].ToString().Length > 0 || oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows[nRow]["GENO_KEY"].ToString().Length > 0)
                    {
                        oDsInputTmp = new DataSet();
                        CSQLManager.MakeParm(ref oDsInputTmp, "SEC_USER_PROPERTY_ID", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SEC_USER_PROPERTY_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        if (oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows[nRow]["ORDER_ID"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsInputTmp, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows[nRow]["ORDER_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        }
                        if (oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows[nRow]["GENO_KEY"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsInputTmp, "GENO_KEY", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows[nRow]["GENO_KEY"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        }
                        // Counts all detail rows under the header with this combination, including
                        // the row being updated if it already holds it.
                        var nMatchCount = oDBManager.GetRowCount("SEC_USER_PROPERTY_OBJECT_DTL", "SEC_USER_PROPERTY_ID", oDsInputTmp);
                        // Adding the row's own id to the same parameter set narrows the second
                        // count to matching rows that are this row.
                        CSQLManager.MakeParm(ref oDsInputTmp, "SEC_OBJECT_DTL_ID", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows[nRow]["SEC_OBJECT_DTL_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        // Example: rows 10 and 11 both hold ORDER_ID 5, and row 10 is updated to
                        // ORDER_ID 5. The first count is 2, the second is 1, and the difference of
                        // 1 adds message BL 37. If only row 10 held it, 1 - 1 = 0 and the row
                        // passes.
                        if (nMatchCount - oDBManager.GetRowCount("SEC_USER_PROPERTY_OBJECT_DTL", "SEC_OBJECT_DTL_ID", oDsInputTmp) > 0)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL, 37), CEnumerator.MessageType.Error);
                            isValidated = false;
                        }
                    }

                }

                // The caller's login name must be an admin user. This runs after the data checks,
                // so its message is added alongside theirs.
                CTools oCTools = new CTools(ref this.moBaton);
                if (!oCTools.IsAdminUser(this.moBaton.msLoginName))
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL, 207), CEnumerator.MessageType.Error);
                    isValidated = false;
                }

                // Success only when no check above cleared the flag.
                if (isValidated)
                {
                    enmRetVal = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                sMetaValues = new List<string>();
                sMetaValues.Add(ex.Message);
                // Exceptions, including the input check thrown above, become message BL 1 carrying
                // the exception text; the result stays Failure.
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL, 1, sMetaValues), CEnumerator.MessageType.Error);
            }
            finally
            {
                // Logs method exit on every path, including the early return after the data
                // checks.
                oAMDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitMethod);
                oAMDiagnostics = null;
                sMetaValues = null;
            }
            return enmRetVal;
        }

        /// <summary>
        /// Method Name : Update Property Security User Wise
        /// Description : This method used to update properties of security user (AD/OD) wise
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        private CEnumerator.ReturnCode UpdatePropertySecurityUserWise(DataSet oDsInput)
        {
            CDiagnostics oAMDiagnostics = new CDiagnostics(ref this.moBaton);
            CTools tools = null;
            CDBManager db = null;
            CEnumerator.ReturnCode enmRetVal = CEnumerator.ReturnCode.Failure;
            // Records whether a transaction was begun. The finally block commits or rolls back
            // only when this is Success, and resets it to Failure once it has done so.
            CEnumerator.ReturnCode enmTransRetVal = CEnumerator.ReturnCode.Failure;
            DataSet oDsInputTmp = null;
            List<string> sMetaValues = null;
            List<string> lsQueries = null;
            List<string> lstValues = null;

            int nSecUserPropertyId = -1;
            string sSetStmt = string.Empty;

            try
            {
                oAMDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartMethod);

                // Input Parameter Check
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    // Reaching the catch with this exception gives Failure with message BL 1
                    // before the validator is called.
                    throw new Exception(CMsgManager.GetMessage(CEnumerator.Modules.BL, 2));
                }

                // Data type, Mandatory, Default Value, Key fields & existence checking
                if (ValidateUpdatePropertySecurityUserWise(oDsInput) == CEnumerator.ReturnCode.Failure)
                {
                    // Nothing has been built or begun yet, so the finally block leaves the
                    // transaction alone.
                    return enmRetVal;
                }

                // All statements for new and changed rows are gathered here first and then run
                // together inside one transaction below.
                lsQueries = new List<string>();
                
                if(oDsInput.Tables.Contains("INPUT_ADD_PROPERTY_OBJECT_DTL") && oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows.Count > 0)
                {
                    // Insert user property object details
                    for (int nRow = 0; nRow < oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows.Count; nRow++)
                    {
                        // get the next id for SEC_USER_PROPERTY_OBJECT_DTL
                        nSecUserPropertyId = GetNextId(CEnumerator.Security.Identifiers.SEC_USER_PROPERTY_OBJECT_DTL);

                        // Each add row has already taken a new id from GetNextId, before the
                        // transaction begins, and that id becomes the row's SEC_OBJECT_DTL_ID.
                        oDsInputTmp = new DataSet();
                        CSQLManager.MakeParm(ref oDsInputTmp, "SEC_OBJECT_DTL_ID", CEnumerator.DBManager.DataTypes.Int, nSecUserPropertyId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDsInputTmp, "SEC_USER_PROPERTY_ID", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SEC_USER_PROPERTY_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        // ORDER_ID and GENO_KEY are passed as given, even when blank.
                        CSQLManager.MakeParm(ref oDsInputTmp, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[nRow]["ORDER_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDsInputTmp, "GENO_KEY", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[nRow]["GENO_KEY"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        // A DBNull flag is stored as 0. Any other value is passed as is; when it
                        // had text, the validator already limited it to 0 or 1.
                        if(oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[nRow]["EXCLUDE_ACTIVE_WF_USER"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsInputTmp, "EXCLUDE_ACTIVE_WF_USER", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[nRow]["EXCLUDE_ACTIVE_WF_USER"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        }
                        else
                        {
                            CSQLManager.MakeParm(ref oDsInputTmp, "EXCLUDE_ACTIVE_WF_USER", CEnumerator.DBManager.DataTypes.Int, "0", CEnumerator.DBManager.DBOperators.Equal);
                        }
                        

                        // Builds the statement for SEC_USER_PROPERTY_OBJECT_DTL from the table
                        // name and the parameter set.
                        lsQueries.Add(CSQLManager.GetSQL("SEC_USER_PROPERTY_OBJECT_DTL", oDsInputTmp));
                    }
                }

                if (oDsInput.Tables.Contains("INPUT_UPDATE_PROPERTY_OBJECT_DTL") && oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows.Count > 0)
                {
                    // Update user property object details
                    for (int nRow = 0; nRow < oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows.Count; nRow++)
                    {
                        // For updates, only columns with text go into the parameter set, so a
                        // blank ORDER_ID or GENO_KEY is left out of the SET clause.
                        oDsInputTmp = new DataSet();

                        if (oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows[nRow]["ORDER_ID"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsInputTmp, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows[nRow]["ORDER_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        }

                        if (oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows[nRow]["GENO_KEY"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsInputTmp, "GENO_KEY", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows[nRow]["GENO_KEY"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        }

                        // Unlike ORDER_ID and GENO_KEY, a blank flag is not left out but sent as
                        // 0, so the update writes 0 for it.
                        if (oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows[nRow]["EXCLUDE_ACTIVE_WF_USER"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsInputTmp, "EXCLUDE_ACTIVE_WF_USER", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows[nRow]["EXCLUDE_ACTIVE_WF_USER"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        }
                        else
                        {
                            CSQLManager.MakeParm(ref oDsInputTmp, "EXCLUDE_ACTIVE_WF_USER", CEnumerator.DBManager.DataTypes.Int, "0", CEnumerator.DBManager.DBOperators.Equal);
                        }

                        // Skips the row when nothing ended up in the parameter set.
                        if (oDsInputTmp != null && oDsInputTmp.Tables.Count > 0 && oDsInputTmp.Tables[0].Rows.Count > 0)
                        {
                            // Turns the parameter set into a SET clause, using the client time
                            // zone held by the baton.
                            sSetStmt = CSQLManager.GetSetStatement(this.moBaton.clientTimeZone, oDsInputTmp);

                            lstValues = new List<string>();
                            lstValues.Add(sSetStmt);
                            lstValues.Add(oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows[nRow]["SEC_OBJECT_DTL_ID"].ToString());
                            // Fills SQL template BL 1019 with the SET clause first and the row's
                            // SEC_OBJECT_DTL_ID second, in that order.
                            lsQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.BL, 1019, lstValues));

                        }
                    }
                }

                db = new CDBManager(ref this.moBaton);
                tools = new CTools(ref this.moBaton);
                // Begins the transaction. Its result is kept so the finally block knows whether
                // there is one to end or roll back.
                enmTransRetVal = db.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);

                if (enmTransRetVal == CEnumerator.ReturnCode.Failure)
                {
                    // No transaction is open, so the finally block does nothing more than log the
                    // exit.
                    return CEnumerator.ReturnCode.Failure;
                }

                // With no statements, the transaction is still begun and is then committed in the
                // finally block with nothing run.
                if (lsQueries.Count > 0)
                {
                    db = new CDBManager(ref this.moBaton);
                    // All gathered statements are passed in one call. A result other than Success
                    // leaves enmRetVal at Failure, so the finally block rolls back.
                    if (db.ExecuteSQL(lsQueries) != CEnumerator.ReturnCode.Success)
                    {
                        return enmRetVal;
                    }
                }

                // Set last, so any exception or failed step above leaves Failure and leads to
                // rollback.
                enmRetVal = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                sMetaValues = new List<string>();
                sMetaValues.Add(ex.Message);
                // An exception after the transaction began, for example from ExecuteSQL, also ends
                // in rollback because enmRetVal is still Failure.
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL, 1, sMetaValues), CEnumerator.MessageType.Error);
            }
            finally
            {
                // Commits only when both the work and the begin succeeded. The success path falls
                // through to the return after this block, so a failed commit changes the returned
                // value to Failure.
                if (enmRetVal == CEnumerator.ReturnCode.Success)
                {
                    if (enmTransRetVal == CEnumerator.ReturnCode.Success)
                    {
                        enmTransRetVal = CEnumerator.ReturnCode.Failure;
                        if (db.DBTransaction(CEnumerator.DBManager.DBTransactionCode.End) != CEnumerator.ReturnCode.Success)
                        {
                            // A failed commit is written through TransactionErrorLogger as well as
                            // reported by the return value.
                            tools.TransactionErrorLogger("Method Name : UpdateSecGroupProperty" + "\t" + " Transaction Commit Failed", null);
                            enmRetVal = CEnumerator.ReturnCode.Failure;
                        }
                    }
                }
                else if (enmTransRetVal == CEnumerator.ReturnCode.Success)
                {
                    // Rollback path: the work failed while a transaction is open. Resetting the
                    // flag first marks the transaction as handled whatever the rollback returns.
                    enmTransRetVal = CEnumerator.ReturnCode.Failure;
                    if (db.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.Success)
                    {
                        tools.TransactionErrorLogger("Method Name :UpdateSecGroupProperty" + "\t" + " Transaction Rollback Failed", null);
                        enmRetVal = CEnumerator.ReturnCode.Failure;
                    }
                }

                oAMDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitMethod);
                oAMDiagnostics = null;
                tools = null;
                sMetaValues = null;
            }
            return enmRetVal;
        }

        /// <summary>
        /// Method Name : GetSchemaRemoveUserPropertySecurityUserWise
        /// Description : This method used to define schema for input to Remove User Property Security User Wise method
        /// </summary>
        /// <returns></returns>
        private DataSet GetSchemaRemoveUserPropertySecurityUserWise()
        {
            CDiagnostics oAMDiagnostics = new CDiagnostics(ref this.moBaton);
            DataSet oDsInput = null;
            DataTable oDtInput = null;

            try
            {
                oAMDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartMethod);
                CTools oCTools = new CTools(ref this.moBaton);

                // Builds one INPUT_MAIN table with integer PROCESS_ID and USER_ID columns, the
                // same columns that ValidateDataRemoveUserPropertySecurityUserWise checks.
                oDsInput = new DataSet();
                oDtInput = new DataTable();
                oDtInput.TableName = "INPUT_MAIN";
                oCTools.AddInputDataColumn(ref oDtInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int);
                oCTools.AddInputDataColumn(ref oDtInput, "USER_ID", CEnumerator.DBManager.DataTypes.Int);

                oDsInput.Tables.Add(oDtInput);
                // PROCESS_ID alone is the primary key. Adding a second row with the same
                // PROCESS_ID raises a DataTable ConstraintException, even when USER_ID differs.
                oDsInput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsInput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                // Runs even when building throws; with no catch here, the exception then reaches
                // the caller.
                oAMDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitMethod);
                oAMDiagnostics = null;
                oDtInput = null;
            }
            return oDsInput;
        }

        /// <summary>
        /// Method Name : ValidateDataRemoveUserPropertySecurityUserWise
        /// Description : This method used to Validate data of input dataset for Remove User Property Security User Wise method
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        private CEnumerator.ReturnCode ValidateDataRemoveUserPropertySecurityUserWise(DataSet oDsInput)
        {
            CDiagnostics oAMDiagnostics = new CDiagnostics(ref this.moBaton);
            CEnumerator.ReturnCode enmRetVal = CEnumerator.ReturnCode.Failure;
            List<CMessage> oMessages = null;
            List<string> sMetaValues = null;
            string sTablesToValidate = string.Empty;
            string sDataTypeCheckColumns = string.Empty;
            string sKeyFields = string.Empty;

            try
            {
                oAMDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartMethod);

                // Input Dataset Null Check
                if (oDsInput == null)
                {
                    // A null dataset is reported straight to the baton as message BL 2 and returns
                    // Failure. oMessages is still null, so the finally block adds nothing.
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL, 2), CEnumerator.MessageType.Error);
                    return enmRetVal;
                }

                // Messages are gathered locally and copied to the baton in the finally block, so
                // those gathered before an exception are kept.
                oMessages = new List<CMessage>();

                // Any table count other than one queues message SEC 36, but the column checks
                // still run and decide the result.
                if (oDsInput.Tables.Count != 1)
                    oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SEC, 36));

                // Data type, Mandatory, Default Value & Key fields checking
                CTools oCTools = new CTools(ref this.moBaton);
                sTablesToValidate = "INPUT_MAIN";
                sDataTypeCheckColumns = "PROCESS_ID,USER_ID";
                // PROCESS_ID and USER_ID are both type-checked and both passed as key fields.
                sKeyFields = "PROCESS_ID,USER_ID";

                // ValidateInputDataTable adds its own messages to oMessages by reference; only a
                // true result gives Success.
                if (oCTools.ValidateInputDataTable(CEnumerator.Modules.BL, ref oMessages, ref oDsInput, sTablesToValidate, sDataTypeCheckColumns, sKeyFields, null) == true)
                {
                    enmRetVal = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                sMetaValues = new List<string>();
                sMetaValues.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL, 1, sMetaValues), CEnumerator.MessageType.Error);
            }
            finally
            {
                if (oMessages != null && oMessages.Count > 0)
                {
                    // Runs on every path past the null check, including success, so queued
                    // messages such as SEC 36 reach the baton either way.
                    this.moBaton.Messages.AddRange(oMessages);
                }

                oAMDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitMethod);
                oAMDiagnostics = null;
                oMessages = null;
                sMetaValues = null;
            }
            return enmRetVal;
        }

        #endregion "Private Methods"

    }
}
