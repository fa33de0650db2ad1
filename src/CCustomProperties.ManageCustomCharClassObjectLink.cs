/*
 * Applies a batch of insert and delete requests that link characteristic classes to one object,
 * then writes one audit entry naming the classes added and removed.
 * ManageCustomCharClassObjectLink first builds every SQL statement into a list, with a few lookups
 * run along the way. It then opens a transaction, runs the list as one batch and calls
 * ManageObjectCustomProperty. Its finally block commits or rolls back depending on two status
 * variables, so the order begin, execute, property update and log must be kept. IsValidDataType
 * separately checks whether a non-empty string parses as the given database data type.
 */
#region DIRECTIVES

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using Wrench_DataContract.CustomProperties;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

#endregion DIRECTIVES

namespace PelvaNix
{
    /// <summary>
    /// @CLASS_LEVEL_CODE_MODEL_START
    /// PROJECT_TYPE : WRENCH
    /// MODULE_NAME : BIZ_LOGIC
    /// FILE_NAME : CCustomProperties.cs
    /// FILE_TYPE : CS
    /// FILE_NATURE : SOURCE
    /// VERSION : 1.0
    /// TYPE : INTERFACE
    /// INTERFACE_TYPE : PUBLIC
    /// NOTES :
    ///	@CHANGE_LOG_START
    ///	DATE BY NO#  DESCRIPTION
    ///	@CHANGE_LOG_END
    /// @CLASS_LEVEL_CODE_MODEL_END
    /// </summary>
    public partial class CCustomProperties
    {
        /// <summary>
        /// Returns SUCCESSFUL only when validation, the SQL batch, ManageObjectCustomProperty and
        /// the commit all succeed. Any failure or caught exception leaves FAILED, and the
        /// transaction is rolled back if it was opened. Error text goes to moBaton.Messages.
        /// </summary>
        public CEnumerator.ReturnCode ManageCustomCharClassObjectLink(CustomCharClassObjectLinkMaster oCustomCharClassObjectLinkMaster)
        {
            #region DECLARATIONS

            // Starts as FAILED and becomes SUCCESSFUL only on the last line of the try block, so
            // every early return reports failure.
            CEnumerator.ReturnCode eRet = CEnumerator.ReturnCode.FAILED;
            // Tracks the transaction state. It starts at WARNING so that a return before BEGIN
            // makes the finally block neither commit nor roll back. It becomes SUCCESSFUL only
            // once BEGIN succeeds.
            CEnumerator.ReturnCode eMasterRet = CEnumerator.ReturnCode.WARNING;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CMaster oMaster = new CMaster(ref moBaton);
            DataSet odsInputParameters = null;
            DataSet odsObjectName = null;
            DataSet odsClassNames = null;

            List<string> oMessage = null;
            List<string> lstSqlStr = null;
            List<string> lstParameters = null;
            string sSql = String.Empty;
            string sClassIDs = String.Empty;
            string sClassNames = String.Empty;
            string sAddedClassNames = String.Empty;
            string sRemovedClassNames = String.Empty;
            int iNewLinkId = -1;
            int iObjectId = -1;
            int iObjectTypeId = -1;

            #endregion DECLARATIONS

            #region BODY

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_TRACE);

                // A null request adds message 2 of the custom properties module and fails before
                // any SQL is built.
                if(oCustomCharClassObjectLinkMaster == null)
                {
                    moBaton.Messages.Add(
                         CMsgManager.GetMessage(
                             CEnumerator.Modules.CUSTOM_PROPERTIES,
                             2));

                    return eRet;
                }

                // Only a FAILED validation result stops the call here. Any other result lets
                // processing continue.
                if(ValidateManageCustomCharClassObjectLink(oCustomCharClassObjectLinkMaster) == CEnumerator.ReturnCode.FAILED)
                {
                    return eRet;
                }

                iObjectId = (int)oCustomCharClassObjectLinkMaster.OBJECT_ID;
                iObjectTypeId = (int)oCustomCharClassObjectLinkMaster.OBJECT_TYPE;

                // Collects statements in request order so they can run later as a single batch
                // inside the transaction.
                lstSqlStr = new List<string>();

