/*
 * Maintains bulk-operation records, and defines input shapes for them and for a start-and-end-time
 * calculation. UpdateBulkOperation validates its INPUT_MAIN table through
 * ValidateDataUpdateBulkOperation, turns each non-null column of the first row into a SET
 * assignment, always adds LAST_EDITED_ON, and runs one update built from template 1011 for the
 * given BULK_OPERATION_ID. GetBulkOperationDetails reads records by id, and GetBulkOperationList
 * reads them by a caller-supplied filter. All methods share moBaton for messages and context and
 * bracket their work with MODULE and MODULE_END diagnosis calls. Methods with a catch report
 * failure as FAILED plus a message on moBaton. The two schema builders have no catch, so their
 * exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CUtility
    {
        #region Bulk Operation

        public CEnumerator.ReturnCode UpdateBulkOperation(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Starts as FAILED. It becomes SUCCESS after the update executes, or when
            // GetSetStatement returns an empty clause and no SQL runs at all.
            CEnumerator.ReturnCode oRetVal = CEnumerator.ReturnCode.FAILED;
            List<string> arrstrFilter = null;
            List<string> oParams = null;
            List<string> arrErrorParams = null;
            int iBulkOperationID = -1;


            CDBManager oDBManager = new CDBManager(ref moBaton);
            DataSet odsSelect = null;
            string sUpdateStatement = string.Empty;
            CTools oTools = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MODULE);
                oTools = new CTools(ref moBaton);

                // A missing or empty INPUT_MAIN throws NucleusException with message 2. The catch
                // below turns it into message 1 carrying that text, so the caller sees FAILED
                // rather than an exception.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.GENERAL, 2));
                }

                //Validate the Data First
                if (ValidateDataUpdateBulkOperation(oDsInput) == CEnumerator.ReturnCode.FAILED)
                {
                    oRetVal = CEnumerator.ReturnCode.FAILED;
                    return oRetVal;
                }
                else
                {
                    //Well data is validated now
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["BULK_OPERATION_ID"].ToString(), out iBulkOperationID);

                    odsSelect = new DataSet();

                    // A column joins the SET clause only when its value is not DBNull, so a null
                    // leaves the stored value unchanged rather than clearing it. Example:
                    // PROCESS_STATUS 2, REMARKS "done", all else null gives assignments for
                    // PROCESS_STATUS, REMARKS and LAST_EDITED_ON. A column absent from the table
                    // makes the indexer throw ArgumentException, which the catch reports.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_COUNT"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref odsSelect, "PROCESS_COUNT", CEnumerator.DBManager.DataTypes.INTEGER,
                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_COUNT"].ToString(),
                            CEnumerator.DBManager.DBOperators.SETEQUALTO);
                    }

                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_STATUS"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref odsSelect, "PROCESS_STATUS", CEnumerator.DBManager.DataTypes.INTEGER, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_STATUS"].ToString(), CEnumerator.DBManager.DBOperators.SETEQUALTO);
                    }

                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref odsSelect, "FILE_ID", CEnumerator.DBManager.DataTypes.INTEGER,
                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(),
                            CEnumerator.DBManager.DBOperators.SETEQUALTO);
                    }

                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REMARKS"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref odsSelect, "REMARKS", CEnumerator.DBManager.DataTypes.VARCHAR,
                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["REMARKS"].ToString(),
                            CEnumerator.DBManager.DBOperators.SETEQUALTO);
                    }

                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TOTAL_COUNT"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref odsSelect, "TOTAL_COUNT", CEnumerator.DBManager.DataTypes.INTEGER,
                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["TOTAL_COUNT"].ToString(),
                            CEnumerator.DBManager.DBOperators.SETEQUALTO);
                    }

                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["BULK_OPERATION_CODE"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref odsSelect, "BULK_OPERATION_CODE", CEnumerator.DBManager.DataTypes.VARCHAR, oDsInput.Tables["INPUT_MAIN"].Rows[0]["BULK_OPERATION_CODE"].ToString(), CEnumerator.DBManager.DBOperators.SETEQUALTO);
                    }

                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["STATUS"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref odsSelect, "STATUS", CEnumerator.DBManager.DataTypes.INTEGER, oDsInput.Tables["INPUT_MAIN"].Rows[0]["STATUS"].ToString(), CEnumerator.DBManager.DBOperators.SETEQUALTO);
                    }

                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXT_FILE_ID"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref odsSelect, "EXT_FILE_ID", CEnumerator.DBManager.DataTypes.INTEGER, oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXT_FILE_ID"].ToString(), CEnumerator.DBManager.DBOperators.SETEQUALTO);
                    }

                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUB_OPERATION_ID"] != DBNull.Value)
                    {
                        // LOGIN_NAME, OBJECT_TYPE and OPERATION_ID pass validation but are never
                        // copied into the SET clause, so this method cannot change them.
                        CSQLManager.MakeParm(ref odsSelect, "SUB_OPERATION_ID", CEnumerator.DBManager.DataTypes.INTEGER, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUB_OPERATION_ID"].ToString(), CEnumerator.DBManager.DBOperators.SETEQUALTO);
                    }      

                    // LAST_EDITED_ON is added on every call, to millisecond accuracy, so every
                    // update stamps the row even when no other column changes.
                    CSQLManager.MakeParm(ref odsSelect, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.TIMESTAMP,
                        oTools.GetDate(CEnumerator.TimeAccuracy.MILLISECONDS, false), CEnumerator.DBManager.DBOperators.SETEQUALTO);

                    // GetSetStatement receives the client time zone from moBaton along with the
                    // collected values. Template 1011 then receives the SET clause first and the
                    // id second.
                    sUpdateStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, odsSelect);
                    if (sUpdateStatement.Length > 0)
                    {
                        arrstrFilter = new List<string>();
                        oParams = new List<string>();
                        oParams.Add(sUpdateStatement);
                        oParams.Add(iBulkOperationID.ToString());
                        arrstrFilter.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENERAL, 1011, oParams));

                        // A FAILED execution returns FAILED at once, and no extra message is added
                        // here.
                        if (oDBManager.ExecuteSQL(arrstrFilter) == CEnumerator.ReturnCode.FAILED)
                        {
                            oRetVal = CEnumerator.ReturnCode.FAILED;
                            return oRetVal;
                        }

                    }

                    oRetVal = CEnumerator.ReturnCode.SUCCESS;
                }
            }
            catch (Exception generalException)
            {
                oRetVal = CEnumerator.ReturnCode.FAILED;
                arrErrorParams = new List<string>();
                arrErrorParams.Add(generalException.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENERAL, 1, arrErrorParams, subId: 1));
            }
            finally
            {

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MODULE_END);

            }
            // These clean-up lines run only when the method falls through; the early returns above
            // skip them.
            oDiagnostics = null;
            //Need not dispose oBaton
            arrstrFilter = null;
            oParams = null;
            arrErrorParams = null;
            oDBManager = null;
            odsSelect = null;


            return oRetVal;
        }

        private CEnumerator.ReturnCode ValidateDataUpdateBulkOperation(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oRetVal = CEnumerator.ReturnCode.FAILED;
            string sInputTableName = string.Empty;
            string sInputColumnList = string.Empty;
            string sMandatoryColumnList = string.Empty;
            List<CMessage> oMessages = null;
            List<string> arrErrorParams = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MODULE);

                //Need to validate INPUT_MAIN table in input dataset.
                if (oDsInput != null)
                {
                    // An empty DataSet logs message 36 and returns FAILED before any table check.
                    // At that point oMessages is still null, so the finally block has nothing to
                    // copy.
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENERAL, 36));
                        return oRetVal;
                    }
                    //Need to create an instance of the Tools class
                    CTools oTools = new CTools(ref moBaton);

                    oMessages = new List<CMessage>();

                    //SECTION TO CHECK WITH THE INPUT TABLE ******************************************************
                    sInputTableName = "INPUT_MAIN";
                    sInputColumnList = "PROCESS_COUNT,PROCESS_STATUS,FILE_ID,REMARKS,BULK_OPERATION_ID,LOGIN_NAME,OBJECT_TYPE,OPERATION_ID,TOTAL_COUNT,BULK_OPERATION_CODE,STATUS,EXT_FILE_ID,SUB_OPERATION_ID";
                    // Only INPUT_MAIN is checked, against thirteen allowed columns, with
                    // BULK_OPERATION_ID as the only column in the last argument.
                    sMandatoryColumnList = "BULK_OPERATION_ID";
                    if (oTools.ValidateInputDataTable(CEnumerator.Modules.GENERAL, ref oMessages, ref oDsInput, sInputTableName,
                                                      sInputColumnList, sMandatoryColumnList))
                    {
                        oRetVal = CEnumerator.ReturnCode.SUCCESS;
                    }
                }
                else
                {
                    // A null DataSet logs message 2 and returns FAILED. The finally block still
                    // runs its End diagnosis.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENERAL, 2));
                    return oRetVal;
                }
            }
            catch (Exception generalException)
            {
                // The exception text is reported as message 1. Any table-check messages already
                // gathered are still copied to moBaton in finally.
                oRetVal = CEnumerator.ReturnCode.FAILED;
                arrErrorParams = new List<string>();
                arrErrorParams.Add(generalException.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENERAL, 1, arrErrorParams, subId: 1));
            }
            finally
            {
                // Copies the table-check messages to moBaton on the pass, fail and exception paths
                // alike.
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MODULE_END);
            }

            oDiagnostics = null;
            //Need not dispose the Baton Instance
            oMessages = null;
            sInputTableName = null;
            sMandatoryColumnList = null;
            arrErrorParams = null;

            return oRetVal;
        }

        public DataSet GetSchemaBulkOperation()
        {
            // Builds the empty INPUT_MAIN schema that UpdateBulkOperation reads. It has the same
            // columns the validator allows, plus PROCESS_ID.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDsSchema = null;
            DataTable oDtSchema = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MODULE);
                //create an instance of the tools class
                CTools oTools = new CTools(ref moBaton);
             
                //create an instance of the DataSet
                oDtSchema = new DataTable();
                oDsSchema = new DataSet();
                //*************************************************************************************************
                oDtSchema.TableName = "INPUT_MAIN";
                // PROCESS_ID is the only column given two extra true arguments. All the other
                // columns take AddInputDataColumn's defaults.
                oTools.AddInputDataColumn(ref oDtSchema, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INTEGER, true, true);
                oTools.AddInputDataColumn(ref oDtSchema, "BULK_OPERATION_ID", CEnumerator.DBManager.DataTypes.INTEGER);
                oTools.AddInputDataColumn(ref oDtSchema, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.VARCHAR);
                oTools.AddInputDataColumn(ref oDtSchema, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.INTEGER);
                oTools.AddInputDataColumn(ref oDtSchema, "OPERATION_ID", CEnumerator.DBManager.DataTypes.INTEGER);
                oTools.AddInputDataColumn(ref oDtSchema, "PROCESS_COUNT", CEnumerator.DBManager.DataTypes.INTEGER);
                oTools.AddInputDataColumn(ref oDtSchema, "PROCESS_STATUS", CEnumerator.DBManager.DataTypes.INTEGER);
                oTools.AddInputDataColumn(ref oDtSchema, "FILE_ID", CEnumerator.DBManager.DataTypes.INTEGER);
                oTools.AddInputDataColumn(ref oDtSchema, "REMARKS", CEnumerator.DBManager.DataTypes.VARCHAR);
                oTools.AddInputDataColumn(ref oDtSchema, "TOTAL_COUNT", CEnumerator.DBManager.DataTypes.INTEGER);
                oTools.AddInputDataColumn(ref oDtSchema, "BULK_OPERATION_CODE", CEnumerator.DBManager.DataTypes.VARCHAR);
                oTools.AddInputDataColumn(ref oDtSchema, "STATUS", CEnumerator.DBManager.DataTypes.INTEGER);
                oTools.AddInputDataColumn(ref oDtSchema, "EXT_FILE_ID", CEnumerator.DBManager.DataTypes.INTEGER);
                oTools.AddInputDataColumn(ref oDtSchema, "SUB_OPERATION_ID", CEnumerator.DBManager.DataTypes.INTEGER);
              

                // After the table is added, PROCESS_ID alone becomes the primary key, so
                // INPUT_MAIN accepts one row per PROCESS_ID.
                oDsSchema.Tables.Add(oDtSchema);
                //constraint for the key fields
                oDsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }

            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MODULE_END);
            }
            oDiagnostics = null;
            //Need not dispose oBaton
            oDtSchema = null;
            return oDsSchema;
        }

        public CEnumerator.ReturnCode GetBulkOperationDetails(int iBulkOperationID, ref DataSet roDsBulkOperation)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CEnumerator.ReturnCode oRetVal = CEnumerator.ReturnCode.FAILED;
            List<string> arrErrorParams = null;
            List<string> parameters = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MODULE);

                //Need to validate input first. This is the next step.
                if (iBulkOperationID < 1)
                {
                    // Ids below 1 are rejected, so 0 is invalid here. The NucleusException is
                    // caught below, which returns FAILED with message 1.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.GENERAL, 2));
                }
                parameters = new List<string>();
                parameters.Add(iBulkOperationID.ToString());
                // The single placeholder is the id, fed into template 118. The result replaces
                // whatever the ref DataSet held before.
                roDsBulkOperation = oDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.GENERAL, 118, parameters),true);

                //Specify success return code only after all operations are successful
                //else even if one of the operations fails, code higher up might take it as 
                //success because only the last return code is captured
                oRetVal = CEnumerator.ReturnCode.SUCCESS;
                // SUCCESS is already set at this point, but a null or row-less result throws
                // message 224, and the catch resets the code to FAILED. So SUCCESS is returned
                // only when at least one row came back. The ref DataSet keeps the empty result in
                // that case.
                if (roDsBulkOperation == null || roDsBulkOperation.Tables.Count < 1 || roDsBulkOperation.Tables[0].Rows.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.GENERAL, 224, arrErrorParams, subId: 1));
                }

            }
            catch (Exception generalException)
            {
                oRetVal = CEnumerator.ReturnCode.FAILED;
                arrErrorParams = new List<string>();
                arrErrorParams.Add(generalException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENERAL, 1, arrErrorParams, subId: 1));

            }
            finally
            {

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MODULE_END);
            }

            oDiagnostics = null;
            arrErrorParams = null;
            parameters = null;
            oDBManager = null;

            return oRetVal;
        }

        public CEnumerator.ReturnCode GetBulkOperationList(String sFilterCondition, ref DataSet roDsBulkOperation)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);

            CEnumerator.ReturnCode oRetVal = CEnumerator.ReturnCode.FAILED;
            List<string> arrErrorParams = null;
            List<string> parameters = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MODULE);
                // A null filter throws NullReferenceException here, which the catch reports. A
                // non-empty filter that does not start with "and" (any case, leading spaces
                // ignored) gets an "AND " prefix. For example, "STATUS = 1" becomes "AND STATUS =
                // 1", while " and STATUS = 1" is left as is. An empty filter stays empty.
                if (sFilterCondition.Length > 0)
                {
                    //check to see if "AND" is specified. if not, additional AND has to be added.
                    if (!sFilterCondition.TrimStart().StartsWith("and", StringComparison.OrdinalIgnoreCase))
                    {
                        sFilterCondition = "AND " + sFilterCondition;
                    }
                }
                parameters = new List<string>();
                // Every single quote is swapped for the marker *_NCS_SINGLE_QUOTES_* before the
                // filter becomes the only value for template 122. So no raw quote reaches GetSQL.
                parameters.Add(sFilterCondition.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                roDsBulkOperation = oDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.GENERAL, 122, parameters),true);

                oRetVal = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception generalException)
            {
                // The return code is not set here. It is still FAILED, because SUCCESS is assigned
                // only after GetData returns.
                arrErrorParams = new List<string>();
                arrErrorParams.Add(generalException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENERAL, 1, arrErrorParams, subId: 1));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MODULE_END);
            }
            oDiagnostics = null;
            arrErrorParams = null;
            parameters = null;
            oDBManager = null;
            return oRetVal;
        }


        #endregion Bulk Operation


    
        #region Calculate Start And end time

        private DataSet GetSchemaCalculateStartandEndtime()
        {
            // Builds the INPUT_MAIN schema for the start-and-end-time calculation: a process id,
            // the current date, an order, start and end times, and a duration.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDsSchema = null;
            DataTable oDtSchema = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MODULE);
   
                //create an instance of the tools class
                CTools oTools = new CTools(ref moBaton);
                //create an instance of the DataSet
                oDsSchema = new DataSet();
                oDtSchema = new DataTable();
                //*************************************************************************************************
                oDtSchema.TableName = "INPUT_MAIN";
                // PROCESS_ID is passed false and the five other columns true. PROCESS_ID alone
                // later becomes the primary key.
                oTools.AddInputDataColumn(ref oDtSchema, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INTEGER, false); //primary key.        
                oTools.AddInputDataColumn(ref oDtSchema, "CURRENT_DATE", CEnumerator.DBManager.DataTypes.TIMESTAMP, true);
                oTools.AddInputDataColumn(ref oDtSchema, "ORDER_ID", CEnumerator.DBManager.DataTypes.INTEGER, true);
                oTools.AddInputDataColumn(ref oDtSchema, "START_TIME", CEnumerator.DBManager.DataTypes.TIMESTAMP, true);
                oTools.AddInputDataColumn(ref oDtSchema, "END_TIME", CEnumerator.DBManager.DataTypes.TIMESTAMP, true);
                oTools.AddInputDataColumn(ref oDtSchema, "DURATION", CEnumerator.DBManager.DataTypes.INTEGER, true);


                // Once the table is in the DataSet, the key on PROCESS_ID allows one row per
                // process.
                oDsSchema.Tables.Add(oDtSchema);
                //constraint for the key fields
                oDsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
        
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MODULE_END);
            }
            oDiagnostics = null;
            //Need not dispose the Baton instance.
            oDtSchema = null;
            return oDsSchema;
        }

        private CEnumerator.ReturnCode ValidateaDataCalculateStartandEndtime(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oRetVal = CEnumerator.ReturnCode.FAILED;
            string sInputTableName = string.Empty;
            string sInputColumnList = string.Empty;
            string sMandatoryColumnList = string.Empty;
            List<CMessage> oMessages = null;
            List<string> arrErrorParams = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MODULE);
             

                //Need to validate INPUT_MAIN table in input dataset.
                if (oDsInput != null)
                {
                    oMessages = new List<CMessage>();
                    // An empty DataSet logs message 36 and returns FAILED. The finally block still
                    // runs but has no gathered messages to copy.
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENERAL, 36));
                        return oRetVal;
                    }
                    //Need to create an instance of the Tools class
                    CTools oTools = new CTools(ref moBaton);

                    //SECTION TO CHECK WITH THE INPUT TABLE ******************************************************
                    sInputTableName = "INPUT_MAIN";
                    sInputColumnList = "PROCESS_ID,CURRENT_DATE,ORDER_ID,START_TIME,END_TIME,DURATION";
                    // PROCESS_ID and CURRENT_DATE go in the last argument. ORDER_ID, START_TIME,
                    // END_TIME and DURATION are only in the allowed column list.
                    sMandatoryColumnList = "PROCESS_ID,CURRENT_DATE";

                    // Messages from this check are built under the PLANNING module, while this
                    // method's own messages use GENERAL.
                    if (oTools.ValidateInputDataTable(CEnumerator.Modules.PLANNING, ref oMessages, ref oDsInput, sInputTableName,
                                                      sInputColumnList, sMandatoryColumnList))
                    {
                        oRetVal = CEnumerator.ReturnCode.SUCCESS;
                    }
                }
                else
                {
                    // A null DataSet logs message 2 and falls through to return FAILED.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENERAL, 2));
                }
            }
            catch (Exception generalException)
            {
                // The return code stays FAILED, because SUCCESS is set only after a passing check.
                // The exception text is reported as message 1.
                arrErrorParams = new List<string>();
                arrErrorParams.Add(generalException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENERAL, 1, arrErrorParams, subId: 1));
            }
            finally
            {
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MODULE_END);
            }


            oDiagnostics = null;
            //Need not dispose the Baton Instance
            oMessages = null;
            sInputColumnList = null;
            sMandatoryColumnList = null;
            arrErrorParams = null;

            return oRetVal;
        }
        #endregion Calculate Start And end time
    }
}
