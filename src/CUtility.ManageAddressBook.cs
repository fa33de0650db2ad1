/*
 * Maintains the email address book of one object and checks input for a publish-view call.
 * ManageAddressBook validates its input DataSet and resolves the object id, turning a login name
 * into LOGIN_ID for users. It then queues remove, add and update statements into one list and may
 * require the added addresses to be project resources. Only after that does it execute the whole
 * list in a single ExecuteSQL call. GetAddressBookDetails reads the stored entries for an object,
 * GetSchemaPublishView builds an empty input DataSet, and ValidateDataPublishView checks such a
 * DataSet. Every method logs entry and exit through a CDiagnostics built on the shared moBaton,
 * which also collects the error messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_FileManager;
using System.Data;
using Wrench_DataContract;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Radar;
using System.Security;
using System.Net.Mail;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Exchange.WebServices.Data;
using System.Web;
using System.Runtime;
using System.Web.Services.Protocols;
namespace PelvaNix
{
    public partial class CUtility
    {
        /// <summary>
        /// Reads row 0 of INPUT_MAIN plus the optional remove, add and update tables, and returns
        /// OK or ERROR. The ref DataSet is changed in place: the add table gains EMAIL_ADDRESS_ID
        /// values that the caller can see. Statements only pile up in oSql until the final
        /// ExecuteSQL, so a throw or early return before it runs none of them.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode ManageAddressBook(ref DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode oReturnCode = Wrench_Shared.CEnumerator.ReturnCode.OK;
            CDBManager oDBManager = null;
            CTools oTools = null;
            DataSet odsSql = null;
            List<string> oSql = null;
            List<string> oLoSql = null;
            List<string> oParmList = null;
            string sFilterString = string.Empty;
            DataSet odsOutput = null;
            string sHelper = string.Empty;
            string sDuplicateLoginNames = string.Empty;
            DataSet ds = null;
            string sUpdateString = string.Empty;
            int iOrderId = -1;
            int iObjectId = -1;
            int iObjectType = -1;
            int iObjectSubType = -1;
            List<string> saEmailAddresses = null;
            string sEmailAddresses = string.Empty;

            DataSet odsOrder = null;
            string sOrderIDFilter = string.Empty;
            int iFirstId = -1;
            string sEmailAddress = string.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);

                // Any non-OK validation result is reported as ERROR, and the method returns before
                // a database object is even created.
                oReturnCode = ValidateManageAddressBook(oDsInput);

                if (oReturnCode != Wrench_Shared.CEnumerator.ReturnCode.OK)
                {
                    oReturnCode = Wrench_Shared.CEnumerator.ReturnCode.ERROR;
                    return oReturnCode;
                }

                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                oSql = new List<string>();
                odsSql = new DataSet();
                // If OBJECT_TYPE is not numeric, TryParse leaves iObjectType at 0, and the type
                // checks below compare against that 0.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"].ToString(), out iObjectType);
                // TryParse writes 0 on failure, so the sub type is reset to -1 explicitly; that -1
                // is what gets stored in OBJECT_SUB_TYPE of added rows.
                if (!int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_SUB_TYPE"].ToString(), out iObjectSubType))
                {
                    iObjectSubType = -1;
                }
                // For users, OBJECT_ID carries a login name, which is looked up in USER_MSTR to
                // get the numeric LOGIN_ID used everywhere below. The return code of that lookup
                // is not checked.
                if (iObjectType == (int)CEnumerator.Objects.USER)
                {
                    CSQLManager.MakeParm(ref odsSql, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO); // Fetch the login id if the object type is USER
                    oDBManager.GetFieldValue("USER_MSTR", "LOGIN_ID", ref iObjectId, odsSql); //Get the Login ID
                }
                else
                {
                    // Other object types carry the numeric id directly; a non-numeric value
                    // becomes 0.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ID"].ToString(), out iObjectId);
                }
                if (oDsInput.Tables["INPUT_REMOVE_EMAIL_ADDRESS"] != null && oDsInput.Tables["INPUT_REMOVE_EMAIL_ADDRESS"].Rows.Count > 0)
                {
                    for (int iRow = 0; iRow < oDsInput.Tables["INPUT_REMOVE_EMAIL_ADDRESS"].Rows.Count; iRow++)
                    {
                        // A user row whose EMAIL_ADDRESS_ID is "-1" is removed by address rather
                        // than by id, through ADMIN template 2065 with type, id and address.
                        // Single quotes are doubled so the address can sit inside a SQL string
                        // literal; for example o'hara@x becomes o''hara@x.
                        if(iObjectType == (int)CEnumerator.Objects.USER && oDsInput.Tables["INPUT_REMOVE_EMAIL_ADDRESS"].Rows[iRow]["EMAIL_ADDRESS_ID"].ToString().Equals("-1")) //skipping user email since it will be in the lookup
                        {
                            oLoSql = new List<string>();
                            oLoSql.Add(iObjectType.ToString());
                            oLoSql.Add(iObjectId.ToString());
                            oLoSql.Add(oDsInput.Tables["INPUT_REMOVE_EMAIL_ADDRESS"].Rows[iRow]["EMAIL_ADDRESS"].ToString().Replace("'", "''"));
                            oSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.ADMIN, 2065, oLoSql));
                        }
                        else
                        {
                            // Every other remove row needs a numeric EMAIL_ADDRESS_ID for template
                            // 2056. A non-numeric id throws, the catch below turns that into
                            // ERROR, and nothing queued is executed.
                            int iRemoveId = -1;
                            if (!int.TryParse(oDsInput.Tables["INPUT_REMOVE_EMAIL_ADDRESS"].Rows[iRow]["EMAIL_ADDRESS_ID"].ToString(), out iRemoveId))
                            {
                                throw (new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.ADMIN, 2, null)));
                            }
                            oLoSql = new List<string>();
                            oLoSql.Add(iRemoveId.ToString());
                            oSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.ADMIN, 2056, oLoSql));
                        }
                    }
                }

                // For a purchase order, ORDER_ID is read from DOC_INFO by IDOC_ID. If that lookup
                // fails, an error message is added but processing continues.
                if(iObjectType == (int)CEnumerator.Objects.PURCHASE_ORDER)
                {
                    odsSql = new DataSet();
                    CSQLManager.MakeParm(ref odsSql, "IDOC_ID", CEnumerator.DBManager.DataTypes.NUMERIC, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                    if (oDBManager.GetFieldValue("DOC_INFO", "ORDER_ID", ref iOrderId, odsSql) != CEnumerator.ReturnCode.OK)
                    {
                        Wrench_Shared.CMessage oMessage = new Wrench_Shared.CMessage(CMsgManager.GetMessage(CEnumerator.Modules.NORMALORDER, 2, null), string.Empty, -1 , -1, string.Empty, 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.ERROR, null);
                        moBaton.Messages.Add(oMessage);
                    }
                }

                // For a project, ORDER_ID is read from the first row of PROJECTS template 4
                // narrowed to that field. If no row comes back, iOrderId keeps its starting -1,
                // which later skips the resource check.
                if (iObjectType == (int)CEnumerator.Objects.PROJECT)
                {
                    oParmList = new List<string>();
                    oParmList.Add(iObjectId.ToString());
                    sFilterString = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, 4, oParmList), "ORDER_ID");
                    odsOrder = new DataSet();
                    odsOrder = oDBManager.GetData(sFilterString, false);

                    if (odsOrder != null && odsOrder.Tables.Count > 0 && odsOrder.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(odsOrder.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                    }
                }

                if (oDsInput.Tables["INPUT_ADD_EMAIL_ADDRESS"] != null && oDsInput.Tables["INPUT_ADD_EMAIL_ADDRESS"].Rows.Count > 0)
                {
                    // The column is created when absent so that the generated ids can be written
                    // back into the caller's table.
                    if (!oDsInput.Tables["INPUT_ADD_EMAIL_ADDRESS"].Columns.Contains("EMAIL_ADDRESS_ID"))
                    {
                        oDsInput.Tables["INPUT_ADD_EMAIL_ADDRESS"].Columns.Add("EMAIL_ADDRESS_ID", typeof(int));
                    }

                    // One block of ids is reserved for all add rows, and rows are numbered
                    // consecutively from it; for example, iFirstId 500 with three rows gives 500,
                    // 501 and 502.
                    iFirstId = GetNextId(CEnumerator.Utilities.Identifiers.EMAIL_ADDRESS_BOOK_MST, oDsInput.Tables["INPUT_ADD_EMAIL_ADDRESS"].Rows.Count);


                    // Collects the added addresses in row order for the project resource check
                    // further down.
                    saEmailAddresses = new List<string>();

                    for (int iRow = 0; iRow < oDsInput.Tables["INPUT_ADD_EMAIL_ADDRESS"].Rows.Count; iRow++)
                    {
                        saEmailAddresses.Add(oDsInput.Tables["INPUT_ADD_EMAIL_ADDRESS"].Rows[iRow]["EMAIL_ADDRESS"].ToString());

                        oDsInput.Tables["INPUT_ADD_EMAIL_ADDRESS"].Rows[iRow]["EMAIL_ADDRESS_ID"] = iFirstId + iRow;
                        // Each row gets a fresh parameter set, so values never carry over between
                        // rows. SHOW_IN_AUTOSUGGEST is always 1, and GetSQL builds the
                        // EMAIL_ADDRESS_BOOK_MST statement from these column parameters.
                        odsSql = new DataSet();
                        CSQLManager.MakeParm(ref odsSql, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.NUMERIC, iObjectType.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref odsSql, "OBJECT_ID", CEnumerator.DBManager.DataTypes.NUMERIC, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref odsSql, "EMAIL_ADDRESS_ID", CEnumerator.DBManager.DataTypes.NUMERIC, oDsInput.Tables["INPUT_ADD_EMAIL_ADDRESS"].Rows[iRow]["EMAIL_ADDRESS_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref odsSql, "EMAIL_NAME", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_ADD_EMAIL_ADDRESS"].Rows[iRow]["EMAIL_NAME"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref odsSql, "EMAIL_ADDRESS", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_ADD_EMAIL_ADDRESS"].Rows[iRow]["EMAIL_ADDRESS"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref odsSql, "DESIGNATION", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_ADD_EMAIL_ADDRESS"].Rows[iRow]["DESIGNATION"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref odsSql, "COMPANY", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_ADD_EMAIL_ADDRESS"].Rows[iRow]["COMPANY"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref odsSql, "PHONE", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_ADD_EMAIL_ADDRESS"].Rows[iRow]["PHONE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref odsSql, "SHOW_IN_AUTOSUGGEST", CEnumerator.DBManager.DataTypes.NUMERIC, "1", CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref odsSql, "OBJECT_SUB_TYPE", CEnumerator.DBManager.DataTypes.NUMERIC, iObjectSubType.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        oSql.Add(CSQLManager.GetSQL("EMAIL_ADDRESS_BOOK_MST", odsSql));
                    }
                }

                if (oDsInput.Tables["INPUT_UPDATE_EMAIL_ADDRESS"] != null && oDsInput.Tables["INPUT_UPDATE_EMAIL_ADDRESS"].Rows.Count > 0)
                {
                    for (int iRow = 0; iRow < oDsInput.Tables["INPUT_UPDATE_EMAIL_ADDRESS"].Rows.Count; iRow++)
                    {
                        odsSql = new DataSet();
                        // Only columns that are not DBNull become parameters of the SET clause, so
                        // a null input value leaves that stored field as it is.
                        if (oDsInput.Tables["INPUT_UPDATE_EMAIL_ADDRESS"].Rows[iRow]["EMAIL_NAME"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref odsSql, "EMAIL_NAME", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_UPDATE_EMAIL_ADDRESS"].Rows[iRow]["EMAIL_NAME"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        }
                        if (oDsInput.Tables["INPUT_UPDATE_EMAIL_ADDRESS"].Rows[iRow]["EMAIL_ADDRESS"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref odsSql, "EMAIL_ADDRESS", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_UPDATE_EMAIL_ADDRESS"].Rows[iRow]["EMAIL_ADDRESS"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        }
                        if (oDsInput.Tables["INPUT_UPDATE_EMAIL_ADDRESS"].Rows[iRow]["DESIGNATION"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref odsSql, "DESIGNATION", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_UPDATE_EMAIL_ADDRESS"].Rows[iRow]["DESIGNATION"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        }
                        if (oDsInput.Tables["INPUT_UPDATE_EMAIL_ADDRESS"].Rows[iRow]["COMPANY"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref odsSql, "COMPANY", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_UPDATE_EMAIL_ADDRESS"].Rows[iRow]["COMPANY"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        }
                        if (oDsInput.Tables["INPUT_UPDATE_EMAIL_ADDRESS"].Rows[iRow]["PHONE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref odsSql, "PHONE", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_UPDATE_EMAIL_ADDRESS"].Rows[iRow]["PHONE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        }
                        // A row whose fields are all DBNull yields no parameters and no statement.
                        // Its EMAIL_ADDRESS_ID is then never parsed, so a bad id in such a row is
                        // not rejected.
                        if (odsSql != null && odsSql.Tables.Count > 0 && odsSql.Tables[0].Rows.Count > 0)
                        {
                            int iUpdateId = -1;
                            if (!int.TryParse(oDsInput.Tables["INPUT_UPDATE_EMAIL_ADDRESS"].Rows[iRow]["EMAIL_ADDRESS_ID"].ToString(), out iUpdateId))
                            {
                                throw (new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.ADMIN, 2, null)));
                            }
                            oLoSql = new List<string>();
                            // The SET clause is built with the client time zone from moBaton.
                            // ADMIN template 1026 receives that clause and the entry id, in that
                            // order.
                            sUpdateString = CSQLManager.GetSetStatement(moBaton.clientTimeZone, odsSql);
                            oLoSql.Add(sUpdateString.ToString());
                            oLoSql.Add(iUpdateId.ToString());
                            oSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.ADMIN, 1026, oLoSql));
                        }
                    }
                }

                // IS_LEGACY is optional; a missing column or a non-numeric value counts as 0,
                // meaning not legacy.
                int iIsLegacy = 0;
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("IS_LEGACY"))
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_LEGACY"].ToString(), out iIsLegacy);
                }

                // When the item is not legacy, addresses are being added and an order was found
                // (from the purchase order or project branch), IsProjectResource must return true.
                // Otherwise the method returns the current code, which is OK at this point, and
                // none of the queued removes, adds or updates are run.
                if (iIsLegacy == 0 && saEmailAddresses != null && saEmailAddresses.Count > 0 && iOrderId > 0)
                {
                    CProjects oProjects = new CProjects(ref moBaton);
                    if (oProjects.IsProjectResource(saEmailAddresses, iOrderId) == false)
                    {
                        return oReturnCode;
                    }
                }

                // Runs the whole list in one call, in the order it was queued: removes, then adds,
                // then updates.
                if (oDBManager.ExecuteSQL(oSql) != CEnumerator.ReturnCode.OK)
                {
                    oReturnCode = Wrench_Shared.CEnumerator.ReturnCode.ERROR;
                    return oReturnCode;
                }

            }
            catch (Exception ex)
            {
                // Any exception, including the NucleusException thrown for bad ids, becomes ERROR
                // plus a GENERALSERVICES message 1 that carries ex.Message.
                oReturnCode = Wrench_Shared.CEnumerator.ReturnCode.ERROR;
                List<string> oSaParams = new List<string>();
                oSaParams.Add(ex.Message);
                moBaton.Messages.Add(new CMessage(CMsgManager.GetMessage(CEnumerator.Modules.GENERALSERVICES, 1, oSaParams), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.ERROR, null));
            }
            finally
            {
                // The finally block runs on every path, including the early returns, so the exit
                // diagnosis is always logged.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                odsSql = null;
                oSql = null;
                oLoSql = null;
                oParmList = null;
                sFilterString = null;
            }
            return oReturnCode;
        }

        /// <summary>
        /// Gets the email address book details
        /// </summary>
        public DataSet GetAddressBookDetails(int iObjectType, string sObjectId)
        {
            // There is no catch here, so validation failures and database errors propagate to the
            // caller; the finally block still logs the exit.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            DataSet odsOutput = null;
            DataSet odsSql = null;
            List<string> oSql = null;
            string sFilterString = string.Empty;
            int iLoginId = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);

                // A negative type is rejected. For non-user types the id only has to parse as an
                // int; the original string, not the parsed value, is what goes into the query.
                if (iObjectType < 0)
                {
                    throw (new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.ADMIN, 2, null)));
                }
                if (iObjectType != (int)CEnumerator.Objects.USER)
                {
                    int iObjId = -1;
                    if (!int.TryParse(sObjectId, out iObjId))
                    {
                        throw (new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.ADMIN, 2, null)));
                    }
                }
                oDBManager = new CDBManager(ref moBaton);
                odsOutput = new DataSet();
                oSql = new List<string>();
                oSql.Add(iObjectType.ToString());
                if (iObjectType == (int)CEnumerator.Objects.USER)
                {
                    odsSql = new DataSet();
                    // An empty sObjectId selects the logged-in user's own entries through
                    // moBaton.msLoginName.
                    if (sObjectId.Length > 0)
                    {
                        CSQLManager.MakeParm(ref odsSql, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, sObjectId, CEnumerator.DBManager.DBOperators.EQUALTO);
                    }
                    else
                    {
                        CSQLManager.MakeParm(ref odsSql, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUALTO);
                    }
                    // The lookup's return code is not checked, and iLoginId becomes the second
                    // template argument after the object type.
                    oDBManager.GetFieldValue("USER_MSTR", "LOGIN_ID", ref iLoginId, odsSql);
                    oSql.Add(iLoginId.ToString());
                }
                else
                {
                    oSql.Add(sObjectId);
                }
                // ADMIN template 205 receives [object type, object id]. Its result replaces the
                // empty DataSet created above, and that result is what the method returns.
                sFilterString = CSQLManager.GetSQL(CEnumerator.Modules.ADMIN, 205, oSql);
                odsOutput = oDBManager.GetData(sFilterString, false);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oSql = null;
            }
            return odsOutput;
        }

        /// <summary>
        /// Builds the schema for input to the PublishView method 
        /// </summary>
	    public DataSet GetSchemaPublishView()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataTable odtInputData = null;
            DataSet odsInput = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);
                CTools oTools = new CTools(ref moBaton);

                // Builds INPUT_MAIN and INPUT_PUBLISH_USER_GROUP with the same column names that
                // ValidateDataPublishView expects in its field lists.
                odsInput = new DataSet();

                odtInputData = new DataTable();
                odtInputData.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref odtInputData, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMERIC, false, false, null);
                oTools.AddInputDataColumn(ref odtInputData, "VIEW_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMERIC, false, false, null);
                oTools.AddInputDataColumn(ref odtInputData, "OBJECT_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMERIC, true, false, null);
                oTools.AddInputDataColumn(ref odtInputData, "EXTEND_TO_CHILD", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMERIC, true, false, null);
                odsInput.Tables.Add(odtInputData);

                odtInputData = new DataTable();
                odtInputData.TableName = "INPUT_PUBLISH_USER_GROUP";
                oTools.AddInputDataColumn(ref odtInputData, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMERIC, false, false, null);
                oTools.AddInputDataColumn(ref odtInputData, "GROUP_CODE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, true, false, null);
                oTools.AddInputDataColumn(ref odtInputData, "IS_DEFAULT", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMERIC, true, false, null);
                odsInput.Tables.Add(odtInputData);

                // The PROCESS_ID primary key makes INPUT_MAIN throw a ConstraintException when a
                // second row with the same PROCESS_ID is added. The validator's key list,
                // PROCESS_ID plus VIEW_ID, is wider than this key.
                odsInput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { odsInput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                odtInputData = null;
            }
            return odsInput;
        }

        /// <summary>
        /// Validates the data input to the PublishView Method
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateDataPublishView(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Starts as ERROR and becomes OK only when both table checks pass. A null DataSet or
            // an exception keeps ERROR.
            Wrench_Shared.CEnumerator.ReturnCode oReturnCode = Wrench_Shared.CEnumerator.ReturnCode.ERROR;
            string sTableName = string.Empty;
            string sExpectedFields = string.Empty;
            string sKeyFields = string.Empty;
            List<CMessage> oMessages = null;
            List<string> oSaParams = null;
            bool bMain = false;
            bool bPublishGroups = false;

            try
            {

                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);

                if (oDsInput != null)
                {
                    oMessages = new List<CMessage>();

                    // A DataSet with no tables only adds a message; both table validations still
                    // run afterwards.
                    if (oDsInput.Tables.Count < 1)
                    {
                        Wrench_Shared.CMessage oMessage = new Wrench_Shared.CMessage(CMsgManager.GetMessage(CEnumerator.Modules.ADMIN, 36, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.ERROR, null);
                        moBaton.Messages.Add(oMessage);
                    }
                    // Validation messages gather in oMessages and are copied to moBaton in the
                    // finally block, so they are kept even if a later step throws.
                    CTools oTools = new CTools(ref moBaton);

                    //INPUT_MAIN checks 
                    sTableName = "INPUT_MAIN";
                    sExpectedFields = "PROCESS_ID,VIEW_ID,OBJECT_ID,EXTEND_TO_CHILD";
                    sKeyFields = "PROCESS_ID,VIEW_ID";

                    bMain = oTools.ValidateInputDataTable(CEnumerator.Modules.ADMIN, ref oMessages, ref oDsInput, sTableName, sExpectedFields, sKeyFields, null);

                    //INPUT_PUBLISH_USER_GROUP checks
                    sTableName = "INPUT_PUBLISH_USER_GROUP";
                    sExpectedFields = "PROCESS_ID,GROUP_CODE,IS_DEFAULT";

                    // Key fields for the group table apply only when it has rows, so an empty or
                    // missing group table is checked without a key.
                    if (oDsInput.Tables["INPUT_PUBLISH_USER_GROUP"] != null && oDsInput.Tables["INPUT_PUBLISH_USER_GROUP"].Rows.Count > 0)
                    {
                        sKeyFields = "PROCESS_ID,GROUP_CODE";
                    }
                    else
                    {
                        sKeyFields = string.Empty;
                    }

                    bPublishGroups = oTools.ValidateInputDataTable(CEnumerator.Modules.ADMIN, ref oMessages, ref oDsInput, sTableName, sExpectedFields, sKeyFields, null);

                    if (bMain && bPublishGroups)
                    {
                        oReturnCode = Wrench_Shared.CEnumerator.ReturnCode.OK;
                    }
                }
                else
                {
                    Wrench_Shared.CMessage oMessage = new Wrench_Shared.CMessage(CMsgManager.GetMessage(CEnumerator.Modules.ADMIN, 2, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.ERROR, null);
                    moBaton.Messages.Add(oMessage);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are reported with ADMIN message 1 carrying ex.Message, and the return
                // code stays ERROR.
                oSaParams = new List<string>();
                oSaParams.Add(ex.Message);

                Wrench_Shared.CMessage oMessage = new Wrench_Shared.CMessage(CMsgManager.GetMessage(CEnumerator.Modules.ADMIN, 1, oSaParams), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.ERROR, null);
                moBaton.Messages.Add(oMessage);
            }
            finally
            {
                // Runs after both the normal path and the catch, so messages are added to moBaton
                // once, after any exception message.
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oMessages = null;
                oSaParams = null;
            }
            return oReturnCode;
        }
    }
}
