/*
 * Works out which revision series a document or global series should advance in and reads the next
 * revision numbers for it; it also removes a document's links to two kinds of related items. The
 * revision lookup reads the document's stored revision state (documents only) and runs one batch
 * of genealogy, order and life-cycle queries. It picks a series from those tables by a fixed
 * priority, works out the current index within that series, and then runs a second batch for the
 * next revision values. That result is added as one row to a DataSet the caller owns, so repeated
 * calls with the same DataSet build up several rows. Each delete method sends its two statements
 * to the database manager as one list and returns 1 on success and -1 on failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;
using Wrench_DataContract.Document;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CDocument
    {
        /// <summary>
        /// Returns Success only when every step up to the final merge completes; each early exit
        /// returns the initial Failure. A null request and an unresolved series also add message 2
        /// to moBaton. oDsResult is both input and output: when it is null or has no tables it is
        /// replaced by an empty copy of this call's result schema, otherwise rows are added to its
        /// first two tables.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode GetRevisionInfoBulkObsoleted(RevisionInfoBulk oDataRequest, ref DataSet oDsResult)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            CDBManager oDBManager = null;
            List<string> oParams = null;
            int iRevSeries = 0;
            // Stays -1 only for a document whose applicable type is neither STATUS nor ORDER;
            // every other path that reaches the final queries overwrites it.
            int iNextIndex = -1;
            string sErrorDesc = string.Empty;
            int iStatusId = 0;
            // Set only when the applicable type is ORDER, and read only by the GetRevisionInfo
            // query, in the slot where the user-revision query takes the status id.
            int iOrderRevSeries = 0;
            List<string> saParams = null;
            string sSQL = string.Empty;
            DataSet dsCount = new DataSet();
            List<string> oSql = null;
            DataSet oDsDocInfo = null;
            DataSet dsGenealogy = null;
            DataSet dsRev = null;
            DataSet dsOrderRev = null;
            int iGenealogyRevSeriesId = -1;
            int iDocUserRevSeriesId = -1;
            int iDocUserRevNoIndex = -1;
            int iDocRevSeriesId = -1;
            int iDocRevNoIndex = -1;
            int iDocId = -1;
            int iDocType = -1;
            int iITApplicableType = -1;
            int iITApplicableTo = -1;
            int iOrderId = -1;
            bool bConsCurStatus = false;
            bool bConsCurOrder = false;
            DataSet dsResultChangeOrder = new DataSet();

            CUtility oUtility = new CUtility(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Failure;

            try
            {
                // The In trace is paired with the Out trace in the finally block, which also runs
                // on each early return inside this try.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.In);

                // Message 2 of the document module is also the one added when no revision series
                // can be resolved further down.
                if (oDataRequest == null)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_DOCUMENT, 2, null, 1), "", -1, -1, "", 1);
                    return eReturnCode;
                }

                // Request fields are copied to locals so later steps can replace the status and
                // order ids with the document's stored values without changing the request.
                iDocId = oDataRequest.OBJECT_ID;
                iDocType = oDataRequest.OBJECT_TYPE_ID;
                iITApplicableType = oDataRequest.DOC_PROPERTY_TYPE;
                iITApplicableTo = oDataRequest.DOC_PROPERTY_ID;
                iOrderId = oDataRequest.ORDER_ID;
                bConsCurStatus = oDataRequest.CONSIDER_CURRENT_DOC_PROPERTY;
                bConsCurOrder = oDataRequest.CONSIDER_CURRENT_DOC_ORDER;

                oDBManager = new CDBManager(ref moBaton);

                dsResultChangeOrder = new DataSet();

                // Validation runs before any query; no message is added here when it fails.
                if (ValidateGetRevisionInfo(iDocType, iDocId, iITApplicableType, iITApplicableTo, iOrderId) == Wrench_Shared.CEnumerator.ReturnCode.Failure)
                {
                    return eReturnCode;
                }

                // For STATUS the applicable-to id is the status id; for ORDER it goes to
                // iOrderRevSeries instead, and the order id itself always comes from ORDER_ID.
                if (iITApplicableType == (int)Wrench_Shared.CEnumerator.TYPE.STATUS)
                {
                    iStatusId = iITApplicableTo;
                }

                if (iITApplicableType == (int)Wrench_Shared.CEnumerator.TYPE.ORDER)
                {
                    iOrderRevSeries = iITApplicableTo;
                }

                // Only documents read stored revision state, so the stored-series fallback after
                // selection exists only for documents.
                if (iDocType == (int)Wrench_Shared.CEnumerator.DocumentObject.DOCUMENT)
                {
                    List<string> oArgList = new List<string>();
                    oArgList.Add(iDocId.ToString());
                    // FilterFields narrows the row to the seven columns that every later read of
                    // DOCUMENT_INFO uses.
                    sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZ_DOCUMENT, (int)Wrench_SQLBank.BIZDocumentSQL.GetDocumentInfo, oArgList), "STATUS_ID,ORDER_ID,USER_REV_SERIES_ID,USER_REV_NO_INDEX,REV_NO_INDEX,REV_SERIES_ID,GENO_KEY");

                    oDsDocInfo = new DataSet();
                    oDsDocInfo = oDBManager.GetData(sSQL);

                    // A missing document row aborts with Failure and no message.
                    if (oDsDocInfo != null && oDsDocInfo.Tables.Count > 0 && oDsDocInfo.Tables[0].Rows.Count > 0)
                    {
                        oDsDocInfo.Tables[0].TableName = "DOCUMENT_INFO";
                    }
                    else
                    {
                        return eReturnCode;
                    }

                    // A zero status id is replaced by the document's current status only when the
                    // request asks for it; otherwise it stays 0 and selection takes the no-status
                    // branches.
                    if (iITApplicableType == (int)Wrench_Shared.CEnumerator.TYPE.STATUS && iStatusId == 0)
                    {
                        if (bConsCurStatus)
                        {
                            int.TryParse(oDsDocInfo.Tables["DOCUMENT_INFO"].Rows[0]["STATUS_ID"].ToString(), out iStatusId);
                        }
                    }

                    // Unlike the status check, this does not depend on the applicable type and
                    // also replaces negative ids. Example: ORDER_ID -1, CONSIDER_CURRENT_DOC_ORDER
                    // true and a stored ORDER_ID of 42 give iOrderId 42; a stored value that does
                    // not parse gives 0, because TryParse writes 0 on failure.
                    if (iOrderId <= 0)
                    {
                        if (bConsCurOrder)
                        {
                            int.TryParse(oDsDocInfo.Tables["DOCUMENT_INFO"].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                        }
                    }

                    // Each stored value becomes 0 when empty or non-numeric. The series ids are
                    // compared with the resolved series below to decide whether the stored index
                    // can be reused.
                    int.TryParse(oDsDocInfo.Tables["DOCUMENT_INFO"].Rows[0]["GENO_KEY"].ToString(), out iGenealogyRevSeriesId);
                    int.TryParse(oDsDocInfo.Tables["DOCUMENT_INFO"].Rows[0]["USER_REV_SERIES_ID"].ToString(), out iDocUserRevSeriesId);
                    int.TryParse(oDsDocInfo.Tables["DOCUMENT_INFO"].Rows[0]["USER_REV_NO_INDEX"].ToString(), out iDocUserRevNoIndex);
                    int.TryParse(oDsDocInfo.Tables["DOCUMENT_INFO"].Rows[0]["REV_SERIES_ID"].ToString(), out iDocRevSeriesId);
                    int.TryParse(oDsDocInfo.Tables["DOCUMENT_INFO"].Rows[0]["REV_NO_INDEX"].ToString(), out iDocRevNoIndex);

                    // The queries are sent as one batch, and each result table's position follows
                    // the order the SQL is added here, which the renaming below relies on.
                    oSql = new List<string>();

                    oArgList = new List<string>();
                    oArgList.Add(iGenealogyRevSeriesId.ToString());
                    // For a document the genealogy lookup is keyed by the document's GENO_KEY.
                    sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZ_DOCUMENT, (int)Wrench_SQLBank.BIZDocumentSQL.GetGenealogyRevisionSeries, oArgList), "REVISION_SERIES_ID AS REV_SERIES_ID");
                    oSql.Add(sSQL);

                    oArgList = new List<string>();
                    oArgList.Add(iOrderId.ToString());
                    // For documents the order query exposes DOC_REV_SERIES_ID under the shared
                    // REV_SERIES_ID alias so every selection check reads one column name; the
                    // global-series branch reads the order's own REV_SERIES_ID.
                    sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZ_CHANGEORDER, (int)Wrench_SQLBank.BIZ_CHANGE_ORDER_SQL.GetChangeOrderRevision, oArgList), "DOC_REV_SERIES_ID AS REV_SERIES_ID");
                    oSql.Add(sSQL);

                    oArgList = new List<string>();
                    oArgList.Add(iStatusId.ToString());
                    // This query runs even when iStatusId is 0, but its LIFE_CYCLE_STATUS_DATA
                    // table is consulted only when the status id is positive.
                    sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZ_REVISIONSERIES, (int)Wrench_SQLBank.BIZ_REVISIONSERIES_SQL.GetCompareLifeCycleRevisionSeries, oArgList), "REV_SERIES_ID,USE_EXT_REV_SERIES");
                    oSql.Add(sSQL);

                    oArgList = new List<string>();
                    oArgList.Add(iStatusId.ToString());
                    oArgList.Add(iOrderId.ToString());
                    // The combined query takes the status id first and the order id second, and
                    // may run with either one at 0.
                    sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZ_CHANGEORDER, (int)Wrench_SQLBank.BIZ_CHANGE_ORDER_SQL.GetLifeCycleStatusRevision, oArgList), "REV_SERIES_ID,USE_EXT_REV_SERIES");
                    oSql.Add(sSQL);

                    dsGenealogy = new DataSet();
                    dsGenealogy = oDBManager.GetData(oSql);

                    // Count > 3 means all four result sets came back; fewer aborts with Failure
                    // and no message.
                    if (dsGenealogy != null && dsGenealogy.Tables.Count > 3)
                    {
                        dsGenealogy.Tables[0].TableName = "GENEALOGY_DATA";
                        dsGenealogy.Tables[1].TableName = "ORDER_MASTER_DATA";
                        dsGenealogy.Tables[2].TableName = "LIFE_CYCLE_STATUS_DATA";
                        dsGenealogy.Tables[3].TableName = "ORDER_LCS_DATA";
                    }
                    else
                    {
                        return eReturnCode;
                    }
                }
                else if (iDocType == (int)Wrench_Shared.CEnumerator.DocumentObject.GLOBAL_SERIES)
                {
                    oSql = new List<string>();

                    List<string> oArgList = new List<string>();
                    // The first query takes no arguments and gives the default series that is used
                    // last in every global-series chain.
                    sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZ_REVISIONSERIES, (int)Wrench_SQLBank.BIZ_REVISIONSERIES_SQL.GetGRSInfo), "REV_SERIES_ID");
                    oSql.Add(sSQL);

                    oArgList = new List<string>();
                    oArgList.Add(iDocId.ToString());
                    // The object id itself keys the genealogy lookup here, since a global series
                    // has no stored GENO_KEY to read.
                    sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZ_DOCUMENT, (int)Wrench_SQLBank.BIZDocumentSQL.GetGenealogyRevisionSeries, oArgList), "REVISION_SERIES_ID AS REV_SERIES_ID");
                    oSql.Add(sSQL);

                    oArgList = new List<string>();
                    oArgList.Add(iOrderId.ToString());
                    sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZ_CHANGEORDER, (int)Wrench_SQLBank.BIZ_CHANGE_ORDER_SQL.GetChangeOrderRevision, oArgList), "REV_SERIES_ID");
                    oSql.Add(sSQL);

                    oArgList = new List<string>();
                    oArgList.Add(iStatusId.ToString());
                    sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZ_REVISIONSERIES, (int)Wrench_SQLBank.BIZ_REVISIONSERIES_SQL.GetCompareLifeCycleRevisionSeries, oArgList), "REV_SERIES_ID,USE_EXT_REV_SERIES");
                    oSql.Add(sSQL);

                    oArgList = new List<string>();
                    oArgList.Add(iStatusId.ToString());
                    oArgList.Add(iOrderId.ToString());
                    sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZ_CHANGEORDER, (int)Wrench_SQLBank.BIZ_CHANGE_ORDER_SQL.GetLifeCycleStatusRevision, oArgList), "REV_SERIES_ID,USE_EXT_REV_SERIES");
                    oSql.Add(sSQL);

                    dsGenealogy = new DataSet();
                    dsGenealogy = oDBManager.GetData(oSql);

                    // Count > 4 requires all five sets; the extra leading table shifts every other
                    // name one position compared with the document branch.
                    if (dsGenealogy != null && dsGenealogy.Tables.Count > 4)
                    {
                        dsGenealogy.Tables[0].TableName = "GLOBAL_REVISION_SERIES_DATA";
                        dsGenealogy.Tables[1].TableName = "GENEALOGY_DATA";
                        dsGenealogy.Tables[2].TableName = "ORDER_MASTER_DATA";
                        dsGenealogy.Tables[3].TableName = "LIFE_CYCLE_STATUS_DATA";
                        dsGenealogy.Tables[4].TableName = "ORDER_LCS_DATA";
                    }
                    else
                    {
                        return eReturnCode;
                    }
                }

                // Each check accepts a table only if it exists, has a row, and its first
                // REV_SERIES_ID is not null and not empty; DBNull turns into an empty string, so
                // it is rejected. The first accepted table in a chain wins, and a value that then
                // fails to parse sets iRevSeries to 0 without trying the next table.
                if (iDocType == (int)Wrench_Shared.CEnumerator.DocumentObject.GLOBAL_SERIES)
                {
                    // Status and order both set: order-plus-status series first, then genealogy,
                    // then the global default. Example: ORDER_LCS_DATA with no rows and
                    // GENEALOGY_DATA holding 7 gives iRevSeries 7.
                    if (iStatusId > 0 && iOrderId > 0)
                    {
                        if (dsGenealogy != null && dsGenealogy.Tables.Count > 0 && dsGenealogy.Tables.Contains("ORDER_LCS_DATA") && dsGenealogy.Tables["ORDER_LCS_DATA"].Rows.Count > 0 && dsGenealogy.Tables["ORDER_LCS_DATA"].Rows[0]["REV_SERIES_ID"] != null && dsGenealogy.Tables["ORDER_LCS_DATA"].Rows[0]["REV_SERIES_ID"].ToString().Length > 0)
                        {
                            int.TryParse(dsGenealogy.Tables["ORDER_LCS_DATA"].Rows[0]["REV_SERIES_ID"].ToString(), out iRevSeries);
                        }
                        else if (dsGenealogy != null && dsGenealogy.Tables.Count > 0 && dsGenealogy.Tables.Contains("GENEALOGY_DATA") && dsGenealogy.Tables["GENEALOGY_DATA"].Rows.Count > 0 && dsGenealogy.Tables["GENEALOGY_DATA"].Rows[0]["REV_SERIES_ID"] != null && dsGenealogy.Tables["GENEALOGY_DATA"].Rows[0]["REV_SERIES_ID"].ToString().Length > 0)
                        {
                            int.TryParse(dsGenealogy.Tables["GENEALOGY_DATA"].Rows[0]["REV_SERIES_ID"].ToString(), out iRevSeries);
                        }
                        else if (dsGenealogy != null && dsGenealogy.Tables.Count > 0 && dsGenealogy.Tables.Contains("GLOBAL_REVISION_SERIES_DATA") && dsGenealogy.Tables["GLOBAL_REVISION_SERIES_DATA"].Rows.Count > 0 && dsGenealogy.Tables["GLOBAL_REVISION_SERIES_DATA"].Rows[0]["REV_SERIES_ID"] != null && dsGenealogy.Tables["GLOBAL_REVISION_SERIES_DATA"].Rows[0]["REV_SERIES_ID"].ToString().Length > 0)
                        {
                            int.TryParse(dsGenealogy.Tables["GLOBAL_REVISION_SERIES_DATA"].Rows[0]["REV_SERIES_ID"].ToString(), out iRevSeries);
                        }
                    }
                    else if (iStatusId > 0 && iOrderId == 0)
                    {
                        if (dsGenealogy != null && dsGenealogy.Tables.Count > 0 && dsGenealogy.Tables.Contains("LIFE_CYCLE_STATUS_DATA") && dsGenealogy.Tables["LIFE_CYCLE_STATUS_DATA"].Rows.Count > 0 && dsGenealogy.Tables["LIFE_CYCLE_STATUS_DATA"].Rows[0]["REV_SERIES_ID"] != null && dsGenealogy.Tables["LIFE_CYCLE_STATUS_DATA"].Rows[0]["REV_SERIES_ID"].ToString().Length > 0)
                        {
                            int.TryParse(dsGenealogy.Tables["LIFE_CYCLE_STATUS_DATA"].Rows[0]["REV_SERIES_ID"].ToString(), out iRevSeries);
                        }
                        else if (dsGenealogy != null && dsGenealogy.Tables.Count > 0 && dsGenealogy.Tables.Contains("GENEALOGY_DATA") && dsGenealogy.Tables["GENEALOGY_DATA"].Rows.Count > 0 && dsGenealogy.Tables["GENEALOGY_DATA"].Rows[0]["REV_SERIES_ID"] != null && dsGenealogy.Tables["GENEALOGY_DATA"].Rows[0]["REV_SERIES_ID"].ToString().Length > 0)
                        {
                            int.TryParse(dsGenealogy.Tables["GENEALOGY_DATA"].Rows[0]["REV_SERIES_ID"].ToString(), out iRevSeries);
                        }
                        else if (dsGenealogy != null && dsGenealogy.Tables.Count > 0 && dsGenealogy.Tables.Contains("GLOBAL_REVISION_SERIES_DATA") && dsGenealogy.Tables["GLOBAL_REVISION_SERIES_DATA"].Rows.Count > 0 && dsGenealogy.Tables["GLOBAL_REVISION_SERIES_DATA"].Rows[0]["REV_SERIES_ID"] != null && dsGenealogy.Tables["GLOBAL_REVISION_SERIES_DATA"].Rows[0]["REV_SERIES_ID"].ToString().Length > 0)
                        {
                            int.TryParse(dsGenealogy.Tables["GLOBAL_REVISION_SERIES_DATA"].Rows[0]["REV_SERIES_ID"].ToString(), out iRevSeries);
                        }
                    }
                    else if (iStatusId == 0 && iOrderId > 0)
                    {
                        if (dsGenealogy != null && dsGenealogy.Tables.Count > 0 && dsGenealogy.Tables.Contains("ORDER_LCS_DATA") && dsGenealogy.Tables["ORDER_LCS_DATA"].Rows.Count > 0 && dsGenealogy.Tables["ORDER_LCS_DATA"].Rows[0]["REV_SERIES_ID"] != null && dsGenealogy.Tables["ORDER_LCS_DATA"].Rows[0]["REV_SERIES_ID"].ToString().Length > 0)
                        {
                            int.TryParse(dsGenealogy.Tables["ORDER_LCS_DATA"].Rows[0]["REV_SERIES_ID"].ToString(), out iRevSeries);
                        }
                        else if (dsGenealogy != null && dsGenealogy.Tables.Count > 0 && dsGenealogy.Tables.Contains("GENEALOGY_DATA") && dsGenealogy.Tables["GENEALOGY_DATA"].Rows.Count > 0 && dsGenealogy.Tables["GENEALOGY_DATA"].Rows[0]["REV_SERIES_ID"] != null && dsGenealogy.Tables["GENEALOGY_DATA"].Rows[0]["REV_SERIES_ID"].ToString().Length > 0)
                        {
                            int.TryParse(dsGenealogy.Tables["GENEALOGY_DATA"].Rows[0]["REV_SERIES_ID"].ToString(), out iRevSeries);
                        }
                        else if (dsGenealogy != null && dsGenealogy.Tables.Count > 0 && dsGenealogy.Tables.Contains("GLOBAL_REVISION_SERIES_DATA") && dsGenealogy.Tables["GLOBAL_REVISION_SERIES_DATA"].Rows.Count > 0 && dsGenealogy.Tables["GLOBAL_REVISION_SERIES_DATA"].Rows[0]["REV_SERIES_ID"] != null && dsGenealogy.Tables["GLOBAL_REVISION_SERIES_DATA"].Rows[0]["REV_SERIES_ID"].ToString().Length > 0)
                        {
                            int.TryParse(dsGenealogy.Tables["GLOBAL_REVISION_SERIES_DATA"].Rows[0]["REV_SERIES_ID"].ToString(), out iRevSeries);
                        }
                    }
                    else if (iStatusId == 0 && iOrderId == 0)
                    {
                        if (dsGenealogy != null && dsGenealogy.Tables.Count > 0 && dsGenealogy.Tables.Contains("GENEALOGY_DATA") && dsGenealogy.Tables["GENEALOGY_DATA"].Rows.Count > 0 && dsGenealogy.Tables["GENEALOGY_DATA"].Rows[0]["REV_SERIES_ID"] != null && dsGenealogy.Tables["GENEALOGY_DATA"].Rows[0]["REV_SERIES_ID"].ToString().Length > 0)
                        {
                            int.TryParse(dsGenealogy.Tables["GENEALOGY_DATA"].Rows[0]["REV_SERIES_ID"].ToString(), out iRevSeries);
                        }
                        else if (dsGenealogy != null && dsGenealogy.Tables.Count > 0 && dsGenealogy.Tables.Contains("GLOBAL_REVISION_SERIES_DATA") && dsGenealogy.Tables["GLOBAL_REVISION_SERIES_DATA"].Rows.Count > 0 && dsGenealogy.Tables["GLOBAL_REVISION_SERIES_DATA"].Rows[0]["REV_SERIES_ID"] != null && dsGenealogy.Tables["GLOBAL_REVISION_SERIES_DATA"].Rows[0]["REV_SERIES_ID"].ToString().Length > 0)
                        {
                            int.TryParse(dsGenealogy.Tables["GLOBAL_REVISION_SERIES_DATA"].Rows[0]["REV_SERIES_ID"].ToString(), out iRevSeries);
                        }
                    }
                }

                // Documents have no global default and, for STATUS, no genealogy fallback. If
                // nothing is chosen iRevSeries stays 0 and the document's stored series is used
                // instead.
                if (iDocType == (int)Wrench_Shared.CEnumerator.DocumentObject.DOCUMENT)
                {
                    if (iITApplicableType == (int)Wrench_Shared.CEnumerator.TYPE.ORDER)
                    {
                        // For ORDER the order's document series wins only when an order id is set
                        // and the order has one; otherwise the genealogy series is used.
                        if (iOrderId > 0 && dsGenealogy != null && dsGenealogy.Tables.Count > 0 && dsGenealogy.Tables.Contains("ORDER_MASTER_DATA") && dsGenealogy.Tables["ORDER_MASTER_DATA"].Rows.Count > 0 && dsGenealogy.Tables["ORDER_MASTER_DATA"].Rows[0]["REV_SERIES_ID"] != null && dsGenealogy.Tables["ORDER_MASTER_DATA"].Rows[0]["REV_SERIES_ID"].ToString().Length > 0)
                        {
                            int.TryParse(dsGenealogy.Tables["ORDER_MASTER_DATA"].Rows[0]["REV_SERIES_ID"].ToString(), out iRevSeries);
                        }
                        else if (dsGenealogy != null && dsGenealogy.Tables.Count > 0 && dsGenealogy.Tables.Contains("GENEALOGY_DATA") && dsGenealogy.Tables["GENEALOGY_DATA"].Rows.Count > 0 && dsGenealogy.Tables["GENEALOGY_DATA"].Rows[0]["REV_SERIES_ID"] != null && dsGenealogy.Tables["GENEALOGY_DATA"].Rows[0]["REV_SERIES_ID"].ToString().Length > 0)
                        {
                            int.TryParse(dsGenealogy.Tables["GENEALOGY_DATA"].Rows[0]["REV_SERIES_ID"].ToString(), out iRevSeries);
                        }
                    }
                    else if (iITApplicableType == (int)Wrench_Shared.CEnumerator.TYPE.STATUS)
                    {
                        // For STATUS one table is consulted per case: order-plus-status when both
                        // ids are set, life-cycle status when only the status is set, and the
                        // order's series when only the order is set. With neither set, nothing is
                        // chosen here.
                        if (iStatusId > 0 && iOrderId > 0)
                        {
                            if (dsGenealogy != null && dsGenealogy.Tables.Count > 0 && dsGenealogy.Tables.Contains("ORDER_LCS_DATA") && dsGenealogy.Tables["ORDER_LCS_DATA"].Rows.Count > 0 && dsGenealogy.Tables["ORDER_LCS_DATA"].Rows[0]["REV_SERIES_ID"] != null && dsGenealogy.Tables["ORDER_LCS_DATA"].Rows[0]["REV_SERIES_ID"].ToString().Length > 0)
                            {
                                int.TryParse(dsGenealogy.Tables["ORDER_LCS_DATA"].Rows[0]["REV_SERIES_ID"].ToString(), out iRevSeries);
                            }
                        }
                        else if (iStatusId > 0 && iOrderId == 0)
                        {
                            if (dsGenealogy != null && dsGenealogy.Tables.Count > 0 && dsGenealogy.Tables.Contains("LIFE_CYCLE_STATUS_DATA") && dsGenealogy.Tables["LIFE_CYCLE_STATUS_DATA"].Rows.Count > 0 && dsGenealogy.Tables["LIFE_CYCLE_STATUS_DATA"].Rows[0]["REV_SERIES_ID"] != null && dsGenealogy.Tables["LIFE_CYCLE_STATUS_DATA"].Rows[0]["REV_SERIES_ID"].ToString().Length > 0)
                            {
                                int.TryParse(dsGenealogy.Tables["LIFE_CYCLE_STATUS_DATA"].Rows[0]["REV_SERIES_ID"].ToString(), out iRevSeries);
                            }
                        }
                        else if (iStatusId == 0 && iOrderId > 0)
                        {
                            if (dsGenealogy != null && dsGenealogy.Tables.Count > 0 && dsGenealogy.Tables.Contains("ORDER_MASTER_DATA") && dsGenealogy.Tables["ORDER_MASTER_DATA"].Rows.Count > 0 && dsGenealogy.Tables["ORDER_MASTER_DATA"].Rows[0]["REV_SERIES_ID"] != null && dsGenealogy.Tables["ORDER_MASTER_DATA"].Rows[0]["REV_SERIES_ID"].ToString().Length > 0)
                            {
                                int.TryParse(dsGenealogy.Tables["ORDER_MASTER_DATA"].Rows[0]["REV_SERIES_ID"].ToString(), out iRevSeries);
                            }
                        }
                    }
                }

                // A positive series was resolved from the tables, so the index within it is worked
                // out next. The stored index is reused only when the document already sits in that
                // same series; a different series needs its own lookup.
                if (iRevSeries > 0)
                {
                    if (iDocType == (int)Wrench_Shared.CEnumerator.DocumentObject.DOCUMENT)
                    {
                        if (iITApplicableType == (int)Wrench_Shared.CEnumerator.TYPE.STATUS)
                        {
                            // Status-driven revisions use the user revision fields. Example:
                            // stored USER_REV_SERIES_ID 5 and USER_REV_NO_INDEX 3 with iRevSeries
                            // 5 give iNextIndex 3; with iRevSeries 8 the index comes from
                            // GetUserRevisionInfo, or is 0 when that query returns no row.
                            if (iDocUserRevSeriesId != iRevSeries)
                            {
                                oParams = new List<string>();
                                oParams.Add(iDocId.ToString());
                                oParams.Add(iStatusId.ToString());
                                oParams.Add(iOrderId.ToString());
                                oParams.Add(iRevSeries.ToString());
                                sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZ_DOCUMENT, (int)Wrench_SQLBank.BIZDocumentSQL.GetUserRevisionInfo, oParams), "USER_REV_SERIES_ID,USER_REV_NO_INDEX");

                                dsRev = new DataSet();
                                dsRev = oDBManager.GetData(sSQL);

                                if (dsRev != null && dsRev.Tables.Count > 0 && dsRev.Tables[0].Rows.Count > 0)
                                {
                                    // A non-numeric or empty index also ends as 0, the same as
                                    // when no row comes back.
                                    int.TryParse(dsRev.Tables[0].Rows[0]["USER_REV_NO_INDEX"].ToString(), out iNextIndex);
                                }
                                else
                                {
                                    iNextIndex = 0;
                                }
                            }
                            else
                            {
                                iNextIndex = iDocUserRevNoIndex;
                            }
                        }
                        else if (iITApplicableType == (int)Wrench_Shared.CEnumerator.TYPE.ORDER)
                        {
                            // Order-driven revisions use the internal revision fields, comparing
                            // against the stored REV_SERIES_ID and reusing REV_NO_INDEX when they
                            // match.
                            if (iDocRevSeriesId != iRevSeries)
                            {
                                oParams = new List<string>();
                                oParams.Add(iDocId.ToString());
                                oParams.Add(iOrderRevSeries.ToString());
                                oParams.Add(iOrderId.ToString());
                                oParams.Add(iRevSeries.ToString());
                                sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZ_DOCUMENT, (int)Wrench_SQLBank.BIZDocumentSQL.GetRevisionInfo, oParams), "REV_SERIES_ID,REV_NO_INDEX");

                                dsRev = new DataSet();
                                dsRev = oDBManager.GetData(sSQL);

                                if (dsRev != null && dsRev.Tables.Count > 0 && dsRev.Tables[0].Rows.Count > 0)
                                {
                                    int.TryParse(dsRev.Tables[0].Rows[0]["REV_NO_INDEX"].ToString(), out iNextIndex);
                                }
                                else
                                {
                                    iNextIndex = 0;
                                }
                            }
                            else
                            {
                                iNextIndex = iDocRevNoIndex;
                            }
                        }
                    }
                    else if (iDocType == (int)Wrench_Shared.CEnumerator.DocumentObject.GLOBAL_SERIES)
                    {
                        // A global series always starts at index 0 once a series is found.
                        iNextIndex = 0;
                    }
                }
                else if (iDocType == (int)Wrench_Shared.CEnumerator.DocumentObject.DOCUMENT)
                {
                    if (iITApplicableType == (int)Wrench_Shared.CEnumerator.TYPE.STATUS)
                    {
                        int.TryParse(oDsDocInfo.Tables["DOCUMENT_INFO"].Rows[0]["USER_REV_SERIES_ID"].ToString(), out iRevSeries);
                        int.TryParse(oDsDocInfo.Tables["DOCUMENT_INFO"].Rows[0]["USER_REV_NO_INDEX"].ToString(), out iNextIndex);
                    }
                    else if (iITApplicableType == (int)Wrench_Shared.CEnumerator.TYPE.ORDER)
                    {
                        int.TryParse(oDsDocInfo.Tables["DOCUMENT_INFO"].Rows[0]["REV_SERIES_ID"].ToString(), out iRevSeries);
                        int.TryParse(oDsDocInfo.Tables["DOCUMENT_INFO"].Rows[0]["REV_NO_INDEX"].ToString(), out iNextIndex);
                    }
                }
                else
                {
                    // Reached for a global series, or any other object type, when no series could
                    // be resolved.
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_DOCUMENT, 2, null, 1), "", -1, -1, "", 1);
                    return eReturnCode;
                }


                // The second batch reads the series' next revision after the index, then the
                // document's own next revision in that series. Their result sets land in tables 0
                // and 1 in this order. Neither SQL passes through FilterFields, so every returned
                // column is kept.
                saParams = new List<string>();
                oParams = new List<string>();
                oParams.Add(iRevSeries.ToString());
                oParams.Add(iNextIndex.ToString());
                sSQL = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZ_REVISIONSERIES, (int)Wrench_SQLBank.BIZ_REVISIONSERIES_SQL.GetNextRevision, oParams);
                saParams.Add(sSQL);

                oParams = new List<string>();
                oParams.Add(iDocId.ToString());
                oParams.Add(iRevSeries.ToString());
                sSQL = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZ_DOCUMENT, (int)Wrench_SQLBank.BIZDocumentSQL.GetDocumentNextRevision, oParams);
                saParams.Add(sSQL);

                dsCount = new DataSet();
                dsCount = oDBManager.GetData(saParams);

                if (dsCount != null && dsCount.Tables.Count > 0)
                {
                    // The three columns are added before any value is set, so they exist in the
                    // schema even when no rows came back. A Clone into oDsResult later carries
                    // them as well.
                    dsCount.Tables[0].Columns.Add("NEXT_INTERNAL_REV_NO", typeof(string));
                    dsCount.Tables[0].Columns.Add("NEXT_EXTERNAL_REV_NO", typeof(string));
                    dsCount.Tables[0].Columns.Add("PROCESS_ID", typeof(int));
                    dsCount.Tables[0].TableName = "REVISION_DTL";

                    if (dsCount.Tables[0].Rows.Count > 0)
                    {
                        // Each row merged into oDsResult carries the PROCESS_ID of the request
                        // that produced it.
                        dsCount.Tables[0].Rows[0]["PROCESS_ID"] = oDataRequest.PROCESS_ID;
                    }

                    // The next numbers are copied from table 1's INTERNAL_REV_NO and
                    // EXTERNAL_REV_NO; when table 1 has no row they stay DBNull.
                    if (dsCount.Tables[0].Rows.Count > 0 && dsCount.Tables.Count > 1 && dsCount.Tables[1].Rows.Count > 0)
                    {
                        dsCount.Tables[0].Rows[0]["NEXT_INTERNAL_REV_NO"] = dsCount.Tables[1].Rows[0]["INTERNAL_REV_NO"];
                        dsCount.Tables[0].Rows[0]["NEXT_EXTERNAL_REV_NO"] = dsCount.Tables[1].Rows[0]["EXTERNAL_REV_NO"];
                    }
                }
                else
                {
                    // A batch with no tables aborts with Failure and no message.
                    return eReturnCode;
                }

                if (dsCount != null && dsCount.Tables.Count > 0)
                {
                    if (oDsResult == null || (oDsResult != null && oDsResult.Tables.Count == 0))
                    {
                        // Clone copies only the schema, so the first call seeds oDsResult with
                        // empty tables laid out like this batch, and every call then adds rows to
                        // them.
                        oDsResult = dsCount.Clone();
                    }

                    if (dsCount.Tables[0].Rows.Count > 0)
                    {
                        // Only the first row of each table is merged. ImportRow matches columns by
                        // name in the target table.
                        oDsResult.Tables[0].ImportRow(dsCount.Tables[0].Rows[0]);
                    }

                    if (dsCount.Tables.Count > 1 && dsCount.Tables[1].Rows.Count > 0)
                    {
                        // This writes to oDsResult's second table, which a clone made by an
                        // earlier call provides when that call's batch returned two tables.
                        oDsResult.Tables[1].ImportRow(dsCount.Tables[1].Rows[0]);
                    }
                }

                // Success is set only after the merge, so an exception anywhere above still
                // returns Failure.
                eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Success;
            }
            catch (Exception excep)
            {
                // An exception is reported as message 1 with its text as the argument. oDsResult
                // may already have been replaced by the clone or have rows added by then.
                List<string> oArgList = new List<string>();
                oArgList.Add(excep.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_DOCUMENT, 1, oArgList, 1), "", -1, -1, "", 1);
            }
            finally
            {
                // The Out trace runs on every exit, matching the In trace at the start.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Out);

                // Setting the locals to null only drops the references; it does not dispose the
                // DataSets or the database manager.
                oDiagnostics = null;
                oDBManager = null;
                oParams = null;
                oSql = null;
                sSQL = string.Empty;
                dsCount = null;
                saParams = null;
                oDsDocInfo = null;
                dsGenealogy = null;
                dsRev = null;
                dsOrderRev = null;
            }

            return eReturnCode;
        }

        #region Delete Operations

        /// <summary>
        /// Removes a document's link to the item identified by iCRId. Returns 1 when the database
        /// manager reports Success for the two-statement batch, and -1 when it does not or when an
        /// exception is thrown.
        /// </summary>
        public int RemoveRelatedItemCR(int iCRId, int iDocId, ref string sErr)
        {
            CDBManager oDBManager = null;
            List<string> oSQL = null;
            int iReturn = -1;

            try
            {
                oSQL = new List<string>();
                oDBManager = new CDBManager(ref moBaton);

                // Request rows are deleted first because they are found through a join on
                // CR_OBJECTS. Deleting the CR_OBJECTS rows first would leave nothing to join, and
                // the request rows would remain.
                oSQL.Add("DELETE CRR" + "\r\n" +
                            "FROM CR_REQUESTS CRR" + "\r\n" +
                            "INNER JOIN CR_OBJECTS CRO ON CRO.CR_OBJ_ID = CRR.CR_OBJ_ID" + "\r\n" +
                            "WHERE CRR.CR_ID = " + iCRId + " AND CRO.OBJECT_ID = " + iDocId + " AND CRO.OBJECT_TYPE = " + (int)Wrench_Shared.CEnumerator.DocumentObject.DOCUMENT);

                // Then removes the link rows themselves for the same item and document, filtering
                // on OBJECT_TYPE 0.
                oSQL.Add("DELETE FROM CR_OBJECTS WHERE OBJECT_TYPE = 0 AND OBJECT_ID = " + iDocId.ToString() + " AND CR_ID = " + iCRId);

                // A non-Success result adds message 26 of the related-items module and returns -1.
                if (oDBManager.ExecuteSQL(oSQL) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_RELATEDITEMS, 26, null, 1), "", -1, -1, "", 1);
                    return iReturn;
                }

                iReturn = 1;
            }
            catch (Exception oExcep)
            {
                // An exception adds its raw message text rather than a catalogue message, and -1
                // is returned.
                this.moBaton.Messages.Add(oExcep.Message);
            }
            finally
            {
                oDBManager = null;
                oSQL = null;
            }

            return iReturn;
        }

        /// <summary>
        /// Removes a document's link to the item identified by iCNId from two tables in one batch.
        /// Returns 1 on Success and -1 on failure or exception, in the same way as
        /// RemoveRelatedItemCR.
        /// </summary>
        public int RemoveRelatedItemCN(int iCNId, int iDocId, ref string sErr)
        {
            CDBManager oDBManager = null;
            List<string> oSQL = null;
            int iReturn = -1;

            try
            {
                oDBManager = new CDBManager(ref moBaton);
                oSQL = new List<string>();

                // Neither statement depends on rows in the other's table, so their order does not
                // change which rows are removed. Both filter on OBJECT_TYPE 0 and the document id.
                oSQL.Add("DELETE FROM DCN_OBJECTS WHERE OBJECT_TYPE = 0 AND OBJECT_ID = " + iDocId + " AND DCN_ID = " + iCNId);
                oSQL.Add("DELETE FROM DCN_REQUEST_DET WHERE DCN_ID = " + iCNId + " AND OBJECT_TYPE = 0 AND OBJECT_ID = " + iDocId);

                // A non-Success result adds message 26 of the related-items module and returns -1.
                if (oDBManager.ExecuteSQL(oSQL) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_RELATEDITEMS, 26, null, 1), "", -1, -1, "", 1);
                    return iReturn;
                }

                iReturn = 1;
            }
            catch (Exception oExcep)
            {
                // As in RemoveRelatedItemCR, an exception adds only its message text and -1 is
                // returned.
                this.moBaton.Messages.Add(oExcep.Message);
            }
            finally
            {
                oDBManager = null;
                oSQL = null;
            }

            return iReturn;
        }

        #endregion

    }
}
