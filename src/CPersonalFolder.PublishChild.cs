/*
 * Validates a publish request for a personal folder and then publishes the folder's entries in one
 * database batch. ValidatePublishChild checks that the request is present and that its header
 * FOLDER_ID has a row in PERSONAL_FOLDER. PublishChild calls it, then turns each publish entry
 * into SQL text by OBJECT_TYPE and collects related ids along the way. It runs all the statements
 * in one ExecuteSQL call and, after success, passes the collected ids to
 * ClearPersonalFolderStructureUserCache. Neither method rethrows: problems become entries in
 * moBaton.Messages, and the caller sees BusinessException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Timers;
using Wrench_Shared;

namespace PelvaNix
{
    public partial class CPersonalFolder
    {
        public CEnumerator.ReturnCode ValidatePublishChild(Wrench_DataContract.PersonalFolder.PersonalFolder oPublishChildPersonalFolder)
        {
            Wrench_Utilities.CDiagnostics cDiagnostics = new Wrench_Utilities.CDiagnostics(ref this.moBaton);
            // Start pessimistic: only the existence branch below sets success, so null input, a
            // missing folder or any exception all return BusinessException.
            CEnumerator.ReturnCode returnCode = CEnumerator.ReturnCode.BusinessException;
            Wrench_Utilities.CDBManager cDBManager = null;
            List<string> list = null;
            bool flag = true;
            DataSet dataSet = null;
            try
            {
                cDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnterMethod);
                cDBManager = new Wrench_Utilities.CDBManager(ref this.moBaton);
                // A null request gets message 2 without any database access.
                if (oPublishChildPersonalFolder == null)
                {
                    this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Message, null, CEnumerator.ReturnCode.BusinessException, null);
                }
                else
                {
                    dataSet = new DataSet();
                    // Builds a single FOLDER_ID equality parameter for GetRowCount. A null
                    // personalFolderHeader throws here, so it is reported through the catch as
                    // message 1.
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dataSet, "FOLDER_ID", CEnumerator.DBManager.DataTypes.bigInt, oPublishChildPersonalFolder.personalFolderHeader.FOLDER_ID.ToString(), CEnumerator.DBManager.DBOperators.equal);
                    // Only a count of exactly zero counts as a missing folder and gets message 29.
                    if (cDBManager.GetRowCount("PERSONAL_FOLDER", "FOLDER_ID", dataSet) == 0)
                    {
                        this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, 29, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Message, null, CEnumerator.ReturnCode.BusinessException, null);
                    }
                    else if (flag)
                    {
                        returnCode = CEnumerator.ReturnCode.SuccessCompleted;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception text is passed as the only argument of message 1, so the caller
                // gets a readable message instead of the exception.
                list = new List<string>();
                list.Add(ex.Message);
                this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, 1, list, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Message, null, CEnumerator.ReturnCode.BusinessException, null);
            }
            finally
            {
                // Runs on every path, including the exception path, so each EnterMethod diagnosis
                // is paired with an EndMethod one.
                cDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndMethod);
                cDiagnostics = null;
                cDBManager = null;
                list = null;
                dataSet = null;
            }
            return returnCode;
        }

        /// <summary>
        /// Returns SuccessCompleted only when validation passes and the batch either is empty or
        /// executes successfully. Any failure leaves BusinessException with the reason already on
        /// moBaton.Messages.
        /// </summary>
        public CEnumerator.ReturnCode PublishChild(Wrench_DataContract.PersonalFolder.PersonalFolder oPublishChildPersonalFolder)
        {
            CEnumerator.ReturnCode returnCode = CEnumerator.ReturnCode.BusinessException;
            Wrench_Utilities.CDiagnostics cDiagnostics = new Wrench_Utilities.CDiagnostics(ref this.moBaton);
            Wrench_Utilities.CDBManager cDBManager = null;
            List<string> list = null;
            List<string> list2 = null;
            List<string> list3 = null;
            // Collects ids for the cache clear after a successful batch. Nothing removes
            // duplicates, so the same id can be passed more than once.
            List<int> list4 = new List<int>();
            try
            {
                cDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnterMethod);
                cDBManager = new Wrench_Utilities.CDBManager(ref this.moBaton);
                new Wrench_Utilities.CTools(ref this.moBaton);
                if (oPublishChildPersonalFolder == null)
                {
                    this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Message, null, CEnumerator.ReturnCode.BusinessException, null);
                }
                else if (this.ValidatePublishChild(oPublishChildPersonalFolder) != CEnumerator.ReturnCode.BusinessException)
                {
                    // Statements are only gathered here and nothing runs until every entry is
                    // processed. An exception while building therefore leaves the database
                    // untouched.
                    list2 = new List<string>();
                    for (int i = 0; i < oPublishChildPersonalFolder.personalFolderPublish.Count; i++)
                    {
                        if (oPublishChildPersonalFolder.personalFolderPublish[i].OBJECT_TYPE == 20)
                        {
                            // Each statement gets a new parameter list in the order folder id,
                            // object id, current user id (moBaton.iUserId).
                            list3 = new List<string>();
                            list3.Add(oPublishChildPersonalFolder.personalFolderHeader.FOLDER_ID.ToString());
                            list3.Add(Convert.ToString(oPublishChildPersonalFolder.personalFolderPublish[i].OBJECT_ID));
                            list3.Add(Convert.ToString(this.moBaton.iUserId));
                            // Type 20 adds two statements, templates 1008 and 3001, built from the
                            // same parameters.
                            list2.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 1008, list3));
                            list2.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 3001, list3));
                            // The object id itself goes into the cache-clear list. Convert.ToInt32
                            // here sits outside any inner try, so a value that does not fit an int
                            // aborts the whole publish through the outer catch.
                            list4.Add(Convert.ToInt32(oPublishChildPersonalFolder.personalFolderPublish[i].OBJECT_ID));
                        }
                        else if (oPublishChildPersonalFolder.personalFolderPublish[i].OBJECT_TYPE == 52)
                        {
                            list3 = new List<string>();
                            list3.Add(oPublishChildPersonalFolder.personalFolderHeader.FOLDER_ID.ToString());
                            list3.Add(Convert.ToString(oPublishChildPersonalFolder.personalFolderPublish[i].OBJECT_ID));
                            list3.Add(Convert.ToString(this.moBaton.iUserId));
                            // Type 52 adds templates 1009 and 3002, then asks
                            // GetPersonalFolderAccessUserDetails with selector 2 for ids to add.
                            list2.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 1009, list3));
                            list2.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 3002, list3));
                            // The empty catch makes a failed id lookup, or an OBJECT_ID that does
                            // not convert, skip only that cache-clear contribution. The statements
                            // already added for the entry still run.
                            try
                            {
                                List<int> personalFolderAccessUserDetails = this.GetPersonalFolderAccessUserDetails(2, Convert.ToInt32(oPublishChildPersonalFolder.personalFolderPublish[i].OBJECT_ID));
                                if (personalFolderAccessUserDetails != null && personalFolderAccessUserDetails.Count<int>() > 0)
                                {
                                    list4.AddRange(personalFolderAccessUserDetails);
                                }
                            }
                            catch
                            {
                            }
                        }
                        else if (oPublishChildPersonalFolder.personalFolderPublish[i].OBJECT_TYPE == 5)
                        {
                            list3 = new List<string>();
                            list3.Add(oPublishChildPersonalFolder.personalFolderHeader.FOLDER_ID.ToString());
                            list3.Add(Convert.ToString(oPublishChildPersonalFolder.personalFolderPublish[i].OBJECT_ID));
                            list3.Add(Convert.ToString(this.moBaton.iUserId));
                            // Type 5 adds one statement, template 3003, and looks up ids with
                            // selector 3. Entries of any other OBJECT_TYPE produce no statements
                            // and are silently ignored.
                            list2.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 3003, list3));
                            try
                            {
                                List<int> personalFolderAccessUserDetails2 = this.GetPersonalFolderAccessUserDetails(3, Convert.ToInt32(oPublishChildPersonalFolder.personalFolderPublish[i].OBJECT_ID));
                                if (personalFolderAccessUserDetails2 != null && personalFolderAccessUserDetails2.Count<int>() > 0)
                                {
                                    list4.AddRange(personalFolderAccessUserDetails2);
                                }
                            }
                            catch
                            {
                            }
                            // Subtypes are optional; a null or empty objectSubTypes adds nothing
                            // beyond the 3003 statement.
                            if (oPublishChildPersonalFolder.personalFolderPublish[i].objectSubTypes != null && oPublishChildPersonalFolder.personalFolderPublish[i].objectSubTypes.Count > 0)
                            {
                                for (int j = 0; j < oPublishChildPersonalFolder.personalFolderPublish[i].objectSubTypes.Count; j++)
                                {
                                    list3 = new List<string>();
                                    list3.Add(oPublishChildPersonalFolder.personalFolderHeader.FOLDER_ID.ToString());
                                    list3.Add(Convert.ToString(oPublishChildPersonalFolder.personalFolderPublish[i].OBJECT_ID));
                                    list3.Add(Convert.ToString(this.moBaton.iUserId));
                                    // Template 3005 takes a fourth parameter, the subtype's
                                    // PROPERTY_VALUE, and that value is also the key for the
                                    // selector-4 id lookup below.
                                    list3.Add(oPublishChildPersonalFolder.personalFolderPublish[i].objectSubTypes[j].PROPERTY_VALUE.ToString());
                                    list2.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 3005, list3));
                                    try
                                    {
                                        List<int> personalFolderAccessUserDetails3 = this.GetPersonalFolderAccessUserDetails(4, Convert.ToInt32(oPublishChildPersonalFolder.personalFolderPublish[i].objectSubTypes[j].PROPERTY_VALUE));
                                        if (personalFolderAccessUserDetails3 != null && personalFolderAccessUserDetails3.Count<int>() > 0)
                                        {
                                            list4.AddRange(personalFolderAccessUserDetails3);
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                        }
                    }
                    // Example: one type-20 entry plus one type-5 entry with two subtypes gives 2 +
                    // 1 + 2 = 5 statements, all sent in one ExecuteSQL call.
                    if (list2.Count > 0)
                    {
                        if (cDBManager.ExecuteSQL(list2) != CEnumerator.ReturnCode.SuccessCompleted)
                        {
                            // An unsuccessful ExecuteSQL returns BusinessException at once, so no
                            // cache is cleared. This method adds no message of its own, and the
                            // finally block still runs.
                            return returnCode;
                        }
                        // Success is recorded before the cache clear, and that clear sits in an
                        // empty catch, so a cache failure cannot change the result.
                        returnCode = CEnumerator.ReturnCode.SuccessCompleted;
                        if (list4 != null && list4.Count<int>() > 0)
                        {
                            try
                            {
                                this.ClearPersonalFolderStructureUserCache(list4);
                            }
                            catch
                            {
                            }
                        }
                    }
                    else
                    {
                        // An empty batch, from an empty publish list or only unrecognised types,
                        // still counts as success with nothing executed.
                        returnCode = CEnumerator.ReturnCode.SuccessCompleted;
                    }
                }
            }
            catch (Exception ex)
            {
                // A null personalFolderPublish or header throws inside the loop and ends up here,
                // reported as message 1 with the exception text.
                list = new List<string>();
                list.Add(ex.Message);
                this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, 1, list, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Message, null, CEnumerator.ReturnCode.BusinessException, null);
            }
            finally
            {
                cDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndMethod);
                cDiagnostics = null;
                cDBManager = null;
                list = null;
                list2 = null;
                list = null;
                list3 = null;
            }
            return returnCode;
        }
    }
}
