/*
 * Checks a request to change a stored link before it is saved, reading the request from oDsInput
 * and the stored state through GetLinkDetails. The checks run in a fixed order. First come the
 * input shape and field validation, then loading the stored link, the expiry against the creation
 * date, and the OTP and external access pair. Then the linked object set is rebuilt from stored
 * rows, removals and additions. For document and transmittal links, the distribution option set is
 * rebuilt the same way, the linked objects are confirmed to still exist, and the stored
 * associations are fetched and each one checked for copy rights. Problems found per object are
 * gathered in two dictionaries keyed by object id, then written to moBaton.Messages and the
 * PROCESS_DETAILS table, with copy-rights problems reported ahead of not-available ones.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Wrench_DataContract.Document;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator.Administration;
using static Wrench_Shared.CEnumerator.User;
using static Wrench_Shared.CEnumerator.Utility;
namespace PelvaNix
{
    public partial class CUtility
    {

        #region "Validate Update Link"
        /// <summary>
        /// Validates a request to change an existing link before it is saved. The return value is
        /// NotDefined for input or rule errors that stop the update, Failed when only per-item
        /// checks failed, and Success when every check passes. oDsLinkDetails is always replaced
        /// with the stored link as read from the database, so the caller can reuse it after this
        /// returns. Messages go to moBaton.Messages, and per-item results go into the
        /// PROCESS_DETAILS table of oDsInput.
        /// </summary>
        private CEnumerator.ReturnCode ValidateUpdateLink(DataSet oDsInput, ref DataSet oDsLinkDetails)
        {
            // Stays NotDefined on every early return. The only other values it takes are Failed,
            // set by a failed fetch or by per-item problems, and Success, set once at the end when
            // nothing blocked the update and no Failed result was recorded.
            CEnumerator.ReturnCode nReturnToCaller = CEnumerator.ReturnCode.NotDefined;
            // Parsed form of one stored, removed or added distribution option in the document
            // branch. The option list keeps ints, so the value is cast on every Add, Contains and
            // Remove.
            CEnumerator.Document.AssociationType nAssocType = CEnumerator.Document.AssociationType.NotDefined;
            // Transmittal counterpart of nAssocType. Its int value goes into the same
            // nLstAssocTypeToUpdate list, so within one call the list holds values of a single
            // enum, chosen by the link's stored object type.
            CEnumerator.Transmittal.DistributionOption nDistOption = CEnumerator.Transmittal.DistributionOption.NotDefined;
            // Kept apart from nAssocType. This one holds the option being checked in the
            // per-document loop and in the loop over the second association result set of the
            // document branch.
            CEnumerator.Document.AssociationType nAssocationType = CEnumerator.Document.AssociationType.NotDefined;
            // Left unassigned here. Enum.TryParse fills it from the DOC_TYPE column just before
            // each ValidateCopyAssoDocument call, which meets the language's definite assignment
            // rule for the ref call that follows.
            CEnumerator.Document.DocumentType nDocumentType;
            // Diagnostics are started here and ended in the finally block, so the End trigger
            // fires on every return path, including the early returns.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            try
            {
                // Started inside the try, so an exception thrown by this call is also wrapped by
                // the catch block, and the End trigger in finally still runs.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // Assigned from the stored link's OBJECT_TYPE further down. This value, not
                // anything in the request, selects the branch of the switch and the object name
                // placed in several messages.
                CEnumerator.Objects nDocType;
                // Filled by int.TryParse in the first check. The start value is never read,
                // because a failed parse returns before nLinkId is used anywhere.
                int nLinkId = -1;
                int nProcessId = -1;
                int nLinkedObjectId = -1;
                int nLinkedObjectIntRevNo = -1;
                // A value of -1 means the flag was empty both in the stored link and in the
                // request. The stored value is read first, and a non-empty request value then
                // replaces it.
                int nNoOfChkOTP = -1;
                int nNoOfChkExtAcc = -1;
                // Cleared by any problem that must block the update but still lets the remaining
                // checks run, so one call can report several problems. The final Success
                // assignment and each per-document Failed result both require it to stay true.
                bool bConditionToContinue = true;
                // Set when a copy-rights validation call itself fails for some association row. It
                // turns the result into Failed only when neither message dictionary has entries
                // and nothing else blocked the update.
                bool bStatus = false;
                // Copy and view rights of the association row being checked. They are reset before
                // each row, and only the copy flag decides whether the option label is collected
                // as a failure.
                bool bEnableCopy = false;
                bool bEnableView = false;
                // Holds the rows of the linked objects fetched in the branch. These are document
                // rows keyed by IDOC_ID, or one row per document of each transmittal carrying
                // TRANS_ID. The reporting steps look up DOC_NO or TRANS_REF_NO in it by id.
                DataSet oDs = new DataSet();
                // Receives two tables from the association queries: table 0 from the query built
                // with = and table 1 from the query built with <>. It stays an empty DataSet when
                // no option is left after the changes.
                DataSet oDsLinkAssoc = new DataSet();


                // Rebuilt from the copy-document schema for each association row that needs a
                // per-file check, and read back for the CAN_COPY and CAN_VIEW results.
                DataSet oDsRevNo = new DataSet();
                DataRow odrUpdateAssociation;
                // Reused for every DataTable.Select in the method: rows of the add table, stored
                // association rows, and the rows that supply a document or transmittal number for
                // a process detail.
                DataRow[] odrLinkedObject = null;
                DataTable odtInput = new DataTable();
                DateTime dtCreatedOn = new DateTime();
                DateTime dtExpiryDate = new DateTime();
                // Reused both as a message parameter list and as the parameter list for SQL text.
                // It is recreated before each use, so values from an earlier call do not leak into
                // the next one.
                List<string> sLstInput = null;
                // Comma-joined ids of the object set after removals and additions. It is the
                // single parameter of the object query and the second parameter of both
                // association queries.
                string sObjectList = string.Empty;
                // Holds the comma-joined option ids while the association queries are built. After
                // that it holds the readable label of the option being checked or reported.
                string sAssocTypeList = string.Empty;
                // Passed as the function name of every process detail this method writes.
                string sFnName = "Update Link";
                // The object set after the update: stored LINK_OBJECTS ids, minus removals, plus
                // additions. Its count is compared with the rows the object query returns, to
                // detect objects that no longer exist.
                List<int> nLstLinkedObject = null;
                // The distribution option set after the update, as ints of the enum that matches
                // the link's object type.
                List<int> nLstAssocTypeToUpdate = null;
                List<string> sLstMsgParameters = null;
                List<string> sLstLinkAssoc = null;
                // Not-available problems, keyed by an object id taken from the document rows or
                // from LINK_OBJECT_ID of the second association result set. Each value maps a
                // message template to the option labels that will fill it.
                Dictionary<int, Dictionary<CMessage, List<string>>> dctMessages = null;
                // Copy-rights problems, keyed by object id: the document id, or the transmittal id
                // for THCopy and DataCopy. Each value holds the labels of options for which copy
                // is not allowed. When this has entries, dctMessages is not reported.
                Dictionary<int, List<string>> dctLinkMessages = null;
                Dictionary<CMessage, List<string>> dctMessageCollection;
                CMessage oMessage;


                // The link id must be present and numeric in the first INPUT_MAIN row. Every later
                // step reads row 0 of that table, so a missing table or an empty table is rejected
                // here before anything is indexed.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables[CEnumerator.Link.LinkTables.INPUT_MAIN].Rows.Count < 1 || !int.TryParse(oDsInput.Tables[CEnumerator.Link.LinkTables.INPUT_MAIN].Rows[0][CEnumerator.Link.LinkInput.LINK_ID].ToString(), out nLinkId))
                {
                    // No message parameters are passed, so the same message covers a null dataset,
                    // an empty INPUT_MAIN table and a link id that is not a number.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.InputDataSetIsInvalid, null));
                    return nReturnToCaller;
                }

                // Field-level validation is done by ValidateDataUpdateLink. It writes its own
                // messages, so this method returns without adding one.
                if (ValidateDataUpdateLink(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return nReturnToCaller;
                }



                // The database, document and tool helpers all receive moBaton by reference.
                // Messages they add therefore land in the same collection this method reads
                // through Messages.Count - 1 to quote the reason for a failed call.
                CDBManager oDBManager = new CDBManager(ref moBaton);
                CDocument oDocument = new CDocument(ref moBaton);
                CTools oTools = new CTools(ref moBaton);
                // Both dictionaries are created after the early checks, so they are empty at the
                // start of every call that gets this far.
                dctMessages = new Dictionary<int, Dictionary<CMessage, List<string>>>();
                dctLinkMessages = new Dictionary<int, List<string>>();
                // FillProcessDetails writes into PROCESS_DETAILS throughout this method, so the
                // table is created up front when the caller did not supply it. The caller reads
                // per-item failures from this table after the call.
                if (!oDsInput.Tables.Contains(CEnumerator.WorkFlow.WorkflowTables.PROCESS_DETAILS))
                {
                    odtInput = new DataTable();
                    odtInput.TableName = CEnumerator.WorkFlow.WorkflowTables.PROCESS_DETAILS;
                    // The table added to oDsInput is the one returned by
                    // CreateTableProcessDetails, so its columns and name come from that helper.
                    odtInput = oTools.CreateTableProcessDetails();
                    oDsInput.Tables.Add(odtInput);
                }


                #region "Input Validation"
                // TryParse above accepts zero and negative ids, so this rejects them separately.
                // Only ids of 1 or more can name a stored link.
                if (nLinkId <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.InputDataSetIsInvalid, null));
                    return nReturnToCaller;
                }
                #endregion

                #region "Get Link Details"
                // The caller's dataset is replaced, so anything the caller passed in through this
                // parameter is discarded.
                oDsLinkDetails = new DataSet();

                // A failed fetch is only recorded as a process detail against the link here. The
                // check below then decides whether to stop, based on whether the details table
                // holds any rows.
                if (GetLinkDetails(nLinkId, ref oDsLinkDetails) == CEnumerator.ReturnCode.Failed)
                {
                    // Unless a later step overwrites it with NotDefined, this Failed result
                    // reaches the caller even when every other check passes. The final Success
                    // assignment skips a result that is already Failed.
                    nReturnToCaller = CEnumerator.ReturnCode.Failed;

                    // PROCESS_ID has not been read yet at this point, so the link id is passed
                    // both as the process id of this detail and as its object id.
                    oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.WorkFlow.WorkflowTables.PROCESS_DETAILS],
                   nLinkId,
                   sFnName,
                   CEnumerator.Objects.Link,
                   nLinkId,
                   string.Empty,
                   CEnumerator.ReturnCode.Failed,
                  CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.UnableToFetchLinkDetails),
                 CMsgManager.GetErrorCode(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.UnableToFetchLinkDetails),
                 CEnumerator.ErrorType.Error);

                }
                #endregion

                // A missing LINK_DETAILS table or one with no rows means the link was deleted.
                // This is reported as LinkNoLongerExists and nothing else is checked.
                if (oDsLinkDetails == null || !oDsLinkDetails.Tables.Contains(CEnumerator.Link.LinkTables.LINK_DETAILS) || (oDsLinkDetails.Tables.Contains(CEnumerator.Link.LinkTables.LINK_DETAILS) && oDsLinkDetails.Tables[CEnumerator.Link.LinkTables.LINK_DETAILS].Rows.Count == 0))
                {
                    // When the fetch failed and left no LINK_DETAILS rows, this branch returns
                    // before any row of that table is read.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.LinkNoLongerExists));
                    // This also replaces a Failed result set by a failed fetch, so a vanished link
                    // is always reported as NotDefined.
                    nReturnToCaller = CEnumerator.ReturnCode.NotDefined;
                    return nReturnToCaller;
                }


                // When PROCESS_ID is missing from the input or is not a number, int.TryParse sets
                // nProcessId to 0. That 0 is then written into every process detail and every copy
                // check below.
                _ = int.TryParse(oDsInput.Tables[CEnumerator.Link.LinkTables.INPUT_MAIN].Rows[0][CEnumerator.WorkFlow.WorkflowInput.PROCESS_ID].ToString(), out nProcessId);



                // OBJECT_TYPE is taken from the stored link rather than from the request, so the
                // request cannot change the kind of object a link holds. The column is added when
                // the caller did not send it, so the value can be written back for later steps.
                if (!oDsInput.Tables[CEnumerator.Link.LinkTables.INPUT_MAIN].Columns.Contains(CEnumerator.Link.LinkInput.OBJECT_TYPE))
                {
                    // Added with type int, matching the enum value that is written into it below.
                    oDsInput.Tables[CEnumerator.Link.LinkTables.INPUT_MAIN].Columns.Add(CEnumerator.Link.LinkInput.OBJECT_TYPE, typeof(int));
                }
                // When the stored type does not parse, Enum.TryParse leaves the default enum
                // value. That value then falls to the default branch of the switch below, which
                // rejects the input.
                _ = Enum.TryParse(oDsLinkDetails.Tables[CEnumerator.Link.LinkTables.LINK_DETAILS].Rows[0]["OBJECT_TYPE"].ToString(), out nDocType);
                oDsInput.Tables[CEnumerator.Link.LinkTables.INPUT_MAIN].Rows[0][CEnumerator.Link.LinkInput.OBJECT_TYPE] = (int)nDocType;


                // When CREATED_ON does not parse, dtCreatedOn becomes DateTime.MinValue. Then no
                // expiry date can be earlier than it, so the expiry check below passes.
                _ = DateTime.TryParse(oDsLinkDetails.Tables[CEnumerator.Link.LinkTables.LINK_DETAILS].Rows[0][CEnumerator.Link.LinkOutput.CREATED_ON].ToString(), out dtCreatedOn);
                // The expiry date is checked only when the column exists and holds text. An empty
                // value or a value that does not parse leaves the expiry unchecked here.
                if (oDsInput.Tables[CEnumerator.Link.LinkTables.INPUT_MAIN].Columns.Contains(CEnumerator.Link.LinkInput.EXPIRY_DATE) && oDsInput.Tables[CEnumerator.Link.LinkTables.INPUT_MAIN].Rows[0][CEnumerator.Link.LinkInput.EXPIRY_DATE].ToString().Length > 0)
                {
                    // The expiry may not fall before the link's creation time. For example, a link
                    // created on the 10th cannot be given an expiry on the 9th.
                    if (DateTime.TryParse(oDsInput.Tables[CEnumerator.Link.LinkTables.INPUT_MAIN].Rows[0][CEnumerator.Link.LinkInput.EXPIRY_DATE].ToString(), out dtExpiryDate)
                      && dtExpiryDate < dtCreatedOn)
                    {
                        // Nothing after this point runs, so an invalid expiry is reported alone,
                        // even when the OTP flags or the object changes are also wrong.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.LinkExpiryDateLessThanPlannedLifeTime));
                        nReturnToCaller = CEnumerator.ReturnCode.NotDefined;
                        return nReturnToCaller;
                    }


                }
                // The stored OTP and external access flags are read first, so that a request
                // changing only one of them is checked against the stored value of the other.
                if (oDsLinkDetails.Tables[CEnumerator.Link.LinkTables.LINK_DETAILS].Rows[0][CEnumerator.Link.LinkOutput.ENABLE_OTP].ToString().Length > 0)
                    _ = int.TryParse(oDsLinkDetails.Tables[CEnumerator.Link.LinkTables.LINK_DETAILS].Rows[0][CEnumerator.Link.LinkOutput.ENABLE_OTP].ToString(), out nNoOfChkOTP);
                // The stored row names this column ALLOW_EXT_ACCESS, while the request names it
                // ALLOW_EXTERNAL_ACCESS, so each source is read under its own column name.
                if (oDsLinkDetails.Tables[CEnumerator.Link.LinkTables.LINK_DETAILS].Rows[0][CEnumerator.Link.LinkOutput.ALLOW_EXT_ACCESS].ToString().Length > 0)
                    _ = int.TryParse(oDsLinkDetails.Tables[CEnumerator.Link.LinkTables.LINK_DETAILS].Rows[0][CEnumerator.Link.LinkOutput.ALLOW_EXT_ACCESS].ToString(), out nNoOfChkExtAcc);

                // Values in the request override the stored ones. A non-empty value that does not
                // parse sets the flag to 0 and does not keep the stored value, because TryParse
                // writes 0 on failure.
                if (oDsInput.Tables[CEnumerator.Link.LinkTables.INPUT_MAIN].Rows[0][CEnumerator.Link.LinkOutput.ENABLE_OTP].ToString().Length > 0)
                    _ = int.TryParse(oDsInput.Tables[CEnumerator.Link.LinkTables.INPUT_MAIN].Rows[0][CEnumerator.Link.LinkOutput.ENABLE_OTP].ToString(), out nNoOfChkOTP);
                if (oDsInput.Tables[CEnumerator.Link.LinkTables.INPUT_MAIN].Rows[0][CEnumerator.Link.LinkOutput.ALLOW_EXTERNAL_ACCESS].ToString().Length > 0)
                    _ = int.TryParse(oDsInput.Tables[CEnumerator.Link.LinkTables.INPUT_MAIN].Rows[0][CEnumerator.Link.LinkOutput.ALLOW_EXTERNAL_ACCESS].ToString(), out nNoOfChkExtAcc);
                // OTP needs external access. For example, stored OTP=1 with external access 1, and
                // a request that sends external access 0, is rejected. Flags left at -1 because
                // they are empty in both sources count as off.
                if (nNoOfChkOTP == 1
                   && nNoOfChkExtAcc <= 0)
                {
                    // The check runs on the combined values, so it applies whether the request
                    // changed OTP, external access, or neither of them.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.LinkOtpRequiresExternalAccess));
                    nReturnToCaller = CEnumerator.ReturnCode.NotDefined;
                    return nReturnToCaller;
                }
                // The object set after the update is built as stored objects, minus removals, plus
                // additions. For example, stored {10, 11}, remove 11, add 12 gives {10, 12}. The
                // order matters, because an object removed and then added again in the same
                // request is accepted.
                nLstLinkedObject = new List<int>();
                // When the stored link has no LINK_OBJECTS rows, the set starts empty, so only
                // additions can fill it.
                if (oDsLinkDetails.Tables.Contains(CEnumerator.Link.LinkTables.LINK_OBJECTS) && oDsLinkDetails.Tables[CEnumerator.Link.LinkTables.LINK_OBJECTS].Rows.Count > 0)
                {

                    nLinkedObjectId = -1;
                    for (int nIndex = 0; nIndex < oDsLinkDetails.Tables[CEnumerator.Link.LinkTables.LINK_OBJECTS].Rows.Count; nIndex++)
                    {
                        // A LINK_OBJECTS row whose OBJECT_ID does not parse is added as 0.
                        _ = int.TryParse(oDsLinkDetails.Tables[CEnumerator.Link.LinkTables.LINK_OBJECTS].Rows[nIndex][CEnumerator.Link.LinkOutput.OBJECT_ID].ToString(), out nLinkedObjectId);
                        // The set is a List, so a stored id that appears twice is still present
                        // after one removal, because List.Remove drops only the first match.
                        nLstLinkedObject.Add(nLinkedObjectId);
                    }
                }
                if (oDsInput.Tables.Contains(CEnumerator.Link.LinkTables.INPUT_LINK_OBJECT_REMOVE) && oDsInput.Tables[CEnumerator.Link.LinkTables.INPUT_LINK_OBJECT_REMOVE].Rows.Count > 0)
                {
                    nLinkedObjectId = -1;
                    for (int nIndex = 0; nIndex < oDsInput.Tables[CEnumerator.Link.LinkTables.INPUT_LINK_OBJECT_REMOVE].Rows.Count; nIndex++)
                    {
                        // A removal id that does not parse becomes 0. It then fails the request
                        // unless 0 is already in the set.
                        _ = int.TryParse(oDsInput.Tables[CEnumerator.Link.LinkTables.INPUT_LINK_OBJECT_REMOVE].Rows[nIndex][CEnumerator.Link.LinkInput.OBJECT_ID].ToString(), out nLinkedObjectId);
                        // Removing an object that is not in the link, or removing the same object
                        // twice, fails the whole request.
                        if (nLstLinkedObject.Contains(nLinkedObjectId))
                        {
                            _ = nLstLinkedObject.Remove(nLinkedObjectId);
                        }
                        else
                        {
                            // The failure returns at once, so later removals and all additions in
                            // the same request are not checked.
                            sLstInput = new List<string>();
                            sLstInput.Add(oTools.GetObjectDescription(nDocType, false) + "(s)");
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.UnableToFindObject, sLstInput));
                            nReturnToCaller = CEnumerator.ReturnCode.NotDefined;
                            return nReturnToCaller;
                        }
                    }
                }
                if (oDsInput.Tables.Contains(CEnumerator.Link.LinkTables.INPUT_LINK_OBJECT_ADD) && oDsInput.Tables[CEnumerator.Link.LinkTables.INPUT_LINK_OBJECT_ADD].Rows.Count > 0)
                {
                    nLinkedObjectId = -1;
                    for (int nIndex = 0; nIndex < oDsInput.Tables[CEnumerator.Link.LinkTables.INPUT_LINK_OBJECT_ADD].Rows.Count; nIndex++)
                    {
                        // An addition id that does not parse becomes 0, which is then accepted or
                        // rejected like any other id.
                        _ = int.TryParse(oDsInput.Tables[CEnumerator.Link.LinkTables.INPUT_LINK_OBJECT_ADD].Rows[nIndex][CEnumerator.Link.LinkInput.OBJECT_ID].ToString(), out nLinkedObjectId);
                        // Adding an object already in the set fails the request. Because each
                        // addition joins the set at once, the same id appearing twice in the add
                        // table also fails.
                        if (nLstLinkedObject.Contains(nLinkedObjectId))
                        {
                            sLstInput = new List<string>();
                            sLstInput.Add(oTools.GetObjectDescription(nDocType, false) + "(s)");
                            // Like a failed removal, a rejected addition returns at once without
                            // looking at the remaining rows of the add table.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.ObjectAlreadyLinked, sLstInput));
                            nReturnToCaller = CEnumerator.ReturnCode.NotDefined;
                            return nReturnToCaller;
                        }
                        nLstLinkedObject.Add(nLinkedObjectId);
                    }
                }
                // A link must keep at least one object. Removing everything without adding
                // anything is rejected.
                if (nLstLinkedObject.Count == 0)
                {
                    sLstInput = new List<string>();
                    sLstInput.Add(oTools.GetObjectDescription(nDocType, false) + "(s)");
                    // The message takes the object description with (s) appended as its parameter,
                    // like the other object-set messages above.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.CannotCreateLinkWithNoElements, sLstInput));
                    nReturnToCaller = CEnumerator.ReturnCode.NotDefined;
                    return nReturnToCaller;
                }

                // The comma-separated ids, for example "10,12", are passed as a parameter to the
                // lookup queries below.
                sObjectList = string.Join(",", nLstLinkedObject.ToArray());
                // Each branch leaves nReturnToCaller and bConditionToContinue set for the final
                // check after the switch. The Settings and ExternalForms branches change neither
                // of them.
                switch (nDocType)
                {
                    // Document links: options are document association types, and each linked
                    // object is a document identified by IDOC_ID in the object query.
                    case CEnumerator.Objects.Document:

                        #region "Assoc Type"

                        // The distribution option set is built like the object set: stored
                        // options, minus removals, plus additions. Stored rows that do not parse
                        // as an association type are left out.
                        nLstAssocTypeToUpdate = new List<int>();
                        // Stored options come from LINK_DIST_OPTIONS. When that table is missing
                        // or empty, the set starts empty, so only additions in the request can
                        // keep the link from failing the option count check.
                        if (oDsLinkDetails.Tables.Contains(CEnumerator.Link.LinkTables.LINK_DIST_OPTIONS) && oDsLinkDetails.Tables[CEnumerator.Link.LinkTables.LINK_DIST_OPTIONS].Rows.Count > 0)
                        {
                            for (int nIndex = 0; nIndex < oDsLinkDetails.Tables[CEnumerator.Link.LinkTables.LINK_DIST_OPTIONS].Rows.Count; nIndex++)
                            {
                                // Enum.TryParse also succeeds for a number that is not a named
                                // member, so such a value enters the set. The label switch in the
                                // check loop then skips it through its default branch.
                                if (Enum.TryParse(oDsLinkDetails.Tables[CEnumerator.Link.LinkTables.LINK_DIST_OPTIONS].Rows[nIndex]["DISTRIBUTION_OPTION"].ToString(), out nAssocType))
                                {
                                    nLstAssocTypeToUpdate.Add((int)nAssocType);
                                }
                            }
                        }
                        // A removal that does not parse is recorded and blocks the update.
                        // Processing continues, so further problems are collected in the same
                        // call. Removing an option that is not set is silently ignored.
                        if (oDsInput.Tables.Contains(CEnumerator.Link.LinkTables.INPUT_LINK_DISTRIBUTION_OPTION_REMOVE) && oDsInput.Tables[CEnumerator.Link.LinkTables.INPUT_LINK_DISTRIBUTION_OPTION_REMOVE].Rows.Count > 0)
                        {
                            for (int nIndex = 0; nIndex < oDsInput.Tables[CEnumerator.Link.LinkTables.INPUT_LINK_DISTRIBUTION_OPTION_REMOVE].Rows.Count; nIndex++)
                            {
                                // Unlike a bad object id, a bad option does not return at once.
                                // The message is added, the flags block the update, and the loop
                                // moves on to the next row.
                                if (!Enum.TryParse(oDsInput.Tables[CEnumerator.Link.LinkTables.INPUT_LINK_DISTRIBUTION_OPTION_REMOVE].Rows[nIndex]["DISTRIBUTION_OPTION"].ToString(), out nAssocType))
                                {
                                    sLstInput = new List<string>();
                                    sLstInput.Add(oTools.GetObjectDescription(nDocType, false));
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.MissingParemeter, sLstInput));
                                    nReturnToCaller = CEnumerator.ReturnCode.NotDefined;
                                    bConditionToContinue = false;
                                }
                                else if (nLstAssocTypeToUpdate.Contains((int)nAssocType))
                                {
                                    // A stored option that appears twice still has one copy in the
                                    // set after a single removal.
                                    _ = nLstAssocTypeToUpdate.Remove((int)nAssocType);
                                }
                            }
                        }


                        if (oDsInput.Tables.Contains(CEnumerator.Link.LinkTables.INPUT_LINK_DISTRIBUTION_OPTION_ADD) && oDsInput.Tables[CEnumerator.Link.LinkTables.INPUT_LINK_DISTRIBUTION_OPTION_ADD].Rows.Count > 0)
                        {
                            for (int nIndex = 0; nIndex < oDsInput.Tables[CEnumerator.Link.LinkTables.INPUT_LINK_DISTRIBUTION_OPTION_ADD].Rows.Count; nIndex++)
                            {
                                if (!Enum.TryParse(oDsInput.Tables[CEnumerator.Link.LinkTables.INPUT_LINK_DISTRIBUTION_OPTION_ADD].Rows[nIndex]["DISTRIBUTION_OPTION"].ToString(), out nAssocType))
                                {
                                    sLstInput = new List<string>();
                                    sLstInput.Add(oTools.GetObjectDescription(nDocType, false));
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.MissingParemeter, sLstInput));
                                    nReturnToCaller = CEnumerator.ReturnCode.NotDefined;
                                    bConditionToContinue = false;
                                }


                                // Adding an option the set already has is reported as
                                // DuplicateInformation and blocks the update. Processing carries
                                // on for the remaining rows.
                                if (nLstAssocTypeToUpdate.Contains((int)nAssocType))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.DuplicateInformation));
                                    nReturnToCaller = CEnumerator.ReturnCode.NotDefined;
                                    bConditionToContinue = false;
                                }
                                else
                                {
                                    // New options join the set as they are read, so the same
                                    // option listed twice in the add table is reported as
                                    // duplicate information.
                                    nLstAssocTypeToUpdate.Add((int)nAssocType);
                                }



                            }
                        }

                        // The revision and version columns are added to the add-objects table so
                        // that the document query below can fill them for newly added documents.
                        if (oDsInput.Tables.Contains(CEnumerator.Link.LinkTables.INPUT_LINK_OBJECT_ADD) && !oDsInput.Tables[CEnumerator.Link.LinkTables.INPUT_LINK_OBJECT_ADD].Columns.Contains(CEnumerator.Link.LinkOutput.OBJECT_INT_REV_NO))
                        {
                            // Added only when INPUT_LINK_OBJECT_ADD exists. Without that table
                            // there are no new documents to fill, and no column is created.
                            oDsInput.Tables[CEnumerator.Link.LinkTables.INPUT_LINK_OBJECT_ADD].Columns.Add(CEnumerator.Link.LinkOutput.OBJECT_INT_REV_NO, typeof(int));
                        }
                        if (oDsInput.Tables.Contains(CEnumerator.Link.LinkTables.INPUT_LINK_OBJECT_ADD) && !oDsInput.Tables[CEnumerator.Link.LinkTables.INPUT_LINK_OBJECT_ADD].Columns.Contains(CEnumerator.Link.LinkOutput.OBJECT_VER_NO))
                        {
                            oDsInput.Tables[CEnumerator.Link.LinkTables.INPUT_LINK_OBJECT_ADD].Columns.Add(CEnumerator.Link.LinkOutput.OBJECT_VER_NO, typeof(int));
                        }

                        sLstInput = new List<string>();
                        sLstInput.Add(sObjectList);
                        // Only the listed fields are kept from the query. IDOC_ID, INT_REV_NO,
                        // DOC_NO and FILE_ID are read by name further down.
                        oDs = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Document, (int)CEnumerator.Document.SQLQuery.GetLinkedObjects, sLstInput), "IDOC_ID,DOC_NO,INT_REV_NO,VERSION_NO,FILE_ID"), false);
                        // Every linked id must come back as exactly one row. A smaller count means
                        // at least one document no longer exists, and the update is blocked.
                        if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0 && oDs.Tables[0].Rows.Count == nLstLinkedObject.Count)
                        {
                            // Runs only when every linked id came back, so each returned document
                            // is one of the ids in the object set.
                            for (int nIndex = 0; nIndex < oDs.Tables[0].Rows.Count; nIndex++)
                            {
                                // IDOC_ID is the key used to find the matching row in the add
                                // table.
                                _ = int.TryParse(oDs.Tables[0].Rows[nIndex]["IDOC_ID"].ToString(), out nLinkedObjectId);

                                // Only objects in the add table get revision and version numbers.
                                // Objects already in the link keep the values they were stored
                                // with.
                                odrLinkedObject = oDsInput.Tables.Contains(CEnumerator.Link.LinkTables.INPUT_LINK_OBJECT_ADD) ? oDsInput.Tables[CEnumerator.Link.LinkTables.INPUT_LINK_OBJECT_ADD].Select("OBJECT_ID = " + nLinkedObjectId) : null;
                                if (odrLinkedObject != null && odrLinkedObject.Length > 0)
                                {
                                    // Only the first matching add row is filled. The add loop
                                    // above has already rejected an id that is listed twice.
                                    odrLinkedObject[0]["OBJECT_INT_REV_NO"] = oDs.Tables[0].Rows[nIndex]["INT_REV_NO"];
                                    odrLinkedObject[0]["OBJECT_VER_NO"] = oDs.Tables[0].Rows[nIndex]["VERSION_NO"];
                                }
                            }
                        }
                        else
                        {
                            // The message comes from the Document module. The method does not
                            // return here, so the option checks below still run and may add more
                            // messages.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.Document.ErrorList.NoDocumentsFound));
                            nReturnToCaller = CEnumerator.ReturnCode.NotDefined;
                            bConditionToContinue = false;
                        }


                        // Two result sets are fetched in one call. Table 0 is built with "=" and
                        // holds the associations that match the chosen options. Table 1 is built
                        // with "<>" and feeds the AssociationTypeNotAvailable messages below.
                        if (nLstAssocTypeToUpdate.Count > 0)
                        {
                            // For example, options 2 and 5 with objects 10 and 12 give the
                            // parameters 2,5 then 10,12 then = for the first query, and the same
                            // with <> for the second.
                            sLstLinkAssoc = new List<string>();
                            sAssocTypeList = string.Join(",", nLstAssocTypeToUpdate.ToArray());
                            sLstInput = new List<string>();
                            sLstInput.Add(sAssocTypeList);
                            sLstInput.Add(sObjectList);
                            sLstInput.Add("=");
                            sLstLinkAssoc.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.SQLQuery.GetLinksAssociatedWithObject, sLstInput), "OBJECT_ID, OBJECT_DESC,LINK_OBJECT_ID,LINK_OBJECT_INT_REV_NO, FILE_ID, ASSOCIATION_TYPE, DOC_TYPE"));
                            // Index 2 is the comparison operator. The list keeps the option and
                            // object parameters and swaps only the operator for the second query.
                            sLstInput.RemoveAt(2);
                            sLstInput.Add("<>");
                            sLstLinkAssoc.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.SQLQuery.GetLinksAssociatedWithObject, sLstInput), "OBJECT_ID, OBJECT_DESC,LINK_OBJECT_ID,LINK_OBJECT_INT_REV_NO, FILE_ID, ASSOCIATION_TYPE, DOC_TYPE"));


                            oDsLinkAssoc = oDBManager.GetData(sLstLinkAssoc, false);
                        }
                        else
                        {
                            // When no option is left after the changes, the update is blocked.
                            // oDsLinkAssoc then stays an empty dataset.
                            sLstInput = new List<string>();
                            sLstInput.Add(oTools.GetObjectDescription(nDocType, false));
                            // The result value is not changed here, but the cleared flag keeps the
                            // method from returning Success.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypeCount, sLstInput));
                            bConditionToContinue = false;
                        }
                        // Each document is checked against each chosen option. Failures are
                        // collected into dctLinkMessages and dctMessages and reported together
                        // after the loops.
                        for (int nIndex = 0; nIndex < oDs.Tables[0].Rows.Count; nIndex++)
                        {



                            // The document id and its internal revision form the key for the
                            // association lookup. Both are reread for every document row.
                            _ = int.TryParse(oDs.Tables[0].Rows[nIndex]["IDOC_ID"].ToString(), out nLinkedObjectId);
                            _ = int.TryParse(oDs.Tables[0].Rows[nIndex]["INT_REV_NO"].ToString(), out nLinkedObjectIntRevNo);

                            // Every remaining option is checked for every document. For example, 3
                            // documents and 2 options give 6 lookups in table 0.
                            for (int nListIndex = 0; nListIndex < nLstAssocTypeToUpdate.Count; nListIndex++)
                            {


                                // The option is stored as an int, so it is turned back into the
                                // enum through its string form before the switch.
                                _ = Enum.TryParse(nLstAssocTypeToUpdate[nListIndex].ToString(), out nAssocationType);
                                // sAssocTypeList is reused here as the readable label of one
                                // option. It is the text placed into the messages. Values outside
                                // the listed cases are skipped.
                                switch (nAssocationType)
                                {
                                    // Each case maps an option to a label read from the Utility
                                    // message bank. The label is both the message parameter and
                                    // the value compared to keep labels from repeating.
                                    case CEnumerator.Document.AssociationType.AttachmentTransmittal:
                                        sAssocTypeList = CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypeAttachment).ToString();
                                        break;
                                    case CEnumerator.Document.AssociationType.VersionCopy:
                                        sAssocTypeList = CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypeCurrentVersion).ToString();
                                        break;
                                    case CEnumerator.Document.AssociationType.VersionMigration:
                                        sAssocTypeList = CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypePreviousVersion).ToString();
                                        break;
                                    case CEnumerator.Document.AssociationType.IDocCopy:
                                        sAssocTypeList = CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypeInternalRevision).ToString();
                                        break;
                                    case CEnumerator.Document.AssociationType.InternalRevMigration:
                                        sAssocTypeList = CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypePreviousInternalRevision).ToString();
                                        break;
                                    case CEnumerator.Document.AssociationType.ReferenceCopy:
                                        sAssocTypeList = CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypeReference).ToString();
                                        break;
                                    case CEnumerator.Document.AssociationType.PDF:
                                        sAssocTypeList = CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypePDF).ToString();
                                        break;
                                    case CEnumerator.Document.AssociationType.NotDefined:
                                        sAssocTypeList = CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypeNotDefined).ToString();
                                        break;
                                    default:
                                        // continue moves on to the next option for the same
                                        // document, so an option outside these cases adds no
                                        // message and no failure.
                                        continue;
                                }
                                // This finds the stored associations for this document revision
                                // and option. Values are joined straight into the filter text, so
                                // they must be numeric.
                                odrLinkedObject = oDsLinkAssoc.Tables[0].Select("LINK_OBJECT_ID = " + nLinkedObjectId + " AND LINK_OBJECT_INT_REV_NO = " + nLinkedObjectIntRevNo + " AND ASSOCIATION_TYPE = " + (int)nAssocationType);
                                if (odrLinkedObject != null && odrLinkedObject.Length > 0)
                                {

                                    // Several stored association rows can match one document
                                    // revision and option, and each row is checked on its own.
                                    for (int nListLinkedObjectIndex = 0; nListLinkedObjectIndex < odrLinkedObject.Length; nListLinkedObjectIndex++)
                                    {
                                        // Reset for each row, so a grant found for the previous
                                        // row cannot hide a refusal for this one.
                                        bEnableCopy = false;
                                        bEnableView = false;
                                        // Version and internal revision options are checked
                                        // against the document and its revision. Other options are
                                        // checked per file through a copy-document dataset.
                                        if (nAssocationType == CEnumerator.Document.AssociationType.VersionCopy || nAssocationType == CEnumerator.Document.AssociationType.VersionMigration
                                        || nAssocationType == CEnumerator.Document.AssociationType.IDocCopy || nAssocationType == CEnumerator.Document.AssociationType.InternalRevMigration)
                                        {
                                            // DOC_TYPE comes from the stored association row. If
                                            // it does not parse, Enum.TryParse leaves the default
                                            // value of the enum.
                                            _ = Enum.TryParse(odrLinkedObject[nListLinkedObjectIndex]["DOC_TYPE"].ToString(), out nDocumentType);
                                            // The document id and revision come from the document
                                            // query, and the type and FILE_ID come from the
                                            // association row. The call reports the rights through
                                            // bEnableCopy and bEnableView by reference.
                                            if (oDocument.ValidateCopyAssoDocument(nLinkedObjectId, nLinkedObjectIntRevNo, nDocumentType, ref bEnableCopy, ref bEnableView, iFileID: Convert.ToInt32(odrLinkedObject[nListLinkedObjectIndex]["FILE_ID"].ToString())) != CEnumerator.ReturnCode.Success)
                                            {
                                                // bStatus records the failed call. It affects the
                                                // result only when no label was collected in either
                                                // dictionary.
                                                bStatus = true;
                                                // No process detail is written when the last message
                                                // is BuildVersionIsLessThanRequestedVersion. The
                                                // item is still skipped and bStatus is still set.
                                                if (moBaton.Messages.MessageDetails.ElementAt(moBaton.Messages.Count - 1).Message.Code != CMsgManager.GetErrorCode(CEnumerator.Modules.Document, (int)CEnumerator.Document.ErrorList.BuildVersionIsLessThanRequestedVersion))
                                                {
                                                    // The detail text is UnableToUpdateAssociationType
                                                    // filled with the option label, followed by a space
                                                    // and the last baton message, which is the reason
                                                    // added by the failed call.
                                                    sLstInput = new List<string>();
                                                    sLstInput.Add(sAssocTypeList);
                                                    // In this branch the detail's object id is the
                                                    // association row's LINK_OBJECT_ID. The per-file
                                                    // branch below uses OBJECT_ID instead.
                                                    oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.WorkFlow.WorkflowTables.PROCESS_DETAILS],
                                                   nProcessId,
                                                   sFnName,
                                                   CEnumerator.Objects.Document,
                                                   Convert.ToInt32(odrLinkedObject[nListLinkedObjectIndex]["LINK_OBJECT_ID"].ToString()),
                                                   odrLinkedObject[nListLinkedObjectIndex]["OBJECT_DESC"].ToString(), CEnumerator.ReturnCode.Failed,
                                                  CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.UnableToUpdateAssociationType, sLstInput)
                                                  + (moBaton.Messages.Count > 0 ? " " + moBaton.Messages[moBaton.Messages.Count - 1] : ""),
                                                 CMsgManager.GetErrorCode(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.UnableToUpdateAssociationType),
                                                 CEnumerator.ErrorType.Error);
                                                }
                                                // continue skips the copy check for this row, so a
                                                // row whose validation call failed is never also
                                                // counted in dctLinkMessages.
                                                continue;
                                            }
                                        }
                                        else if (nAssocationType == CEnumerator.Document.AssociationType.NotDefined || nAssocationType == CEnumerator.Document.AssociationType.PDF
                                        || nAssocationType == CEnumerator.Document.AssociationType.ReferenceCopy || nAssocationType == CEnumerator.Document.AssociationType.AttachmentTransmittal)
                                        {
                                            // ValidateLinkCopyDocument takes its input as the
                                            // copy-document schema with one INPUT_MAIN row. It
                                            // reports copy and view rights through the CAN_COPY
                                            // and CAN_VIEW columns of that row.
                                            oDsRevNo = new DataSet();
                                            // The schema dataset supplies the INPUT_MAIN table.
                                            // Only PROCESS_ID and FILE_ID are set on the new row.
                                            oDsRevNo = oDocument.GetSchemaCopyDocument();
                                            odrUpdateAssociation = oDsRevNo.Tables[CEnumerator.Link.LinkTables.INPUT_MAIN].NewRow();
                                            odrUpdateAssociation[CEnumerator.WorkFlow.WorkflowInput.PROCESS_ID] = nProcessId;
                                            // FILE_ID is copied from the stored association row,
                                            // so the rights are checked per file rather than per
                                            // document.
                                            odrUpdateAssociation["FILE_ID"] = odrLinkedObject[nListLinkedObjectIndex]["FILE_ID"];
                                            oDsRevNo.Tables[CEnumerator.Link.LinkTables.INPUT_MAIN].Rows.Add(odrUpdateAssociation);
                                            if (oDocument.ValidateLinkCopyDocument(oDsRevNo) == CEnumerator.ReturnCode.Success)
                                            {

                                                // Only the value 1 means the right is granted. Any
                                                // other number means it is not.
                                                bEnableCopy = Convert.ToInt32(oDsRevNo.Tables[CEnumerator.Link.LinkTables.INPUT_MAIN].Rows[0]["CAN_COPY"].ToString()) == 1 ? true : false;
                                                bEnableView = Convert.ToInt32(oDsRevNo.Tables[CEnumerator.Link.LinkTables.INPUT_MAIN].Rows[0]["CAN_VIEW"].ToString()) == 1 ? true : false;
                                            }
                                            else
                                            {

                                                // A failed call is handled as in the version branch:
                                                // bStatus is set and a process detail is written.
                                                // Here the detail is always written, with no check
                                                // of the last message code.
                                                bStatus = true;
                                                sLstInput = new List<string>();
                                                sLstInput.Add(sAssocTypeList);
                                                oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.WorkFlow.WorkflowTables.PROCESS_DETAILS],
                                               nProcessId,
                                               sFnName,
                                               CEnumerator.Objects.Document,
                                               Convert.ToInt32(odrLinkedObject[nListLinkedObjectIndex]["OBJECT_ID"].ToString()),
                                               odrLinkedObject[nListLinkedObjectIndex]["OBJECT_DESC"].ToString(), CEnumerator.ReturnCode.Failed,
                                              CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.UnableToUpdateAssociationType, sLstInput)
                                              + (moBaton.Messages.Count > 0 ? " " + moBaton.Messages[moBaton.Messages.Count - 1] : ""),
                                             CMsgManager.GetErrorCode(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.UnableToUpdateAssociationType),
                                             CEnumerator.ErrorType.Error);

                                                // As in the version branch, continue leaves this row
                                                // out of the copy-rights collection.
                                                continue;
                                            }
                                        }
                                        else
                                        {
                                            continue;
                                        }
                                        // When copy is not allowed, the option label is collected
                                        // per document, without duplicates, for one combined
                                        // message. For example, one document failing two options
                                        // gives a single entry with both labels.
                                        if (!bEnableCopy)
                                        {
                                            sLstMsgParameters = new List<string>();
                                            // TryGetValue returns the list already stored for the
                                            // document, so adding to it updates the entry in
                                            // place. The assignment then stores that same list
                                            // again.
                                            if (dctLinkMessages.ContainsKey(nLinkedObjectId))
                                            {
                                                _ = dctLinkMessages.TryGetValue(nLinkedObjectId, out sLstMsgParameters);
                                                if (!sLstMsgParameters.Contains(sAssocTypeList))
                                                {
                                                    sLstMsgParameters.Add(sAssocTypeList);
                                                    dctLinkMessages[nLinkedObjectId] = sLstMsgParameters;
                                                }
                                            }
                                            else
                                            {
                                                // The first refused copy for this document starts a
                                                // new list holding the current label.
                                                sLstMsgParameters.Add(sAssocTypeList);
                                                dctLinkMessages.Add(nLinkedObjectId, sLstMsgParameters);
                                            }
                                            // One refused copy blocks the whole update, even when
                                            // every other document and option passes.
                                            bConditionToContinue = false;
                                        }
                                    }
                                }
                                else
                                {
                                    // When no stored association exists for this revision and
                                    // option, the label is added under one
                                    // AssociationTypeNotAvailable message per document. Labels are
                                    // not repeated.
                                    dctMessageCollection = new Dictionary<CMessage, List<string>>();
                                    // The inner dictionary uses CMessage objects as keys. The
                                    // existing entry is therefore found by comparing message codes
                                    // with First, rather than by looking up a newly fetched
                                    // message object.
                                    if (dctMessages.ContainsKey(nLinkedObjectId))
                                    {
                                        _ = dctMessages.TryGetValue(nLinkedObjectId, out dctMessageCollection);
                                        if (dctMessageCollection.Count(x => x.Key.Code == CMsgManager.GetErrorCode(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssociationTypeNotAvailable)) > 0)
                                        {
                                            sLstMsgParameters = new List<string>();
                                            _ = dctMessageCollection.TryGetValue(dctMessageCollection.First(x => x.Key.Code == CMsgManager.GetErrorCode(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssociationTypeNotAvailable)).Key, out sLstMsgParameters);
                                            // A label already present is not added again, so the
                                            // same label coming from this loop and from the second
                                            // result set loop is named once per document.
                                            if (!sLstMsgParameters.Contains(sAssocTypeList))
                                            {
                                                sLstMsgParameters.Add(sAssocTypeList);
                                                dctMessageCollection[dctMessageCollection.First(x => x.Key.Code == CMsgManager.GetErrorCode(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssociationTypeNotAvailable)).Key] = sLstMsgParameters;
                                                dctMessages[nLinkedObjectId] = dctMessageCollection;
                                            }
                                        }
                                        else
                                        {
                                            // The document already has an inner dictionary without
                                            // this message, so the message is added next to the
                                            // existing entries.
                                            dctMessageCollection.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssociationTypeNotAvailable), new List<string> { sAssocTypeList });
                                            dctMessages[nLinkedObjectId] = dctMessageCollection;

                                        }
                                    }
                                    else
                                    {
                                        // This is the first not-available problem for the
                                        // document: a new inner dictionary with one message and
                                        // one label.
                                        dctMessageCollection.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssociationTypeNotAvailable), new List<string> { sAssocTypeList });
                                        dctMessages.Add(nLinkedObjectId, dctMessageCollection);
                                    }
                                }
                            }
                        }
                        // Rows of the second result set name associations outside the chosen
                        // options. Their labels join the same per-document
                        // AssociationTypeNotAvailable message.
                        if (oDsLinkAssoc.Tables.Count > 1 && oDsLinkAssoc.Tables[1].Rows.Count > 0)
                        {
                            for (int nIndex = 0; nIndex < oDsLinkAssoc.Tables[1].Rows.Count; nIndex++)
                            {
                                // Starts empty for each row. It is replaced by the document's
                                // existing collection when one is found.
                                dctMessageCollection = new Dictionary<CMessage, List<string>>();
                                // LINK_OBJECT_ID is the column the check loop matches against
                                // IDOC_ID, so labels from both loops land under the same key.
                                _ = int.TryParse(oDsLinkAssoc.Tables[1].Rows[nIndex]["LINK_OBJECT_ID"].ToString(), out nLinkedObjectId);
                                // ASSOCIATION_TYPE is the stored option of this association.
                                // Values outside the label cases are skipped by the default
                                // branch.
                                _ = Enum.TryParse(oDsLinkAssoc.Tables[1].Rows[nIndex]["ASSOCIATION_TYPE"].ToString(), out nAssocationType);
                                switch (nAssocationType)
                                {
                                    case CEnumerator.Document.AssociationType.AttachmentTransmittal:
                                        sAssocTypeList = CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypeAttachment).ToString();
                                        break;
                                    case CEnumerator.Document.AssociationType.VersionCopy:
                                        sAssocTypeList = CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypeCurrentVersion).ToString();
                                        break;
                                    case CEnumerator.Document.AssociationType.VersionMigration:
                                        sAssocTypeList = CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypePreviousVersion).ToString();
                                        break;
                                    case CEnumerator.Document.AssociationType.IDocCopy:
                                        sAssocTypeList = CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypeInternalRevision).ToString();
                                        break;
                                    case CEnumerator.Document.AssociationType.InternalRevMigration:
                                        sAssocTypeList = CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypePreviousInternalRevision).ToString();
                                        break;
                                    case CEnumerator.Document.AssociationType.ReferenceCopy:
                                        sAssocTypeList = CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypeReference).ToString();
                                        break;
                                    case CEnumerator.Document.AssociationType.PDF:
                                        sAssocTypeList = CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypePDF).ToString();
                                        break;
                                    case CEnumerator.Document.AssociationType.NotDefined:
                                        sAssocTypeList = CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypeNotDefined).ToString();
                                        break;
                                    default:
                                        continue;
                                }
                                // Merged as in the check loop. An existing label list is extended
                                // without repeats; otherwise a new entry is created.
                                if (dctMessages.ContainsKey(nLinkedObjectId))
                                {
                                    _ = dctMessages.TryGetValue(nLinkedObjectId, out dctMessageCollection);
                                    if (dctMessageCollection.Count(x => x.Key.Code == CMsgManager.GetErrorCode(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssociationTypeNotAvailable)) > 0)
                                    {
                                        sLstMsgParameters = new List<string>();
                                        _ = dctMessageCollection.TryGetValue(dctMessageCollection.First(x => x.Key.Code == CMsgManager.GetErrorCode(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssociationTypeNotAvailable)).Key, out sLstMsgParameters);
                                        if (!sLstMsgParameters.Contains(sAssocTypeList))
                                        {
                                            sLstMsgParameters.Add(sAssocTypeList);
                                            dctMessageCollection[dctMessageCollection.First(x => x.Key.Code == CMsgManager.GetErrorCode(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssociationTypeNotAvailable)).Key] = sLstMsgParameters;
                                            dctMessages[nLinkedObjectId] = dctMessageCollection;
                                        }
                                    }
                                    else
                                    {
                                        dctMessageCollection.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssociationTypeNotAvailable), new List<string> { sAssocTypeList });
                                        dctMessages[nLinkedObjectId] = dctMessageCollection;
                                    }
                                }
                                else
                                {
                                    dctMessageCollection.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssociationTypeNotAvailable), new List<string> { sAssocTypeList });
                                    dctMessages.Add(nLinkedObjectId, dctMessageCollection);
                                }
                            }
                        }
                        // Copy-rights failures take precedence. When any exist, the not-available
                        // messages gathered in dctMessages are not reported.
                        if (dctLinkMessages.Count > 0)
                        {

                            // Each dictionary entry gives one baton message and one process
                            // detail. ElementAt walks the entries by position.
                            for (int nIndex = 0; nIndex < dctLinkMessages.Count; nIndex++)
                            {
                                sLstMsgParameters = new List<string>();
                                // The labels of one document, in the order they were first
                                // collected.
                                sLstMsgParameters = dctLinkMessages.ElementAt(nIndex).Value;
                                sLstInput = new List<string>();
                                // Several labels are wrapped in brackets. For example, two labels
                                // A and B give "(A,B)", while a single label A stays "A".
                                if (sLstMsgParameters.Count > 1)
                                {
                                    sLstInput.Add("(" + string.Join(",", sLstMsgParameters.ToArray()) + ")");
                                }
                                else
                                {
                                    sLstInput.Add(string.Join(",", sLstMsgParameters.ToArray()));

                                }
                                // The second message parameter is a suffix that says where the
                                // option lives.
                                if (sLstMsgParameters.Count == 1)
                                {
                                    // For a single "Main Document" or not-defined label, the
                                    // message gets no " in this ..." suffix.
                                    if (sLstMsgParameters[0] == "Main Document" || sLstMsgParameters[0] == CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypeNotDefined).ToString())
                                    {
                                        sLstInput.Add("");
                                    }
                                    else
                                    {

                                        // For example, a single label A that is neither of the two
                                        // exempt labels gives the parameters A and " in this "
                                        // followed by the document description.
                                        sLstInput.Add(" in this " + oTools.GetObjectDescription(CEnumerator.Objects.Document, false));
                                    }


                                }
                                else
                                {
                                    sLstInput.Add(" in this " + oTools.GetObjectDescription(CEnumerator.Objects.Document, false));
                                }
                                // The message gets two parameters: the label text, bracketed when
                                // there are several labels, and the suffix.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.UnableToUpdateAssociationTypeInLink, sLstInput));
                                // The document number for the process detail is looked up from the
                                // document query by IDOC_ID.
                                odrLinkedObject = oDs.Tables[0].Select("IDOC_ID = " + dctLinkMessages.ElementAt(nIndex).Key);
                                // The detail takes the message just added and -1 as its error
                                // code, and names the document number found in oDs.
                                oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.WorkFlow.WorkflowTables.PROCESS_DETAILS],
                               nProcessId,
                               sFnName,
                               CEnumerator.Objects.Document,
                               dctLinkMessages.ElementAt(nIndex).Key,
                               odrLinkedObject[0]["DOC_NO"].ToString(),
                              CEnumerator.ReturnCode.Failed,
                             moBaton.Messages[moBaton.Messages.Count - 1],
                              -1,
                             CEnumerator.ErrorType.Error);
                            }
                        }

                        else if (dctMessages.Count > 0)
                        {

                            // One baton message and one process detail are written for each inner
                            // entry of each document.
                            for (int nIndex = 0; nIndex < dctMessages.Count; nIndex++)
                            {
                                dctMessageCollection = new Dictionary<CMessage, List<string>>();
                                dctMessageCollection = dctMessages.ElementAt(nIndex).Value;
                                for (int nDictCount = 0; nDictCount < dctMessageCollection.Count; nDictCount++)
                                {
                                    sLstMsgParameters = new List<string>();
                                    sLstMsgParameters = dctMessageCollection.ElementAt(nDictCount).Value;
                                    sLstInput = new List<string>();
                                    if (sLstMsgParameters.Count > 1)
                                    {
                                        sLstInput.Add("(" + string.Join(",", sLstMsgParameters.ToArray()) + ")");
                                    }
                                    else
                                    {
                                        sLstInput.Add(string.Join(",", sLstMsgParameters.ToArray()));
                                    }
                                    oMessage = dctMessageCollection.ElementAt(nDictCount).Key;
                                    // The message template is filled with the label list before it
                                    // is added to the baton. The process detail then takes this
                                    // last message.
                                    oMessage.Text = string.Format((string)oMessage, sLstInput.ToArray());
                                    // The template filled above is added with warning level 1,
                                    // message type Error and a NotDefined return code.
                                    moBaton.Messages.Add(dctMessageCollection.ElementAt(nDictCount).Key, string.Empty, -1, -1, string.Empty, (int)CEnumerator.WarningLevel.Level1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NotDefined);
                                    // DOC_NO for the detail is found in oDs by the document id
                                    // that keys this entry.
                                    odrLinkedObject = oDs.Tables[0].Select("IDOC_ID = " + dctMessages.ElementAt(nIndex).Key);
                                    oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.WorkFlow.WorkflowTables.PROCESS_DETAILS],
                                  nProcessId,
                                  sFnName,
                                  CEnumerator.Objects.Document,
                                  dctMessages.ElementAt(nIndex).Key,
                                  odrLinkedObject[0]["DOC_NO"].ToString(),
                                 CEnumerator.ReturnCode.Failed,
                                moBaton.Messages[moBaton.Messages.Count - 1],
                                 dctMessageCollection.ElementAt(nDictCount).Key.Code,
                                CEnumerator.ErrorType.Error);
                                }
                                // A not-available problem returns Failed only while nothing else
                                // has blocked the update. Otherwise the earlier NotDefined result
                                // stays.
                                if (bConditionToContinue)
                                {
                                    nReturnToCaller = CEnumerator.ReturnCode.Failed;
                                }


                            }
                        }
                        else if (bStatus && bConditionToContinue)
                        {
                            nReturnToCaller = CEnumerator.ReturnCode.Failed;
                        }

                        #endregion

                        // The document branch ends here. The check after the switch turns the
                        // result into Success only if nothing set Failed or cleared the flag.
                        break;
                    // The transmittal branch follows the document branch. The difference is that
                    // lookups are made over the documents of each transmittal, and two options are
                    // keyed by transmittal id.
                    case CEnumerator.Objects.Transmittal:

                        #region "Assoc Type"

                        // Built the same way as in the document branch, but the stored values are
                        // parsed as DistributionOption.
                        nLstAssocTypeToUpdate = new List<int>();
                        if (oDsLinkDetails.Tables.Contains(CEnumerator.Link.LinkTables.LINK_DIST_OPTIONS) && oDsLinkDetails.Tables[CEnumerator.Link.LinkTables.LINK_DIST_OPTIONS].Rows.Count > 0)
                        {
                            for (int nIndex = 0; nIndex < oDsLinkDetails.Tables[CEnumerator.Link.LinkTables.LINK_DIST_OPTIONS].Rows.Count; nIndex++)
                            {
                                if (Enum.TryParse(oDsLinkDetails.Tables[CEnumerator.Link.LinkTables.LINK_DIST_OPTIONS].Rows[nIndex]["DISTRIBUTION_OPTION"].ToString(), out nDistOption))
                                {
                                    nLstAssocTypeToUpdate.Add((int)nDistOption);
                                }
                            }
                        }
                        // Removing and adding options follows the document branch rules. A bad
                        // value blocks the update while processing continues, a missing option is
                        // ignored on removal, and duplicates are reported on addition.
                        if (oDsInput.Tables.Contains(CEnumerator.Link.LinkTables.INPUT_LINK_DISTRIBUTION_OPTION_REMOVE) && oDsInput.Tables[CEnumerator.Link.LinkTables.INPUT_LINK_DISTRIBUTION_OPTION_REMOVE].Rows.Count > 0)
                        {
                            for (int nIndex = 0; nIndex < oDsInput.Tables[CEnumerator.Link.LinkTables.INPUT_LINK_DISTRIBUTION_OPTION_REMOVE].Rows.Count; nIndex++)
                            {
                                if (!Enum.TryParse(oDsInput.Tables[CEnumerator.Link.LinkTables.INPUT_LINK_DISTRIBUTION_OPTION_REMOVE].Rows[nIndex]["DISTRIBUTION_OPTION"].ToString(), out nDistOption))
                                {
                                    sLstInput = new List<string>();
                                    sLstInput.Add(oTools.GetObjectDescription(nDocType, false));
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.MissingParemeter, sLstInput));
                                    nReturnToCaller = CEnumerator.ReturnCode.NotDefined;
                                    bConditionToContinue = false;
                                }
                                else if (nLstAssocTypeToUpdate.Contains((int)nDistOption))
                                {
                                    _ = nLstAssocTypeToUpdate.Remove((int)nDistOption);
                                }
                            }
                        }


                        if (oDsInput.Tables.Contains(CEnumerator.Link.LinkTables.INPUT_LINK_DISTRIBUTION_OPTION_ADD) && oDsInput.Tables[CEnumerator.Link.LinkTables.INPUT_LINK_DISTRIBUTION_OPTION_ADD].Rows.Count > 0)
                        {
                            for (int nIndex = 0; nIndex < oDsInput.Tables[CEnumerator.Link.LinkTables.INPUT_LINK_DISTRIBUTION_OPTION_ADD].Rows.Count; nIndex++)
                            {
                                if (!Enum.TryParse(oDsInput.Tables[CEnumerator.Link.LinkTables.INPUT_LINK_DISTRIBUTION_OPTION_ADD].Rows[nIndex]["DISTRIBUTION_OPTION"].ToString(), out nDistOption))
                                {
                                    sLstInput = new List<string>();
                                    sLstInput.Add(oTools.GetObjectDescription(nDocType, false));
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.MissingParemeter, sLstInput));
                                    nReturnToCaller = CEnumerator.ReturnCode.NotDefined;
                                    bConditionToContinue = false;
                                }


                                if (nLstAssocTypeToUpdate.Contains((int)nDistOption))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.DuplicateInformation));
                                    nReturnToCaller = CEnumerator.ReturnCode.NotDefined;
                                    bConditionToContinue = false;
                                }
                                else
                                {
                                    nLstAssocTypeToUpdate.Add((int)nDistOption);
                                }



                            }
                        }

                        sLstInput = new List<string>();
                        sLstInput.Add(sObjectList);
                        // This returns one row per document of each transmittal, so a transmittal
                        // id may appear on several rows.
                        oDs = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Transmittal, (int)CEnumerator.Transmittal.SQLQuery.GetAssociatedDocsOfTransmittals, sLstInput), false);
                        // The distinct TRANS_ID count must equal the number of linked
                        // transmittals. For example, 3 linked transmittals with only 2 distinct
                        // ids returned means one was deleted.
                        if (oDs == null || oDs.Tables.Count <= 0 || oDs.Tables[0].Rows.Count <= 0 || oDs.Tables[0].DefaultView.ToTable(true, new string[] { "TRANS_ID" }).Rows.Count != nLstLinkedObject.Count)
                        {
                            // The message comes from the Transmittal module, and processing
                            // continues, so the option checks still run on whatever rows came
                            // back.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Transmittal, (int)CEnumerator.Transmittal.ErrorList.TransmittalAlreadyDeleted));
                            nReturnToCaller = CEnumerator.ReturnCode.NotDefined;
                            bConditionToContinue = false;
                        }

                        // The same two-query pattern as in the document branch, built from
                        // GetLinksAssociatedWithTransmittal.
                        if (nLstAssocTypeToUpdate.Count > 0)
                        {
                            sLstLinkAssoc = new List<string>();
                            sAssocTypeList = string.Join(",", nLstAssocTypeToUpdate.ToArray());
                            sLstInput = new List<string>();
                            sLstInput.Add(sAssocTypeList);
                            sLstInput.Add(sObjectList);
                            sLstInput.Add("=");
                            sLstLinkAssoc.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.SQLQuery.GetLinksAssociatedWithTransmittal, sLstInput), "OBJECT_ID, OBJECT_DESC,LINK_OBJECT_ID,LINK_OBJECT_INT_REV_NO, FILE_ID, ASSOCIATION_TYPE, DOC_TYPE"));
                            sLstInput.RemoveAt(2);
                            sLstInput.Add("<>");
                            sLstLinkAssoc.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.SQLQuery.GetLinksAssociatedWithTransmittal, sLstInput), "OBJECT_ID, OBJECT_DESC,LINK_OBJECT_ID,LINK_OBJECT_INT_REV_NO, FILE_ID, ASSOCIATION_TYPE, DOC_TYPE"));


                            oDsLinkAssoc = oDBManager.GetData(sLstLinkAssoc, false);
                        }
                        else
                        {
                            sLstInput = new List<string>();
                            sLstInput.Add(oTools.GetObjectDescription(nDocType, false));
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypeCount, sLstInput));
                            bConditionToContinue = false;
                        }
                        // Each row is one document of one transmittal. A transmittal-level option
                        // is therefore looked up once per document row of its transmittal, and the
                        // label checks keep the collected labels from repeating.
                        for (int nIndex = 0; nIndex < oDs.Tables[0].Rows.Count; nIndex++)
                        {

                            for (int nListIndex = 0; nListIndex < nLstAssocTypeToUpdate.Count; nListIndex++)
                            {
                                // Reset for each option before its lookup.
                                bEnableCopy = false;
                                bEnableView = false;
                                // The ids are reread for every option, because THCopy and DataCopy
                                // overwrite them with the transmittal id and revision 0. Rereading
                                // gives the next option the document values again.
                                _ = int.TryParse(oDs.Tables[0].Rows[nIndex]["IDOC_ID"].ToString(), out nLinkedObjectId);
                                _ = int.TryParse(oDs.Tables[0].Rows[nIndex]["INT_REV_NO"].ToString(), out nLinkedObjectIntRevNo);
                                _ = Enum.TryParse(nLstAssocTypeToUpdate[nListIndex].ToString(), out nDistOption);
                                // The options listed with continue are never checked here. THCopy
                                // and DataCopy are checked against the transmittal itself, using
                                // TRANS_ID and internal revision 0, not against the document.
                                switch (nDistOption)
                                {
                                    case CEnumerator.Transmittal.DistributionOption.ReportVersion:
                                        continue;
                                    case CEnumerator.Transmittal.DistributionOption.CopyDocExt:
                                        continue;
                                    case CEnumerator.Transmittal.DistributionOption.CopyReference:
                                        continue;
                                    case CEnumerator.Transmittal.DistributionOption.CopyLEReference:
                                        continue;
                                    case CEnumerator.Transmittal.DistributionOption.CopyPersonLE:
                                        continue;
                                    case CEnumerator.Transmittal.DistributionOption.CopyPersonReference:
                                        continue;
                                    case CEnumerator.Transmittal.DistributionOption.ActualFile:
                                        continue;
                                    case CEnumerator.Transmittal.DistributionOption.AttachmentTransmittal:
                                        sAssocTypeList = CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypeAttachment).ToString();
                                        break;
                                    case CEnumerator.Transmittal.DistributionOption.VersionCopy:
                                        sAssocTypeList = CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypeCurrentVersion).ToString();
                                        break;
                                    case CEnumerator.Transmittal.DistributionOption.VersionMigration:
                                        sAssocTypeList = CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypePreviousVersion).ToString();
                                        break;
                                    case CEnumerator.Transmittal.DistributionOption.IDocCopy:
                                        sAssocTypeList = CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypeInternalRevision).ToString();
                                        break;
                                    case CEnumerator.Transmittal.DistributionOption.InternalRevMigration:
                                        sAssocTypeList = CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypePreviousInternalRevision).ToString();
                                        break;
                                    case CEnumerator.Transmittal.DistributionOption.ReferenceCopy:
                                        sAssocTypeList = CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypeReference).ToString();
                                        break;
                                    case CEnumerator.Transmittal.DistributionOption.PDF:
                                        sAssocTypeList = CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypePDF).ToString();
                                        break;
                                    case CEnumerator.Transmittal.DistributionOption.NotDefined:
                                        sAssocTypeList = CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypeNotDefined).ToString();
                                        break;
                                    case CEnumerator.Transmittal.DistributionOption.THCopy:
                                        // For example, a transmittal with id 7 and two documents
                                        // gives two lookups with LINK_OBJECT_ID = 7 and revision
                                        // 0.
                                        _ = int.TryParse(oDs.Tables[0].Rows[nIndex]["TRANS_ID"].ToString(), out nLinkedObjectId);
                                        nLinkedObjectIntRevNo = 0;
                                        sAssocTypeList = CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypeTHCopy).ToString();
                                        break;
                                    case CEnumerator.Transmittal.DistributionOption.DataCopy:
                                        _ = int.TryParse(oDs.Tables[0].Rows[nIndex]["TRANS_ID"].ToString(), out nLinkedObjectId);
                                        nLinkedObjectIntRevNo = 0;
                                        sAssocTypeList = CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypeDataCopy).ToString();

                                        break;
                                    default:
                                        continue;
                                }
                                // For THCopy and DataCopy, nLinkedObjectId holds the transmittal
                                // id at this point. The lookup and the collected messages are
                                // therefore keyed by transmittal.
                                odrLinkedObject = oDsLinkAssoc.Tables[0].Select("LINK_OBJECT_ID = " + nLinkedObjectId + " AND LINK_OBJECT_INT_REV_NO = " + nLinkedObjectIntRevNo + " AND ASSOCIATION_TYPE = " + (int)nDistOption);
                                if (odrLinkedObject != null && odrLinkedObject.Length > 0)
                                {

                                    // As in the document branch, each matching association row is
                                    // checked separately.
                                    for (int nListLinkedObjectIndex = 0; nListLinkedObjectIndex < odrLinkedObject.Length; nListLinkedObjectIndex++)
                                    {
                                        bEnableCopy = false;
                                        bEnableView = false;
                                        // Version and internal revision options are checked
                                        // through ValidateCopyAssoDocument, against the document
                                        // and its revision.
                                        if (nDistOption == CEnumerator.Transmittal.DistributionOption.VersionCopy || nDistOption == CEnumerator.Transmittal.DistributionOption.VersionMigration
                                        || nDistOption == CEnumerator.Transmittal.DistributionOption.IDocCopy || nDistOption == CEnumerator.Transmittal.DistributionOption.InternalRevMigration)
                                        {
                                            _ = Enum.TryParse(odrLinkedObject[nListLinkedObjectIndex]["DOC_TYPE"].ToString(), out nDocumentType);

                                            if (oDocument.ValidateCopyAssoDocument(nLinkedObjectId, nLinkedObjectIntRevNo, nDocumentType, ref bEnableCopy,
                                                ref bEnableView, iFileID: Convert.ToInt32(odrLinkedObject[nListLinkedObjectIndex]["FILE_ID"].ToString())) != CEnumerator.ReturnCode.Success)
                                            {
                                                // Unlike the document branch, a process detail is
                                                // written for every failed call, with no check of
                                                // the last message code.
                                                bStatus = true;
                                                sLstInput = new List<string>();
                                                sLstInput.Add(sAssocTypeList);
                                                oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.WorkFlow.WorkflowTables.PROCESS_DETAILS],
                                               nProcessId,
                                               sFnName,
                                               CEnumerator.Objects.Document,
                                               Convert.ToInt32(odrLinkedObject[nListLinkedObjectIndex]["OBJECT_ID"].ToString()),
                                               odrLinkedObject[nListLinkedObjectIndex]["OBJECT_DESC"].ToString(), CEnumerator.ReturnCode.Failed,
                                              CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.UnableToUpdateAssociationType, sLstInput)
                                              + (moBaton.Messages.Count > 0 ? " " + moBaton.Messages[moBaton.Messages.Count - 1] : ""),
                                             CMsgManager.GetErrorCode(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.UnableToUpdateAssociationType),
                                             CEnumerator.ErrorType.Error);
                                                continue;
                                            }
                                        }
                                        else if (nDistOption == CEnumerator.Transmittal.DistributionOption.NotDefined || nDistOption == CEnumerator.Transmittal.DistributionOption.PDF
                                        || nDistOption == CEnumerator.Transmittal.DistributionOption.ReferenceCopy || nDistOption == CEnumerator.Transmittal.DistributionOption.AttachmentTransmittal
                                        || nDistOption == CEnumerator.Transmittal.DistributionOption.THCopy || nDistOption == CEnumerator.Transmittal.DistributionOption.DataCopy)
                                        {
                                            // THCopy and DataCopy join the per-file check here, so
                                            // a transmittal-level association is checked through
                                            // its FILE_ID.
                                            oDsRevNo = new DataSet();
                                            oDsRevNo = oDocument.GetSchemaCopyDocument();
                                            odrUpdateAssociation = oDsRevNo.Tables[CEnumerator.Link.LinkTables.INPUT_MAIN].NewRow();
                                            odrUpdateAssociation[CEnumerator.WorkFlow.WorkflowInput.PROCESS_ID] = nProcessId;
                                            odrUpdateAssociation["FILE_ID"] = odrLinkedObject[nListLinkedObjectIndex]["FILE_ID"];
                                            oDsRevNo.Tables[CEnumerator.Link.LinkTables.INPUT_MAIN].Rows.Add(odrUpdateAssociation);
                                            if (oDocument.ValidateLinkCopyDocument(oDsRevNo) == CEnumerator.ReturnCode.Success)
                                            {

                                                bEnableCopy = Convert.ToInt32(oDsRevNo.Tables[CEnumerator.Link.LinkTables.INPUT_MAIN].Rows[0]["CAN_COPY"].ToString()) == 1 ? true : false;
                                                bEnableView = Convert.ToInt32(oDsRevNo.Tables[CEnumerator.Link.LinkTables.INPUT_MAIN].Rows[0]["CAN_VIEW"].ToString()) == 1 ? true : false;
                                            }
                                            else
                                            {

                                                bStatus = true;
                                                sLstInput = new List<string>();
                                                sLstInput.Add(sAssocTypeList);
                                                oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.WorkFlow.WorkflowTables.PROCESS_DETAILS],
                                               nProcessId,
                                               sFnName,
                                               CEnumerator.Objects.Document,
                                               Convert.ToInt32(odrLinkedObject[nListLinkedObjectIndex]["OBJECT_ID"].ToString()),
                                               odrLinkedObject[nListLinkedObjectIndex]["OBJECT_DESC"].ToString(), CEnumerator.ReturnCode.Failed,
                                              CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.UnableToUpdateAssociationType, sLstInput)
                                              + (moBaton.Messages.Count > 0 ? " " + moBaton.Messages[moBaton.Messages.Count - 1] : ""),
                                             CMsgManager.GetErrorCode(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.UnableToUpdateAssociationType),
                                             CEnumerator.ErrorType.Error);

                                                continue;
                                            }
                                        }
                                        else
                                        {
                                            continue;
                                        }
                                        // For THCopy and DataCopy the key is the transmittal id.
                                        // The reporting step below therefore decides by label
                                        // whether to look the key up as TRANS_ID or as IDOC_ID.
                                        if (!bEnableCopy)
                                        {
                                            sLstMsgParameters = new List<string>();
                                            if (dctLinkMessages.ContainsKey(nLinkedObjectId))
                                            {
                                                _ = dctLinkMessages.TryGetValue(nLinkedObjectId, out sLstMsgParameters);
                                                if (!sLstMsgParameters.Contains(sAssocTypeList))
                                                {
                                                    sLstMsgParameters.Add(sAssocTypeList);
                                                    dctLinkMessages[nLinkedObjectId] = sLstMsgParameters;
                                                }
                                            }
                                            else
                                            {
                                                sLstMsgParameters.Add(sAssocTypeList);
                                                dctLinkMessages.Add(nLinkedObjectId, sLstMsgParameters);
                                            }
                                            bConditionToContinue = false;
                                        }
                                    }
                                }
                            }
                        }
                        // Labels from the second result set are gathered under
                        // AssociationTypeNotAvailableInTransmittal, not under the document
                        // message.
                        if (oDsLinkAssoc.Tables.Count > 1 && oDsLinkAssoc.Tables[1].Rows.Count > 0)
                        {
                            for (int nIndex = 0; nIndex < oDsLinkAssoc.Tables[1].Rows.Count; nIndex++)
                            {
                                // Both collections start empty for each row of the second result
                                // set.
                                sLstMsgParameters = new List<string>();
                                dctMessageCollection = new Dictionary<CMessage, List<string>>();
                                _ = int.TryParse(oDsLinkAssoc.Tables[1].Rows[nIndex]["LINK_OBJECT_ID"].ToString(), out nLinkedObjectId);
                                // Parsed as DistributionOption, so the same option cases as in the
                                // check loop apply.
                                _ = Enum.TryParse(oDsLinkAssoc.Tables[1].Rows[nIndex]["ASSOCIATION_TYPE"].ToString(), out nDistOption);

                                switch (nDistOption)
                                {
                                    case CEnumerator.Transmittal.DistributionOption.ReportVersion:
                                        continue;
                                    case CEnumerator.Transmittal.DistributionOption.CopyDocExt:
                                        continue;
                                    case CEnumerator.Transmittal.DistributionOption.CopyReference:
                                        continue;
                                    case CEnumerator.Transmittal.DistributionOption.CopyLEReference:
                                        continue;
                                    case CEnumerator.Transmittal.DistributionOption.CopyPersonLE:
                                        continue;
                                    case CEnumerator.Transmittal.DistributionOption.CopyPersonReference:
                                        continue;
                                    case CEnumerator.Transmittal.DistributionOption.ActualFile:
                                        continue;
                                    case CEnumerator.Transmittal.DistributionOption.AttachmentTransmittal:
                                        sAssocTypeList = CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypeAttachment).ToString();
                                        break;
                                    case CEnumerator.Transmittal.DistributionOption.VersionCopy:
                                        sAssocTypeList = CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypeCurrentVersion).ToString();
                                        break;
                                    case CEnumerator.Transmittal.DistributionOption.VersionMigration:
                                        sAssocTypeList = CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypePreviousVersion).ToString();
                                        break;
                                    case CEnumerator.Transmittal.DistributionOption.IDocCopy:
                                        sAssocTypeList = CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypeInternalRevision).ToString();
                                        break;
                                    case CEnumerator.Transmittal.DistributionOption.InternalRevMigration:
                                        sAssocTypeList = CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypePreviousInternalRevision).ToString();
                                        break;
                                    case CEnumerator.Transmittal.DistributionOption.ReferenceCopy:
                                        sAssocTypeList = CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypeReference).ToString();
                                        break;
                                    case CEnumerator.Transmittal.DistributionOption.PDF:
                                        sAssocTypeList = CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypePDF).ToString();
                                        break;
                                    case CEnumerator.Transmittal.DistributionOption.NotDefined:
                                        sAssocTypeList = CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypeNotDefined).ToString();
                                        break;
                                    // Unlike the check loop, these cases do not replace the id.
                                    // The row's LINK_OBJECT_ID is used as read.
                                    case CEnumerator.Transmittal.DistributionOption.THCopy:
                                        sAssocTypeList = CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypeTHCopy).ToString();
                                        break;
                                    case CEnumerator.Transmittal.DistributionOption.DataCopy:
                                        sAssocTypeList = CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypeDataCopy).ToString();
                                        break;
                                    default:
                                        continue;
                                }
                                // Merged as in the document branch, but under
                                // AssociationTypeNotAvailableInTransmittal.
                                if (dctMessages.ContainsKey(nLinkedObjectId))
                                {
                                    _ = dctMessages.TryGetValue(nLinkedObjectId, out dctMessageCollection);
                                    if (dctMessageCollection.Count(x => x.Key.Code == CMsgManager.GetErrorCode(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssociationTypeNotAvailableInTransmittal)) > 0)
                                    {
                                        sLstMsgParameters = new List<string>();
                                        _ = dctMessageCollection.TryGetValue(dctMessageCollection.First(x => x.Key.Code == CMsgManager.GetErrorCode(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssociationTypeNotAvailableInTransmittal)).Key, out sLstMsgParameters);
                                        if (!sLstMsgParameters.Contains(sAssocTypeList))
                                        {
                                            sLstMsgParameters.Add(sAssocTypeList);
                                            dctMessageCollection[dctMessageCollection.First(x => x.Key.Code == CMsgManager.GetErrorCode(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssociationTypeNotAvailableInTransmittal)).Key] = sLstMsgParameters;
                                            dctMessages[nLinkedObjectId] = dctMessageCollection;
                                        }
                                    }
                                    else
                                    {
                                        dctMessageCollection.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssociationTypeNotAvailableInTransmittal), new List<string> { sAssocTypeList });
                                        dctMessages[nLinkedObjectId] = dctMessageCollection;
                                    }
                                }
                                else
                                {
                                    dctMessageCollection.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssociationTypeNotAvailableInTransmittal), new List<string> { sAssocTypeList });
                                    dctMessages.Add(nLinkedObjectId, dctMessageCollection);
                                }


                            }
                        }
                        // Copy-rights problems again take precedence. When dctLinkMessages has
                        // entries, the not-available messages are not reported.
                        if (dctLinkMessages.Count > 0 || dctMessages.Count > 0)
                        {
                            if (dctLinkMessages.Count > 0)
                            {

                                for (int nIndex = 0; nIndex < dctLinkMessages.Count; nIndex++)
                                {
                                    sLstMsgParameters = new List<string>();
                                    sLstMsgParameters = dctLinkMessages.ElementAt(nIndex).Value;
                                    sLstInput = new List<string>();
                                    // Several labels are bracketed and joined by commas, as in the
                                    // document branch.
                                    if (sLstMsgParameters.Count > 1)
                                    {
                                        sLstInput.Add("(" + string.Join(",", sLstMsgParameters.ToArray()) + ")");
                                    }
                                    else
                                    {
                                        sLstInput.Add(string.Join(",", sLstMsgParameters.ToArray()));

                                    }

                                    // These labels belong to the transmittal itself. They are
                                    // reported against it using TRANS_REF_NO, found by TRANS_ID.
                                    // All other labels are reported against the document using
                                    // DOC_NO.
                                    if (sLstMsgParameters.Contains("Transmittal Report") || sLstMsgParameters.Contains("Transmittal Attachment") ||
                                       sLstMsgParameters.Contains(CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypeTHCopy).ToString())
                                     || sLstMsgParameters.Contains(CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypeDataCopy).ToString()))
                                    {
                                        // The suffix here names the link's own object type, which
                                        // in this branch is the transmittal.
                                        sLstInput.Add(" in this " + oTools.GetObjectDescription(nDocType, false));
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.UnableToUpdateAssociationTypeInLink, sLstInput));
                                        // For these labels the key is a transmittal id, so the
                                        // first row with that TRANS_ID supplies TRANS_REF_NO.
                                        odrLinkedObject = oDs.Tables[0].Select("TRANS_ID = " + dctLinkMessages.ElementAt(nIndex).Key);
                                        oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.WorkFlow.WorkflowTables.PROCESS_DETAILS],
                                      nProcessId,
                                      sFnName,
                                      CEnumerator.Objects.Transmittal,
                                      dctLinkMessages.ElementAt(nIndex).Key,
                                      odrLinkedObject[0]["TRANS_REF_NO"].ToString(),
                                     CEnumerator.ReturnCode.Failed,
                                    moBaton.Messages[moBaton.Messages.Count - 1],
                                     -1,
                                     CEnumerator.ErrorType.Error);
                                    }
                                    else
                                    {
                                        // For document-level labels the suffix follows the
                                        // document branch: none for a single Main Document or
                                        // not-defined label, otherwise " in this " and the
                                        // document description.
                                        if (sLstMsgParameters.Count == 1)
                                        {
                                            if (sLstMsgParameters[0] == "Main Document" || sLstMsgParameters[0] == CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypeNotDefined).ToString())
                                            {
                                                sLstInput.Add("");
                                            }
                                            else
                                            {

                                                sLstInput.Add(" in this " + oTools.GetObjectDescription(CEnumerator.Objects.Document, false));
                                            }


                                        }
                                        else
                                        {
                                            sLstInput.Add(" in this " + oTools.GetObjectDescription(CEnumerator.Objects.Document, false));
                                        }
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.UnableToUpdateAssociationTypeInLink, sLstInput));
                                        // Here the key is a document id, so DOC_NO is found by
                                        // IDOC_ID.
                                        odrLinkedObject = oDs.Tables[0].Select("IDOC_ID = " + dctLinkMessages.ElementAt(nIndex).Key);
                                        oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.WorkFlow.WorkflowTables.PROCESS_DETAILS],
                                      nProcessId,
                                      sFnName,
                                      CEnumerator.Objects.Document,
                                      dctLinkMessages.ElementAt(nIndex).Key,
                                      odrLinkedObject[0]["DOC_NO"].ToString(),
                                     CEnumerator.ReturnCode.Failed,
                                    moBaton.Messages[moBaton.Messages.Count - 1],
                                     -1,
                                     CEnumerator.ErrorType.Error);
                                    }


                                }
                            }
                            else if (dctMessages.Count > 0)
                            {

                                // Each inner entry gives one filled message. It is added to the
                                // baton and then written as a process detail against the
                                // transmittal or the document.
                                for (int nIndex = 0; nIndex < dctMessages.Count; nIndex++)
                                {
                                    dctMessageCollection = new Dictionary<CMessage, List<string>>();
                                    dctMessageCollection = dctMessages.ElementAt(nIndex).Value;
                                    for (int nDictCount = 0; nDictCount < dctMessageCollection.Count; nDictCount++)
                                    {
                                        sLstMsgParameters = new List<string>();
                                        sLstMsgParameters = dctMessageCollection.ElementAt(nDictCount).Value;
                                        sLstInput = new List<string>();
                                        if (sLstMsgParameters.Count > 1)
                                        {
                                            sLstInput.Add("(" + string.Join(",", sLstMsgParameters.ToArray()) + ")");
                                        }
                                        else
                                        {
                                            sLstInput.Add(string.Join(",", sLstMsgParameters.ToArray()));
                                        }
                                        oMessage = dctMessageCollection.ElementAt(nDictCount).Key;
                                        // The template is filled with the bracketed or single
                                        // label list before it is added.
                                        oMessage.Text = string.Format((string)oMessage, sLstInput.ToArray());
                                        moBaton.Messages.Add(dctMessageCollection.ElementAt(nDictCount).Key, string.Empty, -1, -1, string.Empty, (int)CEnumerator.WarningLevel.Level1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NotDefined);
                                        // The same rule decides whether a not-available message is
                                        // reported against the transmittal or against the
                                        // document.
                                        if (sLstMsgParameters.Contains("Transmittal Report")
                                         || sLstMsgParameters.Contains("Transmittal Attachment")
                                         || sLstMsgParameters.Contains(CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypeTHCopy).ToString())
                                         || sLstMsgParameters.Contains(CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.AssocTypeDataCopy).ToString()))
                                        {
                                            // Transmittal-level labels are filed under the
                                            // transmittal id, so the lookup uses TRANS_ID.
                                            odrLinkedObject = oDs.Tables[0].Select("TRANS_ID = " + dctMessages.ElementAt(nIndex).Key);
                                            oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.WorkFlow.WorkflowTables.PROCESS_DETAILS],
                                              nProcessId,
                                              sFnName,
                                              CEnumerator.Objects.Transmittal,
                                              dctMessages.ElementAt(nIndex).Key,
                                              odrLinkedObject[0]["TRANS_REF_NO"].ToString(),
                                             CEnumerator.ReturnCode.Failed,
                                            moBaton.Messages[moBaton.Messages.Count - 1],
                                             dctMessageCollection.ElementAt(nDictCount).Key.Code,
                                            CEnumerator.ErrorType.Error);
                                        }
                                        else
                                        {
                                            // All other labels are filed under a document id, so
                                            // DOC_NO is found by IDOC_ID.
                                            odrLinkedObject = oDs.Tables[0].Select("IDOC_ID = " + dctMessages.ElementAt(nIndex).Key);
                                            oTools.FillProcessDetails(oDsInput.Tables[CEnumerator.WorkFlow.WorkflowTables.PROCESS_DETAILS],
                                          nProcessId,
                                          sFnName,
                                          CEnumerator.Objects.Document,
                                          dctMessages.ElementAt(nIndex).Key,
                                          odrLinkedObject[0]["DOC_NO"].ToString(),
                                         CEnumerator.ReturnCode.Failed,
                                        moBaton.Messages[moBaton.Messages.Count - 1],
                                         dctMessageCollection.ElementAt(nDictCount).Key.Code,
                                        CEnumerator.ErrorType.Error);
                                        }
                                    }
                                    // Applied once per keyed object, after its messages are
                                    // written. With the flag cleared, the earlier NotDefined
                                    // result stays.
                                    if (bConditionToContinue)
                                    {
                                        nReturnToCaller = CEnumerator.ReturnCode.Failed;
                                    }


                                }
                            }
                        }
                        else if (bStatus && bConditionToContinue)
                        {
                            nReturnToCaller = CEnumerator.ReturnCode.Failed;
                        }

                        #endregion

                        break;
                    // Settings and external form links have no distribution option checks, so only
                    // the common checks above apply to them.
                    case CEnumerator.Objects.Settings:
                        // No option or object existence checks run for Settings links.
                        break;
                    case CEnumerator.Objects.ExternalForms:
                        // ExternalForms links pass with only the common checks above.
                        break;
                    // Any other object type is rejected as invalid input.
                    default:
                        // No parameters are added. This is the same message used for malformed
                        // input at the start.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.InputDataSetIsInvalid));
                        nReturnToCaller = CEnumerator.ReturnCode.NotDefined;
                        bConditionToContinue = false;
                        break;
                }
                // Success is returned only when no step blocked the update and no per-item check
                // failed.
                if (bConditionToContinue && nReturnToCaller != CEnumerator.ReturnCode.Failed)
                {
                    nReturnToCaller = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception e)
            {
                // Any exception is wrapped into a message. The method then returns whatever result
                // was set before the exception, which is NotDefined unless a later step had
                // already changed it.
                List<string> sLstInput = new List<string>();
                // The exception text becomes the only parameter of the wrapper message.
                sLstInput.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, (int)CEnumerator.Utility.ErrorList.SystemExceptionWrapper, sLstInput));
            }
            finally
            {
                // Runs after the try and after the catch, and also on each early return inside the
                // try.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
            }
            // Reached after the try completes or after the catch has handled an exception. The
            // early returns inside the try leave before this line.
            return nReturnToCaller;
        }
        #endregion

    }

}
