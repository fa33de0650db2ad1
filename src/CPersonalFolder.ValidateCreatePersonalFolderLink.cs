/*
 * Validates and then stores links between a user's personal folder and a list of objects.
 * PersonalFolderObjectLink is the entry point: unless the header asks to skip validation, it calls
 * ValidateCreatePersonalFolderLink, then builds one PERSONAL_FOLDER_OBJECTS statement per item,
 * runs them together and writes a change log entry. The validator loads the folder and its details
 * with two SQL statements in one round trip and rejects the whole request on any folder-level
 * problem. It then checks each item against the folder's object type and sub type. Both methods
 * report problems only through moBaton.Messages and give the outcome through the returned code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Wrench_DataContract;

using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_DataContract.PersonalFolder;

namespace PelvaNix
{
    public partial class CPersonalFolder
    {
        #region "ValidateCreatePersonalFolderLink"

        /// <summary>
        /// This method validates the external data being supplied in order to determine whether we have sufficient information to complete the operation
        /// </summary>
        /// <param name="oCreatePersonalFolderLink"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode ValidateCreatePersonalFolderLink(PersonalFolder oCreatePersonalFolderLink)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Every early return below hands back this BaseFailure value; it becomes Success only
            // at the end, when no item check has cleared bReturn.
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.BaseFailure;
            CDBManager oDBManager = null;
            List<string> oErrLst = null;
            List<string> lstPrms = null;
            List<string> arrSQL = null;
            bool bReturn = true;
            DataSet oDset = null;
            DataSet oDsetSQL = null;
            int iLogType = -1;
            int iLogSubType = -1;
            CUtility oUtility = null;
            // These three flags stop repeated messages across the item loop: bFail for links that
            // already exist, bFail2 for unknown object ids, bFail2_5 for missing file references.
            // Once a flag is set, later items that fail the same check add no message, and bReturn
            // stays false.
            bool bFail = false;
            bool bFail2 = false;
            bool bFail2_5 = false;

            try
            {
                // The matching DiagnosisEnd call sits in finally, so it runs on every return path,
                // including the early returns and the catch.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosisStart);
                oDBManager = new CDBManager(ref moBaton);
                if (oCreatePersonalFolderLink == null)
                {
                    //Log invalid arguments
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.CREATE_PERSONAL_FOLDER, CMessage.CreatePersonalFolderLink.INVALID_ARGUMENTS));

                    return eReturn;
                }//else/null args

                lstPrms = new List<string>();
                arrSQL = new List<string>();
                // Statement 8 takes the folder id first and the user id second, while statement 42
                // below takes them in the opposite order, so each gets its own parameter list.
                lstPrms.Add(oCreatePersonalFolderLink.personalFolderHeader.FOLDER_ID.ToString()); //1
                lstPrms.Add(moBaton.iUserId.ToString()); //2

                arrSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.CREATE_PERSONAL_FOLDER, 8, lstPrms)); //check folder exists and is the method to use

                lstPrms = new List<string>();
                lstPrms.Add(moBaton.iUserId.ToString()); //1
                lstPrms.Add(oCreatePersonalFolderLink.personalFolderHeader.FOLDER_ID.ToString()); //2
                arrSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.CREATE_PERSONAL_FOLDER, 42, lstPrms)); //get folder info

                oDsetSQL = new DataSet();
                // Both statements go in one GetData call and their results are read by position:
                // table 0 comes from statement 8 and table 1 from statement 42. Reordering the
                // statements changes which check reads which table.
                oDsetSQL = oDBManager.GetData(arrSQL);
                // A null result, no tables or no row in table 0 stops the request with
                // FOLDER_NOT_FOUND before any item is looked at.
                if (oDsetSQL == null || oDsetSQL.Tables.Count < 1 || oDsetSQL.Tables[0].Rows.Count < 1)
                {
                    //log folder not found here
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.CREATE_PERSONAL_FOLDER, CMessage.CreatePersonalFolderLink.FOLDER_NOT_FOUND));

                    return eReturn;
                }//else/no rows

                // Table 1 must hold at least one row. If GetData returned only one table, indexing
                // table 1 throws and the catch reports the exception text instead.
                if (oDsetSQL.Tables[1].Rows.Count < 1)
                {
                    //log object type here
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.CREATE_PERSONAL_FOLDER, CMessage.CreatePersonalFolderLink.INVALID_OBJECT_TYPE));

                    return eReturn;
                }//else/no rows

                // OBJECT_TYPE is read from the first row of table 0. int.TryParse writes 0 when
                // the text does not parse, so iLogType ends up as -1 only when the column itself
                // holds -1.
                int.TryParse(oDsetSQL.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out iLogType);
                // A null OBJECT_SUB_TYPE skips the parse and leaves iLogSubType at -1, which the
                // item checks below treat the same as any value of 0 or less.
                if (oDsetSQL.Tables[0].Rows[0]["OBJECT_SUB_TYPE"] != DBNull.Value)
                {
                    int.TryParse(oDsetSQL.Tables[0].Rows[0]["OBJECT_SUB_TYPE"].ToString(), out iLogSubType);
                }

                if (iLogType == -1)
                {
                    //log invalid object type here
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.CREATE_PERSONAL_FOLDER, CMessage.CreatePersonalFolderLink.INVALID_OBJECT_TYPE_ADD_TO_FOLDER));

                    return eReturn;
                }//else/no valid object type

                // A folder whose sub type is PersonalFolder is refused before any item is
                // examined.
                if (iLogSubType == (int)CEnumerator.SubObjectType.PersonalFolder)
                {
                    //log invalid object sub type here
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.CREATE_PERSONAL_FOLDER, 81));

                    return eReturn;
                }//else/not a valid object for (other personal folders)


                // A folder with any SYS_CRITERIA_ID value is refused with NOT_A_CORRECT_FOLDER.
                // Only folders where that column is null go on to the item checks.
                if (oDsetSQL.Tables[0].Rows[0]["SYS_CRITERIA_ID"] != DBNull.Value)
                {
                    //log not a correct folder here
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.CREATE_PERSONAL_FOLDER, CMessage.CreatePersonalFolderLink.NOT_A_CORRECT_FOLDER));

                    return eReturn;
                }//else/null


                // One CUtility instance serves every isValidObject call in the loop.
                oUtility = new CUtility(ref moBaton);


                // Each item runs every check below even after an earlier item has failed, so one
                // call can gather several messages. An empty link list skips the loop and returns
                // Success once the folder checks pass. A null list throws and ends in the catch.
                for (int i = 0; i < oCreatePersonalFolderLink.personalFolderLink.Count; i++)
                {
                    oDset = new DataSet();
                    // A fresh parameter set holds this folder id and the item's object id for the
                    // row count against PERSONAL_FOLDER_OBJECTS.
                    CSQLManager.MakeParm(ref oDset, "FOLDER_ID", CEnumerator.DBManager.DataTypes.DTNumeric, oCreatePersonalFolderLink.personalFolderHeader.FOLDER_ID.ToString());
                    CSQLManager.MakeParm(ref oDset, "OBJECT_ID", CEnumerator.DBManager.DataTypes.DTNumeric, oCreatePersonalFolderLink.personalFolderLink[i].OBJECT_ID.ToString());
                    // Any matching row means the link already exists. Because of !bFail, only the
                    // first such item adds a message, carrying that item's OBJECT_ID. Later
                    // duplicates are still counted but are not reported.
                    if (oDBManager.GetRowCount("PERSONAL_FOLDER_OBJECTS", "FOLDER_ID", oDset) > 0 && !bFail)
                    {
                        //log object already exists
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.CREATE_PERSONAL_FOLDER, CMessage.CreatePersonalFolderLink.LINK_ALREADY_EXISTS), "Failed to create object link", 27, oCreatePersonalFolderLink.personalFolderLink[i].OBJECT_ID, "");//we are adding multiples so we dont want to spam the user



                        bReturn = false;
                        bFail = true;

                    }//else/link already exists

                    // This existence check runs only when the folder has no positive sub type;
                    // positive sub types are checked, if at all, in the Correspondence branch
                    // below. Convert.ToInt32 throws on an OBJECT_ID outside the int range, and the
                    // catch reports it.
                    if (iLogSubType <= 0 && !oUtility.isValidObject(Convert.ToInt32((oCreatePersonalFolderLink.personalFolderLink[i].OBJECT_ID)), iLogType) && !bFail2)
                    {
                        //log invalid object
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.CREATE_PERSONAL_FOLDER, CMessage.CreatePersonalFolderLink.UNKNOWN_OBJECT_ID), "Failed to create object link", 27, oCreatePersonalFolderLink.personalFolderLink[i].OBJECT_ID, "");//we are adding multiples so we dont want to spam the user



                        bReturn = false;
                        bFail2 = true;
                    }




                    // For Document folders, each object needs a DOC_CORRESPONDENCE row with this
                    // IDOC_ID and the Incoming source, or it gets NOT_INCOMING_DOCUMENT. No flag
                    // guards this check, so every failing item adds its own message.
                    if (iLogType == (int)CEnumerator.LogOperations.Document)
                    {
                        oDset = new DataSet();
                        CSQLManager.MakeParm(ref oDset, "CORR_SOURCE", CEnumerator.DBManager.DataTypes.DTNumeric, ((int)CEnumerator.DocumentCorrSource.Incoming).ToString());
                        CSQLManager.MakeParm(ref oDset, "IDOC_ID", CEnumerator.DBManager.DataTypes.DTNumeric, oCreatePersonalFolderLink.personalFolderLink[i].OBJECT_ID.ToString());

                        if (oDBManager.GetRowCount("DOC_CORRESPONDENCE", "IDOC_ID", oDset) < 1)
                        {
                            //if document also not correspondence
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.CREATE_PERSONAL_FOLDER, CMessage.CreatePersonalFolderLink.NOT_INCOMING_DOCUMENT), "Failed to create object link", 27, oCreatePersonalFolderLink.personalFolderLink[i].OBJECT_ID, "");
                            bReturn = false;
                        }//not incoming

                    }//is a document operations


                    // For Correspondence folders the same count is taken, but here a matching
                    // Incoming row is what fails the item with NOT_A_CORRESPONDENCE, once for each
                    // failing item.
                    if (iLogType == (int)CEnumerator.LogOperations.Correspondence)
                    {
                        oDset = new DataSet();
                        CSQLManager.MakeParm(ref oDset, "CORR_SOURCE", CEnumerator.DBManager.DataTypes.DTNumeric, ((int)CEnumerator.DocumentCorrSource.Incoming).ToString());
                        CSQLManager.MakeParm(ref oDset, "IDOC_ID", CEnumerator.DBManager.DataTypes.DTNumeric, oCreatePersonalFolderLink.personalFolderLink[i].OBJECT_ID.ToString());

                        if (oDBManager.GetRowCount("DOC_CORRESPONDENCE", "IDOC_ID", oDset) > 0)
                        {
                            //if document also not correspondence
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.CREATE_PERSONAL_FOLDER, CMessage.CreatePersonalFolderLink.NOT_A_CORRESPONDENCE), "Failed to create object link", 27, oCreatePersonalFolderLink.personalFolderLink[i].OBJECT_ID, "");
                            bReturn = false;
                        }//not incoming

                        //we will also want to check for document subtype
                        if (iLogSubType > 0)
                        {
                            //we will want to check integrations here
                            if (iLogSubType == (int)CEnumerator.SubObjectType.BizLogic || iLogSubType == (int)CEnumerator.SubObjectType.InstantClient || iLogSubType == (int)CEnumerator.SubObjectType.WrenchUI) {

                                //only bizlogics is valid for this
                                if (!oUtility.isValidObject(Convert.ToInt32((oCreatePersonalFolderLink.personalFolderLink[i].OBJECT_ID)), iLogType) && !bFail2)
                                {
                                    //log invalid object
                                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.CREATE_PERSONAL_FOLDER, CMessage.CreatePersonalFolderLink.UNKNOWN_OBJECT_ID), "Failed to create object link", 27, oCreatePersonalFolderLink.personalFolderLink[i].OBJECT_ID, "");//we are adding multiples so we dont want to spam the user



                                    // For the BizLogic, InstantClient and WrenchUI sub types, an
                                    // unknown object shares bFail2 with the earlier object check,
                                    // so at most one UNKNOWN_OBJECT_ID message appears per call.
                                    bReturn = false;
                                    bFail2 = true;
                                }


                            } else
                            {

                                //log file operations here

                                lstPrms = new List<string>();
                                // Any other positive sub type is treated as a file reference.
                                // arrSQL is rebuilt here so that the folder statements from the
                                // start are not sent again.
                                arrSQL = new List<string>();
                                lstPrms.Add(oCreatePersonalFolderLink.personalFolderLink[i].OBJECT_ID.ToString()); //1
                                // The second parameter is the file system folder type that matches
                                // the sub type; for example, FileArchive adds the Archive value. A
                                // sub type matching none of the four adds nothing, and statement
                                // 256 then receives only the object id.
                                if (iLogSubType == (int)CEnumerator.SubObjectType.FileShared)
                                {
                                    lstPrms.Add(((int)CEnumerator.FileSystemFolderType.Shared).ToString()); //2
                                }
                                if (iLogSubType == (int)CEnumerator.SubObjectType.FileArchive)
                                {
                                    lstPrms.Add(((int)CEnumerator.FileSystemFolderType.Archive).ToString()); //2
                                }
                                if (iLogSubType == (int)CEnumerator.SubObjectType.FileSource)
                                {
                                    lstPrms.Add(((int)CEnumerator.FileSystemFolderType.Source).ToString()); //2
                                }
                                if (iLogSubType == (int)CEnumerator.SubObjectType.FileWip)
                                {
                                    lstPrms.Add(((int)CEnumerator.FileSystemFolderType.WIP).ToString()); //2
                                }
                               
                                // This FILE_MAINT statement is built and run once for each item
                                // that reaches this branch.
                                arrSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.FILE_MAINT, 256, lstPrms)); //get folder info

                                oDset = new DataSet();
                                oDset = oDBManager.GetData(arrSQL);
                                // A null result, no table or no row counts as a missing reference.
                                // bFail2_5 limits the INVALID_DOC_REFERENCE message to the first
                                // such item, while bReturn is cleared either way.
                                if (oDset == null || oDset.Tables.Count < 1 || oDset.Tables[0].Rows.Count < 1)
                                {
                                    if (!bFail2_5)
                                    {
                                        //log invalid document reference if it is missing.
                                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.CREATE_PERSONAL_FOLDER, CMessage.CreatePersonalFolderLink.INVALID_DOC_REFERENCE), "Failed to create object link", 27, oCreatePersonalFolderLink.personalFolderLink[i].OBJECT_ID, "");//we are adding multiples so we dont want to spam the user



                                        bReturn = false;
                                        bFail2_5 = true;


                                    }
                                }

                               


                            }
                            //file reference


                        }

                    }//is a correspondence operations
                    

                }//end for each



                // bReturn is still true only when no item check failed. The folder-level checks
                // above return directly instead of clearing it.
                if (bReturn)
                {
                    eReturn = CEnumerator.ReturnCode.Success;
                }

                return eReturn;

            }//end try
            catch (Exception e)

            {
                // Any exception, such as a null header, a null link list or an object id that does
                // not convert, is reported through GetMessage with code 1 and the exception text,
                // and BaseFailure is returned.
                oErrLst = new List<string>();
                oErrLst.Add(e.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.CREATE_PERSONAL_FOLDER, 1, oErrLst));

                return eReturn;
            }//end catch
            finally
            {
                // This block runs after every return in the try or catch. Clearing the locals here
                // has no effect on the returned code.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosisEnd);
                oDiag = null;
                oDBManager = null;
                oErrLst = null;
                lstPrms = null;
                oDset = null;
                oDsetSQL = null;
                arrSQL = null;
                oUtility = null;
            }//end finally
        }//end: ValidateCreatePersonalFolderLink

        #endregion



        #region "PersonalFolderObjectLink"

        /// <summary>
        /// This method handles creating a link between a personal folder and 1 or more objects
        /// </summary>
        /// <param name="oCreatePersonalFolderLink"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode PersonalFolderObjectLink(PersonalFolder oCreatePersonalFolderLink)
        {

            // The starting value is BaseFailure, so the null-argument, failed-validation and
            // failed-execute paths all report failure.
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.BaseFailure;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> oErrLst = null;
            List<string> arrSQLStatements = null;
            DataSet oDset = null;
            bool bReturn = true;

            bool bSkipValidation = false;

            String sLogMessage = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosisStart);
                oDBManager = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);

                if (oCreatePersonalFolderLink == null)
                {
                    //Log invalid arguments
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.CREATE_PERSONAL_FOLDER, CMessage.CreatePersonalFolderLink.BAD_PARAMETERS));

                    return eReturn;
                }//else/null args


                // SKIP_VALIDATION is tested for null and then for 1. Only the exact value 1 skips
                // both the validator and the change log below; null or any other value runs the
                // full path. A null header throws here and the catch reports it.
                if (oCreatePersonalFolderLink.personalFolderHeader.SKIP_VALIDATION != null && oCreatePersonalFolderLink.personalFolderHeader.SKIP_VALIDATION == 1)
                {
                    //if used internally or by an authorised request to remove extra SQL round trip.
                    bSkipValidation = true;
                }

               


                // The validator returns only BaseFailure or Success and has already added its own
                // messages, so this method returns without adding another. The validator opens its
                // own CDBManager for its queries.
                if (!bSkipValidation && ValidateCreatePersonalFolderLink(oCreatePersonalFolderLink) == CEnumerator.ReturnCode.BaseFailure)
                {
                    return eReturn;
                }//else/failed verification

                arrSQLStatements = new List<string>();
                // One statement per link item is built in list order. Each uses a new parameter
                // set with this folder id and the item's object id, and is passed to GetSQL with
                // the PERSONAL_FOLDER_OBJECTS table name. Duplicate items in the list give
                // duplicate statements.
                for (int i = 0; i < oCreatePersonalFolderLink.personalFolderLink.Count; i++)
                {
                    oDset = new DataSet();
                    CSQLManager.MakeParm(ref oDset, "FOLDER_ID", CEnumerator.DBManager.DataTypes.DTNumeric, oCreatePersonalFolderLink.personalFolderHeader.FOLDER_ID.ToString());
                    CSQLManager.MakeParm(ref oDset, "OBJECT_ID", CEnumerator.DBManager.DataTypes.DTNumeric, oCreatePersonalFolderLink.personalFolderLink[i].OBJECT_ID.ToString());
                    arrSQLStatements.Add(CSQLManager.GetSQL("PERSONAL_FOLDER_OBJECTS", oDset));
                }//end for each adding a row we need




                if (arrSQLStatements.Count > 0)
                {
                    // All statements go to ExecuteSQL in one call. Any result other than Success
                    // returns BaseFailure with no log entry.
                    if (oDBManager.ExecuteSQL(arrSQLStatements) == CEnumerator.ReturnCode.Success)
                    {
                        // The change log is written only when validation ran, so a request with
                        // SKIP_VALIDATION set to 1 is stored but not logged. ManageLog fills
                        // sLogMessage through the ref parameter before LogOperation records it
                        // against the folder id.
                        if (!bSkipValidation)
                        {
                            ManageLog(oCreatePersonalFolderLink, CEnumerator.PersonalFolder.Operations.AddFromRequest, ref sLogMessage);
                            LogOperation(CEnumerator.PersonalFolder.Operations.AddFromRequest, Convert.ToInt32((oCreatePersonalFolderLink.personalFolderHeader.FOLDER_ID)), sLogMessage);
                        }
                        eReturn = CEnumerator.ReturnCode.Success;
                    }
                    else
                    {
                        return eReturn;
                    }//end if/else/all ok


                }



                // bReturn is never cleared in this method, so reaching this point always gives
                // Success. That includes an empty link list, where no SQL was run and nothing was
                // logged.
                if (bReturn)
                {
                    eReturn = CEnumerator.ReturnCode.Success;
                }

                return eReturn;
            }//end try
            catch (Exception e)
            {
                // Exceptions raised in this method, such as from a null link list or a folder id
                // that Convert.ToInt32 rejects, add code 1 with the exception text and return
                // BaseFailure.
                oErrLst = new List<string>();
                oErrLst.Add(e.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.CREATE_PERSONAL_FOLDER, 1, oErrLst));

                return eReturn;
            }//end catch
            finally
            {
                // This runs on every path, including the early returns and a failed ExecuteSQL.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosisEnd);
                oDiag = null;
                oDBManager = null;
                arrSQLStatements = null;
                oErrLst = null;
                oDset = null;
            }//end finally
        }//end: PersonalFolderObjectLink

        #endregion
    }
}
