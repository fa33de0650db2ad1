/*
 * Part of CProjects that checks the input DataSets for managing meeting templates and project
 * types, and builds the empty DataSet layout for project types. Each validator makes a CTools on
 * the shared moBaton and calls ValidateInputDataTable once per expected table, in a fixed order.
 * All table messages go into one local list, which the finally block merges into moBaton.Messages.
 * A validator reports success only when every table passes. The schema builder creates the same
 * five table names and column names that the project-types validator checks. Every method is
 * bracketed by CDiagnostics Start and Finish calls on moBaton.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    /// <summary>
    /// This class is the business logic wehere the Manage Project functionality resides.
    /// </summary>
    public partial class CProjects
    {
        #region Manage Meeting Templates

        /// <summary>
        /// This method validates the input dataset required for the Meeting Templates.
        /// </summary>
        /// <param name="oDsInput">Dataset containing the Meeting Templates input date.
        /// INPUT_MAIN 
        /// PROCESS_ID,ORDER_ID
        /// ADD_MEETING_TEMPLATES
        /// PROCESS_ID,TEMPLATE_ID 
        /// REMOVE_MEETING_TEMPLATES
        /// PROCESS_ID,TEMPLATE_ID 
        /// </param>
        /// <returns>Returns the status of input data validation. 
        /// Returns ReturnCode.QueryInputDataValidationSucced = 1 or ReturnCode.NotSet </returns>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateDataManageMeetingTemplates(DataSet oDsInput)
        {
            // The diagnostics object shares moBaton by reference, and its Start and Finish calls
            // bracket all the work below, including the early-exit and exception paths.
            Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            // Stays NotSet unless all three tables validate, so a null or short dataset, any
            // failed table, or an exception all return NotSet to the caller.
            Wrench_Shared.CEnumerator.ReturnCode eRetVal = Wrench_Shared.CEnumerator.ReturnCode.NotSet;
            string sTableName = string.Empty;
            string sRequiredColumns = string.Empty;
            string sPrimaryColumns = string.Empty;
            // Collects the messages ValidateInputDataTable reports for each table; it is created
            // only once the dataset has passed the null and table-count check.
            List<CMessage> lstMsg = null;
            List<string> lstMessages = null;
            // Every flag starts false, so a table never reached because of an exception counts as
            // not validated.
            bool mblnInputValidated = false;
            bool mblnAddMeetingTemplatesValidated = false;
            bool mblnRemoveMeetingTemplatesValidated = false;
            
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // At least three tables are required. Example: a dataset holding only INPUT_MAIN
                // and ADD_MEETING_TEMPLATES has Count 2 and goes to the else branch, which logs
                // EC00025.
                if ((oDsInput != null) && (oDsInput.Tables.Count >= 3))
                {
                    lstMsg = new List<CMessage>();
                    Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

                    sTableName = "INPUT_MAIN";
                    sRequiredColumns = "PROCESS_ID,ORDER_ID";
                    sPrimaryColumns = "PROCESS_ID,ORDER_ID";
                    // For INPUT_MAIN the same two columns are passed as both the required and the
                    // primary columns, whether or not the table has rows.
                    mblnInputValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.ManageMeetingTemplates, ref lstMsg, ref oDsInput, sTableName, sRequiredColumns, sPrimaryColumns);

                    sTableName = "ADD_MEETING_TEMPLATES";
                    sRequiredColumns = "PROCESS_ID,TEMPLATE_ID";
                    // Reset to empty because the variable is reused from the previous table;
                    // without the reset, an absent or empty table would be checked against the
                    // earlier table's primary columns.
                    sPrimaryColumns = string.Empty;
                    // Contains is tested before the name indexer is used. Primary columns are
                    // passed only when the table exists and holds at least one row.
                    if (oDsInput.Tables.Contains("ADD_MEETING_TEMPLATES") && oDsInput.Tables["ADD_MEETING_TEMPLATES"] != null && oDsInput.Tables["ADD_MEETING_TEMPLATES"].Rows.Count > 0)
                    {
                        sPrimaryColumns = "PROCESS_ID,TEMPLATE_ID";
                    }
                    // Called even when the table is absent or empty, so whether a missing section
                    // is accepted depends on ValidateInputDataTable given an empty primary-column
                    // list.
                    mblnAddMeetingTemplatesValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.ManageMeetingTemplates, ref lstMsg, ref oDsInput, sTableName, sRequiredColumns, sPrimaryColumns);

                    sTableName = "REMOVE_MEETING_TEMPLATES";
                    sRequiredColumns = "PROCESS_ID,TEMPLATE_ID";
                    sPrimaryColumns = string.Empty;
                    if (oDsInput.Tables.Contains("REMOVE_MEETING_TEMPLATES") && oDsInput.Tables["REMOVE_MEETING_TEMPLATES"] != null && oDsInput.Tables["REMOVE_MEETING_TEMPLATES"].Rows.Count > 0)  
                    {
                        sPrimaryColumns = "PROCESS_ID,TEMPLATE_ID";
                    }

                    mblnRemoveMeetingTemplatesValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.ManageMeetingTemplates, ref lstMsg, ref oDsInput, sTableName, sRequiredColumns, sPrimaryColumns);

                    // Success requires all three results to be true; one failed table leaves
                    // eRetVal at NotSet.
                    if (mblnInputValidated && mblnAddMeetingTemplatesValidated && mblnRemoveMeetingTemplatesValidated)
                    {
                        eRetVal = Wrench_Shared.CEnumerator.ReturnCode.QueryInputDataValidationSucced;
                    }
                }
                else
                {
                    // Reached for a null dataset or one with fewer than three tables. The error
                    // goes straight to moBaton, and lstMsg stays null, so finally adds nothing.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ManageMeetingTemplates,
                                                                  CMessage.MessageCode.EC00025_Variable_not_initialized,
                                                                  null,
                                                                  CMessage.MessageMode.Debugging), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.NotSet, null);
                }
               
            }
            catch (Exception ex)
            {
                // The exception text is wrapped in a list and passed as the parameter of the
                // TC00001 message. eRetVal is still NotSet at that point, because the success
                // assignment is the last step in the try.
                lstMessages = new List<string>();
                lstMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ManageMeetingTemplates,
                                                                   CMessage.MessageCode.TC00001_Unexpected_exception,
                                                                   lstMessages,
                                                                   CMessage.MessageMode.Debugging),
                                                                   "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.NotSet, null);
            }
            finally
            {
                // Runs on every path, so messages from tables validated before an exception are
                // still passed to moBaton.
                if (lstMsg != null && lstMsg.Count > 0)
                {
                    moBaton.Messages.AddRange(lstMsg);
                }
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);

                oDiag = null;
                lstMsg = null;
                sRequiredColumns = null;
                lstMessages = null;
            }
            return eRetVal;
        }

        #endregion Manage Meeting Templates

        
        #region Manage Project Types


        ///<summary>
        /// Vaildate the input dataset to ManangeproejctTypes
        /// <param name="oDsInput">Dataset containing the Manage Project Types input.
        /// Contain structure as follows
        /// DataTable
        /// INPUT_MAIN 
        /// PROCESS_ID,ORDER_ID
        /// DataTable
        /// ADD_ORDER_TYPE
        /// PROCESS_ID,ITEM_NAME,ORDER_TYPE_ID,SITE_NAME
        /// DataTable
        /// UPDATE_ORDER_TYPE
        /// PROCESS_ID,ORD_ITEM_ID,ITEM_NAME,ORDER_TYPE_ID,SITE_NAME 
        /// DataTable
        /// REMOVE_ORDER_TYPE
        /// PROCESS_ID,ORD_ITEM_ID
        /// DataTable
        /// ORDER_CUSTOM_PROPERTY
        /// PROCESS_ID,OBJECT_ID,OBJECT_TYPE,CHAR_FIELD,CHAR_VALUE,LOV_ID
        /// 
        /// </param>     
        /// <returns>A status flag to indicate if the input dataset
        /// was validated or not.
        /// </returns>
        private CEnumerator.ReturnCode ValidateDataManageProjectTypes(DataSet oDsInput)
        {
            // Same validation flow as the meeting-templates method, but it expects five named
            // tables and uses a stricter count check.
            Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode eRetVal = Wrench_Shared.CEnumerator.ReturnCode.NotSet;
            string sTableName = string.Empty;
            string sRequiredColumns = string.Empty;
            string sPrimaryColumns = string.Empty;
            List<CMessage> lstMsg = null;
            List<string> lstMessages = null;
            bool mblnInputValidated = false;
            bool mblnAddOrderTypeValidated = false;
            bool mblnUpdateOrderTypeValidated = false;
            bool mblnRemoveOrderTypeValidated = false;
            bool mblnOrderCustomPropertyValidated = false;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // A null dataset skips to the else branch and logs EC00025. A non-null one gets a
                // fresh message list before the count check.
                if (oDsInput != null)
                {
                    lstMsg = new List<CMessage>();
                    // Fewer than four tables logs EC00075 and returns NotSet at once. The return
                    // still runs finally, and the empty lstMsg is not merged. A dataset with
                    // exactly four tables passes this check, and each table is then looked up by
                    // name like the others.
                    if (oDsInput.Tables.Count < 4)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ManageProjectTypes,
                                                                  CMessage.MessageCode.EC00075_Invalid_number_of_tables,
                                                                  null,
                                                                  CMessage.MessageMode.Debugging), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null,
                                                                  Wrench_Shared.CEnumerator.ReturnCode.NotSet, null);
                        return eRetVal;
                    }
                    Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

                    // INPUT_MAIN uses both columns as required and primary columns, the same as in
                    // the meeting-templates validation.
                    sTableName = "INPUT_MAIN";
                    sRequiredColumns = "PROCESS_ID,ORDER_ID";
                    sPrimaryColumns = "PROCESS_ID,ORDER_ID";
                    mblnInputValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.ManageMeetingTemplates, ref lstMsg,
                                                                        ref oDsInput, sTableName, sRequiredColumns, sPrimaryColumns);

                    mblnAddOrderTypeValidated = false;
                    sTableName = "ADD_ORDER_TYPE";
                    sRequiredColumns = "PROCESS_ID,ITEM_NAME,ORDER_TYPE_ID,SITE_NAME";
                    sPrimaryColumns = string.Empty;
                    // The primary columns are a subset of the required ones. When ADD_ORDER_TYPE
                    // has rows, PROCESS_ID plus ORDER_TYPE_ID form the key, while ITEM_NAME and
                    // SITE_NAME are required but not part of it.
                    if (oDsInput.Tables.Contains("ADD_ORDER_TYPE") && oDsInput.Tables["ADD_ORDER_TYPE"] != null && oDsInput.Tables["ADD_ORDER_TYPE"].Rows.Count > 0)
                    {
                        sPrimaryColumns = "PROCESS_ID,ORDER_TYPE_ID";
                    }
                    mblnAddOrderTypeValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.ManageMeetingTemplates, ref lstMsg,
                                                                            ref oDsInput, sTableName, sRequiredColumns, sPrimaryColumns);


                    mblnUpdateOrderTypeValidated = false;
                    sTableName = "UPDATE_ORDER_TYPE";
                    sRequiredColumns = "PROCESS_ID,ORD_ITEM_ID,ITEM_NAME,ORDER_TYPE_ID,SITE_NAME";
                    sPrimaryColumns = string.Empty;
                    if (oDsInput.Tables.Contains("UPDATE_ORDER_TYPE") && oDsInput.Tables["UPDATE_ORDER_TYPE"] != null && oDsInput.Tables["UPDATE_ORDER_TYPE"].Rows.Count > 0)
                    {
                        // Update rows are keyed by PROCESS_ID and ORD_ITEM_ID instead of
                        // ORDER_TYPE_ID, so several updates may carry the same ORDER_TYPE_ID as
                        // long as their item ids differ.
                        sPrimaryColumns = "PROCESS_ID,ORD_ITEM_ID";
                    }
                    mblnUpdateOrderTypeValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.ManageMeetingTemplates, ref lstMsg,
                                                                                ref oDsInput, sTableName, sRequiredColumns, sPrimaryColumns);


                    mblnRemoveOrderTypeValidated = false;
                    sTableName = "REMOVE_ORDER_TYPE";
                    sRequiredColumns = "PROCESS_ID,ORD_ITEM_ID";
                    sPrimaryColumns = string.Empty;
                    if (oDsInput.Tables.Contains("REMOVE_ORDER_TYPE") && oDsInput.Tables["REMOVE_ORDER_TYPE"] != null && oDsInput.Tables["REMOVE_ORDER_TYPE"].Rows.Count > 0)
                    {
                        // For removals the key equals the full required column list, because the
                        // table holds only the two columns.
                        sPrimaryColumns = "PROCESS_ID,ORD_ITEM_ID";
                    }
                    mblnRemoveOrderTypeValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.ManageMeetingTemplates, ref lstMsg,
                                                                   ref oDsInput, sTableName, sRequiredColumns, sPrimaryColumns);


                    sTableName = "ORDER_CUSTOM_PROPERTY";
                    sRequiredColumns = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE,CHAR_FIELD,CHAR_VALUE,LOV_ID";
                    sPrimaryColumns = string.Empty;
                    if (oDsInput.Tables.Contains("ORDER_CUSTOM_PROPERTY") && oDsInput.Tables["ORDER_CUSTOM_PROPERTY"] != null && oDsInput.Tables["ORDER_CUSTOM_PROPERTY"].Rows.Count > 0)
                    {
                        // Custom property rows are keyed on four columns. Example: two rows with
                        // the same PROCESS_ID, OBJECT_ID, OBJECT_TYPE and CHAR_FIELD share one key
                        // even if their CHAR_VALUE or LOV_ID differ.
                        sPrimaryColumns = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE,CHAR_FIELD";
                    }
                    mblnOrderCustomPropertyValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.ManageMeetingTemplates, ref lstMsg,
                                                                      ref oDsInput, sTableName, sRequiredColumns, sPrimaryColumns);

                    // All five results must be true before success is reported. Each table is
                    // always validated, so messages from every failing table are collected, not
                    // just the first.
                    if (mblnInputValidated && mblnAddOrderTypeValidated && mblnUpdateOrderTypeValidated &&
                        mblnRemoveOrderTypeValidated && mblnOrderCustomPropertyValidated)
                    {
                        eRetVal = Wrench_Shared.CEnumerator.ReturnCode.QueryInputDataValidationSucced;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ManageMeetingTemplates,
                                                                  CMessage.MessageCode.EC00025_Variable_not_initialized,
                                                                  null,
                                                                  CMessage.MessageMode.Debugging), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null,
                                                                  Wrench_Shared.CEnumerator.ReturnCode.NotSet, null);
                }
            }

            catch (Exception ex)
            {
                // The exception text becomes the parameter list of TC00001. The return value stays
                // NotSet because success is assigned only at the end of the try.
                lstMessages = new List<string>();
                lstMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ManageMeetingTemplates,
                                                                   CMessage.MessageCode.TC00001_Unexpected_exception,
                                                                   lstMessages,
                                                                   CMessage.MessageMode.Debugging),
                                                                   "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.NotSet, null);
            }
            finally
            {
                // Merges the collected table messages on every path, including after an exception.
                // On the early table-count return the list is empty, so nothing is added here.
                if (lstMsg != null && lstMsg.Count > 0)
                {
                    moBaton.Messages.AddRange(lstMsg);
                }
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);

                oDiag = null;
                lstMsg = null;
                sRequiredColumns = null;
                lstMessages = null;
            }
            return eRetVal;

        }


        /// <summary>
        /// This method generates the ManangeProjectTypes Schema
        /// </summary>  
        /// <returns>Schema for ManangeProjectTypes. Schema defined as follows:
        /// 
        /// DataTable
        /// INPUT_MAIN
        /// PROCESS_ID, ORDER_ID
        /// DataTable
        /// ADD_ORDER_TYPE
        /// PROCESS_ID,ITEM_NAME,ORDER_TYPE_ID,SITE_NAME
        /// DataTable
        /// UPDATE_ORDER_TYPE
        /// PROCESS_ID,ORD_ITEM_ID,ITEM_NAME,ORDER_TYPE_ID,SITE_NAME 
        /// DataTable
        /// REMOVE_ORDER_TYPE
        /// PROCESS_ID,ORD_ITEM_ID
        /// DataTable
        /// ORDER_CUSTOM_PROPERTY
        /// PROCESS_ID,OBJECT_ID,OBJECT_TYPE,CHAR_FIELD,CHAR_VALUE,LOV_ID
        /// </returns>
        public DataSet GetSchemaManageProjectTypes()
        {

            // Diagnostics are created before the try, so the Finish call in finally always has an
            // object to use.
            Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            // The dataset is returned to the caller and is not nulled in finally, unlike the other
            // locals.
            DataSet mdsManageProjectTypes = null;
            DataTable oDtTab = null;
            
            
            // There is no catch block, so an exception from CTools or AddInputDataColumn
            // propagates to the caller after finally has logged Finish; the method then returns
            // nothing.
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

                mdsManageProjectTypes = new DataSet();

                // A new DataTable is built for each section because an ADO.NET DataTable can
                // belong to only one DataSet; oDtTab is reused only as the variable.
                oDtTab = new DataTable();
                oDtTab.TableName = "INPUT_MAIN";
                // Among these calls only the name, the data type and the fourth argument vary;
                // every other argument is the same constant set.
                oTools.AddInputDataColumn(ref oDtTab, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Numeric, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTab, "ORDER_ID", CEnumerator.DBManager.DataTypes.Numeric, false, false, null, null, null, false, false, 0);
                
                mdsManageProjectTypes.Tables.Add(oDtTab);

                oDtTab = new DataTable();
                oDtTab.TableName = "ADD_ORDER_TYPE";
                oTools.AddInputDataColumn(ref oDtTab, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Numeric, false, false, null, null, null, false, false, 0);
                // The Char columns ITEM_NAME and SITE_NAME pass true as the fourth argument, while
                // the numeric ids in this table pass false.
                oTools.AddInputDataColumn(ref oDtTab, "ITEM_NAME", CEnumerator.DBManager.DataTypes.Char, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTab, "ORDER_TYPE_ID", CEnumerator.DBManager.DataTypes.Numeric, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTab, "SITE_NAME", CEnumerator.DBManager.DataTypes.Char, true, false, null, null, null, false, false, 0);
                
                mdsManageProjectTypes.Tables.Add(oDtTab);

                oDtTab = new DataTable();
                oDtTab.TableName = "UPDATE_ORDER_TYPE";
                oTools.AddInputDataColumn(ref oDtTab, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Numeric, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTab, "ORD_ITEM_ID", CEnumerator.DBManager.DataTypes.Numeric, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTab, "ITEM_NAME", CEnumerator.DBManager.DataTypes.Char, true, false, null, null, null, false, false, 0);
                // In UPDATE_ORDER_TYPE, ORDER_TYPE_ID passes true as the fourth argument, unlike
                // the same column in ADD_ORDER_TYPE, which passes false.
                oTools.AddInputDataColumn(ref oDtTab, "ORDER_TYPE_ID", CEnumerator.DBManager.DataTypes.Numeric, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTab, "SITE_NAME", CEnumerator.DBManager.DataTypes.Char, true, false, null, null, null, false, false, 0);
                
                mdsManageProjectTypes.Tables.Add(oDtTab);
                
                oDtTab = new DataTable();
                oDtTab.TableName = "REMOVE_ORDER_TYPE";
                // The removal table has only the identifying pair, matching the two required
                // columns the validator checks for REMOVE_ORDER_TYPE.
                oTools.AddInputDataColumn(ref oDtTab, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Numeric, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTab, "ORD_ITEM_ID", CEnumerator.DBManager.DataTypes.Numeric, false, false, null, null, null, false, false, 0);
                
                mdsManageProjectTypes.Tables.Add(oDtTab);

                oDtTab = new DataTable();
                oDtTab.TableName = "ORDER_CUSTOM_PROPERTY";
                oTools.AddInputDataColumn(ref oDtTab, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Numeric, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTab, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Numeric, false, false, null, null, null, false, false, 0);
                // OBJECT_TYPE is numeric and CHAR_FIELD is Char, both with false as the fourth
                // argument. CHAR_VALUE and LOV_ID below pass true.
                oTools.AddInputDataColumn(ref oDtTab, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Numeric, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTab, "CHAR_FIELD", CEnumerator.DBManager.DataTypes.Char, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTab, "CHAR_VALUE", CEnumerator.DBManager.DataTypes.Char, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTab, "LOV_ID", CEnumerator.DBManager.DataTypes.Numeric, true, false, null, null, null, false, false, 0);

                // The five tables are added in the order INPUT_MAIN, ADD, UPDATE, REMOVE, custom
                // property. The validator finds them by name, not by position.
                mdsManageProjectTypes.Tables.Add(oDtTab);


                // Only INPUT_MAIN gets a primary key, on PROCESS_ID alone. In ADO.NET this makes
                // the column unique and non-null, so adding a second row with the same PROCESS_ID
                // throws a ConstraintException. The other tables have no key.
                mdsManageProjectTypes.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { mdsManageProjectTypes.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
                
            }
            finally
            {
                // Runs whether or not table building succeeded, so the diagnostics Start is always
                // matched by a Finish.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);

                oDiag = null;
                oDtTab = null;
            }
            // Returns the five-table layout with no rows, ready for the caller to fill.
            return mdsManageProjectTypes;
        }
        #endregion Manage Project Types

    }
}