                // GENERATE NEW LINK ID.
                iNewLinkId = oMaster.GetNextId(CEnumerator.Masters.Identifiers.CUST_OBJ_TYP_CLS_LINKS);

                // Each link is handled by its OPERATION_ID. Inserts and deletes add statements,
                // and any other value adds nothing.
                for(int i = 0;i < oCustomCharClassObjectLinkMaster.customCharClassLinks.Count;i++)
                {
                    if(oCustomCharClassObjectLinkMaster.customCharClassLinks[i].OPERATION_ID == (int)CEnumerator.OperationType.INSERT)
                    {
                        // The counter is raised before use, so the first inserted link gets one
                        // more than GetNextId returned. For example, a GetNextId result of 100
                        // gives 101, and the next insert gets 102 unless the reference step below
                        // moves the counter further.
                        iNewLinkId++;

                        odsInputParameters = new DataSet();
                        CSQLManager.MakeParm(ref odsInputParameters, "O_C_LINK_ID", CEnumerator.DBManager.DataTypes.INT, iNewLinkId.ToString(), CEnumerator.DBManager.DBOperators.ASSIGN);
                        CSQLManager.MakeParm(ref odsInputParameters, "OBJ_TYPE_ID", CEnumerator.DBManager.DataTypes.BIGINT, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.ASSIGN);
                        CSQLManager.MakeParm(ref odsInputParameters, "OBJ_TYPE", CEnumerator.DBManager.DataTypes.INT, iObjectTypeId.ToString(), CEnumerator.DBManager.DBOperators.ASSIGN);
                        CSQLManager.MakeParm(ref odsInputParameters, "CLASS_ID", CEnumerator.DBManager.DataTypes.INT, oCustomCharClassObjectLinkMaster.customCharClassLinks[i].CLASS_ID.ToString(), CEnumerator.DBManager.DBOperators.ASSIGN);
                        CSQLManager.MakeParm(ref odsInputParameters, "IS_MODIFIED", CEnumerator.DBManager.DataTypes.INT, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.ASSIGN);

                        // The link row is queued before its workflow rows, which reuse the same
                        // iNewLinkId as their link id.
                        lstSqlStr.Add(CSQLManager.GetSQL("CUSTOM_OBJ_TYPE_CLASS_LINK", odsInputParameters));

                        // Workflow rows are optional. A null or empty workflowClassLink list
                        // queues only the link row.
                        if(oCustomCharClassObjectLinkMaster.customCharClassLinks[i].workflowClassLink != null && oCustomCharClassObjectLinkMaster.customCharClassLinks[i].workflowClassLink.Count > 0)
                        {
                            for(int j = 0;j < oCustomCharClassObjectLinkMaster.customCharClassLinks[i].workflowClassLink.Count;j++)
                            {
                                // A fresh DataSet is built for each workflow row so parameters
                                // from the previous row do not carry over.
                                odsInputParameters = new DataSet();
                                CSQLManager.MakeParm(ref odsInputParameters, "O_C_LINK_ID", CEnumerator.DBManager.DataTypes.INT, iNewLinkId.ToString(), CEnumerator.DBManager.DBOperators.ASSIGN);
                                CSQLManager.MakeParm(ref odsInputParameters, "CLASS_ID", CEnumerator.DBManager.DataTypes.INT, oCustomCharClassObjectLinkMaster.customCharClassLinks[i].CLASS_ID.ToString(), CEnumerator.DBManager.DBOperators.ASSIGN);
                                CSQLManager.MakeParm(ref odsInputParameters, "CHAR_ID", CEnumerator.DBManager.DataTypes.INT, oCustomCharClassObjectLinkMaster.customCharClassLinks[i].workflowClassLink[j].CHAR_ID.ToString(), CEnumerator.DBManager.DBOperators.ASSIGN);
                                CSQLManager.MakeParm(ref odsInputParameters, "WF_ID", CEnumerator.DBManager.DataTypes.INT, oCustomCharClassObjectLinkMaster.customCharClassLinks[i].workflowClassLink[j].WF_ID.ToString(), CEnumerator.DBManager.DBOperators.ASSIGN);
                                CSQLManager.MakeParm(ref odsInputParameters, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.BIGINT, oCustomCharClassObjectLinkMaster.customCharClassLinks[i].workflowClassLink[j].WF_TEAM_ID.ToString(), CEnumerator.DBManager.DBOperators.ASSIGN);
                                CSQLManager.MakeParm(ref odsInputParameters, "SOURCE_STAGE_ID", CEnumerator.DBManager.DataTypes.INT, oCustomCharClassObjectLinkMaster.customCharClassLinks[i].workflowClassLink[j].STAGE_ID.ToString(), CEnumerator.DBManager.DBOperators.ASSIGN);
                                CSQLManager.MakeParm(ref odsInputParameters, "IS_MODIFIED", CEnumerator.DBManager.DataTypes.INT, oCustomCharClassObjectLinkMaster.customCharClassLinks[i].workflowClassLink[j].IS_MANDATORY.ToString(), CEnumerator.DBManager.DBOperators.ASSIGN);

                                lstSqlStr.Add(CSQLManager.GetSQL("CUSTOM_CLASS_WORKFLOW_LINK", odsInputParameters));
                            }
                        }

                        // Only the listed object types get the extra reference-link handling. Any
                        // other type inserts just the link and its workflow rows.
                        switch(iObjectTypeId)
                        {
                            case (int)CEnumerator.ObjectCharClassLinkType.COMPANY:
                            case (int)CEnumerator.ObjectCharClassLinkType.PRODUCT:
                            case (int)CEnumerator.ObjectCharClassLinkType.AUTH_EMPLOYEE:
                            case (int)CEnumerator.ObjectCharClassLinkType.EMPLOYEE:
                            case (int)CEnumerator.ObjectCharClassLinkType.STORE:
                            case (int)CEnumerator.ObjectCharClassLinkType.CUSTOMER:
                            case (int)CEnumerator.ObjectCharClassLinkType.ACCESSORY:
                            case (int)CEnumerator.ObjectCharClassLinkType.FIXED_ASSET:
                            case (int)CEnumerator.ObjectCharClassLinkType.TEST_EQUIPMENT:
                            case (int)CEnumerator.ObjectCharClassLinkType.SUPPLIER:
                            case (int)CEnumerator.ObjectCharClassLinkType.DELIVERY_EMAIL:
                            case (int)CEnumerator.ObjectCharClassLinkType.CUST_FEEDBACK_EMAIL:
                            case (int)CEnumerator.ObjectCharClassLinkType.IOT_DEVICES:
                            case (int)CEnumerator.ObjectCharClassLinkType.IOT_COMM_LINKS:
                                lstParameters = new List<string>();
                                lstParameters.Add(iObjectId.ToString());
                                lstParameters.Add(iObjectTypeId.ToString());

                                sSql = CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.CustomPropertsQueryConstants.GET_CUSTOM_PROPERTIES_MST_LINK_ID, lstParameters);
                                // This lookup runs at once, before the transaction begins. Its row
                                // count decides whether a reference-link insert is queued and how
                                // far the id counter moves.
                                odsObjectName = oDBMgr.GetData(sSql, false);

                                // With no rows returned, no reference insert is queued and
                                // iNewLinkId is left unchanged.
                                if(odsObjectName != null && odsObjectName.Tables.Count > 0 && odsObjectName.Tables[0].Rows.Count > 0)
                                {
                                    lstParameters = new List<string>();
                                    lstParameters.Add(iObjectId.ToString());
                                    lstParameters.Add(iObjectTypeId.ToString());
                                    lstParameters.Add(oCustomCharClassObjectLinkMaster.customCharClassLinks[i].CLASS_ID.ToString());
                                    lstParameters.Add(iNewLinkId.ToString());

                                    sSql = CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.CustomPropertsQueryConstants.INSERT_INTO_REF_LINK_ID, lstParameters);
                                    lstSqlStr.Add(sSql);

                                    // Moves the counter past the number of rows found, so the next
                                    // inserted link starts after them. For example, if iNewLinkId
                                    // is 101 and the lookup returns 3 rows, the counter becomes
                                    // 104 and the next insert uses 105.
                                    iNewLinkId = iNewLinkId + odsObjectName.Tables[0].Rows.Count;
                                }
                                break;
                        }
                    }
                    else if(oCustomCharClassObjectLinkMaster.customCharClassLinks[i].OPERATION_ID == (int)CEnumerator.OperationType.UPDATE)
                    {
                    }
                    else if(oCustomCharClassObjectLinkMaster.customCharClassLinks[i].OPERATION_ID == (int)CEnumerator.OperationType.DELETE)
                    {
                        // One parameter list, in the order class id, object id, object type,
                        // serves all four delete statements below.
                        lstParameters = new List<string>();
                        lstParameters.Add(oCustomCharClassObjectLinkMaster.customCharClassLinks[i].CLASS_ID.ToString());
                        lstParameters.Add(iObjectId.ToString());
                        lstParameters.Add(iObjectTypeId.ToString());
                        // The reference, workflow, value and value-history rows for the class are
                        // queued before the link row itself is deleted further down.
                        lstSqlStr.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.CustomPropertsQueryConstants.DELETE_FROM_REF_CUST_OBJ_TYP_CLS_LINK_ID, lstParameters));
                        lstSqlStr.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.CustomPropertsQueryConstants.DELETE_FROM_CUSTOM_CLASS_WORKFLOW_LINK, lstParameters));
                        lstSqlStr.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.CustomPropertsQueryConstants.DELETE_FROM_CUSTOM_OBJ_CHAR_VALUES, lstParameters));
                        lstSqlStr.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.CustomPropertsQueryConstants.DELETE_FROM_CUSTOM_OBJ_CHAR_VALUES_HISTORY, lstParameters));

                        switch(iObjectTypeId)
                        {
                            case (int)CEnumerator.ObjectCharClassLinkType.COMPANY:
                            case (int)CEnumerator.ObjectCharClassLinkType.PRODUCT:
                            case (int)CEnumerator.ObjectCharClassLinkType.AUTH_EMPLOYEE:
                            case (int)CEnumerator.ObjectCharClassLinkType.EMPLOYEE:
                            case (int)CEnumerator.ObjectCharClassLinkType.STORE:
                            case (int)CEnumerator.ObjectCharClassLinkType.CUSTOMER:
                            case (int)CEnumerator.ObjectCharClassLinkType.ACCESSORY:
                            case (int)CEnumerator.ObjectCharClassLinkType.FIXED_ASSET:
                            case (int)CEnumerator.ObjectCharClassLinkType.TEST_EQUIPMENT:
                            case (int)CEnumerator.ObjectCharClassLinkType.SUPPLIER:
                            case (int)CEnumerator.ObjectCharClassLinkType.DELIVERY_EMAIL:
                            case (int)CEnumerator.ObjectCharClassLinkType.CUST_FEEDBACK_EMAIL:
                            case (int)CEnumerator.ObjectCharClassLinkType.IOT_DEVICES:
                            case (int)CEnumerator.ObjectCharClassLinkType.IOT_COMM_LINKS:
                                // This delete takes its parameters in a different order (object
                                // id, object type, class id), so it needs its own list. It is
                                // queued only for the listed object types.
                                lstParameters = new List<string>();
                                lstParameters.Add(iObjectId.ToString());
                                lstParameters.Add(iObjectTypeId.ToString());
                                lstParameters.Add(oCustomCharClassObjectLinkMaster.customCharClassLinks[i].CLASS_ID.ToString());
                                lstSqlStr.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.CustomPropertsQueryConstants.DELETE_FROM_CUSTOM_OBJ_TYPE_CLASS_LINK, lstParameters));
                                break;
                        }
                    }
                }

                // The transaction opens only after every statement has been built. A failed BEGIN
                // returns at once, and since eMasterRet is not SUCCESSFUL, the finally block
                // attempts no rollback.
                eMasterRet = oDBMgr.DBTransaction(CEnumerator.DBManager.DBTransactionCode.BEGIN);
                if(eMasterRet == CEnumerator.ReturnCode.FAILED)
                {
                    return CEnumerator.ReturnCode.FAILED;
                }

                // When the request produced no statements, the batch is skipped and processing
                // goes straight to the property update.
                if(lstSqlStr.Count > 0 && oDBMgr.ExecuteSQL(lstSqlStr) != CEnumerator.ReturnCode.SUCCESSFUL)
                {
                    return eRet;
                }

                // Runs after the batch and before commit. A failure here returns FAILED, so the
                // finally block rolls back the batch as well.
                if(ManageObjectCustomProperty(oCustomCharClassObjectLinkMaster) != CEnumerator.ReturnCode.SUCCESSFUL)
                {
                    return eRet;
                }

                //GET CUSTOM CLASS LIST
                odsClassNames = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.CustomPropertsQueryConstants.GET_CUST_CLASS_LST), false);

                //OPERATION ID 0 FOR INSERT OPERATION 
                if(oCustomCharClassObjectLinkMaster.customCharClassLinks.Where(a => a.OPERATION_ID == 0).Count() > 0)
                {
                    // Builds a comma-separated list of distinct inserted class ids. For example,
                    // inserts of classes 5, 7 and 5 give "5,7", which the next filter uses as
                    // CLASS_ID IN(5,7).
                    sClassIDs = string.Join(",", oCustomCharClassObjectLinkMaster.customCharClassLinks.Where(a => a.OPERATION_ID == (int)CEnumerator.OperationType.INSERT).Select(a => a.CLASS_ID.ToString()).Distinct().ToList());
                    // When the class list is empty or missing, no names are added, and the log
                    // text keeps only its fixed prefix for this part.
                    if(odsClassNames != null && odsClassNames.Tables.Count > 0 && odsClassNames.Tables[0].Rows.Count > 0)
                    {
                        // DataTable.Select filters the in-memory class list. The matching
                        // CLASS_NAME values are then de-duplicated and joined with commas, giving
                        // for example "Color,Size added;".
                        sClassNames = string.Join(",", odsClassNames.Tables[0].Select("CLASS_ID IN(" + sClassIDs + ")").AsEnumerable().Select(row => row.Field<string>("CLASS_NAME")).Distinct().ToArray());
                        sAddedClassNames += sClassNames + " added;";
                    }
                }

                //OPERATION ID 2 FOR DELETE OPERATION 
                if(oCustomCharClassObjectLinkMaster.customCharClassLinks.Where(a => a.OPERATION_ID == (int)CEnumerator.OperationType.DELETE).Count() > 0)
                {
                    // sClassIDs is reused for the deleted ids, replacing the insert list built
                    // above.
                    sClassIDs = string.Join(",", oCustomCharClassObjectLinkMaster.customCharClassLinks.Where(a => a.OPERATION_ID == (int)CEnumerator.OperationType.DELETE).Select(a => a.CLASS_ID.ToString()).Distinct().ToList());
                    if(odsClassNames != null && odsClassNames.Tables.Count > 0 && odsClassNames.Tables[0].Rows.Count > 0)
                    {
                        sClassNames = string.Join(",", odsClassNames.Tables[0].Select("CLASS_ID IN(" + sClassIDs + ")").AsEnumerable().Select(row => row.Field<string>("CLASS_NAME")).Distinct().ToArray());
                        sRemovedClassNames += sClassNames + " removed;";
                    }
                }

                // The audit text joins the added and removed parts. For example, adding one class
                // and removing another gives "Characteristics Class Object Link Color added;Size
                // removed;".
                oMaster.LogOperation(CEnumerator.Masters.Operations.CUSTOM_PROPERTIES, (int)CEnumerator.CustomPropertyOperations.UPDATE_CUST_CHARACT_CLASS_OBJ_LINK, iObjectId, ("Characteristics Class Object Link " + sAddedClassNames + sRemovedClassNames));

                eRet = CEnumerator.ReturnCode.SUCCESSFUL;
            }
            catch(Exception oEx)
            {
                // The exception text is wrapped in a list and passed to message 1 of the module.
                // eRet stays FAILED, so the finally block rolls back any open transaction.
                oMessage = new List<string>();
                oMessage.Add(oEx.Message);

                moBaton.Messages.Add(
                    CMsgManager.GetMessage(
                        CEnumerator.Modules.CUSTOM_PROPERTIES,
                        1,
                        oMessage));
            }
            finally
            {
                // Commit happens only when the work succeeded and BEGIN succeeded. Rollback
                // happens only when BEGIN succeeded and the work did not.
                if(eRet == CEnumerator.ReturnCode.SUCCESSFUL)
                {
                    if(eMasterRet == CEnumerator.ReturnCode.SUCCESSFUL)
                    {
                        // Reset before the commit so the transaction is treated as closed whatever
                        // the commit returns.
                        eMasterRet = CEnumerator.ReturnCode.WARNING;
                        if(oDBMgr.DBTransaction(CEnumerator.DBManager.DBTransactionCode.COMMIT) != CEnumerator.ReturnCode.SUCCESSFUL)
                        {
                            oTools.TransactionErrorLogger("Method Name : ManageGenealogySecurity" + "\t" + " Transaction Commit Failed");
                            // A failed commit turns an otherwise successful call into FAILED.
                            eRet = CEnumerator.ReturnCode.FAILED;
                        }
                    }
                }
                else if(eMasterRet == CEnumerator.ReturnCode.SUCCESSFUL)
                {
                    // Reset before the rollback so the transaction is treated as closed. A failed
                    // rollback is logged and forces FAILED.
                    eMasterRet = CEnumerator.ReturnCode.WARNING;
                    if(oDBMgr.DBTransaction(CEnumerator.DBManager.DBTransactionCode.ROLLBACK) != CEnumerator.ReturnCode.SUCCESSFUL)
                    {
                        oTools.TransactionErrorLogger("Method Name :ManageGenealogySecurity" + "\t" + " Transaction Rollback Failed");
                        eRet = CEnumerator.ReturnCode.FAILED;
                    }
                }

                // Ends the trace started at entry. This runs on every path, including early
                // returns and caught exceptions.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_TRACE_END);

                oDiagnostics = null;
                oDBMgr = null;
                odsInputParameters = null;
                oMessage = null;
                lstSqlStr = null;
                lstParameters = null;
                oTools = null;
                oMaster = null;
                odsObjectName = null;
                odsClassNames = null;
            }
            #endregion BODY

            return eRet;
        }

        /// <summary>
        /// Returns true when a non-empty string parses as the given data type. VARCHAR accepts any
        /// non-empty text. It has no catch block, so the NucleusException thrown for empty input or
        /// an unsupported type reaches the caller.
        /// </summary>
        private bool IsValidDataType(string sValue, CEnumerator.DBManager.DataTypes eDataType)
        {
            #region DECLARATIONS

            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            bool bRet = false;
            DateTime dtValue;
            int iValue = -1;
            decimal mValue = -1;

            #endregion DECLARATIONS

            #region BODY

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_TRACE);

                // A null value fails here with a null reference exception, and an empty one throws
                // the empty-value message. Neither returns false.
                if(sValue.Length == 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOM_PROPERTIES, (int)CEnumerator.CustomPropertyMessages.MANAGE_CUST_CHARACTER_CLASS_LINK_EMPTY_VALUE));
                }

                switch(eDataType)
                {
                    case CEnumerator.DBManager.DataTypes.VARCHAR:
                        bRet = true;
                        break;

                    case CEnumerator.DBManager.DataTypes.INT:
                        // int.TryParse rejects fractions and values outside the int range. For
                        // example, "12.5" returns false here but true under DECIMAL.
                        if(int.TryParse(sValue, out iValue))
                        {
                            bRet = true;
                        }
                        break;

                    case CEnumerator.DBManager.DataTypes.DECIMAL:
                        // decimal.TryParse and DateTime.TryParse use the current culture, so the
                        // same text can be accepted or rejected depending on the culture's
                        // separators and date order.
                        if(decimal.TryParse(sValue, out mValue))
                        {
                            bRet = true;
                        }
                        break;

                    case CEnumerator.DBManager.DataTypes.DATETIME:
                        if(DateTime.TryParse(sValue, out dtValue))
                        {
                            bRet = true;
                        }
                        break;

                    // Any data type other than the four handled here, such as BIGINT, throws
                    // instead of returning false.
                    default:
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOM_PROPERTIES, (int)CEnumerator.CustomPropertyMessages.MANAGE_CUST_CHARACTER_CLASS_LINK_INVALID_DATA_TYPE_PASSED));
                }
            }
            finally
            {
                // The trace end is written even when an exception leaves the method.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_TRACE_END);
                oDiagnostics = null;
            }

            #endregion BODY

            return bRet;
        }
    }
}
