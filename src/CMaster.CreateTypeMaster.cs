/*
 * Removes a distribution list master and creates a type master, reporting every problem through
 * messages added to the shared moBaton and a ReturnCode. RemoveDLMaster calls
 * ValidateRemoveDLMaster first. It then reads the list's code for the log text, builds three SQL
 * statements for the id and runs them together in one ExecuteSQL call. CreateTypeMaster validates
 * its input and reserves a new TYPE_ID from GetNextId. It then builds a header insert plus one
 * insert per mail template marked NEW, runs them as one batch, writes the id back into the input
 * and logs the creation. Each method wraps its work in Entry/Exit diagnostics, and it turns any
 * exception into a CANT_EXECUTE message instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using WrenchManager = Wrench_Utilities;
using Microsoft.Exchange.WebServices.Data;
using System.Linq;
using System.Web;
using static Wrench_Shared.CEnumerator.Masters;
using CEnumerator = Wrench_Shared.CEnumerator;
using CMessages = Wrench_Shared.CMessages;
using CMsgManager = Wrench_MessageBank.CMsgManager;
using CSQLManager = Wrench_SQLBank.CSQLManager;
using CSecurity = PelvaNix.CSecurity;
using CShared = Wrench_Shared;
using CUtility = PelvaNix.CUtility;
using DAL = Wrench_DataContract.Master;
using MsgCode = Wrench_Shared.CMessages.EnumMessageCode;
using sPhase = Wrench_Shared.CEnumerator.Utilities.Phases;
using sTriggers = Wrench_Shared.CEnumerator.Utilities.Triggers;
using CMailCredits = Wrench_Shared.CEnumerator.Masters.MailCredit;


namespace PelvaNix
{
    public partial class CMaster
    {
        #region Removes Distriubtion Select Master--Para Master 
        /// <summary>
        /// This function removes distribution Master 
        /// </summary>
        /// <param name="oDistributionListMasters"></param>
        /// <returns>Returns the code for execution</returns>
        public CEnumerator.ReturnCode RemoveDLMaster(DAL.DL_Masters oDistributionListMasters)
        {
            // Entry is logged at the start of the try block and Exit in the finally block, so
            // every path records an exit, early returns included.
            WrenchManager.CDiagnostics oDiag = new WrenchManager.CDiagnostics(ref moBaton);
            // Starts as InternalError and becomes Success only after ExecuteSQL succeeds, so each
            // early return reports failure.
            CEnumerator.ReturnCode iReturn = CShared.CEnumerator.ReturnCode.InternalError;
            WrenchManager.CDBManager oDBManager = new WrenchManager.CDBManager(ref moBaton);
            DataSet oData = new DataSet();
            List<string> oParams = null;
            List<string> oMsgPrm = null;
            List<string> osqlList = null;
            int DIST_LIST_ID = -1;
            string sDL_CODE = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                //Input Parameter null value handled
                if (oDistributionListMasters == null)
                {
                    //No data is available to process the transaction.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Page, (int)CMessages.EnumMessageCode.NOT_AVAIL_FOR_XACTION, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.InternalError, null);
                    // Returns InternalError; the NOT_AVAIL_FOR_XACTION message just added tells
                    // the caller why.
                    return iReturn;

                }
                //Validate input
                if (this.ValidateRemoveDLMaster(oDistributionListMasters) == CEnumerator.ReturnCode.InternalError)
                {
                    // Only an InternalError result stops here; the validator has already put its
                    // own messages on moBaton.Messages.
                    return iReturn;
                }
                // Validation succeeds only when DIST_LIST_ID is non-null and not negative, so this
                // cast of the nullable value does not throw at this point.
                DIST_LIST_ID = (int)oDistributionListMasters.DistributionListHeader.DIST_LIST_ID;

                // Builds a one-column filter, DIST_LIST_ID equal to the id, for the code lookup
                // below.
                oData = new DataSet();
                CSQLManager.MakeParm(ref oData, nameof(DAL.DL_Masters.DistributionListHeader.DL_MasterAttribs.DIST_LIST_ID), CEnumerator.DBManager.DataTypes.INT, DIST_LIST_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                // The list's code is read before the delete statements run, so the log message can
                // still name the list afterwards.
                oDBManager.GetFieldValue(Wrench_SQLBank.CSQLManager.TABLE.DISTRIBUTION_LIST_MSTR.ToString(), nameof(DAL.DL_Masters.DistributionListHeader.DL_MasterAttribs.DIST_LIST_CODE), ref sDL_CODE, oData);

                osqlList = new List<string>();
                oMsgPrm = new List<string>();

                // The id, as text, is the single parameter substituted into each of the three SQL
                // templates below.
                oMsgPrm.Add(DIST_LIST_ID.ToString());
                // The statements are added in this order, and the remove-and-delete statement for
                // the master itself comes last, after the criteria and user map drive statements.
                osqlList.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.Masters, CEnumerator.Masters.SQLs.Masters_DLMaster_RemoveCriteria, oMsgPrm));
                osqlList.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.Masters, CEnumerator.Masters.SQLs.Masters_DLMaster_RemoveUserMapDrive, oMsgPrm));
                osqlList.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.Masters, CEnumerator.Masters.SQLs.Masters_DLMaster_RemoveandDelete, oMsgPrm));
                if (osqlList.Count > 0)
                {
                    //Execute SQL
                    if (oDBManager.ExecuteSQL(osqlList) == CEnumerator.ReturnCode.Success)
                    {
                        // Success is set only when ExecuteSQL reports Success; any other result
                        // leaves InternalError and writes no log entry.
                        iReturn = CEnumerator.ReturnCode.Success;
                        // Records a DELETE in the DL area keyed by the list id, with the code read
                        // earlier in the text.
                        this.LogOperation(Operations.DELETE, OP_AREA.DL, DIST_LIST_ID, "Distribution List " + sDL_CODE + "has been removed");
                    }
                }
            }
            catch (Exception ex)
            {
                oParams = new List<string>();
                // The exception text becomes the parameter of the CANT_EXECUTE message; iReturn is
                // not changed here.
                oParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Page, (int)CMessages.EnumMessageCode.CANT_EXECUTE_try_catch_finally, oParams, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.InternalError, null);
            }
            finally
            {
                // Runs on every exit path, pairing with the Entry call at the top.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oDBManager = null;
                oParams = null;
                osqlList = null;
                oData = null;
                osqlList = null;
            }
            return iReturn;
        }
        /// <summary>
        /// This function validates remove distrinutionList Master 
        /// </summary>
        /// <param name="oDistributionListMasters"></param>
        /// <returns>It returns whether validation passed</returns>
        private CEnumerator.ReturnCode ValidateRemoveDLMaster(DAL.DL_Masters oDistributionListMasters)
        {
            // Validation fails by default; Success is assigned only at the end, when no check has
            // cleared bIsValid.
            CEnumerator.ReturnCode iReturn = CShared.CEnumerator.ReturnCode.InternalError;
            WrenchManager.CDiagnostics oDiag = new WrenchManager.CDiagnostics(ref moBaton);
            WrenchManager.CDBManager oDBManager = new WrenchManager.CDBManager(ref moBaton);
            WrenchManager.CTools oTools = new WrenchManager.CTools(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);
            DataSet oDataSet = new DataSet();
            DataSet odata = new DataSet();
            List<string> oParams = null;
            List<string> osqlList = null;
            List<Wrench_Shared.CMessage> oValidateMessages = new List<Wrench_Shared.CMessage>();
            // Most checks below clear this flag and add a message instead of returning, so one
            // call can report several problems at once.
            bool bIsValid = true;
            string sDLMasterCode = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // ValidateInputData fills oValidateMessages through the ref parameter, and those
                // messages are merged into the baton before returning.
                if (!oTools.ValidateInputData(oDistributionListMasters, ref oValidateMessages))
                {
                    if (oValidateMessages != null && oValidateMessages.Count > 0)
                    {
                        // Merge message collection with baton
                        
                        moBaton.Messages.AddRange(oValidateMessages);
                    }
                    return iReturn;
                }
                CSecurity oSec = new CSecurity(ref moBaton);
                // Checks the DEL right on the Masters object for the current login; any result
                // other than Success ends validation without adding a message here.
                if (oSec.CheckSecurity(CEnumerator.Objects.Masters,
                 48,
                 CEnumerator.Masters.Security.DEL, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Success)
                    return CEnumerator.ReturnCode.InternalError;


                // A missing header stops validation at once, because every later check reads
                // fields of it.
                if (oDistributionListMasters == null || oDistributionListMasters.DistributionListHeader == null)
                {
                    bIsValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Page, (int)CMessages.EnumMessageCode.NOT_AVAIL_FOR_XACTION, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.InternalError, null);
                    return iReturn;
                }
                // A null or negative id adds a message but does not return, so the existence and
                // fetch checks below still run.
                if (oDistributionListMasters.DistributionListHeader.DIST_LIST_ID == null || (int)oDistributionListMasters.DistributionListHeader.DIST_LIST_ID < 0)
                {
                    bIsValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Page, (int)CMessages.EnumMessageCode.NOT_AVAIL_FOR_XACTION, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.InternalError, null);

                }
              
                odata = new DataSet();
                // If DIST_LIST_ID is null, the nullable's ToString gives an empty string as the
                // filter value.
                CSQLManager.MakeParm(ref odata, nameof(DAL.DL_Masters.DistributionListHeader.DL_MasterAttribs.DIST_LIST_ID), CEnumerator.DBManager.DataTypes.INT, oDistributionListMasters.DistributionListHeader.DIST_LIST_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                // Fewer than one matching row in DISTRIBUTION_LIST_MSTR means the id names no
                // list, which is reported as INVALID_CODE.
                if (oDBManager.GetRowCount(Wrench_SQLBank.CSQLManager.TABLE.DISTRIBUTION_LIST_MSTR.ToString(), nameof(DAL.DL_Masters.DistributionListHeader.DL_MasterAttribs.DIST_LIST_ID), odata) < 1)
                {
                    bIsValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Page, (int)CMessages.EnumMessageCode.INVALID_CODE, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.InternalError, null);

                }

                oParams = new List<string>();
                oParams.Add(oDistributionListMasters.DistributionListHeader.DIST_LIST_ID.ToString());
                // Runs the Masters_DistributionList_Fetch query for this id; if it returns any
                // row, removal is refused with the IS_DISABLED message.
                oDataSet = oDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.Masters, CEnumerator.Masters.SQLs.Masters_DistributionList_Fetch, oParams), false);
                if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                {
                    bIsValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Page, (int)CMessages.EnumMessageCode.IS_DISABLED, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.InternalError, null);
                }
                // Example: id 7 exists, passes the security check and the fetch returns no rows,
                // so bIsValid stays true and Success is returned.
                if (bIsValid)
                {
                    iReturn = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                osqlList = new List<string>();
                // The exception text is passed through osqlList as the message's parameter list.
                osqlList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Page, (int)CMessages.EnumMessageCode.CANT_EXECUTE_try_catch_finally, osqlList, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.InternalError, null);
            }
            finally
            {
                // Exit diagnosis runs on all paths, including the early returns inside the try
                // block.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oDBManager = null;
                oTools = null;
                oParams = null;
                osqlList = null;
                oDataSet = null;
                odata = null;

                oValidateMessages = null;
            }
            return iReturn;
        }

        #endregion Distibution Select - Master


        #region Create Type Master
        /// <summary>
        /// This function creates Type Master 
        /// </summary>
        /// <param name="oTypeMasters"></param>
        /// <returns>Returns the code for execution</returns>
        public CEnumerator.ReturnCode CreateTypeMaster(DAL.TypeMasters oTypeMasters)
        {
            WrenchManager.CDiagnostics oDiag = new WrenchManager.CDiagnostics(ref moBaton);
            // Stays InternalError unless ExecuteSQL returns Success below.
            CEnumerator.ReturnCode iReturn = CShared.CEnumerator.ReturnCode.InternalError;
            WrenchManager.CDBManager oDBManager = new WrenchManager.CDBManager(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            WrenchManager.CTools oTools = new WrenchManager.CTools(ref moBaton);
            DataSet oDataSet = null;
            List<string> oParams = null;
            List<string> osqlList = null;
            int TYPE_ID = -1;
            string sTypeCode = string.Empty;
            string sTypeDesc = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                //Input Parameter null value handled
                if (oTypeMasters == null)
                {
                    //No data is available to process the transaction.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Page, (int)CMessages.EnumMessageCode.NOT_AVAIL_FOR_XACTION, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.InternalError, null);
                    // Returns InternalError with the NOT_AVAIL_FOR_XACTION message already on the
                    // baton.
                    return iReturn;

                }
                //Validate input
                if (this.ValidateCreateTypeMaster(oTypeMasters) == CEnumerator.ReturnCode.InternalError)
                {
                    // ValidateCreateTypeMaster returning InternalError ends creation; its reasons
                    // are expected on the baton.
                    return iReturn;
                }
                // The id is taken before any SQL is built, because it is both the key of the
                // header row and the link written into each template row.
                TYPE_ID = GetNextId(CEnumerator.Masters.Identifiers.TYPE_ID);
                // The DataSet is used as a parameter collection: each MakeParm appends a column
                // name, type, value and operator, and GetSQL later builds the statement from the
                // table name and this set.
                oDataSet = new DataSet();
                CSQLManager.MakeParm(ref oDataSet, nameof(DAL.TypeMasters.TypeMasterHeader.TypeMasterAttribs.TYPE_ID), CEnumerator.DBManager.DataTypes.INT, TYPE_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                // TYPE_ID, TYPE_CODE and TYPE_DESC are always added; each optional field below is
                // added only when it is not null, so null fields are left out of the parameter
                // set.
                CSQLManager.MakeParm(ref oDataSet, nameof(DAL.TypeMasters.TypeMasterHeader.TypeMasterAttribs.TYPE_CODE), CEnumerator.DBManager.DataTypes.TEXT, oTypeMasters.TypeMasterHeader.TYPE_CODE, CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref oDataSet, nameof(DAL.TypeMasters.TypeMasterHeader.TypeMasterAttribs.TYPE_DESC), CEnumerator.DBManager.DataTypes.TEXT, oTypeMasters.TypeMasterHeader.TYPE_DESC, CEnumerator.DBManager.DBOperators.EQUAL);
                if (oTypeMasters.TypeMasterHeader.TEMPLATE_ID != null)
                    CSQLManager.MakeParm(ref oDataSet, nameof(DAL.TypeMasters.TypeMasterHeader.TypeMasterAttribs.TEMPLATE_ID), CEnumerator.DBManager.DataTypes.INT, oTypeMasters.TypeMasterHeader.TEMPLATE_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                if (oTypeMasters.TypeMasterHeader.IS_CLIENT_DOC_NO_MANDATORY != null)
                    CSQLManager.MakeParm(ref oDataSet, nameof(DAL.TypeMasters.TypeMasterHeader.TypeMasterAttribs.IS_CLIENT_DOC_NO_MANDATORY), CEnumerator.DBManager.DataTypes.INT, oTypeMasters.TypeMasterHeader.IS_CLIENT_DOC_NO_MANDATORY.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                if (oTypeMasters.TypeMasterHeader.IS_CONVERT_RPT_TO_PDF != null)
                    CSQLManager.MakeParm(ref oDataSet, nameof(DAL.TypeMasters.TypeMasterHeader.TypeMasterAttribs.IS_CONVERT_RPT_TO_PDF), CEnumerator.DBManager.DataTypes.INT, oTypeMasters.TypeMasterHeader.IS_CONVERT_RPT_TO_PDF.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                if (oTypeMasters.TypeMasterHeader.REF_DOC_DET_IN_COVERSHEET != null)
                    CSQLManager.MakeParm(ref oDataSet, nameof(DAL.TypeMasters.TypeMasterHeader.TypeMasterAttribs.REF_DOC_DET_IN_COVERSHEET), CEnumerator.DBManager.DataTypes.INT, oTypeMasters.TypeMasterHeader.REF_DOC_DET_IN_COVERSHEET.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                if (oTypeMasters.TypeMasterHeader.IS_LCS_MANDATORY != null)
                    CSQLManager.MakeParm(ref oDataSet, nameof(DAL.TypeMasters.TypeMasterHeader.TypeMasterAttribs.IS_LCS_MANDATORY), CEnumerator.DBManager.DataTypes.INT, oTypeMasters.TypeMasterHeader.IS_LCS_MANDATORY.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                
                // The distribution list link is optional; when it is null, no DIST_LIST_ID
                // parameter is added to the header.
                if (oTypeMasters.TypeMasterHeader.DIST_LIST_ID != null)
                    CSQLManager.MakeParm(ref oDataSet, nameof(DAL.TypeMasters.TypeMasterHeader.TypeMasterAttribs.DIST_LIST_ID), CEnumerator.DBManager.DataTypes.TEXT, oTypeMasters.TypeMasterHeader.DIST_LIST_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                // Automatic Confirmation settings
                if (oTypeMasters.TypeMasterHeader.AGING_DAYS != null)
                    CSQLManager.MakeParm(ref oDataSet, nameof(DAL.TypeMasters.TypeMasterHeader.TypeMasterAttribs.AGING_DAYS), CEnumerator.DBManager.DataTypes.TEXT, oTypeMasters.TypeMasterHeader.AGING_DAYS.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                // CATEGORY is added as an INT parameter only when the input supplies one.
                if (oTypeMasters.TypeMasterHeader.CATEGORY != null)
                    CSQLManager.MakeParm(ref oDataSet, nameof(DAL.TypeMasters.TypeMasterHeader.TypeMasterAttribs.CATEGORY), CEnumerator.DBManager.DataTypes.INT, oTypeMasters.TypeMasterHeader.CATEGORY.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                if (oTypeMasters.TypeMasterHeader.SEND_MAILS_IN_BCC != null)
                    CSQLManager.MakeParm(ref oDataSet, nameof(DAL.TypeMasters.TypeMasterHeader.TypeMasterAttribs.SEND_MAILS_IN_BCC), CEnumerator.DBManager.DataTypes.INT, oTypeMasters.TypeMasterHeader.SEND_MAILS_IN_BCC.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                if (oTypeMasters.TypeMasterHeader.ALLOW_MULT_TRANS_FOR_SAME_DOC_REV != null)
                    CSQLManager.MakeParm(ref oDataSet, nameof(DAL.TypeMasters.TypeMasterHeader.TypeMasterAttribs.ALLOW_MULT_TRANS_FOR_SAME_DOC_REV), CEnumerator.DBManager.DataTypes.INT, oTypeMasters.TypeMasterHeader.ALLOW_MULT_TRANS_FOR_SAME_DOC_REV.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                if (oTypeMasters.TypeMasterHeader.OVRRIDE_DISTRIBUTION_LIST != null)
                    CSQLManager.MakeParm(ref oDataSet, nameof(DAL.TypeMasters.TypeMasterHeader.TypeMasterAttribs.OVRRIDE_DISTRIBUTION_LIST), CEnumerator.DBManager.DataTypes.INT, oTypeMasters.TypeMasterHeader.OVRRIDE_DISTRIBUTION_LIST.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                if (oTypeMasters.TypeMasterHeader.AUTOMATIC_LIVE_COMMENTS != null)
                    CSQLManager.MakeParm(ref oDataSet, nameof(DAL.TypeMasters.TypeMasterHeader.TypeMasterAttribs.AUTOMATIC_LIVE_COMMENTS), CEnumerator.DBManager.DataTypes.INT, oTypeMasters.TypeMasterHeader.AUTOMATIC_LIVE_COMMENTS.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                if (oTypeMasters.TypeMasterHeader.ENABLE_OTP_AUTH_IN_TRANSMITTAL_DIST_LINK != null)
                    CSQLManager.MakeParm(ref oDataSet, nameof(DAL.TypeMasters.TypeMasterHeader.TypeMasterAttribs.ENABLE_OTP_AUTH_IN_TRANSMITTAL_DIST_LINK), CEnumerator.DBManager.DataTypes.INT, oTypeMasters.TypeMasterHeader.ENABLE_OTP_AUTH_IN_TRANSMITTAL_DIST_LINK.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                // Server id, login name and a millisecond-accuracy timestamp come from the baton
                // and tools, not from the input, and are added to the header on every call.
                CSQLManager.MakeParm(ref oDataSet, "SRV_ID", CEnumerator.DBManager.DataTypes.INT, moBaton.iServerId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.TEXT, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.MILLI), CEnumerator.DBManager.DBOperators.EQUAL);


                osqlList = new List<string>();
                // The header insert goes into the list first, ahead of the template rows that
                // carry the same TYPE_ID.
                osqlList.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_SQLBank.CSQLManager.TABLE.TYPE_MSTR.ToString(), oDataSet));
                if (oTypeMasters.TypeMasterMailTemplates != null)
                {
                    // This Where/Count test only decides whether to loop; the loop checks each
                    // template's OPERATION_ID again.
                    if (oTypeMasters.TypeMasterMailTemplates.Where(x => x.OPERATION_ID == (int)CEnumerator.Masters.Operations.NEW).Count() > 0)
                    {
                        for (int n = 0; n < oTypeMasters.TypeMasterMailTemplates.Count; n++)
                        {
                            // Templates whose OPERATION_ID is not NEW are skipped and produce no
                            // statement.
                            if (oTypeMasters.TypeMasterMailTemplates[n].OPERATION_ID == (int)CEnumerator.Masters.Operations.NEW)
                            {
                                // The new TYPE_ID links each template row to the type being
                                // created, in a parameter set of its own (the header's columns are not the template's).
                                oDataSet = new DataSet();
                                CSQLManager.MakeParm(ref oDataSet, nameof(DAL.TypeMailTemplateDtlsAttribs.TYPE_ID), CEnumerator.DBManager.DataTypes.INT, TYPE_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                // The stored OPERATION_ID column takes the template's
                                // TYPE_OPERATION_ID; the template's own OPERATION_ID only selects
                                // whether the row is inserted.
                                CSQLManager.MakeParm(ref oDataSet, nameof(DAL.TypeMailTemplateDtlsAttribs.OPERATION_ID), CEnumerator.DBManager.DataTypes.INT, oTypeMasters.TypeMasterMailTemplates[n].TYPE_OPERATION_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                CSQLManager.MakeParm(ref oDataSet, nameof(DAL.TypeMailTemplateDtlsAttribs.MAIL_TMPL_ID), CEnumerator.DBManager.DataTypes.INT, oTypeMasters.TypeMasterMailTemplates[n].MAIL_TEMPLATE_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                // Each NEW template adds one insert into TYPE_MAIL_TEMP_DTLS after
                                // the header statement.
                                osqlList.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_SQLBank.CSQLManager.TABLE.TYPE_MAIL_TEMP_DTLS.ToString(), oDataSet));
                            }
                        }
                    }
                }
                // The list always holds the header statement. Example: three templates with two
                // marked NEW give three statements, all passed to one ExecuteSQL call.
                if (osqlList.Count > 0)
                {
                    //Execute SQL
                    iReturn = oDBManager.ExecuteSQL(osqlList);
                }

                // On any result other than Success, the id is not written back and nothing is
                // logged.
                if (iReturn == CEnumerator.ReturnCode.Success)
                {
                    // Writes the reserved id into the caller's object, so the caller can read the
                    // new key after a successful call.
                    oTypeMasters.TypeMasterHeader.TYPE_ID = TYPE_ID; // reset in case

                    // iReturn is already Success here, so a log call that does not return Success
                    // leaves the result unchanged.
                    if (this.LogOperation(Operations.NEW, OP_AREA.TYPE, TYPE_ID, "Type code " + oTypeMasters.TypeMasterHeader.TYPE_CODE + " has been created") == CEnumerator.ReturnCode.Success)
                        iReturn = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                oParams = new List<string>();
                // The exception message is passed as the parameter of the CANT_EXECUTE message;
                // iReturn keeps whatever value it had when the exception was thrown.
                oParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Page, (int)CMessages.EnumMessageCode.CANT_EXECUTE_try_catch_finally, oParams, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.InternalError, null);
            }
            finally
            {
                // Exit diagnosis pairs with the Entry call and runs whether the method returned
                // early, finished or caught an exception.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oDBManager = null;
                oDataSet = null;
                oParams = null;
                osqlList = null;
                oTools = null;
            }
            return iReturn;
        }

        #endregion Create Type Master
    }
}
