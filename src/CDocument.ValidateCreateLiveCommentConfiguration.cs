/*
 * Validates three live comment operations before they are carried out: closing a session, revising
 * a session and creating a session configuration. Each validator opens a diagnostics scope and
 * checks the incoming object. It then queries the database through CDBManager, either with row
 * counts over parameter sets built by CSQLManager.MakeParm or with statements taken from the SQL
 * bank. Each problem it finds adds an error to the shared moBaton.Messages collection and leads to
 * Failure, and Success comes only when every check passes. An exception is caught and recorded as
 * a general exception message, and the finally block closes the diagnostics scope on every exit
 * path, including the early returns.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Document;
using Wrench_SQLBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_Utilities;
using System.Reflection;

using Wrench_DataContract;
using Wrench_MessageBank;

#endregion

namespace PelvaNix
{
    public partial class CDocument
    {
        #region Live Comment Session

        #region private methods

        /// <summary>
        /// Returns Success only when the session id is a positive integer, the calling user holds
        /// the LC_MST resource type on that session, and the session is not already CLOSED. The
        /// checks run in that order and each failure returns at once, so only the first failing
        /// check is reported.
        /// </summary>
        private CEnumerator.ReturnCode ValidateCloseLiveCommentSession(LiveCommentSessions oLiveCommentSessions)
        {
            // The BizLogic trigger at the start of the try block and ExitScope in finally bracket
            // the diagnostics for this method.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Starts as Failure and is switched to Success only at the end of the try block, so
            // every early return and the catch path report Failure.
            CEnumerator.ReturnCode iCallStatus = CEnumerator.ReturnCode.Failure;
            CDBManager oDBManager = null;
            DataSet oDataSet = null;
            List<string> lstParam = null;

            bool IsValidated = true;
            int iSessionId = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLogic);

                oDBManager = new CDBManager(ref moBaton);

                // Null checks come first, so the short-circuit && never reads SESSION_ID from a
                // null object. SESSION_ID is turned into text and must parse as a whole number of
                // at least 1. For example, 0, a negative value or text that is not a number all
                // fail here and produce OB_INVALID_OBJECT.
                if (!(oLiveCommentSessions != null && oLiveCommentSessions.LiveCommentSession != null
                    && int.TryParse(Convert.ToString(oLiveCommentSessions.LiveCommentSession.SESSION_ID), out iSessionId)
                    && iSessionId >= 1))
                {
                    // Errors are added to the shared baton rather than thrown, so the caller must
                    // read moBaton.Messages to learn why Failure was returned.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, Convert.ToInt32(CEnumerator.Document.DocumentMsgs.OB_INVALID_OBJECT), null),
                                         "",
                                         -1,
                                         -1,
                                         "",
                                         1,
                                         null,
                                         CEnumerator.MessageType.Error,
                                         null,
                                         CEnumerator.ReturnCode.Failure,
                                         null);
                    return iCallStatus;
                }

                oDataSet = new DataSet();
                // The three parameters together filter the count to LIVE_COMMENT_SESSION_RESOURCES
                // rows for this session that belong to the current user (moBaton.iUserId) with
                // resource type LC_MST. With no such row, the caller may not close the session.
                CSQLManager.MakeParm(ref oDataSet, "SESSION_ID", CEnumerator.DBManager.DataTypes.INT, Convert.ToString(oLiveCommentSessions.LiveCommentSession.SESSION_ID), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDataSet, "USER_ID", CEnumerator.DBManager.DataTypes.INT, Convert.ToString(moBaton.iUserId), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDataSet, "RESOURCE_TYPE", CEnumerator.DBManager.DataTypes.INT, Convert.ToString(Convert.ToInt32(CEnumerator.UserType.LC_MST)), CEnumerator.DBManager.DBOperators.EqualTo);
                if (oDBManager.GetRowCount("LIVE_COMMENT_SESSION_RESOURCES", "SESSION_ID", oDataSet) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, Convert.ToInt32(CEnumerator.Document.DocumentMsgs.OB_ONLY_MST), null),
                                         "",
                                         -1,
                                         -1,
                                         "",
                                         1,
                                         null,
                                         CEnumerator.MessageType.Error,
                                         null,
                                         CEnumerator.ReturnCode.Failure,
                                         null);
                    return iCallStatus;
                }

                // A fresh DataSet is needed because MakeParm adds to the set it is given. Reusing
                // the previous one would carry the user and resource filters into this count as
                // well.
                oDataSet = new DataSet();
                CSQLManager.MakeParm(ref oDataSet, "SESSION_ID", CEnumerator.DBManager.DataTypes.INT, Convert.ToString(oLiveCommentSessions.LiveCommentSession.SESSION_ID), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDataSet, "SESSION_STATUS", CEnumerator.DBManager.DataTypes.INT, Convert.ToString(Convert.ToInt32(CEnumerator.Document.LiveCommentSessionStatus.CLOSED)), CEnumerator.DBManager.DBOperators.EqualTo);
                // Any row for this session id whose status is CLOSED means the session was already
                // closed, so closing it again is refused with OB_SESS_ALREADY_CLOSED.
                if (oDBManager.GetRowCount("LIVE_COMMENT_SESSION", "SESSION_ID", oDataSet) > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, Convert.ToInt32(CEnumerator.Document.DocumentMsgs.OB_SESS_ALREADY_CLOSED), null),
                                         "",
                                         -1,
                                         -1,
                                         "",
                                         1,
                                         null,
                                         CEnumerator.MessageType.Error,
                                         null,
                                         CEnumerator.ReturnCode.Failure,
                                         null);
                    return iCallStatus;
                }

                // Reached only when none of the checks above returned early.
                if (IsValidated == true)
                {
                    iCallStatus = CEnumerator.ReturnCode.Success;
                }

            }
            catch (Exception ex)
            {
                // The exception text is passed as the message parameter so that it appears in the
                // GeneralException message. iCallStatus is still Failure because the Success
                // assignment is the last step of the try block.
                lstParam = new List<string>();
                lstParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, Convert.ToInt32(CEnumerator.Common.MessageHandler.GeneralException), lstParam),
                                        "",
                                        -1,
                                        -1,
                                        "",
                                        1,
                                        null,
                                        CEnumerator.MessageType.Error,
                                        null,
                                        CEnumerator.ReturnCode.Failure,
                                        null);
            }
            finally
            {
                // Closes the diagnostics scope opened with the BizLogic trigger. Because it sits
                // in finally, it also runs after the early returns inside the try block.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitScope);
                oDiagnostics = null;
                oDBManager = null;
                lstParam = null;
                oDataSet = null;
            }

            return iCallStatus;
        }


        /// <summary>
        /// Returns Success only when the session id is a positive integer, the current user holds
        /// the LC_MST resource on the session, and neither the upload-failure query nor the
        /// print-failure query from the SQL bank returns a row for the session. Unlike the close
        /// validator, this one reports the resource failure as OB_USER_NO_REVISE_ACCESS and does
        /// not check the session status.
        /// </summary>
        private CEnumerator.ReturnCode ValidateReviseLiveCommentSession(LiveCommentSessions oLiveCommentSessions)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iCallStatus = CEnumerator.ReturnCode.Failure;
            CDBManager oDBManager = null;
            DataSet oDataSet = null;
            List<string> lstParam = null;

            bool IsValidated = true;
            int iSessionId = -1;
            DataSet dsData = null;
            List<string> lstParams = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLogic);

                oDBManager = new CDBManager(ref moBaton);

                // Uses the same session id rule as the close validator: the id must be a positive
                // integer, and null objects are rejected before SESSION_ID is read.
                if (!(oLiveCommentSessions != null && oLiveCommentSessions.LiveCommentSession != null
                    && int.TryParse(Convert.ToString(oLiveCommentSessions.LiveCommentSession.SESSION_ID), out iSessionId)
                    && iSessionId >= 1))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, Convert.ToInt32(CEnumerator.Document.DocumentMsgs.OB_INVALID_OBJECT), null),
                                         "",
                                         -1,
                                         -1,
                                         "",
                                         1,
                                         null,
                                         CEnumerator.MessageType.Error,
                                         null,
                                         CEnumerator.ReturnCode.Failure,
                                         null);
                    return iCallStatus;
                }

                oDataSet = new DataSet();
                // A fresh parameter set for the ownership count, with the same filter as the close
                // validator but its own error message.
                CSQLManager.MakeParm(ref oDataSet, "SESSION_ID", CEnumerator.DBManager.DataTypes.INT, Convert.ToString(oLiveCommentSessions.LiveCommentSession.SESSION_ID), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDataSet, "USER_ID", CEnumerator.DBManager.DataTypes.INT, Convert.ToString(moBaton.iUserId), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDataSet, "RESOURCE_TYPE", CEnumerator.DBManager.DataTypes.INT, Convert.ToString(Convert.ToInt32(CEnumerator.UserType.LC_MST)), CEnumerator.DBManager.DBOperators.EqualTo);
                if (oDBManager.GetRowCount("LIVE_COMMENT_SESSION_RESOURCES", "SESSION_ID", oDataSet) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, Convert.ToInt32(CEnumerator.Document.DocumentMsgs.OB_USER_NO_REVISE_ACCESS), null),
                                         "",
                                         -1,
                                         -1,
                                         "",
                                         1,
                                         null,
                                         CEnumerator.MessageType.Error,
                                         null,
                                         CEnumerator.ReturnCode.Failure,
                                         null);
                    return iCallStatus;
                }

                dsData = new DataSet();
                lstParams = new List<string>();
                // The session id is the only entry in the parameter list handed to GetSQL along
                // with the OB_VALIDATE_DOC_UPLOAD_FAILED entry to build the statement. The first
                // check has already confirmed that the id is numeric.
                lstParams.Add(Convert.ToString(oLiveCommentSessions.LiveCommentSession.SESSION_ID));
                dsData = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, Convert.ToInt32(CEnumerator.Document.SQLBank.OB_VALIDATE_DOC_UPLOAD_FAILED), lstParams), false);
                // The result is read only for the presence of rows. A null result or a result with
                // no tables counts as no rows. One or more rows in the first table means a failed
                // upload exists for the session, and the revision is refused.
                if (dsData != null && dsData.Tables.Count > 0 && dsData.Tables[0].Rows.Count > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, Convert.ToInt32(CEnumerator.Document.DocumentMsgs.OB_VALIDATE_UPLOAD_FAILED), null),
                                         "",
                                         -1,
                                         -1,
                                         "",
                                         1,
                                         null,
                                         CEnumerator.MessageType.Error,
                                         null,
                                         CEnumerator.ReturnCode.Failure,
                                         null);
                    return iCallStatus;
                }

                dsData = new DataSet();
                // A new list is built so the print query receives only the session id, not a
                // second entry appended to the upload query's list.
                lstParams = new List<string>();
                lstParams.Add(Convert.ToString(oLiveCommentSessions.LiveCommentSession.SESSION_ID));
                dsData = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, Convert.ToInt32(CEnumerator.Document.SQLBank.OB_VALIDATE_PRINT_FAILED), lstParams), false);
                // As with the upload check, any row in the first table blocks the revision with
                // OB_VALIDATE_PRINT_FAILED.
                if (dsData != null && dsData.Tables.Count > 0 && dsData.Tables[0].Rows.Count > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, Convert.ToInt32(CEnumerator.Document.DocumentMsgs.OB_VALIDATE_PRINT_FAILED), null),
                                         "",
                                         -1,
                                         -1,
                                         "",
                                         1,
                                         null,
                                         CEnumerator.MessageType.Error,
                                         null,
                                         CEnumerator.ReturnCode.Failure,
                                         null);
                    return iCallStatus;
                }

                if (IsValidated == true)
                {
                    iCallStatus = CEnumerator.ReturnCode.Success;
                }

            }
            catch (Exception ex)
            {
                // The exception text becomes the parameter of the GeneralException message, and
                // the result stays Failure.
                lstParam = new List<string>();
                lstParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, Convert.ToInt32(CEnumerator.Common.MessageHandler.GeneralException), lstParam),
                                        "",
                                        -1,
                                        -1,
                                        "",
                                        1,
                                        null,
                                        CEnumerator.MessageType.Error,
                                        null,
                                        CEnumerator.ReturnCode.Failure,
                                        null);
            }
            finally
            {
                // Runs on every exit, including the early returns, and pairs ExitScope with the
                // BizLogic trigger at entry.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitScope);
                oDiagnostics = null;
                oDBManager = null;
                lstParam = null;
                oDataSet = null;
                dsData = null;
                lstParams = null;

            }

            return iCallStatus;
        }

        /// <summary>
        /// Returns Success only when all of the following hold: the configuration object is
        /// present, and no configuration yet exists for its VIEWER_TYPE_ID. The viewer type must
        /// exist, the transmittal cc setting must be a defined enum value, the numbering template
        /// rule must hold, and no other viewer type may already be the default. Some failures
        /// return at once, while the template and default-viewer checks only clear IsValidated and
        /// let later checks run, so one call can add several messages.
        /// </summary>
        private CEnumerator.ReturnCode ValidateCreateLiveCommentConfiguration(LiveCommentSessionConfig oLiveCommentSessionConfig)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iCallStatus = CEnumerator.ReturnCode.Failure;
            CDBManager oDBManager = null;
            DataSet oDataSet = null;
            List<string> lstParam = null;

            bool IsValidated = true;
            // Holds INVITE_TRANSMITTAL_CC_RESOURCES as an int so that it can be checked against
            // the enum's declared values.
            int iAccessTypeDefinedInLogic = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLogic);

                oDBManager = new CDBManager(ref moBaton);

                // A null configuration is rejected before any of its properties is read.
                if (oLiveCommentSessionConfig == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, Convert.ToInt32(CEnumerator.Document.DocumentMsgs.OB_INVALID_OBJECT), null),
                                         "",
                                         -1,
                                         -1,
                                         "",
                                         1,
                                         null,
                                         CEnumerator.MessageType.Error,
                                         null,
                                         CEnumerator.ReturnCode.Failure,
                                         null);
                    return iCallStatus;
                }

                oDataSet = new DataSet();
                // Only one configuration may exist per viewer type. Any existing
                // CONFIG_LIVE_COMMENT_SESSION row with this VIEWER_TYPE_ID stops creation at once
                // with OB_VIEWER_ALREADY_EXISTS.
                CSQLManager.MakeParm(ref oDataSet, "VIEWER_TYPE_ID", CEnumerator.DBManager.DataTypes.INT, Convert.ToString(oLiveCommentSessionConfig.VIEWER_TYPE_ID), CEnumerator.DBManager.DBOperators.EqualTo);
                if (oDBManager.GetRowCount("CONFIG_LIVE_COMMENT_SESSION", "VIEWER_TYPE_ID", oDataSet) > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, Convert.ToInt32(CEnumerator.Document.DocumentMsgs.OB_VIEWER_ALREADY_EXISTS), null),
                                         "",
                                         -1,
                                         -1,
                                         "",
                                         1,
                                         null,
                                         CEnumerator.MessageType.Error,
                                         null,
                                         CEnumerator.ReturnCode.Failure,
                                         null);
                    return iCallStatus;
                }

                // A template id counts as given only when it has a value above zero. For example,
                // null, 0 or -5 all go to the else branch, where only the PRIVATE viewer type may
                // go without a template.
                if (oLiveCommentSessionConfig.NUMBERING_TEMPLATE_ID != null && oLiveCommentSessionConfig.NUMBERING_TEMPLATE_ID > 0)
                {
                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "TEMPLATE_ID", CEnumerator.DBManager.DataTypes.INT, Convert.ToString(Convert.ToInt32(oLiveCommentSessionConfig.NUMBERING_TEMPLATE_ID)), CEnumerator.DBManager.DBOperators.EqualTo);
                    // A given template id must match a row in NGEN_TEMPLATE_MASTER. A miss records
                    // OB_NOT_NGEN_TEMPLATE but does not return, so the viewer type, cc resource
                    // and default viewer checks still run and may add their own messages.
                    if (oDBManager.GetRowCount("NGEN_TEMPLATE_MASTER", "TEMPLATE_ID", oDataSet) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, Convert.ToInt32(CEnumerator.Document.DocumentMsgs.OB_NOT_NGEN_TEMPLATE), null),
                                         "",
                                         -1,
                                         -1,
                                         "",
                                         1,
                                         null,
                                         CEnumerator.MessageType.Error,
                                         null,
                                         CEnumerator.ReturnCode.Failure,
                                         null);
                        IsValidated = false;
                    }
                }
                else
                {
                    // Viewer types other than PRIVATE require a numbering template, and this
                    // failure also only clears IsValidated. For example, a non-private
                    // VIEWER_TYPE_ID with a null template gives OB_NULL_TEMPLATEID. If that viewer
                    // type is then missing from LIVE_COMMENT_VIEWER_TYPES, the call returns with
                    // both messages recorded.
                    if (oLiveCommentSessionConfig.VIEWER_TYPE_ID != Convert.ToInt32(CEnumerator.Document.LiveCommentViewerType.PRIVATE))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, Convert.ToInt32(CEnumerator.Document.DocumentMsgs.OB_NULL_TEMPLATEID), null),
                                         "",
                                         -1,
                                         -1,
                                         "",
                                         1,
                                         null,
                                         CEnumerator.MessageType.Error,
                                         null,
                                         CEnumerator.ReturnCode.Failure,
                                         null);
                        IsValidated = false;
                    }
                }

                // The viewer type must exist in LIVE_COMMENT_VIEWER_TYPES. This check returns at
                // once, skipping the cc resource and default viewer checks.
                oDataSet = new DataSet();
                CSQLManager.MakeParm(ref oDataSet, "VIEWER_TYPE_ID", CEnumerator.DBManager.DataTypes.INT, Convert.ToString(oLiveCommentSessionConfig.VIEWER_TYPE_ID), CEnumerator.DBManager.DBOperators.EqualTo);
                if (oDBManager.GetRowCount("LIVE_COMMENT_VIEWER_TYPES", "VIEWER_TYPE_ID", oDataSet) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, Convert.ToInt32(CEnumerator.Document.DocumentMsgs.OB_VIEWER_NOT_EXISTS), null),
                                         "",
                                         -1,
                                         -1,
                                         "",
                                         1,
                                         null,
                                         CEnumerator.MessageType.Error,
                                         null,
                                         CEnumerator.ReturnCode.Failure,
                                         null);
                    return iCallStatus;
                }

                // Validate Transmittal Invite cc resources
                iAccessTypeDefinedInLogic = oLiveCommentSessionConfig.INVITE_TRANSMITTAL_CC_RESOURCES;
                // Enum.IsDefined with an int is true only when the int equals the value of a
                // declared SessionTransmittalCCResource member. Any other number is rejected,
                // including a sum of two members' values that is not itself declared.
                if (!Enum.IsDefined(typeof(CEnumerator.Document.SessionTransmittalCCResource), iAccessTypeDefinedInLogic))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, Convert.ToInt32(CEnumerator.Document.DocumentMsgs.OB_INVALID_CC_RESOURCE), null),
                                         "",
                                         -1,
                                         -1,
                                         "",
                                         1,
                                         null,
                                         CEnumerator.MessageType.Error,
                                         null,
                                         CEnumerator.ReturnCode.Failure,
                                         null);
                    return iCallStatus;
                }


                // Only a configuration marked as default needs the uniqueness check. Any value
                // other than SQLBoolean.TRUE skips it.
                if (oLiveCommentSessionConfig.IS_DEFAULT_VIEWER == Convert.ToInt32(CEnumerator.Assistance.SQLBoolean.TRUE))
                {
                    oDataSet = new DataSet();
                    // The filter counts configurations for other viewer types that are also marked
                    // default, with NotEqualTo excluding the viewer type being created. This keeps
                    // the default viewer unique. A match records OB_DEFAULT_VIEWER_ALREADY_EXISTS
                    // and clears IsValidated.
                    CSQLManager.MakeParm(ref oDataSet, "VIEWER_TYPE_ID", CEnumerator.DBManager.DataTypes.INT, Convert.ToString(oLiveCommentSessionConfig.VIEWER_TYPE_ID), CEnumerator.DBManager.DBOperators.NotEqualTo);
                    CSQLManager.MakeParm(ref oDataSet, "IS_DEFAULT_VIEWER", CEnumerator.DBManager.DataTypes.INT, Convert.ToString(oLiveCommentSessionConfig.IS_DEFAULT_VIEWER), CEnumerator.DBManager.DBOperators.EqualTo);
                    if (oDBManager.GetRowCount("CONFIG_LIVE_COMMENT_SESSION", "VIEWER_TYPE_ID", oDataSet) > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, Convert.ToInt32(CEnumerator.Document.DocumentMsgs.OB_DEFAULT_VIEWER_ALREADY_EXISTS), null),
                                         "",
                                         -1,
                                         -1,
                                         "",
                                         1,
                                         null,
                                         CEnumerator.MessageType.Error,
                                         null,
                                         CEnumerator.ReturnCode.Failure,
                                         null);
                        IsValidated = false;
                    }
                }

                // IsValidated is false if the template check or the default viewer check failed,
                // so those non-returning failures still end in Failure.
                if (IsValidated == true)
                {
                    iCallStatus = CEnumerator.ReturnCode.Success;
                }

            }
            catch (Exception ex)
            {
                // The exception text is carried into the GeneralException message. The Success
                // assignment is never reached, so Failure is returned.
                lstParam = new List<string>();
                lstParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, Convert.ToInt32(CEnumerator.Common.MessageHandler.GeneralException), lstParam),
                                        "",
                                        -1,
                                        -1,
                                        "",
                                        1,
                                        null,
                                        CEnumerator.MessageType.Error,
                                        null,
                                        CEnumerator.ReturnCode.Failure,
                                        null);
            }
            finally
            {
                // Closes the diagnostics scope on every exit, including the early returns taken
                // when a check fails at once.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitScope);
                oDiagnostics = null;
                oDBManager = null;
                lstParam = null;
                oDataSet = null;
            }

            return iCallStatus;
        }

        #endregion private methods

        #endregion Live Comment Session
    }
}
