/*
 * Hides a personal folder for the current user. After the null check and
 * ValidatePersonalFolderHide pass, it builds one statement from three values: the folder id, the
 * user id on moBaton and the current time to the second. If that statement runs successfully, it
 * writes a HIDE_FOLDER log entry and then clears the acting user's folder structure cache. A
 * failed execution returns NOTSET with no log entry. An exception also leaves NOTSET and adds a
 * generic message with the exception text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.PersonalFolder;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_MessageBank;


namespace PelvaNix
{
    public partial class CPersonalFolder
    {
        #region Methods Private/Public

        public CEnumerator.ReturnCode PersonalFolderHide(PersonalFolder oPersonalFolderHide)
        {
            CEnumerator.ReturnCode eRC = CEnumerator.ReturnCode.NOTSET;

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDB = null;
            CTools oTools = null;

            //LIST
            List<string> oSQL = null;
            List<string> oParams = null;

            //DATASET
            DataSet oDs = null;
            DataSet oDsData = null;

            string sFldrName = string.Empty;
            string sQLog = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.IN);
                oDB = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                if (oPersonalFolderHide == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONALFOLDER,
                                                               CEnumerator.MessageBankMsgCodes.PERSONALFLDR_REQ));
                    return eRC;
                }

                // The validator adds its own message when it fails, so this line only stops the
                // operation.
                if (ValidatePersonalFolderHide(oPersonalFolderHide) != CEnumerator.ReturnCode.SUCCESS)
                    return eRC;



                #region Perform Folder Hide
                oParams = new List<string>();
                oDsData = new DataSet();

                // MakeParm collects named, typed parameters in a DataSet, each with a string value
                // and the EQUALTO operator. GetSQL then turns the whole set into a single
                // statement keyed by PERSONAL_FOLDER_HIDDEN.
                CSQLManager.MakeParm(ref oDsData, "FOLDER_ID", CEnumerator.DBManager.DataTypes.INTEGER, oPersonalFolderHide.personalFolderHeader.FOLDER_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref oDsData, "USER_ID", CEnumerator.DBManager.DataTypes.INTEGER, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                // LAST_EDITED_ON is the current time from CTools, cut to second accuracy.
                CSQLManager.MakeParm(ref oDsData, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.SECOND), CEnumerator.DBManager.DBOperators.EQUALTO);
                oParams.Add(CSQLManager.GetSQL("PERSONAL_FOLDER_HIDDEN", oDsData));

                #endregion

                // oParams holds the one statement built above, so this branch is taken.
                if (oParams.Count > 0)
                {
                    // If execution fails, the method returns NOTSET at once, without looking up
                    // the name, logging or clearing the cache.
                    if (oDB.ExecuteSQL(oParams) == CEnumerator.ReturnCode.SUCCESS)
                    {
                        #region Frame LOG

                        oDs = new DataSet();
                        CSQLManager.MakeParm(ref oDs, "FOLDER_ID", CEnumerator.DBManager.DataTypes.INTEGER, oPersonalFolderHide.personalFolderHeader.FOLDER_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        oDB.GetFieldValue("PERSONAL_FOLDER", "FOLDER_NAME", ref sFldrName, oDs);


                        // generate change log description.
                        ManageLog(oPersonalFolderHide, CEnumerator.PersonalFolder.Operations.HIDE_FOLDER, ref sQLog);

                        // LogOperation records the text that ManageLog wrote into sQLog, so
                        // ManageLog must run first.
                        LogOperation(CEnumerator.PersonalFolder.Operations.HIDE_FOLDER,
                            Convert.ToInt32(oPersonalFolderHide.personalFolderHeader.FOLDER_ID),
                            sQLog);

                        #endregion
                        eRC = CEnumerator.ReturnCode.SUCCESS;

                        // Only the acting user's cache is cleared, and only after the hide
                        // succeeded and was logged. Other users' cached folder structures are not
                        // touched.
                        ClearPersonalFolderStructureUserCache(new List<int>() { moBaton.iUserId });
                    }
                    else
                        return eRC;
                }

                // This line is reached only after a successful execution, because the failure path
                // returns above.
                eRC = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception ex)
            {
                // The exception text is passed as the message parameter, and eRC stays NOTSET.
                oSQL = new List<string>();
                oSQL.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONALFOLDER,
                                                              CEnumerator.MessageBankMsgCodes.GENERIC_EXCEPTION, oSQL));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OUT);
                oDiag = null;
                oDB = null;
                oParams = null;
                oTools = null;

                oParams = null;
                oSQL = null;
                oDs = null;
                oDsData = null;
            }

            return eRC;
        }
        #endregion
    }
}
