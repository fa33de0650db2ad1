/*
 * Saves edits to a WBS header and to its member and notification-content rows, and records each
 * save in an operation log. UpdateWBS checks the input, reads the stored order id, and updates the
 * header. It then sends member changes and notification-content changes as two separate batches,
 * links a changed project, reads the new revision and passes it to LogOperation. LogOperation
 * takes a fresh id from GetNextId and inserts one WBS_OPERATION_LOG row. GetTaskDetails reads one
 * task revision, picks a code display style from CONFIG_WBS, and adds a CAN_EDIT column from a
 * security check. Every method reports errors through moBaton.Messages and traces its entry and
 * exit with CDiagnostics.
 */
#define TRACE

using System;
using System.Collections.Generic;
using System.Data;

using NCEnumerator = Wrench_Shared.CEnumerator;
using NC = Wrench_Shared;
using NCUtilities = Wrench_Utilities;
using NCMessage = Wrench_MessageBank;
using NCSQLObjects = Wrench_SQLBank;

namespace PelvaNix
{
    /// <summary>
    /// Methods to manage Work Breakdown Structure (WBS).
    /// </summary>
    public partial class CWorkBreakdownStructure
    {
#region WBS_Methods

        /// <summary>
        /// Updates WBS header info.
        /// </summary>
        /// <param name="oDsInput">DataSet with input data.</param>
        /// <returns>Return code 1 for Success, -1 for Error, 2 for Concurrency Error.</returns>
        private NCEnumerator.ReturnCode UpdateWBS(ref DataSet oDsInput)
        {
            //trace debug
            NCUtilities.CDiagnostics oDiagnotics;
            // The diagnostics object is created before the try block, so the finally block can
            // trace the exit on every path, including each early return below.
            oDiagnotics = new NCUtilities.CDiagnostics(ref moBaton);

            NCUtilities.CDBManager oDataBase = new NCUtilities.CDBManager(ref moBaton);
            NCUtilities.CTools oTools;
	        // The result starts as Error, so every early return and the catch block report Error
	        // unless a step below sets it to something else.
	        NCEnumerator.ReturnCode rReturnCode = NCEnumerator.ReturnCode.Error;
	        DataSet oLclDsInput;

	        List<string> oLclParms;
	        // This is filled three times with SQL strings, each time sent to ExecuteSQL as one
	        // batch: the header update, then the member changes, then the notification-content
	        // changes.
	        List<string> oLclSingleData = null;
            string sSQL = string.Empty;
	        int iWbsId = -1;
	        int iOrderId = -1;
	        int iOldOrderId = -1;
	        int iWbsRevNo = -1;
	        int iAutoSchOption = -1;

	        try
	        {
                //trace debug
                oDiagnotics.WrenchDiagnosis(NCEnumerator.DiagnosisTrigger.Method);
                // Table 0, row 0 holds the header values and must have a WBS_ID that parses as an
                // int. For example, "42" gives iWbsId = 42, while "" or "abc" fails the check. If
                // the column is missing, the row indexer throws and the catch block returns Error.
                if (oDsInput == null || oDsInput.Tables.Count == 0 || oDsInput.Tables[0].Rows.Count == 0
                    || !Int32.TryParse(oDsInput.Tables[0].Rows[0]["WBS_ID"].ToString(),
                    out iWbsId))
                {
                    moBaton.Messages.Add(NCMessage.CMsgManager.GetMessage(NCEnumerator.Modules.Wrench,
                        NCEnumerator.Wrench.MessageCodes.InvalidParameter_s_));
                    return rReturnCode;
                }

                oTools = new NCUtilities.CTools(ref moBaton);

                // A one-parameter filter on WBS_ID, used to look up the stored header.
                oLclDsInput = new DataSet();
                NCSQLObjects.CSQLManager.MakeParm(ref oLclDsInput, "WBS_ID", NCEnumerator.DBManager.DataTypes.Int, iWbsId.ToString(), NCEnumerator.DBManager.DBOperators.None);
                // Reads the ORDER_ID stored before this edit into iOldOrderId, which the
                // project-link step compares later. Only an Error return stops the method; any
                // other code carries on.
                if (oDataBase.GetFieldValue("WBS_HEADER", "ORDER_ID", ref iOldOrderId, oLclDsInput) ==
                    NCEnumerator.ReturnCode.Error)
                {
                    moBaton.Messages.Add(NCMessage.CMsgManager.GetMessage(NCEnumerator.Modules.Wrench,
                        NCEnumerator.Wrench.MessageCodes.InvalidWBSIdOrNotAccessible_s_));
                    return rReturnCode;
                }

                // Update WBS_HEADER
                oLclDsInput = new DataSet();
                // A null ORDER_ID leaves iOrderId at -1 and leaves the column out of the update.
                // If the text does not parse, TryParse sets iOrderId to 0. In both cases the
                // member section below runs, because iOrderId < 1.
                if (oDsInput.Tables[0].Rows[0]["ORDER_ID"] != DBNull.Value)
                {
                    Int32.TryParse(oDsInput.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                    NCSQLObjects.CSQLManager.MakeParm(ref oLclDsInput, "ORDER_ID", NCEnumerator.DBManager.DataTypes.Int,
                        oDsInput.Tables[0].Rows[0]["ORDER_ID"].ToString(), NCEnumerator.DBManager.DBOperators.None);
                }
                if (oDsInput.Tables[0].Rows[0]["REMARKS"] != DBNull.Value)
                {
                    NCSQLObjects.CSQLManager.MakeParm(ref oLclDsInput, "REMARKS", NCEnumerator.DBManager.DataTypes.String,
                        oDsInput.Tables[0].Rows[0]["REMARKS"].ToString(), NCEnumerator.DBManager.DBOperators.None);
                }
                // The editor name and edit time are added on every save, whatever other columns
                // are present.
                NCSQLObjects.CSQLManager.MakeParm(ref oLclDsInput, "LAST_EDITED_BY", NCEnumerator.DBManager.DataTypes.String,
                    moBaton.msLoginName, NCEnumerator.DBManager.DBOperators.None);
                NCSQLObjects.CSQLManager.MakeParm(ref oLclDsInput, "LAST_EDITED_ON", NCEnumerator.DBManager.DataTypes.DateTime,
                    oTools.GetDate(NCEnumerator.TimeAccuracy.MilliSeconds, true), NCEnumerator.DBManager.DBOperators.None);

                // Set values for sceduled setting.
                if (oDsInput.Tables[0].Rows[0]["AUTO_SCH_OPTION"] != DBNull.Value
                    && Int32.TryParse(oDsInput.Tables[0].Rows[0]["AUTO_SCH_OPTION"].ToString(),
                    out iAutoSchOption) && iAutoSchOption >= 0)
                {
                    NCSQLObjects.CSQLManager.MakeParm(ref oLclDsInput, "AUTO_SCH_OPTION", NCEnumerator.DBManager.DataTypes.Int,
                        iAutoSchOption.ToString(), NCEnumerator.DBManager.DBOperators.None);
                }
                // These three optional columns are written as raw text whenever they are not
                // DBNull, with no parse check here.
                if (oDsInput.Tables[0].Rows[0]["NO_OF_DAYS"] != DBNull.Value)
                {
                    NCSQLObjects.CSQLManager.MakeParm(ref oLclDsInput, "NO_OF_DAYS", NCEnumerator.DBManager.DataTypes.Int,
                        oDsInput.Tables[0].Rows[0]["NO_OF_DAYS"].ToString(), NCEnumerator.DBManager.DBOperators.None);
                }
                if (oDsInput.Tables[0].Rows[0]["AUTO_SCHEDULED_BY"] != DBNull.Value)
                {
                    NCSQLObjects.CSQLManager.MakeParm(ref oLclDsInput, "AUTO_SCHEDULED_BY", NCEnumerator.DBManager.DataTypes.String,
                        oDsInput.Tables[0].Rows[0]["AUTO_SCHEDULED_BY"].ToString(), NCEnumerator.DBManager.DBOperators.None);
                }
                if (oDsInput.Tables[0].Rows[0]["PROGRESS_AS_ON_DATE"] != DBNull.Value)
                {
                    NCSQLObjects.CSQLManager.MakeParm(ref oLclDsInput, "PROGRESS_AS_ON_DATE", NCEnumerator.DBManager.DataTypes.DateTime,
                        oDsInput.Tables[0].Rows[0]["PROGRESS_AS_ON_DATE"].ToString(), NCEnumerator.DBManager.DBOperators.None);
                }

                // Initialize the command list.
                oLclSingleData = new List<string>();

                // The header update is built only when the parameter set has at least one row.
                // Otherwise the header write is skipped and the later steps still run.
                if (oLclDsInput != null && oLclDsInput.Tables.Count > 0 && oLclDsInput.Tables[0].Rows.Count > 0)
                {
                    // Get SQL for SET values for update and add it to Paramaters list to build full Update command.
                    sSQL = NCSQLObjects.CSQLManager.GetSetStatement(moBaton.clientTimeZone, oLclDsInput);

                    // Update the databse.
                    oLclParms = new List<string>();
                    // The UpdateWbs template gets its parameters by position: the SET clause
                    // first, then the WBS id.
                    oLclParms.Add(sSQL);
                    oLclParms.Add(iWbsId.ToString());
                    oLclSingleData.Add(NCSQLObjects.CSQLManager.GetSQL(NCEnumerator.Modules.Wrench, NCEnumerator.Wrench.SQLs.UpdateWbs, oLclParms));

                    // Reset parm list.
                    oLclDsInput = new DataSet();

                    // Update WBS level last access time = updated one.
                    UpdateWBSLastAccess(NCEnumerator.Objects.WBS, iWbsId);

                    // Execute Update
                    if (oDataBase.ExecuteSQL(oLclSingleData) != NCEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(NCMessage.CMsgManager.GetMessage(NCEnumerator.Modules.Wrench,
                            NCEnumerator.Wrench.MessageCodes.UnableToUpdateWBSDetails_));
                        return rReturnCode;
                    }
                }

                // Update resource table.
                if (iOrderId < 1)
                {
                    // Deletes, updates and inserts go into one list in that order and run in a
                    // single ExecuteSQL call. For example, a user removed and added again in the
                    // same request is deleted before being inserted.
                    oLclSingleData = new List<string>();
                    // Removed resources.
                    for (int iRowCount = 0; iRowCount < oDsInput.Tables["INPUT_RESOURCE_REMOVE"].Rows.Count; iRowCount++)
                    {
                        int iRowWbsId;
                        // Each removed row uses its own WBS_ID, not the header's. A value that
                        // does not parse stops the whole method before any member change is run.
                        if (!Int32.TryParse(oDsInput.Tables["INPUT_RESOURCE_REMOVE"].Rows[iRowCount]["WBS_ID"].ToString(), out iRowWbsId))
                        {
                            moBaton.Messages.Add(NCMessage.CMsgManager.GetMessage(NCEnumerator.Modules.Wrench,
                                NCEnumerator.Wrench.MessageCodes.InvalidParameter_s_));
                            return rReturnCode;
                        }
                        oLclParms = new List<string>();
                        oLclParms.Add(iRowWbsId.ToString());
                        // DeleteWbsUser takes the row's WBS id and login name, in that order.
                        oLclParms.Add(oDsInput.Tables["INPUT_RESOURCE_REMOVE"].Rows[iRowCount]["LOGIN_NAME"].ToString());

                        oLclSingleData.Add(NCSQLObjects.CSQLManager.GetSQL(NCEnumerator.Modules.Wrench, NCEnumerator.Wrench.SQLs.DeleteWbsUser, oLclParms));
                    }

                    oLclParms = new List<string>();
                    // Updated resources.
                    for (int iRowCount = 0; iRowCount < oDsInput.Tables["INPUT_RESOURCE_UPDATE"].Rows.Count; iRowCount++)
                    {
                        int iRowWbsId;
                        if (!Int32.TryParse(oDsInput.Tables["INPUT_RESOURCE_UPDATE"].Rows[iRowCount]["WBS_ID"].ToString(), out iRowWbsId))
                        {
                            moBaton.Messages.Add(NCMessage.CMsgManager.GetMessage(NCEnumerator.Modules.Wrench,
                                NCEnumerator.Wrench.MessageCodes.InvalidParameter_s_));
                            return rReturnCode;
                        }
                        oLclParms = new List<string>();
                        oLclDsInput = new DataSet();
                        // Each updated member row writes a new WBS_PERMISSION and the edit stamp.
                        // The row is found by its WBS id and LOGIN_NAME, which follow the SET
                        // clause in the parameter list.
                        NCSQLObjects.CSQLManager.MakeParm(ref oLclDsInput, "WBS_PERMISSION", NCEnumerator.DBManager.DataTypes.Int,
                            oDsInput.Tables["INPUT_RESOURCE_UPDATE"].Rows[iRowCount]["WBS_PERMISSION"].ToString(), NCEnumerator.DBManager.DBOperators.None);
                        NCSQLObjects.CSQLManager.MakeParm(ref oLclDsInput, "LAST_EDITED_ON", NCEnumerator.DBManager.DataTypes.DateTime,
                            oTools.GetDate(NCEnumerator.TimeAccuracy.MilliSeconds, true), NCEnumerator.DBManager.DBOperators.None);
                        NCSQLObjects.CSQLManager.MakeParm(ref oLclDsInput, "LAST_EDITED_BY", NCEnumerator.DBManager.DataTypes.String,
                            moBaton.msLoginName, NCEnumerator.DBManager.DBOperators.None);

                        // Get SQL for SET values for update and add it to Paramaters list to build full Update command.
                        sSQL = NCSQLObjects.CSQLManager.GetSetStatement(moBaton.clientTimeZone, oLclDsInput);

                        oLclParms.Add(sSQL);
                        oLclParms.Add(iRowWbsId.ToString());
                        oLclParms.Add(oDsInput.Tables["INPUT_RESOURCE_UPDATE"].Rows[iRowCount]["LOGIN_NAME"].ToString());
                        oLclSingleData.Add(NCSQLObjects.CSQLManager.GetSQL(NCEnumerator.Modules.Wrench, NCEnumerator.Wrench.SQLs.UpdateWbsUser, oLclParms));
                    }

                    // Added resources.
                    for (int iRowCount = 0; iRowCount < oDsInput.Tables["INPUT_RESOURCE_CREATE"].Rows.Count; iRowCount++)
                    {
                        // New members are inserted into WBS_USERS using the row's WBS_ID as text,
                        // without the int check the remove and update loops do.
                        oLclDsInput = new DataSet();
                        NCSQLObjects.CSQLManager.MakeParm(ref oLclDsInput, "WBS_ID", NCEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_RESOURCE_CREATE"].Rows[iRowCount]["WBS_ID"].ToString(), NCEnumerator.DBManager.DBOperators.None);
                        NCSQLObjects.CSQLManager.MakeParm(ref oLclDsInput, "LOGIN_NAME", NCEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_RESOURCE_CREATE"].Rows[iRowCount]["LOGIN_NAME"].ToString(), NCEnumerator.DBManager.DBOperators.None);
                        NCSQLObjects.CSQLManager.MakeParm(ref oLclDsInput, "WBS_PERMISSION", NCEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_RESOURCE_CREATE"].Rows[iRowCount]["WBS_PERMISSION"].ToString(), NCEnumerator.DBManager.DBOperators.None);
                        // Inserts pass false as the second GetDate argument, while the header and
                        // member updates pass true.
                        NCSQLObjects.CSQLManager.MakeParm(ref oLclDsInput, "LAST_EDITED_ON", NCEnumerator.DBManager.DataTypes.DateTime,
                            oTools.GetDate(NCEnumerator.TimeAccuracy.MilliSeconds, false), NCEnumerator.DBManager.DBOperators.None);
                        NCSQLObjects.CSQLManager.MakeParm(ref oLclDsInput, "LAST_EDITED_BY", NCEnumerator.DBManager.DataTypes.String,
                            moBaton.msLoginName, NCEnumerator.DBManager.DBOperators.None);

                        // Get SQL for insert.
                        oLclSingleData.Add(NCSQLObjects.CSQLManager.GetSQL("WBS_USERS", oLclDsInput));
                    }

                    // Update the databse.
                    if (oLclSingleData != null && oLclSingleData.Count > 0 && oDataBase.ExecuteSQL(oLclSingleData) != NCEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(NCMessage.CMsgManager.GetMessage(NCEnumerator.Modules.BizLogic, NCEnumerator.BizLogic.MessageCodes.UnableToUpdateDataToServer));
                        return rReturnCode;
                    }
                }

                // Notificaiton contents, Added/Changed/Delete.
                oLclSingleData = new List<string>();
                // Unlike the member tables, each notification table is optional: if it is missing
                // or empty, it is skipped.
                if (oDsInput.Tables.Contains("INPUT_NOTIFICATION_CONTENTS_DELETE") && oDsInput.Tables["INPUT_NOTIFICATION_CONTENTS_DELETE"].Rows.Count > 0)
                {
                    for (int iDeleteRows = 0; iDeleteRows < oDsInput.Tables["INPUT_NOTIFICATION_CONTENTS_DELETE"].Rows.Count; iDeleteRows++)
                    {
                        int iMailEvent;
                        // Each row is keyed by the header WBS id plus an int MAIL_EVENT. A
                        // MAIL_EVENT that does not parse stops the method before this batch is
                        // run.
                        if (!Int32.TryParse(oDsInput.Tables["INPUT_NOTIFICATION_CONTENTS_DELETE"].Rows[iDeleteRows]["MAIL_EVENT"].ToString(), out iMailEvent))
                        {
                            moBaton.Messages.Add(NCMessage.CMsgManager.GetMessage(NCEnumerator.Modules.Wrench,
                                NCEnumerator.Wrench.MessageCodes.InvalidParameter_s_));
                            return rReturnCode;
                        }
                        oLclParms = new List<string>();
                        oLclParms.Add(iWbsId.ToString());
                        oLclParms.Add(iMailEvent.ToString());
                        oLclSingleData.Add(NCSQLObjects.CSQLManager.GetSQL(NCEnumerator.Modules.Wrench, NCEnumerator.Wrench.SQLs.DeleteWbsNotificationContent, oLclParms));
                    }
                }

                if (oDsInput.Tables.Contains("INPUT_NOTIFICATION_CONTENTS_UPDATE") && oDsInput.Tables["INPUT_NOTIFICATION_CONTENTS_UPDATE"].Rows.Count > 0)
                {
                    for (int iUpdateRows = 0; iUpdateRows < oDsInput.Tables["INPUT_NOTIFICATION_CONTENTS_UPDATE"].Rows.Count; iUpdateRows++)
                    {
                        int iMailEvent;
                        if (!Int32.TryParse(oDsInput.Tables["INPUT_NOTIFICATION_CONTENTS_UPDATE"].Rows[iUpdateRows]["MAIL_EVENT"].ToString(), out iMailEvent))
                        {
                            moBaton.Messages.Add(NCMessage.CMsgManager.GetMessage(NCEnumerator.Modules.Wrench,
                                NCEnumerator.Wrench.MessageCodes.InvalidParameter_s_));
                            return rReturnCode;
                        }
                        oLclParms = new List<string>();
                        oLclDsInput = new DataSet();
                        // The update rewrites both subject and message, taken as text from the
                        // row, for the matching WBS id and mail event.
                        NCSQLObjects.CSQLManager.MakeParm(ref oLclDsInput, "MAIL_SUBJECT", NCEnumerator.DBManager.DataTypes.String,
                            oDsInput.Tables["INPUT_NOTIFICATION_CONTENTS_UPDATE"].Rows[iUpdateRows]["MAIL_SUBJECT"].ToString(),
                            NCEnumerator.DBManager.DBOperators.None);
                        NCSQLObjects.CSQLManager.MakeParm(ref oLclDsInput, "MAIL_MESSAGE", NCEnumerator.DBManager.DataTypes.String,
                            oDsInput.Tables["INPUT_NOTIFICATION_CONTENTS_UPDATE"].Rows[iUpdateRows]["MAIL_MESSAGE"].ToString(),
                            NCEnumerator.DBManager.DBOperators.None);

                        // Get SQL for SET values for update and add it to Paramaters list to build full Update command.
                        sSQL = NCSQLObjects.CSQLManager.GetSetStatement(moBaton.clientTimeZone, oLclDsInput);
                        oLclParms.Add(sSQL);
                        oLclParms.Add(iWbsId.ToString());
                        oLclParms.Add(iMailEvent.ToString());
                        oLclSingleData.Add(NCSQLObjects.CSQLManager.GetSQL(NCEnumerator.Modules.Wrench, NCEnumerator.Wrench.SQLs.UpdateWbsNotificationContent, oLclParms));
                    }
                }

                if (oDsInput.Tables.Contains("INPUT_NOTIFICATION_CONTENTS_CREATE") && oDsInput.Tables["INPUT_NOTIFICATION_CONTENTS_CREATE"].Rows.Count > 0)
                {
                    for (int iUpdateRows = 0; iUpdateRows < oDsInput.Tables["INPUT_NOTIFICATION_CONTENTS_CREATE"].Rows.Count; iUpdateRows++)
                    {
                        oLclDsInput = new DataSet();
                        // New content rows always take the header's iWbsId, not a WBS_ID column
                        // from the input row. The MAIL_EVENT text is passed without parsing.
                        NCSQLObjects.CSQLManager.MakeParm(ref oLclDsInput, "WBS_ID", NCEnumerator.DBManager.DataTypes.Int, iWbsId.ToString(), NCEnumerator.DBManager.DBOperators.None);
                        NCSQLObjects.CSQLManager.MakeParm(ref oLclDsInput, "MAIL_EVENT", NCEnumerator.DBManager.DataTypes.Int,
                            oDsInput.Tables["INPUT_NOTIFICATION_CONTENTS_CREATE"].Rows[iUpdateRows]["MAIL_EVENT"].ToString(), NCEnumerator.DBManager.DBOperators.None);
                        NCSQLObjects.CSQLManager.MakeParm(ref oLclDsInput, "MAIL_SUBJECT", NCEnumerator.DBManager.DataTypes.String,
                            oDsInput.Tables["INPUT_NOTIFICATION_CONTENTS_CREATE"].Rows[iUpdateRows]["MAIL_SUBJECT"].ToString(), NCEnumerator.DBManager.DBOperators.None);
                        NCSQLObjects.CSQLManager.MakeParm(ref oLclDsInput, "MAIL_MESSAGE", NCEnumerator.DBManager.DataTypes.String,
                            oDsInput.Tables["INPUT_NOTIFICATION_CONTENTS_CREATE"].Rows[iUpdateRows]["MAIL_MESSAGE"].ToString(), NCEnumerator.DBManager.DBOperators.None);

                        oLclSingleData.Add(NCSQLObjects.CSQLManager.GetSQL("WBS_NOTIFICATION_CONTENTS", oLclDsInput));
                    }
                }

                // Update the databse.
                if (oLclSingleData != null && oLclSingleData.Count > 0 && oDataBase.ExecuteSQL(oLclSingleData) != NCEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(NCMessage.CMsgManager.GetMessage(NCEnumerator.Modules.BizLogic, NCEnumerator.BizLogic.MessageCodes.UnableToUpdateDataToServer));
                    return rReturnCode;
                }

                // Link WBS to project folder.
                if (iOrderId > 0 && iOldOrderId != iOrderId)
                {
                    if (LinkProjectAndWBS(iOrderId, iWbsId) != NCEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(NCMessage.CMsgManager.GetMessage(NCEnumerator.Modules.Wrench,
                            NCEnumerator.Wrench.MessageCodes.UnableToLinkWBS_ProjectFolder_));
                        return rReturnCode;
                    }
                }

                oLclDsInput = new DataSet();
                NCSQLObjects.CSQLManager.MakeParm(ref oLclDsInput, "WBS_ID", NCEnumerator.DBManager.DataTypes.Int, iWbsId.ToString(), NCEnumerator.DBManager.DBOperators.None);
                // The revision number is read after all writes, so the log entry carries the
                // header's revision as it stands after this save.
                if (oDataBase.GetFieldValue("WBS_HEADER", "WBS_REVNO", ref iWbsRevNo, oLclDsInput) ==
                    NCEnumerator.ReturnCode.Error)
                {
                    moBaton.Messages.Add(NCMessage.CMsgManager.GetMessage(NCEnumerator.Modules.Wrench,
                        NCEnumerator.Wrench.MessageCodes.FailedToGetWBSRevisionNumber_));
                    // A failure to read the revision is reported as ConcurrencyError, not Error,
                    // even though every write has already run.
                    rReturnCode = NCEnumerator.ReturnCode.ConcurrencyError;
                    return rReturnCode;
                }

                // The logging result is not checked; a failed log insert still lets the method
                // return Success.
                this.LogOperation(NCEnumerator.LogOperations.Edit, NCEnumerator.Objects.WBS, iWbsId, iWbsRevNo, "WBS Edited.");

                rReturnCode = NCEnumerator.ReturnCode.Success;
	        }
	        catch (Exception ex)
	        {
		        // The exception text goes into a formatted message, and rReturnCode keeps its
		        // starting value of Error.
		        moBaton.Messages.Add(NCMessage.CMsgManager.GetMessage(NCEnumerator.Modules.Wrench, 
                    NCEnumerator.BizLogic.MessageCodes.ExceptionOccurred_s_, new List<string>() { ex.Message }));
	        }
	        finally
	        {
                //trace exit
                oDiagnotics.WrenchDiagnosis(NCEnumerator.DiagnosisTrigger.AppExit);

                // These locals are set to null on every exit path after the exit trace.
                oDiagnotics = null;
		        oDataBase = null;
		        oLclDsInput = null;
                oLclParms = null;
                oLclSingleData = null;

                oTools = null;
            }

	        return rReturnCode;
        }

        /// <summary>
        /// Save operation information to operation log.
        /// </summary>
        /// <param name="eOperation">Operation.</param>
        /// <param name="eObjectType">Object type.</param>
        /// <param name="iObjectId">Object ID.</param>
        /// <param name="iRevisionNo">Revision number.</param>
        /// <param name="sDescription">Description to log.</param>
        /// <param name="iObjectSubType">Object sub type.</param>
        /// <param name="iObjectSubID">Object sub ID.</param>
        /// <param name="iObjectSubVersionNo">Object sub version number.</param>
        /// <returns>Return code 1 for Success, -1 for Error.</returns>
        public NCEnumerator.ReturnCode LogOperation(NCEnumerator.LogOperations eOperation, NCEnumerator.Objects eObjectType, int iObjectId, int iRevisionNo, string sDescription,
            int iObjectSubType = -1, int iObjectSubID = 0, int iObjectSubVersionNo = -1)
        {
            //trace debug
            NCUtilities.CDiagnostics oDiagnotics;
            // As in UpdateWBS, diagnostics are set up outside the try block so the exit trace
            // always runs.
            oDiagnotics = new NCUtilities.CDiagnostics(ref moBaton);

            NCUtilities.CDBManager oDataBase = new NCUtilities.CDBManager(ref moBaton);
	        NCUtilities.CTools oTools = new NCUtilities.CTools(ref moBaton);
	        // Error is returned on a failed insert or an exception; Success is set only after the
	        // insert succeeds.
	        NCEnumerator.ReturnCode rReturnCode = NCEnumerator.ReturnCode.Error;
	        DataSet oLclDsInput;
	        string sSQL = string.Empty;
	        string workStationIP = string.Empty;
            int iOperationID = -1;

	        try
	        {
                //trace debug
                oDiagnotics.WrenchDiagnosis(NCEnumerator.DiagnosisTrigger.Method);
                oLclDsInput = new DataSet();

                // Any exception while reading the workstation id is swallowed, and the empty
                // string is logged as IP_ADDRESS.
                try
                {
                    workStationIP = moBaton.msWorkStationID;
                }
                catch
                { }

                // A new id for the log row is taken from the WBS_OPERATION_LOG identifier before
                // the insert is built. The id is taken even if the insert later fails.
                iOperationID = GetNextId(NCEnumerator.WorkBreakdownStructure.Identifiers.WBS_OPERATION_LOG, 1);

                NCSQLObjects.CSQLManager.MakeParm(ref oLclDsInput, "OPERATION_ID", NCEnumerator.DBManager.DataTypes.Int,
                    iOperationID.ToString(), NCEnumerator.DBManager.DBOperators.None);
                // The operation and object type enums are stored as their int values.
                NCSQLObjects.CSQLManager.MakeParm(ref oLclDsInput, "OPERATION_TYPE", NCEnumerator.DBManager.DataTypes.Int,
                    Convert.ToString((int)eOperation), NCEnumerator.DBManager.DBOperators.None);
                NCSQLObjects.CSQLManager.MakeParm(ref oLclDsInput, "OBJECT_TYPE", NCEnumerator.DBManager.DataTypes.Int,
                    Convert.ToString((int)eObjectType), NCEnumerator.DBManager.DBOperators.None);
                NCSQLObjects.CSQLManager.MakeParm(ref oLclDsInput, "OBJECT_ID", NCEnumerator.DBManager.DataTypes.Int,
                    iObjectId.ToString(), NCEnumerator.DBManager.DBOperators.None);
                NCSQLObjects.CSQLManager.MakeParm(ref oLclDsInput, "LOGIN_NAME", NCEnumerator.DBManager.DataTypes.String,
                    moBaton.msLoginName, NCEnumerator.DBManager.DBOperators.None);
                NCSQLObjects.CSQLManager.MakeParm(ref oLclDsInput, "LOG_TIME", NCEnumerator.DBManager.DataTypes.DateTime,
                    oTools.GetDate(NCEnumerator.TimeAccuracy.MilliSeconds, false), NCEnumerator.DBManager.DBOperators.None);
                NCSQLObjects.CSQLManager.MakeParm(ref oLclDsInput, "DESCRIPTION", NCEnumerator.DBManager.DataTypes.String,
                    sDescription, NCEnumerator.DBManager.DBOperators.None);
                NCSQLObjects.CSQLManager.MakeParm(ref oLclDsInput, "REVISION_NO", NCEnumerator.DBManager.DataTypes.Int,
                    iRevisionNo.ToString(), NCEnumerator.DBManager.DBOperators.None);
                NCSQLObjects.CSQLManager.MakeParm(ref oLclDsInput, "IP_ADDRESS", NCEnumerator.DBManager.DataTypes.String,
                    workStationIP.ToString(), NCEnumerator.DBManager.DBOperators.None);
                // Each optional sub-field is written only when it is positive. The defaults (-1,
                // 0, -1) are never written. For example, iObjectSubType 3 adds OBJECT_SUB_TYPE,
                // while 0 leaves that column out of the insert.
                if (iObjectSubType > 0)
                {
                    NCSQLObjects.CSQLManager.MakeParm(ref oLclDsInput, "OBJECT_SUB_TYPE", NCEnumerator.DBManager.DataTypes.Int,
                        iObjectSubType.ToString(), NCEnumerator.DBManager.DBOperators.None);
                }
                if (iObjectSubID > 0)
                {
                    NCSQLObjects.CSQLManager.MakeParm(ref oLclDsInput, "OBJECT_SUB_ID", NCEnumerator.DBManager.DataTypes.Int,
                        iObjectSubID.ToString(), NCEnumerator.DBManager.DBOperators.None);
                }
                if (iObjectSubVersionNo > 0)
                {
                    NCSQLObjects.CSQLManager.MakeParm(ref oLclDsInput, "OBJECT_SUB_VERSION_NO", NCEnumerator.DBManager.DataTypes.Int,
                        iObjectSubVersionNo.ToString(), NCEnumerator.DBManager.DBOperators.None);
                }

                // Get SQL for WBS_OPERATION_LOG table.
                sSQL = NCSQLObjects.CSQLManager.GetSQL("WBS_OPERATION_LOG", oLclDsInput);

                // Insert WBS Operation Log.
                if (oDataBase.ExecuteSQL(sSQL) != NCEnumerator.ReturnCode.Success)
                {
                    // On a failed insert, a BizLogic message is added and Error is returned; the
                    // finally block still traces the exit.
                    moBaton.Messages.Add(NCMessage.CMsgManager.GetMessage(NCEnumerator.Modules.BizLogic, NCEnumerator.BizLogic.MessageCodes.UnableToUpdateDataToServer));
                    return rReturnCode;
                }
                else
                {
                    rReturnCode = NCEnumerator.ReturnCode.Success;
                }
	        }
	        catch (Exception ex)
	        {
		        // Unlike UpdateWBS, the raw exception text is added here without a formatted
		        // message wrapper.
		        moBaton.Messages.Add(ex.Message);
	        }
	        finally
	        {
                //trace exit
                oDiagnotics.WrenchDiagnosis(NCEnumerator.DiagnosisTrigger.AppExit);

                oDiagnotics = null;
		        oDataBase = null;
		        oLclDsInput = null;
                oTools = null;
            }

	        return rReturnCode;
        }

        /// <summary>
        /// Gets the task details.
        /// </summary>
        /// <param name="iTaskId">The task identifier.</param>
        /// <param name="iTaskRevisionNo">The revision no.</param>
        /// <param name="bAllowDirtyReads">True to allow reads to work on uncommitted data (dirty reads), False to not allow reads to work on uncommitted data.</param>
        /// <returns>Dataset if success else null.</returns>
        private DataSet GetTaskDetails(int iTaskId, int iTaskRevisionNo, bool bAllowDirtyReads = false)
        {
            //trace debug
            NCUtilities.CDiagnostics oDiagnotics;
            // There is no catch block: every error, including the two thrown here, reaches the
            // caller after the finally block traces the exit.
            oDiagnotics = new NCUtilities.CDiagnostics(ref moBaton);

            NCUtilities.CDBManager oDataBase;
            NCEnumerator.SecurityAccess eSecurityAccess = NCEnumerator.SecurityAccess.Denied;
            DataSet oDataSetResults = null;
            List<string> oLclParms = null;
            string sSQL = string.Empty;
            string sSQLSelectClause = string.Empty;
            // Holds the CONFIG_WBS display style. It starts at 0 and picks which select-clause
            // template is used.
            int iTaskCodeParseStyle = 0;

            try
            {
                //trace debug
                oDiagnotics.WrenchDiagnosis(NCEnumerator.DiagnosisTrigger.Method);
                // The task id must be 1 or more and the revision 0 or more. For example, (5, 0) is
                // accepted, while (0, 3) or (5, -1) throw a NucleusException.
                if (iTaskId < 1 || iTaskRevisionNo < 0)
                {
                    throw new NC.NucleusException(NCMessage.CMsgManager.GetMessage(NCEnumerator.Modules.Wrench, NCEnumerator.Wrench.MessageCodes.InvalidParameter_s_));
                }

                oDataBase = new NCUtilities.CDBManager(ref moBaton);

                // Geting In SQL Select clause part based on Task Breakdown Structure display style.
                oDataBase.GetFieldValue("CONFIG_WBS", "WBS_LEVEL_DISPLAY_STYLE", ref iTaskCodeParseStyle);
                oLclParms = new List<string>();
                // Passes the column prefix to the select-clause template, so the columns are
                // written as WD.column.
                oLclParms.Add("WD."); // Column name prefix string.
                switch (iTaskCodeParseStyle)
                {
                    case (int)NCEnumerator.TaskCodeParseStyles.WBSDotNotation: // Decimal with wbs code as is.
                        sSQLSelectClause = NCSQLObjects.CSQLManager.GetSQL(NCEnumerator.Modules.Wrench, NCEnumerator.Wrench.SQLs.WbsDotNotation, oLclParms);
                        break;

                    case (int)NCEnumerator.TaskCodeParseStyles.WBSTemplateDotNotation:  // Decimal with wbs template code as is.
                        sSQLSelectClause = NCSQLObjects.CSQLManager.GetSQL(NCEnumerator.Modules.Wrench, NCEnumerator.Wrench.SQLs.WbsTemplateDotNotation, oLclParms);
                        break;

                    // Any style other than the two named ones, including an unset value, uses the
                    // same dot-notation clause as WBSDotNotation.
                    default:
                        sSQLSelectClause = NCSQLObjects.CSQLManager.GetSQL(NCEnumerator.Modules.Wrench, NCEnumerator.Wrench.SQLs.WbsDotNotation, oLclParms);
                        break;
                }

                // Get SQL.
                oLclParms = new List<string>();
                oLclParms.Add(iTaskId.ToString());
                oLclParms.Add(iTaskRevisionNo.ToString());
                // The task id, revision and select clause are passed to the TaskDetails template
                // in that order. Single quotes in the clause are replaced by a marker string, so
                // the parameter holds no literal single quote.
                oLclParms.Add(sSQLSelectClause.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                sSQL = NCSQLObjects.CSQLManager.GetSQL(NCEnumerator.Modules.Wrench, NCEnumerator.Wrench.SQLs.TaskDetails, oLclParms);

                /* Get the data from the database */
                oDataSetResults = oDataBase.GetData(sSQL, bAllowDirtyReads);
                // A null result, no tables, or no rows all throw UnableToRetrieveTask, so the
                // method never returns null.
                if (oDataSetResults == null || oDataSetResults.Tables.Count < 1 || oDataSetResults.Tables[0].Rows.Count == 0)
                {
                    throw new NC.NucleusException(NCMessage.CMsgManager.GetMessage(NCEnumerator.Modules.Wrench, NCEnumerator.Wrench.MessageCodes.UnableToRetrieveTask_s_));
                }

                // Add column and populate for the result dataset.
                oDataSetResults.Tables[0].Columns.Add("CAN_EDIT", typeof(int));

                // Check for permissions
                CSecurity oSecurity = new CSecurity(ref moBaton);
                // The edit permission is checked for the current login on this task id. The
                // SecurityAccess enum is stored as its int value.
                eSecurityAccess = oSecurity.CheckSecurity(NCEnumerator.Objects.Task, iTaskId, NCEnumerator.Task.Security.Edit,
                    moBaton.msLoginName, false);
                oDataSetResults.Tables[0].Rows[0]["CAN_EDIT"] = (int)eSecurityAccess;

                // AcceptChanges marks the changed CAN_EDIT value as unchanged, so the returned
                // DataSet shows no pending changes.
                oDataSetResults.AcceptChanges();
            }
            finally
            {
                //trace exit
                oDiagnotics.WrenchDiagnosis(NCEnumerator.DiagnosisTrigger.AppExit);

                oDataBase = null;
                oDiagnotics = null;
                sSQL = null;
                oLclParms = null;
            }

            // This point is reached only after the checks above pass, so the DataSet always has at
            // least one row in table 0, with CAN_EDIT set on row 0.
            return oDataSetResults;
        }

#endregion WBS_Methods
    }
}
