/*
 * Checks and applies edits to meeting type master records, and checks whether a meeting type may
 * be removed. UpdateMeetingType runs ValidateUpdateMeetingType first. That validator checks input,
 * requires full update rights, and checks that the name is unique. It then writes the supplied
 * fields plus audit fields, reads the row's LEVEL_NUMBER, runs two follow-up statements, and logs
 * the edit. ValidateRemoveMeetingType requires full delete rights and rejects types still
 * referenced by meetings or mail links. All three share moBaton, which supplies the user, login
 * and time zone. On any failure they add an error message to moBaton.Messages and return Failed.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Wrench_DataContract;
using Wrench_DataContract.Master;

using Wrench_FileManager;

using Wrench_MessageBank;

using Wrench_SQLBank;

using Wrench_Shared;

using Wrench_Utilities;

using Wrench_Radar;

namespace PelvaNix
{
    public partial class CMaster
    {
        #region MeetingType

        #region Validator

        /// <summary>
        /// Returns Success only when the object passes input validation, the caller has full update
        /// rights and no other row already holds the requested name; every other path returns
        /// Failed, usually with a message on moBaton.
        /// </summary>
        private CEnumerator.ReturnCode ValidateUpdateMeetingType(MeetingType oMeetingType)
        {
            // Starts as Failed so that every early return and the catch path report failure; only
            // the final bIsValid check sets Success.
            CEnumerator.ReturnCode rtnCode = CEnumerator.ReturnCode.Failed;
            CDiagnostics Diagnostics = new CDiagnostics(ref moBaton);
            CDBManager SQL = null;
            List<string> Strings = null;
            // Holds the id found for a matching name; the checks below treat only values above
            // zero as a match, so this starting value counts as "no match".
            int iMeeting_Type_ID = -1;
            DataSet oDataSet_Paramters = new DataSet();
            bool bIsValid = true;
            DataSet oDataSet_WR = null;
            int iMeetingTypeParentID = -1;
            try
            {
                Diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                SQL = new CDBManager(ref moBaton);
                CTools Tools = new CTools(ref moBaton);
                #region validate object and params
                // A null object is reported with message 2 rather than throwing, which also keeps
                // the later MEETING_TYPE_ID and name accesses safe.
                if (oMeetingType == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.OB, 2), CEnumerator.MessageType.Error);
                    return rtnCode;
                }
                CUtility oUtility = new CUtility(ref moBaton);

                // The operation id is filled in before ValidateInputData so the object always
                // carries one; this update path uses 1, while the remove validator below uses 2.
                if (oMeetingType.OPERATION_ID == null)
                    oMeetingType.OPERATION_ID = 1;

                if (oUtility.ValidateInputData(oMeetingType) != CEnumerator.ReturnCode.Success)
                    return rtnCode;

                CSecurity oSecurity = new CSecurity(ref moBaton);
                // Anything less than FullAccess for UPDATE on this object ends validation; no
                // message is added here, so any message comes from the security check itself.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.MeetingMasters, 118, CEnumerator.Masters.Security.UPDATE, moBaton.msLoginName) != CEnumerator.SecurityAccess.FullAccess)
                {
                    bIsValid = false;
                    return rtnCode;
                }
                #endregion

                // Fetch the MEETING_TYPE_PARENT_ID of the meeting type
                oDataSet_WR = new DataSet();
                // MEETING_TYPE_ID.Value is read without a HasValue check, so a missing id throws
                // and ends up in the catch below as message 1.
                CSQLManager.MakeParm(ref oDataSet_WR, "MEETING_TYPE_ID", CEnumerator.DBManager.DataTypes.Number, oMeetingType.MEETING_TYPE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // The return code of this lookup is not checked; if it leaves the parent id at -1
                // or 0, the type is handled as top-level in the else branch.
                SQL.GetFieldValue("MEETING_TYPE_MASTER", "MEETING_TYPE_PARENT_ID", ref iMeetingTypeParentID, oDataSet_WR);

                // A child type's name only has to be unique among siblings with the same parent.
                // Example: type 7 under parent 3 renamed "Board" fails if a row with parent 3 and
                // that name has id 9, but passes if the match is 7 itself.
                if (iMeetingTypeParentID > 0)
                {
                    // An empty name means the name is not being changed, so no uniqueness check is
                    // needed and validation passes on that point.
                    if (string.IsNullOrEmpty(oMeetingType.MEETING_TYPE_NAME) == false)
                    {
                        oDataSet_WR = new DataSet();
                        CSQLManager.MakeParm(ref oDataSet_WR, "MEETING_TYPE_PARENT_ID", CEnumerator.DBManager.DataTypes.Number, iMeetingTypeParentID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDataSet_WR, "MEETING_TYPE_NAME", CEnumerator.DBManager.DataTypes.String, oMeetingType.MEETING_TYPE_NAME, CEnumerator.DBManager.DBOperators.Equal);

                        // A lookup exception flags the object invalid, but the id comparison below
                        // still runs, so the same message 450 can be added twice.
                        if (SQL.GetFieldValue("MEETING_TYPE_MASTER", "MEETING_TYPE_ID", ref iMeeting_Type_ID, oDataSet_WR) == CEnumerator.ReturnCode.Exception)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.OB, 450), CEnumerator.MessageType.Error);
                            bIsValid = false;
                        }

                        // A match on the type's own id is allowed, so saving a child type with its
                        // unchanged name does not fail.
                        if (iMeeting_Type_ID > 0 && iMeeting_Type_ID != oMeetingType.MEETING_TYPE_ID.Value)
                        {

                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.OB, 450), CEnumerator.MessageType.Error);
                            bIsValid = false;


                        }
                    }

                }
                // For All other Categories..
                else
                {
                    // Top-level types are checked by name alone across the whole table, with no
                    // parent filter, and conflicts are reported with message 443 instead of 450.
                    if (string.IsNullOrEmpty(oMeetingType.MEETING_TYPE_NAME) == false)
                    {

                        oDataSet_WR = new DataSet();
                        CSQLManager.MakeParm(ref oDataSet_WR, "MEETING_TYPE_NAME", CEnumerator.DBManager.DataTypes.String, oMeetingType.MEETING_TYPE_NAME, CEnumerator.DBManager.DBOperators.Equal);

                        if (SQL.GetFieldValue("MEETING_TYPE_MASTER", "MEETING_TYPE_ID", ref iMeeting_Type_ID, oDataSet_WR) == CEnumerator.ReturnCode.Exception)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.OB, 443), CEnumerator.MessageType.Error);
                            bIsValid = false;
                        }
                        if (iMeeting_Type_ID > 0 && iMeeting_Type_ID != oMeetingType.MEETING_TYPE_ID.Value)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.OB, 443), CEnumerator.MessageType.Error);
                            bIsValid = false;
                        }
                    }
                }
                // Both branches only clear bIsValid and add messages, so all name conflicts are
                // collected before the result is decided here.
                if (bIsValid)
                {
                    rtnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception oException)
            {
                // Any exception, including a missing MEETING_TYPE_ID, becomes message 1 with the
                // exception text, and the method returns Failed.
                Strings = new List<string>();
                Strings.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.OB, 1, Strings), CEnumerator.MessageType.Error);
            }
            finally
            {
                // The exit diagnosis runs on every path, including the early returns inside try,
                // so entry and exit traces always pair up.
                Diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                Diagnostics = null;
                SQL = null;
                Strings = null;
                oDataSet_WR = null;
            }
            return rtnCode;
        }
        #endregion
        #region Update
        /// <summary>
        /// To update Meeting Type
        /// </summary>
        /// <param name="oMeetingType"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode UpdateMeetingType(MeetingType oMeetingType)
        {
            // Stays Failed unless the whole sequence finishes, that is: validation, the main
            // update, the level lookup, both follow-up statements and the log entry.
            CEnumerator.ReturnCode rtnCode = CEnumerator.ReturnCode.Failed;
            CDiagnostics Diagnostics = new CDiagnostics(ref moBaton);
            CDBManager SQL = null;
            CTools Tools = null;
            DataSet Data_OB = null;
            List<string> Strings = null;
            List<string> StringList = null;
            List<string> arrSQLs = null;
            string sMessage = string.Empty;
            string sSQL = string.Empty;
            string sMeetingTypeName = string.Empty;
            string sMeeting_TYPE_NAME = string.Empty;
            int iLevelNumber = -1;
            try
            {
                Diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                SQL = new CDBManager(ref moBaton);

                Tools = new CTools(ref moBaton);
                #region validate
                if (oMeetingType == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.OB, 2), CEnumerator.MessageType.Error);
                    return rtnCode;
                }

                // The validator in this file returns only Success or Failed, so comparing against
                // Failed here is enough to stop on any rejection.
                if (ValidateUpdateMeetingType(oMeetingType) == CEnumerator.ReturnCode.Failed)
                {
                    return rtnCode;
                }
                #endregion
                // Data_OB collects the SET parameters. The name is added only when non-empty and
                // SL_NO only when above zero, so omitted values leave the stored columns
                // unchanged. The audit fields below are always written.
                Data_OB = new DataSet();
                if (string.IsNullOrEmpty(oMeetingType.MEETING_TYPE_NAME) == false)
                {
                    CSQLManager.MakeParm(ref Data_OB, "MEETING_TYPE_NAME", CEnumerator.DBManager.DataTypes.String, oMeetingType.MEETING_TYPE_NAME, CEnumerator.DBManager.DBOperators.Equal);
                }

                if (oMeetingType.SL_NO > 0)
                {
                    CSQLManager.MakeParm(ref Data_OB, "SL_NO", CEnumerator.DBManager.DataTypes.Number, oMeetingType.SL_NO.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                CSQLManager.MakeParm(ref Data_OB, "LAST_EDITED_USER_ID ", CEnumerator.DBManager.DataTypes.Number, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // The edit time is taken from Tools.GetDate in the DB date format at seconds
                // accuracy, so every update refreshes LAST_EDITED_ON even if no other field
                // changed.
                CSQLManager.MakeParm(ref Data_OB, "LAST_EDITED_ON ", CEnumerator.DBManager.DataTypes.DateTime, Tools.GetDate(CEnumerator.TimeAccuracy.Seconds, false, CEnumerator.Utilities.CustomDateFormat.DBDateFormat), CEnumerator.DBManager.DBOperators.Equal);

                StringList = new List<string>();
                // GetSetStatement turns the collected parameters into SET text using the client's
                // time zone. Statement 1068 then receives that text and the meeting type id, in
                // that order.
                sMeeting_TYPE_NAME = CSQLManager.GetSetStatement(moBaton.clientTimeZone, Data_OB);
                StringList.Add(sMeeting_TYPE_NAME);
                StringList.Add(oMeetingType.MEETING_TYPE_ID.Value.ToString());
                sMessage = CSQLManager.GetSQL(CEnumerator.Modules.OB, 1068, StringList);

                // If the main update does not succeed, the method returns Failed without adding a
                // message of its own here.
                if (SQL.ExecuteSQL(sMessage) == CEnumerator.ReturnCode.Success)
                {
                    Data_OB = new DataSet();
                    CSQLManager.MakeParm(ref Data_OB, "MEETING_TYPE_ID", CEnumerator.DBManager.DataTypes.String, oMeetingType.MEETING_TYPE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    
                    // LEVEL_NUMBER is read after the main update has already been executed, so a
                    // failure here returns Failed with message 443 while the first change remains
                    // applied.
                    if (SQL.GetFieldValue("MEETING_TYPE_MASTER", "LEVEL_NUMBER", ref iLevelNumber, Data_OB) == CEnumerator.ReturnCode.Failed)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.OB, 443), CEnumerator.MessageType.Error);
                        return rtnCode;
                    }

                    arrSQLs = new List<string>();
                    #region Update Common Fields to all the Meeting Types
                   
                    // Statements 1070 and 1071 get the same two arguments: the meeting type id
                    // first and its level number second. They are sent together in one ExecuteSQL
                    // call.
                    StringList = new List<string>();
                    StringList.Add(oMeetingType.MEETING_TYPE_ID.Value.ToString());
                    StringList.Add(iLevelNumber.ToString());

                    arrSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.OB, 1070, StringList));
                    arrSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.OB, 1071, StringList));

                     // A failure of the combined call returns Failed with no message added here
                     // and skips the log entry.
                     if (SQL.ExecuteSQL(arrSQLs) == CEnumerator.ReturnCode.Failed)
                        return rtnCode;
                    #endregion

                    //Passing 118 as OperationID
                    if(string.IsNullOrEmpty(oMeetingType.MEETING_TYPE_NAME) ==false)
                        LogOperation(CEnumerator.Masters.Operations.EditMeeting, 118, oMeetingType.MEETING_TYPE_ID.Value, "Meeting type '" + oMeetingType.MEETING_TYPE_NAME + "' has been updated.");
                    else
                    {
                        // When no new name was supplied, the stored name is read back so that the
                        // log text still names the meeting type; if that read fails, message 186
                        // is added and the edit goes unlogged.
                        Data_OB = new DataSet();
                        CSQLManager.MakeParm(ref Data_OB, "MEETING_TYPE_ID", CEnumerator.DBManager.DataTypes.Number, oMeetingType.MEETING_TYPE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        if (SQL.GetFieldValue("MEETING_TYPE_MASTER", "MEETING_TYPE_NAME", ref sMeetingTypeName, Data_OB) == CEnumerator.ReturnCode.Failed)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.OB, 186), CEnumerator.MessageType.Error);
                            return rtnCode;
                        }
                        LogOperation(CEnumerator.Masters.Operations.EditMeeting, 118, oMeetingType.MEETING_TYPE_ID.Value, "Meeting type '" + sMeetingTypeName + "' has been updated.");
                    }

                    // Success is set only after the log entry, so a failed name lookup above
                    // reports Failed even though the database changes were made.
                    rtnCode = CEnumerator.ReturnCode.Success;
                }

            }

            catch (Exception oException)
            {
                // Exceptions are turned into message 1 with the exception text; nothing done
                // before the exception is undone here.
                Strings = new List<string>();
                Strings.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.OB, 1, Strings), CEnumerator.MessageType.Error);
            }
            finally
            {
                Diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                Diagnostics = null;
                SQL = null;
                Tools = null;
                Data_OB = null;
                Strings = null;
                StringList = null;
                arrSQLs = null;

            }
            return rtnCode;
        }
        #endregion
        #region Remove
        #region Validator

        /// <summary>
        /// Returns Success only when the caller has full delete rights and the type is free of
        /// meeting and mail-link references. The check based on statement 288 below must also
        /// return at most one row. Otherwise it adds one error message and returns Failed.
        /// </summary>
        private CEnumerator.ReturnCode ValidateRemoveMeetingType(MeetingType oMeetingType)
        {
            CEnumerator.ReturnCode rtnCode = CEnumerator.ReturnCode.Failed;
            CDiagnostics Diagnostics = new CDiagnostics(ref moBaton);
            CDBManager SQL = null;
            DataSet oDataSet_WR = null;
            List<string> Strings = null;

            DataSet oDataSet_MEETINGTYPE_ID = null;
            List<string> oMTIDStrings = null;
            int iMeetingTypeParentID = -1;

            try
            {
                Diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                SQL = new CDBManager(ref moBaton);
                #region validate object and params
                if (oMeetingType == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.OB, 2), CEnumerator.MessageType.Error);
                    return rtnCode;
                }
                CUtility oUtility = new CUtility(ref moBaton);

                // This path defaults the operation id to 2 before ValidateInputData, matching the
                // way the update validator defaults it to 1.
                if (oMeetingType.OPERATION_ID == null)
                    oMeetingType.OPERATION_ID = 2;

                if (oUtility.ValidateInputData(oMeetingType) != CEnumerator.ReturnCode.Success)
                    return rtnCode;

                CSecurity oSecurity = new CSecurity(ref moBaton);
                // Removal requires FullAccess for DELETE on this object; anything less returns
                // Failed without a message from this method.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.MeetingMasters, 118, CEnumerator.Masters.Security.DELETE, moBaton.msLoginName) != CEnumerator.SecurityAccess.FullAccess)
                {
                    return rtnCode;
                }
                #endregion

                // Check if the Meeting Type is parent or a child.
                oDataSet_MEETINGTYPE_ID = new DataSet();
                CSQLManager.MakeParm(ref oDataSet_MEETINGTYPE_ID, "MEETING_TYPE_ID", CEnumerator.DBManager.DataTypes.Number, oMeetingType.MEETING_TYPE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // The parent id is read only to choose the wording of later errors: above zero
                // selects message 449 (child type), otherwise message 446 (top-level type).
                SQL.GetFieldValue("MEETING_TYPE_MASTER", "MEETING_TYPE_PARENT_ID", ref iMeetingTypeParentID, oDataSet_MEETINGTYPE_ID);

                // VALIDATE: To make sure that Meeting Type is not Referenced in Meetings.
                oDataSet_WR = new DataSet();
                CSQLManager.MakeParm(ref oDataSet_WR, "MEETING_TYPE_ID", CEnumerator.DBManager.DataTypes.Number, oMeetingType.MEETING_TYPE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // Any MEETING_HEADER row carrying this meeting type id blocks removal, even a
                // single row.
                if (SQL.GetRowCount("MEETING_HEADER", "MEETING_ID", oDataSet_WR) > 0)
                {
                    if (iMeetingTypeParentID > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.OB, 449), CEnumerator.MessageType.Error);
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.OB, 446), CEnumerator.MessageType.Error);
                    }
                    return rtnCode;
                }

                // VALIDATE: To make sure that Meeting Type is not Referenced in Mail who we are going to delete.
                oDataSet_WR = new DataSet();
                CSQLManager.MakeParm(ref oDataSet_WR, "MEETING_TYPE_ID", CEnumerator.DBManager.DataTypes.Number, oMeetingType.MEETING_TYPE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // Links in MEETING_TYPE_MAIL_OPERATION_LINK block removal in the same way and use
                // the same 449/446 message choice as the meeting check.
                if (SQL.GetRowCount("MEETING_TYPE_MAIL_OPERATION_LINK", "MEETING_TYPE_ID", oDataSet_WR) > 0)
                {
                    if (iMeetingTypeParentID > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.OB, 449), CEnumerator.MessageType.Error);
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.OB, 446), CEnumerator.MessageType.Error);
                    }
                    return rtnCode;
                }

                oMTIDStrings = new List<string>();
                oMTIDStrings.Add(oMeetingType.MEETING_TYPE_ID.Value.ToString());

                oDataSet_WR = new DataSet();
                // Statement 288 runs with the meeting type id as its only argument; the DataSet
                // built on the line above is replaced by the query result.
                oDataSet_WR = SQL.GetData(CSQLManager.GetSQL(CEnumerator.Modules.OB, 288, oMTIDStrings), false);

                // Only a result with more than one row blocks removal with message 455. Zero or
                // exactly one row passes, as does a null result or one with no tables.
                if (oDataSet_WR != null && oDataSet_WR.Tables.Count > 0 && oDataSet_WR.Tables[0].Rows.Count > 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.OB, 455), CEnumerator.MessageType.Error);
                    return rtnCode;
                }

                // Reached only after every check passes; each failed check returned earlier with
                // its own message.
                rtnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oException)
            {
                Strings = new List<string>();
                Strings.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.OB, 1, Strings), CEnumerator.MessageType.Error);
            }
            finally
            {
                // Runs on every path, so the exit trace is written even after the early returns
                // for null input, rights or references.
                Diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                Diagnostics = null;
                SQL = null;
                oDataSet_WR = null;
                Strings = null;
            }
            return rtnCode;
        }
        #endregion
        #endregion
        #endregion
    }
    
}
