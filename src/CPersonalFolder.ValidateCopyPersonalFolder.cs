/*
 * Checks whether a personal folder may be copied under a given parent folder, returning Success
 * only when every check passes and otherwise UnKnown, usually with a message added to
 * moBaton.Messages. After a null check and a security check for the login name, it builds six
 * queries in a fixed order, runs them in one GetData call and reads each result table by its
 * position. The checks compare the object type and sub-type from the first rows of the parent's
 * and the folder's file-folder results, then look at the first row of the deleted-entries result.
 * Exceptions become a message, and the finally block closes the diagnosis started at entry.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.PersonalFolder;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CPersonalFolder
    {
        public CEnumerator.ReturnCode ValidateCopyPersonalFolder(PersonalFolder oCopyPersonalFolder)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // This stays UnKnown until the very end, so every early return and the catch path
            // report UnKnown to the caller.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.UnKnown;
            CDBManager oDBManager = null;
            List<string> soErrorMessage = null;
            List<string> sqlStrings = null;   
            List<string> strParams = null;            
            bool bValidated = true;
            DataSet oDataSet = null;
            DateTime dtCurrentDateTime = new DateTime();
            DateTime dtMaxDeleteTime = new DateTime();
            // These start at -1, but TryParse sets its output to 0 when parsing fails, so -1
            // remains only when the column itself holds -1.
            int iTargetObjectType = -1;
            int iSourceObjectType = -1;
            int iTargetObjectSubType = -1;
            int iSourceObjectSubType = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBManager = new CDBManager(ref moBaton);
                // A null request adds a message and returns before any query is built.
                if (oCopyPersonalFolder == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, 2, null, 1));
                    return eReturnCode;
                }

                CSecurity security = new CSecurity(ref moBaton);
                // When access is not Authorized the method returns UnKnown without adding a
                // message of its own.
                if (security.CheckSecurity(CEnumerator.Objects.PersonalFolderRef, (int)CEnumerator.Objects.PersonalFolderRef,
                    CEnumerator.PersonalFolder.Security.CanCopyPersonalFolder, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Authorized)
                {
                    return eReturnCode;
                }

                // The checks below read the result tables by position, so the order of these Add
                // calls fixes their meaning: 0 parent header, 1 folder header, 2 parent file
                // folders, 3 parent folder folders, 4 folder file folders, 5 deleted entries.
                sqlStrings = new List<string>();

                strParams = new List<string>();
                strParams.Add(oCopyPersonalFolder.personalFolderHeader.PARENT_FOLDER_ID.ToString());
                strParams.Add(moBaton.iUserId.ToString());
                sqlStrings.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, CEnumerator.PersonalFolder.Queries.GetPersonalFolderHeader, strParams));            

                strParams = new List<string>();
                strParams.Add(oCopyPersonalFolder.personalFolderHeader.FOLDER_ID.ToString());
                strParams.Add(moBaton.iUserId.ToString());
                sqlStrings.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, CEnumerator.PersonalFolder.Queries.GetPersonalFolderHeader, strParams));

                strParams = new List<string>();
                strParams.Add(oCopyPersonalFolder.personalFolderHeader.PARENT_FOLDER_ID.ToString());
                // The same parameter list, holding only the parent id, feeds both of these
                // queries.
                sqlStrings.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, CEnumerator.PersonalFolder.Queries.GetFileFolders, strParams));
                sqlStrings.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, CEnumerator.PersonalFolder.Queries.GetFolderFolders, strParams));

                strParams = new List<string>();
                strParams.Add(oCopyPersonalFolder.personalFolderHeader.FOLDER_ID.ToString());
                sqlStrings.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, CEnumerator.PersonalFolder.Queries.GetFileFolders, strParams));

                strParams = new List<string>();
                strParams.Add(oCopyPersonalFolder.personalFolderHeader.PARENT_FOLDER_ID.ToString());
                strParams.Add(oCopyPersonalFolder.personalFolderHeader.FOLDER_ID.ToString());
                strParams.Add(moBaton.iUserId.ToString());
                sqlStrings.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, CEnumerator.PersonalFolder.Queries.GetDeletedEntriesForObject, strParams));

                oDataSet = new DataSet();
                oDataSet = oDBManager.GetData(sqlStrings, false);
                
                // A missing or empty DataSet stops validation before any table is indexed.
                if (oDataSet == null ||  oDataSet.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, 63, null, 1));
                    return eReturnCode;
                }

                // A parent folder id of 16 skips the parent header requirement; the folder's own
                // header is always required by the next check.
                if(oCopyPersonalFolder.personalFolderHeader.PARENT_FOLDER_ID != 16 && oDataSet.Tables[0].Rows.Count <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, 16, null, 1));
                    return eReturnCode;
                }

                if (oDataSet.Tables[1].Rows.Count <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, 16, null, 1));
                    return eReturnCode;
                }

                // Tables 2 and 4 must have rows because their first rows are read without further
                // checks below.
                if(oDataSet.Tables[2].Rows.Count <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, 24, null, 1));
                    return eReturnCode;
                }

                if (oDataSet.Tables[4].Rows.Count <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, 25, null, 1));
                    return eReturnCode;
                }

                Int32.TryParse(oDataSet.Tables[2].Rows[0]["OBJECT_TYPE"].ToString(), out iTargetObjectType);
                Int32.TryParse(oDataSet.Tables[4].Rows[0]["OBJECT_TYPE"].ToString(), out iSourceObjectType);
                Int32.TryParse(oDataSet.Tables[2].Rows[0]["OBJECT_SUB_TYPE"].ToString(), out iTargetObjectSubType);
                Int32.TryParse(oDataSet.Tables[4].Rows[0]["OBJECT_SUB_TYPE"].ToString(), out iSourceObjectSubType);

                // A source whose sub-type is DeletedItems may only be copied into a target that is
                // also DeletedItems, unless the target type is -1.
                if (iSourceObjectSubType == (int)CEnumerator.PersonalFolder.ObjectSubType.DeletedItems)
                {
                    if (iTargetObjectType != -1 && iTargetObjectSubType != (int)CEnumerator.PersonalFolder.ObjectSubType.DeletedItems)
                    { 
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, 78, null, 1));
                        return eReturnCode;
                    }
                }
                // Differing types fail except EmailNode and CalendarNode, which may mix in either
                // direction; for example, source EmailNode with target CalendarNode passes. A
                // failure here only clears bValidated, so the deleted-entries check still runs and
                // may add a second message.
                if (oCopyPersonalFolder.personalFolderHeader.PARENT_FOLDER_ID != 16 && iTargetObjectType != -1 && iSourceObjectType != iTargetObjectType)
                {
                    if (iSourceObjectType == (int)CEnumerator.PersonalFolder.ObjectType.EmailNode 
                        && iTargetObjectType == (int)CEnumerator.PersonalFolder.ObjectType.CalendarNode)
                    { }
                    else if (iSourceObjectType == (int)CEnumerator.PersonalFolder.ObjectType.CalendarNode       
                        && iTargetObjectType == (int)CEnumerator.PersonalFolder.ObjectType.EmailNode)
                    { }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, 14, null, 1));
                        bValidated = false;
                    }                    
                }

                // A copy is refused until four hours after CREATED_ON of the first deleted entry:
                // a value of 10:00 blocks the copy at 13:59 and allows it from 14:00. If
                // CREATED_ON fails to parse it becomes DateTime.MinValue, giving a limit four
                // hours after MinValue that a parsed current time passes.
                if (oDataSet.Tables[5].Rows.Count > 0)
                {
                    DateTime.TryParse(new CTools(ref moBaton).GetDate(CEnumerator.TimeAccuracy.Minute, false, CEnumerator.Utilities.CustomDateFormat.WrenchTimeStamp), out dtCurrentDateTime);
                    DateTime.TryParse(oDataSet.Tables[5].Rows[0]["CREATED_ON"].ToString(), out dtMaxDeleteTime);                    
                    dtMaxDeleteTime = dtMaxDeleteTime.AddHours(4);
                    if (dtCurrentDateTime < dtMaxDeleteTime)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, 62, null, 1));
                        return eReturnCode;
                    }
                }
                
                // Success needs bValidated still true, meaning the type comparison passed.
                if(bValidated)
                    eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // The exception text is passed as the message parameter list.
                soErrorMessage = new List<string>();
                soErrorMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, 1, soErrorMessage, 1));
            }
            finally
            {
                // Being in finally, this closes the diagnosis on every path, including the early
                // returns above.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDBManager = null;
                soErrorMessage = null;
                sqlStrings = null;
                strParams = null;
                oDataSet = null;
            }
            return eReturnCode;
        }


    }
}
