/*
 * Builds and checks the input DataSet for workflow routing messages. GetSchemaRoutingMessages
 * returns a DataSet holding one empty table, INPUT_MAIN, with twelve columns and PROCESS_ID as
 * primary key. ValidateDataRoutingMessages checks a DataSet filled by the caller against nine of
 * those columns and a three-column key. It reports problems by adding messages to
 * moBaton.Messages, not by throwing. Both methods fire start and end diagnosis triggers on a
 * CDiagnostics built from the shared moBaton, with the end trigger in finally so it also fires
 * when an exception occurs.
 */
using System;
using System.Collections.Generic;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_Utilities;
using System.Data;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CWorkflow
    {
        /// <summary>
        /// Public method to Get schema of workflow routing message as dataset
        /// </summary>
        /// <returns> DataSet</returns>
        public DataSet GetSchemaRoutingMessages()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            // Created before try so the return statement always has an object. With no catch
            // block, an exception from a column add runs finally and then propagates to the
            // caller.
            DataSet ooDsInput = new DataSet();
            DataTable oDtMain = null;

            try
            {
                //Diagnosis trigger start
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.TriggerStart);


                CTools oTools = new CTools(ref moBaton);

                //Set Schema for main input routing message data table
                oDtMain = new DataTable();
                oDtMain.TableName = "INPUT_MAIN";
                // PROCESS_ID is the column set below as primary key, so each row added to
                // INPUT_MAIN must carry a distinct process id.
                oTools.AddInputDataColumn(ref oDtMain, "PROCESS_ID", DBManager.DataTypes.Int, true, true);
                oTools.AddInputDataColumn(ref oDtMain, "OBJECT_ID", DBManager.DataTypes.Int, true);
                oTools.AddInputDataColumn(ref oDtMain, "OBJECT_TYPE", DBManager.DataTypes.Int, true);
                oTools.AddInputDataColumn(ref oDtMain, "WF_TEAM_ID", DBManager.DataTypes.Int, true);
                oTools.AddInputDataColumn(ref oDtMain, "OPERATION", DBManager.DataTypes.Int, true);
                oTools.AddInputDataColumn(ref oDtMain, "SOURCE_STAGE_ID", DBManager.DataTypes.Int, true);
                oTools.AddInputDataColumn(ref oDtMain, "DESTINATION_STAGE_ID", DBManager.DataTypes.Int, true);
                oTools.AddInputDataColumn(ref oDtMain, "MESSAGE", DBManager.DataTypes.Varchar, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtMain, "OBJECT_COUNT", DBManager.DataTypes.Int, true);
                // ROUTING_ID, ROUTING_SUB_ID and RESPONSE are part of this schema but absent from
                // the validator's field list, so ValidateDataRoutingMessages does not check them.
                oTools.AddInputDataColumn(ref oDtMain, "ROUTING_ID", DBManager.DataTypes.Int, true);
                oTools.AddInputDataColumn(ref oDtMain, "ROUTING_SUB_ID", DBManager.DataTypes.Int, true);
                oTools.AddInputDataColumn(ref oDtMain, "RESPONSE", DBManager.DataTypes.Int, true);

                //Add the Routing Message table to dataset
                ooDsInput.Tables.Add(oDtMain);

                //Set the primary key for routing table
                ooDsInput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { 
                        ooDsInput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"]
                };


            }
            finally
            {
                //Diagnosis trigger end
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.TriggerEnd);

                // Nulling these locals only drops references; the table stays reachable through
                // the returned DataSet.
                oDtMain = null;
                oDiagnostics = null;
            }
            return ooDsInput;
        }

        /// <summary>
        /// Private method to Validate routing message on dataset
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns> ReturnCode</returns>
        private ReturnCode ValidateDataRoutingMessages(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Starts as InvalidData, so every path except a true result from
            // ValidateInputDataTable returns failure, including null input, a dataset with no
            // tables and any caught exception.
            ReturnCode rc = ReturnCode.InvalidData;

            string strTableName = string.Empty;
            string strFieldList = string.Empty;
            string strKeys = string.Empty;
            List<CMessage> ooMessages = null;
            List<string> oPalceHolders = null;



            try
            {
                //Diagnosis trigger start
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.TriggerStart);



                if (oDsInput != null)
                {
                    // Validation messages gather here and are appended to moBaton.Messages in
                    // finally, so they are kept even when the early return or an exception cuts
                    // the method short.
                    ooMessages = new List<CMessage>();

                    // A dataset with zero tables returns at once; finally still runs, so the end
                    // trigger fires and the empty message list adds nothing.
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Bank, 36, null), "", -1, -1, "", (int)MessageImportance.Essential, null, MessageType.Error, null, ReturnCode.InvalidData, null);

                        return rc;
                    }

                    CTools oTools = new CTools(ref moBaton);
                    strTableName = "INPUT_MAIN";
                    strFieldList = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE,WF_TEAM_ID,OPERATION,SOURCE_STAGE_ID,DESTINATION_STAGE_ID,MESSAGE,OBJECT_COUNT";

                    // This key set (PROCESS_ID, OBJECT_TYPE, OPERATION) is wider than the schema's
                    // primary key, which holds PROCESS_ID alone.
                    strKeys = "PROCESS_ID,OBJECT_TYPE,OPERATION";


                    // The validator writes its findings into ooMessages; only a true result turns
                    // rc into Success.
                    if (oTools.ValidateInputDataTable(Modules.WorkflowRouting, ref ooMessages, ref oDsInput, strTableName, strFieldList, strKeys, null))
                    {

                        //If here, then all is well
                        rc = ReturnCode.Success;
                    }


                }
                else
                {
                    //Add an error - dataset is null
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkflowRouting, 2, null), "", -1, -1, "", (int)MessageImportance.Essential, null, MessageType.Error, null, ReturnCode.InvalidData, null);


                }

                
            }
            catch (Exception ex)
            {
                // The exception text becomes the single placeholder for WorkflowRouting message 1,
                // and rc stays InvalidData.
                oPalceHolders = new List<string>();
                oPalceHolders.Add(ex.Message);
                //Add an error ...
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WorkflowRouting, 1, oPalceHolders), "", -1, -1, "", (int)MessageImportance.Essential, null, MessageType.Error, null, ReturnCode.InvalidData, null);
            }
            finally
            {
                // ooMessages is still null when the input dataset was null, so this check avoids
                // calling AddRange on a null list.
                if (ooMessages != null)
                {
                    //Messages found...

                    if (ooMessages.Count > 0)
                    {
                        moBaton.Messages.AddRange(ooMessages);
                    }
                }


                //Diagnosis trigger end
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.TriggerEnd);

                oDiagnostics = null;
                ooMessages = null;
                strFieldList = null;
                oPalceHolders = null;
            }
            return rc;
        }
    }
}
