/*
 * Checks a request to link custom classes to one business object before it is saved, and returns
 * SUCCESS only when every check passes. The checks run in a fixed order: input and security gates,
 * then an existence check for the object by its type, then per-class checks, then two duplicate
 * queries over the ADD links, then workflow-link checks. The early gates return at once. Later
 * checks only clear the IsSavable flag and keep going, so one call can post several errors to the
 * shared moBaton message list. Each lookup goes through CDBManager row counts or CSQLManager named
 * queries, each built from a fresh parameter DataSet. Any exception becomes a generic
 * business-logic error, and the result stays FAIL.
 */
using System.Linq;
using PelvaNix;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.CustomProperties;

namespace PelvaNix {
    public partial class CCustomProperties {
        /// <summary>
        /// The caller gets one code for the whole master and no result per link. The details are in
        /// the messages appended to moBaton.Messages. The helpers below all take moBaton by
        /// reference, so diagnostics, database access and the security check share the same session
        /// context.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageCustomCharClassObjectLink(CustomCharClassObjectLinkMaster oCustomCharClassObjectLinkMaster) {
            // Starts as FAIL so that every early return and the catch path report failure without
            // setting it. Only the IsSavable test at the end turns it into SUCCESS.
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.FAIL;
            CDiagnostics oDiagnosis = new CDiagnostics(ref this.moBaton);
            CDBManager oDBManager = new CDBManager(ref this.moBaton);
            CTools oTools = new CTools(ref this.moBaton);
            CSecurity oSecurity = new CSecurity(ref this.moBaton);
            DataSet dsInput = new DataSet();
            DataSet dsCheck = new DataSet();
            DataSet dsRecordset = new DataSet();
            List<string> lstErrorMessage = null;
            List<string> lstCheckField = null;
            List<CMessage> lstMessages = new List<CMessage>();
            List<CustomCharClassWorkflowLink> lstWFLinks = null;
            // Cleared by any failing check after the gates. It decides only the return code at the
            // end, so later checks still run and add their own messages after one has failed.
            bool IsSavable = true;
            string sClassName = string.Empty;
            string sClassNames = string.Empty;

