/*
 * Removes a meeting and reads a meeting's data sections, reporting problems as messages on the
 * shared moBaton rather than throwing. RemoveMeeting first runs ValidateRemoveMeeting. It then
 * reads the meeting's reference number and file IDs, runs one batch of delete statements, and
 * afterwards deletes the stored files one at a time. GetMeetingDetails checks access to Internal
 * and Hybrid meetings, then gathers the requested sections into one response, merging in the
 * minutes sections from GetMinutesDetails. Each method pushes a diagnostics frame on entry and
 * pops it in finally.
 */
using System;

using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Meeting;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
      
    public partial class CMeeting
    {
         /// <summary>
         /// Returns SUCCESS when the current login may remove the given meeting and ERROR
         /// otherwise, with the reason added to moBaton.Messages. The ADMIN test upper-cases the
         /// login, so "admin" or "Admin" also skips the query. For any other login, query 39 gets
         /// the meeting ID and the login name, and an empty result means message 73. Any exception,
         /// such as one from a null meetingHeader, is caught and returned as ERROR with message 1.
         /// </summary>
         public CEnumerator.ReturnCode ValidateRemoveMeeting(Meeting oRemoveMeeting)
        {
            CDiagnostics Diag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.ERROR;
            CDBManager Wrench = null;
            List<string> asMsgParam = null, lstVar = null;
            bool bRetVal = true;
            DataSet dsReq = null;

            try
            {

                // Paired with the POP in finally; the early return below still passes through
                // finally, so the frame is popped on that path too.
                Diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.PUSH);
                Wrench = new CDBManager(ref moBaton);

                if (oRemoveMeeting == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.MESSAGE, null, CEnumerator.ReturnCode.ERROR);
                    return eRetVal;
                }

                CTools Tool = new CTools(ref moBaton);

                if (!moBaton.msLoginName.ToUpper().Equals("ADMIN"))
                {
                    lstVar = new List<string>();
                    lstVar.Add(oRemoveMeeting.meetingHeader.MEETING_ID.ToString());
                    lstVar.Add(moBaton.msLoginName);
                    dsReq = new DataSet();
                    // Only whether the result has at least one row matters; none of its columns
                    // are read.
                    dsReq = Wrench.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, 39, lstVar), false);

                    if (dsReq == null || dsReq.Tables.Count < 1 || dsReq.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING, 73, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.MESSAGE, null, CEnumerator.ReturnCode.ERROR);
                        bRetVal = false;
                    }
                }

                // bRetVal stays true on the ADMIN path and when query 39 found a row, so both of
                // those give SUCCESS.
                if (bRetVal)
                    eRetVal = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (System.Exception err)
            {
                // An exception leaves eRetVal at ERROR, and err.Message becomes the single
                // parameter of message 1.
                asMsgParam = new List<string>();
                asMsgParam.Add(err.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING, 1, asMsgParam, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.MESSAGE, null, CEnumerator.ReturnCode.ERROR);
            }
            finally
            {
                Diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.POP);
                Diag = null;
                Wrench = null;
                asMsgParam = null;
                lstVar = null;
                dsReq = null;
            }

            return eRetVal;
        }

        /// <summary>
        /// Deletes a meeting's database rows and then its stored files. Returns SUCCESS only when
        /// validation, the delete batch and every file deletion succeed. The meeting's own row must
        /// exist for the batch to run. Files are deleted after the batch, so a failed file deletion
        /// returns ERROR while the rows are already gone. An exception thrown at that stage is also
        /// reported as ERROR after the batch has run.
        /// </summary>
        public CEnumerator.ReturnCode RemoveMeeting(Meeting oRemoveMeeting)
        {
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.ERROR;
            CDiagnostics Diag = new CDiagnostics(ref moBaton);
            CDBManager Wrench = null;
            CDocument oDoc = null;
            List<string> asMsgParam = null;
            List<string> asSQLList = null, lstVar = null ;
            DataSet dsReq = null;
            DataSet dsInput = null;
            DataRow dr = null;
            int iFileID = -1;
            bool bRetVal = true;
            try
            {
                Diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.PUSH);
                Wrench = new CDBManager(ref moBaton);
                CTools Tool = new CTools(ref moBaton);              

                if (oRemoveMeeting == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.MESSAGE, null, CEnumerator.ReturnCode.ERROR);
                    return eRetVal;
                }

                // ValidateRemoveMeeting adds its own message on failure, so none is added here.
                if (ValidateRemoveMeeting(oRemoveMeeting) == CEnumerator.ReturnCode.ERROR)
                    return eRetVal;

                lstVar = new List<string>();
                asSQLList = new List<string>();
                lstVar.Add(oRemoveMeeting.meetingHeader.MEETING_ID.ToString());
                // These three queries go to GetData as one list, and the code below reads the
                // results by position: Tables[0] for MEETING_REF_NO from query 2, and Tables[1]
                // and Tables[2] for FILE_ID from queries 4 and 22. Reordering these Add calls
                // changes which table the later steps read.
                asSQLList.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, 2, lstVar), "MEETING_REF_NO"));
                asSQLList.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, 4, lstVar), "FILE_ID"));
                asSQLList.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, 22, lstVar), "FILE_ID"));
                dsReq = new DataSet();
                // The reference number and file IDs are read here, before the delete batch, and
                // every later step uses only this DataSet.
                dsReq = Wrench.GetData(asSQLList, false);

                // The delete batch is built only when the meeting's own row exists. If the meeting
                // is not found, asSQLList is emptied and the method returns ERROR.
                if (dsReq != null && dsReq.Tables.Count > 0 && dsReq.Tables[0].Rows.Count > 0)
                {
                    asSQLList = new List<string>();
                    lstVar = new List<string>();
                    lstVar.Add(oRemoveMeeting.meetingHeader.MEETING_ID.ToString());
                    // All eleven statements take only the meeting ID and are passed to ExecuteSQL
                    // together as one list, in this order.
                    asSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, 2004, lstVar));
                    asSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, 2005, lstVar));
                    asSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, 2006, lstVar));
                    asSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, 2007, lstVar));
                    asSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, 2008, lstVar));
                    asSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, 2009, lstVar));
                    asSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, 2010, lstVar));
                    asSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, 2019, lstVar));
                    asSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, 2022, lstVar));
                    asSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, 2011, lstVar));
                    asSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, 2026, lstVar));
                }
                else
                {
                    asSQLList = new List<string>();
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.MESSAGE, null, CEnumerator.ReturnCode.ERROR);
                    bRetVal = false;
                }

                // asSQLList is empty at this point only when the meeting was not found.
                if (asSQLList.Count > 0)
                {
                    // A failed batch only sets bRetVal to false; this method adds no message for
                    // it, and no files are deleted.
                    if (Wrench.ExecuteSQL(asSQLList) == CEnumerator.ReturnCode.SUCCESS)
                    {
                        CNumberGenerator oNumberGenerator = new CNumberGenerator(ref moBaton);
                        // Both this call and LogOperation read MEETING_REF_NO from the first row
                        // of Tables[0]. That row is present because the batch runs only when the
                        // table had one.
                        oNumberGenerator.MarkDeletedNumbers(dsReq.Tables[0].Rows[0]["MEETING_REF_NO"].ToString(), 9);
                        LogOperation(CEnumerator.Meeting.Operations.Meeting_Removed, Convert.ToInt32(oRemoveMeeting.meetingHeader.MEETING_ID), "Meeting '"+ dsReq.Tables[0].Rows[0]["MEETING_REF_NO"].ToString() + "' has been removed.");

                        // Each file ID gets its own single-row input DataSet from
                        // GetSchemaDeleteFile and its own DeleteFile call. A failure sets bRetVal
                        // to false, but the loop goes on and the remaining files are still
                        // attempted.
                        if (dsReq.Tables[1].Rows.Count > 0)
                        {
                            oDoc = new CDocument(ref moBaton);
                            for (int i = 0; i < dsReq.Tables[1].Rows.Count; i++)
                            {
                                // If FILE_ID does not parse, TryParse sets iFileID to 0, and that
                                // 0 is what DeleteFile receives.
                                int.TryParse(dsReq.Tables[1].Rows[i]["FILE_ID"].ToString(), out iFileID);
                                dsInput = oDoc.GetSchemaDeleteFile();
                                dr = null;
                                dr = dsInput.Tables["INPUT_MAIN"].NewRow();

                                // PROCESS_ID is the row's 1-based position in this table. For
                                // three file rows the calls carry 1, 2 and 3, and the numbering
                                // starts again at 1 for Tables[2].
                                dr["PROCESS_ID"] = i + 1;
                                dr["FILE_ID"] = iFileID;

                                dsInput.Tables["INPUT_MAIN"].Rows.Add(dr);
                                // AcceptChanges marks the added row as unchanged before the
                                // DataSet is handed to DeleteFile.
                                dsInput.AcceptChanges();
                                if (oDoc.DeleteFile(dsInput, false) != CEnumerator.ReturnCode.SUCCESS)
                                {
                                    bRetVal = false;
                                }
                            }
                        }

                        // Same steps as above for the file IDs returned by query 22, using a new
                        // CDocument instance.
                        if (dsReq.Tables[2].Rows.Count > 0)
                        {
                            oDoc = new CDocument(ref moBaton);
                            for (int i = 0; i < dsReq.Tables[2].Rows.Count; i++)
                            {
                                int.TryParse(dsReq.Tables[2].Rows[i]["FILE_ID"].ToString(), out iFileID);
                                dsInput = oDoc.GetSchemaDeleteFile();
                                dr = null;
                                dr = dsInput.Tables["INPUT_MAIN"].NewRow();

                                dr["PROCESS_ID"] = i + 1;
                                dr["FILE_ID"] = iFileID;

                                dsInput.Tables["INPUT_MAIN"].Rows.Add(dr);
                                dsInput.AcceptChanges();
                                if (oDoc.DeleteFile(dsInput, false) != CEnumerator.ReturnCode.SUCCESS)
                                {
                                    bRetVal = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        bRetVal = false;
                    }
                }

                // bRetVal is false after a missing meeting, a failed batch or any failed file
                // deletion. SUCCESS is returned only when none of these happened.
                if (bRetVal)
                    eRetVal = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (System.Exception err)
            {
                // Anything thrown, including after the batch has already run, ends here and leaves
                // eRetVal at ERROR.
                asMsgParam = new List<string>();
                asMsgParam.Add(err.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING, 1, asMsgParam, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.MESSAGE, null, CEnumerator.ReturnCode.ERROR);
            }
            finally
            {
                // Pops the frame pushed at the start; this runs for the early returns as well.
                Diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.POP);
                Diag = null;
                Wrench = null;
                asSQLList = null;
                lstVar = null;
                dsReq = null;
                dsInput = null;
                dr = null;
                oDoc = null;
            }

            return eRetVal;
        }


        /// <summary>
        /// Returns the requested sections of one meeting as a keyed DataResponse.
        /// moBaton.Messages.ProcessStatus is set to 1 on success and to -1 on any rejection or
        /// exception. A null or empty meetingProperty list means every section. Each selected
        /// section adds one named query to SQLDictionary, and all of them are fetched in a single
        /// GetData call. The two minutes sections come from GetMinutesDetails instead.
        /// </summary>
        public DataResponse GetMeetingDetails(GetMeeting getMeeting)
        {
            CDiagnostics Diag = new CDiagnostics(ref moBaton);
            CDBManager Wrench = null;
            DataResponse oResponse = new DataResponse();
            List<string> asMsgParam = null, lstVar = null;
            bool bAllProps = false;
            string sLoginName = string.Empty;
            DataResponse oLocalResponse = null;
            Dictionary<string, string> SQLDictionary = null;
            DataSet dsReq = null;
            string sParam = string.Empty;
            DataSet dsValidateMeeting = null;
            int iOrderId = -1;
            try
            {
                Diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.PUSH);

                // Set first so that the early returns below hand back the caller's token.
                oResponse.Token = getMeeting.Token;
                Wrench = new CDBManager(ref moBaton);

                // IDs of 0 or below are rejected before any query runs.
                if (getMeeting.MEETING_ID < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.MESSAGE, null, CEnumerator.ReturnCode.ERROR);
                    moBaton.Messages.ProcessStatus = -1;
                    return oResponse;
                }

                if (getMeeting.meetingProperty == null || getMeeting.meetingProperty.Count < 1)
                    bAllProps = true;

                dsValidateMeeting = new DataSet();
                lstVar = new List<string>();
                lstVar.Add(getMeeting.MEETING_ID.ToString());
                
                // Query 2 looks up the meeting row. When it returns no row, the access check below
                // is skipped and the section queries still run.
                dsValidateMeeting = Wrench.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, 2, lstVar), false);

                if (dsValidateMeeting != null && dsValidateMeeting.Tables.Count > 0 && dsValidateMeeting.Tables[0].Rows.Count > 0)
                {
                    // ORDER_ID is used only by the Hybrid fallback, which needs it to be above 0.
                    // A value that does not parse becomes 0 and so turns that fallback off.
                    int.TryParse(dsValidateMeeting.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);

                    // The access type column is compared as text against the enum's integer value.
                    // Only Internal and Hybrid meetings are checked; any other type goes straight
                    // to the section queries.
                    if (dsValidateMeeting.Tables[0].Rows[0]["MEETING_ACCESS_TYPE"].ToString().Equals(((int)CEnumerator.Meeting.MeetingAccessType.Internal).ToString()) || dsValidateMeeting.Tables[0].Rows[0]["MEETING_ACCESS_TYPE"].ToString().Equals(((int)CEnumerator.Meeting.MeetingAccessType.Hybrid).ToString()))
                    {
                        dsReq = new DataSet();
                        CSQLManager.MakeParm(ref dsReq, "MEETING_ID", CEnumerator.DBManager.DataTypes.NUMBER, getMeeting.MEETING_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                        CSQLManager.MakeParm(ref dsReq, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUALS);
                        // The first test is whether the login is listed in MEETING_USERS for this
                        // meeting. Any result other than SUCCESS counts as not listed.
                        if (Wrench.GetFieldValue("MEETING_USERS", "LOGIN_NAME", ref sParam, dsReq) != CEnumerator.ReturnCode.SUCCESS)
                        {
                            // When sParam came back empty, a Hybrid meeting tied to an order gets
                            // a second test against ORDER_RESOURCES for that order. With ORDER_ID
                            // 17, a user missing from MEETING_USERS but listed for order 17
                            // passes. The same user gets message 92 on an Internal meeting, or on
                            // a Hybrid meeting whose ORDER_ID is 0.
                            if (string.IsNullOrEmpty(sParam) && dsValidateMeeting.Tables[0].Rows[0]["MEETING_ACCESS_TYPE"].ToString().Equals(((int)CEnumerator.Meeting.MeetingAccessType.Hybrid).ToString()) && iOrderId > 0)
                            {
                                dsReq = new DataSet();
                                CSQLManager.MakeParm(ref dsReq, "ORDER_ID", CEnumerator.DBManager.DataTypes.NUMBER, iOrderId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                                CSQLManager.MakeParm(ref dsReq, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUALS);
                                // The login is not among the order's resources either, so message
                                // 177 is added and the request ends.
                                if (Wrench.GetFieldValue("ORDER_RESOURCES", "LOGIN_NAME", ref sParam, dsReq) != CEnumerator.ReturnCode.SUCCESS)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING, 177, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.MESSAGE, null, CEnumerator.ReturnCode.ERROR);
                                    moBaton.Messages.ProcessStatus = -1;
                                    return oResponse;
                                }
                            }
                            else
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING, 92, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.MESSAGE, null, CEnumerator.ReturnCode.ERROR);
                                moBaton.Messages.ProcessStatus = -1;
                                return oResponse;
                            }
                        }
                    }
                }

                List<string> asSQLList = new List<string>();
                SQLDictionary = new Dictionary<string, string>();
                
                // A null or empty list sets bAllProps, and then every section query is added.
                if (!bAllProps ? getMeeting.meetingProperty.Contains(CEnumerator.Meeting.MeetingProperty.MeetingDetails) : bAllProps)
                {
                    // Every section except QUICK_NOTES takes only the meeting ID. Each key is
                    // added at most once because each section has its own test, so duplicates in
                    // meetingProperty add nothing.
                    lstVar = new List<string>();
                    lstVar.Add(getMeeting.MEETING_ID.ToString());
                    SQLDictionary.Add("MEETING_DETAILS", CSQLManager.GetSQL(CEnumerator.Modules.MEETING, 16, lstVar));
                }

                if (!bAllProps ? getMeeting.meetingProperty.Contains(CEnumerator.Meeting.MeetingProperty.MeetingDelvarables) : bAllProps)
                {
                    lstVar = new List<string>();
                    lstVar.Add(getMeeting.MEETING_ID.ToString());
                    SQLDictionary.Add("MEETING_DELIVARABLES", CSQLManager.GetSQL(CEnumerator.Modules.MEETING, 17, lstVar));
                }

                if (!bAllProps ? getMeeting.meetingProperty.Contains(CEnumerator.Meeting.MeetingProperty.MeetingAttachments) : bAllProps)
                {
                    lstVar = new List<string>();
                    lstVar.Add(getMeeting.MEETING_ID.ToString());
                    SQLDictionary.Add("MEETING_ATTACHMENTS", CSQLManager.GetSQL(CEnumerator.Modules.MEETING, 18, lstVar));                    
                }

                if (!bAllProps ? getMeeting.meetingProperty.Contains(CEnumerator.Meeting.MeetingProperty.MeetingUsers) : bAllProps)
                {
                    lstVar = new List<string>();
                    lstVar.Add(getMeeting.MEETING_ID.ToString());
                    SQLDictionary.Add("MEETING_USERS", CSQLManager.GetSQL(CEnumerator.Modules.MEETING, 19, lstVar));
                }

                if (!bAllProps ? getMeeting.meetingProperty.Contains(CEnumerator.Meeting.MeetingProperty.MinutesActionieeData) : bAllProps)
                {
                    lstVar = new List<string>();
                    lstVar.Add(getMeeting.MEETING_ID.ToString());
                    SQLDictionary.Add("MINUTES_ACTIONIEE", CSQLManager.GetSQL(CEnumerator.Modules.MEETING, 20, lstVar));
                }

                if (!bAllProps ? getMeeting.meetingProperty.Contains(CEnumerator.Meeting.MeetingProperty.MinutesNonInviteeData) : bAllProps)
                {
                    lstVar = new List<string>();
                    lstVar.Add(getMeeting.MEETING_ID.ToString());
                    SQLDictionary.Add("MINUTES_NON_INVITEE", CSQLManager.GetSQL(CEnumerator.Modules.MEETING, 21, lstVar));
                }

                if (!bAllProps ? getMeeting.meetingProperty.Contains(CEnumerator.Meeting.MeetingProperty.QuickNotes) : bAllProps)
                {
                    lstVar = new List<string>();
                    lstVar.Add(getMeeting.MEETING_ID.ToString());
                    lstVar.Add(moBaton.msLoginName);
                    // QUICK_NOTES is the only section that also passes the login name, so its rows
                    // depend on who is asking. The query is narrowed to the COMMENTS field and
                    // passed through MakeDistinct with 0.
                    SQLDictionary.Add("QUICK_NOTES", CSQLManager.MakeDistinct(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, 36, lstVar), "COMMENTS"),0));
                }

                if (!bAllProps ? getMeeting.meetingProperty.Contains(CEnumerator.Meeting.MeetingProperty.MeetingExternalUsers) : bAllProps)
                {
                    lstVar = new List<string>();
                    lstVar.Add(getMeeting.MEETING_ID.ToString());
                    SQLDictionary.Add("MEETING_EXT_USERS", CSQLManager.GetSQL(CEnumerator.Modules.MEETING, 55, lstVar));
                }

                if (!bAllProps ? getMeeting.meetingProperty.Contains(CEnumerator.Meeting.MeetingProperty.MeetingAgenda) : bAllProps)
                {
                    lstVar = new List<string>();
                    lstVar.Add(getMeeting.MEETING_ID.ToString());
                    SQLDictionary.Add("MEETING_AGENDA", CSQLManager.GetSQL(CEnumerator.Modules.MEETING, 58, lstVar));
                }

                if (!bAllProps ? getMeeting.meetingProperty.Contains(CEnumerator.Meeting.MeetingProperty.MeetingEscalationDetails) : bAllProps)
                {
                    lstVar = new List<string>();
                    lstVar.Add(getMeeting.MEETING_ID.ToString());
                    SQLDictionary.Add("MINUTES_ESCALATION", CSQLManager.GetSQL(CEnumerator.Modules.MEETING, 64, lstVar));
                }
               
                // GetData returns a new DataResponse that replaces the one created at the start.
                oResponse = Wrench.GetData(SQLDictionary, false);

                // Minutes are fetched when either minutes section is requested or when all
                // sections are wanted. GetMinutesDetails fills oLocalResponse by reference.
                if (!bAllProps ? (getMeeting.meetingProperty.Contains(CEnumerator.Meeting.MeetingProperty.MinutesDetails) || getMeeting.meetingProperty.Contains(CEnumerator.Meeting.MeetingProperty.MinutesAttachments)) : bAllProps)
                {                    
                    GetMinutesDetails(Convert.ToInt32(getMeeting.MEETING_ID), ref oLocalResponse);
                    
                    // When all sections are wanted, every entry from the minutes response is
                    // copied over. MINUTES_ESCALATION is in both (the same rows), so it is set, not added.
                    if (bAllProps)
                    {
                        for (int i = 0; i < oLocalResponse.DataList.Count; i++)
                        {
                            var MinutesData = oLocalResponse.DataList.ElementAt(i);
                            ((oResponse).DataList)[MinutesData.Key] = MinutesData.Value;                            
                        }                                               
                    }

                    if (!bAllProps && getMeeting.meetingProperty.Contains(CEnumerator.Meeting.MeetingProperty.MinutesDetails))
                    {
                        // When MINUTES_DETAILS is not present, FirstOrDefault yields a default
                        // key/value pair, and that pair is what gets added.
                        var MinutesDetails = oLocalResponse.DataList.Where(c => c.Key == "MINUTES_DETAILS").FirstOrDefault();
                        (oResponse.DataList).Add(MinutesDetails.Key, MinutesDetails.Value);
                    }

                    if (!bAllProps &&  getMeeting.meetingProperty.Contains(CEnumerator.Meeting.MeetingProperty.MinutesAttachments))
                    {
                        // Only the requested minutes sections are copied. Asking for
                        // MinutesAttachments alone leaves MINUTES_DETAILS out of the response.
                        var minuteAttachments = oLocalResponse.DataList.Where(c => c.Key == "MINUTES_ATTACHMENTS").FirstOrDefault();
                        (oResponse.DataList).Add(minuteAttachments.Key, minuteAttachments.Value);
                    }
                }                
                
                // Reached only when no check failed and nothing threw.
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (System.Exception err)
            {
                // oResponse is returned as it stands: it is the GetData result if the exception
                // came after that call, and the response created at the start otherwise.
                asMsgParam = new List<string>();
                asMsgParam.Add(err.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING, 1, asMsgParam, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.MESSAGE, null, CEnumerator.ReturnCode.ERROR);
                moBaton.Messages.ProcessStatus = -1;
            }
            finally
            {
                Diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.POP);
                Diag = null;
                Wrench = null;
                asMsgParam = null;
                lstVar = null;
                oLocalResponse = null;
                dsReq = null;
            }
            return oResponse;
        }
    }
}
