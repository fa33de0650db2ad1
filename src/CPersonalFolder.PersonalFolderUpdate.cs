/*
 * Updates and deletes personal folders for the user held in the shared moBaton, turning request
 * objects into SQL text from CSQLManager and running it through CDBManager. PersonalFolderUpdate
 * validates the request and builds one UPDATE from whichever header fields are set. It may add a
 * structure-cache statement and a view-mode extension statement, runs all of them as one batch,
 * then applies folder rules to the folder and to its extended folders. PersonalFolderDelete calls
 * ValidateRemovePersonalFolder first, then queues ten removal statements for every folder row
 * found for the id and runs them as one batch. Errors detected here are reported by adding a
 * message to moBaton.Messages, the methods themselves return only a ReturnCode, and each method
 * brackets its work with entry and exit diagnosis calls.
 */
namespace PelvaNix
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    using Wrench_DataContract.PersonalFolder;
    using Wrench_MessageBank;
    using Wrench_SQLBank;
    using Wrench_Shared;
    using Wrench_Utilities;

    using DBOperators = Wrench_Shared.CEnumerator.DBManager.DBOperators;
    using MADataTypes = Wrench_Shared.CEnumerator.MailAccount.DataTypes;
    using QCDataTypes = Wrench_Shared.CEnumerator.QueryCenter.DataTypes;

    #endregion Using Directives

    public partial class CPersonalFolder
    {
        #region PersonalFolderUpdate

        /// <summary>
        /// Applies a partial header update to one folder and returns Pass, Failed, or
        /// Failed_with_Warning when applying rules to an extended folder fails. Null input, failed
        /// validation or a failed SQL batch each return early with Failed. The finally block still
        /// runs the exit diagnosis on those early returns.
        /// </summary>
        public CEnumerator.ReturnCode PersonalFolderUpdate(PersonalFolder oUpdatePersonalFolder)
        {
            #region Variables

            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = null;
            List<string> oMetaData = null;
            List<String> SQLs = null;
            List<String> Criteria = null;
            DataSet oDataSet = null;
            bool bReturnValue = true;
            string sLogActivity = string.Empty;
            string sErrorMessage = string.Empty;
            string sSuccessMessage = string.Empty;
            // Starts as Failed so each early return below reports failure without having to set it
            // first.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;
            List<PersonalFolder> PersonalFolderRuleAssociationExtent = null;
            bool bReturnValueList = true;
            string sLogActiviyRules = string.Empty;
            // Starts at -1 and ends up holding the view mode handed to ExtentPersonalViewMode,
            // taken either from the request or from the stored row.
            int iOldViewMode = -1;
            DataSet oSysCriteriaDataSet = null;

            #endregion Variables

            #region Try

            try
            {
                #region Start Diagnosis

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLogicEntry);

                #endregion Start Diagnosis

                #region Create Utility Object

                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                #endregion Create Utility Object

                #region Create the Set of Parameters

                // A null request gets the missing-parameters message and Failed; nothing else runs
                // except the finally block.
                if (oUpdatePersonalFolder == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(
                                                                    CEnumerator.Modules.PersonalFolder
                                                                , CEnumerator.PersonalFolder.MessageCodes.SIGNIFICANT_PARAMETERS_MISSING
                                                                , CEnumerator.MessageType.Error
                                                                )
                                                                );

                    return eReturnCode;
                }

                // Validation happens before any parameter or SQL is built, so on failure nothing
                // is queued or executed.
                if (ValidateUpdatePersonalFolder(oUpdatePersonalFolder) == CEnumerator.ReturnCode.Failed)
                {
                    return eReturnCode;
                }


                // Extended folders are worked out from the incoming request before any SQL runs,
                // but they are only used later, if the request carries rules and the folder's own
                // rules were applied; the empty list allocated first is replaced by the call's
                // result.
                PersonalFolderRuleAssociationExtent = new List<PersonalFolder>();
                PersonalFolderRuleAssociationExtent = ExtentPersonalFolderRule(oUpdatePersonalFolder);

                SQLs = new List<string>();

                // Holds only the SET parameters of the header update; the FOLDER_ID filter goes
                // into Criteria instead, not into this set.
                oDataSet = new DataSet();
                // Only non-null header fields become SET items, so an unset field keeps its stored
                // value; an empty but non-null FOLDER_NAME is still passed to MakeParm.
                if (oUpdatePersonalFolder.personalFolderHeader.FOLDER_NAME != null)
                {
                    CSQLManager.MakeParm(ref oDataSet
                                         , "FOLDER_NAME"
                                         , CEnumerator.DBManager.DataTypes.Alphabet
                                         , oUpdatePersonalFolder.personalFolderHeader.FOLDER_NAME
                                         , DBOperators.Equal
                                         );
                }
                if (oUpdatePersonalFolder.personalFolderHeader.VIEW_MODE != null)
                {
                    // Numeric fields are handed over as text via ToString and typed Numeric so
                    // CSQLManager can format them.
                    CSQLManager.MakeParm(ref oDataSet
                                         , "VIEW_MODE"
                                        , CEnumerator.DBManager.DataTypes.Numeric
                                        , oUpdatePersonalFolder.personalFolderHeader.VIEW_MODE.ToString()
                                        , DBOperators.Equal
                                        );
                }
                if (oUpdatePersonalFolder.personalFolderHeader.RULE_EXTERNAL != null)
                {
                    CSQLManager.MakeParm(ref oDataSet
                                         , "RULE_EXTERNAL"
                                         , CEnumerator.DBManager.DataTypes.Alphabet
                                         , oUpdatePersonalFolder.personalFolderHeader.RULE_EXTERNAL
                                         , DBOperators.Equal
                                         );
                }

                if (oUpdatePersonalFolder.personalFolderHeader.RULE_INTERNAL != null)
                {
                    CSQLManager.MakeParm(ref oDataSet
                                         , "RULE_INTERNAL"
                                         , CEnumerator.DBManager.DataTypes.Alphabet
                                         , oUpdatePersonalFolder.personalFolderHeader.RULE_INTERNAL
                                         , DBOperators.Equal
                                         );
                }

                if (oUpdatePersonalFolder.personalFolderHeader.SYS_CRITERIA_ID != null)
                {
                    CSQLManager.MakeParm(ref oDataSet
                                         , "SYS_CRITERIA_ID"
                                        , CEnumerator.DBManager.DataTypes.Numeric
                                        , oUpdatePersonalFolder.personalFolderHeader.SYS_CRITERIA_ID.ToString()
                                        , DBOperators.Equal
                                        );
                }

                if (oUpdatePersonalFolder.personalFolderHeader.CUST_CRITERIA_ID != null)
                {
                    CSQLManager.MakeParm(ref oDataSet
                                         , "CUST_CRITERIA_ID"
                                        , CEnumerator.DBManager.DataTypes.Numeric
                                        , oUpdatePersonalFolder.personalFolderHeader.CUST_CRITERIA_ID.ToString()
                                        , DBOperators.Equal
                                        );
                }

                if (oUpdatePersonalFolder.personalFolderHeader.COUNT_REQURIED != null)
                {
                    CSQLManager.MakeParm(ref oDataSet
                                         , "COUNT_REQURIED"
                                        , CEnumerator.DBManager.DataTypes.Numeric
                                        , oUpdatePersonalFolder.personalFolderHeader.COUNT_REQURIED.ToString()
                                        , DBOperators.Equal
                                        );
                }


                // The edit stamp is always added, so the SET clause is never empty even when no
                // header field was supplied, and every update records the time from oTools.GetDate
                // and the calling user id.
                CSQLManager.MakeParm(ref oDataSet
                                         , "LAST_EDITED_ON"
                                        , CEnumerator.DBManager.DataTypes.DateTime
                                        , oTools.GetDate()
                                        , DBOperators.Equal
                                        );
                CSQLManager.MakeParm(ref oDataSet
                                       , "LAST_EDITED_USER_ID"
                                      , CEnumerator.DBManager.DataTypes.Numeric
                                      , moBaton.iUserId.ToString()
                                      , DBOperators.Equal
                                      );
                #endregion Create the Set of Parameters

                #region Get the SQL

                // Turns the collected parameters into SET text, passing the client time zone along
                // with them, which the date value of LAST_EDITED_ON may need.
                string SetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet);

                // The criteria are positional, with the folder id first and the SET text second,
                // and GetSQL receives them in that order for UPDATE_PERSONAL_FOLDER_HEADER;
                // swapping them changes what lands in each slot.
                Criteria = new List<string>();
                Criteria.Add(oUpdatePersonalFolder.personalFolderHeader.FOLDER_ID.ToString());
                Criteria.Add(SetStatement);

                // The header update is always the first statement in the batch.
                SQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder,
                                                             (int)CEnumerator.PersonalFolder.SQLs.UPDATE_PERSONAL_FOLDER_HEADER,
                                                          Criteria));

                #region  Personal Folder Structure Cache Update

                // The structure-cache statement is queued only for a non-empty name and takes just
                // the folder id, so an update without a new name leaves it out of the batch.
                if (!string.IsNullOrEmpty(oUpdatePersonalFolder.personalFolderHeader.FOLDER_NAME))
                {
                    Criteria = new List<string>();
                    Criteria.Add(oUpdatePersonalFolder.personalFolderHeader.FOLDER_ID.ToString());

                    SQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder,
                                                                 (int)CEnumerator.PersonalFolder.SQLs.UPDATE_CACHE_STRUCTURE_HEADER,
                                                              Criteria));
                }


                #endregion  Personal Folder Structure Header Update

                // The extension step runs only when EXTENT_VIEW_MODE equals ExtentViewMode.EXTEND;
                // a null value skips it.
                if (oUpdatePersonalFolder.personalFolderHeader.EXTENT_VIEW_MODE != null && oUpdatePersonalFolder.personalFolderHeader.EXTENT_VIEW_MODE == (int)CEnumerator.ExtentViewMode.EXTEND)
                {
                    // When the request sets VIEW_MODE, that new value is what gets passed on;
                    // otherwise the stored value is read. For example, a request with VIEW_MODE 2
                    // passes 2, while a request without it passes the VIEW_MODE currently stored
                    // for FOLDER_ID.
                    if (oUpdatePersonalFolder.personalFolderHeader.VIEW_MODE != null)
                    {
                        iOldViewMode = (int)oUpdatePersonalFolder.personalFolderHeader.VIEW_MODE;
                    }
                    else
                    {
                        // A separate dataset keeps the FOLDER_ID filter out of oDataSet, whose
                        // parameters have already become the update's SET text.
                        oSysCriteriaDataSet = new DataSet();
                        CSQLManager.MakeParm(ref oSysCriteriaDataSet
                                           , "FOLDER_ID"
                                           , CEnumerator.DBManager.DataTypes.Numeric
                                           , ((int)oUpdatePersonalFolder.personalFolderHeader.FOLDER_ID).ToString()
                                           , DBOperators.Equal
                                       );

                        // GetFieldValue fills iOldViewMode by reference from the PERSONAL_FOLDER
                        // table; the variable keeps -1 unless the call assigns it.
                        oDBManager.GetFieldValue("PERSONAL_FOLDER","VIEW_MODE", ref iOldViewMode, oSysCriteriaDataSet);
                    }

                    List<string> extentionSqlList = new List<string>();
                    extentionSqlList = ExtentPersonalViewMode((int)oUpdatePersonalFolder.personalFolderHeader.FOLDER_ID, iOldViewMode);

                    // Only the first statement returned is added to the batch; for example, with a
                    // list of three, only index 0 runs, and an empty list adds nothing.
                    if(extentionSqlList.Count > 0)
                    {
                        SQLs.Add(extentionSqlList[0]);
                    }
                }


                #endregion Get the SQL

                #region Execute the SQL

                // SQLs always holds at least the header update here, so the batch always runs, and
                // all statements go to ExecuteSQL in a single call. If it does not pass, Failed is
                // returned before any rule is touched.
                if (SQLs.Count > 0)
                {
                    if (oDBManager.ExecuteSQL(SQLs) == CEnumerator.ReturnCode.Pass)
                        eReturnCode = CEnumerator.ReturnCode.Pass;
                    else
                        return eReturnCode;
                }

                #endregion Execute the SQL

                // Rules are applied only after the batch has passed and only when the request
                // carries at least one rule; the folder's own rules use the false flag and each
                // extended folder uses true.
                if (oUpdatePersonalFolder.personalFolderRules != null && oUpdatePersonalFolder.personalFolderRules.Count > 0)
                {
                    sLogActiviyRules = string.Empty;
                    if (ManagePersonalFolderRule(oUpdatePersonalFolder, false) == CEnumerator.ReturnCode.Failed)
                    {
                        bReturnValue = false;
                    }
                    else
                    {//PersonalFolderRule Association 
                        // Extended folders are processed only when the folder's own rules
                        // succeeded. A failure clears both flags but the loop goes on, so later
                        // folders are still processed, and each success logs an Update activity
                        // under that child's FOLDER_ID.
                        if (PersonalFolderRuleAssociationExtent.Count > 0)
                        {
                            for (int i = 0; i < PersonalFolderRuleAssociationExtent.Count; i++)
                            {
                                if (ManagePersonalFolderRule(PersonalFolderRuleAssociationExtent[i], true) == CEnumerator.ReturnCode.Failed)
                                {
                                    bReturnValueList = false;
                                    bReturnValue = false;
                                }
                                else
                                {
                                    // The text is reset before each ManageLog call so each
                                    // folder's log starts from empty text rather than from the
                                    // previous folder's.
                                    sLogActiviyRules = string.Empty;
                                    ManageLog(PersonalFolderRuleAssociationExtent[i], CEnumerator.PersonalFolder.Operations.Update, ref sLogActiviyRules);
                                    LogOperation(CEnumerator.PersonalFolder.Operations.Update, Convert.ToInt32(PersonalFolderRuleAssociationExtent[i].personalFolderHeader.FOLDER_ID), sLogActiviyRules);
                                }
                            }
                        }

                    }
                }

                #region Return The Result

                // The folder itself is logged only when every rule step passed; ManageLog fills
                // sLogActivity by reference and that text is handed to LogOperation with FOLDER_ID
                // converted to int.
                if (bReturnValue)
                {
                    eReturnCode = CEnumerator.ReturnCode.Pass;

                    sLogActivity = "";
                    ManageLog(oUpdatePersonalFolder, CEnumerator.PersonalFolder.Operations.Update, ref sLogActivity);
                    LogOperation(CEnumerator.PersonalFolder.Operations.Update, Convert.ToInt32(oUpdatePersonalFolder.personalFolderHeader.FOLDER_ID), sLogActivity);

                }
                else
                {
                    eReturnCode = CEnumerator.ReturnCode.Failed;
                }

                //If any list rule association failed
                if (!bReturnValueList)
                {
                    eReturnCode = CEnumerator.ReturnCode.Failed_with_Warning;
                }

                #endregion Return The Result
            }
            #endregion Try

            #region Catch

            catch (Exception exc)
            {
                // The exception text becomes metadata for the EXCEPTION message added to the
                // shared message list.
                oMetaData = new List<string>();
                oMetaData.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(
                                                                CEnumerator.Modules.PersonalFolder
                                                                , CEnumerator.PersonalFolder.MessageCodes.EXCEPTION
                                                                , oMetaData
                                                                , CEnumerator.MessageType.Error
                                                                )
                                    );
            }

            #endregion Catch

            #region Finally

            finally
            {
                // Runs on every exit path, including the early returns inside try, so each entry
                // diagnosis gets a matching exit.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLogicExit);
                oDiagnostics = null;
                oDBManager = null;
                SQLs = null;
                oTools = null;
                SQLs = null;
                oMetaData = null;
                Criteria = null;
                oDataSet = null;
            }

            #endregion Finally

            return eReturnCode;
        }

        #endregion PersonalFolderUpdate

        #region PersonalFolderDelete

        /// <summary>
        /// Runs four lookups in one GetData call and returns Pass only when the count result and
        /// the account-association result both contain rows; otherwise it adds an error message and
        /// returns Failed.
        /// </summary>
        public CEnumerator.ReturnCode ValidateRemovePersonalFolder(PersonalFolder oRemovePersonalFolder)
        {
            #region Variables

            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;
            CDBManager oDBManager = null;
            List<string> oMetaData = null;
            List<string> oSqls = null;
            List<string> oCriterias = null;
            bool bReturnValue = true;
            DataSet oDataSetRef = null;


            #endregion Variables

            #region Try

            try
            {
                #region Start Diagnosis

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLogicEntry);

                #endregion Start Diagnosis

                #region Create Utility Object

                oDBManager = new CDBManager(ref moBaton);

                #endregion Create Utility Object

                #region Create the Set of Parameters

                // A null request gets the missing-parameters message and Failed before any query
                // is built.
                if (oRemovePersonalFolder == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(
                                                                    CEnumerator.Modules.PersonalFolder
                                                                    , CEnumerator.PersonalFolder.MessageCodes.SIGNIFICANT_PARAMETERS_MISSING
                                                                    , CEnumerator.MessageType.Error
                                                                )
                                    );

                    return eReturnCode;
                }

                oCriterias = new List<string>();

                // GET_PERSONAL_FOLDER is built with the folder id alone. GetSQL returns its text
                // at once, so appending the user id afterwards affects only the three later
                // queries, each built from the folder id followed by the user id.
                oCriterias.Add(oRemovePersonalFolder.personalFolderHeader.FOLDER_ID.ToString());
                oDataSetRef = new DataSet();
                oSqls = new List<string>();
                oSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder,
                                                              (int)CEnumerator.PersonalFolder.SQLs.GET_PERSONAL_FOLDER,
                                                           oCriterias));

                oCriterias.Add(moBaton.iUserId.ToString());

                oSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder,
                                              (int)CEnumerator.PersonalFolder.SQLs.IS_DEFAULT_FOLDER,
                                           oCriterias));

                oSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder,
                                              (int)CEnumerator.PersonalFolder.SQLs.RETRIEVE_PERSONAL_FOLDER_ACCOUNT_ASSOCIATION,
                                           oCriterias));

                oSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder,
                                              (int)CEnumerator.PersonalFolder.SQLs.RETRIEVE_PERSONAL_FOLDER_COUNT,
                                           oCriterias));

                // All four queries go to the database in a single GetData call.
                oDataSetRef = oDBManager.GetData(oSqls, false);

                // Result tables are read by position: index 3 is taken as the result of the fourth
                // query added (RETRIEVE_PERSONAL_FOLDER_COUNT) and index 2 as the third
                // (RETRIEVE_PERSONAL_FOLDER_ACCOUNT_ASSOCIATION), so reordering the queries above
                // changes what each check sees. No rows at index 3 gives NO_PERSONAL_FOLDER_ID.
                if (oDataSetRef != null && oDataSetRef.Tables.Count > 0 && oDataSetRef.Tables[3].Rows.Count<=0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(
                                                                    CEnumerator.Modules.PersonalFolder
                                                                    , CEnumerator.PersonalFolder.MessageCodes.NO_PERSONAL_FOLDER_ID
                                                                    , CEnumerator.MessageType.Error
                                                                )
                                                        );
                    return eReturnCode;
                }

                // No rows at index 2 gives REMOVE_PERSONAL_FOLDER_RULES and Failed.
                if (oDataSetRef.Tables[2].Rows.Count <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(
                                                                    CEnumerator.Modules.PersonalFolder
                                                                    , CEnumerator.PersonalFolder.MessageCodes.REMOVE_PERSONAL_FOLDER_RULES
                                                                    , CEnumerator.MessageType.Error
                                                                )
                                                        );
                     bReturnValue = false;
                    return eReturnCode;
                }

                // Reached only when both checked tables have rows, so the result here is Pass.
                if (bReturnValue)
                {
                    eReturnCode = CEnumerator.ReturnCode.Pass;
                }

                #endregion Create the Set of Parameters
            }

            #endregion Try

            #region Catch

            catch (Exception exc)
            {
                oMetaData = new List<string>();
                oMetaData.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(
                                                                CEnumerator.Modules.PersonalFolder
                                                                , CEnumerator.PersonalFolder.MessageCodes.EXCEPTION
                                                                , oMetaData
                                                                , CEnumerator.MessageType.Error
                                                                )
                                    );
            }

            #endregion Catch

            #region Finally

            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLogicExit);
                oDiagnostics = null;
                oDBManager = null;
                oMetaData = null;
                oCriterias = null;
                oSqls = null;
                oDataSetRef = null;
            }

            #endregion Finally

            return eReturnCode;
        }

        /// <summary>
        /// Deletes the folder and every folder row GET_PERSONAL_FOLDER returns for its id; more
        /// than one row is logged as extended to child folders. Returns Pass only when validation
        /// passes, rows are found and the whole removal batch passes.
        /// </summary>
        public CEnumerator.ReturnCode PersonalFolderDelete(PersonalFolder oRemovePersonalFolder)
        {
            #region Variables

            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;
            CDBManager oDBManager = null;
            List<string> oMetaData = null;
            List<string> oSqls = null;
            List<string> oCriterias = null;
            CTools oTools = null;
            bool bReturnValue = true;
            string sLogActivity = string.Empty;
            DataSet oDataSet = null;
            int iFolderId = -1;
            string sErrorMessage = string.Empty;
            string sSuccessMessage = string.Empty;
            List<int> iFolderIdList = new List<int>();

            #endregion Variables

            #region Try

            try
            {
                #region Start Diagnosis

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLogicEntry);

                #endregion Start Diagnosis

                #region Create Utility Object

                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                #endregion Create Utility Object

                #region Create the Set of Parameters

                if (oRemovePersonalFolder == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(
                                                                    CEnumerator.Modules.PersonalFolder
                                                                    , CEnumerator.PersonalFolder.MessageCodes.SIGNIFICANT_PARAMETERS_MISSING
                                                                    , CEnumerator.MessageType.Error
                                                                )
                                        );

                    return eReturnCode;
                }


                // Validation runs its own lookups, and GET_PERSONAL_FOLDER is then queried again
                // below to get the rows to delete.
                if (ValidateRemovePersonalFolder(oRemovePersonalFolder) == CEnumerator.ReturnCode.Failed)
                {
                    return eReturnCode;
                }

                oCriterias = new List<string>();

                oCriterias.Add(oRemovePersonalFolder.personalFolderHeader.FOLDER_ID.ToString());
                oDataSet = new DataSet();
                oDataSet = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder,
                                                  (int)CEnumerator.PersonalFolder.SQLs.GET_PERSONAL_FOLDER,
                                               oCriterias), false);

                // A missing dataset, no table, or no rows all give
                // PERSONAL_FOLDER_DELETE_NO_RECORD and Failed.
                if (oDataSet == null || oDataSet.Tables.Count < 1 || oDataSet.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(
                                                                   CEnumerator.Modules.PersonalFolder
                                                                   , CEnumerator.PersonalFolder.MessageCodes.PERSONAL_FOLDER_DELETE_NO_RECORD
                                                                   , CEnumerator.MessageType.Error
                                                               )
                                        );

                    return eReturnCode;


                }

                oSqls = new List<string>();


                // Each row is one folder to remove. A FOLDER_ID that does not parse leaves
                // iFolderId at 0, because TryParse sets its out value to 0 on failure, and the
                // statements for that row then use 0.
                for (int i = 0; i < oDataSet.Tables[0].Rows.Count; i++)
                {
                    iFolderId = -1;
                    Int32.TryParse(oDataSet.Tables[0].Rows[i]["FOLDER_ID"].ToString(), out iFolderId);

                    // A fresh criteria list per row gives each group of statements only its own
                    // folder id.
                    oCriterias = new List<string>();
                    oCriterias.Add(iFolderId.ToString());

                    // Ten statements are queued per folder in a fixed order: those named for rule
                    // associations, mail-account associations, counts and caches come first, and
                    // REMOVE_PERSONAL_FOLDER comes last. For example, a folder with two child rows
                    // yields 30 statements in one ExecuteSQL call.
                    oSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder,
                                                  (int)CEnumerator.PersonalFolder.SQLs.REMOVE_PERSONAL_FOLDER_RULE_ASSOCIATE,
                                              oCriterias));

                    oSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder,
                                                 (int)CEnumerator.PersonalFolder.SQLs.REMOVE_PERSONAL_FOLDER_CACHE_PF_RULE_ASSOCIATE,
                                             oCriterias));
                    oSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder,
                                                (int)CEnumerator.PersonalFolder.SQLs.REMOVE_PERSONAL_FOLDER_PF_MA_ASSOCIATE,
                                            oCriterias));
                    oSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder,
                                               (int)CEnumerator.PersonalFolder.SQLs.REMOVE_PERSONAL_FOLDER_CACHE_PF_MA_ASSOCIATE,
                                           oCriterias));
                    oSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder,
                                              (int)CEnumerator.PersonalFolder.SQLs.REMOVE_PERSONAL_FOLDER_COUNT,
                                          oCriterias));
                    oSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder,
                                              (int)CEnumerator.PersonalFolder.SQLs.REMOVE_PERSONAL_FOLDER_CACHE_COUNT,
                                          oCriterias));
                    oSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder,
                                             (int)CEnumerator.PersonalFolder.SQLs.REMOVE_PERSONAL_FOLDER_STRUCTURE_CACHE,
                                         oCriterias));
                    oSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder,
                                            (int)CEnumerator.PersonalFolder.SQLs.REMOVE_PERSONAL_FOLDER_MAIL_ITEM_CACHE,
                                        oCriterias));
                    oSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder,
                                            (int)CEnumerator.PersonalFolder.SQLs.REMOVE_PERSONAL_FOLDER_MAIL_ITEM_COUNT,
                                        oCriterias));
                    oSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder,
                                                 (int)CEnumerator.PersonalFolder.SQLs.REMOVE_PERSONAL_FOLDER,
                                             oCriterias));

                    // The ids are kept so the structure cache can be cleared once the batch has
                    // passed.
                    iFolderIdList.Add(iFolderId);
                }

                // At least one row exists here, so the list is never empty and the batch always
                // runs.
                if (oSqls.Count > 0)
                {
                    if (oDBManager.ExecuteSQL(oSqls) == CEnumerator.ReturnCode.Pass)
                    {
                        eReturnCode = CEnumerator.ReturnCode.Pass;

                        // The log entry is built from row 0 only, using that row's FOLDER_ID and
                        // FOLDER_NAME.
                        PersonalFolder oPersonalFolderLog = new PersonalFolder();
                        oPersonalFolderLog.personalFolderHeader = new PersonalFolderHeader();
                        oPersonalFolderLog.personalFolderHeader.FOLDER_ID = Convert.ToInt32(oDataSet.Tables[0].Rows[0]["FOLDER_ID"].ToString());
                        oPersonalFolderLog.personalFolderHeader.FOLDER_NAME = oDataSet.Tables[0].Rows[0]["FOLDER_NAME"].ToString();
                        sLogActivity = string.Empty;
                        ManageLog(oPersonalFolderLog, CEnumerator.PersonalFolder.Operations.Remove, ref sLogActivity);

                        // More than one row means further folders were removed as well, which the
                        // suffix records.
                        if (oDataSet.Tables[0].Rows.Count > 1)
                            sLogActivity += " :  (Extended to child folders).";

                        LogOperation(CEnumerator.PersonalFolder.Operations.Remove, Convert.ToInt32(oDataSet.Tables[0].Rows[0]["FOLDER_ID"].ToString()), sLogActivity);

                        // Errors from clearing the structure cache are swallowed, so the method
                        // still returns Pass once the removal batch has run.
                        try
                        {
                            if (iFolderIdList != null && iFolderIdList.Count() > 0)
                            {
                                ClearPersonalFolderStructureCache(iFolderIdList);
                            }

                        }
                        catch
                        {

                        }
                    }
                    else
                    {
                        // A failed batch leaves eReturnCode at its initial Failed.
                        bReturnValue = false;
                    }

                }

                if (bReturnValue)
                {
                    eReturnCode = CEnumerator.ReturnCode.Pass;
                }

                #endregion Create the Set of Parameters
            }

            #endregion Try

            #region Catch

            catch (Exception exc)
            {
                oMetaData = new List<string>();
                oMetaData.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(
                                                                CEnumerator.Modules.PersonalFolder
                                                                , CEnumerator.PersonalFolder.MessageCodes.EXCEPTION
                                                                , oMetaData
                                                                , CEnumerator.MessageType.Error
                                                                )
                                    );
            }

            #endregion Catch

            #region Finally

            finally
            {
                // Runs on every exit path, including the early returns, so the exit diagnosis
                // always follows the entry one.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLogicExit);
                oDiagnostics = null;
                oDBManager = null;
                oDataSet = null;
                oMetaData = null;
                oCriterias = null;
                oSqls = null;
                sErrorMessage = null;
                sSuccessMessage = null;
            }

            #endregion Finally

            return eReturnCode;
        }

        #endregion PersonalFolderDelete
    }
}
