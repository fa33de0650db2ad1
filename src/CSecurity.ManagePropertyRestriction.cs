#region UDT Used
//CEnumerator.ObjectResolver
//CEnumerator.Workflow
//CEnumerator.DBOperators
//CEnumerator.Security
//CEnumerator.DataAccessLayer
//CEnumerator.DBManager
//CEnumerator.ReturnCode
//CEnumerator.DiagnosisTrigger
//CEnumerator.ProcessType
//CEnumerator.ErrorLevel
//CEnumerator.Status
//CEnumerator.DBDelimiters
//CEnumerator.DataAccessLayer
//CEnumerator.ReportFormats
//CEnumerator.Objects
//CEnumerator.CallingMethod
//CEnumerator.Modules
//CEnumerator.MsgField
//CEnumerator.MessageType
//CEnumerator.DBDelimiters
//CEnumerator.Objects
//CEnumerator.MessageType
#endregion

#region NameSpaces

using System;
using System.Collections.Generic;
using System.Data;


using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
#endregion
namespace PelvaNix
{
    public partial class CSecurity
    {
        /// <summary>
        /// Builds the list of properties the current login may not see on one object and hands it
        /// back through oDsRestricationInfo. Both input DataSets must have a first table with at
        /// least one row; otherwise the method returns at once and leaves oDsRestricationInfo
        /// exactly as the caller passed it. Rows can only be added for Shipment and ShipmentHdr
        /// objects, so for any other object type the result is the empty RESTRICTED_PROPERTY_LIST
        /// table. When project security applies, rows are also removed from oDsPropertyInfo's first
        /// table, so the caller's DataSet is changed.
        /// </summary>
        public void ManagePropertyRestriction(CEnumerator.Objects eObjectType, int iObjectID, DataSet oDsPropertyInfo, DataSet oDsObjectInfo, ref DataSet oDsRestricationInfo)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            List<string> ls = null;
            DataSet ods = null;
            DataTable odt = null;
            DataRow[] odrs = null;
            CDBManager oDBM = null;
            List<string> olsSql = null;
            List<string> lsSqlList = new List<string>();
            string lsField = string.Empty;
            int liProcessId = 0;
            int liPropertyType = 0;
            int lnGenoKey = 0;
            int lnOrderId = 0;
            int liPropGenoKey = 0;
            int liPropOrderId = 0;
            int lnSQLGROUPCODE = 0;
            // -1 is kept when the object row's ORDER_ID or GENO_KEY cannot be parsed; the database
            // values in lnOrderId and lnGenoKey fill in only when the object value is DBNull.
            int liorderId = -1;
            int liGenoKey = -1;
            int lnProjectProcessId = 0;

            bool lbOrderIdFail = false;
            bool lbGenoKeyFail = false;
            bool lbNoIndentifierFail = false;
            bool lbAllFail = false;
            bool lbIsUser = false;
            // Overwritten by byte.TryParse for every restriction row before it is read, so this
            // starting value never takes part in a decision.
            byte lbExcludeActiveWFUser = 2;

            CWorkflow oWF = null;

            DataSet loDsUsers = null;
            bool lbShowProperty = false;
            // Starts true so that, when there are no properties and IsActiveUser is never called,
            // the user counts as active.
            bool lbIsActiveUser = true;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);

                oDBM = new CDBManager(ref moBaton);

                // Nothing to restrict without property rules or without an object row to compare
                // against, so both checks return before any query runs.
                if (oDsPropertyInfo == null || oDsPropertyInfo.Tables.Count == 0 || oDsPropertyInfo.Tables[0].Rows.Count == 0)
                {
                    return;
                }

                if (oDsObjectInfo == null || oDsObjectInfo.Tables.Count == 0 || oDsObjectInfo.Tables[0].Rows.Count == 0)
                {
                    return;
                }

                // A new DataSet replaces whatever the caller passed, so results from an earlier
                // call never mix with this one.
                oDsRestricationInfo = new DataSet();


                CTools oTools = new CTools(ref moBaton);

                odt = new DataTable();

