/*
 * Checks a live-comment session configuration before it is updated or removed. Each failure is
 * reported as a message added to the shared moBaton, and RC_Success is returned only when every
 * check passes. The update check counts rows through CDBManager, once in the template table and
 * once in the session config table. Failures there accumulate as messages, but a null config or an
 * undefined transmittal value returns at once. The remove check only rejects a null config. Both
 * methods bracket their work with diagnosis start and end calls, and both turn an exception into
 * message 1 while leaving RC_Unknown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Reflection;
using System.Data.SqlTypes;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_DataContract.Document;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_FileManager;
using Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CDocument
    {
        #region Private Methods

        /// <summary>
        /// Returns RC_Unknown on any failure, so callers read moBaton.Messages for the reasons.
        /// bValidConfiguration lets the template and default-viewer checks both run, so both
        /// messages can be reported together.
        /// </summary>
        private CEnumerator.ReturnCode ValidateUpdateLiveCommentConfiguration(LiveCommentSessionConfig oLiveCommentSessionConfig)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.RC_Unknown;
            CDBManager oDBManager = null;
            DataSet oDataSet = null;
            List<string> oParms = null;
            Boolean bValidConfiguration = true;
            int validTransmittalCCResources = -1;

            try
            {
                // Paired with DT_End in finally, so early returns and exceptions still close the
                // diagnosis.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DT_Start);

                oDBManager = new CDBManager(ref moBaton);

                // Rejected with message 2 before any property of the config is read.
                if (oLiveCommentSessionConfig == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 2), "");
                    return iReturnCode;
                }

                // Check if selected template ID is valid.
                if ((oLiveCommentSessionConfig.NUMBERING_TEMPLATE_ID != null && oLiveCommentSessionConfig.NUMBERING_TEMPLATE_ID > 0))
                {
                    oDataSet = new DataSet();
                    // The ID is sent as a CHAR string, so ID 12 is matched as "12". Zero matching
                    // rows in NGEN_TEMPLATE_MASTER fails the check.
                    CSQLManager.MakeParm(ref oDataSet, "TEMPLATE_ID", CEnumerator.DBManager.DataTypes.CHAR, oLiveCommentSessionConfig.NUMBERING_TEMPLATE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.ET);
                    if (oDBManager.GetRowCount("NGEN_TEMPLATE_MASTER", "TEMPLATE_ID", oDataSet) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 455), "");
                        bValidConfiguration = false;
                    }
                }
                // Check if numbering can be enabled for the selected viewer
                else if (oLiveCommentSessionConfig.NUMBERING_TEMPLATE_ID != null && oLiveCommentSessionConfig.VIEWER_TYPE_ID != (int)CEnumerator.Document.LiveCommentViewer.PDF)
                {
                    // Reached only when a template ID is set but is zero or negative. ID 0 with a
                    // non-PDF viewer fails here, ID 0 with PDF passes, and a null ID skips both
                    // template checks whatever the viewer.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 457), "");
                    bValidConfiguration = false;
                }

                // Check if configuration is default for the viewer and there's more than one default for that viewer.
                if (oLiveCommentSessionConfig.IS_DEFAULT_VIEWER == 1)
                {
                    // A fresh DataSet keeps the TEMPLATE_ID parameter from the earlier query out
                    // of this count.
                    oDataSet = new DataSet();
                    // NotEqualTo leaves out this config's own viewer type, as the create check does.
                    CSQLManager.MakeParm(ref oDataSet, "VIEWER_TYPE_ID", CEnumerator.DBManager.DataTypes.CHAR, oLiveCommentSessionConfig.VIEWER_TYPE_ID.ToString(), CEnumerator.DBManager.DBOperators.NotEqualTo);
                    CSQLManager.MakeParm(ref oDataSet, "IS_DEFAULT_VIEWER", CEnumerator.DBManager.DataTypes.CHAR, oLiveCommentSessionConfig.IS_DEFAULT_VIEWER.ToString(), CEnumerator.DBManager.DBOperators.ET);
                    // Any row of another viewer flagged as default fails the check; the config's
                    // own stored row is not counted.
                    if (oDBManager.GetRowCount("CONFIG_LIVE_COMMENT_SESSION", "VIEWER_TYPE_ID", oDataSet) > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 488), "");
                        bValidConfiguration = false;
                    }
                }

                // Checked even after earlier failures. An undefined value returns at once with
                // message 469, which can follow 455, 457 or 488 already added.
                validTransmittalCCResources = oLiveCommentSessionConfig.INVITE_TRANSMITTAL_CC_RESOURCES;
                if (!Enum.IsDefined(typeof(CEnumerator.Document.SessionTransmittalCCResource), validTransmittalCCResources))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 469), "");
                    return iReturnCode;
                }

                if (bValidConfiguration)
                {
                    // Success is set only here, after all checks. Any earlier return or exception
                    // keeps RC_Unknown.
                    iReturnCode = CEnumerator.ReturnCode.RC_Success;
                }

            }
            catch (Exception oException)
            {
                // The exception text becomes the single parameter of message 1, and iReturnCode
                // stays RC_Unknown.
                oParms = new List<string>();
                oParms.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, oParms), "");
            }
            finally
            {
                // Runs after the early returns as well as the final one.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DT_End);
                oDiagnostics = null;
                oDBManager = null;
                oParms = null;
                oDataSet = null;
            }

            return iReturnCode;

        }

        /// <summary>
        /// Only a null config is rejected. Any non-null config gets RC_Success with no database
        /// lookup.
        /// </summary>
        private CEnumerator.ReturnCode ValidateRemoveLiveCommentConfiguration(LiveCommentSessionConfig oLiveCommentSessionConfig)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.RC_Unknown;
            CDBManager oDBManager = null;
            List<string> oParms = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DT_Start);

                oDBManager = new CDBManager(ref moBaton);

                if (oLiveCommentSessionConfig == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 2), "");
                    return iReturnCode;
                }

                // Reached only for a non-null config, with no further checks.
                iReturnCode = CEnumerator.ReturnCode.RC_Success;

            }
            catch (Exception oException)
            {
                oParms = new List<string>();
                oParms.Add(oException.Message);
                // As in the update check, an exception yields message 1 carrying its text and
                // leaves RC_Unknown.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, oParms), "");
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DT_End);
                oDiagnostics = null;
                oDBManager = null;
                oParms = null;
            }

            return iReturnCode;

        }
        #endregion
    }
}
