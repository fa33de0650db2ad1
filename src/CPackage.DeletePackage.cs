/*
 * Validates and carries out requests on packages, each passed in as a DataSet of named input
 * tables. The GetSchema methods build an empty INPUT_MAIN table that callers fill in. The
 * ValidateData methods check the filled tables through CTools and copy any problems into
 * moBaton.Messages. DeletePackage reads the package id from the first INPUT_MAIN row and looks up
 * the package number. It then runs a fixed list of SQL statements and marks that number as
 * deleted. Every method writes Start and Exit diagnostics and shares the moBaton context, whose
 * message list is how callers learn why a call failed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CPackage
    {
        /*Validate Update Package */
        private ReturnCode ValidateDataUpdatePackage(DataSet oDsInput)
        {
            // The method starts optimistic and only flips to FailedWithError when a table check
            // fails or an exception is caught.
            CDiagnostics oDebugger = new CDiagnostics(ref moBaton);
            ReturnCode enumRetVal = ReturnCode.SuccessCompleteWithInformation;
            string strInputTable = string.Empty;
            string strInputColumns = string.Empty;
            string strKeyInputColumns = string.Empty;
            List<CMessage> Messages = null;
            List<string> strParam = null;

            bool bValidMainInput = false;
            bool bValidPkgDocAdd = false;
            bool bValidPkgDocRemove = false;
            bool bValidPkgUsersAdd = false;
            bool bValidPkgUsersUpdate = false;
            bool bValidPkgUsersRemove = false;

            bool bValidTransUserAdd = false;
            bool bValidTransUserRemove = false;
            try
            {
                oDebugger.WrenchDiagnosis(DiagnosisTrigger.Start);

                // These throws are caught by this method's own catch block, so callers never see
                // the exception. They get FailedWithError and a message 1 wrapping the thrown text
                // instead.
                if (oDsInput == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.Package_Update, 2, null, 1));
                }

                // Eight is the number of tables checked below, from INPUT_MAIN to
                // INPUT_TRANS_USERS_REMOVE. A set with fewer tables is rejected before any
                // per-table check runs.
                if (oDsInput.Tables.Count < 8)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.RADAR, 36, null, 1));
                }

                // Problems are gathered in this local list and merged into moBaton in finally, so
                // they reach the caller even if a later step throws.
                Messages = new List<CMessage>();
                CTools oTools = new CTools(ref moBaton);


                strInputTable = "INPUT_MAIN";
                // The string spans two lines, so the second part keeps its leading whitespace and
                // line break. The column list is compared against INPUT_MAIN by
                // ValidateInputDataTable.
                strInputColumns = @"PROCESS_ID, PACKAGE_ID, PACKAGE_CATEGORY, PACKAGE_NUMBER, DESCRIPTION, ORDER_ID, PACKAGE_TYPE, COMPLETION_DUE_ON, APPROVAL_DUE_ON, 
                                      TRANS_CATEGORY, TRANS_TYPE, LCS_CODE, TRANS_DESCRIPTION, TRANS_REAMARKS, LEAD_REVIEWER";
                // Only INPUT_MAIN gets key columns. Every other table below passes an empty key
                // list.
                strKeyInputColumns = "PROCESS_ID, PACKAGE_ID";
                bValidMainInput = oTools.ValidateInputDataTable(Modules.Package_Update, ref Messages, ref oDsInput, strInputTable, strInputColumns, strKeyInputColumns);

                strInputTable = "INPUT_PACKAGE_DOC_ADD";
                strInputColumns = "PROCESS_ID, IDOC_ID, INT_REV_NO, DOC_VERSION_NO";
                strKeyInputColumns = string.Empty;
                // Each table is validated separately and its result is kept in its own flag, so
                // all eight checks run and report their messages even when an earlier one fails.
                bValidPkgDocAdd = oTools.ValidateInputDataTable(Modules.Package_Update, ref Messages, ref oDsInput, strInputTable, strInputColumns, strKeyInputColumns);

                strInputTable = "INPUT_PACKAGE_DOC_REMOVE";
                strInputColumns = "PROCESS_ID, IDOC_ID";
                strKeyInputColumns = string.Empty;
                bValidPkgDocRemove = oTools.ValidateInputDataTable(Modules.Package_Update, ref Messages, ref oDsInput, strInputTable, strInputColumns, strKeyInputColumns);

                strInputTable = "INPUT_PACKAGE_USERS_ADD";
                strInputColumns = "PROCESS_ID, LOGIN_NAME, TYPE, SEQUENCE, PLAN_FINISH_DATE";
                strKeyInputColumns = string.Empty;
                bValidPkgUsersAdd = oTools.ValidateInputDataTable(Modules.Package_Update, ref Messages, ref oDsInput, strInputTable, strInputColumns, strKeyInputColumns);

                strInputTable = "INPUT_PACKAGE_USERS_UPDATE";
                strInputColumns = "PROCESS_ID, PACKAGE_SUB_ID, LOGIN_NAME, TYPE, SEQUENCE, PLAN_FINISH_DATE";
                strKeyInputColumns = string.Empty;
                bValidPkgUsersUpdate = oTools.ValidateInputDataTable(Modules.Package_Update, ref Messages, ref oDsInput, strInputTable, strInputColumns, strKeyInputColumns);

                strInputTable = "INPUT_PACKAGE_USERS_REMOVE";
                strInputColumns = "PROCESS_ID, PACKAGE_SUB_ID";
                strKeyInputColumns = string.Empty;
                bValidPkgUsersRemove = oTools.ValidateInputDataTable(Modules.Package_Update, ref Messages, ref oDsInput, strInputTable, strInputColumns, strKeyInputColumns);

                strInputTable = "INPUT_TRANS_USERS_ADD";
                strInputColumns = "PROCESS_ID, LOGIN_NAME, TYPE";
                strKeyInputColumns = string.Empty;
                bValidTransUserAdd = oTools.ValidateInputDataTable(Modules.Package_Update, ref Messages, ref oDsInput, strInputTable, strInputColumns, strKeyInputColumns);

                strInputTable = "INPUT_TRANS_USERS_REMOVE";
                strInputColumns = "PROCESS_ID, LOGIN_NAME, TYPE";
                strKeyInputColumns = string.Empty;
                bValidTransUserRemove = oTools.ValidateInputDataTable(Modules.Package_Update, ref Messages, ref oDsInput, strInputTable, strInputColumns, strKeyInputColumns);

                // A single false flag fails the whole update. The messages already added by each
                // failed check tell which tables were at fault.
                if (!bValidMainInput || !bValidPkgDocAdd || !bValidPkgDocRemove || !bValidPkgUsersAdd || !bValidPkgUsersUpdate || !bValidPkgUsersRemove
                    || !bValidTransUserAdd || !bValidTransUserRemove)
                {
                    enumRetVal = ReturnCode.FailedWithError;
                }

               
            }
            catch (Exception ex)
            {
                enumRetVal = ReturnCode.FailedWithError;
                strParam = new List<string>();
                strParam.Add(ex.Message);
                // The message is added with an empty second argument, the same way in all three
                // validators and in DeletePackage.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Package_Update, 1, strParam), "");
            }
            finally
            {
                // Messages is still null if the null-input or table-count check threw, so nothing
                // is merged in that case.
                if (Messages != null && Messages.Count > 0)
                {
                    moBaton.Messages.AddRange(Messages);
                }
                oDebugger.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDebugger = null;
                strInputTable = null;
                strInputColumns = null;
                strKeyInputColumns = null;
                Messages = null;
                strParam = null;
            }
            return enumRetVal;
        }

        /// <summary>
        /// Returns a DataSet holding a single INPUT_MAIN table with PROCESS_ID and PACKAGE_ID
        /// columns, both VarChar, for the caller to fill before DeletePackage.
        /// </summary>
        public DataSet GetSchemaDeletePackage()
        {
            CDiagnostics oDebugger = new CDiagnostics(ref moBaton);
            DataSet oDSInputSchema = new DataSet();
            DataTable oInputTable = null;
            // There is no catch here, so an exception from CTools or the DataSet calls reaches the
            // caller after the Exit diagnostic is written.
            try
            {
                oDebugger.WrenchDiagnosis(DiagnosisTrigger.Start);
                CTools oTools = new CTools(ref moBaton);
                oInputTable = new DataTable();
                oInputTable.TableName = "INPUT_MAIN";

                oTools.AddInputDataColumn(ref oInputTable, "PROCESS_ID", DBManager.DataTypes.VarChar);
                oTools.AddInputDataColumn(ref oInputTable, "PACKAGE_ID", DBManager.DataTypes.VarChar, true);

                oDSInputSchema.Tables.Add(oInputTable);
                // The primary key is PROCESS_ID alone, so two rows with the same PROCESS_ID cannot
                // be added to the returned table.
                oDSInputSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDSInputSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }
            finally
            {
                oDebugger.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDebugger = null;
                oInputTable = null;
            }
            return oDSInputSchema;
        }
        /// <summary>
        /// Checks a delete request: the set must exist, must have at least one table, and its
        /// INPUT_MAIN must pass CTools validation with PROCESS_ID and PACKAGE_ID as columns and
        /// keys.
        /// </summary>
        private ReturnCode ValidateDataDeletePackage(DataSet oDsInput)
        {
            CDiagnostics oDebugger = new CDiagnostics(ref moBaton);
            ReturnCode enumRetVal = ReturnCode.SuccessCompleteWithInformation;
            string strInputTable = string.Empty;
            string strInputColumns = string.Empty;
            string strKeyInputColumns = string.Empty;
            List<CMessage> Messages = null;
            List<string> strParam = null;
            try
            {
                oDebugger.WrenchDiagnosis(DiagnosisTrigger.Start);

                if (oDsInput == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.Package_Update, 2, null, 1));
                }

                // A set with zero tables is rejected here. Whether INPUT_MAIN itself is present is
                // left to ValidateInputDataTable.
                if (oDsInput.Tables.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.RADAR, 36, null, 1));
                }

                Messages = new List<CMessage>();
                CTools oTools = new CTools(ref moBaton);

                strInputTable = "INPUT_MAIN";
                strInputColumns = @"PROCESS_ID, PACKAGE_ID";
                strKeyInputColumns = "PROCESS_ID, PACKAGE_ID";
                if (!oTools.ValidateInputDataTable(Modules.Package_Update, ref Messages, ref oDsInput, strInputTable, strInputColumns, strKeyInputColumns))
                {
                    enumRetVal = ReturnCode.FailedWithError;
                }

            }
            catch (Exception ex)
            {
                enumRetVal = ReturnCode.FailedWithError;
                strParam = new List<string>();
                strParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Package_Update, 1, strParam), "");
            }
            finally
            {
                if (Messages != null && Messages.Count > 0)
                {
                    moBaton.Messages.AddRange(Messages);
                }
                oDebugger.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDebugger = null;
                strInputTable = null;
                strInputColumns = null;
                strKeyInputColumns = null;
                Messages = null;
                strParam = null;
            }
            return enumRetVal;
        }

        /// <summary>
        /// Deletes the package named in the first INPUT_MAIN row and returns
        /// SuccessCompleteWithInformation only if every step gets through. Any early return or
        /// caught exception leaves the FailedWithError it starts with.
        /// </summary>
        public ReturnCode DeletePackage(ref DataSet oDsInput)
        {
            ReturnCode enumRetVal = ReturnCode.FailedWithError;
            CDiagnostics oDebugger = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> strParam = null;
            List<string> lstSQLIntegratedBank = null;
            List<string> lstAdditionalParameters = null;

            string strPackageNumber = string.Empty;
            int iPackageID = -1;
            DataSet oParams = null;
            try
            {
                oDebugger.WrenchDiagnosis(DiagnosisTrigger.Start);

                // Guards every later indexing step. A null set, no tables, no INPUT_MAIN table or
                // an empty INPUT_MAIN all add message 2 and return before any database work. The
                // finally block still runs on this return.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Package_Update, 2));
                    return enumRetVal;
                }
                // Validation is delegated to ValidateDeletePackage. Only a FailedWithError result
                // stops the delete, so any other return code lets it go ahead.
                if(ValidateDeletePackage(oDsInput) == ReturnCode.FailedWithError)
                {
                    return enumRetVal;
                }

                // Only row 0 is read, so any further rows are ignored. The TryParse result is not
                // checked: text that is not a whole number leaves iPackageID at 0. A value such as
                // "0042" becomes 42, and that is the text the later steps use.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_ID"].ToString(), out iPackageID);

                oParams = new DataSet();
                oDBManager = new CDBManager(ref moBaton);
                // The parameter is declared VarChar and given the parsed number back as text. With
                // an input of "0042", the lookup therefore receives "42".
                CSQLManager.MakeParm(ref oParams, "PACKAGE_ID", DBManager.DataTypes.VarChar, iPackageID.ToString());

                // Reads PACKAGE_NUMBER from PACKAGE_HDR for this id before anything is deleted,
                // because the number is needed afterwards for MarkDeletedNumbers. Any result other
                // than SuccessCompleteWithInformation adds message 69 and stops with nothing
                // removed.
                if (oDBManager.GetFieldValue<string>("PACKAGE_HDR", "PACKAGE_NUMBER", ref strPackageNumber, oParams) != ReturnCode.SuccessCompleteWithInformation)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Package_Update, 69));
                    return enumRetVal;
                }

                lstSQLIntegratedBank = new List<string>();
                lstAdditionalParameters = new List<string>();
                // The same one-item parameter list, holding the package id as text, is shared by
                // all seven statements fetched below.
                lstAdditionalParameters.Add(iPackageID.ToString());
                // The statements are added in a fixed order, 2004 down to 2001 with 2007 and 2006
                // between 2003 and 2005. ExecuteSQL receives them in this order as one list.
                lstSQLIntegratedBank.Add(CSQLManager.GetSQL(Modules.Package_Update, 2004, lstAdditionalParameters));
                lstSQLIntegratedBank.Add(CSQLManager.GetSQL(Modules.Package_Update, 2003, lstAdditionalParameters));
                lstSQLIntegratedBank.Add(CSQLManager.GetSQL(Modules.Package_Update, 2007, lstAdditionalParameters));
                lstSQLIntegratedBank.Add(CSQLManager.GetSQL(Modules.Package_Update, 2006, lstAdditionalParameters));
                lstSQLIntegratedBank.Add(CSQLManager.GetSQL(Modules.Package_Update, 2005, lstAdditionalParameters));
                lstSQLIntegratedBank.Add(CSQLManager.GetSQL(Modules.Package_Update, 2002, lstAdditionalParameters));
                lstSQLIntegratedBank.Add(CSQLManager.GetSQL(Modules.Package_Update, 2001, lstAdditionalParameters));

                // A failed execution returns FailedWithError without adding a message here, and
                // the package number is not marked in that case.
                if (oDBManager.ExecuteSQL(lstSQLIntegratedBank) != ReturnCode.SuccessCompleteWithInformation)
                {
                    return enumRetVal;
                }

                CNumberGenerator oNumGen = new CNumberGenerator(ref moBaton);
                // Runs only after ExecuteSQL reports success, using the number read before the
                // delete. If this call throws, the catch block reports failure even though the SQL
                // list has already run.
                oNumGen.MarkDeletedNumbers(strPackageNumber, 40);

                enumRetVal = ReturnCode.SuccessCompleteWithInformation;
            }
            catch (Exception ex)
            {
                enumRetVal = ReturnCode.FailedWithError;
                strParam = new List<string>();
                strParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Package_Update, 1, strParam), "");
            }
            finally
            {
                oDebugger.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDebugger = null;
                strParam = null;
                oDBManager = null;
                lstSQLIntegratedBank = null;
                oParams = null;
                lstAdditionalParameters = null;
            }
            return enumRetVal;
        }

        /* Submit Package */

        public DataSet GetSchemaSubmitPackage()
        {
            // Builds the same INPUT_MAIN layout as GetSchemaDeletePackage: PROCESS_ID and
            // PACKAGE_ID as VarChar, with PROCESS_ID as the sole primary key. Exceptions are not
            // caught here.
            CDiagnostics oDebugger = new CDiagnostics(ref moBaton);
            DataSet oDSInputSchema = new DataSet();
            DataTable oInputTable = null;
            try
            {
                oDebugger.WrenchDiagnosis(DiagnosisTrigger.Start);
                CTools oTools = new CTools(ref moBaton);
                oInputTable = new DataTable();
                oInputTable.TableName = "INPUT_MAIN";

                oTools.AddInputDataColumn(ref oInputTable, "PROCESS_ID", DBManager.DataTypes.VarChar);
                oTools.AddInputDataColumn(ref oInputTable, "PACKAGE_ID", DBManager.DataTypes.VarChar, true);

                oDSInputSchema.Tables.Add(oInputTable);
                // As in the delete schema, PACKAGE_ID is not part of the DataTable key, although
                // the validators pass both columns as keys.
                oDSInputSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDSInputSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }
            finally
            {
                oDebugger.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDebugger = null;
                oInputTable = null;
            }
            return oDSInputSchema;
        }
        /// <summary>
        /// Applies the same checks as ValidateDataDeletePackage to a submit request. Problems are
        /// returned as FailedWithError, and the detailed messages are moved into moBaton.Messages
        /// in finally.
        /// </summary>
        private ReturnCode ValidateDataSubmitPackage(DataSet oDsInput)
        {
            CDiagnostics oDebugger = new CDiagnostics(ref moBaton);
            ReturnCode enumRetVal = ReturnCode.SuccessCompleteWithInformation;
            string strInputTable = string.Empty;
            string strInputColumns = string.Empty;
            string strKeyInputColumns = string.Empty;
            List<CMessage> Messages = null;
            List<string> strParam = null;
            try
            {
                oDebugger.WrenchDiagnosis(DiagnosisTrigger.Start);

                if (oDsInput == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.Package_Update, 2, null, 1));
                }

                // A set with zero tables is rejected here, and the throw is turned into message 1
                // by the catch below.
                if (oDsInput.Tables.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.RADAR, 36, null, 1));
                }

                Messages = new List<CMessage>();
                CTools oTools = new CTools(ref moBaton);

                strInputTable = "INPUT_MAIN";
                strInputColumns = @"PROCESS_ID, PACKAGE_ID";
                strKeyInputColumns = "PROCESS_ID, PACKAGE_ID";
                // ValidateInputDataTable reports through the Messages list and its boolean result.
                // Only a false result marks the submit input invalid.
                if (!oTools.ValidateInputDataTable(Modules.Package_Update, ref Messages, ref oDsInput, strInputTable, strInputColumns, strKeyInputColumns))
                {
                    enumRetVal = ReturnCode.FailedWithError;
                }

            }
            catch (Exception ex)
            {
                enumRetVal = ReturnCode.FailedWithError;
                strParam = new List<string>();
                strParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Package_Update, 1, strParam), "");
            }
            finally
            {
                // Messages collected before an exception are still merged here, so the caller can
                // see both the table problems and the exception message.
                if (Messages != null && Messages.Count > 0)
                {
                    moBaton.Messages.AddRange(Messages);
                }
                oDebugger.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDebugger = null;
                strInputTable = null;
                strInputColumns = null;
                strKeyInputColumns = null;
                Messages = null;
                strParam = null;
            }
            return enumRetVal;
        }
    }
}