                odt.TableName = "RESTRICTED_PROPERTY_LIST";
                oTools.AddInputDataColumn(ref odt, "PROPERTY_ID", CEnumerator.DBManager.DataTypes.msLONG, true, false);
                oTools.AddInputDataColumn(ref odt, "PROPERTY_NAME", CEnumerator.DBManager.DataTypes.msSTRING, true, false);
                oTools.AddInputDataColumn(ref odt, "PROPERTY_DISP_NAME", CEnumerator.DBManager.DataTypes.msSTRING, true, false);
                oTools.AddInputDataColumn(ref odt, "FAILURE", CEnumerator.DBManager.DataTypes.msSTRING, true, false);
                oDsRestricationInfo.Tables.Add(odt);
                // Rows are added later, one per restricted property, in the columns declared here.
                oDsRestricationInfo.AcceptChanges();

                // Only shipment objects have the order and genealogy lookups and the
                // project-security filter below; other types skip straight to the property loop.
                if (eObjectType == CEnumerator.Objects.Shipment || eObjectType == CEnumerator.Objects.ShipmentHdr)
                {
                    lsSqlList = new List<string>();
                    olsSql = new List<string>();

                    // olsSql is shared by the first two GetSQL calls: the object-level query gets
                    // only the object ID, and the login name is appended afterwards so the user
                    // query gets [object ID, login name].
                    olsSql.Add(iObjectID.ToString());

                    ods = new DataSet();

                    if (eObjectType == CEnumerator.Objects.Shipment)
                    {

                        // The result tables of GetData are read by position below: table 0 holds
                        // GENO_KEY and ORDER_ID, table 1 the user's groups, table 2
                        // ENABLE_PROJ_SECURITY. Adding, removing or reordering a query here shifts
                        // those indexes.
                        lsSqlList.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MSCTOR, 1, olsSql), "GENO_KEY,ORDER_ID"));
                        olsSql.Add(moBaton.msLoginName.ToString());
                        lsSqlList.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MSUSER, 248, olsSql), "ORDER_ID,USER_GROUP_ID,LOGIN_NAME"));
                    }
                    else if (eObjectType == CEnumerator.Objects.ShipmentHdr)
                    {
                        lsSqlList.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MSSHIP, 4, olsSql), "GENO_KEY,ORDER_ID"));
                        olsSql.Add(moBaton.msLoginName.ToString());
                        lsSqlList.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MSUSER, 249, olsSql), "ORDER_ID,USER_GROUP_ID,LOGIN_NAME"));
                    }

                    // A fresh list so that the security query receives only the login name and not
                    // the object ID.
                    olsSql = new List<string>();
                    olsSql.Add(moBaton.msLoginName.ToString());
                    lsSqlList.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MSAUTH, 2, olsSql), "ENABLE_PROJ_SECURITY"));
                    ods = oDBM.GetData(lsSqlList);

                    if (ods != null && ods.Tables.Count > 0 && ods.Tables[0].Rows.Count > 0)
                    {
                        // Only the first returned row counts; if nothing is found both stay 0,
                        // which matches a rule row only where that row holds 0.
                        int.TryParse(ods.Tables[0].Rows[0]["GENO_KEY"].ToString(), out lnGenoKey);
                        int.TryParse(ods.Tables[0].Rows[0]["ORDER_ID"].ToString(), out lnOrderId);
                    }

                    // The object's own values win; the looked-up ones are used only when the
                    // object row holds DBNull. This indexer throws if the object table has no
                    // GENO_KEY or ORDER_ID column, which sends the call to the catch block.
                    if (oDsObjectInfo.Tables[0].Rows[0]["GENO_KEY"] != DBNull.Value)
                    {
                        int.TryParse(oDsObjectInfo.Tables[0].Rows[0]["GENO_KEY"].ToString(), out liGenoKey);
                    }
                    else
                    {
                        liGenoKey = lnGenoKey;
                    }

                    if (oDsObjectInfo.Tables[0].Rows[0]["ORDER_ID"] != DBNull.Value)
                    {
                        int.TryParse(oDsObjectInfo.Tables[0].Rows[0]["ORDER_ID"].ToString(), out liorderId);
                    }
                    else
                    {
                        liorderId = lnOrderId;
                    }

                    if(ods != null && ods.Tables.Count > 2 && ods.Tables[2].Rows.Count > 0)
                    {
                        // A value of 1 turns on the group filter below; any other value, or an
                        // empty table 2, leaves lnProjectProcessId at 0 and the filter off.
                        int.TryParse(ods.Tables[2].Rows[0]["ENABLE_PROJ_SECURITY"].ToString(), out lnProjectProcessId);
                    }
                    // A user with no rows in table 1 is not filtered at all, so every property
                    // rule stays in force for them.
                    if (ods != null && ods.Tables.Count > 1 && ods.Tables[1].Rows.Count > 0 && lnProjectProcessId == 1)
                    {
                        lbIsUser = true;
                    }

                    if(lnProjectProcessId == 1 & lbIsUser)
                    {
                        // Rules with SECURITY_TYPE 0 are kept only for groups the user belongs to.
                        // For example, if the user's groups are 3 and 7, a rule row with
                        // GROUP_CODE 5 is removed from oDsPropertyInfo and can no longer restrict
                        // this user, while one with GROUP_CODE 7 stays.
                        odrs = oDsPropertyInfo.Tables[0].Select("SECURITY_TYPE = 0");
                        if (odrs != null && odrs.Length > 0)
                        {
                            // Removing is safe inside this loop because odrs is a separate array
                            // from Select, not the live row collection.
                            for (int i = 0; i < odrs.Length; i++)
                            {
                                if (ods.Tables[1].Select("USER_GROUP_ID = " + odrs[i]["GROUP_CODE"]?.ToString()).Length == 0)
                                    oDsPropertyInfo.Tables[0].Rows.Remove(odrs[i]);
                            }
                        }
                    }
                }

                // The workflow object is built for every object type, but its active-user result
                // only affects shipment rules.
                oWF = new CWorkflow(ref moBaton);


                #region Check property
                // One entry per distinct PROPERTY_ID and PROPERTY_TYPE pair, so a property with
                // several rule rows is judged once and reported at most once.
                DataTable odtPropertiUniDtl = new DataView(oDsPropertyInfo.Tables[0]).ToTable(true, "PROPERTY_ID", "PROPERTY_TYPE");
                loDsUsers = new DataSet();
                if (odtPropertiUniDtl != null && odtPropertiUniDtl.Rows.Count > 0)
                {
                    // Asked once for the whole call; the same answer applies to every property
                    // checked below.
                    if (!oWF.IsActiveUser(iObjectID, eObjectType, moBaton.msLoginName, ref loDsUsers))
                    {
                        lbIsActiveUser = false;
                    }
                }

                for (int rindex = 0; rindex < odtPropertiUniDtl.Rows.Count; rindex++)
                {
                    int.TryParse(odtPropertiUniDtl.Rows[rindex]["PROPERTY_ID"].ToString(), out liProcessId);
                    int.TryParse(odtPropertiUniDtl.Rows[rindex]["PROPERTY_TYPE"].ToString(), out liPropertyType);
                    // Gathers every rule row for this pair. The first row supplies FIELD_NAME and
                    // DISPLAY_FIELD_NAME, so all rows of a pair are taken to share them.
                    odrs = oDsPropertyInfo.Tables[0].Select("PROPERTY_ID = " + liProcessId.ToString() + " AND PROPERTY_TYPE = " + liPropertyType.ToString());
                    if (odrs != null && odrs.Length > 0)
                    {
                        lsField = odrs[0]["FIELD_NAME"].ToString();
                        // A property is only judged when the object actually has a non-null value
                        // in that field; otherwise it is never listed as restricted.
                        if (oDsObjectInfo.Tables[0].Columns.Contains(lsField) && oDsObjectInfo.Tables[0].Rows[0][lsField] != DBNull.Value)
                        {
                            if (eObjectType == CEnumerator.Objects.Shipment || eObjectType == CEnumerator.Objects.ShipmentHdr)
                            {
                                DataSet odtPropertyRow = new DataSet();
                                odtPropertyRow.Merge(odrs);

                                for (int i = 0; i < odrs.Length; i++)
                                {
                                    // If this value is empty or not a byte, it is read as 0, so
                                    // the row applies to every user.
                                    byte.TryParse(odrs[i]["EXCLUDE_ACTIVE_WF_USER"].ToString(), out lbExcludeActiveWFUser);
                                    // A row flagged 1 exempts users who are active in the
                                    // workflow. Once a flagged row is seen for a non-active user,
                                    // lbShowProperty stays true for the remaining rows of this
                                    // property until the reset after the loop.
                                    if (lbExcludeActiveWFUser == 1)
                                    {
                                        if (!lbIsActiveUser)
                                        {
                                            lbShowProperty = true;
                                        }
                                    }
                                    // A row that names both ORDER_ID and GENO_KEY matches only
                                    // when both values agree, taken either both from the object
                                    // row or both from the looked-up pair. Example: the object has
                                    // GENO_KEY 10 and ORDER_ID 5; a rule row 10/5 matches, a row
                                    // 10/6 does not.
                                    if (odrs[i]["ORDER_ID"].ToString().Length > 0 && odrs[i]["GENO_KEY"].ToString().Length > 0)
                                    {
                                        int.TryParse(odrs[i]["GENO_KEY"].ToString(), out liPropGenoKey);
                                        int.TryParse(odrs[i]["ORDER_ID"].ToString(), out liPropOrderId);
                                        int.TryParse(odrs[i]["SECURITY_TYPE"].ToString(), out lnSQLGROUPCODE);
                                        if ((liPropGenoKey == liGenoKey && liPropOrderId == liorderId) || (lnOrderId == liPropOrderId && lnGenoKey == liPropGenoKey))
                                        {
                                            // Same outcome in every branch below: a matching row
                                            // with flag 1 counts only when the user is not active,
                                            // and a matching row with any other flag always
                                            // counts.
                                            if (lbExcludeActiveWFUser == 1 && lbShowProperty)
                                            {
                                                lbAllFail = true;
                                            }
                                            else if (lbExcludeActiveWFUser != 1)
                                            {
                                                lbAllFail = true;
                                            }
                                        }
                                    }
                                    else if (odrs[i]["ORDER_ID"].ToString().Length > 0)
                                    {
                                        int.TryParse(odrs[i]["ORDER_ID"].ToString(), out liPropOrderId);
                                        if (liorderId == liPropOrderId || lnOrderId == liPropOrderId)
                                        {
                                            if (lbExcludeActiveWFUser == 1 && lbShowProperty)
                                            {
                                                lbOrderIdFail = true;
                                            }
                                            else if (lbExcludeActiveWFUser != 1)
                                            {
                                                lbOrderIdFail = true;
                                            }
                                        }
                                    }
                                    else if (odrs[i]["GENO_KEY"].ToString().Length > 0)
                                    {
                                        int.TryParse(odrs[i]["GENO_KEY"].ToString(), out liPropGenoKey);
                                        if (liGenoKey == liPropGenoKey || lnGenoKey == liPropGenoKey)
                                        {
                                            if (lbExcludeActiveWFUser == 1 && lbShowProperty)
                                            {
                                                lbGenoKeyFail = true;
                                            }
                                            else if (lbExcludeActiveWFUser != 1)
                                            {
                                                lbGenoKeyFail = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A row with neither identifier applies to every object of
                                        // this type, subject only to the active-user rule.
                                        if (lbExcludeActiveWFUser == 1 && lbShowProperty)
                                        {
                                            lbNoIndentifierFail = true;
                                        }
                                        else if (lbExcludeActiveWFUser != 1)
                                        {
                                            lbNoIndentifierFail = true;
                                        }
                                    }
                                }
                                // One matching row is enough to restrict the property; several
                                // matching rows still add only one entry.
                                if (lbNoIndentifierFail || lbAllFail || lbOrderIdFail || lbGenoKeyFail)
                                {
                                    DataRow odtPropertyNotVisible = oDsRestricationInfo.Tables[0].NewRow();
                                    odtPropertyNotVisible["PROPERTY_ID"] = liProcessId;
                                    odtPropertyNotVisible["PROPERTY_NAME"] = lsField;
                                    // The display name is also quoted and passed as the argument
                                    // of message 39, which becomes the FAILURE text.
                                    odtPropertyNotVisible["PROPERTY_DISP_NAME"] = odrs[0]["DISPLAY_FIELD_NAME"].ToString();
                                    ls = new List<string>();
                                    ls.Add("'" + odrs[0]["DISPLAY_FIELD_NAME"].ToString() + "'");
                                    odtPropertyNotVisible["FAILURE"] = CMsgManager.GetMessage(CEnumerator.Modules.MSGNRL, 39, ls);
                                    oDsRestricationInfo.Tables[0].Rows.Add(odtPropertyNotVisible);
                                    oDsRestricationInfo.AcceptChanges();
                                }
                                // All flags are cleared before the next property pair so one
                                // property's result cannot carry over into the next.
                                lbNoIndentifierFail = false;
                                lbOrderIdFail = false;
                                lbAllFail = false;
                                lbGenoKeyFail = false;
                                lbShowProperty = false;
                            }
                        }
                    }
                }
                #endregion
                // Reached after every pair has been checked; the result is already in
                // oDsRestricationInfo.
                return;
            }
            catch (Exception excError)
            {

                // The error is recorded in moBaton.Messages and not rethrown, so the caller gets
                // whatever rows were added before the failure.
                ls = new List<string>();
                ls.Add(excError.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MSGNRL, 1, ls), string.Empty, -1,
                        -1, string.Empty, (Int32)CEnumerator.DataAccessLayer.DAL_SQLSERVER, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);

                return;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                oDiag = null;
                ls = null;
                oDBM = null;
                olsSql = null;
                lsSqlList = null;
            }
        }
        /// <summary>
        /// Returns an empty input DataSet with the two tables that the validation methods below
        /// expect: INPUT_MAIN and INPUT_ADD_PROPERTY_OBJECT_DTL. There is no catch block, so a
        /// failure while building it reaches the caller after the finally block has run.
        /// </summary>
        private DataSet GetSchemaCreatePropertySecurityGroupWise()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet loGirth = null;
            DataTable loTable = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);

                CTools oTools = new CTools(ref moBaton);
                loGirth = new DataSet();

                //INPUT_MAIN
                loTable = new DataTable();
                loTable.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref loTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.msLONG, false, false);
                oTools.AddInputDataColumn(ref loTable, "GROUP_CODE", CEnumerator.DBManager.DataTypes.msLONG, false, false);
                oTools.AddInputDataColumn(ref loTable, "PROPERTY_ID", CEnumerator.DBManager.DataTypes.msLONG, false, false);
                oTools.AddInputDataColumn(ref loTable, "PROPERTY_TYPE", CEnumerator.DBManager.DataTypes.msLONG, false, false);
                oTools.AddInputDataColumn(ref loTable, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.msLONG, false, false);
                loGirth.Tables.Add(loTable);

                // INPUT_ADD_PROPERTY_OBJECT_DTL
                loTable = new DataTable();
                loTable.TableName = "INPUT_ADD_PROPERTY_OBJECT_DTL";
                oTools.AddInputDataColumn(ref loTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.msLONG, false, false);
                oTools.AddInputDataColumn(ref loTable, "ORDER_ID", CEnumerator.DBManager.DataTypes.msLONG, true, false);
                oTools.AddInputDataColumn(ref loTable, "GENO_KEY", CEnumerator.DBManager.DataTypes.msLONG, true, false);
                oTools.AddInputDataColumn(ref loTable, "EXCLUDE_ACTIVE_WF_USER", CEnumerator.DBManager.DataTypes.msLONG, true, false);
                // The primary key is set only after both tables are in the DataSet, and it covers
                // just PROCESS_ID.
                loGirth.Tables.Add(loTable);

                // Primary key
                loGirth.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] {
                       loGirth.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                oDiag = null;
                loTable = null;
            }
            return loGirth;
        }

        /// <summary>
        /// Checks the shape of the input DataSet and returns Successful only when both tables pass
        /// ValidateInputDataTable. It does not stop at the first problem: all errors are collected
        /// and added to moBaton.Messages in the finally block.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataCreatePropertySecurityGroupWise(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode loReturnCode = CEnumerator.ReturnCode.Failed;
            List<CMessage> lsAllErrMsgs = null;
            List<string> ls = null;
            string lsInputTableName = string.Empty;
            string lsPrimaryKey = string.Empty;
            string lsColDetail = string.Empty;
            bool lbInputMain = false;
            bool lbInputAdd = false;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);

                // A null DataSet is reported straight to moBaton.Messages and ends the check,
                // since there is nothing to validate.
                if (oDsInput == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MSGNRL, 2), string.Empty, -1, -1,
                    string.Empty, (Int32)CEnumerator.DataAccessLayer.DAL_SQLSERVER, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                    return loReturnCode;
                }

                lsAllErrMsgs = new List<CMessage>();
                // A wrong table count is recorded but does not stop the check, so the per-table
                // messages are still produced.
                if (oDsInput.Tables.Count != 2)
                {
                    lsAllErrMsgs.Add(CMsgManager.GetMessage(CEnumerator.Modules.MSCMSEC, 36));
                }

                CTools oTools = new CTools(ref moBaton);

                // INPUT_MAIN Table

                //Table Name
                lsInputTableName = "INPUT_MAIN";
                //Primary Key
                lsPrimaryKey = "PROCESS_ID,GROUP_CODE,PROPERTY_ID,PROPERTY_TYPE,OBJECT_TYPE";
                //Non Nullable Column
                lsColDetail = "PROCESS_ID,GROUP_CODE,PROPERTY_ID,PROPERTY_TYPE,OBJECT_TYPE";
                // Each call adds its own errors to lsAllErrMsgs through the ref list, and the bool
                // result decides the overall outcome.
                lbInputMain = oTools.ValidateInputDataTable(CEnumerator.Modules.MSGNRL, ref lsAllErrMsgs, ref oDsInput, lsInputTableName, lsPrimaryKey, lsColDetail);


                // INPUT_ADD_PROPERTY_OBJECT_DTL Table

                //Table Name
                lsInputTableName = "INPUT_ADD_PROPERTY_OBJECT_DTL";
                //Primary Key
                lsPrimaryKey = "PROCESS_ID,ORDER_ID,GENO_KEY,EXCLUDE_ACTIVE_WF_USER";
                //Non Nullable Column
                if (oDsInput.Tables.Contains("INPUT_ADD_PROPERTY_OBJECT_DTL") && oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows.Count > 0)
                {
                    // PROCESS_ID is required only when the detail table has rows; an empty or
                    // absent detail table passes an empty list of required columns.
                    lsColDetail = "PROCESS_ID";
                }
                else
                {
                    lsColDetail = string.Empty;
                }

                lbInputAdd = oTools.ValidateInputDataTable(CEnumerator.Modules.MSGNRL, ref lsAllErrMsgs, ref oDsInput, lsInputTableName, lsPrimaryKey, lsColDetail);


                //Return TRUE Only When All Tables Passed !
                if (lbInputMain && lbInputAdd)
                {
                    // Both the header table and the detail table must pass. On an exception this
                    // line is never reached, so the result stays Failed.
                    loReturnCode = CEnumerator.ReturnCode.Successful;
                }
            }
            catch (Exception excError)
            {
                ls = new List<string>();
                ls.Add(excError.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MSGNRL, 1, ls), string.Empty, -1,
                        -1, string.Empty, (Int32)CEnumerator.DataAccessLayer.DAL_SQLSERVER, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
            }
            finally
            {
                // Runs in finally, so any errors gathered before an exception are still reported.
                if (lsAllErrMsgs != null && lsAllErrMsgs.Count > 0)
                {
                    moBaton.Messages.AddRange(lsAllErrMsgs);
                }
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                oDiag = null;
                lsAllErrMsgs = null;
                ls = null;
            }
            return loReturnCode;
        }

        /// <summary>
        /// Full check before group-wise property security is created: it checks the input shape,
        /// then that the group, property and any order or genealogy references exist, that no
        /// identical rule exists yet, and that the login is an admin. Every check after the shape
        /// check runs, even after one fails, so all problems are reported together.
        /// </summary>
        private CEnumerator.ReturnCode ValidateCreatePropertySecurityGroupWise(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBM = null;
            CEnumerator.ReturnCode lnReturnCode = CEnumerator.ReturnCode.Failed;
            DataSet ods = null;
            List<string> ls = null;
            bool lbIsValid = true;
            CEnumerator.Utilities.PropertType propertyType = CEnumerator.Utilities.PropertType.CUSTOM_PROPERTY;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);

                // Raised as an exception so that the catch block records it; the method then
                // returns Failed.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new Exception((string)CMsgManager.GetMessage(CEnumerator.Modules.MSGNRL, 2));
                }

                // On a shape failure no database lookups run;
                // ValidateDataCreatePropertySecurityGroupWise has already recorded the messages.
                if (ValidateDataCreatePropertySecurityGroupWise(oDsInput) == CEnumerator.ReturnCode.Failed)
                {
                    return lnReturnCode;
                }
                oDBM = new CDBManager(ref moBaton);
                ods = new DataSet();
                // Only the first INPUT_MAIN row is checked here and in the lookups below.
                CSQLManager.MakeParm(ref ods, "GROUP_CODE", CEnumerator.DBManager.DataTypes.msLONG, oDsInput.Tables["INPUT_MAIN"].Rows[0]["GROUP_CODE"].ToString(), CEnumerator.DBManager.DBOperators.msEQUAL);
                if (oDBM.GetRowCount("USER_GROUP_MSTR", "GROUP_CODE", ods) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MSAUTH, 278), string.Empty, -1,
                     -1, string.Empty, (Int32)CEnumerator.DataAccessLayer.DAL_SQLSERVER, null, CEnumerator.MessageType.Error, null,
                     CEnumerator.ReturnCode.Failed, null);
                    lbIsValid = false;
                }
                // When PROPERTY_TYPE parses to CUSTOM_PROPERTY the ID is looked up in
                // CUSTOM_CHAR_MSTR by CHAR_ID; every other value, including one that does not
                // parse, is looked up in OBJECT_PROPERTIES.
                if (Enum.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROPERTY_TYPE"].ToString(), out propertyType) && propertyType == CEnumerator.Utilities.PropertType.CUSTOM_PROPERTY)
                {
                    ods = new DataSet();
                    CSQLManager.MakeParm(ref ods, "CHAR_ID", CEnumerator.DBManager.DataTypes.msLONG, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROPERTY_ID"].ToString(), CEnumerator.DBManager.DBOperators.msEQUAL);
                    if (oDBM.GetRowCount("CUSTOM_CHAR_MSTR", "CHAR_ID", ods) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MSAUTH, 279), string.Empty, -1,
                         -1, string.Empty, (Int32)CEnumerator.DataAccessLayer.DAL_SQLSERVER, null, CEnumerator.MessageType.Error, null,
                         CEnumerator.ReturnCode.Failed, null);
                        lbIsValid = false;
                    }
                }
                else
                {
                    ods = new DataSet();
                    CSQLManager.MakeParm(ref ods, "PROPERTY_ID", CEnumerator.DBManager.DataTypes.msLONG, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROPERTY_ID"].ToString(), CEnumerator.DBManager.DBOperators.msEQUAL);
                    if (oDBM.GetRowCount("OBJECT_PROPERTIES", "PROPERTY_ID", ods) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MSAUTH, 280), string.Empty, -1,
                         -1, string.Empty, (Int32)CEnumerator.DataAccessLayer.DAL_SQLSERVER, null, CEnumerator.MessageType.Error, null,
                         CEnumerator.ReturnCode.Failed, null);
                        lbIsValid = false;
                    }
                }
                // Duplicate check: a SEC_GROUP_PROPERTY_HDR row with the same property, property
                // type, object type (its CUSTOM_OBJECT_TYPE column) and group means the rule
                // already exists.
                ods = new DataSet();
                CSQLManager.MakeParm(ref ods, "PROPERTY_ID", CEnumerator.DBManager.DataTypes.msLONG, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROPERTY_ID"].ToString(), CEnumerator.DBManager.DBOperators.msEQUAL);
                CSQLManager.MakeParm(ref ods, "PROPERTY_TYPE", CEnumerator.DBManager.DataTypes.msLONG, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROPERTY_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.msEQUAL);
                CSQLManager.MakeParm(ref ods, "CUSTOM_OBJECT_TYPE", CEnumerator.DBManager.DataTypes.msLONG, oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.msEQUAL);
                CSQLManager.MakeParm(ref ods, "GROUP_CODE", CEnumerator.DBManager.DataTypes.msLONG, oDsInput.Tables["INPUT_MAIN"].Rows[0]["GROUP_CODE"].ToString(), CEnumerator.DBManager.DBOperators.msEQUAL);
                if (oDBM.GetRowCount("SEC_GROUP_PROPERTY_HDR", "PROPERTY_ID", ods) > 0)
                {
                    ls = new List<string>();
                    ls.Add("group");
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MSGNRL, 38, ls), string.Empty, -1,
                    -1, string.Empty, (Int32)CEnumerator.DataAccessLayer.DAL_SQLSERVER, null, CEnumerator.MessageType.Error,
                    null, CEnumerator.ReturnCode.Failed, null);
                    lbIsValid = false;
                }

                // The detail table is optional; when it is absent or empty no detail checks run.
                if (oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"] != null && oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows.Count; i++)
                    {
                        // Empty ORDER_ID or GENO_KEY values are allowed and skipped; only values
                        // that are present must exist in ORDER_MASTER or GENEALOGY.
                        if (oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[i]["ORDER_ID"].ToString().Length > 0)
                        {

                            ods = new DataSet();
                            CSQLManager.MakeParm(ref ods, "ORDER_ID", CEnumerator.DBManager.DataTypes.msLONG, oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[i]["ORDER_ID"].ToString(), CEnumerator.DBManager.DBOperators.msEQUAL);
                            if (oDBM.GetRowCount("ORDER_MASTER", "ORDER_ID", ods) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MSAUTH, 281), string.Empty, -1,
                                 -1, string.Empty, (Int32)CEnumerator.DataAccessLayer.DAL_SQLSERVER, null, CEnumerator.MessageType.Error, null,
                                 CEnumerator.ReturnCode.Failed, null);
                                lbIsValid = false;
                            }
                        }

                        if (oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[i]["GENO_KEY"].ToString().Length > 0)
                        {

                            ods = new DataSet();
                            CSQLManager.MakeParm(ref ods, "GENO_KEY", CEnumerator.DBManager.DataTypes.msLONG, oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[i]["GENO_KEY"].ToString(), CEnumerator.DBManager.DBOperators.msEQUAL);
                            if (oDBM.GetRowCount("GENEALOGY", "GENO_KEY", ods) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MSAUTH, 273), string.Empty, -1,
                                 -1, string.Empty, (Int32)CEnumerator.DataAccessLayer.DAL_SQLSERVER, null, CEnumerator.MessageType.Error, null,
                                 CEnumerator.ReturnCode.Failed, null);
                                lbIsValid = false;
                            }
                        }

                        if (oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[i]["EXCLUDE_ACTIVE_WF_USER"].ToString().Length > 0)
                        {
                            int lbExcludeWFUser = -1;
                            // Only 0 and 1 are accepted; for example 2 is reported with message
                            // 234.
                            int.TryParse(oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[i]["EXCLUDE_ACTIVE_WF_USER"].ToString(), out lbExcludeWFUser);
                            if (lbExcludeWFUser != 1 && lbExcludeWFUser != 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MSGNRL, 234), string.Empty, -1,
                                 -1, string.Empty, (Int32)CEnumerator.DataAccessLayer.DAL_SQLSERVER, null, CEnumerator.MessageType.Error, null,
                                 CEnumerator.ReturnCode.Failed, null);
                                lbIsValid = false;
                            }
                        }
                    }
                }

                // The admin check comes last so that data errors are reported even for a user who
                // is not an admin.
                if (!new CTools(ref moBaton).IsAdminUser(moBaton.msLoginName))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MSGNRL, 207), string.Empty, -1,
                   -1, string.Empty, (Int32)CEnumerator.DataAccessLayer.DAL_SQLSERVER, null, CEnumerator.MessageType.Error, null,
                   CEnumerator.ReturnCode.Failed, null);
                    lbIsValid = false;
                }

                // lbIsValid is cleared by any failed check above, so success needs every check to
                // pass.
                if (lbIsValid)
                {
                    lnReturnCode = CEnumerator.ReturnCode.Successful;
                }
            }
            catch (Exception excError)
            {
                ls = new List<string>();
                ls.Add(excError.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MSGNRL, 1, ls), string.Empty, -1,
                        -1, string.Empty, (Int32)CEnumerator.DataAccessLayer.DAL_SQLSERVER, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                oDiag = null;
                ls = null;
            }
            return lnReturnCode;
        }
    }
}
