/*
 * Works out, for a document or an order, which revision series applies and which revision numbers
 * are current and next in it. The result is returned as a REVISION_DTL table with at most one row.
 * GetRevisionInfo validates the request. For a document it first reads the document's stored
 * status, order, genealogy key and series/index columns. For either object type it then runs one
 * batched query and names the result tables by position. A priority chain over those tables picks
 * the series ID. The index within that series comes from the document row or from a dedicated
 * lookup, and the revisions at that index and the next one fill the row. Problems set
 * ERROR_INVALID_PARAMETER on moBaton.Messages and return an empty response, and exceptions become
 * a message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Document;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CDocument
    {
        /// <summary>
        /// Returns the converted revision table. Outcome is reported through
        /// moBaton.Messages.ProcessStatus, which is set to SUCCESS only at the very end. Every
        /// early exit and any exception return the empty DataResponse created below.
        /// </summary>
        public DataResponse GetRevisionInfo(RevisionInfoRequest oDataRequest)
        {
            // Entry is recorded at the start of the try block and Exit in finally, so both are
            // logged on every return path, early ones included.
            CDiagnostics oStackTrace = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> oAuditParams = null;
            // Stays 0 unless a source row yields a parsable series ID. A value of 0 at the check
            // after the chain sends a document to its stored series, and makes an order fail.
            int iRevSeriesID = 0;
            string sMessage = string.Empty;
            int iLCS_ID = 0;
            int iOrderId = 0;
            List<string> oParams = null;
            string sSQL = string.Empty;
            // Replaced by the query result in the document branch. For an order it stays this
            // empty set, but it is only read on document paths.
            DataSet oUserRevNoDataSet = new DataSet("USER_REV_NO_DATASET");
            List<string> oSqls = null;
            DataSet oMasterDataSet = null;
            DataSet oUserRevNoLatestDataSet = null;
            DataSet oRevNoLatestDataSet = null;
            // These -1 values survive only on the order path. On the document path int.TryParse
            // writes 0 into them when a column is empty or not numeric, so a document without
            // genealogy data compares against 0, not -1.
            int iGenealogyKey = -1;
            int iRevSeriesIDFromGenealogy = -1;
            int iRevNoIndexFromGenealogy = -1;
            int iUserRevSeriesIDFromGenealogy = -1;
            int iUserRevNoIndexFromGenealogy = -1;
            DataResponse oDataResponse = new DataResponse();
            int iObjectId = -1;
            int iObjectTypeId = -1;
            int iPropertyType = -1;
            int iPropertyId = -1;
            // Despite its name this holds the request's ORDER_ID, and it is passed as the order
            // parameter to every order query below.
            int iGivenLcsId = -1;
            bool bConsiderCurLcs = false;
            bool bConsiderCurOrder = false;
            DataSet oDataSet = new DataSet();
            CUtility oUtility = new CUtility(ref moBaton);
            // Index within the resolved series, and -1 means none was found. Both revision queries
            // clamp a negative value before use.
            int iRevNoIdxFromRevNoSeriesPair = -1;
            DataSet oResultDataSet = null;
            try
            {
                oStackTrace.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // A null request only adds a message. ProcessStatus is not set here, so callers
                // must check the messages as well as the status.
                if (oDataRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, (int)CEnumerator.DocumentMessages.ENGLISH.DOCUMENT_DATA_REQ_CANNOT_BE_NULL));
                    return oDataResponse;
                }
                iObjectId = oDataRequest.OBJECT_ID;
                iObjectTypeId = oDataRequest.OBJECT_TYPE_ID;
                iPropertyType = oDataRequest.DOC_PROPERTY_TYPE;
                iPropertyId = oDataRequest.DOC_PROPERTY_ID;
                iGivenLcsId = oDataRequest.ORDER_ID;
                bConsiderCurLcs = oDataRequest.CONSIDER_CURRENT_DOC_PROPERTY;
                bConsiderCurOrder = oDataRequest.CONSIDER_CURRENT_DOC_ORDER;

                oDBManager = new CDBManager(ref moBaton);
                oDataSet = new DataSet();

                // Only the ERROR_INVALID_PARAMETER return code stops the call. Any other code from
                // the validator lets processing continue.
                if (ValidateGetRevisionInfo(iObjectTypeId, iObjectId, iPropertyType, iPropertyId, iGivenLcsId) == CEnumerator.ReturnCode.ERROR_INVALID_PARAMETER)
                {
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.ERROR_INVALID_PARAMETER;
                    return oDataResponse;
                }

                // The property ID goes into iLCS_ID or iOrderId depending on its type, and the
                // other one stays 0. iLCS_ID here can still be 0, which the document branch may
                // replace with the current status.
                if (iPropertyType == (int)CEnumerator.DocPropertyTypes.LIFE_CYCLE_STATUS)
                {
                    iLCS_ID = iPropertyId;
                }

                if (iPropertyType == (int)CEnumerator.DocPropertyTypes.ORDER)
                {
                    iOrderId = iPropertyId;
                }

                // Document path. It needs the document's own row first, because its status, order
                // and genealogy key feed the batched lookups.
                if (iObjectTypeId == (int)CEnumerator.DataObjectTypes.DOCUMENT)
                {
                    oParams = new List<string>();
                    oParams.Add(iObjectId.ToString());
                    // The column names listed here are exactly the ones read from DOCUMENT_INFO
                    // below and in the fallback after the chain. Keep both lists in step.
                    sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, (int)CEnumerator.DocumentSQLs.S_DOC_INFO_BY_DOC_ID, oParams), "STATUS_ID,ORDER_ID,USER_REV_SERIES_ID,USER_REV_NO_INDEX,REV_NO_INDEX,REV_SERIES_ID,GENO_KEY,USER_REV_NO_VALUE,REV_NO_VALUE");

                    oUserRevNoDataSet = new DataSet();
                    oUserRevNoDataSet = oDBManager.GetData(sSQL, false);

                    // A missing or empty result means the document ID matched nothing, and that is
                    // reported as an invalid parameter.
                    if (oUserRevNoDataSet != null && oUserRevNoDataSet.Tables.Count > 0 && oUserRevNoDataSet.Tables[0].Rows.Count > 0)
                    {
                        // The table is renamed so the reads below can address it as DOCUMENT_INFO.
                        oUserRevNoDataSet.Tables[0].TableName = "DOCUMENT_INFO";
                    }
                    else
                    {
                        moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.ERROR_INVALID_PARAMETER;
                        return oDataResponse;
                    }

                    // The document's current status is used only when the status property was
                    // requested with ID 0 and the caller asked to consider the current one.
                    // Example: property ID 0, flag set, STATUS_ID 7 gives iLCS_ID 7. With the flag
                    // clear, iLCS_ID stays 0.
                    if (iPropertyType == (int)CEnumerator.DocPropertyTypes.LIFE_CYCLE_STATUS && iLCS_ID == 0)
                    {
                        if (bConsiderCurLcs)
                        {
                            int.TryParse(oUserRevNoDataSet.Tables["DOCUMENT_INFO"].Rows[0]["STATUS_ID"].ToString(), out iLCS_ID);
                        }
                    }

                    // Same substitution for the order. When no order was given and
                    // CONSIDER_CURRENT_DOC_ORDER is set, the document's stored ORDER_ID is used.
                    if (iGivenLcsId <= 0)
                    {
                        if (bConsiderCurOrder)
                        {
                            int.TryParse(oUserRevNoDataSet.Tables["DOCUMENT_INFO"].Rows[0]["ORDER_ID"].ToString(), out iGivenLcsId);
                        }
                    }

                    // These stored values serve two purposes. They are compared with the resolved
                    // series to decide whether an index lookup is needed, and they are the
                    // fallback when no series is resolved.
                    int.TryParse(oUserRevNoDataSet.Tables["DOCUMENT_INFO"].Rows[0]["GENO_KEY"].ToString(), out iGenealogyKey);
                    int.TryParse(oUserRevNoDataSet.Tables["DOCUMENT_INFO"].Rows[0]["USER_REV_SERIES_ID"].ToString(), out iUserRevSeriesIDFromGenealogy);
                    int.TryParse(oUserRevNoDataSet.Tables["DOCUMENT_INFO"].Rows[0]["USER_REV_NO_INDEX"].ToString(), out iUserRevNoIndexFromGenealogy);
                    int.TryParse(oUserRevNoDataSet.Tables["DOCUMENT_INFO"].Rows[0]["REV_SERIES_ID"].ToString(), out iRevSeriesIDFromGenealogy);
                    int.TryParse(oUserRevNoDataSet.Tables["DOCUMENT_INFO"].Rows[0]["REV_NO_INDEX"].ToString(), out iRevNoIndexFromGenealogy);

                    // Four queries run as one batch. Their order must match the positional
                    // renaming after GetData: genealogy, order, status, then status-with-order.
                    oSqls = new List<string>();
                    oParams = new List<string>();
                    oParams.Add(iGenealogyKey.ToString());
                    // The genealogy query is keyed by the document's GENO_KEY. Its column is
                    // aliased to REV_SERIES_ID so every source is read through the same column
                    // name in the chain.
                    sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, (int)CEnumerator.DocumentSQLs.S_REV_SERIES_FROM_GENO_BY_LCS, oParams), "REVISION_SERIES_ID AS REV_SERIES_ID");

                    oSqls.Add(sSQL);

                    oParams = new List<string>();
                    oParams.Add(iGivenLcsId.ToString());
                    // The order's document series column is aliased to REV_SERIES_ID for the same
                    // reason.
                    sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ORDER, (int)CEnumerator.OrderSQLs.S_REV_SERIES_BY_ORDER_ID, oParams), "DOC_REV_SERIES_ID AS REV_SERIES_ID");

                    oSqls.Add(sSQL);

                    oParams = new List<string>();
                    oParams.Add(iLCS_ID.ToString());
                    sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ADMINISTRATION, (int)CEnumerator.AdministrationSQLs.S_LCS_BY_LCS_ID, oParams), "REV_SERIES_ID,USE_EXT_REV_SERIES");

                    oSqls.Add(sSQL);

                    oParams = new List<string>();
                    oParams.Add(iLCS_ID.ToString());
                    oParams.Add(iGivenLcsId.ToString());
                    // Parameters are the status ID then the order ID. Both may be 0 here, in which
                    // case this table and the status table are expected to be empty and are
                    // skipped by the chain.
                    sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ORDER, (int)CEnumerator.OrderSQLs.S_LCS_ORDER_BY_LCS_ID_ORDER_ID, oParams), "REV_SERIES_ID,USE_EXT_REV_SERIES");

                    oSqls.Add(sSQL);

                    oMasterDataSet = new DataSet();
                    // The renaming below assumes GetData returns one table per query, in the order
                    // the queries were added.
                    oMasterDataSet = oDBManager.GetData(oSqls, false);

                    // Fewer than four tables means the batch did not return every source, and the
                    // request is rejected.
                    if (oMasterDataSet != null && oMasterDataSet.Tables.Count > 3)
                    {
                        oMasterDataSet.Tables[0].TableName = "GENEALOGY_DATA";
                        oMasterDataSet.Tables[1].TableName = "ORDER_MASTER_DATA";
                        oMasterDataSet.Tables[2].TableName = "LIFE_CYCLE_STATUS_DATA";
                        oMasterDataSet.Tables[3].TableName = "ORDER_LCS_DATA";
                    }
                    else
                    {
                        moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.ERROR_INVALID_PARAMETER;
                        return oDataResponse;
                    }
                }
                else if (iObjectTypeId == (int)CEnumerator.DataObjectTypes.ORDER)
                {
                    oSqls = new List<string>();
                    oParams = new List<string>();
                    sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ADMINISTRATION, (int)CEnumerator.AdministrationSQLs.S_GBL_NON_GBL_REV_SERIES), "REV_SERIES_ID");
                    oSqls.Add(sSQL);

                    oParams = new List<string>();
                    oParams.Add(iObjectId.ToString());
                    // For an order, the genealogy query receives the order's own object ID instead
                    // of a genealogy key.
                    sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, (int)CEnumerator.DocumentSQLs.S_REV_SERIES_FROM_GENO_BY_LCS, oParams), "REVISION_SERIES_ID AS REV_SERIES_ID");

                    oSqls.Add(sSQL);

                    oParams = new List<string>();
                    oParams.Add(iGivenLcsId.ToString());
                    // Here the order query selects REV_SERIES_ID directly, whereas the document
                    // branch selects DOC_REV_SERIES_ID under that alias.
                    sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ORDER, (int)CEnumerator.OrderSQLs.S_REV_SERIES_BY_ORDER_ID, oParams), "REV_SERIES_ID");

                    oSqls.Add(sSQL);

                    oParams = new List<string>();
                    oParams.Add(iLCS_ID.ToString());
                    sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ADMINISTRATION, (int)CEnumerator.AdministrationSQLs.S_LCS_BY_LCS_ID, oParams), "REV_SERIES_ID,USE_EXT_REV_SERIES");

                    oSqls.Add(sSQL);

                    oParams = new List<string>();
                    oParams.Add(iLCS_ID.ToString());
                    oParams.Add(iGivenLcsId.ToString());
                    sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ORDER, (int)CEnumerator.OrderSQLs.S_LCS_ORDER_BY_LCS_ID_ORDER_ID, oParams), "REV_SERIES_ID,USE_EXT_REV_SERIES");

                    oSqls.Add(sSQL);

                    oMasterDataSet = new DataSet();
                    oMasterDataSet = oDBManager.GetData(oSqls, false);

                    // All five tables must be present, because the chain for orders can fall
                    // through to the fifth, GLOBAL_REVISION_SERIES_DATA.
                    if (oMasterDataSet != null && oMasterDataSet.Tables.Count > 4)
                    {
                        oMasterDataSet.Tables[0].TableName = "GLOBAL_REVISION_SERIES_DATA";
                        oMasterDataSet.Tables[1].TableName = "GENEALOGY_DATA";
                        oMasterDataSet.Tables[2].TableName = "ORDER_MASTER_DATA";
                        oMasterDataSet.Tables[3].TableName = "LIFE_CYCLE_STATUS_DATA";
                        oMasterDataSet.Tables[4].TableName = "ORDER_LCS_DATA";
                    }
                    else
                    {
                        moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.ERROR_INVALID_PARAMETER;
                        return oDataResponse;
                    }
                }

                // For an order, the series is taken from the first non-empty source. With both a
                // status and an order it looks at the order-status link, then genealogy, then the
                // global series. With only a status it looks at the status setting first. With
                // only an order it looks at the order's own series. With neither it starts at
                // genealogy. Each step is used only if its first row has a non-empty
                // REV_SERIES_ID. A value that does not parse leaves iRevSeriesID at 0.
                if (iObjectTypeId == (int)CEnumerator.DataObjectTypes.ORDER)
                {
                    if (iLCS_ID > 0 && iGivenLcsId > 0)
                    {
                        // A database null passes the null test, but its ToString is empty, so the
                        // length test is what skips null series values. A negative iLCS_ID matches
                        // none of the four cases and leaves iRevSeriesID at 0.
                        if (oMasterDataSet != null && oMasterDataSet.Tables.Count > 0 && oMasterDataSet.Tables.Contains("ORDER_LCS_DATA") && oMasterDataSet.Tables["ORDER_LCS_DATA"].Rows.Count > 0 && oMasterDataSet.Tables["ORDER_LCS_DATA"].Rows[0]["REV_SERIES_ID"] != null && oMasterDataSet.Tables["ORDER_LCS_DATA"].Rows[0]["REV_SERIES_ID"].ToString().Length > 0)
                        {
                            int.TryParse(oMasterDataSet.Tables["ORDER_LCS_DATA"].Rows[0]["REV_SERIES_ID"].ToString(), out iRevSeriesID);
                        }
                        else if (oMasterDataSet != null && oMasterDataSet.Tables.Count > 0 && oMasterDataSet.Tables.Contains("GENEALOGY_DATA") && oMasterDataSet.Tables["GENEALOGY_DATA"].Rows.Count > 0 && oMasterDataSet.Tables["GENEALOGY_DATA"].Rows[0]["REV_SERIES_ID"] != null && oMasterDataSet.Tables["GENEALOGY_DATA"].Rows[0]["REV_SERIES_ID"].ToString().Length > 0)
                        {
                            int.TryParse(oMasterDataSet.Tables["GENEALOGY_DATA"].Rows[0]["REV_SERIES_ID"].ToString(), out iRevSeriesID);
                        }
                        else if (oMasterDataSet != null && oMasterDataSet.Tables.Count > 0 && oMasterDataSet.Tables.Contains("GLOBAL_REVISION_SERIES_DATA") && oMasterDataSet.Tables["GLOBAL_REVISION_SERIES_DATA"].Rows.Count > 0 && oMasterDataSet.Tables["GLOBAL_REVISION_SERIES_DATA"].Rows[0]["REV_SERIES_ID"] != null && oMasterDataSet.Tables["GLOBAL_REVISION_SERIES_DATA"].Rows[0]["REV_SERIES_ID"].ToString().Length > 0)
                        {
                            int.TryParse(oMasterDataSet.Tables["GLOBAL_REVISION_SERIES_DATA"].Rows[0]["REV_SERIES_ID"].ToString(), out iRevSeriesID);
                        }
                    }
                    else if (iLCS_ID > 0 && iGivenLcsId <= 0)
                    {
                        if (oMasterDataSet != null && oMasterDataSet.Tables.Count > 0 && oMasterDataSet.Tables.Contains("LIFE_CYCLE_STATUS_DATA") && oMasterDataSet.Tables["LIFE_CYCLE_STATUS_DATA"].Rows.Count > 0 && oMasterDataSet.Tables["LIFE_CYCLE_STATUS_DATA"].Rows[0]["REV_SERIES_ID"] != null && oMasterDataSet.Tables["LIFE_CYCLE_STATUS_DATA"].Rows[0]["REV_SERIES_ID"].ToString().Length > 0)
                        {
                            int.TryParse(oMasterDataSet.Tables["LIFE_CYCLE_STATUS_DATA"].Rows[0]["REV_SERIES_ID"].ToString(), out iRevSeriesID);
                        }
                        else if (oMasterDataSet != null && oMasterDataSet.Tables.Count > 0 && oMasterDataSet.Tables.Contains("GENEALOGY_DATA") && oMasterDataSet.Tables["GENEALOGY_DATA"].Rows.Count > 0 && oMasterDataSet.Tables["GENEALOGY_DATA"].Rows[0]["REV_SERIES_ID"] != null && oMasterDataSet.Tables["GENEALOGY_DATA"].Rows[0]["REV_SERIES_ID"].ToString().Length > 0)
                        {
                            int.TryParse(oMasterDataSet.Tables["GENEALOGY_DATA"].Rows[0]["REV_SERIES_ID"].ToString(), out iRevSeriesID);
                        }
                        else if (oMasterDataSet != null && oMasterDataSet.Tables.Count > 0 && oMasterDataSet.Tables.Contains("GLOBAL_REVISION_SERIES_DATA") && oMasterDataSet.Tables["GLOBAL_REVISION_SERIES_DATA"].Rows.Count > 0 && oMasterDataSet.Tables["GLOBAL_REVISION_SERIES_DATA"].Rows[0]["REV_SERIES_ID"] != null && oMasterDataSet.Tables["GLOBAL_REVISION_SERIES_DATA"].Rows[0]["REV_SERIES_ID"].ToString().Length > 0)
                        {
                            int.TryParse(oMasterDataSet.Tables["GLOBAL_REVISION_SERIES_DATA"].Rows[0]["REV_SERIES_ID"].ToString(), out iRevSeriesID);
                        }
                    }
                    else if (iLCS_ID == 0 && iGivenLcsId > 0)
                    {
                        if (oMasterDataSet != null && oMasterDataSet.Tables.Count > 0 && oMasterDataSet.Tables.Contains("ORDER_MASTER_DATA") && oMasterDataSet.Tables["ORDER_MASTER_DATA"].Rows.Count > 0 && oMasterDataSet.Tables["ORDER_MASTER_DATA"].Rows[0]["REV_SERIES_ID"] != null && oMasterDataSet.Tables["ORDER_MASTER_DATA"].Rows[0]["REV_SERIES_ID"].ToString().Length > 0)
                        {
                            int.TryParse(oMasterDataSet.Tables["ORDER_MASTER_DATA"].Rows[0]["REV_SERIES_ID"].ToString(), out iRevSeriesID);
                        }
                        else if (oMasterDataSet != null && oMasterDataSet.Tables.Count > 0 && oMasterDataSet.Tables.Contains("GENEALOGY_DATA") && oMasterDataSet.Tables["GENEALOGY_DATA"].Rows.Count > 0 && oMasterDataSet.Tables["GENEALOGY_DATA"].Rows[0]["REV_SERIES_ID"] != null && oMasterDataSet.Tables["GENEALOGY_DATA"].Rows[0]["REV_SERIES_ID"].ToString().Length > 0)
                        {
                            int.TryParse(oMasterDataSet.Tables["GENEALOGY_DATA"].Rows[0]["REV_SERIES_ID"].ToString(), out iRevSeriesID);
                        }
                        else if (oMasterDataSet != null && oMasterDataSet.Tables.Count > 0 && oMasterDataSet.Tables.Contains("GLOBAL_REVISION_SERIES_DATA") && oMasterDataSet.Tables["GLOBAL_REVISION_SERIES_DATA"].Rows.Count > 0 && oMasterDataSet.Tables["GLOBAL_REVISION_SERIES_DATA"].Rows[0]["REV_SERIES_ID"] != null && oMasterDataSet.Tables["GLOBAL_REVISION_SERIES_DATA"].Rows[0]["REV_SERIES_ID"].ToString().Length > 0)
                        {
                            int.TryParse(oMasterDataSet.Tables["GLOBAL_REVISION_SERIES_DATA"].Rows[0]["REV_SERIES_ID"].ToString(), out iRevSeriesID);
                        }
                    }
                    else if (iLCS_ID == 0 && iGivenLcsId <= 0)
                    {
                        if (oMasterDataSet != null && oMasterDataSet.Tables.Count > 0 && oMasterDataSet.Tables.Contains("GENEALOGY_DATA") && oMasterDataSet.Tables["GENEALOGY_DATA"].Rows.Count > 0 && oMasterDataSet.Tables["GENEALOGY_DATA"].Rows[0]["REV_SERIES_ID"] != null && oMasterDataSet.Tables["GENEALOGY_DATA"].Rows[0]["REV_SERIES_ID"].ToString().Length > 0)
                        {
                            int.TryParse(oMasterDataSet.Tables["GENEALOGY_DATA"].Rows[0]["REV_SERIES_ID"].ToString(), out iRevSeriesID);
                        }
                        else if (oMasterDataSet != null && oMasterDataSet.Tables.Count > 0 && oMasterDataSet.Tables.Contains("GLOBAL_REVISION_SERIES_DATA") && oMasterDataSet.Tables["GLOBAL_REVISION_SERIES_DATA"].Rows.Count > 0 && oMasterDataSet.Tables["GLOBAL_REVISION_SERIES_DATA"].Rows[0]["REV_SERIES_ID"] != null && oMasterDataSet.Tables["GLOBAL_REVISION_SERIES_DATA"].Rows[0]["REV_SERIES_ID"].ToString().Length > 0)
                        {
                            int.TryParse(oMasterDataSet.Tables["GLOBAL_REVISION_SERIES_DATA"].Rows[0]["REV_SERIES_ID"].ToString(), out iRevSeriesID);
                        }
                    }
                }
                else if (iObjectTypeId == (int)CEnumerator.DataObjectTypes.DOCUMENT)
                {
                    if (iPropertyType == (int)CEnumerator.DocPropertyTypes.ORDER)
                    {
                        if (iGivenLcsId > 0 && oMasterDataSet != null && oMasterDataSet.Tables.Count > 0 && oMasterDataSet.Tables.Contains("ORDER_MASTER_DATA") && oMasterDataSet.Tables["ORDER_MASTER_DATA"].Rows.Count > 0 && oMasterDataSet.Tables["ORDER_MASTER_DATA"].Rows[0]["REV_SERIES_ID"] != null && oMasterDataSet.Tables["ORDER_MASTER_DATA"].Rows[0]["REV_SERIES_ID"].ToString().Length > 0)
                        {
                            int.TryParse(oMasterDataSet.Tables["ORDER_MASTER_DATA"].Rows[0]["REV_SERIES_ID"].ToString(), out iRevSeriesID);
                        }
                        else if (oMasterDataSet != null && oMasterDataSet.Tables.Count > 0 && oMasterDataSet.Tables.Contains("GENEALOGY_DATA") && oMasterDataSet.Tables["GENEALOGY_DATA"].Rows.Count > 0 && oMasterDataSet.Tables["GENEALOGY_DATA"].Rows[0]["REV_SERIES_ID"] != null && oMasterDataSet.Tables["GENEALOGY_DATA"].Rows[0]["REV_SERIES_ID"].ToString().Length > 0)
                        {
                            int.TryParse(oMasterDataSet.Tables["GENEALOGY_DATA"].Rows[0]["REV_SERIES_ID"].ToString(), out iRevSeriesID);
                        }
                    }
                    else if (iPropertyType == (int)CEnumerator.DocPropertyTypes.LIFE_CYCLE_STATUS)
                    {
                        // Status with order uses only the status-with-order link. If that row is
                        // missing or empty, iRevSeriesID stays 0 and the document's stored user
                        // series is used later.
                        if (iLCS_ID > 0 && iGivenLcsId > 0)
                        {
                            if (oMasterDataSet != null && oMasterDataSet.Tables.Count > 0 && oMasterDataSet.Tables.Contains("ORDER_LCS_DATA") && oMasterDataSet.Tables["ORDER_LCS_DATA"].Rows.Count > 0 && oMasterDataSet.Tables["ORDER_LCS_DATA"].Rows[0]["REV_SERIES_ID"] != null && oMasterDataSet.Tables["ORDER_LCS_DATA"].Rows[0]["REV_SERIES_ID"].ToString().Length > 0)
                            {
                                int.TryParse(oMasterDataSet.Tables["ORDER_LCS_DATA"].Rows[0]["REV_SERIES_ID"].ToString(), out iRevSeriesID);
                            }
                        }
                        else if (iLCS_ID > 0 && iGivenLcsId <= 0)
                        {
                            if (oMasterDataSet != null && oMasterDataSet.Tables.Count > 0 && oMasterDataSet.Tables.Contains("LIFE_CYCLE_STATUS_DATA") && oMasterDataSet.Tables["LIFE_CYCLE_STATUS_DATA"].Rows.Count > 0 && oMasterDataSet.Tables["LIFE_CYCLE_STATUS_DATA"].Rows[0]["REV_SERIES_ID"] != null && oMasterDataSet.Tables["LIFE_CYCLE_STATUS_DATA"].Rows[0]["REV_SERIES_ID"].ToString().Length > 0)
                            {
                                int.TryParse(oMasterDataSet.Tables["LIFE_CYCLE_STATUS_DATA"].Rows[0]["REV_SERIES_ID"].ToString(), out iRevSeriesID);
                            }
                        }
                        else if (iLCS_ID == 0 && iGivenLcsId > 0)
                        {
                            if (oMasterDataSet != null && oMasterDataSet.Tables.Count > 0 && oMasterDataSet.Tables.Contains("ORDER_MASTER_DATA") && oMasterDataSet.Tables["ORDER_MASTER_DATA"].Rows.Count > 0 && oMasterDataSet.Tables["ORDER_MASTER_DATA"].Rows[0]["REV_SERIES_ID"] != null && oMasterDataSet.Tables["ORDER_MASTER_DATA"].Rows[0]["REV_SERIES_ID"].ToString().Length > 0)
                            {
                                int.TryParse(oMasterDataSet.Tables["ORDER_MASTER_DATA"].Rows[0]["REV_SERIES_ID"].ToString(), out iRevSeriesID);
                            }
                        }
                    }
                }

                // With a resolved series, the next step finds the index within it. Documents reuse
                // their stored index when the series matches and otherwise query it.
                if (iRevSeriesID > 0)
                {
                    if (iObjectTypeId == (int)CEnumerator.DataObjectTypes.DOCUMENT)
                    {
                        if (iPropertyType == (int)CEnumerator.DocPropertyTypes.LIFE_CYCLE_STATUS)
                        {
                            // Example: the stored USER_REV_SERIES_ID is 5 with index 3. If 5 is
                            // resolved, the index is 3. If 8 is resolved, the lookup runs with
                            // document, status, order and series 8, and gives -1 when it returns
                            // no row.
                            if (iUserRevSeriesIDFromGenealogy != iRevSeriesID)
                            {
                                oParams = new List<string>();
                                oParams.Add(iObjectId.ToString());
                                oParams.Add(iLCS_ID.ToString());
                                oParams.Add(iGivenLcsId.ToString());
                                oParams.Add(iRevSeriesID.ToString());
                                sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, (int)CEnumerator.DocumentSQLs.S_DOC_USER_REV_NO_INDEX, oParams), "USER_REV_SERIES_ID,USER_REV_NO_INDEX");

                                oUserRevNoLatestDataSet = new DataSet();
                                oUserRevNoLatestDataSet = oDBManager.GetData(sSQL, false);
                                if (oUserRevNoLatestDataSet != null && oUserRevNoLatestDataSet.Tables.Count > 0 && oUserRevNoLatestDataSet.Tables[0].Rows.Count > 0)
                                {
                                    // Only the first returned row is used. An unparsable index
                                    // becomes 0, not -1.
                                    int.TryParse(oUserRevNoLatestDataSet.Tables[0].Rows[0]["USER_REV_NO_INDEX"].ToString(), out iRevNoIdxFromRevNoSeriesPair);
                                }
                                else
                                {
                                    iRevNoIdxFromRevNoSeriesPair = -1;
                                }
                            }
                            else
                            {
                                iRevNoIdxFromRevNoSeriesPair = iUserRevNoIndexFromGenealogy;
                            }
                        }
                        else if (iPropertyType == (int)CEnumerator.DocPropertyTypes.ORDER)
                        {
                            // Same rule for the internal series, compared with the stored
                            // REV_SERIES_ID. iOrderId is the order property's own ID, and
                            // iGivenLcsId is the possibly substituted order.
                            if (iRevSeriesIDFromGenealogy != iRevSeriesID)
                            {
                                oParams = new List<string>();
                                oParams.Add(iObjectId.ToString());
                                oParams.Add(iOrderId.ToString());
                                oParams.Add(iGivenLcsId.ToString());
                                oParams.Add(iRevSeriesID.ToString());
                                sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, (int)CEnumerator.DocumentSQLs.S_DOC_REV_NO_INDEX, oParams), "REV_SERIES_ID,REV_NO_INDEX");

                                oRevNoLatestDataSet = new DataSet();
                                oRevNoLatestDataSet = oDBManager.GetData(sSQL, false);
                                if (oRevNoLatestDataSet != null && oRevNoLatestDataSet.Tables.Count > 0 && oRevNoLatestDataSet.Tables[0].Rows.Count > 0)
                                {
                                    int.TryParse(oRevNoLatestDataSet.Tables[0].Rows[0]["REV_NO_INDEX"].ToString(), out iRevNoIdxFromRevNoSeriesPair);
                                }
                                else
                                {
                                    iRevNoIdxFromRevNoSeriesPair = -1;
                                }
                            }
                            else
                            {
                                // The series is unchanged, so the document's stored internal index
                                // is current and no query is needed.
                                iRevNoIdxFromRevNoSeriesPair = iRevNoIndexFromGenealogy;
                            }
                        }

                    }
                    else if (iObjectTypeId == (int)CEnumerator.DataObjectTypes.ORDER)
                    {
                        // An order always starts at index 0, so its next revision is looked up at
                        // index 1.
                        iRevNoIdxFromRevNoSeriesPair = 0;
                    }
                }
                else
                {
                    // No series was resolved. A document falls back to the pair stored on itself:
                    // the user pair for the status property, the internal pair for the order
                    // property. Other property types keep series 0 and index -1.
                    if (iObjectTypeId == (int)CEnumerator.DataObjectTypes.DOCUMENT)
                    {
                        if (iPropertyType == (int)CEnumerator.DocPropertyTypes.LIFE_CYCLE_STATUS)
                        {
                            // DOCUMENT_INFO is guaranteed here because the document branch
                            // returned early when that row was missing.
                            int.TryParse(oUserRevNoDataSet.Tables["DOCUMENT_INFO"].Rows[0]["USER_REV_SERIES_ID"].ToString(), out iRevSeriesID);
                            int.TryParse(oUserRevNoDataSet.Tables["DOCUMENT_INFO"].Rows[0]["USER_REV_NO_INDEX"].ToString(), out iRevNoIdxFromRevNoSeriesPair);
                        }
                        else if (iPropertyType == (int)CEnumerator.DocPropertyTypes.ORDER)
                        {
                            int.TryParse(oUserRevNoDataSet.Tables["DOCUMENT_INFO"].Rows[0]["REV_SERIES_ID"].ToString(), out iRevSeriesID);
                            int.TryParse(oUserRevNoDataSet.Tables["DOCUMENT_INFO"].Rows[0]["REV_NO_INDEX"].ToString(), out iRevNoIdxFromRevNoSeriesPair);
                        }
                    }
                    else
                    {
                        // For an order, failing to resolve a series ends the call. It adds the
                        // same message used for a null request and sets ERROR_INVALID_PARAMETER.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, (int)CEnumerator.DocumentMessages.ENGLISH.DOCUMENT_DATA_REQ_CANNOT_BE_NULL));
                        moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.ERROR_INVALID_PARAMETER;
                        return oDataResponse;
                    }
                }

                // The current revision is fetched at the resolved index, clamped so that -1
                // becomes 0. Example: index 3 queries index 3, and index -1 queries index 0.
                oSqls = new List<string>();
                oParams = new List<string>();
                DataSet oDataSet1 = new DataSet();
                DataTable oAdvRevInfoDs = new DataTable();
                DataSet oNextRevDataSet = new DataSet();
                oParams.Add(iRevSeriesID.ToString());
                oParams.Add((iRevNoIdxFromRevNoSeriesPair < 0 ? 0 : iRevNoIdxFromRevNoSeriesPair).ToString());
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.ADMINISTRATION, (int)CEnumerator.AdministrationSQLs.S_ORDER_REV_NO_BY_INDEX, oParams);
                oSqls.Add(sSQL);
                // Only a document with the status property adds a second batch query, for the
                // document's user revision in the resolved series. Its first row later replaces
                // the NEXT values.
                if (iObjectTypeId == (int)CEnumerator.DataObjectTypes.DOCUMENT && iPropertyType == (int)CEnumerator.DocPropertyTypes.LIFE_CYCLE_STATUS)
                {
                    oParams = new List<string>();
                    oParams.Add(iObjectId.ToString());
                    oParams.Add(iRevSeriesID.ToString());
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, (int)CEnumerator.DocumentSQLs.S_DOC_REV_NO_USER_BY_INDEX, oParams);
                    oSqls.Add(sSQL);
                }
                oParams = new List<string>();
                oParams.Add(iRevSeriesID.ToString());
                // The next index is one past the current one, but a missing index (-1) maps to 0
                // rather than 0 plus 1. Example: index 3 queries index 4. Index -1 queries index
                // 0, the same index as the current query.
                oParams.Add((iRevNoIdxFromRevNoSeriesPair < 0 ? 0 : iRevNoIdxFromRevNoSeriesPair + 1).ToString());
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.ADMINISTRATION, (int)CEnumerator.AdministrationSQLs.S_ORDER_REV_NO_BY_INDEX, oParams);
                // This query runs on its own rather than in the batch, so batch table 0 stays the
                // current revision and table 1 the user revision.
                oNextRevDataSet = oDBManager.GetData(sSQL, false);

                oResultDataSet = new DataSet();
                oResultDataSet = oDBManager.GetData(oSqls, false);

                // The output table always has these nine columns, even when no row is added.
                // INTERNAL_REV_NO is typed int, while its CURRENT and NEXT counterparts are
                // strings.
                oAdvRevInfoDs.Columns.Add("NEXT_INTERNAL_REV_NO", typeof(string));
                oAdvRevInfoDs.Columns.Add("NEXT_EXTERNAL_REV_NO", typeof(string));
                oAdvRevInfoDs.Columns.Add("NEXT_REV_SERIES_ID", typeof(int));
                oAdvRevInfoDs.Columns.Add("CURRENT_INTERNAL_REV_NO", typeof(string));
                oAdvRevInfoDs.Columns.Add("CURRENT_EXTERNAL_REV_NO", typeof(string));
                oAdvRevInfoDs.Columns.Add("CURRENT_REV_SERIES_ID", typeof(int));
                oAdvRevInfoDs.Columns.Add("REV_SERIES_ID", typeof(int));
                oAdvRevInfoDs.Columns.Add("INTERNAL_REV_NO", typeof(int));
                oAdvRevInfoDs.Columns.Add("EXTERNAL_REV_NO", typeof(string));

                oAdvRevInfoDs.TableName = "REVISION_DTL";
                oDataSet1.Tables.Add(oAdvRevInfoDs);

                // The row is only detached here. It is added at the end only if some column
                // received a non-empty value.
                DataRow oDataRow = oDataSet1.Tables[0].NewRow();

                bool bPutData = false;

                // Having no batch result at all is treated as an invalid parameter. A result with
                // empty tables still continues, and may yield an empty table.
                if (oResultDataSet != null && oResultDataSet.Tables.Count > 0)
                {
                    if (iObjectTypeId == (int)CEnumerator.DataObjectTypes.DOCUMENT)
                    {
                        if (iPropertyType == (int)CEnumerator.DocPropertyTypes.LIFE_CYCLE_STATUS)
                        {
                            // The current and plain revision columns are filled only when the
                            // resolved series equals the series stored on the document: the user
                            // series for the status property, the internal series for the order
                            // property. Other property types always fill them. Orders never do.
                            if (iUserRevSeriesIDFromGenealogy == iRevSeriesID)
                            {
                                bPutData = true;
                            }
                        }
                        else if (iPropertyType == (int)CEnumerator.DocPropertyTypes.ORDER)
                        {
                            if (iRevSeriesIDFromGenealogy == iRevSeriesID)
                            {
                                bPutData = true;
                            }
                        }
                        else
                        {
                            bPutData = true;
                        }

                        // The values come from the first row at the clamped index, while
                        // REV_SERIES_ID and CURRENT_REV_SERIES_ID take the resolved series itself.
                        if (bPutData == true && oResultDataSet.Tables[0].Rows.Count > 0)
                        {
                            oDataRow["INTERNAL_REV_NO"] = oResultDataSet.Tables[0].Rows[0]["INTERNAL_REV_NO"];
                            oDataRow["EXTERNAL_REV_NO"] = oResultDataSet.Tables[0].Rows[0]["EXTERNAL_REV_NO"];
                            oDataRow["REV_SERIES_ID"] = iRevSeriesID;
                            oDataRow["CURRENT_INTERNAL_REV_NO"] = oResultDataSet.Tables[0].Rows[0]["INTERNAL_REV_NO"];
                            oDataRow["CURRENT_EXTERNAL_REV_NO"] = oResultDataSet.Tables[0].Rows[0]["EXTERNAL_REV_NO"];
                            oDataRow["CURRENT_REV_SERIES_ID"] = iRevSeriesID;
                        }
                    }

                    // The separately fetched next revision fills the NEXT columns. For an order,
                    // this is the only data that can reach the row.
                    if (oNextRevDataSet != null && oNextRevDataSet.Tables.Count > 0 && oNextRevDataSet.Tables[0].Rows.Count > 0)
                    {
                        oDataRow["NEXT_INTERNAL_REV_NO"] = oNextRevDataSet.Tables[0].Rows[0]["INTERNAL_REV_NO"];
                        oDataRow["NEXT_EXTERNAL_REV_NO"] = oNextRevDataSet.Tables[0].Rows[0]["EXTERNAL_REV_NO"];
                        oDataRow["NEXT_REV_SERIES_ID"] = iRevSeriesID;
                    }

                    // For a document with the status property, the user revision row from the
                    // second batch table overrides the NEXT values set just above, when that row
                    // exists.
                    if (iObjectTypeId == (int)CEnumerator.DataObjectTypes.DOCUMENT
                        && iPropertyType == (int)CEnumerator.DocPropertyTypes.LIFE_CYCLE_STATUS
                        && oResultDataSet.Tables.Count > 1
                        && oResultDataSet.Tables[1].Rows.Count > 0)
                    {
                        oDataRow["NEXT_INTERNAL_REV_NO"] = oResultDataSet.Tables[1].Rows[0]["INTERNAL_REV_NO"];
                        oDataRow["NEXT_EXTERNAL_REV_NO"] = oResultDataSet.Tables[1].Rows[0]["EXTERNAL_REV_NO"];
                        oDataRow["NEXT_REV_SERIES_ID"] = iRevSeriesID;
                    }

                    if (oDataRow != null)
                    {
                        // Unset columns hold database nulls whose ToString is empty. The row is
                        // therefore added only when at least one value is non-empty. Otherwise
                        // REVISION_DTL is returned with no rows and the status is still SUCCESS.
                        if (oDataRow.ItemArray.Where(x => x.ToString().Length > 0).Count() > 0)
                        {
                            oDataSet1.Tables[0].Rows.Add(oDataRow);
                        }
                    }
                }
                else
                {
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.ERROR_INVALID_PARAMETER;
                    return oDataResponse;
                }
                
                // The whole data set is converted, so the response carries the REVISION_DTL table
                // even when it has no rows.
                oDataResponse = oUtility.ConvertDataSetToDataResponse(oDataSet1);

                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception ex)
            {
                // The exception text is passed as the message parameter. ProcessStatus is left at
                // whatever value was last assigned, and the empty response is returned.
                oAuditParams = new List<string>();
                oAuditParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, (int)CEnumerator.DocumentMessages.ENGLISH.DOCUMENT_GEN_EX_MESSAGE, oAuditParams));
            }
            finally
            {
                // Runs on every exit, including the early returns inside try, so the Exit
                // diagnosis is always recorded before the locals are cleared.
                oStackTrace.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oStackTrace = null;
                oDBManager = null;
                oAuditParams = null;
                oParams = null;
                sSQL = string.Empty;
                oUserRevNoDataSet = null;
                oSqls = null;
                oMasterDataSet = null;
                oUserRevNoLatestDataSet = null;
                oRevNoLatestDataSet = null;
            }
            // Reached after success or after a caught exception. Early returns inside try have
            // already returned their empty response.
            return oDataResponse;
        }
    }
}
