/*
 * Saves one workflow mail mapping and its property rows by building a list of SQL statements and
 * running them in one ExecuteSQL call. Values from row 0 of INPUT_MAIN are validated and parsed,
 * then used to look up an existing mapping id, and a new id is allocated only when none is found.
 * Two statements come from numbered templates for the main row, followed by one statement per
 * INPUT_PROPERTIES row, all sharing the same mapping id. On success the id is written back into
 * the caller's INPUT_MAIN row. Errors are reported through the baton's message list, and the
 * method returns Failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using sErrors = Wrench_Shared.CErrorCodes.WF_MailMapping;

namespace PelvaNix
{
    public partial class CUtility
    {
        /// <summary>
        /// The caller's DataSet must hold INPUT_MAIN with at least one row and an INPUT_PROPERTIES
        /// table, and it is changed in place: a WF_MAIL_MAPPING_ID column is added if absent and
        /// filled on success.
        /// </summary>
        public CEnumerator.ReturnCode AddMailMappingDetails(DataSet oDsInput)
        {
            // Diagnosis is started inside the try and ended in the finally block, so the Start/End
            // pair is kept on every return path, including the early ones.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode return_Code = CEnumerator.ReturnCode.Failure;

            CTools oTools = new CTools(ref moBaton);
            CDBManager oDbManager = null;
            DataSet oDs = null;
            List<string> oList = null;
            List<string> laParms = null;
            List<string> laSQLs = null;

            string lsSQL = string.Empty;
            string lsSQLwithParams = string.Empty;
            string lsFTSString = string.Empty;
            string lsCurrentDateTime = string.Empty;

            // These -1 defaults do not survive parsing: int.TryParse always assigns its out value,
            // so each one becomes either the parsed number or 0.
            int lWFTeamID = -1;
            int objectTypeId = -1;
            int sourceWFStageId = -1;
            int destWFStageId = -1;
            int response = -1;
            int contenttypeid = 0;
            int mailtype = -1;
            int mappingId = -1;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // On a validation failure this method adds no message of its own and returns
                // before any database work.
                if (ValidateMailMapping(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return CEnumerator.ReturnCode.Failure;
                }
                // A DBNull cell turns into an empty string through ToString, and an empty or
                // non-numeric string parses to 0. For example, "abc" yields 0, not -1.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["WF_TEAM_ID"].ToString(), out lWFTeamID);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"].ToString(), out objectTypeId);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SOURCE_STAGE_ID"].ToString(), out sourceWFStageId);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DESTINATION_STAGE_ID"].ToString(), out destWFStageId);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RESPONSE"].ToString(), out response);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CONTENT_TYPE"].ToString(), out contenttypeid);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["WF_MAIL_TYPE"].ToString(), out mailtype);

                oDbManager = new CDBManager(ref moBaton);
                // The lookup filter has six equality conditions and leaves out CONTENT_TYPE, so
                // two saves that differ only in content type resolve to the same mapping id.
                oDs = new DataSet();
                CSQLManager.MakeParm(ref oDs, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.Integer, lWFTeamID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDs, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Integer, objectTypeId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDs, "SOURCE_STAGE_ID", CEnumerator.DBManager.DataTypes.Integer, sourceWFStageId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDs, "DESTINATION_STAGE_ID", CEnumerator.DBManager.DataTypes.Integer, destWFStageId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDs, "RESPONSE", CEnumerator.DBManager.DataTypes.Integer, response.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDs, "WF_MAIL_TYPE", CEnumerator.DBManager.DataTypes.Integer, mailtype.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                oDbManager.GetFieldValue("WF_TEAM_MAIL_MAPPING_DTLS", "WF_MAIL_MAPPING_ID", ref mappingId, oDs);
                // mappingId starts at -1 and is only replaced when the lookup finds a row, so any
                // value of zero or less means no match and a new id is allocated.
                if (mappingId <= 0)
                {
                    mappingId = GetNextId(CEnumerator.Utilities.Identifiers.WF_TEAM_MAIL_MAPPING_DTLS, 1);
                }

                laParms = new List<string>();
                laParms.Add(lWFTeamID.ToString());
                laParms.Add(objectTypeId.ToString());
                laParms.Add(sourceWFStageId.ToString());
                laParms.Add(destWFStageId.ToString());
                laParms.Add(response.ToString());
                laParms.Add(contenttypeid.ToString());
                laParms.Add(mailtype.ToString());
                laSQLs = new List<string>();
                // Template 2007 gets seven values, including content type, and is built here. It
                // is appended to laSQLs only after the template 3001 statement, so it runs second.
                lsSQLwithParams = CSQLManager.GetSQL(sErrors.Module, 2007, laParms);

                // The list is rebuilt because template 3001 takes a different shape. These five
                // key values lead, and the generated statement, the set text and the mail type are
                // appended later.
                laParms = new List<string>();
                laParms.Add(lWFTeamID.ToString());
                laParms.Add(objectTypeId.ToString());
                laParms.Add(sourceWFStageId.ToString());
                laParms.Add(destWFStageId.ToString());
                laParms.Add(response.ToString());
                oDs = new DataSet();
                lsCurrentDateTime = oTools.GetDate(CEnumerator.TimeAccuracy.MilliSeconds, false);
                // Each text column follows the same three-way rule: DBNull leaves the column out
                // entirely, an empty string writes an explicit null, and anything else is written
                // as text. For example, SUBJECT = "" becomes null, while a DBNull SUBJECT is not
                // touched.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBJECT"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBJECT"].ToString().Length == 0)
                {
                    CSQLManager.MakeParm(ref oDs, "SUBJECT", CEnumerator.DBManager.DataTypes.Text, null, CEnumerator.DBManager.DBOperators.EqualTo);
                }
                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBJECT"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "SUBJECT", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBJECT"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString().Length == 0)
                {
                    CSQLManager.MakeParm(ref oDs, "MESSAGE", CEnumerator.DBManager.DataTypes.Text, null, CEnumerator.DBManager.DBOperators.EqualTo);
                }
                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "MESSAGE", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBJECT_BULK"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBJECT_BULK"].ToString().Length == 0)
                {
                    CSQLManager.MakeParm(ref oDs, "SUBJECT_BULK", CEnumerator.DBManager.DataTypes.Text, null, CEnumerator.DBManager.DBOperators.EqualTo);
                }
                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBJECT_BULK"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "SUBJECT_BULK", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBJECT_BULK"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["MESSAGE_BULK"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["MESSAGE_BULK"].ToString().Length == 0)
                {
                    CSQLManager.MakeParm(ref oDs, "MESSAGE_BULK", CEnumerator.DBManager.DataTypes.Text, null, CEnumerator.DBManager.DBOperators.EqualTo);
                }
                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["MESSAGE_BULK"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "MESSAGE_BULK", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["INPUT_MAIN"].Rows[0]["MESSAGE_BULK"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                }
                // This uses the raw input text rather than the parsed mailtype, so a DBNull value
                // skips the column here even though mailtype was set to 0.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["WF_MAIL_TYPE"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDs, "WF_MAIL_TYPE", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["WF_MAIL_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                }
                CSQLManager.MakeParm(ref oDs, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Text, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDs, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, lsCurrentDateTime, CEnumerator.DBManager.DBOperators.EqualTo);
                // The set statement is taken before the key columns are added below. It therefore
                // covers only the text fields, mail type and edit stamp, and never the key
                // columns.
                lsFTSString = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);

                // The key columns are added after the set statement is built, so the full
                // statement generated next sees both the value columns and the keys.
                CSQLManager.MakeParm(ref oDs, "WF_MAIL_MAPPING_ID", CEnumerator.DBManager.DataTypes.Integer, mappingId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDs, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.Integer, lWFTeamID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDs, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Integer, objectTypeId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDs, "SOURCE_STAGE_ID", CEnumerator.DBManager.DataTypes.Integer, sourceWFStageId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDs, "DESTINATION_STAGE_ID", CEnumerator.DBManager.DataTypes.Integer, destWFStageId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDs, "RESPONSE", CEnumerator.DBManager.DataTypes.Integer, response.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                lsSQL = CSQLManager.GetSQL("WF_TEAM_MAIL_MAPPING_DTLS", oDs);
                // Every single quote in the generated statement is replaced by the placeholder
                // token before the statement is passed as a parameter into template 3001.
                lsSQL = lsSQL.Replace("'", "*_NCS_SINGLE_QUOTES_*");
                laParms.Add(lsSQL);
                laParms.Add(lsFTSString);
                laParms.Add(mailtype.ToString());
                // Statement order in laSQLs is fixed here: the 3001 statement first, then the 2007
                // statement, then one statement per property row.
                laSQLs.Add(CSQLManager.GetSQL(sErrors.Module, 3001, laParms));
                laSQLs.Add(lsSQLwithParams);

                // Each property row gets its own parameter set carrying the shared mappingId, that
                // row's FIELD_ID and SL_NO as text, and the main row's content type. For example,
                // three property rows give five statements in total.
                if (oDsInput.Tables["INPUT_PROPERTIES"].Rows.Count > 0)
                {
                    for (int n = 0; n < oDsInput.Tables["INPUT_PROPERTIES"].Rows.Count; n++)
                    {
                      oDs = new DataSet();
                      CSQLManager.MakeParm(ref oDs, "WF_MAIL_MAPPING_ID", CEnumerator.DBManager.DataTypes.Integer, mappingId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                      CSQLManager.MakeParm(ref oDs, "FIELD_ID", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_PROPERTIES"].Rows[n]["FIELD_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                      CSQLManager.MakeParm(ref oDs, "SL_NO", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_PROPERTIES"].Rows[n]["SL_NO"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                      CSQLManager.MakeParm(ref oDs, "CONTENT_TYPE", CEnumerator.DBManager.DataTypes.Integer, contenttypeid.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                      laSQLs.Add(CSQLManager.GetSQL("WF_TEAM_MAIL_MAPPING_PROPERTY_DTLS", oDs));


                    }
                }
                // If execution fails, message 26 is recorded and the method returns before the
                // write-back, so the caller's row does not receive the mapping id.
                if (oDbManager.ExecuteSQL(laSQLs) != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(sErrors.Module, 26, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                    return_Code = CEnumerator.ReturnCode.Failure;
                    return return_Code;
                }
                // The column is created as an int only when missing, so a caller that already
                // supplied it keeps its own column definition.
                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("WF_MAIL_MAPPING_ID"))
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("WF_MAIL_MAPPING_ID", typeof(int));
                }

                // The id written back is the one used in every generated statement, whether it was
                // found by the lookup or newly allocated.
                oDsInput.Tables["INPUT_MAIN"].Rows[0]["WF_MAIL_MAPPING_ID"] = mappingId;
                return_Code = CEnumerator.ReturnCode.Success;
            }
            catch (Exception Ex)
            {
                // The exception text is passed as the single argument to message 1, so the caller
                // sees it in the baton's message list rather than as a thrown exception.
                oList = new List<string>();
                oList.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(sErrors.Module, 1, oList, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                return_Code = CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                // This block runs on the validation return, the execution-failure return and the
                // normal path alike, ending the diagnosis once and releasing the local references.
                if (oDiag != null)
                {
                    oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                    oDiag = null;
                }
                oTools = null;
                oDbManager = null;
                oDs = null;
                oList = null;
                laParms = null;
                laSQLs = null;
            }
            return return_Code;
        }

    }
}
