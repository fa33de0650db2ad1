/*
 * Works through the shared baton moBaton, which collects user messages and decides through
 * ExceptionTrapping whether a caught exception is rethrown. CreateAutoAttachSpector reads a
 * document's latest internal revision and checks the spector association row for that revision. If
 * that row's AUTO_ATTACH flag is positive, it runs one insert built from the SQL bank.
 * GetExternalRefDetails resolves a revision when none is given and runs one of three
 * external-reference queries together with a common-location query. When publishing is enabled, it
 * then overwrites the unpublished rows with values from the latest TED query.
 * GetSchemaAddAssoDocument returns an empty four-table input DataSet, and every method traces
 * entry and exit through CDiagnostics.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace PelvaNix
{
    public partial class CDocument
    {
        /// <summary>
        /// Returns DefaultError for a negative id, a missing revision row or a DBError on the
        /// association lookup, and Success after the insert runs. It returns NoRecords when
        /// AUTO_ATTACH is not positive, and also when ExecuteSQL itself answers DBError, since that
        /// leaves DefaultError for the final conversion.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode CreateAutoAttachSpector(int iDocID)
        {
            // Every early return hands back this initial DefaultError, so callers can tell input
            // or lookup failures apart from the NoRecords outcome set at the end.
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.DefaultError;
            // Created before the try block so the finally block can always log the function exit,
            // including on early returns.
            Wrench_Utilities.CDiagnostics oTrace = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CTools oTools = null;
            Wrench_Utilities.CDBManager oDBManager = null;
            DataSet oDsParam = null;
            DataSet oDsRevNumber = null;
            List<string> asErrorParam = null;
            List<string> asParam;
            List<string> oSQLList = null;
            string sSQL = null;
            string sSpectorMessage = string.Empty;
            int iMaxRevisionNumber = 0;
            int iAutoAttach = 0;
            int iId = 0;

            try
            {
                oTrace.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.FunctionEntry);
                oTools = new Wrench_Utilities.CTools(ref moBaton);

                // Only negative ids are rejected; zero passes on to the revision query.
                if (iDocID < 0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DocumentObject,
                                                                                   (int)Wrench_Shared.CEnumerator.Messages.InvalidInput));
                    return eReturnCode;
                }

                asParam = new List<string>();
                asParam.Add(Convert.ToString(iDocID));
                // The revision is read below by the column name INT_REV_NO, so the field name
                // given to FilterFields must stay the same as that column name.
                sSQL = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DocumentObject,
                                                                                   (int)Wrench_Shared.CEnumerator.Document.Query.CheckLatestRevision,
                                                                                    asParam), "INT_REV_NO");
                oDsRevNumber = new DataSet();
                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                oDsRevNumber = oDBManager.GetData(sSQL, false);
                // A null result, no table or no row means the document has no revision to attach
                // against, so the method stops with ModuleError.
                if (oDsRevNumber == null || oDsRevNumber.Tables.Count < 1 || oDsRevNumber.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DocumentObject, (int)Wrench_Shared.CEnumerator.Messages.ModuleError));
                    return eReturnCode;
                }
                // TryParse leaves 0 when the value is not a valid integer, so an empty or DBNull
                // value continues with revision 0. For a latest revision of 3, the lookup below
                // uses revision 3 and the insert receives 3 and 2.
                int.TryParse(oDsRevNumber.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iMaxRevisionNumber);

                oDsParam = new DataSet();
                // These four equality parameters pick the spector association of this document at
                // its latest revision, which is where AUTO_ATTACH is read.
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParam, "LINK_OBJECT_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, Convert.ToString((int)Wrench_Shared.CEnumerator.Association.LinkObjects.Document), Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualTo);
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParam, "LINK_OBJECT_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, Convert.ToString(iDocID), Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualTo);
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParam, "LINK_OBJECT_INT_REV_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, Convert.ToString(iMaxRevisionNumber), Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualTo);
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParam, "ASSOCIATION_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, Convert.ToString((int)Wrench_Shared.CEnumerator.Association.AssociationType.Spector), Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualTo);
                // Only DBError aborts here. Any other result, such as no matching association row,
                // leaves iAutoAttach at 0, so nothing is inserted and the method ends with
                // NoRecords. GetFieldValue answers no row with Failure, which DBError aliases, so a
                // failure counts as DBError only where a matching row exists.
                if (oDBManager.GetFieldValue<int>("DOC_INFO_ASSO", "AUTO_ATTACH", ref iAutoAttach, oDsParam) == Wrench_Shared.CEnumerator.ReturnCode.DBError && oDBManager.GetRowCount("DOC_INFO_ASSO", "AUTO_ATTACH", oDsParam) > 0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DocumentObject, (int)Wrench_Shared.CEnumerator.Messages.ModuleError));
                    return eReturnCode;
                }

                // Any positive AUTO_ATTACH value triggers the insert; 0 or a negative value skips
                // straight to the NoRecords conversion.
                if (iAutoAttach > 0)
                {
                    // The text begins with a space and carries a millisecond-accurate timestamp
                    // with the month name, and it is passed to the insert as its third value.
                    sSpectorMessage = " Automatically attached by System user on " + oTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.Millisecond, eFormat: Wrench_Shared.CEnumerator.Utilities.CustomDateFormat.WithTimeAndMonthName);
                    // A new association id is taken from GetNextId before the insert, so the
                    // inserted row does not reuse an existing id.
                    iId = GetNextId(Wrench_Shared.CEnumerator.Document.Identifiers.AssociationId, 1);
                    // The SQL template takes its values by position: new id, latest revision,
                    // message, document id and latest revision minus one. For document 10 at
                    // revision 3 this is id, "3", message, "10", "2". The order must match the
                    // CreateAutoAttachSpector query in the SQL bank.
                    asParam = new List<string>();
                    asParam.Add(Convert.ToString(iId));
                    asParam.Add(Convert.ToString(iMaxRevisionNumber));
                    asParam.Add(sSpectorMessage);
                    asParam.Add(Convert.ToString(iDocID));
                    asParam.Add(Convert.ToString(iMaxRevisionNumber - 1));

                    oSQLList = new List<string>();
                    oSQLList.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DocumentObject,
                                                                                   (int)Wrench_Shared.CEnumerator.Document.Query.CreateAutoAttachSpector,
                                                                                   asParam));
                    // The list always holds the single statement added just above, so this check
                    // always passes.
                    if (oSQLList.Count > 0)
                    {
                        // Any result from ExecuteSQL other than DBError counts as Success.
                        if (oDBManager.ExecuteSQL(oSQLList) != Wrench_Shared.CEnumerator.ReturnCode.DBError)
                        {
                            eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Success;
                        }
                    }
                }

                // This turns every remaining DefaultError, such as no auto-attach flag or a failed
                // insert, into NoRecords; early returns never reach this point.
                if (eReturnCode == Wrench_Shared.CEnumerator.ReturnCode.DefaultError)
                {
                    eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.NoRecords;
                }
            }
            catch (Exception oException)
            {
                // With trapping off, the exception text becomes a user message and the method
                // returns the code it held at the time, normally DefaultError; with trapping on,
                // the exception propagates to the caller.
                if (!moBaton.ExceptionTrapping)
                {
                    asErrorParam = new List<string>();
                    asErrorParam.Add(oException.Message);
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DocumentObject,
                                                                                   (int)Wrench_Shared.CEnumerator.Messages.Exception, asErrorParam));
                }
                else
                {
                    throw oException;
                }
            }
            finally
            {
                // A finally block also runs for the early returns inside the try, so every path
                // logs the exit trace.
                oTrace.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.FunctionExit);
                asParam = null;
                asErrorParam = null;
                oDsParam = null;
                oTools = null;
                oTrace = null;
                oDBManager = null;
                oSQLList = null;
                oDsRevNumber = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// A revision of -1 means use the document's current INT_REV_NO, and a version of -1 means
        /// no version filter. On success oDsRefDetails holds the tables XREF_DETAILS and
        /// COM_XREF_PATH. The ref DataSet is replaced before the settings checks, so later failure
        /// returns still leave the caller holding the fetched tables.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode GetExternalRefDetails(int iDocId, ref DataSet oDsRefDetails, int iRevisionNo = -1, int iVersionNo = -1)
        {
            Wrench_Utilities.CDiagnostics oTrace = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.DefaultError;
            Wrench_Utilities.CDBManager oDBManager = null;
            DataSet oDsParams = null;
            DataSet oDsExSettings = null;
            DataRow[] poDrXrefDetails = null;
            List<string> asErrorParam = null;
            List<string> asParamList;
            string sSQL = string.Empty;
            int iAllowPublishing = 0;
            List<Wrench_DataContract.Utilities.SQL> adSQLList = null;
            try
            {
                oTrace.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.FunctionEntry);
                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

                // A negative id is reported under the Publishing module and returns DefaultError
                // before any query runs.
                if (iDocId < 0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Publishing, (int)Wrench_Shared.CEnumerator.Messages.InvalidInput));
                    return eReturnCode;
                }

                // Only the exact default -1 triggers the lookup; any other negative revision is
                // used unchanged in the queries below.
                if (iRevisionNo == -1)
                {
                    // Starting from null makes the filter hold only the IDOC_ID parameter added
                    // next.
                    oDsParams = null;
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams, "IDOC_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, Convert.ToString(iDocId), Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualTo);

                    // Any result other than Success, including no DOC_INFO row, ends the call,
                    // because every later query needs a real revision.
                    if (oDBManager.GetFieldValue<int>("DOC_INFO", "INT_REV_NO", ref iRevisionNo, oDsParams) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DocumentObject, (int)Wrench_Shared.CEnumerator.Messages.ModuleError));
                        return eReturnCode;
                    }
                }
                adSQLList = new List<Wrench_DataContract.Utilities.SQL>();
                // A version is given, so a DOC_INFO row is checked for an exact match on document,
                // revision and version before the query is chosen.
                if (iVersionNo > -1)
                {
                    // Cleared again so this filter carries just the three parameters below and not
                    // the IDOC_ID parameter from the revision lookup.
                    oDsParams = null;
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams, "IDOC_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, Convert.ToString(iDocId), Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualTo);
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams, "INT_REV_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, Convert.ToString(iRevisionNo), Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualTo);
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams, "VERSION_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, Convert.ToString(iVersionNo), Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualTo);

                    // For document 10, revision 2 and version 5, a DOC_INFO row matching all three
                    // selects the query without a version. With no such row, the query that also
                    // takes "5" as its fourth value is selected.
                    if (oDBManager.GetRowCount("DOC_INFO", "IDOC_ID", oDsParams) > 0)
                    {
                        asParamList = new List<string>();
                        asParamList.Add("CHILDREN");
                        asParamList.Add(Convert.ToString(iDocId));
                        asParamList.Add(Convert.ToString(iRevisionNo));
                        sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DocumentObject, 
                                                                 (int)Wrench_Shared.CEnumerator.Document.Query.GetExternalRefDetailsWithoutVersion, 
                                                                 asParamList);
                        // The document and revision values are already placed in the query text by
                        // GetSQL, so this entry sets no Parameter list.
                        adSQLList.Add(new Wrench_DataContract.Utilities.SQL
                        {
                            Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DocumentObject,
                                                                 (int)Wrench_Shared.CEnumerator.Document.Query.GetExternalRefDetailsWithoutVersion,
                                                                 asParamList)
                        });
                    }
                    else
                    {
                        asParamList = new List<string>();
                        asParamList.Add("CHILDREN");
                        asParamList.Add(Convert.ToString(iDocId));
                        asParamList.Add(Convert.ToString(iRevisionNo));
                        asParamList.Add(Convert.ToString(iVersionNo));
                        sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DocumentObject,
                                                                 (int)Wrench_Shared.CEnumerator.Document.Query.GetExternalRefWithVersionNo,
                                                                 asParamList);
                        adSQLList.Add(new Wrench_DataContract.Utilities.SQL
                        {
                            Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DocumentObject,
                                                                 (int)Wrench_Shared.CEnumerator.Document.Query.GetExternalRefWithVersionNo,
                                                                 asParamList)
                        });
                    }
                }
                else
                {
                    // Without a version, the plain GetExternalRefDetails query runs with the
                    // revision found or given above.
                    asParamList = new List<string>();
                    asParamList.Add("CHILDREN");
                    asParamList.Add(Convert.ToString(iDocId));
                    asParamList.Add(Convert.ToString(iRevisionNo));
                    sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DocumentObject,
                                                             (int)Wrench_Shared.CEnumerator.Document.Query.GetExternalRefDetails,
                                                             asParamList);
                    adSQLList.Add(new Wrench_DataContract.Utilities.SQL
                    {
                        Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DocumentObject,
                                                             (int)Wrench_Shared.CEnumerator.Document.Query.GetExternalRefDetails,
                                                             asParamList)
                    });
                }
                // Unlike the first query, the common-location query gets its value, the login
                // name, through the Parameter list rather than inside the SQL text.
                asParamList = new List<string>();
                asParamList.Add(moBaton.msLoginName);
                adSQLList.Add(new Wrench_DataContract.Utilities.SQL
                {
                    Query = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.PublishingObject, (int)Wrench_Shared.CEnumerator.Publishing.Queries.CommonLocation), "COMMON_XREF_LOCATION"),
                    Parameter = asParamList
                });

                // Both queries run in one GetData call, and the code expects their results as
                // table 0 and table 1 in list order. Fewer than two tables is treated as a module
                // error.
                oDsRefDetails = oDBManager.GetData(adSQLList, false);
                if (oDsRefDetails == null || oDsRefDetails.Tables.Count < 2)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.PublishingObject, (int)Wrench_Shared.CEnumerator.Messages.ModuleError));
                    return eReturnCode;
                }

                // Naming the tables lets callers address them as XREF_DETAILS and COM_XREF_PATH
                // instead of by position.
                oDsRefDetails.Tables[0].TableName = "XREF_DETAILS";
                oDsRefDetails.Tables[1].TableName = "COM_XREF_PATH";

                // The publishing setting is read with no parameters and parsed from its
                // ENABLE_PUBLISHING column, so that field name must match the column read below.
                sSQL = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DocumentObject, (int)Wrench_Shared.CEnumerator.Document.Query.CheckExSettings), "ENABLE_PUBLISHING");
                oDsExSettings = new DataSet();
                oDsExSettings = oDBManager.GetData(sSQL, false);

                // A missing settings row ends the call with DefaultError, although oDsRefDetails
                // has already been filled and renamed.
                if (oDsExSettings == null || oDsExSettings.Tables.Count < 1 || oDsExSettings.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DocumentObject, (int)Wrench_Shared.CEnumerator.Messages.ModuleError));
                    return eReturnCode;
                }
                else
                {
                    // Only the value equal to ChangeSettingsYes enables the update pass; any other
                    // value, or an unparsable one that becomes 0 in TryParse, leaves the fetched
                    // rows as they are and still returns Success.
                    int.TryParse(oDsExSettings.Tables[0].Rows[0]["ENABLE_PUBLISHING"].ToString(), out iAllowPublishing);
                    if (iAllowPublishing == Convert.ToInt32(Wrench_Shared.CEnumerator.CSToShortcut.ChangeSettingsYes))
                    {
                        // DataTable.Select returns the live rows of XREF_DETAILS whose
                        // IS_PUBLISHED equals ChangeSettingsNo, so assigning to them changes the
                        // DataSet handed back through the ref parameter.
                        poDrXrefDetails = oDsRefDetails.Tables[0].Select("IS_PUBLISHED=" + Convert.ToInt32(Wrench_Shared.CEnumerator.CSToShortcut.ChangeSettingsNo));
                        if (poDrXrefDetails != null)
                        {
                            // The GetLatestTED parameters depend only on iDocId and iRevisionNo,
                            // so each pass runs the same query, and every unpublished row gets the
                            // values of its first result row.
                            for (int iCount = 0; iCount < poDrXrefDetails.Length; iCount++)
                            {
                                asParamList = new List<string>();
                                asParamList.Add(Convert.ToString(iDocId));
                                asParamList.Add(Convert.ToString(iRevisionNo));
                                adSQLList = new List<Wrench_DataContract.Utilities.SQL>();
                                adSQLList.Add(new Wrench_DataContract.Utilities.SQL
                                {
                                    Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DocumentObject, (int)Wrench_Shared.CEnumerator.Document.Query.GetLatestTED),
                                    Parameter = asParamList
                                });
                                // The variable is reused for the TED result because the publishing
                                // setting has already been read into iAllowPublishing.
                                oDsExSettings = null;
                                oDsExSettings = new DataSet();
                                oDsExSettings = oDBManager.GetData(adSQLList, false);
                                // An empty TED result ends the whole call with DefaultError, and
                                // rows updated in earlier passes keep their new values.
                                if (oDsExSettings == null || oDsExSettings.Tables.Count < 1 || oDsExSettings.Tables[0].Rows.Count < 1)
                                {
                                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DocumentObject, (int)Wrench_Shared.CEnumerator.Messages.ModuleError));
                                    return eReturnCode;
                                }
                                else
                                {
                                    poDrXrefDetails[iCount]["FILE_ID"] = oDsExSettings.Tables[0].Rows[0]["FILE_ID"]; 
                                    poDrXrefDetails[iCount]["IS_PUBLISHED"] = oDsExSettings.Tables[0].Rows[0]["IS_PUBLISHED"];
                                    // Which version column exists depends on the query that built
                                    // XREF_DETAILS. PUBLISHED_VERSION_NO takes priority,
                                    // VERSION_NO is used next, and with neither the version is not
                                    // copied.
                                    if (oDsRefDetails.Tables[0].Columns.Contains("PUBLISHED_VERSION_NO"))
                                    {
                                        poDrXrefDetails[iCount]["PUBLISHED_VERSION_NO"] = oDsExSettings.Tables[0].Rows[0]["VERSION_NO"]; 
                                    }
                                    else if (oDsRefDetails.Tables[0].Columns.Contains("VERSION_NO")) 
                                    {
                                        poDrXrefDetails[iCount]["VERSION_NO"] = oDsExSettings.Tables[0].Rows[0]["VERSION_NO"]; 
                                    }
                                    
                                }
                            }
                        }
                    }
                }
                // Success is also the result when publishing is disabled or no row is unpublished,
                // in which case the rows are returned as fetched.
                eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Success;
            }
            catch (Exception oException)
            {
                // Same handling as in CreateAutoAttachSpector: trapping off turns the exception
                // into a message and returns DefaultError, and trapping on rethrows it.
                if (!moBaton.ExceptionTrapping)
                {
                    asErrorParam = new List<string>();
                    asErrorParam.Add(oException.Message);
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DocumentObject, (int)Wrench_Shared.CEnumerator.Messages.Exception, asErrorParam));
                }
                else
                {
                    throw oException;
                }
            }
            finally
            {
                oTrace.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.FunctionExit);
                oTrace = null;
                oDBManager = null;
                oDsExSettings = null;
                oDsParams = null;
                asParamList = null;
                asErrorParam = null;
                adSQLList = null;
            }
            return eReturnCode;
        }
        /// <summary>
        /// Builds, with no database access, an empty input DataSet of INPUT_MAIN,
        /// INPUT_DOC_ATTACHMENTS, INPUT_DOC_ANNOT_COMMENTS and INPUT_FILE_ORIGIN_ADD for callers to
        /// fill. No relation is defined between the tables; PROCESS_ID is the shared column. There
        /// is no catch block, so an exception reaches the caller after the finally block logs the
        /// exit.
        /// </summary>
        public DataSet GetSchemaAddAssoDocument()
        {
            Wrench_Utilities.CDiagnostics oTrace = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CTools oTools = null;
            DataSet oDsDocAdd = null;
            DataTable oDtbl = null;

            try
            {
                oTrace.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.FunctionEntry);

                oTools = new Wrench_Utilities.CTools(ref moBaton);

                oDtbl = new DataTable();
                oDsDocAdd = new DataSet();

                #region INPUT_MAIN

                oDtbl.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDtbl, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, false);
                oTools.AddInputDataColumn(ref oDtbl, "MAIN_DOC_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, false);
                oTools.AddInputDataColumn(ref oDtbl, "MAIN_DOC_REV_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, false);
                oTools.AddInputDataColumn(ref oDtbl, "MAIN_DOC_VER_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, true);
                oDsDocAdd.Tables.Add(oDtbl);
                // Setting PrimaryKey makes PROCESS_ID unique and non-null in INPUT_MAIN, so adding
                // a second row with the same PROCESS_ID throws.
                oDsDocAdd.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsDocAdd.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
                // Each region starts a new DataTable, because a table already added to a DataSet
                // cannot be added to it again.
                oDtbl = null; 
                #endregion

                #region INPUT_DOC_ATTACHMENTS

                oDtbl = new DataTable();
                oDtbl.TableName = "INPUT_DOC_ATTACHMENTS";
                // Here PROCESS_ID is a plain column with no key, so one process can have many
                // attachment rows.
                oTools.AddInputDataColumn(ref oDtbl, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, true);
                oTools.AddInputDataColumn(ref oDtbl, "ASSO_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, false);
                oTools.AddInputDataColumn(ref oDtbl, "FILE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, true);
                oTools.AddInputDataColumn(ref oDtbl, "FILE_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.String, true);
                oTools.AddInputDataColumn(ref oDtbl, "FILE_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.String, true);
                oTools.AddInputDataColumn(ref oDtbl, "TEMP_FILE_URL", Wrench_Shared.CEnumerator.DBManager.DataTypes.String, true);
                oTools.AddInputDataColumn(ref oDtbl, "SOURCE_LOCATION", Wrench_Shared.CEnumerator.DBManager.DataTypes.String, true);
                oTools.AddInputDataColumn(ref oDtbl, "DESCRIPTION", Wrench_Shared.CEnumerator.DBManager.DataTypes.String, true);
                oTools.AddInputDataColumn(ref oDtbl, "ASSO_PURPOSE", Wrench_Shared.CEnumerator.DBManager.DataTypes.String, true);
                oTools.AddInputDataColumn(ref oDtbl, "RUN_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, true);
                oTools.AddInputDataColumn(ref oDtbl, "ROUTING_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, true);
                oTools.AddInputDataColumn(ref oDtbl, "ROUTING_SUB_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, true);
                oTools.AddInputDataColumn(ref oDtbl, "AUTO_ATTACH", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, true);
                oTools.AddInputDataColumn(ref oDtbl, "DOC_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, true);
                oTools.AddInputDataColumn(ref oDtbl, "ASSOCIATION_SUB_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, true);
                oTools.AddInputDataColumn(ref oDtbl, "RELATED_FILE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, true);
                oTools.AddInputDataColumn(ref oDtbl, "SHARE_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, true);
                oTools.AddInputDataColumn(ref oDtbl, "IS_DEFAULT", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, true);
                oDsDocAdd.Tables.Add(oDtbl);
                oDtbl = null;
                #endregion

                #region INPUT_DOC_ANNOT_COMMENTS

                oDtbl = new DataTable();
                oDtbl.TableName = "INPUT_DOC_ANNOT_COMMENTS";
                // Comment rows also carry PROCESS_ID without a key, so several comments can share
                // one process.
                oTools.AddInputDataColumn(ref oDtbl, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, true);
                oTools.AddInputDataColumn(ref oDtbl, "FILE_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.String, true);
                oTools.AddInputDataColumn(ref oDtbl, "COMMENT_TEXT", Wrench_Shared.CEnumerator.DBManager.DataTypes.String, true);
                oTools.AddInputDataColumn(ref oDtbl, "TITLE", Wrench_Shared.CEnumerator.DBManager.DataTypes.String, true);
                oDsDocAdd.Tables.Add(oDtbl);
                oDtbl = null;
                #endregion

                #region INPUT_FILE_ORIGIN_ADD

                oDtbl = new DataTable();
                oDtbl.TableName = "INPUT_FILE_ORIGIN_ADD";
                // The origin table carries PROCESS_ID the same way, so its rows match INPUT_MAIN
                // only by value.
                oTools.AddInputDataColumn(ref oDtbl, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, true);
                oTools.AddInputDataColumn(ref oDtbl, "TEMP_FILE_URL", Wrench_Shared.CEnumerator.DBManager.DataTypes.String, true);
                oTools.AddInputDataColumn(ref oDtbl, "ORIGIN_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, true);
                oDsDocAdd.Tables.Add(oDtbl);
                #endregion
            }
            finally
            {
                oTrace.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.FunctionExit);
                oTrace = null;
                oTools = null;
                oDtbl = null;
            }
            // The return runs after the finally block, so the DataSet returned holds all four
            // tables built in the try block.
            return oDsDocAdd;
        }
    }
}
