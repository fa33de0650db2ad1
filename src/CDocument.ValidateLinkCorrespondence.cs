/*
 * Checks whether a reply correspondence may be linked to a parent correspondence, and checks the
 * table layout of a notification request. ValidateLinkCorrespondence first confirms that
 * INPUT_MAIN exists and has rows, then calls ValidateDataLinkCorrespondence to check its columns.
 * It reads the parent and reply ids from the first row and runs a series of lookups through
 * CDBManager, using SQL templates from CSQLManager. Every failure adds a message to
 * moBaton.Messages. Some failures return at once, while others only clear bValidate, so several
 * problems can be reported from one call. Each method brackets its work with WrenchDiagnosis Begin
 * and End, turns exceptions into Document message 1, and returns GeneralError unless every check
 * passed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using System.Web.Configuration;
using System.Web.Services.Protocols;

using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;

using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CDocument
    {

        /// <summary>
        /// Passes INPUT_MAIN to CTools.ValidateInputDataTable and returns Successful only when that
        /// call accepts the table. Its messages are gathered in a local list and copied to moBaton
        /// in the finally block.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataLinkCorrespondence(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Stays GeneralError for a null dataset, an empty dataset, a rejected table or an
            // exception.
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.GeneralError;
            string sInputName = string.Empty;
            string sLookupColumns = string.Empty;
            string sAllColumns = string.Empty;
            List<CMessage> oInputMessage = null;
            List<string> osubMsg = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);

                if (oDsInput != null)
                {
                    oInputMessage = new List<CMessage>();

                    // This early return still runs the finally block, but oInputMessage is empty
                    // at that point, so only the Bizlogic 36 message is reported.
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Bizlogic, 36));
                        return oReturnCode;
                    }

                    CTools oTools = new CTools(ref moBaton);


                    sInputName = "INPUT_MAIN";
                    // CORR_GROUP_ID appears in the full column list but not in the lookup list.
                    // ValidateLinkCorrespondence reads it only when the reply's source is 0.
                    sAllColumns = "PROCESS_ID,PARENT_CORR_ID,REPLY_CORR_ID,CORR_GROUP_ID";
                    sLookupColumns = "PROCESS_ID,PARENT_CORR_ID,REPLY_CORR_ID";

                    //Validate INPUT_MAIN
                    if (oTools.ValidateInputDataTable(CEnumerator.Modules.Document, ref oInputMessage, ref oDsInput, sInputName,
                                                    sAllColumns, sLookupColumns))
                    {
                        oReturnCode = CEnumerator.ReturnCode.Successful;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 2));
                }

            }

            catch (Exception ex)
            {
                osubMsg = new List<string>();
                osubMsg.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, osubMsg));
            }
            finally
            {
                // Appending here rather than after the validation call means messages collected
                // before an exception are reported next to the exception message.
                if (oInputMessage != null && oInputMessage.Count > 0)
                {
                    moBaton.Messages.AddRange(oInputMessage);
                }

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

                osubMsg = null;
                oInputMessage = null;
                oDiagnostics = null;
            }

            return oReturnCode;
        }

        /// <summary>
        /// The checks run in this order: input shape, parent id, parent lookups, reply id, reply
        /// lookups, self link, group rules (source 0 only), then link-record conflicts. Returns
        /// Successful only if bValidate is still true at the end.
        /// </summary>
        public CEnumerator.ReturnCode ValidateLinkCorrespondence(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDbManager = null;
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.GeneralError;
            DataSet oDsParams = null;
            DataSet oDsDBResults = null;
            DataSet oDsDBChildResults = null;
            DataSet oDsDBGroupResults = null;
            DataSet oDsDBUserResults = null;
            DataSet oDsDBLinkResults = null;
            List<string> subMsg = null;
            List<string> lsSqlStmts = null;
            string sSqlStmt = string.Empty;
            int nParentCorrId = 0;
            int nChildCorrId = 0;
            int nGroupId = 0;
            bool bValidate = true;
            List<string> oSqlStmt = new List<string>();
            int nCnt = -1;
            int nCorrSource = -1;


            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);

                // The thrown exception is caught by this method's own catch block, so the caller
                // receives Document message 1 carrying the exception's text.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables.Contains("INPUT_MAIN") == false || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Document, 2));
                }

                // Any column problems are already on moBaton when this returns, so no further
                // message is added here.
                if (ValidateDataLinkCorrespondence(oDsInput) != CEnumerator.ReturnCode.Successful)
                {
                    return oReturnCode;
                }

                //ERROR: Invalid parent corr id
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PARENT_CORR_ID"].ToString(), out nParentCorrId);

                // int.TryParse leaves 0 for empty or non-numeric text. For example, "abc" or ""
                // gives 0 and triggers message 337 and an immediate return.
                if (nParentCorrId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 337));
                    bValidate = false;

                    return oReturnCode;
                }

                // The database manager is created only after the parent id has passed the basic
                // check.
                oDbManager = new CDBManager(ref moBaton);

                // The reply id is parsed here but checked only after the parent lookups. A 0 or
                // non-numeric value is still used in the CORR_SOURCE lookup below as CORR_ID = 0.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["REPLY_CORR_ID"].ToString(), out nChildCorrId);

                oDsParams = new DataSet();
                CSQLManager.MakeParm(ref oDsParams, "CORR_ID", CEnumerator.DBManager.DataTypes.Numeric, nChildCorrId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // nCorrSource starts at -1. Later code reacts only to 1 (the message-source check)
                // and 0 (the group checks), so any other value skips both.
                oDbManager.GetFieldValue<int>("DOC_CORRESPONDENCE", "CORR_SOURCE", ref nCorrSource, oDsParams);



                lsSqlStmts = new List<string>();

                // lsSqlStmts holds the positional arguments that GetSQL substitutes into a
                // template.
                lsSqlStmts.Add(nParentCorrId.ToString());
                // Both statements go to a single GetData call. The code reads GENO_CORRES from
                // Tables[0], which comes from template 44 narrowed to GENO_CORRES and
                // GROUP_CORR_ID, and reads CNT from Tables[1], which comes from template 411.
                oSqlStmt.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Document, 44, lsSqlStmts), "GENO_CORRES,GROUP_CORR_ID"));
                oSqlStmt.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, 411, lsSqlStmts));

                oDsDBResults = new DataSet();
                // The DataSet created on the previous line is replaced by whatever GetData
                // returns.
                oDsDBResults = oDbManager.GetData(oSqlStmt, false);

                if (oDsDBResults == null || oDsDBResults.Tables.Count<1 || oDsDBResults.Tables[0].Rows.Count<1)
                {
                    // If no row is found for the parent, message 19 is added and the method
                    // returns before any reply checks.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 19));
                    bValidate = false;

                    return oReturnCode;
                }

                //ERROR: Parent correspondence is not document related.
                if (oDsDBResults.Tables[0].Rows[0]["GENO_CORRES"].ToString().Equals("1") == false)
                {
                    // The comparison is on the string "1", so a DBNull value (which becomes an
                    // empty string) or any other value fails. Validation continues so that reply
                    // problems can also be reported.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 337));
                    bValidate = false;
                }

                //ERROR: Source is Message, but correspondence is attached to other correspondence group
                if (oDsDBResults.Tables.Count>1 && oDsDBResults.Tables[1].Rows.Count>0)
                {
                    // This runs only when the second result has a row. A non-numeric CNT parses to
                    // 0, so with source 1 it counts as no match. For example, source 1 and CNT 0
                    // add message 502.
                    int.TryParse(oDsDBResults.Tables[1].Rows[0]["CNT"].ToString(), out nCnt);
                    if (nCorrSource == 1 && nCnt<1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 502));
                        bValidate = false;
                    }
                }

                //ERROR: Invalid reply corr id
                if (nChildCorrId < 1)
                {
                    // This check comes after the parent checks, so parent messages are already
                    // recorded. It returns because every remaining query needs a valid reply id.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 338));
                    bValidate = false;

                    return oReturnCode;
                }

                lsSqlStmts = new List<string>();

                lsSqlStmts.Add(nChildCorrId.ToString());
                // The reply uses the same template 44 and field filter as the parent, but sent as
                // a single statement.
                sSqlStmt = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Document, 44, lsSqlStmts), "GENO_CORRES,GROUP_CORR_ID");

                oDsDBChildResults = new DataSet();
                oDsDBChildResults = oDbManager.GetData(sSqlStmt, false);

                if (oDsDBChildResults == null || oDsDBChildResults.Tables.Count<1 || oDsDBChildResults.Tables[0].Rows.Count<1)
                {
                    // If no row is found for the reply, message 19 is added and the method
                    // returns, as for the parent.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 19));
                    bValidate = false;

                    return oReturnCode;
                }

                //ERROR: Child correspondence is not document related.
                if (oDsDBChildResults.Tables[0].Rows[0]["GENO_CORRES"].ToString().Equals("1") == false)
                {
                    // Message 338 is shared with the invalid reply id case above.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 338));
                    bValidate = false;
                }

                //ERROR: the relationship SELF to SELF is not allowed.
                if (nParentCorrId == nChildCorrId)
                {
                    // For example, parent 15 and reply 15 add message 101, but the remaining
                    // checks still run.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 101));
                    bValidate = false;
                }

                // Group rules apply only when the reply's CORR_SOURCE is 0.
                if (nCorrSource == 0)
                {
                    // A missing or non-numeric CORR_GROUP_ID parses to 0 and takes the plain
                    // parent and child branch.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CORR_GROUP_ID"].ToString(), out nGroupId);

                    if (nGroupId > 0)
                    {
                        oDsParams = new DataSet();
                        // These two parameters are combined in the row count on
                        // DOC_CORRESPONDENCE_DET, which checks that the parent belongs to the
                        // given group. A count of 0 adds message 106.
                        CSQLManager.MakeParm(ref oDsParams, "GROUP_CORR_ID", CEnumerator.DBManager.DataTypes.Numeric, nGroupId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDsParams, "CORR_ID", CEnumerator.DBManager.DataTypes.Numeric, nParentCorrId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                        //ERROR: Invalid Group Parent Correlation ID
                        if (oDbManager.GetRowCount("DOC_CORRESPONDENCE_DET", "GROUP_CORR_ID", oDsParams) == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 106));
                            bValidate = false;
                        }
                        else
                        {
                            lsSqlStmts = new List<string>();

                            lsSqlStmts.Add(nParentCorrId.ToString());
                            lsSqlStmts.Add(nChildCorrId.ToString());
                            lsSqlStmts.Add(nGroupId.ToString());
                            // Template 83 takes the parent, reply and group ids in that order. An
                            // empty result means the reply is not tied to that group parent, and
                            // message 102 is added.
                            sSqlStmt = CSQLManager.GetSQL(CEnumerator.Modules.Document, 83, lsSqlStmts);

                            oDsDBGroupResults = new DataSet();
                            oDsDBGroupResults = oDbManager.GetData(sSqlStmt, false);

                            //ERROR: Group Child Correlation ID not association Group Parent Correlation ID
                            if (oDsDBGroupResults == null || oDsDBGroupResults.Tables.Count < 1 || oDsDBGroupResults.Tables[0].Rows.Count < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 102));
                                bValidate = false;
                            }
                        }
                    }
                    else //just the parent and child
                    {
                        oDsParams = new DataSet();
                        // With no group given, a parent that has rows in DOC_CORRESPONDENCE_DET
                        // must also satisfy template 82 for this reply. A parent with no such rows
                        // gets no further check.
                        CSQLManager.MakeParm(ref oDsParams, "CORR_ID", CEnumerator.DBManager.DataTypes.Numeric, nParentCorrId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                        //ERROR Parent correspondence is a group parent
                        if (oDbManager.GetRowCount("DOC_CORRESPONDENCE_DET", "GROUP_CORR_ID", oDsParams) > 0)
                        {
                            lsSqlStmts = new List<string>();
                            lsSqlStmts.Add(nParentCorrId.ToString());
                            lsSqlStmts.Add(nChildCorrId.ToString());
                            sSqlStmt = CSQLManager.GetSQL(CEnumerator.Modules.Document, 82, lsSqlStmts);

                            oDsDBGroupResults = new DataSet();
                            oDsDBGroupResults = oDbManager.GetData(sSqlStmt, false);

                            //ERROR: Child Correlation ID not association Parent Correlation ID
                            if (oDsDBGroupResults == null || oDsDBGroupResults.Tables.Count < 1 || oDsDBGroupResults.Tables[0].Rows.Count < 1)
                            {
                                // This is the same message 102 that the grouped branch uses.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 102));
                                bValidate = false;
                            }
                        }
                    }
                }

                //Check Link Record
                lsSqlStmts = new List<string>();

                lsSqlStmts.Add(nParentCorrId.ToString());
                // Template 218 is run with the parent id and template 219 with the reply id. Both
                // run whenever earlier checks did not return, even if bValidate is already false.
                sSqlStmt = CSQLManager.GetSQL(CEnumerator.Modules.Document, 218, lsSqlStmts);

                oDsDBUserResults = new DataSet();
                oDsDBUserResults = oDbManager.GetData(sSqlStmt, false);

                lsSqlStmts = new List<string>();

                lsSqlStmts.Add(nChildCorrId.ToString());
                sSqlStmt = CSQLManager.GetSQL(CEnumerator.Modules.Document, 219, lsSqlStmts);

                oDsDBLinkResults = new DataSet();
                oDsDBLinkResults = oDbManager.GetData(sSqlStmt, false);

                if (oDsDBLinkResults != null && oDsDBLinkResults.Tables.Count > 0 && oDsDBLinkResults.Tables[0].Rows.Count > 0)
                {
                    // Each row of the 219 result is matched by CORR_ID against the 218 result, and
                    // each match adds one message 193. For example, two matching rows add two 193
                    // messages.
                    for (int ii = 0; ii < oDsDBLinkResults.Tables[0].Rows.Count; ii++) //each to-be assigned corr
                    {
                        //if that corr is being used by the source then stop
                        if (oDsDBUserResults.Tables[0].Select("CORR_ID = " + oDsDBLinkResults.Tables[0].Rows[ii]["CORR_ID"]?.ToString()).Length > 0)
                        {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 193));
                                bValidate = false;
                        }
                    }
                }

                // bValidate is the only flag for success, so any cleared check leaves
                // GeneralError.
                if (bValidate)
                {
                    oReturnCode = CEnumerator.ReturnCode.Successful;
                }
            }
            catch (Exception ex)
            {
                // Turns any exception, including the NucleusException thrown above, into Document
                // message 1 carrying the exception text.
                subMsg = new List<string>();
                subMsg.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, subMsg));
            }
            finally
            {
                // The End diagnosis runs on every path, including the early returns.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

                oDiagnostics = null;
                oDbManager = null;
                oDsParams = null;
                oDsDBResults = null;
                oDsDBChildResults = null;
                oDsDBGroupResults = null;
                subMsg = null;
                lsSqlStmts = null;
                oDsDBUserResults = null;
                oDsDBLinkResults = null;

            }
            return oReturnCode;
        }

        /// <summary>
        /// Requires at least two tables, then validates INPUT_MAIN and INPUT_RESOURCES. Both
        /// validations always run, so problems in both tables are reported together.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataNotificationForCorrespondence(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.GeneralError;
            string sInputName = string.Empty;
            string sLookupColumns = string.Empty;
            string sAllColumns = string.Empty;
            List<CMessage> oInputMessage = null;
            List<string> osubMsg = null;
            bool bInputMain = false;
            bool bInputResource = false;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);
                CTools oTools = new CTools(ref moBaton);

                oInputMessage = new List<CMessage>();

                if (oDsInput != null)
                {
                    // A dataset with fewer than two tables adds Bizlogic message 36 and returns
                    // without checking either table.
                    if (oDsInput.Tables.Count < 2)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Bizlogic, 36));
                        return oReturnCode;
                    }

                    CTools oTools2 = new CTools(ref moBaton);

                    sInputName = "INPUT_MAIN";
                    sAllColumns = "PROCESS_ID,IDOC_ID,DAYS_BEFORE_REPLY_DATE,DAYS_AFTER_REPLY_DATE,SUBJECT,MESSAGE,ON_REPLY_DATE";
                    sLookupColumns = "PROCESS_ID,IDOC_ID";

                    //Validate INPUT_MAIN
                    bInputMain = oTools2.ValidateInputDataTable(CEnumerator.Modules.Document, ref oInputMessage, ref oDsInput, sInputName,
                                                    sAllColumns, sLookupColumns);

                    sInputName = "INPUT_RESOURCES";
                    // LOGIN_NAME appears in both column lists for INPUT_RESOURCES.
                    sAllColumns = "PROCESS_ID,LOGIN_NAME";
                    sLookupColumns = "PROCESS_ID,LOGIN_NAME";

                    //Validate INPUT_RESOURCES
                    bInputResource = oTools2.ValidateInputDataTable(CEnumerator.Modules.Document, ref oInputMessage, ref oDsInput, sInputName,
                                                    sAllColumns, sLookupColumns);

                    // Successful only when both tables pass. Either failure leaves GeneralError,
                    // with the reasons held in oInputMessage.
                    if (bInputMain)
                    {
                        if (bInputResource)
                        {
                            oReturnCode = CEnumerator.ReturnCode.Successful;
                        }
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 2));
                }

            }

            catch (Exception ex)
            {
                osubMsg = new List<string>();
                osubMsg.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, osubMsg));
            }
            finally
            {
                // Copies the messages from both table checks to moBaton, even when an exception
                // cut the method short.
                if (oInputMessage != null && oInputMessage.Count > 0)
                {
                    moBaton.Messages.AddRange(oInputMessage);
                }

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

                osubMsg = null;
                oInputMessage = null;
                oDiagnostics = null;
            }

            return oReturnCode;
        }
    }
}
