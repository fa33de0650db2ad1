/*
 * Checks whether a cost commitment may be removed, then removes it and its related records as a
 * single batch of SQL statements. RemoveCommitment first calls ValidateRemoveCommitment. That
 * method confirms the commitment exists and that the caller has remove access. It then looks for
 * links to change requests, change orders, NCRs raised on measurement sheets, and PO tracking. Any
 * blocking condition adds an error to moBaton.Messages and makes the method return Failure. When
 * validation passes, the removal queues statements that update status, reset links and delete
 * rows. It reads the tender and BOQ details it needs before running the batch, then updates either
 * the tender status or the BOQ budget sums and logs the deletion.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Cost;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CCost
    {
        /// <summary>
        /// Returns Success only when every check passes; each blocking check adds its own error
        /// message to moBaton.Messages before returning Failure.
        /// </summary>
        public CEnumerator.ReturnCode ValidateRemoveCommitment(Commitment oCommitment)
        {
            // The Start trigger here is paired with the End trigger in the finally block, so the
            // diagnostic span closes on every return path and after exceptions.
            CDiagnostics  oDiag = new CDiagnostics(ref moBaton);
            // Starts as Failure so that every early return reports failure without setting the
            // code again.
            CEnumerator.ReturnCode enReturnCode = CEnumerator.ReturnCode.Failure;
            CDBManager oDBMgr = null;
            DataSet oDataSet = null;
            List<string> lstStrings = null;
            List<string> lstTemp = null;
            List<string> lstQueryTemp=null;
            DataSet oResultDS = null;
            string sCommitmentRefNo = string.Empty;
            bool bValidate = true;
            List<SQL> lstSQL = null;
            DataSet oDSTemp = null;
            List<int> lstJMSId = null;
            DataRow[] oRows = null;
            int intBOQId = -1;
            string strBOQCode = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBMgr = new CDBManager(ref moBaton);

                //check if the commitment exists
                oDataSet = new DataSet();
                // COMMITMENT_ID is read through .Value, so a commitment without an ID throws here;
                // the catch block then adds the exception text as a message and the method returns
                // Failure.
                CSQLManager.MakeParm(ref oDataSet, "COMMITMENT_ID", CEnumerator.DBManager.DataTypes.Number, oCommitment.COMMITMENT_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // A row count below one means no COST_COMMITMENT row has this ID, so nothing can
                // be removed.
                if (oDBMgr.GetRowCount("COST_COMMITMENT", "COMMITMENT_ID", oDataSet) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, CEnumerator.Cost.Messages.COMMITMENT_DOES_NOT_EXIST), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                    return enReturnCode;
                }

                //check if the user has access to remove the commitment
                CSecurity oSecurity = new CSecurity(ref moBaton);
                // Any answer other than Yes leads to the else branch, which returns Failure
                // without adding a message here.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.COMMITMENT, (int)oCommitment.COMMITMENT_ID, CEnumerator.Cost.Security.REMOVE_COMMITMENT, moBaton.msLoginName
                    ) == CEnumerator.SecurityAccess.Yes)
                {
                    lstStrings = new List<string>();
                    lstStrings.Add(oCommitment.COMMITMENT_ID.ToString());
                    oResultDS = new DataSet();
                    lstQueryTemp = new List<string>();
                    // The two queries are sent together, so the result set holds the change
                    // request rows in table 0 and the change order rows in table 1, in the order
                    // they were added.
                    lstQueryTemp.Add(CSQLManager.GetSQL(CEnumerator.Modules.Cost, CEnumerator.Cost.SQLs.CHANGE_REQUEST_BY_COMMITMENT, lstStrings));
                    lstQueryTemp.Add(CSQLManager.GetSQL(CEnumerator.Modules.Cost, CEnumerator.Cost.SQLs.CHANGE_ORDER_BY_COMMITMENT, lstStrings));
                    oResultDS =  oDBMgr.GetData(lstQueryTemp, false);
                    if (oResultDS != null && oResultDS.Tables.Count > 0)
                    {
                        //check commitment exists in change request
                        if (oResultDS.Tables[0].Rows.Count > 0)
                        {
                            lstTemp = new List<string>();
                            lstTemp.Add(oResultDS.Tables[0].Rows[0]["CHANGE_REQUEST_REF_NO"].ToString());
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, CEnumerator.Cost.Messages.CR_WITH_COMMITMENT_EXISTS, lstTemp), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                            return enReturnCode;
                        }

                        //check commitment exists in change order
                        else if (oResultDS.Tables[1].Rows.Count > 0)
                        {
                            lstTemp = new List<string>();
                            lstTemp.Add(oResultDS.Tables[1].Rows[0]["CHANGE_ORDER_REF_NO"].ToString());
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, CEnumerator.Cost.Messages.CO_WITH_COMMITMENT_EXISTS, lstTemp), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                            return enReturnCode;
                        }
                    }

                    //check if commitment exists in JMS and check if any NCRs are raised on the JMS
                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "COMMITMENT_ID", CEnumerator.DBManager.DataTypes.Number, oCommitment.COMMITMENT_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // The NCR check runs only when the commitment appears in JMS_HDR and the
                    // caller supplied its BOQ lines; if CommitmentBOQ is null, the check is
                    // skipped.
                    if (oDBMgr.GetRowCount("JMS_HDR", "COMMITMENT_ID", oDataSet) > 0 && oCommitment.CommitmentBOQ != null)
                    {
                        // Keeps only the BOQ lines whose OPERATION_ID is TEMP or INSERT and joins
                        // their BOQ_ITEM_IDs with commas. For example, items 12 and 15 give
                        // "12,15", and the string goes into the NCR query as its parameter.
                        sCommitmentRefNo = String.Join(",", oCommitment.CommitmentBOQ.Where(x => x.OPERATION_ID == (int)CEnumerator.Operations.TEMP || x.OPERATION_ID == (int)CEnumerator.Operations.INSERT).Select(x => x.BOQ_ITEM_ID).ToList());
                        // An empty string means no lines matched the filter, so no NCR query is
                        // run.
                        if (sCommitmentRefNo.Length > 0)
                        {
                            lstStrings = new List<string>();
                            lstStrings.Add(sCommitmentRefNo.ToString());
                            lstSQL=new List<SQL>();
                            lstSQL.Add(new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.Cost, CEnumerator.Cost.SQLs.GET_JMS_NCR_BY_COMMITMENT, lstStrings) });
                            oDSTemp = new DataSet();
                            oDSTemp = oDBMgr.GetData(lstSQL, false);
                            if (oDSTemp != null && oDSTemp.Tables.Count > 0 && oDSTemp.Tables[0].Rows.Count > 0)
                            {
                                lstJMSId = new List<int>();
                                // RNK values are read as Int64 and narrowed to int, and the
                                // distinct values form the groups. Rows ranked 1, 1 and 2 give two
                                // groups.
                                lstJMSId = oDSTemp.Tables[0].AsEnumerable().Select(row => Convert.ToInt32(row.Field<Int64>("RNK"))).Distinct().ToList();
                                for (int icnt = 0; icnt < lstJMSId.Count; icnt++)
                                {
                                    // DataTable.Select takes a filter expression such as "RNK = 1"
                                    // and returns the rows in one group.
                                    oRows = oDSTemp.Tables[0].Select("RNK = " + lstJMSId[icnt]);
                                    if (oRows != null && oRows.Length > 0)
                                    {
                                        List<SubObject> lstNCRs = new List<SubObject>();
                                        // Each row in the group becomes one sub-object that
                                        // carries the JMS ID and reference number and is typed as
                                        // NCR_IN_COST.
                                        for (int icnt_1 = 0; icnt_1 < oRows.Length; icnt_1++)
                                        {
                                            SubObject oSubObject = new SubObject();
                                            oSubObject.SubObjectId = Convert.ToInt32(oRows[icnt_1]["JMS_ID"].ToString());
                                            oSubObject.SubObjectDesc = oRows[icnt_1]["JMS_REF_NO"].ToString();
                                            oSubObject.SubObjectType = (int)CEnumerator.Objects.NCR_IN_COST;
                                            // intBOQId and strBOQCode are overwritten on every
                                            // row, so the message below carries the BOQ item of
                                            // the group's last row.
                                            int.TryParse(oRows[icnt_1]["BOQ_ITEM_ID"].ToString(), out intBOQId);
                                            strBOQCode = oRows[icnt_1]["BOQ_ITEM_CODE"].ToString();

                                            lstNCRs.Add(oSubObject);
                                        }
                                        // One error message is added per RNK group, with all of
                                        // that group's JMS entries attached as sub-objects.
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, 30), "", -1, intBOQId, strBOQCode, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, lstNCRs);
                                        // The loop does not return here, so every group is
                                        // reported, and the PO tracking check below still runs.
                                        bValidate = false;
                                    }
                                }
                            }
                        }
                    }

                    //check if commitment is involved in PO tracking process
                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "COMMITMENT_ID", CEnumerator.DBManager.DataTypes.Number, oCommitment.COMMITMENT_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // A commitment that appears in COP_HDR takes part in PO tracking and cannot be
                    // removed.
                    if (oDBMgr.GetRowCount("COP_HDR", "COMMITMENT_ID", oDataSet) > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, CEnumerator.Cost.Messages.COMMITMENT_IN_PO_TRACKING), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                        return enReturnCode;
                    }
                }
                else
                {
                    enReturnCode = CEnumerator.ReturnCode.Failure;
                    return enReturnCode;
                }
                // bValidate is cleared only by the NCR loop, so success also requires that no NCR
                // group was found.
                if(bValidate)
                enReturnCode = CEnumerator.ReturnCode.Success;
                return enReturnCode;
            }
            catch (Exception ex)
            {
                lstStrings = new List<string>();
                lstStrings.Add(ex.Message);
                // The exception text is passed as the message argument, and enReturnCode is still
                // Failure, so the final return reports failure.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, 1, lstStrings), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                // The locals are set to null for tidiness only; this does not change what the
                // method returns.
                oDiag = null;
                oDBMgr = null;
                lstStrings = null;
                oDataSet = null;
                lstTemp = null;
            }
            // This return is reached only after the catch block, because the try block returns on
            // every path.
            return enReturnCode;
        }
        /// <summary>
        /// This function checks if the commitment contain a change request, change order or NCRs 
        /// and deletes the commitment including all the related information
        /// </summary>
        public CEnumerator.ReturnCode RemoveCommitment(Commitment oCommitment)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode enReturnCode = CEnumerator.ReturnCode.Failure;
            CDBManager oDBMgr = null;
            DataSet oDataSet = null;
            List<string> lstStrings = null;
            List<string> lstQueries = null;
            DataSet oResultDS = null;
            string sCommitmentRefNo = string.Empty;
            int iTenderId = -1;
            List<SQL> lstSQL = null;
            DataSet oDSTemp = null;
            string sBOQId = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                CTools oTools = new CTools(ref moBaton);
                oDBMgr = new CDBManager(ref moBaton);
                lstQueries = new List<string>();

                // This null check is the only guard on the argument before
                // ValidateRemoveCommitment reads its properties.
                if (oCommitment == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, 2, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                    return enReturnCode;
                }

                // Validation adds its own error messages, so this method adds none when validation
                // fails.
                if (ValidateRemoveCommitment(oCommitment) != CEnumerator.ReturnCode.Success)
                {
                    return enReturnCode;
                }

                lstStrings = new List<string>();
                lstStrings.Add(oCommitment.COMMITMENT_ID.ToString());
                oResultDS = new DataSet();

                lstQueries = new List<string>();
                lstQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.Cost, CEnumerator.Cost.SQLs.CHANGE_REQUEST_BY_COMMITMENT, lstStrings));
                lstQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.Cost, CEnumerator.Cost.SQLs.CHANGE_ORDER_BY_COMMITMENT, lstStrings));
                // The same two lookups as in validation; here, any rows found queue status updates
                // instead of blocking the removal.
                oResultDS = oDBMgr.GetData(lstQueries, false);
                // The list is emptied again so that the batch run later contains only the update,
                // reset and delete statements that follow.
                lstQueries = new List<string>();
                if (oResultDS != null && oResultDS.Tables.Count > 0)
                {
                    //check commitment exists in change request
                    if (oResultDS.Tables[0].Rows.Count > 0)
                    {
                        // One status update is queued per linked change request, each built from
                        // that row's CHANGE_REQUEST_ID.
                        for (int icnt = 0; icnt < oResultDS.Tables[0].Rows.Count; icnt++)
                        {
                            lstStrings = new List<string>();
                            lstStrings.Add(oResultDS.Tables[0].Rows[icnt]["CHANGE_REQUEST_ID"].ToString());
                            lstQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.Cost, CEnumerator.Cost.SQLs.UPDATE_CHANGE_REQUEST_STATUS, lstStrings));
                        }
                    }

                    //check commitment exists in change order
                    if (oResultDS.Tables[1].Rows.Count > 0)
                    {
                        for (int icnt = 0; icnt < oResultDS.Tables[1].Rows.Count; icnt++)
                        {
                            lstStrings = new List<string>();
                            lstStrings.Add(oResultDS.Tables[1].Rows[icnt]["CHANGE_ORDER_ID"].ToString());
                            lstQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.Cost, CEnumerator.Cost.SQLs.UPDATE_CHANGE_ORDER_STATUS, lstStrings));
                        }
                    }
                }
                // From here on, each statement takes the commitment ID as its single argument.
                lstStrings = new List<string>();
                lstStrings.Add(oCommitment.COMMITMENT_ID.ToString());

                // The JMS tender-request and cost-update links are reset first. The statement that
                // deletes the commitment itself is queued last, after its notes, detail rows,
                // temporary detail rows and COP detail rows.
                lstQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.Cost, CEnumerator.Cost.SQLs.RESET_JMS_TENDER_REQUEST, lstStrings));
                lstQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.Cost, CEnumerator.Cost.SQLs.RESET_JMS_COST_UPDATE, lstStrings));
                lstQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.Cost, CEnumerator.Cost.SQLs.DELETE_COST_NOTE, lstStrings));
                lstQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.Cost, CEnumerator.Cost.SQLs.DELETE_COST_COMMITMENT_DETAIL, lstStrings));
                lstStrings = new List<string>();
                lstStrings.Add(oCommitment.COMMITMENT_ID.ToString());
                lstQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.Cost, CEnumerator.Cost.SQLs.DELETE_TEMP_COMM_DETAIL, lstStrings));

                lstStrings = new List<string>();
                lstStrings.Add(oCommitment.COMMITMENT_ID.ToString());
                lstQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.Cost, CEnumerator.Cost.SQLs.DELETE_COP_COMMITMENT_DETAIL, lstStrings));

                lstStrings = new List<string>();
                lstStrings.Add(oCommitment.COMMITMENT_ID.ToString());
                lstQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.Cost, CEnumerator.Cost.SQLs.DELETE_COMMITMENT, lstStrings));

                oDataSet = new DataSet();
                CSQLManager.MakeParm(ref oDataSet, "COMMITMENT_ID", CEnumerator.DBManager.DataTypes.Number, oCommitment.COMMITMENT_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // The tender ID and reference number are read now, while the queued statements
                // have only been built and not run, so they reflect the commitment as it is before
                // removal. iTenderId stays -1 unless a value is found.
                oDBMgr.GetFieldValue("COST_COMMITMENT", "TENDER_ID", ref iTenderId, oDataSet);

                oDataSet = new DataSet();
                CSQLManager.MakeParm(ref oDataSet, "COMMITMENT_ID", CEnumerator.DBManager.DataTypes.Number, oCommitment.COMMITMENT_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // sCommitmentRefNo is reused here to hold the reference number that goes into the
                // log text.
                oDBMgr.GetFieldValue("COST_COMMITMENT", "COMMITMENT_REF_NO", ref sCommitmentRefNo, oDataSet);

                lstStrings = new List<string>();
                lstStrings.Add(oCommitment.COMMITMENT_ID.ToString());
                lstSQL = new List<SQL>();
                // Unlike the other statements, this query gets the commitment ID through the
                // Parameter list and not as a format argument to GetSQL.
                lstSQL.Add(new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.Cost, CEnumerator.Cost.SQLs.RESET_JMS_COMMITMENT_DETAIL_INSER_TEMP), Parameter = lstStrings });

                oDSTemp = new DataSet();
                oDSTemp = oDBMgr.GetData(lstSQL, false);
                if (oDSTemp != null && oDSTemp.Tables.Count > 0 && oDSTemp.Tables[0].Rows.Count > 0)
                {
                    // The BOQ item IDs are collected before the batch runs and joined with commas,
                    // for example "7,9", for the later budget sum update.
                    sBOQId = String.Join(",", oDSTemp.Tables[0].AsEnumerable().Select(r => r.Field<int>("BOQ_ITEM_ID")));
                    
                }

                // Nothing is logged and Failure is returned if the batch execution does not report
                // Success.
                if (lstQueries.Count > 0 && oDBMgr.ExecuteSQL(lstQueries) == CEnumerator.ReturnCode.Success)
                {
                    // A positive tender ID sends the follow-up to ManageTenderStatus, and the BOQ
                    // budget sum update then does not run, even when BOQ IDs were collected.
                    if (iTenderId > 0)
                    {
                        //Set Tender status
                        ManageTenderStatus(iTenderId);
                    }
                    else if (sBOQId.Length > 0)
                    {
                        //Set BOQ Budgets Sum updage
                        lstQueries = new List<string>();
                        lstStrings = new List<string>();
                        lstStrings.Add(sBOQId);
                        lstQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.Cost, CEnumerator.Cost.SQLs.SUM_UPDATE_BOQ_ITEM, lstStrings));
                        if (lstQueries.Count > 0)
                        {
                            // A failure in the sum update returns Failure even though the removal
                            // batch has already run.
                            if (oDBMgr.ExecuteSQL(lstQueries) == CEnumerator.ReturnCode.Failure)
                            {
                                return enReturnCode;
                            }
                        }
                    }
                    // Success is set before logging, so the deletion is logged only on the success
                    // path, and the log text includes the reference number read earlier.
                    enReturnCode = CEnumerator.ReturnCode.Success;
                    LogOperation(CEnumerator.Cost.Operations.COMMITMENT_DELETED, Convert.ToInt32(oCommitment.COMMITMENT_ID), "Commitment " + sCommitmentRefNo + " has been removed.");

                }
                return enReturnCode;
            }
            catch (Exception ex)
            {
                lstStrings = new List<string>();
                lstStrings.Add(ex.Message);
                // As in validation, the exception message becomes the message argument, and the
                // method falls through to return Failure.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, 1, lstStrings), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oDBMgr = null;
                lstStrings = null;
                lstQueries = null;
                oDataSet = null;
                oResultDS = null;
            }
            // This return is reached only after an exception, because the try block returns on
            // every path.
            return enReturnCode;
        }
    }
}
