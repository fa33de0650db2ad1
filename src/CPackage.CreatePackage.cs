/*
 * Creates a package and its related rows as one database transaction, then attaches documents and
 * logs the operation. CreatePackage checks the input DataSet and runs ValidateCreatePackage. It
 * reserves a package ID and builds a list of SQL statements: the header, an initiator history row,
 * one history row per added user, one trans-user row per row, and a number-generator update. It
 * runs that list inside a transaction it begins itself, then calls AttachPackageDocs with a
 * DataSet shaped by GetSchemaAttachPackageDocs. Its finally block commits on Success or
 * WarningFailure and rolls back otherwise, but only when BEGIN succeeded.
 * ValidateDataAttachPackageDocs checks the two tables of that schema and copies any collected
 * messages into moBaton.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_Utilities;

namespace PelvaNix
{    // Package BIZ
    public partial class CPackage
    {
        //CreatePackage
        public CEnumerator.ReturnCode CreatePackage(ref DataSet oDsInput)
        {
            #region Variable Declaration
            // Starts as Failed and only becomes Success once the header SQL and any document
            // attachment have both succeeded, so every early return reports failure.
            CEnumerator.ReturnCode nReturn = CEnumerator.ReturnCode.Failed;
            // Records whether BEGIN succeeded; the finally block only commits or rolls back when
            // this is Success, so returns made before BEGIN touch no transaction.
            CEnumerator.ReturnCode nTransReturn = CEnumerator.ReturnCode.Failed;
            CDiagnostics clsDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager clsDBManager = null;
            CTools clsTools = null;
            CNumberGenerator clsNumberGenerator = null;
            List<string> asArguments = null;
            List<string> asCommands = null;
            List<string> asFilters = null;
            string sMsgDescription = string.Empty;
            // Stays -1 until GetNextId runs; this value is written back into the caller's
            // INPUT_MAIN near the end of the method.
            int nPackageID = -1;
            int nSubPackageID = -1;
            int nNumberGeneratedDetailTemplateID = -1;
            DataSet oDsParm = null;
            DataSet oDsAttachPackageDocInput = null;
            DataRow oDatarow = null;
            // Both result flags start true, so a package with no documents to attach needs only
            // the header flag to count as success.
            bool bHeaderDetailsResult = true;
            bool bPackageDocResult = true;
            #endregion

            try
            {
                #region Standard Package
                clsDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                clsTools = new CTools(ref moBaton);

                // Only the table count and INPUT_MAIN are checked here. INPUT_PACKAGE_USERS_ADD,
                // INPUT_TRANS_USERS and INPUT_PACKAGE_DOC_ADD are later read by name. If one is
                // absent, the name indexer yields null and the access throws, ending in the catch
                // block with Failed.
                if (oDsInput == null || oDsInput.Tables.Count < 4 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    // The message is added to moBaton, so callers see why the call failed even
                    // though only a return code comes back.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 2, null, 1), "", -1, -1, "", 1);
                    return nReturn;
                }
                #endregion

                #region Value Manipulation and Business Validation
                // Business validation runs before any ID is taken or SQL is built;
                // ValidateCreatePackage is expected to report its own messages, so none is added
                // here.
                if (ValidateCreatePackage(oDsInput) == CEnumerator.ReturnCode.Failed)
                {
                    return nReturn;
                }
                #endregion


                #region Business Layer

                //Generate unique ID
                nPackageID = GetNextId(CEnumerator.Package.Identifiers.PACKAGE_ID, 1);

                // The package number is read from row 0 only; any further INPUT_MAIN rows are
                // ignored throughout the method.
                string sPackageNumber = Convert.ToString(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_NUMBER"]);

                clsDBManager = new CDBManager(ref moBaton);

                //PACKAGE_HDR table
                oDsParm = new DataSet();
                clsTools = new CTools(ref moBaton);
                asCommands = new List<string>();
                // Each MakeParm call appends one named, typed value to oDsParm, and GetSQL below
                // turns the whole set into one statement for PACKAGE_HDR.
                CSQLManager.MakeParm(ref oDsParm, "PACKAGE_ID", CEnumerator.DBManager.DataTypes.NUMERIC, nPackageID.ToString(), CEnumerator.DBManager.DBOperators.NONE);
         		CSQLManager.MakeParm(ref oDsParm, "PACKAGE_NUMBER", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_NUMBER"].ToString(), CEnumerator.DBManager.DBOperators.NONE);
                CSQLManager.MakeParm(ref oDsParm, "PACKAGE_CATEGORY", CEnumerator.DBManager.DataTypes.NUMERIC, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_CATEGORY"].ToString(), CEnumerator.DBManager.DBOperators.NONE);
                CSQLManager.MakeParm(ref oDsParm, "DESCRIPTION", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["DESCRIPTION"].ToString(), CEnumerator.DBManager.DBOperators.NONE);
                CSQLManager.MakeParm(ref oDsParm, "ORDER_ID", CEnumerator.DBManager.DataTypes.NUMERIC, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), CEnumerator.DBManager.DBOperators.NONE);
                CSQLManager.MakeParm(ref oDsParm, "PACKAGE_TYPE", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.NONE);
                // A new package always starts at version 0 with status INITIATING; the history
                // rows below use the same version.
                CSQLManager.MakeParm(ref oDsParm, "VERSION_NO", CEnumerator.DBManager.DataTypes.NUMERIC, "0", CEnumerator.DBManager.DBOperators.NONE);
                CSQLManager.MakeParm(ref oDsParm, "STATUS", CEnumerator.DBManager.DataTypes.NUMERIC, ((int)CEnumerator.Package.Status.INITIATING).ToString(), CEnumerator.DBManager.DBOperators.NONE);
                CSQLManager.MakeParm(ref oDsParm, "LEAD_REVIEWER", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["LEAD_REVIEWER"].ToString(), CEnumerator.DBManager.DBOperators.NONE);
                CSQLManager.MakeParm(ref oDsParm, "COMPLETION_DUE_ON", CEnumerator.DBManager.DataTypes.DATE, oDsInput.Tables["INPUT_MAIN"].Rows[0]["COMPLETION_DUE_ON"].ToString(), CEnumerator.DBManager.DBOperators.NONE);
                CSQLManager.MakeParm(ref oDsParm, "APPROVAL_DUE_ON", CEnumerator.DBManager.DataTypes.DATE, oDsInput.Tables["INPUT_MAIN"].Rows[0]["APPROVAL_DUE_ON"].ToString(), CEnumerator.DBManager.DBOperators.NONE);

                CSQLManager.MakeParm(ref oDsParm, "TRANS_CATEGORY", CEnumerator.DBManager.DataTypes.NUMERIC, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_CATEGORY"].ToString(), CEnumerator.DBManager.DBOperators.NONE);
                CSQLManager.MakeParm(ref oDsParm, "TRANS_TYPE", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.NONE);
                CSQLManager.MakeParm(ref oDsParm, "LCS_CODE", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["LCS_CODE"].ToString(), CEnumerator.DBManager.DBOperators.NONE);
                CSQLManager.MakeParm(ref oDsParm, "TRANS_DESCRIPTION", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_DESCRIPTION"].ToString(), CEnumerator.DBManager.DBOperators.NONE);
                CSQLManager.MakeParm(ref oDsParm, "TRANS_REAMARKS", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_REAMARKS"].ToString(), CEnumerator.DBManager.DBOperators.NONE);

                CSQLManager.MakeParm(ref oDsParm, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.NONE);
                // The edit and creation stamps use the date from clsTools.GetDate at Date
                // accuracy, with the login name from moBaton as the user.
                CSQLManager.MakeParm(ref oDsParm, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATE, clsTools.GetDate(CEnumerator.TimeAccuracy.Date, false, CEnumerator.Utilities.CustomDateFormat.Null), CEnumerator.DBManager.DBOperators.NONE);
                CSQLManager.MakeParm(ref oDsParm, "CREATED_BY", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.NONE);
                CSQLManager.MakeParm(ref oDsParm, "CREATED_ON", CEnumerator.DBManager.DataTypes.DATE, clsTools.GetDate(CEnumerator.TimeAccuracy.Date, false, CEnumerator.Utilities.CustomDateFormat.Null), CEnumerator.DBManager.DBOperators.NONE);
                // This is the next free sub ID after the rows inserted below: the initiator takes
                // 1 and each added user takes the next number. With 3 user rows the sub IDs are 1,
                // 2, 3 and 4, and 3 + 2 = 5 is stored as the next one.
                CSQLManager.MakeParm(ref oDsParm, "NEXT_PACKAGE_SUB_ID", CEnumerator.DBManager.DataTypes.NUMERIC, (oDsInput.Tables["INPUT_PACKAGE_USERS_ADD"].Rows.Count + 2).ToString(), CEnumerator.DBManager.DBOperators.NONE);

                asCommands.Add(CSQLManager.GetSQL("PACKAGE_HDR", oDsParm));
                //PACKAGE_USERS_HISTORY table - INITIATOR
                oDsParm = null;
                oDsParm = new DataSet();
                // The current login is always inserted as INITIATOR with sub ID 1, ahead of the
                // users listed in the input.
                nSubPackageID = 1;
                CSQLManager.MakeParm(ref oDsParm, "PACKAGE_ID", CEnumerator.DBManager.DataTypes.NUMERIC, nPackageID.ToString(), CEnumerator.DBManager.DBOperators.NONE);
                CSQLManager.MakeParm(ref oDsParm, "PACKAGE_SUB_ID", CEnumerator.DBManager.DataTypes.NUMERIC, nSubPackageID.ToString(), CEnumerator.DBManager.DBOperators.NONE);
                CSQLManager.MakeParm(ref oDsParm, "VERSION_NO", CEnumerator.DBManager.DataTypes.NUMERIC, "0", CEnumerator.DBManager.DBOperators.NONE);
                CSQLManager.MakeParm(ref oDsParm, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.NONE);
                CSQLManager.MakeParm(ref oDsParm, "TYPE", CEnumerator.DBManager.DataTypes.NUMERIC, ((int)CEnumerator.Package.Roles.INITIATOR).ToString(), CEnumerator.DBManager.DBOperators.NONE);
                CSQLManager.MakeParm(ref oDsParm, "STATUS", CEnumerator.DBManager.DataTypes.NUMERIC,((int)CEnumerator.Package.Status.INITIATING).ToString(), CEnumerator.DBManager.DBOperators.NONE);
                asCommands.Add(CSQLManager.GetSQL("PACKAGE_USERS_HISTORY", oDsParm));

                //PACKAGE_USERS_HISTORY table
                for (int ictr = 0; ictr < oDsInput.Tables["INPUT_PACKAGE_USERS_ADD"].Rows.Count; ictr++)
                {
                    // The increment comes before the insert, so the first listed user gets sub ID
                    // 2, matching the NEXT_PACKAGE_SUB_ID computed for the header.
                    nSubPackageID = nSubPackageID + 1;
                    oDsParm = null;
                    oDsParm = new DataSet();
                    CSQLManager.MakeParm(ref oDsParm, "PACKAGE_ID", CEnumerator.DBManager.DataTypes.NUMERIC, nPackageID.ToString(), CEnumerator.DBManager.DBOperators.NONE);
                    CSQLManager.MakeParm(ref oDsParm, "PACKAGE_SUB_ID", CEnumerator.DBManager.DataTypes.NUMERIC, nSubPackageID.ToString(), CEnumerator.DBManager.DBOperators.NONE);
                    CSQLManager.MakeParm(ref oDsParm, "VERSION_NO", CEnumerator.DBManager.DataTypes.NUMERIC, "0", CEnumerator.DBManager.DBOperators.NONE);
                    CSQLManager.MakeParm(ref oDsParm, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_PACKAGE_USERS_ADD"].Rows[ictr]["LOGIN_NAME"].ToString(), CEnumerator.DBManager.DBOperators.NONE);
                    CSQLManager.MakeParm(ref oDsParm, "TYPE", CEnumerator.DBManager.DataTypes.NUMERIC, oDsInput.Tables["INPUT_PACKAGE_USERS_ADD"].Rows[ictr]["TYPE"].ToString(), CEnumerator.DBManager.DBOperators.NONE);
                    CSQLManager.MakeParm(ref oDsParm, "SEQUENCE", CEnumerator.DBManager.DataTypes.NUMERIC, oDsInput.Tables["INPUT_PACKAGE_USERS_ADD"].Rows[ictr]["SEQUENCE"].ToString(), CEnumerator.DBManager.DBOperators.NONE);
                    CSQLManager.MakeParm(ref oDsParm, "PLAN_FINISH_DATE", CEnumerator.DBManager.DataTypes.DATE, oDsInput.Tables["INPUT_PACKAGE_USERS_ADD"].Rows[ictr]["PLAN_FINISH_DATE"].ToString(), CEnumerator.DBManager.DBOperators.NONE);
                    // Listed users start as WAITING_FOR_USER, while the initiator row starts as
                    // INITIATING. TYPE and SEQUENCE are taken from the input as given.
                    CSQLManager.MakeParm(ref oDsParm, "STATUS", CEnumerator.DBManager.DataTypes.NUMERIC, ((int)CEnumerator.Package.Status.WAITING_FOR_USER).ToString(), CEnumerator.DBManager.DBOperators.NONE);
                    asCommands.Add(CSQLManager.GetSQL("PACKAGE_USERS_HISTORY", oDsParm));
                }

                //PACKAGE_TRANS_USERS
                for (int ictr = 0; ictr < oDsInput.Tables["INPUT_TRANS_USERS"].Rows.Count; ictr++)
                {
                    // One PACKAGE_TRANS_USERS row is built per input row, keyed only by package
                    // ID, login name and type; an empty table adds no statements.
                    oDsParm = null;
                    oDsParm = new DataSet();
                    CSQLManager.MakeParm(ref oDsParm, "PACKAGE_ID", CEnumerator.DBManager.DataTypes.NUMERIC, nPackageID.ToString(), CEnumerator.DBManager.DBOperators.NONE);
                    CSQLManager.MakeParm(ref oDsParm, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_TRANS_USERS"].Rows[ictr]["LOGIN_NAME"].ToString(), CEnumerator.DBManager.DBOperators.NONE);
                    CSQLManager.MakeParm(ref oDsParm, "TYPE", CEnumerator.DBManager.DataTypes.NUMERIC, oDsInput.Tables["INPUT_TRANS_USERS"].Rows[ictr]["TYPE"].ToString(), CEnumerator.DBManager.DBOperators.NONE);
                    asCommands.Add(CSQLManager.GetSQL("PACKAGE_TRANS_USERS", oDsParm));
                }

                #region Number Generation
                oDsParm = null;
                oDsParm = new DataSet();
                // The template is looked up by the package number as GEN_NO together with the
                // PACKAGE object type.
                CSQLManager.MakeParm(ref oDsParm, "GEN_NO", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_NUMBER"].ToString(), CEnumerator.DBManager.DBOperators.NONE);
                CSQLManager.MakeParm(ref oDsParm, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.NUMERIC, ((int)CEnumerator.Precarve.ObjectType.PACKAGE).ToString(), CEnumerator.DBManager.DBOperators.NONE);
                
                // This lookup happens before BEGIN, so failing here returns with no transaction to
                // roll back and no SQL executed.
                if (clsDBManager.GetFieldValue("NGEN_NUMBER_DETAILS", "TEMPLATE_ID", ref nNumberGeneratedDetailTemplateID, oDsParm) == CEnumerator.ReturnCode.Failed)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 66, null, 1), "", -1, -1, "", 1);
                    return nReturn;
                }

                oDsParm = null;
                oDsParm = new DataSet();
                asArguments = new List<string>();
                clsNumberGenerator = new CNumberGenerator(ref moBaton);
                // LAST_GENERATED_NO is set to the package number being created, turned into a SET
                // clause using the client time zone.
                CSQLManager.MakeParm(ref oDsParm, "LAST_GENERATED_NO", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_NUMBER"].ToString(), CEnumerator.DBManager.DBOperators.NONE);
                asArguments.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParm));
                // The argument order matters to statement 1011 of the PACKAGE module: SET clause,
                // order ID, package type, then the template ID found above.
                asArguments.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString());
                asArguments.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_TYPE"].ToString());
                asArguments.Add(nNumberGeneratedDetailTemplateID.ToString());

                asCommands.Add(CSQLManager.GetSQL(CEnumerator.Modules.PACKAGE, 1011, asArguments));
                #endregion

                // Every statement is built before BEGIN, so the open transaction only spans
                // execution, document attachment and logging.
                nTransReturn = clsDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.BEGIN);

                if (nTransReturn == CEnumerator.ReturnCode.Failed)
                {
                    // nTransReturn is Failed here, so the finally block neither commits nor rolls
                    // back.
                    return CEnumerator.ReturnCode.Failed;
                }

                // The list always holds at least the header, initiator and number-generation
                // statements when this line is reached.
                if (asCommands.Count > 0)
                {
                    // All collected statements run in one ExecuteSQL call. On failure the method
                    // returns with nReturn still Failed, and the finally block rolls back the open
                    // transaction.
                    if (clsDBManager.ExecuteSQL(asCommands) == CEnumerator.ReturnCode.Failed)
                    {
                        bHeaderDetailsResult = false;
                        return CEnumerator.ReturnCode.Failed;
                    }
                }

                //Update number generator status
                clsNumberGenerator.UpdateNumberGenerationStatus(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_NUMBER"].ToString(), (int)CEnumerator.Precarve.ObjectType.PACKAGE, nPackageID, false);

                #endregion

                // Documents are attached only when the input lists any; the header result alone
                // then decides success.
                if (oDsInput.Tables["INPUT_PACKAGE_DOC_ADD"].Rows.Count > 0)
                {
                    oDsAttachPackageDocInput = new DataSet();
                    // The schema DataSet replaces the empty one just created; its INPUT_MAIN has
                    // PROCESS_ID as primary key, so only this single row goes in.
                    oDsAttachPackageDocInput = this.GetSchemaAttachPackageDocs();

                    oDatarow = oDsAttachPackageDocInput.Tables["INPUT_MAIN"].NewRow();
                    // PROCESS_ID comes from the caller's INPUT_MAIN, and PACKAGE_ID is the ID just
                    // reserved, linking the documents to the new package.
                    oDatarow["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString();
                    oDatarow["PACKAGE_ID"] = nPackageID;
                    oDsAttachPackageDocInput.Tables["INPUT_MAIN"].Rows.Add(oDatarow);

                    // Merge copies the caller's document rows into the schema table rather than
                    // moving that table, so the caller's DataSet keeps its own table.
                    oDsAttachPackageDocInput.Tables["INPUT_PACKAGE_DOC_ADD"].Merge(oDsInput.Tables["INPUT_PACKAGE_DOC_ADD"]);

                    // A failed attachment does not return early. It clears the flag so nReturn
                    // stays Failed, which makes the finally block roll back the header rows too,
                    // while logging and write-back still run.
                    if (this.AttachPackageDocs(ref oDsAttachPackageDocInput) == CEnumerator.ReturnCode.Failed)
                    {
                        bPackageDocResult = false;
                    }
                }

                // Success needs both the header execution and the optional document attachment to
                // have succeeded.
                if (bHeaderDetailsResult)
                {
                    if (bPackageDocResult)
                    {
                        nReturn = CEnumerator.ReturnCode.Success;
                    }
                }

                sMsgDescription = " Package '" + oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_NUMBER"].ToString() + "' is created. ";

                // The log entry is attempted even on failure. A failed log only downgrades Success
                // to WarningFailure, which the finally block still commits.
                if (this.LogOperation(CEnumerator.Package.Operations.CREATE, nPackageID, 0, sMsgDescription) == CEnumerator.ReturnCode.Failed)
                {
                    if (nReturn == CEnumerator.ReturnCode.Success)
                    {
                        nReturn = CEnumerator.ReturnCode.WarningFailure;
                    }
                }

                // The column is added when absent so the new package ID can be returned to the
                // caller through the ref DataSet.
                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("PACKAGE_ID"))
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("PACKAGE_ID", typeof(int));
                }

                // The ID is written even when the result is Failed and the transaction is rolled
                // back, so callers must check the return code before trusting it.
                oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_ID"] = nPackageID;

                // When attachment failed, its PROCESS_DETAILS table is passed back to the caller:
                // merged into an existing table of that name, or added as a copy, since a
                // DataTable can belong to only one DataSet.
                if (!bPackageDocResult)
                {
                    if (oDsAttachPackageDocInput != null &&
                        oDsAttachPackageDocInput.Tables.Count > 0 &&
                        oDsAttachPackageDocInput.Tables.Contains("PROCESS_DETAILS"))
                    {
                        if (oDsInput.Tables.Contains("PROCESS_DETAILS"))
                            oDsInput.Tables["PROCESS_DETAILS"].Merge(oDsAttachPackageDocInput.Tables["PROCESS_DETAILS"].Copy());
                        else
                            oDsInput.Tables.Add(oDsAttachPackageDocInput.Tables["PROCESS_DETAILS"].Copy());
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from a missing input table, ends as Failed with the
                // exception text added to moBaton's messages, and the finally block rolls back if
                // BEGIN had succeeded.
                nReturn = CEnumerator.ReturnCode.Failed;
                asFilters = new List<string>();
                asFilters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 1, asFilters, 1), "", -1, -1, "", 1);
            }
            finally
            {
                // Commit or rollback is decided here from nReturn alone, so every return path
                // inside the try, early or not, passes through this one decision.
                if (nReturn == CEnumerator.ReturnCode.Success || nReturn == CEnumerator.ReturnCode.WarningFailure)
                {
                    if (nTransReturn == CEnumerator.ReturnCode.Success)
                    {
                        // Setting Defective before END or ROLLBACK means nTransReturn no longer
                        // reads as an open transaction once it has been closed.
                        nTransReturn = CEnumerator.ReturnCode.Defective;

                        // A failed commit turns even WarningFailure into Failed and records the
                        // failure through TransactionErrorLogger.
                        if (clsDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.END) != CEnumerator.ReturnCode.Success)
                        {
                            clsTools.TransactionErrorLogger("Method Name : CreateTransmittal" + "\t" + " Transaction Commit Failed", null);
                            nReturn = CEnumerator.ReturnCode.Failed;
                        }
                    }
                }
                else
                {
                    // Failed or any other non-success result rolls back, but only a transaction
                    // this call actually began.
                    if (nTransReturn == CEnumerator.ReturnCode.Success)
                    {
                        nTransReturn = CEnumerator.ReturnCode.Defective;

                        if (clsDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.ROLLBACK) != CEnumerator.ReturnCode.Success)
                        {
                            // A failed rollback is logged the same way and the result stays
                            // Failed.
                            clsTools.TransactionErrorLogger("Method Name : CreateTransmittal" + "\t" + " Transaction Rollback Failed", null);
                            nReturn = CEnumerator.ReturnCode.Failed;
                        }
                    }
                }

                // The exit diagnosis runs on every path, matching the entry call made at the start
                // of the try block.
                clsDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                clsDiagnostics = null;
                asArguments = null;
                asCommands = null;
                asFilters = null;
                clsDBManager = null;
                clsTools = null;
                asCommands = null;
                clsNumberGenerator = null;
                oDsAttachPackageDocInput = null;
                oDatarow = null;
                oDsParm = null;
            }
            return nReturn;
        }

        //Get Schema - Add Package Doc DataSet
        public DataSet GetSchemaAttachPackageDocs()
        {
            // Builds an empty two-table DataSet that callers fill before passing it to
            // AttachPackageDocs, as CreatePackage does.
            CDiagnostics clsDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDsReturn = new DataSet();
            DataTable oDataTable = null;
            try
            {
                // There is no catch block, so an exception here reaches the caller after the exit
                // diagnosis in finally has run.
                clsDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                CTools clsTools = new CTools(ref moBaton);

                #region Table1. INPUT_MAIN
                oDataTable = new DataTable();
                oDataTable.TableName = "INPUT_MAIN";

                // INPUT_MAIN gets PROCESS_ID and PACKAGE_ID, both numeric; the other
                // AddInputDataColumn flags are passed as given.
                clsTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NUMERIC, false, false, null, null, null, false, false, 0);
                clsTools.AddInputDataColumn(ref oDataTable, "PACKAGE_ID", CEnumerator.DBManager.DataTypes.NUMERIC, true, false, null, null, null, false, false, 0);

                oDsReturn.Tables.Add(oDataTable);
                #endregion

                #region Table2.INPUT_PACKAGE_DOC_ADD
                // INPUT_PACKAGE_DOC_ADD holds one row per document, identified by PROCESS_ID,
                // IDOC_ID, INT_REV_NO and DOC_VERSION_NO.
                oDataTable = new DataTable();
                oDataTable.TableName = "INPUT_PACKAGE_DOC_ADD";

                clsTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NUMERIC, false, false, null, null, null, false, false, 0);
                clsTools.AddInputDataColumn(ref oDataTable, "IDOC_ID", CEnumerator.DBManager.DataTypes.NUMERIC, true, false, null, null, null, false, false, 0);
                clsTools.AddInputDataColumn(ref oDataTable, "INT_REV_NO", CEnumerator.DBManager.DataTypes.NUMERIC, true, false, null, null, null, false, false, 0);
                clsTools.AddInputDataColumn(ref oDataTable, "DOC_VERSION_NO", CEnumerator.DBManager.DataTypes.NUMERIC, true, false, null, null, null, false, false, 0);

                oDsReturn.Tables.Add(oDataTable);
                #endregion

                // With PROCESS_ID as primary key, adding a second INPUT_MAIN row with the same
                // PROCESS_ID throws a constraint exception.
                oDsReturn.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsReturn.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                clsDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                clsDiagnostics = null;
                oDataTable = null;
            }

            return oDsReturn;
        }

        //Validate Package Doc Data
        private CEnumerator.ReturnCode ValidateDataAttachPackageDocs(DataSet oDsInput)
        {
            // Checks a DataSet shaped by GetSchemaAttachPackageDocs. It returns Failed when either
            // table fails ValidateInputDataTable and adds the resulting messages to moBaton.
            CDiagnostics clsDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode nReturn = CEnumerator.ReturnCode.Success;
            string sTableName = string.Empty;
            string sRequiredColumns = string.Empty;
            string sUniqueColumns = string.Empty;
            List<CMessage> aoMessages = null;
            List<string> alFilters = null;
            bool bInputResult = false;
            bool bInputMainResult = true;

            try
            {
                clsDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // Both structural checks throw into this method's own catch block, so the caller
                // gets Failed plus a message instead of an exception.
                if (oDsInput == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 2, null, 1));
                }

                if (oDsInput.Tables.Count < 2)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WEBSERVICE, 36, null, 1));
                }

                aoMessages = new List<CMessage>();

                CTools clsTools = new CTools(ref moBaton);

                #region Table Validation

                sTableName = "INPUT_MAIN";
                sRequiredColumns = "PROCESS_ID, PACKAGE_ID";
                sUniqueColumns = "PROCESS_ID, PACKAGE_ID";

                // The result for INPUT_MAIN is stored in bInputResult and the result for
                // INPUT_PACKAGE_DOC_ADD in bInputMainResult. Both tables are always validated, so
                // messages for each are gathered in one pass.
                bInputResult = clsTools.ValidateInputDataTable(CEnumerator.Modules.UTILITIES, ref aoMessages, ref oDsInput, sTableName, sRequiredColumns, sUniqueColumns);

                sTableName = "INPUT_PACKAGE_DOC_ADD";
                // Every column of the document table is required, and the four together must be
                // unique across rows.
                sRequiredColumns = "PROCESS_ID, IDOC_ID, INT_REV_NO, DOC_VERSION_NO";
                sUniqueColumns = "PROCESS_ID, IDOC_ID, INT_REV_NO, DOC_VERSION_NO";

                bInputMainResult = clsTools.ValidateInputDataTable(CEnumerator.Modules.UTILITIES, ref aoMessages, ref oDsInput, sTableName, sRequiredColumns, sUniqueColumns);

                // One failing table is enough to fail the whole validation.
                if (!bInputResult || !bInputMainResult)
                {
                    nReturn = CEnumerator.ReturnCode.Failed;
                }

                #endregion
            }
            catch (Exception ex)
            {
                nReturn = CEnumerator.ReturnCode.Failed;
                alFilters = new List<string>();
                alFilters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 1, alFilters, 1), "", -1, -1, "", 1);
            }
            finally
            {
                // Messages collected by ValidateInputDataTable are added to moBaton in finally, so
                // they are kept even when a later step threw.
                if (aoMessages != null && aoMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(aoMessages);
                }

                clsDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                clsDiagnostics = null;
                sTableName = null;
                sRequiredColumns = null;
                sUniqueColumns = null;
                aoMessages = null;
                alFilters = null;
            }
            return nReturn;
        }
    }
}
