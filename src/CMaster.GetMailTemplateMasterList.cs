/*
 * Validates create, modify and delete requests for mail templates and reads template headers and
 * their detail rows. ValidateManageMailTemplateMaster checks the header, per-operation write
 * access for non-admin users, required code or ID, code uniqueness and each detail row's property,
 * and adds one message to moBaton.Messages per failed check. It returns Successful only when no
 * check failed. GetMailTemplateMasterList and GetMailTemplateMasterDetails require read access and
 * take an optional MAIL_TEMPLATE_ID from the first request property. They put one or two named SQL
 * statements in a dictionary and run them in a single GetData call. All three methods share
 * moBaton for login, messages and diagnostics, and wrap their work in Entry and Exit diagnosis
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_DataContract.Master;
using Wrench_FileManager;
using Wrench_SQLBank;
using Wrench_MessageBank;

using static System.Collections.Specialized.BitVector32;
using Wrench_Radar;
using System.Web;
using System.Web.UI;
using static Wrench_Shared.CEnumerator.Masters;
using System.Net.Mail;
using Microsoft.Exchange.WebServices.Data;
using Wrench_DataContract.Utilities;


namespace PelvaNix
{
    public partial class CMaster
    {

        #region "MailTemplateMaster"
        /// <summary>
        /// Runs every applicable check instead of stopping at the first failure, so one call can
        /// report several problems; the early returns are the missing-header and permission cases.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageMailTemplateMaster(MailTemplateMaster oMailTemplateMaster)
        {
            // Starts as RetObject and changes only at the end, so every early return and every
            // caught exception reports RetObject.
            CEnumerator.ReturnCode renValidate = CEnumerator.ReturnCode.RetObject;
            CDiagnostics moDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager moDBMgr = new CDBManager(ref moBaton);
            CTools moUtils = new CTools(ref moBaton);
            CSecurity moSecurity = new CSecurity(ref moBaton);
            CDocument moDocument = new CDocument(ref moBaton);
            DataSet mrst = new DataSet();
            DataSet mrstMailTmplProps = new DataSet();
            DataSet mrstCustomProps = new DataSet();
            List<string> lsValues = null;
            List<string> lsAllValues = new List<string>();
            string msTemplateCode = string.Empty;
            bool mbIsSuccess = true;
            // Sentinel -1 until a template ID is known; MODIFY sets it only after the row is
            // confirmed, DELETE sets it lower down, and it is then used as a query parameter.
            int temp = -1;
            List<string> lsParentMessageVariable = null;

            try
            {
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // A missing header adds message 2 and returns at once, before the security check,
                // because every later step reads the header.
                if (oMailTemplateMaster.mailTemplateHeader == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, 2), "", -1, -1, "", 1, null);
                    return renValidate;
                }

                // Admin users skip the per-operation permission checks entirely.
                if (!moUtils.IsAdminUser(moBaton.msLoginName))
                {
                    // OPERATION_ID is nullable and .Value throws InvalidOperationException when it
                    // is empty; the catch below turns that into message 1 and RetObject. Operation
                    // values other than ADD, MODIFY and DELETE match no case and are not checked
                    // here.
                    switch (oMailTemplateMaster.mailTemplateHeader.OPERATION_ID.Value)
                    {
                        case (int)CEnumerator.Operations.ADD:
                            // Create (C) needs exactly Write access; any other result returns
                            // RetObject without adding a message here.
                            if (moSecurity.CheckSecurity(CEnumerator.Objects.MailTemplateMaster, 43, CEnumerator.Masters.Security.C, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Write)
                            {
                                return renValidate;
                            }
                            break;
                        case (int)CEnumerator.Operations.MODIFY:
                            // Modify uses the U right with the same Write requirement.
                            if (moSecurity.CheckSecurity(CEnumerator.Objects.MailTemplateMaster, 43, CEnumerator.Masters.Security.U, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Write)
                            {
                                return renValidate;
                            }
                            break;
                        case (int)CEnumerator.Operations.DELETE:
                            // Delete uses the D right with the same Write requirement.
                            if (moSecurity.CheckSecurity(CEnumerator.Objects.MailTemplateMaster, 43, CEnumerator.Masters.Security.D, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Write)
                            {
                                return renValidate;
                            }
                            break;
                    }
                }

                if (oMailTemplateMaster.mailTemplateHeader.OPERATION_ID == (int)CEnumerator.Operations.ADD)
                {
                    // A new template must carry a non-empty code; an ADD request gets no
                    // uniqueness check here.
                    if (oMailTemplateMaster.mailTemplateHeader.TEMPLATE_CODE == null || oMailTemplateMaster.mailTemplateHeader.TEMPLATE_CODE.Length == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, 352), "", -1, -1, "", 1, null);
                        mbIsSuccess = false;
                    }
                }
                else if (oMailTemplateMaster.mailTemplateHeader.OPERATION_ID == (int)CEnumerator.Operations.MODIFY)
                {
                    // MODIFY needs a real ID; null and 0 both give message 413.
                    if (oMailTemplateMaster.mailTemplateHeader.TEMPLATE_ID == null || oMailTemplateMaster.mailTemplateHeader.TEMPLATE_ID == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, 413), "", -1, -1, "", 1, null);
                        mbIsSuccess = false;
                    }
                    else
                    {
                        mrst = new DataSet();
                        CSQLManager.MakeParm(ref mrst, "TRANS_MAIL_TMPL_ID", CEnumerator.DBManager.DataTypes.NUMBER, oMailTemplateMaster.mailTemplateHeader.TEMPLATE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        // Counts header rows with this ID in TRANS_MAIL_TMPL_MSTR; zero rows means
                        // the template to modify does not exist.
                        if (moDBMgr.GetRowCount("TRANS_MAIL_TMPL_MSTR", "TRANS_MAIL_TMPL_ID", mrst) < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, 413), "", -1, -1, "", 1, null);
                            mbIsSuccess = false;
                        }
                        else
                        {
                            // temp is set only once the row is confirmed, so the checks below use
                            // the stored ID.
                            temp = oMailTemplateMaster.mailTemplateHeader.TEMPLATE_ID.Value;
                        }
                    }

                    // Code uniqueness on MODIFY excludes the template itself through NotEquals on
                    // temp. For example, modifying ID 7 with code WELCOME counts rows with CODE =
                    // WELCOME and ID <> 7. A hit adds message 63 with "Code (WELCOME)". If the ID
                    // check failed, temp is still -1 and every row is compared.
                    if (oMailTemplateMaster.mailTemplateHeader.TEMPLATE_CODE != null && oMailTemplateMaster.mailTemplateHeader.TEMPLATE_CODE.Length > 0)
                    {
                        mrst = new DataSet();
                        CSQLManager.MakeParm(ref mrst, "CODE", CEnumerator.DBManager.DataTypes.CHAR, oMailTemplateMaster.mailTemplateHeader.TEMPLATE_CODE, CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref mrst, "TRANS_MAIL_TMPL_ID", CEnumerator.DBManager.DataTypes.NUMBER, temp.ToString(), CEnumerator.DBManager.DBOperators.NotEquals);
                        if (moDBMgr.GetRowCount("TRANS_MAIL_TMPL_MSTR", "TRANS_MAIL_TMPL_ID", mrst) > 0)
                        {
                            lsValues = new List<string>();
                            lsValues.Add("Code (" + oMailTemplateMaster.mailTemplateHeader.TEMPLATE_CODE.ToString() + ")");
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, 63, lsValues), "", -1, -1, "", 1, null);
                            mbIsSuccess = false;
                        }
                    }
                }

                // For MODIFY and DELETE, a blank code is filled in from the stored header.
                if (oMailTemplateMaster.mailTemplateHeader.OPERATION_ID == (int)CEnumerator.Operations.MODIFY || oMailTemplateMaster.mailTemplateHeader.OPERATION_ID == (int)CEnumerator.Operations.DELETE)
                {
                    if (oMailTemplateMaster.mailTemplateHeader.TEMPLATE_CODE == null || oMailTemplateMaster.mailTemplateHeader.TEMPLATE_CODE.Length == 0)
                    {
                        // DELETE never set temp above, so it takes the ID here; MODIFY reuses the
                        // ID confirmed above, or -1 if that check failed.
                        if (oMailTemplateMaster.mailTemplateHeader.OPERATION_ID == (int)CEnumerator.Operations.DELETE && oMailTemplateMaster.mailTemplateHeader.TEMPLATE_ID != null)
                            temp = oMailTemplateMaster.mailTemplateHeader.TEMPLATE_ID.Value;
                        mrst = new DataSet();
                        CSQLManager.MakeParm(ref mrst, "TRANS_MAIL_TMPL_ID", CEnumerator.DBManager.DataTypes.NUMBER, temp.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        // The stored CODE is read into msTemplateCode and written back into the
                        // caller's header object, so whoever holds that object after validation
                        // sees the stored code.
                        moDBMgr.GetFieldValue("TRANS_MAIL_TMPL_MSTR", "CODE", ref msTemplateCode, mrst);
                        oMailTemplateMaster.mailTemplateHeader.TEMPLATE_CODE = msTemplateCode;
                    }
                }

                // Detail rows are validated only when the list is non-empty; a header-only request
                // passes straight to the result check.
                if (oMailTemplateMaster.mailTemplateDetails != null && oMailTemplateMaster.mailTemplateDetails.Count > 0)
                {


                    lsAllValues = new List<string>();
                    CUtility moUtility = new CUtility(ref moBaton);

                    // The language-specific display column name is the only SQL parameter for the
                    // standard property list.
                    lsAllValues.Add(moUtils.GetLanguageSpecificField("DISPLAY_FIELD_NAME"));

                    // get all properties
                    mrstMailTmplProps = moDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Masters, (int)CEnumerator.FundamentalComponentType.MailTemplateProperties, lsAllValues));
                    // A null property list records message 420 and marks failure, but the detail
                    // loop below still runs.
                    if (mrstMailTmplProps == null)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, 420), "", -1, -1, "", 1, null);
                        mbIsSuccess = false;
                    }

                    // The custom property list is loaded with no parameters; a null result records
                    // message 424.
                    mrstCustomProps = moDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Masters, (int)CEnumerator.FundamentalComponentType.MailTemplateCustomProperties));
                    if (mrstCustomProps == null)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, 424), "", -1, -1, "", 1, null);
                        mbIsSuccess = false;
                    }
                    
                    // Each detail is checked independently, so a request with three bad rows
                    // yields three messages.
                    for (int i = 0; i < oMailTemplateMaster.mailTemplateDetails.Count; i++)
                    {
                        // A detail being added must name a property that exists. Standard
                        // properties are matched on PROPERTY_ID in the standard list and custom
                        // ones on CHAR_ID in the custom list. Other PROPERTY_TYPE values are not
                        // checked.
                        if (oMailTemplateMaster.mailTemplateDetails[i].OPERATION_ID == (int)CEnumerator.Operations.ADD)
                        {
                            if (oMailTemplateMaster.mailTemplateDetails[i].PROPERTY_TYPE == (int)CEnumerator.PropertyType.Standard)
                            {

                                // DataTable.Select with a filter such as PROPERTY_ID = '15'
                                // returns the matching rows; an empty array means the property is
                                // unknown and gives message 18.
                                if (mrstMailTmplProps.Tables[0].Select("PROPERTY_ID = '" + oMailTemplateMaster.mailTemplateDetails[i].PROPERTY_ID + "'").Length < 1)
                                {

                                    lsParentMessageVariable = new List<string>();
                                    lsParentMessageVariable.Add("Property Field (" + oMailTemplateMaster.mailTemplateDetails[i].PROPERTY_ID.ToString() + ")");
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, 18, lsParentMessageVariable), "", -1, -1, "", 1, null);
                                    mbIsSuccess = false;
                                }
                          
                            }
                            else if (oMailTemplateMaster.mailTemplateDetails[i].PROPERTY_TYPE == (int)CEnumerator.PropertyType.Custom)
                            {
                                // Custom properties are matched on the CHAR_ID column of the
                                // custom list.
                                if (mrstCustomProps.Tables[0].Select("CHAR_ID = '" + oMailTemplateMaster.mailTemplateDetails[i].PROPERTY_ID + "'").Length < 1)
                                {

                                    lsParentMessageVariable = new List<string>();
                                    lsParentMessageVariable.Add("Custom Property Field (" + oMailTemplateMaster.mailTemplateDetails[i].PROPERTY_ID.ToString() + ")");
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, 18, lsParentMessageVariable), "", -1, -1, "", 1, null);
                                    mbIsSuccess = false;
                                }
                            }
                        }

                        else
                        {

                            // A detail that is not being added must already exist in
                            // TRANS_MAIL_TMPL_DTLS for the same template ID, property ID and
                            // property type.
                            mrst = new DataSet();
                            // Nullable ToString yields an empty string when TEMPLATE_ID has no
                            // value, so this parameter is then empty.
                            CSQLManager.MakeParm(ref mrst, "TRANS_MAIL_TMPL_ID", CEnumerator.DBManager.DataTypes.NUMBER, oMailTemplateMaster.mailTemplateHeader.TEMPLATE_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref mrst, "PROPERTY_ID", CEnumerator.DBManager.DataTypes.NUMBER, oMailTemplateMaster.mailTemplateDetails[i].PROPERTY_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref mrst, "PROPERTY_TYPE", CEnumerator.DBManager.DataTypes.NUMBER, oMailTemplateMaster.mailTemplateDetails[i].PROPERTY_TYPE.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                            if (moDBMgr.GetRowCount("TRANS_MAIL_TMPL_DTLS", "TRANS_MAIL_TMPL_ID", mrst) < 1)
                            {
                                lsParentMessageVariable = new List<string>();
                                lsParentMessageVariable.Add("Property Field (" + oMailTemplateMaster.mailTemplateDetails[i].PROPERTY_ID.ToString() + ")");
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, 18, lsParentMessageVariable), "", -1, -1, "", 1, null);
                                mbIsSuccess = false;
                            }

                        }

                    }

              
                }



                // Successful is set only if no check above cleared mbIsSuccess.
                if (mbIsSuccess)
                {
                    renValidate = CEnumerator.ReturnCode.Successful;
                }
            }
            catch (Exception exc)
            {
                // Any exception becomes message 1 carrying its text; renValidate is still
                // RetObject at this point.
                lsValues = new List<string>();
                lsValues.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, 1, lsValues), "", -1, -1, "", 1, null);

            }
            finally
            {
                // Runs on every path, early returns included, so each Entry diagnosis gets a
                // matching Exit.
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                moDiagnostics = null;
                moDBMgr = null;
                moUtils = null;
                lsValues = null;
                mrstCustomProps = null;
                mrstMailTmplProps = null;
                mrst = null;
                moSecurity = null;
                lsAllValues = null;
            }
            return renValidate;
        }

        /// <summary>
        /// Returns every template header when no ID is given. With an ID it returns that header
        /// plus its detail rows.
        /// </summary>
        public DataResponse GetMailTemplateMasterList(DataRequest oDataRequest)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = new CDBManager(ref moBaton);
            CCustomProperties moCustomProps = new CCustomProperties(ref moBaton);
            CUtility moUtility = new CUtility(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);
            CTools oTool = new CTools(ref moBaton);

            DataResponse oDataResponse = new DataResponse();
            List<string> lsValues = null;
            List<string> lsSQLParms = null;
            Dictionary<string, string> soSQLDict = null;

            int iTemplateID = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                oDBMgr = new CDBManager(ref moBaton);

                CSecurity moSecurity = new CSecurity(ref moBaton);

                // Needs exactly READ on the R right. Anything else returns the empty DataResponse
                // created above, without adding a message.
                if (moSecurity.CheckSecurity(CEnumerator.Objects.MailTemplateMaster, 43, CEnumerator.Masters.Security.R, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.READ)
                {
                    return oDataResponse;
                }

                // Only the first object property is read. It counts only if it is named
                // MAIL_TEMPLATE_ID with a non-empty value. A non-numeric value makes
                // Convert.ToInt32 throw, and the catch records that.
                if (oDataRequest.objectProperties != null && oDataRequest.objectProperties.Count > 0)
                {
                    var lsProperty = string.Empty;
                    if (Convert.ToString(oDataRequest.objectProperties[0].PROPERTY) == "MAIL_TEMPLATE_ID" && Convert.ToString(oDataRequest.objectProperties[0].PROPERTY_VALUE).Length > 0)
                        iTemplateID = Convert.ToInt32(oDataRequest.objectProperties[0].PROPERTY_VALUE);
                }

                soSQLDict = new Dictionary<string, string>();
                // The operator and value go to the header SQL as parameters. ID 12 gives {"=",
                // "12"}. No ID gives {">", "-1"}, which selects every header rather than one.
                lsSQLParms = new List<string> { iTemplateID > 0 ? "=" : ">", iTemplateID.ToString() };
                soSQLDict.Add("TemplateHeader", CSQLManager.GetSQL(CEnumerator.Modules.Masters, (int)CEnumerator.FundamentalComponentType.MailTemplate, lsSQLParms));

                // Detail rows are queried only for a specific template; for the full list the
                // dictionary holds just TemplateHeader.
                if (iTemplateID > 0)
                {
                    // The detail SQL takes the template ID and the language-specific display
                    // column name, in that order.
                    lsSQLParms = new List<string> { Convert.ToString(iTemplateID), oTool.GetLanguageSpecificField("DISPLAY_FIELD_NAME") };
                    soSQLDict.Add("TemplateDetails", CSQLManager.GetSQL(CEnumerator.Modules.Masters, (int)CEnumerator.MiscTypes.MailTemplateWithDetails, lsSQLParms));
                }

                // All statements in the dictionary run in one GetData call and replace the empty
                // response.
                oDataResponse = oDBMgr.GetData(soSQLDict);
                // A null response records message 425 and is returned as null to the caller.
                if (oDataResponse == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, 425), "", -1, -1, "", 1, null);
                    return oDataResponse;
                }
                // ProcessStatus is set to 1 only after the data loaded; the permission, null and
                // exception paths leave it unchanged.
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception exc)
            {
                // Exceptions become message 1 with their text. The method then returns whatever
                // oDataResponse held, usually the empty response created at the start.
                lsValues = new List<string>();
                lsValues.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, 1, lsValues), "", -1, -1, "", 1, null);
            }
            finally
            {
                // Always emits the Exit diagnosis, also after the early returns above.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oDBMgr = null;
                lsValues = null;
                lsSQLParms = null;
            };
            return oDataResponse;
        }

        /// <summary>
        /// Same flow as GetMailTemplateMasterList except the header query always uses "="; it is
        /// meant to fetch one template.
        /// </summary>
        public DataResponse GetMailTemplateMasterDetails(DataRequest oDataRequest)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = new CDBManager(ref moBaton);
            CCustomProperties moCustomProps = new CCustomProperties(ref moBaton);
            CUtility moUtility = new CUtility(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);
            CTools oTool = new CTools(ref moBaton);

            DataResponse oDataResponse = new DataResponse();
            List<string> lsValues = null;
            List<string> lsSQLParms = null;
            Dictionary<string, string> soSQLDict = null;

            int iTemplateID = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                oDBMgr = new CDBManager(ref moBaton);

                CSecurity moSecurity = new CSecurity(ref moBaton);

                // Like the list method, needs exactly READ; other access returns an empty response
                // silently.
                if (moSecurity.CheckSecurity(CEnumerator.Objects.MailTemplateMaster, 43, CEnumerator.Masters.Security.R, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.READ)
                {
                    return oDataResponse;
                }

                if (oDataRequest.objectProperties != null && oDataRequest.objectProperties.Count > 0)
                {
                    var lsProperty = string.Empty;
                    // Reads the ID only from the first property, under the same naming and
                    // non-empty rules as the list method.
                    if (Convert.ToString(oDataRequest.objectProperties[0].PROPERTY) == "MAIL_TEMPLATE_ID" && Convert.ToString(oDataRequest.objectProperties[0].PROPERTY_VALUE).Length > 0)
                        iTemplateID = Convert.ToInt32(oDataRequest.objectProperties[0].PROPERTY_VALUE);
                }

                soSQLDict = new Dictionary<string, string>();
                // Always an equality match. Without an ID the parameters are {"=", "-1"}, and no
                // details query is added.
                lsSQLParms = new List<string> { "=", iTemplateID.ToString() };
                soSQLDict.Add("TemplateHeader", CSQLManager.GetSQL(CEnumerator.Modules.Masters, (int)CEnumerator.FundamentalComponentType.MailTemplate, lsSQLParms));

                // The details query needs a positive ID, so ID 0 or a missing ID returns only the
                // header result.
                if (iTemplateID > 0)
                {
                    lsSQLParms = new List<string> { Convert.ToString(iTemplateID), oTool.GetLanguageSpecificField("DISPLAY_FIELD_NAME") };
                    soSQLDict.Add("TemplateDetails", CSQLManager.GetSQL(CEnumerator.Modules.Masters, (int)CEnumerator.MiscTypes.MailTemplateWithDetails, lsSQLParms));
                }

                // Both named statements run in one GetData call.
                oDataResponse = oDBMgr.GetData(soSQLDict);
                if (oDataResponse == null)
                {
                    // A null result records message 425 and returns null.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, 425), "", -1, -1, "", 1, null);
                    return oDataResponse;
                }
                // Marks the process as successful only on this path.
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception exc)
            {
                // Converts any exception into message 1 with its text, like the other two methods.
                lsValues = new List<string>();
                lsValues.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, 1, lsValues), "", -1, -1, "", 1, null);
            }
            finally
            {
                // Emits the Exit diagnosis on every path.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oDBMgr = null;
                lsValues = null;
                lsSQLParms = null;
            };
            return oDataResponse;
        }
        #endregion
    }
}
