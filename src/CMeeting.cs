/*
 * Allocates meeting-scoped identifiers and records meeting operations, working through a shared
 * baton that carries the login name and a message list. GetNextId picks a counter column, reads
 * its value through an SQL template, and steps it back by the requested count. It then prefixes
 * the result with the native server id and a zero digit, and it reports failures by throwing.
 * LogOperation takes a log id from GetNextId, builds the parameters for one meeting operation log
 * row and executes the insert. It turns any thrown failure into a baton message and a non-success
 * return code.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CMeeting
    {
        //Business object that wraps around the physical data object to provide external coders
        //with notions of the meeting that are not dependent on the opaque persistence data store.
        #region "Initialization"

        public CMeeting()
        { }

        /// <summary>
        /// Stores the caller's baton. Each method passes it on by ref to diagnostics, the database
        /// manager and tools, and LogOperation appends its errors to the baton's Messages list.
        /// </summary>
        public CMeeting(ref CBaton roBaton)
        {
            //Baton is NOT optional in this case
            moBaton = roBaton;
        }

        #endregion "Initialization"

        #region "Private Variables"

        /// <summary>
        /// Shared context, set only by the baton constructor; the parameterless constructor leaves
        /// it null.
        /// </summary>
        private Wrench_Shared.CBaton moBaton;
        #endregion "Private Variables"

        #region "Public Methods"

        /// <summary>
        /// Returns a server-qualified id built from the counter value read, minus iIdentifierCount,
        /// with the server id and a literal 0 in front. It throws NucleusException on an SQL
        /// failure, an empty result, a missing or non-positive server id, or a combined value below
        /// 1. Nothing is caught here, so callers must handle these exceptions.
        /// </summary>
        public int GetNextId(Wrench_Shared.CEnumerator.Meeting.Identifiers eIdentifiers, int iIdentifierCount = 1)
        {  //None Trappable                                                                   
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            DataTable loDataTable = new DataTable();
            string lsSQL = string.Empty;
            string lsIdentifier = string.Empty;
            string lsCounter = string.Empty;
            List<string> loAuxilarySQLSegments = null;
            int liNextId = -1;
            int liServerId = -1;

            try
            {
                loDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Progress);

                CDBManager loDBManager = new CDBManager(ref moBaton);
                lsCounter = "COUNTERS_MEETING";

                // A zero or negative count is treated as a request for one id, so the subtraction
                // below never raises the value read.
                if (iIdentifierCount <= 0)
                    iIdentifierCount = 1;

                // Each identifier kind selects which counter column of COUNTERS_MEETING the SQL
                // template reads.
                if (eIdentifiers == CEnumerator.Meeting.Identifiers.MeetingId)
                {
                    lsIdentifier = "NEXT_MEETING_ID";
                }
                else if (eIdentifiers == CEnumerator.Meeting.Identifiers.MinutesId)
                {
                    lsIdentifier = "NEXT_MINUTES_ID";
                }
                else if (eIdentifiers == CEnumerator.Meeting.Identifiers.LogId)
                {
                    lsIdentifier = "NEXT_OPERATION_LOG_ID";
                } //Meeting User ID
                else if (eIdentifiers == CEnumerator.Meeting.Identifiers.ExternalUserId)
                {
                    lsIdentifier = "NEXT_MEETING_EXT_USER_ID";
                }//Agenda ID
                else if (eIdentifiers == CEnumerator.Meeting.Identifiers.Agenda)
                {
                    lsIdentifier = "NEXT_MEETING_AGENDA_ID";
                }
                else if (eIdentifiers == CEnumerator.Meeting.Identifiers.MinutesEscalation)
                {
                    lsIdentifier = "NEXT_MEETING_MINUTES_ESCALATION_ID";
                }
                else if (eIdentifiers == CEnumerator.Meeting.Identifiers.MinutesComments)
                {
                    lsIdentifier = "NEXT_MINUTES_COMMENT_ID";
                }
                else if (eIdentifiers == CEnumerator.Meeting.Identifiers.MeetingType)
                {
                    lsIdentifier = "NEXT_MEETING_TYPE_ID";
                }
                else if (eIdentifiers == CEnumerator.Meeting.Identifiers.MailOperationLinkId)
                {
                    lsIdentifier = "NEXT_MAIL_OPERATION_LINK_ID";
                }

                // The segments are handed to the template in this order: table name, column name,
                // then the count as text.
                loAuxilarySQLSegments = new List<string>();
                loAuxilarySQLSegments.Add(lsCounter);
                loAuxilarySQLSegments.Add(lsIdentifier);
                loAuxilarySQLSegments.Add(iIdentifierCount.ToString());

                lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CSQLId.MEETING_GET_NEXT_ID, loAuxilarySQLSegments);
                //Get The Id
                loDataTable = new DataTable();
                // A non-success return code and an empty result table are reported as two
                // different errors.
                if (loDBManager.SQLOutOfTrans(lsSQL, ref loDataTable) != CEnumerator.ReturnCode.Success)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, (int)CMessages.MessageId.ERROR_SQL_EXECUTION));
                }
                else if (loDataTable == null || loDataTable.Rows.Count == 0)//if no such id
                {
                    throw new NucleusException(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, (int)CMessages.MessageId.ERROR_NON_EXISTENT_NEXT_ID));
                }
                else
                {
                    // Only the first cell of the first row is used. If it does not parse, TryParse
                    // leaves 0 here, and the checks below then reject the result.
                    int.TryParse(loDataTable.Rows[0][0].ToString(), out liNextId);
                    // For example, a value of 1500 read with a count of 3 gives 1497.
                    liNextId -= iIdentifierCount;

                    // The server id must be read successfully and be positive, because it becomes
                    // the leading digits of the returned id.
                    if ((int)loDBManager.GetFieldValue<int>("SYS_CONFIG",
                        "NATIVE_SERVER_ID", ref liServerId) == -1 || liServerId <= 0)
                    {
                        throw new NucleusException(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, (int)CMessages.MessageId.ERROR_NATIVE_SERVER_ID));
                    }

                    // For example, server 3 and 1497 give the text "3" + "0" + "1497", which
                    // parses to 301497. If that text exceeds the int range, or holds a minus sign
                    // (such as "30-3" after a step-back below zero), TryParse fails and sets
                    // liNextId to 0.
                    int.TryParse(liServerId + "" + "0" + liNextId, out liNextId);

                    // This check also catches the 0 left by any failed parse above.
                    if (liNextId < 1)
                    {
                        throw new NucleusException(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, (int)CMessages.MessageId.ERROR_NEGATIVE_NEXT_ID));
                    }

                }
            }
            finally
            {
                // Runs whether or not an exception escaped, so every Progress diagnosis is paired
                // with a RoundTrip.
                loDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.RoundTrip);
                loDiagnostics = null;
                loDataTable = null;
                loAuxilarySQLSegments = null;
            }

            return liNextId;

        }

        /// <summary>
        /// Inserts one MEETING_OPERATION_LOG row holding a new log id, the operation code, the
        /// meeting id and type, the baton's login name, the current time to the second, and the
        /// description. It returns Success only when the insert executes. Otherwise it returns
        /// Unknown and adds a message to the baton rather than throwing.
        /// </summary>
        public CEnumerator.ReturnCode LogOperation(CEnumerator.Meeting.Operations eOperation, int iMeetingId, string sDescription)
        {
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            CTools loTools = null;

            CEnumerator.ReturnCode leRetVal = CEnumerator.ReturnCode.Unknown;
            DataSet loInsertAuxilaryParms = null;
            List<string> loAuxilarySQLSegments = null;
            string lsSQL = string.Empty;

            // Overwritten by GetNextId before it is used.
            int liID = (int)CEnumerator.DBManager.ObjectTypes.None;

            try
            {
                loDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Progress);

                // Validate
                if (iMeetingId < 1)
                {
                    // Meeting ids start at 1. A smaller id adds a missing-id message and returns
                    // Unknown without touching the database, though the finally block still
                    // records RoundTrip.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING, (int)CMessages.MessageId.ERROR_MISSING_OBJECT_ID));
                    return leRetVal;
                }

                //Initialize
                CDBManager loDBManager = new CDBManager(ref moBaton);
                loTools = new CTools(ref moBaton);

                // Get Next ID.
                liID = GetNextId(CEnumerator.Meeting.Identifiers.LogId, 1);

                // Prepare the parameters.
                CSQLManager.MakeParm(ref loInsertAuxilaryParms, "ID", CEnumerator.DBManager.DataTypes.Int, liID.ToString(), CEnumerator.DBManager.DBOperators.Equality);
                // The same DataSet is passed by ref to every MakeParm call, starting from null, so
                // all seven column values end up in one parameter set.
                CSQLManager.MakeParm(ref loInsertAuxilaryParms, "OPERATION_TYPE", CEnumerator.DBManager.DataTypes.Int, ((int)eOperation).ToString(), CEnumerator.DBManager.DBOperators.Equality);
                CSQLManager.MakeParm(ref loInsertAuxilaryParms, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Int, iMeetingId.ToString(), CEnumerator.DBManager.DBOperators.Equality);
                // OBJECT_TYPE is fixed to Meetings, which marks OBJECT_ID as a meeting id in the
                // shared log layout.
                CSQLManager.MakeParm(ref loInsertAuxilaryParms, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Int, ((int)CEnumerator.DBManager.ObjectTypes.Meetings).ToString(), CEnumerator.DBManager.DBOperators.Equality);
                CSQLManager.MakeParm(ref loInsertAuxilaryParms, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.Text, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equality);
                CSQLManager.MakeParm(ref loInsertAuxilaryParms, "LOG_TIME", CEnumerator.DBManager.DataTypes.Date, loTools.GetDate(CEnumerator.TimeAccuracy.Seconds), CEnumerator.DBManager.DBOperators.Equality);
                CSQLManager.MakeParm(ref loInsertAuxilaryParms, "DESCRIPTION", CEnumerator.DBManager.DataTypes.Text, sDescription, CEnumerator.DBManager.DBOperators.Equality);

                // Builds the statement for the named table from the accumulated parameters.
                lsSQL = CSQLManager.GetSQL("MEETING_OPERATION_LOG", loInsertAuxilaryParms);

                //Execute
                if (loDBManager.ExecuteSQL(lsSQL) != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, (int)CMessages.MessageId.ERROR_SQL_EXECUTION));

                }
                else  //Success
                {
                    leRetVal = CEnumerator.ReturnCode.Success;
                }

            }
            catch (Exception loEx)
            {
                // Exceptions thrown by GetNextId, such as a missing server id, land here. Their
                // text is passed as the only segment of the generic error message, and the list is
                // reused for that purpose.
                loAuxilarySQLSegments = new List<string>();
                loAuxilarySQLSegments.Add(loEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, (int)CMessages.MessageId.ERROR_GENERIC, loAuxilarySQLSegments));
                leRetVal = CEnumerator.ReturnCode.Unknown;
            }
            finally
            {
                loDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.RoundTrip);
                loDiagnostics = null;
                loInsertAuxilaryParms = null;
                loTools = null;
                loAuxilarySQLSegments = null;
            }
            // Unknown unless the insert succeeded; details are in the baton's messages.
            return leRetVal;
        }

        #endregion "Public Methods"
    }
}
