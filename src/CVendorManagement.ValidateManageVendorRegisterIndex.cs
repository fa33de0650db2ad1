/*
 * Decides whether a vendor register index request may go ahead, reporting every problem into the
 * shared moBaton.Messages list and returning only Successful or Failed.
 * ValidateManageVendorRegisterIndex is the entry point: it first calls
 * ValidateDataManageVendorRegisterIndex for null and field checks, then, only for insert and
 * update operations, runs two SQL lookups in a single batch. The register name is checked for
 * duplicates and the referenced template's existence and category are checked against those
 * results. Both methods turn exceptions into a message plus Failed and fire a diagnostics hook on
 * every exit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using Wrench_Shared;
using Wrench_DataContract.VendorManagement;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using System.Security.AccessControl;
using System.Web.UI;
using Microsoft.Exchange.WebServices.Data;

namespace PelvaNix
{
    public partial class CVendorManagement
    {
        /// <summary>
        /// Runs the structural checks only: a null request or a failed CUtility.ValidateInputData
        /// gives Failed. The caller learns why only from the messages added to moBaton.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataManageVendorRegisterIndex(VendorRegisterIndex oVendorRegisterIndex)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;
            List<string> oMessageParameters = null;
            CUtility oUtility = null;
            try
            {
                oUtility = new CUtility(ref moBaton);
                if (oVendorRegisterIndex == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagment, (int)CEnumerator.eMsgCode.VN_ARGUMENTNULL, null), "", -1, -1, "", 1);
                    return eReturnCode;
                }
                // Nothing is added to the messages here on failure, so any explanation has to come
                // from the ValidateInputData call itself.
                if (oUtility.ValidateInputData<VendorRegisterIndex>(oVendorRegisterIndex) == CEnumerator.ReturnCode.Failed)
                {
                    return eReturnCode;
                }
                eReturnCode = CEnumerator.ReturnCode.Successful;


            }
            catch (Exception exc)
            {
                // Any exception becomes a BL_UNHANDLED_EXCEPTION message carrying the exception
                // text, and the method returns Failed instead of throwing.
                oMessageParameters = new List<string>();
                oMessageParameters.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BusinessLogic, (int)CEnumerator.eMsgCode.BL_UNHANDLED_EXCEPTION, oMessageParameters), "", -1, -1, "", 1);
                eReturnCode = CEnumerator.ReturnCode.Failed;
            }

            finally
            {
                // The finally block also runs on the early returns above, so the diagnostics hook
                // fires once on every exit path.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OnReturn);
                oDiag = null;
                oMessageParameters = null;
                oUtility = null;
            }
            return eReturnCode;

        }

        /// <summary>
        /// Business-rule validation on top of the field checks. It can report a duplicate name and
        /// a template problem in one call, because those checks set bResult instead of returning
        /// early.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageVendorRegisterIndex(VendorRegisterIndex oVendorRegisterIndex)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;
            List<string> oMessageParameters = null;
            CUtility oUtility = null;
            CDBManager oDBManager = null;
            List<string> asParameters = null;
            List<string> asSQL = null;
            int iTemplateId = 0;
            int iOperationId = 0;
            int iVendorRegisterIndexId = 0;
            DataSet oDs = null;
            Boolean bResult = true;
            CTools oTools = null;
            int iCategoryId = -1;

            try
            {
                oUtility = new CUtility(ref moBaton);
                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                if (oVendorRegisterIndex == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagment, (int)CEnumerator.eMsgCode.VN_ARGUMENTNULL, null), "", -1, -1, "", 1);
                    return eReturnCode;
                }
                // Field-level validation has to pass before any database work is attempted.
                if (ValidateDataManageVendorRegisterIndex(oVendorRegisterIndex) == CEnumerator.ReturnCode.Failed)
                {
                    return eReturnCode;
                }
                // Any value that does not parse leaves its variable at 0.
                int.TryParse(oVendorRegisterIndex.TEMPLATE_ID.ToString(), out iTemplateId);
                int.TryParse(oVendorRegisterIndex.OPERATION_ID.ToString(), out iOperationId);
                int.TryParse(oVendorRegisterIndex.VENDOR_REGISTER_INDEX_ID.ToString(), out iVendorRegisterIndexId);
                // Any other operation id skips the database checks and falls through with bResult
                // still true, so it returns Successful.
                if (iOperationId == (int)CEnumerator.eOperationID.INSERT || iOperationId == (int)CEnumerator.eOperationID.UPDATE)
                {
                    asParameters = new List<string>();
                    asSQL = new List<string>();
                    // Both statements are built from the same parameter list, which holds only the
                    // template id.
                    asParameters.Add(iTemplateId.ToString());
                    asSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.VendorManagment, (int)CEnumerator.eVendorManagement.CHECK_DUPLICATE_VENDOR_REGISTER_INDEX, asParameters));
                    asSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.VendorManagment, (int)CEnumerator.eVendorManagement.GET_TEMPLATE_INFO_BY_INDEX_ID, asParameters));
                    oDs = new DataSet();
                    if (asSQL.Count > 0)
                    {
                        // GetData returns one table per statement, in the order they were added to
                        // asSQL.
                        oDs = oDBManager.GetData(asSQL);
                    }
                    if (oDs == null)
                    {
                        bResult = false;
                        return eReturnCode;
                    }
                    // The tables are renamed by position, so reordering the asSQL entries would
                    // swap their meaning. If fewer than two tables come back, the indexer throws,
                    // and the catch turns that into Failed.
                    oDs.Tables[0].TableName = "INDEX_INFO";
                    oDs.Tables[1].TableName = "TEMPLATE_INFO";
                    // The name match is filtered in memory. Quotes are doubled for the Select
                    // expression, so O'Neil becomes REGISTER_NAME='O''Neil', and a null name
                    // matches an empty string. For an update of row 12, " AND
                    // VENDOR_REGISTER_INDEX_ID <> 12" is appended so the row does not count as its
                    // own duplicate.
                    if (oDs.Tables["INDEX_INFO"].Select("REGISTER_NAME='" + (oVendorRegisterIndex.REGISTER_NAME ?? "").Replace("'", "''") + "'" + (iOperationId == (int)CEnumerator.eOperationID.UPDATE ? " AND VENDOR_REGISTER_INDEX_ID <> " + iVendorRegisterIndexId.ToString() : "")).Length > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagment, (int)CEnumerator.eMsgCode.VN_INDEX_NAME_EXISTS, null), "", -1, -1, "", 1);
                        bResult = false;
                    }

                    // Only the first template row is read. No rows means the template id did not
                    // resolve to a template.
                    if (oDs.Tables["TEMPLATE_INFO"].Rows.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagment, (int)CEnumerator.eMsgCode.VN_TEMPLATE_INFO_DOES_NOT_EXISTS, null), "", -1, -1, "", 1);
                        bResult = false;
                    }
                    else if (int.TryParse(oDs.Tables["TEMPLATE_INFO"].Rows[0]["TEMPLATE_CATEGORY_ID"].ToString(), out iCategoryId))
                    {
                        // A template whose category id is anything other than 5 is rejected.
                        if (iCategoryId != 5)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagment, (int)CEnumerator.eMsgCode.VN_INDEX_PREQUALIFICATION_TEMPLATE, null), "", -1, -1, "", 1);
                            bResult = false;
                        }
                    }
                    else
                    {

                        // An unparsable or null TEMPLATE_CATEGORY_ID gets the same rejection as a
                        // wrong category.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagment, (int)CEnumerator.eMsgCode.VN_INDEX_PREQUALIFICATION_TEMPLATE, null), "", -1, -1, "", 1);
                        bResult = false;
                    }



                }

                // Success requires every check that ran to leave bResult true.
                if (bResult)
                {
                    eReturnCode = CEnumerator.ReturnCode.Successful;
                }


            }
            catch (Exception exc)
            {
                oMessageParameters = new List<string>();
                oMessageParameters.Add(exc.Message);
                // Unlike the helper above, this method reports unhandled exceptions under the
                // VendorManagment module code VN_UNHANDLED_EXCEPTION.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagment, (int)CEnumerator.eMsgCode.VN_UNHANDLED_EXCEPTION, oMessageParameters), "", -1, -1, "", 1);
                eReturnCode = CEnumerator.ReturnCode.Failed;
            }

            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OnReturn);
                oDiag = null;
                oMessageParameters = null;
                oUtility = null;
                oDBManager = null;
                oDs = null;
                asSQL = null;
                asParameters = null;
            }
            return eReturnCode;

        }

    }
}
