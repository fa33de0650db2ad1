/*
 * Builds, checks and executes a CREATE_TIME_REQUEST call against a single-table DataSet named
 * INPUT_MAIN, using the session object moBaton for messages, the current user id and the client
 * time zone. GetSchemaCreateTimeRequest describes the expected input columns. CreateTimeRequest
 * first calls ValidateCreateTimeRequest, which runs ValidateDataCreateTimeRequest for column types
 * and mandatory fields and then ValidateTimeRequest for request-level checks. Only after both pass
 * does it resolve the time zone, take a new request id, build one parameter set and execute one
 * insert into TSHT_REQUEST from the first input row. On success it writes the new id back into the
 * caller's DataSet. Failures are reported as moBaton messages and a ReturnCode, not as exceptions,
 * except in the schema builder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;



namespace PelvaNix
{
    public partial class CTimeSheet
    {

        //------------------------------------------------------------
        //                        SCHEMA DECLARATION - START
        //------------------------------------------------------------



        //------------------------

        /// <summary>
        /// Method to return the schema object for CREATE_TIME_REQUEST
        /// </summary>
        /// <returns>Dataset object of schema</returns>
        public DataSet GetSchemaCreateTimeRequest()
        {
            // The diagnostics object brackets the method: StartMethod is logged inside the try and
            // EndMethod in the finally, so the end entry is written on every exit path.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oDS = null;
            DataTable oDT = null;

            try
            {

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartMethod);

                CTools oTools = new CTools(ref moBaton);

                #region Input Table

                // The table name INPUT_MAIN is what the validation and execution methods look up,
                // so renaming it here breaks both.
                oDS = new DataSet();
                oDT = new DataTable();
                oDT.TableName = "INPUT_MAIN";
                // PROCESS_ID is the only column added with its first flag set to false; every
                // other column passes true. It also becomes the primary key below.
                oTools.AddInputDataColumn(ref oDT, "PROCESS_ID", CEnumerator.DBManager.DataTypes.String,
                    false,
                    false);
                oTools.AddInputDataColumn(ref oDT, "REQUEST_TYPE", CEnumerator.DBManager.DataTypes.String,
                    true,
                    false);
                oTools.AddInputDataColumn(ref oDT, "USER_ID", CEnumerator.DBManager.DataTypes.String,
                    true,
                    false);
                oTools.AddInputDataColumn(ref oDT, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.String,
                    true,
                    false);
                oTools.AddInputDataColumn(ref oDT, "SUB_ACTIVITY_ID", CEnumerator.DBManager.DataTypes.String,
                    true,
                    false);
                oTools.AddInputDataColumn(ref oDT, "ORDER_ID", CEnumerator.DBManager.DataTypes.String,
                    true,
                    false);
                oTools.AddInputDataColumn(ref oDT, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.String,
                    true,
                    false);
                oTools.AddInputDataColumn(ref oDT, "REMARKS", CEnumerator.DBManager.DataTypes.String,
                    true,
                    false);
                // START_TIME and END_TIME are typed DateTime and DURATION is FLOAT.
                // CreateTimeRequest later converts all three back to strings before passing them
                // to MakeParm.
                oTools.AddInputDataColumn(ref oDT, "START_TIME", CEnumerator.DBManager.DataTypes.DateTime,
                    true,
                    false);
                oTools.AddInputDataColumn(ref oDT, "END_TIME", CEnumerator.DBManager.DataTypes.DateTime,
                    true,
                    false);
                oTools.AddInputDataColumn(ref oDT, "DURATION", CEnumerator.DBManager.DataTypes.FLOAT,
                    true,
                    false);
                oTools.AddInputDataColumn(ref oDT, "TASK_ID", CEnumerator.DBManager.DataTypes.String,
                    true,
                    false);
                oTools.AddInputDataColumn(ref oDT, "PARENT_TASK_ID", CEnumerator.DBManager.DataTypes.String,
                    true,
                    false);
                oTools.AddInputDataColumn(ref oDT, "IDOC_ID", CEnumerator.DBManager.DataTypes.String,
                    true,
                    false);
                oTools.AddInputDataColumn(ref oDT, "DOC_INT_REV_NO", CEnumerator.DBManager.DataTypes.String,
                    true,
                    false);
                // TIME_ZONE is numeric. An empty value makes CreateTimeRequest fall back to the
                // client time zone held in moBaton.
                oTools.AddInputDataColumn(ref oDT, "TIME_ZONE", CEnumerator.DBManager.DataTypes.Number,
                    true,
                    false);

                oDS.Tables.Add(oDT);
                // Setting PrimaryKey makes ADO.NET enforce uniqueness and disallow nulls on
                // PROCESS_ID. A second row with the same process id raises a constraint exception.
                oDS.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] {
                oDS.Tables["INPUT_MAIN"].Columns["PROCESS_ID"]};

                #endregion
            }
            finally
            {
                // There is no catch, so an exception while building the schema propagates to the
                // caller after EndMethod is logged. Clearing oDT does not affect the table already
                // added to oDS.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndMethod);
                oDiag = null;
                oDT = null;
            }


            return oDS;

        }

        //------------------------

        #region Validation - START

        #region Data Validation Method
        /// <summary>
        /// Method to validate the input data for CREATE_TIME_REQUEST
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        private CEnumerator.ReturnCode ValidateDataCreateTimeRequest(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Starts as InvalidInput and changes to Success only when ValidateInputDataTable
            // returns true. A null input, an empty DataSet or any exception therefore all yield
            // InvalidInput.
            CEnumerator.ReturnCode eRC = CEnumerator.ReturnCode.InvalidInput;
            String sColumnNames = String.Empty;
            String sDataTypes = String.Empty;
            String sMandatoryFieldsList = String.Empty;
            List<CMessage> localMessages = null;
            List<String> oMessageParams = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartMethod);

                if (oDsInput != null)
                {
                    // Messages from ValidateInputDataTable are collected here first and merged
                    // into moBaton in the finally block. They are kept even if an exception
                    // follows the call.
                    localMessages = new List<CMessage>();

                    // A DataSet with no tables gets message 36 from the Utilities module and
                    // returns at once. The finally block still runs, but localMessages is empty,
                    // so nothing more is added.
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities,
                            36), "", -1, -1, "", (int)CEnumerator.MessageType.Error);
                        return eRC;
                    }

                    CTools oTools = new CTools(ref moBaton);

                    // sColumnNames holds the table name, not column names. sDataTypes names all 16
                    // schema columns in a different order. Seven of them must be present:
                    // PROCESS_ID, REQUEST_TYPE, USER_ID, ORIGIN_ID, START_TIME, END_TIME and
                    // DURATION.
                    sColumnNames = "INPUT_MAIN";
                    sDataTypes = "PROCESS_ID,REQUEST_TYPE,ACTIVITY_ID,TIME_ZONE,ORDER_ID,ORIGIN_ID,SUB_ACTIVITY_ID,REMARKS,START_TIME,END_TIME,DURATION,TASK_ID,PARENT_TASK_ID,IDOC_ID,DOC_INT_REV_NO,USER_ID";
                    sMandatoryFieldsList = "PROCESS_ID,REQUEST_TYPE,USER_ID,ORIGIN_ID,START_TIME,END_TIME,DURATION";

                    // oDsInput is passed by ref, but it is this method's own parameter. A
                    // reassignment inside the call would change only the local reference, not the
                    // caller's variable.
                    if (oTools.ValidateInputDataTable(CEnumerator.Modules.TimeSheet,
                        ref localMessages, ref oDsInput,
                        sColumnNames, sDataTypes,
                        sMandatoryFieldsList))
                    {
                        eRC = CEnumerator.ReturnCode.Success;

                    }
                }
                else
                {
                    // A null DataSet gets TimeSheet message 2, and eRC stays InvalidInput.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet,
                        2), "", -1, -1, "", (int)CEnumerator.MessageType.Error);
                }
            }
            catch (Exception ex)
            {
                // Any exception is turned into TimeSheet message 1 with the exception text as its
                // parameter. The method then returns InvalidInput instead of throwing.
                oMessageParams = new List<String>();
                oMessageParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet,
                    1, oMessageParams), "", -1, -1, "", (int)CEnumerator.MessageType.Error);
            }
            finally
            {
                // This runs after an early return, a normal exit or a caught exception, so
                // collected validation messages always reach moBaton.
                if ((localMessages != null) && (localMessages.Count > 0))
                    moBaton.Messages.AddRange(localMessages);

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndMethod);
                oDiag = null;
                localMessages = null;
                sDataTypes = null;
                oMessageParams = null;
            }

            return eRC;
        }
        #endregion

        #region Validate CREATE_TIME_REQUEST
        /// <summary>
        /// Method to validate the call to CREATE_TIME_REQUEST
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode ValidateCreateTimeRequest(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eRC = CEnumerator.ReturnCode.InvalidInput;
            List<String> oMessageParams = null;
            bool bResult = true;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartMethod);

                // This guard is stricter than the data check. It requires a table named INPUT_MAIN
                // with at least one row. The NucleusException is caught by the handler below, so
                // the caller sees InvalidInput plus a message-1 entry, not an exception.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet,
                    2));
                }

                //Step - 1 : Validate the data
                if (ValidateDataCreateTimeRequest(oDsInput) == CEnumerator.ReturnCode.InvalidInput)
                    return eRC;

                //Step - 2 : Check the values for the request
                if (ValidateTimeRequest(oDsInput, false, 0) == CEnumerator.ReturnCode.InvalidInput)
                    bResult = false;

                // bResult starts true, so Success depends only on the step-2 outcome once step 1
                // has passed.
                if (bResult)
                    eRC = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                oMessageParams = new List<String>();
                oMessageParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet,
                    1, oMessageParams), "", -1, -1, "", (int)CEnumerator.MessageType.Error);
            }
            finally
            {

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndMethod);
                oDiag = null;
                oMessageParams = null;
            }
            return eRC;
        }

        #endregion

        #endregion Validation - END

        #region Execution-Start

        #region Execute CREATE_TIME_REQUEST
        /// <summary>
        /// Method to provide the result of CREATE_TIME_REQUEST
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode CreateTimeRequest(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Stays InvalidInput unless ExecuteSQL reports Success. Every early return and caught
            // exception therefore reports InvalidInput.
            CEnumerator.ReturnCode eRC = CEnumerator.ReturnCode.InvalidInput;
            CDBManager oDBM = null;
            CTools oTools = null;
            DataSet oParams = null;
            List<String> oMessageParams = null;
            List<String> oSQL = null;
            String sCurDate = String.Empty;
            int iRequestId = -1;
            int iInternalRevNo = 0;
            int iOrderId = 0;
            // A value of zero means the TIME_ZONE parameter is left out of the insert, because it
            // is added below only when this is positive.
            int iTimeZoneId = 0;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartMethod);

                // This is the same guard as in ValidateCreateTimeRequest, but here message 2 is
                // added directly and the method returns without throwing.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet,
                    2), "", -1, -1, "", (int)CEnumerator.MessageType.Error);
                    return eRC;
                }

                //Step - 1 : Validate the call
                if (ValidateCreateTimeRequest(oDsInput) == CEnumerator.ReturnCode.InvalidInput)
                    return eRC;

                oDBM = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderId);

                #region Step - 2 : Check if time zone is there for this request
                oParams = new DataSet();
                // DBNull.ToString() returns an empty string, so a missing TIME_ZONE falls back to
                // the client time zone id in moBaton. For example, a DBNull input uses
                // moBaton.clientTimeZone.Id.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TIME_ZONE"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref oParams, "TIME_ZONE_ID",
                           CEnumerator.DBManager.DataTypes.Number,
                           oDsInput.Tables["INPUT_MAIN"].Rows[0]["TIME_ZONE"].ToString(),
                           CEnumerator.DBManager.DBOperators.EqualTo);
                } else
                {
                    CSQLManager.MakeParm(ref oParams, "TIME_ZONE_ID",
                           CEnumerator.DBManager.DataTypes.Number,
                           moBaton.clientTimeZone.Id.ToString(),
                           CEnumerator.DBManager.DBOperators.EqualTo);
                }
                
                // Reads TIME_ZONE_INT_ID from TIME_ZONE_MASTER into iTimeZoneId for the chosen
                // TIME_ZONE_ID, so the insert stores the internal id, not the value given.
                oDBM.GetFieldValue("TIME_ZONE_MASTER", "TIME_ZONE_INT_ID",
                    ref iTimeZoneId, oParams);
                #endregion

                // Only row 0 of INPUT_MAIN is read and inserted. The id taken here is used both
                // for the REQUEST_ID parameter and for the value written back into the input after
                // a successful insert.
                iRequestId = GetNextID(CEnumerator.TimeSheet.Identifiers.Request);

                //Step - 2 : Insert the parent record
                sCurDate = oTools.GetDate(CEnumerator.TimeAccuracy.Seconds);
                // A fresh DataSet discards the time-zone lookup parameter, so it does not leak
                // into the insert. sCurDate is taken once so REQUEST_DATE and LAST_EDITED_ON hold
                // the same timestamp.
                oParams = new DataSet();
                CSQLManager.MakeParm(ref oParams, "REQUEST_DATE",
                                CEnumerator.DBManager.DataTypes.DateTime,
                                sCurDate,
                                CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oParams, "REQUEST_ID",
                                CEnumerator.DBManager.DataTypes.String,
                                iRequestId.ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oParams, "REQUEST_TYPE",
                                CEnumerator.DBManager.DataTypes.String,
                                oDsInput.Tables["INPUT_MAIN"].Rows[0]["REQUEST_TYPE"].ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                // Every new request is inserted with STATUS set to the string 1.
                CSQLManager.MakeParm(ref oParams, "STATUS",
                                CEnumerator.DBManager.DataTypes.String,
                                1.ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);

                // When USER_ID is DBNull, the request is recorded for the session user from
                // moBaton.iUserId instead.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_ID"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oParams, "USER_ID",
                                    CEnumerator.DBManager.DataTypes.String,
                                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_ID"].ToString(),
                                    CEnumerator.DBManager.DBOperators.EqualTo);
                } else
                {
                    CSQLManager.MakeParm(ref oParams, "USER_ID",
                                   CEnumerator.DBManager.DataTypes.String,
                                   moBaton.iUserId.ToString(),
                                   CEnumerator.DBManager.DBOperators.EqualTo);
                }

                // The remaining input columns are passed through ToString, so a DBNull value
                // arrives at MakeParm as an empty string.
                CSQLManager.MakeParm(ref oParams, "ACTIVITY_ID",
                                CEnumerator.DBManager.DataTypes.String,
                                oDsInput.Tables["INPUT_MAIN"].Rows[0]["ACTIVITY_ID"].ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oParams, "ORDER_ID",
                                CEnumerator.DBManager.DataTypes.String,
                                oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oParams, "ORIGIN_ID",
                                CEnumerator.DBManager.DataTypes.String,
                                oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORIGIN_ID"].ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oParams, "SUB_ACTIVITY_ID",
                                CEnumerator.DBManager.DataTypes.String,
                                oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUB_ACTIVITY_ID"].ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oParams, "REMARKS",
                                CEnumerator.DBManager.DataTypes.String,
                                oDsInput.Tables["INPUT_MAIN"].Rows[0]["REMARKS"].ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                // DateTime.ToString() formats with the current culture, and that text is what
                // MakeParm receives for START_TIME and END_TIME.
                CSQLManager.MakeParm(ref oParams, "START_TIME",
                                CEnumerator.DBManager.DataTypes.DateTime,
                                oDsInput.Tables["INPUT_MAIN"].Rows[0]["START_TIME"].ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oParams, "END_TIME",
                                CEnumerator.DBManager.DataTypes.DateTime,
                                oDsInput.Tables["INPUT_MAIN"].Rows[0]["END_TIME"].ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oParams, "DURATION",
                                CEnumerator.DBManager.DataTypes.FLOAT,
                                oDsInput.Tables["INPUT_MAIN"].Rows[0]["DURATION"].ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oParams, "TASK_ID",
                                CEnumerator.DBManager.DataTypes.String,
                                oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oParams, "IDOC_ID",
                                CEnumerator.DBManager.DataTypes.String,
                                oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);

                // If the input time zone 5 maps to TIME_ZONE_INT_ID 12, the parameter TIME_ZONE is
                // 12. A result of zero or less leaves the parameter out entirely.
                if (iTimeZoneId > 0)
                {
                    CSQLManager.MakeParm(ref oParams, "TIME_ZONE",
                                CEnumerator.DBManager.DataTypes.String,
                                iTimeZoneId.ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                }

                CSQLManager.MakeParm(ref oParams, "PARENT_TASK_ID",
                                CEnumerator.DBManager.DataTypes.String,
                                oDsInput.Tables["INPUT_MAIN"].Rows[0]["PARENT_TASK_ID"].ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);

                //DOC_INT_REV_NO start

                DataSet odsDocInfo;

                //if user is provided specific doc rev, use it
                if ((oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_INT_REV_NO"] != DBNull.Value) && (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_INT_REV_NO"].ToString().Length > 0))
                {
                    // A non-empty DOC_INT_REV_NO in the input takes priority over the lookup by
                    // IDOC_ID.
                    CSQLManager.MakeParm(ref oParams, "DOC_INT_REV_NO",
                                    CEnumerator.DBManager.DataTypes.String,
                                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_INT_REV_NO"].ToString(),
                                    CEnumerator.DBManager.DBOperators.EqualTo);
                    
                } //find if running doc, then pass latest revision
                else if ((oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"] != DBNull.Value) && (oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString().Length > 0) &&  
                    (int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), out int idocid)) && idocid > 0)
                {
                    // Reached only when IDOC_ID parses to a positive integer; for example, 0 or a
                    // non-numeric value adds no DOC_INT_REV_NO parameter. The lookup uses its own
                    // parameter set so oParams is not altered by it.
                    odsDocInfo = new DataSet();
                    CSQLManager.MakeParm(ref odsDocInfo, "IDOC_ID",
                                   CEnumerator.DBManager.DataTypes.String,
                                   oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(),
                                   CEnumerator.DBManager.DBOperators.EqualTo);
                   
                    // Reads INT_REV_NO from DOC_INFO for this IDOC_ID into iInternalRevNo, which
                    // starts at 0.
                    oDBM.GetFieldValue("DOC_INFO", "INT_REV_NO",
                       ref iInternalRevNo, odsDocInfo);

                    CSQLManager.MakeParm(ref oParams, "DOC_INT_REV_NO",
                                   CEnumerator.DBManager.DataTypes.String,
                                   iInternalRevNo.ToString(),
                                   CEnumerator.DBManager.DBOperators.EqualTo);
                }//DOC_INT_REV_NO End



                //Standard fields
                CSQLManager.MakeParm(ref oParams, "LAST_EDITED_BY",
                                CEnumerator.DBManager.DataTypes.String,
                                moBaton.iUserId.ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                // The audit fields always come from the session user in moBaton, even when the
                // request is recorded for a different USER_ID.
                CSQLManager.MakeParm(ref oParams, "LAST_EDITED_ON",
                                CEnumerator.DBManager.DataTypes.DateTime,
                                sCurDate.ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                // LAST_EDITED_BY, LAST_EDITED_ON and CREATED_BY complete the parameter set before
                // the statement is built.
                CSQLManager.MakeParm(ref oParams, "CREATED_BY",
                                CEnumerator.DBManager.DataTypes.String,
                                moBaton.iUserId.ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);

                // GetSQL turns the accumulated parameter set into one statement for TSHT_REQUEST,
                // and the list passed to ExecuteSQL holds only that statement.
                oSQL = new List<string>();
                oSQL.Add(CSQLManager.GetSQL("TSHT_REQUEST", oParams));

                // Only a Success result from ExecuteSQL changes eRC and writes the new id back;
                // any other result leaves the input untouched.
                if (oSQL.Count > 0 && (oDBM.ExecuteSQL(oSQL) == CEnumerator.ReturnCode.Success))
                {
                    eRC = CEnumerator.ReturnCode.Success;
                    // Please dont remove this line of code!!
                    // This is used to add request id to orginal dataset
                    if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("REQUEST_ID"))
                    {
                        // The column is added only when missing, so a DataSet that already went
                        // through this method, or one built with REQUEST_ID, keeps its column.
                        oDsInput.Tables["INPUT_MAIN"].Columns.Add("REQUEST_ID", typeof(int));
                    }
                    
                    // Callers read the generated request id from the same DataSet they passed in,
                    // in row 0.
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["REQUEST_ID"] = iRequestId;

                    // AcceptChanges marks this edit and any other pending changes in the DataSet
                    // as committed, so every row state becomes Unchanged.
                    oDsInput.AcceptChanges();
                }
            }
            catch (Exception ex)
            {
                // Exceptions raised anywhere in the method, including by lookups or the insert,
                // become TimeSheet message 1 carrying the exception text.
                oMessageParams = new List<String>();
                oMessageParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet,
                    1, oMessageParams), "", -1, -1, "", (int)CEnumerator.MessageType.Error);
            }
            finally
            {

                // Runs after every return path, including the early returns for a bad DataSet or
                // failed validation, so EndMethod is always logged.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndMethod);
                oDiag = null;
                oDBM = null;
                oParams = null;
                oMessageParams = null;
                oSQL = null;
            }

            return eRC;
        }

        #endregion

        #endregion Execution-End

    }
}
