/*
 * Checks that a list of object IDs of a supported type exists in the database, then runs the
 * cache-management step that depends on that check. The validation method rejects an empty list or
 * an unsupported object type. For each supported type it queries rows for the comma-joined IDs and
 * compares the row count with the ID count, recording a message on the shared moBaton for each
 * failure. The management method calls the validation first and stops with SystemError if it
 * fails; otherwise it executes whatever SQL statements it has collected. Both methods log start
 * and exit diagnosis and turn any exception into a system-error message instead of throwing.
 */
#region Using Directives

using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_Utilities;
using System;

using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.OleDb;
using Ctrl = System.Web.UI.Control;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using System.Web.Configuration;
using System.Net.Mail;

using System.DirectoryServices;
using Microsoft.CSharp.RuntimeBinder;
using Wrench_DataContract;
using System.Dynamic;

using Newtonsoft.Json;
using PelvaNix;

#endregion

namespace PelvaNix
{
    #region CPersonalFolder
    public partial class CPersonalFolder
    {
        /// <summary>
        /// Method to Validate Personal Folder Structure data
        /// </summary>
        /// <param name="ObjectType"></param>
        /// <param name="liObjectIDs"></param>
        /// <returns></returns>
        public Wrench_Shared.CEnumerator.ReturnCode ValidatManagePersonalFolderStructureCache(CEnumerator.Objects ObjectType, List<int> liObjectIDs)
        {
            // Starts at SystemError, so every early return and every caught exception reports
            // failure; only the final success check changes it.
            Wrench_Utilities.CDiagnostics lDiagnostics = new CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode lReturnCode = CEnumerator.ReturnCode.SystemError;
            Wrench_Utilities.CDBManager lDBManager = null;

            List<string> lMessageParams = null;

            List<string> Val1 = null;
            // Starts true and is cleared by any count mismatch, so a type whose query yields no
            // tables (or a null DataSet) still counts as valid.
            bool lHasExistResult = true;
            DataSet ds = null;
            try
            {
                lDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                lDBManager = new CDBManager(ref moBaton);
                // A null or empty list is rejected with BizLogic message 2 before any query runs,
                // which also means later branches never see an empty list.
                if (liObjectIDs == null || liObjectIDs.Count() == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2, null), string.Empty, -1, -1, string.Empty, (int)CEnumerator.eMessageState.NOTDISPLAYED, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.SystemError);
                    return lReturnCode;
                }
                else if (ObjectType != CEnumerator.Objects.EmailAccount && ObjectType != CEnumerator.Objects.PublishFormat && ObjectType != CEnumerator.Objects.EmailSender && ObjectType != CEnumerator.Objects.MenuIcons)
                {
                    // Only EmailAccount, PublishFormat, EmailSender and MenuIcons get past this
                    // point; any other type adds BizLogic message 8 and returns SystemError.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 8, null), string.Empty, -1, -1, string.Empty, (int)CEnumerator.eMessageState.NOTDISPLAYED, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.SystemError);
                    return lReturnCode;
                }
                else
                {
                    // The three type checks below are mutually exclusive because ObjectType has a
                    // single value, so at most one query runs per call. MenuIcons matches none of
                    // them, so with a non-empty list it succeeds without a query.
                    if (ObjectType == CEnumerator.Objects.EmailAccount && liObjectIDs != null && liObjectIDs.Count > 0)
                    {
                        Val1 = new List<string>();
                        // All IDs go into one parameter as a comma-separated string, e.g. [3,7,9]
                        // becomes "3,7,9", which the SQL template receives as its only value.
                        Val1.Add(string.Join(",", liObjectIDs));
                        ds = lDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, (int)CEnumerator.ModuleKeys.SQL.GetVersionReadIncomingEmailAccountInfoByVersionIDs, Val1), false);
                        if (ds != null && ds.Tables.Count > 0)
                        {
                            // Existence is judged by count only. IDs [3,7,9] need exactly three
                            // rows in the first table; two rows add PersonalFolder message 32 and
                            // mark the result as failed.
                            if (ds.Tables[0].Rows.Count.Equals(liObjectIDs.Count) == false)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, 32, null), string.Empty, -1, -1, string.Empty, (int)CEnumerator.eMessageState.NOTDISPLAYED, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.SystemError);
                                lHasExistResult = false;
                            }
                        }
                    }

                    // Same count check against the format query; a mismatch adds PersonalFolder
                    // message 33.
                    if (ObjectType == CEnumerator.Objects.PublishFormat && liObjectIDs != null && liObjectIDs.Count > 0)
                    {
                        Val1 = new List<string>();
                        Val1.Add(string.Join(",", liObjectIDs));
                        ds = lDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, (int)CEnumerator.ModuleKeys.SQL.GetVersionReadFormatIDByVersionIDs, Val1), false);
                        if (ds != null && ds.Tables.Count > 0)
                        {
                            if (ds.Tables[0].Rows.Count.Equals(liObjectIDs.Count) == false)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, 33, null), string.Empty, -1, -1, string.Empty, (int)CEnumerator.eMessageState.NOTDISPLAYED, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.SystemError);
                                lHasExistResult = false;
                            }
                        }
                    }

                    // This query is fetched from the Email module's SQL set instead of
                    // PersonalFolder; a mismatch adds PersonalFolder message 281.
                    if (ObjectType == CEnumerator.Objects.EmailSender && liObjectIDs != null && liObjectIDs.Count > 0)
                    {
                        Val1 = new List<string>();
                        Val1.Add(string.Join(",", liObjectIDs));
                        ds = lDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Email, (int)CEnumerator.ModuleKeys.SQL.GetVersionReadOutgoingEmailAccountInfoBySenderIDs, Val1), false);
                        if (ds != null && ds.Tables.Count > 0)
                        {
                            if (ds.Tables[0].Rows.Count.Equals(liObjectIDs.Count) == false)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, 281, null), string.Empty, -1, -1, string.Empty, (int)CEnumerator.eMessageState.NOTDISPLAYED, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.SystemError);
                                lHasExistResult = false;
                            }
                        }
                    }

                    // Success is set only here, after the single applicable check has run, so a
                    // recorded mismatch leaves the SystemError default in place.
                    if (lHasExistResult == true)
                    {
                        lReturnCode = CEnumerator.ReturnCode.Successfull;
                    }
                }
            }
            catch (Exception lxError)
            {
                // The exception text becomes the single parameter of the BizLogic system-error
                // message, and lReturnCode stays SystemError.
                lMessageParams = new List<string>();
                lMessageParams.Add(lxError.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.ModuleKeys.ValidationMessage.SystemError, lMessageParams), string.Empty, -1, -1, string.Empty, (int)CEnumerator.eMessageState.NOTDISPLAYED, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.SystemError);
            }
            finally
            {
                // Runs on every path, including the early returns inside try, so each Start
                // diagnosis has a matching Exit.
                lDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                lDiagnostics = null;
                lDBManager = null;
                lMessageParams = null;
                ds = null;
                Val1 = null;
            }
            return lReturnCode;
        }

        /// <summary>
        /// Method is to ManagePersonalFolderStructureCache
        /// </summary>
        /// <param name="ObjectType"></param>
        /// <param name="liObjectIDs"></param>
        /// <returns></returns>
        public Wrench_Shared.CEnumerator.ReturnCode ManagePersonalFolderStructureCache(CEnumerator.Objects ObjectType, List<int> liObjectIDs)
        {
            // Defaults to SystemError so that a failed validation, a failed execute or an
            // exception all report failure without further assignments.
            Wrench_Shared.CEnumerator.ReturnCode lReturnCode = CEnumerator.ReturnCode.SystemError;
            Wrench_Utilities.CDiagnostics lDiagnostics = new CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager lDBManager = null;

            List<string> lMessageParams = null;
            List<string> Val1 = null;

            try
            {
                lDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                lDBManager = new CDBManager(ref moBaton);
                CTools lTools = new CTools(ref moBaton);
                // Validation returns only SystemError or Successfull, so this check catches every
                // rejection; the messages explaining it are already on moBaton.
                if (ValidatManagePersonalFolderStructureCache(ObjectType, liObjectIDs) == CEnumerator.ReturnCode.SystemError)
                {
                    return lReturnCode;
                }
                // Statements are meant to be collected here per object type and then run together
                // in one ExecuteSQL call below.
                Val1 = new List<string>();

                switch (ObjectType)
                {
                    case CEnumerator.Objects.EmailAccount:
                        break;

                    case CEnumerator.Objects.PublishFormat:
                        break;
                }

                // The batch is executed only when it holds statements; a failed execute returns
                // the SystemError default and leaves any messages to ExecuteSQL.
                if (Val1.Count > 0)
                {
                    if (lDBManager.ExecuteSQL(Val1) == CEnumerator.ReturnCode.Successfull)
                    {
                        lReturnCode = CEnumerator.ReturnCode.Successfull;
                    }
                    else
                    {
                        return lReturnCode;
                    }
                }
                else
                {
                    // With nothing to execute, a passed validation alone counts as success.
                    lReturnCode = CEnumerator.ReturnCode.Successfull;
                }
            }
            catch (Exception lxError)
            {
                // Same exception handling as in validation: the error text is wrapped in a
                // system-error message and the method returns SystemError.
                lMessageParams = new List<string>();
                lMessageParams.Add(lxError.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.ModuleKeys.ValidationMessage.SystemError, lMessageParams), string.Empty, -1, -1, string.Empty, (int)CEnumerator.eMessageState.NOTDISPLAYED, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.SystemError);
            }
            finally
            {
                // Runs on all exits, including the early returns after a failed validation or
                // execute.
                lDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                lDiagnostics = null;
                lDBManager = null;
                Val1 = null;
                Val1 = null;
                lMessageParams = null;
            }
            return lReturnCode;
        }
    }
    #endregion
}
