/*
 * Decides, for a login, which custom property fields of a business object may be added, modified
 * or viewed, and whether that login may manage comments on a document. CheckCustomPropertySecurity
 * first maps the object to the owner whose rights apply. That owner is often a genealogy key read
 * from the object's master table, or a parent group, usage or order type. It then runs one
 * parameterised rights query with the owner type, owner id and login, and hands the rows back
 * through the ref DataSet. CheckCommentManageSecurity reads the document's row and applies the
 * creator-only configuration, the allocation, ADMIN and creator shortcuts, and the obsolete
 * status, then otherwise defers to CheckSecurity with the manage-comments right. Both methods
 * report failures by adding to moBaton.Messages and close their START diagnosis with an END call
 * in a finally block.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Services;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CSecurity
    {
        #region Public Methods

        /// <summary>
        /// Returns Successful only after the rights query has run; every validation or lookup
        /// failure returns FunctionalErrorOccurred. Every failure except the unsupported-type exit
        /// also adds a message to moBaton.Messages. oDsCustomSecurity is assigned only on success,
        /// so on any failure the caller keeps whatever DataSet it passed in.
        /// </summary>
        public CEnumerator.ReturnCode CheckCustomPropertySecurity(int iObjectId, CEnumerator.Objects eObjectType, ref DataSet oDsCustomSecurity, string sLoginName)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            // Starts as the failure code, so each early return and the catch path report failure
            // without assigning it again.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.FunctionalErrorOccurred;
            // eEnumHandle and iEnumHandle form the pair (owner type, owner id) that the rights
            // query filters on. Each switch case below sets both before the query at the end,
            // except a specialisation with no matching row, which keeps these starting values.
            CEnumerator.Objects eEnumHandle = CEnumerator.Objects.BLANK_SPACE;
            DataSet oDsSecurity = null, oDsSearch = null, oDsWbs = null, oDsAddup = null;
            List<string> oMessages = null, oFilter = null;
            Int32 iGenoKey = -1, iGroupId = -1, iOrderTypeId = -1, iBomUsage = -1;
            Int32 iEnumHandle = -1;
            List<SQL> oSQLs = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);
                // A null login throws here rather than failing the check, and the catch turns that
                // into a generic error message and the failure code. Zero is an accepted object
                // id.
                if ((iObjectId < 0) || (sLoginName.Length == 0))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE, 2, null, (int)CEnumerator.MessageType.ERROR), "", -1, -1, "", (int)CEnumerator.MessageType.ERROR, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FunctionalErrorOccurred, null);
                    return eReturnCode;
                }
                // Object types outside this list return the failure code with no message added.
                // Listed types with no case of their own (ADDUP_GROUP, SCHEDULE, PERSON,
                // BOM_USAGE, ORDER_TYPE_ITEM, COMPANY, oBILLOFQUANTITY, USER) reach the default
                // branch and are checked against their own id.
                if (!((eObjectType == CEnumerator.Objects.DOCUMENT) ||
                      (eObjectType == CEnumerator.Objects.ORDER) ||
                      (eObjectType == CEnumerator.Objects.TASK) ||
                      (eObjectType == CEnumerator.Objects.ADDUP_GROUP) ||
                      (eObjectType == CEnumerator.Objects.SCHEDULE) ||
                      (eObjectType == CEnumerator.Objects.PERSON) ||
                      (eObjectType == CEnumerator.Objects.PART) ||
                      (eObjectType == CEnumerator.Objects.BOM_USAGE) ||
                      (eObjectType == CEnumerator.Objects.LSW_BREAK_SPAN) ||
                      (eObjectType == CEnumerator.Objects.OBJECT_LINK) ||
                      (eObjectType == CEnumerator.Objects.ORDER_TYPE_ITEM) ||
                      (eObjectType == CEnumerator.Objects.ORDER_ITEM) ||
                      (eObjectType == CEnumerator.Objects.ADDUP) ||
                      (eObjectType == CEnumerator.Objects.BOM) ||
                      (eObjectType == CEnumerator.Objects.LRP_PAY_CODE_CATEGORY) ||
                      (eObjectType == CEnumerator.Objects.ADDUP_TYPE) ||
                      (eObjectType == CEnumerator.Objects.COMPANY) ||
                      (eObjectType == CEnumerator.Objects.ADDUP_TYPE_PARM) ||
                      (eObjectType == CEnumerator.Objects.CUSTOM_TEXT_MASTER) ||
                      (eObjectType == CEnumerator.Objects.LRP_SPECIALISATION) ||
                      (eObjectType == CEnumerator.Objects.oBILLOFQUANTITY) || // a BOQ item, as ValidateManageBOQ checks an edited item (CoreModules.ORDER_OPERATIONS)
                      (eObjectType == CEnumerator.Objects.USER) ||
                      (eObjectType == CEnumerator.Objects.GROUP) ||
                      (eObjectType == CEnumerator.Objects.CORE_APP)))
                    return eReturnCode;
                oDBManager = new CDBManager(ref moBaton);
                // Each case resolves whose custom-property rights apply. Documents, orders, tasks
                // and parts use the GENO_KEY of their master row, while add-ups use their group,
                // order items an order type, BOMs their usage, and object links the object type
                // recorded in GENEALOGY.
                switch (eObjectType)
                {
                    case CEnumerator.Objects.DOCUMENT:
                        // Cleared so that MakeParm builds a fresh parameter set holding only this
                        // case's key; the same variable is reused by the ORDER, TASK, PART,
                        // ORDER_ITEM, BOM and OBJECT_LINK cases.
                        oDsSecurity = null;
                        CSQLManager.MakeParm(ref oDsSecurity, "IDOC_ID", CEnumerator.DBManager.DataTypes.INT, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        // Only a FunctionalErrorOccurred return stops the check; any other return
                        // code carries on with whatever iGenoKey now holds, which is still -1 if
                        // the call did not set it.
                        if ((int)oDBManager.GetFieldValue<int>("DOC_INFO", "GENO_KEY", ref iGenoKey, oDsSecurity) == (int)CEnumerator.ReturnCode.FunctionalErrorOccurred)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE, 67, null, (int)CEnumerator.MessageType.ERROR), "", -1, -1, "", (int)CEnumerator.MessageType.ERROR, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FunctionalErrorOccurred, null);
                            return eReturnCode;
                        }
                        // Example: document 15 whose DOC_INFO row has GENO_KEY 902 is checked as
                        // owner (DOCUMENT, 902), not (DOCUMENT, 15).
                        iEnumHandle = iGenoKey;
                        eEnumHandle = CEnumerator.Objects.DOCUMENT;
                        break;
                    case CEnumerator.Objects.ORDER:
                        oDsSecurity = null;
                        CSQLManager.MakeParm(ref oDsSecurity, "ORDER_ID", CEnumerator.DBManager.DataTypes.INT, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        // Same pattern as the document case: GENO_KEY is read from ORDER_MASTER by
                        // ORDER_ID, and a failure reports this case's own message.
                        if ((int)oDBManager.GetFieldValue<int>("ORDER_MASTER", "GENO_KEY", ref iGenoKey, oDsSecurity) == (int)CEnumerator.ReturnCode.FunctionalErrorOccurred)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE, 68, null, (int)CEnumerator.MessageType.ERROR), "", -1, -1, "", (int)CEnumerator.MessageType.ERROR, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FunctionalErrorOccurred, null);
                            return eReturnCode;
                        }
                        iEnumHandle = iGenoKey;
                        eEnumHandle = CEnumerator.Objects.ORDER;
                        break;
                    case CEnumerator.Objects.TASK:
                        oDsSecurity = null;
                        CSQLManager.MakeParm(ref oDsSecurity, "TASK_ID", CEnumerator.DBManager.DataTypes.INT, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        if ((int)oDBManager.GetFieldValue<int>("WBS_DETAILS", "GENO_KEY", ref iGenoKey, oDsSecurity) == (int)CEnumerator.ReturnCode.FunctionalErrorOccurred)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE, 69, null, (int)CEnumerator.MessageType.ERROR), "", -1, -1, "", (int)CEnumerator.MessageType.ERROR, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FunctionalErrorOccurred, null);
                            return eReturnCode;
                        }
                        iEnumHandle = iGenoKey;
                        eEnumHandle = CEnumerator.Objects.TASK;
                        break;
                    case CEnumerator.Objects.PART:
                        oDsSecurity = null;
                        CSQLManager.MakeParm(ref oDsSecurity, "PART_ID", CEnumerator.DBManager.DataTypes.INT, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        if ((int)oDBManager.GetFieldValue<int>("PART_MASTER", "GENO_KEY", ref iGenoKey, oDsSecurity) == (int)CEnumerator.ReturnCode.FunctionalErrorOccurred)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE, 70, null, (int)CEnumerator.MessageType.ERROR), "", -1, -1, "", (int)CEnumerator.MessageType.ERROR, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FunctionalErrorOccurred, null);
                            return eReturnCode;
                        }
                        iEnumHandle = iGenoKey;
                        eEnumHandle = CEnumerator.Objects.PART;
                        break;
                    case CEnumerator.Objects.LSW_BREAK_SPAN:
                        oFilter = new List<string>();
                        oFilter.Add((iObjectId).ToString());
                        // The stored LSW statement receives the object id as its only filter value
                        // and is narrowed to the GENO_KEY column; only the first returned row is
                        // used.
                        oDsSearch = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.LSW, 3, oFilter), "GENO_KEY"));

                        if ((oDsSearch != null) && (oDsSearch.Tables.Count > 0) && (oDsSearch.Tables[0].Rows.Count > 0))
                        {
                            // If GENO_KEY is not a valid integer, TryParse sets iGenoKey to 0, so
                            // the rights query then runs against owner id 0 instead of failing.
                            int.TryParse(oDsSearch.Tables[0].Rows[0]["GENO_KEY"].ToString(), out iGenoKey);
                            iEnumHandle = iGenoKey;
                            eEnumHandle = CEnumerator.Objects.LSW_BREAK_SPAN;
                        }
                        else
                        {
                            // An empty or missing result ends the check with a message before any
                            // rights are read.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE, 43, null, (int)CEnumerator.MessageType.ERROR), "", -1, -1, "", (int)CEnumerator.MessageType.ERROR, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FunctionalErrorOccurred, null);
                            return eReturnCode;
                        }
                        break;
                    case CEnumerator.Objects.ADDUP:
                        oFilter = new List<string>();
                        oFilter.Add(iObjectId.ToString());
                        // An add-up's rights come from its group: the stored statement returns the
                        // group row for the add-up id, narrowed to GROUP_ID, and the owner type
                        // switches to ADDUP_GROUP.
                        oDsAddup = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.JOB_ADDUP, 16, oFilter), "GROUP_ID"));

                        if ((oDsAddup != null) && (oDsAddup.Tables.Count > 0) && (oDsAddup.Tables[0].Rows.Count > 0))
                        {
                            int.TryParse(oDsAddup.Tables[0].Rows[0]["GROUP_ID"].ToString(), out iGroupId);
                            // Example: add-up 42 whose first returned row has GROUP_ID 7 is
                            // checked as (ADDUP_GROUP, 7); a non-numeric GROUP_ID would give 0.
                            iEnumHandle = iGroupId;
                            eEnumHandle = CEnumerator.Objects.ADDUP_GROUP;
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE, 58, null, (int)CEnumerator.MessageType.ERROR), "", -1, -1, "", (int)CEnumerator.MessageType.ERROR, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FunctionalErrorOccurred, null);
                            return eReturnCode;
                        }
                        break;
                    case CEnumerator.Objects.ORDER_ITEM:
                        oDsSecurity = null;
                        CSQLManager.MakeParm(ref oDsSecurity, "ORD_ITEM_ID", CEnumerator.DBManager.DataTypes.INT, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        // The ORD_ITEM_ID filter is applied to the ORDER_TYPE table, and the
                        // ORDER_TYPE_ID found becomes the owner id under owner type
                        // ORDER_TYPE_ITEM.
                        if ((int)oDBManager.GetFieldValue<int>("ORDER_TYPE", "ORDER_TYPE_ID", ref iOrderTypeId, oDsSecurity) == (int)CEnumerator.ReturnCode.FunctionalErrorOccurred)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE, 44, null, (int)CEnumerator.MessageType.ERROR), "", -1, -1, "", (int)CEnumerator.MessageType.ERROR, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FunctionalErrorOccurred, null);
                            return eReturnCode;
                        }
                        iEnumHandle = iOrderTypeId;
                        eEnumHandle = CEnumerator.Objects.ORDER_TYPE_ITEM;
                        break;
                    case CEnumerator.Objects.BOM:
                        oDsSecurity = null;
                        CSQLManager.MakeParm(ref oDsSecurity, "BOM_ID", CEnumerator.DBManager.DataTypes.INT, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        // BOM rights follow the BOM's usage: BOM_HDR's BOM_USAGE_ID becomes the
                        // owner id under type BOM_USAGE.
                        if ((int)oDBManager.GetFieldValue<int>("BOM_HDR", "BOM_USAGE_ID", ref iBomUsage, oDsSecurity) == (int)CEnumerator.ReturnCode.FunctionalErrorOccurred)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE, 59, null, (int)CEnumerator.MessageType.ERROR), "", -1, -1, "", (int)CEnumerator.MessageType.ERROR, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FunctionalErrorOccurred, null);
                            return eReturnCode;
                        }
                        iEnumHandle = iBomUsage;
                        eEnumHandle = CEnumerator.Objects.BOM_USAGE;
                        break;
                    case CEnumerator.Objects.OBJECT_LINK:
                        oDsSecurity = null;
                        CSQLManager.MakeParm(ref oDsSecurity, "GENO_KEY", CEnumerator.DBManager.DataTypes.INT, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        // For an object link the input id is itself a GENEALOGY key. The OBJECT
                        // column read here holds the linked object's numeric type, kept in
                        // iGenoKey only until it is parsed below.
                        if ((int)oDBManager.GetFieldValue<int>("GENEALOGY", "OBJECT", ref iGenoKey, oDsSecurity) == (int)CEnumerator.ReturnCode.FunctionalErrorOccurred)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE, 45, null, (int)CEnumerator.MessageType.ERROR), "", -1, -1, "", (int)CEnumerator.MessageType.ERROR, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FunctionalErrorOccurred, null);
                            return eReturnCode;
                        }
                        // The owner id stays the genealogy key that was passed in; only the owner
                        // type comes from the row.
                        iEnumHandle = (int)iObjectId;
                        // Enum.TryParse on a numeric string yields the member with that value,
                        // even a value not declared in the enum, and a failed parse sets
                        // eEnumHandle to the enum's default. Example: an OBJECT value equal to
                        // ORDER's value makes the owner (ORDER, iObjectId).
                        Enum.TryParse<CEnumerator.Objects>(iGenoKey.ToString(), out eEnumHandle);
                        break;
                    case CEnumerator.Objects.LRP_PAY_CODE_CATEGORY:
                        // This case, the next three and CORE_APP give the same pair as the default
                        // branch: the input id under the input type.
                        iEnumHandle = (int)iObjectId;
                        eEnumHandle = CEnumerator.Objects.LRP_PAY_CODE_CATEGORY;
                        break;
                    case CEnumerator.Objects.ADDUP_TYPE:
                        iEnumHandle = (int)iObjectId;
                        eEnumHandle = CEnumerator.Objects.ADDUP_TYPE;
                        break;
                    case CEnumerator.Objects.ADDUP_TYPE_PARM:
                        iEnumHandle = (int)iObjectId;
                        eEnumHandle = CEnumerator.Objects.ADDUP_TYPE_PARM;
                        break;
                    case CEnumerator.Objects.CUSTOM_TEXT_MASTER:
                        iEnumHandle = (int)iObjectId;
                        eEnumHandle = CEnumerator.Objects.CUSTOM_TEXT_MASTER;
                        break;
                    // The handle is set only when a SPECIALISATION_MASTER row matches. Otherwise
                    // eEnumHandle stays BLANK_SPACE and iEnumHandle stays -1 for the rights query.
                    case CEnumerator.Objects.LRP_SPECIALISATION:
                        // A separate DataSet carries the SPECIALISATION_ID parameter; only the row
                        // count is used, not any column value.
                        oDsWbs = new DataSet();
                        CSQLManager.MakeParm(ref oDsWbs, "SPECIALISATION_ID", CEnumerator.DBManager.DataTypes.INT, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        if (oDBManager.GetRowCount("SPECIALISATION_MASTER", "SPECIALISATION_ID", oDsWbs) > 0)
                        {
                            iEnumHandle = (int)iObjectId;
                            eEnumHandle = CEnumerator.Objects.LRP_SPECIALISATION;
                        }
                        break;
                    case CEnumerator.Objects.CORE_APP:
                        iEnumHandle = (int)iObjectId;
                        eEnumHandle = CEnumerator.Objects.CORE_APP;
                        break;
                    case CEnumerator.Objects.GROUP:
                        oFilter = new List<string>();
                        oFilter.Add((iObjectId).ToString());

                        // Groups resolve to the GENO_KEY returned by the stored user-management
                        // statement for the group id, narrowed to that column. Only the first row
                        // is used, and a non-numeric value becomes 0.
                        oDsSearch = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.USER_MANAGEMENT, 364, oFilter), "GENO_KEY"));

                        if ((oDsSearch != null) && (oDsSearch.Tables.Count > 0) && (oDsSearch.Tables[0].Rows.Count > 0))
                        {
                            int.TryParse(oDsSearch.Tables[0].Rows[0]["GENO_KEY"].ToString(), out iGenoKey);
                            iEnumHandle = iGenoKey;
                            eEnumHandle = CEnumerator.Objects.GROUP;
                        }
                        else
                        {
                            // A missing group row reports the same message as a missing add-up
                            // group.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE, 58, null, (int)CEnumerator.MessageType.ERROR), "", -1, -1, "", (int)CEnumerator.MessageType.ERROR, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FunctionalErrorOccurred, null);
                            return eReturnCode;
                        }
                        break;
                    default:
                        // Types with no lookup are checked directly; for example, PERSON 31
                        // becomes (PERSON, 31).
                        iEnumHandle = iObjectId;
                        eEnumHandle = eObjectType;
                        break;
                }
                // The owner type as its integer value, the owner id and the login name are passed,
                // in this order, as the parameter list of the stored rights statement.
                oFilter = new List<string>();
                oFilter.Add(((int)eEnumHandle).ToString());
                oFilter.Add((iEnumHandle).ToString());
                oFilter.Add(sLoginName);
                oSQLs = new List<SQL>();
                // The result is narrowed to CHAR_ID, FIELD_NAME, CAN_ADD, CAN_MODIFY and CAN_VIEW,
                // the columns the caller receives.
                oSQLs.Add(new SQL() { Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.CORE, 4), "CHAR_ID, FIELD_NAME, CAN_ADD, CAN_MODIFY, CAN_VIEW"), Parameter = oFilter });

                // The caller's DataSet is replaced by the query result. A query that matches no
                // rights rows still ends with Successful.
                oDsCustomSecurity = oDBManager.GetData(oSQLs);
                eReturnCode = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception ex)
            {
                // Any exception, including one from a database call, becomes a generic error
                // message carrying the exception text, and the method then returns the failure
                // code.
                oMessages = new List<string>();
                oMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE, 1, oMessages, (int)CEnumerator.MessageType.ERROR), "", -1, -1, "", (int)CEnumerator.MessageType.ERROR, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FunctionalErrorOccurred, null);
            }
            finally
            {
                // Runs on every exit, including the early returns inside the switch, so each START
                // diagnosis is matched by an END.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiag = null;
                oDBManager = null; 
                oDsSecurity = null;
                oDsSearch = null;
                oDsAddup = null;
                oFilter = null;
                oMessages = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Returns CAN_ACCESS or CANT_ACCESS for managing comments on the document identified by
        /// iDocIdAsso. Unlike the method above it has no catch block, so invalid input and database
        /// exceptions reach the caller after the finally block runs.
        /// </summary>
        public CEnumerator.SecurityAccess CheckCommentManageSecurity(int iDocIdAsso, string sLoginName)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            // Starts as CANT_ACCESS, so the configuration, creator-only and obsolete-status
            // refusals can return it without reassigning it.
            CEnumerator.SecurityAccess eReturnCode = CEnumerator.SecurityAccess.CANT_ACCESS;
            DataSet oDs, oDsAllocation;
            List<string> oForm, oMessages;
            Int32 iDocStatus = -1, iIdOc = -1, iGenoKey = -1;
            string sCreatedBy = string.Empty;
            int iOnlyCreatorModAttach = -1;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                // Ids below 1 or a blank login throw a NucleusException; a null login throws
                // before that, because Trim is called on it.
                if ((iDocIdAsso < 1) || (sLoginName.Trim().Length == 0))
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 2, null, (int)CEnumerator.MessageType.ERROR));
                }
                oDBManager = new CDBManager(ref moBaton);
                // The configuration value is read with no filter parameters. If it cannot be read,
                // access is refused with its own message rather than falling back to a default.
                if ((int)oDBManager.GetFieldValue<int>("CONFIG_DOC", "ONLY_CREATOR_CAN_MODIFY_ATTACHMENT", ref iOnlyCreatorModAttach, null) == (int)CEnumerator.ReturnCode.FunctionalErrorOccurred)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT_MANAGER, 259, null, (int)CEnumerator.MessageType.ERROR), "", -1,
-1, "", (int)CEnumerator.MessageType.ERROR, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FunctionalErrorOccurred, null);
                    eReturnCode = CEnumerator.SecurityAccess.CANT_ACCESS;
                    return eReturnCode;
                }
                oForm = new List<string>();
                oForm.Add(iDocIdAsso.ToString());
                oMessages = new List<string>();
                // oMessages serves here as the SQL list passed to GetData, holding the stored
                // document-manager statement built with the document id as its only value.
                oMessages.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT_MANAGER, 204, oForm));

                // The empty DataSet created here is replaced by the GetData result on the next
                // line.
                oDs = new DataSet();

                oDs = oDBManager.GetData(oMessages);
                // If no row is found, iDocStatus, iIdOc and iGenoKey stay -1 and sCreatedBy stays
                // empty. The creator comparisons below then fail for any non-empty login, and the
                // later lookups run with -1.
                if ((oDs != null) && (oDs.Tables.Count > 0) && (oDs.Tables[0].Rows.Count > 0))
                {
                    int.TryParse(oDs.Tables[0].Rows[0]["DOC_STATUS"].ToString(), out iDocStatus);
                    int.TryParse(oDs.Tables[0].Rows[0]["IDOC_ID"].ToString(), out iIdOc);
                    int.TryParse(oDs.Tables[0].Rows[0]["GENO_KEY"].ToString(), out iGenoKey);

                    sCreatedBy = oDs.Tables[0].Rows[0]["CREATED_BY"].ToString();
                }
                // When ONLY_CREATOR_CAN_MODIFY_ATTACHMENT flag is active, only the creator can go on.
                if (iOnlyCreatorModAttach == (int)CEnumerator.OnlyCreatorModAttach.YES)
                {
                    // string.Equals is an ordinal, case-sensitive comparison, so a login that
                    // differs from CREATED_BY only in letter case is refused. A creator who passes
                    // still goes through the obsolete check and CheckSecurity below.
                    if (!sLoginName.Equals(sCreatedBy))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 51, null, (int)CEnumerator.MessageType.ERROR), "", -1,
                        -1, "", (int)CEnumerator.MessageType.ERROR, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FunctionalErrorOccurred, null);
                        eReturnCode = CEnumerator.SecurityAccess.CANT_ACCESS;
                        return eReturnCode;
                    }
                }
                else
                {
                    // Counts DP_LEVEL_STAGE_RES_DOC_TYPES rows for this document's GENO_KEY with
                    // DOC_TYPE equal to VP. A match hands the decision to CheckSecurity before the
                    // ADMIN, creator and obsolete checks are reached.
                    oDsAllocation = new DataSet();
                    CSQLManager.MakeParm(ref oDsAllocation, "GENO_KEY", CEnumerator.DBManager.DataTypes.INT, iGenoKey.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                    CSQLManager.MakeParm(ref oDsAllocation, "DOC_TYPE", CEnumerator.DBManager.DataTypes.INT, ((int)CEnumerator.Document.Type.VP).ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                    if (oDBManager.GetRowCount("DP_LEVEL_STAGE_RES_DOC_TYPES", "DOC_TYPE", oDsAllocation) > 0)
                    {
                        // CheckSecurity receives moBaton.msLoginName, not the sLoginName argument,
                        // both here and in the final call.
                        eReturnCode = CheckSecurity(CEnumerator.Objects.DOCUMENT, iIdOc, CEnumerator.Document.Security.ALLOW_TO_MANAGE_COMMENTS, moBaton.msLoginName) /*to get Access*/;
                        return eReturnCode;
                    }
                    // Exact, case-sensitive match on the literal ADMIN. ADMIN and the creator both
                    // get CAN_ACCESS here without the obsolete-status check.
                    if (sLoginName == "ADMIN")
                    {                       
                        eReturnCode = CEnumerator.SecurityAccess.CAN_ACCESS;
                        return eReturnCode;
                    }
                    else if (sLoginName.Equals(sCreatedBy))
                    {
                        eReturnCode = CEnumerator.SecurityAccess.CAN_ACCESS;
                        return eReturnCode;
                    }
                }

                // Reached when the creator-only flag is on and the login is the creator, or when
                // the flag is off and none of the shortcuts above applied. Obsolete documents are
                // then refused with a message.
                if (iDocStatus == (int)CEnumerator.Document.DocStatus.OBSOLETE)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 35, null, (int)CEnumerator.MessageType.ERROR), "", -1,
                                    -1, "", (int)CEnumerator.MessageType.ERROR, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FunctionalErrorOccurred, null);
                    return eReturnCode;
                }
                // Otherwise the outcome is whatever CheckSecurity returns for the manage-comments
                // right on the document's IDOC_ID.
                eReturnCode = CheckSecurity(CEnumerator.Objects.DOCUMENT, iIdOc, CEnumerator.Document.Security.ALLOW_TO_MANAGE_COMMENTS, moBaton.msLoginName);
            }
            finally
            {
                // Runs on every return and on thrown exceptions alike, so the END diagnosis is
                // recorded even when an exception propagates.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiag = null;
                oDBManager = null;
                oDsAllocation = null;
                oForm = null;
                oDs = null;
                oMessages = null;

            }
            return eReturnCode;
        }
        #endregion Public Methods
    }
}
