/*
 * Reads user rows and creates or checks unguided workflow stages inside the partial CMaster class,
 * reporting problems through moBaton.Messages rather than by throwing. Each public method returns
 * a ReturnCode, wraps its work in Enter/Exit diagnostics, and turns any exception into a formatted
 * message plus Failure. Creation runs its own validation first. It then reads a STAGE_ID and a
 * LINK_ID from two SQL templates and sends four statements in one ExecuteSQL call: the stage, its
 * team copy, a link and its team link. The update validator is separate and only checks the name
 * against other stages; it writes nothing.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_DataContract.Master;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
   public partial class CMaster
    {
        #region CODE TO GET USER DETAILS
        /// <summary>
        /// Fills oDsUserDetails with the rows returned by MASTERS SQL template 7. It returns
        /// Success only when the first table has at least one row, so callers must check the return
        /// code before reading the DataSet.
        /// </summary>
        public CEnumerator.ReturnCode GetUserDetails(ref DataSet oDsUserDetails,string sFilterCriteria)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            List<string> oMsgFormat = null;
            // Cleared first so that a failure before GetData leaves the caller with null. On an
            // empty result it may instead hold the empty DataSet that GetData returned.
            oDsUserDetails = null;
            List<string> oParamCollection = null;
            string sSQL = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                // An empty filter is passed through unchanged. A non-empty one gets a leading AND,
                // so "USER_ID = 5" becomes " AND USER_ID = 5" and the template receives a
                // ready-made extra condition. A null filter throws here and ends in the catch
                // block with Failure.
                if (sFilterCriteria.Length > 0)
                {
                    sFilterCriteria = " AND " + sFilterCriteria;
                }

                oParamCollection = new List<string>();
                // The filter text is the template's only parameter.
                oParamCollection.Add(sFilterCriteria.ToString());

                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, 7, oParamCollection);

                oDsUserDetails = new DataSet();
                oDsUserDetails = oDBManager.GetData(sSQL);
                // Null, no tables and zero rows are all treated the same: message 237 is queued
                // and Failure is returned. The finally block still logs the Exit diagnosis after
                // this early return.
                if (oDsUserDetails == null || oDsUserDetails.Tables.Count == 0 || oDsUserDetails.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 237));
                    return CEnumerator.ReturnCode.Failure;
                }
                else
                {
                    eReturnCode = CEnumerator.ReturnCode.Success;
                }

            }
            catch (Exception oException)
            {
                // Exceptions are not rethrown. The exception text is formatted into MASTERS
                // message 1 and eReturnCode stays Failure.
                oMsgFormat = new List<string>();
                oMsgFormat.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 1, oMsgFormat), "");
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oMsgFormat = null;
                oDiag = null;
                oDBManager = null;
            }
            return eReturnCode;
        }
        #endregion

        #region METHODS TO CREATE UNGUIDED WORKFLOW STAGE

        /// <summary>
        /// Checks that no WF_TEAM_STAGE_DET row for team 1 already uses the stage's name. It
        /// returns Failure with message 2 for a null stage and message 95 for a taken name. Only
        /// Success lets CreateUnGuidedWorkflowStage go on to build its inserts.
        /// </summary>
        public CEnumerator.ReturnCode ValidateCreateUnGuidedWorkflowStage(UnGuidedWorkflowStage oUnGuidedWorkflowStage)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            CDBManager oDBManager = null;
            DataSet oDsData = null;
            List<string> oMsgFormat = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                oDBManager = new CDBManager(ref moBaton);
                if (oUnGuidedWorkflowStage == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 2));
                    return eReturnCode;
                }

                oDsData = new DataSet();
                // The team id is fixed at 1, matching the WF_TEAM_ID written by the inserts in
                // CreateUnGuidedWorkflowStage, so the name is compared only with that team's
                // stages.
                CSQLManager.MakeParm(ref oDsData, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.INT, "1", CEnumerator.DBManager.DBOperators.EqualTo);
                // A null STAGE_NAME throws on ToString and is reported through the catch block as
                // a general error rather than as message 95.
                CSQLManager.MakeParm(ref oDsData, "STAGE_NAME", CEnumerator.DBManager.DataTypes.NVARCHAR, oUnGuidedWorkflowStage.STAGE_NAME.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                // A single matching row is enough to count as a duplicate.
                if (oDBManager.GetRowCount("WF_TEAM_STAGE_DET", "STAGE_NAME", oDsData) > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 95));
                    return eReturnCode;
                }

                eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oException)
            {
                // Unlike GetUserDetails, errors here use the COMMON module's message 1.
                oMsgFormat = new List<string>();
                oMsgFormat.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 1, oMsgFormat), "");
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oMsgFormat = null;
                oDsData = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Creates an unguided stage for workflow 1 and team 1. On Success it writes the stage id
        /// back into oUnGuidedWorkflowStage.STAGE_ID. The object must not be null and its name must
        /// pass ValidateCreateUnGuidedWorkflowStage. Any failure leaves its message in
        /// moBaton.Messages and returns Failure.
        /// </summary>
        public CEnumerator.ReturnCode CreateUnGuidedWorkflowStage(UnGuidedWorkflowStage oUnGuidedWorkflowStage)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            CDBManager oDBManager = null;
            CTools oTool = null;
            DataSet oDsData = null;
            List<string> oMsgFormat = null;
            List<string> oSQLCollection = null;
            DataSet oDsResults = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                oDBManager = new CDBManager(ref moBaton);
                oTool = new CTools(ref moBaton);
                // Null is rejected here with message 2 before the validator is called, so the
                // validator's own null check is not reached on this path.
                if (oUnGuidedWorkflowStage == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 2));
                    return eReturnCode;
                }

                // The validator has already queued its message, so nothing more is added before
                // returning.
                if (ValidateCreateUnGuidedWorkflowStage(oUnGuidedWorkflowStage) == CEnumerator.ReturnCode.Failure)
                {
                    return eReturnCode;
                }

                // Both templates run in one GetData call. The code expects table 0 to hold a
                // STAGE_ID row and table 1 a LINK_ID row, in that order. If either table is empty,
                // the Rows[0] lookups below throw and the method ends in the catch block with
                // nothing inserted.
                oDsResults = new DataSet();
                oSQLCollection = new List<string>();
                oSQLCollection.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, 146));
                oSQLCollection.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, 147));
                oDsResults = oDBManager.GetData(oSQLCollection);
                // The list is replaced so that it holds only the statements built below, not the
                // two lookup queries.
                oSQLCollection = new List<string>();
               
                // Each statement gets a fresh parameter DataSet so that fields from one table do
                // not carry into the next.
                oDsData = new DataSet();

                CSQLManager.MakeParm(ref oDsData, "WF_ID", CEnumerator.DBManager.DataTypes.INT, "1", CEnumerator.DBManager.DBOperators.EqualTo);
                // The STAGE_ID read above is used for the stage row, the team stage row and as the
                // source of both links, so all four rows refer to the same stage.
                CSQLManager.MakeParm(ref oDsData, "STAGE_ID", CEnumerator.DBManager.DataTypes.INT, oDsResults.Tables[0].Rows[0]["STAGE_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsData, "STAGE_NAME", CEnumerator.DBManager.DataTypes.NVARCHAR, oUnGuidedWorkflowStage.STAGE_NAME, CEnumerator.DBManager.DBOperators.EqualTo);
                // The remaining fields are fixed values. IS_COND and both approval flags are 0;
                // ACCEPTED, REJECTED and MOREINFO hold OK, REJECTED and MORE INFO; TIME_ALLOT and
                // PERCENT_COMP get "0.00". The two user-access flags and DEF_MAIL_INTIMATE are 1,
                // TRANSMITTAL_NEEDED is 0 and STAGE_TYPE is 4.
                CSQLManager.MakeParm(ref oDsData, "IS_COND", CEnumerator.DBManager.DataTypes.INT, "0", CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsData, "APPROVAL_OF_STAGE", CEnumerator.DBManager.DataTypes.INT, "0", CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsData, "APPROVAL_OF_PARALLEL_STAGES", CEnumerator.DBManager.DataTypes.INT, "0", CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsData, "ACCEPTED", CEnumerator.DBManager.DataTypes.NVARCHAR, "OK", CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsData, "REJECTED", CEnumerator.DBManager.DataTypes.NVARCHAR, "REJECTED", CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsData, "MOREINFO", CEnumerator.DBManager.DataTypes.NVARCHAR, "MORE INFO", CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsData, "TIME_ALLOT", CEnumerator.DBManager.DataTypes.INT, "0.00", CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsData, "PERCENT_COMP", CEnumerator.DBManager.DataTypes.INT, "0.00", CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsData, "USER_ACCESS_COMMENT", CEnumerator.DBManager.DataTypes.INT, "1", CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsData, "TRANSMITTAL_NEEDED", CEnumerator.DBManager.DataTypes.INT, "0", CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsData, "USER_ACCESS_COMMENT_MARKUP", CEnumerator.DBManager.DataTypes.INT, "1", CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsData, "DEF_MAIL_INTIMATE", CEnumerator.DBManager.DataTypes.INT, "1", CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsData, "STAGE_TYPE", CEnumerator.DBManager.DataTypes.INT, "4", CEnumerator.DBManager.DBOperators.EqualTo);               
                CSQLManager.MakeParm(ref oDsData, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.NVARCHAR, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                // GetDate is called separately for each statement, so the four LAST_EDITED_ON
                // values can differ by a few milliseconds.
                CSQLManager.MakeParm(ref oDsData, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oTool.GetDate(CEnumerator.TimeAccuracy.Millisecond),CEnumerator.DBManager.DBOperators.EqualTo);

                // GetSQL builds the statement from the table name and the parameter set. Nothing
                // reaches the database until ExecuteSQL runs below.
                oSQLCollection.Add(CSQLManager.GetSQL("WF_STAGE_DET", oDsData));

                oDsData = new DataSet();

                // The team stage row repeats every value of the WF_STAGE_DET row, keyed by
                // WF_TEAM_ID 1 instead of WF_ID 1.
                CSQLManager.MakeParm(ref oDsData, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.INT, "1", CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsData, "STAGE_ID", CEnumerator.DBManager.DataTypes.INT, oDsResults.Tables[0].Rows[0]["STAGE_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsData, "STAGE_NAME", CEnumerator.DBManager.DataTypes.NVARCHAR, oUnGuidedWorkflowStage.STAGE_NAME, CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsData, "IS_COND", CEnumerator.DBManager.DataTypes.INT, "0", CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsData, "APPROVAL_OF_STAGE", CEnumerator.DBManager.DataTypes.INT, "0", CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsData, "APPROVAL_OF_PARALLEL_STAGES", CEnumerator.DBManager.DataTypes.INT, "0", CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsData, "ACCEPTED", CEnumerator.DBManager.DataTypes.NVARCHAR, "OK", CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsData, "REJECTED", CEnumerator.DBManager.DataTypes.NVARCHAR, "REJECTED", CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsData, "MOREINFO", CEnumerator.DBManager.DataTypes.NVARCHAR, "MORE INFO", CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsData, "TIME_ALLOT", CEnumerator.DBManager.DataTypes.INT, "0.00", CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsData, "PERCENT_COMP", CEnumerator.DBManager.DataTypes.INT, "0.00", CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsData, "USER_ACCESS_COMMENT", CEnumerator.DBManager.DataTypes.INT, "1", CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsData, "TRANSMITTAL_NEEDED", CEnumerator.DBManager.DataTypes.INT, "0", CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsData, "USER_ACCESS_COMMENT_MARKUP", CEnumerator.DBManager.DataTypes.INT, "1", CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsData, "DEF_MAIL_INTIMATE", CEnumerator.DBManager.DataTypes.INT, "1", CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsData, "STAGE_TYPE", CEnumerator.DBManager.DataTypes.INT, "4", CEnumerator.DBManager.DBOperators.EqualTo);               
                CSQLManager.MakeParm(ref oDsData, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.NVARCHAR,moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsData, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETIME,oTool.GetDate(CEnumerator.TimeAccuracy.Millisecond),CEnumerator.DBManager.DBOperators.EqualTo);
                
                oSQLCollection.Add(CSQLManager.GetSQL("WF_TEAM_STAGE_DET", oDsData));

                oDsData = new DataSet();

                CSQLManager.MakeParm(ref oDsData, "WF_ID", CEnumerator.DBManager.DataTypes.INT, "1", CEnumerator.DBManager.DBOperators.EqualTo);
                // The link runs from the stage being created to destination stage 1 with LINK_TYPE
                // 0, using the LINK_ID from the second lookup table.
                CSQLManager.MakeParm(ref oDsData, "LINK_ID", CEnumerator.DBManager.DataTypes.INT, oDsResults.Tables[1].Rows[0]["LINK_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsData, "SOURCE_STAGE_ID", CEnumerator.DBManager.DataTypes.INT, oDsResults.Tables[0].Rows[0]["STAGE_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsData, "DESTINATION_STAGE_ID", CEnumerator.DBManager.DataTypes.INT, "1", CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsData, "LINK_TYPE", CEnumerator.DBManager.DataTypes.INT, "0", CEnumerator.DBManager.DBOperators.EqualTo);     
                CSQLManager.MakeParm(ref oDsData, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.NVARCHAR, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsData, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oTool.GetDate(CEnumerator.TimeAccuracy.Millisecond), CEnumerator.DBManager.DBOperators.EqualTo);

                oSQLCollection.Add(CSQLManager.GetSQL("WF_LINK_DET", oDsData));

                oDsData = new DataSet();

                // The team link mirrors the workflow link, with WF_TEAM_ID 1 in place of WF_ID 1.
                CSQLManager.MakeParm(ref oDsData, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.INT, "1", CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsData, "LINK_ID", CEnumerator.DBManager.DataTypes.INT, oDsResults.Tables[1].Rows[0]["LINK_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsData, "SOURCE_STAGE_ID", CEnumerator.DBManager.DataTypes.INT, oDsResults.Tables[0].Rows[0]["STAGE_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsData, "DESTINATION_STAGE_ID", CEnumerator.DBManager.DataTypes.INT, "1", CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsData, "LINK_TYPE", CEnumerator.DBManager.DataTypes.INT, "0", CEnumerator.DBManager.DBOperators.EqualTo);     
                CSQLManager.MakeParm(ref oDsData, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.NVARCHAR, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsData, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oTool.GetDate(CEnumerator.TimeAccuracy.Millisecond), CEnumerator.DBManager.DBOperators.EqualTo);

                oSQLCollection.Add(CSQLManager.GetSQL("WF_TEAM_LINK_DET", oDsData));

                // All four statements go to ExecuteSQL in one call, in the order stage, team
                // stage, link, team link. If it does not return Success, eReturnCode stays Failure
                // and no message is added here.
                if (oSQLCollection.Count > 0 && oDBManager.ExecuteSQL(oSQLCollection) == CEnumerator.ReturnCode.Success)
                {
                    eReturnCode = CEnumerator.ReturnCode.Success;
                    // The id is set only after ExecuteSQL reports Success, so the caller can use
                    // the created stage's id without another query.
                    oUnGuidedWorkflowStage.STAGE_ID = Convert.ToInt32(oDsResults.Tables[0].Rows[0]["STAGE_ID"]);
                    // The log entry uses operation code 99 and the same STAGE_ID as its record
                    // key.
                    LogOperation(CEnumerator.Masters.Operations.Create, 99, Convert.ToInt32(oDsResults.Tables[0].Rows[0]["STAGE_ID"]), "Un Guided Workflow Stage" + oUnGuidedWorkflowStage.STAGE_NAME + "has been created");
                }
            }
            catch (Exception oException)
            {
                oMsgFormat = new List<string>();
                oMsgFormat.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 1, oMsgFormat), "");
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oTool = null;
                oMsgFormat = null;
                oDsData = null;
                oSQLCollection = null;
                oDsResults = null;
            }
            return eReturnCode;
        }
        #endregion

        #region METHODS TO UPDATE UNGUIDED WORKFLOW STAGE

        /// <summary>
        /// Checks that the stage's name is not used by a different stage of team 1. The STAGE_ID of
        /// a row with that name is read into nStageCount, which holds an id here, not a count.
        /// Renaming stage 12 to a name held by stage 7 gives 7, which differs from 12, so message
        /// 95 and Failure follow. Keeping stage 12's own name gives 12 and passes.
        /// </summary>
        public CEnumerator.ReturnCode ValidateUpdateUnGuidedWorkflowStage(UnGuidedWorkflowStage oUnGuidedWorkflowStage)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            CDBManager oDBManager = null;
            DataSet oDsData = null;
            List<string> oMsgFormat = null;
            // Starting at 0 means a value of 0 after the lookup is taken as no stage having the
            // name.
            int nStageCount = 0;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                oDBManager = new CDBManager(ref moBaton);
                if (oUnGuidedWorkflowStage == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 2));
                    return eReturnCode;
                }

                oDsData = new DataSet();
                CSQLManager.MakeParm(ref oDsData, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.INT, "1", CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsData, "STAGE_NAME", CEnumerator.DBManager.DataTypes.NVARCHAR, oUnGuidedWorkflowStage.STAGE_NAME.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                // Both conditions, team 1 and the exact name, go in the same parameter set, as in
                // the create validator.
                oDBManager.GetFieldValue("WF_TEAM_STAGE_DET", "STAGE_ID", ref nStageCount, oDsData);

                // The stage's own STAGE_ID is converted with Convert.ToInt32 before comparing. A
                // match with its own id means the name is unchanged, and that is allowed.
                if ((nStageCount > 0) && (nStageCount != Convert.ToInt32(oUnGuidedWorkflowStage.STAGE_ID)))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 95));
                    return eReturnCode;
                }

                eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oException)
            {
                oMsgFormat = new List<string>();
                oMsgFormat.Add(oException.Message);
                // As in the create validator, exceptions become COMMON message 1 and the result
                // stays Failure.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 1, oMsgFormat), "");
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oMsgFormat = null;
                oDsData = null;
            }
            return eReturnCode;
        }
        #endregion
    }
}
