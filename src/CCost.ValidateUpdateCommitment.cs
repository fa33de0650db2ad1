/*
 * Validates a Commitment before it is updated, checking it against the database and the caller's
 * edit right, and returns success or fail. Most failed checks add a MessageBank message to
 * moBaton.Messages and return fail at once. The JMS check is different: it adds one message per
 * matched group and clears Flag, so every group is reported and the later checks still run before
 * the method fails. Checks run in this order: commitment exists, budget line item, category
 * lookup, security, reference number, change order, origin, payment days, BOQ rows against the
 * budget line item, JMS usage, then attachments. An exception becomes a message carrying its text
 * and gives fail.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract.Cost;
using MessageBank = Wrench_MessageBank.CMsgManager;
using DBManager = Wrench_Utilities.CDBManager;
using SQLBank = Wrench_SQLBank.CSQLManager;

namespace PelvaNix
{
    public partial class CCost
    {
        /// <summary>
        /// Callers get success only when every check passes and no JMS conflict cleared Flag;
        /// messages in moBaton.Messages explain any fail.
        /// </summary>
        public CEnumerator.ReturnCode ValidateUpdateCommitment(Commitment oCommitment)
        {
            CDiagnostics oDebug = new CDiagnostics(ref moBaton);
            // Starts as fail, so every early return yields fail; only the end of the try block
            // sets success.
            CEnumerator.ReturnCode eReturnValue = CEnumerator.ReturnCode.fail;
            DBManager oDBManager = null;
            List<string> sParms = null;
            DataSet oDataSet = new DataSet();
            int nCommitmentStatus = default;
            DataSet oResultDataSet = null;
            int nRecCount = default;
            List<Wrench_DataContract.Utilities.SQL> oSQLs = null;
            // Stays true unless the JMS loop below finds BOQ items already used, which turns the
            // final result into fail without an early return.
            bool Flag;
            Flag = true;
            int nCategoryId = default;
            string sTags = String.Empty;
            List<int> oBOQItemIds = null;
            
            DataRow[] oJMSHeader = null;
            int blnIsError = default;
            int nBudgetID = default;
            string sDescr = string.Empty;
            try
            {
                oDebug.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.procedure_start);
                oDBManager = new DBManager(ref moBaton);
                oDataSet = new DataSet();

                // COMMITMENT_ID.Value throws if the id is null; the catch block turns that into a
                // message and fail.
                SQLBank.MakeParm(ref oDataSet, "COMMITMENT_ID",
                                  CEnumerator.DBManager.DataTypes.INT,
                                  oCommitment.COMMITMENT_ID.Value.ToString());

                // GetRowCount takes a table, a key column and the parameter set; fewer than one
                // row means the commitment does not exist.
                if (oDBManager.GetRowCount("COST_COMMITMENT", "COMMITMENT_ID", oDataSet) < 1)
                {
                    moBaton.Messages.Add(MessageBank.GetMessage(CEnumerator.Modules.COST, 40, null, 1));
                    
                    
                    return eReturnValue;
                }
                
                // A supplied id above zero must exist and becomes nBudgetID; a supplied id of zero
                // or less leaves nBudgetID at 0. When no id is supplied, the stored value is read
                // from the commitment row instead. For example, null reads the saved line item,
                // while 0 sends the BOQ checks down the no-budget branch.
                if (oCommitment.BUDGET_LINEITEM_ID.HasValue)
                {
                    if (oCommitment.BUDGET_LINEITEM_ID.Value > 0)
                    {
                        nBudgetID = oCommitment.BUDGET_LINEITEM_ID.Value;
                        // A new DataSet holds only this lookup's parameter, so the commitment
                        // parameter built above is not reused here.
                        oDataSet = new DataSet();
                        SQLBank.MakeParm(ref oDataSet, "BUDGET_LINEITEM_ID",
                                          CEnumerator.DBManager.DataTypes.INT,
                                          oCommitment.BUDGET_LINEITEM_ID.Value.ToString());

                        if (oDBManager.GetRowCount("COST_BUDGET_LINEITEM", "BUDGET_LINEITEM_ID", oDataSet) < 1)
                        {
                            moBaton.Messages.Add(MessageBank.GetMessage(CEnumerator.Modules.COST, 35, null, 1));
                           
                            
                            return eReturnValue;
                        }
                    }
                }
                else
                {
                    oDataSet = new DataSet();
                    SQLBank.MakeParm(ref oDataSet, "COMMITMENT_ID",
                                          CEnumerator.DBManager.DataTypes.INT,
                                          oCommitment.COMMITMENT_ID.Value.ToString());

                    oDBManager.GetFieldValue("COST_COMMITMENT", "BUDGET_LINEITEM_ID",
                                              ref nBudgetID, oDataSet);
                }
                oDataSet = new DataSet();
                SQLBank.MakeParm(ref oDataSet, "COMMITMENT_ID",
                                  CEnumerator.DBManager.DataTypes.INT,
                                  oCommitment.COMMITMENT_ID.Value.ToString());
                // The category only picks which duplicate-reference message is shown further down.
                oDBManager.GetFieldValue("COST_COMMITMENT", "CATEGORY_ID",
                                              ref nCategoryId, oDataSet);
                var oSecurity = new CSecurity(ref moBaton);
                // The login must hold CommitmentEdit on this commitment; any answer other than
                // Allow goes to the else branch, which returns fail without adding a message.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.COST, oCommitment.COMMITMENT_ID.Value,
                    CEnumerator.Cost.Security.CommitmentEdit, moBaton.msLoginName, false) == CEnumerator.SecurityAccess.Allow)
                {
                    // The duplicate check runs only when a reference number is given; an empty or
                    // null one skips it.
                    if (!string.IsNullOrEmpty(oCommitment.COMMITMENT_REF_NO))
                    {
                        sParms = new List<string>();
                        sParms.Add(oCommitment.COMMITMENT_ID.ToString());
                        // Single quotes are doubled because the value is placed into SQL text, so
                        // A'1 is passed as A''1.
                        sParms.Add(oCommitment.COMMITMENT_REF_NO.ToString().Replace("'", "''"));
                        oResultDataSet = new DataSet();
                        oResultDataSet = oDBManager.GetData(SQLBank.GetSQL(CEnumerator.Modules.COST, 13, sParms));

                        if (oResultDataSet != null && oResultDataSet.Tables.Count > 0 && oResultDataSet.Tables[0].Rows.Count > 0)
                        {
                            // TryParse leaves nRecCount at 0 when CNT is not a number, so no
                            // duplicate is reported in that case.
                            int.TryParse(oResultDataSet.Tables[0].Rows[0]["CNT"].ToString(), out nRecCount);
                            if (nRecCount > 0)
                            {
                                // Category 2 gets message 120; every other category, including 0
                                // when the lookup found nothing, gets message 36.
                                if (nCategoryId == 2)
                                {
                                    moBaton.Messages.Add(MessageBank.GetMessage(CEnumerator.Modules.COST, 120, null, 1));
                                    
                                    
                                    return eReturnValue;
                                }
                                else
                                {
                                    moBaton.Messages.Add(MessageBank.GetMessage(CEnumerator.Modules.COST, 36, null, 1));
                                    
                                    
                                    return eReturnValue;
                                }
                            }
                        }
                    }
                    if (oCommitment.CHANGE_ORDER_ID.HasValue)
                    {
                        // int.MinValue is treated like null: no change order, no check.
                        if (oCommitment.CHANGE_ORDER_ID != int.MinValue)
                        {
                            oDataSet = new DataSet();
                            SQLBank.MakeParm(ref oDataSet, "CHANGE_ORDER_ID",
                                              CEnumerator.DBManager.DataTypes.INT,
                                              oCommitment.CHANGE_ORDER_ID.Value.ToString());

                            // A change order whose status cannot be read fails with message 37
                            // before its status is compared.
                            if (oDBManager.GetFieldValue("COST_CHANGE_ORDER_HDR", "CHANGE_ORDER_STATUS",
                                                          ref nCommitmentStatus, oDataSet) != CEnumerator.ReturnCode.success)
                            {
                                moBaton.Messages.Add(MessageBank.GetMessage(CEnumerator.Modules.COST, 37, null, 1));
                                
                                
                                return eReturnValue;
                            }

                            // Only status 3 is accepted; any other value, for example 2, fails
                            // with message 38.
                            if (nCommitmentStatus != 3)
                            {
                                moBaton.Messages.Add(MessageBank.GetMessage(CEnumerator.Modules.COST, 38, null, 1));
                                
                                
                                return eReturnValue;
                            }
                        }
                    }

                    // An origin id above zero must have a row in ORIGIN; zero or less is not
                    // checked.
                    if (oCommitment.ORIGIN_ID.HasValue)
                    {
                        if (oCommitment.ORIGIN_ID.Value > 0)
                        {
                            oDataSet = new DataSet();
                            SQLBank.MakeParm(ref oDataSet, "ORIGIN_ID",
                                              CEnumerator.DBManager.DataTypes.INT,
                                              oCommitment.ORIGIN_ID.Value.ToString());

                          
                            if (oDBManager.GetRowCount("ORIGIN", "ORIGIN_ID", oDataSet) < 1)
                            {
                                moBaton.Messages.Add(MessageBank.GetMessage(CEnumerator.Modules.COST, 39, null, 1));
                                
                                
                                return eReturnValue;
                            }
                        }
                    }

                    // When payment days are given they must be positive, so 0 or -5 fails with
                    // message 116.
                    if (oCommitment.PAYMENT_DAYS.HasValue)
                    {
                        if (oCommitment.PAYMENT_DAYS.HasValue)
                        {
                            if (oCommitment.PAYMENT_DAYS.Value <= 0)
                            {
                                moBaton.Messages.Add(MessageBank.GetMessage(CEnumerator.Modules.COST, 116, null, 1));
                                
                                
                                return eReturnValue;
                            }
                        }
                    }

                    // With a budget line item on the header, BOQ rows with OPERATION_ID 23 or 24
                    // may not carry their own budget line item above zero.
                    if (nBudgetID > 0)
                    {
                        sTags = String.Empty;
                        if (oCommitment.CommitmentBOQ != null)
                        {
                            if (oCommitment.CommitmentBOQ.Exists(x => (x.OPERATION_ID == 23 || x.OPERATION_ID == 24) && (x.BUDGET_LINEITEM_ID.HasValue && x.BUDGET_LINEITEM_ID > 0)))
                            {
                                moBaton.Messages.Add(MessageBank.GetMessage(CEnumerator.Modules.COST, 125, null, 1));
                                
                                
                                return eReturnValue;
                            }

                            // Ids of rows with OPERATION_ID 24 or 25 are joined in list order, for
                            // example ids 7 and 9 give "7,9".
                            sTags = string.Join(",", oCommitment.CommitmentBOQ.Where(x => x.OPERATION_ID == 24 || x.OPERATION_ID == 25).Select(x => x.COMMITMENT_BOQ_ID).ToList());
                        }
                        // "0" keeps the id list in query 79 non-empty when no row qualifies.
                        if (sTags.Length == 0) { sTags = "0"; }
                        sParms = new List<string>();
                        sParms.Add(oCommitment.COMMITMENT_ID.ToString());
                        sParms.Add(sTags);
                        oResultDataSet = new DataSet();
                        oResultDataSet = oDBManager.GetData(SQLBank.GetSQL(CEnumerator.Modules.COST, 79, sParms));
                        // Unlike the TryParse above, int.Parse throws on a non-numeric CNT, which
                        // ends in the catch block and returns fail.
                        if (oResultDataSet != null && oResultDataSet.Tables.Count > 0 && oResultDataSet.Tables[0].Rows.Count > 0
                            && int.Parse(oResultDataSet.Tables[0].Rows[0]["CNT"].ToString()) > 0)
                        {
                            moBaton.Messages.Add(MessageBank.GetMessage(CEnumerator.Modules.COST, 125, null, 1));
                           
                            
                            return eReturnValue;
                        }
                    }
                    else
                    {
                        // Without a header budget line item, a row with OPERATION_ID 23 needs its
                        // own budget line item. A row with OPERATION_ID 24 fails only when its id
                        // is int.MinValue; a null id on such a row passes this test.
                        sTags = string.Empty;
                        if (oCommitment.CommitmentBOQ != null)
                        {
                            if (oCommitment.CommitmentBOQ.Exists(x => (x.OPERATION_ID == 23 && (!x.BUDGET_LINEITEM_ID.HasValue || x.BUDGET_LINEITEM_ID == int.MinValue))
                                                                || (x.OPERATION_ID == 24 && x.BUDGET_LINEITEM_ID.HasValue && x.BUDGET_LINEITEM_ID == int.MinValue)))
                            {
                                moBaton.Messages.Add(MessageBank.GetMessage(CEnumerator.Modules.COST, 124, null, 1));
                                
                                
                                return eReturnValue;
                            }

                            // join all selected boq items into a variable
                            sTags = string.Join(",", oCommitment.CommitmentBOQ.Where(x => x.OPERATION_ID == 24 || x.OPERATION_ID == 25).Select(x => x.COMMITMENT_BOQ_ID).ToList());
                        }
                        //Identify is there any update or delete action on ommitment boq and if yes then find the jms item if it used in jms or not.
                        if (sTags.Length == 0) { sTags = "0"; }
                        // Query 80 gets the same commitment id and id list as query 79 in the
                        // budget branch, and its CNT above zero fails with message 124.
                        sParms = new List<string>();
                        sParms.Add(oCommitment.COMMITMENT_ID.ToString());
                        sParms.Add(sTags);
                        oResultDataSet = new DataSet();
                        oResultDataSet = oDBManager.GetData(SQLBank.GetSQL(CEnumerator.Modules.COST, 80, sParms));
                        if (oResultDataSet != null && oResultDataSet.Tables.Count > 0 && oResultDataSet.Tables[0].Rows.Count > 0
                            && int.Parse(oResultDataSet.Tables[0].Rows[0]["CNT"].ToString()) > 0)
                        {
                            moBaton.Messages.Add(MessageBank.GetMessage(CEnumerator.Modules.COST, 124, null, 1));
                            return eReturnValue;
                        }
                    }
                    
                    // The JMS check below runs only when JMS_HDR already has rows for this
                    // commitment.
                    oDataSet = new DataSet();
                    SQLBank.MakeParm(ref oDataSet, "COMMITMENT_ID",
                                  CEnumerator.DBManager.DataTypes.INT,
                                  oCommitment.COMMITMENT_ID.Value.ToString());
                    
                    if (oDBManager.GetRowCount("JMS_HDR", "COMMITMENT_ID", oDataSet) > 0)
                    {
                        if (oCommitment.CommitmentBOQ != null)
                        {
                            // join all selected boq items into a variable
                            sTags = string.Join(",", oCommitment.CommitmentBOQ.Where(x => x.OPERATION_ID == 25 || x.OPERATION_ID == 24).Select(x => x.COMMITMENT_BOQ_ID).ToList());
                            
                            //to validate whether item selected in boq for delete or update is assigned to jms
                            if (sTags.Length > 0)
                            {
                                // This branch uses the GetData overload that takes a list of SQL
                                // objects, holding query 65 built from the id list.
                                sParms = new List<string>();
                                sParms.Add(sTags);
                                oSQLs = new List<Wrench_DataContract.Utilities.SQL>();
                                oSQLs.Add(new Wrench_DataContract.Utilities.SQL()
                                {
                                    Query = SQLBank.GetSQL(CEnumerator.Modules.COST, 65, sParms)
                                });
                                oResultDataSet = new DataSet();
                                oResultDataSet = oDBManager.GetData(oSQLs);

                                if (oResultDataSet != null && oResultDataSet.Tables.Count > 0 && oResultDataSet.Tables[0].Rows.Count > 0)
                                {
                                    oBOQItemIds = new List<int>();
                                    // Each distinct RNK value forms one group of rows; RNK is read
                                    // as a long and converted to int, so values 1, 1, 2 give
                                    // groups 1 and 2.
                                    oBOQItemIds = (from row in oResultDataSet.Tables[0].AsEnumerable() select System.Convert.ToInt32(row.Field<long>("RNK"))).Distinct().ToList();
                                    for (int i = 0; i < oBOQItemIds.Count; i++)
                                    {
                                        // DataTable.Select filters with an expression string, for
                                        // example "RNK = 2", returning every row of that group.
                                        oJMSHeader = oResultDataSet.Tables[0].Select("RNK = " + oBOQItemIds[i] + "");
                                        if (oJMSHeader != null && oJMSHeader.Length != 0)
                                        {
                                            // Each row of the group becomes a SubObject holding
                                            // its JMS_ID, JMS_REF_NO and the Cost_JMS menu type,
                                            // so the message can list every JMS involved.
                                            List<SubObject> aSubObjects = new List<SubObject>();
                                            for (int j = 0, loopTo = oJMSHeader.Length - 1; j <= loopTo; j++)
                                            {
                                                var oSubObject = new SubObject();
                                                oSubObject.SubObjectId = System.Convert.ToInt32(oJMSHeader[j]["JMS_ID"].ToString());
                                                oSubObject.SubObjectDesc = oJMSHeader[j]["JMS_REF_NO"].ToString();
                                                oSubObject.SubObjectType = (int)CEnumerator.MenuItem.Cost_JMS;
                                                // blnIsError and sDescr are overwritten on each row,
                                                // so the message carries the BOQ_ITEM_ID and
                                                // BOQ_ITEM_CODE of the group's last row.
                                                int.TryParse(oJMSHeader[j]["BOQ_ITEM_ID"].ToString(), out blnIsError);
                                                sDescr = oJMSHeader[j]["BOQ_ITEM_CODE"].ToString();
                                                aSubObjects.Add(oSubObject);
                                            }
                                            // One message 30 per group; clearing Flag lets the
                                            // loop report every group and lets the attachment
                                            // checks still run before the method returns fail.
                                            moBaton.Messages.Add(MessageBank.GetMessage(CEnumerator.Modules.COST, 30), "", -1, blnIsError, sDescr, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.fail, aSubObjects);
                                            Flag = false;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Attachment checks apply only to entries with OPERATION_ID 26; other entries
                    // in the list are skipped.
                    if (oCommitment.commitmentAttachments != null && oCommitment.commitmentAttachments.Count > 0)
                    {
                        // Two entries with OPERATION_ID 26 and the same OBJECT_ID, OBJECT_TYPE,
                        // FILE_NAME and FILE_URL within this request fail with attachment message
                        // 7 before any database lookup.
                        var oGroup = oCommitment.commitmentAttachments.Where(i => i.OPERATION_ID == 26).GroupBy(i => new { i.OBJECT_ID, i.OBJECT_TYPE, i.FILE_NAME, i.FILE_URL, i.OPERATION_ID }).Where(g => g.Count() > 1).Select(g => g.Key);
                        if (oGroup != null)
                        {
                            if (oGroup.Count() > 0)
                            {
                                moBaton.Messages.Add(MessageBank.GetMessage(CEnumerator.Modules.ATTACHMENTS, 7, null, 1));
                                
                                
                                return eReturnValue;
                            }
                        }

                        // Entries are checked in list order and the first failing one returns, so
                        // later entries are not checked.
                        for (int nCount = 0, loopTo1 = oCommitment.commitmentAttachments.Count - 1; nCount <= loopTo1; nCount++)
                        {
                            // Check Duplicate record 
                            if (oCommitment.commitmentAttachments[nCount].OPERATION_ID == 26)
                            {
                                // The parameter set holds the commitment id, object id and object
                                // type, so GetRowCount searches COST_COMMITMENT_ATTACHMENTS with
                                // all three; any matching row fails with message 8.
                                oDataSet = new DataSet();
                                SQLBank.MakeParm(ref oDataSet, "COMMITMENT_ID",
                                                  CEnumerator.DBManager.DataTypes.INT,
                                                  oCommitment.COMMITMENT_ID.Value.ToString());


                                SQLBank.MakeParm(ref oDataSet, "OBJECT_ID",
                                                  CEnumerator.DBManager.DataTypes.INT,
                                                  oCommitment.commitmentAttachments[nCount].OBJECT_ID.Value.ToString());

                                SQLBank.MakeParm(ref oDataSet, "OBJECT_TYPE",
                                                  CEnumerator.DBManager.DataTypes.INT,
                                                  oCommitment.commitmentAttachments[nCount].OBJECT_TYPE.Value.ToString());

                                if (oDBManager.GetRowCount("COST_COMMITMENT_ATTACHMENTS", "COMMITMENT_ID", oDataSet) > 0)
                                {
                                    moBaton.Messages.Add(MessageBank.GetMessage(CEnumerator.Modules.ATTACHMENTS, 8, null, 1));
                                    
                                    
                                    return eReturnValue;
                                }

                                // Document validation
                                if (oCommitment.commitmentAttachments[nCount].OBJECT_TYPE == 0)
                                {
                                    // OBJECT_TYPE 0 requires the object id to name an existing
                                    // document, checked through CDocument.
                                    var oDocument = new CDocument(ref moBaton);

                                    if (!oDocument.IsDocumentExists(oCommitment.commitmentAttachments[nCount].OBJECT_ID.Value))
                                    {
                                        moBaton.Messages.Add(MessageBank.GetMessage(CEnumerator.Modules.ATTACHMENTS, 9, null, 1));
                                        
                                        
                                        return eReturnValue;
                                    }
                                }

                                // URL Validation
                                if (oCommitment.commitmentAttachments[nCount].OBJECT_TYPE == (int)CEnumerator.ObjectTypes.FILE)
                                {
                                    /// Validating whether the fileID is exists or not
                                    if (oCommitment.commitmentAttachments[nCount].OBJECT_ID.HasValue && oCommitment.commitmentAttachments[nCount].OBJECT_ID.Value > 0)
                                    {
                                        oDataSet = new DataSet();
                                        SQLBank.MakeParm(ref oDataSet, "FILE_ID",
                                                          CEnumerator.DBManager.DataTypes.INT,
                                                          oCommitment.commitmentAttachments[nCount].OBJECT_ID.Value.ToString());

                                        if (oDBManager.GetRowCount("FILE_INDEX", "FILE_ID", oDataSet) < 1)
                                        {
                                            moBaton.Messages.Add(MessageBank.GetMessage(CEnumerator.Modules.ATTACHMENTS, 10, null, 1));
                                            
                                            
                                            return eReturnValue;
                                        }
                                    }
                                    else if (oCommitment.commitmentAttachments[nCount].FILE_NAME == null || oCommitment.commitmentAttachments[nCount].FILE_URL == null || oCommitment.commitmentAttachments[nCount].FILE_NAME.Length <= 0 || oCommitment.commitmentAttachments[nCount].FILE_URL.Length <= 0)
                                    {
                                        moBaton.Messages.Add(MessageBank.GetMessage(CEnumerator.Modules.ATTACHMENTS, 10, null, 1));
                                       
                                        
                                        return eReturnValue;
                                    }

                                    // Every FILE entry also needs a description of at least one
                                    // character, or message 21 is returned.
                                    if (oCommitment.commitmentAttachments[nCount].DESCRIPTION == null || oCommitment.commitmentAttachments[nCount].DESCRIPTION.Length < 1)
                                    {
                                        moBaton.Messages.Add(MessageBank.GetMessage(CEnumerator.Modules.ATTACHMENTS, 21, null, 1));
                                        
                                        
                                        return eReturnValue;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Reached when CheckSecurity denies edit access; no message is added.
                    eReturnValue = CEnumerator.ReturnCode.fail;
                    return eReturnValue;
                }

                // Flag is false only when the JMS loop reported a group; then eReturnValue keeps
                // its initial fail.
                if (Flag)
                {
                    eReturnValue = CEnumerator.ReturnCode.success;
                }

            }

            catch (Exception exc)
            {
                // The exception text becomes the only parameter of COST message 1, so the caller
                // sees it through moBaton.Messages.
                sParms = new List<string>();
                sParms.Add(exc.Message);
                moBaton.Messages.Add(MessageBank.GetMessage(CEnumerator.Modules.COST, 1, sParms, 1));
                
                
                
                return eReturnValue;

            }
            finally
            {
                // The finally block runs on every return inside the try, including the early ones,
                // so each procedure_start diagnosis is matched by procedure_end.
                oDebug.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.procedure_end);
                oDebug = null;
                oDBManager = null;
                sParms = null;
                oDataSet = null;
                
            }


            // Reached only when the try block ends without returning: success when Flag is still
            // true, otherwise fail.
            return eReturnValue;



        }
    }
}
