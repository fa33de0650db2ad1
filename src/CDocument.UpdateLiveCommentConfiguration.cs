/*
 * Creates, updates, removes, reads and logs live-comment session configuration data, keyed by
 * viewer type id, through the shared moBaton context. The write methods all follow one pattern:
 * record a Start diagnosis, reject null input, run a validator, collect column/value pairs in a
 * DataSet with CSQLManager.MakeParm, turn them into SQL text, run it through CDBManager, and map
 * the outcome to a ReturnCode. Exceptions are caught and added to moBaton.Messages as Failure
 * messages. The two read methods return a DataResponse and report their status through
 * moBaton.Messages.ProcessStatus. LogOperation writes one operation-log row whose description is
 * prefixed with the session name.
 */
using System;
using System.Collections.Generic;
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
        #region Live-Comment Member(s)

        /// <summary>
        /// Builds one statement for CONFIG_LIVE_COMMENT_SESSION from the config's fields and runs
        /// it. It returns Successful only when ExecuteSQL reports Successful. Null input, a
        /// validator result of ErrorGeneral, a failed execution or an exception all end in
        /// ErrorGeneral.
        /// </summary>
        public CEnumerator.ReturnCode CreateLiveCommentConfiguration(LiveCommentSessionConfig oLiveCommentSessionConfig)
        {
            // Starts as ErrorGeneral so that every early return, a failed execution and the catch
            // path all report failure without assigning it again.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.ErrorGeneral;
            var oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            System.Data.DataSet oParms = null;
            List<string> oSQLs = null;
            List<string> oMessagesList = null;

            try
            {
                // Pairs with the Finish diagnosis in the finally block, which also runs on the
                // early returns below.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBManager = new CDBManager(ref moBaton);
                var oTools = new CTools(ref moBaton);

                // Null is rejected here, with Document message 2, so the validator is never handed
                // a null config.
                if (oLiveCommentSessionConfig == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 2), "", -1, -1, "", 1, null,
                        CEnumerator.MessageType.Failure, null, CEnumerator.ReturnCode.ErrorGeneral);
                    return eReturnCode;
                }

                // Only an ErrorGeneral result from the validator stops the insert. Any other code
                // the validator returns lets the method go on building the statement.
                if (ValidateCreateLiveCommentConfiguration(oLiveCommentSessionConfig) == CEnumerator.ReturnCode.ErrorGeneral)
                {
                    return eReturnCode;
                }

                var oDocument = new CDocument(ref moBaton);
                oSQLs = new List<string>();

                if (oLiveCommentSessionConfig != null)
                {
                    #region Insert LiveCommentSessionConfig

                    // Each MakeParm call adds one column name, data type, value text and operator
                    // to this DataSet. GetSQL then builds the statement for the named table from
                    // those entries.
                    oParms = new System.Data.DataSet();

                    CSQLManager.MakeParm(ref oParms, "VIEWER_TYPE_ID", CEnumerator.DBManager.DataTypes.Numeric, oLiveCommentSessionConfig.VIEWER_TYPE_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualsOperator);
                    // A null NUMBERING_TEMPLATE_ID is left out of the parameter set entirely, so
                    // the statement carries no value for that column. Every other field is always
                    // added as its ToString() text, tagged Numeric.
                    if (oLiveCommentSessionConfig.NUMBERING_TEMPLATE_ID != null)
                        CSQLManager.MakeParm(ref oParms, "NUMBERING_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.Numeric, oLiveCommentSessionConfig.NUMBERING_TEMPLATE_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualsOperator);
                    CSQLManager.MakeParm(ref oParms, "IS_DEFAULT_VIEWER", CEnumerator.DBManager.DataTypes.Numeric, oLiveCommentSessionConfig.IS_DEFAULT_VIEWER.ToString(), CEnumerator.DBManager.DBOperators.EqualsOperator);
                    CSQLManager.MakeParm(ref oParms, "USE_SPECTOR_BY_DEFAULT", CEnumerator.DBManager.DataTypes.Numeric, oLiveCommentSessionConfig.USE_SPECTOR_BY_DEFAULT.ToString(), CEnumerator.DBManager.DBOperators.EqualsOperator);
                    CSQLManager.MakeParm(ref oParms, "DENY_FILE_EDIT", CEnumerator.DBManager.DataTypes.Numeric, oLiveCommentSessionConfig.DENY_FILE_EDIT.ToString(), CEnumerator.DBManager.DBOperators.EqualsOperator);
                    CSQLManager.MakeParm(ref oParms, "INVITE_WF_STAGE_CC_RESOURCES", CEnumerator.DBManager.DataTypes.Numeric, oLiveCommentSessionConfig.INVITE_WF_STAGE_CC_RESOURCES.ToString(), CEnumerator.DBManager.DBOperators.EqualsOperator);
                    CSQLManager.MakeParm(ref oParms, "INVITE_TRANSMITTAL_CC_RESOURCES", CEnumerator.DBManager.DataTypes.Numeric, oLiveCommentSessionConfig.INVITE_TRANSMITTAL_CC_RESOURCES.ToString(), CEnumerator.DBManager.DBOperators.EqualsOperator);

                    oSQLs.Add(CSQLManager.GetSQL("CONFIG_LIVE_COMMENT_SESSION", oParms));

                    #endregion
                }

                // ExecuteSQL takes the whole list. Any result other than Successful leaves
                // eReturnCode at ErrorGeneral, and this method adds no message of its own for that
                // case.
                if (oSQLs.Count > 0)
                {
                    if (oDBManager.ExecuteSQL(oSQLs) ==
                        CEnumerator.ReturnCode.Successful)
                    {
                        eReturnCode = CEnumerator.ReturnCode.Successful;
                    }
                }
                else
                {
                    // Reached only when no statement was queued. It is reported as
                    // ErrorNoRecordToUpdate, which is distinct from a general failure.
                    eReturnCode = CEnumerator.ReturnCode.ErrorNoRecordToUpdate;
                }
            }
            catch (Exception ex)
            {
                // The exception text becomes the single argument of Document message 1.
                // eReturnCode keeps its initial ErrorGeneral.
                oMessagesList = new List<string>();
                oMessagesList.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, oMessagesList), "", -1, -1, "", 1, null,
                    CEnumerator.MessageType.Failure, null, CEnumerator.ReturnCode.ErrorGeneral);
            }
            finally
            {
                // Runs on every path, including the early returns, so each Start diagnosis has a
                // matching Finish.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                oDBManager = null;
                oSQLs = null;
                oMessagesList = null;
                oParms = null;
            }

            return eReturnCode;
        }

        /// <summary>
        /// Updates the row for one viewer type. VIEWER_TYPE_ID is not placed among the columns
        /// being set. It goes into SQL template 1061 as the second argument, next to the generated
        /// set clause.
        /// </summary>
        public CEnumerator.ReturnCode UpdateLiveCommentConfiguration(LiveCommentSessionConfig oLiveCommentSessionConfig)
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.ErrorGeneral;
            var oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            System.Data.DataSet oParms = null;
            List<string> oSQLs = null;
            List<string> oMessagesList = null;
            List<string> oParmList = null;
            int iViewerTypeId = -1;
            string sSetStatement = string.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                oDBManager = new CDBManager(ref moBaton);
                var oTools = new CTools(ref moBaton);

                if (oLiveCommentSessionConfig == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 2), "", -1, -1, "", 1, null,
                        CEnumerator.MessageType.Failure, null, CEnumerator.ReturnCode.ErrorGeneral);
                    return eReturnCode;
                }

                if (ValidateUpdateLiveCommentConfiguration(oLiveCommentSessionConfig) == CEnumerator.ReturnCode.ErrorGeneral)
                {
                    return eReturnCode;
                }

                var oDocument = new CDocument(ref moBaton);
                oSQLs = new List<string>();

                #region Update Live Comment Config

                if (oLiveCommentSessionConfig != null)
                {
                    // The id goes through its text form. If that text does not parse, TryParse
                    // sets iViewerTypeId to 0, not to the -1 it started with. For example, 7
                    // becomes 7 and is later passed as "7".
                    int.TryParse(oLiveCommentSessionConfig.VIEWER_TYPE_ID.ToString(), out iViewerTypeId);

                    oParms = new System.Data.DataSet();

                    // As in create, a null NUMBERING_TEMPLATE_ID adds no entry, so the set clause
                    // leaves that column out. The other five flags are always included.
                    if (oLiveCommentSessionConfig.NUMBERING_TEMPLATE_ID != null)
                        CSQLManager.MakeParm(ref oParms, "NUMBERING_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.Numeric, oLiveCommentSessionConfig.NUMBERING_TEMPLATE_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualsOperator);
                    CSQLManager.MakeParm(ref oParms, "IS_DEFAULT_VIEWER", CEnumerator.DBManager.DataTypes.Numeric, oLiveCommentSessionConfig.IS_DEFAULT_VIEWER.ToString(), CEnumerator.DBManager.DBOperators.EqualsOperator);
                    CSQLManager.MakeParm(ref oParms, "USE_SPECTOR_BY_DEFAULT", CEnumerator.DBManager.DataTypes.Numeric, oLiveCommentSessionConfig.USE_SPECTOR_BY_DEFAULT.ToString(), CEnumerator.DBManager.DBOperators.EqualsOperator);
                    CSQLManager.MakeParm(ref oParms, "DENY_FILE_EDIT", CEnumerator.DBManager.DataTypes.Numeric, oLiveCommentSessionConfig.DENY_FILE_EDIT.ToString(), CEnumerator.DBManager.DBOperators.EqualsOperator);
                    CSQLManager.MakeParm(ref oParms, "INVITE_WF_STAGE_CC_RESOURCES", CEnumerator.DBManager.DataTypes.Numeric, oLiveCommentSessionConfig.INVITE_WF_STAGE_CC_RESOURCES.ToString(), CEnumerator.DBManager.DBOperators.EqualsOperator);
                    CSQLManager.MakeParm(ref oParms, "INVITE_TRANSMITTAL_CC_RESOURCES", CEnumerator.DBManager.DataTypes.Numeric, oLiveCommentSessionConfig.INVITE_TRANSMITTAL_CC_RESOURCES.ToString(), CEnumerator.DBManager.DBOperators.EqualsOperator);

                    // A statement is queued only when the parameter DataSet has a first table with
                    // at least one row. Otherwise oSQLs stays empty and the method returns
                    // ErrorNoRecordToUpdate.
                    if (oParms != null && oParms.Tables.Count > 0 && oParms.Tables[0].Rows.Count > 0)
                    {
                        // GetSetStatement turns the column/value pairs into a single set clause.
                        // It is passed the client time zone held on the baton.
                        sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParms);
                        oParmList = new List<string>();

                        // The order is significant: template 1061 receives the set clause as its
                        // first argument and the viewer type id as its second.
                        oParmList.Add(sSetStatement);
                        oParmList.Add(iViewerTypeId.ToString());

                        oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, 1061, oParmList));
                    }
                }

                #endregion

                if (oSQLs.Count > 0)
                {
                    // As in create, a non-successful execution leaves ErrorGeneral without adding
                    // a message here.
                    if (oDBManager.ExecuteSQL(oSQLs) ==
                        CEnumerator.ReturnCode.Successful)
                    {
                        eReturnCode = CEnumerator.ReturnCode.Successful;
                    }
                }
                else
                {
                    eReturnCode = CEnumerator.ReturnCode.ErrorNoRecordToUpdate;
                }
            }
            catch (Exception ex)
            {
                oMessagesList = new List<string>();
                oMessagesList.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, oMessagesList), "", -1, -1, "", 1, null,
                    CEnumerator.MessageType.Failure, null, CEnumerator.ReturnCode.ErrorGeneral);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                oDBManager = null;
                oSQLs = null;
                oMessagesList = null;
                oParms = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Runs SQL template 2076 with the viewer type id as its only argument. Null input and a
        /// validator result of ErrorGeneral return ErrorGeneral before any SQL is built.
        /// </summary>
        public CEnumerator.ReturnCode RemoveLiveCommentConfiguration(LiveCommentSessionConfig oLiveCommentSessionConfig)
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.ErrorGeneral;
            var oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> oSQLs = null;
            List<string> oMessagesList = null;
            List<string> oParmList = null;
            int iViewerTypeId = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBManager = new CDBManager(ref moBaton);
                var oTools = new CTools(ref moBaton);

                if (oLiveCommentSessionConfig == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 2), "", -1, -1, "", 1, null,
                        CEnumerator.MessageType.Failure, null, CEnumerator.ReturnCode.ErrorGeneral);
                    return eReturnCode;
                }

                if (ValidateRemoveLiveCommentConfiguration(oLiveCommentSessionConfig) == CEnumerator.ReturnCode.ErrorGeneral)
                {
                    return eReturnCode;
                }

                var oDocument = new CDocument(ref moBaton);
                oSQLs = new List<string>();

                // An unparseable id becomes 0 through TryParse, and "0" is then passed to the
                // template.
                int.TryParse(oLiveCommentSessionConfig.VIEWER_TYPE_ID.ToString(), out iViewerTypeId);
                oParmList = new List<string>();
                oParmList.Add(iViewerTypeId.ToString());

                oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, 2076, oParmList));
                // One statement has just been added, so this branch always runs. This method has
                // no ErrorNoRecordToUpdate outcome.
                if (oSQLs.Count > 0)
                {
                    if (oDBManager.ExecuteSQL(oSQLs) == CEnumerator.ReturnCode.Successful)
                    {
                        eReturnCode = CEnumerator.ReturnCode.Successful;
                    }
                }
            }
            catch (Exception ex)
            {
                // As in the other write methods, the exception text is wrapped in Document message
                // 1 and the result stays ErrorGeneral.
                oMessagesList = new List<string>();
                oMessagesList.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, oMessagesList), "", -1, -1, "", 1, null,
                    CEnumerator.MessageType.Failure, null, CEnumerator.ReturnCode.ErrorGeneral);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                oDBManager = null;
                oSQLs = null;
                oMessagesList = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Inserts one LIVE_COMMENT_OPERATION_LOG row containing a newly allocated log id, the
        /// operation as its integer value, the session id, the baton's workstation id and user id,
        /// the current time and a description. The description may be prefixed with the session
        /// name.
        /// </summary>
        public CEnumerator.ReturnCode LogOperation(CEnumerator.Document.Operations eOperation,
                                                               int iSessionId, string sDescription)
        {
            var oDiagnostics = new CDiagnostics(ref moBaton);

            CDBManager oDBManager = null;
            CTools oTools = null;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.ErrorGeneral;
            System.Data.DataSet oParms = null;
            List<string> oMessages = null;
            string sSQL = string.Empty;
            int iOperationLogId = 0;
            string sSessionName = string.Empty;

            // Created up front so the finally block always has an object to release, even if the
            // LoginFailed branch below never replaces it.
            var oDSSessionParms = new System.Data.DataSet();

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // Session ids below 1 are rejected before any database objects are created. For
                // example, 0 or -1 adds Document message 2 and returns ErrorGeneral.
                if (iSessionId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 2), "", -1, -1, "", 1, null,
                        CEnumerator.MessageType.Failure, null, CEnumerator.ReturnCode.ErrorGeneral);
                    return eReturnCode;
                }

                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                #region CompileDescription

                // For LoginFailed, the description is stored exactly as given. For every other
                // operation, SESSION_NAME is read from LIVE_COMMENT_SESSION where SESSION_ID
                // equals the given id.
                if (eOperation != CEnumerator.Document.Operations.LoginFailed)
                {
                    oDSSessionParms = new System.Data.DataSet();

                    CSQLManager.MakeParm(ref oDSSessionParms, "SESSION_ID", CEnumerator.DBManager.DataTypes.Numeric,
                        iSessionId.ToString(), CEnumerator.DBManager.DBOperators.EqualsOperator);

                    // For example, session 12 named Review with description "started" gives
                    // "Session(Review) started". If the lookup returns ErrorGeneral, the result is
                    // "Session started" instead.
                    if (oDBManager.GetFieldValue<string>("LIVE_COMMENT_SESSION", "SESSION_NAME", ref sSessionName, oDSSessionParms) ==
                        CEnumerator.ReturnCode.ErrorGeneral)
                    {
                        sDescription = "Session " + sDescription;
                    }
                    else
                    {
                        sDescription = "Session(" + sSessionName + ") " + sDescription;
                    }
                }

                #endregion

                oParms = new System.Data.DataSet();

                // The new log id comes from GetNextId using the LiveCommentSessionLog identifier
                // with argument 1. It is taken before the row is written, so a later failed insert
                // does not reuse it here.
                iOperationLogId = GetNextId(CEnumerator.Document.Identifiers.LiveCommentSessionLog, 1);

                CSQLManager.MakeParm(ref oParms, "OPERATION_LOG_ID", CEnumerator.DBManager.DataTypes.Numeric,
                     iOperationLogId.ToString(), CEnumerator.DBManager.DBOperators.EqualsOperator);
                CSQLManager.MakeParm(ref oParms, "OPERATION_TYPE", CEnumerator.DBManager.DataTypes.Numeric,
                    ((int)eOperation).ToString(), CEnumerator.DBManager.DBOperators.EqualsOperator);
                CSQLManager.MakeParm(ref oParms, "SESSION_ID", CEnumerator.DBManager.DataTypes.Numeric,
                    iSessionId.ToString(), CEnumerator.DBManager.DBOperators.EqualsOperator);
                // The IP_ADDRESS column is filled from the baton's msWorkStationID value.
                CSQLManager.MakeParm(ref oParms, "IP_ADDRESS", CEnumerator.DBManager.DataTypes.Varchar,
                    moBaton.msWorkStationID, CEnumerator.DBManager.DBOperators.EqualsOperator);
                CSQLManager.MakeParm(ref oParms, "USER_ID", CEnumerator.DBManager.DataTypes.Numeric,
                    moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualsOperator);
                // The timestamp comes from CTools.GetDate at second accuracy, formatted with
                // DATABASE_DATEFORMAT_OUT, and is typed Date.
                CSQLManager.MakeParm(ref oParms, "LOG_TIME", CEnumerator.DBManager.DataTypes.Date,
                     oTools.GetDate(CEnumerator.TimeAccuracy.Second, false, CEnumerator.Utilities.CustomDateFormat.DATABASE_DATEFORMAT_OUT),
                     CEnumerator.DBManager.DBOperators.EqualsOperator);
                CSQLManager.MakeParm(ref oParms, "DESCRIPTION", CEnumerator.DBManager.DataTypes.Varchar,
                     sDescription, CEnumerator.DBManager.DBOperators.EqualsOperator);
                sSQL = CSQLManager.GetSQL("LIVE_COMMENT_OPERATION_LOG", oParms);

                // Uses the single-statement ExecuteSQL overload. A failure adds LiveComment
                // message 26 and returns ErrorGeneral.
                if (oDBManager.ExecuteSQL(sSQL) != CEnumerator.ReturnCode.Successful)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.LiveComment, 26), "", -1, -1, "", 1, null,
                       CEnumerator.MessageType.Failure, null, CEnumerator.ReturnCode.ErrorGeneral);
                    return eReturnCode;
                }

                eReturnCode = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception ex)
            {
                // Unlike the configuration methods, exceptions here are reported with LiveComment
                // module message 1, not Document message 1.
                oMessages = new List<string>();
                oMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.LiveComment, 1, oMessages), "", -1, -1, "", 1, null,
                    CEnumerator.MessageType.Failure, null, CEnumerator.ReturnCode.ErrorGeneral);
                // Reassigned because eReturnCode may already be Successful if the exception occurs
                // after the assignment above.
                eReturnCode = CEnumerator.ReturnCode.ErrorGeneral;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                oDBManager = null;
                oParms = null;
                oTools = null;
                oMessages = null;
                oDSSessionParms = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Returns the configuration details for one viewer type as a DataResponse. The outcome is
        /// signalled through moBaton.Messages.ProcessStatus, not through a return code.
        /// </summary>
        public DataResponse GetLiveCommentSessionConfigDetails(GetLiveCommentSessionConfig getLiveCommentSessionConfig)
        {
            var oDiagnostics = new CDiagnostics(ref moBaton);

            CDBManager oDBManager = null;
            DataResponse oResponse = new DataResponse();
            List<string> oMessages = null;
            List<string> oFields = null;
            string sSQL = string.Empty;
            Dictionary<string, string> oOptionalSQLs = null;
            string sMessage = string.Empty;
            int iViewerTypeId = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // The token is copied before validation so that the response returned on the early
                // failure path still carries the caller's token.
                if (getLiveCommentSessionConfig != null)
                    oResponse.Token = getLiveCommentSessionConfig.Token;

                oDBManager = new CDBManager(ref moBaton);

                // A missing request, a null VIEWER_TYPE_ID or a value below 1 all fail. For
                // example, 0 adds Document message 2, sets ProcessStatus to ErrorGeneral and
                // returns the empty response.
                if (getLiveCommentSessionConfig == null
                    || (getLiveCommentSessionConfig.VIEWER_TYPE_ID == null || getLiveCommentSessionConfig.VIEWER_TYPE_ID < 1))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 2), "", -1, -1, "", 1, null,
                        CEnumerator.MessageType.Failure, null, CEnumerator.ReturnCode.ErrorGeneral);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.ErrorGeneral;
                    return oResponse;
                }

                // VIEWER_TYPE_ID has already been checked to be at least 1 here. Its text becomes
                // the only argument of SQL template 357.
                int.TryParse(getLiveCommentSessionConfig.VIEWER_TYPE_ID.ToString(), out iViewerTypeId);
                oFields = new List<string>();
                oFields.Add(iViewerTypeId.ToString());

                oOptionalSQLs = new Dictionary<string, string>();

                // The query is keyed "CONFIG_DETAILS" in the dictionary passed to GetData.
                oOptionalSQLs.Add("CONFIG_DETAILS", CSQLManager.GetSQL(CEnumerator.Modules.Document, 357, oFields));

                // The DataResponse returned by GetData replaces the one created at the top of the
                // method.
                oResponse = oDBManager.GetData(oOptionalSQLs);

                // Success is set once GetData returns, without inspecting what the response
                // contains.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Successful;
            }
            catch (Exception ex)
            {
                oMessages = new List<string>();
                oMessages.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, oMessages), "", -1, -1, "", 1, null,
                    CEnumerator.MessageType.Failure, null, CEnumerator.ReturnCode.ErrorGeneral);
                // The catch sets ProcessStatus to ErrorGeneral and returns whatever oResponse held
                // when the exception occurred.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.ErrorGeneral;

            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                oDBManager = null;
                oFields = null;
                oMessages = null;
            }
            return oResponse;
        }

        /// <summary>
        /// Used to retrieve LiveCommentSessionConfig List
        /// </summary>
        public DataResponse GetLiveCommentSessionConfigList(GetLiveCommentSessionConfig getLiveCommentSessionConfig)
        {
            // Follows the same flow as the details method, with template 356 and the key
            // "CONFIG_LIST".
            var oDiagnostics = new CDiagnostics(ref moBaton);

            CDBManager oDBManager = null;
            DataResponse oResponse = new DataResponse();
            List<string> oMessages = null;
            List<string> oFields = null;
            Dictionary<string, string> oOptionalSQLs = null;
            string sMessage = string.Empty;
            string sNote = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // The token is copied first, as in the details method, so an early return still
                // echoes it.
                if (getLiveCommentSessionConfig != null)
                    oResponse.Token = getLiveCommentSessionConfig.Token;

                oDBManager = new CDBManager(ref moBaton);

                // A null request only sets ProcessStatus to ErrorGeneral. Unlike the details
                // method, it adds no message to moBaton.Messages.
                if (getLiveCommentSessionConfig == null)
                {
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.ErrorGeneral;
                    return oResponse;
                }
                // Template 356 is given an empty argument list, so nothing in the request apart
                // from its Token affects the query.
                oFields = new List<string>();
                oOptionalSQLs = new Dictionary<string, string>();
                oOptionalSQLs.Add("CONFIG_LIST", CSQLManager.GetSQL(CEnumerator.Modules.Document, 356, oFields));

                // The response from GetData replaces the one created above, and ProcessStatus is
                // then set to Successful regardless of its contents.
                oResponse = oDBManager.GetData(oOptionalSQLs);

                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Successful;
            }
            catch (Exception ex)
            {
                oMessages = new List<string>();
                oMessages.Add(ex.Message);

                // Exceptions are reported as Document message 1, and ProcessStatus is set to
                // ErrorGeneral.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, oMessages), "", -1, -1, "", 1, null,
                    CEnumerator.MessageType.Failure, null, CEnumerator.ReturnCode.ErrorGeneral);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.ErrorGeneral;

            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                oDBManager = null;
                oFields = null;
                oMessages = null;
            }
            return oResponse;
        }

        #endregion
    }
}
