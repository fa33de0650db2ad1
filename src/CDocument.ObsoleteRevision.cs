/*
 * Part of CDocument: it obsoletes a document revision, hands out numeric identifiers from counter
 * columns, removes reference links between documents, and builds empty input schemas for delink
 * and cross-reference file requests. ObsoleteRevision and DeLinkDocument read rows through
 * CDBManager using SQL text from CSQLManager. Each of them queues all of its writes and sends them
 * in a single ExecuteSQL call, then records the result with LogOperation. Both report failure by
 * adding a message to moBaton.Messages and returning ErrorInProcess. GetNextId instead throws
 * NucleusException, and it holds the shared oLock mutex while it reads the counter and builds the
 * id. Every public method here brackets its work with a FunctionStart and a FunctionReturn
 * diagnosis call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using CEnumerator = Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CDocument
    {
        /// <summary>
        /// Uses only the first input row's IDOC_ID. It returns Passed only after both update
        /// statements have run and the operation has been logged. Every failure path returns
        /// ErrorInProcess with a message queued on moBaton, and exceptions are caught and turned
        /// into a GENERIC_EXCEPTION message instead of being rethrown.
        /// </summary>
        public CEnumerator.ReturnCode ObsoleteRevision(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMan = null;
            CTools oTools = null;
            // Starts as ErrorInProcess so that every early return reports failure without setting
            // it again; only the end of the try block switches it to Passed.
            CEnumerator.ReturnCode enumReturn = CEnumerator.ReturnCode.ErrorInProcess;
            List<string> sParameters = null;
            List<string> sParms = null;
            List<string> sMessages = null;
            List<SQL> oSQLList = null;
            string sSQL = string.Empty;
            DataSet oDsObsoletedDocDetails = null;
            DataSet oDsSK = null;
            bool bSuccess = true;
            int iDocSatus = -1;
            int iIdoc_Id = -1;
            int iIntRevNo = -1;
            int iInt_User_Rev_No = -1;
            int iUserRevSeries = -1;
            int iUserRevIndex = -1;

            string sObsoletedRevision = string.Empty;
            string sLatestRevision = string.Empty;
            string sDocno = string.Empty;

            string sRemarks = string.Empty;

            DataSet oDsOperLog = new DataSet();
            try
            {
                // The matching FunctionReturn call sits in the finally block, so it also runs for
                // the early returns below.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionStart);
                // The input needs at least one table with at least one row; otherwise INPUT_NULL
                // is queued and nothing is queried.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, CError.INPUT_NULL, null, 1));
                    return enumReturn;
                }

                if (ValidateObsoleteRevision(oDsInput) != CEnumerator.ReturnCode.Passed) return enumReturn;

                // If IDOC_ID is not numeric, TryParse sets iIdoc_Id to 0 rather than leaving it at
                // -1, and that 0 is then used as the document id in every statement below.
                int.TryParse(oDsInput.Tables[0].Rows[0]["IDOC_ID"].ToString(), out iIdoc_Id);

                oTools = new CTools(ref moBaton);
                sMessages = new List<string>();
                oSQLList = new List<SQL>();
                sParms = new List<string>();

                sParms.Add(iIdoc_Id.ToString());
                oDBMan = new CDBManager(ref moBaton);

                // Both queries share one parameter list and go out in a single GetData call. The
                // result tables come back in list order, so table 0 holds this query's row and
                // table 1 the GetDocumentAllInfo row; reordering the two would swap what every
                // read below gets.
                oSQLList.Add(new SQL()
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.Document, CEnumerator.Document.SqlQueries.GetDocumentOnLatestandObsoletedRevision),
                    Parameter = sParms
                });

                // FilterFields cuts the full-info query down to the listed columns. Any column
                // read later from Tables[1] (USER_REV_NO_VALUE, DOC_NO, INT_REV_NO, VERSION_NO,
                // USER_REV_NO_STATUS) must stay in this list.
                oSQLList.Add(new SQL()
                {
                    Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Document, CEnumerator.Document.SqlQueries.GetDocumentAllInfo), "INT_REV_NO,USER_REV_NO_VALUE,USER_REV_NO_INDEX,USER_REV_SERIES_ID,LCS_CODE,DOC_NO,VERSION_NO,USER_REV_NO_STATUS"),
                    Parameter = sParms
                });

                oDsObsoletedDocDetails = oDBMan.GetData(oSQLList, false);

                // Both result tables must exist and contain a row, because the code below reads
                // Rows[0] of each without further checks.
                if (oDsObsoletedDocDetails == null || oDsObsoletedDocDetails.Tables.Count < 2 || oDsObsoletedDocDetails.Tables[0].Rows.Count == 0 || oDsObsoletedDocDetails.Tables[1].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, CError.REVISION_DETAILS_CANNOT_BE_FETCHED, null, 1));
                    return enumReturn;
                }
                // Values taken from table 0: INT_REV_NO feeds the transmittal lookup and the log,
                // INT_USER_REV_NO selects which revision row the second update changes, and
                // USER_REV_NO_VALUE is the revision label used in the remarks and log text.
                int.TryParse(oDsObsoletedDocDetails.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iIntRevNo);
                int.TryParse(oDsObsoletedDocDetails.Tables[0].Rows[0]["INT_USER_REV_NO"].ToString(), out iInt_User_Rev_No);
                sObsoletedRevision = oDsObsoletedDocDetails.Tables[0].Rows[0]["USER_REV_NO_VALUE"].ToString();
                int.TryParse(oDsObsoletedDocDetails.Tables[0].Rows[0]["DOC_STATUS"].ToString(), out iDocSatus);

                // From table 1 come the document number and version used in the log, and the
                // USER_REV_NO_STATUS value that chooses how index and series are written below.
                sLatestRevision = oDsObsoletedDocDetails.Tables[1].Rows[0]["USER_REV_NO_VALUE"].ToString();
                sDocno = oDsObsoletedDocDetails.Tables[1].Rows[0]["DOC_NO"].ToString();

                int.TryParse(oDsObsoletedDocDetails.Tables[1].Rows[0]["INT_REV_NO"].ToString(), out int iLatestIntRevNo);
                int.TryParse(oDsObsoletedDocDetails.Tables[1].Rows[0]["VERSION_NO"].ToString(), out int iVersionNo);
                int.TryParse(oDsObsoletedDocDetails.Tables[1].Rows[0]["USER_REV_NO_STATUS"].ToString(), out int iLatestUserRevStatus);

                // New lists are created so that the second GetData call does not resend the two
                // queries already run.
                sMessages = new List<string>();
                oSQLList = new List<SQL>();
                sParms = new List<string>();

                // GetDLPatterns takes, in order, the document id, the internal revision number and
                // the revision label, all taken from table 0.
                sParms.Add(iIdoc_Id.ToString());
                sParms.Add(iIntRevNo.ToString());
                sParms.Add(sObsoletedRevision.ToString());
                oDsSK = new DataSet();
                oSQLList.Add(new SQL()
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.DocMan, CEnumerator.DocMan.SqlQueries.GetDLPatterns),
                    Parameter = sParms
                });
                oDsSK = oDBMan.GetData(oSQLList, false);

                // Each returned row adds its TRANS_REF_NO to the remark. For example, rows T-1 and
                // T-2 give "...Transmittals are T-1,T-2". With no rows sRemarks stays empty, which
                // selects the shorter remark further down.
                if (oDsSK != null && oDsSK.Tables.Count > 0 && oDsSK.Tables[0].Rows.Count > 0)
                {
                    for (int iCont = 0; iCont < oDsSK.Tables[0].Rows.Count; iCont++)
                    {
                        if (sRemarks.Length == 0)
                        {
                            sRemarks = "Some transmittals are modified on obsolete operation. Transmittals are " + oDsSK.Tables[0].Rows[iCont]["TRANS_REF_NO"].ToString();
                        }
                        else
                        {
                            sRemarks = sRemarks + "," + oDsSK.Tables[0].Rows[iCont]["TRANS_REF_NO"].ToString();
                        }
                    }
                }

                // Builds the SET clause for the document update; the revision label and LCS_CODE
                // are always copied from table 0.
                oDsOperLog = new DataSet();
                CSQLManager.MakeParm(ref oDsOperLog, "USER_REV_NO_VALUE", CEnumerator.DBManager.DataTypes.Text, oDsObsoletedDocDetails.Tables[0].Rows[0]["USER_REV_NO_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                // If the status read from table 1 is 1, index -1 and series 0 are written whatever
                // table 0 holds. Otherwise table 0's index and series are copied as they are. When
                // that pair is exactly -1 and 0, status 1 is also written. For example, index 3
                // with series 7 is copied and the status is left untouched.
                if (iLatestUserRevStatus == 1)
                {
                    CSQLManager.MakeParm(ref oDsOperLog, "USER_REV_NO_INDEX", CEnumerator.DBManager.DataTypes.Number, "-1", CEnumerator.DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref oDsOperLog, "USER_REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Number, "0", CEnumerator.DBManager.DBOperators.EqualTo);
                }
                else
                {
                    // These parsed values are used only for the -1/0 pair check; the SET values
                    // below are written from the raw column strings.
                    int.TryParse(oDsObsoletedDocDetails.Tables[0].Rows[0]["USER_REV_NO_INDEX"].ToString(), out iUserRevIndex);
                    int.TryParse(oDsObsoletedDocDetails.Tables[0].Rows[0]["USER_REV_SERIES_ID"].ToString(), out iUserRevSeries);
                    CSQLManager.MakeParm(ref oDsOperLog, "USER_REV_NO_INDEX", CEnumerator.DBManager.DataTypes.Number, oDsObsoletedDocDetails.Tables[0].Rows[0]["USER_REV_NO_INDEX"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref oDsOperLog, "USER_REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Number, oDsObsoletedDocDetails.Tables[0].Rows[0]["USER_REV_SERIES_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    if (iUserRevIndex == -1 && iUserRevSeries == 0)
                    {
                        CSQLManager.MakeParm(ref oDsOperLog, "USER_REV_NO_STATUS", CEnumerator.DBManager.DataTypes.Number, "1", CEnumerator.DBManager.DBOperators.EqualTo);
                    }
                }
                CSQLManager.MakeParm(ref oDsOperLog, "LCS_CODE", CEnumerator.DBManager.DataTypes.Text, oDsObsoletedDocDetails.Tables[0].Rows[0]["LCS_CODE"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                // GetSetStatement turns the parameter rows collected in oDsOperLog into SET text
                // and passes the client time zone along with them.
                sSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsOperLog);

                // sParameters collects complete statement text; both updates are sent together in
                // one ExecuteSQL call below.
                sParameters = new List<string>();
                sParms = new List<string>();
                sParms.Add(sSQL);
                sParms.Add(iIdoc_Id.ToString());

                // UpdateRevision takes the SET text and the document id as its two substitutions.
                sParameters.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, CEnumerator.Document.SqlQueries.UpdateRevision, sParms));

                // Example: with no transmittals and revision label B, the remark is just "This
                // entry has been obsoleted ... replacing revision B". When transmittals were
                // found, the same sentence is appended after a period.
                if (sRemarks.Length == 0)
                {
                    sRemarks = "This entry has been obsoleted and revoked on latest revision by replacing revision " + oDsObsoletedDocDetails.Tables[0].Rows[0]["USER_REV_NO_VALUE"].ToString() + "";
                }
                else
                {
                    sRemarks = sRemarks + ". This entry has been obsoleted and revoked on latest revision by replacing revision " + oDsObsoletedDocDetails.Tables[0].Rows[0]["USER_REV_NO_VALUE"].ToString() + "";
                }

                // Second SET clause, applied to the revision row: status 2, a timestamp at minute
                // accuracy, the current user id and the remark built above.
                oDsOperLog = new DataSet();
                // Data Supply
                CSQLManager.MakeParm(ref oDsOperLog, "REVISION_STATUS", CEnumerator.DBManager.DataTypes.Number, "2", CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsOperLog, "OBSOLETED_ON", CEnumerator.DBManager.DataTypes.Timestamp, oTools.GetDate(CEnumerator.TimeAccuracy.Minutes, false), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsOperLog, "OBSOLETED_USER_ID", CEnumerator.DBManager.DataTypes.Number, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsOperLog, "OBSOLETED_REMARKS", CEnumerator.DBManager.DataTypes.Text, sRemarks.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                sSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsOperLog);
                sParms = new List<string>();
                sParms.Add(sSQL);
                sParms.Add(iIdoc_Id.ToString());
                sParms.Add(iInt_User_Rev_No.ToString());
                // The third substitution, INT_USER_REV_NO from table 0, limits this update to that
                // one revision row of the document.
                sParameters.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, CEnumerator.Document.SqlQueries.UpdateRevisionObsoleteCondition, sParms));
                oDsOperLog = new DataSet();
                if (sParameters.Count > 0)
                {
                    // If the batch fails, DB_OPERATION_FAILED is queued and no log entry is
                    // written.
                    if (oDBMan.ExecuteSQL(sParameters) != CEnumerator.ReturnCode.Passed)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Native, CError.DB_OPERATION_FAILED, null, 1));
                        return enumReturn;
                    }
                    // The log entry names the obsoleted revision and its internal revision number.
                    LogOperation(CEnumerator.Document.Operations.ObsoleteRevision, iIdoc_Id, -1, iIntRevNo, iVersionNo, "Document" + " " + sDocno + " " + "revision" + " " + sObsoletedRevision + " " + "has been deleted.");
                }

                if (bSuccess)
                {
                    enumReturn = CEnumerator.ReturnCode.Passed;
                }
            }
            catch (Exception ex)
            {
                // The exception text is passed as the message parameter, and enumReturn stays
                // ErrorInProcess.
                sMessages = new List<string>();
                sMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, CError.GENERIC_EXCEPTION, sMessages, 1));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionReturn);
                oDiag = null;
                oDsObsoletedDocDetails = null;
                oDBMan = null;
                // Setting the parameter to null only drops this method's reference; the caller's
                // DataSet is not affected.
                oDsInput = null;
                sMessages = null;
                oTools = null;
                sParameters = null;
                sParms = null;
            }
            return enumReturn;
        }

        /// <summary>
        /// Reserves iIdentifierCount counter values for the chosen identifier type and returns one
        /// id that has the server id as a prefix. Unlike the other methods, it throws
        /// NucleusException on failure instead of queuing a message. The finally block releases the
        /// mutex on every exit.
        /// </summary>
        public int GetNextId(CEnumerator.Document.Identifiers eIdentifierType,
            int iIdentifierCount = 1)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            string sSQL = String.Empty;
            string sUpdateColumn = String.Empty;
            string sTable = string.Empty;
            List<string> sParms = null;
            DataTable oDt = null;
            int iTempId = -1;
            int iNextId = -1;
            int iNativeServerId = -1;

            try
            {
                // oLock serialises callers so that the counter read-and-update and the composition
                // of the id are not interleaved. It is acquired inside the try block so that every
                // exit passes through the ReleaseMutex call in finally.
                oLock.WaitOne();

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionStart);

                CDBManager oDBMan = new CDBManager(ref moBaton);
                // A count of zero or less is treated as 1, so at least one value is always
                // reserved.
                if (iIdentifierCount <= 0) iIdentifierCount = 1;

                // Every identifier type uses CONFIG_DOC except PDFQueueId, which switches to
                // PDF_COUNTERS. A type with no case below leaves sUpdateColumn empty.
                sTable = "CONFIG_DOC";
                switch (eIdentifierType)
                {
                    case CEnumerator.Document.Identifiers.DocId:
                        {
                            sUpdateColumn = "NEXT_DOC_ID";
                            break;
                        }
                    case CEnumerator.Document.Identifiers.RevisionId:
                        {
                            sUpdateColumn = "NEXT_DOC_ID";
                            break;
                        }
                    case CEnumerator.Document.Identifiers.CorrelateId:
                        {
                            sUpdateColumn = "NEXT_CORR_ID";
                            break;
                        }
                    case CEnumerator.Document.Identifiers.FileId:
                        {
                            sUpdateColumn = "NEXT_FILE_ID";
                            break;
                        }
                    case CEnumerator.Document.Identifiers.PKId:
                        {
                            sUpdateColumn = "NEXT_PK_REV_ID";
                            break;
                        }
                    case CEnumerator.Document.Identifiers.PDFQueueId:
                        {
                            sUpdateColumn = "NEXT_PDF_QUEUE_ID";
                            sTable = "PDF_COUNTERS";
                            break;
                        }
                    case CEnumerator.Document.Identifiers.BatchId:
                        {
                            sUpdateColumn = "NEXT_BATCH_ID";
                            break;
                        }
                    case CEnumerator.Document.Identifiers.OperationLogId:
                        {
                            sUpdateColumn = "NEXT_OPERATION_LOG_ID";
                            break;
                        }
                    case CEnumerator.Document.Identifiers.Asso_Id:
                        {
                            sUpdateColumn = "NEXT_ASSO_ID";
                            break;
                        }
                    case CEnumerator.Document.Identifiers.DocInfoLinksPreservationId:
                        {
                            sUpdateColumn = "NEXT_DOC_INFO_LINKS_PRESERV_ID";
                            break;
                        }
                    case CEnumerator.Document.Identifiers.DocOriginId:
                        {
                            sUpdateColumn = "NEXT_DOC_ORIGIN_ID";
                            break;
                        }
                    case CEnumerator.Document.Identifiers.FileReplicationLog_Id:
                        {
                            sUpdateColumn = "NEXT_FILE_REPLICATION_LOG_ID";
                            break;
                        }
                    case CEnumerator.Document.Identifiers.FileUploadLog_Id:
                        {
                            sUpdateColumn = "NEXT_FILE_UPLOAD_ID";
                            break;
                        }
                    case CEnumerator.Document.Identifiers.CommentId:
                        {
                            sUpdateColumn = "NEXT_COMMENT_ID";
                            break;
                        }
                    case CEnumerator.Document.Identifiers.RegisterFileDtlId:
                        {
                            sUpdateColumn = "NEXT_REGISTER_FILE_DTL_ID";
                            break;
                        }
                    case CEnumerator.Document.Identifiers.FileAssoId:
                        {
                            sUpdateColumn = "NEXT_FILE_ASSO_ID";
                            break;
                        }
                    case CEnumerator.Document.Identifiers.CorrespondenceDistributionFilesId:
                        {
                            sUpdateColumn = "NEXT_CORR_DISTRIBUTION_FILES_ID";
                            break;
                        }
                    case CEnumerator.Document.Identifiers.WxReactAppSessionId:
                        {
                            sUpdateColumn = "NEXT_SESSION_ID";
                            break;
                        }
                    case CEnumerator.Document.Identifiers.FileNameTemplatesId:
                        {
                            sUpdateColumn = "NEXT_FILE_NAME_TEMPLATE_ID";
                            break;
                        }
                    case CEnumerator.Document.Identifiers.LIVE_COMMENT_SESSION_ID:
                        {
                            sUpdateColumn = "NEXT_LIVE_COMMENT_SESSION_ID";
                            break;
                        }
                    case CEnumerator.Document.Identifiers.LiveCommentSessionLog:
                        {
                            sUpdateColumn = "NEXT_LIVE_COMMENT_LOG_ID";
                            break;
                        }
                }

                sParms = new List<string>();
                sParms.Add(sTable);
                sParms.Add(sUpdateColumn);
                sParms.Add(iIdentifierCount.ToString());
                // GetAndUpdateNextId receives the table, the column and the count, in that order.
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Native, CEnumerator.Native.SqlQueries.GetAndUpdateNextId, sParms);
                oDt = new DataTable();
                // A failed call and an empty result both throw, so the default value of iTempId is
                // never turned into an id.
                if (oDBMan.SQLOutOfTrans(sSQL, ref oDt) != CEnumerator.ReturnCode.Passed)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Native, CError.DB_OPERATION_FAILED));
                }
                if (oDt == null || oDt.Rows.Count <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Native, CError.UPDATE_NO_ROWS_AFFECTED));
                }

                // The first column of the first row, minus the requested count, becomes the
                // counter part of the id. For example, a returned 1005 with count 5 gives 1000. A
                // non-numeric value parses as 0.
                int.TryParse(oDt.Rows[0][0].ToString(), out iTempId);
                iTempId = (iTempId - iIdentifierCount);
                // NATIVE_SERVER_ID must be read from SYS_CONFIG and must be positive; a lookup
                // error or a value of 0 or less throws.
                if (oDBMan.GetFieldValue<int>("SYS_CONFIG", CEnumerator.SysConfig.SysConfigField.NATIVE_SERVER_ID.ToString(), ref iNativeServerId, null) == CEnumerator.ReturnCode.ErrorInProcess || iNativeServerId <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Native, CError.GET_NATIVE_SERVER_ID_FAILED));
                }
                // The id is the decimal concatenation of the server id, a literal 0 and the
                // counter. Server 3 with counter 1000 gives "301000", which parses to 301000. If
                // the text exceeds int.MaxValue, or the counter is negative (for example "30-4"),
                // TryParse fails and yields 0, which the next check rejects.
                int.TryParse((iNativeServerId) + "" + (0) + "" + (iTempId), out iNextId);
                if (iNextId < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Native, CError.DOCUMENT_ID_NOT_GENERATED));
                }
            }
            finally
            {
                // Released before the diagnosis call, both on a normal return and when an
                // exception passes through.
                oLock.ReleaseMutex();
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionReturn);
                oDiag = null;
                sSQL = null;
                oDt = null;
                sParms = null;
            }

            return iNextId;
        }

        /// <summary>
        /// Returns an empty DataSet with an INPUT_MAIN table whose column names are the ones
        /// DeLinkDocument reads; the caller fills in the rows. There is no catch block, so
        /// exceptions reach the caller after the finally runs.
        /// </summary>
        public DataSet GetSchemaDelinkDocument()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oDsNew = null;
            DataTable oDtTarget = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionStart);

                CTools oTool = new CTools(ref moBaton);
                oDtTarget = new DataTable();
                oDsNew = new DataSet();

                /// SCOPE: Table -> Input
                oDtTarget.TableName = "INPUT_MAIN";

                oTool.AddInputDataColumn(ref oDtTarget, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Number, true, true, null, null, null, false);
                oTool.AddInputDataColumn(ref oDtTarget, "REF_IDOC_ID", CEnumerator.DBManager.DataTypes.Number, false, false, null, null, null, false);
                oTool.AddInputDataColumn(ref oDtTarget, "REF_INT_REV_NO", CEnumerator.DBManager.DataTypes.Number, true, false, null, null, null, false);
                oTool.AddInputDataColumn(ref oDtTarget, "IDOC_ID", CEnumerator.DBManager.DataTypes.Number, false, false, null, null, null, false);
                oTool.AddInputDataColumn(ref oDtTarget, "INT_REV_NO", CEnumerator.DBManager.DataTypes.Number, true, false, null, null, null, false);

                oDsNew.Tables.Add(oDtTarget);

                // Making PROCESS_ID the primary key means each row needs a unique, non-null
                // PROCESS_ID; ADO.NET throws a ConstraintException on a duplicate.
                oDsNew.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsNew.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionReturn);
                oDiag = null;
                oDtTarget = null;
            }

            return oDsNew;
        }

        /// <summary>
        /// Treats each INPUT_MAIN row as one document pair and removes the reference link between
        /// them in both directions. Blank revision numbers are looked up and written back into the
        /// input rows. All deletes run as one batch, and a single log entry is based on the first
        /// row.
        /// </summary>
        public CEnumerator.ReturnCode DeLinkDocument(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMan = null;
            CEnumerator.ReturnCode enumReturn = CEnumerator.ReturnCode.ErrorInProcess;
            DataSet oDS = null;
            List<string> sMessages = null;
            List<string> sMessageParams = null;
            List<string> sParms = null;
            int iIdocId = -1;
            int iRefDocId = -1;
            int iIntSaveRevisionNumber = -1;
            int iRefIntSaveRevisionNumber = -1;
            int iVersionNo = -1;
            string sDocNo = String.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionStart);

                // Of the rows, this check looks only at whether the first row's REF_IDOC_ID
                // parses. The value it parses into iIdocId is overwritten inside the loop.
                if (oDsInput == null || oDsInput.Tables.Count < 1 ||
                    !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 ||
                    !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0][CEnumerator.Document.ContractFields.REF_IDOC_ID.ToString()].ToString(), out iIdocId))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, CError.INPUT_NULL, null, 1));
                    return enumReturn;
                }

                // The two validators run in order; if either one does not return Passed, the
                // method returns ErrorInProcess before building any statement.
                if (ValidateDataDeLinkDocument(oDsInput) != CEnumerator.ReturnCode.Passed) return enumReturn;

                if (ValidateDeLinkDocument(oDsInput) != CEnumerator.ReturnCode.Passed) return enumReturn;

                oDS = new DataSet();
                sParms = new List<string>();
                oDBMan = new CDBManager(ref moBaton);

                for (int iCont = 0; iCont < oDsInput.Tables["INPUT_MAIN"].Rows.Count; iCont++)
                {
                    sMessageParams = new List<string>();
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[iCont][CEnumerator.Document.ContractFields.IDOC_ID.ToString()].ToString(), out iIdocId);
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[iCont][CEnumerator.Document.ContractFields.REF_IDOC_ID.ToString()].ToString(), out iRefDocId);

                    // A blank INT_REV_NO is read from DOC_INFO by IDOC_ID and written back into
                    // the row. This has to happen before the REF_INT_REV_NO lookup, which filters
                    // on this number.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[iCont][CEnumerator.Document.ContractFields.INT_REV_NO.ToString()].ToString().Length > 0)
                    {
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[iCont][CEnumerator.Document.ContractFields.INT_REV_NO.ToString()].ToString(), out iIntSaveRevisionNumber);
                    }
                    else
                    {
                        oDS = new DataSet();
                        CSQLManager.MakeParm(ref oDS, "IDOC_ID", CEnumerator.DBManager.DataTypes.Number, iIdocId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        oDBMan.GetFieldValue<int>(CEnumerator.Document.Tables.DOC_INFO.ToString(), CEnumerator.Document.ContractFields.INT_REV_NO.ToString(), ref iIntSaveRevisionNumber, oDS);
                        oDsInput.Tables["INPUT_MAIN"].Rows[iCont]["INT_REV_NO"] = iIntSaveRevisionNumber;
                    }
                    // A blank REF_INT_REV_NO is read from DOC_REF_DOC by matching the document,
                    // the referenced document and DOC_INT_REV_NO, and is also written back into
                    // the row.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[iCont][CEnumerator.Document.ContractFields.REF_INT_REV_NO.ToString()].ToString().Length > 0)
                    {
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[iCont][CEnumerator.Document.ContractFields.REF_INT_REV_NO.ToString()].ToString(), out iRefIntSaveRevisionNumber);
                    }
                    else
                    {
                        oDS = new DataSet();
                        CSQLManager.MakeParm(ref oDS, CEnumerator.Document.ContractFields.IDOC_ID.ToString(), CEnumerator.DBManager.DataTypes.Number, iIdocId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref oDS, "REF_IDOC_ID", CEnumerator.DBManager.DataTypes.Number, iRefDocId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref oDS, "DOC_INT_REV_NO", CEnumerator.DBManager.DataTypes.Number, iIntSaveRevisionNumber.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        oDBMan.GetFieldValue<int>(CEnumerator.Document.Tables.DOC_REF_DOC.ToString(), CEnumerator.Document.ContractFields.REF_INT_REV_NO.ToString(), ref iRefIntSaveRevisionNumber, oDS);
                        oDsInput.Tables["INPUT_MAIN"].Rows[iCont][CEnumerator.Document.ContractFields.REF_INT_REV_NO.ToString()] = iRefIntSaveRevisionNumber;
                    }

                    // Statement parameters are document, referenced document, referenced revision
                    // and own revision. For example, document 10 revision 2 referencing 20
                    // revision 5 gives (10,20,5,2) and then (20,10,2,5), so the link is deleted
                    // whichever side stores it.
                    sMessageParams.Add(iIdocId.ToString());
                    sMessageParams.Add(iRefDocId.ToString());
                    sMessageParams.Add(iRefIntSaveRevisionNumber.ToString());
                    sMessageParams.Add(iIntSaveRevisionNumber.ToString());

                    sParms.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, CEnumerator.Document.SqlQueries.DeleteReferenceDocRecord, sMessageParams));

                    sMessageParams = new List<string>();
                    sMessageParams.Add(iRefDocId.ToString());
                    sMessageParams.Add(iIdocId.ToString());
                    sMessageParams.Add(iIntSaveRevisionNumber.ToString());
                    sMessageParams.Add(iRefIntSaveRevisionNumber.ToString());

                    sParms.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, CEnumerator.Document.SqlQueries.DeleteReferenceDocRecord, sMessageParams));
                }

                // Statements from every row are sent in one ExecuteSQL call. If it fails, the
                // method returns ErrorInProcess and writes no log entry.
                if (sParms.Count > 0)
                {
                    if (oDBMan.ExecuteSQL(sParms) != CEnumerator.ReturnCode.Passed)
                    {
                        return enumReturn;
                    }
                    // The log values are read again from row 0, which holds the looked-up revision
                    // numbers because of the write-back above. Only one entry is logged, however
                    // many rows were processed.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0][CEnumerator.Document.ContractFields.IDOC_ID.ToString()].ToString(), out iIdocId);
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0][CEnumerator.Document.ContractFields.REF_IDOC_ID.ToString()].ToString(), out iRefDocId);
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0][CEnumerator.Document.ContractFields.INT_REV_NO.ToString()].ToString(), out iIntSaveRevisionNumber);
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0][CEnumerator.Document.ContractFields.REF_INT_REV_NO.ToString()].ToString(), out iRefIntSaveRevisionNumber);

                    oDS = new DataSet();
                    CSQLManager.MakeParm(ref oDS, CEnumerator.Document.ContractFields.IDOC_ID.ToString(), CEnumerator.DBManager.DataTypes.Number, iIdocId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    // The version number comes from IDOC_ID's DOC_INFO row, while the document
                    // number in the message comes from the referenced document, iRefDocId.
                    oDBMan.GetFieldValue<int>(CEnumerator.Document.Tables.DOC_INFO.ToString(), CEnumerator.Document.ContractFields.VERSION_NO.ToString(), ref iVersionNo, oDS);

                    oDS = new DataSet();
                    CSQLManager.MakeParm(ref oDS, CEnumerator.Document.ContractFields.IDOC_ID.ToString(), CEnumerator.DBManager.DataTypes.Number, iRefDocId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    oDBMan.GetFieldValue<string>(CEnumerator.Document.Tables.DOC_INFO.ToString(), CEnumerator.Document.ContractFields.DOC_NO.ToString(), ref sDocNo, oDS);

                    LogOperation(CEnumerator.Document.Operations.DelinkDocument, iIdocId, -1, iIntSaveRevisionNumber, iVersionNo, CMsgManager.GetMessage(CEnumerator.Modules.Native, CError.DETACH_DOCUMENT_SUCCESSFULL) + " '" + sDocNo + "'" + " has been detached.");
                }

                enumReturn = CEnumerator.ReturnCode.Passed;
            }
            catch (Exception ex)
            {
                sMessages = new List<string>();
                sMessages.Add(ex.Message);
                // As in ObsoleteRevision, the exception text becomes the GENERIC_EXCEPTION
                // parameter and the return value stays ErrorInProcess.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, CError.GENERIC_EXCEPTION, sMessages, 1));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionReturn);
                oDiag = null;
                oDBMan = null;
                oDS = null;
                sParms = null;
                sMessages = null;
            }
            return enumReturn;
        }

        /// <summary>
        /// Builds the same kind of empty INPUT_MAIN schema as GetSchemaDelinkDocument, here for
        /// file id and name, parent file id and name, and order id. These column names come from
        /// Native.ContractFields, so they follow those enum member names.
        /// </summary>
        public DataSet GetSchemaDeleteXrefFiles()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oDsNew = null;
            DataTable oDtTarget = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionStart);

                CTools oTool = new CTools(ref moBaton);
                oDtTarget = new DataTable();
                oDsNew = new DataSet();

                /// SCOPE: Table -> Input
                oDtTarget.TableName = "INPUT_MAIN";

                oTool.AddInputDataColumn(ref oDtTarget, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Number, true, true, null, null, null, false);
                oTool.AddInputDataColumn(ref oDtTarget, CEnumerator.Native.ContractFields.FILE_ID.ToString(), CEnumerator.DBManager.DataTypes.Number, true, false, null, null, null, false);
                oTool.AddInputDataColumn(ref oDtTarget, CEnumerator.Native.ContractFields.FILE_NAME.ToString(), CEnumerator.DBManager.DataTypes.Text, true, false, null, null, null, false);
                oTool.AddInputDataColumn(ref oDtTarget, CEnumerator.Native.ContractFields.PARENT_FILE_ID.ToString(), CEnumerator.DBManager.DataTypes.Number, true, false, null, null, null, false);
                oTool.AddInputDataColumn(ref oDtTarget, CEnumerator.Native.ContractFields.PARENT_FILE_NAME.ToString(), CEnumerator.DBManager.DataTypes.Text, true, false, null, null, null, false);
                oTool.AddInputDataColumn(ref oDtTarget, CEnumerator.Native.ContractFields.ORDER_ID.ToString(), CEnumerator.DBManager.DataTypes.Number, true, false, null, null, null, false);


                oDsNew.Tables.Add(oDtTarget);

                // PROCESS_ID is again the primary key, so each row the caller adds needs a unique,
                // non-null PROCESS_ID.
                oDsNew.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsNew.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionReturn);
                oDiag = null;
                oDtTarget = null;
            }

            return oDsNew;
        }
    }
}
