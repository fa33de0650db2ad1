/*
 * Checks whether a document can be auto-linked to a task in the work breakdown structure, and
 * records the candidate tasks for the caller. The document's row is loaded first, with its
 * workflow team ID added to it. If the auto-task settings say so, a custom property value and
 * list-of-values IDs are looked up. These feed GetMatchingTask, which fills a MATCHING_TASKS
 * table. Matches, filtered by any user selection in INPUT_MATCHING_TASKS, are added or merged into
 * the input DataSet. With no match, the document's own settings must allow a default task to be
 * generated instead. Every failure adds one message to moBaton.Messages and returns General_Error.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract;
using Wrench_Shared;

using Newtonsoft.Json;
using Wrench_Radar;
using System.Globalization;
using Wrench_SQLBank;
using Wrench_FileManager;
using System.Linq;

using Wrench_Utilities;
using Wrench_MessageBank;
namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {

        #region "Bulk AutoTask Matching"
        /// <summary>
        /// Returns Success only when every check passes. Side effect: on a match it adds or merges
        /// a MATCHING_TASKS table into oDsInput, so the caller reads the chosen tasks from the same
        /// DataSet it passed in. Any exception is caught and turned into a message, so the caller
        /// only ever sees a return code.
        /// </summary>
        private CEnumerator.ReturnCode ValidateAutoTaskLinking(DataSet oDsInput)
        {
            // Diagnostics are started here and closed in the finally block, so the end trigger
            // fires on every return path, early ones included.
            CDiagnostics oDiagnostics = new CDiagnostics(ref this.moBaton);
            CDBManager oDBManager;
            // Starts as General_Error and only becomes Success at the end of the try block, so
            // every early return reports failure without setting the code again.
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.General_Error;
            CCustomProperties oCustomProperties = null;
            List<string> oError = null;
            List<string> oTemp = null;
            List<string> lstParams = new List<string>();
            DataSet oDsReturned;
            DataSet oWBSRow, oDsProperty, oDsCustomLOV;
            int iIDocID = -1;
            int iAutoTaskLink = -1, iAutoTaskBasedProp = 0, iPropertyID = 0;
            int iNewGenOrder = 0, iNewGenKey = 0, iWFTeamID = 0, iWBSID = -1;
            int iDataType = 0, iLOVType = 0, iDefaultTaskGenO = 0, iProcessID = -1, iParentTaskID =-1 ;
            string DocNumber = string.Empty, ClientDocNumber = string.Empty, VendorDocNumber = string.Empty, SheetNumber = string.Empty;
            string DefaultTaskNumber = string.Empty, DefaultTaskGenOrder = string.Empty, sUpdatedFieldValue = string.Empty, sLOVID = string.Empty; ;
            DateTime datResult;
            DataSet oDT;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Overall_Function_Start);

                // Only the first row of INPUT_MAIN is read below. Extra rows are ignored, and an
                // empty table is rejected here.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizAlyzer, 2, null, 1));
                    return oReturnCode;
                }
                else
                {
                    // Field-level checks on the input are delegated. That call adds its own
                    // messages, so none is added here.
                    if (ValidateDataAutoTaskLinking(oDsInput) != CEnumerator.ReturnCode.Success)
                    {
                        return oReturnCode;
                    }
                }

                // TryParse leaves 0 when the text is not a number. An unparsable IDOC_ID therefore
                // becomes document 0, not the -1 the variable started with.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), out iIDocID);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out iProcessID);


                // PARENT_TASK_ID is optional. When it is null or empty, iParentTaskID stays -1,
                // and that value is passed on to GetMatchingTask.
                if(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PARENT_TASK_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["PARENT_TASK_ID"].ToString().Length >0 )
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PARENT_TASK_ID"].ToString(), out iParentTaskID);
                }

                oDBManager = new CDBManager(ref this.moBaton);
                lstParams = new List<string>();

                oTemp = new List<string>();
                oTemp.Add(iIDocID.ToString());
                // The query text is built from the document ID alone. Its result is the row that
                // holds the auto-task settings and document numbers read below.
                lstParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.IDOC, 210, oTemp));

                oWBSRow = new DataSet();
                oWBSRow = oDBManager.GetData(lstParams, false);
                // A missing result set and an empty one give different messages: the first means
                // the query failed, the second that the document has no such row.
                if (oWBSRow == null || oWBSRow.Tables.Count < 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CaBizAlyzer, 26, null, 1));
                    return oReturnCode;
                }
                else if (oWBSRow.Tables[0].Rows.Count < 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.IDOC, 258, null, 1));
                    return oReturnCode;
                }
                else
                {
                    CWorkflow oWorkflow = new CWorkflow(ref moBaton);
                    iWFTeamID = oWorkflow.GetObjectWF(CEnumerator.Objects.Document, iIDocID, true);
                    // The workflow team is written into the fetched row, not only kept in a
                    // variable. oWBSRow is later passed whole to GetMatchingTask, which can then
                    // read DOC_WF_TEAM_ID from it. The read-back a few lines down takes the same
                    // value.
                    oWBSRow.Tables[0].Rows[0]["DOC_WF_TEAM_ID"] = iWFTeamID;

                    // Each setting defaults to 0 when its column is empty or not numeric. So a
                    // blank DEF_TSK_GENO, ORDER_ID or WBS_ID fails the "<= 0" checks in the
                    // no-match branch.
                    int.TryParse(oWBSRow.Tables[0].Rows[0]["AUTO_TSK_LINK"].ToString(), out iAutoTaskLink);
                    int.TryParse(oWBSRow.Tables[0].Rows[0]["AUTO_TSK_LINK_BASED_ON"].ToString(), out iAutoTaskBasedProp);
                    int.TryParse(oWBSRow.Tables[0].Rows[0]["AUTO_TSK_PROPERTY_ID"].ToString(), out iPropertyID);
                    int.TryParse(oWBSRow.Tables[0].Rows[0]["DEF_TSK_GENO"].ToString(), out iDefaultTaskGenO);
                    int.TryParse(oWBSRow.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iNewGenOrder);
                    int.TryParse(oWBSRow.Tables[0].Rows[0]["GENO_KEY"].ToString(), out iNewGenKey);
                    int.TryParse(oWBSRow.Tables[0].Rows[0]["DOC_WF_TEAM_ID"].ToString(), out iWFTeamID);
                    int.TryParse(oWBSRow.Tables[0].Rows[0]["WBS_ID"].ToString(), out iWBSID);

                    DocNumber = oWBSRow.Tables[0].Rows[0]["DOC_NO"].ToString();
                    ClientDocNumber = oWBSRow.Tables[0].Rows[0]["CLIENT_DOC_NO"].ToString();
                    VendorDocNumber = oWBSRow.Tables[0].Rows[0]["VENDOR_DOC_NO"].ToString();
                    SheetNumber = oWBSRow.Tables[0].Rows[0]["SHEET_NO"].ToString();

                    // The property value is fetched only when matching is based on a custom
                    // property. Otherwise sUpdatedFieldValue and sLOVID stay empty and iLOVType
                    // stays 0 when passed to GetMatchingTask.
                    if (iAutoTaskBasedProp == (int)CEnumerator.AutoTaskProperties.Property)
                    {
                        oCustomProperties = new CCustomProperties(ref this.moBaton);

                        lstParams = new List<string>();

                        oTemp = new List<string>();
                        // The column name is built from the property ID, e.g. property 12 gives
                        // "CHAR_12_000". The last argument is the table that holds the document's
                        // custom values.
                        oTemp.Add("CHAR_" + iPropertyID + "_000");
                        oTemp.Add(iIDocID.ToString());
                        oTemp.Add(0.ToString());
                        oTemp.Add(oCustomProperties.GetCustomObjectTableName((int)CEnumerator.CustomPropertyObjects.IDOCx, false));
                        // Both queries go into one GetData call. Table 0 is expected to hold the
                        // document's value and table 1 the property definition, which is why both
                        // are checked for rows.
                        lstParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.Properties, 27, oTemp));

                        oTemp = new List<string>();
                        oTemp.Add(iPropertyID.ToString());
                        lstParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.Properties, 28, oTemp));

                        oDsProperty = new DataSet();
                        oDsProperty = null;
                        oDsProperty = oDBManager.GetData(lstParams, false);

                        // Both the value and the definition must come back. Otherwise the property
                        // counts as not set, and the method fails.
                        if (oDsProperty != null && oDsProperty.Tables.Count > 1 && oDsProperty.Tables[0].Rows.Count > 0 && oDsProperty.Tables[1].Rows.Count > 0)
                        {
                            int.TryParse(oDsProperty.Tables[1].Rows[0]["LOV_TYPE"].ToString(), out iLOVType);
                            int.TryParse(oDsProperty.Tables[1].Rows[0]["DATA_TYPE"].ToString(), out iDataType);
                            // Dates are rewritten as "yyyy/MM/dd HH:mm" using en-US formatting, so
                            // the value passed to matching has one fixed layout. Blank dates and
                            // text that does not parse as a date are passed on unchanged.
                            if(iDataType==(int)CEnumerator.FieldDataType.Date && oDsProperty.Tables[0].Rows[0]["CHAR_VALUE"].ToString().Trim().Length > 0)
                            {
                                if (DateTime.TryParse(oDsProperty.Tables[0].Rows[0]["CHAR_VALUE"].ToString(),out datResult))
                                    sUpdatedFieldValue = datResult.ToString("yyyy/MM/dd HH:mm",CultureInfo.CreateSpecificCulture("en-US"));
                                else
                                    sUpdatedFieldValue = oDsProperty.Tables[0].Rows[0]["CHAR_VALUE"].ToString();
                            }
                            else
                            {
                                sUpdatedFieldValue = oDsProperty.Tables[0].Rows[0]["CHAR_VALUE"].ToString();
                            }
                            // Only custom lists of values need the extra lookup. The LOV_IDS text
                            // from the first row goes to GetMatchingTask as it is. If no row comes
                            // back, sLOVID stays empty and this is not an error.
                            if (iLOVType == (int)CEnumerator.LOVType.Custom)
                            {
                                lstParams = new List<string>();
                                oTemp = new List<string>();
                                oTemp.Add(iIDocID.ToString());
                                oTemp.Add(iPropertyID.ToString());
                                lstParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizAlyzer, 283, oTemp));

                                oDsCustomLOV = new DataSet();
                                oDsCustomLOV = oDBManager.GetData(lstParams, false);
                                if (oDsCustomLOV != null && oDsCustomLOV.Tables.Count > 0 && oDsCustomLOV.Tables[0].Rows.Count > 0)
                                {
                                    sLOVID = oDsCustomLOV.Tables[0].Rows[0]["LOV_IDS"].ToString();
                                }
                            }
                        }
                        else
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.IDOC, 187, null, 1));
                            return oReturnCode;
                        }


                    }

                    oDT = new DataSet();
                    // oDT is filled by reference. The checks that follow expect a table named
                    // MATCHING_TASKS in it.
                    GetMatchingTask(iProcessID, iParentTaskID, sUpdatedFieldValue, sLOVID, iLOVType, oWBSRow, ref oDT);


                    if (oDT != null && oDT.Tables.Count > 0 && oDT.Tables["MATCHING_TASKS"].Rows.Count > 0)
                    {

                        DataTable NewDt = new DataTable();
                        // Copy gives a table that belongs to no DataSet. A table still owned by
                        // oDT could not be added to oDsInput.
                        NewDt = oDT.Tables["MATCHING_TASKS"].Copy();

                        // When the user has not picked tasks, every match is offered. Otherwise
                        // the branch below keeps only the picked ones.
                        if (oDsInput.Tables["INPUT_MATCHING_TASKS"] == null || oDsInput.Tables["INPUT_MATCHING_TASKS"].Rows.Count == 0)
                        {
                            if (!oDsInput.Tables.Contains("MATCHING_TASKS"))
                            {
                                oDsInput.Tables.Add(NewDt);
                            }
                            else
                            {
                                oDsInput.Tables["MATCHING_TASKS"].Merge(NewDt);
                            }

                            // The check comes after the table is attached. So on this failure the
                            // caller still gets the full list of matches in oDsInput.
                            if (iAutoTaskLink == (int)CEnumerator.CommonPropertyValues.Yes && NewDt.Rows.Count > 1)
                            {
                                // If Auto Task Link has been enabled during Umbrella Task creation with multiple matching tasks return error message
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.IDOC, 188, null, 1));
                                return oReturnCode;
                            }
                        }
                        else
                        {
                            // A new IS_SELECTED column gets 0 in every existing row from its
                            // default value. After the loop below, 0 means "not picked".
                            if (!oDT.Tables["MATCHING_TASKS"].Columns.Contains("IS_SELECTED"))
                            {
                                DataColumn oColumn = null;
                                oColumn = new DataColumn();
                                oColumn = new DataColumn("IS_SELECTED", System.Type.GetType("System.Int32"));
                                oColumn.DefaultValue = 0;
                                oDT.Tables["MATCHING_TASKS"].Columns.Add(oColumn);
                            }

                            DataRow[] drSelectedTask = null;
                            for (int iCTR = 0; iCTR < oDsInput.Tables["INPUT_MATCHING_TASKS"].Rows.Count; iCTR++)
                            {
                                // Each task the user picked must be one of the current matches. A
                                // single unknown TASK_ID fails the whole call before any row is
                                // removed.
                                drSelectedTask = oDT.Tables["MATCHING_TASKS"].Select("TASK_ID = " + oDsInput.Tables["INPUT_MATCHING_TASKS"].Rows[iCTR]["TASK_ID"]);
                                if (drSelectedTask == null || drSelectedTask.Length < 1)
                                {
                                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizAlyzer, 394, null, 1));
                                    return oReturnCode;
                                }
                                else
                                {
                                    for (int iCTR1 = 0; iCTR1 < drSelectedTask.Length; iCTR1++)
                                    {
                                        drSelectedTask[iCTR1]["IS_SELECTED"] = 1;
                                    }
                                }
                            }

                            // Remove records which are not selected by the user.
                            drSelectedTask = oDT.Tables["MATCHING_TASKS"].Select("IS_SELECTED = 0 ");
                            if (drSelectedTask != null && drSelectedTask.Length > 0)
                            {
                                // Select returns a separate array of rows, so removing those rows
                                // from the table one by one does not disturb the loop.
                                for (int iCTR = 0; iCTR < drSelectedTask.Length; iCTR++)
                                {
                                    oDT.Tables["MATCHING_TASKS"].Rows.Remove(drSelectedTask[iCTR]);
                                }
                            }

                            NewDt = new DataTable();
                            // The copy is taken after unpicked rows are removed. For example, if 3
                            // tasks match and the user picks 1, only that 1 row is attached, and
                            // the auto-link check counts 1.
                            NewDt = oDT.Tables["MATCHING_TASKS"].Copy();

                            if (iAutoTaskLink == (int)CEnumerator.CommonPropertyValues.Yes && NewDt.Rows.Count > 1)
                            {
                                // If Auto Task Link has been enabled during Umbrella Task creation with multiple matching tasks return error message
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.IDOC, 188, null, 1));
                                return oReturnCode;
                            }

                            // If oDsInput already has MATCHING_TASKS, Merge combines the rows with
                            // it instead of adding a second table of the same name, which the
                            // collection would refuse.
                            if (!oDsInput.Tables.Contains("MATCHING_TASKS"))
                            {
                                oDsInput.Tables.Add(NewDt);
                            }
                            else
                            {
                                oDsInput.Tables["MATCHING_TASKS"].Merge(NewDt);
                            }
                        }
                    }
                    else
                    {
                        // With no matching task, a default task generation order must be
                        // configured. A value of 0 here also covers a blank or non-numeric
                        // DEF_TSK_GENO.
                        if (iDefaultTaskGenO <= 0)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizAlyzer, 299, null, 1));
                            return oReturnCode;
                        }
                        else
                        {
                            // For property-based linking, the property's settings for that default
                            // order (query 30, with a leading flag of 1) must return at least one
                            // row. Otherwise no default task can be made.
                            if (iAutoTaskBasedProp == (int)CEnumerator.AutoTaskProperties.Property)
                            {
                                oTemp = new List<string>();
                                oTemp.Add(1.ToString());
                                oTemp.Add(iPropertyID.ToString());
                                oTemp.Add(iDefaultTaskGenO.ToString());
                                lstParams = new List<string>();
                                lstParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.Properties, 30, oTemp));

                                oDsProperty = new DataSet();
                                oDsProperty = null;
                                oDsProperty = oDBManager.GetData(lstParams, false);

                                if (oDsProperty == null || oDsProperty.Tables.Count == 0 || oDsProperty.Tables[0].Rows.Count == 0)
                                {
                                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizAlyzer, 300, null, 1));
                                    return oReturnCode;
                                }
                            }

                            // The document's ORDER_ID and WBS_ID must both be positive, so that a
                            // task can be placed under it.
                            if (iNewGenOrder <= 0)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizAlyzer, 301, null, 1));
                                return oReturnCode;
                            }

                            if (iWBSID <= 0)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizAlyzer, 302, null, 1));
                                return oReturnCode;
                            }

                            // When auto-link is on, the document number and sheet number are
                            // looked up. Any row returned makes the call fail with its own
                            // message.
                            if (iAutoTaskLink == (int)CEnumerator.CommonPropertyValues.Yes)
                            {
                                oTemp = new List<string>();
                                oTemp.Add(DocNumber);
                                oTemp.Add(SheetNumber);
                                lstParams = new List<string>();
                                lstParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizAlyzer, 201, oTemp));

                                oDsReturned = new DataSet();
                                oDsReturned = null;
                                oDsReturned = oDBManager.GetData(lstParams, false);

                                if (oDsReturned != null && oDsReturned.Tables.Count > 0 && oDsReturned.Tables[0].Rows.Count > 0)
                                {
                                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizAlyzer, 295, null, 1));
                                    return oReturnCode;
                                }
                            }
                        }
                    }
                }

                // Reached only when no check above returned. This includes the match case, where
                // the table has already been attached.
                oReturnCode = CEnumerator.ReturnCode.Success;

            }
            catch (Exception ex)
            {
                oError = new List<string>();
                oError.Add(ex.Message);

                // Only the exception text goes into the message. The return code stays
                // General_Error, because the success line was never reached.
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizAlyzer, 1, oError, 1));
            }
            finally
            {
                // Runs after any return inside try as well. The references are cleared only for
                // tidiness, since the return value has already been decided.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Overall_Function_End);
                oDiagnostics = null;
                oDBManager = null;
                oError = null;
                oTemp = null;
                oDsReturned = null;
                lstParams = null;
                oWBSRow = null;
                oDT = null;
                oDsProperty = null;
                oCustomProperties = null;
            }
            // Reached after the catch block or after a normal end of the try block. Returns
            // whatever code was last set.
            return oReturnCode;
        }
          #endregion
      }
}
