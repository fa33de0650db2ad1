/*
 * Methods on documents, run against a database through numbered statements from a SQL bank. Each
 * method logs ENTRY and EXIT diagnostics in a finally block and reports problems through
 * moBaton.Messages. DeleteDocumentLinks runs two statements for a document and revision, then
 * writes a delete log entry. GetSchemaNotificationForCorrrespondence returns an empty dataset with
 * the INPUT_MAIN and INPUT_RESOURCES tables that CreateNotificationForCorrespondence reads. That
 * method updates or inserts the notification row, adds statement 2027 and one user row per
 * resource, and runs them all in a single ExecuteSQL call. GetUsageInformation runs twelve lookups
 * in one GetData call and names the resulting tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace PelvaNix
{
    public partial class CDocument
    {
        #region Methods

        /// <summary>
        /// Runs statements 2042 and 2043 for the given IDOC_ID and INT_REV_NO, then reads DOC_NO
        /// and VERSION_NO to build a log entry. It returns SUCCESS only when validation passes, the
        /// statements succeed and nothing throws. Any exception becomes message 1 carrying the
        /// exception text, and the method returns FAILURE.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode DeleteDocumentLinks(System.Data.DataSet oDsInput)
        {
            Wrench_Utilities.CDiagnostics m_oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDB = null;
            // Starts as FAILURE so that every early return and the catch path report failure. It
            // is set to SUCCESS only as the last step of the try block.
            Wrench_Shared.CEnumerator.ReturnCode m_eReturn = Wrench_Shared.CEnumerator.ReturnCode.FAILURE;
            System.Collections.Generic.List<string> liErrors = null;
            System.Collections.Generic.List<string> liValues = null;
            System.Collections.Generic.List<string> liQueries = null;
            int iIdocId = -1;
            int iRevNo = -1;
            System.Data.DataSet dsRes = null;
            string sDocNo = string.Empty;
            int iVersionNo = -1;

            try
            {
                m_oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ENTRY);

                // Only the first INPUT_MAIN row is used, and its IDOC_ID must parse as an int. An
                // empty dataset, a missing table, no rows or a non-numeric id all add message 2
                // and return FAILURE.
                if (oDsInput == null || oDsInput.Tables.Count < 1 ||
                    !oDsInput.Tables.Contains("INPUT_MAIN") ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 ||
                    !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), out iIdocId))
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Document, 2, null, 1));

                    return m_eReturn;
                }

                // When this validation fails, the method returns FAILURE and adds no message of
                // its own.
                if (ValidateDeleteDocumentLinks(oDsInput) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                {
                    return m_eReturn;
                }

                // A DBNull revision becomes -1. A value that is present but not numeric, such as
                // "A", leaves iRevNo at 0, because TryParse sets its out argument to 0 when it
                // fails.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["INT_REV_NO"] != System.DBNull.Value)
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["INT_REV_NO"].ToString(), out iRevNo);
                }
                else
                {
                    iRevNo = -1;
                }

                // Values are positional: index 0 is the document id and index 1 is the revision.
                // The same list feeds both statements.
                liValues = new System.Collections.Generic.List<string>();
                liValues.Add(iIdocId.ToString());
                liValues.Add(iRevNo.ToString());

                liQueries = new System.Collections.Generic.List<string>();
                liQueries.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Document, 2042, liValues));
                liQueries.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Document, 2043, liValues));

                oDB = new Wrench_Utilities.CDBManager(ref moBaton);

                // Both statements go to ExecuteSQL in list order, so 2042 runs before 2043. If the
                // call does not return SUCCESS, the method fails before anything is logged.
                if (oDB.ExecuteSQL(liQueries) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                {
                    return m_eReturn;
                }

                // Statement 1 needs only the document id, so a fresh list replaces the two-value
                // one.
                liValues = new System.Collections.Generic.List<string>();
                liValues.Add(iIdocId.ToString());

                dsRes = new System.Data.DataSet();


                // FilterFields narrows statement 1 to DOC_NO and VERSION_NO. The empty DataSet
                // created just above is replaced by the result of GetData.
                dsRes = oDB.GetData(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Document, 1, liValues), "DOC_NO, VERSION_NO"));

                // With no row returned, sDocNo stays empty and iVersionNo stays -1, and the log
                // entry is still written. The message then reads "Document Link '' has been
                // removed.".
                if (dsRes != null && dsRes.Tables.Count > 0 && dsRes.Tables[0].Rows.Count > 0)
                {
                    sDocNo = dsRes.Tables[0].Rows[0]["DOC_NO"].ToString();
                    int.TryParse(dsRes.Tables[0].Rows[0]["VERSION_NO"].ToString(), out iVersionNo);
                }

                // Logging comes after the statements have run, so a failed execution never
                // produces a delete entry.
                LogOperation(Wrench_Shared.CEnumerator.Document.Operations.DELETE, iIdocId, -1, iRevNo, iVersionNo, "Document Link '" + sDocNo + "' has been removed.");

                m_eReturn = Wrench_Shared.CEnumerator.ReturnCode.SUCCESS;
            }
            catch (System.Exception ex)
            {
                liErrors = new System.Collections.Generic.List<string>();
                liErrors.Add(ex.Message);

                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Document, 1, liErrors, 1));
            }
            finally
            {
                // The early returns sit inside the try block, so the EXIT diagnosis runs on every
                // path, including validation failures.
                m_oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EXIT);
                m_oDiag = null;
                oDB = null;
                liValues = null;
                liErrors = null;
                liQueries = null;
                dsRes = null;
            }

            return m_eReturn;
        }

        /// <summary>
        /// Builds the input shape for CreateNotificationForCorrespondence. INPUT_MAIN holds the
        /// notification settings, keyed by PROCESS_ID. INPUT_RESOURCES lists recipients by
        /// LOGIN_NAME. There is no catch block, so an exception propagates after the finally block
        /// has logged EXIT.
        /// </summary>
        public System.Data.DataSet GetSchemaNotificationForCorrrespondence()
        {
            Wrench_Utilities.CDiagnostics m_oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CTools oTools = null;
            System.Data.DataSet dsReturn = null;
            System.Data.DataTable dtTemp = null;

            try
            {
                m_oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ENTRY);

                oTools = new Wrench_Utilities.CTools(ref moBaton);
                dtTemp = new System.Data.DataTable();
                dsReturn = new System.Data.DataSet();


                dtTemp.TableName = "INPUT_MAIN";

                oTools.AddInputDataColumn(ref dtTemp, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, false, false);
                oTools.AddInputDataColumn(ref dtTemp, "IDOC_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, false, false);
                oTools.AddInputDataColumn(ref dtTemp, "DAYS_BEFORE_REPLY_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT);
                oTools.AddInputDataColumn(ref dtTemp, "DAYS_AFTER_REPLY_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT);
                oTools.AddInputDataColumn(ref dtTemp, "SUBJECT", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR);
                oTools.AddInputDataColumn(ref dtTemp, "MESSAGE", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR);
                oTools.AddInputDataColumn(ref dtTemp, "ON_REPLY_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT);

                dsReturn.Tables.Add(dtTemp);

                // With PROCESS_ID as the primary key, adding a second INPUT_MAIN row with the same
                // PROCESS_ID throws a ConstraintException.
                dsReturn.Tables["INPUT_MAIN"].PrimaryKey = new System.Data.DataColumn[] { dsReturn.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

                dtTemp = null;
                // A second DataTable instance is needed because a DataTable can belong to only one
                // DataSet. Reusing the first would add these columns to INPUT_MAIN.
                dtTemp = new System.Data.DataTable();

                dtTemp.TableName = "INPUT_RESOURCES";

                // INPUT_RESOURCES has no primary key, so it may hold any number of recipient rows,
                // duplicates included.
                oTools.AddInputDataColumn(ref dtTemp, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, false, false);
                oTools.AddInputDataColumn(ref dtTemp, "LOGIN_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR);

                dsReturn.Tables.Add(dtTemp);
            }
            finally
            {
                m_oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EXIT);
                m_oDiag = null;
                oTools = null;
                dtTemp = null;
            }

            return dsReturn;
        }

        /// <summary>
        /// Finds the correspondence CORR_ID for IDOC_ID. It then queues an UPDATE when a
        /// CORR_NOTIFICATION row already exists for that CORR_ID, or an INSERT when none does. Next
        /// it queues statement 2027 and one CORR_NOTIFICATION_USERS insert per resource row, and
        /// runs the whole list in one ExecuteSQL call. It returns SUCCESS only if that call
        /// succeeds.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode CreateNotificationForCorrespondence(System.Data.DataSet oDsInput)
        {
            Wrench_Utilities.CDiagnostics m_oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDB = null;
            Wrench_Shared.CEnumerator.ReturnCode m_eReturn = Wrench_Shared.CEnumerator.ReturnCode.FAILURE;
            System.Data.DataSet dsTemp = null;
            System.Collections.Generic.List<string> liErrors = null;
            System.Collections.Generic.List<string> liValues = null;
            System.Collections.Generic.List<string> liQueries = null;
            string sQuery = string.Empty;
            string sOutput = string.Empty;
            int iIdocId = 0;
            // Held as decimal because CORR_ID is read through GetFieldValue<decimal> and passed on
            // as a NUMERIC parameter.
            decimal iCorrId = 0;
            try
            {
                m_oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ENTRY);

                // Requires at least two tables because INPUT_RESOURCES is read later alongside
                // INPUT_MAIN. Only the first INPUT_MAIN row is used.
                if (oDsInput == null || oDsInput.Tables.Count < 2 ||
                   !oDsInput.Tables.Contains("INPUT_MAIN") ||
                   oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 ||
                   !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), out iIdocId))
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Document, 2, null, 1));

                    return m_eReturn;
                }

                if (ValidateNotificationForCorrespondence(oDsInput) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                {
                    return m_eReturn;
                }
                // MakeParm builds the parameter dataset that GetFieldValue uses to pick the
                // DOC_CORRESPONDENCE row by IDOC_ID.
                dsTemp = new System.Data.DataSet();
                Wrench_SQLBank.CSQLManager.MakeParm(ref dsTemp, "IDOC_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, iIdocId.ToString());
                oDB = new Wrench_Utilities.CDBManager(ref moBaton);

                // If no CORR_ID can be read for this document, message 258 is added and nothing is
                // written.
                if (oDB.GetFieldValue<decimal>("DOC_CORRESPONDENCE", "CORR_ID", ref iCorrId, dsTemp) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Document, 258, null, 1));

                    return m_eReturn;
                }
                // Each step starts a new parameter dataset, so parameters from the previous call
                // never leak into the next filter or statement.
                dsTemp = new System.Data.DataSet();
                liQueries = new System.Collections.Generic.List<string>();
                Wrench_SQLBank.CSQLManager.MakeParm(ref dsTemp, "CORR_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMERIC, iCorrId.ToString());
                // The row count for this CORR_ID decides the path: a count above 0 leads to an
                // update, 0 leads to an insert.
                if(oDB.GetRowCount("CORR_NOTIFICATION", "CORR_ID", dsTemp)>0)
                {
                    // The update parameters leave out CORR_ID, which goes into statement 1015
                    // separately. Only non-null inputs are added, so a DBNull field leaves the
                    // stored column unchanged.
                    dsTemp = new System.Data.DataSet();
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DAYS_BEFORE_REPLY_DATE"] != System.DBNull.Value)
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsTemp, "DAYS_BEFORE_REPLY_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables["INPUT_MAIN"].Rows[0]["DAYS_BEFORE_REPLY_DATE"].ToString());
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DAYS_AFTER_REPLY_DATE"] != System.DBNull.Value)
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsTemp, "DAYS_AFTER_REPLY_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables["INPUT_MAIN"].Rows[0]["DAYS_AFTER_REPLY_DATE"].ToString());
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBJECT"] != System.DBNull.Value)
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsTemp, "SUBJECT", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBJECT"].ToString());
                    // The MESSAGE input column is passed under the parameter name MESSGE, both
                    // here and on the insert path.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"] != System.DBNull.Value)
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsTemp, "MESSGE", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, oDsInput.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString());
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ON_REPLY_DATE"] != System.DBNull.Value)
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsTemp, "ON_REPLY_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ON_REPLY_DATE"].ToString());

                    // If every input field is DBNull, no update statement is queued. The batch
                    // then holds only statement 2027 and the user inserts.
                    if(dsTemp!=null && dsTemp.Tables.Count>0 && dsTemp.Tables[0].Rows.Count>0)
                    {
                     // GetSetStatement turns the parameters into SET text using the client time
                     // zone. Statement 1015 takes that text at index 0 and CORR_ID at index 1.
                     sOutput = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone,dsTemp);
                        liValues = new System.Collections.Generic.List<string>();
                        liValues.Add(sOutput);
                        liValues.Add(iCorrId.ToString());
                       sQuery =  Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Document, 1015, liValues);
                        liQueries.Add(sQuery);
                    }
                }
                else
                {
                    // The insert path does include CORR_ID as a column, followed by whichever
                    // settings are non-null. GetSQL(table, parameters) builds the statement for
                    // CORR_NOTIFICATION from them.
                    dsTemp = new System.Data.DataSet();
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsTemp, "CORR_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMERIC, iCorrId.ToString());
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DAYS_BEFORE_REPLY_DATE"] != System.DBNull.Value)
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsTemp, "DAYS_BEFORE_REPLY_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables["INPUT_MAIN"].Rows[0]["DAYS_BEFORE_REPLY_DATE"].ToString());
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DAYS_AFTER_REPLY_DATE"] != System.DBNull.Value)
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsTemp, "DAYS_AFTER_REPLY_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables["INPUT_MAIN"].Rows[0]["DAYS_AFTER_REPLY_DATE"].ToString());
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBJECT"] != System.DBNull.Value)
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsTemp, "SUBJECT", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBJECT"].ToString());
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"] != System.DBNull.Value)
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsTemp, "MESSGE", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, oDsInput.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString());
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ON_REPLY_DATE"] != System.DBNull.Value)
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsTemp, "ON_REPLY_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ON_REPLY_DATE"].ToString());
                    sQuery = Wrench_SQLBank.CSQLManager.GetSQL("CORR_NOTIFICATION", dsTemp);
                    liQueries.Add(sQuery);
                }
                
                // Statement 2027 takes only CORR_ID. It is queued after the notification statement
                // and before the user inserts, whichever branch ran, and that list order is the
                // order passed to ExecuteSQL.
                liValues = new System.Collections.Generic.List<string>();
                liValues.Add(iCorrId.ToString());

                sQuery = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Document, 2027, liValues);
                liQueries.Add(sQuery);
                // Each resource row yields one insert. A row with a DBNull LOGIN_NAME still yields
                // an insert carrying only CORR_ID. For example, three rows with an existing
                // notification give a batch of 1 + 1 + 3 = 5 statements.
                if (oDsInput.Tables["INPUT_RESOURCES"].Rows.Count>0)
                {
                    for (int i = 0; i < oDsInput.Tables["INPUT_RESOURCES"].Rows.Count; i++)
                    {
                      dsTemp = new System.Data.DataSet();
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsTemp, "CORR_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMERIC, iCorrId.ToString());
                        if (oDsInput.Tables["INPUT_RESOURCES"].Rows[i]["LOGIN_NAME"] != System.DBNull.Value)
                            Wrench_SQLBank.CSQLManager.MakeParm(ref dsTemp, "LOGIN_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, oDsInput.Tables["INPUT_RESOURCES"].Rows[i]["LOGIN_NAME"].ToString());
                        sQuery = Wrench_SQLBank.CSQLManager.GetSQL("CORR_NOTIFICATION_USERS", dsTemp);
                        liQueries.Add(sQuery);
                    }
                }
                

                // Statement 2027 is always queued, so the count test holds here. An ExecuteSQL
                // failure leaves FAILURE without adding a message in this method.
                if (liQueries.Count > 0 && oDB.ExecuteSQL(liQueries) == Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                {
                    m_eReturn = Wrench_Shared.CEnumerator.ReturnCode.SUCCESS;
                }
            }
            catch (System.Exception ex)
            {
                liErrors = new System.Collections.Generic.List<string>();
                liErrors.Add(ex.Message);

                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Document, 1, liErrors, 1));
            }
            finally
            {
                m_oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EXIT);
                m_oDiag = null;
                oDB = null;
                dsTemp = null;
                liErrors = null;
                liValues = null;
                liQueries = null;

            }

            return m_eReturn;
        }

        /// <summary>
        /// Returns a dataset of twelve named tables describing where a document revision is used.
        /// Failures throw NucleusException instead of returning a code, because there is no catch
        /// block; the finally block still logs EXIT.
        /// </summary>
        public System.Data.DataSet GetUsageInformation(int iDocID, int iDocRevNo)
        {
            Wrench_Utilities.CDiagnostics m_oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            System.Data.DataSet retData = null;
            System.Collections.Generic.List<string> liValues = null;
            System.Collections.Generic.List<string> liQueries = null;
            System.Data.DataSet dsRes = null;
            int iRev = -1;

            try
            {

                m_oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ENTRY);

                Wrench_Utilities.CDBManager oDB = new Wrench_Utilities.CDBManager(ref moBaton);

                // The call is rejected only when both arguments are negative. A negative value in
                // just one of them passes this check.
                if (iDocID < 0 && iDocRevNo < 0)
                {
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Document, 2, null, 1));
                }
                // get the latest rev no

                dsRes = new System.Data.DataSet();
                Wrench_SQLBank.CSQLManager.MakeParm(ref dsRes, "IDOC_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, iDocID.ToString());



                // Reads the document's current INT_REV_NO into iRev. A FAILURE result throws with
                // Invocation message 26.
                if (oDB.GetFieldValue<int>("DOC_INFO", "INT_REV_NO", ref iRev, dsRes) == Wrench_Shared.CEnumerator.ReturnCode.FAILURE)
                {
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Invocation, 26, null, 1));

                }

                retData = new System.Data.DataSet();

                liQueries = new System.Collections.Generic.List<string>();

                liValues = new System.Collections.Generic.List<string>();
                liValues.Add(iDocID.ToString());
                // The comparison text sits at index 1 of the values, and all twelve statements get
                // the same id, operator and revision. For example, with a latest revision of 3, a
                // request for 3 passes "<=", while a request for 2 passes "=".
                if (iRev == iDocRevNo)
                    liValues.Add("<=");
                else
                    liValues.Add("=");
                liValues.Add(iDocRevNo.ToString());

                liQueries.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Document, 65, liValues));
                liQueries.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Document, 66, liValues));
                liQueries.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Document, 67, liValues));
                liQueries.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Document, 68, liValues));
                liQueries.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Document, 69, liValues));
                liQueries.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Document, 70, liValues));
                liQueries.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Document, 71, liValues));
                liQueries.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Document, 72, liValues));
                liQueries.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Document, 73, liValues));
                liQueries.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Document, 91, liValues));
                liQueries.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Document, 92, liValues));
                liQueries.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Document, 255, liValues));
                // The naming below assumes one result table per statement, in list order.
                retData = oDB.GetData(liQueries,true);

                // Fewer than 11 result tables throws with Invocation message 26.
                if (retData == null || retData.Tables.Count < 11)
                {
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Invocation, 26, null, 1));

                }

                // Table positions follow statement order: 0 through 8 come from statements 65
                // through 73, 9 from 91, 10 from 92 and 11 from 255.
                retData.Tables[0].TableName = "PROJECT_INFO";
                retData.Tables[1].TableName = "TASK_INFO";
                retData.Tables[2].TableName = "CORRESPONDENCE_INFO";
                retData.Tables[3].TableName = "PART_INFO";
                retData.Tables[4].TableName = "LINKEDDOC_INFO";
                retData.Tables[5].TableName = "BOM_INFO";
                retData.Tables[6].TableName = "TRANSMITTAL_INFO";
                retData.Tables[7].TableName = "MOM_INFO";
                retData.Tables[8].TableName = "REFERENCE_INFO";
                retData.Tables[9].TableName = "CN_INFO";
                retData.Tables[10].TableName = "CR_INFO";
                retData.Tables[11].TableName = "RFI_REFERENCE_INFO";
            }
            finally
            {
                // oDB is declared inside the try block, so it is out of scope here and is not
                // cleared with the other locals.
                m_oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EXIT);
                m_oDiag = null;
                liValues = null;
                liQueries = null;
                dsRes = null;

            }

            return retData;

        }
        #endregion
    }
}
