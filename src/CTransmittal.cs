/*
 * Handles transmittal requests against one shared CBaton context. A caller gets an empty DataSet
 * for an operation from GetInputSchema, fills it, and passes it back to TransmittalOperations,
 * which dispatches on the same operation value to the matching handler. Those two entry points
 * return Success or Failure and report problems through moBaton.Messages instead of throwing.
 * GetProperties, IsFinalTransmittalNeeded and GetNextId instead throw NucleusException when input
 * is bad or a query comes back empty. GetNextId reserves numbers from a CONFIG_TRANSMITTAL counter
 * column and puts the native server id in front of them. Each method except the constructor logs
 * entry and exit diagnostics, and the exit call sits in a finally block.
 */
using System.Collections.Generic;
using System.Data;
using System;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;

using static Wrench_Shared.CEnumerator.Transmittal;
using static Wrench_Shared.CEnumerator;


namespace PelvaNix
{
    public partial class CTransmittal
    {
        /// <summary>
        /// Shared context from the caller. Every diagnostics object, database manager and tool
        /// created in this class receives it, and all messages meant for the sender are appended to
        /// its Messages list.
        /// </summary>
        CBaton moBaton;

        public int iTransOriginId { get; private set; }

        /// <summary>
        /// Keeps the caller's baton object, so any message added by this class can be seen through
        /// the caller's own CBaton.
        /// </summary>
        public CTransmittal(ref CBaton roBaton)
        {
            moBaton = roBaton;
        }

        #region "Get"

        /// <summary>
        /// Creates sender dataset.This INPUT schema is for sender input
        /// </summary>
        /// <param name="eOperation">The operation Create/Update/Delete/Release to get input schema</param> 
        /// <param name="roDsSchema">Empty dataset to fill up the schema based on eOperation</param> 
        /// <returns>Return Code</returns>
        public ReturnCode GetInputSchema(Transmittal.Operations eOperation, ref DataSet roDsSchema)
        {
            // Starts as Failure. Only a non-null schema that has at least one table changes it to
            // Success.
            ReturnCode eReturnCode = ReturnCode.Failure;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            List<string> oCommonParams = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // Any DataSet the caller passed in is replaced here. Each named operation then
                // replaces this one with its builder's result, but the default branch leaves this
                // empty DataSet in place, so the table check below returns Failure.
                roDsSchema = new DataSet();

                switch (eOperation)
                {
                    case Transmittal.Operations.Create:

                        roDsSchema = GetSchemaCreateTransmittal();

                        break;

                    case Transmittal.Operations.Update:

                        roDsSchema = GetSchemaUpdateTransmittal();

                        break;

                    case Transmittal.Operations.Remove:

                        roDsSchema = GetSchemaRemoveTransmittal();

                        break;

                    case Transmittal.Operations.Release:

                        roDsSchema = GetSchemaRelease();

                        break;

                    case Transmittal.Operations.Acknowledge:

                        roDsSchema = GetSchemaAcknowledge();

                        break;

                    case Transmittal.Operations.Acknowledge_Attachment_Manage:

                        roDsSchema = GetSchemaManageAcknowledgeAttachment();
                        break;

                    case CEnumerator.Transmittal.Operations.Create_Legacy_Transmittal:
                        roDsSchema = GetSchemaCreateLegacyTransmittal();
                        break;

                    default:

                        // For an operation with no schema builder, message 2 is logged and
                        // roDsSchema stays the empty DataSet created above.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Transmittal, 2, null, VerbosityLevel.Ping_Admin));
                       
                        break;
                }

                // If a builder returns null or a DataSet with no tables, the return code stays
                // Failure, although roDsSchema still receives what the builder returned.
                if (roDsSchema != null && roDsSchema.Tables.Count > 0)
                {
                    eReturnCode = ReturnCode.Success;
                }

            }
            catch (Exception e1)
            {
                // Exceptions from a builder end up here, including those from
                // GetSchemaCreateTransmittal, which has no catch of its own. They are logged as
                // Transmittal message 1 with the exception text, and the method returns Failure.
                oCommonParams = new List<string>();
                oCommonParams.Add(e1.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Transmittal, 1, oCommonParams, VerbosityLevel.Ping_Admin));
            }
            finally
            {
                // Runs on every path, including after an exception, so entry and exit diagnostics
                // always come in pairs.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oCommonParams = null;
            }

