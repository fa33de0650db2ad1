/*
 * Maps custom-property object types to pairs of live and _REV detail tables, and uses that mapping
 * to keep those tables' columns, the class link rows and two union views in step with class
 * definitions. GetCustomObjectTableName is the lookup that every other method here goes through,
 * and GetCustomFieldObjectType folds revision and receipt types onto the partner type whose table
 * pair they share. ManageObjectCustomProperty reads each linked class's fields and queues column
 * adds for both tables of a pair, plus drops for fields no longer linked. It runs all of them as
 * one batch and then calls ModifyCustomObjectView, which rebuilds CUSTOM_OBJECT_CHAR_DETAILS and
 * its _REV view as a UNION ALL of per-object queries. InheritCustomPropertyClassFromParent copies
 * class link rows onto a given key under fresh ids, and all SQL text comes from SQLManager by
 * module and number or by statement name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using SharedEnumerators = Wrench_Shared.CEnumerator;
using SharedBaton = Wrench_Shared.CBaton;
using BDBManager = Wrench_Utilities.CDBManager;
using UTLTools = Wrench_Utilities.CTools;
using SQLManager = Wrench_SQLBank.CSQLManager;
using UTLDiagnostics = Wrench_Utilities.CDiagnostics;
using MsgManager = Wrench_MessageBank.CMsgManager;
using CustomProperties = Wrench_DataContract.CustomProperties;
using CustomCharClassObjectLinkMaster = Wrench_DataContract.CustomProperties.CustomCharClassObjectLinkMaster;

namespace PelvaNix
{
    public partial class CCustomProperties
    {

        /// <summary>
        /// Get Custom object Table Name by object type
        /// </summary>
        /// <param name="iObjectType"></param>
        /// <param name="bRevTable"></param>
        /// <returns></returns>
        public string GetCustomObjectTableName(int iObjectType, bool bRevTable = false)
        {
            UTLDiagnostics loDiagnostic = new UTLDiagnostics(ref moBaton);
            // An object type with no case below leaves this empty string as the result, for either
            // value of bRevTable; ModifyCustomObjectView then stores empty TABLE_NAME and
            // TABLE_NAME_REV for that type.
            string strTableName = string.Empty;

            try
            {
                // Case labels mix Modules and SQLObjectTypes values cast to int, so every label in
                // the switch must be a distinct number or the file will not compile. Labels
                // stacked together share one table pair. Example:
                // GetCustomObjectTableName((int)SQLObjectTypes.DocumentMaster, true) goes to the
                // first pair and returns "CUSTOM_DOC_CHAR_DETAILS_REV".
                switch (iObjectType)
                {
                    // Every case sets both names of a pair, the live table and its _REV twin. A
                    // new object type needs both names, because column adds and drops always touch
                    // the two tables together.
                    // A class that ManageCustomCharClassObjectLink links to one of the objects its validation
                    // takes (a document organisation, a part group, a transmittal type, ...) gives its fields to
                    // the objects of that kind, so the link type shares their pair.
                    case (int)SharedEnumerators.Modules.DOC_ORGANIZATION:
                    case (int)SharedEnumerators.SQLObjectTypes.DocumentMaster:
                        if (!bRevTable)
                        {
                            strTableName = "CUSTOM_DOC_CHAR_DETAILS";
                        }
                        else
                        {
                            strTableName = "CUSTOM_DOC_CHAR_DETAILS_REV";
                        }
                        break;

                    case (int)SharedEnumerators.SQLObjectTypes.ActionMaster:
                        if (!bRevTable)
                        {
                            strTableName = "CUSTOM_TASK_CHAR_DETAILS";
                        }
                        else
                        {
                            strTableName = "CUSTOM_TASK_CHAR_DETAILS_REV";
                        }
                        break;

                    // The BOM_MO_COMPONENT module value reads and writes the part pair, so its
                    // fields become columns of the same tables as PartMaster fields.
                    case (int)SharedEnumerators.Modules.BOM_MO_COMPONENT:
                    case (int)SharedEnumerators.SQLObjectTypes.PartMaster:
                        if (!bRevTable)
                        {
                            strTableName = "CUSTOM_PART_CHAR_DETAILS";
                        }
                        else
                        {
                            strTableName = "CUSTOM_PART_CHAR_DETAILS_REV";
                        }
                        break;

                    case (int)SharedEnumerators.SQLObjectTypes.ChangeRequestMaster:
                        if (!bRevTable)
                        {
                            strTableName = "CUSTOM_CHANGE_REQUEST_CHAR_DETAILS";
                        }
                        else
                        {
                            strTableName = "CUSTOM_CHANGE_REQUEST_CHAR_DETAILS_REV";
                        }
                        break;

                    case (int)SharedEnumerators.SQLObjectTypes.ChangeNoteMaster:
                        if (!bRevTable)
                        {
                            strTableName = "CUSTOM_CHANGE_NOTE_CHAR_DETAILS";
                        }
                        else
                        {
                            strTableName = "CUSTOM_CHANGE_NOTE_CHAR_DETAILS_REV";
                        }
                        break;

                    case (int)SharedEnumerators.SQLObjectTypes.ProjectMaster:
                        if (!bRevTable)
                        {
                            strTableName = "CUSTOM_PROJECT_CHAR_DETAILS";
                        }
                        else
                        {
                            strTableName = "CUSTOM_PROJECT_CHAR_DETAILS_REV";
                        }
                        break;

                    // GenericObject maps to the PRODUCT_STRUCTURE pair, while ProductStructure
                    // (further down) maps to the PRODUCT_SYSTEM pair. The two names do not follow
                    // the enum names, so check which pair a new case really needs.
                    case (int)SharedEnumerators.SQLObjectTypes.GenericObject:
                        if (!bRevTable)
                        {
                            strTableName = "CUSTOM_PRODUCT_STRUCTURE_CHAR_DETAILS";
                        }
                        else
                        {
                            strTableName = "CUSTOM_PRODUCT_STRUCTURE_CHAR_DETAILS_REV";
                        }
                        break;

                    case (int)SharedEnumerators.SQLObjectTypes.GenericMaster:
                        if (!bRevTable)
                        {
                            strTableName = "CUSTOM_GENO_CHAR_DETAILS";
                        }
                        else
                        {
                            strTableName = "CUSTOM_GENO_CHAR_DETAILS_REV";
                        }
                        break;

                    case (int)SharedEnumerators.Modules.CONTROLLED_DISTRIBUTION_OUTGOING:
                    case (int)SharedEnumerators.SQLObjectTypes.TransmittalIssueMaster:
                        if (!bRevTable)
                        {
                            strTableName = "CUSTOM_TRANSMITTAL_CHAR_DETAILS";
                        }
                        else
                        {
                            strTableName = "CUSTOM_TRANSMITTAL_CHAR_DETAILS_REV";
                        }
                        break;

                    // Incoming and outgoing transmittals share one pair, so a field added for
                    // either kind lands in the same CUSTOM_TRANSMITTAL_CHAR_DETAILS columns.
                    case (int)SharedEnumerators.Modules.CONTROLLED_DISTRIBUTION_INCOMING:
                    case (int)SharedEnumerators.SQLObjectTypes.TransmittalReceiptMaster:
                        if (!bRevTable)
                        {
                            strTableName = "CUSTOM_TRANSMITTAL_CHAR_DETAILS";
                        }
                        else
                        {
                            strTableName = "CUSTOM_TRANSMITTAL_CHAR_DETAILS_REV";
                        }
                        break;

                    case (int)SharedEnumerators.SQLObjectTypes.TimesheetMaster:
                        if (!bRevTable)
                        {
                            strTableName = "CUSTOM_TIMESHEET_CHAR_DETAILS";
                        }
                        else
                        {
                            strTableName = "CUSTOM_TIMESHEET_CHAR_DETAILS_REV";
                        }
                        break;

                    // BOM_MO_USAGE shares the BOM pair. The plain BOM_MO value, by contrast, goes
                    // to the project order type pair below.
                    case (int)SharedEnumerators.Modules.BOM_MO_USAGE:
                    case (int)SharedEnumerators.SQLObjectTypes.BOMMaster:
                        if (!bRevTable)
                        {
                            strTableName = "CUSTOM_BOM_CHAR_DETAILS";
                        }
                        else
                        {
                            strTableName = "CUSTOM_BOM_CHAR_DETAILS_REV";
                        }
                        break;

                    case (int)SharedEnumerators.SQLObjectTypes.UserMaster:
                        if (!bRevTable)
                        {
                            strTableName = "CUSTOM_USER_CHAR_DETAILS";
                        }
                        else
                        {
                            strTableName = "CUSTOM_USER_CHAR_DETAILS_REV";
                        }
                        break;

                    case (int)SharedEnumerators.SQLObjectTypes.estimatingItem:
                        if (!bRevTable)
                        {
                            strTableName = "CUSTOM_BOQ_CHAR_DETAILS";
                        }
                        else
                        {
                            strTableName = "CUSTOM_BOQ_CHAR_DETAILS_REV";
                        }
                        break;

                    case (int)SharedEnumerators.SQLObjectTypes.ProductStructure:
                        if (!bRevTable)
                        {
                            strTableName = "CUSTOM_PRODUCT_SYSTEM_CHAR_DETAILS";
                        }
                        else
                        {
                            strTableName = "CUSTOM_PRODUCT_SYSTEM_CHAR_DETAILS_REV";
                        }
                        break;
                    // BOM_MO is stacked with ProjectOrderTypeMaster, not with BOMMaster, so it
                    // gets CUSTOM_PROJECT_ORDER_TYPE_CHAR_DETAILS.
                    case (int)SharedEnumerators.Modules.BOM_MO:
                    case (int)SharedEnumerators.SQLObjectTypes.ProjectOrderTypeMaster:
                        if (!bRevTable)
                        {
                            strTableName = "CUSTOM_PROJECT_ORDER_TYPE_CHAR_DETAILS";
                        }
                        else
                        {
                            strTableName = "CUSTOM_PROJECT_ORDER_TYPE_CHAR_DETAILS_REV";
                        }

                        break;
                    case (int)SharedEnumerators.SQLObjectTypes.UserOrigMaster:
                        if (!bRevTable)
                        {
                            strTableName = "CUSTOM_USER_ORIGIN_CHAR_DETAILS";
                        }
                        else
                        {
                            strTableName = "CUSTOM_USER_ORIGIN_CHAR_DETAILS_REV";
                        }

                        break;
                    // Issue and receipt submittals share one pair, the same way the transmittal
                    // cases above do; GetCustomFieldObjectType folds the receipt type onto the
                    // issue type.
                    case (int)SharedEnumerators.SQLObjectTypes.submittalIssueMaster:
                        if (!bRevTable)
                        {
                            strTableName = "CUSTOM_SUBMITTAL_CHAR_DETAILS";
                        }
                        else
                        {
                            strTableName = "CUSTOM_SUBMITTAL_CHAR_DETAILS_REV";
                        }
                        break;
                    case (int)SharedEnumerators.SQLObjectTypes.submittalReceiptMaster:
                        if (!bRevTable)
                        {
                            strTableName = "CUSTOM_SUBMITTAL_CHAR_DETAILS";
                        }
                        else
                        {
                            strTableName = "CUSTOM_SUBMITTAL_CHAR_DETAILS_REV";
                        }
                        break;
                    // taskTemplate and TaskTemplateMaster both return the TASK_RULE pair, and
                    // GetCustomFieldObjectType maps TaskTemplateMaster onto taskTemplate.
                    case (int)SharedEnumerators.SQLObjectTypes.taskTemplate:
                        if (!bRevTable)
                        {
                            strTableName = "CUSTOM_TASK_RULE_CHAR_DETAILS";
                        }
                        else
                        {
                            strTableName = "CUSTOM_TASK_RULE_CHAR_DETAILS_REV";
                        }
                        break;
                    case (int)SharedEnumerators.SQLObjectTypes.TaskTemplateMaster:
                        if (!bRevTable)
                        {
                            strTableName = "CUSTOM_TASK_RULE_CHAR_DETAILS";
                        }
                        else
                        {
                            strTableName = "CUSTOM_TASK_RULE_CHAR_DETAILS_REV";
                        }
                        break;
                    case (int)SharedEnumerators.SQLObjectTypes.CorrespondenceMaster:
                        if (!bRevTable)
                        {
                            strTableName = "CUSTOM_CRS_CHAR_DETAILS";
                        }
                        else
                        {
                            strTableName = "CUSTOM_CRS_CHAR_DETAILS_REV";
                        }
                        break;
                    case (int)SharedEnumerators.SQLObjectTypes.SnagMaster:
                        if (!bRevTable)
                        {
                            strTableName = "CUSTOM_SNAG_CHAR_DETAILS";
                        }
                        else
                        {
                            strTableName = "CUSTOM_SNAG_CHAR_DETAILS_REV";
                        }
                        break;
                    case (int)SharedEnumerators.SQLObjectTypes.IssueMaster:
                        if (!bRevTable)
                        {
                            strTableName = "CUSTOM_ISSUE_CHAR_DETAILS";
                        }
                        else
                        {
                            strTableName = "CUSTOM_ISSUE_CHAR_DETAILS_REV";
                        }
                        break;
                    case (int)SharedEnumerators.SQLObjectTypes.SafetyMaster:
                        if (!bRevTable)
                        {
                            strTableName = "CUSTOM_SAFETY_CHAR_DETAILS";
                        }
                        else
                        {
                            strTableName = "CUSTOM_SAFETY_CHAR_DETAILS_REV";
                        }
                        break;
                    case (int)SharedEnumerators.SQLObjectTypes.QualityMaster:
                        if (!bRevTable)
                        {
                            strTableName = "CUSTOM_QUALITY_CHAR_DETAILS";
                        }
                        else
                        {
                            strTableName = "CUSTOM_QUALITY_CHAR_DETAILS_REV";
                        }
                        break;

                    // Each *Revision type below returns the same pair as its base type above:
                    // GenericObject, ProductStructure, ProjectOrderTypeMaster and estimatingItem.
                    // These pairs match the folds made in GetCustomFieldObjectType.
                    case (int)SharedEnumerators.SQLObjectTypes.GenericObjectRevision:
                        if (!bRevTable)
                        {
                            strTableName = "CUSTOM_PRODUCT_STRUCTURE_CHAR_DETAILS";
                        }
                        else
                        {
                            strTableName = "CUSTOM_PRODUCT_STRUCTURE_CHAR_DETAILS_REV";
                        }
                        break;
                    case (int)SharedEnumerators.SQLObjectTypes.ProductStructureRevision:
                        if (!bRevTable)
                        {
                            strTableName = "CUSTOM_PRODUCT_SYSTEM_CHAR_DETAILS";
                        }
                        else
                        {
                            strTableName = "CUSTOM_PRODUCT_SYSTEM_CHAR_DETAILS_REV";
                        }
                        break;
                    case (int)SharedEnumerators.SQLObjectTypes.ProjectOrderTypeMasterRevision:
                        if (!bRevTable)
                        {
                            strTableName = "CUSTOM_PROJECT_ORDER_TYPE_CHAR_DETAILS";
                        }
                        else
                        {
                            strTableName = "CUSTOM_PROJECT_ORDER_TYPE_CHAR_DETAILS_REV";
                        }
                        break;
                    // SPECIALISATION_CATALOG and estimatingItemRevision both return the BOQ pair,
                    // the same one estimatingItem gets.
                    case (int)SharedEnumerators.Modules.SPECIALISATION_CATALOG:
                    case (int)SharedEnumerators.SQLObjectTypes.estimatingItemRevision:
                        if (!bRevTable)
                        {
                            strTableName = "CUSTOM_BOQ_CHAR_DETAILS";
                        }
                        else
                        {
                            strTableName = "CUSTOM_BOQ_CHAR_DETAILS_REV";
                        }
                        break;
                }
            }
            catch
            {

            }
            return strTableName;
        }

        /// <summary>
        /// Modify Custom Field View using objectwise table wise
        /// </summary>
        /// <returns>1 if success else -1</returns>
        public SharedEnumerators.ReturnCode ModifyCustomObjectView()
        {
            UTLDiagnostics loDiagnostic = new UTLDiagnostics(ref moBaton);
            BDBManager loDBManager = null;

            // Starts as ProcessFailed, so every early return below reports failure; only the end
            // of the try block sets Successful.
            SharedEnumerators.ReturnCode eReturnCode = SharedEnumerators.ReturnCode.ProcessFailed;
            List<string> ostrLogMessage;
            List<string> oParams = null;
            string msSQL = string.Empty;
            List<string> oSQLStrings;
            DataSet oResultDS = null;
            DataSet oCustomObjectRS = null;
            DataTable oPopulateRT = null;
            DataRow ODR;
            string strInstruction = string.Empty;
            DataSet ooCustomFieldQueryRS = null;
            try
            {
                loDiagnostic.WrenchDiagnosis(SharedEnumerators.DiagnosisTrigger.Start);
                loDBManager = new BDBManager(ref moBaton);
                // Statement BIZLOGIC 73 lists the object types; its first table must carry an
                // OBJECT_TYPE column holding an integer.
                msSQL = SQLManager.GetSQL(SharedEnumerators.Modules.BIZLOGIC, 73);
                oResultDS = loDBManager.GetData(msSQL);
                // Returns ProcessFailed when the read gives no data set, without adding a message
                // to moBaton.
                if (oResultDS == null || oResultDS.Tables == null)
                    return eReturnCode;
                // With zero object types the views are left untouched and the method still reports
                // Successful.
                if (oResultDS.Tables[0].Rows.Count > 0)
                {
                    oCustomObjectRS = new DataSet();
                    UTLTools loTools = new UTLTools(ref moBaton);
                    // Builds an in-memory table with one row per object type: the type number and
                    // the live and _REV table names it maps to.
                    oPopulateRT = new DataTable();
                    oPopulateRT.TableName = "CUSTOM_OBJECT_TABLES";
                    //OBJECT TYPE
                    loTools.AddInputDataColumn(ref oPopulateRT, "OBJECT_TYPE", SharedEnumerators.DBManager.DataTypes.Numeric, true);
                    //TABLE NAME
                    loTools.AddInputDataColumn(ref oPopulateRT, "TABLE_NAME", SharedEnumerators.DBManager.DataTypes.VarChar, true);
                    //TABLE NAME REV
                    loTools.AddInputDataColumn(ref oPopulateRT, "TABLE_NAME_REV", SharedEnumerators.DBManager.DataTypes.VarChar, true);

                    oCustomObjectRS.Tables.Add(oPopulateRT);
                    for (int i = 0; i < oResultDS.Tables[0].Rows.Count; i++)
                    {
                        ODR = null;
                        ODR = oCustomObjectRS.Tables["CUSTOM_OBJECT_TABLES"].NewRow();
                        ODR["OBJECT_TYPE"] = oResultDS.Tables[0].Rows[i]["OBJECT_TYPE"].ToString();
                        // int.Parse throws on a non-numeric OBJECT_TYPE; the catch below turns
                        // that into ProcessFailed with a logged message. Example: a row with the
                        // DocumentMaster type gives CUSTOM_DOC_CHAR_DETAILS and
                        // CUSTOM_DOC_CHAR_DETAILS_REV, while an unmapped type gives two empty
                        // names.
                        ODR["TABLE_NAME"] = GetCustomObjectTableName(int.Parse(oResultDS.Tables[0].Rows[i]["OBJECT_TYPE"].ToString()));
                        ODR["TABLE_NAME_REV"] = GetCustomObjectTableName(int.Parse(oResultDS.Tables[0].Rows[i]["OBJECT_TYPE"].ToString()), true);
                        oCustomObjectRS.Tables["CUSTOM_OBJECT_TABLES"].Rows.Add(ODR);
                        // AcceptChanges marks every row added so far as Unchanged before the table
                        // is handed to ExecuteSQL.
                        oCustomObjectRS.AcceptChanges();
                    }

                    // The same "#CUSTOM_OBJECT_TABLES" string is later the parameter of statement
                    // 74, which is how that statement is pointed at the rows loaded by this
                    // ExecuteSQL call.
                    strInstruction = "#CUSTOM_OBJECT_TABLES";
                    eReturnCode = loDBManager.ExecuteSQL(oCustomObjectRS.Tables["CUSTOM_OBJECT_TABLES"], strInstruction, true);
                    // If loading the type-to-table rows fails, no view statements are built.
                    if (eReturnCode == SharedEnumerators.ReturnCode.ProcessFailed)
                        return eReturnCode;

                    oSQLStrings = new List<string>();
                    oParams = new List<string>();
                    oParams.Add(strInstruction);

                    // The three statements go to one GetData call, and the order they are added
                    // fixes the result tables. Table 0 holds the per-object QUERY and QUERY_REV
                    // text, table 1 holds VIEW_EXISTS for the live view, and table 2 holds
                    // VIEW_EXISTS for the _REV view.
                    oSQLStrings.Add(SQLManager.GetSQL(SharedEnumerators.Modules.BIZLOGIC, 74, oParams));
                    oParams = new List<string>();
                    oParams.Add("CUSTOM_OBJECT_CHAR_DETAILS");
                    oSQLStrings.Add(SQLManager.GetSQL(SharedEnumerators.Modules.BIZLOGIC, 75, oParams));
                    oParams = new List<string>();
                    oParams.Add("CUSTOM_OBJECT_CHAR_DETAILS_REV");
                    oSQLStrings.Add(SQLManager.GetSQL(SharedEnumerators.Modules.BIZLOGIC, 75, oParams));
                    ooCustomFieldQueryRS = loDBManager.GetData(oSQLStrings);
                    if (ooCustomFieldQueryRS == null || ooCustomFieldQueryRS.Tables.Count == 0)
                        return eReturnCode;
                    string strActualView = string.Empty;
                    string strRevisedView = string.Empty;
                    // A VIEW_EXISTS of 1 means the view is there, so it is altered in place; any
                    // other value creates it. The first run creates both views and later runs
                    // alter them.
                    if (ooCustomFieldQueryRS.Tables[1] != null && int.Parse(ooCustomFieldQueryRS.Tables[1].Rows[0]["VIEW_EXISTS"].ToString()) == 1)
                    {
                        strActualView = "ALTER VIEW CUSTOM_OBJECT_CHAR_DETAILS AS ";
                    }
                    else
                        strActualView = "CREATE VIEW CUSTOM_OBJECT_CHAR_DETAILS AS ";

                    if (ooCustomFieldQueryRS.Tables[2] != null && int.Parse(ooCustomFieldQueryRS.Tables[2].Rows[0]["VIEW_EXISTS"].ToString()) == 1)
                    {
                        strRevisedView = "ALTER VIEW CUSTOM_OBJECT_CHAR_DETAILS_REV AS ";
                    }
                    else
                        strRevisedView = "CREATE VIEW CUSTOM_OBJECT_CHAR_DETAILS_REV AS ";

                    // Joins the per-object bodies with UNION ALL. Example: three rows give "CREATE
                    // VIEW CUSTOM_OBJECT_CHAR_DETAILS AS q0 UNION ALL q1 UNION ALL q2", and the
                    // _REV view is built the same way from QUERY_REV. SQL requires every branch of
                    // a UNION ALL to return the same number of columns.
                    for (int i = 0; i < ooCustomFieldQueryRS.Tables[0].Rows.Count; i++)
                    {
                        if (i > 0)
                        {
                            strActualView += " UNION ALL ";
                            strRevisedView += " UNION ALL ";
                        }

                        strActualView += ooCustomFieldQueryRS.Tables[0].Rows[i]["QUERY"].ToString();
                        strRevisedView += ooCustomFieldQueryRS.Tables[0].Rows[i]["QUERY_REV"].ToString();
                    }
                    // The views are built only when table 0 gave their bodies: a linked object type
                    // with no table pair gives none, and an empty body is no view.
                    if (ooCustomFieldQueryRS.Tables[0].Rows.Count > 0 && strActualView.Length > 0 && strRevisedView.Length > 0)
                    {
                        oSQLStrings = new List<string>();
                        oSQLStrings.Add(strActualView);
                        oSQLStrings.Add(strRevisedView);
                        if (oSQLStrings.Count > 0)
                        {
                            // Both view statements go in one ExecuteSQL call; the live view comes
                            // first.
                            eReturnCode = loDBManager.ExecuteSQL(oSQLStrings);
                            if (eReturnCode == SharedEnumerators.ReturnCode.ProcessFailed)
                                return eReturnCode;
                        }

                    }
                }
                // Reached when both views were built, and also when table 0 held no queries or
                // there were no object types.
                eReturnCode = SharedEnumerators.ReturnCode.Successful;
            }
            catch (Exception ex)
            {
                // Any exception, such as a parse failure or a missing result table, becomes
                // ProcessFailed. The exception text is added to moBaton.Messages as an error
                // through message BIZLOGIC 1.
                eReturnCode = SharedEnumerators.ReturnCode.ProcessFailed;
                ostrLogMessage = new List<string>();
                ostrLogMessage.Add(ex.Message.ToString());
                moBaton.Messages.Add(MsgManager.GetMessage(SharedEnumerators.Modules.BIZLOGIC, 1, ostrLogMessage), "", -1, -1, "", 1, null, SharedEnumerators.MessageType.Error, null, SharedEnumerators.ReturnCode.ProcessFailed);
            }
            finally
            {
                // The finally block runs on the early returns too, so the End diagnosis always
                // pairs with the Start above.
                loDiagnostic.WrenchDiagnosis(SharedEnumerators.DiagnosisTrigger.End);
                loDiagnostic = null;
                loDBManager = null;
                oSQLStrings = null;
                ostrLogMessage = null;
                oParams = null;
                msSQL = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Get objecttype value based on table name. For read/write/delete purpose of custom character value in code.
        /// </summary>
        /// <param name="iObjectType"></param>
        /// <returns></returns>
        public int GetCustomFieldObjectType(int iObjectType)
        {
            UTLDiagnostics loDiagnostic = new UTLDiagnostics(ref moBaton);
            // Any type not listed below comes back unchanged. This includes the Modules values
            // that GetCustomObjectTableName accepts, such as DOC_ORGANIZATION or BOM_MO.
            int iInternalObjectType = iObjectType;
            try
            {
                // Each case folds a revision or receipt type onto the partner that
                // GetCustomObjectTableName sends to the same table pair. Example:
                // TransmittalReceiptMaster becomes TransmittalIssueMaster, and both name
                // CUSTOM_TRANSMITTAL_CHAR_DETAILS. A new type that shares a pair with another
                // needs a matching case here for callers to see the same type.
                switch (iObjectType)
                {
                    case (int)SharedEnumerators.SQLObjectTypes.GenericObjectRevision:
                        iInternalObjectType = (int)SharedEnumerators.SQLObjectTypes.GenericObject;
                        break;
                    case (int)SharedEnumerators.SQLObjectTypes.ProductStructureRevision:
                        iInternalObjectType = (int)SharedEnumerators.SQLObjectTypes.ProductStructure;
                        break;
                    case (int)SharedEnumerators.SQLObjectTypes.ProjectOrderTypeMasterRevision:
                        iInternalObjectType = (int)SharedEnumerators.SQLObjectTypes.ProjectOrderTypeMaster;
                        break;

                    case (int)SharedEnumerators.SQLObjectTypes.TransmittalReceiptMaster:
                        iInternalObjectType = (int)SharedEnumerators.SQLObjectTypes.TransmittalIssueMaster;
                        break;
                    case (int)SharedEnumerators.SQLObjectTypes.submittalReceiptMaster:
                        iInternalObjectType = (int)SharedEnumerators.SQLObjectTypes.submittalIssueMaster;
                        break;
                    case (int)SharedEnumerators.SQLObjectTypes.estimatingItemRevision:
                        iInternalObjectType = (int)SharedEnumerators.SQLObjectTypes.estimatingItem;
                        break;
                    case (int)SharedEnumerators.SQLObjectTypes.TaskTemplateMaster:
                        iInternalObjectType = (int)SharedEnumerators.SQLObjectTypes.taskTemplate;
                        break;
                    default:
                        iInternalObjectType = iObjectType;
                        break;

                }
            }
            catch
            {

            }
            return iInternalObjectType;
        }


        /// <summary>
        /// Manage custom field, replacement of managecustomchar class in legacy
        /// </summary>
        /// <param name="oCustomCharClassObjectLinkMaster"></param>
        /// <returns></returns>
        public SharedEnumerators.ReturnCode ManageObjectCustomProperty(CustomProperties.CustomCharClassObjectLinkMaster oCustomCharClassObjectLinkMaster)
        {
            UTLDiagnostics loDiagnostic = new UTLDiagnostics(ref moBaton);
            // Stays ProcessFailed unless every step up to the view rebuild completes; the catch
            // does not change it.
            SharedEnumerators.ReturnCode eReturnCode = SharedEnumerators.ReturnCode.ProcessFailed;
            BDBManager loDBManager = new BDBManager(ref moBaton);
            UTLTools loTools = new UTLTools(ref moBaton);
            DataSet oReturnDS = null;
            List<string> ostrLogMessage;
            // Created once, outside the link loop, so the writes for every link are collected here
            // and run as one batch at the end. An exception in any read or parse before that point
            // means none of them run.
            List<string> oSQLStrings = new List<string>();
            List<string> oQueryStrings;
            List<string> oParams;
            DataSet oResultDS = null;
            DataSet oDS = null;
            try
            {
                loDiagnostic.WrenchDiagnosis(SharedEnumerators.DiagnosisTrigger.Start);
                // A null link list is rejected with message CUSTOMPROPERTIES 2. An empty list
                // queues nothing, skips ExecuteSQL and still rebuilds the views and returns
                // Successful.
                if (oCustomCharClassObjectLinkMaster.customCharClassLinks == null)
                {
                    moBaton.Messages.Add(MsgManager.GetMessage(SharedEnumerators.Modules.CUSTOMPROPERTIES, 2), "", -1, -1, "", 1, null, SharedEnumerators.MessageType.Error, null, SharedEnumerators.ReturnCode.ProcessFailed);
                    return eReturnCode;
                }
                for (int i = 0; i < oCustomCharClassObjectLinkMaster.customCharClassLinks.Count; i++)
                {

                    int iOperationID = oCustomCharClassObjectLinkMaster.customCharClassLinks[i].OPERATION_ID.Value;
                    int iClassId = oCustomCharClassObjectLinkMaster.customCharClassLinks[i].CLASS_ID;
                    string strCustomFieldType = string.Empty;

                    oQueryStrings = new List<string>();
                    oParams = new List<string>();
                    oParams.Add(iClassId.ToString());
                    // Statement 78 lists the fields of the class. Each row supplies OBJECT_TYPE,
                    // CHAR_ID, FIELD_NAME, LOV_TYPE, DATA_TYPE, FIELD_SIZE and DECIMAL_SIZE.
                    oQueryStrings.Add(SQLManager.GetSQL(SharedEnumerators.Modules.BIZLOGIC, 78, oParams));
                    // Reads run at once, but writes wait for the batch, so a later link's reads do
                    // not see changes queued for an earlier link.
                    oResultDS = loDBManager.GetData(oQueryStrings);

                    if (oResultDS != null && oResultDS.Tables.Count > 0 && oResultDS.Tables[0].Rows.Count > 0)
                    {
                        for (int j = 0; j < oResultDS.Tables[0].Rows.Count; j++)
                        {
                            oDS = new DataSet();
                            // For each field, the named statement CUSTOM_OBJECT_TYPE_CHAR_LINK is
                            // built from these three parameters and queued ahead of its column
                            // adds.
                            SQLManager.MakeParm(ref oDS, "OBJECT_TYPE", SharedEnumerators.DBManager.DataTypes.Numeric, oResultDS.Tables[0].Rows[j]["OBJECT_TYPE"].ToString(), SharedEnumerators.DBManager.DBOperators.None);
                            SQLManager.MakeParm(ref oDS, "CHAR_ID", SharedEnumerators.DBManager.DataTypes.Numeric, oResultDS.Tables[0].Rows[j]["CHAR_ID"].ToString(), SharedEnumerators.DBManager.DBOperators.None);
                            SQLManager.MakeParm(ref oDS, "FIELD_NAME", SharedEnumerators.DBManager.DataTypes.VarChar, oResultDS.Tables[0].Rows[j]["FIELD_NAME"].ToString(), SharedEnumerators.DBManager.DBOperators.None);
                            oSQLStrings.Add(SQLManager.GetSQL("CUSTOM_OBJECT_TYPE_CHAR_LINK", oDS));
                            // A list-type field always becomes NVARCHAR(1024), whatever its
                            // DATA_TYPE. Other fields are typed by DATA_TYPE, with sizes written
                            // into the type text. Example: Text with FIELD_SIZE 50 gives
                            // NVARCHAR(50), and Decimal with FIELD_SIZE 18 and DECIMAL_SIZE 4
                            // gives DECIMAL(18,4).
                            switch (int.Parse(oResultDS.Tables[0].Rows[j]["LOV_TYPE"].ToString()))
                            {
                                case (int)SharedEnumerators.CustomProperty.CustomPropertyLOVTypes.List:
                                    strCustomFieldType = "NVARCHAR(1024)";
                                    break;
                                default:
                                    switch (int.Parse(oResultDS.Tables[0].Rows[j]["DATA_TYPE"].ToString()))
                                    {
                                        case (int)SharedEnumerators.CustomProperty.CustomPropertyTypes.Integer:
                                            strCustomFieldType = "INT";
                                            break;
                                        case (int)SharedEnumerators.CustomProperty.CustomPropertyTypes.Text:
                                            strCustomFieldType = "NVARCHAR(" + oResultDS.Tables[0].Rows[j]["FIELD_SIZE"].ToString() + ")";
                                            break;
                                        case (int)SharedEnumerators.CustomProperty.CustomPropertyTypes.Decimal:
                                            strCustomFieldType = "DECIMAL(" + oResultDS.Tables[0].Rows[j]["FIELD_SIZE"].ToString() + "," + oResultDS.Tables[0].Rows[j]["DECIMAL_SIZE"].ToString() + ")";
                                            break;
                                        case (int)SharedEnumerators.CustomProperty.CustomPropertyTypes.Date:
                                            strCustomFieldType = "DATETIME";
                                            break;
                                    }
                                    break;

                            }
                            oParams = new List<string>();
                            // Statement 4001 takes the table, field name and column type, and is
                            // queued once for the live table and once for the _REV table. Example:
                            // a PartMaster text field COLOR of size 50 yields
                            // ("CUSTOM_PART_CHAR_DETAILS", "COLOR", "NVARCHAR(50)") and then the
                            // same with CUSTOM_PART_CHAR_DETAILS_REV.
                            oParams.Add(GetCustomObjectTableName(int.Parse(oResultDS.Tables[0].Rows[j]["OBJECT_TYPE"].ToString())).ToString());
                            oParams.Add(oResultDS.Tables[0].Rows[j]["FIELD_NAME"].ToString());
                            oParams.Add(strCustomFieldType);
                            oSQLStrings.Add(SQLManager.GetSQL(SharedEnumerators.Modules.BIZLOGIC, 4001, oParams));
                            oParams = new List<string>();
                            oParams.Add(GetCustomObjectTableName(int.Parse(oResultDS.Tables[0].Rows[j]["OBJECT_TYPE"].ToString()), true).ToString());
                            oParams.Add(oResultDS.Tables[0].Rows[j]["FIELD_NAME"].ToString());
                            oParams.Add(strCustomFieldType);
                            oSQLStrings.Add(SQLManager.GetSQL(SharedEnumerators.Modules.BIZLOGIC, 4001, oParams));
                            // A list field also keeps the ids of the entries picked, which SaveCustomProperties writes
                            // to <field>_LOV_ID beside their display text.
                            if (int.Parse(oResultDS.Tables[0].Rows[j]["LOV_TYPE"].ToString()) == (int)SharedEnumerators.CustomProperty.CustomPropertyLOVTypes.List)
                            {
                                // The _LOV_ID column reuses strCustomFieldType, which is
                                // NVARCHAR(1024) here, and is queued for both tables. Example:
                                // field COLOR adds COLOR_LOV_ID to the live table and to the _REV
                                // table.
                                foreach (bool bRevTable in new[] { false, true })
                                {
                                    oParams = new List<string> { GetCustomObjectTableName(int.Parse(oResultDS.Tables[0].Rows[j]["OBJECT_TYPE"].ToString()), bRevTable), oResultDS.Tables[0].Rows[j]["FIELD_NAME"] + "_LOV_ID", strCustomFieldType };
                                    oSQLStrings.Add(SQLManager.GetSQL(SharedEnumerators.Modules.BIZLOGIC, 4001, oParams));
                                }
                            }
                        }
                    }

                    //Then Drop all fields which are not there in the link table

                    oDS = new DataSet();
                    oQueryStrings = new List<string>();
                    oParams = new List<string>();
                    oParams.Add(iClassId.ToString());
                    // Statement 79 lists, for the same class, the fields to remove. Each row
                    // supplies OBJECT_TYPE, FIELD_NAME and CHAR_ID.
                    oQueryStrings.Add(SQLManager.GetSQL(SharedEnumerators.Modules.BIZLOGIC, 79, oParams));
                    oDS = loDBManager.GetData(oQueryStrings);
                    if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                    {
                        for (int x = 0; x < oDS.Tables[0].Rows.Count; x++)
                        {
                            oQueryStrings = new List<string>();
                            oParams = new List<string>();
                            oParams.Add(GetCustomObjectTableName(int.Parse(oDS.Tables[0].Rows[x]["OBJECT_TYPE"].ToString())).ToString());
                            oParams.Add(oDS.Tables[0].Rows[x]["FIELD_NAME"].ToString());
                            // Statement 86 returns DEFAULT_NAME rows for one table and field. Each
                            // row is queued as a 4003 statement on that table ahead of the 4002
                            // statement for the same field.
                            oQueryStrings.Add(SQLManager.GetSQL(SharedEnumerators.Modules.BIZLOGIC, 86, oParams));
                            oReturnDS = loDBManager.GetData(oQueryStrings);

                            if (oReturnDS != null && oReturnDS.Tables.Count > 0 && oReturnDS.Tables[0].Rows.Count > 0)
                            {
                                for (int y = 0; y < oReturnDS.Tables[0].Rows.Count; y++)
                                {
                                    oParams = new List<string>();
                                    oParams.Add(GetCustomObjectTableName(int.Parse(oDS.Tables[0].Rows[x]["OBJECT_TYPE"].ToString())).ToString());
                                    oParams.Add(oReturnDS.Tables[0].Rows[y]["DEFAULT_NAME"].ToString());
                                    oSQLStrings.Add(SQLManager.GetSQL(SharedEnumerators.Modules.BIZLOGIC, 4003, oParams));
                                }
                            }

                            oQueryStrings = new List<string>();
                            oParams = new List<string>();
                            // The _REV table is queried on its own, because its DEFAULT_NAME rows
                            // come from a separate read and can differ from the live table's.
                            oParams.Add(GetCustomObjectTableName(int.Parse(oDS.Tables[0].Rows[x]["OBJECT_TYPE"].ToString()), true).ToString());
                            oParams.Add(oDS.Tables[0].Rows[x]["FIELD_NAME"].ToString());
                            oQueryStrings.Add(SQLManager.GetSQL(SharedEnumerators.Modules.BIZLOGIC, 86, oParams));
                            oReturnDS = loDBManager.GetData(oQueryStrings);

                            if (oReturnDS != null && oReturnDS.Tables.Count > 0 && oReturnDS.Tables[0].Rows.Count > 0)
                            {
                                for (int y = 0; y < oReturnDS.Tables[0].Rows.Count; y++)
                                {
                                    oParams = new List<string>();
                                    oParams.Add(GetCustomObjectTableName(int.Parse(oDS.Tables[0].Rows[x]["OBJECT_TYPE"].ToString()), true).ToString());
                                    oParams.Add(oReturnDS.Tables[0].Rows[y]["DEFAULT_NAME"].ToString());
                                    oSQLStrings.Add(SQLManager.GetSQL(SharedEnumerators.Modules.BIZLOGIC, 4003, oParams));
                                }
                            }
                            oParams = new List<string>();
                            oParams.Add(oDS.Tables[0].Rows[x]["CHAR_ID"].ToString());
                            oParams.Add(oDS.Tables[0].Rows[x]["OBJECT_TYPE"].ToString());
                            // For each removed field the batch order is: the live table's 4003
                            // statements, then the _REV table's 4003 statements, then 2019 with
                            // CHAR_ID and OBJECT_TYPE, then 4002 on the live table, then 4002 on
                            // the _REV table.
                            oSQLStrings.Add(SQLManager.GetSQL(SharedEnumerators.Modules.BIZLOGIC, 2019, oParams));

                            oParams = new List<string>();
                            oParams.Add(GetCustomObjectTableName(int.Parse(oDS.Tables[0].Rows[x]["OBJECT_TYPE"].ToString())).ToString());
                            oParams.Add(oDS.Tables[0].Rows[x]["FIELD_NAME"].ToString());
                            oSQLStrings.Add(SQLManager.GetSQL(SharedEnumerators.Modules.BIZLOGIC, 4002, oParams));

                            oParams = new List<string>();
                            oParams.Add(GetCustomObjectTableName(int.Parse(oDS.Tables[0].Rows[x]["OBJECT_TYPE"].ToString()), true).ToString());
                            oParams.Add(oDS.Tables[0].Rows[x]["FIELD_NAME"].ToString());
                            oSQLStrings.Add(SQLManager.GetSQL(SharedEnumerators.Modules.BIZLOGIC, 4002, oParams));
                        }
                    }
                }
                // If the batch fails the method returns ProcessFailed and the views are not
                // rebuilt; with nothing queued it goes straight to the rebuild.
                if (oSQLStrings.Count > 0)
                {
                    if (loDBManager.ExecuteSQL(oSQLStrings) == SharedEnumerators.ReturnCode.ProcessFailed)
                        return eReturnCode;
                }
                // Runs after the column batch, so the views are rebuilt once the columns have
                // changed. Its return code is not read here; any exception it hits is logged to
                // moBaton.Messages by its own catch.
                ModifyCustomObjectView();
                eReturnCode = SharedEnumerators.ReturnCode.Successful;
            }
            catch (Exception ex)
            {
                // The exception text is logged through message CUSTOMPROPERTIES 1, and eReturnCode
                // is still ProcessFailed at this point.
                ostrLogMessage = new List<string>();
                ostrLogMessage.Add(ex.Message.ToString());
                moBaton.Messages.Add(MsgManager.GetMessage(SharedEnumerators.Modules.CUSTOMPROPERTIES, 1, ostrLogMessage), "", -1, -1, "", 1, null, SharedEnumerators.MessageType.Error, null, SharedEnumerators.ReturnCode.ProcessFailed);
            }
            finally
            {
                loDiagnostic.WrenchDiagnosis(SharedEnumerators.DiagnosisTrigger.End);
                loDiagnostic = null;
                loDBManager = null;
                oDS = null;
                ostrLogMessage = null;
                oSQLStrings = null;
                oParams = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Inherit class from the parent during branching and new revision
        /// </summary>
        /// <param name="iGeno_Key"></param>
        /// <returns></returns>
        public SharedEnumerators.ReturnCode InheritCustomPropertyClassFromParent(int iGeno_Key)
        {
            // NoDataReturned is what comes back when statement 85 gives no data set. It also stays
            // the result if an exception is thrown before ExecuteSQL sets the return code.
            SharedEnumerators.ReturnCode eReturnCode = SharedEnumerators.ReturnCode.NoDataReturned;
            UTLDiagnostics loDiagnostic = new UTLDiagnostics(ref moBaton);
            BDBManager loDBManager = new BDBManager(ref moBaton);
            CMaster loMaster = new CMaster(ref moBaton);
            DataSet oResultDS = null;
            DataSet oDS = null;

            List<string> ostrLogMessage = null;
            List<string> oParams;
            List<string> oSQLStrings = new List<string>();
            string sSQL = string.Empty;
            int iNextID = -1;
            try
            {
                oParams = new List<string>();
                oParams.Add(iGeno_Key.ToString());
                // Statement 85 takes the key and returns the link rows to copy, each with
                // OBJ_TYPE, CLASS_ID, IS_MODIFIED and OBJ_TYPE_ID.
                oResultDS = loDBManager.GetData(SQLManager.GetSQL(SharedEnumerators.Modules.BIZLOGIC, 85, oParams));

                if (oResultDS == null || oResultDS.Tables.Count == 0)
                {
                    moBaton.Messages.Add(MsgManager.GetMessage(SharedEnumerators.Modules.BIZLOGIC, 45), "", -1, -1, "", 1, null, SharedEnumerators.MessageType.Error, null, SharedEnumerators.ReturnCode.ProcessFailed);
                    return eReturnCode;
                }
                // With zero rows nothing is inserted, and the check at the end turns
                // NoDataReturned into Successful.
                if (oResultDS.Tables.Count > 0 && oResultDS.Tables[0].Rows.Count > 0)
                {
                    // One id is fetched, and each later row takes the previous id plus 1. Example:
                    // three rows with a next id of 500 insert links 500, 501 and 502.
                    iNextID = loMaster.GetNextId(SharedEnumerators.Masters.Identifiers.ObjectCustomPropertyID, 1);
                    for (int i = 0; i < oResultDS.Tables[0].Rows.Count; i++)
                    {
                        oDS = new DataSet();
                        SQLManager.MakeParm(ref oDS, "O_C_LINK_ID", SharedEnumerators.DBManager.DataTypes.Numeric, iNextID.ToString(), SharedEnumerators.DBManager.DBOperators.None);
                        // Every copied link gets the key passed in as OBJ_TYPE_ID, not the
                        // OBJ_TYPE_ID of the row it was read from.
                        SQLManager.MakeParm(ref oDS, "OBJ_TYPE_ID", SharedEnumerators.DBManager.DataTypes.Numeric, iGeno_Key.ToString(), SharedEnumerators.DBManager.DBOperators.None);

                        SQLManager.MakeParm(ref oDS, "OBJ_TYPE", SharedEnumerators.DBManager.DataTypes.Numeric, oResultDS.Tables[0].Rows[i]["OBJ_TYPE"].ToString(), SharedEnumerators.DBManager.DBOperators.None);
                        SQLManager.MakeParm(ref oDS, "CLASS_ID", SharedEnumerators.DBManager.DataTypes.Numeric, oResultDS.Tables[0].Rows[i]["CLASS_ID"].ToString(), SharedEnumerators.DBManager.DBOperators.None);
                        // A positive IS_MODIFIED is copied as is. When it is null or not above 0,
                        // the row's OBJ_TYPE_ID is written instead. Example: IS_MODIFIED 0 and
                        // OBJ_TYPE_ID 42 store 42. Convert.ToInt32 throws on non-numeric text,
                        // which ends in the catch.
                        if (oResultDS.Tables[0].Rows[i]["IS_MODIFIED"] != DBNull.Value && Convert.ToInt32(oResultDS.Tables[0].Rows[i]["IS_MODIFIED"].ToString()) > 0)
                            SQLManager.MakeParm(ref oDS, "IS_MODIFIED", SharedEnumerators.DBManager.DataTypes.Numeric, oResultDS.Tables[0].Rows[i]["IS_MODIFIED"].ToString(), SharedEnumerators.DBManager.DBOperators.None);
                        else
                            SQLManager.MakeParm(ref oDS, "IS_MODIFIED", SharedEnumerators.DBManager.DataTypes.Numeric, oResultDS.Tables[0].Rows[i]["OBJ_TYPE_ID"].ToString(), SharedEnumerators.DBManager.DBOperators.None);

                        // Each row becomes one insert from the named statement
                        // CUSTOM_OBJ_TYPE_CLASS_LINK; all of them run in the single ExecuteSQL
                        // call below.
                        sSQL = SQLManager.GetSQL("CUSTOM_OBJ_TYPE_CLASS_LINK", oDS);
                        oSQLStrings.Add(sSQL);
                        iNextID = iNextID + 1;
                    }
                    eReturnCode = loDBManager.ExecuteSQL(oSQLStrings);
                }
                // Any code other than ProcessFailed, including NoDataReturned, is reported as
                // Successful.
                if (eReturnCode != SharedEnumerators.ReturnCode.ProcessFailed)
                    eReturnCode = SharedEnumerators.ReturnCode.Successful;
                else
                    return eReturnCode;
            }
            catch (Exception ex)
            {
                // The catch logs the exception text through message BIZLOGIC 1 but leaves
                // eReturnCode as it was, so the caller gets NoDataReturned or whatever ExecuteSQL
                // returned.
                ostrLogMessage = new List<string>();
                ostrLogMessage.Add(ex.Message.ToString());
                moBaton.Messages.Add(MsgManager.GetMessage(SharedEnumerators.Modules.BIZLOGIC, 1, ostrLogMessage), "", -1, -1, "", 1, null, SharedEnumerators.MessageType.Error, null, SharedEnumerators.ReturnCode.ProcessFailed);
            }
            finally
            {
                loDiagnostic.WrenchDiagnosis(SharedEnumerators.DiagnosisTrigger.End);
                ostrLogMessage = null;
                loDBManager = null;
                loDiagnostic = null;
                oParams = null;
            }


            return eReturnCode;
        }
    }
}
