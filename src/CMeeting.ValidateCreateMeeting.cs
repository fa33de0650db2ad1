/*
 * Checks a meeting-creation contract before anything is saved, and returns Success only if every
 * check passes. It checks header fields, deliverables, internal users, external emails and agendas
 * in turn, running row-count queries through one CDBManager. It does not stop at the first
 * failure: each failed rule adds a message to moBaton.Messages and clears ValidationSuccess, so
 * the caller can see every problem at once. A null contract returns at once, and any exception is
 * caught and turned into a single message. In both cases the result is Failure.
 */
using System;
using System.Web.Services;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.DBManager;

namespace PelvaNix
{
    public partial class CMeeting
	{
        /// <summary>
        /// This method is for Validating the Create Meeting DataContract
        /// </summary>
        public ReturnCode ValidateCreateMeeting(Wrench_DataContract.Meeting.Meeting oCreateMeeting)
        {
            CDiagnostics oDiagonstics = new CDiagnostics(ref moBaton);
            // Starts as Failure and is set to Success only at the end, so an early return or an
            // exception leaves Failure.
            ReturnCode ReturnCode = ReturnCode.Failure;
            CDBManager oDBManager = null;
            DataSet oDataSet = null;
            List<string> oParam = null;
            // Cleared by every failed rule; read once at the end to decide the return code.
            bool ValidationSuccess = true;
            // Makes the unknown or disabled user message appear only once, however many users fail
            // the lookup.
            bool UserValidationIssuePresent = false;
            CMail oMail = null;
            // Starts at -1 so the mandatory check runs only when the config value read later is
            // exactly 1.
            int MEETING_TYPE_IS_MANDATORY = -1;
            try
            {
                oDiagonstics.WrenchDiagnosis(DiagnosisTrigger.At_MethodStart);
                oDBManager = new CDBManager(ref moBaton);


                // A null contract gets message 2 and returns before the try reaches any database
                // work. The finally block still runs.
                if (oCreateMeeting == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MEETING, 2));
                    return ReturnCode;
                }


