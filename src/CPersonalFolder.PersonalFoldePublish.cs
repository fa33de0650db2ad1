/*
 * Publishes a personal folder to users, groups and project publishing plans, including the plans'
 * origins, by collecting SQL statements into one list and executing them together. For each
 * publish entry it counts the existing published rows for that folder and object. A count of zero
 * queues a statement built from the table name and the full column set, and any other count queues
 * a bank template that refreshes the edit stamp, plus CAN_MANAGE for users and groups. Users
 * reached through new rows are gathered so their cached folder structure can be cleared after a
 * successful execute. Publishing to child folders and writing an action log follow as optional
 * steps.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;


namespace PelvaNix
{
    public partial class CPersonalFolder
    {
        /// <summary>
        /// When bExtentToChild is true, PublishChild runs only after the folder's own statements
        /// have executed successfully. Its failure lowers the result to PartialSuccess rather than
        /// Failure, because the folder's own rows are already written by then.
        /// </summary>
        public CEnumerator.ReturnCode PersonalFoldePublish(Wrench_DataContract.PersonalFolder.PersonalFolder oPublishPersonalFolder, bool bExtentToChild = false)
        {
            // Every early return (null input, failed validation, failed execute) hands back this
            // initial Failure.
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = null;
            List<string> output = null;
            List<string> asSql = null;
            List<string> asParams = null;
            DataSet oPPPFilterExists = null;

            DataSet oDataSet = null;
            string sSets = string.Empty;
            string sSetStatement = string.Empty;
            // When set, this flag skips both the call to ValidatePublishPersonalFolder and the
            // action log at the end.
            bool bSkipValidation = false;
            string sActionLog = string.Empty;
            bool isExtended = false;

            // Filled only from branches that queue a new row. Entries are not deduplicated, so a
            // user reached directly and also through a group appears twice in the list passed to
            // cache clearing.
            List<int> affectedUsers = new List<int>(); // Passing empty list container for capturing all the affected users.

            try
            {
                // The matching End trace is written in the finally block on every return path,
                // including the early returns.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                if (oPublishPersonalFolder == null)
                {
                    // A null folder adds a NullOrEmptyParameter error message and returns Failure
                    // with nothing queued.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, (int)CEnumerator.PersonalFolder.MsgErrors.NullOrEmptyParameter), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return iRetVal;
                }

                // Validation is skipped only when SKIP_VALIDATION equals 1. A value of null, 0 or
                // any other number leaves validation on.
                if (oPublishPersonalFolder.personalFolderHeader.SKIP_VALIDATION != null && oPublishPersonalFolder.personalFolderHeader.SKIP_VALIDATION == 1)
                    bSkipValidation = true;

                // A Failure from validation returns before any statement is built. Any other
                // result lets publishing continue.
                if (!bSkipValidation && ValidatePublishPersonalFolder(oPublishPersonalFolder) == CEnumerator.ReturnCode.Failure)
                    return iRetVal;

                // Statements only accumulate here. Nothing is written until the single ExecuteSQL
                // call after the loop.
                asSql = new List<string>();
                // A null or empty publish list leaves asSql empty, so the method returns Success
                // without touching the database, the cache or the log.
                if (oPublishPersonalFolder.personalFolderPublish != null && oPublishPersonalFolder.personalFolderPublish.Count > 0)
                {
                    for (int iCount = 0; iCount < oPublishPersonalFolder.personalFolderPublish.Count; iCount++)
                    {
                        // Entries whose OBJECT_TYPE matches none of the three node types handled
                        // below are passed over without a message.
                        if (oPublishPersonalFolder.personalFolderPublish[iCount].OBJECT_TYPE == (int)CEnumerator.PersonalFolder.PersonalFolderNodeType.Users)
                        {
                            oDataSet = new DataSet();
                            // The lookup set holds both USER_ID and FOLDER_ID, so the count covers
                            // this exact folder and user pair.
                            CSQLManager.MakeParm(ref oDataSet, "USER_ID", CEnumerator.DBManager.DataTypes.DTInteger, oPublishPersonalFolder.personalFolderPublish[iCount].OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                            CSQLManager.MakeParm(ref oDataSet, "FOLDER_ID", CEnumerator.DBManager.DataTypes.DTInteger, oPublishPersonalFolder.personalFolderHeader.FOLDER_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                            // A count of 0 leads to the new-row branch. Any other count leads to
                            // the refresh branch.
                            if (oDBManager.GetRowCount("PERSONAL_FOLDER_PUBLISHED_USER", "FOLDER_ID", oDataSet) == 0)
                            {
                                oDataSet = new DataSet();
                                CSQLManager.MakeParm(ref oDataSet, "FOLDER_ID", CEnumerator.DBManager.DataTypes.DTInteger, oPublishPersonalFolder.personalFolderHeader.FOLDER_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                CSQLManager.MakeParm(ref oDataSet, "USER_ID", CEnumerator.DBManager.DataTypes.DTInteger, oPublishPersonalFolder.personalFolderPublish[iCount].OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                CSQLManager.MakeParm(ref oDataSet, "PUBLISHED_USER_ID", CEnumerator.DBManager.DataTypes.DTInteger, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                CSQLManager.MakeParm(ref oDataSet, "PUBLISHED_ON", CEnumerator.DBManager.DataTypes.DTDate3, oTools.GetDate(CEnumerator.TimeAccuracy.M, false), CEnumerator.DBManager.DBOperators.EqualTo);
                                // CAN_MANAGE is read from the first element of objectProperties,
                                // and any further elements are ignored. A null or empty list
                                // throws into the outer catch before anything has executed, so the
                                // method returns Failure.
                                CSQLManager.MakeParm(ref oDataSet, "CAN_MANAGE", CEnumerator.DBManager.DataTypes.DTInteger, oPublishPersonalFolder.personalFolderPublish[iCount].objectProperties[0].PROPERTY_VALUE.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_USER_ID", CEnumerator.DBManager.DataTypes.DTInteger, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DTDate3, oTools.GetDate(CEnumerator.TimeAccuracy.M, false), CEnumerator.DBManager.DBOperators.EqualTo);
                                // The statement is built from the table name and the full
                                // parameter set, and the published user is recorded for cache
                                // clearing.
                                asSql.Add(CSQLManager.GetSQL("PERSONAL_FOLDER_PUBLISHED_USER", oDataSet));

                                //Capturing all the affected users.
                                affectedUsers.Add(Convert.ToInt32(oPublishPersonalFolder.personalFolderPublish[iCount].OBJECT_ID));

                            }
                            else
                            {
                                // For an existing pair, only CAN_MANAGE and the edit stamp are
                                // set. PUBLISHED_USER_ID and PUBLISHED_ON are not part of this
                                // set.
                                oDataSet = new DataSet();
                                CSQLManager.MakeParm(ref oDataSet, "CAN_MANAGE", CEnumerator.DBManager.DataTypes.DTInteger, oPublishPersonalFolder.personalFolderPublish[iCount].objectProperties[0].PROPERTY_VALUE.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DTDate3, oTools.GetDate(CEnumerator.TimeAccuracy.M, false), CEnumerator.DBManager.DBOperators.EqualTo);
                                CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_USER_ID", CEnumerator.DBManager.DataTypes.DTInteger, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                // The parameter set is rendered using the client time zone, and
                                // the resulting text becomes the first token of template 1004.
                                sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet);

                                asParams = new List<string>();
                                asParams.Add(sSetStatement);
                                asParams.Add(oPublishPersonalFolder.personalFolderHeader.FOLDER_ID.ToString());
                                asParams.Add(oPublishPersonalFolder.personalFolderPublish[iCount].OBJECT_ID.ToString());
                                // The tokens go in this order: set text, folder id, then user id.
                                // Templates 1005 and 1006 take the same order.
                                asSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 1004, asParams));
                            }
                        }
                        else if (oPublishPersonalFolder.personalFolderPublish[iCount].OBJECT_TYPE == (int)CEnumerator.PersonalFolder.PersonalFolderNodeType.Groups)
                        {
                            oDataSet = new DataSet();
                            // Groups are keyed by GROUP_CODE, which takes the entry's OBJECT_ID.
                            CSQLManager.MakeParm(ref oDataSet, "GROUP_CODE", CEnumerator.DBManager.DataTypes.DTInteger, oPublishPersonalFolder.personalFolderPublish[iCount].OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                            CSQLManager.MakeParm(ref oDataSet, "FOLDER_ID", CEnumerator.DBManager.DataTypes.DTInteger, oPublishPersonalFolder.personalFolderHeader.FOLDER_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                            if (oDBManager.GetRowCount("PERSONAL_FOLDER_PUBLISHED_GROUP", "FOLDER_ID", oDataSet) == 0)
                            {
                                oDataSet = new DataSet();
                                CSQLManager.MakeParm(ref oDataSet, "FOLDER_ID", CEnumerator.DBManager.DataTypes.DTInteger, oPublishPersonalFolder.personalFolderHeader.FOLDER_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                CSQLManager.MakeParm(ref oDataSet, "GROUP_CODE", CEnumerator.DBManager.DataTypes.DTInteger, oPublishPersonalFolder.personalFolderPublish[iCount].OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                CSQLManager.MakeParm(ref oDataSet, "PUBLISHED_USER_ID", CEnumerator.DBManager.DataTypes.DTInteger, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                CSQLManager.MakeParm(ref oDataSet, "PUBLISHED_ON", CEnumerator.DBManager.DataTypes.DTDate3, oTools.GetDate(CEnumerator.TimeAccuracy.M, false), CEnumerator.DBManager.DBOperators.EqualTo);
                                CSQLManager.MakeParm(ref oDataSet, "CAN_MANAGE", CEnumerator.DBManager.DataTypes.DTInteger, oPublishPersonalFolder.personalFolderPublish[iCount].objectProperties[0].PROPERTY_VALUE.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_USER_ID", CEnumerator.DBManager.DataTypes.DTInteger, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DTDate3, oTools.GetDate(CEnumerator.TimeAccuracy.M, false), CEnumerator.DBManager.DBOperators.EqualTo);
                                asSql.Add(CSQLManager.GetSQL("PERSONAL_FOLDER_PUBLISHED_GROUP", oDataSet));

                                //Capturing all the affected users.
                                try
                                {
                                    // The group's users are fetched with selector 2. The empty
                                    // catch swallows any lookup error, so a failed lookup only
                                    // leaves those users' caches uncleared and does not stop
                                    // publishing.
                                    List<int> groupUserDetails = GetPersonalFolderAccessUserDetails(2, Convert.ToInt32(oPublishPersonalFolder.personalFolderPublish[iCount].OBJECT_ID));
                                    if (groupUserDetails != null && groupUserDetails.Count() > 0)
                                    {
                                        affectedUsers.AddRange(groupUserDetails);
                                    }
                                }
                                catch { }
                            }
                            else
                            {
                                oDataSet = new DataSet();
                                // An existing group row gets the same three-column refresh as a
                                // user row.
                                CSQLManager.MakeParm(ref oDataSet, "CAN_MANAGE", CEnumerator.DBManager.DataTypes.DTInteger, oPublishPersonalFolder.personalFolderPublish[iCount].objectProperties[0].PROPERTY_VALUE.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DTDate3, oTools.GetDate(CEnumerator.TimeAccuracy.M, false), CEnumerator.DBManager.DBOperators.EqualTo);
                                CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_USER_ID", CEnumerator.DBManager.DataTypes.DTInteger, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet);

                                asParams = new List<string>();
                                asParams.Add(sSetStatement);
                                asParams.Add(oPublishPersonalFolder.personalFolderHeader.FOLDER_ID.ToString());
                                asParams.Add(oPublishPersonalFolder.personalFolderPublish[iCount].OBJECT_ID.ToString());
                                // Template 1005 is the group counterpart of 1004, with the same
                                // token order.
                                asSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 1005, asParams));
                            }
                        }
                        else if (oPublishPersonalFolder.personalFolderPublish[iCount].OBJECT_TYPE == (int)CEnumerator.PersonalFolder.PersonalFolderNodeType.ProjectPublishingPlans)
                        {
                            oDataSet = new DataSet();
                            // Plans are keyed by ORDER_ID. Neither plan branch sets CAN_MANAGE, so
                            // objectProperties is not read for plan entries.
                            CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", CEnumerator.DBManager.DataTypes.DTInteger, oPublishPersonalFolder.personalFolderPublish[iCount].OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                            CSQLManager.MakeParm(ref oDataSet, "FOLDER_ID", CEnumerator.DBManager.DataTypes.DTInteger, oPublishPersonalFolder.personalFolderHeader.FOLDER_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                            if (oDBManager.GetRowCount("PERSONAL_FOLDER_PUBLISHED_ORDER", "FOLDER_ID", oDataSet) == 0)
                            {
                                oDataSet = new DataSet();
                                CSQLManager.MakeParm(ref oDataSet, "FOLDER_ID", CEnumerator.DBManager.DataTypes.DTInteger, oPublishPersonalFolder.personalFolderHeader.FOLDER_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", CEnumerator.DBManager.DataTypes.DTInteger, oPublishPersonalFolder.personalFolderPublish[iCount].OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                CSQLManager.MakeParm(ref oDataSet, "PUBLISHED_USER_ID", CEnumerator.DBManager.DataTypes.DTInteger, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                CSQLManager.MakeParm(ref oDataSet, "PUBLISHED_ON", CEnumerator.DBManager.DataTypes.DTDate3, oTools.GetDate(CEnumerator.TimeAccuracy.M, false), CEnumerator.DBManager.DBOperators.EqualTo);
                                CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_USER_ID", CEnumerator.DBManager.DataTypes.DTInteger, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DTDate3, oTools.GetDate(CEnumerator.TimeAccuracy.M, false), CEnumerator.DBManager.DBOperators.EqualTo);
                                asSql.Add(CSQLManager.GetSQL("PERSONAL_FOLDER_PUBLISHED_ORDER", oDataSet));

                                //Capturing all the affected users.
                                try
                                {
                                    // The plan's users are fetched with selector 3 and the order
                                    // id. Errors are swallowed here in the same way as for groups.
                                    List<int> groupUserDetails = GetPersonalFolderAccessUserDetails(3, Convert.ToInt32(oPublishPersonalFolder.personalFolderPublish[iCount].OBJECT_ID));
                                    if (groupUserDetails != null && groupUserDetails.Count() > 0)
                                    {
                                        affectedUsers.AddRange(groupUserDetails);
                                    }
                                }
                                catch { }
                            }
                            else
                            {
                                // For an existing plan row, only the edit stamp is refreshed.
                                oDataSet = new DataSet();
                                CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DTDate3, oTools.GetDate(CEnumerator.TimeAccuracy.M, false), CEnumerator.DBManager.DBOperators.EqualTo);
                                CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_USER_ID", CEnumerator.DBManager.DataTypes.DTInteger, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet);

                                asParams = new List<string>();
                                asParams.Add(sSetStatement);
                                asParams.Add(oPublishPersonalFolder.personalFolderHeader.FOLDER_ID.ToString());
                                asParams.Add(oPublishPersonalFolder.personalFolderPublish[iCount].OBJECT_ID.ToString());
                                asSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 1006, asParams));
                            }

                            // Origins are processed for every plan entry, whether the plan's own
                            // row was new or already existed. Each PROPERTY_VALUE in
                            // objectSubTypes is treated as an ORIGIN_ID.
                            if (oPublishPersonalFolder.personalFolderPublish[iCount].objectSubTypes != null && oPublishPersonalFolder.personalFolderPublish[iCount].objectSubTypes.Count > 0)
                            {
                                for (int iSubTypes = 0; iSubTypes < oPublishPersonalFolder.personalFolderPublish[iCount].objectSubTypes.Count; iSubTypes++)
                                {
                                    oDataSet = new DataSet();
                                    CSQLManager.MakeParm(ref oDataSet, "FOLDER_ID", CEnumerator.DBManager.DataTypes.DTInteger, oPublishPersonalFolder.personalFolderHeader.FOLDER_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                    CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", CEnumerator.DBManager.DataTypes.DTInteger, oPublishPersonalFolder.personalFolderPublish[iCount].OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                    CSQLManager.MakeParm(ref oDataSet, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.DTInteger, oPublishPersonalFolder.personalFolderPublish[iCount].objectSubTypes[iSubTypes].PROPERTY_VALUE.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                                    // Existence is checked on folder, order and origin together.
                                    // The same origin under a different order counts as a separate
                                    // row.
                                    if (oDBManager.GetRowCount("PERSONAL_FOLDER_PUBLISHED_ORDER_ORIGIN", "FOLDER_ID", oDataSet) == 0)
                                    {
                                        oDataSet = new DataSet();
                                        CSQLManager.MakeParm(ref oDataSet, "FOLDER_ID", CEnumerator.DBManager.DataTypes.DTInteger, oPublishPersonalFolder.personalFolderHeader.FOLDER_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                        CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", CEnumerator.DBManager.DataTypes.DTInteger, oPublishPersonalFolder.personalFolderPublish[iCount].OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                        CSQLManager.MakeParm(ref oDataSet, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.DTInteger, oPublishPersonalFolder.personalFolderPublish[iCount].objectSubTypes[iSubTypes].PROPERTY_VALUE.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                        CSQLManager.MakeParm(ref oDataSet, "PUBLISHED_USER_ID", CEnumerator.DBManager.DataTypes.DTInteger, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                        CSQLManager.MakeParm(ref oDataSet, "PUBLISHED_ON", CEnumerator.DBManager.DataTypes.DTDate3, oTools.GetDate(CEnumerator.TimeAccuracy.M, false), CEnumerator.DBManager.DBOperators.EqualTo);
                                        CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_USER_ID", CEnumerator.DBManager.DataTypes.DTInteger, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                        CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DTDate3, oTools.GetDate(CEnumerator.TimeAccuracy.M, false), CEnumerator.DBManager.DBOperators.EqualTo);
                                        asSql.Add(CSQLManager.GetSQL("PERSONAL_FOLDER_PUBLISHED_ORDER_ORIGIN", oDataSet));

                                        try
                                        {
                                            // Here selector 3 is given the origin id rather than
                                            // the order id.
                                            List<int> groupUserDetails = GetPersonalFolderAccessUserDetails(3, Convert.ToInt32(oPublishPersonalFolder.personalFolderPublish[iCount].objectSubTypes[iSubTypes].PROPERTY_VALUE));
                                            if (groupUserDetails != null && groupUserDetails.Count() > 0)
                                            {
                                                affectedUsers.AddRange(groupUserDetails);
                                            }
                                        }
                                        catch { }
                                    }
                                    else
                                    {
                                        oDataSet = new DataSet();
                                        // For an existing origin row, only the edit stamp is
                                        // refreshed.
                                        CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DTDate3, oTools.GetDate(CEnumerator.TimeAccuracy.M, false), CEnumerator.DBManager.DBOperators.EqualTo);
                                        CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_USER_ID", CEnumerator.DBManager.DataTypes.DTInteger, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                        sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet);

                                        asParams = new List<string>();
                                        asParams.Add(sSetStatement);
                                        asParams.Add(oPublishPersonalFolder.personalFolderHeader.FOLDER_ID.ToString());
                                        asParams.Add(oPublishPersonalFolder.personalFolderPublish[iCount].OBJECT_ID.ToString());
                                        asParams.Add(oPublishPersonalFolder.personalFolderPublish[iCount].objectSubTypes[iSubTypes].PROPERTY_VALUE.ToString());
                                        // Template 1007 takes a fourth token, the origin id, after
                                        // the set text, folder id and order id.
                                        asSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 1007, asParams));
                                    }
                                }
                            }
                        }
                    }
                }

                if (asSql.Count > 0)
                {
                    // The whole batch goes through one ExecuteSQL call. Any result other than
                    // Success returns Failure at once and skips cache clearing, child publishing
                    // and logging.
                    if (oDBManager.ExecuteSQL(asSql) == CEnumerator.ReturnCode.Success)
                    {
                        iRetVal = CEnumerator.ReturnCode.Success;

                        if (affectedUsers != null && affectedUsers.Count() > 0)  //Clearing PF structure cache for the affected users.
                        {
                            try
                            {
                                // Cache errors are swallowed, so they cannot undo the Success
                                // already set.
                                ClearPersonalFolderStructureUserCache(affectedUsers);
                            }
                            catch { }
                        }
                    }
                    else
                        return iRetVal;

                    if (bExtentToChild)
                    {
                        // For example, if the batch ran but PublishChild fails, the result is
                        // PartialSuccess and isExtended stays false, so the log gets no suffix.
                        if (PublishChild(oPublishPersonalFolder) == CEnumerator.ReturnCode.Failure)
                        {
                            iRetVal = CEnumerator.ReturnCode.PartialSuccess;
                        }
                        else
                        {
                            iRetVal = CEnumerator.ReturnCode.Success;
                            isExtended = true;
                        }
                    }

                    if (!bSkipValidation)
                    {
                        // ManageLog fills sActionLog by reference. The child suffix is added
                        // afterwards, and the text is then logged against the folder id converted
                        // to int.
                        ManageLog(oPublishPersonalFolder, CEnumerator.PersonalFolder.Operations.Published, ref sActionLog);

                        if (isExtended == true)
                            sActionLog += ":(Extended to Childs).";

                        LogOperation(CEnumerator.PersonalFolder.Operations.Published, Convert.ToInt32(oPublishPersonalFolder.personalFolderHeader.FOLDER_ID), sActionLog);
                    }

                }
                else
                    iRetVal = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // The exception text becomes the parameter of the IsError message at severity SL1.
                // iRetVal keeps whatever it held at the time, so an exception raised after a
                // successful execute, such as during logging, leaves Success or PartialSuccess in
                // place.
                output = new List<string>();
                output.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, (int)CEnumerator.PersonalFolder.MsgErrors.IsError, output), "", -1, -1, "", (int)CEnumerator.SeverityLevel.SL1, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                // Writes the End trace that pairs with the Start trace on every return path.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDBManager = null;
                asSql = null;
                oTools = null;
                asSql = null;
                output = null;
                asParams = null;
                oDataSet = null;
                oPPPFilterExists = null;
            }

            return iRetVal;
        }

    }
}
