/*
 * Changes the state of a stored workflow design row. ManageReleasedWFDesignMaster writes a new
 * zoom value. ReleaseWFDesignMaster sets STATUS to 1 and ObsoleteWFDesignMaster sets it to 2, and
 * both also record the editor and edit time and write the lock columns. Each public method follows
 * the same path: check the input, run a lookup or validator, collect column values as parameter
 * rows in a DataSet, turn them into a SET clause and one update statement, execute it, and on
 * success write an operation log entry. Problems are reported as messages in moBaton.Messages with
 * a Failure return code, and exceptions are caught and turned into exception messages.
 * ValidateReleaseWFDesignMaster gates a release by checking input data, update rights, the id,
 * whether the row exists and its current status, and then runs the general design validation.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    /// <summary>
    /// Workflow Design Master operations
    /// </summary>
    public partial class CMaster
    {
        /// <summary>
        /// This method updates the zoom of the Given Workflow Design,
        /// And logs appropriately into the database
        /// </summary>
        ///<param name="oWorkFlowDesignReleasedMasterInfo">Workflow design with the zoom value.</param>
        ///<returns>Success if the operation is successful, else Failure</returns>
        public CEnumerator.ReturnCode ManageReleasedWFDesignMaster(Wrench_DataContract.Master.WorkFlowDesignReleasedMasterInfo oWorkFlowDesignReleasedMasterInfo)
        {
            // Diagnostics entry is recorded at the top of the try block and exit in the finally
            // block, so exit is also logged on the early returns inside try.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // The result starts as Failure and only a successful ExecuteSQL changes it, so any
            // early return or skipped update reports Failure.
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.Failure;
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CTools oTools = new CTools(ref moBaton);

            DataSet odsWFDesignMaster = null;

            List<string> sMessage = null;
            List<string> sbSQL = null;
            List<string> sbSuccessSQL = null;

            int iWF_ID = -1;
            string sLogText = string.Empty;
            string sWorkflowDesignTitle = string.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                #region VALIDATION

                //Check for null - input object
                if (oWorkFlowDesignReleasedMasterInfo == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS_WORKFLOWDESIGNLAYOUT, (int)CEnumerator.MessageCode.MSG_INVALID_INPUT_PARAMETER, null, 1));
                    return iRetVal;
                }
                //Check for null - primary key/identity
                iWF_ID = (int)oWorkFlowDesignReleasedMasterInfo.WF_ID;

                // A DataSet holding one parameter row serves as the filter WF_ID = id for the name
                // lookup.
                odsWFDesignMaster = new DataSet();
                CSQLManager.MakeParm(ref odsWFDesignMaster, "WF_ID", CEnumerator.DBManager.DataTypes.NUMBER, iWF_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                // The name read here is used only in the log text. A failed lookup is reported as
                // the design not existing in the database and stops before any update.
                if (oDBManager.GetFieldValue<string>("WF_MST", "WF_NAME", ref sWorkflowDesignTitle, odsWFDesignMaster) == CEnumerator.ReturnCode.Failure)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS_WORKFLOWDESIGNLAYOUT, (int)CEnumerator.MessageCode.MSG_NOT_EXIST_IN_DB, null, 1));
                    return iRetVal;
                }
                #endregion

                sbSQL = new List<string>();
                sbSuccessSQL = new List<string>();
                // A fresh DataSet replaces the lookup filter so the WF_ID parameter does not end
                // up in the SET clause built below.
                odsWFDesignMaster = new DataSet();

                // Zoom is the only column this method writes, and when ZOOM_PIXEL is null no
                // parameter row is added.
                if (oWorkFlowDesignReleasedMasterInfo.ZOOM_PIXEL != null)
                {
                    CSQLManager.MakeParm(ref odsWFDesignMaster, "ZOOM_PIXEL", CEnumerator.DBManager.DataTypes.NUMBER,
                           ((int)oWorkFlowDesignReleasedMasterInfo.ZOOM_PIXEL).ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                }
                // With no parameter rows there is nothing to set, so sbSuccessSQL stays empty, no
                // SQL runs, and the method returns Failure without adding a message. For example,
                // ZOOM_PIXEL 150 on WF_ID 7 gives one parameter row, a SET clause for ZOOM_PIXEL,
                // and an update keyed by 7.
                if (odsWFDesignMaster != null && odsWFDesignMaster.Tables.Count > 0 && odsWFDesignMaster.Tables[0].Rows.Count > 0)
                {
                    sbSQL = new List<string>();
                    // The SET clause is built for the client time zone. The order of the list
                    // matters: the clause comes first and the id second, as GetSQL receives them
                    // for the module's update statement.
                    sbSQL.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, odsWFDesignMaster));
                    sbSQL.Add(iWF_ID.ToString());
                    sbSuccessSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS_WORKFLOWDESIGNLAYOUT, (int)CEnumerator.MessageCode.MSG_UPDATE, sbSQL));
                }
                if (sbSuccessSQL.Count > 0)
                {

                    // ExecuteSQL receives the whole list of statements, which here holds at most
                    // one.
                    iRetVal = oDBManager.ExecuteSQL(sbSuccessSQL);
                }
                if (iRetVal == CEnumerator.ReturnCode.Success)
                {
                    #region 1. Operation Log
                    // The entry is logged as a MODIFY operation under the MSG_DESIGN_RELEASE code
                    // even though only the zoom changed, and it names the design by the title read
                    // from WF_MST.
                    LogOperation(CEnumerator.Masters.Operations.MODIFY, (int)CEnumerator.MessageCode.MSG_DESIGN_RELEASE, iWF_ID,
                        "Workflow Design " + sWorkflowDesignTitle + " Zoom has been updated");


                    #endregion

                    //Success;
                    iRetVal = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception eX)
            {
                // The exception text becomes the single argument of the exception message. iRetVal
                // is not reset, so if LogOperation throws after a successful update the method
                // still returns Success alongside the message.
                sMessage = new List<string>();
                sMessage.Add(eX.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS_WORKFLOWDESIGNLAYOUT, (int)CEnumerator.MessageCode.MSG_EXCEPTION, sMessage, 1));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                odsWFDesignMaster = null;
                sMessage = null;
                sbSuccessSQL = null;

            }
            return iRetVal;
        }



        /// <summary>
        /// This method releases the Given Workflow Design Master,
        /// And logs appropriately into the database
        /// </summary>
        /// <param name="oWorkFlowDesignMaster"></param> 
        ///<returns>Success if the operation is successful, else Failure</returns>
        public CEnumerator.ReturnCode ReleaseWFDesignMaster(Wrench_DataContract.Master.WorkFlowDesignMaster oWorkFlowDesignMaster)
        {
            // Follows the same entry, validate, update and log sequence as the zoom update, but
            // writes status, editor, edit time and lock columns.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.Failure;
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CTools oTools = new CTools(ref moBaton);

            DataSet odsWFDesignMaster = null;

            List<string> sMessage = null;
            List<string> sbSQL = null;
            List<string> sbSuccessSQL = null;

            int iWF_ID = -1;
            string sWorkflowDesignTitle = string.Empty;
            string sLogText = string.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                #region VALIDATION

                //Check for null - input object
                if (oWorkFlowDesignMaster == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS_WORKFLOWDESIGNLAYOUT, (int)CEnumerator.MessageCode.MSG_INVALID_INPUT_PARAMETER, null, 1));
                    return iRetVal;
                }

                //Validate the release
                if (this.ValidateReleaseWFDesignMaster(oWorkFlowDesignMaster) == CEnumerator.ReturnCode.Failure)
                {
                    return iRetVal;
                }

                //Check for null - primary key/identity
                iWF_ID = (int)oWorkFlowDesignMaster.wfMasterInfo.WF_ID;

                #endregion
                sbSuccessSQL = new List<string>();
                sbSQL = new List<string>();
                // The parameter rows collected here become the columns of the SET clause, in the
                // order they are added.
                odsWFDesignMaster = new DataSet();
                // Release writes STATUS 1. ValidateReleaseWFDesignMaster refuses a row that
                // already has STATUS 2, which is the value ObsoleteWFDesignMaster writes.
                CSQLManager.MakeParm(ref odsWFDesignMaster, "STATUS", CEnumerator.DBManager.DataTypes.NUMBER, (1).ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                // The editor is the logged-in user held in moBaton, and the edit time is taken at
                // second accuracy.
                CSQLManager.MakeParm(ref odsWFDesignMaster, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref odsWFDesignMaster, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETIME,
                            oTools.GetDate(CEnumerator.TimeAccuracy.SECOND, false), CEnumerator.DBManager.DBOperators.EQUALS);
                // LOCKED_BY and LOCKED_ON are added with null values, so the same update that
                // changes the status also writes the lock columns.
                CSQLManager.MakeParm(ref odsWFDesignMaster, "LOCKED_BY", CEnumerator.DBManager.DataTypes.STRING,
                            null, CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref odsWFDesignMaster, "LOCKED_ON", CEnumerator.DBManager.DataTypes.DATETIME,
                            null, CEnumerator.DBManager.DBOperators.EQUALS);
                sbSQL = new List<string>();
                // The SET clause and the id go to GetSQL in the same order as in the zoom update.
                sbSQL.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, odsWFDesignMaster));
                sbSQL.Add(iWF_ID.ToString());
                sbSuccessSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS_WORKFLOWDESIGNLAYOUT, (int)CEnumerator.MessageCode.MSG_UPDATE, sbSQL));

                if (sbSuccessSQL.Count > 0)
                {
                    iRetVal = oDBManager.ExecuteSQL(sbSuccessSQL);
                }

                if (iRetVal == CEnumerator.ReturnCode.Success)
                {
                    oWorkFlowDesignMaster.wfMasterInfo.WF_ID = iWF_ID;
                    #region 1. Operation Log
                    // The log text uses WF_NAME from the caller's object, not a name read from the
                    // database.
                    LogOperation(CEnumerator.Masters.Operations.MODIFY, (int)CEnumerator.MessageCode.MSG_DESIGN_RELEASE, iWF_ID,
                        "Workflow Design " + oWorkFlowDesignMaster.wfMasterInfo.WF_NAME + " has been Released.");
                    #endregion

                    //Success;
                    iRetVal = CEnumerator.ReturnCode.Success;
                }

            }
            catch (Exception eX)
            {
                sMessage = new List<string>();
                sMessage.Add(eX.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS_WORKFLOWDESIGNLAYOUT, (int)CEnumerator.MessageCode.MSG_EXCEPTION, sMessage, 1));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                odsWFDesignMaster = null;
                sMessage = null;
                sbSQL = null;
                sbSuccessSQL = null;
                oTools = null;

            }
            return iRetVal;
        }


        /// <summary>
        /// Validates release Workflow Design Master
        /// </summary>
        /// <param name="oWorkFlowDesignMaster"></param> 
        /// <returns>Success if the operation is successful, else Failure</returns>
        private CEnumerator.ReturnCode ValidateReleaseWFDesignMaster(Wrench_DataContract.Master.WorkFlowDesignMaster oWorkFlowDesignMaster)
        {

            // Returns Success only when every check passes, including ValidateWFDesignMaster. Each
            // early exit returns Failure.
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.Failure;
            //objects
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);

            DataSet odsWFDesignMaster = new DataSet();
            DataSet odsSequence = new DataSet();
            DataSet odsSequenceItem = new DataSet();

            List<string> sMessage = null;
            List<string> sbSQL = null;
            List<CMessage> olMessages = new List<CMessage>();
            bool blnValid = true;

            string sLogText = string.Empty;


            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // ValidateInputData runs before the null checks below. Its messages are copied to
                // moBaton only when there are any.
                if (oTools.ValidateInputData(oWorkFlowDesignMaster, ref olMessages) == false)
                {
                    if (olMessages != null && olMessages.Count > 0)
                        moBaton.Messages.AddRange(olMessages);

                    return iRetVal;
                }

                CSecurity oCSecurity = new CSecurity(ref moBaton);

                //CHECK WORKFLOW MASTER MANAGE SECURITY
                if (oCSecurity.CheckSecurity(CEnumerator.Objects.MASTERS_WORKFLOW, -1, CEnumerator.Workflow.Security.UPDATE, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allow)
                {
                    return iRetVal;
                }

                #region Check for null inputs
                // Ids below 2 are rejected together with nulls, so WF_ID 0 or 1 is reported as an
                // invalid input parameter. Because of this check the cast in ReleaseWFDesignMaster
                // always has a value.
                if (oWorkFlowDesignMaster == null || oWorkFlowDesignMaster.wfMasterInfo == null || oWorkFlowDesignMaster.wfMasterInfo.WF_ID == null || (oWorkFlowDesignMaster.wfMasterInfo.WF_ID < 2))
                {
                    blnValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS_WORKFLOWDESIGNLAYOUT, (int)CEnumerator.MessageCode.MSG_INVALID_INPUT_PARAMETER, null, 1));
                    return iRetVal;
                }
                #endregion

                sbSQL = new List<string>();
                sbSQL.Add(((int)oWorkFlowDesignMaster.wfMasterInfo.WF_ID).ToString());
                // The stored row is read through the module's get-by-id statement, with the id as
                // its only argument. Its STATUS column decides whether a release is allowed.
                odsWFDesignMaster = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS_WORKFLOWDESIGNLAYOUT, (int)CEnumerator.MessageCode.MSG_GET_BY_ID, sbSQL), false);
                // Check if the given workflow is exits
                if (odsWFDesignMaster == null || odsWFDesignMaster.Tables.Count == 0 || odsWFDesignMaster.Tables[0].Rows.Count == 0)
                {
                    blnValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS_WORKFLOWDESIGNLAYOUT, (int)CEnumerator.MessageCode.MSG_NOT_FOUND_IN_DB, null, 1));
                    return iRetVal;
                }

                // Check the current status
                if (Convert.ToInt32(odsWFDesignMaster.Tables[0].Rows[0]["STATUS"].ToString()) == 2)
                {
                    blnValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS_WORKFLOWDESIGNLAYOUT, (int)CEnumerator.MessageCode.MSG_RELEASED_VERSION, null, 1));
                    return iRetVal;
                }

                // The general design validation runs last, only after the id, existence and status
                // checks pass. A failure here only clears blnValid and adds no message in this
                // method.
                if (this.ValidateWFDesignMaster(oWorkFlowDesignMaster) != CEnumerator.ReturnCode.Success)
                {
                    blnValid = false;
                }

                // blnValid can be false here only through the general validation, because every
                // earlier failure has already returned.
                if (blnValid == true)
                {
                    iRetVal = CEnumerator.ReturnCode.Success;
                }

            }
            catch (Exception eX)
            {
                // Any exception leaves the result at Failure and adds the exception text as a
                // message.
                sMessage = new List<string>();
                sMessage.Add(eX.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS_WORKFLOWDESIGNLAYOUT, (int)CEnumerator.MessageCode.MSG_EXCEPTION, sMessage, 1));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                sMessage = null;
                sbSQL = null;
                odsWFDesignMaster = null;
                oTools = null;
            }

            return iRetVal;
        }





        /// <summary>
        /// This method Obsoletes the Given Workflow Design Master,
        /// And logs appropriately into the database
        /// </summary>
        /// <param name="oWorkFlowDesignMaster"></param> 
        ///<returns>Success if the operation is successful, else Failure</returns>
        public CEnumerator.ReturnCode ObsoleteWFDesignMaster(Wrench_DataContract.Master.WorkFlowDesignMaster oWorkFlowDesignMaster)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.Failure;
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CTools oTools = new CTools(ref moBaton);

            DataSet odsWFDesignMaster = null;

            List<string> sMessage = null;
            List<string> sbSQL = null;
            List<string> sbSuccessSQL = null;

            int iWF_ID = -1;
            string sWorkflowDesignTitle = string.Empty;
            string sLogText = string.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                #region VALIDATION

                //Check for null - input object
                if (oWorkFlowDesignMaster == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS_WORKFLOWDESIGNLAYOUT, (int)CEnumerator.MessageCode.MSG_INVALID_INPUT_PARAMETER, null, 1));
                    return iRetVal;
                }


                //CHECK FOR OBSOLETE VALIDATION
                if (this.ValidateObsoleteWFDesignMaster(oWorkFlowDesignMaster) == CEnumerator.ReturnCode.Failure)
                {
                    return iRetVal;
                }

                //Check for null - primary key/identity
                iWF_ID = (int)oWorkFlowDesignMaster.wfMasterInfo.WF_ID;

                #endregion
                sbSuccessSQL = new List<string>();
                sbSQL = new List<string>();
                // A new DataSet gathers the columns for the SET clause, as in
                // ReleaseWFDesignMaster.
                odsWFDesignMaster = new DataSet();
                // Obsoleting writes STATUS 2, the value that ValidateReleaseWFDesignMaster refuses
                // to release again. The editor, edit time and lock columns are written the same
                // way as in ReleaseWFDesignMaster.
                CSQLManager.MakeParm(ref odsWFDesignMaster, "STATUS", CEnumerator.DBManager.DataTypes.NUMBER, (2).ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref odsWFDesignMaster, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref odsWFDesignMaster, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETIME,
                            oTools.GetDate(CEnumerator.TimeAccuracy.SECOND, false), CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref odsWFDesignMaster, "LOCKED_BY", CEnumerator.DBManager.DataTypes.STRING,
                            null, CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref odsWFDesignMaster, "LOCKED_ON", CEnumerator.DBManager.DataTypes.DATETIME,
                            null, CEnumerator.DBManager.DBOperators.EQUALS);
                sbSQL = new List<string>();
                // The clause comes first and the id second, matching the order used by the other
                // two updates.
                sbSQL.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, odsWFDesignMaster));
                sbSQL.Add(iWF_ID.ToString());
                sbSuccessSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS_WORKFLOWDESIGNLAYOUT, (int)CEnumerator.MessageCode.MSG_UPDATE, sbSQL));

                if (sbSuccessSQL.Count > 0)
                {
                    iRetVal = oDBManager.ExecuteSQL(sbSuccessSQL);
                }

                if (iRetVal == CEnumerator.ReturnCode.Success)
                {
                    oWorkFlowDesignMaster.wfMasterInfo.WF_ID = iWF_ID;
                    #region 1. Operation Log
                    // This is logged under the same MODIFY operation and MSG_DESIGN_RELEASE code
                    // as a release, so only the text tells an obsoleting apart from a release.
                    LogOperation(CEnumerator.Masters.Operations.MODIFY, (int)CEnumerator.MessageCode.MSG_DESIGN_RELEASE, iWF_ID,
                        "Workflow Design " + oWorkFlowDesignMaster.wfMasterInfo.WF_NAME + " has been Obsoleted.");
                    #endregion

                    //Success;
                    iRetVal = CEnumerator.ReturnCode.Success;
                }

            }
            catch (Exception eX)
            {
                // The exception text is reported as a message. A failure before ExecuteSQL
                // succeeds returns Failure, while an exception thrown after a successful update
                // returns Success.
                sMessage = new List<string>();
                sMessage.Add(eX.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS_WORKFLOWDESIGNLAYOUT, (int)CEnumerator.MessageCode.MSG_EXCEPTION, sMessage, 1));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                odsWFDesignMaster = null;
                sMessage = null;
                sbSuccessSQL = null;
                oTools = null;

            }
            return iRetVal;
        }

    }
}
