/*
 * Adds file-origin access rows for an object inside one database transaction, and the object type
 * decides the work. For a user report it gives the file the current user's origin, with a share
 * type chosen by the document type. For the IDOC, DOCUMENT, IDOC_DOCUMENT, IDOC_WHOLE_DOCUMENT and
 * INVOICE_DETAIL types, it takes the origin rows returned by escalation queries and passes them to
 * ManageFileOrigin one file at a time, then queues an insert statement. All queued statements run
 * together at the end through ExecuteSQL. The finally block commits only when every step succeeded
 * and otherwise rolls back. Exceptions become baton messages and a Failed result rather than
 * propagating.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_SQLBank;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using static Wrench_Shared.CEnumerator;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CDocument
    {
        /// <summary>
        /// Returns Success only when the chosen branch, every ManageFileOrigin call, the batched
        /// ExecuteSQL and the commit all succeed; every other path returns Failed. iObjectID must
        /// be positive and iObjectType non-negative. An iObjectType that matches none of the
        /// branches still starts and commits a transaction with no statements in it.
        /// </summary>
        public CEnumerator.ReturnCode CreateDocUserOriginAccess(int iObjectID, int iObjectType)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            List<string> asAuditParameter;
            string sSQL = string.Empty;
            // iPartialChangePrtFileIdCount comes from the COUNT column of the first result table
            // and decides whether an insert is queued; it stays -1 when that table is empty or
            // missing.
            int iPartialChangePrtFileIdCount = -1, iVersionNo = -1, iNextDocId = -1, iFileId = -1, iOriginId = -1;
            DataSet oUserDS = null, oDocumentDS = null, oTempShareTypeDS = null, oTempDS = null, oTempDocumentDS = null;
            DataRow oDataRow = null;
            // iTempShareType is reused. It first holds the number of origin rows returned (-1 when
            // none), which gates the per-file loop. Inside that loop it is then overwritten with
            // each row's share type.
            int iCommentShareType = -1, iMarkUpShareType = -1, iTempShareType = -1;
            // iTempSkipSecurity receives each row's origin id. An unparsable value becomes 0,
            // because int.TryParse sets its output to 0 when it fails.
            int iDocType = -1, iTempSkipSecurity;
            // eReturn starts as Failed, so every early return and the catch path report failure.
            // eDBTransaction starts as ErrGeneric, so the finally block neither commits nor rolls
            // back when no transaction was begun.
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.Failed, eDBTransaction = CEnumerator.ReturnCode.ErrGeneric;
            CTools oTools = null;
            CDBManager oDBManager = null;
            List<SQL> oSQLList = null;
            List<SQL> oTempSQLList = null;
            List<int> oList = null;
            DataRow[] aoRows = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);

                // A zero or negative id, or a negative type, throws here. The catch below records
                // the message, and because no transaction has started yet, nothing is rolled back.
                if (iObjectID <= 0 || iObjectType < 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix, (int)CEnumerator.Document.Messages.ErrInvalidFileObjectType));
                }

                // Both helpers are created before the transaction begins, so whenever
                // eDBTransaction is Success in the finally block, oDBManager and oTools are
                // non-null.
                oTools = new CTools(ref moBaton);
                oDBManager = new CDBManager(ref moBaton);
                List<string> asParameter = new List<string>();
                oSQLList = new List<SQL>();

                eDBTransaction = oDBManager.DBTransaction(Wrench_Shared.CEnumerator.DBManager.DBTransactionCode.TransactionStart);
                // Only a Failed code stops here. Any other result that is not Success lets the
                // method run on, but the finally block then neither commits nor rolls back.
                if (eDBTransaction == CEnumerator.ReturnCode.Failed)
                {
                    return (CEnumerator.ReturnCode.Failed);
                }

                // This check stands apart from the else-if chain below, so that chain is still
                // evaluated after the user-report work.
                if (iObjectType == (int)CEnumerator.Document.DocTypes.User_Report)
                {
                    oUserDS = new DataSet();
                    // Filters the user master table on the signed-in user's id from the baton; the
                    // origin id found is written into iOriginId by reference.
                    CSQLManager.MakeParm(ref oUserDS, DBFields.User.UserId, CEnumerator.DBManager.DataTypes.Integer, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    oDBManager.GetFieldValue<int>(Database.Tables.UserMstr, DBFields.Origin.OriginId, ref iOriginId, oUserDS);

                    oDocumentDS = new DataSet();
                    CSQLManager.MakeParm(ref oDocumentDS, DBFields.Document.FileId, CEnumerator.DBManager.DataTypes.Integer, iObjectID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // The document type of the file decides which configured share type applies
                    // below.
                    oDBManager.GetFieldValue<int>(Database.Tables.FileIndex, DBFields.Document.DocType, ref iDocType, oDocumentDS);
                    oTempShareTypeDS = new DataSet();
                    // Runs the origin share-type query with no parameters; only its first row is
                    // read.
                    oTempShareTypeDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, (int)CEnumerator.Document.SQL.GetOriginBPOShareType), false);

                    if (oTempShareTypeDS != null && oTempShareTypeDS.Tables.Count > 0 && oTempShareTypeDS.Tables[0].Rows.Count > 0)
                    {
                        // A value that is not a number parses to 0, which the share-type choice
                        // below treats like a missing setting and replaces with BPO.
                        int.TryParse(oTempShareTypeDS.Tables[0].Rows[0]["COMMENT_SHARING_TYPE"].ToString(), out iCommentShareType);
                        int.TryParse(oTempShareTypeDS.Tables[0].Rows[0]["MARKUP_SHARING_TYPE"].ToString(), out iMarkUpShareType);
                    }
                    else
                    {
                        // With no configuration row, both share types default to BPO.
                        iMarkUpShareType = (int)CEnumerator.Origin.ShareType.BPO;
                        iCommentShareType = (int)CEnumerator.Origin.ShareType.BPO;
                    }


                    oTempDocumentDS = new DataSet();
                    // Builds the ManageFileOrigin input: one INPUT_MAIN row naming the file, and
                    // one INPUT_FILE_ORIGIN_ADD row for the user's origin.
                    oTempDocumentDS = GetSchemaManageFileOrigin();
                    oDataRow = oTempDocumentDS.Tables["INPUT_MAIN"].NewRow();
                    // Both rows carry the Add access rule as their ProcessId.
                    oDataRow[DBFields.Audit.ProcessId] = (int)CEnumerator.AccessRule.Add;
                    oDataRow[DBFields.Access.FileId] = iObjectID;
                    oTempDocumentDS.Tables["INPUT_MAIN"].Rows.Add(oDataRow);

                    oDataRow = oTempDocumentDS.Tables["INPUT_FILE_ORIGIN_ADD"].NewRow();
                    oDataRow[DBFields.Audit.ProcessId] = (int)CEnumerator.AccessRule.Add;
                    oDataRow[DBFields.Origin.OriginId] = iOriginId;
                    // A Comment uses the comment setting and a Markup uses the markup setting,
                    // each with 0 mapped to BPO; any other document type gets BPO. For example, a
                    // Markup file with MARKUP_SHARING_TYPE 0 is stored with BPO.
                    if (iDocType == (int)CEnumerator.Document.Type.Comment)
                    {
                        oDataRow[DBFields.Origin.ShareType] = iCommentShareType == 0 ? (int)CEnumerator.Origin.ShareType.BPO : iCommentShareType;
                    }
                    else if (iDocType == (int)CEnumerator.Document.Type.Markup)
                    {
                        oDataRow[DBFields.Origin.ShareType] = iMarkUpShareType == 0 ? (int)CEnumerator.Origin.ShareType.BPO : iMarkUpShareType;
                    }
                    else
                    {
                        oDataRow[DBFields.Origin.ShareType] = (int)CEnumerator.Origin.ShareType.BPO;
                    }
                    oTempDocumentDS.Tables["INPUT_FILE_ORIGIN_ADD"].Rows.Add(oDataRow);

                    // A failure returns Failed, and the finally block rolls back the open
                    // transaction.
                    if (ManageFileOrigin(oTempDocumentDS) == CEnumerator.ReturnCode.Failed)
                    {
                        return eReturn;
                    }
                }

                // Both queries go to GetData in one list, and their results are read back by
                // position. Table 0 holds the COUNT for the queued insert, and table 1 holds the
                // FileId, origin and share-type rows; the second query also takes the current user
                // id.
                if (iObjectType == (int)CEnumerator.Document.DocTypes.IDOC)
                {
                    asParameter = new List<string>();
                    // A fresh list is built for these read queries, so they stay separate from
                    // oSQLList, which holds only the writes executed at the end.
                    oTempSQLList = new List<SQL>();
                    asParameter.Add(iObjectID.ToString());
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, (int)CEnumerator.Document.SQL.CheckPrtNFaxInIntray);
                    oTempSQLList.Add(new SQL() { Query = sSQL, Parameter = asParameter });

                    asParameter = new List<string>();
                    asParameter.Add(iObjectID.ToString());
                    asParameter.Add(moBaton.iUserId.ToString());
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, (int)CEnumerator.Document.SQL.CheckPrtNFaxEscalation);
                    oTempSQLList.Add(new SQL() { Query = sSQL, Parameter = asParameter });

                    oTempDS = new DataSet();
                    oTempDS = oDBManager.GetData(oTempSQLList, false);
                    if (oTempDS != null && oTempDS.Tables.Count > 0 && oTempDS.Tables[0].Rows.Count > 0)
                    {
                        // An empty table 0 leaves the count at -1, so no insert is queued.
                        int.TryParse(oTempDS.Tables[0].Rows[0]["COUNT"].ToString(), out iPartialChangePrtFileIdCount);
                    }
                    if (oTempDS != null && oTempDS.Tables.Count > 1 && oTempDS.Tables[1].Rows.Count > 0)
                    {
                        // Only the row count matters here: any rows in table 1 make it positive
                        // and enable the loop.
                        iTempShareType = oTempDS.Tables[1].Rows.Count;
                    }
                    oTempDocumentDS = new DataSet();
                    // The input set is built only when origin rows exist; otherwise no
                    // ManageFileOrigin call is made for this object.
                    if (iTempShareType > 0)
                    {
                        oTempDocumentDS = GetSchemaManageFileOrigin();
                        // The schema may lack a SkipSecurity column, so it is added once before
                        // the loop; adding a column whose name already exists would throw.
                        if (!oTempDocumentDS.Tables["INPUT_MAIN"].Columns.Contains(DBFields.Access.SkipSecurity))
                            oTempDocumentDS.Tables["INPUT_MAIN"].Columns.Add(DBFields.Access.SkipSecurity, typeof(int));

                        // Collects the distinct FileId values. Field<int> throws on a null FileId,
                        // which ends in the catch block and a rollback.
                        oList = oTempDS.Tables[1].AsEnumerable().Select(x => x.Field<int>(DBFields.FileId)).Distinct().ToList();
                        for (int i = 0; i < oList.Count; i++)
                        {
                            iFileId = oList[i];
                            // Clear empties every table of the input set but keeps its columns, so
                            // each ManageFileOrigin call sees only the current file's rows. For
                            // example, rows for files 10, 10 and 11 give two calls: the first with
                            // two origin rows, the second with one.
                            oTempDocumentDS.Clear();
                            oDataRow = oTempDocumentDS.Tables["INPUT_MAIN"].NewRow();
                            oDataRow[DBFields.Audit.ProcessId] = (int)CEnumerator.AccessRule.Add;
                            oDataRow[DBFields.Access.FileId] = iFileId;
                            // The string is converted by the DataRow to the column's type.
                            oDataRow[DBFields.Access.SkipSecurity] = "1";
                            oTempDocumentDS.Tables["INPUT_MAIN"].Rows.Add(oDataRow);

                            aoRows = oTempDS.Tables[1].AsEnumerable().Where(x => x.Field<int>(DBFields.FileId) == iFileId).ToArray();
                            // Each matching row becomes one INPUT_FILE_ORIGIN_ADD row; repeated
                            // origins for the same file are passed on as they come.
                            for (int j = 0; j < aoRows.Length; j++)
                            {
                                int.TryParse(aoRows[j][DBFields.Origin.ShareType].ToString(), out iTempShareType);
                                // The origin id is parsed into iTempSkipSecurity and written to
                                // the OriginId column below.
                                int.TryParse(aoRows[j][DBFields.Origin.OriginId].ToString(), out iTempSkipSecurity);
                                oDataRow = oTempDocumentDS.Tables["INPUT_FILE_ORIGIN_ADD"].NewRow();
                                oDataRow[DBFields.Audit.ProcessId] = (int)CEnumerator.AccessRule.Add;
                                oDataRow[DBFields.Origin.OriginId] = iTempSkipSecurity;
                                oDataRow[DBFields.Origin.ShareType] = iTempShareType;
                                oTempDocumentDS.Tables["INPUT_FILE_ORIGIN_ADD"].Rows.Add(oDataRow);
                            }
                            // There is one call per file. The first failure returns Failed, and
                            // the finally block rolls back the transaction.
                            if (ManageFileOrigin(oTempDocumentDS) == CEnumerator.ReturnCode.Failed)
                            {
                                return eReturn;
                            }
                        }
                    }
                    // Both -1 (empty table) and 0 skip the id request and the insert.
                    if (iPartialChangePrtFileIdCount > 0)
                    {
                        // Requests a document id from GetNextId, with the count as its second
                        // argument. The id and the object id become the insert's two parameters;
                        // the insert is only queued here and runs in the batch at the end.
                        iNextDocId = GetNextId(CEnumerator.Document.Identifiers.DocumentId, iPartialChangePrtFileIdCount);
                        asParameter = new List<string>();
                        asParameter.Add(iNextDocId.ToString());
                        asParameter.Add(iObjectID.ToString());
                        oSQLList.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, (int)CEnumerator.Document.SQL.AddFileOriginIdocPrintFax), Parameter = asParameter });
                    }
                }
                else if (iObjectType == (int)CEnumerator.Document.DocTypes.DOCUMENT)
                {
                    // The DOCUMENT branch first reads VERSION_NO from DOC_INFO for the IDOC_ID
                    // equal to iObjectID.
                    oDocumentDS = new DataSet();
                    CSQLManager.MakeParm(ref oDocumentDS, "IDOC_ID", CEnumerator.DBManager.DataTypes.Integer, iObjectID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // A failed lookup only adds a message; the branch continues and the method can
                    // still return Success.
                    if (oDBManager.GetFieldValue<int>("DOC_INFO", "VERSION_NO", ref iVersionNo, oDocumentDS) == CEnumerator.ReturnCode.Failed)
                    {
                        moBaton.Messages.Add
                        (
                            CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix, (int)CEnumerator.Document.Messages.ErrVersionNoNotFound),
                            string.Empty,
                            -1, -1,
                            string.Empty,
                            (int)CEnumerator.CallLevel.Low,
                            null,
                            CEnumerator.MessageType.Internal,
                            null,
                            CEnumerator.ReturnCode.Failed,
                            null
                        );
                    }

                    oTempSQLList = new List<SQL>();
                    asParameter = new List<string>();
                    asParameter.Add(iObjectID.ToString());
                    asParameter.Add(moBaton.iUserId.ToString());
                    // Here the parameters are passed to GetSQL itself instead of to the
                    // SQL.Parameter property, and the single query's rows land in table 0.
                    oTempSQLList.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, (int)CEnumerator.Document.SQL.CheckDocEscalation, asParameter) });

                    oTempDS = new DataSet();
                    // A null result or an empty table is treated as having no escalation rows.
                    oTempDS = oDBManager.GetData(oTempSQLList, false);
                    // A single id is fetched whether or not any escalation rows come back, because
                    // this type always queues its insert.
                    iNextDocId = GetNextId(CEnumerator.Document.Identifiers.DocumentId, 1);
                    if (oTempDS != null && oTempDS.Tables.Count > 0 && oTempDS.Tables[0].Rows.Count > 0)
                    {
                        // Any rows in table 0 enable the same per-file ManageFileOrigin loop as
                        // the IDOC branch, reading table 0 instead of table 1.
                        iTempShareType = oTempDS.Tables[0].Rows.Count;
                    }

                    oTempDocumentDS = new DataSet();
                    if (iTempShareType > 0)
                    {
                        oTempDocumentDS = GetSchemaManageFileOrigin();
                        if (!oTempDocumentDS.Tables["INPUT_MAIN"].Columns.Contains(DBFields.Access.SkipSecurity))
                            oTempDocumentDS.Tables["INPUT_MAIN"].Columns.Add(DBFields.Access.SkipSecurity, typeof(int));

                        oList = oTempDS.Tables[0].AsEnumerable().Select(x => x.Field<int>(DBFields.FileId)).Distinct().ToList();
                        for (int i = 0; i < oList.Count; i++)
                        {
                            iFileId = oList[i];
                            oTempDocumentDS.Clear();
                            oDataRow = oTempDocumentDS.Tables["INPUT_MAIN"].NewRow();
                            oDataRow[DBFields.Audit.ProcessId] = (int)CEnumerator.AccessRule.Add;
                            oDataRow[DBFields.Access.FileId] = iFileId;
                            oDataRow[DBFields.Access.SkipSecurity] = "1";
                            oTempDocumentDS.Tables["INPUT_MAIN"].Rows.Add(oDataRow);

                            aoRows = oTempDS.Tables[0].AsEnumerable().Where(x => x.Field<int>(DBFields.FileId) == iFileId).ToArray();
                            for (int j = 0; j < aoRows.Length; j++)
                            {
                                int.TryParse(aoRows[j][DBFields.Origin.ShareType].ToString(), out iTempShareType);
                                int.TryParse(aoRows[j][DBFields.Origin.OriginId].ToString(), out iTempSkipSecurity);
                                oDataRow = oTempDocumentDS.Tables["INPUT_FILE_ORIGIN_ADD"].NewRow();
                                oDataRow[DBFields.Audit.ProcessId] = (int)CEnumerator.AccessRule.Add;
                                oDataRow[DBFields.Origin.OriginId] = iTempSkipSecurity;
                                oDataRow[DBFields.Origin.ShareType] = iTempShareType;
                                oTempDocumentDS.Tables["INPUT_FILE_ORIGIN_ADD"].Rows.Add(oDataRow);
                            }
                            // As in the IDOC branch, a failed call ends the method with a
                            // rollback.
                            if (ManageFileOrigin(oTempDocumentDS) == CEnumerator.ReturnCode.Failed)
                            {
                                return eReturn;
                            }
                        }
                    }

                    asParameter = new List<string>();
                    asParameter.Add(iObjectID.ToString());
                    asParameter.Add(moBaton.msLoginName);
                    asParameter.Add(iNextDocId.ToString());
                    // Queued unconditionally with the object id, the login name and the new
                    // document id; it runs in the final ExecuteSQL batch.
                    oSQLList.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, (int)CEnumerator.Document.SQL.AddFileOriginDocument, asParameter) });
                }
                else if (iObjectType == (int)CEnumerator.Document.DocTypes.IDOC_DOCUMENT)
                {
                    // Follows the IDOC pattern with page-level escalation queries: table 0 gives
                    // the COUNT, table 1 the origin rows.
                    asParameter = new List<string>();
                    oTempSQLList = new List<SQL>();
                    asParameter.Add(iObjectID.ToString());
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, (int)CEnumerator.Document.SQL.CheckPrtNFaxEscalationPage);
                    oTempSQLList.Add(new SQL() { Query = sSQL, Parameter = asParameter });

                    asParameter = new List<string>();
                    asParameter.Add(iObjectID.ToString());
                    asParameter.Add(moBaton.iUserId.ToString());
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, (int)CEnumerator.Document.SQL.CheckPrtNFaxEscalationPageCount);
                    oTempSQLList.Add(new SQL() { Query = sSQL, Parameter = asParameter });

                    oTempDS = new DataSet();
                    oTempDS = oDBManager.GetData(oTempSQLList, false);
                    if (oTempDS != null && oTempDS.Tables.Count > 0 && oTempDS.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(oTempDS.Tables[0].Rows[0]["COUNT"].ToString(), out iPartialChangePrtFileIdCount);
                    }
                    if (oTempDS != null && oTempDS.Tables.Count > 0 && oTempDS.Tables[1].Rows.Count > 0)
                    {
                        iTempShareType = oTempDS.Tables[1].Rows.Count;
                    }

                    oTempDocumentDS = new DataSet();
                    if (iTempShareType > 0)
                    {
                        oTempDocumentDS = GetSchemaManageFileOrigin();
                        if (!oTempDocumentDS.Tables["INPUT_MAIN"].Columns.Contains(DBFields.Access.SkipSecurity))
                            oTempDocumentDS.Tables["INPUT_MAIN"].Columns.Add(DBFields.Access.SkipSecurity, typeof(int));

                        oList = oTempDS.Tables[1].AsEnumerable().Select(x => x.Field<int>(DBFields.FileId)).Distinct().ToList();
                        for (int i = 0; i < oList.Count; i++)
                        {
                            iFileId = oList[i];
                            oTempDocumentDS.Clear();
                            oDataRow = oTempDocumentDS.Tables["INPUT_MAIN"].NewRow();
                            oDataRow[DBFields.Audit.ProcessId] = (int)CEnumerator.AccessRule.Add;
                            oDataRow[DBFields.Access.FileId] = iFileId;
                            oDataRow[DBFields.Access.SkipSecurity] = "1";
                            oTempDocumentDS.Tables["INPUT_MAIN"].Rows.Add(oDataRow);

                            aoRows = oTempDS.Tables[1].AsEnumerable().Where(x => x.Field<int>(DBFields.FileId) == iFileId).ToArray();
                            for (int j = 0; j < aoRows.Length; j++)
                            {
                                int.TryParse(aoRows[j][DBFields.Origin.ShareType].ToString(), out iTempShareType);
                                int.TryParse(aoRows[j][DBFields.Origin.OriginId].ToString(), out iTempSkipSecurity);
                                oDataRow = oTempDocumentDS.Tables["INPUT_FILE_ORIGIN_ADD"].NewRow();
                                oDataRow[DBFields.Audit.ProcessId] = (int)CEnumerator.AccessRule.Add;
                                oDataRow[DBFields.Origin.OriginId] = iTempSkipSecurity;
                                oDataRow[DBFields.Origin.ShareType] = iTempShareType;
                                oTempDocumentDS.Tables["INPUT_FILE_ORIGIN_ADD"].Rows.Add(oDataRow);
                            }
                            if (ManageFileOrigin(oTempDocumentDS) == CEnumerator.ReturnCode.Failed)
                            {
                                return eReturn;
                            }
                        }
                    }

                    if (iPartialChangePrtFileIdCount > 0)
                    {
                        // The id request and queued insert match the IDOC branch, using this
                        // type's own insert query.
                        iNextDocId = GetNextId(CEnumerator.Document.Identifiers.DocumentId, iPartialChangePrtFileIdCount);
                        asParameter = new List<string>();
                        asParameter.Add(iNextDocId.ToString());
                        asParameter.Add(iObjectID.ToString());
                        oSQLList.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, (int)CEnumerator.Document.SQL.AddFileOriginIdocdocInvoicePage), Parameter = asParameter });
                    }

                }
                else if (iObjectType == (int)CEnumerator.Document.DocTypes.IDOC_WHOLE_DOCUMENT)
                {
                    // The same flow again, with the whole-document escalation queries and a
                    // separate insert query.
                    asParameter = new List<string>();
                    asParameter.Add(iObjectID.ToString());
                    oTempSQLList = new List<SQL>();
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, (int)CEnumerator.Document.SQL.CheckPrtWiseDocEscalation);
                    oTempSQLList.Add(new SQL() { Query = sSQL, Parameter = asParameter });

                    asParameter = new List<string>();
                    asParameter.Add(iObjectID.ToString());
                    asParameter.Add(moBaton.iUserId.ToString());
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, (int)CEnumerator.Document.SQL.CheckPrtWiseDocEscalationCount);
                    oTempSQLList.Add(new SQL() { Query = sSQL, Parameter = asParameter });

                    oTempDS = new DataSet();
                    oTempDS = oDBManager.GetData(oTempSQLList, false);
                    if (oTempDS != null && oTempDS.Tables.Count > 0 && oTempDS.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(oTempDS.Tables[0].Rows[0]["COUNT"].ToString(), out iPartialChangePrtFileIdCount);
                    }
                    if (oTempDS != null && oTempDS.Tables.Count > 0 && oTempDS.Tables[1].Rows.Count > 0)
                    {
                        iTempShareType = oTempDS.Tables[1].Rows.Count;
                    }

                    oTempDocumentDS = new DataSet();
                    if (iTempShareType > 0)
                    {
                        oTempDocumentDS = GetSchemaManageFileOrigin();
                        if (!oTempDocumentDS.Tables["INPUT_MAIN"].Columns.Contains(DBFields.Access.SkipSecurity))
                            oTempDocumentDS.Tables["INPUT_MAIN"].Columns.Add(DBFields.Access.SkipSecurity, typeof(int));

                        oList = oTempDS.Tables[1].AsEnumerable().Select(x => x.Field<int>(DBFields.FileId)).Distinct().ToList();
                        for (int i = 0; i < oList.Count; i++)
                        {
                            iFileId = oList[i];
                            oTempDocumentDS.Clear();
                            oDataRow = oTempDocumentDS.Tables["INPUT_MAIN"].NewRow();
                            oDataRow[DBFields.Audit.ProcessId] = (int)CEnumerator.AccessRule.Add;
                            oDataRow[DBFields.Access.FileId] = iFileId;
                            oDataRow[DBFields.Access.SkipSecurity] = "1";
                            oTempDocumentDS.Tables["INPUT_MAIN"].Rows.Add(oDataRow);

                            aoRows = oTempDS.Tables[1].AsEnumerable().Where(x => x.Field<int>(DBFields.FileId) == iFileId).ToArray();
                            for (int j = 0; j < aoRows.Length; j++)
                            {
                                int.TryParse(aoRows[j][DBFields.Origin.ShareType].ToString(), out iTempShareType);
                                int.TryParse(aoRows[j][DBFields.Origin.OriginId].ToString(), out iTempSkipSecurity);
                                oDataRow = oTempDocumentDS.Tables["INPUT_FILE_ORIGIN_ADD"].NewRow();
                                oDataRow[DBFields.Audit.ProcessId] = (int)CEnumerator.AccessRule.Add;
                                oDataRow[DBFields.Origin.OriginId] = iTempSkipSecurity;
                                oDataRow[DBFields.Origin.ShareType] = iTempShareType;
                                oTempDocumentDS.Tables["INPUT_FILE_ORIGIN_ADD"].Rows.Add(oDataRow);
                            }
                            if (ManageFileOrigin(oTempDocumentDS) == CEnumerator.ReturnCode.Failed)
                            {
                                return eReturn;
                            }
                        }
                    }

                    if (iPartialChangePrtFileIdCount > 0)
                    {
                        iNextDocId = GetNextId(CEnumerator.Document.Identifiers.DocumentId, iPartialChangePrtFileIdCount);
                        asParameter = new List<string>();
                        asParameter.Add(iNextDocId.ToString());
                        asParameter.Add(iObjectID.ToString());
                        oSQLList.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, (int)CEnumerator.Document.SQL.AddFileOriginIdocdocDocDetail), Parameter = asParameter });
                    }

                }
                else if (iObjectType == (int)CEnumerator.Document.DocTypes.INVOICE_DETAIL)
                {
                    // The same flow for invoice details; here the parameters go both to GetSQL and
                    // to the Parameter property.
                    asParameter = new List<string>();
                    asParameter.Add(iObjectID.ToString());
                    oTempSQLList = new List<SQL>();
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, (int)CEnumerator.Document.SQL.CheckPrtInvoiceDocEscalation, asParameter);
                    oTempSQLList.Add(new SQL() { Query = sSQL, Parameter = asParameter });

                    asParameter = new List<string>();
                    asParameter.Add(iObjectID.ToString());
                    asParameter.Add(moBaton.iUserId.ToString());
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, (int)CEnumerator.Document.SQL.CheckPrtInvoiceDocEscalationCount, asParameter);
                    oTempSQLList.Add(new SQL() { Query = sSQL, Parameter = asParameter });

                    oTempDS = new DataSet();
                    oTempDS = oDBManager.GetData(oTempSQLList, false);
                    if (oTempDS != null && oTempDS.Tables.Count > 0 && oTempDS.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(oTempDS.Tables[0].Rows[0]["COUNT"].ToString(), out iPartialChangePrtFileIdCount);
                    }
                    if (oTempDS != null && oTempDS.Tables.Count > 0 && oTempDS.Tables[1].Rows.Count > 0)
                    {
                        iTempShareType = oTempDS.Tables[1].Rows.Count;
                    }

                    oTempDocumentDS = new DataSet();
                    if (iTempShareType > 0)
                    {
                        oTempDocumentDS = GetSchemaManageFileOrigin();
                        if (!oTempDocumentDS.Tables["INPUT_MAIN"].Columns.Contains(DBFields.Access.SkipSecurity))
                            oTempDocumentDS.Tables["INPUT_MAIN"].Columns.Add(DBFields.Access.SkipSecurity, typeof(int));

                        oList = oTempDS.Tables[1].AsEnumerable().Select(x => x.Field<int>(DBFields.FileId)).Distinct().ToList();
                        for (int i = 0; i < oList.Count; i++)
                        {
                            iFileId = oList[i];
                            oTempDocumentDS.Clear();
                            oDataRow = oTempDocumentDS.Tables["INPUT_MAIN"].NewRow();
                            oDataRow[DBFields.Audit.ProcessId] = (int)CEnumerator.AccessRule.Add;
                            oDataRow[DBFields.Access.FileId] = iFileId;
                            oDataRow[DBFields.Access.SkipSecurity] = "1";
                            oTempDocumentDS.Tables["INPUT_MAIN"].Rows.Add(oDataRow);

                            aoRows = oTempDS.Tables[1].AsEnumerable().Where(x => x.Field<int>(DBFields.FileId) == iFileId).ToArray();
                            for (int j = 0; j < aoRows.Length; j++)
                            {
                                int.TryParse(aoRows[j][DBFields.Origin.ShareType].ToString(), out iTempShareType);
                                int.TryParse(aoRows[j][DBFields.Origin.OriginId].ToString(), out iTempSkipSecurity);
                                oDataRow = oTempDocumentDS.Tables["INPUT_FILE_ORIGIN_ADD"].NewRow();
                                oDataRow[DBFields.Audit.ProcessId] = (int)CEnumerator.AccessRule.Add;
                                oDataRow[DBFields.Origin.OriginId] = iTempSkipSecurity;
                                oDataRow[DBFields.Origin.ShareType] = iTempShareType;
                                oTempDocumentDS.Tables["INPUT_FILE_ORIGIN_ADD"].Rows.Add(oDataRow);
                            }
                            if (ManageFileOrigin(oTempDocumentDS) == CEnumerator.ReturnCode.Failed)
                            {
                                return eReturn;
                            }
                        }
                    }

                    if (iPartialChangePrtFileIdCount > 0)
                    {
                        // Queued like the other types; nothing is written until the final
                        // ExecuteSQL.
                        iNextDocId = GetNextId(CEnumerator.Document.Identifiers.DocumentId, iPartialChangePrtFileIdCount);
                        asParameter = new List<string>();
                        asParameter.Add(iNextDocId.ToString());
                        asParameter.Add(iObjectID.ToString());
                        oSQLList.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, (int)CEnumerator.Document.SQL.AddFileOriginInvoiceDocInvoicePage), Parameter = asParameter });
                    }

                }
                // Runs every queued insert in one call inside the open transaction. An empty list
                // skips the call, as after a user report alone or a branch whose COUNT was not
                // positive.
                if (oSQLList.Count > 0 && (oDBManager.ExecuteSQL(oSQLList) == CEnumerator.ReturnCode.Failed))
                {
                    return eReturn;
                }
                // Success is set only after the last step, so the finally block commits only when
                // everything above completed.
                eReturn = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oEx)
            {
                // Any exception, including the invalid-argument one, becomes a message on the
                // baton. eReturn is still Failed, so the finally block rolls back if a transaction
                // is open.
                asAuditParameter = new List<string>();
                asAuditParameter.Add(oEx.Message);
                moBaton.Messages.Add
                (
                    CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix, (int)CEnumerator.Document.Messages.ErrException, asAuditParameter),
                    string.Empty,
                    -1, -1,
                    string.Empty,
                    (int)CEnumerator.CallLevel.Low,
                    null,
                    CEnumerator.MessageType.Internal,
                    null,
                    CEnumerator.ReturnCode.Failed,
                    null
                );
            }
            finally
            {
                // Commits on success and rolls back otherwise, but only when the transaction was
                // actually started.
                if (eReturn == CEnumerator.ReturnCode.Success)
                {
                    if (eDBTransaction == CEnumerator.ReturnCode.Success)
                    {
                        eDBTransaction = CEnumerator.ReturnCode.Failed;

                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.TransactionCommit) != CEnumerator.ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : Create doc user origin access" + CBaton.ExceptionStack_Separator +
                                                        " Transaction Commit Failed", null);
                            // A failed commit turns the result into Failed. The success path
                            // returns after this block, so the caller sees that change; early
                            // returns inside try already carry Failed.
                            eReturn = CEnumerator.ReturnCode.Failed;
                        }
                    }
                }
                else
                {
                    if (eDBTransaction == CEnumerator.ReturnCode.Success)
                    {
                        eDBTransaction = CEnumerator.ReturnCode.Failed;
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.TransactionRollback) != CEnumerator.ReturnCode.Success)
                        {
                            // The result is already Failed on this path, so the log entry is the
                            // only added effect.
                            oTools.TransactionErrorLogger("Method Name : Create doc user origin access" + CBaton.ExceptionStack_Separator +
                                                        " Transaction Rollback Failed", null);
                            eReturn = CEnumerator.ReturnCode.Failed;
                        }
                    }
                }

                // Diagnostics are closed and references dropped on every path, including early
                // returns.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                oDiag = null;
                asAuditParameter = null;
                oTempDS = null;
                oTempSQLList = null;
                oSQLList = null;
                oTempShareTypeDS = null;
                oTools = null;
                oList = null;
                aoRows = null;
            }

            return eReturn;
        }
    }
}
