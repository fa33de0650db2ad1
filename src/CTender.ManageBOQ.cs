/*
 * Two tender operations live here. ManageBOQ takes a batch of tender BOQ rows and uses the first
 * row's operation to find the tender id and revision number. It then turns each row into SQL
 * statements and audit entries, runs every statement in one ExecuteSQL call, and writes the audit
 * entries only when that call succeeds. ValidateManageVendor reads the order id, tender status and
 * category for a vendor's tender and runs team-permission, status and dashboard-security checks.
 * It returns SUCCESSFUL only if none of them fails. Both methods report problems as messages added
 * to moBaton and return FAILED rather than throwing, and both bracket their work with diagnostics
 * Entry and Exit calls.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace PelvaNix
{
    /// <summary>
    /// Summary description for CTender.
    /// </summary>
    public partial class CTender
    {

        /// <summary>
	/// This method helps to insert BOQ
	/// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode ManageBOQ(List<Wrench_DataContract.Tender.TenderBOQ> tenderBOQ)
        {
            // Starts as FAILED, so every early return and the exception path report failure; it
            // becomes SUCCESSFUL only after the batch has executed.
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.FAILED;

            // Created before the try block so the finally block can always log the Exit trigger,
            // even when setup inside the try throws.
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);

            Wrench_Utilities.CDBManager oDBManager = null;
            List<string> omsErrvalues = null;
            List<string> omsSQLValues = null;
            Wrench_Utilities.CTools oTools = null;

            System.Data.DataSet oDataSet = null;
            List<string> omsParameters = null;

            // The -1 defaults remain whenever a lookup below finds no row or the first operation
            // matches neither branch. In that case -1 is what reaches the SQL parameters and the
            // audit where-texts.
            int pnTenderBOQId = -1;
            int pnTenderId = -1;
            List<Wrench_DataContract.Utilities.LogDetails> oLogDetails = new List<Wrench_DataContract.Utilities.LogDetails>();
            int pnRevNo = -1;
            List<Wrench_DataContract.Utilities.SQL> psSQL;
            System.Data.DataSet pData;
            
            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);

                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                oTools = new Wrench_Utilities.CTools(ref moBaton);


                // A null list is rejected with TENDER message 2. Everything after this reads
                // tenderBOQ[0], so it depends on ValidateManageBOQ returning FAILED for input it
                // cannot accept.
                if (tenderBOQ == null)
                {   moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.TENDER, 2, null), "", -1, -1);
                    return eReturnCode;
                }

                // Only a FAILED result stops processing; any other return code lets the batch
                // continue.
                if (ValidateManageBOQ(tenderBOQ) == Wrench_Shared.CEnumerator.ReturnCode.FAILED)
                {
                    return eReturnCode;
                }
                // Only the first row's OPERATION_ID decides how the tender id and revision are
                // found. pnTenderId and pnRevNo are then shared by every row in the loop, so the
                // whole batch is treated as one tender.
                if (tenderBOQ[0].OPERATION_ID == (int)Wrench_Shared.CEnumerator.OperationLogic.OperationTypes.NEW_DELETE_RECORD)
                {
                    // For new records the caller supplies the tender id directly, and only the
                    // revision number has to be read from the database.
                    pnTenderId = (int)tenderBOQ[0].TENDER_ID;
                    omsParameters = new List<string>();
                    omsParameters.Add(pnTenderId.ToString());
                    psSQL = new List<Wrench_DataContract.Utilities.SQL> {
                    new Wrench_DataContract.Utilities.SQL
                    {
                        // SQL bank entry 15 takes the tender id as its only parameter, and only
                        // the INT_REV_NO column of its first row is used here.
                        Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.TENDER, 15),
                        Parameter = omsParameters
                    }};
                    pData = new System.Data.DataSet();
                    pData = oDBManager.GetData(psSQL);
                    if (pData != null && pData.Tables.Count > 0 && pData.Tables[0].Rows.Count > 0)
                    {
                        // int.TryParse writes 0 when parsing fails. A DBNull value, for example,
                        // becomes an empty string and gives pnRevNo 0, not -1.
                        int.TryParse(pData.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out pnRevNo);
                    }

                }
                else if (tenderBOQ[0].OPERATION_ID == (int)Wrench_Shared.CEnumerator.OperationLogic.OperationTypes.MODIFY_RECORD || tenderBOQ[0].OPERATION_ID == (int)Wrench_Shared.CEnumerator.OperationLogic.OperationTypes.DELETERECORD)
                {
                    // Modify and delete rows carry no trusted tender id, so the first row's
                    // TENDER_BOQ_ID is looked up through SQL bank entry 10, which returns both
                    // TENDER_ID and INT_REV_NO.
                    omsParameters = new List<string>();
                    omsParameters.Add(tenderBOQ[0].TENDER_BOQ_ID.ToString());
                    psSQL = new List<Wrench_DataContract.Utilities.SQL> {
                    new Wrench_DataContract.Utilities.SQL
                    {
                        Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.TENDER, 10),
                        Parameter = omsParameters
                    }};
                    pData = new System.Data.DataSet();
                    pData = oDBManager.GetData(psSQL);
                    // With no matching row, pnTenderId and pnRevNo both stay -1 and are still used
                    // for every row below.
                    if (pData != null && pData.Tables.Count > 0 && pData.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(pData.Tables[0].Rows[0]["TENDER_ID"].ToString(), out pnTenderId);
                        int.TryParse(pData.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out pnRevNo);
                    }
                }
                // Statements are collected here in the order they must run and executed together
                // at the end, so nothing reaches the database while rows are still being
                // processed.
                omsSQLValues = new List<string>();
                if (tenderBOQ != null && tenderBOQ.Count > 0)
                {
                   
                    // Each row is handled by its own OPERATION_ID. A row with any other operation
                    // value adds no statement and no audit entry.
                    for (int i = 0; i < tenderBOQ.Count; i++)
                    {
                        if (tenderBOQ[i].OPERATION_ID == (int)Wrench_Shared.CEnumerator.OperationLogic.OperationTypes.DELETERECORD)
                        {
                            omsParameters = new List<string>();
                            // Value throws if TENDER_BOQ_ID is null. The catch block then reports
                            // the error, and nothing in the batch runs because ExecuteSQL has not
                            // yet been called.
                            omsParameters.Add(tenderBOQ[i].TENDER_BOQ_ID.Value.ToString());
                            omsParameters.Add("0");
                            // A delete adds two statements for the same id: SQL bank entry 1003
                            // with the extra parameter "0", then entry 2010.
                            omsSQLValues.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.TENDER, 1003, omsParameters));

                            omsParameters = new List<string>();
                            omsParameters.Add(tenderBOQ[i].TENDER_BOQ_ID.Value.ToString());

                            // The audit entry that follows records the delete against the tender
                            // and revision found earlier, with a where-text naming both TENDER_ID
                            // and TENDER_BOQ_ID.
                            omsSQLValues.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.TENDER, 2010, omsParameters));
                            // Record the change for audit
                            oTools.AuditChange(oLogDetails,
                            Wrench_Shared.CEnumerator.Objects.TENDER, pnTenderId, pnRevNo, (int)Wrench_Shared.CEnumerator.OperationLogic.OperationTypes.DELETERECORD, Wrench_Shared.CEnumerator.Objects.NONE, -1, -1, "TENDER_BOQ", "", "TENDER_ID = " + pnTenderId.ToString()+
                            " AND TENDER_BOQ_ID = " + tenderBOQ[i].TENDER_BOQ_ID.Value.ToString(),
                            null, "", false);

                        }
                        else if (tenderBOQ[i].OPERATION_ID == (int)Wrench_Shared.CEnumerator.OperationLogic.OperationTypes.MODIFY_RECORD)
                        {
                            omsParameters = new List<string>();
                            omsParameters.Add(tenderBOQ[i].TENDER_BOQ_ID.Value.ToString());
                            // A modify adds a single SQL bank entry 1004 statement built from the
                            // row's id, plus an audit entry marked MODIFY_RECORD.
                            omsSQLValues.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.TENDER, 1004, omsParameters));
                            // Record the change for audit
                            oTools.AuditChange(oLogDetails,
                            Wrench_Shared.CEnumerator.Objects.TENDER, pnTenderId, pnRevNo, (int)Wrench_Shared.CEnumerator.OperationLogic.OperationTypes.MODIFY_RECORD, Wrench_Shared.CEnumerator.Objects.NONE, -1, -1, "TENDER_BOQ", "", "TENDER_ID = " + pnTenderId.ToString() +
                            " AND TENDER_BOQ_ID = " + tenderBOQ[i].TENDER_BOQ_ID.Value.ToString(),
                            null, "", false);

                        }
                        else if (tenderBOQ[i].OPERATION_ID == (int)Wrench_Shared.CEnumerator.OperationLogic.OperationTypes.NEW_DELETE_RECORD)
                        {
                            // A new row is first checked against TENDER_BOQ for an existing row
                            // with the same TENDER_ID and BOQ_ITEM_ID.
                            oDataSet = new System.Data.DataSet();
                            Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSet, "TENDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, pnTenderId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQ);
                            Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSet, "BOQ_ITEM_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, tenderBOQ[i].BOQ_ITEM_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQ);

                            // The count is taken from the database as it stands before this batch
                            // runs, so rows added earlier in the same loop are not counted.
                            int nCount = oDBManager.GetRowCount("TENDER_BOQ", "TENDER_ID", oDataSet);
                            // Only a count of zero leads to an insert. If tender 42 already has
                            // BOQ item 7, a new row for item 7 adds nothing and produces no audit
                            // entry.
                            if (nCount <= 0)
                            {
                                // The new TENDER_BOQ_ID is obtained before the insert statement is
                                // built, because the insert, the audit where-text and the
                                // follow-up statements all need it.
                                pnTenderBOQId = GetNextId(Wrench_Shared.CEnumerator.Tender.Identifiers.TenderBOQID);

                                // A fresh dataset replaces the count filter and holds the three
                                // column values for the TENDER_BOQ statement. The same dataset is
                                // passed to the audit entry as its data.
                                oDataSet = new System.Data.DataSet();
                                Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSet, "TENDER_BOQ_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, pnTenderBOQId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQ);
                                Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSet, "TENDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, pnTenderId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQ);
                                Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSet, "BOQ_ITEM_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, tenderBOQ[i].BOQ_ITEM_ID.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQ);

                                omsSQLValues.Add(Wrench_SQLBank.CSQLManager.GetSQL("TENDER_BOQ", oDataSet));

                                                           
                                // Record the change for audit
                                oTools.AuditChange(oLogDetails,
                                Wrench_Shared.CEnumerator.Objects.TENDER, pnTenderId, pnRevNo, (int)Wrench_Shared.CEnumerator.OperationLogic.OperationTypes.NEW_DELETE_RECORD, Wrench_Shared.CEnumerator.Objects.NONE, -1, 0, "TENDER_BOQ", "", "TENDER_ID = " + pnTenderId.ToString() +
                                " AND TENDER_BOQ_ID = " + pnTenderBOQId.ToString() +
                                " AND BOQ_ITEM_ID = " + tenderBOQ[i].BOQ_ITEM_ID.Value.ToString(),
                                oDataSet, "", false);

                                // These follow-up statements come after the insert in the list
                                // because they refer to the new id: entry 1004, then entry 1003
                                // with "1" where the delete path passes "0".
                                omsParameters = new List<string>();
                                omsParameters.Add(pnTenderBOQId.ToString());
                                omsSQLValues.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.TENDER, 1004, omsParameters));

                                omsParameters = new List<string>();
                                omsParameters.Add(pnTenderBOQId.ToString());
                                omsParameters.Add("1");
                                omsSQLValues.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.TENDER, 1003, omsParameters));

                            }
                        }
                    }
                }

                // If no row produced a statement, for example when every new item already existed,
                // ExecuteSQL is skipped and the method returns FAILED.
                if (omsSQLValues.Count > 0 && oDBManager.ExecuteSQL(omsSQLValues) == Wrench_Shared.CEnumerator.ReturnCode.SUCCESSFUL)
                {
                    CUtility oUtility = new CUtility(ref moBaton);
                    // Audit entries are logged only after the statements succeed, so the log never
                    // records changes that were not applied.
                    oUtility.LogOperation(oLogDetails);
                    eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.SUCCESSFUL;
                }

            }
            catch (Exception exc)
            {
                // The exception text becomes the parameter of TENDER message 1, and eReturnCode
                // stays FAILED.
                omsErrvalues = new List<string>();
                omsErrvalues.Add(exc.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.TENDER, 1, omsErrvalues), "", -1, -1);
            }

            finally
            {
                // The finally block also runs on the early returns above, so every Entry diagnosis
                // is paired with an Exit.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);

                oDiagnostics = null;
                oDBManager = null;
                omsSQLValues = null;
                oTools = null;

                omsErrvalues = null;
            }

            return eReturnCode;
        }


        /// <summary>
        /// This Method validates the User Inputs for ManageVendor.
        /// </summary>
        /// <returns>Wrench_Shared.CEnumerator.ReturnCode</returns>
        public Wrench_Shared.CEnumerator.ReturnCode ValidateManageVendor(List<Wrench_DataContract.Tender.TenderVendor> tenderVendor)
        {
            // Diagnostics are created outside the try block so the Exit call in finally always has
            // an instance.
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBMgr = null;
            Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

            Wrench_Shared.CEnumerator.ReturnCode eReturnValue = Wrench_Shared.CEnumerator.ReturnCode.FAILED;

            List<string> omsErrValues = null;

            CUtility oUtility = null;

            // pnProjTypeId receives the TENDER_STATUS column and pnMethodology receives CATEGORY.
            // Each keeps -1 if no row is read.
            int pnTenderId = -1;
            int pnProjTypeId = -1;
            int pnOrderId = -1;
            int pnMethodology = -1;
            List<string> omsParameters = null;
            List<Wrench_DataContract.Utilities.SQL> omsSQL;
            System.Data.DataSet pData;
           

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);
                oDBMgr = new Wrench_Utilities.CDBManager(ref moBaton);

                oUtility = new CUtility(ref moBaton);

                // A null list gets TENDER message 2 and FAILED before any lookup.
                if (tenderVendor == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.TENDER, 2, null), "", -1, -1);
                    return eReturnValue;

                }
                // The generic input check runs on the whole list before the first element is read.
                if (oUtility.ValidateInputData<List<Wrench_DataContract.Tender.TenderVendor>>(tenderVendor) == Wrench_Shared.CEnumerator.ReturnCode.FAILED)
                {
                    return eReturnValue;
                }

                //Get the tender details
                if(tenderVendor[0].OPERATION_ID == (int)Wrench_Shared.CEnumerator.OperationLogic.OperationTypes.NEW_VENDOR_RECORD)
                {
                    // For a new vendor record the tender id comes from the caller, and SQL bank
                    // entry 15 supplies ORDER_ID, TENDER_STATUS and CATEGORY.
                    pnTenderId = (int)tenderVendor[0].TENDER_ID;
                    omsParameters = new List<string>();
                    omsParameters.Add(pnTenderId.ToString());
                    omsSQL = new List<Wrench_DataContract.Utilities.SQL> {
                    new Wrench_DataContract.Utilities.SQL
                        {
                            Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.TENDER, 15),
                            Parameter = omsParameters
                        }};
                    pData = new System.Data.DataSet();
                    pData = oDBMgr.GetData(omsSQL, false);
                    if (pData != null && pData.Tables.Count > 0 && pData.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(pData.Tables[0].Rows[0]["ORDER_ID"].ToString(), out pnOrderId);
                        int.TryParse(pData.Tables[0].Rows[0]["TENDER_STATUS"].ToString(), out pnProjTypeId);
                        int.TryParse(pData.Tables[0].Rows[0]["CATEGORY"].ToString(), out pnMethodology);
                    }

                }
                else if(tenderVendor[0].OPERATION_ID == (int)Wrench_Shared.CEnumerator.OperationLogic.OperationTypes.MODIFY_VENDOR_RECORD)
                {
                    omsParameters = new List<string>();
                    // For a modify, the tender is found from the first row's TENDER_VENDOR_ID
                    // through SQL bank entry 11, which also returns TENDER_ID.
                    omsParameters.Add(tenderVendor[0].TENDER_VENDOR_ID.ToString());
                    omsSQL = new List<Wrench_DataContract.Utilities.SQL> {
                    new Wrench_DataContract.Utilities.SQL
                        {
                            Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.TENDER, 11),
                            Parameter = omsParameters
                        }};
                    pData = new System.Data.DataSet();
                    pData = oDBMgr.GetData(omsSQL, false);
                    // With no row, or an operation matching neither branch, every value stays -1.
                    // Status -1 is not APPOINTED_VENDOR, so the team permission check below runs
                    // with tender id -1.
                    if (pData != null && pData.Tables.Count > 0 && pData.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(pData.Tables[0].Rows[0]["TENDER_ID"].ToString(), out pnTenderId);
                        int.TryParse(pData.Tables[0].Rows[0]["ORDER_ID"].ToString(), out pnOrderId);
                        int.TryParse(pData.Tables[0].Rows[0]["TENDER_STATUS"].ToString(), out pnProjTypeId);
                        int.TryParse(pData.Tables[0].Rows[0]["CATEGORY"].ToString(), out pnMethodology);
                    }

                }

                //Security Check
                if (pnProjTypeId != (int)Wrench_Shared.CEnumerator.Tender.Status.APPOINTED_VENDOR)
                {
                    // Any status except APPOINTED_VENDOR requires the EDITVENDORPROCUREMENT team
                    // permission on the tender. AWARDED and CLOSED tenders therefore need this
                    // check and the dashboard check below to pass.
                    if (CanUserDoThisOperation(pnTenderId, Wrench_Shared.CEnumerator.Tender.TeamOperationsPermission.EDITVENDORPROCUREMENT) == Wrench_Shared.CEnumerator.ReturnCode.FAILED)
                    {
                        return eReturnValue;
                    }
                }

                // Purchase order tenders in any of the three appointed-agency warning or expired
                // statuses are rejected with TENDER message 23, which carries the status
                // description.
                if (pnMethodology == (int)Wrench_Shared.CEnumerator.Tender.Category.PURCHASE_ORDER)
                {
                    if (pnProjTypeId == (int)Wrench_Shared.CEnumerator.Tender.Status.APPOINTED_AGENCY_WARNING || pnProjTypeId == (int)Wrench_Shared.CEnumerator.Tender.Status.APPOINTED_AGENCY_STRICTWARNING || pnProjTypeId == (int)Wrench_Shared.CEnumerator.Tender.Status.APPOINTED_AGENCY_EXPIRED)
                    {
                        omsParameters = new List<string>();
                        omsParameters.Add(GetTenderStatusDescription(pnProjTypeId));
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.TENDER,23, omsParameters), "", -1, -1);
                        return eReturnValue;

                    }
                }
                // Appointed-vendor tenders skip the team check and instead need a project
                // dashboard right on the order id: DASHBOARD_PO for purchase orders, DASHBOARD_LOA
                // for agreements. Other categories pass with no security call.
                if (pnProjTypeId == (int)Wrench_Shared.CEnumerator.Tender.Status.APPOINTED_VENDOR)
                {
                    if (pnMethodology == (int)Wrench_Shared.CEnumerator.Tender.Category.PURCHASE_ORDER)
                    {
                        CSecurity oSecurity = new CSecurity(ref moBaton);
                        if (oSecurity.CheckSecurity(Wrench_Shared.CEnumerator.Objects.PROJECTREL, pnOrderId, Wrench_Shared.CEnumerator.Project.Security.DASHBOARD_PO, moBaton.msLoginName) != Wrench_Shared.CEnumerator.SecurityAccess.SUCCESS)
                        {
                            return eReturnValue;
                        }
                    }
                    else if (pnMethodology == (int)Wrench_Shared.CEnumerator.Tender.Category.AGREEMENT)
                    {
                        CSecurity oSecurity = new CSecurity(ref moBaton);
                        if (oSecurity.CheckSecurity(Wrench_Shared.CEnumerator.Objects.PROJECTREL, pnOrderId, Wrench_Shared.CEnumerator.Project.Security.DASHBOARD_LOA, moBaton.msLoginName) != Wrench_Shared.CEnumerator.SecurityAccess.SUCCESS)
                        {
                            return eReturnValue;
                        }
                    }
                }
                else if (pnProjTypeId == (int)Wrench_Shared.CEnumerator.Tender.Status.AWARDED || pnProjTypeId == (int)Wrench_Shared.CEnumerator.Tender.Status.CLOSED)
                {
                    if (pnMethodology == (int)Wrench_Shared.CEnumerator.Tender.Category.PURCHASE_ORDER)
                    {
                        CSecurity oSecurity = new CSecurity(ref moBaton);
                        if (oSecurity.CheckSecurity(Wrench_Shared.CEnumerator.Objects.PROJECTREL, pnOrderId, Wrench_Shared.CEnumerator.Project.Security.DASHBOARD_MODIFYPO, moBaton.msLoginName) != Wrench_Shared.CEnumerator.SecurityAccess.SUCCESS)
                        {
                            return eReturnValue;
                        }
                    }
                    else if (pnMethodology == (int)Wrench_Shared.CEnumerator.Tender.Category.AGREEMENT)
                    {
                        CSecurity oSecurity = new CSecurity(ref moBaton);
                        if (oSecurity.CheckSecurity(Wrench_Shared.CEnumerator.Objects.PROJECTREL, pnOrderId, Wrench_Shared.CEnumerator.Project.Security.DASHBOARD_MODIFYLOA, moBaton.msLoginName) != Wrench_Shared.CEnumerator.SecurityAccess.SUCCESS)
                        {
                            return eReturnValue;
                        }
                    }
                }
                // Reached only when no earlier check returned, so SUCCESSFUL means every
                // applicable check passed.
                eReturnValue = Wrench_Shared.CEnumerator.ReturnCode.SUCCESSFUL;
            }
            catch (Exception exc)
            {
                omsErrValues = new List<string>();
                omsErrValues.Add(exc.Message);

                // The exception text is reported as CUTILITY message 1, and the result stays
                // FAILED.
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CUTILITY, 1, omsErrValues), "", -1, -1);
            }
            finally
            {
                // Runs on every exit path, including the early security returns, so the Entry and
                // Exit diagnostics stay paired.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);

                oDiagnostics = null;

                omsErrValues = null;
            }
            return eReturnValue;

        }


        
    }
}
