/*
 * Part of CWorkflow that builds empty input DataSet schemas and checks incoming DataSets table by
 * table before a workflow operation uses them. The two schema builders assemble DataTables through
 * CTools.AddInputDataColumn, copy shared tables from GetSchemaByPass where needed, and set primary
 * keys last. Each Validate method follows one path: log diagnostic entry, reject a null DataSet,
 * add a message when there are too few tables, run CTools.ValidateInputDataTable for each table
 * with a required list and an optional allowed list, then combine the boolean results into a
 * ReturnCode. Messages collect in a local list and are moved into moBaton.Messages in finally. The
 * shared moBaton field is passed by ref to every helper.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;

using Wrench_Shared;

namespace PelvaNix
{
    public partial class CWorkflow
    {
        #region private GetdataTableSchema
        /// <summary>
        /// Returns the input schema for stage activation or deactivation. INPUT_MAIN is always
        /// present, StageActivate adds four tables copied from the bypass schema, StageDeactivate
        /// adds two, and any other operation value gets INPUT_MAIN alone. There is no catch, so an
        /// exception from a helper reaches the caller after the finally logs the exit.
        /// </summary>
        private DataSet GetSchemaActivateDeActivateStage(CEnumerator.Workflow.Operations eOperationType)
        {
            // Entry is logged inside try and Exit in finally, so the exit is recorded whether
            // building the schema completes or throws.
            Wrench_Utilities.CDiagnostics iDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            DataSet oDS = null;
            try
            {
                iDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                oDS = new DataSet();

                Wrench_Utilities.CTools iTools = new Wrench_Utilities.CTools(ref moBaton);

                DataTable oDataTable = new DataTable();
                oDataTable.TableName = "INPUT_MAIN";
                // PROCESS_ID is the only column here added with the two extra true arguments, and
                // it becomes the table's primary key at the end of the try block.
                iTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Number, true, true);
                iTools.AddInputDataColumn(ref oDataTable, "RUN_ID", CEnumerator.DBManager.DataTypes.Number);
                iTools.AddInputDataColumn(ref oDataTable, "STAGE_ID", CEnumerator.DBManager.DataTypes.Number);
                oDS.Tables.Add(oDataTable);
                // For StageActivate the result mirrors four of the bypass input tables, so both
                // operations share one definition of INPUT_STAGES, INPUT_RESOURCES, INPUT_MAIL and
                // INPUT_MAIL_BULK.
                if (eOperationType == CEnumerator.Workflow.Operations.StageActivate)
                {
                    DataSet oDSInputActivate = new DataSet();

                    DataSet oODSchema = GetSchemaByPass();

                    oDataTable = new DataTable();
                    // Copy() yields a separate table with the same structure and any rows. Adding
                    // the original would fail, because an ADO.NET DataTable can belong to only one
                    // DataSet and this one already belongs to oODSchema.
                    oDataTable = oODSchema.Tables["INPUT_STAGES"].Copy();
                    oDS.Tables.Add(oDataTable);

                    oDataTable = new DataTable();
                    oDataTable = oODSchema.Tables["INPUT_RESOURCES"].Copy();
                    oDS.Tables.Add(oDataTable);

                    oDataTable = new DataTable();
                    oDataTable = oODSchema.Tables["INPUT_MAIL"].Copy();
                    oDS.Tables.Add(oDataTable);

                    oDataTable = new DataTable();
                    oDataTable = oODSchema.Tables["INPUT_MAIL_BULK"].Copy();
                    oDS.Tables.Add(oDataTable);
                }

                if (eOperationType == CEnumerator.Workflow.Operations.StageDeactivate)
                {
                    DataSet oDSInputDeActivate = new DataSet();

                    // A fresh bypass schema is fetched in each branch, and the copied tables keep
                    // their names, so lookups by name such as "INPUT_MAIL" work the same on the
                    // returned DataSet.
                    DataSet oODSchema = GetSchemaByPass();

                    oDataTable = new DataTable();
                    oDataTable = oODSchema.Tables["INPUT_MAIL"].Copy();
                    oDS.Tables.Add(oDataTable);

                    oDataTable = new DataTable();
                    oDataTable = oODSchema.Tables["INPUT_MAIL_BULK"].Copy();
                    oDS.Tables.Add(oDataTable);
                }

                // Setting PRIMARY_KEY
                oDS.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDS.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                iDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                iDiagnostics = null;
            }
            // If an exception escaped, this return is never reached, so a caller that gets a value
            // always gets a DataSet whose INPUT_MAIN is keyed on PROCESS_ID.
            return oDS;
        }

        /// <summary>
        /// Builds an empty WF_CUSTOM_PROPERTIES table of nine columns, each added with the extra
        /// true flag. Unlike the other schema builder, oDS is created before try, so it is never
        /// null when returned.
        /// </summary>
        private DataSet GetSchemaWFMandatoryCustomProperties()
        {
            Wrench_Utilities.CDiagnostics iDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            DataSet oDS = new DataSet();

            try
            {
                iDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);


                Wrench_Utilities.CTools iTools = new Wrench_Utilities.CTools(ref moBaton);

                DataTable oDataTable = new DataTable();
                oDataTable.TableName = "WF_CUSTOM_PROPERTIES";
                iTools.AddInputDataColumn(ref oDataTable, "WF_ID", CEnumerator.DBManager.DataTypes.Number, true);
                iTools.AddInputDataColumn(ref oDataTable, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.Number, true);
                iTools.AddInputDataColumn(ref oDataTable, "STAGE_ID", CEnumerator.DBManager.DataTypes.Number, true);
                iTools.AddInputDataColumn(ref oDataTable, "CHAR_ID", CEnumerator.DBManager.DataTypes.Number, true);
                iTools.AddInputDataColumn(ref oDataTable, "CLASS_ID", CEnumerator.DBManager.DataTypes.Number, true);
                iTools.AddInputDataColumn(ref oDataTable, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Number, true);
                iTools.AddInputDataColumn(ref oDataTable, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Text, true);
                iTools.AddInputDataColumn(ref oDataTable, "VALUE", CEnumerator.DBManager.DataTypes.Text, true);
                iTools.AddInputDataColumn(ref oDataTable, "IS_MANDATORY", CEnumerator.DBManager.DataTypes.Number, true);
                oDS.Tables.Add(oDataTable);

                // The key spans six columns: WF_ID, STAGE_ID, CHAR_ID, CLASS_ID, OBJECT_ID and
                // OBJECT_TYPE. WF_TEAM_ID, VALUE and IS_MANDATORY are left out, so two rows that
                // differ only in those three columns collide. In ADO.NET, setting PrimaryKey adds
                // a unique constraint and disallows nulls in the key columns. Example: two rows
                // with all six key values equal but different VALUE text raise a
                // ConstraintException when the second is added.
                oDS.Tables["WF_CUSTOM_PROPERTIES"].PrimaryKey = new DataColumn[] { oDS.Tables["WF_CUSTOM_PROPERTIES"].Columns["WF_ID"],
                                                                                   oDS.Tables["WF_CUSTOM_PROPERTIES"].Columns["STAGE_ID"],
                                                                                   oDS.Tables["WF_CUSTOM_PROPERTIES"].Columns["CHAR_ID"],
                                                                                   oDS.Tables["WF_CUSTOM_PROPERTIES"].Columns["CLASS_ID"],
                                                                                   oDS.Tables["WF_CUSTOM_PROPERTIES"].Columns["OBJECT_ID"],
                                                                                   oDS.Tables["WF_CUSTOM_PROPERTIES"].Columns["OBJECT_TYPE"]
                };
            }
            finally
            {
                iDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                iDiagnostics = null;
            }
            return oDS;
        }
        #endregion

        #region private Validate Data
        /// <summary>
        /// Checks the input for the assign operation across four tables. Returns Successful only
        /// when all four ValidateInputDataTable calls pass, and Fail otherwise, including on null
        /// input or any exception.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataAssign(DataSet odsInputData)
        {
            Wrench_Utilities.CDiagnostics iDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Fail;
            List<CMessage> oMessages = null;
            string sTableName = string.Empty;
            string sRequired = string.Empty;
            string sAllowed = string.Empty;
            bool bIsDataTableAllowed = false;
            bool bIsDataTable2Allowed = false;
            bool bIsDataTable3Allowed = false;
            bool bIsDataTable4Allowed = false;
            try
            {
                iDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                if (odsInputData != null)
                {
                    oMessages = new List<CMessage>();
                    // The count check only queues INVALID_DATA_TABLE_COLLECTION. It neither
                    // returns nor changes eRetVal, so the outcome still rests only on the four
                    // table checks below.
                    if (odsInputData.Tables.Count < 4)
                    {
                        oMessages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic,
                             (int)CTerminologyValues.TerminologyKeys.INVALID_DATA_TABLE_COLLECTION));
                    }
                    Wrench_Utilities.CTools iTools = new Wrench_Utilities.CTools(ref moBaton);
                    sTableName = "INPUT_MAIN";
                    // Wherever an allowed list is given in this file, it is a subset of the
                    // required list for that table. Here five of the nine required INPUT_MAIN
                    // names are allowed.
                    sRequired = "PROCESS_ID,WF_ID,OBJECT_ID,OBJECT_TYPE,APPROVAL_OF_STAGE,TASK_FOR_NEXT_STAGE,TASK_FOR_NEXT_STAGE_CC_USER,ROUTING_COMMENTS,MAIL_REQUIRED";
                    sAllowed = "PROCESS_ID,WF_ID,OBJECT_ID,OBJECT_TYPE,ROUTING_COMMENTS";
                    bIsDataTableAllowed = iTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref oMessages, ref odsInputData, sTableName, sRequired, sAllowed);


                    sTableName = "INPUT_RESOURCES";
                    sRequired = "PROCESS_ID,LOGIN_NAME,STAGE_ID,RESOURCE_TYPE,SEQUENCE,LOCK_SEQUENCE,PLAN_DATE,EXTERNAL_OPERATION_ID";
                    sAllowed = "PROCESS_ID,LOGIN_NAME,STAGE_ID";
                    bIsDataTable2Allowed = iTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref oMessages, ref odsInputData, sTableName, sRequired, sAllowed);

                    sTableName = "INPUT_ROBOS";
                    sRequired = "PROCESS_ID,ROBOS_ID,PARAM_ID,PARAM_VAL";
                    // INPUT_ROBOS and INPUT_MAIL are validated through the overload without an
                    // allowed list.
                    bIsDataTable3Allowed = iTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref oMessages, ref odsInputData, sTableName, sRequired);

                    sTableName = "INPUT_MAIL";
                    sRequired = "PROCESS_ID,MAIL_SUBJECT,MAIL_CONTENT";
                    bIsDataTable4Allowed = iTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref oMessages, ref odsInputData, sTableName, sRequired);

                    // All four flags start false and each is overwritten by its own call, so every
                    // table must be checked and pass. Messages from all failing tables are
                    // gathered rather than stopping at the first failure.
                    if (bIsDataTableAllowed && bIsDataTable2Allowed && bIsDataTable3Allowed && bIsDataTable4Allowed)
                    {
                        eRetVal = CEnumerator.ReturnCode.Successful;
                    }
                }
                else
                {
                    // Null input leaves oMessages null, so this message goes straight onto moBaton
                    // and the finally block has nothing to flush.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic,
                            (int)CTerminologyValues.TerminologyKeys.COPY_TABLE_INPUT_DATA_IS_NULL));
                }
            }
            catch (Exception ex)
            {
                // Any exception, for example from a helper, is reduced to its message text on
                // moBaton and leaves eRetVal as Fail.
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                // This runs after catch, so the baton receives the exception text before the
                // validation messages gathered up to the failure. Messages collected before an
                // exception are not lost.
                if (null != oMessages && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }

                iDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oMessages = null;
                iDiagnostics = null;
            }
            return eRetVal;
        }
        
        /// <summary>
        /// Validates the send operation in three stages: five tables by column lists, then a
        /// target-stage check, then a stage-owner check. Successful needs all five table flags,
        /// bSequencevalid and bIsDataTable6Allowed. bIsDataTable6Allowed starts false, so
        /// INPUT_MAIN and INPUT_STAGES must also have passed for the target-stage check to run at
        /// all.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataSend(DataSet odsInputData)
        {
            Wrench_Utilities.CDiagnostics iDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Fail;
            DataRow[] dtRows = null;
            List<CMessage> oMessages = null;
            string sTableName = string.Empty;
            string sRequired = string.Empty;
            string sAllowed = string.Empty;
            bool bIsDataTableAllowed = false;
            bool bIsDataTable2Allowed = false;
            bool bIsDataTable3Allowed = false;
            bool bIsDataTable4Allowed = false;
            bool bIsDataTable5Allowed = false;
            bool bIsDataTable6Allowed = false;
            // Starts true and is cleared only by the owner check. If that check is skipped because
            // a table failed, the result is still Fail through the table flags.
            bool bSequencevalid = true;
            int iCount = 0;
            
            try
            {
                iDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                if (odsInputData != null)
                {
                    oMessages = new List<CMessage>();
                    // Five matches the number of tables checked below. As in the other validators,
                    // a short collection only adds a message.
                    if (odsInputData.Tables.Count < 5)
                    {
                        oMessages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic,
                                (int)CTerminologyValues.TerminologyKeys.INVALID_DATA_TABLE_COLLECTION));
                    }
                    Wrench_Utilities.CTools iTools = new Wrench_Utilities.CTools(ref moBaton);

                    sTableName = "INPUT_MAIN";
                    sRequired = "PROCESS_ID,RUN_ID,ROUTING_ID,ROUTING_SUB_ID,RESPONSE_ID";
                    sAllowed = "PROCESS_ID,RUN_ID,ROUTING_ID,ROUTING_SUB_ID";
                    bIsDataTableAllowed = iTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref oMessages, ref odsInputData, sTableName, sRequired, sAllowed);


                    sTableName = "INPUT_STAGES";
                    // This INPUT_STAGES list has eight names, three more than the bypass version:
                    // APPROVAL_OF_STAGE, STAGE_TYPE and IS_FINAL_TRANSMITTAL.
                    sRequired = "PROCESS_ID,STAGE_ID,APPROVAL_OF_STAGE,STAGE_TYPE,TASK_FOR_NEXT_STAGE,TASK_FOR_NEXT_STAGE_CC_USER,IS_FINAL_TRANSMITTAL,ROUTING_COMMENTS";
                    sAllowed = "PROCESS_ID,STAGE_ID,ROUTING_COMMENTS";
                    bIsDataTable2Allowed = iTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref oMessages, ref odsInputData, sTableName, sRequired, sAllowed);
                    // The target-stage check runs only when both tables passed, because it reads
                    // INPUT_MAIN row 0 and parses RUN_ID and ROUTING_ID with int.Parse. Only the
                    // first INPUT_MAIN row feeds it. An INPUT_MAIN with no rows makes Rows[0]
                    // throw, and text that is not an integer makes int.Parse throw. Either way the
                    // catch records the message and the method returns Fail.
                    if (bIsDataTableAllowed && bIsDataTable2Allowed)
                    {
                        bIsDataTable6Allowed = IsValidTargetStage(odsInputData.Tables["INPUT_STAGES"], int.Parse(odsInputData.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString()), int.Parse(odsInputData.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"].ToString()));
                        if (!bIsDataTable6Allowed)
                        {
                            oMessages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic,
                              (int)CTerminologyValues.TerminologyKeys.INVALID_FLOW));
                        }
                    }

                    sTableName = "INPUT_RESOURCES";
                    sRequired = "PROCESS_ID,STAGE_ID,LOGIN_NAME,RESOURCE_TYPE,SEQUENCE,PLAN_DATE,EXTERNAL_OPERATION_ID";
                    sAllowed = "PROCESS_ID,STAGE_ID,LOGIN_NAME";
                    bIsDataTable3Allowed = iTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref oMessages, ref odsInputData, sTableName, sRequired, sAllowed);

                    sTableName = "INPUT_ROBOS";
                    sRequired = "PROCESS_ID,ROBOS_ID,PARAM_ID,PARAM_VAL";
                    bIsDataTable4Allowed = iTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref oMessages, ref odsInputData, sTableName, sRequired);

                    sTableName = "INPUT_MAIL";
                    sRequired = "PROCESS_ID,MAIL_SUBJECT,MAIL_CONTENT";
                    bIsDataTable5Allowed = iTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref oMessages, ref odsInputData, sTableName, sRequired);

                    // The owner check runs only when all five tables passed. For each INPUT_MAIN
                    // row, every INPUT_STAGES row with the same PROCESS_ID needs at least one
                    // INPUT_RESOURCES row with that STAGE_ID and RESOURCE_TYPE equal to the
                    // integer value of ResourceType.OwnerRole. Example: PROCESS_ID 7 with stages
                    // 10 and 11, and an owner row only for stage 10, gives iCount 1 and
                    // bSequencevalid false.
                    if (bIsDataTableAllowed && bIsDataTable2Allowed && bIsDataTable3Allowed && bIsDataTable4Allowed && bIsDataTable5Allowed)
                    {
                        for (int i = 0; i < odsInputData.Tables["INPUT_MAIN"].Rows.Count; i++)
                        {
                            // The filter is built by concatenating the PROCESS_ID text into a
                            // DataTable.Select expression. Text that does not form a valid
                            // expression for the column's type throws, and that ends in the catch.
                            dtRows = odsInputData.Tables["INPUT_STAGES"].Select("PROCESS_ID=" + odsInputData.Tables["INPUT_MAIN"].Rows[i]["PROCESS_ID"].ToString());
                            if (dtRows != null && dtRows.Length > 0)
                            {
                                for (int j = 0; j < dtRows.Length; j++)
                                {
                                    // The resource lookup filters on STAGE_ID and type only, not
                                    // on PROCESS_ID, so an owner row for the same STAGE_ID under
                                    // another process also satisfies it.
                                    if (odsInputData.Tables["INPUT_RESOURCES"].Select("STAGE_ID=" + dtRows[j]["STAGE_ID"] + " AND RESOURCE_TYPE=" + (int)CEnumerator.Workflow.ResourceType.OwnerRole).Length == 0)
                                    {
                                        iCount++;
                                        bSequencevalid = false;
                                    }
                                }
                            }
                        }
                        // One INVALID_FLOW_FOR_STAGE_OWNER message is added however many stages
                        // lack an owner; iCount only decides whether to add it.
                        if (iCount > 0)
                        {
                            oMessages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic,
                                (int)CTerminologyValues.TerminologyKeys.INVALID_FLOW_FOR_STAGE_OWNER));
                        }
                    }

                    if (bIsDataTableAllowed && bIsDataTable2Allowed && bIsDataTable3Allowed && bIsDataTable4Allowed && bIsDataTable5Allowed && bSequencevalid && bIsDataTable6Allowed)
                    {
                        eRetVal = CEnumerator.ReturnCode.Successful;
                    }
                }
                else
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic,
                        (int)CTerminologyValues.TerminologyKeys.COPY_TABLE_INPUT_DATA_IS_NULL));
                }
            }
            catch (Exception ex)
            {
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                if (null != oMessages && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }

                iDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oMessages = null;
                iDiagnostics = null;
            }
            return eRetVal;
        }

        /// <summary>
        /// Validates the acknowledge operation on INPUT_MAIN alone, with identical required and
        /// allowed lists, so the result is exactly that one table check. An empty table collection
        /// only adds a message.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataAcknowldge(DataSet odsInputData)
        {
            Wrench_Utilities.CDiagnostics iDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Fail;
            List<CMessage> oMessages = null;
            string sTableName = string.Empty;
            string sRequired = string.Empty;
            string sAllowed = string.Empty;
            try
            {
                iDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                if (odsInputData != null)
                {
                    oMessages = new List<CMessage>();
                    if (odsInputData.Tables.Count == 0)
                    {
                        oMessages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic,
                             (int)CTerminologyValues.TerminologyKeys.INVALID_DATA_TABLE_COLLECTION));
                    }
                    Wrench_Utilities.CTools iTools = new Wrench_Utilities.CTools(ref moBaton);
                    sTableName = "INPUT_MAIN";
                    sRequired = "PROCESS_ID,RUN_ID,ROUTING_ID,ROUTING_SUB_ID,ROUTING_COMMENTS";
                    sAllowed = "PROCESS_ID,RUN_ID,ROUTING_ID,ROUTING_SUB_ID,ROUTING_COMMENTS";
                    // The single table check decides the result directly; when it returns false,
                    // eRetVal stays Fail.
                    if (iTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref oMessages, ref odsInputData, sTableName, sRequired, sAllowed))
                    {
                        eRetVal = CEnumerator.ReturnCode.Successful;
                    }
                }
                else
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic,
                        (int)CTerminologyValues.TerminologyKeys.COPY_TABLE_INPUT_DATA_IS_NULL));
                }
            }
            catch (Exception ex)
            {
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                if (null != oMessages && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }

                iDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oMessages = null;
                iDiagnostics = null;
            }
            return eRetVal;
        }

        /// <summary>
        /// Validates the bypass operation like ValidateDataSend, with different column lists and a
        /// different order. INPUT_STAGES requires fewer columns, and the INPUT_MAIN allowed list
        /// leaves out PROCESS_ID, which the send version includes. Here bIsDataTable5Allowed holds
        /// the target-stage result and bIsDataTable6Allowed the mail check.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataBypass(DataSet odsInputData)
        {
            // iTools is declared outside try, unlike in the other validators, so that finally can
            // clear it.
            Wrench_Utilities.CTools iTools = null;
            Wrench_Utilities.CDiagnostics iDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Fail;
            DataRow[] dtRows = null;
            List<CMessage> oMessages = null;
            string sTableName = string.Empty;
            string sRequired = string.Empty;
            string sAllowed = string.Empty;
            bool bIsDataTableAllowed = false;
            bool bIsDataTable2Allowed = false;
            bool bIsDataTable3Allowed = false;
            bool bIsDataTable4Allowed = false;
            bool bIsDataTable5Allowed = false;
            bool bIsDataTable6Allowed = false;
            int iCount = 0;

            try
            {
                iDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                if (odsInputData != null)
                {
                    oMessages = new List<CMessage>();
                    if (odsInputData.Tables.Count < 5)
                    {
                        oMessages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic,
                                (int)CTerminologyValues.TerminologyKeys.INVALID_DATA_TABLE_COLLECTION));
                    }
                    iTools = new Wrench_Utilities.CTools(ref moBaton);

                    sTableName = "INPUT_MAIN";
                    sRequired = "PROCESS_ID,RUN_ID,ROUTING_ID,ROUTING_SUB_ID,RESPONSE_ID";
                    sAllowed = "RUN_ID,ROUTING_ID,ROUTING_SUB_ID";
                    bIsDataTableAllowed = iTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref oMessages, ref odsInputData, sTableName, sRequired, sAllowed);

                    sTableName = "INPUT_STAGES";
                    sRequired = "PROCESS_ID,STAGE_ID,TASK_FOR_NEXT_STAGE,TASK_FOR_NEXT_STAGE_CC_USER,ROUTING_COMMENTS";
                    sAllowed = "PROCESS_ID,STAGE_ID,ROUTING_COMMENTS";
                    bIsDataTable2Allowed = iTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref oMessages, ref odsInputData, sTableName, sRequired, sAllowed);

                    // The guard and row-0 parsing work as in ValidateDataSend. An empty INPUT_MAIN
                    // or a non-integer RUN_ID or ROUTING_ID throws, and the catch turns that into
                    // Fail.
                    if (bIsDataTableAllowed && bIsDataTable2Allowed)
                    {
                        bIsDataTable5Allowed = IsValidTargetStage(odsInputData.Tables["INPUT_STAGES"], int.Parse(odsInputData.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString()), int.Parse(odsInputData.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"].ToString()));
                        if (!bIsDataTable5Allowed)
                        {
                            oMessages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic,
                              (int)CTerminologyValues.TerminologyKeys.INVALID_FLOW));
                        }
                    }
                    sTableName = "INPUT_RESOURCES";
                    sRequired = "PROCESS_ID,STAGE_ID,LOGIN_NAME,RESOURCE_TYPE,SEQUENCE,PLAN_DATE,EXTERNAL_OPERATION_ID";
                    sAllowed = "PROCESS_ID,STAGE_ID,LOGIN_NAME";
                    bIsDataTable3Allowed = iTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref oMessages, ref odsInputData, sTableName, sRequired, sAllowed);

                    // The owner check runs as soon as main, stages and resources pass, before
                    // ROBOS and MAIL are checked. It records a failure by clearing
                    // bIsDataTable3Allowed instead of using its own flag, so the final condition
                    // sees an owner failure as a failed resource table.
                    if (bIsDataTableAllowed && bIsDataTable2Allowed && bIsDataTable3Allowed)
                    {
                        for (int i = 0; i < odsInputData.Tables["INPUT_MAIN"].Rows.Count; i++)
                        {
                            dtRows = odsInputData.Tables["INPUT_STAGES"].Select("PROCESS_ID=" + odsInputData.Tables["INPUT_MAIN"].Rows[i]["PROCESS_ID"].ToString());
                            if (dtRows != null && dtRows.Length > 0)
                            {
                                for (int j = 0; j < dtRows.Length; j++)
                                {
                                    if (odsInputData.Tables["INPUT_RESOURCES"].Select("STAGE_ID=" + dtRows[j]["STAGE_ID"] + " AND RESOURCE_TYPE=" + (int)CEnumerator.Workflow.ResourceType.OwnerRole).Length == 0)
                                    {
                                        iCount++;
                                        bIsDataTable3Allowed = false;
                                    }
                                }
                            }
                        }
                        if (iCount > 0)
                        {
                            oMessages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic,
                                (int)CTerminologyValues.TerminologyKeys.INVALID_FLOW_FOR_STAGE_OWNER));
                        }
                    }

                    // INPUT_ROBOS and INPUT_MAIL are checked even when earlier checks failed, so
                    // their messages still reach the baton.
                    sTableName = "INPUT_ROBOS";
                    sRequired = "PROCESS_ID,ROBOS_ID,PARAM_ID,PARAM_VAL";
                    bIsDataTable4Allowed = iTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref oMessages, ref odsInputData, sTableName, sRequired);

                    sTableName = "INPUT_MAIL";
                    sRequired = "PROCESS_ID,MAIL_SUBJECT,MAIL_CONTENT";
                    bIsDataTable6Allowed = iTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref oMessages, ref odsInputData, sTableName, sRequired);

                    // Success needs all six flags. bIsDataTable5Allowed stays false unless the
                    // target-stage check both ran and passed.
                    if (bIsDataTableAllowed && bIsDataTable2Allowed && bIsDataTable3Allowed && bIsDataTable4Allowed && bIsDataTable6Allowed && bIsDataTable5Allowed)
                    {
                        eRetVal = CEnumerator.ReturnCode.Successful;
                    }
                }
                else
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic,
                        (int)CTerminologyValues.TerminologyKeys.COPY_TABLE_INPUT_DATA_IS_NULL));
                }
            }
            catch (Exception ex)
            {
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                if (null != oMessages && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }

                iDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oMessages = null;
                iDiagnostics = null;
                iTools = null;
            }
            return eRetVal;
        }

        /// <summary>
        /// Validates the close-route operation on INPUT_MAIN only. Compared with
        /// ValidateDataAcknowldge, the required list adds RESPONSE_ID while the allowed list stays
        /// the same, so the two differ in that one column.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataCloseRoute(DataSet odsInputData)
        {
            Wrench_Utilities.CDiagnostics iDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Fail;
            List<CMessage> oMessages = null;
            string sTableName = string.Empty;
            string sRequired = string.Empty;
            string sAllowed = string.Empty;
            try
            {
                iDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                if (odsInputData != null)
                {
                    oMessages = new List<CMessage>();
                    if (odsInputData.Tables.Count == 0)
                    {
                        oMessages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic,
                             (int)CTerminologyValues.TerminologyKeys.INVALID_DATA_TABLE_COLLECTION));
                    }

                    Wrench_Utilities.CTools iTools = new Wrench_Utilities.CTools(ref moBaton);
                    sTableName = "INPUT_MAIN";
                    sRequired = "PROCESS_ID,RUN_ID,ROUTING_ID,ROUTING_SUB_ID,ROUTING_COMMENTS,RESPONSE_ID";
                    sAllowed = "PROCESS_ID,RUN_ID,ROUTING_ID,ROUTING_SUB_ID,ROUTING_COMMENTS";
                    // As in the acknowledge validator, this one table check alone sets the result.
                    if (iTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref oMessages, ref odsInputData, sTableName, sRequired, sAllowed))
                    {
                        eRetVal = CEnumerator.ReturnCode.Successful;
                    }
                }
                else
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic,
                        (int)CTerminologyValues.TerminologyKeys.COPY_TABLE_INPUT_DATA_IS_NULL));
                }
            }
            catch (Exception ex)
            {
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                if (null != oMessages && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }

                iDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oMessages = null;
                iDiagnostics = null;
            }
            return eRetVal;
        }

        /// <summary>
        /// Validates the complete operation on INPUT_MAIN and INPUT_ROBOS. Fewer than two tables
        /// only adds a message, and success needs both checks to pass.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataComplete(DataSet odsInputData)
        {
            Wrench_Utilities.CDiagnostics iDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Fail;
            List<CMessage> oMessages = null;
            string sTableName = string.Empty;
            string sRequired = string.Empty;
            string sAllowed = string.Empty;
            bool bIsDataTableAllowed = false;
            bool bIsDataTable2Allowed = false;
            try
            {
                iDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                if (odsInputData != null)
                {
                    oMessages = new List<CMessage>();
                    if (odsInputData.Tables.Count < 2)
                    {
                        oMessages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic,
                             (int)CTerminologyValues.TerminologyKeys.INVALID_DATA_TABLE_COLLECTION));
                    }
                    Wrench_Utilities.CTools iTools = new Wrench_Utilities.CTools(ref moBaton);
                    sTableName = "INPUT_MAIN";
                    // The required and allowed lists for INPUT_MAIN are identical here,
                    // NEED_RELEASED_OBJECT included.
                    sRequired = "PROCESS_ID,RUN_ID,ROUTING_ID,ROUTING_SUB_ID,NEED_RELEASED_OBJECT,ROUTING_COMMENTS";
                    sAllowed = "PROCESS_ID,RUN_ID,ROUTING_ID,ROUTING_SUB_ID,NEED_RELEASED_OBJECT,ROUTING_COMMENTS";
                    bIsDataTableAllowed = iTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref oMessages, ref odsInputData, sTableName, sRequired, sAllowed);
                    sTableName = "INPUT_ROBOS";
                    sRequired = "PROCESS_ID,ROBOS_ID,PARAM_ID,PARAM_VAL";
                    // INPUT_ROBOS is checked even if INPUT_MAIN failed, so messages for both
                    // tables reach the baton in one call.
                    bIsDataTable2Allowed = iTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref oMessages, ref odsInputData, sTableName, sRequired);

                    if (bIsDataTableAllowed && bIsDataTable2Allowed)
                    {
                        eRetVal = CEnumerator.ReturnCode.Successful;
                    }
                }
                else
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BizLogic,
                        (int)CTerminologyValues.TerminologyKeys.COPY_TABLE_INPUT_DATA_IS_NULL));
                }
            }
            catch (Exception ex)
            {
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                if (null != oMessages && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }

                iDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oMessages = null;
                iDiagnostics = null;
            }
            return eRetVal;
        }
        #endregion
    }
}
