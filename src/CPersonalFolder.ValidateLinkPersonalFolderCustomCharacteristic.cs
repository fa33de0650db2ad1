/*
 * Checks and carries out two changes to a personal folder for the current user: linking
 * list-of-values (LOV) entries as custom characteristics, and unlinking them. It also checks
 * whether the folder can be hidden. Each validator runs queries through CDBManager and inspects
 * the returned tables. On a failed check it adds a message to moBaton.Messages and returns
 * Failure, and the caller shows those messages. The link and de-link methods call their validator
 * first, then build one SQL statement per characteristic and run the batch in a single ExecuteSQL
 * call. Only after that succeeds do they record the change through ManageLog and LogOperation.
 * Every method turns an exception into an EXCEPTION message and logs function start and end
 * through CDiagnostics, whose end call sits in finally.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Newtonsoft.Json;
using Wrench_DataContract;
using Wrench_DataContract.PersonalFolder;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using static Wrench_Shared.CEnumerator;
using PersonalFolder = Wrench_DataContract.PersonalFolder.PersonalFolder;
using CPersonalFolderMsgCodes = Wrench_Shared.CEnumerator.PersonalFolder.PersonalFolderMessages;

namespace PelvaNix
{
    public partial class CPersonalFolder
    {
        #region "PUBLIC METHODS"
        /// <summary>
        /// Validates binding LOV to personal folder
        /// </summary>
        public CEnumerator.ReturnCode ValidateLinkPersonalFolderCustomCharacteristic(PersonalFolder oCustomCharPersonalFolder)
        {
            //Log Function Starts
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Starts as Failure and is set to Success only at the end of the happy path, so every
            // early return and every caught exception reports Failure.
            CEnumerator.ReturnCode ReturnCode = CEnumerator.ReturnCode.Failure;
            CDBManager oDBManager = null;
            List<String> oParms = null;
            List<String> lstSQL = null;
            List<string> lstSQLParams = null;
            // A flag rather than an early return, so both the unknown-characteristic check and the
            // already-linked check run and can each add their own message before the result is
            // decided.
            bool bIsValid = true;
            DataSet dsData = null;
            string strLOVIDs = string.Empty;
            DataRow[] drLOVID = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.LogFunctionStarted);
                oDBManager = new CDBManager(ref moBaton);
                // The header and the characteristic list are read without their own null checks;
                // if either is null, the NullReferenceException is caught below and reported as an
                // EXCEPTION message.
                if (oCustomCharPersonalFolder == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER_MANAGEMENT, CPersonalFolderMsgCodes.NULL_NULL_REFERRANCE_US_11, null, CMessageBehaviours.INSERT_AUTO_FIELD_CHANGED.GetHashCode()));
                    return ReturnCode;
                }

                // Builds a comma-separated list of distinct LOV ids; for LOV_IDs 5, 7, 5 it yields
                // "5,7". The same string is the ValidateLOV parameter and the body of the IN
                // filter below, while the row-count check compares against the full, non-distinct
                // count of characteristics.
                strLOVIDs = String.Join(",", oCustomCharPersonalFolder.personalFolderCustomCharacteristics.Select(x => x.LOV_ID).Distinct().ToArray());
                lstSQL = new List<string>();
                lstSQLParams = new List<string>();   

                #region " Validate folder and custom characteristics "
                
                // Three queries go to the database in one GetData call, and their result tables
                // are read by position. Table 0 is folder ownership (folder id plus current user
                // id), table 1 comes from ValidateDefaultFolder, and table 2 comes from
                // ValidateLOV. Changing the order in which they are added changes which table each
                // check reads.
                lstSQLParams.Add(oCustomCharPersonalFolder.personalFolderHeader.FOLDER_ID.ToString());
                lstSQLParams.Add(moBaton.iUserId.ToString());
                lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER_MANAGEMENT, CSQLCodeMapping.PERSONAL_FOLDER_MANAGEMENT.ValidatePersonalFolderID, lstSQLParams));                

                // A new parameter list for each query, so this query gets only the folder id and
                // not the two values added for the ownership query.
                lstSQLParams = new List<string>();              
                lstSQLParams.Add(oCustomCharPersonalFolder.personalFolderHeader.FOLDER_ID.ToString());                
                lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER_MANAGEMENT, CSQLCodeMapping.PERSONAL_FOLDER_MANAGEMENT.ValidateDefaultFolder, lstSQLParams));

                lstSQLParams = new List<string>();
                lstSQLParams.Add(strLOVIDs);               
                lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.COMMON, CSQLCodeMapping.COMMON.ValidateLOV, lstSQLParams));             

                dsData = new DataSet();
                // The empty DataSet created on the previous line is replaced by whatever GetData
                // returns.
                dsData = oDBManager.GetData(lstSQL, false);

                //Verify SQL query fetched any result

                if (dsData != null && dsData.Tables.Count > 0 && dsData.Tables[0].Rows.Count < 1)
                {
                    // No row in table 0 means the folder id does not belong to the current user,
                    // and validation stops at once without running the characteristic checks.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER_MANAGEMENT, CPersonalFolderMsgCodes.NULL_INVALID_FOLDER_KEY_585048, null, CMessageBehaviours.INSERT_AUTO_FIELD_CHANGED.GetHashCode()));
                    return ReturnCode;                    
                }               

                //Validate custom characteristic id
                if (dsData != null && dsData.Tables.Count > 2)
                {
                    // Table 2 must have exactly one row per submitted characteristic. For example,
                    // three characteristics and two returned rows give a mismatch, the invalid-key
                    // message and bIsValid false, and checking goes on to the already-linked test.
                    if (!dsData.Tables[2].Rows.Count.Equals(oCustomCharPersonalFolder.personalFolderCustomCharacteristics.Count()))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER_MANAGEMENT, CPersonalFolderMsgCodes.NULL_INVALID_CUSTOMCHAR_KEY_17, null, CMessageBehaviours.INSERT_AUTO_FIELD_CHANGED.GetHashCode())); ;
                        bIsValid = false;
                    }
                }

                //Validate custom charcateristic is already linked
                if (dsData != null && dsData.Tables.Count > 0 && dsData.Tables[1].Rows.Count > 0)
                {
                    // Filters table 1 in memory with DataTable.Select, using the same id string,
                    // so "5,7" becomes the filter "LOV_ID IN (5,7)". Any matching row means at
                    // least one requested LOV is already linked to this folder.
                    drLOVID = dsData.Tables[1].Select("LOV_ID IN (" + strLOVIDs + ")");
                    if (drLOVID != null && drLOVID.Length > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER_MANAGEMENT, CPersonalFolderMsgCodes.NULL_ATTRIBUTE_ALREADY_LINKED_74, null, CMessageBehaviours.INSERT_AUTO_FIELD_CHANGED.GetHashCode()));
                        bIsValid = false;
                    }
                }
                             

                // Success only if neither characteristic check cleared the flag.
                if (bIsValid == true)
                {
                    ReturnCode = CEnumerator.ReturnCode.Success;
                }
                #endregion
            }
            catch (Exception ex)
            {            
                // The exception text is the single parameter of the EXCEPTION message, sent with
                // the retry/abort behaviour; ReturnCode stays Failure.
                oParms = new List<string>();
                oParms.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER_MANAGEMENT, CPersonalFolderMsgCodes.EXCEPTION, oParms, CMessageBehaviours.RETRY_ABORT.GetHashCode()));
            }
            finally
            {
                //Log Function Ends
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.LogFunctionEnded);

                // Runs after the end-of-function diagnostic on every path, including the early
                // returns inside try.
                oDiagnostics = null;
                oDBManager = null;
                oParms = null;
                lstSQL = null;
                lstSQLParams = null;
                dsData = null;
                drLOVID = null;
            }
            return ReturnCode;
        }

        /// <summary>
        /// Bind LOV to personal folder
        /// </summary>
        public CEnumerator.ReturnCode PersonalFolderLinkCustomCharacteristic(PersonalFolder oCustomCharPersonalFolder)
        {
            CEnumerator.ReturnCode ReturnCode = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = null;
            List<String> oParms = null;
            List<String> lstSQL = null;
            DataSet oSQLParamDataSet = null;
            bool bIsSuccess = false;
            string strFieldValueBeforeChange = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.LogFunctionStarted);
                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                if (oCustomCharPersonalFolder == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER_MANAGEMENT, CPersonalFolderMsgCodes.NULL_NULL_REFERRANCE_US_11, null, CMessageBehaviours.INSERT_AUTO_FIELD_CHANGED.GetHashCode()));
                    return ReturnCode;
                }
                // The validator has already added its messages to moBaton, so on Failure this
                // method returns without adding a message of its own.
                if(ValidateLinkPersonalFolderCustomCharacteristic(oCustomCharPersonalFolder) == CEnumerator.ReturnCode.Failure)
                {
                    return ReturnCode;
                }

                

                
                // Collects every statement first so they can all be sent together in a single
                // ExecuteSQL call.
                lstSQL = new List<string>();              
                
                for (int i=0; i <oCustomCharPersonalFolder.personalFolderCustomCharacteristics.Count; i++)
                {
                    // A fresh parameter DataSet on each pass, so each statement carries only its
                    // own FOLDER_ID and LOV_ID pair and parameters from earlier characteristics do
                    // not pile up.
                    oSQLParamDataSet = new DataSet();  
                    CSQLManager.MakeParm(ref oSQLParamDataSet, "FOLDER_ID", CEnumerator.DBManager.DataTypes.INT, 
                        oCustomCharPersonalFolder.personalFolderHeader.FOLDER_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                    CSQLManager.MakeParm(ref oSQLParamDataSet, "LOV_ID", CEnumerator.DBManager.DataTypes.INT,
                        oCustomCharPersonalFolder.personalFolderCustomCharacteristics[i].LOV_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                    // Builds the statement for the PERSONAL_FOLDER_CUSTOM_CHAR_LOV table from the
                    // two INT equality parameters.
                    lstSQL.Add(CSQLManager.GetSQL("PERSONAL_FOLDER_CUSTOM_CHAR_LOV", oSQLParamDataSet));                    
                }

                if (lstSQL.Count > 0)
                {
                    // All statements run in one call; if it does not report Success, the method
                    // returns Failure and writes no log entries.
                    if (oDBManager.ExecuteSQL(lstSQL) == CEnumerator.ReturnCode.Success)
                    {
                        // Cleared before the call because ManageLog fills this string by ref, and
                        // LogOperation then records it against the folder id converted to int.
                        strFieldValueBeforeChange = string.Empty;
                        ManageLog(oCustomCharPersonalFolder, CEnumerator.PersonalFolder.Operations.LINK_PERSONAL_FOLDER_CUSTOM_CHARACTERISTIC, ref strFieldValueBeforeChange);
                        LogOperation(CEnumerator.PersonalFolder.Operations.LINK_PERSONAL_FOLDER_CUSTOM_CHARACTERISTIC,
                                Convert.ToInt32(oCustomCharPersonalFolder.personalFolderHeader.FOLDER_ID), strFieldValueBeforeChange);
                        bIsSuccess = true;
                    }
                    else
                    {
                        return ReturnCode;
                    }
                }

                // Set whatever the branch above did, so an empty characteristic list, which
                // produces no statements, still ends in Success.
                bIsSuccess = true;
                


                //Final Return Section 
                if (bIsSuccess)
                {
                    ReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                oParms = new List<string>();
                oParms.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER_MANAGEMENT,
                    CPersonalFolderMsgCodes.EXCEPTION, oParms, CMessageBehaviours.RETRY_ABORT.GetHashCode()));
            }
            finally
            {
                //Final Code Section
                //Log Function Ends
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.LogFunctionEnded);

                oDiagnostics = null;
                oDBManager = null;
                oSQLParamDataSet = null;
                oTools = null;
                oParms = null;
                lstSQL = null;
                
            }
            return ReturnCode;
        }

        /// <summary>
        /// Validates personal folder de-link
        /// </summary>
        public CEnumerator.ReturnCode ValidateDeLinkPersonalFolderCustomCharacteristic(PersonalFolder oCustomCharPersonalFolder)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode ReturnCode = CEnumerator.ReturnCode.Failure;
            CDBManager oDBManager = null;
            List<String> oParms = null;
            List<String> lstSQL = null;
            List<string> lstSQLParams = null;
            // Nothing in this method clears the flag, so the result rests only on the folder check
            // and on no exception being thrown.
            bool bIsValid = true;
            DataSet dsData = null;
            
            try
            {
                //Log Function Starts
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.LogFunctionStarted);
                oDBManager = new CDBManager(ref moBaton);
                if (oCustomCharPersonalFolder == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER_MANAGEMENT, CPersonalFolderMsgCodes.NULL_NULL_REFERRANCE_US_11, null, CMessageBehaviours.INSERT_AUTO_FIELD_CHANGED.GetHashCode()));
                    return ReturnCode;
                }

                lstSQL = new List<string>();
                lstSQLParams = new List<string>();                

                #region " Validate folder is valid "                                
                lstSQLParams.Add(oCustomCharPersonalFolder.personalFolderHeader.FOLDER_ID.ToString());
                lstSQLParams.Add(moBaton.iUserId.ToString());
                // Only folder ownership is checked before unlinking; unlike linking, the LOV ids
                // are not checked against the database here.
                lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER_MANAGEMENT, CSQLCodeMapping.PERSONAL_FOLDER_MANAGEMENT.ValidatePersonalFolderID, lstSQLParams));

                dsData = new DataSet();
                // The empty DataSet created on the previous line is replaced by the GetData
                // result.
                dsData = oDBManager.GetData(lstSQL, false);

                //Verify SQL query fetched any result

                if (dsData != null && dsData.Tables.Count > 0 && dsData.Tables[0].Rows.Count < 1)
                {
                    // No row in table 0 means the folder id does not belong to the current user;
                    // the method adds the invalid-folder message and returns Failure.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER_MANAGEMENT, CPersonalFolderMsgCodes.NULL_INVALID_FOLDER_KEY_585048, null, CMessageBehaviours.INSERT_AUTO_FIELD_CHANGED.GetHashCode()));
                    return ReturnCode;
                }

                if (bIsValid == true)
                {
                    ReturnCode = CEnumerator.ReturnCode.Success;
                }
                #endregion
            }
            catch (Exception ex)
            {
                oParms = new List<string>();
                oParms.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER_MANAGEMENT,
                    CPersonalFolderMsgCodes.EXCEPTION, oParms, CMessageBehaviours.RETRY_ABORT.GetHashCode()));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.LogFunctionEnded);

                oDiagnostics = null;
                oDBManager = null;
                oParms = null;
                lstSQL = null;
                lstSQLParams = null;                
                dsData = null;                
            }
            return ReturnCode;
        }

        /// <summary>
        /// De-link Personal Folder custom characteristic
        /// </summary>
        public CEnumerator.ReturnCode PersonalFolderDeLinkCustomCharacteristic(PersonalFolder oCustomCharPersonalFolder)
        {
            CEnumerator.ReturnCode ReturnCode = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<String> oParms = null;
            List<String> lstSQL = null;
            List<string> lstSQLParams = null;
            // Starts true, unlike the link method, so an empty characteristic list, which runs no
            // SQL, also ends in Success.
            bool bIsSuccess = true;   
            string strFieldValueBeforeChange = string.Empty;
            
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.LogFunctionStarted);
                oDBManager = new CDBManager(ref moBaton);
                if (oCustomCharPersonalFolder == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER_MANAGEMENT, CPersonalFolderMsgCodes.NULL_NULL_REFERRANCE_US_11, null, CMessageBehaviours.INSERT_AUTO_FIELD_CHANGED.GetHashCode()));
                    return ReturnCode;
                }
                // The validator adds its own messages, so Failure here just ends the call.
                if (ValidateDeLinkPersonalFolderCustomCharacteristic(oCustomCharPersonalFolder) == CEnumerator.ReturnCode.Failure)
                {
                    return ReturnCode;
                }




                lstSQL = new List<string>();

                for (int i = 0; i < oCustomCharPersonalFolder.personalFolderCustomCharacteristics.Count; i++)
                {
                    // A new list on each pass, holding the folder id and then the LOV id for this
                    // characteristic's DeLink_PersonalFolder_LOV statement.
                    lstSQLParams = new List<string>();
                    lstSQLParams.Add(oCustomCharPersonalFolder.personalFolderHeader.FOLDER_ID.ToString());
                    lstSQLParams.Add(oCustomCharPersonalFolder.personalFolderCustomCharacteristics[i].LOV_ID.ToString());
                    lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER_MANAGEMENT, CSQLCodeMapping.PERSONAL_FOLDER_MANAGEMENT.DeLink_PersonalFolder_LOV,
                        lstSQLParams));
                }

                if (lstSQL.Count > 0)
                {
                    // All de-link statements run in one call; on failure the method returns
                    // Failure before any log entry is written.
                    if (oDBManager.ExecuteSQL(lstSQL) == CEnumerator.ReturnCode.Success)
                    {
                        strFieldValueBeforeChange = string.Empty;
                        // strFieldValueBeforeChange is reset and then filled by ManageLog by ref
                        // before LogOperation records it against the folder id.
                        ManageLog(oCustomCharPersonalFolder, 
                            CEnumerator.PersonalFolder.Operations.DELINK_PERSONAL_FOLDER_CUSTOM_CHARACTERISTIC, ref strFieldValueBeforeChange);
                        LogOperation(CEnumerator.PersonalFolder.Operations.DELINK_PERSONAL_FOLDER_CUSTOM_CHARACTERISTIC,
                                Convert.ToInt32(oCustomCharPersonalFolder.personalFolderHeader.FOLDER_ID), strFieldValueBeforeChange);
                        bIsSuccess = true;
                    }
                    else
                    {
                        return ReturnCode;
                    }
                }


                //Final Return Section 
                if (bIsSuccess)
                {
                    ReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                oParms = new List<string>();
                oParms.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER_MANAGEMENT,
                    CPersonalFolderMsgCodes.EXCEPTION, oParms, CMessageBehaviours.RETRY_ABORT.GetHashCode()));
            }
            finally
            {
                // Logged in finally, so the end-of-function diagnostic is written on every path,
                // including the early returns.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.LogFunctionEnded);

                oDiagnostics = null;
                oDBManager = null;
                lstSQL = null;
                lstSQL = null;                
                lstSQLParams = null;                
                oParms = null;
            }
            return ReturnCode;
        }

        /// <summary>
        /// Validates hide personal folder
        /// </summary>
        public CEnumerator.ReturnCode ValidatePersonalFolderHide(PersonalFolder oPersonalFolderHide)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode ReturnCode = CEnumerator.ReturnCode.Failure;
            CDBManager oDBManager = null;
            List<String> oParms = null;
            List<String> lstSQL = null;
            List<string> lstSQLParams = null;
            bool bIsValid = true;
            DataSet dsData = null;
            DataSet oDataSetParam = null;
            try
            {
                //Log Function Starts
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.LogFunctionStarted);
                oDBManager = new CDBManager(ref moBaton);
                if (oPersonalFolderHide == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER_MANAGEMENT, CPersonalFolderMsgCodes.NULL_NULL_REFERRANCE_US_11, null, CMessageBehaviours.INSERT_AUTO_FIELD_CHANGED.GetHashCode()));
                    return ReturnCode;
                }

                lstSQL = new List<string>();
                lstSQLParams = new List<string>();

                #region " Validate folder can be hidden "                
                // The user id comes before the folder id here, the reverse of the order used for
                // ValidatePersonalFolderID in the two validators above.
                lstSQLParams.Add(moBaton.iUserId.ToString());
                lstSQLParams.Add(oPersonalFolderHide.personalFolderHeader.FOLDER_ID.ToString());
                lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER_MANAGEMENT, CSQLCodeMapping.PERSONAL_FOLDER_MANAGEMENT.ValidatePersonalFolderHide, lstSQLParams));

                dsData = new DataSet();
                // One query, so only table 0 of the result is inspected.
                dsData = oDBManager.GetData(lstSQL, false);

                //Verify SQL query fetched any result

                if (dsData != null && dsData.Tables.Count > 0 && dsData.Tables[0].Rows.Count < 1)
                {
                    // No row from the hide query means the folder cannot be hidden by this user,
                    // and the method returns Failure at once.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER_MANAGEMENT, CPersonalFolderMsgCodes.NULL_INVALID_FOLDER_KEY_585048, null, CMessageBehaviours.INSERT_AUTO_FIELD_CHANGED.GetHashCode()));
                    return ReturnCode;
                }
                
                // Equality filters on FOLDER_ID and USER_ID for the row count on
                // PERSONAL_FOLDER_HIDDEN, so only this user's hidden entry for this folder is
                // counted.
                oDataSetParam = new DataSet();

                CSQLManager.MakeParm(ref oDataSetParam, "FOLDER_ID",
                    CEnumerator.DBManager.DataTypes.INT,
                    oPersonalFolderHide.personalFolderHeader.FOLDER_ID.ToString(),
                    CEnumerator.DBManager.DBOperators.EQUAL);

                CSQLManager.MakeParm(ref oDataSetParam, "USER_ID",
                    CEnumerator.DBManager.DataTypes.INT,
                    moBaton.iUserId.ToString(),
                    CEnumerator.DBManager.DBOperators.EQUAL);

                // A count above zero means this user has already hidden the folder. The check adds
                // its message and clears bIsValid instead of returning, so the result is decided
                // in one place below.
                if (oDBManager.GetRowCount("PERSONAL_FOLDER_HIDDEN", "FOLDER_ID", oDataSetParam) > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER_MANAGEMENT, CPersonalFolderMsgCodes.NULL_PERSNAL_FOLDER_ALREADY_HIDDEN_25, null, CMessageBehaviours.INSERT_AUTO_FIELD_CHANGED.GetHashCode()));
                    bIsValid = false;
                }
                
                // Success only when the hide query returned a row and no hidden entry already
                // exists.
                if (bIsValid == true)
                {
                    ReturnCode = CEnumerator.ReturnCode.Success;
                }
                #endregion
            }
            catch (Exception ex)
            {
                // The exception text becomes the only parameter of the EXCEPTION message, and
                // ReturnCode stays Failure.
                oParms = new List<string>();
                oParms.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER_MANAGEMENT,
                    CPersonalFolderMsgCodes.EXCEPTION, oParms, CMessageBehaviours.RETRY_ABORT.GetHashCode()));
            }
            finally
            {
                // Written in finally, so the end-of-function diagnostic appears for early returns
                // and exceptions as well as for the normal path.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.LogFunctionEnded);

                oDiagnostics = null;
                oDBManager = null;
                oParms = null;
                lstSQL = null;
                lstSQLParams = null;
                dsData = null;                
            }
            return ReturnCode;
        }


        #endregion
    }
}
