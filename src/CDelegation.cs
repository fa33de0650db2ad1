/*
 * Delegation requests are created, edited, cancelled, completed and listed against the database,
 * and notification mails are queued in the background. All methods share the baton held in
 * moBaton. Helpers are built on it, and validation failures and caught exceptions are reported by
 * adding messages to it while the method returns ReturnCode.Failed. The manage and cancel paths
 * run a Validate method first, then gather their SQL statements into one list for a single
 * ExecuteSQL call, and only after that build a MailRequest, frame it and hand it to a CMail in a
 * task that is not awaited. CancelDelegation reuses ManageDelegation for delegations that have not
 * started, and GetDelegationList runs CompleteDelegation under a system baton before it reads the
 * list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.Delegation;
using static Wrench_Shared.CEnumerator.Mail;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract.Delegation;
using Wrench_Shared;
using Wrench_DataContract.Mail;
using Wrench_FileManager;
using Wrench_DataContract.Master;
using Wrench_DataContract.Utilities;
using MailRequest = Wrench_DataContract.Mail.MailRequest;
using MailAttachment = Wrench_DataContract.Mail.MailAttachment;
using Messages = Wrench_Shared.CEnumerator.Mail.Messages;
using Document = Wrench_Shared.CEnumerator.Document;
using Task = System.Threading.Tasks.Task;
using Delegation = Wrench_DataContract.Mail.Delegation;

namespace PelvaNix
{
    /// <summary>
    /// An instance works on the one baton passed to its constructor. Every helper it creates
    /// (diagnostics, database manager, tools, utility, mail) is given that same baton by reference,
    /// so user identity, login name, token, client time zone and the message list all flow through
    /// it.
    /// </summary>
    public class CDelegation
    {
        #region "Declarations"
        /// <summary>
        /// Per-request context. It supplies iUserId, msLoginName, msToken and clientTimeZone, and
        /// collects the Messages list that callers inspect when a method returns Failed.
        /// </summary>
        CBaton moBaton;
        #endregion

        #region "Initialization"
        /// <summary>
        /// The baton arrives by ref, but only the reference is stored. Reassigning the caller's
        /// variable later does not affect this instance, while changes made to the baton object are
        /// seen by both.
        /// </summary>
        public CDelegation(ref CBaton roBaton)
        {
            moBaton = roBaton;
        }
        #endregion
    
        #region "Manage History"

        /// <summary>
        /// Inserts one DELEGATION_HISTORY row built from the given record and stamps DELEGATED_ON
        /// with the current date from CTools. The result is Success only when validation passes and
        /// the insert executes.
        /// </summary>
        public ReturnCode ManageDelegationHistory(DelegationHistory oDelegationHistory)
        {
            // Starts as Failed, so every early return and the catch path report failure without
            // another assignment.
            ReturnCode eReturnCode = ReturnCode.Failed;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> oInputs = null;
            List<string> lstSQLs = null;
            CTools oTools = null;
            DataSet oDS = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.ON_START);
                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                // Null is rejected here before the validator, which checks it again. Either way a
                // DELEGATION_HISTORY_NONE message is added and Failed is returned.
                if (oDelegationHistory == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Utilities, (int)Messages.DELEGATION_HISTORY_NONE));
                    return eReturnCode;
                }
                // The validator adds its own message when it rejects the record, so nothing more
                // is added here.
                if (ValidateManageDelegationHistory(oDelegationHistory) == ReturnCode.Failed)
                    return eReturnCode;

                oTools = new CTools(ref moBaton);

                lstSQLs = new List<string>();
                oDS = new DataSet();

                // Each MakeParm call appends a named, typed value to oDS, always passed as a
                // string. GetSQL then builds the statement for the DELEGATION_HISTORY table from
                // the collected parameters.
                CSQLManager.MakeParm(ref oDS, "DELEGATION_ID", DBManager.DataTypes.INT, oDelegationHistory.DELEGATION_ID.ToString());
                CSQLManager.MakeParm(ref oDS, "OBJECT_ID", DBManager.DataTypes.INT, oDelegationHistory.OBJECT_ID.ToString());
                CSQLManager.MakeParm(ref oDS, "OBJECT_TYPE", DBManager.DataTypes.INT, oDelegationHistory.OBJECT_TYPE.ToString());
                CSQLManager.MakeParm(ref oDS, "DELEGATED_USER_ID", DBManager.DataTypes.INT, oDelegationHistory.DELEGATED_USER_ID.ToString());
                CSQLManager.MakeParm(ref oDS, "DELEGATED_ON", DBManager.DataTypes.DATETIME, oTools.GetDate());

                lstSQLs.Add(CSQLManager.GetSQL(Tables.DELEGATION_HISTORY, oDS));

                // The count test always holds here because one statement was just added. A failed
                // ExecuteSQL returns Failed without adding a message in this method.
                if ((lstSQLs.Count > 0) && (oDBManager.ExecuteSQL(lstSQLs)) == ReturnCode.Failed)
                    return eReturnCode;

                eReturnCode = ReturnCode.Success;

            }
            catch (Exception e)
            {
                // Exceptions are not rethrown. Their text becomes the input of
                // MANAGE_DELEGATION_HISTORY_ERROR, and the method returns Failed.
                oInputs = new List<string>();
                oInputs.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Utilities, (int)Messages.MANAGE_DELEGATION_HISTORY_ERROR, oInputs));

            }
            finally
            {
                // The ON_END diagnosis runs on every exit, including the early returns inside try,
                // so it always pairs with the ON_START call.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.ON_END);
                oDiagnostics = null;
                oDBManager = null;
                lstSQLs = null;
                oTools = null;
                oInputs = null;
                oDS = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Rejects a null record and any negative DELEGATION_ID, DELEGATED_USER_ID, OBJECT_ID or
        /// OBJECT_TYPE. Zero passes. Both rejections add the same DELEGATION_HISTORY_NONE message.
        /// </summary>
        public ReturnCode ValidateManageDelegationHistory(DelegationHistory oDelegationHistory)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            ReturnCode eReturnCode = ReturnCode.Failed;
            List<string> lstErrors = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.ON_START);

                if (oDelegationHistory == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Utilities, (int)Messages.DELEGATION_HISTORY_NONE));
                    return eReturnCode;
                }
                // Example: OBJECT_ID 0 with the other fields positive passes, while OBJECT_TYPE -1
                // fails.
                if (oDelegationHistory.DELEGATION_ID < 0 || oDelegationHistory.DELEGATED_USER_ID < 0 || oDelegationHistory.OBJECT_ID < 0 || oDelegationHistory.OBJECT_TYPE < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Utilities, (int)Messages.DELEGATION_HISTORY_NONE));
                    return eReturnCode;
                }

                eReturnCode = ReturnCode.Success;
            }
            catch (Exception e)
            {
                lstErrors = new List<string>();
                lstErrors.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Utilities, (int)Messages.MANAGE_DELEGATION_HISTORY_ERROR, lstErrors));

            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.ON_END);
                oDiagnostics = null;
                lstErrors = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Reads the history rows for one delegation id, taken from the request's object properties
        /// and narrowed by an optional filter clause, and places them in oDataResponse.DataList.
        /// </summary>
        public ReturnCode GetDelegationHistory(DataRequest oDataRequest, ref DataResponse oDataResponse)
        {
            ReturnCode eReturnCode = ReturnCode.Failed;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            List<string> oInputs = null;
            List<string> lstErrors = null;
            Dictionary<string, string> oSQLMapping = null;
            string statusFilterCondition = string.Empty;
            int nDelegationId = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.ON_START);
                // The token is echoed onto the response before any query runs, so it is set even
                // when the query later fails.
                oDataResponse.Token = moBaton.msToken;
                oDBManager = new CDBManager(ref moBaton);

                // The id stays -1 when no DELEGATION_ID property is present. If several are
                // present, the last one wins. A non-numeric value makes Convert.ToInt32 throw, and
                // the catch turns that into GET_DELEGATION_HISTORY_ERROR.
                if (oDataRequest.objectProperties != null && oDataRequest.objectProperties.Count > 0)
                {
                    for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
                    {
                        string lsPropertyValue = string.Empty;

                        if (Convert.ToString(oDataRequest.objectProperties[i].PROPERTY) == "DELEGATION_ID")
                            nDelegationId = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                    }
                }

                // MakeFilterCondition output is trimmed and prefixed with " AND " so it can follow
                // the procedure's own conditions. An empty result leaves the condition empty, so
                // nothing is appended.
                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    statusFilterCondition = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);
                    if (statusFilterCondition.Length > 0)
                        statusFilterCondition = " AND " + statusFilterCondition.Trim();
                }

                // Inputs are positional: the delegation id goes first and the filter clause
                // second.
                oSQLMapping = new Dictionary<string, string>();
                oInputs = new List<string>();
                oInputs.Add(nDelegationId.ToString());
                oInputs.Add(statusFilterCondition);

                oSQLMapping.Add(Tables.DELEGATION_HISTORY, CSQLManager.GetSQL(Modules.Delegation, (int)Procedures.GET_DELEGATION_HISTORY, oInputs));

                // GetData runs the mapped statement, and only its DataList is copied to the
                // caller's response. ProcessStatus is set to COMPLETED only on this success path.
                oDataResponse.DataList = oDBManager.GetData(oSQLMapping).DataList;
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ProcessStatus.COMPLETED;
                eReturnCode = ReturnCode.Success;
                return eReturnCode;

            }
            catch (Exception e)
            {
                lstErrors = new List<string>();
                lstErrors.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.History, (int)Messages.GET_DELEGATION_HISTORY_ERROR, lstErrors));

            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.ON_END);
                oDiagnostics = null;
                oDBManager = null;
                oUtility = null;
                lstErrors = null;
            }
            return eReturnCode;
        }

        #endregion

        #region "Delegation Methods"       

        /// <summary>
        /// Reserves iIdentifierCount counter values and builds an id from this server's
        /// NATIVE_SERVER_ID, a literal 0 and the value read back minus the count. There is no
        /// catch: configuration or database failures throw NucleusException to the caller.
        /// </summary>
        public int GetNextId(Identifiers eIdentifiers, int iIdentifierCount = 1)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataTable oDataTable = new DataTable();
            List<string> oSQLInputs = null;

            string lsSQL = string.Empty;
            string lsIdCounter = string.Empty;
            string lsCounterColumn = string.Empty;
            string lsCounterTable = string.Empty;

            int nCounterValue = -1;
            int nNextId = -1;
            int iInstanceId = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.ON_START);

                CDBManager oDBManager = new CDBManager(ref moBaton);
                // A zero or negative count is treated as 1.
                if (iIdentifierCount <= 0)
                    iIdentifierCount = 1;

                lsCounterTable = string.Empty;
                // Only NEXT_DELEGATION_ID is mapped. Any other identifier passes an empty table
                // and column name to RESERVEIDENTIFIER.
                switch (eIdentifiers)
                {
                    case Identifiers.NEXT_DELEGATION_ID:
                        lsCounterColumn = "NEXT_DELEGATION_ID";
                        lsCounterTable = "COUNTERS_MASTER";
                        break;
                }

                oSQLInputs = new List<string>();
                oSQLInputs.Add(lsCounterTable);
                oSQLInputs.Add(lsCounterColumn);
                oSQLInputs.Add(iIdentifierCount.ToString());
                // RESERVEIDENTIFIER takes table, column and count, in that order.
                lsSQL = CSQLManager.GetSQL(Modules.Utilities, (int)Procedures.RESERVEIDENTIFIER, oSQLInputs);

                oDataTable = new DataTable();
                // A failed reservation throws IDENTIFIER_ERROR. A result with no rows throws
                // NO_IDENTIFIER in the else branch below.
                if (oDBManager.SQLOutOfTrans(lsSQL, ref oDataTable) != ReturnCode.Success)
                    throw new NucleusException(CMsgManager.GetMessage(Modules.Utilities, (int)Messages.IDENTIFIER_ERROR));

                if ((oDataTable != null) && (oDataTable.Rows.Count > 0))
                {
                    // The first cell of the first row is parsed. If it is not an integer, TryParse
                    // leaves 0 and the counter becomes minus the count. Example: cell 120 with
                    // count 1 gives 119.
                    int.TryParse(oDataTable.Rows[0][0].ToString(), out nCounterValue);
                    nCounterValue = nCounterValue - iIdentifierCount;
                }
                else
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.Utilities, (int)Messages.NO_IDENTIFIER));
                }
                // A missing or non-positive NATIVE_SERVER_ID throws INST_ID_NONE, so an id is
                // never built without a server prefix.
                if ((oDBManager.GetFieldValue<int>("SYS_CONFIG", "NATIVE_SERVER_ID", ref iInstanceId)) == ReturnCode.Failed || (iInstanceId <= 0))
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.Utilities, (int)Messages.INST_ID_NONE));
                }

                // The id comes from string concatenation, not arithmetic. Server 3 and counter 119
                // give "3"+"0"+"119" = 30119. If the text exceeds int range or the counter is
                // negative ("30-1"), TryParse leaves 0 and the check below throws
                // CFG_INVALID_IDENTIFIER.
                int.TryParse(iInstanceId + "" + 0 + "" + nCounterValue, out nNextId);
                if (nNextId < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.Utilities, (int)Messages.CFG_INVALID_IDENTIFIER));
                }
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.ON_END);
                oDiagnostics = null;
                oDataTable = null;
                oSQLInputs = null;
            }
            return nNextId;
        }

        /// <summary>
        /// Applies one create, update or cancel request to a delegation, its resources and its
        /// filter objects in a single ExecuteSQL batch, then queues notification mails.
        /// delegationDetails.OPERATION_ID picks the branch. On Save the new id is written back into
        /// delegationDetails.DELEGATION_ID after the batch succeeds.
        /// </summary>
        public ReturnCode ManageDelegation(Delegation oDelegation)
        {
            ReturnCode eReturnCode = ReturnCode.Failed;

            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);

            DataSet oDSPackage = null;
            DataSet oDSDelegationDetails = null;
            DataSet oDSResources = null;

            List<string> oInputs = null;
            List<string> oSQLs = null;
            List<string> lstErrors = null;

            int nDelegationID = -1;
            MailList oMailList;
            MailRequest oMailRequest;
            DataSet oDsMailDetails;
            CMail oMailThread;
            // PROCESS_ID counter for mail lists. In this method each list added gets the current
            // value, and the counter then advances, starting from 1.
            int nProcessID = 1;
            MailInternalUser oMailInternalUser = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.ON_START);

                // The validator reads the stored row and checks access, dates, users, projects and
                // overlaps, adding its own messages. Any non-Success result stops here, before an
                // id is reserved or any SQL is built.
                if (ValidateManageDelegation(oDelegation) != ReturnCode.Success)
                    return eReturnCode;

                //Delegation Mail Data Initialization

                nProcessID = 1;
                oMailRequest = new MailRequest();
                oMailRequest.mailList = new List<MailList>();

                // Cancel removes the delegation outright. The detail rows and filter objects are
                // deleted first and the request row last, all keyed by the same id.
                if (oDelegation.delegationDetails.OPERATION_ID == (int)DelegationOperationIds.Cancel)
                {
                    nDelegationID = (int)oDelegation.delegationDetails.DELEGATION_ID;

                    oSQLs = new List<string>();
                    oInputs = new List<string>();
                    oInputs.Add(nDelegationID.ToString());

                    oSQLs.Add(CSQLManager.GetSQL(Modules.Delegation, (int)Procedures.DELETE_DELEGATION_DTL, oInputs));
                    oSQLs.Add(CSQLManager.GetSQL(Modules.Delegation, (int)Procedures.DELETE_DELEGATION_FILTER_OBJECTS, oInputs));
                    oSQLs.Add(CSQLManager.GetSQL(Modules.Delegation, (int)Procedures.DELETE_DELEGATION, oInputs));
                }
                else if (oDelegation.delegationDetails.OPERATION_ID == (int)DelegationOperationIds.Save)
                {
                    // Save reserves a new id first because every row in the batch references it,
                    // including the resource and filter rows added later. A reservation failure
                    // throws and is reported by the catch below.
                    nDelegationID = GetNextId(Identifiers.NEXT_DELEGATION_ID);

                    oSQLs = new List<string>();

                    //delegation
                    oDSPackage = new DataSet();
                    CSQLManager.MakeParm(ref oDSPackage, "DELEGATION_ID", DBManager.DataTypes.INT, nDelegationID.ToString());
                    CSQLManager.MakeParm(ref oDSPackage, "DELEGATION_ITEM_ID", DBManager.DataTypes.INT, oDelegation.delegationDetails.DELEGATION_ITEM_ID.ToString());
                    CSQLManager.MakeParm(ref oDSPackage, "FROM_USER", DBManager.DataTypes.INT, oDelegation.delegationDetails.FROM_USER.ToString());
                    CSQLManager.MakeParm(ref oDSPackage, "FROM_DATE", DBManager.DataTypes.DATETIME, oDelegation.delegationDetails.FROM_DATE.ToString());
                    CSQLManager.MakeParm(ref oDSPackage, "TO_DATE", DBManager.DataTypes.DATETIME, oDelegation.delegationDetails.TO_DATE.ToString());
                    // New requests always start as STATUS_PENDING. CompleteDelegation later moves
                    // pending requests selected by date to STATUS_COMPLETED.
                    CSQLManager.MakeParm(ref oDSPackage, "STATUS", DBManager.DataTypes.INT, ((int)Status.STATUS_PENDING).ToString());
                    CSQLManager.MakeParm(ref oDSPackage, "COMMENTS", DBManager.DataTypes.NVARCHAR, oDelegation.delegationDetails.COMMENTS);

                    // The nullable flags are sent only when present. An absent flag adds no column
                    // to the insert.
                    if (oDelegation.delegationDetails.IS_ACTION != null)
                        CSQLManager.MakeParm(ref oDSPackage, "IS_ACTION", DBManager.DataTypes.INT, oDelegation.delegationDetails.IS_ACTION.ToString());
                    if (oDelegation.delegationDetails.IS_INFORMATION != null)
                        CSQLManager.MakeParm(ref oDSPackage, "IS_INFORMATION", DBManager.DataTypes.INT, oDelegation.delegationDetails.IS_INFORMATION.ToString());
                    if (oDelegation.delegationDetails.IS_FORWARD != null)
                        CSQLManager.MakeParm(ref oDSPackage, "IS_FORWARD", DBManager.DataTypes.INT, oDelegation.delegationDetails.IS_FORWARD.ToString());

                    // Creator and last editor are both the baton's user, and both timestamps come
                    // from CTools.GetDate.
                    CSQLManager.MakeParm(ref oDSPackage, "CREATED_BY", DBManager.DataTypes.INT, moBaton.iUserId.ToString());
                    CSQLManager.MakeParm(ref oDSPackage, "CREATED_ON", DBManager.DataTypes.DATETIME, oTools.GetDate());
                    CSQLManager.MakeParm(ref oDSPackage, "LAST_EDITED_BY", DBManager.DataTypes.INT, moBaton.iUserId.ToString());
                    CSQLManager.MakeParm(ref oDSPackage, "LAST_EDITED_ON", DBManager.DataTypes.DATETIME, oTools.GetDate());

                    oSQLs.Add(CSQLManager.GetSQL(Tables.DELEGATION_REQUEST, oDSPackage));
                }
                else if (oDelegation.delegationDetails.OPERATION_ID == (int)DelegationOperationIds.Update)
                {

                    // Update reloads the stored row and its resource list. If either comes back
                    // empty, GET_DELEGATION_NONE stops the method, so an update needs at least one
                    // stored resource.
                    nDelegationID = (int)oDelegation.delegationDetails.DELEGATION_ID;
                    oSQLs = new List<string>();

                    oInputs = new List<string>();
                    oInputs.Add(nDelegationID.ToString());
                    oDSDelegationDetails = oDBManager.GetData(CSQLManager.GetSQL(Modules.Delegation, (int)Procedures.GET_DELEGATION_DETAILS, oInputs));

                    if (oDSDelegationDetails == null || oDSDelegationDetails.Tables.Count == 0 || oDSDelegationDetails.Tables[0].Rows.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Delegation, (int)Messages.GET_DELEGATION_NONE));
                        return eReturnCode;
                    }

                    oInputs = new List<string>();
                    oInputs.Add(nDelegationID.ToString());
                    oDSResources = oDBManager.GetData(CSQLManager.GetSQL(Modules.Delegation, (int)Procedures.GET_DELEGATION_RESOURCE_DTL, oInputs));

                    if (oDSResources == null || oDSResources.Tables.Count == 0 || oDSResources.Tables[0].Rows.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Delegation, (int)Messages.GET_DELEGATION_NONE));
                        return eReturnCode;
                    }

                    // Item, from user, from date and comments can change only while the stored
                    // FROM_DATE is after today. Example: a stored FROM_DATE of tomorrow accepts a
                    // new FROM_USER. A stored FROM_DATE of today ignores it, but TO_DATE and the
                    // flags below are still taken.
                    if ((DateTime.Now.Date) < (Convert.ToDateTime(oDSDelegationDetails.Tables[0].Rows[0]["FROM_DATE"].ToString()).Date))
                    {
                        oDSPackage = new DataSet();

                        if (oDelegation.delegationDetails.DELEGATION_ITEM_ID != null)
                            CSQLManager.MakeParm(ref oDSPackage, "DELEGATION_ITEM_ID", DBManager.DataTypes.INT, oDelegation.delegationDetails.DELEGATION_ITEM_ID.ToString());
                        if (oDelegation.delegationDetails.FROM_USER != null)
                            CSQLManager.MakeParm(ref oDSPackage, "FROM_USER", DBManager.DataTypes.INT, oDelegation.delegationDetails.FROM_USER.ToString());
                        if (oDelegation.delegationDetails.FROM_DATE != null)
                            CSQLManager.MakeParm(ref oDSPackage, "FROM_DATE", DBManager.DataTypes.DATETIME, oDelegation.delegationDetails.FROM_DATE.ToString());
                        if (oDelegation.delegationDetails.COMMENTS != null)
                            CSQLManager.MakeParm(ref oDSPackage, "COMMENTS", DBManager.DataTypes.NVARCHAR, oDelegation.delegationDetails.COMMENTS);
                    }

                    if (oDelegation.delegationDetails.TO_DATE != null)
                        CSQLManager.MakeParm(ref oDSPackage, "TO_DATE", DBManager.DataTypes.DATETIME, oDelegation.delegationDetails.TO_DATE.ToString());
                    if (oDelegation.delegationDetails.IS_ACTION != null)
                        CSQLManager.MakeParm(ref oDSPackage, "IS_ACTION", DBManager.DataTypes.INT, oDelegation.delegationDetails.IS_ACTION.ToString());
                    if (oDelegation.delegationDetails.IS_INFORMATION != null)
                        CSQLManager.MakeParm(ref oDSPackage, "IS_INFORMATION", DBManager.DataTypes.INT, oDelegation.delegationDetails.IS_INFORMATION.ToString());
                    if (oDelegation.delegationDetails.IS_FORWARD != null)
                        CSQLManager.MakeParm(ref oDSPackage, "IS_FORWARD", DBManager.DataTypes.INT, oDelegation.delegationDetails.IS_FORWARD.ToString());

                    // An update statement is built only when at least one parameter row exists.
                    // GetSetStatement receives the collected columns and the client's time zone,
                    // and the delegation id is the second input to UPDATE_DELEGATION_REQUEST.
                    if (oDSPackage != null && oDSPackage.Tables.Count > 0 && oDSPackage.Tables[0].Rows.Count > 0)
                    {
                        CSQLManager.MakeParm(ref oDSPackage, "LAST_EDITED_BY", DBManager.DataTypes.INT, moBaton.iUserId.ToString());
                        CSQLManager.MakeParm(ref oDSPackage, "LAST_EDITED_ON", DBManager.DataTypes.DATETIME, oTools.GetDate());

                        // oSQLs is replaced here, so the update is the first statement in the
                        // batch, and the resource and filter changes appended later follow it.
                        oSQLs = new List<string>();
                        oInputs = new List<string>();
                        oInputs.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDSPackage));
                        oInputs.Add(nDelegationID.ToString());
                        oSQLs.Add(CSQLManager.GetSQL(Modules.Delegation, (int)Procedures.UPDATE_DELEGATION_REQUEST, oInputs));

                        // Each stored resource gets its own mail list with sub-operation 3 for
                        // this delegation, addressed to that resource's USER_ID. The cast requires
                        // USER_ID to come back as an int.
                        if (oDSResources != null && oDSResources.Tables.Count > 0 && oDSResources.Tables[0].Rows.Count > 0)
                        {
                            for (int i = 0; i < oDSResources.Tables[0].Rows.Count; i++)
                            {
                                oMailList = new MailList();
                                oMailList.PROCESS_ID = nProcessID;
                                oMailList.mailHeader = new MailHeader
                                {
                                    OBJECT_ID = new List<int> { nDelegationID },
                                    OPERATION_ID = 144,
                                    SUB_OPERATION_ID = 3,
                                    EXT_MAIL_TYPE = 1,
                                    CONTENT_TYPE = 1
                                };

                                oMailList.mailInternalUsers = new List<MailInternalUser>();
                                oMailInternalUser = new MailInternalUser();
                                nProcessID = nProcessID + 1;
                                oMailInternalUser.USER_ID = (int)oDSResources.Tables[0].Rows[i]["USER_ID"];
                                oMailInternalUser.MAIL_MODE = 0;
                                oMailList.mailInternalUsers.Add(oMailInternalUser);
                                oMailRequest.mailList.Add(oMailList);
                            }
                        }

                    }

                }

                // && binds tighter than ||. Save always enters, Update enters only when the stored
                // FROM_DATE is after today, and Cancel never does. Example: an Update on a
                // delegation that started yesterday skips every resource and filter-object change.
                // For Save the right side is not evaluated, so oDSDelegationDetails, still null,
                // is not read.
                if (oDelegation.delegationDetails.OPERATION_ID == (int)DelegationOperationIds.Save || oDelegation.delegationDetails.OPERATION_ID == (int)DelegationOperationIds.Update && DateTime.Now.Date < (Convert.ToDateTime(oDSDelegationDetails.Tables[0].Rows[0]["FROM_DATE"].ToString())).Date)
                {
                    // Resource entries form a change list. Cancel deletes that user's row, Save
                    // inserts one, and any other OPERATION_ID adds nothing.
                    if (oDelegation.delegationResources != null && oDelegation.delegationResources.Count > 0)
                    {
                        oMailList = new MailList();
                        oMailList.mailInternalUsers = new List<MailInternalUser>();
                        for (int i = 0; i < oDelegation.delegationResources.Count; i++)
                        {
                            oMailInternalUser = new MailInternalUser();
                            if (oDelegation.delegationResources[i].OPERATION_ID == (int)DelegationOperationIds.Cancel)
                            {
                                oInputs = new List<string>();
                                oInputs.Add(nDelegationID.ToString());
                                oInputs.Add(oDelegation.delegationResources[i].USER_ID.ToString());

                                oSQLs.Add(CSQLManager.GetSQL(Modules.Delegation, (int)Procedures.DELETE_DELEGATION_RESOURCE_DTL, oInputs));
                            }
                            else if (oDelegation.delegationResources[i].OPERATION_ID == (int)DelegationOperationIds.Save)
                            {
                                oDSPackage = new DataSet();
                                CSQLManager.MakeParm(ref oDSPackage, "DELEGATION_ID", DBManager.DataTypes.INT, nDelegationID.ToString());
                                CSQLManager.MakeParm(ref oDSPackage, "USER_ID", DBManager.DataTypes.INT, oDelegation.delegationResources[i].USER_ID.ToString());

                                oSQLs.Add(CSQLManager.GetSQL(Tables.DELEGATION_RESOURCE_DTL, oDSPackage));

                                // An exact, case-sensitive match of the login name against "ADMIN"
                                // sends two mails per added user. Any other login sends one.
                                if(moBaton.msLoginName == "ADMIN")
                                {
                                    // The first mail, sub-operation 2, goes to the delegating
                                    // user, with MAIL_TO_USER_ID naming the added resource. The
                                    // delegating user is the request's FROM_USER, or the stored
                                    // FROM_USER when the request has none. On Save validation
                                    // requires FROM_USER, so the stored row, which Save never
                                    // loads, is not read.
                                    Dictionary<string, List<string>> oAdditionInfo = new Dictionary<string, List<string>>();
                                    oAdditionInfo.Add("MAIL_TO_USER_ID", new List<string> { oDelegation.delegationResources[i].USER_ID.ToString() });

                                    oMailList = new MailList();
                                    oMailList.PROCESS_ID = nProcessID;
                                    oMailList.mailHeader = new MailHeader
                                    {
                                        OBJECT_ID = new List<int> { nDelegationID },
                                        OPERATION_ID = 144,
                                        SUB_OPERATION_ID = 2,
                                        EXT_MAIL_TYPE = 1,
                                        CONTENT_TYPE = 1,
                                        ADDITIONAL_INFORMATION = oAdditionInfo
                                    };

                                    oMailList.mailInternalUsers = new List<MailInternalUser>();
                                    oMailInternalUser = new MailInternalUser();
                                    oMailInternalUser.USER_ID = oDelegation.delegationDetails.FROM_USER ?? Convert.ToInt32(oDSDelegationDetails.Tables[0].Rows[0]["FROM_USER"]);
                                    oMailInternalUser.MAIL_MODE = 0;
                                    oMailList.mailInternalUsers.Add(oMailInternalUser);
                                    oMailRequest.mailList.Add(oMailList);
                                    nProcessID = nProcessID + 1;

                                    // The second mail, sub-operation 1, goes to the added resource
                                    // itself, tagged with the same USER_ID.
                                    oAdditionInfo = new Dictionary<string, List<string>>();
                                    oAdditionInfo.Add("MAIL_TO_USER_ID", new List<string> { oDelegation.delegationResources[i].USER_ID.ToString() });

                                    oMailList = new MailList();
                                    oMailList.PROCESS_ID = nProcessID;
                                    oMailList.mailHeader = new MailHeader
                                    {
                                        OBJECT_ID = new List<int> { nDelegationID },
                                        OPERATION_ID = 144,
                                        SUB_OPERATION_ID = 1,
                                        EXT_MAIL_TYPE = 1,
                                        CONTENT_TYPE = 1,
                                        ADDITIONAL_INFORMATION = oAdditionInfo
                                    };

                                    oMailList.mailInternalUsers = new List<MailInternalUser>();
                                    oMailInternalUser = new MailInternalUser();
                                    oMailInternalUser.USER_ID = oDelegation.delegationResources[i].USER_ID;
                                    oMailInternalUser.MAIL_MODE = 0;
                                    oMailList.mailInternalUsers.Add(oMailInternalUser);
                                    oMailRequest.mailList.Add(oMailList);
                                    nProcessID = nProcessID + 1;
                                }
                                else
                                {
                                    // Other logins send only the sub-operation 1 mail to the added
                                    // resource. It reuses the MailInternalUser created at the top
                                    // of this iteration.
                                    oMailList = new MailList();
                                    oMailList.PROCESS_ID = nProcessID;
                                    oMailList.mailHeader = new MailHeader
                                    {
                                        OBJECT_ID = new List<int> { nDelegationID },
                                        OPERATION_ID = 144,
                                        SUB_OPERATION_ID = 1,
                                        EXT_MAIL_TYPE = 1,
                                        CONTENT_TYPE = 1
                                    };
                                    oMailList.mailInternalUsers = new List<MailInternalUser>();
                                    nProcessID = nProcessID + 1;
                                    oMailInternalUser.USER_ID = oDelegation.delegationResources[i].USER_ID;
                                    oMailInternalUser.MAIL_MODE = 0;

                                    oMailList.mailInternalUsers.Add(oMailInternalUser);
                                    oMailRequest.mailList.Add(oMailList);
                                }

                            }
                        }
                    }

                    // Filter objects follow the same change-list rule. Deletes are keyed by
                    // delegation id, OBJECT_TYPE and OBJECT_ID, inserts carry all three, and other
                    // OPERATION_ID values add nothing.
                    if (oDelegation.delegationFilterObjects != null && oDelegation.delegationFilterObjects.Count > 0)
                    {
                        for (int i = 0; i < oDelegation.delegationFilterObjects.Count; i++)
                        {
                            if (oDelegation.delegationFilterObjects[i].OPERATION_ID == (int)DelegationOperationIds.Cancel)
                            {
                                oInputs = new List<string>();
                                oInputs.Add(nDelegationID.ToString());
                                oInputs.Add(oDelegation.delegationFilterObjects[i].OBJECT_TYPE.ToString());
                                oInputs.Add(oDelegation.delegationFilterObjects[i].OBJECT_ID.ToString());

                                oSQLs.Add(CSQLManager.GetSQL(Modules.Delegation, (int)Procedures.DELETE_DELEGATION_FILTER_OBJECT, oInputs));
                            }
                            else if (oDelegation.delegationFilterObjects[i].OPERATION_ID == (int)DelegationOperationIds.Save)
                            {
                                oDSPackage = new DataSet();
                                CSQLManager.MakeParm(ref oDSPackage, "DELEGATION_ID", DBManager.DataTypes.INT, nDelegationID.ToString());
                                CSQLManager.MakeParm(ref oDSPackage, "OBJECT_TYPE", DBManager.DataTypes.INT, oDelegation.delegationFilterObjects[i].OBJECT_TYPE.ToString());
                                CSQLManager.MakeParm(ref oDSPackage, "OBJECT_ID", DBManager.DataTypes.INT, oDelegation.delegationFilterObjects[i].OBJECT_ID.ToString());

                                oSQLs.Add(CSQLManager.GetSQL(Tables.DELEGATION_FILTER_OBJECTS, oDSPackage));
                            }
                        }

                    }
                }

                // Every statement gathered above runs in one ExecuteSQL call. A failure returns
                // Failed before any mail is framed or the new id is written back.
                if ((oSQLs.Count > 0) && (oDBManager.ExecuteSQL(oSQLs)) != ReturnCode.Success)
                    return eReturnCode;

                eReturnCode = ReturnCode.Success;

                // The caller learns the reserved id through the object it passed in.
                if (oDelegation.delegationDetails.OPERATION_ID == (int)DelegationOperationIds.Save)
                    oDelegation.delegationDetails.DELEGATION_ID = nDelegationID;

                // Mails are framed synchronously and then sent by a task on a CMail built over the
                // baton returned by CopyBaton. The task is not awaited, so the result reflects
                // only the database batch.
                if (oMailRequest != null && oMailRequest.mailList != null && oMailRequest.mailList.Count > 0)
                {
                    oDsMailDetails = new DataSet();
                    CMail oMail = new CMail(ref moBaton);
                    if (oMail.FrameMailStructure(oMailRequest, ref oDsMailDetails) == ReturnCode.Success)
                    {
                        CUtility oUtility = new CUtility(ref moBaton);
                        CBaton oBaton = oUtility.CopyBaton(moBaton);

                        oMailThread = new CMail(ref oBaton);
                        Task.Factory.StartNew(() =>
                            oMailThread.MailOperationsBulk(Wrench_Shared.CEnumerator.Mail.Operations.ADD, ref oDsMailDetails, true, true)
                        );
                    }
                }

            }
            catch (Exception e)
            {
                // Exceptions here become a MANAGE_DELEGATION_ERROR message and the method returns
                // Failed. These include a NucleusException from GetNextId and a failed int cast of
                // a null DELEGATION_ID.
                lstErrors = new List<string>();
                lstErrors.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Delegation, (int)Messages.MANAGE_DELEGATION_ERROR, lstErrors));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.ON_END);
                oDiagnostics = null;
                oDBManager = null;
                oTools = null;
                oDSPackage = null;
                lstErrors = null;
                oSQLs = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Validates a ManageDelegation request against the stored delegation and adds a message
        /// for each problem found. Some checks return at once. Others only clear boolIsDateValid,
        /// so later checks still run and several messages can accumulate. The result is Success
        /// only if the flag is still set at the end.
        /// </summary>
        ReturnCode ValidateManageDelegation(Delegation oDelegation)
        {
            ReturnCode eReturnCode = ReturnCode.Failed;

            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            // Starts as an empty DataSet with no tables. For Save it is never replaced, which
            // keeps the merge block and its stored-value reads skipped.
            DataSet oDsDelegationDetails = new DataSet();
            DataSet oDataSet = null;
            List<string> oDBInputs = null;
            List<string> lstErrors = null;
            List<CMessage> lstResults = new List<CMessage>();

            // Collects every non-fatal failure (users, item, dates, projects, overlaps), not only
            // date checks.
            bool boolIsDateValid = true;
            bool boolIsValidFilterObject = false;
            int nDelegationID = -1;
            int nStatus = -1;
            int nCreatedBy = -1;
            int nDelegationItemID = -1;
            int nFromUser = -1;
            int iNonAdminAccess = -1;
            // Both dates start at the current time. For Save nothing replaces dtToDate before the
            // status check, so dtToDate.Date equals today and that check passes.
            DateTime dtFromDate = DateTime.Now;
            DateTime dtToDate = DateTime.Now;
            List<DelegationResources> lstDelegationResources = new List<DelegationResources>();
            List<DelegationFilterObjects> lstDelegationFilterObjects = new List<DelegationFilterObjects>();

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.ON_START);

                //input validation
                if (oDelegation == null || oDelegation.delegationDetails == null)
                {
                    boolIsDateValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Delegation, (int)Messages.DELEGATION_NONE));
                    return eReturnCode;
                }
                // ValidateInputData fills lstResults with its findings, and they are forwarded to
                // the baton only when the list is non-empty.
                if (!oTools.ValidateInputData(oDelegation, ref lstResults))
                {
                    if (lstResults != null && lstResults.Count > 0)
                    {
                        moBaton.Messages.AddRange(lstResults);
                    }
                    return eReturnCode;
                }

                //Get NON admin delegate allowed
                if ((oDBManager.GetFieldValue<int>("SYS_CONFIG", "CAN_NON_ADMIN_DELEGATE", ref iNonAdminAccess)) != ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Delegation, (int)Messages.NON_ADMIN_ACCESS_ERROR));
                    return eReturnCode;
                }

                if (oDelegation.delegationDetails.OPERATION_ID == (int)DelegationOperationIds.Save)
                {
                    // Save needs a positive item id and from user, both dates, and at least one
                    // resource. A DateTime.MinValue date is rejected like a missing one. These
                    // failures report the NON_ADMIN_ACCESS_ERROR message.
                    if (oDelegation.delegationDetails.DELEGATION_ITEM_ID == null || oDelegation.delegationDetails.DELEGATION_ITEM_ID <= 0 ||
                        oDelegation.delegationDetails.FROM_USER == null || oDelegation.delegationDetails.FROM_USER <= 0 ||
                        oDelegation.delegationDetails.FROM_DATE == null || oDelegation.delegationDetails.TO_DATE == null ||
                        oDelegation.delegationResources == null || oDelegation.delegationResources.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Delegation, (int)Messages.NON_ADMIN_ACCESS_ERROR));
                        return eReturnCode;
                    }

                    if (oDelegation.delegationDetails.FROM_DATE == DateTime.MinValue || oDelegation.delegationDetails.TO_DATE == DateTime.MinValue)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Delegation, (int)Messages.NON_ADMIN_ACCESS_ERROR));
                        return eReturnCode;
                    }
                }
                else
                {
                    //common validation
                    nDelegationID = (int)oDelegation.delegationDetails.DELEGATION_ID;
                    // Non-Save requests refer to an existing delegation. The int cast just above
                    // throws on a null DELEGATION_ID, and the catch reports it as
                    // MANAGE_DELEGATION_ERROR.
                    oDBInputs = new List<string>();
                    oDBInputs.Add(nDelegationID.ToString());
                    oDsDelegationDetails = oDBManager.GetData(CSQLManager.GetSQL(Modules.Delegation, (int)Procedures.GET_DELEGATION_DETAILS, oDBInputs));

                    if (oDsDelegationDetails == null || oDsDelegationDetails.Tables.Count == 0 || oDsDelegationDetails.Tables[0].Rows.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Delegation, (int)Messages.GET_DELEGATION_NONE));
                        return eReturnCode;
                    }

                    // CREATED_BY drives the non-admin ownership check for update and cancel. An
                    // unparsable value leaves 0.
                    int.TryParse(oDsDelegationDetails.Tables[0].Rows[0]["CREATED_BY"].ToString(), out nCreatedBy);
                }

                //access validation
                if (oDelegation.delegationDetails.OPERATION_ID == (int)DelegationOperationIds.Save)
                {
                    // Admins always pass. A non-admin may save only when CAN_NON_ADMIN_DELEGATE
                    // equals IsActive.YES and the request's FROM_USER is the caller. For other
                    // operations the caller must instead be the stored creator.
                    if (!oTools.IsAdminUser(moBaton.msLoginName.ToUpper()))
                    {
                        if (iNonAdminAccess != (int)IsActive.YES || oDelegation.delegationDetails.FROM_USER != moBaton.iUserId)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Delegation, (int)Messages.DELEGATION_UNAUTHORIZED));
                            return eReturnCode;
                        }
                    }
                }
                else if (!oTools.IsAdminUser(moBaton.msLoginName.ToUpper()))
                {
                    if (iNonAdminAccess != (int)IsActive.YES || nCreatedBy != moBaton.iUserId)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Delegation, (int)Messages.DELEGATION_UNAUTHORIZED));
                        return eReturnCode;
                    }
                }

                if (oDelegation.delegationDetails.OPERATION_ID == (int)DelegationOperationIds.Save)
                {
                    // On Save the working lists are the request's own lists, not copies. Because
                    // the merge block is skipped for Save, they are only read.
                    lstDelegationResources = oDelegation.delegationResources;
                    lstDelegationFilterObjects = oDelegation.delegationFilterObjects;
                }

                //merge stored details with the requested changes
                if (oDsDelegationDetails != null && oDsDelegationDetails.Tables.Count > 0 && oDsDelegationDetails.Tables[0].Rows.Count > 0)
                {
                    // For update and cancel, the stored status, item, from user and dates seed the
                    // working state. An unparsable value gives 0 or leaves the date at its
                    // current-time start.
                    int.TryParse(oDsDelegationDetails.Tables[0].Rows[0]["STATUS"].ToString(), out nStatus);
                    int.TryParse(oDsDelegationDetails.Tables[0].Rows[0]["DELEGATION_ITEM_ID"].ToString(), out nDelegationItemID);
                    int.TryParse(oDsDelegationDetails.Tables[0].Rows[0]["FROM_USER"].ToString(), out nFromUser);
                    DateTime.TryParse(oDsDelegationDetails.Tables[0].Rows[0]["FROM_DATE"].ToString(), out dtFromDate);
                    DateTime.TryParse(oDsDelegationDetails.Tables[0].Rows[0]["TO_DATE"].ToString(), out dtToDate);

                    oDBInputs = new List<string>();
                    oDBInputs.Add(nDelegationID.ToString());
                    oDataSet = oDBManager.GetData(CSQLManager.GetSQL(Modules.Delegation, (int)Procedures.GET_DELEGATION_RESOURCE_DTL, oDBInputs));
                    if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                    {
                        // Stored resources are marked Update, so the resource loop below skips
                        // them. Column 1 of the result is read as the user id and must be an int.
                        lstDelegationResources.AddRange(oDataSet.Tables[0].AsEnumerable().Select(x => new DelegationResources
                        {
                            OPERATION_ID = (int)DelegationOperationIds.Update,
                            USER_ID = x.Field<int>(1)
                        }));
                    }

                    if (oDelegation.delegationResources != null && oDelegation.delegationResources.Count > 0)
                    {
                        for (int i = 0; i < oDelegation.delegationResources.Count; i++)
                        {
                            if (oDelegation.delegationResources[i].OPERATION_ID == (int)DelegationOperationIds.Save)
                            {
                                lstDelegationResources.Add(oDelegation.delegationResources[i]);
                            }
                            else if (oDelegation.delegationResources[i].OPERATION_ID == (int)DelegationOperationIds.Cancel)
                            {
                                // Cancelling a resource removes its entry from the working list.
                                // SingleOrDefault throws if more than one entry has that USER_ID,
                                // for example a stored row plus a requested Save of the same user.
                                DelegationResources oResource = lstDelegationResources.SingleOrDefault(s => s.USER_ID == oDelegation.delegationResources[i].USER_ID);
                                if (oResource.USER_ID != 0)
                                    lstDelegationResources.Remove(oResource);
                            }
                        }
                    }

                    oDBInputs = new List<string>();
                    oDBInputs.Add(nDelegationID.ToString());
                    oDataSet = oDBManager.GetData(CSQLManager.GetSQL(Modules.Delegation, (int)Procedures.GET_DELEGATION_FILTER_OBJECTS, oDBInputs));
                    if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                    {
                        // Columns 1 and 2 are read as OBJECT_TYPE and OBJECT_ID. These stored
                        // objects are also marked Update, and the project loop below does check
                        // Update entries.
                        lstDelegationFilterObjects.AddRange(oDataSet.Tables[0].AsEnumerable().Select(x => new DelegationFilterObjects
                        {
                            OPERATION_ID = (int)DelegationOperationIds.Update,
                            OBJECT_TYPE = x.Field<int>(1),
                            OBJECT_ID = x.Field<int>(2)
                        }));
                    }

                    if (oDelegation.delegationFilterObjects != null && oDelegation.delegationFilterObjects.Count > 0)
                    {
                        for (int i = 0; i < oDelegation.delegationFilterObjects.Count; i++)
                        {
                            if (oDelegation.delegationFilterObjects[i].OPERATION_ID == (int)DelegationOperationIds.Save)
                            {
                                lstDelegationFilterObjects.Add(oDelegation.delegationFilterObjects[i]);
                            }
                            else if (oDelegation.delegationFilterObjects[i].OPERATION_ID == (int)DelegationOperationIds.Cancel)
                            {
                                DelegationFilterObjects oFilterObject = lstDelegationFilterObjects.SingleOrDefault(s => s.OBJECT_TYPE == oDelegation.delegationFilterObjects[i].OBJECT_TYPE && s.OBJECT_ID == oDelegation.delegationFilterObjects[i].OBJECT_ID);
                                if (oFilterObject.OBJECT_ID != 0)
                                    lstDelegationFilterObjects.Remove(oFilterObject);
                            }
                        }
                    }
                }

                //status validation
                if (nStatus == (int)Status.STATUS_CANCELLED)
                {
                    // nStatus stays -1 for Save, so these status checks only affect update and
                    // cancel. A cancelled delegation, a completed one, or one whose stored TO_DATE
                    // is already before today cannot be changed.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Delegation, (int)Messages.DELEGATION_CANCELLED));
                    return eReturnCode;
                }
                if (nStatus == (int)Status.STATUS_COMPLETED || dtToDate.Date < DateTime.Now.Date)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Delegation, (int)Messages.DELEGATION_COMPLETED));
                    return eReturnCode;
                }

                if (oDelegation.delegationDetails.OPERATION_ID == (int)DelegationOperationIds.Cancel)
                {
                    // A delegation can be removed this way only before it starts. A stored
                    // FROM_DATE of today or earlier gives DELEGATION_STARTED. Example: FROM_DATE
                    // tomorrow passes, and FROM_DATE today fails.
                    if (dtFromDate.Date <= DateTime.Now.Date)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Delegation, (int)Messages.DELEGATION_STARTED));
                        return eReturnCode;
                    }
                }
                else
                {
                    //date validation
                    if (oDelegation.delegationDetails.FROM_DATE != null && dtFromDate != oDelegation.delegationDetails.FROM_DATE.Value)
                    {
                        // A requested FROM_DATE is tested against today only when it differs from
                        // the stored one, compared to the tick. Resending an unchanged past
                        // FROM_DATE therefore does not fail here.
                        dtFromDate = oDelegation.delegationDetails.FROM_DATE.Value;
                        if (dtFromDate.Date < DateTime.Now.Date)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Delegation, (int)Messages.FROM_DATE_PAST));
                            return eReturnCode;
                        }
                    }

                    // TO_DATE is taken from the request whenever it is given, with no change test.
                    // The range and past checks below then apply to it.
                    if (oDelegation.delegationDetails.TO_DATE != null)
                        dtToDate = oDelegation.delegationDetails.TO_DATE.Value;

                    //user validation
                    if (oDelegation.delegationDetails.FROM_USER != null && oDelegation.delegationDetails.FROM_USER != nFromUser)
                    {
                        // A changed FROM_USER replaces nFromUser only if IsValidUser accepts it.
                        // Otherwise the stored user stays in nFromUser for the checks below while
                        // the request still fails.
                        if (oUtility.IsValidUser(oDelegation.delegationDetails.FROM_USER.Value))
                            nFromUser = oDelegation.delegationDetails.FROM_USER.Value;
                        else
                            boolIsDateValid = false;
                    }

                    //delegation item validation
                    if (oDelegation.delegationDetails.DELEGATION_ITEM_ID != null && !Enum.IsDefined(typeof(DelegationItems), oDelegation.delegationDetails.DELEGATION_ITEM_ID.Value))
                    {
                        // The item id must be a defined DelegationItems value. An undefined one
                        // fails with NON_ADMIN_ACCESS_ERROR, and nDelegationItemID keeps the
                        // stored value.
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Delegation, (int)Messages.NON_ADMIN_ACCESS_ERROR));
                        boolIsDateValid = false;
                    }
                    else if (oDelegation.delegationDetails.DELEGATION_ITEM_ID != null)
                    {
                        nDelegationItemID = oDelegation.delegationDetails.DELEGATION_ITEM_ID.Value;
                    }

                    // The range check compares full timestamps, while the TO_DATE_PAST check below
                    // compares dates only. Example: a TO_DATE of today at 00:00 passes the past
                    // check.
                    if (dtToDate < dtFromDate)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Delegation, (int)Messages.INVALID_DATE_RANGE));
                        boolIsDateValid = false;
                    }

                    if (dtToDate.Date < DateTime.Now.Date)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Delegation, (int)Messages.TO_DATE_PAST));
                        boolIsDateValid = false;
                    }

                    //resource validation
                    if (lstDelegationResources != null && lstDelegationResources.Count > 0)
                    {
                        // Only requested additions (Save) are checked. Each must be a valid user,
                        // must differ from the effective from user, and must not already be
                        // delegated in the range. The last two failures return immediately.
                        for (int i = 0; i < lstDelegationResources.Count; i++)
                        {
                            if (lstDelegationResources[i].OPERATION_ID == (int)DelegationOperationIds.Save)
                            {
                                if (!oUtility.IsValidUser(lstDelegationResources[i].USER_ID))
                                {
                                    boolIsDateValid = false;
                                }
                                else
                                {
                                    if (lstDelegationResources[i].USER_ID == nFromUser)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Delegation, (int)Messages.SAME_USER_DELEGATION));
                                        boolIsDateValid = false;
                                        return eReturnCode;
                                    }

                                    oDBInputs = new List<string>();
                                    oDBInputs.Add(lstDelegationResources[i].USER_ID.ToString());
                                    // Resource overlap is checked with full timestamps in
                                    // invariant yyyy/MM/dd HH:mm:ss form. The delegation id is
                                    // passed as well, and it is -1 for Save.
                                    oDBInputs.Add(dtFromDate.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                                    oDBInputs.Add(dtToDate.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                                    oDBInputs.Add(nDelegationID.ToString());
                                    oDataSet = oDBManager.GetData(CSQLManager.GetSQL(Modules.Delegation, (int)Procedures.CHECK_RESOURCE_DELEGATION, oDBInputs));

                                    if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Delegation, (int)Messages.RESOURCE_ALREADY_DELEGATED));
                                        boolIsDateValid = false;
                                        return eReturnCode;
                                    }
                                }
                            }
                        }
                    }

                    //filter object validation
                    if (lstDelegationFilterObjects != null && lstDelegationFilterObjects.Count > 0)
                    {
                        for (int i = 0; i < lstDelegationFilterObjects.Count; i++)
                        {
                            // Only filter objects whose OBJECT_TYPE is 5 are validated, both new
                            // (Save) and stored (Update). Cancelled ones were already removed from
                            // the list.
                            if (lstDelegationFilterObjects[i].OBJECT_TYPE != 5)
                                continue;

                            if (lstDelegationFilterObjects[i].OPERATION_ID != (int)DelegationOperationIds.Save && lstDelegationFilterObjects[i].OPERATION_ID != (int)DelegationOperationIds.Update)
                                continue;

                            // An object that IsValidProject rejects only clears the flag. An
                            // accepted one sets boolIsValidFilterObject, which turns off the
                            // whole-delegation overlap checks further down.
                            if (!oUtility.IsValidProject(lstDelegationFilterObjects[i].OBJECT_ID))
                            {
                                boolIsDateValid = false;
                            }
                            else
                            {
                                boolIsValidFilterObject = true;
                                oDBInputs = new List<string>();
                                // Project overlap uses date-only strings, unlike the resource
                                // check. Its inputs are from user, item, project id, both dates,
                                // delegation id and a literal "1", in that order.
                                oDBInputs.Add(nFromUser.ToString());
                                oDBInputs.Add(nDelegationItemID.ToString());
                                oDBInputs.Add(lstDelegationFilterObjects[i].OBJECT_ID.ToString());
                                oDBInputs.Add(dtFromDate.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                                oDBInputs.Add(dtToDate.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                                oDBInputs.Add(nDelegationID.ToString());
                                oDBInputs.Add("1");
                                oDataSet = oDBManager.GetData(CSQLManager.GetSQL(Modules.Delegation, (int)Procedures.CHECK_PROJECT_DELEGATION, oDBInputs));

                                if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Delegation, (int)Messages.PROJECT_ALREADY_DELEGATED));
                                    boolIsDateValid = false;
                                    return eReturnCode;
                                }
                            }
                        }
                    }

                    // With no accepted type-5 filter object, the delegation is checked for overlap
                    // as a whole. Item 1 uses CHECK_USER_DELEGATION without an item id, and any
                    // other item uses CHECK_ITEM_DELEGATION with it. Example: item 2 with no
                    // filter objects runs CHECK_ITEM_DELEGATION, and item 1 with one valid project
                    // runs neither.
                    if (!boolIsValidFilterObject)
                    {
                        if (nDelegationItemID == 1)
                        {
                            oDBInputs = new List<string>();
                            oDBInputs.Add(nFromUser.ToString());
                            oDBInputs.Add(dtFromDate.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                            oDBInputs.Add(dtToDate.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                            oDBInputs.Add(nDelegationID.ToString());
                            oDataSet = oDBManager.GetData(CSQLManager.GetSQL(Modules.Delegation, (int)Procedures.CHECK_USER_DELEGATION, oDBInputs));

                            if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Delegation, (int)Messages.DELEGATION_ALREADY_EXISTS));
                                boolIsDateValid = false;
                            }
                        }
                        else
                        {
                            oDBInputs = new List<string>();
                            oDBInputs.Add(nFromUser.ToString());
                            oDBInputs.Add(nDelegationItemID.ToString());
                            oDBInputs.Add(dtFromDate.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                            oDBInputs.Add(dtToDate.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                            oDBInputs.Add(nDelegationID.ToString());
                            oDBInputs.Add("1");
                            oDataSet = oDBManager.GetData(CSQLManager.GetSQL(Modules.Delegation, (int)Procedures.CHECK_ITEM_DELEGATION, oDBInputs));

                            if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Delegation, (int)Messages.DELEGATION_ALREADY_EXISTS));
                                boolIsDateValid = false;
                            }
                        }
                    }
                }

                // Success needs the flag to be still set. A flag cleared by an IsValidUser or
                // IsValidProject rejection adds no message in this method.
                if (boolIsDateValid)
                    eReturnCode = ReturnCode.Success;
            }
            catch (Exception e)
            {
                lstErrors = new List<string>();
                lstErrors.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Delegation, (int)Messages.MANAGE_DELEGATION_ERROR, lstErrors));

            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.ON_END);
                oDiagnostics = null;
                oDBManager = null;
                oTools = null;
                lstErrors = null;
                lstResults = null;
                oUtility = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Cancels a delegation. Before it starts, it is deleted through ManageDelegation. After
        /// that, its status becomes STATUS_CANCELLED with the canceller and time recorded. Each
        /// current resource and the delegating user are then mailed, with a status spreadsheet
        /// attached when one can be registered.
        /// </summary>
        public ReturnCode CancelDelegation(Delegation oDelegation)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            ReturnCode eReturnCode = ReturnCode.Failed;

            CDBManager oDBManager = new CDBManager(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            DataSet oDS = null;
            DataSet oDsDelegationDetails = null;
            DataSet oDsDelegationResources = null;
            DataSet oDsAdminUserDetails = null;
            List<string> oInputs = null;
            List<string> lstSQLs = null;
            List<string> lstErrors = null;
            int nDelegationID = -1;
            MailList oMailList;
            MailRequest oMailRequest;
            DataSet oDsMailDetails;
            CMail oMailThread;
            CFileManager oFileManager;
            int nProcessID = 1;

            MailInternalUser oMailInternalUser = null;

            string lsFilePath = string.Empty;
            // One fixed file name serves as the temporary file name and as the document name given
            // to ManageFile. CompleteDelegation uses the same name.
            const string lsFilename = "DelegationStatus.xls";
            int entityID = -1;
            List<string> columnOrder;
            MailAttachment mailAttachment = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.ON_START);

                if (ValidateCancelDelegation(oDelegation) == ReturnCode.Failed)
                    return eReturnCode;

                // ValidateCancelDelegation rejects a null DELEGATION_ID, so this cast never sees
                // null.
                nDelegationID = (int)oDelegation.delegationDetails.DELEGATION_ID;

                oInputs = new List<string>();
                oInputs.Add(nDelegationID.ToString());
                oDsDelegationDetails = oDBManager.GetData(CSQLManager.GetSQL(Modules.Delegation, (int)Procedures.GET_DELEGATION_DETAILS, oInputs));

                if (oDsDelegationDetails == null || oDsDelegationDetails.Tables.Count == 0 || oDsDelegationDetails.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Delegation, (int)Messages.GET_DELEGATION_NONE));
                    return eReturnCode;
                }

                // When the stored FROM_DATE is after today, OPERATION_ID on the caller's object is
                // overwritten to Cancel and ManageDelegation runs, which validates again and
                // deletes the delegation rows. Example: FROM_DATE tomorrow deletes, while
                // FROM_DATE today or earlier only changes the status.
                if ((Convert.ToDateTime(oDsDelegationDetails.Tables[0].Rows[0]["FROM_DATE"].ToString()).Date) > (DateTime.Now.Date))
                {
                    oDelegation.delegationDetails.OPERATION_ID = (int)DelegationOperationIds.Cancel;
                    if (ManageDelegation(oDelegation) == ReturnCode.Failed)
                    {
                        return eReturnCode;
                    }
                }
                else
                {
                    oDS = new DataSet();

                    // A started delegation is kept and marked STATUS_CANCELLED, with who cancelled
                    // it and when. The id is the second input to UPDATE_DELEGATION_REQUEST.
                    CSQLManager.MakeParm(ref oDS, "STATUS", DBManager.DataTypes.INT, ((int)Status.STATUS_CANCELLED).ToString());
                    CSQLManager.MakeParm(ref oDS, "CANCELLED_BY", DBManager.DataTypes.INT, moBaton.iUserId.ToString());
                    CSQLManager.MakeParm(ref oDS, "CANCELLED_ON", DBManager.DataTypes.DATETIME, oTools.GetDate());

                    lstSQLs = new List<string>();
                    oInputs = new List<string>();
                    oInputs.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDS));
                    oInputs.Add(oDelegation.delegationDetails.DELEGATION_ID.ToString());
                    lstSQLs.Add(CSQLManager.GetSQL(Modules.Delegation, (int)Procedures.UPDATE_DELEGATION_REQUEST, oInputs));

                    if ((lstSQLs.Count > 0) && (oDBManager.ExecuteSQL(lstSQLs)) != ReturnCode.Success)
                        return eReturnCode;
                }

                //Delegation Mail Data Initialization
                eReturnCode = ReturnCode.Success;
                // From here the result is already Success. Nothing during mail preparation turns
                // it into Failed: not the early return after ManageFile, and not an exception
                // reported by the catch.
                nProcessID = 1;
                oMailList = new MailList();
                oMailRequest = new MailRequest();
                oMailRequest.mailList = new List<MailList>();
                oMailList.mailInternalUsers = new List<MailInternalUser>();

                oInputs = new List<string>();
                oInputs.Add(nDelegationID.ToString());

                // The current resources decide who is mailed. With none, no file is built and no
                // mail is sent.
                oDsAdminUserDetails = oDBManager.GetData(CSQLManager.GetSQL(Modules.Delegation, (int)Procedures.GET_DELEGATION_RESOURCE_DTL, oInputs));

                if (oDsAdminUserDetails != null && oDsAdminUserDetails.Tables.Count > 0 && oDsAdminUserDetails.Tables[0].Rows.Count > 0)
                {
                    oInputs = new List<string>();
                    oInputs.Add(nDelegationID.ToString());
                    // GET_DELEGATION_STATUS rows, if any, are written to a temporary spreadsheet
                    // and registered as a document whose id lands in entityID. entityID stays -1
                    // when there are no rows or the conversion does not succeed.
                    oDsDelegationResources = oDBManager.GetData(CSQLManager.GetSQL(Modules.Delegation, (int)Procedures.GET_DELEGATION_STATUS, oInputs));

                    if (oDsDelegationResources != null && oDsDelegationResources.Tables.Count > 0 && oDsDelegationResources.Tables[0].Rows.Count > 0)
                    {
                        oFileManager = new CFileManager(ref moBaton);
                        lsFilePath = oFileManager.GetTempFilePath();
                        // Path.Combine receives a single string, the temp path and file name
                        // joined directly, and returns it unchanged.
                        lsFilePath = Path.Combine(lsFilePath + lsFilename);

                        columnOrder = new List<string>();
                        if (oFileManager.ConvertToExcelFromDataTable(oDsDelegationResources.Tables[0], lsFilePath, ref columnOrder) == (int)ReturnCode.Success)
                        {
                            // ManageFile registers the file as an Excel document and returns the
                            // new document id through its ref entityID argument. A Failed result
                            // ends the method without mail.
                            if ((new CDocument(ref moBaton).ManageFile(Document.DocumentType.DOCTYPE_EXCEL, lsFilename, lsFilePath, "", 0, ref entityID, ".XLS", -1, "", "", 0, 0, 0)) == ReturnCode.Failed)
                                return eReturnCode;
                        }
                    }

                    // Each resource produces two mails, one to the resource and one to the stored
                    // FROM_USER, both tagged with that resource's USER_ID. Sub-operation 4 carries
                    // the spreadsheet, and sub-operation 6 is used without it.
                    for (int i = 0; i < oDsAdminUserDetails.Tables[0].Rows.Count; i++)
                    {

                        // entityID is settled once before the loop, so every resource's pair of
                        // mails takes the same variant.
                        if (entityID > 0)
                        {
                            Dictionary<string, List<string>> oAdditionInfo = new Dictionary<string, List<string>>();
                            oAdditionInfo.Add("MAIL_TO_USER_ID", new List<string> { oDsAdminUserDetails.Tables[0].Rows[i]["USER_ID"].ToString() });

                            oMailList = new MailList();
                            oMailList.PROCESS_ID = nProcessID;
                            oMailList.mailHeader = new MailHeader
                            {
                                OBJECT_ID = new List<int> { nDelegationID },
                                OPERATION_ID = 144,
                                SUB_OPERATION_ID = 4,
                                EXT_MAIL_TYPE = 1,
                                CONTENT_TYPE = 1,
                                ADDITIONAL_INFORMATION = oAdditionInfo
                            };

                            oMailInternalUser = new MailInternalUser();
                            oMailList.mailInternalUsers = new List<MailInternalUser>();
                            oMailList.mailAttachments = new List<MailAttachment>();
                            oMailList.PROCESS_ID = nProcessID;
                            // The counter advances only after the first mail of each pair. With
                            // two resources the lists get PROCESS_IDs 1, 2, 2, 3.
                            nProcessID = nProcessID + 1;
                            oMailInternalUser.USER_ID = (int)oDsAdminUserDetails.Tables[0].Rows[i]["USER_ID"];
                            oMailInternalUser.MAIL_MODE = 0;
                            oMailList.mailInternalUsers.Add(oMailInternalUser);

                            mailAttachment = new MailAttachment();
                            mailAttachment.IDOC_ID = entityID;
                            mailAttachment.DOC_ASSODOC = 1;
                            mailAttachment.REV_NO = 0;

                            oMailList.mailAttachments.Add(mailAttachment);
                            oMailRequest.mailList.Add(oMailList);

                            //Resource to Manager Mail

                            oAdditionInfo = new Dictionary<string, List<string>>();
                            oAdditionInfo.Add("MAIL_TO_USER_ID", new List<string> { oDsAdminUserDetails.Tables[0].Rows[i]["USER_ID"].ToString() });

                            oMailList = new MailList();
                            oMailList.PROCESS_ID = nProcessID;
                            oMailList.mailHeader = new MailHeader
                            {
                                OBJECT_ID = new List<int> { nDelegationID },
                                OPERATION_ID = 144,
                                SUB_OPERATION_ID = 4,
                                EXT_MAIL_TYPE = 1,
                                CONTENT_TYPE = 1,
                                ADDITIONAL_INFORMATION = oAdditionInfo
                            };

                            oMailInternalUser = new MailInternalUser();
                            oMailList.mailInternalUsers = new List<MailInternalUser>();
                            oMailList.mailAttachments = new List<MailAttachment>();
                            oMailList.PROCESS_ID = nProcessID;
                            // The stored FROM_USER is cast straight to int, so that column must
                            // come back as an int.
                            oMailInternalUser.USER_ID = (int)oDsDelegationDetails.Tables[0].Rows[0]["FROM_USER"];
                            oMailInternalUser.MAIL_MODE = 0;
                            oMailList.mailInternalUsers.Add(oMailInternalUser);

                            mailAttachment = new MailAttachment();
                            mailAttachment.IDOC_ID = entityID;
                            mailAttachment.DOC_ASSODOC = 1;
                            mailAttachment.REV_NO = 0;

                            oMailList.mailAttachments.Add(mailAttachment);
                            oMailRequest.mailList.Add(oMailList);
                        }
                        else
                        {
                            Dictionary<string, List<string>> oAdditionInfo = new Dictionary<string, List<string>>();
                            oAdditionInfo.Add("MAIL_TO_USER_ID", new List<string> { oDsAdminUserDetails.Tables[0].Rows[i]["USER_ID"].ToString() });

                            oMailList = new MailList();
                            oMailList.PROCESS_ID = nProcessID;
                            oMailList.mailHeader = new MailHeader
                            {
                                OBJECT_ID = new List<int> { nDelegationID },
                                OPERATION_ID = 144,
                                SUB_OPERATION_ID = 6,
                                EXT_MAIL_TYPE = 1,
                                CONTENT_TYPE = 1,
                                ADDITIONAL_INFORMATION = oAdditionInfo
                            };

                            oMailInternalUser = new MailInternalUser();
                            oMailList.mailInternalUsers = new List<MailInternalUser>();
                            oMailList.PROCESS_ID = nProcessID;
                            nProcessID = nProcessID + 1;
                            oMailInternalUser.USER_ID = (int)oDsAdminUserDetails.Tables[0].Rows[i]["USER_ID"];
                            oMailInternalUser.MAIL_MODE = 0;
                            oMailList.mailInternalUsers.Add(oMailInternalUser);
                            oMailRequest.mailList.Add(oMailList);

                            //Resource to Manager Mail

                            oAdditionInfo = new Dictionary<string, List<string>>();
                            oAdditionInfo.Add("MAIL_TO_USER_ID", new List<string> { oDsAdminUserDetails.Tables[0].Rows[i]["USER_ID"].ToString() });

                            oMailList = new MailList();
                            oMailList.PROCESS_ID = nProcessID;
                            oMailList.mailHeader = new MailHeader
                            {
                                OBJECT_ID = new List<int> { nDelegationID },
                                OPERATION_ID = 144,
                                SUB_OPERATION_ID = 6,
                                EXT_MAIL_TYPE = 1,
                                CONTENT_TYPE = 1,
                                ADDITIONAL_INFORMATION = oAdditionInfo
                            };

                            oMailInternalUser = new MailInternalUser();
                            oMailList.mailInternalUsers = new List<MailInternalUser>();
                            oMailList.PROCESS_ID = nProcessID;
                            oMailInternalUser.USER_ID = (int)oDsDelegationDetails.Tables[0].Rows[0]["FROM_USER"];
                            oMailInternalUser.MAIL_MODE = 0;
                            oMailList.mailInternalUsers.Add(oMailInternalUser);
                            oMailRequest.mailList.Add(oMailList);
                        }
                    }

                    // Framing and the background send happen once, after every resource's lists
                    // have been added.
                    oDsMailDetails = new DataSet();
                    CMail oMail = new CMail(ref moBaton);
                    if (oMail.FrameMailStructure(oMailRequest, ref oDsMailDetails) == ReturnCode.Success)
                    {
                        CUtility oMailUtility = new CUtility(ref moBaton);
                        CBaton oBaton = oMailUtility.CopyBaton(moBaton);

                        oMailThread = new CMail(ref oBaton);
                        Task.Factory.StartNew(() =>
                            oMailThread.MailOperationsBulk(Wrench_Shared.CEnumerator.Mail.Operations.ADD, ref oDsMailDetails, true, true)
                        );
                    }
                }
            }
            catch (Exception e)
            {
                lstErrors = new List<string>();
                lstErrors.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Delegation, (int)Messages.MANAGE_DELEGATION_ERROR, lstErrors));

            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.ON_END);
                oDiagnostics = null;
                oDBManager = null;
                oTools = null;
                lstErrors = null;
                lstSQLs = null;
            }
            return eReturnCode;
        }


        /// <summary>
        /// Checks that a cancel request names an existing delegation the caller may change and that
        /// is still live: not cancelled, not completed, and with a stored TO_DATE not before today.
        /// </summary>
        ReturnCode ValidateCancelDelegation(Delegation oDelegation)
        {
            ReturnCode eReturnCode = ReturnCode.Failed;

            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);

            DataSet oDsDelegationDetails = new DataSet();
            List<string> oDBInputs = null;
            List<string> lstErrors = null;
            List<CMessage> lstMessage = new List<CMessage>();

            bool boolIsDateValid = true;
            int nDelegationID = -1;
            int nStatus = -1;
            int nNonAdminAccess = -1;
            int nCreatedUser = -1;


            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.ON_START);

                // Unlike ValidateManageDelegation, where a Save carries no id, DELEGATION_ID is
                // required here.
                if (oDelegation == null || oDelegation.delegationDetails == null || oDelegation.delegationDetails.DELEGATION_ID == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Delegation, (int)Messages.DELEGATION_NONE));
                    return eReturnCode;
                }

                if (!oTools.ValidateInputData(oDelegation, ref lstMessage))
                {
                    if (lstMessage != null && lstMessage.Count > 0)
                    {
                        moBaton.Messages.AddRange(lstMessage);
                    }
                    return eReturnCode;
                }

                if ((oDBManager.GetFieldValue<int>("SYS_CONFIG", "CAN_NON_ADMIN_DELEGATE", ref nNonAdminAccess)) != ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Delegation, (int)Messages.NON_ADMIN_ACCESS_ERROR));
                    return eReturnCode;
                }

                nDelegationID = (int)oDelegation.delegationDetails.DELEGATION_ID;
                oDBInputs = new List<string>();
                oDBInputs.Add(nDelegationID.ToString());
                oDsDelegationDetails = oDBManager.GetData(CSQLManager.GetSQL(Modules.Delegation, (int)Procedures.GET_DELEGATION_DETAILS, oDBInputs));

                if (oDsDelegationDetails == null || oDsDelegationDetails.Tables.Count == 0 || oDsDelegationDetails.Tables[0].Rows.Count == 0)
                {
                    // A missing stored row reports DELEGATION_NONE here, whereas the manage path
                    // reports GET_DELEGATION_NONE.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Delegation, (int)Messages.DELEGATION_NONE));
                    return eReturnCode;
                }

                //status validation
                int.TryParse(oDsDelegationDetails.Tables[0].Rows[0]["STATUS"].ToString(), out nStatus);
                int.TryParse(oDsDelegationDetails.Tables[0].Rows[0]["CREATED_BY"].ToString(), out nCreatedUser);

                // The ownership rule matches the manage path for existing delegations, but a
                // refusal reports UNAUTHORIZED_MODIFICATION from the Security module.
                if (!oTools.IsAdminUser(moBaton.msLoginName.ToUpper()))
                {
                    if (nNonAdminAccess != (int)IsActive.YES || (nCreatedUser != moBaton.iUserId))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Security, (int)Messages.UNAUTHORIZED_MODIFICATION));
                        return eReturnCode;
                    }
                }

                if (nStatus == (int)Status.STATUS_CANCELLED)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Delegation, (int)Messages.DELEGATION_CANCELLED));
                    boolIsDateValid = false;
                }
                else if (nStatus == (int)Status.STATUS_COMPLETED)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Delegation, (int)Messages.DELEGATION_ALREADY_COMPLETED));
                    boolIsDateValid = false;
                }
                else if (Convert.ToDateTime(oDsDelegationDetails.Tables[0].Rows[0]["TO_DATE"].ToString()) < DateTime.Now.Date)
                {
                    // TO_DATE keeps its time of day and is compared with today's midnight, so a
                    // TO_DATE of today at any time passes. The three status outcomes exclude each
                    // other, so at most one message is added.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Delegation, (int)Messages.DELEGATION_ALREADY_COMPLETED));
                    boolIsDateValid = false;
                }

                if (boolIsDateValid)
                    eReturnCode = ReturnCode.Success;
            }
            catch (Exception e)
            {
                lstErrors = new List<string>();
                lstErrors.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Delegation, (int)Messages.MANAGE_DELEGATION_ERROR, lstErrors));

            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.ON_END);
                oDiagnostics = null;
                oDBManager = null;
                oTools = null;
                lstErrors = null;
                lstMessage = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Returns the delegation item list, optionally narrowed by the request's filter. The
        /// description column is chosen by GetLanguageSpecificField.
        /// </summary>
        public ReturnCode GetDelegationItemList(DataRequest oDataRequest, ref DataResponse oResponse)
        {
            ReturnCode eReturnCode = ReturnCode.Failed;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            List<string> oInputs = null;
            List<string> lstErrors = null;
            Dictionary<string, string> oSQLMapping = null;
            string statusFilterCondition = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.ON_START);
                oDBManager = new CDBManager(ref moBaton);

                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    statusFilterCondition = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);
                    if (statusFilterCondition.Length > 0)
                        statusFilterCondition = " AND " + statusFilterCondition.Trim();
                }

                oSQLMapping = new Dictionary<string, string>();
                oInputs = new List<string>();
                // Inputs are the filter clause first and the description field second.
                // GetDelegationList uses the same order.
                oInputs.Add(statusFilterCondition);
                oInputs.Add(oTools.GetLanguageSpecificField("DELEGATION_ITEM_DESC"));

                oSQLMapping.Add(Tables.DELEGATION_ITEMS, CSQLManager.GetSQL(Modules.Delegation, (int)Procedures.GET_DELEGATION_ITEM_LIST, oInputs));

                oResponse.DataList = oDBManager.GetData(oSQLMapping).DataList;

                eReturnCode = ReturnCode.Success;
                return eReturnCode;

            }
            catch (Exception e)
            {
                lstErrors = new List<string>();
                lstErrors.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Delegation, (int)Messages.MANAGE_DELEGATION_ERROR, lstErrors));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.ON_END);
                oDiagnostics = null;
                oDBManager = null;
                oUtility = null;
                lstErrors = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Completes pending delegations selected by date before listing them, so the list shows
        /// current status. Non-admin callers see only delegations they created or delegate from.
        /// </summary>
        public ReturnCode GetDelegationList(DataRequest oDataRequest, ref DataResponse oResponse)
        {
            ReturnCode eReturnCode = ReturnCode.Failed;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            List<string> oInputs = null;
            List<string> lstErrors = null;
            Dictionary<string, string> oSQLMapping = null;
            string statusFilterCondition = string.Empty;
            int count = 0;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.ON_START);
                oDBManager = new CDBManager(ref moBaton);

                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    statusFilterCondition = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);
                    if (statusFilterCondition.Length > 0)
                        statusFilterCondition = " AND " + statusFilterCondition.Trim();
                }

                if (!oTools.IsAdminUser(moBaton.msLoginName.ToUpper()))
                {
                    // The caller's int user id is appended directly to the SQL text, using the DR
                    // alias for both the CREATED_BY and FROM_USER tests.
                    statusFilterCondition = statusFilterCondition + " AND "+" (DR.CREATED_BY = " + moBaton.iUserId + " OR DR.FROM_USER = " + moBaton.iUserId + ")";
                }

                // CompleteDelegation runs on a separate CDelegation over the baton from CopyBaton,
                // with login name set to System and user id 1. The completion work therefore runs
                // under that identity rather than the caller's.
                CUtility oUtility1 = new CUtility(ref moBaton);
                CBaton oSysBaton = oUtility1.CopyBaton(moBaton);
                oSysBaton.msLoginName = "System";
                oSysBaton.iUserId = 1;
                CDelegation oDelegationUpdate = new CDelegation(ref oSysBaton);
                // On failure, its messages are copied one by one into the caller's baton and
                // listing stops. On success, its messages are not copied.
                if ((oDelegationUpdate.CompleteDelegation()) == ReturnCode.Failed)
                {
                    count = oSysBaton.Messages.Count;
                    for (int i = 0; i < count; i++)
                    {
                        moBaton.Messages.Add(oSysBaton.Messages[i]);
                    }
                    return eReturnCode;
                }

                oSQLMapping = new Dictionary<string, string>();
                oInputs = new List<string>();
                oInputs.Add(statusFilterCondition);
                oInputs.Add(oTools.GetLanguageSpecificField("DELEGATION_ITEM_DESC"));

                // MakeOrder applies a descending STATUS,FROM_DATE ordering to the procedure text
                // before it runs.
                oSQLMapping.Add(Tables.DELEGATION_LIST, CSQLManager.MakeOrder(CSQLManager.GetSQL(Modules.Delegation, (int)Procedures.GET_DELEGATION_LIST, oInputs), "STATUS,FROM_DATE", DBManager.OrderBy.DESC));

                oResponse.DataList = oDBManager.GetData(oSQLMapping).DataList;

                eReturnCode = ReturnCode.Success;
                return eReturnCode;

            }
            catch (Exception e)
            {
                lstErrors = new List<string>();
                lstErrors.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Delegation, (int)Messages.MANAGE_DELEGATION_ERROR, lstErrors));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.ON_END);
                oDiagnostics = null;
                oDBManager = null;
                oUtility = null;
                lstErrors = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Loads one delegation's header, resources and filter objects in a single GetData call,
        /// each result keyed by its table name in DataList.
        /// </summary>
        public ReturnCode GetDelegationDetails(DataRequest oDataRequest, ref DataResponse oDataResponse)
        {
            ReturnCode eReturnCode = ReturnCode.Failed;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            List<string> oInputs = null;
            List<string> lstErrors = null;
            Dictionary<string, string> oSQLMapping = null;
            string statusFilterCondition = string.Empty;
            int nDelegationID = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.ON_START);
                oDBManager = new CDBManager(ref moBaton);

                if (oDataRequest.objectProperties != null && oDataRequest.objectProperties.Count > 0)
                {
                    for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
                    {
                        string lsPropertyValue = string.Empty;

                        if (Convert.ToString(oDataRequest.objectProperties[i].PROPERTY) == "DELEGATION_ID")
                            nDelegationID = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                    }
                }

                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    statusFilterCondition = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);
                    if (statusFilterCondition.Length > 0)
                        statusFilterCondition = " AND " + statusFilterCondition.Trim();
                }

                oSQLMapping = new Dictionary<string, string>();
                oInputs = new List<string>();
                // One inputs list is shared by all three procedures: id, description field, then
                // filter clause, in that order.
                oInputs.Add(nDelegationID.ToString());
                oInputs.Add(oTools.GetLanguageSpecificField("DELEGATION_ITEM_DESC"));
                oInputs.Add(statusFilterCondition);

                oSQLMapping.Add(Tables.DELEGATION_DTL, CSQLManager.GetSQL(Modules.Delegation, (int)Procedures.GET_DELEGATION_DTL, oInputs));
                oSQLMapping.Add(Tables.DELEGATION_USERS, CSQLManager.GetSQL(Modules.Delegation, (int)Procedures.GET_DELEGATION_RESOURCE_DTL, oInputs));
                oSQLMapping.Add(Tables.DELEGATION_FILTER_OBJECTS, CSQLManager.GetSQL(Modules.Delegation, (int)Procedures.GET_DELEGATION_FILTER_OBJECTS, oInputs));

                oDataResponse.DataList = oDBManager.GetData(oSQLMapping).DataList;
                // ProcessStatus is marked COMPLETED here and in GetDelegationHistory, but not by
                // the item list or delegation list readers.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ProcessStatus.COMPLETED;
                eReturnCode = ReturnCode.Success;
                return eReturnCode;

            }
            catch (Exception e)
            {
                lstErrors = new List<string>();
                lstErrors.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Delegation, (int)Messages.MANAGE_DELEGATION_ERROR, lstErrors));

            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.ON_END);
                oDiagnostics = null;
                oDBManager = null;
                oUtility = null;
                lstErrors = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Marks pending delegations selected by today's date as STATUS_COMPLETED and mails each
        /// delegating user. The selected rows are read before the update so the mails can still be
        /// built from them. The update uses the same status and date inputs.
        /// </summary>
        public ReturnCode CompleteDelegation()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            ReturnCode eReturnCode = ReturnCode.Failed;

            CDBManager oDBManager = new CDBManager(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            DataSet oDS = null;
            DataSet oDsDelegationDetails = null;
            DataSet oDsDelegationResources = null;
            List<string> oInputs = null;
            List<string> lstSQLs = null;
            List<string> lstErrors = null;
            int nDelegationID = -1;
            MailList oMailList;
            MailRequest oMailRequest;
            DataSet oDsMailDetails;
            CMail oMailThread;
            CFileManager oFileManager;
            MailInternalUser oMailInternalUser = null;

            string lsFilePath = string.Empty;
            const string lsFilename = "DelegationStatus.xls";
            int entityID = -1;
            List<string> columnOrder;
            MailAttachment mailAttachment = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.ON_START);

                oInputs = new List<string>();
                oInputs.Add(((int)Status.STATUS_PENDING).ToString());
                // GetDate with DAY accuracy supplies the date input, and the same call feeds
                // COMPLETE_DELEGATION_REQUEST below.
                oInputs.Add(oTools.GetDate(TimeAccuracy.DAY));
                oDsDelegationDetails = oDBManager.GetData(CSQLManager.GetSQL(Modules.Delegation, (int)Procedures.GET_DELEGATION_LIST_BY_DATE, oInputs));


                oDS = new DataSet();
                CSQLManager.MakeParm(ref oDS, "STATUS", DBManager.DataTypes.INT, ((int)Status.STATUS_COMPLETED).ToString());

                lstSQLs = new List<string>();
                oInputs = new List<string>();
                oInputs.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDS));
                oInputs.Add(((int)Status.STATUS_PENDING).ToString());
                oInputs.Add(oTools.GetDate(TimeAccuracy.DAY));
                lstSQLs.Add(CSQLManager.GetSQL(Modules.Delegation, (int)Procedures.COMPLETE_DELEGATION_REQUEST, oInputs));

                // The status update runs before any mail is built. If it fails, Failed is returned
                // and no mail is sent.
                if ((lstSQLs.Count > 0) && (oDBManager.ExecuteSQL(lstSQLs)) != ReturnCode.Success)
                    return eReturnCode;

                eReturnCode = ReturnCode.Success;
                int nProcessID = 1;
                oMailList = new MailList();
                oMailRequest = new MailRequest();
                oMailRequest.mailList = new List<MailList>();
                oMailList.mailInternalUsers = new List<MailInternalUser>();

                // Each selected row yields one mail to its FROM_USER, with MAIL_TO_USER_ID taken
                // from the row's USER_ID. Sub-operation 5 is used when GET_DELEGATION_STATUS has
                // rows, and 7 otherwise.
                if (oDsDelegationDetails != null && oDsDelegationDetails.Tables.Count > 0 && oDsDelegationDetails.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsDelegationDetails.Tables[0].Rows.Count; i++)
                    {
                        int.TryParse(oDsDelegationDetails.Tables[0].Rows[i]["DELEGATION_ID"].ToString(), out nDelegationID);
                        // entityID is reset for each row, so a spreadsheet registered for one
                        // delegation is never attached to the next.
                        entityID = -1;

                        oInputs = new List<string>();
                        oInputs.Add(nDelegationID.ToString());
                        oDsDelegationResources = oDBManager.GetData(CSQLManager.GetSQL(Modules.Delegation, (int)Procedures.GET_DELEGATION_STATUS, oInputs));

                        if (oDsDelegationResources != null && oDsDelegationResources.Tables.Count > 0 && oDsDelegationResources.Tables[0].Rows.Count > 0)
                        {
                            oFileManager = new CFileManager(ref moBaton);
                            // Every row writes the same temporary file name, which is converted
                            // and registered before the next row reuses it.
                            lsFilePath = oFileManager.GetTempFilePath();
                            lsFilePath = Path.Combine(lsFilePath + lsFilename);

                            columnOrder = new List<string>();
                            // A failed conversion still sends the sub-operation 5 mail, only
                            // without an attachment, because entityID stays -1.
                            if (oFileManager.ConvertToExcelFromDataTable(oDsDelegationResources.Tables[0], lsFilePath, ref columnOrder) == (int)ReturnCode.Success)
                            {
                                if ((new CDocument(ref moBaton).ManageFile(Document.DocumentType.DOCTYPE_EXCEL, lsFilename, lsFilePath, "", 0, ref entityID, ".XLS", -1, "", "", 0, 0, 0)) == ReturnCode.Failed)
                                    return eReturnCode;
                            }

                            Dictionary<string, List<string>> oAdditionInfo = new Dictionary<string, List<string>>();
                            oAdditionInfo.Add("MAIL_TO_USER_ID", new List<string> { oDsDelegationDetails.Tables[0].Rows[i]["USER_ID"].ToString() });

                            oMailList = new MailList();
                            oMailList.PROCESS_ID = nProcessID;
                            oMailList.mailHeader = new MailHeader
                            {
                                OBJECT_ID = new List<int> { nDelegationID },
                                OPERATION_ID = 144,
                                SUB_OPERATION_ID = 5,
                                EXT_MAIL_TYPE = 1,
                                CONTENT_TYPE = 1,
                                ADDITIONAL_INFORMATION = oAdditionInfo
                            };

                            oMailInternalUser = new MailInternalUser();
                            oMailList.mailInternalUsers = new List<MailInternalUser>();
                            oMailList.PROCESS_ID = nProcessID;
                            nProcessID = nProcessID + 1;
                            oMailInternalUser.USER_ID = (int)oDsDelegationDetails.Tables[0].Rows[i]["FROM_USER"];
                            oMailInternalUser.MAIL_MODE = 0;
                            oMailList.mailInternalUsers.Add(oMailInternalUser);
                            oMailList.mailAttachments = new List<MailAttachment>();

                            mailAttachment = new MailAttachment();
                            mailAttachment.IDOC_ID = entityID;
                            mailAttachment.DOC_ASSODOC = 1;
                            mailAttachment.REV_NO = 0;

                            // The attachment is added only when registration produced a positive
                            // entityID. Otherwise the mail goes out without one.
                            oMailList.mailAttachments = new List<MailAttachment>();
                            if (entityID > 0)
                                oMailList.mailAttachments.Add(mailAttachment);
                            oMailRequest.mailList.Add(oMailList);
                        }
                        else
                        {
                            Dictionary<string, List<string>> oAdditionInfo = new Dictionary<string, List<string>>();
                            oAdditionInfo.Add("MAIL_TO_USER_ID", new List<string> { oDsDelegationDetails.Tables[0].Rows[i]["USER_ID"].ToString() });

                            oMailList = new MailList();
                            oMailList.PROCESS_ID = nProcessID;
                            oMailList.mailHeader = new MailHeader
                            {
                                OBJECT_ID = new List<int> { nDelegationID },
                                OPERATION_ID = 144,
                                SUB_OPERATION_ID = 7,
                                EXT_MAIL_TYPE = 1,
                                CONTENT_TYPE = 1,
                                ADDITIONAL_INFORMATION = oAdditionInfo
                            };

                            oMailInternalUser = new MailInternalUser();
                            oMailList.mailInternalUsers = new List<MailInternalUser>();
                            oMailList.PROCESS_ID = nProcessID;
                            nProcessID = nProcessID + 1;
                            oMailInternalUser.USER_ID = (int)oDsDelegationDetails.Tables[0].Rows[i]["FROM_USER"];
                            oMailInternalUser.MAIL_MODE = 0;
                            oMailList.mailInternalUsers.Add(oMailInternalUser);
                            oMailRequest.mailList.Add(oMailList);
                        }
                    }

                    // Mails are framed and queued once, after all rows. With no selected rows,
                    // nothing is mailed.
                    oDsMailDetails = new DataSet();
                    CMail oMail = new CMail(ref moBaton);
                    if (oMail.FrameMailStructure(oMailRequest, ref oDsMailDetails) == ReturnCode.Success)
                    {
                        CUtility oMailUtility = new CUtility(ref moBaton);
                        CBaton oBaton = oMailUtility.CopyBaton(moBaton);

                        oMailThread = new CMail(ref oBaton);
                        Task.Factory.StartNew(() =>
                            oMailThread.MailOperationsBulk(Wrench_Shared.CEnumerator.Mail.Operations.ADD, ref oDsMailDetails, true, true)
                        );
                    }
                }
            }
            catch (Exception e)
            {
                lstErrors = new List<string>();
                lstErrors.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Delegation, (int)Messages.MANAGE_DELEGATION_ERROR, lstErrors));

            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.ON_END);
                oDiagnostics = null;
                oDBManager = null;
                oTools = null;
                lstErrors = null;
                lstSQLs = null;
            }
            return eReturnCode;
        }
        #endregion
    }
}
