/*
 * Validates and then deletes the links between one personal folder and a list of objects.
 * PersonalFolderObjectDeLink checks the request for null and runs
 * ValidateRemovePersonalFolderLink. It then builds one delete statement per link from the folder
 * ID and object ID, runs them through CDBManager.ExecuteSQL and, if that succeeds, writes a log
 * entry through ManageLog and LogOperation. Validation loads the folder header to get its object
 * type and sub type, then checks each link against PERSONAL_FOLDER_OBJECTS and against the rules
 * for that object type. Both methods report problems by adding messages to the shared moBaton and
 * return Failed unless every step succeeds; an exception becomes an SQL_ERROR message and is not
 * rethrown.
 */
#region Names Spaces

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.PersonalFolder;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract.Utilities;
using System.Data.SqlClient;
using Microsoft.Exchange.WebServices.Data;

#endregion Names Spaces



namespace PelvaNix
{
    /// <summary>
    /// Business rules for Personal Folder
    /// </summary>
    public partial class CPersonalFolder
    {
        #region Object Unlink

        /// <summary>
        /// Validation for Remove Personal Folder Link
        /// </summary>
        /// <remarks>
        /// 1. Personal Folder ID compulsory
        /// 2. OBJECT_TYPE of Header MUST be valid Object Type
        /// 3. Each Personal Folder Link must contain a valid Object ID for the Header Object Type
        /// 4. If Personal Folder Link is a Task, Presales, Post Sales or Engagement,
        ///    then thes links must reference a valid Link Type ID (OBJECT_SUB_TYPE)
        /// </remarks>
        public CEnumerator.ReturnCode ValidateRemovePersonalFolderLink(PersonalFolder oRemovePersonalFolderLink)
        {
            CDiagnostics oSingleInvocationInfo = new CDiagnostics(ref moBaton);
            // Starts as Failed and is switched to Success only by the final check at the end of
            // the try block, so every early return and every exception yields Failed.
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Failed;
            CDBManager oDBMgr = null;
            List<string> oWarningMessageParms = null;
            List<string> oSQLParm = null;
            List<string> oQueries = null;
            bool oIsAllValidated = true;
            DataSet oResultDataSet = null;
            DataSet oScreenData = null;
            int iObjectType = -1;
            int iObjectSubType = -1;
            CUtility oSharedUtility = null;
            // Each flag lets its error message be added only once per call, even when several
            // links fail the same check; later failing links still run their queries but add no
            // further message.
            bool isHeaderObjFlag = false;
            bool isSubObjFlag = false;
            bool isObjectExistsFlag = false;
            try
            {
                oSingleInvocationInfo.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginMethod);
                oDBMgr = new CDBManager(ref moBaton);

                // Personal Folder ID Compulsory
                if (oRemovePersonalFolderLink == null)
                {
                    // A null request is rejected at once with PERSONAL_FOLDER_REQD, before any
                    // database call.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL, CEnumerator.Messages.PERSONAL_FOLDER_REQD, null, 1),
                        "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                    return oReturnCode;
                }

                /*******************************************************************************************************
                * STEP 1
                * Retrieve Folder Object Type and Folder Object Sub Type
                *******************************************************************************************************/
                oSQLParm = new List<string>();
                oScreenData = new DataSet();
                oResultDataSet = new DataSet();
                oQueries = new List<string>();

                // Both header queries take the same two parameters, the folder ID and then the
                // current user's ID, so the parameter list is built once and shared.
                oSQLParm.Add(oRemovePersonalFolderLink.personalFolderHeader.FOLDER_ID.ToString());
                oSQLParm.Add(moBaton.iUserId.ToString());
                oQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.BL, CEnumerator.SQLScripts.GetPersonalFolderHeader, oSQLParm));
                oQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.BL, CEnumerator.SQLScripts.GetPersonalFolderFilters, oSQLParm));

                oScreenData = new DataSet();

                oScreenData = oDBMgr.GetData(oQueries, false);

                // A null result or a result with no tables means the folder could not be read at
                // all, and it is reported with the same message as a missing request.
                if (oScreenData == null || oScreenData.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL, CEnumerator.Messages.PERSONAL_FOLDER_REQD, null, 1),
                        "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                    return oReturnCode;
                }

                // A folder counts as available only when the filter query (a folder the user may
                // manage) returns at least one row, and its header row is read next.
                if (oScreenData.Tables[1].Rows.Count < 1 || oScreenData.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL, CEnumerator.Messages.PERSONAL_FOLDER_NOT_AVAILABLE, null, 1),
                        "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                    return oReturnCode;
                }
                // OBJECT_TYPE comes from the header table (Tables[0]), which the existence check
                // above also checks. Tables are read by position, so the order
                // of the two queries must stay the same.
                int.TryParse(oScreenData.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out iObjectType);
                // OBJECT_SUB_TYPE is optional: when the column holds DBNull, iObjectSubType keeps
                // its starting value of -1, and every link then goes through the plain object-type
                // check below instead of the classification checks.
                if(oScreenData.Tables[0].Rows[0]["OBJECT_SUB_TYPE"]!=DBNull.Value)
                {
                    int.TryParse(oScreenData.Tables[0].Rows[0]["OBJECT_SUB_TYPE"].ToString(), out iObjectSubType);
                }
                
                // int.TryParse always overwrites its out value and writes 0 when the text does not
                // parse, so an OBJECT_TYPE that cannot be parsed reaches this test as 0.
                if (iObjectType == -1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL, CEnumerator.Messages.PERSONAL_FOLDER_INVLD, null, 1),
                        "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                    return oReturnCode;
                }

                /*******************************************************************************************************
                * STEP 2
                * Validate each Object ID
                *******************************************************************************************************/

                oSharedUtility = new CUtility(ref moBaton);

                // Every link is checked even after an earlier one fails, and the result is decided
                // only after the loop. With an empty link list the loop is skipped, and the method
                // returns Success once the header was found.
                for (int i = 0; i < oRemovePersonalFolderLink.personalFolderLink.Count; i++)
                {
                    oScreenData = new DataSet();

                    // A new DataSet for each link means the filters from earlier links are not
                    // included; the two MakeParm calls add the folder ID and this link's object ID
                    // as equality filters, which GetRowCount uses when it counts rows in
                    // PERSONAL_FOLDER_OBJECTS.
                    CSQLManager.MakeParm(ref oScreenData, "FOLDER_ID", CEnumerator.DBManager.DataTypes.InInteger, oRemovePersonalFolderLink.personalFolderHeader.FOLDER_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oScreenData, "OBJECT_ID", CEnumerator.DBManager.DataTypes.InInteger, oRemovePersonalFolderLink.personalFolderLink[i].OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                    // A count of zero means this folder does not hold the object, so there is no
                    // link to remove. The count query runs for every link; isObjectExistsFlag only
                    // stops a second copy of the message.
                    if (oDBMgr.GetRowCount("PERSONAL_FOLDER_OBJECTS", "FOLDER_ID", oScreenData) <= 0 && !isObjectExistsFlag)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL, CEnumerator.Messages.PERSONAL_FOLDER_OBJECT_NOT_AVAILABLE, null, 1),
                            "Failed to create object link", (int)CEnumerator.Objects.PERSONAL_FOLDER, oRemovePersonalFolderLink.personalFolderLink[i].OBJECT_ID, "", 1, null, CEnumerator.MessageType.Error, null);
                        oIsAllValidated = false;
                        isObjectExistsFlag = true;
                    }

                    // With no sub type (-1 from DBNull, or any value of 0 or below), each object
                    // ID must be a valid object of the folder's own object type. A folder whose
                    // object type is not CLASSIFICATION but that has a positive sub type gets only
                    // the PERSONAL_FOLDER_OBJECTS count check above.
                    if (iObjectSubType <= 0)
                    {
                        if (!oSharedUtility.isValidObject(Convert.ToInt32(oRemovePersonalFolderLink.personalFolderLink[i].OBJECT_ID), iObjectType, -1)
                            && !isHeaderObjFlag)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL, CEnumerator.Messages.PERSONAL_FOLDER_LINK_NOT_AVAILABLE, null, 1),
                                  "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                            oIsAllValidated = false;
                            isHeaderObjFlag = true;
                        }
                    }
                    /*******************************************************************************************************
                             * STEP 3
                             * Validate link parameters for Task, PreSales, PostSales and Engagement
                             *******************************************************************************************************/
                    if (iObjectType == (int)CEnumerator.Objects.CLASSIFICATION && iObjectSubType > 0)
                    {
                        // The task, presales and post sales sub types use the same isValidObject
                        // check against the folder's object type. They share isHeaderObjFlag with
                        // the check above, so each call adds PERSONAL_FOLDER_LINK_NOT_AVAILABLE at
                        // most once.
                        if (iObjectSubType == (int)CEnumerator.ClassificationTypes.TASK
                            || iObjectSubType == (int)CEnumerator.ClassificationTypes.PREASLES
                            || iObjectSubType == (int)CEnumerator.ClassificationTypes.POSTSALES)
                        {

                            if (!oSharedUtility.isValidObject(Convert.ToInt32(oRemovePersonalFolderLink.personalFolderLink[i].OBJECT_ID), iObjectType, -1)
                            && !isHeaderObjFlag)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL, CEnumerator.Messages.PERSONAL_FOLDER_LINK_NOT_AVAILABLE, null, 1),
                                     "Failed to create object link", (int)CEnumerator.Objects.PERSONAL_FOLDER, oRemovePersonalFolderLink.personalFolderLink[i].OBJECT_ID, "", 1, null, CEnumerator.MessageType.Error, null);
                                oIsAllValidated = false;
                                isHeaderObjFlag = true;
                            }
                        }
                        else
                        {
                            // Every other classification sub type is checked with the
                            // GetClassificationType query. It takes the object ID and, for four
                            // known sub types, a matching object type; for example, sub type
                            // ENGAGEMENT sends the object ID followed by FRAMEWORK_CONTRACT.
                            oSQLParm = new List<string>();
                            oQueries = new List<string>();

                            oSQLParm.Add(oRemovePersonalFolderLink.personalFolderLink[i].OBJECT_ID.ToString());
                            // A sub type that matches none of these four tests leaves only the
                            // object ID in oSQLParm when the query is built.
                            if (iObjectSubType == (int)CEnumerator.ClassificationTypes.REQUIREMENT)
                            {
                                oSQLParm.Add(((int)CEnumerator.ObjectType.REQUIREMENT).ToString());
                            }
                            if (iObjectSubType == (int)CEnumerator.ClassificationTypes.ENGAGEMENT)
                            {
                                oSQLParm.Add(((int)CEnumerator.ObjectType.FRAMEWORK_CONTRACT).ToString());
                            }
                            if (iObjectSubType == (int)CEnumerator.ClassificationTypes.OTHER_OPPORTUNITY)
                            {
                                oSQLParm.Add(((int)CEnumerator.ObjectType.OTHER_OPPORTUNITY).ToString());
                            }
                            if (iObjectSubType == (int)CEnumerator.ClassificationTypes.IMPLEMENTATION)
                            {
                                oSQLParm.Add(((int)CEnumerator.ObjectType.IMPLEMENTATION).ToString());
                            }

                            oQueries = new List<string>();
                            // This script comes from the CLS module's set, while the other queries
                            // in this file use BL scripts.
                            oQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.CLS, CEnumerator.SQLScripts.GetClassificationType, oSQLParm));

                            oScreenData = new DataSet();

                            oScreenData = oDBMgr.GetData(oQueries, false);

                            // No table or no row means the object ID was not found for the
                            // expected classification type; isSubObjFlag limits this to one
                            // message per call.
                            if (oScreenData == null || oScreenData.Tables.Count < 1 || oScreenData.Tables[0].Rows.Count < 1)
                            {
                                if (!isSubObjFlag)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL, CEnumerator.Messages.CLASSIFICAITON_TYPE_NOT_AVAILABLE, null, 1),
                                        "Failed to create object link", (int)CEnumerator.Objects.PERSONAL_FOLDER, oRemovePersonalFolderLink.personalFolderLink[i].OBJECT_ID, "", 1, null, CEnumerator.MessageType.Error, null);
                                    oIsAllValidated = false;
                                    isSubObjFlag = true;
                                }
                            }
                        }
                    }
                }

                // Success only if no check above cleared oIsAllValidated; the messages for any
                // failures are already in moBaton.
                if (oIsAllValidated)
                {
                    oReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception oException)
            {
                // Any exception thrown in the try block, whether from the database or from reading
                // the result tables, is reported as SQL_ERROR with the exception text, and the
                // method returns Failed.
                oWarningMessageParms = new List<string>();
                oWarningMessageParms.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL, CEnumerator.Messages.SQL_ERROR, oWarningMessageParms, 1),
                    "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
            }
            finally
            {
                // Runs on every path, including the early returns inside the try block, and closes
                // the diagnostics that BeginMethod opened.
                oSingleInvocationInfo.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndMethod);
                oSingleInvocationInfo = null;
                oDBMgr = null;
                oWarningMessageParms = null;
                oSQLParm = null;
                oScreenData = null;
                oResultDataSet = null;
                oQueries = null;
                oSharedUtility = null;
            }
            return oReturnCode;
        }


        /// Remove the Link between Personal Folder and Objects
        /// <summary>
        /// Method to Unlink Header and link objects
        /// </summary>
        /// <remarks>
        /// 1. Validate all Request
        /// 2. Prepare Delete SQL for each link.
        /// 3. Execute the Batch and log the operation
        /// </remarks>
        public CEnumerator.ReturnCode PersonalFolderObjectDeLink(PersonalFolder oRemovePersonalFolderLink)
        {
            // Stays Failed on every early return; it becomes Success after a successful execution,
            // or when there was nothing to execute.
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Failed;
            CDiagnostics oSingleInvocationInfo = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;
            CTools oTools;
            List<string> oWarningMessageParms = null;
            List<string> oSQLs = null;
            List<string> oSQLParm = null;
            bool oIsAllValidated = true;
            string oLogString = string.Empty;
            try
            {
                oSingleInvocationInfo.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginMethod);
                oDBMgr = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                // Personal Folder Information Compulsory
                if (oRemovePersonalFolderLink == null)
                {
                    // A null request gets REQUIRED_PARAMETER here, a different message from the
                    // one the validation method gives for the same case.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL, CEnumerator.Messages.REQUIRED_PARAMETER, null, 1), "",
                         -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                    return oReturnCode;
                }

                /*******************************************************************************************************
                * STEP 01
                * Validate
                *******************************************************************************************************/
                if (ValidateRemovePersonalFolderLink(oRemovePersonalFolderLink) == CEnumerator.ReturnCode.Failed)
                {
                    // The validation method has already added its own messages to moBaton, so no
                    // further message is added here, and no delete runs unless every link passed.
                    return oReturnCode;
                }
                /*******************************************************************************************************
                * STEP 02
                * Prepare Delete SQL for each link
                *******************************************************************************************************/

                oSQLs = new List<string>();

                // One delete statement is built per link, from the folder ID and then the object
                // ID. All statements are collected first and then passed to ExecuteSQL in a single
                // call below.
                for (int i = 0; i < oRemovePersonalFolderLink.personalFolderLink.Count; i++)
                {
                    oSQLParm = new List<string>();
                    oSQLParm.Add(oRemovePersonalFolderLink.personalFolderHeader.FOLDER_ID.ToString());
                    oSQLParm.Add(oRemovePersonalFolderLink.personalFolderLink[i].OBJECT_ID.ToString());

                    oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BL, CEnumerator.SQLScripts.PersonalFolderObjectDeLink, oSQLParm));
                }

                /*******************************************************************************************************
                * STEP 03
                * Execute & Return Result
                *******************************************************************************************************/
                if (oSQLs.Count > 0)
                {
                    // If execution succeeds, ManageLog fills oLogString by reference from the
                    // request, and LogOperation then records that text under RemoveObjectLink with
                    // the folder ID, so ManageLog must run first. A failed execution returns
                    // Failed and writes no log entry.
                    if (oDBMgr.ExecuteSQL(oSQLs) == CEnumerator.ReturnCode.Success)
                    {
                        ManageLog(oRemovePersonalFolderLink, CEnumerator.PersonalFolder.Operations.RemoveObjectLink, ref oLogString);
                        LogOperation(CEnumerator.PersonalFolder.Operations.RemoveObjectLink, Convert.ToInt32(oRemovePersonalFolderLink.personalFolderHeader.FOLDER_ID), oLogString);
                        oReturnCode = CEnumerator.ReturnCode.Success;
                    }
                    else
                    {
                        return oReturnCode;
                    }
                }

                // Reached either with Success already set after a successful run, or with an empty
                // link list. In the second case no SQL runs and nothing is logged, but the method
                // still returns Success.
                if (oIsAllValidated)
                {
                    oReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception oException)
            {
                oWarningMessageParms = new List<string>();
                oWarningMessageParms.Add(oException.Message);
                // As in the validation method, any exception is turned into an SQL_ERROR message
                // carrying the exception text, and the result stays Failed.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL, CEnumerator.Messages.SQL_ERROR, oWarningMessageParms, 1),
                    "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
            }
            finally
            {
                // Closes the diagnostics on every path, including the early returns after the null
                // check, after failed validation and after failed execution.
                oSingleInvocationInfo.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndMethod);
                oSingleInvocationInfo = null;
                oDBMgr = null;
                oSQLs = null;
                oSQLs = null;
                oWarningMessageParms = null;
                oSQLParm = null;
                oTools = null;
            }
            return oReturnCode;
        }
        #endregion Object Unlink
    }
}
