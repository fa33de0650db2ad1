/*
 * Allocates numeric identifiers from database counter columns and checks whether objects, projects
 * and users exist or may currently be used. Every method takes its database access, diagnostics
 * and user-facing message list from the baton stored by the constructor, so an instance must be
 * built with a baton before any call. GetNextId maps an identifier kind to a counter table and
 * column, runs the generated SQL outside a transaction and prefixes the result with the server id
 * from SYS_CONFIG, throwing NucleusException on any failure. IsValidProject and IsValidUser report
 * rejections by adding a message to the baton and returning false. isValidObject returns false
 * without a message when no row is found. Each method wraps its work in a diagnosis call on entry
 * and another in its finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Utilities;
using PelvaNix;
using static Wrench_Shared.CEnumerator.Utilities;
using static Wrench_Shared.CEnumerator.DBManager;
using DataTypes = Wrench_Shared.CEnumerator.DBManager.DataTypes;
using Wrench_DataContract.Utilities;

namespace PelvaNix
{
    public partial class CUtility
    {



        #region Global Veriable Decalration

        /// <summary>
        /// Shared context for the instance: each method builds its CDiagnostics and CDBManager from
        /// it and adds user-facing messages to its Messages collection.
        /// </summary>
        Wrench_Shared.CBaton moBaton;

        /// <summary>
        /// Keeps the caller's baton for all later calls; the instance holds no other state.
        /// </summary>
        public CUtility(ref Wrench_Shared.CBaton roBaton)
        {                      
            moBaton = roBaton;
        }

        #endregion Global Veriable Decalration

        #region Temp
        public void CustomCriteriaSQLUsage()
        {
        }
        #endregion Temp

        #region User Defined Methods

        /// <summary>
        /// Computes an identifier of the given kind from a database counter. It picks a table and
        /// column for the kind and asks CSQLManager for the GetNextId statement with those and the
        /// count. It reads the first cell of the result, subtracts iIdentifierCount, and prefixes
        /// the SYS_CONFIG server id and a zero digit. It throws NucleusException if the query fails
        /// or returns no rows, if the server id is missing or not positive, or if the combined text
        /// does not form a positive int.
        /// </summary>
        public int GetNextId(Wrench_Shared.CEnumerator.Utilities.Identifiers eIdentifiers, int iIdentifierCount = 1)
        {
            // Created before the try block so the finally block can always make its exit call on
            // it.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            DataTable dtIdentifiers = new DataTable();

            string sSQL = string.Empty, sNextID = string.Empty, sServerID = string.Empty, sOutput = string.Empty;
            List<string> poParam = null;
            string sColumn = string.Empty, sTable = string.Empty;
            // iIndex stays 0 and supplies the single digit placed between the server id and the
            // counter value.
            int iID = -1, iServerId = -1, iIndex = 0;
            try
            {
                // Entry diagnosis; the matching F call sits in finally, so it also runs after a
                // throw.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.D);

                CDBManager oDBManager = new CDBManager(ref moBaton);

                // The count sent to the SQL and subtracted afterwards is at least 1; a count of 0
                // or -3 is treated as 1.
                if (iIdentifierCount <= 0)
                    iIdentifierCount = 1;              

                    
                // Key of the SYS_CONFIG value read later as the id prefix. SYS_COUNTERS is the
                // default table, replaced only in the branches that name CONFIG_CACHE or a
                // COUNTERS_* table.
                sServerID = "NATIVE_SERVER_ID";
                sTable = "SYS_COUNTERS";
                // An identifier with no branch here takes the SYS_COUNTERS column NEXT_<identifier>.
                if (eIdentifiers == CEnumerator.Utilities.Identifiers.CustomViewId)
                {
                    sColumn = "NEXT_CUSTOM_VIEW_ID";
                }
                else if (eIdentifiers == CEnumerator.Utilities.Identifiers.DriveLogId)
                {
                    sColumn = "NEXT_WRENCH_DRIVE_LOG_ID";
                }
                else if (eIdentifiers == CEnumerator.Utilities.Identifiers.DriveAffectivityId)
                {
                    sColumn = "NEXT_WRENCH_DRIVE_AFFECTIVITY_ID";
                }
                else if (eIdentifiers == CEnumerator.Utilities.Identifiers.UserViewDefaultsId)
                {
                    sColumn = "NEXT_VIEW_USER_DEFAULTS_ID";
                }
                else if (eIdentifiers == CEnumerator.Utilities.Identifiers.ConfigId)
                {
                    sColumn = "NEXT_ID";
                    sTable = "CONFIG_CACHE";
                }
                else if (eIdentifiers == CEnumerator.Utilities.Identifiers.ViewPublishId)
                {
                    sColumn = "NEXT_VIEW_PUBLISH_ID";
                }
                else if (eIdentifiers == CEnumerator.Utilities.Identifiers.BulkOperationId)
                {
                    sColumn = "NEXT_BULK_OPERATION_ID";
                }
                else if (eIdentifiers == CEnumerator.Utilities.Identifiers.PropertyGroupID)
                {
                    sColumn = "NEXT_PROPERTY_GROUP_ID";
                }
                else if (eIdentifiers == CEnumerator.Utilities.Identifiers.PropertySetID)
                {
                    sColumn = "NEXT_PROPERTY_SET_ID";
                }
                else if (eIdentifiers == CEnumerator.Utilities.Identifiers.CustomViewId_CUI)
                {
                    sColumn = "NEXT_CUST_UI_VIEW_ID";
                }
                else if (eIdentifiers == CEnumerator.Utilities.Identifiers.LinkId)
                {
                    sColumn = "NEXT_LINK_ID";
                }
                else if(eIdentifiers == CEnumerator.Utilities.Identifiers.LinkOTPId)
                {
                    sColumn = "NEXT_LINK_OTP_ID";
                }
                else if (eIdentifiers == CEnumerator.Utilities.Identifiers.LinkAccessId)
                {
                    sColumn = "NEXT_LINK_ACCESS_ID";
                }
                else if (eIdentifiers == CEnumerator.Utilities.Identifiers.CustomViewLinkId_CUI)
                {
                    sColumn = "NEXT_CUST_UI_VIEW_LINK_ID";
                }
                else if (eIdentifiers == CEnumerator.Utilities.Identifiers.NWFMailMapping)
                {
                    sColumn = "NEXT_WF_MAIL_MAPPING_ID";
                }
                else if (eIdentifiers == CEnumerator.Utilities.Identifiers.CustomViewPropertyDetailId_CUI)
                {
                    sColumn = "NEXT_CUST_UI_VIEW_PROPERTY_SET_DTL_ID";
                }
                else if (eIdentifiers == CEnumerator.Utilities.Identifiers.EmailAddressId)
                {
                    sColumn = "NEXT_EMAIL_ADDRESS_ID";
                }
                else if (eIdentifiers == CEnumerator.Utilities.Identifiers.NWFGenericWFId)
                {
                    sColumn = "NEXT_GENO_ID";
                }
                else if (eIdentifiers == CEnumerator.Utilities.Identifiers.GeneralId)
                {
                    // GeneralId and OptimizationId read the same column of the same table, so
                    // values for the two kinds come from one shared counter.
                    sColumn = "NEXT_OPERATION_LOG_ID";
                    sTable = "COUNTERS_CONFIG";
                }
                else if (eIdentifiers == CEnumerator.Utilities.Identifiers.OptimizationId)
                {
                    sColumn = "NEXT_OPERATION_LOG_ID";
                    sTable = "COUNTERS_CONFIG";
                }
                else if (eIdentifiers == CEnumerator.Utilities.Identifiers.NotificationId)
                {
                    sColumn = "NEXT_NOTIFICATION_ID";
                    sTable = "COUNTERS_CONFIG";
                }

                else if (eIdentifiers == CEnumerator.Utilities.Identifiers.NotificationLogId)
                {
                    sColumn = "NEXT_NOTIFICATION_LOG_ID";
                    sTable = "COUNTERS_CONFIG";
                }
                else if (eIdentifiers == CEnumerator.Utilities.Identifiers.JobId)
                {
                    sColumn = "NEXT_REPORT_ID";
                }
                else if (eIdentifiers == CEnumerator.Utilities.Identifiers.OTPId)
                {
                    sColumn = "NEXT_OTP_ID";
                    sTable = "COUNTERS_CONFIG";
                }
                else if (eIdentifiers == CEnumerator.Utilities.Identifiers.CriteriaID)
                {
                    sColumn = "NEXT_VIEW_CRITERIA_ID";
                }
                else if (eIdentifiers == CEnumerator.Utilities.Identifiers.NotificationProcessId)
                {
                    sColumn = "NEXT_NOTIFICATION_PROCESS_ID";
                    sTable = "COUNTERS_CONFIG";
                }
                else if (eIdentifiers == CEnumerator.Utilities.Identifiers.JMSoperationId)
                {
                    // NEXT_OPERATION_LOG_ID appears in several tables. The table chosen
                    // (COUNTERS_CONFIG, COUNTERS_JMS, COUNTERS_TENDER, COUNTERS_RFI, COUNTERS_RISK
                    // or COUNTERS_COP) keeps these counters apart despite the shared column name.
                    sColumn = "NEXT_OPERATION_LOG_ID";
                    sTable = "COUNTERS_JMS";
                }
                else if (eIdentifiers == CEnumerator.Utilities.Identifiers.TenderId)
                {
                    sColumn = "NEXT_OPERATION_LOG_ID";
                    sTable = "COUNTERS_TENDER";
                }
                else if (eIdentifiers == CEnumerator.Utilities.Identifiers.DeviceRegistrationId)
                {
                    sColumn = "NEXT_DEVICE_REGISTRATION_ID";
                }
                else if (eIdentifiers == CEnumerator.Utilities.Identifiers.OTPDetailsId)
                {
                    sColumn = "NEXT_OTP_DTL_ID";
                    sTable = "COUNTERS_CONFIG";
                }
                else if (eIdentifiers == CEnumerator.Utilities.Identifiers.GeneralRFIId)
                {
                    sColumn = "NEXT_OPERATION_LOG_ID";
                    sTable = "COUNTERS_RFI";
                }
                else if (eIdentifiers == CEnumerator.Utilities.Identifiers.RiskRegisterOperationLogId)
                {
                    sColumn = "NEXT_RISK_REGISTER_OPERATION_LOG_ID";
                    sTable = "COUNTERS_RISK";
                }
                else if (eIdentifiers == CEnumerator.Utilities.Identifiers.GeneralRiskRegisterId)
                {
                    sColumn = "NEXT_OPERATION_LOG_ID";
                    sTable = "COUNTERS_RISK";
                }
                else if (eIdentifiers == CEnumerator.Utilities.Identifiers.BackgroundProcessId)
                {
                    sColumn = "NEXT_BACKGROUND_PROCESS_ID";
                }
                else if (eIdentifiers == CEnumerator.Utilities.Identifiers.PushNotificationRegisterId)
                {
                    sColumn = "NEXT_PUSH_NOTIFICATION_REGISTER_ID";
                }
                else if (eIdentifiers == CEnumerator.Utilities.Identifiers.GeneralCOPId)
                {
                    sColumn = "NEXT_OPERATION_LOG_ID";
                    sTable = "COUNTERS_COP";
                }
                else if (eIdentifiers == CEnumerator.Utilities.Identifiers.MenuSettingsId)
                {
                    sColumn = "NEXT_MENU_SETTINGS_ID";
                }

                // The enum name is only uppercased, with no underscores added between words, so a
                // kind named AbcId would read the column NEXT_ABCID.
                if (sColumn.Length == 0) sColumn = "NEXT_" + eIdentifiers.ToString().ToUpperInvariant();
                // The GetNextId template receives these in the order table, column, count, with
                // the count passed as text.
                poParam = new List<string>();
                poParam.Add(sTable);
                poParam.Add(sColumn);
                poParam.Add(iIdentifierCount.ToString());
                
                

                // The statement text comes from the UTILITIES module's GetNextId template filled
                // with the three parameters above.
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, CEnumerator.SQL.BizLogic.GetNextId, poParam);

                dtIdentifiers = new DataTable();

                // Runs outside any open transaction. Any return code other than A is reported as a
                // data access failure.
                if (!(oDBManager.SQLOutOfTrans(sSQL, ref dtIdentifiers) == CEnumerator.ReturnCode.A))
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, (int)MessageTable.UTILITIES_MST_MESSAGES.DATA_ACCESS_FAILED));

                // An empty result means no counter value came back. Only the first column of the
                // first row is used below.
                if (dtIdentifiers == null || dtIdentifiers.Rows.Count <= 0)
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, (int)MessageTable.UTILITIES_MST_MESSAGES.NO_DATA_FOUND));

                // If the cell is not an int, TryParse leaves iID at 0. Since 0 minus a count of at
                // least 1 is negative, the concatenation below then fails to parse and INVALID_ID
                // is thrown.
                int.TryParse(dtIdentifiers.Rows[0][0].ToString(), out iID);                

                // For example, a returned counter of 1050 with a count of 5 gives 1045, the value
                // used in the final id.
                iID = iID - iIdentifierCount;
                


                // A return of -1 from GetFieldValue, or a server id of zero or less, stops the
                // allocation. A positive server id is required because it becomes the leading
                // digits of the result.
                if (-1 == (int)oDBManager.GetFieldValue<int>("SYS_CONFIG",sServerID, ref iServerId) || iServerId <= 0)
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, (int)MessageTable.UTILITIES_MST_MESSAGES.SERVERID_NOT_FOUND));

                // Joins the server id, the zero index digit and the counter as decimal text, then
                // parses the result: server 3 and counter 1045 give 301045. If the text exceeds
                // int range (server 25 with counter 123456789 gives 250123456789) or holds a minus
                // sign, TryParse fails and iID becomes 0.
                int.TryParse( iServerId.ToString()+ iIndex.ToString() + iID.ToString(), out iID);
                
                 
                // Rejects zero and negative results, which covers every failed parse in the
                // previous step.
                if (iID < 1)
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, (int)MessageTable.UTILITIES_MST_MESSAGES.INVALID_ID));

            }
            finally
            {
                // Runs on success, on exception and on every exit path. The assignments after it
                // only clear local references.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.F);

                if (oDiagnostics != null)
                    oDiagnostics = null;

                if (dtIdentifiers != null)
                    dtIdentifiers = null;

                if (poParam != null)
                    poParam = null;
            }

            return iID;
        }


        /// <summary>
        /// Checks that a row with iOjectId exists for iObjectType by counting rows on that type's
        /// table and key column. When iModule is PERSONAL_AREA, most types are looked up as
        /// PERSONAL_FOLDER rows by FOLDER_ID instead, while AreaMap and TimeLog ignore iModule.
        /// Returns false when the count is 0 and true otherwise. A type that matches none of the
        /// branches runs no query and returns true.
        /// </summary>
        public bool isValidObject(int iOjectId, int iObjectType, int iModule = -1)
        {
            // Created before the try block so the exit diagnosis in finally always has an object
            // to call.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            CDBManager oDBManager = null;

            DataSet dsCriteria = null;

            bool bReturn = false;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.D);

                // Negative input only adds a message to the baton; execution continues into the
                // lookups below.
                if (iOjectId < 0 || iObjectType < 0)
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, (int)MessageTable.UTILITIES_MST_MESSAGES.UI_METADATA_FETCH_FAIL));


                // Whichever branch runs adds a single equality parameter to dsCriteria, and
                // GetRowCount receives it together with the table and column.
                dsCriteria = new DataSet();
                oDBManager = new CDBManager(ref moBaton);


                if (iObjectType == (int)CEnumerator.iObjectType.Document)
                {
                    // PERSONAL_AREA redirects the check to the personal folder table, so the id is
                    // taken as a FOLDER_ID rather than a document id.
                    if (iModule == (int)Wrench_Shared.CEnumerator.Modules.PERSONAL_AREA)
                    {
                        CSQLManager.MakeParm(ref dsCriteria, "FOLDER_ID", DataTypes.Number, iOjectId.ToString(), DBOperators.Equal);
                        // A return inside try still runs the finally block, so the exit diagnosis
                        // happens and false is returned.
                        if ((oDBManager.GetRowCount("PERSONAL_FOLDER", "FOLDER_ID", dsCriteria) == 0))
                            return bReturn;
                    }
                    else
                    {
                        CSQLManager.MakeParm(ref dsCriteria, "IDOC_ID", DataTypes.Number, iOjectId.ToString(), DBOperators.Equal);
                        if ((oDBManager.GetRowCount("DOC_INFO", "IDOC_ID", dsCriteria) == 0))
                            return bReturn;
                    }

                }
                else if (iObjectType == (int)CEnumerator.iObjectType.Task)
                {
                    if (iModule == (int)Wrench_Shared.CEnumerator.Modules.PERSONAL_AREA)
                    {
                        CSQLManager.MakeParm(ref dsCriteria, "FOLDER_ID", DataTypes.Number, iOjectId.ToString(), DBOperators.Equal);
                        if ((oDBManager.GetRowCount("PERSONAL_FOLDER", "FOLDER_ID", dsCriteria) == 0))
                            return bReturn;
                    }
                    else
                    {
                        CSQLManager.MakeParm(ref dsCriteria, "TASK_ID", DataTypes.Number, iOjectId.ToString(), DBOperators.Equal);
                        if ((oDBManager.GetRowCount("WBS_DETAILS", "TASK_ID", dsCriteria) == 0))
                            return bReturn;
                    }

                }
                else if (iObjectType == (int)CEnumerator.iObjectType.Project)
                {
                    if (iModule == (int)Wrench_Shared.CEnumerator.Modules.PERSONAL_AREA)
                    {
                        CSQLManager.MakeParm(ref dsCriteria, "FOLDER_ID", DataTypes.Number, iOjectId.ToString(), DBOperators.Equal);
                        if ((oDBManager.GetRowCount("PERSONAL_FOLDER", "FOLDER_ID", dsCriteria) == 0))
                            return bReturn;
                    }
                    else
                    {
                        CSQLManager.MakeParm(ref dsCriteria, "ORDER_ID", DataTypes.Number, iOjectId.ToString(), DBOperators.Equal);
                        if ((oDBManager.GetRowCount("ORDER_MASTER", "ORDER_ID", dsCriteria) == 0))
                            return bReturn;
                    }

                }
                else if (iObjectType == (int)CEnumerator.iObjectType.AreaMap)
                {
                    // AreaMap ids are checked against ORDER_MASTER by ORDER_ID, the same table
                    // used for projects, and iModule is not consulted.
                    CSQLManager.MakeParm(ref dsCriteria, "ORDER_ID", DataTypes.Number, iOjectId.ToString(), DBOperators.Equal);
                    if ((oDBManager.GetRowCount("ORDER_MASTER", "ORDER_ID", dsCriteria) == 0))
                        return bReturn;

                }
                else if (iObjectType == (int)CEnumerator.iObjectType.WBS)
                {
                    if (iModule == (int)Wrench_Shared.CEnumerator.Modules.PERSONAL_AREA)
                    {
                        CSQLManager.MakeParm(ref dsCriteria, "FOLDER_ID", DataTypes.Number, iOjectId.ToString(), DBOperators.Equal);
                        if ((oDBManager.GetRowCount("PERSONAL_FOLDER", "FOLDER_ID", dsCriteria) == 0))
                            return bReturn;
                    }
                    else
                    {
                        CSQLManager.MakeParm(ref dsCriteria, "WBS_ID", DataTypes.Number, iOjectId.ToString(), DBOperators.Equal);
                        if ((oDBManager.GetRowCount("WBS_HEADER", "WBS_ID", dsCriteria) == 0))
                            return bReturn;
                    }

                }
                else if (iObjectType == (int)CEnumerator.iObjectType.Transmittal)
                {
                    if (iModule == (int)Wrench_Shared.CEnumerator.Modules.PERSONAL_AREA)
                    {
                        CSQLManager.MakeParm(ref dsCriteria, "FOLDER_ID", DataTypes.Number, iOjectId.ToString(), DBOperators.Equal);
                        if ((oDBManager.GetRowCount("PERSONAL_FOLDER", "FOLDER_ID", dsCriteria) == 0))
                            return bReturn;
                    }
                    else
                    {
                        CSQLManager.MakeParm(ref dsCriteria, "TRANS_ID", DataTypes.Number, iOjectId.ToString(), DBOperators.Equal);
                        if ((oDBManager.GetRowCount("TRANSMITTAL_MST", "TRANS_ID", dsCriteria) == 0))
                            return bReturn;
                    }

                }
                else if (iObjectType == (int)CEnumerator.iObjectType.TimeLog)
                {

                    // Time logs have no personal-area branch; the id is always checked in
                    // TSHT_TIME_LOGS.
                    CSQLManager.MakeParm(ref dsCriteria, "TL_ID", DataTypes.Number, iOjectId.ToString(), DBOperators.Equal);
                    if ((oDBManager.GetRowCount("TSHT_TIME_LOGS", "TL_ID", dsCriteria) == 0))
                        return bReturn;

                }
                else if (iObjectType == (int)CEnumerator.iObjectType.Part)
                {
                    if (iModule == (int)Wrench_Shared.CEnumerator.Modules.PERSONAL_AREA)
                    {
                        CSQLManager.MakeParm(ref dsCriteria, "FOLDER_ID", DataTypes.Number, iOjectId.ToString(), DBOperators.Equal);
                        if ((oDBManager.GetRowCount("PERSONAL_FOLDER", "FOLDER_ID", dsCriteria) == 0))
                            return bReturn;
                    }
                    else
                    {
                        CSQLManager.MakeParm(ref dsCriteria, "PART_ID", DataTypes.Number, iOjectId.ToString(), DBOperators.Equal);
                        if ((oDBManager.GetRowCount("PART_MASTER", "PART_ID", dsCriteria) == 0))
                            return bReturn;
                    }

                }
                else if (iObjectType == (int)CEnumerator.iObjectType.BOM)
                {
                    if (iModule == (int)Wrench_Shared.CEnumerator.Modules.PERSONAL_AREA)
                    {
                        CSQLManager.MakeParm(ref dsCriteria, "FOLDER_ID", DataTypes.Number, iOjectId.ToString(), DBOperators.Equal);
                        if ((oDBManager.GetRowCount("PERSONAL_FOLDER", "FOLDER_ID", dsCriteria) == 0))
                            return bReturn;
                    }
                    else
                    {
                        CSQLManager.MakeParm(ref dsCriteria, "BOM_ID", DataTypes.Number, iOjectId.ToString(), DBOperators.Equal);
                        if ((oDBManager.GetRowCount("BOM_HDR", "BOM_ID", dsCriteria) == 0))
                            return bReturn;
                    }

                }
                else if (iObjectType == (int)CEnumerator.iObjectType.User)
                {
                    if (iModule == (int)Wrench_Shared.CEnumerator.Modules.PERSONAL_AREA)
                    {
                        CSQLManager.MakeParm(ref dsCriteria, "FOLDER_ID", DataTypes.Number, iOjectId.ToString(), DBOperators.Equal);
                        if ((oDBManager.GetRowCount("PERSONAL_FOLDER", "FOLDER_ID", dsCriteria) == 0))
                            return bReturn;
                    }
                    else
                    {
                        CSQLManager.MakeParm(ref dsCriteria, "USER_ID", DataTypes.Number, iOjectId.ToString(), DBOperators.Equal);
                        if ((oDBManager.GetRowCount("USER_MSTR", "USER_ID", dsCriteria) == 0))
                            return bReturn;
                    }

                }

                // Reached only when the chosen lookup found at least one row or no branch matched
                // the type.
                bReturn = true;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.F);

                if (oDiagnostics != null)
                    oDiagnostics = null;

                if (oDBManager != null)
                    oDBManager = null;

                if (dsCriteria != null)
                    dsCriteria = null;

            }

            return bReturn;
        }

        /// <summary>
        /// Loads PROJECT_ENQUIRY, START_DATE, END_DATE and ORDER_STATUS for the project and returns
        /// true unless the project is missing or its status is Ongoing. Both rejections add a
        /// WEBACCESS message to the baton and return false.
        /// </summary>
        public bool IsValidProject(int iOrderID)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);


            DataSet dsProject = null;
            List<string> oArgs = null;
            List<string> sParams = null;

            string strEnqVar = string.Empty;

            bool bReturn = false;

            int iOrderStatus = -1, iOrderType = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.D);

                // An id below 1 only records VALIDATION_FAILED; the query still runs with that id.
                if (iOrderID < 1)
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WEBACCESS, (int)MessageTable.WEBACCESS_MST_MESSAGES.VALIDATION_FAILED));

                dsProject = new DataSet();

                sParams = new List<string>();
                sParams.Add(iOrderID.ToString());

                // FilterFields narrows the GetProjectDetails query to the four listed columns, and
                // the order id string is its only parameter.
                dsProject = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.PROJECT, CEnumerator.SQL.Project.GetProjectDetails, sParams), "PROJECT_ENQUIRY, START_DATE, END_DATE, ORDER_STATUS"), false);

                if (dsProject == null || dsProject.Tables.Count < 1 || dsProject.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WEBACCESS, (int)MessageTable.WEBACCESS_MST_MESSAGES.DATA_NOT_FOUND));
                    return bReturn;
                }
                // TryParse replaces the -1 starting values with 0 when a column is empty or not
                // numeric.
                int.TryParse(dsProject.Tables[0].Rows[0]["PROJECT_ENQUIRY"].ToString(), out iOrderType);
                int.TryParse(dsProject.Tables[0].Rows[0]["ORDER_STATUS"].ToString(), out iOrderStatus);

                // Only the Ongoing status rejects the project; any other status value falls
                // through to true.
                if (iOrderStatus == (int)CEnumerator.ProjectStatus.Ongoing)
                {
                    // Project is Onroute                    
                    strEnqVar = (CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, iOrderType == (int)LinkConstants.BOOLEAN.False ? (int)MessageTable.PROJECT_MST_MESSAGES.LINK_PROJECT : (int)MessageTable.PROJECT_MST_MESSAGES.LINK_ENQUIRY)).ToString();
                    // The argument is the LINK_PROJECT text when PROJECT_ENQUIRY equals
                    // BOOLEAN.False and the LINK_ENQUIRY text otherwise, and it fills the
                    // LINK_ACCESS_ONROUTE message.
                    oArgs = new List<string>();
                    oArgs.Add(strEnqVar);

                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WEBACCESS, (int)MessageTable.WEBACCESS_MST_MESSAGES.LINK_ACCESS_ONROUTE, oArgs));
                    bReturn = false;
                    return bReturn;
                }


                bReturn = true;

            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.F);

                if (oDiagnostics != null)
                    oDiagnostics = null;

                if (oDBManager != null)
                    oDBManager = null;

                if (dsProject != null)
                    dsProject = null;

                if (oArgs != null)
                    oArgs = null;
            }

            return bReturn;
        }

        /// <summary>
        /// Loads the user's row with GetUserData and returns true only if the row exists and
        /// USERDISABLED is not the BOOLEAN.True value. When both VALID_FROM and VALID_TO are
        /// filled, the current time must also lie between them. Each rejection adds a LOGIN or
        /// COMMON message to the baton, with the user name as the argument in the disabled and
        /// out-of-range cases.
        /// </summary>
        public bool IsValidUser(int iUserID)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            DataSet dsUser = null;

            List<string> oArgs = null;

            // The current local time is read once, so every comparison below uses the same
            // instant.
            DateTime oValidFrom, oValidTo, oCurrentDateTime = DateTime.Now;

            bool bReturn = false;
            List<SQL> oDataParams = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.D);

                CDBManager oDBManager = new CDBManager(ref moBaton);

                oArgs = new List<string>();

                oDataParams = new List<SQL>();

                dsUser = new DataSet();

                // oArgs first carries the user id as the query parameter. Later branches assign
                // new lists to oArgs for message arguments, which leaves the list held by the SQL
                // object unchanged.
                oArgs.Add(iUserID.ToString());
                oDataParams.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.LOGIN, CEnumerator.SQL.User.GetUserData), Parameter = oArgs });
                dsUser = oDBManager.GetData(oDataParams);

                // A missing table is reported as a login failure, unlike an empty table, which is
                // reported next with NO_USER_EXISTS_FOR_USERCODE.
                if (dsUser == null || dsUser.Tables.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.LOGIN, (int)MessageTable.LOGIN_MST_MESSAGES.USER_LOGIN_FAILED));
                    return bReturn;
                }

                if (dsUser.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.LOGIN, (int)MessageTable.LOGIN_MST_MESSAGES.NO_USER_EXISTS_FOR_USERCODE));
                    return bReturn;
                }

                // USERDISABLED is compared as text with the numeric value of BOOLEAN.True; any
                // other value, including empty, counts as enabled.
                if (dsUser.Tables[0].Rows[0]["USERDISABLED"].ToString().Equals(((int)LinkConstants.BOOLEAN.True).ToString()))
                {
                    oArgs = new List<string>();
                    oArgs.Add(dsUser.Tables[0].Rows[0]["USER_NAME"].ToString());

                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, (int)MessageTable.COMMON_MST_MESSAGES.USER_DISABLED, oArgs));
                    return bReturn;
                }

                // Dates are checked only when both columns are non-empty; if either is empty, the
                // user passes this step.
                if (!dsUser.Tables[0].Rows[0]["VALID_FROM"].ToString().Equals(string.Empty) && !dsUser.Tables[0].Rows[0]["VALID_TO"].ToString().Equals(string.Empty))
                {
                    // A failed parse leaves DateTime.MinValue. For VALID_TO this puts the end in
                    // the past and the user is rejected, while for VALID_FROM it never blocks.
                    DateTime.TryParse(dsUser.Tables[0].Rows[0]["VALID_FROM"].ToString(), out oValidFrom);
                    DateTime.TryParse(dsUser.Tables[0].Rows[0]["VALID_TO"].ToString(), out oValidTo);

                    // Moves VALID_TO to the last second of its day, so a VALID_TO stored at
                    // midnight admits the user until 23:59:59 that day. A VALID_TO that already
                    // has a time of day is shifted by the same amount.
                    oValidTo = oValidTo.AddHours(23).AddMinutes(59).AddSeconds(59);


                    // Rejects a time before the start or after the extended end; a time equal to
                    // either bound passes.
                    if (oValidFrom > oCurrentDateTime || oValidTo < oCurrentDateTime)
                    {
                        oArgs = new List<string>();
                        oArgs.Add(dsUser.Tables[0].Rows[0]["USER_NAME"].ToString());

                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, (int)MessageTable.COMMON_MST_MESSAGES.USER_NOT_VALID, oArgs));
                        return bReturn;
                    }

                }
                bReturn = true;
            }
            finally
            {
                // The exit diagnosis runs for every early return above as well as for exceptions.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.F);
                if (oDiagnostics != null)
                    oDiagnostics = null;

                if (dsUser != null)
                    dsUser = null;

                if (oArgs != null)
                    oArgs = null;
                if (!(oDataParams == null))
                    oDataParams = null;
            }

            return bReturn;
        }
        #endregion User Defined Methods

    }
}
