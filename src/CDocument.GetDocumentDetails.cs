/*
 * Loads document data into DataSets for CDocument, and builds an empty input table schema.
 * GetDocumentDetails turns the requested properties into a batch of SQL statements. Each statement
 * is paired with a table name, the whole batch runs in one GetData call, and the returned tables
 * are named by position. GetDocumentList does the same for up to 2000 document IDs, after a lookup
 * query supplies one of its values. Errors go into this.moBaton.Messages and the method returns
 * Failure instead of throwing. Each method opens and closes a diagnosis span, with the End call in
 * a finally block so it runs on every exit; GetSchemaReplace needs no database and returns a
 * single INPUT_MAIN table with no rows.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Collections.Generic;
namespace PelvaNix
{
    /// <summary>
    ///  Contains all methods allied to Document in Wrench
    /// </summary>
    public partial class CDocument
    {
        /// <summary>
        /// This method gets document details for one document 
        /// </summary>
        /// <param name="iDocID">This is an input parameter pointing the ID of the document whose details should be retrieved.</param>
        /// <param name="oDsDocumentDetails">This is an output parameter accumulating all the retrieved data pointing the specific document and based on the property passed.</param>
        /// <param name="eDocumentProperties">This is an input parameter specifying the various document property for which data needs to be retrieved.</param>
        /// <param name="iRevNo">This is an input parameter pointing the required revision of the document.</param>
        /// <param name="bAllowDirtyReads">This is an input parameter indicating the method that no transaction is taking place hence database reads should be dirty.</param>
        /// <param name="bCheckSecurity">This is an input parameter indicating whether security should be applied.</param>
        /// <returns>Returns Enumerators.ReturnCode indicating success or failure.</returns>
        public Wrench_Shared.CEnumerator.ReturnCode GetDocumentDetails(int iDocID, ref DataSet oDsDocumentDetails, List<Wrench_Shared.CEnumerator.Document.DocumentProperties> eDocumentProperties = null, int iRevNo = -1, bool bAllowDirtyReads = false, bool bCheckSecurity = false)
        {
            // The diagnostics object is created before the try so the finally block can call End
            // on it; Start is the first step inside the try.
            Wrench_Utilities.CDiagnostics oBCTDiagonosis = new Wrench_Utilities.CDiagnostics(ref this.moBaton);
            Wrench_Utilities.CDBManager oBCTDBManager = null;
            // Starts as Failure and is set to Success only as the last step of the try, so every
            // early return and the catch path report Failure.
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Failure;

            // These are two parallel lists: the statement at index i in oSqlDataContractLst yields
            // the table that takes the name at index i in oTableNames. Every block below must add
            // to both lists, in the same order, or the renaming at the end mislabels tables.
            List<Wrench_DataContract.Utilities.SQL> oSqlDataContractLst = null;
            List<string> oTableNames = null;
            // A new list is built for each statement below rather than cleared and reused.
            List<string> oParameters = null;

            // Set when every standard property group is to be loaded; see the check after the
            // revision lookup.
            bool bGetAll = false;
            try
            {
                oBCTDiagonosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);

                // Only negative IDs are rejected here; an ID of 0 goes on to the revision lookup
                // and the queries.
                if (iDocID < 0)
                {
                    this.moBaton.Messages.Add
                    (Wrench_MessageBank.CMsgManager.GetMessage
                    (Wrench_Shared.CEnumerator.Modules.ValidateDocumentIfExists, 2), "", -1, -1);

                    // Returns before oDsDocumentDetails is assigned, so the caller's DataSet is
                    // untouched; the finally block still records the End diagnosis.
                    return eReturnCode;
                }

                oBCTDBManager = new Wrench_Utilities.CDBManager(ref this.moBaton);

                //When revision number is not specified fetch the current revision number 
                if (iRevNo == -1)
                {
                    // Builds a one-condition filter, IDOC_ID equal to iDocID, as the parameter
                    // DataSet for GetFieldValue. Only the exact value -1 triggers this lookup; any
                    // other revision, negative or not, is used as given.
                    DataSet ds = new DataSet();
                    Wrench_SQLBank.CSQLManager.MakeParm(ref ds, "IDOC_ID", (Wrench_Shared.CEnumerator.DBManager.DataTypes.Int), iDocID.ToString(), (Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal));

                    // Reads INT_REV_NO from DOC_INFO with the NOLOCK table hint whatever
                    // bAllowDirtyReads says, and writes it into iRevNo through ref, so every later
                    // statement uses that revision. For example, iDocID 42 with iRevNo -1 and a
                    // stored revision 3 makes every revision parameter below "3". Any result other
                    // than Success ends the method with message 258.
                    if (oBCTDBManager.GetFieldValue<int>("DOC_INFO WITH(NOLOCK)", "INT_REV_NO", ref iRevNo, ds) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                    {
                        this.moBaton.Messages.Add
                        (Wrench_MessageBank.CMsgManager.GetMessage
                        (Wrench_Shared.CEnumerator.Modules.ValidateDocumentIfExists, 258), "", -1, -1);

                        // Returns before any batch is built, leaving the caller's DataSet
                        // untouched.
                        return eReturnCode;
                    }

                }

                // A null list becomes an empty one so the Contains calls below never see null; the
                // empty list then means load everything.
                eDocumentProperties = eDocumentProperties ?? new List<Wrench_Shared.CEnumerator.Document.DocumentProperties>();
                // A list naming ALL (as LinkDocument asks) reads every property, as no list does.
                if (eDocumentProperties.Count <= 0 || eDocumentProperties.Contains(Wrench_Shared.CEnumerator.Document.DocumentProperties.ALL))
                {
                    bGetAll = true;
                }

                // When the requested list names only properties that none of the blocks below
                // handle, both lists stay empty and an empty batch goes to GetData.
                oTableNames = new List<string>();
                oSqlDataContractLst = new List<Wrench_DataContract.Utilities.SQL>();

                //Document Details
                if (eDocumentProperties.Contains(Wrench_Shared.CEnumerator.Document.DocumentProperties.DocumentDetails) || bGetAll)
                {
                    // Document details receive the document ID, the resolved revision and the
                    // current login name, in that order.
                    oParameters = new List<string>();
                    oParameters.Add(iDocID.ToString());
                    oParameters.Add(iRevNo.ToString());
                    oParameters.Add(this.moBaton.msLoginName);
                    oSqlDataContractLst.Add(new Wrench_DataContract.Utilities.SQL { Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ValidateDocumentIfExists, 4), Parameter = oParameters });
                    // This name is how the caller finds the result once the tables are renamed at
                    // the end.
                    oTableNames.Add("DOC_DETAILS");
                }
                if (eDocumentProperties.Contains(Wrench_Shared.CEnumerator.Document.DocumentProperties.LinkedTask) || bGetAll)
                {
                    // Unlike the other blocks, this one hands its values to GetSQL directly,
                    // including the "=" operator, so the statement text is finished here and the
                    // SQL object gets no Parameter list. FilterFields then narrows that text to
                    // the six task columns named on the call.
                    oParameters = new List<string>();
                    oParameters.Add(iDocID.ToString());
                    oParameters.Add("=");
                    oParameters.Add(iRevNo.ToString());

                    oSqlDataContractLst.Add(new Wrench_DataContract.Utilities.SQL { Query = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ValidateDocumentIfExists, 66, oParameters), "TASK_ID, TASK_NAME, TASK_REVNO,  LINK_TYPE, STATUS,MAIN_IDOC_ID") });
                    oTableNames.Add("TASK_INFO");
                }

                if (bGetAll || eDocumentProperties.Contains(Wrench_Shared.CEnumerator.Document.DocumentProperties.AssociatedData))
                {
                    // The associated-data group queues nine statements and nine tables in a fixed
                    // order, from ASSO_SPECTOR to ASSO_REQUEST_FOR_INFORMATION. Most reuse
                    // statement 60 and differ only in the AssociatedDataType value passed, so the
                    // table name, not the statement number, tells their results apart.
                    oParameters = new List<string>();
                    oParameters.Add(iDocID.ToString());
                    oParameters.Add(iRevNo.ToString());
                    oSqlDataContractLst.Add(new Wrench_DataContract.Utilities.SQL { Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ValidateDocumentIfExists, 59), Parameter = oParameters });
                    oTableNames.Add("ASSO_SPECTOR");

                    // Statement 60 takes four values in this order: document ID, revision, data
                    // type and the current user's ID.
                    oParameters = new List<string>();
                    oParameters.Add(iDocID.ToString());
                    oParameters.Add(iRevNo.ToString());
                    oParameters.Add(((int)(Wrench_Shared.CEnumerator.AssociatedDataType.Link)).ToString());
                    oParameters.Add(moBaton.iUserId.ToString());
                    oSqlDataContractLst.Add(new Wrench_DataContract.Utilities.SQL { Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ValidateDocumentIfExists, 60), Parameter = oParameters });
                    oTableNames.Add("ASSO_MARKUP");

                    oParameters = new List<string>();
                    oParameters.Add(iDocID.ToString());
                    oParameters.Add(iRevNo.ToString());
                    oParameters.Add(((int)(Wrench_Shared.CEnumerator.AssociatedDataType.Comment)).ToString());
                    oParameters.Add(moBaton.iUserId.ToString());
                    oSqlDataContractLst.Add(new Wrench_DataContract.Utilities.SQL { Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ValidateDocumentIfExists, 60), Parameter = oParameters });
                    oTableNames.Add("ASSO_COMMENTS");

                    oParameters = new List<string>();
                    oParameters.Add(iDocID.ToString());
                    oParameters.Add(iRevNo.ToString());
                    oParameters.Add(((int)(Wrench_Shared.CEnumerator.AssociatedDataType.Attachment)).ToString());
                    oParameters.Add(moBaton.iUserId.ToString());
                    oSqlDataContractLst.Add(new Wrench_DataContract.Utilities.SQL { Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ValidateDocumentIfExists, 60), Parameter = oParameters });
                    oTableNames.Add("ASSO_ATTACHMENT");

                    oParameters = new List<string>();
                    oParameters.Add(iDocID.ToString());
                    oParameters.Add(iRevNo.ToString());
                    oParameters.Add(((int)(Wrench_Shared.CEnumerator.AssociatedDataType.HistoricalData)).ToString());
                    oParameters.Add(moBaton.iUserId.ToString());
                    oSqlDataContractLst.Add(new Wrench_DataContract.Utilities.SQL { Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ValidateDocumentIfExists, 60), Parameter = oParameters });
                    oTableNames.Add("ASSO_SQUAD_CHECK");

                    // Client comments use statement 224 with three values and no user ID.
                    oParameters = new List<string>();
                    oParameters.Add(iDocID.ToString());
                    oParameters.Add(iRevNo.ToString());
                    oParameters.Add(((int)(Wrench_Shared.CEnumerator.AssociatedDataType.ClientComment)).ToString());
                    oSqlDataContractLst.Add(new Wrench_DataContract.Utilities.SQL { Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ValidateDocumentIfExists, 224), Parameter = oParameters });
                    oTableNames.Add("ASSO_CLIENT_COMMENT");

                    oParameters = new List<string>();
                    oParameters.Add(iDocID.ToString());
                    oParameters.Add(iRevNo.ToString());
                    oParameters.Add(((int)(Wrench_Shared.CEnumerator.AssociatedDataType.NativeFile)).ToString());
                    oParameters.Add(moBaton.iUserId.ToString());
                    oSqlDataContractLst.Add(new Wrench_DataContract.Utilities.SQL { Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ValidateDocumentIfExists, 60), Parameter = oParameters });
                    oTableNames.Add("ASSO_OTHERS");

                    // Referenced titles use statement 11 with three values and no user ID; the
                    // resulting ASSO_DOC_REFERENCES is a different table from DOC_REFERENCES
                    // below.
                    oParameters = new List<string>();
                    oParameters.Add(iDocID.ToString());
                    oParameters.Add(iRevNo.ToString());
                    oParameters.Add(((int)(Wrench_Shared.CEnumerator.AssociatedDataType.RefferedDocTitle)).ToString());
                    oSqlDataContractLst.Add(new Wrench_DataContract.Utilities.SQL { Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ValidateDocumentIfExists, 11), Parameter = oParameters });
                    oTableNames.Add("ASSO_DOC_REFERENCES");



                    oParameters = new List<string>();
                    oParameters.Add(iDocID.ToString());
                    oParameters.Add(iRevNo.ToString());
                    oParameters.Add(((int)(Wrench_Shared.CEnumerator.AssociatedDataType.RequestForInfo)).ToString());
                    oParameters.Add(moBaton.iUserId.ToString());
                    oSqlDataContractLst.Add(new Wrench_DataContract.Utilities.SQL { Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ValidateDocumentIfExists, 60), Parameter = oParameters });
                    oTableNames.Add("ASSO_REQUEST_FOR_INFORMATION");
                }

                //Fetch Documents References
                if (bGetAll || eDocumentProperties.Contains(Wrench_Shared.CEnumerator.Document.DocumentProperties.DocumentReferences))
                {
                    // Document references are filtered by document ID and the ExternalReference
                    // screen value only; the revision is not passed.
                    oParameters = new List<string>();
                    oParameters.Add(iDocID.ToString());
                    oParameters.Add(((int)(Wrench_Shared.CEnumerator.CreateDocScreen.ExternalReference)).ToString());
                    oSqlDataContractLst.Add(new Wrench_DataContract.Utilities.SQL { Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ValidateDocumentIfExists, 61), Parameter = oParameters });
                    oTableNames.Add("DOC_REFERENCES");
                }

                //Version History
                if (bGetAll || eDocumentProperties.Contains(Wrench_Shared.CEnumerator.Document.DocumentProperties.VersionHistory))
                {
                    // The version, revision and working-file history statements each pass the
                    // document ID and login name but no revision number, so iRevNo does not narrow
                    // them.
                    oParameters = new List<string>();
                    oParameters.Add(iDocID.ToString());
                    oParameters.Add(this.moBaton.msLoginName);
                    oSqlDataContractLst.Add(new Wrench_DataContract.Utilities.SQL { Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ValidateDocumentIfExists, 62), Parameter = oParameters });
                    oTableNames.Add("VERSION_HISTORY");
                }

                //Revision History
                if (bGetAll || eDocumentProperties.Contains(Wrench_Shared.CEnumerator.Document.DocumentProperties.RevisionHistory))
                {
                    oParameters = new List<string>();
                    oParameters.Add(iDocID.ToString());
                    oParameters.Add(this.moBaton.msLoginName);
                    oSqlDataContractLst.Add(new Wrench_DataContract.Utilities.SQL { Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ValidateDocumentIfExists, 63), Parameter = oParameters });
                    oTableNames.Add("REVISION_HISTORY");
                }

                //Working File History
                if (bGetAll || eDocumentProperties.Contains(Wrench_Shared.CEnumerator.Document.DocumentProperties.WorkingFile))
                {
                    oParameters = new List<string>();
                    oParameters.Add(iDocID.ToString());
                    oParameters.Add(this.moBaton.msLoginName);
                    oSqlDataContractLst.Add(new Wrench_DataContract.Utilities.SQL { Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ValidateDocumentIfExists, 64), Parameter = oParameters });
                    oTableNames.Add("LCS_HISTORY");
                }

                //Spector. If the data is already loaded, do not reload it.
                if (eDocumentProperties.Contains(Wrench_Shared.CEnumerator.Document.DocumentProperties.Spector) && !oTableNames.Contains("ASSO_SPECTOR"))
                {
                    // The single-property blocks from here on run only when the property is named
                    // explicitly, because a list holding ALL, or an empty list, does not contain
                    // it. The table-name check stops a second copy when the associated-data group
                    // already queued the same table; for example, a request for AssociatedData and
                    // Spector yields ASSO_SPECTOR once.
                    oParameters = new List<string>();
                    oParameters.Add(iDocID.ToString());
                    oParameters.Add(iRevNo.ToString());
                    oSqlDataContractLst.Add(new Wrench_DataContract.Utilities.SQL { Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ValidateDocumentIfExists, 59), Parameter = oParameters });
                    oTableNames.Add("ASSO_SPECTOR");
                }

                //Markup
                if (eDocumentProperties.Contains(Wrench_Shared.CEnumerator.Document.DocumentProperties.Markup) && !oTableNames.Contains("ASSO_MARKUP"))
                {
                    // Uses the same four values and the Link data type as the ASSO_MARKUP
                    // statement in the associated-data group, so the result matches whichever path
                    // queued it.
                    oParameters = new List<string>();
                    oParameters.Add(iDocID.ToString());
                    oParameters.Add(iRevNo.ToString());
                    oParameters.Add(((int)(Wrench_Shared.CEnumerator.AssociatedDataType.Link)).ToString());
                    oParameters.Add(moBaton.iUserId.ToString());
                    oSqlDataContractLst.Add(new Wrench_DataContract.Utilities.SQL { Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ValidateDocumentIfExists, 60), Parameter = oParameters });
                    oTableNames.Add("ASSO_MARKUP");
                }
                //Comments
                if (eDocumentProperties.Contains(Wrench_Shared.CEnumerator.Document.DocumentProperties.Comments) && !oTableNames.Contains("ASSO_COMMENTS"))
                {
                    oParameters = new List<string>();
                    oParameters.Add(iDocID.ToString());
                    oParameters.Add(iRevNo.ToString());
                    oParameters.Add(((int)(Wrench_Shared.CEnumerator.AssociatedDataType.Comment)).ToString());
                    oParameters.Add(moBaton.iUserId.ToString());
                    oSqlDataContractLst.Add(new Wrench_DataContract.Utilities.SQL { Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ValidateDocumentIfExists, 60), Parameter = oParameters });
                    oTableNames.Add("ASSO_COMMENTS");
                }
                //Attachment
                if (eDocumentProperties.Contains(Wrench_Shared.CEnumerator.Document.DocumentProperties.Attachment) && !oTableNames.Contains("ASSO_ATTACHMENT"))
                {
                    oParameters = new List<string>();
                    oParameters.Add(iDocID.ToString());
                    oParameters.Add(iRevNo.ToString());
                    oParameters.Add(((int)(Wrench_Shared.CEnumerator.AssociatedDataType.Attachment)).ToString());
                    oParameters.Add(moBaton.iUserId.ToString());
                    oSqlDataContractLst.Add(new Wrench_DataContract.Utilities.SQL { Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ValidateDocumentIfExists, 60), Parameter = oParameters });
                    oTableNames.Add("ASSO_ATTACHMENT");
                }
                //Squad Check
                if ((bGetAll || eDocumentProperties.Contains(Wrench_Shared.CEnumerator.Document.DocumentProperties.SquadCheck)) && !oTableNames.Contains("ASSO_SQUAD_CHECK"))
                {
                    // This block also fires on bGetAll, but then the associated-data group has
                    // already queued ASSO_SQUAD_CHECK and the name check skips it. It adds a table
                    // only when SquadCheck is named without AssociatedData or ALL.
                    oParameters = new List<string>();
                    oParameters.Add(iDocID.ToString());
                    oParameters.Add(iRevNo.ToString());
                    oParameters.Add(((int)(Wrench_Shared.CEnumerator.AssociatedDataType.HistoricalData)).ToString());
                    oParameters.Add(moBaton.iUserId.ToString());
                    oSqlDataContractLst.Add(new Wrench_DataContract.Utilities.SQL { Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ValidateDocumentIfExists, 60), Parameter = oParameters });
                    oTableNames.Add("ASSO_SQUAD_CHECK");
                }
                //Client Commnet
                if (eDocumentProperties.Contains(Wrench_Shared.CEnumerator.Document.DocumentProperties.ClientComment) && !oTableNames.Contains("ASSO_CLIENT_COMMENT"))
                {
                    oParameters = new List<string>();
                    oParameters.Add(iDocID.ToString());
                    oParameters.Add(iRevNo.ToString());
                    oParameters.Add(((int)(Wrench_Shared.CEnumerator.AssociatedDataType.ClientComment)).ToString());
                    oSqlDataContractLst.Add(new Wrench_DataContract.Utilities.SQL { Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ValidateDocumentIfExists, 224), Parameter = oParameters });
                    oTableNames.Add("ASSO_CLIENT_COMMENT");
                }
                //Operation Log
                if (eDocumentProperties.Contains(Wrench_Shared.CEnumerator.Document.DocumentProperties.OperationLog) && !oTableNames.Contains("OPERATION_LOG"))
                {
                    // The operation log and the correspondence blocks below are never part of the
                    // ALL set; a caller must name each one.
                    oParameters = new List<string>();
                    oParameters.Add(iDocID.ToString());
                    oParameters.Add(iRevNo.ToString());
                    oSqlDataContractLst.Add(new Wrench_DataContract.Utilities.SQL { Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ValidateDocumentIfExists, 253), Parameter = oParameters });
                    oTableNames.Add("OPERATION_LOG");
                }

                //Correspondence recients
                if (eDocumentProperties.Contains(Wrench_Shared.CEnumerator.Document.DocumentProperties.CorrespondenceRecients) && !oTableNames.Contains("CORRESPONDENCE_RECIENTS"))
                {
                    // Correspondence recipients are fetched by document ID alone, with no
                    // revision.
                    oParameters = new List<string>();
                    oParameters.Add(iDocID.ToString());
                    oSqlDataContractLst.Add(new Wrench_DataContract.Utilities.SQL { Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ValidateDocumentIfExists, 312), Parameter = oParameters });
                    oTableNames.Add("CORRESPONDENCE_RECIENTS");
                }

                //Correspondence Distribution options.
                if (eDocumentProperties.Contains(Wrench_Shared.CEnumerator.Document.DocumentProperties.CorrespondenceDistributionOption_Files) && !oTableNames.Contains("CORRESPONDENCE_DISTRIBUTION_OPTION_FILES"))
                {
                    // This statement takes the current user's ID as well as the document ID.
                    oParameters = new List<string>();
                    oParameters.Add(iDocID.ToString());
                    oParameters.Add(this.moBaton.iUserId.ToString());
                    oSqlDataContractLst.Add(new Wrench_DataContract.Utilities.SQL { Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ValidateDocumentIfExists, 327), Parameter = oParameters });
                    oTableNames.Add("CORRESPONDENCE_DISTRIBUTION_OPTION_FILES");
                }

                if (eDocumentProperties.Contains(Wrench_Shared.CEnumerator.Document.DocumentProperties.CorrespondenceDistributionOption) && !oTableNames.Contains("CORRESPONDENCE_DISTRIBUTION_OPTION"))
                {
                    oParameters = new List<string>();
                    oParameters.Add(iDocID.ToString());
                    oSqlDataContractLst.Add(new Wrench_DataContract.Utilities.SQL { Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ValidateDocumentIfExists, 328), Parameter = oParameters });
                    oTableNames.Add("CORRESPONDENCE_DISTRIBUTION_OPTION");
                }

                //Relevant Correspondence details.
                if (eDocumentProperties.Contains(Wrench_Shared.CEnumerator.Document.DocumentProperties.RelatedCorrespondenceDetails) && !oTableNames.Contains("RELEATED_CORRESPONDENCE_DETAILS"))
                {
                    oParameters = new List<string>();
                    oParameters.Add(iDocID.ToString());
                    oSqlDataContractLst.Add(new Wrench_DataContract.Utilities.SQL { Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ValidateDocumentIfExists, 406), Parameter = oParameters });
                    oTableNames.Add("RELEATED_CORRESPONDENCE_DETAILS");
                }

                // Runs every queued statement as one batch, with bAllowDirtyReads handed on, and
                // replaces the caller's DataSet through ref. On the failure check below, the
                // caller therefore already holds whatever GetData returned, possibly null.
                oDsDocumentDetails = oBCTDBManager.GetData(oSqlDataContractLst, bAllowDirtyReads);

                // Fewer tables than queued names cannot all be named, so the method fails with
                // message 258. More tables than names pass the check, and the extra tables keep
                // their default names.
                if (oDsDocumentDetails == null || oDsDocumentDetails.Tables.Count < oTableNames.Count)
                {
                    this.moBaton.Messages.Add
                    (Wrench_MessageBank.CMsgManager.GetMessage
                    (Wrench_Shared.CEnumerator.Modules.ValidateDocumentIfExists, 258), "", -1, -1);

                    return eReturnCode;
                }

                // Names tables by position. With ALL alone there are 15 tables: DOC_DETAILS at
                // index 0, TASK_INFO at 1, the nine ASSO_ tables at 2 to 10, then DOC_REFERENCES
                // through LCS_HISTORY at 11 to 14. With only Comments and DocumentDetails
                // requested, DOC_DETAILS is index 0 and ASSO_COMMENTS index 1, because the blocks
                // run in code order, not list order.
                for (int iIndex = 0; iIndex < oTableNames.Count; iIndex++)
                {
                    oDsDocumentDetails.Tables[iIndex].TableName = oTableNames[iIndex];
                }

                eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Success;

            }
            catch (Exception ex)
            {
                // Any exception thrown in the try becomes message 1 carrying ex.Message, and the
                // method returns Failure instead of rethrowing.
                List<string> oParametersExc = new List<string>();
                oParametersExc.Add(ex.Message);
                this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage
                    (Wrench_Shared.CEnumerator.Modules.ValidateDocumentIfExists, 1, oParametersExc), "", -1, -1);
            }
            finally
            {
                // Runs on every exit, including the early returns inside the try.
                oBCTDiagonosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.End);

                // Clearing these locals does not touch oDsDocumentDetails, which the caller
                // already holds through ref.
                oBCTDiagonosis = null;
                oBCTDBManager = null;

                oTableNames = null;
                oParameters = null;
            }
            // Reached after success or after the catch; the result is Success only if the renaming
            // loop finished.
            return eReturnCode;
        }

        /// <summary>
        /// this methos fetches document properties for a provided list of document id
        /// </summary>
        /// <param name="iDocID">Array of document id</param>
        /// <param name="oDsDocumentDetails">Returns the dataset of document properties</param>
        /// <returns>Returns Enumerators.ReturnCode indicating success or failure.</returns>
        public Wrench_Shared.CEnumerator.ReturnCode GetDocumentList(int[] iDocID, ref DataSet oDsDocumentDetails)
        {
            Wrench_Utilities.CDiagnostics oBCTDiagonosis = new Wrench_Utilities.CDiagnostics(ref this.moBaton);
            Wrench_Utilities.CDBManager oBCTDBManager = null;
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            DataSet oDs = null;
            List<string> oParameters = null;
            // Here each GetSQL call receives its values directly and returns a string, and GetData
            // is given those strings alone, with no separate parameter lists.
            List<string> oSqlDataContractLst = null;
            string sDocIDs = string.Empty;
            string sCustPropRefLvl = string.Empty;
            try
            {
                oBCTDiagonosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);

                // The array is first touched inside the try, so a null array throws here and is
                // reported through the catch as message 1, while an empty array gets message 2.
                if (iDocID.Length < 1)
                {
                    this.moBaton.Messages.Add
                    (Wrench_MessageBank.CMsgManager.GetMessage
                    (Wrench_Shared.CEnumerator.Modules.ValidateDocumentIfExists, 2), "", -1, -1);

                    return eReturnCode;
                }

                // More than 2000 IDs are refused with message 200 before any database work;
                // exactly 2000 is allowed.
                if (iDocID.Length > 2000)
                {
                    this.moBaton.Messages.Add
                    (Wrench_MessageBank.CMsgManager.GetMessage
                    (Wrench_Shared.CEnumerator.Modules.ValidateDocumentIfExists, 200), "", -1, -1);
                    return eReturnCode;
                }
                oBCTDBManager = new Wrench_Utilities.CDBManager(ref this.moBaton);
                // Joins the IDs into one comma-separated value, e.g. {12, 7, 30} becomes
                // "12,7,30", which both statements of the second batch receive.
                sDocIDs = string.Join(",", iDocID.Select(row => row.ToString()).ToArray().Where(removeValue => removeValue != null).ToArray());
                oParameters = new List<string>();
                // The first batch is a single Administration statement that takes the
                // CustomProperty_REFLevel ID; only the CHAR_LIST value in the first row of its
                // first table is used.
                oParameters.Add(((int)(Wrench_Shared.CEnumerator.CustomProperties.CustomProperty_REFLevel)).ToString());
                oSqlDataContractLst = new List<string>();
                oSqlDataContractLst.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Administration, 19, oParameters));
                oDs = new DataSet();
                oDs = oBCTDBManager.GetData(oSqlDataContractLst, false);
                // Each guard is needed before indexing. A null result, no table, no row or an
                // empty CHAR_LIST leaves sCustPropRefLvl empty, and a DBNull value also counts as
                // empty because its ToString is an empty string.
                if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0 && oDs.Tables[0].Rows[0]["CHAR_LIST"].ToString().Length > 0)
                {
                    sCustPropRefLvl = oDs.Tables[0].Rows[0]["CHAR_LIST"].ToString();
                    // A non-empty value gains a leading comma, e.g. "ABC" becomes ",ABC".
                    if (sCustPropRefLvl.Length > 0) { sCustPropRefLvl = "," + sCustPropRefLvl; }

                }

                // Statement 222 always receives exactly two values: the joined IDs, then either
                // the comma-prefixed list or an empty string.
                oParameters = new List<string>();
                oParameters.Add(sDocIDs);


                if (sCustPropRefLvl.Length > 0)
                {
                    oParameters.Add(sCustPropRefLvl);
                }
                else
                {
                    oParameters.Add(string.Empty);
                }

                oSqlDataContractLst = new List<string>();
                oSqlDataContractLst.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ValidateDocumentIfExists, 222, oParameters));



                // The second statement joins the same batch and takes the CustomProperty_MDR ID
                // and the joined IDs; both statements run in one GetData call.
                oParameters = new List<string>();
                oParameters.Add(((int)(Wrench_Shared.CEnumerator.CustomProperties.CustomProperty_MDR)).ToString());
                oParameters.Add(sDocIDs);
                oSqlDataContractLst.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Administration, 45, oParameters));
                // Dirty reads are off for both batches in this method, and the caller's DataSet is
                // replaced through ref at this point.
                oDsDocumentDetails = oBCTDBManager.GetData(oSqlDataContractLst, false);

                // On this failure the caller keeps whatever GetData returned, since the assignment
                // above already went through ref.
                if (oDsDocumentDetails == null || oDsDocumentDetails.Tables.Count < 1)
                {
                    this.moBaton.Messages.Add
                    (Wrench_MessageBank.CMsgManager.GetMessage
                    (Wrench_Shared.CEnumerator.Modules.ValidateDocumentIfExists, 258), "", -1, -1);

                    return eReturnCode;
                }

                // Table 0 comes from statement 222 and table 1 from the Administration statement
                // 45, matching the order they were added to the batch.
                oDsDocumentDetails.Tables[0].TableName = "DOC_DETAILS";
                oDsDocumentDetails.Tables[1].TableName = "DOC_CUST_PROPERTY_LOV";

                // Marks every returned row as Unchanged, so later change tracking on this DataSet
                // sees only edits the caller makes.
                oDsDocumentDetails.AcceptChanges();

                eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Success;

            }
            catch (Exception ex)
            {
                // Any exception in the try, including one thrown by a null array, becomes message
                // 1 with ex.Message, and Failure is returned.
                List<string> oParametersExc = new List<string>();
                oParametersExc.Add(ex.Message);
                this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage
                    (Wrench_Shared.CEnumerator.Modules.ValidateDocumentIfExists, 1, oParametersExc), "", -1, -1);
            }
            finally
            {
                oBCTDiagonosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.End);

                oBCTDiagonosis = null;
                oBCTDBManager = null;
                oParameters = null;
                oDs = null;
                oSqlDataContractLst = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// This method returns an empty table schema pointing the file tobe replaced.
        /// </summary>
        /// <returns>System.Data.DataSet</returns>
        public DataSet GetSchemaReplace()
        {
            // Built without database access; the DataSet holds one table with columns but no rows.
            DataSet ds = null;
            DataTable ltbl = null;
            Wrench_Utilities.CDiagnostics oBCTDiagonosis = new Wrench_Utilities.CDiagnostics(ref moBaton);
            // There is no catch here: any exception from the column helpers reaches the caller,
            // after the finally block records the End diagnosis.
            try
            {
                oBCTDiagonosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);

                // CTools supplies AddInputDataColumn, which receives the table through ref and
                // adds one column per call.
                Wrench_Utilities.CTools ltools = new Wrench_Utilities.CTools(ref moBaton);

                ltbl = new DataTable();
                ds = new DataSet();

                // The name is set before the table is added because the lookups by "INPUT_MAIN"
                // after the Add depend on it.
                ltbl.TableName = "INPUT_MAIN";
                // PROCESS_ID is the only column given true for both flags, and it later becomes
                // the primary key. Every other column passes false as the last flag, and FILE_ID,
                // ORIGINAL_F_NAME, FILE_TYPE and USER_REV_NO_STATUS also pass false as the first.
                ltools.AddInputDataColumn(ref ltbl, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, true, true);
                ltools.AddInputDataColumn(ref ltbl, "FILE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, false, false);
                ltools.AddInputDataColumn(ref ltbl, "REV_NO_INDEX", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, true, false);
                ltools.AddInputDataColumn(ref ltbl, "USER_REV_NO_INDEX", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, true, false);
                ltools.AddInputDataColumn(ref ltbl, "USER_REV_NO_VALUE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Char, true, false);
                ltools.AddInputDataColumn(ref ltbl, "TEMP_FILE_URL", Wrench_Shared.CEnumerator.DBManager.DataTypes.Char, true, false);
                ltools.AddInputDataColumn(ref ltbl, "COMMENTS", Wrench_Shared.CEnumerator.DBManager.DataTypes.Char, true, false);
                ltools.AddInputDataColumn(ref ltbl, "SOURCE_LOCATION", Wrench_Shared.CEnumerator.DBManager.DataTypes.Char, true, false);
                ltools.AddInputDataColumn(ref ltbl, "FILE_COMPOSITION", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, true, false);
                ltools.AddInputDataColumn(ref ltbl, "ORIGINAL_F_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.Char, false, false);
                ltools.AddInputDataColumn(ref ltbl, "FILE_LAST_MODIFIED_ON", Wrench_Shared.CEnumerator.DBManager.DataTypes.DateTime, true, false);
                ltools.AddInputDataColumn(ref ltbl, "IS_PUBLISHED", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, true, false);
                ltools.AddInputDataColumn(ref ltbl, "FILE_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Char, false, false);
                ltools.AddInputDataColumn(ref ltbl, "IS_ENCRYPTED", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, true, false);
                ltools.AddInputDataColumn(ref ltbl, "NEW_FILE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, true, false);
                ltools.AddInputDataColumn(ref ltbl, "MANAGE_PRESERVED_FILE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, true, false);
                ltools.AddInputDataColumn(ref ltbl, "LCS_CODE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Char, true, false);
                ltools.AddInputDataColumn(ref ltbl, "USER_REV_SERIES_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, true, false);
                ltools.AddInputDataColumn(ref ltbl, "REV_NO_VALUE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Char, true, false);
                ltools.AddInputDataColumn(ref ltbl, "REV_REQUIRED", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, true, false);
                ltools.AddInputDataColumn(ref ltbl, "USER_REV_NO_STATUS", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, false, false, "0");
                ltools.AddInputDataColumn(ref ltbl, "GPS_LATITUDE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Varchar, true, false);
                ltools.AddInputDataColumn(ref ltbl, "GPS_LONGITUDE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Varchar, true, false);
                ltools.AddInputDataColumn(ref ltbl, "GPS_ALTITUDE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Double, true, false);
                ltools.AddInputDataColumn(ref ltbl, "GPS_LOCATION", Wrench_Shared.CEnumerator.DBManager.DataTypes.Char, true, false);
                ltools.AddInputDataColumn(ref ltbl, "SHARE_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, true, false);
                ds.Tables.Add(ltbl);
            
                // Setting PrimaryKey makes PROCESS_ID unique and disallows nulls in it, so adding
                // two rows that both have PROCESS_ID 5 throws a ConstraintException.
                ds.Tables["INPUT_MAIN"].PrimaryKey = new System.Data.DataColumn[] { ds.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oBCTDiagonosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.End);

                oBCTDiagonosis = null;
                
                ltbl = null;
            }
            // Reached only when every column call succeeded, so the caller always gets the
            // complete INPUT_MAIN schema or an exception.
            return ds;
        }
    }
}