                /***************MEETING_REF_NO***************/
                oDataSet = new DataSet();
                // A fresh DataSet is built before each query so that filter parameters from
                // earlier checks are not carried over.
                CSQLManager.MakeParm(ref oDataSet, "MEETING_REF_NO", DataTypes.DT_string, oCreateMeeting.meetingHeader.MEETING_REF_NO.ToString(), DBOperators.Equal);
                // Any existing MEETING_HEADER row with the same reference number means it is a
                // duplicate.
                if (oDBManager.GetRowCount("MEETING_HEADER", "MEETING_ID", oDataSet) > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MEETING, 13));
                    ValidationSuccess = false;
                }

                /******where ORDER_ID Exists******/

                if (oCreateMeeting.meetingHeader.ORDER_ID != null)
                {
                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", DataTypes.DT_int, oCreateMeeting.meetingHeader.ORDER_ID.Value.ToString(), DBOperators.Equal);

                    // A supplied order id must match at least one ORDER_MASTER row. A null
                    // ORDER_ID skips this check.
                    if (oDBManager.GetRowCount("ORDER_MASTER", "ORDER_ID", oDataSet) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MEETING, 11));
                        ValidationSuccess = false;
                    }
                }


                // Compare returns 1 only when the start is later than the end. Equal start and end
                // times therefore pass, while a 10:00 start with a 09:00 end fails with message
                // 12.
                if (DateTime.Compare(Convert.ToDateTime(oCreateMeeting.meetingHeader.START_TIME.Value), Convert.ToDateTime(oCreateMeeting.meetingHeader.END_TIME.Value)) == 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MEETING, 12));
                    ValidationSuccess = false;
                }

                // A null access type is allowed. Any other value outside 1, 2 and 3 gets message
                // 178.
                if (oCreateMeeting.meetingHeader.MEETING_ACCESS_TYPE != null)
                {
                    if (oCreateMeeting.meetingHeader.MEETING_ACCESS_TYPE != 1)
                    {
                        if (oCreateMeeting.meetingHeader.MEETING_ACCESS_TYPE != 2)
                        {
                            if (oCreateMeeting.meetingHeader.MEETING_ACCESS_TYPE != 3)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MEETING, 178));
                                ValidationSuccess = false;
                            }
                        }
                    }
                }

                oDBManager.GetFieldValue("CONFIG_MOM", "MEETING_TYPE_IS_MANDATORY", ref MEETING_TYPE_IS_MANDATORY);

                // When the flag is 1, the meeting type must be given and must exist in
                // MEETING_TYPE_MASTER. Any other flag value skips both checks.
                if (MEETING_TYPE_IS_MANDATORY == 1)
                {
                    if (oCreateMeeting.meetingHeader.MEETING_TYPE_ID != null)
                    {
                        oDataSet = new DataSet();
                        CSQLManager.MakeParm(ref oDataSet, "MEETING_TYPE_ID", DataTypes.DT_int, oCreateMeeting.meetingHeader.MEETING_TYPE_ID.Value.ToString(), DBOperators.Equal);

                        if (oDBManager.GetRowCount("MEETING_TYPE_MASTER", "MEETING_TYPE_ID", oDataSet) < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MEETING, 189));
                            ValidationSuccess = false;
                        }
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MEETING, 188));
                        ValidationSuccess = false;
                    }
                }


                /****************Where Meeting Deliverables Validations**********/
                if (oCreateMeeting.meetingDeliverables != null && oCreateMeeting.meetingDeliverables.Count > 0)
                {
                    if (oCreateMeeting.meetingDeliverables != null && oCreateMeeting.meetingDeliverables.Count > 0)
                    {
                        // Distinct on the anonymous type compares OBJECT_ID and OBJECT_TYPE by
                        // value. For example, two deliverables {5, 0} give a distinct count of 1
                        // against 2 items, which adds message 65.
                        if (!(oCreateMeeting.meetingDeliverables.Select(x => new { x.OBJECT_ID, OBJECT_TYPE = x.OBJECT_TYPE.Value }).Distinct().ToList().Count().Equals(oCreateMeeting.meetingDeliverables.Count())))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MEETING, 65));
                            ValidationSuccess = false;
                        }

                        for (int i = 0; i < oCreateMeeting.meetingDeliverables.Count; i++)
                        {

                            // Type 0 ids are looked up in DOC_INFO, and type 1 ids in WBS_DETAILS.
                            // Deliverables of any other type get no existence check.
                            if (oCreateMeeting.meetingDeliverables[i].OBJECT_TYPE.Value == 0) // 0 - DOC
                            {
                                oDataSet = new DataSet();
                                CSQLManager.MakeParm(ref oDataSet, "IDOC_ID", DataTypes.DT_int,
                                    oCreateMeeting.meetingDeliverables[i].OBJECT_ID.Value.ToString(), DBOperators.Equal);
                                if (oDBManager.GetRowCount("DOC_INFO", "IDOC_ID", oDataSet) < 1)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MEETING, 15));
                                    ValidationSuccess = false;
                                    // The break stops at the first missing object, so the contract
                                    // gets only one message 15 and the later deliverables are not
                                    // queried.
                                    break;
                                }
                            }

                            if (oCreateMeeting.meetingDeliverables[i].OBJECT_TYPE.Value == 1) // 1 - TASK
                            {
                                oDataSet = new DataSet();
                                CSQLManager.MakeParm(ref oDataSet, "TASK_ID", DataTypes.DT_int,
                                    oCreateMeeting.meetingDeliverables[i].OBJECT_ID.Value.ToString(), DBOperators.Equal);
                                if (oDBManager.GetRowCount("WBS_DETAILS", "TASK_ID", oDataSet) < 1)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MEETING, 15));
                                    ValidationSuccess = false;
                                    break;
                                }
                            }
                        }
                    }
                }

                /**************************Where Meeting Users Validation********************/

                if (oCreateMeeting.meetingUsers != null && oCreateMeeting.meetingUsers.Count > 0)
                {
                    if (oCreateMeeting.meetingUsers != null && oCreateMeeting.meetingUsers.Count > 0)
                    {

                        for (int i = 0; i < oCreateMeeting.meetingUsers.Count; i++)
                        {
                            // Any user type other than the four listed UserType values gets
                            // message 18, with that user's login name as its parameter. The
                            // existence check below still runs for that user.
                            if (!((oCreateMeeting.meetingUsers[i].USER_TYPE.Value == (int)UserType.QuorumRequired) || (oCreateMeeting.meetingUsers[i].USER_TYPE.Value == (int)UserType.Invitee) || (oCreateMeeting.meetingUsers[i].USER_TYPE.Value == (int)UserType.Host) || (oCreateMeeting.meetingUsers[i].USER_TYPE.Value == (int)UserType.Observer)))
                            {
                                oParam = new List<string>();
                                oParam.Add(oCreateMeeting.meetingUsers[i].LOGIN_NAME.ToString());
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MEETING, 18, oParam));
                                ValidationSuccess = false;
                            }

                            oDataSet = new DataSet();
                            CSQLManager.MakeParm(ref oDataSet, "LOGIN_NAME", DataTypes.DT_string, oCreateMeeting.meetingUsers[i].LOGIN_NAME.ToString(), DBOperators.Equal);
                            // The login must match a USER_MSTR row whose USERDISABLED is 0, so a
                            // disabled account counts as missing.
                            CSQLManager.MakeParm(ref oDataSet, "USERDISABLED", DataTypes.DT_int, "0", DBOperators.Equal);
                            // The query still runs for every user, but once the flag is set, later
                            // failures add no more messages.
                            if (oDBManager.GetRowCount("USER_MSTR", "LOGIN_NAME", oDataSet) < 1 && !UserValidationIssuePresent)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.USER, 269));
                                ValidationSuccess = false;
                                UserValidationIssuePresent = true;
                            }
                        }
                        // A duplicate is the same login with the same user type. The same login
                        // under two different types passes this check.
                        if (!(oCreateMeeting.meetingUsers.Select(x => new { x.LOGIN_NAME, USER_TYPE = x.USER_TYPE.Value }).Distinct().ToList().Count().Equals(oCreateMeeting.meetingUsers.Count())))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MEETING, 16));
                            ValidationSuccess = false;
                        }

                        // Take(2) stops counting after a second user of type 3 is found. More than
                        // one such user gives message 77.
                        if ((oCreateMeeting.meetingUsers.Where(x => x.USER_TYPE.Value.Equals(3)).Take(2).Count() > 1))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MEETING, 77));
                            ValidationSuccess = false;
                        }
                    }
                }


                //Where Meeting External User Validation
                if (oCreateMeeting.meetingExternalUsers != null && oCreateMeeting.meetingExternalUsers.Count > 0)
                {
                    oMail = new CMail(ref moBaton);
                    for (int i = 0; i < oCreateMeeting.meetingExternalUsers.Count; i++)
                    {
                        // ValidateEmailID must return 1 for an address to count as valid. The loop
                        // stops at the first invalid address, so message 129 appears at most once.
                        if (oMail.ValidateEmailID(oCreateMeeting.meetingExternalUsers[i].EXTERNAL_EMAIL_ID) != 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MEETING, 129));
                            ValidationSuccess = false;
                            break;
                        }
                    }
                    // The addresses are compared as exact strings, so two emails that differ only
                    // in letter case are not caught as duplicates here.
                    if (!(oCreateMeeting.meetingExternalUsers.Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList().Count().Equals(oCreateMeeting.meetingExternalUsers.Count())))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MEETING, 130));
                        ValidationSuccess = false;
                    }

                }

                //Where Meeting AGenda Validation
                if (oCreateMeeting.meetingAgendas != null && oCreateMeeting.meetingAgendas.Count > 0)
                {
                    // Descriptions are trimmed and upper-cased before comparing, so " Budget" and
                    // "budget" count as duplicates and add message 135.
                    if (!(oCreateMeeting.meetingAgendas.Select(x => x.DESCRIPTION.Trim().ToUpper()).Distinct().ToList().Count().Equals(oCreateMeeting.meetingAgendas.Count())))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MEETING, 135));
                        ValidationSuccess = false;
                    }
                }

                // Reached only when no rule cleared the flag and no exception was thrown.
                if (ValidationSuccess)
                {
                    ReturnCode = ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown in the try block is reported as message 1, with the
                // exception text as its parameter. The return code stays Failure.
                oParam = new List<string>();
                oParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MEETING, 1, oParam));
            }
            finally
            {
                // Runs on every path, including the early return and the catch, so the method-end
                // diagnosis is always paired with the start.
                oDiagonstics.WrenchDiagnosis(DiagnosisTrigger.At_MethodEnd);
                oDiagonstics = null;
                oDBManager = null;
                oParam = null;
                oDataSet = null;
                oMail = null;

            }

            return ReturnCode;

        }
    }
}