            return eReturnCode;

        }

        /// <summary>
        /// Performs the requested transmittal operation on the sender input
        /// </summary>
        /// <param name="eOperations">The operation Create/Update/Delete/Release to perform</param> 
        /// <param name="oDsInput">Dataset containing the sender input</param> 
        /// <returns>Return Code</returns>
        public ReturnCode TransmittalOperations(Transmittal.Operations eOperations, ref DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            ReturnCode eReturnCode = ReturnCode.Failure;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                //-----------INPUT VALIDATION
                if (oDsInput == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Transmittal, 2, null, VerbosityLevel.Ping_Admin));
                    // This early return still runs the finally block, so the exit diagnosis is
                    // logged even when the input is null.
                    return eReturnCode;
                }

               
                //-----switch on operation
                switch (eOperations)
                {
                    case Transmittal.Operations.Create:

                        // The handler's return code is passed back unchanged. This method does no
                        // further checks after dispatching.
                        eReturnCode = CreateTransmittal(oDsInput);
                        
                        break;

                    case Transmittal.Operations.Update:

                        eReturnCode = UpdateTransmittal(oDsInput);
                        
                        break;

                    case Transmittal.Operations.Remove:

                        eReturnCode = RemoveTransmittal(oDsInput);

                        break;

                    case Transmittal.Operations.Release:

                        eReturnCode = Release(oDsInput);
                        
                        break;

                    case Transmittal.Operations.Acknowledge:

                        eReturnCode = Acknowledge(oDsInput);

                        break;

                    case Transmittal.Operations.Acknowledge_Attachment_Manage:

                        eReturnCode = ManageAcknowledgeAttachment(oDsInput);

                        break;

                    case CEnumerator.Transmittal.Operations.Create_Legacy_Transmittal:

                        eReturnCode = CreateLegacyTransmittal(oDsInput);
                        break;

                    // An operation with no handler returns Failure without adding any message.
                    // GetInputSchema logs message 2 for the same case.
                    default:

                        break;
                }

            }
            catch (Exception e1)
            {
                // An exception that escapes a handler is recorded as its raw text, not as a
                // message-bank entry. Because the assignment from the handler never completes,
                // Failure is returned.
                moBaton.Messages.Add(e1.Message);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
            }

            return eReturnCode;


        }

        /// <summary>
        /// Return transmittal record corresponding to selected objectID
        /// </summary>
        /// <param name="iObjectId">Document or Task id</param>
        public DataTable GetProperties(int iObjectId)
        {

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDB = new CDBManager(ref moBaton);
            DataSet oDs = null;
            List<string> oCommonParams = null;
            string sSQL = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // Ids below 1 are rejected. The NucleusException is not caught here, so it reaches
                // the caller after the finally block logs the exit.
                if (iObjectId < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Transmittal, 2, null, VerbosityLevel.Ping_Admin));
                }

                oCommonParams = new List<string>();
                oCommonParams.Add(iObjectId.ToString());
                // Transmittal SQL 4 is built with the object id as its only parameter.
                oDs = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Transmittal, 4, oCommonParams));

                // A null DataSet, a DataSet with no tables, or an empty first table each throw
                // message 90. A returned table therefore always has at least one row.
                if (oDs == null || oDs.Tables.Count <= 0 || oDs.Tables[0].Rows.Count <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Transmittal, 90, null, VerbosityLevel.Ping_Admin));
                }

            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oCommonParams = null;
                oDiag = null;
                oDB = null;
            }

            // Only the first table of the result is returned; any other tables are dropped.
            return oDs.Tables[0];
        }

        /// <summary>
        /// Returns true when any row linked to a document, or to a task marked as a document task,
        /// has TRANSMITTAL_NEEDED equal to 1. For any other object type nothing is queried and the
        /// result is false. The same applies to a task whose IS_DOCUMENTTASK cannot be read or is
        /// not 1.
        /// </summary>
        public bool IsFinalTransmittalNeeded(int iObjectId, CEnumerator.Objects eObjectType)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oDsData = null;
            DataSet oObjectDs = null;
            List<string> oCommonParams = null;
            bool bIsNeeded = false;
            int iIsDocumentTask = 0;
            int iIsNeeded = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                //----------------INPUT Validation
                if (iObjectId < 0)
                {
                    // Only negative ids throw. Zero passes this check and goes on to the queries.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Transmittal, 2, null, VerbosityLevel.Ping_Admin));
                }

                if (eObjectType == CEnumerator.Objects.Task)
                {
                    oObjectDs = new DataSet();
                    // Fills oObjectDs with the filter TASK_ID = iObjectId, which the field lookup
                    // on the next line uses.
                    CSQLManager.MakeParm(ref oObjectDs, "TASK_ID", CEnumerator.DBManager.DataTypes.Int, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                    // The file query runs only when IS_DOCUMENTTASK is read successfully and
                    // equals 1. Otherwise oDsData stays null and the method falls through to
                    // return false.
                    if (new CDBManager(ref moBaton).GetFieldValue<int>("WBS_DETAILS", "IS_DOCUMENTTASK", ref iIsDocumentTask, oObjectDs) == CEnumerator.ReturnCode.Success && iIsDocumentTask==1)
                    {
                        oCommonParams = new List<string>();
                        oCommonParams.Add(iObjectId.ToString());
                        // The second parameter of Files SQL 8 is the literal value 0.
                        oCommonParams.Add(Convert.ToString(0));
                        oDsData = new CDBManager(ref moBaton).GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Files, 8, oCommonParams), "TRANSMITTAL_NEEDED"));
                    }

                }
                else if (eObjectType == CEnumerator.Objects.Document)
                {
                    oCommonParams = new List<string>();
                    oCommonParams.Add(iObjectId.ToString());
                    // For a document, Files SQL 7 is built with the id alone, without the extra 0
                    // parameter that the task query passes.
                    oDsData = new CDBManager(ref moBaton).GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Files, 7, oCommonParams), "TRANSMITTAL_NEEDED"));
                }

                if (oDsData != null && oDsData.Tables.Count > 0 && oDsData.Tables[0].Rows.Count > 0)
                {
                    for (int iIndex = 0; iIndex < oDsData.Tables[0].Rows.Count; iIndex++)
                    {
                        // A value that does not parse as an integer is skipped instead of failing
                        // the check. This includes a DBNull cell, whose ToString gives an empty
                        // string.
                        if (int.TryParse(oDsData.Tables[0].Rows[iIndex]["TRANSMITTAL_NEEDED"].ToString(), out iIsNeeded))
                        {
                            if (iIsNeeded == 1)
                            {
                                // The first row with value 1 ends the scan, and the finally block
                                // still runs. Example: rows holding 0, an empty value and 1 return
                                // true at the third row.
                                return true;
                            }
                        }
                    }
                }

            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDsData = null;
                oObjectDs = null;
                oDiag = null;
                oCommonParams = null;
            }

            // bIsNeeded is never set to true, so reaching this line means no row held 1 and the
            // result is false.
            return bIsNeeded;

        }

        /// <summary>
        /// This function returns generated transmittal ID
        /// This id will be passed to all child tables to get generated TRANS_DET_ID
        /// This function will increment specified IDENTIFIERS in CONFIG_TRANSMITTAL table based on iCountOfIdentifiers
        /// The value of TRANS_DET_ID is based on value of SYS_CONFIG.NATIVE_SERVER_ID
        /// </summary>
        /// <param name="eIdentifiers">The IDENTIFIERS value to mark TRANS_DET_ID</param>
        /// <param name="iIdentifierCount">Specifies how many TRANS_ID should be generated</param>
        /// <returns>TRANS_DET_ID</returns>
        public int GetNextId(Transmittal.Identifiers eIdentifiers, int iIdentifierCount = 1)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDB = new CDBManager(ref moBaton);
            List<string> oCommonParams = null;
            string sSQL = string.Empty;
            DataTable oResult = null;
            string sIncreamentValue = string.Empty;
            string sColumnToBeUpdated = string.Empty;
            string sTableToBeUpdated = string.Empty;
            // -1 marks each of these three values as not yet set. iConfigTransId becomes the
            // counter base, iServerId the prefix, and iGeneratedId the combined id.
            int iConfigTransId = -1;
            int iServerId = -1;
            int iGeneratedId = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // A count of zero or less is treated as 1, so the counter always advances by at
                // least one.
                if (iIdentifierCount <= 0)
                {
                    iIdentifierCount = 1;
                }

                sTableToBeUpdated = "CONFIG_TRANSMITTAL";

                // Maps the identifier to its counter column in CONFIG_TRANSMITTAL. An identifier
                // not listed here leaves sColumnToBeUpdated empty, and the SQL is then built with
                // an empty column name.
                switch (eIdentifiers)
                {
                    case Transmittal.Identifiers.TRANSMITTAL_QUEUE:

                        sColumnToBeUpdated = "NEXT_QUEUE_ID";
                        break;

                    case Transmittal.Identifiers.TRANSMITTAL:

                        sColumnToBeUpdated = "NEXT_TRANS_ID";
                        break;

                    case Transmittal.Identifiers.OPERATION_LOG:

                        sColumnToBeUpdated = "NEXT_OPERATION_LOG_ID ";
                        break;

                    case Transmittal.Identifiers.TRANSMITTAL_DISTRIBUTION_FILES:

                        sColumnToBeUpdated = "NEXT_TRANSMITTAL_DISTRIBUTION_OPTION_FILES_ID";
                        break;

                    case Transmittal.Identifiers.TRANSMITTAL_DOCUMENT_DETACH_LOG:

                        sColumnToBeUpdated = "NEXT_TRANS_DOC_DET_DEL_ID";
                        break;

                    case Transmittal.Identifiers.ORIGIN:

                        sColumnToBeUpdated = "NEXT_TRANS_ORIGIN_ID";
                        break;
                }

                //-----------GET NEXT IDENTIFIER value                
                oCommonParams = new List<string>();
                oCommonParams.Add(sTableToBeUpdated);
                oCommonParams.Add(sColumnToBeUpdated);
                // The same count is used again later and subtracted from the value returned, so
                // the amount added and the amount subtracted always match.
                oCommonParams.Add(iIdentifierCount.ToString()); // PARAM 3 is used to increment CONFIG_TRANSMITTAL. Generally it is 1

                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.COMMON, 1035, oCommonParams); //---Update CONFIG_TRANSMITTAL Identifier value

                oResult = new DataTable();

                // A result code other than Success throws COMMON 26. A success that returns no
                // rows throws COMMON 32 on the next check.
                if (oDB.SQLOutOfTrans(sSQL, ref oResult) != CEnumerator.ReturnCode.Success)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 26, null, VerbosityLevel.Ping_Admin));
                }

                if (oResult == null || oResult.Rows.Count <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 32, null, VerbosityLevel.Ping_Admin));
                }


                // The first cell of the first row is read as the counter; a value that is not
                // numeric leaves it at 0. Subtracting the count gives the base used below.
                // Example: a returned 105 with a count of 5 gives 100.
                int.TryParse(oResult.Rows[0][0].ToString(), out iConfigTransId);
                iConfigTransId = iConfigTransId - iIdentifierCount;

                //-------------Get native server value

                if (oDB.GetFieldValue("SYS_CONFIG", "NATIVE_SERVER_ID", ref iServerId) == CEnumerator.ReturnCode.Failure || iServerId <= 0)
                {
                    // NATIVE_SERVER_ID is read from SYS_CONFIG with no filter. A failed read, or a
                    // value of zero or less, throws COMMON 41.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 41, null, VerbosityLevel.Ping_Admin));
                }

                //------------Concatenate these two values
                int.TryParse(iServerId + "" + 0 + "" + iConfigTransId, out iGeneratedId);

                // The id is built as text, joining the server id, a literal 0 and the base, then
                // parsed back to an int. Example: server 3 and base 100 give "30100", which is
                // 30100. If the text is beyond int range, or the base is negative (server 3, base
                // -5 gives "30-5"), TryParse produces 0 and this check throws COMMON 200.
                if (iGeneratedId < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 200, null, VerbosityLevel.Ping_Admin));
                }
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oCommonParams = null;
                oDiag = null;
                oDB = null;
                oResult = null;
            }

            // A single id is returned whatever the count. With a count of 5 and a base of 100 on
            // server 3, the caller gets only 30100.
            return iGeneratedId;
        }
         
        /// <summary>
        /// Get multi table input shema for create transmittal opertion       
        /// </summary>
        /// <returns>
        /// Empty datasettable with multi module for create transmittal input
        /// </returns>
        public DataSet GetSchemaCreateTransmittal()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CTools oTools = null;
            DataSet oDs = null;
            DataSet oSchemaDocTransAdd = null;
            DataTable oDt = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                oTools = new CTools(ref moBaton);
                oDt = new DataTable();
                oDs = new DataSet();

                // Its four columns without the trailing true argument are exactly the mandatory
                // columns that ValidateDataCreateTransmittal checks for INPUT_MAIN.
                oDt.TableName = "INPUT_MAIN";

                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int);
                oTools.AddInputDataColumn(ref oDt, "TRANS_REF_NO", CEnumerator.DBManager.DataTypes.Text);
                oTools.AddInputDataColumn(ref oDt, "TRANS_CATEGORY", CEnumerator.DBManager.DataTypes.Int);
                oTools.AddInputDataColumn(ref oDt, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.Text);
                oTools.AddInputDataColumn(ref oDt, "PROJECT_ID", CEnumerator.DBManager.DataTypes.Int, true);
                oTools.AddInputDataColumn(ref oDt, "TRANS_DESC", CEnumerator.DBManager.DataTypes.Text, true);
                oTools.AddInputDataColumn(ref oDt, "CREATED_ON", CEnumerator.DBManager.DataTypes.Date, true);
                oTools.AddInputDataColumn(ref oDt, "LCS_CODE", CEnumerator.DBManager.DataTypes.Text, true);
                oTools.AddInputDataColumn(ref oDt, "TRANS_REPORT_FILE_ID", CEnumerator.DBManager.DataTypes.Int, true);
                oTools.AddInputDataColumn(ref oDt, "REMARKS", CEnumerator.DBManager.DataTypes.Text, true);
                oTools.AddInputDataColumn(ref oDt, "DISTRIBUTION_LIST_ID", CEnumerator.DBManager.DataTypes.Int, true);
                oTools.AddInputDataColumn(ref oDt, "TRANSMIT_OLD_REVISION", CEnumerator.DBManager.DataTypes.Int, true);
                oTools.AddInputDataColumn(ref oDt, "XCHANGE_CODE", CEnumerator.DBManager.DataTypes.Text, true);
                oDs.Tables.Add(oDt);
                // PROCESS_ID is the key of INPUT_MAIN, so adding a second row with the same
                // PROCESS_ID raises a constraint error. The child tables below have no key and may
                // repeat a PROCESS_ID.
                oDs.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDs.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
                oDt = null;

                oDt = new DataTable();
                oDt.TableName = "INPUT_TRANS_MAIL_DETAILS_ADD";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int);
                oTools.AddInputDataColumn(ref oDt, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.Text);
                oTools.AddInputDataColumn(ref oDt, "USER_CATEGORY", CEnumerator.DBManager.DataTypes.Int);
                oTools.AddInputDataColumn(ref oDt, "NO_OF_COPIES", CEnumerator.DBManager.DataTypes.Int, true);
                oDs.Tables.Add(oDt);

                oSchemaDocTransAdd = new DataSet();
                // The document-detail columns are taken from the attach-documents schema rather
                // than declared here, so a change to that schema also changes the create input.
                oSchemaDocTransAdd = GetSchemaAttachTransmittalDocs();

                if (oSchemaDocTransAdd != null && oSchemaDocTransAdd.Tables.Count > 0)
                {
                    oDt = null;
                    oDt = new DataTable();
                    // Clone copies the table's columns and constraints but no rows. The copy is
                    // renamed INPUT_TRANS_DOC_DETAILS_ADD before it is added. If the attach schema
                    // is null or has no tables, this table is left out of the create schema.
                    oDt = oSchemaDocTransAdd.Tables[CEnumerator.Transmittal.Table.INPUT_TRANS_DOC_DETAILS.ToString()].Clone();

                    oDt.TableName = "INPUT_TRANS_DOC_DETAILS_ADD";
                    oDs.Tables.Add(oDt);
                }

                oDt = null;
                oDt = new DataTable();
                oDt.TableName = "INPUT_TRANS_ATTACHMENTS_ADD";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int);
                oTools.AddInputDataColumn(ref oDt, "FILE_ID", CEnumerator.DBManager.DataTypes.Int, true);
                oTools.AddInputDataColumn(ref oDt, "DESCRIPTION", CEnumerator.DBManager.DataTypes.Text, true);
                oDs.Tables.Add(oDt);

                oDt = null;
                oDt = new DataTable();
                oDt.TableName = "INPUT_TRANS_DISTRIBUTION_OPTION_ADD";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int);
                oTools.AddInputDataColumn(ref oDt, "DOC_TYPE", CEnumerator.DBManager.DataTypes.Int, true);
                oTools.AddInputDataColumn(ref oDt, "NEED_REF_DOC", CEnumerator.DBManager.DataTypes.Int, true);
                oDs.Tables.Add(oDt);

                oDt = new DataTable();
                // This table has no _ADD suffix, unlike the other child tables.
                // ValidateDataCreateTransmittal looks it up by this exact name.
                oDt.TableName = "TRANS_CUSTOM_PROPERTY";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int);
                oTools.AddInputDataColumn(ref oDt, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Int);
                oTools.AddInputDataColumn(ref oDt, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Int);
                oTools.AddInputDataColumn(ref oDt, "CHAR_FIELD", CEnumerator.DBManager.DataTypes.Text);
                oTools.AddInputDataColumn(ref oDt, "CHAR_VALUE", CEnumerator.DBManager.DataTypes.Text, true);
                oTools.AddInputDataColumn(ref oDt, "LOV_ID", CEnumerator.DBManager.DataTypes.Int, true);               
                oDs.Tables.Add(oDt);

                oDt = null;
                oDt = new DataTable();
                oDt.TableName = "INPUT_TRANS_DISTRIBUTION_OPTION_FILES_ADD";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int);
                oTools.AddInputDataColumn(ref oDt, "DOC_TYPE", CEnumerator.DBManager.DataTypes.Int, true);
                oTools.AddInputDataColumn(ref oDt, "IDOC_ID", CEnumerator.DBManager.DataTypes.Int, true);
                oTools.AddInputDataColumn(ref oDt, "FILE_ID", CEnumerator.DBManager.DataTypes.Int, true);
                oTools.AddInputDataColumn(ref oDt, "IS_CHECKED", CEnumerator.DBManager.DataTypes.Int, true);
                oTools.AddInputDataColumn(ref oDt, "REMARKS", CEnumerator.DBManager.DataTypes.Text, true);
                oDs.Tables.Add(oDt);
            }

            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oTools = null;
                oDt = null;
                oSchemaDocTransAdd = null;

            }
            // There is no catch block, so an exception from the tools or the attach schema
            // propagates, and GetInputSchema turns it into Transmittal message 1.
            return oDs;

        }

        #endregion

        #region "VALIDATE"
        /// <summary>
        /// Validates schema and datatypes of dataset passed from sender
        /// </summary>
        /// <param name="oDsInput">Dataset containing data to be validated</param> 
        /// <returns>Return Code</returns>
        private ReturnCode ValidateDataCreateTransmittal(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            ReturnCode eReturnCode = ReturnCode.Failure;
            string sModuleTable = string.Empty;
            string sAllColumns = string.Empty;
            string sMandatoryColumns = string.Empty;
            List<CMessage> oCMsgs = null;
            List<string> oMessageParams = null;
            bool bMainPassed = false;
            bool bMailDetailsPassed = false;
            bool bAttachmentsPassed = false;
            bool bDistListPassed = false;
            bool bCustomPassed = false;
            bool bDistFilesPassed = false;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                CTools oTool = new CTools(ref moBaton);
                oCMsgs = new List<CMessage>();

                if (oDsInput == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Transmittal, 2, null, VerbosityLevel.Ping_Admin));
                    // A null input logs message 2 and returns before any table is checked. The
                    // finally block still copies oCMsgs, which is empty at this point.
                    return eReturnCode;
                }
                else if (oDsInput.Tables.Count < 3)
                {
                    //--Needs to have at least three input tables
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 36, null, VerbosityLevel.Ping_Admin));
                    // Fewer than three tables logs COMMON 36 and returns Failure before any
                    // table-by-table check runs.
                    return eReturnCode;
                }

                //-------------Validate datatype of INPUT_MAIN
                CTools olTools = new CTools(ref moBaton);
                sModuleTable = "INPUT_MAIN";
                sAllColumns = "PROCESS_ID, TRANS_REF_NO,TRANS_CATEGORY, TRANS_TYPE_CODE, PROJECT_ID,TRANS_DESC,CREATED_ON,LCS_CODE,TRANS_REPORT_FILE_ID,REMARKS,DISTRIBUTION_LIST_ID,TRANSMIT_OLD_REVISION,XCHANGE_CODE";
                sMandatoryColumns = "PROCESS_ID,TRANS_REF_NO,TRANS_CATEGORY,TRANS_TYPE_CODE";
                // Each ValidateInputDataTable call adds its own findings to oCMsgs and returns
                // pass or fail. Every table is checked even after an earlier one fails, so the
                // sender gets all problems in one reply.
                bMainPassed = oTool.ValidateInputDataTable(CEnumerator.Modules.Transmittal, ref oCMsgs, ref oDsInput, sModuleTable, sAllColumns, sMandatoryColumns);

                sModuleTable = "INPUT_TRANS_MAIL_DETAILS_ADD";
                sAllColumns = "PROCESS_ID,LOGIN_NAME,USER_CATEGORY,NO_OF_COPIES";
                sMandatoryColumns = "PROCESS_ID,LOGIN_NAME,USER_CATEGORY";
                bMailDetailsPassed = oTool.ValidateInputDataTable(CEnumerator.Modules.Transmittal, ref oCMsgs, ref oDsInput, sModuleTable, sAllColumns, sMandatoryColumns);

                sModuleTable = "INPUT_TRANS_ATTACHMENTS_ADD";
                sAllColumns = "PROCESS_ID,FILE_ID,DESCRIPTION";
                // Attachments are checked for their column set only, with no mandatory list.
                bAttachmentsPassed = oTool.ValidateInputDataTable(CEnumerator.Modules.Transmittal, ref oCMsgs, ref oDsInput, sModuleTable, sAllColumns);

                sModuleTable = "INPUT_TRANS_DISTRIBUTION_OPTION_ADD";
                sAllColumns = "PROCESS_ID,DOC_TYPE,NEED_REF_DOC";
                // Distribution options, like attachments, are checked without mandatory columns.
                bDistListPassed = oTool.ValidateInputDataTable(CEnumerator.Modules.Transmittal, ref oCMsgs, ref oDsInput, sModuleTable, sAllColumns);

                sModuleTable = "TRANS_CUSTOM_PROPERTY";
                sAllColumns = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE,CHAR_FIELD,CHAR_VALUE,LOV_ID";

                // Custom properties are optional. The four mandatory columns apply only when the
                // table exists and has rows; a missing or empty table gets an empty mandatory
                // list.
                if (oDsInput.Tables["TRANS_CUSTOM_PROPERTY"] != null && oDsInput.Tables["TRANS_CUSTOM_PROPERTY"].Rows.Count > 0)
                {
                    sMandatoryColumns = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE,CHAR_FIELD";
                }
                else
                {
                    sMandatoryColumns = string.Empty;
                }

                // The mandatory column list computed above is passed to this call.
                bCustomPassed = oTool.ValidateInputDataTable(CEnumerator.Modules.Transmittal, ref oCMsgs, ref oDsInput, sModuleTable, sAllColumns, sMandatoryColumns);

                sModuleTable = "INPUT_TRANS_DISTRIBUTION_OPTION_FILES_ADD";
                sAllColumns = "PROCESS_ID,DOC_TYPE,IDOC_ID,FILE_ID,IS_CHECKED,REMARKS";

                // The distribution option files table follows the same rule: PROCESS_ID, DOC_TYPE
                // and IS_CHECKED are required only when it exists and has rows.
                if (oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_ADD"] != null && oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_ADD"].Rows.Count > 0)
                {
                    sMandatoryColumns = "PROCESS_ID,DOC_TYPE,IS_CHECKED";
                }
                else
                {
                    sMandatoryColumns = string.Empty;
                }

                // The mandatory column list computed above is passed to this call as well.
                bDistFilesPassed = oTool.ValidateInputDataTable(CEnumerator.Modules.Transmittal, ref oCMsgs, ref oDsInput, sModuleTable, sAllColumns, sMandatoryColumns);


                // All six results must be true. A single failed table keeps Failure, even though
                // its messages have already been collected.
                if (bMainPassed && bMailDetailsPassed && bAttachmentsPassed && bDistListPassed && bCustomPassed && bDistFilesPassed)
                {
                    eReturnCode = ReturnCode.Success;
                }


            }
            catch (Exception e1)
            {
                oMessageParams = new List<string>();
                oMessageParams.Add(e1.Message);
                // An exception from any check is logged as Transmittal message 1 with its text.
                // The return code keeps the Failure it started with.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Transmittal, 1, oMessageParams, VerbosityLevel.Ping_Admin));
            }
            finally
            {

                // Findings in oCMsgs are copied to the baton in finally, so checks that ran before
                // an exception or an early return still report them.
                if (oCMsgs != null && oCMsgs.Count > 0)
                {
                    moBaton.Messages.AddRange(oCMsgs);
                }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oMessageParams = null;
                oCMsgs = null;
                oDiag = null;
            }

            return eReturnCode;

        }
        #endregion
    }
}
