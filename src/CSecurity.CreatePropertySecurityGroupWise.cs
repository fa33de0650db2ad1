/*
 * Creates a group-wise property security header and its object-detail rows in one database
 * transaction. It also builds and checks the three-table input shape used for updating such a
 * record. CreatePropertySecurityGroupWise checks the input and calls
 * ValidateCreatePropertySecurityGroupWise. It then builds one header statement and one detail
 * statement per add row through CSQLManager, runs them after BEGIN, and commits or rolls back in
 * its finally block. GetSchemaUpdatePropertySecurityGroupWise describes the update input tables,
 * and ValidateDataUpdatePropertySecurityGroupWise checks a caller's DataSet against those table
 * and column names. All three methods report through the shared moBaton.Messages list and log
 * start and end through CDiagnostics.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;

using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_FileManager;
using System.Net.Mail;
using System.Linq;
using System.Text.RegularExpressions;
using Wrench_Radar;
using MessageBank = Wrench_Shared.CEnumerator.MessageBank;
using System.Web;
using System.DirectoryServices;


namespace PelvaNix
{
    public partial class CSecurity
    {
        /// <summary>
        /// Returns rcSUCCESS only when every statement executed and the commit succeeded, and
        /// rcERROR otherwise, with the reason left in moBaton.Messages. It needs at least two
        /// tables with a non-empty INPUT_MAIN, and it reads only the first row of INPUT_MAIN.
        /// </summary>
        private CEnumerator.ReturnCode CreatePropertySecurityGroupWise(DataSet oDsInput)
        {
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);
            CTools loTools = null;
            CDBManager loDB = null;
            // Starts as failure, so any early return or caught exception leaves rcERROR, and the
            // finally block uses this value to choose commit or rollback.
            CEnumerator.ReturnCode loRet = CEnumerator.ReturnCode.rcERROR;
            // Records whether BEGIN succeeded; the finally block ends a transaction only when this
            // is rcSUCCESS, so paths that fail before BEGIN never send COMMIT or ROLLBACK.
            CEnumerator.ReturnCode loRetTransaction = CEnumerator.ReturnCode.rcERROR;
            DataSet loDs = null;
            List<string> loUserArray = null;
            List<string> loSQL = null;

            int lnPropertyMasterGroupId = -1;
            int lnPropertyMasterObjectDtlId = -1;

            try
            {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.dtTRIGGER_START);
                //Check If Input DataSet is Valid
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN")
                        || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    // The thrown text is caught below and reported again inside the Unhandled
                    // message, and the method returns rcERROR.
                    throw new Exception((string)CMsgManager.GetMessage(CEnumerator.Modules.SECURITY,
                            (int)MessageBank.Security.InvalidInputDataSet, (List<string>)null, (int)CEnumerator.Language.ENG));
                }

                //Validating Method Parameters
                if (this.ValidateCreatePropertySecurityGroupWise(oDsInput) == CEnumerator.ReturnCode.rcERROR)
                    return loRet;


                // One header id is drawn here and copied into every detail row's
                // SEC_GROUP_PROPERTY_ID, which is what ties the details to this header.
                lnPropertyMasterGroupId = GetNextId(CEnumerator.Security.Identifiers.SecGroupPropertyId);
                loDs = new DataSet();
                // Each MakeParm appends a column name, type, value and operator to loDs, and
                // GetSQL later turns the collected set into SQL text for the named table.
                CSQLManager.MakeParm(ref loDs, "SEC_GROUP_PROPERTY_ID",
                                                      CEnumerator.DBManager.DataTypes.Numeric, lnPropertyMasterGroupId.ToString(),
                                                      CEnumerator.DBManager.DBOperators.isEQUALTO);
                // Only row 0 of INPUT_MAIN is read, so any further rows are ignored.
                CSQLManager.MakeParm(ref loDs, "GROUP_CODE",
                                                                       CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["GROUP_CODE"].ToString(),
                                                                       CEnumerator.DBManager.DBOperators.isEQUALTO);
                CSQLManager.MakeParm(ref loDs, "PROPERTY_ID",
                                                                  CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROPERTY_ID"].ToString(),
                                                                  CEnumerator.DBManager.DBOperators.isEQUALTO);
                CSQLManager.MakeParm(ref loDs, "PROPERTY_TYPE",
                                                                       CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROPERTY_TYPE"].ToString(),
                                                                       CEnumerator.DBManager.DBOperators.isEQUALTO);
                // The input column OBJECT_TYPE is written under the parameter name
                // CUSTOM_OBJECT_TYPE.
                CSQLManager.MakeParm(ref loDs, "CUSTOM_OBJECT_TYPE",
                                                                    CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"].ToString(),
                                                                   CEnumerator.DBManager.DBOperators.isEQUALTO);
                loUserArray = new List<string>();
                // The header statement goes first in the list, ahead of all detail statements.
                loUserArray.Add(CSQLManager.GetSQL("SEC_GROUP_PROPERTY_HDR ", loDs));

                // Adds one detail statement per add row; with zero rows only the header statement
                // is executed.
                for (int liIndex = 0; liIndex < oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows.Count; liIndex++)
                {
                    lnPropertyMasterObjectDtlId = GetNextId(CEnumerator.Security.Identifiers.SecObjectDtlID);
                    // A fresh DataSet per row keeps the previous row's parameters out of this
                    // row's statement.
                    loDs = new DataSet();

                    CSQLManager.MakeParm(ref loDs, "SEC_OBJECT_DTL_ID",
                                                         CEnumerator.DBManager.DataTypes.Numeric, lnPropertyMasterObjectDtlId.ToString(),
                                                         CEnumerator.DBManager.DBOperators.isEQUALTO);
                    CSQLManager.MakeParm(ref loDs, "SEC_GROUP_PROPERTY_ID", CEnumerator.DBManager.DataTypes.Numeric, lnPropertyMasterGroupId.ToString(),
                                                           CEnumerator.DBManager.DBOperators.isEQUALTO);
                    CSQLManager.MakeParm(ref loDs, "ORDER_ID",
                                                                           CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[liIndex]["ORDER_ID"].ToString(),
                                                                           CEnumerator.DBManager.DBOperators.isEQUALTO);
                    CSQLManager.MakeParm(ref loDs, "GENO_KEY",
                                                                   CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[liIndex]["GENO_KEY"].ToString(),
                                                                   CEnumerator.DBManager.DBOperators.isEQUALTO);

                    // A missing flag is stored as "0". For example, DBNull gives "0", while an
                    // input value of 1 passes through as "1".
                    if (oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[liIndex]["EXCLUDE_ACTIVE_WF_USER"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref loDs, "EXCLUDE_ACTIVE_WF_USER", CEnumerator.DBManager.DataTypes.Numeric,
                                                                     oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[liIndex]["EXCLUDE_ACTIVE_WF_USER"].ToString(),
                                                                     CEnumerator.DBManager.DBOperators.isEQUALTO);
                    }
                    else
                    {
                        CSQLManager.MakeParm(ref loDs, "EXCLUDE_ACTIVE_WF_USER", CEnumerator.DBManager.DataTypes.Numeric,
                                                                     "0",
                                                                     CEnumerator.DBManager.DBOperators.isEQUALTO);
                    }
                    loUserArray.Add(CSQLManager.GetSQL("SEC_GROUP_PROPERTY_OBJECT_DTL", loDs));
                }

                // These objects are created only after all SQL is built, so a failure while
                // building leaves loDB null with no transaction begun.
                loDB = new CDBManager(ref moBaton);
                loTools = new CTools(ref moBaton);
                // If BEGIN fails, the early return leaves loRet as rcERROR and loRetTransaction
                // not successful, so the finally block does nothing with the database.
                loRetTransaction = loDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.tcBEGIN);
                if (loRetTransaction == CEnumerator.ReturnCode.rcERROR)
                    return CEnumerator.ReturnCode.rcERROR;

                // All statements go in a single call. On failure, loRet is still rcERROR and BEGIN
                // has succeeded, so the finally block rolls everything back.
                if (loUserArray.Count > 0 && loDB.ExecuteSQL(loUserArray) != CEnumerator.ReturnCode.rcSUCCESS)
                    return loRet;

                // Marks success only after execution; the commit itself happens in the finally
                // block.
                loRet = CEnumerator.ReturnCode.rcSUCCESS;
            }
            catch (Exception ex)
            {
                // The exception text becomes the argument of the Unhandled security message.
                loSQL = new List<string>();
                loSQL.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY,
                            (int)MessageBank.Security.Unhandled, loSQL, (int)CEnumerator.Language.ENG));
            }
            finally
            {
                //Sending the return based on the transaction is succesfull or not
                if (loRet == CEnumerator.ReturnCode.rcSUCCESS)
                {
                    // Commits only when BEGIN succeeded in this call.
                    if (loRetTransaction == CEnumerator.ReturnCode.rcSUCCESS)
                    {
                        // Cleared before the attempt, so the transaction counts as ended whatever
                        // the commit returns.
                        loRetTransaction = CEnumerator.ReturnCode.rcERROR;
                        if (loDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.tcCOMMIT) != CEnumerator.ReturnCode.rcSUCCESS)
                        {
                            // A failed commit is logged and turns the returned result into
                            // rcERROR.
                            loTools.TransactionErrorLogger("Method Name : CreateSecGroupProperty" + "\t" + " Transaction Commit Failed");
                            loRet = CEnumerator.ReturnCode.rcERROR;
                        }
                    }
                }
                else //Validation Failed , Transaction Failed
                {
                    // This is reached after a validation failure too, but validation returns
                    // before BEGIN, so a rollback actually runs only after an execution failure or
                    // an exception raised after BEGIN.
                    if (loRetTransaction == CEnumerator.ReturnCode.rcSUCCESS)
                    {
                        loRetTransaction = CEnumerator.ReturnCode.rcERROR;
                        if (loDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.tcROLLBACK) != CEnumerator.ReturnCode.rcSUCCESS)
                        {
                            loTools.TransactionErrorLogger("Method Name :CreateSecGroupProperty" + "\t" + " Transaction Rollback Failed");
                            loRet = CEnumerator.ReturnCode.rcERROR;
                        }
                    }
                }
                // The end trigger is logged on every path, including early returns and exceptions.
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.dtTRIGGER_END);
                loDiag = null; loTools = null; loSQL = null;
            }
            return loRet;
        }

        /// <summary>
        /// Builds an empty DataSet that describes the update input: INPUT_MAIN, then the add-detail
        /// table, then the update-detail table. There is no catch block, so exceptions reach the
        /// caller after the end trigger is logged.
        /// </summary>
        private DataSet GetSchemaUpdatePropertySecurityGroupWise()
        {
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);
            DataSet loDs = null;
            DataTable loDT = null;

            try
            {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.dtTRIGGER_START);
                CTools loTools = new CTools(ref moBaton);

                // Table order matters, because the primary key below is set by index 0.
                loDs = new DataSet();
                //Input Main
                loDT = new DataTable();
                // Holds the header keys, PROCESS_ID and SEC_GROUP_PROPERTY_ID.
                loDT.TableName = "INPUT_MAIN";

                //PROCESS_ID
                loTools.AddInputDataColumn(ref loDT, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Numeric, false, false, null, null, null, false, false, 0);
                //SEC_GROUP_PROPERTY_ID
                loTools.AddInputDataColumn(ref loDT, "SEC_GROUP_PROPERTY_ID", CEnumerator.DBManager.DataTypes.Numeric, false, false, null, null, null, false, false, 0);

                loDs.Tables.Add(loDT);

                //Input Property Dtl (Property Group Obj)
                loDT = new DataTable();
                // Rows to add as new details; there is no SEC_OBJECT_DTL_ID column here.
                loDT.TableName = "INPUT_ADD_PROPERTY_OBJECT_DTL";

                //PROCESS_ID
                loTools.AddInputDataColumn(ref loDT, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Numeric, false, false, null, null, null, false, false, 0);
                //ORDER_ID
                loTools.AddInputDataColumn(ref loDT, "ORDER_ID", CEnumerator.DBManager.DataTypes.Numeric, true, false, null, null, null, false, false, 0);
                //GENO_KEY
                loTools.AddInputDataColumn(ref loDT, "GENO_KEY", CEnumerator.DBManager.DataTypes.Numeric, true, false, null, null, null, false, false, 0);
                //EXCLUDE_ACTIVE_WF_USER
                loTools.AddInputDataColumn(ref loDT, "EXCLUDE_ACTIVE_WF_USER", CEnumerator.DBManager.DataTypes.Numeric, true, false, null, null, null, false, false, 0);

                // The add-detail table is second, matching the order the validator checks.
                loDs.Tables.Add(loDT);


                //Input Property Dtl (Property Group Obj)
                loDT = new DataTable();
                // Rows for existing details, identified by SEC_OBJECT_DTL_ID together with
                // PROCESS_ID.
                loDT.TableName = "INPUT_UPDATE_PROPERTY_OBJECT_DTL";

                //PROCESS_ID
                loTools.AddInputDataColumn(ref loDT, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Numeric, false, false, null, null, null, false, false, 0);
                //SEC_OBJECT_DTL_ID
                loTools.AddInputDataColumn(ref loDT, "SEC_OBJECT_DTL_ID", CEnumerator.DBManager.DataTypes.Numeric, false, false, null, null, null, false, false, 0);
                //ORDER_ID
                loTools.AddInputDataColumn(ref loDT, "ORDER_ID", CEnumerator.DBManager.DataTypes.Numeric, true, false, null, null, null, false, false, 0);
                //GENO_KEY
                loTools.AddInputDataColumn(ref loDT, "GENO_KEY", CEnumerator.DBManager.DataTypes.Numeric, true, false, null, null, null, false, false, 0);
                //EXCLUDE_ACTIVE_WF_USER
                loTools.AddInputDataColumn(ref loDT, "EXCLUDE_ACTIVE_WF_USER", CEnumerator.DBManager.DataTypes.Numeric, true, false, null, null, null, false, false, 0);

                // After this, the key is set on Tables[0], which is INPUT_MAIN because it was
                // added first, and it uses its first column, PROCESS_ID.
                loDs.Tables.Add(loDT);


                //Seting Primary Column
                loDs.Tables[0].PrimaryKey = new DataColumn[] { loDs.Tables[0].Columns[0] };
            }
            finally
            {
                // Runs even when building the schema throws.
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.dtTRIGGER_END);
                loDiag = null; loDT = null;
            }
            return loDs;
        }

        /// <summary>
        /// Returns rcSUCCESS only when the INPUT_MAIN and add-detail checks both pass. The
        /// update-detail check still records its messages but does not affect the returned code. A
        /// table count other than three adds a message but does not by itself change the result.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataUpdatePropertySecurityGroupWise(DataSet oDsInput)
        {
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode loRet = CEnumerator.ReturnCode.rcERROR;
            List<CMessage> loMessage = null;
            List<string> loTempList = null;

            string lsTableName = string.Empty;
            string lsColumnName = string.Empty;
            string lsPrimaryKey = string.Empty;
            bool lbValidate = false;
            bool lbValidateInputDataTable = false;

            try
            {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.dtTRIGGER_START);
                //Check if input dataset contains table
                if (oDsInput == null)
                {
                    // With a null DataSet the message is added directly; loMessage is still null,
                    // so the finally block appends nothing more.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY, (int)MessageBank.Security.InvalidInputDataSet, null, (int)CEnumerator.Language.ENG));
                    return loRet;
                }

                // Messages are gathered here and appended to moBaton.Messages in the finally
                // block, so they reach the caller even if an exception stops validation partway.
                loMessage = new List<CMessage>();
                if (oDsInput.Tables.Count != 3)
                {
                    // This message is taken from the task-schedule message bank, not the security
                    // one.
                    loMessage.Add(CMsgManager.GetMessage(CEnumerator.Modules.TASKSCHEDULE, (int)MessageBank.TaskSchedule.WrongNumberOfInputTables, null, (int)CEnumerator.Language.ENG));
                }
                CTools loTools = new CTools(ref moBaton);

                //Input Main Table
                lsTableName = "INPUT_MAIN";
                // Column names and key columns are passed as comma-separated lists.
                lsColumnName = "PROCESS_ID,SEC_GROUP_PROPERTY_ID";
                lsPrimaryKey = "PROCESS_ID,SEC_GROUP_PROPERTY_ID";

                //Validate After Validating Each Column Level
                lbValidate = loTools.ValidateInputDataTable(CEnumerator.Modules.SECURITY, ref loMessage, ref oDsInput, lsTableName, lsColumnName, lsPrimaryKey);


                //Input Add Property Object Dtl Table
                lsTableName = "INPUT_ADD_PROPERTY_OBJECT_DTL";
                lsColumnName = "PROCESS_ID,ORDER_ID,GENO_KEY,EXCLUDE_ACTIVE_WF_USER";
                // A key is checked only when the table exists and has rows. For example, an add
                // table with zero rows sends an empty key, so no key check applies to it.
                if (oDsInput.Tables.Contains("INPUT_ADD_PROPERTY_OBJECT_DTL") && oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows.Count > 0)
                {
                    lsPrimaryKey = "PROCESS_ID";
                }
                else
                {
                    lsPrimaryKey = string.Empty;
                }
                //Validate After Validating Each Column Level
                lbValidateInputDataTable = loTools.ValidateInputDataTable(CEnumerator.Modules.SECURITY, ref loMessage, ref oDsInput, lsTableName, lsColumnName, lsPrimaryKey);


                //Input Update Property Object Dtl Table
                lsTableName = "INPUT_UPDATE_PROPERTY_OBJECT_DTL";
                lsColumnName = "PROCESS_ID,SEC_OBJECT_DTL_ID,ORDER_ID,GENO_KEY,EXCLUDE_ACTIVE_WF_USER";
                // The same rule applies here, with the composite key PROCESS_ID,SEC_OBJECT_DTL_ID
                // used when rows are present.
                if (oDsInput.Tables.Contains("INPUT_UPDATE_PROPERTY_OBJECT_DTL") && oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows.Count > 0)
                {
                    lsPrimaryKey = "PROCESS_ID,SEC_OBJECT_DTL_ID";
                }
                else
                {
                    lsPrimaryKey = string.Empty;
                }
                //Validate After Validating Each Column Level
                loTools.ValidateInputDataTable(CEnumerator.Modules.SECURITY, ref loMessage, ref oDsInput, lsTableName, lsColumnName, lsPrimaryKey);

                // Both flags start false, so an exception before this point leaves rcERROR.
                if (lbValidate && lbValidateInputDataTable)
                {
                    loRet = CEnumerator.ReturnCode.rcSUCCESS;
                }
            }
            catch (Exception ex)
            {
                // The exception text becomes the argument of the Unhandled security message.
                loTempList = new List<string>(); loTempList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY, (int)MessageBank.Security.Unhandled, loTempList, (int)CEnumerator.Language.ENG));
            }
            finally
            {
                //Storing the message into the provided message object
                if (loMessage != null && loMessage.Count > 0)
                {
                    // Collected messages are appended after any Unhandled message already added in
                    // the catch block.
                    moBaton.Messages.AddRange(loMessage);
                }
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.dtTRIGGER_END);
                loDiag = null;

                // Releases the locals; the messages already live in moBaton.Messages.
                loMessage = null; loTempList = null;
            }
            return loRet;
        }
    }
}
