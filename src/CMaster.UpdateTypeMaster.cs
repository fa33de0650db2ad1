/*
 * Updates one type master record and, when asked to, its mail template rows, all in a single batch
 * of SQL statements. The input is first checked for null and then validated. The current TYPE_CODE
 * is read for the log text. A SET clause is built from the header, with optional fields added only
 * when they are non-null, and an update keyed by TYPE_ID is generated. Statements for the mail
 * templates are appended after it. The whole list goes to oDBManager.ExecuteSQL in one call, and
 * the change is logged only on success. Problems are reported by adding messages to
 * moBaton.Messages rather than by throwing, and diagnostics bracket every exit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_DataContract.Master;
using Wrench_DataContract.Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    /// <summary>
    /// Provides services related to Master Object
    /// </summary>
    public partial class CMaster
    {
        /// <summary>
        /// Returns Success only when the batched SQL reports Success; the null check, a failed
        /// validation and a caught exception all end without a successful execution.
        /// </summary>
        public CEnumerator.ReturnCode UpdateTypeMaster(TypeMasters oTypeMasters)
        {
            Wrench_Utilities.CDiagnostics oDiagnostics = new(ref moBaton);
            // Starts as Failure so that every return taken before ExecuteSQL reports failure
            // without any extra assignment.
            CEnumerator.ReturnCode returnCode = CEnumerator.ReturnCode.Failure;
            CDBManager oDBManager = new(ref moBaton);
            CTools oTools = new(ref moBaton);

            List<string> Params = null;
            List<string> lstActions = null;
            // Collects every statement so that the header update and the template changes are
            // submitted together in one ExecuteSQL call.
            List<string> sqlStatements = new();
            DataSet Parms = null;

            int intTypeID = -1;

            string strDocNumber = string.Empty;

            try
            {
                // Paired with the MethodEnd call in finally, which also runs on the early returns
                // below.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);

                // A null argument adds an ERR_PARAMETER_NULL message and returns Failure before
                // any database access.
                if (oTypeMasters is null)
                {
                    CMessages categoryMsg = moBaton.Messages;
                    CMessage msgCategory = CMsgManager.GetMessage(
                        CEnumerator.Modules.Masters,
                        (int)CEnumerator.Masters.RuleCode.ERR_PARAMETER_NULL,
                        null,
                        (int)CEnumerator.SystemSettingsValue.SYSTEM_ERR_CATEGORY_ID
                    );
                    categoryMsg.Add(msgCategory);
                    return returnCode;
                }

                // A validation failure returns before any statement is built or the database is
                // read.
                if (ValidateUpdateTypeMaster(oTypeMasters) == CEnumerator.ReturnCode.Failure)
                {
                    return returnCode;
                }

                // Value throws if TYPE_ID is null; the catch block turns that into an E_EXCEPTION
                // message.
                intTypeID = oTypeMasters.TypeMasterHeader.TYPE_ID.Value;

                Parms = new();
                CSQLManager.MakeParm(ref Parms, "TYPE_ID", CEnumerator.DBManager.DataTypes.Number, intTypeID.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                // Reads TYPE_CODE for this TYPE_ID before the update; it is used only in the log
                // text, and it stays empty if no row matches.
                oDBManager.GetFieldValue("TYPE_MSTR", "TYPE_CODE", ref strDocNumber, Parms);

                // Parms is replaced so that the TYPE_ID lookup condition does not end up in the
                // SET clause. TYPE_DESC is always written.
                Parms = new();
                CSQLManager.MakeParm(ref Parms, "TYPE_DESC", CEnumerator.DBManager.DataTypes.String, oTypeMasters.TypeMasterHeader.TYPE_DESC.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                // Each optional column is added only when its header value is not null, so null
                // fields keep their stored values. For example, a header with only AGING_DAYS set
                // to 30 yields a SET of TYPE_DESC, AGING_DAYS, LAST_EDITED_BY and LAST_EDITED_ON.
                if (oTypeMasters.TypeMasterHeader.TEMPLATE_ID is not null)
                {
                    CSQLManager.MakeParm(ref Parms, "TEMPLATE_ID", CEnumerator.DBManager.DataTypes.Number, oTypeMasters.TypeMasterHeader.TEMPLATE_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                if (oTypeMasters.TypeMasterHeader.IS_CLIENT_DOC_NO_MANDATORY is not null)
                {
                    CSQLManager.MakeParm(ref Parms, "IS_CLIENT_DOC_NO_MANDATORY", CEnumerator.DBManager.DataTypes.Number, oTypeMasters.TypeMasterHeader.IS_CLIENT_DOC_NO_MANDATORY.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                if (oTypeMasters.TypeMasterHeader.IS_CONVERT_RPT_TO_PDF is not null)
                {
                    CSQLManager.MakeParm(ref Parms, "IS_CONVERT_RPT_TO_PDF", CEnumerator.DBManager.DataTypes.Number, oTypeMasters.TypeMasterHeader.IS_CONVERT_RPT_TO_PDF.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                if (oTypeMasters.TypeMasterHeader.REF_DOC_DET_IN_COVERSHEET is not null)
                {
                    CSQLManager.MakeParm(ref Parms, "REF_DOC_DET_IN_COVERSHEET", CEnumerator.DBManager.DataTypes.Number, oTypeMasters.TypeMasterHeader.REF_DOC_DET_IN_COVERSHEET.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                if (oTypeMasters.TypeMasterHeader.IS_LCS_MANDATORY is not null)
                {
                    CSQLManager.MakeParm(ref Parms, "IS_LCS_MANDATORY", CEnumerator.DBManager.DataTypes.Number, oTypeMasters.TypeMasterHeader.IS_LCS_MANDATORY.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                if (oTypeMasters.TypeMasterHeader.DIST_LIST_ID is not null)
                {
                    // DIST_LIST_ID and AGING_DAYS are passed as String, while the other optional
                    // fields use Number.
                    CSQLManager.MakeParm(ref Parms, "DIST_LIST_ID", CEnumerator.DBManager.DataTypes.String, oTypeMasters.TypeMasterHeader.DIST_LIST_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                if (oTypeMasters.TypeMasterHeader.AGING_DAYS is not null)
                {
                    CSQLManager.MakeParm(ref Parms, "AGING_DAYS", CEnumerator.DBManager.DataTypes.String, oTypeMasters.TypeMasterHeader.AGING_DAYS.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                if (oTypeMasters.TypeMasterHeader.CATEGORY is not null)
                {
                    CSQLManager.MakeParm(ref Parms, "CATEGORY", CEnumerator.DBManager.DataTypes.Number, oTypeMasters.TypeMasterHeader.CATEGORY.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                if (oTypeMasters.TypeMasterHeader.SEND_MAILS_IN_BCC is not null)
                {
                    CSQLManager.MakeParm(ref Parms, "SEND_MAILS_IN_BCC", CEnumerator.DBManager.DataTypes.Number, oTypeMasters.TypeMasterHeader.SEND_MAILS_IN_BCC.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                if (oTypeMasters.TypeMasterHeader.ALLOW_MULT_TRANS_FOR_SAME_DOC_REV is not null)
                {
                    CSQLManager.MakeParm(ref Parms, "ALLOW_MULT_TRANS_FOR_SAME_DOC_REV", CEnumerator.DBManager.DataTypes.Number, oTypeMasters.TypeMasterHeader.ALLOW_MULT_TRANS_FOR_SAME_DOC_REV.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                if (oTypeMasters.TypeMasterHeader.OVRRIDE_DISTRIBUTION_LIST is not null)
                {
                    CSQLManager.MakeParm(ref Parms, "OVRRIDE_DISTRIBUTION_LIST", CEnumerator.DBManager.DataTypes.Number, oTypeMasters.TypeMasterHeader.OVRRIDE_DISTRIBUTION_LIST.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                if (oTypeMasters.TypeMasterHeader.AUTOMATIC_LIVE_COMMENTS is not null)
                {
                    CSQLManager.MakeParm(ref Parms, "AUTOMATIC_LIVE_COMMENTS", CEnumerator.DBManager.DataTypes.Number, oTypeMasters.TypeMasterHeader.AUTOMATIC_LIVE_COMMENTS.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                if (oTypeMasters.TypeMasterHeader.ENABLE_OTP_AUTH_IN_TRANSMITTAL_DIST_LINK is not null)
                {
                    CSQLManager.MakeParm(ref Parms, "ENABLE_OTP_AUTH_IN_TRANSMITTAL_DIST_LINK", CEnumerator.DBManager.DataTypes.Number, oTypeMasters.TypeMasterHeader.ENABLE_OTP_AUTH_IN_TRANSMITTAL_DIST_LINK.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                // The audit columns are set on every update, from the login name and the current
                // time truncated to the second.
                CSQLManager.MakeParm(ref Parms, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref Parms, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.Second), CEnumerator.DBManager.DBOperators.Equal);

                // Positional arguments for the SchemeMasters_UpdateTypeMasters entry: first the
                // SET clause built from Parms and rendered with the client's time zone, then the
                // type id.
                lstActions = new() {
                    CSQLManager.GetSetStatement(moBaton.clientTimeZone, Parms),
                    intTypeID.ToString()
                };

                // The header update is added first, so it precedes any template statements in the
                // batch.
                sqlStatements.Add(CSQLManager
                        .GetSQL(CEnumerator.Modules.Masters, (int)CEnumerator.SQLDictionary.SchemeMasters_UpdateTypeMasters, lstActions));

                if (oTypeMasters.TypeMasterMailTemplates is not null)
                {
                    // Templates are only looked at when at least one of them is marked NEW or
                    // NEW_TASK.
                    if (oTypeMasters.TypeMasterMailTemplates
                        .Where(x => x.OPERATION_ID == (int)CEnumerator.TypeMailOperations.NEW
                            || x.OPERATION_ID == (int)CEnumerator.TypeMailOperations.NEW_TASK).Count() > 0)
                    {
                        // Templates whose OPERATION_ID is neither NEW nor NEW_TASK produce no
                        // statement.
                        for (int i = 0; i < oTypeMasters.TypeMasterMailTemplates.Count; i++)
                        {
                            if (oTypeMasters.TypeMasterMailTemplates[i].OPERATION_ID == (int)CEnumerator.TypeMailOperations.NEW)
                            {
                                // Each NEW template gets its own parameter set, and a statement is
                                // generated from the TYPE_MAIL_TEMP_DTLS table name and those
                                // parameters.
                                Parms = new();
                                CSQLManager.MakeParm(ref Parms, "TYPE_ID", CEnumerator.DBManager.DataTypes.Number, intTypeID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                // The OPERATION_ID column is filled from TYPE_OPERATION_ID; the
                                // template's OPERATION_ID field only selects this branch.
                                CSQLManager.MakeParm(ref Parms, "OPERATION_ID", CEnumerator.DBManager.DataTypes.Number, oTypeMasters.TypeMasterMailTemplates[i].TYPE_OPERATION_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                CSQLManager.MakeParm(ref Parms, "MAIL_TMPL_ID", CEnumerator.DBManager.DataTypes.Number, oTypeMasters.TypeMasterMailTemplates[i].MAIL_TEMPLATE_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                sqlStatements.Add(CSQLManager.GetSQL("TYPE_MAIL_TEMP_DTLS", Parms));
                            }
                            else if (oTypeMasters.TypeMasterMailTemplates[i].OPERATION_ID == (int)CEnumerator.TypeMailOperations.NEW_TASK)
                            {
                                // For NEW_TASK, the arguments are the type id and the template's
                                // OPERATION_ID; MAIL_TEMPLATE_ID is not passed to
                                // TypeMaster_EditNewTaskMasterMailTemplate.
                                lstActions = new();
                                lstActions.Add(intTypeID.ToString());
                                lstActions.Add(oTypeMasters.TypeMasterMailTemplates[i].OPERATION_ID.ToString());
                                sqlStatements.Add(CSQLManager
                                        .GetSQL(CEnumerator.Modules.Masters, (int)CEnumerator.SQLDictionary.TypeMaster_EditNewTaskMasterMailTemplate, lstActions));
                            }
                            
                        }
                    }
                }

                if (sqlStatements.Count > 0)
                {
                    // The whole list runs in one call, and its result becomes the method's result.
                    returnCode = oDBManager.ExecuteSQL(sqlStatements);
                }

                if (returnCode == CEnumerator.ReturnCode.Success)
                {
                    // Records an Edit operation on the TypeMaster module for this id. The log text
                    // includes the TYPE_CODE read before the update.
                    LogOperation(CEnumerator.Masters.Operations.Edit, (int)CEnumerator.Masters.Modules.TypeMaster, intTypeID,
                        "Type Master " + strDocNumber + "has been updated");
                    returnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // The exception message becomes the parameter of the E_EXCEPTION message. The
                // exception is not rethrown, and returnCode keeps its last value, so an exception
                // from LogOperation after a successful ExecuteSQL still returns Success.
                Params = new() { ex.Message };
                CMessages oCategoryMsg = moBaton.Messages;
                CMessage oMsgCategory = CMsgManager.GetMessage(CEnumerator.Modules.Masters,
                    (int)CEnumerator.CommonAppsMessageControls.E_EXCEPTION, Params, (int)CEnumerator.SystemSettingsValue.SYSTEM_ERR_CATEGORY_ID);
                oCategoryMsg.Add(oMsgCategory);
            }
            finally
            {
                // Runs on every exit, including the early returns, so the MethodEnd diagnosis
                // always follows the MethodStart one.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                oDiagnostics = null;

                oDBManager = null;
                Parms = null;
                Params = null;
                sqlStatements = null;
                lstActions = null;
                oTools = null;
            }

            return returnCode;
        }
    }
}