            try {
                // START here pairs with the END call in finally, which runs on every exit,
                // including the early returns.
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);
                // Generic input validation. Its messages go into a local list and are copied to
                // the batch only when the check fails, and then the method stops.
                if (!oTools.ValidateInputData(oCustomCharClassObjectLinkMaster, ref lstMessages)) {
                    if (lstMessages != null && lstMessages.Count > 0) moBaton.Messages.AddRange(lstMessages);
                    return oReturnCode;
                }
                // Requires ADD rights on custom property management for the logged-in user for the
                // whole batch, whatever each link's operation is. An unauthorized call returns
                // FAIL and adds no message of its own here.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.CUSTOM_PROPERTIES, (int)CEnumerator.Masters.Security.MANAGE_CUSTOM_PROP, CEnumerator.Masters.Security.ADD, moBaton.msLoginName) != CEnumerator.SecurityAccess.AUTHORIZED) {
                    return oReturnCode;
                }
                //Validation on Custom_Property_Master
                if (oCustomCharClassObjectLinkMaster == null || oCustomCharClassObjectLinkMaster.customCharClassLinks == null || oCustomCharClassObjectLinkMaster.customCharClassLinks.Count < 1) {
                    IsSavable = false;
                    // A null master, a null link list or an empty one is rejected before any
                    // database work. The same BIZLOGIC message 2 covers this case, a missing
                    // object id or type, and an unknown object type.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE, null);
                    return oReturnCode;
                }
                // OBJECT_ID and OBJECT_TYPE are nullable. Past this return, the code reads .Value
                // on both without further null tests.
                if (oCustomCharClassObjectLinkMaster.OBJECT_ID == null || oCustomCharClassObjectLinkMaster.OBJECT_TYPE == null) {
                    IsSavable = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE, null);
                    return oReturnCode;
                }
                // Each supported object type has its own existence lookup. A missing object posts
                // a message for that type but does not return, so the class checks below still
                // run. An unlisted type returns at once.
                switch (oCustomCharClassObjectLinkMaster.OBJECT_TYPE) {
                    // These twelve types share the GENEALOGY table, so the filter uses both
                    // GENO_KEY and OBJECT. For example, OBJECT_ID 42 with the PROJECT type needs a
                    // GENEALOGY row whose GENO_KEY is "42" and whose OBJECT is that module's
                    // number as text.
                    case (int)CEnumerator.Modules.ARTWORK:
                    case (int)CEnumerator.Modules.BOM:
                    case (int)CEnumerator.Modules.CLIENT:
                    case (int)CEnumerator.Modules.COMPANY:
                    case (int)CEnumerator.Modules.CONTACT:
                    case (int)CEnumerator.Modules.EMPLOYEE:
                    case (int)CEnumerator.Modules.PROJECT:
                    case (int)CEnumerator.Modules.RECORDS_MANAGEMENT:
                    case (int)CEnumerator.Modules.SPARE_PART:
                    case (int)CEnumerator.Modules.SPARE_PART_ASSEMBLY:
                    case (int)CEnumerator.Modules.SUPPLIER:
                    case (int)CEnumerator.Modules.SUPPLIER_CONTACT:
                        dsInput = new DataSet();
                        // All values are passed as strings with an equals operator. The two
                        // MakeParm calls build one filter on the same DataSet, which is why each
                        // case starts from a new one.
                        CSQLManager.MakeParm(ref dsInput, "GENO_KEY", CEnumerator.DBManager.DataTypes.STRING, oCustomCharClassObjectLinkMaster.OBJECT_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals_Operator);
                        CSQLManager.MakeParm(ref dsInput, "OBJECT", CEnumerator.DBManager.DataTypes.STRING, oCustomCharClassObjectLinkMaster.OBJECT_TYPE.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals_Operator);
                        // GetRowCount counts the table's rows that match the filter in dsInput. A
                        // count of zero or less means the object does not exist, and message 57 is
                        // posted.
                        if (oDBManager.GetRowCount("GENEALOGY", "GENO_KEY", dsInput) <= 0) {
                            IsSavable = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOM_PROPERTIES, 57), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE, null);
                        }
                        break;
                    // For this type the object id is an ORDER_TYPE_ID that must exist in
                    // ORDER_TYPE_MSTR.
                    case (int)CEnumerator.Modules.BOM_MO:
                        dsInput = new DataSet();
                        CSQLManager.MakeParm(ref dsInput, "ORDER_TYPE_ID", CEnumerator.DBManager.DataTypes.STRING, oCustomCharClassObjectLinkMaster.OBJECT_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals_Operator);
                        if (oDBManager.GetRowCount("ORDER_TYPE_MSTR", "ORDER_TYPE_ID", dsInput) <= 0) {
                            IsSavable = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOM_PROPERTIES, 44), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE, null);
                        }
                        break;
                    // For this type the object id is a GROUP_ID that must exist in
                    // PART_GROUP_MSTR.
                    case (int)CEnumerator.Modules.BOM_MO_COMPONENT:
                        dsInput = new DataSet();
                        CSQLManager.MakeParm(ref dsInput, "GROUP_ID", CEnumerator.DBManager.DataTypes.STRING, oCustomCharClassObjectLinkMaster.OBJECT_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals_Operator);
                        if (oDBManager.GetRowCount("PART_GROUP_MSTR", "GROUP_ID", dsInput) <= 0) {
                            IsSavable = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOM_PROPERTIES, 58), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE, null);
                        }
                        break;
                    case (int)CEnumerator.Modules.BOM_MO_USAGE:
                        dsInput = new DataSet();
                        CSQLManager.MakeParm(ref dsInput, "BOM_USAGE_ID", CEnumerator.DBManager.DataTypes.STRING, oCustomCharClassObjectLinkMaster.OBJECT_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals_Operator);
                        if (oDBManager.GetRowCount("BOM_USAGE_MASTER", "BOM_USAGE_ID", dsInput) <= 0) {
                            IsSavable = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOM_PROPERTIES, 59), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE, null);
                        }
                        break;
                    // Incoming and outgoing transmittal types share TRANSMITTAL_TYPE_MSTR and
                    // differ only by CATEGORY: 0 here and 1 in the outgoing case. An id that
                    // exists only with category 1 therefore fails here with message 60.
                    case (int)CEnumerator.Modules.CONTROLLED_DISTRIBUTION_INCOMING:
                        dsInput = new DataSet();
                        CSQLManager.MakeParm(ref dsInput, "TRANS_TYPE_ID", CEnumerator.DBManager.DataTypes.STRING, oCustomCharClassObjectLinkMaster.OBJECT_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals_Operator);
                        CSQLManager.MakeParm(ref dsInput, "CATEGORY", CEnumerator.DBManager.DataTypes.STRING, 0.ToString(), CEnumerator.DBManager.DBOperators.Equals_Operator);
                        if (oDBManager.GetRowCount("TRANSMITTAL_TYPE_MSTR", "TRANS_TYPE_ID", dsInput) <= 0) {
                            IsSavable = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOM_PROPERTIES, 60), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE, null);
                        }
                        break;
                    // For this type the object id is an ID that must exist in DOC_ORG_MSTR.
                    case (int)CEnumerator.Modules.DOC_ORGANIZATION:
                        dsInput = new DataSet();
                        CSQLManager.MakeParm(ref dsInput, "ID", CEnumerator.DBManager.DataTypes.STRING, oCustomCharClassObjectLinkMaster.OBJECT_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals_Operator);
                        if (oDBManager.GetRowCount("DOC_ORG_MSTR", "ID", dsInput) <= 0) {
                            IsSavable = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOM_PROPERTIES, 61), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE, null);
                        }
                        break;
                    case (int)CEnumerator.Modules.CONTROLLED_DISTRIBUTION_OUTGOING:
                        dsInput = new DataSet();
                        CSQLManager.MakeParm(ref dsInput, "TRANS_TYPE_ID", CEnumerator.DBManager.DataTypes.STRING, oCustomCharClassObjectLinkMaster.OBJECT_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals_Operator);
                        CSQLManager.MakeParm(ref dsInput, "CATEGORY", CEnumerator.DBManager.DataTypes.STRING, 1.ToString(), CEnumerator.DBManager.DBOperators.Equals_Operator);
                        if (oDBManager.GetRowCount("TRANSMITTAL_TYPE_MSTR", "TRANS_TYPE_ID", dsInput) <= 0) {
                            IsSavable = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOM_PROPERTIES, 62), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE, null);
                        }
                        break;
                    // For this type the object id is a SPECIALISATION_ID that must exist in
                    // SPECIALISATION_MASTER, with message 73 on failure.
                    case (int)CEnumerator.Modules.SPECIALISATION_CATALOG:
                        dsInput = new DataSet();
                        CSQLManager.MakeParm(ref dsInput, "SPECIALISATION_ID", CEnumerator.DBManager.DataTypes.STRING, oCustomCharClassObjectLinkMaster.OBJECT_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals_Operator);
                        if (oDBManager.GetRowCount("SPECIALISATION_MASTER", "SPECIALISATION_ID", dsInput) <= 0) {
                            IsSavable = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOM_PROPERTIES, 73), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE, null);
                        }
                        break;
                    // An OBJECT_TYPE with no case ends validation here, and none of the checks
                    // after the switch run.
                    default:
                        IsSavable = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE, null);
                        return oReturnCode;
                }
                // A type whose objects have no custom field tables (GetCustomObjectTableName names no pair) takes no class: it is refused
                // as the switch refuses an unknown type.
                if (GetCustomObjectTableName(oCustomCharClassObjectLinkMaster.OBJECT_TYPE.Value).Length == 0) {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE, null);
                    return oReturnCode;
                }
                // Runs for every link whatever its OPERATION_ID, so links being removed must also
                // name a class that exists in CUSTOM_CLASS_MSTR.
                for (int i = 0; i < oCustomCharClassObjectLinkMaster.customCharClassLinks.Count; i++) {
                    //Check for CLASS_ID validity
                    dsInput = new DataSet();
                    CSQLManager.MakeParm(ref dsInput, "CLASS_ID", CEnumerator.DBManager.DataTypes.STRING, oCustomCharClassObjectLinkMaster.customCharClassLinks[i].CLASS_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals_Operator);
                    // An unknown class posts message 3 with the class id as its parameter, and the
                    // loop goes on to the next check for the same link.
                    if (oDBManager.GetRowCount("CUSTOM_CLASS_MSTR", "CLASS_ID", dsInput) <= 0) {
                        IsSavable = false;
                        lstErrorMessage = new List<string>();
                        lstErrorMessage.Add("Class (" + oCustomCharClassObjectLinkMaster.customCharClassLinks[i].CLASS_ID);
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOM_PROPERTIES, 3, lstErrorMessage), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE, null);
                    }
                    // Only ADD links are checked against CUSTOM_OBJ_TYPE_CLASS_LINK for an
                    // existing link of this class to the same object type and id. For example,
                    // adding class 7 to object 42 is refused if a row already holds class 7, that
                    // type and 42.
                    if (oCustomCharClassObjectLinkMaster.customCharClassLinks[i].OPERATION_ID == (int)CEnumerator.Masters.Operation.ADD) {
                        dsInput = new DataSet();
                        CSQLManager.MakeParm(ref dsInput, "CLASS_ID", CEnumerator.DBManager.DataTypes.STRING, oCustomCharClassObjectLinkMaster.customCharClassLinks[i].CLASS_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals_Operator);
                        CSQLManager.MakeParm(ref dsInput, "OBJ_TYPE", CEnumerator.DBManager.DataTypes.STRING, oCustomCharClassObjectLinkMaster.OBJECT_TYPE.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals_Operator);
                        CSQLManager.MakeParm(ref dsInput, "OBJ_TYPE_ID", CEnumerator.DBManager.DataTypes.STRING, oCustomCharClassObjectLinkMaster.OBJECT_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals_Operator);
                        if (oDBManager.GetRowCount("CUSTOM_OBJ_TYPE_CLASS_LINK", "CLASS_ID", dsInput) > 0) {
                            IsSavable = false;
                            lstErrorMessage = new List<string>();
                            dsInput = new DataSet();
                            CSQLManager.MakeParm(ref dsInput, "CLASS_ID", CEnumerator.DBManager.DataTypes.STRING, oCustomCharClassObjectLinkMaster.customCharClassLinks[i].CLASS_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals_Operator);
                            // The class name is read only to fill message 30, and sClassName is
                            // reused across iterations of the loop.
                            oDBManager.GetFieldValue("CUSTOM_CLASS_MSTR", "CLASS_NAME", ref sClassName, dsInput);
                            lstErrorMessage.Add(sClassName);
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOM_PROPERTIES, 30, lstErrorMessage), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE, null);
                        }
                    }
                }
                // OBJECT_TYPE and OBJECT_ID are known to be non-null here because of the earlier
                // return.
                if (oCustomCharClassObjectLinkMaster.OBJECT_TYPE != null && oCustomCharClassObjectLinkMaster.OBJECT_ID != null) {
                    // The two set-level duplicate queries run only when at least one link is an
                    // ADD.
                    if ((from a in oCustomCharClassObjectLinkMaster.customCharClassLinks
                         where a.OPERATION_ID == (int)CEnumerator.Masters.Operation.ADD
                         select a).Count() > 0) {
                        // Builds a comma-joined list of the distinct class ids being added. For
                        // example, ADD links for classes 7, 9 and 7 give "7,9". This list, with
                        // the object id and type, fills both named queries below.
                        sClassNames = string.Join(",", (from a in oCustomCharClassObjectLinkMaster.customCharClassLinks
                                                        where a.OPERATION_ID == (int)CEnumerator.Masters.Operation.ADD
                                                        select a.CLASS_ID.ToString()).Distinct().Select(a => a).ToList().ToList());
                        lstCheckField = new List<string>();
                        lstCheckField.Add(sClassNames);
                        // ToString on a nullable int with a value gives the plain number text, for
                        // example "42".
                        lstCheckField.Add(oCustomCharClassObjectLinkMaster.OBJECT_ID.ToString());
                        lstCheckField.Add(oCustomCharClassObjectLinkMaster.OBJECT_TYPE.ToString());
                        // The SQL text comes from CSQLManager, built from the three values in the
                        // order classes, object id, object type. Any row returned counts as a
                        // duplicate and posts message 31.
                        dsCheck = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CUSTOM_PROPERTIES, (int)CSQLManager.ExecuteType.CHECK_FOR_DUP_OBJECT_TYPE_LINK, lstCheckField));
                        if (dsCheck != null && dsCheck.Tables.Count > 0 && dsCheck.Tables[0].Rows.Count > 0) {
                            IsSavable = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOM_PROPERTIES, 31), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE, null);
                        }
                        lstCheckField = new List<string>();
                        lstCheckField.Add(sClassNames);
                        lstCheckField.Add(oCustomCharClassObjectLinkMaster.OBJECT_ID.ToString());
                        lstCheckField.Add(oCustomCharClassObjectLinkMaster.OBJECT_TYPE.ToString());
                        // A second duplicate query with the same inputs and the same message 31.
                        // Both queries can match, so one request can post message 31 twice.
                        dsCheck = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CUSTOM_PROPERTIES, (int)CSQLManager.ExecuteType.CHECK_FOR_DUP_ADD_OBJECT_TYPE_LINK, lstCheckField));
                        if (dsCheck != null && dsCheck.Tables.Count > 0 && dsCheck.Tables[0].Rows.Count > 0) {
                            IsSavable = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOM_PROPERTIES, 31), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE, null);
                        }
                    }
                }
                //Workflow Link validation
                if (oCustomCharClassObjectLinkMaster.customCharClassLinks != null) {
                    // Workflow links are checked under their class. The class's own existence was
                    // already checked above, and here it is paired with each characteristic.
                    for (int i = 0; i < oCustomCharClassObjectLinkMaster.customCharClassLinks.Count; i++) {
                        if (oCustomCharClassObjectLinkMaster.customCharClassLinks[i].workflowClassLink != null && oCustomCharClassObjectLinkMaster.customCharClassLinks[i].workflowClassLink.Count > 0) {
                            // The copy keeps the same order, so index j refers to the same item in
                            // lstWFLinks and in workflowClassLink, as used in the CHAR_ID
                            // parameter below.
                            lstWFLinks = oCustomCharClassObjectLinkMaster.customCharClassLinks[i].workflowClassLink.ToList();
                            if (lstWFLinks != null && lstWFLinks.Count > 0) {
                                for (int j = 0; j < lstWFLinks.Count; j++) {
                                    // A null or zero CHAR_ID posts message 63 without a lookup.
                                    // Otherwise, the class and characteristic pair must exist in
                                    // CUSTOM_CLASS_CHAR_MSTR, and the same message is posted if it
                                    // does not.
                                    if (lstWFLinks[j].CHAR_ID == null || lstWFLinks[j].CHAR_ID == 0) {
                                        IsSavable = false;
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOM_PROPERTIES, 63), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE, null);
                                    } else {
                                        //Check for CLASS_ID and CHAR_ID Validity
                                        dsInput = new DataSet();
                                        CSQLManager.MakeParm(ref dsInput, "CLASS_ID", CEnumerator.DBManager.DataTypes.STRING, oCustomCharClassObjectLinkMaster.customCharClassLinks[i].CLASS_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals_Operator);
                                        CSQLManager.MakeParm(ref dsInput, "CHAR_ID", CEnumerator.DBManager.DataTypes.STRING, oCustomCharClassObjectLinkMaster.customCharClassLinks[i].workflowClassLink[j].CHAR_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals_Operator);
                                        if (oDBManager.GetRowCount("CUSTOM_CLASS_CHAR_MSTR", "CLASS_ID", dsInput) < 1) {
                                            IsSavable = false;
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOM_PROPERTIES, 63), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE, null);
                                        }
                                    }
                                    // A null or zero STAGE_ID posts message 74. In that case the
                                    // workflow and team fields of this link are not checked at
                                    // all.
                                    if (lstWFLinks[j].STAGE_ID == null || lstWFLinks[j].STAGE_ID == 0) {
                                        IsSavable = false;
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOM_PROPERTIES, 74), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE, null);
                                    } else {
                                        // A link needs a workflow or a team. Both null, or both
                                        // zero, posts message 64.
                                        if (
                                            (lstWFLinks[j].WF_ID == null &&  lstWFLinks[j].WF_TEAM_ID == null) || (lstWFLinks[j].WF_ID == 0 && lstWFLinks[j].WF_TEAM_ID == 0)) {
                                            IsSavable = false;
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOM_PROPERTIES, 64), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE, null);
                                        } else if (lstWFLinks[j].WF_ID > 0 && lstWFLinks[j].WF_TEAM_ID > 0) {
                                            lstCheckField = new List<string>();
                                            lstCheckField.Add(lstWFLinks[j].WF_TEAM_ID.ToString());
                                            lstCheckField.Add(lstWFLinks[j].STAGE_ID.ToString());
                                            dsCheck = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CUSTOM_PROPERTIES, (int)CSQLManager.ExecuteType.CHK_WF_TEAM_STAGE_VALID, lstCheckField));
                                            // The empty first branch means a returned row is
                                            // valid. A null result, no table or no row posts
                                            // message 65.
                                            if (dsCheck != null && dsCheck.Tables.Count > 0 && dsCheck.Tables[0].Rows.Count > 0) { } else {
                                                IsSavable = false;
                                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOM_PROPERTIES, 65), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE, null);
                                            }
                                        } else {
                                            // Here the two ids are not both positive. A non-null
                                            // WF_ID is looked up in WF_MST, with message 64 on
                                            // failure. Otherwise a non-null WF_TEAM_ID is looked
                                            // up in WF_TEAM_MST, with message 66. For example,
                                            // WF_ID 5 with WF_TEAM_ID null checks workflow 5 only.
                                            if (lstWFLinks[j].WF_ID != null) {
                                                dsInput = new DataSet();
                                                CSQLManager.MakeParm(ref dsInput, "WF_ID", CEnumerator.DBManager.DataTypes.STRING, lstWFLinks[j].WF_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals_Operator);
                                                if (oDBManager.GetRowCount("WF_MST", "WF_ID", dsInput) < 1) {
                                                    IsSavable = false;
                                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOM_PROPERTIES, 64), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE, null);
                                                }
                                            } else if (lstWFLinks[j].WF_TEAM_ID != null) {
                                                dsInput = new DataSet();
                                                CSQLManager.MakeParm(ref dsInput, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.STRING, lstWFLinks[j].WF_TEAM_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals_Operator);
                                                if (oDBManager.GetRowCount("WF_TEAM_MST", "WF_TEAM_ID", dsInput) < 1) {
                                                    IsSavable = false;
                                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOM_PROPERTIES, 66), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE, null);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Reached only after every gate has passed. SUCCESS is returned only if no later
                // check cleared the flag.
                if (IsSavable) {
                    oReturnCode = CEnumerator.ReturnCode.SUCCESS;
                }
            } catch (Exception Exc) {
                // The exception text becomes the parameter of BIZLOGIC message 1, added through
                // the shorter Add overload. oReturnCode stays FAIL.
                lstErrorMessage = new List<string>();
                lstErrorMessage.Add(Exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, lstErrorMessage), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);

            } finally {
                // Logs END for the START logged at entry, then drops the references to the helpers
                // and working sets.
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiagnosis = null;
                oDBManager = null;
                oTools = null;
                lstErrorMessage = null;
                oTools = null;
                dsCheck = null;
                dsInput = null;
                lstCheckField = null;
                lstMessages = null;
                lstWFLinks = null;
            }
            // Reached after the try block completes or after the catch block has posted its error.
            return oReturnCode;
        }
    }
}
