/*
 * Validates the input DataSet for creating a change request (CR), runs each business check in turn
 * and returns ReturnCode.Success only if none of them failed. The shape of the input is checked
 * first, then the CR mode, the reference number, the category, the create permission and the
 * configuration settings, then the project in manual mode. Each row of INPUT_CR_OBJECTS is checked
 * by object type (document, BOM or part), and each row of INPUT_CR_REQUESTS by cause code and by
 * its link to an object row. Last, a custom-property DataSet is built and passed to
 * CCustomProperties for its own validation. Most checks add an error to moBaton.Messages, clear
 * the shared blSucess flag and carry on, so one call reports every problem. A few conditions
 * return Failure at once, and any exception is caught and reported as an Unknown message.
 */
using System;
using System.Data;
using System.Collections.Generic;

using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_DataContract;

using Wrench_Shared;
using Microsoft.Exchange.WebServices.Data;
using static Wrench_Shared.CEnumerator;
using System.Runtime.Remoting.Messaging;
using System.ComponentModel.Design;
using Wrench_Radar;
using Newtonsoft.Json;
using System.Diagnostics.Eventing.Reader;

namespace PelvaNix
{
    public partial class CChangeManagement
    {
        /// <summary>
        /// Returns Failure as soon as the input shape check, the manual revalidation, the security
        /// check or the settings read fails. Every other failed check only clears blSucess, so
        /// later checks still run and add their own messages. The final value comes from blSucess
        /// at the end of the try block, or from the catch block.
        /// </summary>
        public ReturnCode ValidateCreateCR(DataSet oDsInput)
        {
            // Each helper is built with the same moBaton, passed by reference. This method also
            // adds all of its own error messages to that baton.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            // Created only after all the object and request checks have run, because it is needed
            // only to build and validate the custom-property DataSet.
            CCustomProperties oCus = null;
            // Starts as Failure, so every early return hands back Failure without setting it. It
            // becomes Success only in the last step of the try block, and only when blSucess is
            // still true.
            Wrench_Shared.CEnumerator.ReturnCode enRetVal = ReturnCode.Failure;

            // oDs is reused as the parameter set for almost every lookup. Consecutive MakeParm
            // calls on one set add conditions together, as in the revision-series lookups below,
            // so a new DataSet is created before each lookup to stop conditions from an earlier
            // check leaking into it.
            DataSet oDs = null;
            DataSet oDsMain = null;
            // Holds the configuration settings row first. Inside the document branch it is reused
            // for the document's details, so from then on it no longer holds the settings.
            DataSet oDsSchema = null;
            // Holds the result of whichever query runs last, first the project availability query
            // and later the document-type details query.
            DataSet oDsReprocess = null;
            DataRow odr = null;
            List<string> oParams = null;
            List<string> objectKeys = null;

            string sQuery = string.Empty;
            string sObjectId = string.Empty;
            string sObjectName = string.Empty;

            // The numeric fields start at -1 as a "not set" mark. int.TryParse writes 0 into its
            // out argument when the text is not an integer, so after a failed parse a field holds
            // 0, not -1. For example, an empty CR_MODE gives iCrMode = 0.
            int iObjectId = -1;
            int iObjectType = -1;
            int iReasonCode = -1;
            int iCrReqPart = -1;
            int iGenoKey = -1;
            int iCrMode = -1;
            int iOrderId = -1;
            int iIS_IMPACT_ANALYSIS_REQ = -1;
            int iNEXT_LCS_REV_SERIES_ID = -1;
            // Read from the settings only in manual mode. In any other mode it stays -1, and the
            // project-not-found messages in the document branch then pick the non-manual message.
            int iProject_Mandatory = -1;
            int iLCSReviseSeriesId = -1;
            string sLcsCode = null;
            // Every failed check sets this to false and nothing sets it back to true, so a single
            // failure anywhere makes the method return Failure.
            bool blSucess = true;
            // Starts true but is set to false before each LCS-code lookup, and set back to true
            // only when the lookup in ORDER_LCS succeeds.
            bool blIsValidLcsCode = true;

            // Any exception thrown below, such as a missing column or a failed Convert.ToInt32,
            // goes to the catch block. That block sets Failure and adds an Unknown message
            // carrying the exception text.
            try
            {
                //Start diagnosis process
                oDiag.WrenchDiagnosis(DiagnosisTrigger.BizLogicEntry);

                // The input needs at least four tables and at least one INPUT_MAIN row. Only row 0
                // of INPUT_MAIN is read afterwards. The table indexer returns null for a missing
                // name, so with four tables but no INPUT_MAIN the Rows access throws, and the
                // catch block reports it.
                if (oDsInput == null || oDsInput.Tables.Count < 4 || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(
                                            Modules.AtpChanegManagement,
                                            (int)CMsgChangeManagement.InvalidCreateCrInput,
                                            null, (int)MessageSeverity.Error));
                    //Return error
                    return enRetVal;
                }

                // The CR mode decides several branches below. Manual mode adds the revalidation,
                // the project-mandatory rule, the multiple-revision rule and the fast-track check.
                int.TryParse(oDsInput.Tables[CONSTANTS.TABLE_INPUT_MAIN].Rows[0][CONSTANTS.COLUMN_CR_MODE].ToString(), out iCrMode);

                //If manual try to revalidate data as data validate is identified as processID
                if (iCrMode == (int)CREATE_CR_MODE.Manual)
                {
                    // In manual mode the data is revalidated first. If that returns anything other
                    // than Success, this method returns Failure before running any of its own
                    // checks.
                    if (ValidateDataCreateCR(oDsInput) != ReturnCode.Success)
                        return enRetVal;
                }

                // The CR reference number must be present and must not already exist in CR_MST. An
                // empty string counts as missing, the same as DBNull.
                if (oDsInput.Tables[CONSTANTS.TABLE_INPUT_MAIN].Rows[0][CONSTANTS.COLUMN_CR_REF_NO] != DBNull.Value
                    && oDsInput.Tables[CONSTANTS.TABLE_INPUT_MAIN].Rows[0][CONSTANTS.COLUMN_CR_REF_NO].ToString().Length > 0)
                {
                    oDs = new DataSet();
                    CSQLManager.MakeParm(ref oDs, "CR_REF_NO", DBManager.DataTypes.STRING, oDsInput.Tables[CONSTANTS.TABLE_INPUT_MAIN].Rows[0][CONSTANTS.COLUMN_CR_REF_NO].ToString(), DBManager.DBOperators.EqualTo);
                    // The row count is filtered only on CR_REF_NO equal to the given text, so any
                    // existing CR with that number blocks creation.
                    if (oDBManager.GetRowCount(TABLES.CR_MST, CR_MST.PRIMARY_KEY, oDs) > 0)
                    {
                        // The same duplicate condition gives a different message in manual mode
                        // than in other modes.
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.AtpChanegManagement, iCrMode == (int)CREATE_CR_MODE.Manual ?
                                            (int)CMsgChangeManagement.CrRefNoExistsManual : (int)CMsgChangeManagement.Crrefnoexists,
                                            null, (int)MessageSeverity.Error));
                        blSucess = false;
                    }
                }
                else
                {
                    // A missing reference number is also an error. Unlike the manual revalidation
                    // failure above, this does not stop the remaining checks.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.AtpChanegManagement,
                                            (int)CMsgChangeManagement.InvalidCrRefNo,
                                            null, (int)MessageSeverity.Error));
                    blSucess = false;
                }

                // The category must be given and must match a row in CR_CATEGORY_MSTR by
                // CATEGORY_ID. If no row matches, the not-exists message is added. If no category
                // is given, the missing message is added instead.
                if (oDsInput.Tables[CONSTANTS.TABLE_INPUT_MAIN].Rows[0][CONSTANTS.COLUMN_CR_CATEGORY] != DBNull.Value
                    && oDsInput.Tables[CONSTANTS.TABLE_INPUT_MAIN].Rows[0][CONSTANTS.COLUMN_CR_CATEGORY].ToString().Length > 0)
                {
                    oDs = new DataSet();
                    CSQLManager.MakeParm(ref oDs, "CATEGORY_ID", DBManager.DataTypes.STRING, oDsInput.Tables[CONSTANTS.TABLE_INPUT_MAIN].Rows[0][CONSTANTS.COLUMN_CR_CATEGORY].ToString(), DBManager.DBOperators.EqualTo);
                    if (oDBManager.GetRowCount(TABLES.CR_CATEGORY_MSTR, CR_CATEGORY_MSTR.PRIMARY_KEY, oDs) == 0)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.AtpChanegManagement,
                                                (int)CMsgChangeManagement.CategoryIDDoesnotexists,
                                                null, (int)MessageSeverity.Error));
                        blSucess = false;
                    }
                }
                else
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.AtpChanegManagement,
                                            (int)CMsgChangeManagement.CategoryIsMissing,
                                            null, (int)MessageSeverity.Error));
                    blSucess = false;
                }

                CSecurity objSecurity = new CSecurity(ref moBaton);
                // Checks the create permission for change proposals against the login name on the
                // baton. This runs after the field checks, so messages already added for reference
                // number or category stay on the baton when access is not granted.
                if (objSecurity.CheckSecurity(Objects.ChangeProposal, (int)Security.Create, ChangeProposal.Security.CRCreation, moBaton.msLoginName, false) != SecurityAccess.Granted)
                {                    
                    // Returns Failure here without adding a message of its own, skipping all of
                    // the remaining checks.
                    return enRetVal;
                }

                oDsSchema = new DataSet();
                // Reads the change settings, limited by FilterFields to the five listed columns.
                // Only row 0 of the first table is used.
                oDsSchema = oDBManager.GetData(
                                CSQLManager.FilterFields(
                                   CSQLManager.GetSQL(Modules.AtpChanegManagement, (int)CQryChangeManagement.ConfSettings),
                                   "REV_HDR_SHT_WITH_DOCS,AUTO_CN,CN_REL_TYPE,IS_CR_REQ_PART,PROJECT_MANDATORY_FOR_CR"),
                                            false);
                // Without a settings row the method cannot decide the project rules, so it returns
                // Failure at once after adding QueryFailed.
                if (oDsSchema == null || oDsSchema.Tables.Count < 1 || oDsSchema.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.AtpChanegManagement, (int)CMsgChangeManagement.QueryFailed, null, (int)MessageSeverity.Error));
                    blSucess = false;
                    return enRetVal;
                }

                int.TryParse(oDsSchema.Tables[0].Rows[0][CN_SETTINGS.IS_CR_REQ_PART].ToString(), out iCrReqPart);

                if (iCrMode == (int)CREATE_CR_MODE.Manual)
                {
                    // PROJECT_MANDATORY_FOR_CR is read only in manual mode, and only the value 1
                    // makes an order id required. For example, "0", an empty value or any text
                    // that is not a number leaves the order id optional.
                    int.TryParse(oDsSchema.Tables[0].Rows[0]["PROJECT_MANDATORY_FOR_CR"].ToString(), out iProject_Mandatory);
                    if (iProject_Mandatory == 1)
                    {
                        // When the project is mandatory, a missing or empty ORDER_ID adds an
                        // error. The checks below still run.
                        if (oDsInput.Tables[CONSTANTS.TABLE_INPUT_MAIN].Rows[0][CONSTANTS.COLUMN_ORDER_ID] == DBNull.Value
                          || oDsInput.Tables[CONSTANTS.TABLE_INPUT_MAIN].Rows[0][CONSTANTS.COLUMN_ORDER_ID].ToString().Length == 0)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.AtpChanegManagement,
                                                    (int)CMsgChangeManagement.QueryFailed,
                                                    null, (int)MessageSeverity.Error));
                            blSucess = false;
                        }
                    }

                    // A supplied ORDER_ID must first exist in ORDER_MASTER, matched by primary
                    // key. Then the project availability query runs for it.
                    if (oDsInput.Tables[CONSTANTS.TABLE_INPUT_MAIN].Rows[0][CONSTANTS.COLUMN_ORDER_ID] != DBNull.Value
                        && oDsInput.Tables[CONSTANTS.TABLE_INPUT_MAIN].Rows[0][CONSTANTS.COLUMN_ORDER_ID].ToString().Length > 0)
                    {
                        oDs = new DataSet();
                        // The order id text is passed with the INTEGER data type, so the lookup
                        // treats it as a number.
                        CSQLManager.MakeParm(ref oDs, "ORDER_ID", DBManager.DataTypes.INTEGER, oDsInput.Tables[CONSTANTS.TABLE_INPUT_MAIN].Rows[0][CONSTANTS.COLUMN_ORDER_ID].ToString(), DBManager.DBOperators.EqualTo);
                        if (oDBManager.GetRowCount(TABLES.ORDER_MASTER, ORDER_MASTER.PRIMARY_KEY, oDs) == 0)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.AtpChanegManagement,
                                                    (int)CMsgChangeManagement.ProjectIDnotexists,
                                                    null, (int)MessageSeverity.Error));
                            blSucess = false;
                        }

                        //======validate project availability =======//
                        oDsReprocess = new DataSet();
                        oParams = new List<string>();
                        // ObjectProjectDetails takes two positional parameters: an object id
                        // first, then the order id. The document branch below uses the same order.
                        oParams.Add(iObjectId.ToString());
                        oParams.Add(oDsInput.Tables[CONSTANTS.TABLE_INPUT_MAIN].Rows[0][CONSTANTS.COLUMN_ORDER_ID].ToString());
                        oDsReprocess = oDBManager.GetData(CSQLManager.GetSQL(Modules.AtpChanegManagement, (int)CQryChangeManagement.ObjectProjectDetails, oParams), false);
                        // A null result or a result with no tables is treated as a failed query. A
                        // table with zero rows means no matching project was found.
                        if (oDsReprocess == null || oDsReprocess.Tables.Count == 0)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.AtpChanegManagement,
                                                    (int)CMsgChangeManagement.QueryFailed,
                                                    null, (int)MessageSeverity.Error));
                            blSucess = false;
                        }
                        else if (oDsReprocess.Tables[0].Rows.Count == 0)//--------------NO MATCHING PROJECTS-------------
                        {
                            // When the project is mandatory, the manual variant of the not-found
                            // message is used. The extra "Prevalidatecp" argument is passed to
                            // Messages.Add with the message.
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.AtpChanegManagement, iProject_Mandatory == 1 ?
                                                    (int)CMsgChangeManagement.CrationProjNotFoundManual : (int)CMsgChangeManagement.CrationProjNotFound,
                                                    null, (int)MessageSeverity.Error), "Prevalidatecp");
                            blSucess = false;
                        }
                    }
                }

                // The object checks run only when INPUT_CR_OBJECTS exists and has rows. If it is
                // missing or empty, no object is validated.
                if (oDsInput.Tables.Contains("INPUT_CR_OBJECTS") && oDsInput.Tables["INPUT_CR_OBJECTS"] != null
                    && oDsInput.Tables["INPUT_CR_OBJECTS"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["INPUT_CR_OBJECTS"].Rows.Count; i++)
                    {
                        //Check for Object Existance
                        int.TryParse(oDsInput.Tables[CONSTANTS.TABLE_INPUT_CR_OBJECTS].Rows[i][CONSTANTS.COLUMN_OBJECT_ID].ToString(), out iObjectId);
                        // A non-numeric object id or type becomes 0 through TryParse, so the
                        // lookups below then run for id 0 or type 0.
                        int.TryParse(oDsInput.Tables[CONSTANTS.TABLE_INPUT_CR_OBJECTS].Rows[i][CONSTANTS.COLUMN_OBJECT_TYPE].ToString(), out iObjectType);
                        // An empty description is taken to mean the object does not exist. Even
                        // so, CanObjectCreateCR is still asked about the same row.
                        sObjectName = oTools.GetObjectDescription((Objects)iObjectType, iObjectId);
                        sObjectId = oTools.GetObjectDescription((Objects)iObjectType, false);
                        if (sObjectName.Length <= 0)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.AtpChanegManagement,
                                                    (int)CMsgChangeManagement.ObjectIDnotexists,
                                                    null, (int)MessageSeverity.Error));
                            blSucess = false;
                        }

                        // If CanObjectCreateCR says no, the type-specific checks for this row are
                        // skipped. This method adds no message of its own for that case.
                        if (!CanObjectCreateCR(iObjectId, iObjectType))
                        {
                            blSucess = false;
                        }
                        else
                        {
                            // Only Document, Bom and Part have further checks. Any other object
                            // type passes once the existence and CanObjectCreateCR checks are
                            // done.
                            switch (iObjectType)
                            {
                                case (int)Objects.Document:

                                    // If an order is given, the document must be linked to that
                                    // project. Unlike the project check above, this runs in every
                                    // CR mode.
                                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"] != DBNull.Value
                                    && oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString().Length > 0)
                                    {
                                        // check for project match strictly
                                        oDsReprocess = new DataSet();
                                        oParams = new List<string>();
                                        // The same two parameters as before, in the same order:
                                        // the current document's id, then the order id.
                                        oParams.Add(iObjectId.ToString());
                                        oParams.Add(oDsInput.Tables[CONSTANTS.TABLE_INPUT_MAIN].Rows[0][CONSTANTS.COLUMN_ORDER_ID].ToString());

                                        oDsReprocess = oDBManager.GetData(CSQLManager.GetSQL(Modules.AtpChanegManagement, (int)CQryChangeManagement.ObjectProjectDetails, oParams), false);
                                        if (oDsReprocess == null || oDsReprocess.Tables.Count == 0)
                                        {
                                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.Change,
                                                                    (int)CMsgChangeManagement.QueryFailed,
                                                                    null, (int)MessageSeverity.Error));
                                            blSucess = false;
                                        }
                                        else if (oDsReprocess.Tables[0].Rows.Count == 0)
                                        {
                                            // The message variant depends on iProject_Mandatory.
                                            // Outside manual mode that value is still -1, so the
                                            // non-manual message is chosen.
                                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.AtpChanegManagement, iProject_Mandatory == 1 ?
                                                                    (int)CMsgChangeManagement.CrationProjNotFoundManual : (int)CMsgChangeManagement.CrationProjNotFound,
                                                                    null, (int)MessageSeverity.Error), "Prevalidatecp");
                                            blSucess = false;
                                        }
                                    }

                                    oDs = new DataSet();
                                    CSQLManager.MakeParm(ref oDs, "IDOC_ID", DBManager.DataTypes.INTEGER, iObjectId.ToString(), DBManager.DBOperators.EqualTo);
                                    // Reset for each row so that a value read for an earlier
                                    // document is not reused. Once filled, it holds the order id
                                    // stored on this document in DOC_INFO, which may differ from
                                    // the ORDER_ID in the input.
                                    iOrderId = -1;
                                    if (oDBManager.GetFieldValue(TABLES.DOC_INFO, "ORDER_ID", ref iOrderId, oDs) == ReturnCode.Failure)
                                    {
                                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.Change,
                                                               (int)CMsgChangeManagement.QueryFailed,
                                                               null, (int)MessageSeverity.Error));
                                        blSucess = false;
                                    }
                                    ////Check if user has passed user rev no, new user rev no is missing in the document since user defined rev nos is created via LCS may available 
                                    ////to update HA version in document
                                    if (oDsInput.Tables[CONSTANTS.TABLE_INPUT_CR_OBJECTS].Rows[i][CONSTANTS.COLUMN_IS_LCS_USER_REV_NO_OVERRIDEN] != DBNull.Value
                                       && oDsInput.Tables[CONSTANTS.TABLE_INPUT_CR_OBJECTS].Rows[i][CONSTANTS.COLUMN_IS_LCS_USER_REV_NO_OVERRIDEN].ToString().Length > 0)
                                    {
                                        // Two combinations of the override flag clear blSucess
                                        // without adding a message. One is flag "0" with no next
                                        // LCS series and index "-1". The other is flag "1" with a
                                        // next LCS series and an index other than "-1". For
                                        // example, flag "0", series "" and index "-1" fails the
                                        // row silently.
                                        if (oDsInput.Tables[CONSTANTS.TABLE_INPUT_CR_OBJECTS].Rows[i][CONSTANTS.COLUMN_IS_LCS_USER_REV_NO_OVERRIDEN].ToString().Equals("0") //out side of LCS-PLM
                                            && oDsInput.Tables[CONSTANTS.TABLE_INPUT_CR_OBJECTS].Rows[i][CONSTANTS.COLUMN_NEXT_LCS_REV_SERIES_ID].ToString().Length <= 0
                                            && oDsInput.Tables[CONSTANTS.TABLE_INPUT_CR_OBJECTS].Rows[i][CONSTANTS.COLUMN_NEXT_USER_REV_NO_INDEX].ToString().Equals("-1"))//LCS internal signals for changing user defined rev nos                                    
                                        {
                                            blSucess = false;
                                        }
                                        else if (oDsInput.Tables[CONSTANTS.TABLE_INPUT_CR_OBJECTS].Rows[i][CONSTANTS.COLUMN_IS_LCS_USER_REV_NO_OVERRIDEN].ToString().Equals("1") //LCS-PLM
                                            && oDsInput.Tables[CONSTANTS.TABLE_INPUT_CR_OBJECTS].Rows[i][CONSTANTS.COLUMN_NEXT_LCS_REV_SERIES_ID].ToString().Length > 0
                                            && !oDsInput.Tables[CONSTANTS.TABLE_INPUT_CR_OBJECTS].Rows[i][CONSTANTS.COLUMN_NEXT_USER_REV_NO_INDEX].ToString().Equals("-1"))
                                        {
                                            blSucess = false;
                                        }

                                        // An empty next LCS series parses to 0, so this lookup
                                        // runs only for a positive series id together with the
                                        // index "-1".
                                        int.TryParse(oDsInput.Tables[CONSTANTS.TABLE_INPUT_CR_OBJECTS].Rows[i][CONSTANTS.COLUMN_NEXT_LCS_REV_SERIES_ID].ToString(), out iLCSReviseSeriesId);
                                        if (iLCSReviseSeriesId > 0 && oDsInput.Tables[CONSTANTS.TABLE_INPUT_CR_OBJECTS].Rows[i][CONSTANTS.COLUMN_NEXT_USER_REV_NO_INDEX].ToString().Equals("-1"))//internal signal when LCS changes user defined rev nos
                                        {
                                            oDs = new DataSet();
                                            CSQLManager.MakeParm(ref oDs, "REV_SERIES_ID", DBManager.DataTypes.INTEGER, iLCSReviseSeriesId.ToString(), DBManager.DBOperators.EqualTo);
                                            // Both conditions go into one parameter set, so a row
                                            // in REV_SERIES_DTL_MSTR must match the series and the
                                            // internal revision number together.
                                            CSQLManager.MakeParm(ref oDs, "INTERNAL_REV_NO", DBManager.DataTypes.STRING, oDsInput.Tables[CONSTANTS.TABLE_INPUT_CR_OBJECTS].Rows[i][CONSTANTS.COLUMN_NEXT_USER_REV_NO_INDEX].ToString(), DBManager.DBOperators.EqualTo);
                                            if (oDBManager.GetRowCount(TABLES.REV_SERIES_DTL_MSTR, REV_SERIES_DTL_MSTR.INTERNAL_REV_NO, oDs) == 0)
                                            {
                                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.AtpChanegManagement,
                                                                        (int)CMsgChangeManagement.RevSeriesandRevNoNotexists,
                                                                        null, (int)MessageSeverity.Error));
                                                blSucess = false;
                                            }
                                        }

                                        // This runs only when a next LCS code is given, after
                                        // trimming, and the next user revision index is neither
                                        // empty nor "-1". It tries to find the revision series for
                                        // that code.
                                        if (oDsInput.Tables[CONSTANTS.TABLE_INPUT_CR_OBJECTS].Rows[i][CONSTANTS.COLUMN_NEXT_LCS_CODE] != DBNull.Value &&
                                            oDsInput.Tables[CONSTANTS.TABLE_INPUT_CR_OBJECTS].Rows[i][CONSTANTS.COLUMN_NEXT_LCS_CODE].ToString().Trim().Length > 0
                                            && oDsInput.Tables[CONSTANTS.TABLE_INPUT_CR_OBJECTS].Rows[i][CONSTANTS.COLUMN_NEXT_USER_REV_NO_INDEX].ToString().Length > 0
                                            && !oDsInput.Tables[CONSTANTS.TABLE_INPUT_CR_OBJECTS].Rows[i][CONSTANTS.COLUMN_NEXT_USER_REV_NO_INDEX].ToString().Equals("-1"))//internal signal when LCS changes user defined rev nos
                                        {
                                            oDs = new DataSet();
                                            sLcsCode = oDsInput.Tables[CONSTANTS.TABLE_INPUT_CR_OBJECTS].Rows[i][CONSTANTS.COLUMN_NEXT_LCS_CODE].ToString().Trim();
                                            CSQLManager.MakeParm(ref oDs, "STATUS_CODE", DBManager.DataTypes.STRING, sLcsCode, DBManager.DBOperators.EqualTo);
                                            // Cleared before each lookup, so the fallback below
                                            // runs unless the ORDER_LCS lookup succeeds.
                                            blIsValidLcsCode = false;

                                            if (iObjectId > 0)
                                            {
                                                // Adds the document's own order id from DOC_INFO to
                                                // the status-code filter. This looks up the series
                                                // the order has configured for that code.
                                                CSQLManager.MakeParm(ref oDs, "ORDER_ID", DBManager.DataTypes.INTEGER, iOrderId.ToString(), DBManager.DBOperators.EqualTo);
                                                if (oDBManager.GetFieldValue(TABLES.ORDER_LCS, ORDER_LCS.COLUMN_REV_SERIES_ID, ref iNEXT_LCS_REV_SERIES_ID, oDs) == ReturnCode.Success)
                                                {
                                                    blIsValidLcsCode = true;
                                                }
                                            }

                                            if (!blIsValidLcsCode)
                                            {
                                                // Fallback: the series is looked up in
                                                // LIFECYCLE_STATUS_MASTER by status code alone. Its
                                                // return code is not checked.
                                                oDs = new DataSet();
                                                sLcsCode = oDsInput.Tables[CONSTANTS.TABLE_INPUT_CR_OBJECTS].Rows[i][CONSTANTS.COLUMN_NEXT_LCS_CODE].ToString().Trim();
                                                CSQLManager.MakeParm(ref oDs, "STATUS_CODE", DBManager.DataTypes.STRING, sLcsCode, DBManager.DBOperators.EqualTo);
                                                oDBManager.GetFieldValue(TABLES.LIFECYCLE_STATUS_MASTER, LIFECYCLE_STATUS_MASTER.REV_SERIES_ID, ref iNEXT_LCS_REV_SERIES_ID, oDs);
                                            }

                                        }
                                    }

                                    // A given next LCS code must exist in LIFECYCLE_STATUS_MASTER.
                                    // This check is untrimmed and runs even when no override flag
                                    // is supplied.
                                    if (oDsInput.Tables[CONSTANTS.TABLE_INPUT_CR_OBJECTS].Rows[i][CONSTANTS.COLUMN_NEXT_LCS_CODE] != DBNull.Value
                                        && oDsInput.Tables[CONSTANTS.TABLE_INPUT_CR_OBJECTS].Rows[i][CONSTANTS.COLUMN_NEXT_LCS_CODE].ToString().Length > 0)
                                    {
                                        oDs = new DataSet();
                                        sLcsCode = oDsInput.Tables[CONSTANTS.TABLE_INPUT_CR_OBJECTS].Rows[i][CONSTANTS.COLUMN_NEXT_LCS_CODE].ToString();
                                        CSQLManager.MakeParm(ref oDs, "STATUS_CODE", DBManager.DataTypes.STRING, oDsInput.Tables[CONSTANTS.TABLE_INPUT_CR_OBJECTS].Rows[i][CONSTANTS.COLUMN_NEXT_LCS_CODE].ToString(), DBManager.DBOperators.EqualTo);
                                        if (oDBManager.GetRowCount(TABLES.LIFECYCLE_STATUS_MASTER, LIFECYCLE_STATUS_MASTER.STATUS_CODE, oDs) == 0)
                                        {
                                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.AtpChanegManagement,
                                                                    (int)CMsgChangeManagement.LCSCodeDoesnotexists,
                                                                    null, (int)MessageSeverity.Error));
                                            blSucess = false;
                                        }
                                        else if (iOrderId > 0)
                                        {
                                            // If the document's order has any ORDER_LCS rows, the
                                            // code must be one of them. For example, if order 42
                                            // lists codes A and B, code C is rejected. If the
                                            // order has no ORDER_LCS rows at all, any code found
                                            // in the master table passes.
                                            oDs = new DataSet();
                                            CSQLManager.MakeParm(ref oDs, ORDER_LCS.COLUMN_ORDER_ID, DBManager.DataTypes.INTEGER, iOrderId.ToString(), DBManager.DBOperators.EqualTo);
                                            if (oDBManager.GetRowCount(TABLES.ORDER_LCS, ORDER_LCS.COLUMN_ORDER_ID, oDs) > 0)
                                            {
                                                oDs = new DataSet();
                                                CSQLManager.MakeParm(ref oDs, ORDER_LCS.COLUMN_ORDER_ID, DBManager.DataTypes.INTEGER, iOrderId.ToString(), DBManager.DBOperators.EqualTo);
                                                CSQLManager.MakeParm(ref oDs, "STATUS_CODE", DBManager.DataTypes.STRING, sLcsCode, DBManager.DBOperators.EqualTo);
                                                if (oDBManager.GetRowCount(TABLES.ORDER_LCS, ORDER_LCS.COLUMN_ORDER_ID, oDs) < 1)
                                                {
                                                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.AtpChanegManagement,
                                                                           (int)CMsgChangeManagement.LCSProjectRleationDoesnotexists,
                                                                           null, (int)MessageSeverity.Error));
                                                    blSucess = false;
                                                    enRetVal = ReturnCode.Failure;    
                                                }
                                            }
                                        }
                                    }

                                    // Reads the document's revision series, user revision series,
                                    // user revision index and value, and status. These details
                                    // drive the remaining document checks.
                                    oDsSchema = new DataSet();
                                    oParams = new List<string>();
                                    oParams.Add(oDsInput.Tables[CONSTANTS.TABLE_INPUT_CR_OBJECTS].Rows[i][CONSTANTS.COLUMN_OBJECT_ID].ToString());
                                    oDsSchema = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Change, (int)CQryChange.DocumentDetails, oParams),
                                        CONSTANTS.DOC_REV_SERIES_ID + "," + CONSTANTS.DOC_USER_REV_SERIES_ID + "," + CONSTANTS.DOC_USER_REV_NO_INDEX + "," + CONSTANTS.DOC_USER_REV_NO_VALUE + "," + CONSTANTS.DOC_DOC_STATUS), false);
                                    // Without these details, none of the revision,
                                    // multiple-revision, released-status or fast-track checks run
                                    // for this document.
                                    if (oDsSchema == null || oDsSchema.Tables.Count < 1 || oDsSchema.Tables[0].Rows.Count < 1)
                                    {
                                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.AtpChanegManagement,
                                                                (int)CMsgChangeManagement.DetailsReadFailed,
                                                                null, (int)MessageSeverity.Error));
                                        blSucess = false;
                                    }
                                    else
                                    {
                                        // The revision checks run only if at least one of the two
                                        // next indexes, internal or user-defined, is supplied.
                                        if (oDsInput.Tables["INPUT_CR_OBJECTS"].Rows[i]["NEXT_REV_NO_INDEX"] != DBNull.Value && oDsInput.Tables[CONSTANTS.TABLE_INPUT_CR_OBJECTS].Rows[i]["NEXT_REV_NO_INDEX"].ToString().Length > 0
                                            || (oDsInput.Tables["INPUT_CR_OBJECTS"].Rows[i]["NEXT_USER_REV_NO_INDEX"] != DBNull.Value && oDsInput.Tables[CONSTANTS.TABLE_INPUT_CR_OBJECTS].Rows[i]["NEXT_USER_REV_NO_INDEX"].ToString().Length > 0))
                                        {
                                            //Validate Next Revision Index

                                            if (oDsSchema.Tables[0].Rows[0][CONSTANTS.DOC_REV_SERIES_ID].ToString().Length > 0
                                                  && oDsInput.Tables[CONSTANTS.TABLE_INPUT_CR_OBJECTS].Rows[i][CONSTANTS.COLUMN_NEXT_REV_NO_INDEX].ToString().Length > 0)
                                            {
                                                // The next internal revision index must exist in the
                                                // document's own revision series in
                                                // REV_SERIES_DTL_MSTR. It is checked only when both
                                                // the series and the index are present.
                                                oDs = new DataSet();
                                                CSQLManager.MakeParm(ref oDs, "REV_SERIES_ID", DBManager.DataTypes.INTEGER, oDsSchema.Tables[0].Rows[0][CONSTANTS.DOC_REV_SERIES_ID].ToString(), DBManager.DBOperators.EqualTo);
                                                CSQLManager.MakeParm(ref oDs, "INTERNAL_REV_NO", DBManager.DataTypes.STRING, oDsInput.Tables[CONSTANTS.TABLE_INPUT_CR_OBJECTS].Rows[i][CONSTANTS.COLUMN_NEXT_REV_NO_INDEX].ToString(), DBManager.DBOperators.EqualTo);
                                                if (oDBManager.GetRowCount(TABLES.REV_SERIES_DTL_MSTR, REV_SERIES_DTL_MSTR.INTERNAL_REV_NO, oDs) == 0)
                                                {
                                                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.AtpChanegManagement,
                                                                            (int)CMsgChangeManagement.RevSeriesandRevNoNotexists,
                                                                            null, (int)MessageSeverity.Error));
                                                    blSucess = false;
                                                }
                                            }


                                            // IS_LCS_USER_REV_NO_OVERRIDEN is parsed into this
                                            // field. A value of 1 skips the user-defined revision
                                            // check below.
                                            int.TryParse(oDsInput.Tables[CONSTANTS.TABLE_INPUT_CR_OBJECTS].Rows[i][CONSTANTS.COLUMN_IS_LCS_USER_REV_NO_OVERRIDEN].ToString(), out iIS_IMPACT_ANALYSIS_REQ);
                                            if (oDsInput.Tables[CONSTANTS.TABLE_INPUT_CR_OBJECTS].Rows[i][CONSTANTS.COLUMN_NEXT_USER_REV_NO_INDEX].ToString().Length > 0 &&
                                                !oDsInput.Tables[CONSTANTS.TABLE_INPUT_CR_OBJECTS].Rows[i][CONSTANTS.COLUMN_NEXT_USER_REV_NO_INDEX].ToString().Equals("-1")
                                                && iIS_IMPACT_ANALYSIS_REQ != 1)
                                            {
                                                oDs = new DataSet();
                                                // The series for the user revision is chosen in
                                                // order. A positive NEXT_LCS_REV_SERIES_ID is used
                                                // first, then the document's USER_REV_SERIES_ID,
                                                // then its REV_SERIES_ID. For example, "7" uses
                                                // series 7, while "" with a user series of 3 uses
                                                // series 3. Text that is not a number makes
                                                // Convert.ToInt32 throw, which goes to the catch
                                                // block.
                                                if (oDsInput.Tables[CONSTANTS.TABLE_INPUT_CR_OBJECTS].Rows[i][CONSTANTS.COLUMN_NEXT_LCS_REV_SERIES_ID].ToString().Length > 0
                                                    && Convert.ToInt32(oDsInput.Tables[CONSTANTS.TABLE_INPUT_CR_OBJECTS].Rows[i][CONSTANTS.COLUMN_NEXT_LCS_REV_SERIES_ID].ToString()) > 0)
                                                {
                                                    CSQLManager.MakeParm(ref oDs, CONSTANTS.DOC_REV_SERIES_ID, DBManager.DataTypes.INTEGER, oDsInput.Tables[CONSTANTS.TABLE_INPUT_CR_OBJECTS].Rows[i][CONSTANTS.COLUMN_NEXT_LCS_REV_SERIES_ID].ToString(), DBManager.DBOperators.EqualTo);
                                                }
                                                else if (oDsSchema.Tables[0].Rows[0][CONSTANTS.DOC_USER_REV_SERIES_ID].ToString().Length > 0)
                                                {
                                                    CSQLManager.MakeParm(ref oDs, CONSTANTS.DOC_REV_SERIES_ID, DBManager.DataTypes.INTEGER, oDsSchema.Tables[0].Rows[0][CONSTANTS.DOC_USER_REV_SERIES_ID].ToString(), DBManager.DBOperators.EqualTo);
                                                }
                                                else
                                                {
                                                    CSQLManager.MakeParm(ref oDs, CONSTANTS.DOC_REV_SERIES_ID, DBManager.DataTypes.STRING, oDsSchema.Tables[0].Rows[0][CONSTANTS.DOC_REV_SERIES_ID].ToString(), DBManager.DBOperators.EqualTo);
                                                }
                                                // Whichever series was chosen, the next user
                                                // revision index must exist as an INTERNAL_REV_NO in
                                                // that series.
                                                CSQLManager.MakeParm(ref oDs, "INTERNAL_REV_NO", DBManager.DataTypes.STRING, oDsInput.Tables[CONSTANTS.TABLE_INPUT_CR_OBJECTS].Rows[i][CONSTANTS.COLUMN_NEXT_USER_REV_NO_INDEX].ToString(), DBManager.DBOperators.EqualTo);
                                                if (oDBManager.GetRowCount(TABLES.REV_SERIES_DTL_MSTR, REV_SERIES_DTL_MSTR.INTERNAL_REV_NO, oDs) == 0)
                                                {
                                                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.AtpChanegManagement,
                                                                            (int)CMsgChangeManagement.UserdefinedRevisionnotexists,
                                                                            null, (int)MessageSeverity.Error));
                                                    blSucess = false;
                                                }
                                            }
                                        }

                                        //Check for user appicable rev dependency
                                        oParams = new List<string>();
                                        //WSPRO:3551 PARAMETERISED
                                        oParams.Add(oDsInput.Tables["INPUT_CR_OBJECTS"].Rows[i]["OBJECT_ID"].ToString());
                                        // Document-type details decide whether several revisions
                                        // of a document may exist. If the query returns no row,
                                        // the multiple-revision checks are skipped without an
                                        // error.
                                        oDsReprocess = new DataSet();
                                        oDsReprocess = oDBManager.GetData(CSQLManager.GetSQL(Modules.Change, (int)CQryChange.DocTypeDtls, oParams), false);
                                        if (oDsReprocess != null && oDsReprocess.Tables.Count > 0 && oDsReprocess.Tables[0].Rows.Count > 0)
                                        {
                                            // Only when ALLOW_MULT_DOC_REV is anything other than
                                            // "1" must the next user revision value be new.
                                            if (!(oDsReprocess.Tables[0].Rows[0]["ALLOW_MULT_DOC_REV"].ToString().Equals("1")))
                                            {
                                                // If both the next user revision value and its index
                                                // are given, the value must differ from the
                                                // document's current USER_REV_NO_VALUE, and
                                                // IsUserRevisionExits must not report it as already
                                                // used. Both cases add the same message.
                                                if ((oDsInput.Tables["INPUT_CR_OBJECTS"].Rows[i]["NEXT_USER_REV_NO_VALUE"].ToString().Length > 0) &&
                                                    (oDsInput.Tables[CONSTANTS.TABLE_INPUT_CR_OBJECTS].Rows[i]["NEXT_USER_REV_NO_INDEX"].ToString().Length > 0))
                                                {
                                                    if (oDsInput.Tables["INPUT_CR_OBJECTS"].Rows[i]["NEXT_USER_REV_NO_VALUE"].ToString() == oDsSchema.Tables[0].Rows[0]["USER_REV_NO_VALUE"].ToString())
                                                    {
                                                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.AtpChanegManagement,
                                                                                (int)CMsgChangeManagement.NextUserRevNoandUserRevNoValuesame,
                                                                                null, (int)MessageSeverity.Error));
                                                        blSucess = false;
                                                    }
                                                    else
                                                    {
                                                        CDocument objDocument = new CDocument(ref moBaton);
                                                        // The object id is converted with Convert.ToInt32,
                                                        // which throws on text that is not a number and so
                                                        // ends in the catch block.
                                                        if (objDocument.IsUserRevisionExits(Convert.ToInt32(oDsInput.Tables["INPUT_CR_OBJECTS"].Rows[i]["OBJECT_ID"].ToString()), oDsInput.Tables[CONSTANTS.TABLE_INPUT_CR_OBJECTS].Rows[i]["NEXT_USER_REV_NO_VALUE"].ToString()))
                                                        {
                                                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.AtpChanegManagement,
                                                                                        (int)CMsgChangeManagement.NextUserRevNoandUserRevNoValuesame,
                                                                                        null, (int)MessageSeverity.Error));
                                                            blSucess = false;
                                                        }
                                                    }
                                                }
                                                else if (oDsInput.Tables[CONSTANTS.TABLE_INPUT_MAIN].Rows[0][CONSTANTS.COLUMN_CR_MODE].ToString().Equals(((int)CREATE_CR_MODE.Manual).ToString()))
                                                {
                                                    // In manual mode, leaving out the next user revision
                                                    // value or its index for such a document type is
                                                    // itself an error. In other modes it passes.
                                                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.AtpChanegManagement,
                                                                            (int)CMsgChangeManagement.MultipleRevisionAllowed,
                                                                            null, (int)MessageSeverity.Error));
                                                    blSucess = false;
                                                }
                                            }
                                        }

                                        // The document must be in Released status. The status text
                                        // is compared with the integer value of DocStatus.Released
                                        // written as text.
                                        if (!oDsSchema.Tables[0].Rows[0][CONSTANTS.DOC_DOC_STATUS].ToString().Equals(((int)DocStatus.Released).ToString()))
                                        {
                                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.AtpChanegManagement,
                                                                   (int)CMsgChangeManagement.DocumentnotinReleasedstate,
                                                                   null, (int)MessageSeverity.Error));
                                            blSucess = false;
                                        }

                                        //Check for Fast/Standard Track
                                        if (oDsInput.Tables[CONSTANTS.TABLE_INPUT_MAIN].Rows[0][CONSTANTS.COLUMN_CR_MODE].ToString().Equals(((int)CREATE_CR_MODE.Manual).ToString()))
                                        {
                                            // Manual mode only: the document type must allow
                                            // fast-track revisions. FAST_TRACK_REVISABLE = "0"
                                            // rejects it, and no row at all adds
                                            // DocTypeDetailsMissing.
                                            oDs = new DataSet();
                                            oParams = new List<string>();
                                            //WSPRO:3551 PARAMETERISED
                                            oParams.Add(oDsInput.Tables["INPUT_CR_OBJECTS"].Rows[i]["OBJECT_ID"].ToString());
                                            oDs = oDBManager.GetData(CSQLManager.GetSQL(Modules.AtpChanegManagement, (int)CQryChangeManagement.DocumentNameDetails, oParams), false);
                                            if (oDs == null || oDs.Tables.Count < 1 || oDs.Tables[0].Rows.Count < 1)
                                            {
                                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.AtpChanegManagement,
                                                                       (int)CMsgChangeManagement.DocTypeDetailsMissing,
                                                                       null, (int)MessageSeverity.Error));
                                                blSucess = false;
                                            }

                                            else if (oDs.Tables[0].Rows[0]["FAST_TRACK_REVISABLE"].ToString().Equals("0"))
                                            {
                                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.AtpChanegManagement,
                                                                       (int)CMsgChangeManagement.CRIDIgnoredasfasttrackrevisionsarenotallowedforthedoctype,
                                                                       null, (int)MessageSeverity.Error));
                                                blSucess = false;
                                            }
                                        }
                                    }

                                    // The document checks are complete. Errors from them show up
                                    // only through blSucess and the baton's messages.
                                    break;

                                case (int)Objects.Bom:
                                    // The BOM's status and RUN_ID are read by object id. If no row
                                    // comes back, bomMasterFailed is added.
                                    oDs = new DataSet();
                                    oParams = new List<string>();
                                    //Only approved BOMs can be revised
                                    oParams.Add(oDsInput.Tables["INPUT_CR_OBJECTS"].Rows[i]["OBJECT_ID"].ToString());
                                    oDs = oDBManager.GetData(CSQLManager.GetSQL(Modules.AtpChanegManagement, (int)CQryChangeManagement.bomStatus, oParams), false);
                                    if (oDs == null || oDs.Tables.Count < 1 || oDs.Tables[0].Rows.Count < 1)
                                    {
                                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.AtpChanegManagement,
                                                                (int)CMsgChangeManagement.bomMasterFailed,
                                                                null, (int)MessageSeverity.Error));
                                        blSucess = false;
                                    }
                                    else
                                    {
                                        // Only a BOM in Approved status may be revised, matched as
                                        // the text of the enum's integer value.
                                        if (!oDs.Tables[0].Rows[0]["BOM_STATUS"].ToString().Equals(((int)BomStatus.Approved).ToString()))
                                        {
                                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.AtpChanegManagement,
                                                                    (int)CMsgChangeManagement.invalidbomStatus,
                                                                    null, (int)MessageSeverity.Error));
                                            blSucess = false;
                                        }

                                        // A non-empty RUN_ID together with InDevelopment status
                                        // adds a second message about a CR already in progress.
                                        // Such a BOM has also failed the Approved check, so both
                                        // messages appear.
                                        if (!oDs.Tables[0].Rows[0]["RUN_ID"].ToString().Equals(string.Empty))
                                        {
                                            if (oDs.Tables[0].Rows[0]["BOM_STATUS"].ToString().Equals(((int)BomStatus.InDevelopment).ToString()))
                                            {
                                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.AtpChanegManagement,
                                                                        (int)CMsgChangeManagement.CROngoingByUnlockedCRIDkindlytryagainafterapprovalorrejection,
                                                                        null, (int)MessageSeverity.Error));
                                                blSucess = false;
                                            }
                                        }
                                    }
                                    break;

                                case (int)Objects.Part:
                                    // Parts follow the same pattern as BOMs: read the status and
                                    // RUN_ID, require Approved, and look at RUN_ID for work
                                    // already in progress.
                                    oDs = new DataSet();
                                    oParams = new List<string>();
                                    //Only approved parts can be revised
                                    //WSPRO:3551 PARAMETERISED
                                    oParams.Add(oDsInput.Tables["INPUT_CR_OBJECTS"].Rows[i]["OBJECT_ID"].ToString());
                                    oDs = oDBManager.GetData(CSQLManager.GetSQL(Modules.AtpChanegManagement, (int)CQryChangeManagement.PartStatus, oParams), false);
                                    if (oDs == null || oDs.Tables.Count < 1 || oDs.Tables[0].Rows.Count < 1)
                                    {
                                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.AtpChanegManagement,
                                                                (int)CMsgChangeManagement.QueryFailed,
                                                                null, (int)MessageSeverity.Error));
                                        blSucess = false;
                                    }
                                    else
                                    {
                                        if (!oDs.Tables[0].Rows[0]["PART_STATUS"].ToString().Equals(((int)PartStatus.Approved).ToString()))
                                        {
                                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.AtpChanegManagement,
                                                                    (int)CMsgChangeManagement.invalidPartStatus,
                                                                    null, (int)MessageSeverity.Error));
                                            blSucess = false;
                                        }

                                        if (!oDs.Tables[0].Rows[0]["RUN_ID"].ToString().Equals(string.Empty))
                                        {
                                            if (oDs.Tables[0].Rows[0]["PART_STATUS"].ToString().Equals(((int)BomStatus.InDevelopment).ToString()))
                                            {
                                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.AtpChanegManagement,
                                                                        (int)CMsgChangeManagement.CROngoingByUnlockedCRIDkindlytryagainafterapprovalorrejection,
                                                                        null, (int)MessageSeverity.Error));
                                                blSucess = false;
                                            }
                                        }
                                    }
                                    break;
                            }
                        }

                    }
                }



                // Each request row is checked on its own. Rows with no cause code skip the
                // cause-code check, but every row still has to match an object row.
                if (oDsInput.Tables.Contains("INPUT_CR_REQUESTS") && oDsInput.Tables["INPUT_CR_REQUESTS"] != null && oDsInput.Tables["INPUT_CR_REQUESTS"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["INPUT_CR_REQUESTS"].Rows.Count; i++)
                    {
                        if (oDsInput.Tables["INPUT_CR_REQUESTS"].Rows[i][CONSTANTS.COLUMN_CAUSE_CODE].ToString().Length > 0)
                        {
                            oDs = new DataSet();
                            // A non-numeric cause code parses to 0, so CAUSE_CODE_MSTR is then
                            // searched for code 0.
                            int.TryParse(oDsInput.Tables["INPUT_CR_REQUESTS"].Rows[i][CONSTANTS.COLUMN_CAUSE_CODE].ToString(), out iReasonCode);
                            CSQLManager.MakeParm(ref oDs, CAUSE_CODE_MSTR.COLUMN_CAUSE_CODE, DBManager.DataTypes.INTEGER, iReasonCode.ToString(), DBManager.DBOperators.EqualTo);
                            if (oDBManager.GetRowCount(TABLES.CAUSE_CODE_MSTR, CAUSE_CODE_MSTR.PRIMARY_KEY, oDs) == 0)
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.AtpChanegManagement,
                                                        (int)CMsgChangeManagement.ReasonCodeDoesnotexists,
                                                        null, (int)MessageSeverity.Error));
                                blSucess = false;
                            }
                        }
                        // The filter is built from the request's OBJECT_ID and OBJECT_TYPE values.
                        // If no row of INPUT_CR_OBJECTS matches, the request is not tied to any
                        // submitted object and an error is added.
                        if (oDsInput.Tables[CONSTANTS.TABLE_INPUT_CR_OBJECTS].Select("OBJECT_ID=" + oDsInput.Tables["INPUT_CR_REQUESTS"].Rows[i]["OBJECT_ID"] + "AND OBJECT_TYPE=" + oDsInput.Tables["INPUT_CR_REQUESTS"].Rows[i]["OBJECT_TYPE"]).Length == 0)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.AtpChanegManagement,
                                                    (int)CMsgChangeManagement.ObjectIDandTypenotmechwithCRObjectdetails,
                                                    null, (int)MessageSeverity.Error));
                            blSucess = false;
                        }
                    }
                }


                oCus = new CCustomProperties(ref moBaton);

                oDsMain = new DataSet();
                // The empty schema from GetSchemaSaveCustomProperties is filled below with one
                // main row and one row per custom property. The tables INPUT_MAIN and
                // INPUT_PROPERTIES are expected to exist in it.
                oDsMain = oCus.GetSchemaSaveCustomProperties();
                if (oDsMain == null && oDsMain.Tables.Count < 2)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.AtpChanegManagement, (int)CMsgChangeManagement.InvalidCreateCrInput, oParams, (int)MessageSeverity.Error));
                    blSucess = false;
                }

                oDs = new DataSet();
                // The genealogy key for the CR object type is read from GENEALOGY and stored as
                // the OBJECT_ID of the main row, so the properties are validated against the CR
                // type as a whole.
                CSQLManager.MakeParm(ref oDs, GENEALOGY.COLUMN_OBJECT, DBManager.DataTypes.INTEGER, ((int)Objects.CR).ToString(), DBManager.DBOperators.EqualTo);
                if (oDBManager.GetFieldValue(TABLES.GENEALOGY, GENEALOGY.COLUMN_GENO_KEY, ref iGenoKey, oDs) != ReturnCode.Success)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.AtpChanegManagement,
                                           (int)CMsgChangeManagement.GENOKeyNotFound,
                                           null, (int)MessageSeverity.Error));
                    blSucess = false;
                }
                //INSERT THE MAIN DESC PARAMETERS INTO INPUT_MAIN
                odr = oDsMain.Tables["INPUT_MAIN"].NewRow();
                // The main row takes the caller's PROCESS_ID, the genealogy key as object id, WORK
                // as object type, and no revision number.
                odr[CONSTANTS.COLUMN_PROCESS_ID] = oDsInput.Tables["INPUT_MAIN"].Rows[0][CONSTANTS.COLUMN_PROCESS_ID];
                odr[CONSTANTS.COLUMN_OBJECT_ID] = iGenoKey;
                odr[CONSTANTS.COLUMN_OBJECT_TYPE] = (int)ENUM_TYPE.WORK;
                odr[CONSTANTS.COLUMN_OBJECT_REV_NO] = DBNull.Value;

                oDsMain.Tables["INPUT_MAIN"].Rows.Add(odr);

                //INSERT THE CUSTOM PROPERTIES INT INPUT_PROPERTIES
                if (oDsInput.Tables["CR_CUSTOM_PROPERTY"] != null && oDsInput.Tables["CR_CUSTOM_PROPERTY"].Rows.Count > 0)
                {
                    // Each CR_CUSTOM_PROPERTY row becomes one INPUT_PROPERTIES row under the same
                    // PROCESS_ID. The field and value are copied as strings, while LOV_ID is
                    // copied as it is, so DBNull stays DBNull. If the table is missing, the
                    // indexer returns null and this block is skipped.
                    for (int i = 0; i < oDsInput.Tables["CR_CUSTOM_PROPERTY"].Rows.Count; i++)
                    {
                        odr = oDsMain.Tables["INPUT_PROPERTIES"].NewRow();
                        odr[CONSTANTS.COLUMN_PROCESS_ID] = oDsInput.Tables["INPUT_MAIN"].Rows[0][CONSTANTS.COLUMN_PROCESS_ID];
                        odr[CONSTANTS.COLUMN_CHAR_FIELD] = oDsInput.Tables["CR_CUSTOM_PROPERTY"].Rows[i][CONSTANTS.COLUMN_CHAR_FIELD].ToString();
                        odr[CONSTANTS.COLUMN_CHAR_VALUE] = oDsInput.Tables["CR_CUSTOM_PROPERTY"].Rows[i][CONSTANTS.COLUMN_CHAR_VALUE].ToString();
                        odr[CONSTANTS.COLUMN_LOV_ID] = oDsInput.Tables["CR_CUSTOM_PROPERTY"].Rows[i][CONSTANTS.COLUMN_LOV_ID];

                        oDsMain.Tables[CONSTANTS.TABLE_INPUT_PROPERTIES].Rows.Add(odr);
                    }
                    // Marks all added rows as unchanged. This runs only when at least one property
                    // row was added.
                    oDsMain.AcceptChanges();
                }

                // Passed by reference, so ValidateSaveCustomProperties can change oDsMain. A
                // Failure result only clears blSucess.
                if (oCus.ValidateSaveCustomProperties(ref oDsMain) == ReturnCode.Failure)
                {
                    blSucess = false;
                }

                // Success is set here only if none of the checks above cleared blSucess. Any
                // earlier return or exception leaves Failure in place.
                if (blSucess)
                    enRetVal = ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // Messages added before the exception stay on the baton, and the exception's
                // message text is added as a parameter of the Unknown message.
                enRetVal = ReturnCode.Failure;
                objectKeys = new List<string>();
                objectKeys.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.AtpChanegManagement,
                                 (int)CMsgChangeManagement.Unknown,
                                 objectKeys, (int)MessageSeverity.Error));
            }
            finally
            {
                // The finally block also runs on each early return, so the exit diagnosis is
                // recorded on every path, matching the entry recorded at the start.
                oDiag.WrenchDiagnosis(DiagnosisTrigger.BizLogicExit);
                oDiag = null;
                oDBManager = null;

                oCus = null;

                // Only the local reference is cleared. The caller's DataSet is not affected.
                oDsInput = null;
                oDsMain = null;
                odr = null;
                oDs = null;
                oDsSchema = null;
                oDsReprocess = null;
                oParams = null;
                objectKeys = null;

                sQuery = null;
                sObjectName = null;
                sLcsCode = null;

                oTools = null;
            }
            // The value set by the try or catch block. Early returns inside the try block have
            // already returned Failure.
            return enRetVal;
        }
    }
}
