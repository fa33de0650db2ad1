/*
 * Validates two project-order requests before they are applied: links between custom
 * characteristic list-of-value entries and an order, and links or unlinks between prequalification
 * templates and an order. Both routines follow the same path: trace entry, check the input object
 * and the caller's access through CSecurity, confirm the order exists in ORDER_MASTER, then run
 * rule checks as row counts or SQL looked up by module and number. Failures append CMsgManager
 * messages to the shared moBaton.Messages list, which callers read, and the routine returns
 * ReturnCode.GeneralError. Success is returned only when no check failed, and the finally block
 * traces exit on every path, including early returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_Radar;
using Wrench_DataContract.Projects;
using Wrench_MessageBank;
using Wrench_FileManager;
using System.Data;
using static Wrench_Shared.CEnumerator.Masters;
using static Wrench_Shared.CEnumerator.ProjectActivity;
using static Wrench_Utilities.CTools;
using static Wrench_Shared.CEnumerator;
using static Wrench_SQLBank.CSQLManager;
using DataTable = System.Data.DataTable;
using Wrench_SQLBank;
using static Wrench_Shared.CEnumerator.Objects;
using static Wrench_Shared.CEnumerator.PllannedDeliveryDate;
using static Wrench_Shared.CEnumerator.TAT;
using static Wrench_Shared.CEnumerator.Gantt;
using static Wrench_Shared.CEnumerator.ProjectCreationSteps;
using static Wrench_Shared.CMessage;
using static Wrench_Shared.CEnumerator.DBManager;
using static Wrench_Shared.CEnumerator.Email;
using static Wrench_Shared.CEnumerator.MatSpec;
using static Wrench_Shared.CEnumerator.ItemPackage;
using static Wrench_Shared.CEnumerator.Vendor;
using static Wrench_Shared.CEnumerator.ItemAdditional;
using static Wrench_Shared.CEnumerator.VendorPO;
using static Wrench_Shared.CEnumerator.OrderMailAttachement;
using static Wrench_Shared.CEnumerator.ProjectPO;
using static Wrench_Shared.CEnumerator.Communication;

namespace PelvaNix
{
    public partial class CProjects
    {
        #region Private Variables

        #endregion Private Variables

        #region Validation

        /// <summary>
        /// Checks a characteristic list-of-value link request for an order. Missing input, denied
        /// access, a missing ORDER_ID or an empty entry list end validation at once, while the
        /// other checks clear mbValid and add a message. This lets one call report several problems
        /// before GeneralError is returned.
        /// </summary>
        private ReturnCode ValidateManageCustomCharLOVProjectLink(CustomCharLOVProjectLink oCustomCharLOVProjectLink)
        {
            // Starts as GeneralError so every early return and the catch path report failure
            // without setting it again.
            ReturnCode eFunctionReturnValue = ReturnCode.GeneralError;

            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBM = new CDBManager(ref moBaton);
            CTools oTool = new CTools(ref moBaton);
            CSecurity moSecurity = new CSecurity(ref moBaton);

            DataSet oDataSet = new DataSet();
            DataSet oDataSetOperand = new DataSet();
            DataSet oDataSetOrder = new DataSet();
            List<string> ostrParam = null;
            List<string> ostrParams = null;
            List<CMessage> oMessages = new List<CMessage>();
            bool mbValid = true;
            string sLOVIds = string.Empty;
            string sCharIds = string.Empty;

            try
            {
                // Diagnostics: trace into this routine
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Enter);

                // Messages from input validation are copied to moBaton only when there are any,
                // and validation stops here.
                if (!oTool.ValidateInputData<CustomCharLOVProjectLink>(oCustomCharLOVProjectLink, ref oMessages))
                {
                    if (oMessages != null && oMessages.Count > 0)
                    {
                        moBaton.Messages.AddRange(oMessages);
                    }
                    return eFunctionReturnValue;
                }

                // Security 
                moSecurity = new CSecurity(ref moBaton);

                if ((moSecurity.CheckSecurity(Objects.Customcharlov, 30, CEnumerator.Masters.Security.ACCESS, moBaton.msLoginName, false) != SecurityAccess.GRANTED))
                {
                    return eFunctionReturnValue;
                }
                
                // A request without ORDER_ID cannot be checked against an order, so validation
                // stops with a message.
                if(oCustomCharLOVProjectLink == null || !oCustomCharLOVProjectLink.ORDER_ID.HasValue)
                {
                    mbValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Api_GetData, 2, null, 1));
                    return eFunctionReturnValue;
                }
                oDataSet = new DataSet();
                MakeParm(ref oDataSet, "ORDER_ID", DataTypes.Number, oCustomCharLOVProjectLink.ORDER_ID.Value.ToString(), DBOperators.Equal);
                // A missing order adds a message but does not return, so the entry-list checks
                // below still run and can add their own messages.
                if (oDBM.GetRowCount("ORDER_MASTER", "ORDER_ID", oDataSet) < 1)
                {
                    mbValid = false;
                    
                    ostrParam = new List<string>();
                    ostrParam.Add("Project");
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Api_Values, 3, ostrParam, 1));

                }
                // An absent or empty entry list ends validation, because the ID lists below would
                // have nothing to join.
                if(oCustomCharLOVProjectLink.customCharLOVProjectLinkLOVs == null || oCustomCharLOVProjectLink.customCharLOVProjectLinkLOVs.Count < 1)
                {
                    mbValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Api_Values, 189, null, 1));
                    return eFunctionReturnValue;
                }

                // Joins the LOV_ID of each entry into one comma-separated string. For entries with
                // LOV_ID 5 and 7 it yields "5,7", which is passed to the SQL as a single
                // parameter.
                sLOVIds = String.Join(",", oCustomCharLOVProjectLink.customCharLOVProjectLinkLOVs.Distinct().Select(x => x.LOV_ID).ToArray());

                if(sLOVIds.Length > 0)
                {
                    ostrParams = new List<string>();
                    ostrParams.Add(sLOVIds);

                    // Runs statement 273 of Api_GetData with the joined ID list.
                    oDataSetOperand = oDBM.GetData(GetSQL(Modules.Api_GetData, 273, ostrParams));

                    if (oDataSetOperand == null && oDataSetOperand.Tables.Count > 0 && oDataSetOperand.Tables[0].Rows.Count > 0)
                    {
                        mbValid = false;

                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Api_Values, 190, null, 1));
                        return eFunctionReturnValue;
                    }
                }
                // Only entries with OPERATION_ID 0 contribute here. For entries (LOV_ID 5, op 0)
                // and (LOV_ID 7, op 1) the list is "5".
                sCharIds = String.Join(",", oCustomCharLOVProjectLink.customCharLOVProjectLinkLOVs.
                           Distinct().
                           Where(x => x.OPERATION_ID == 0).
                           Select(x => x.LOV_ID).ToArray());

                if (sCharIds.Length > 0)
                {
                    ostrParams = new List<string>();
                    ostrParams.Add(sCharIds);
                    // ORDER_ID is the second parameter, so statement 258 is run for this order and
                    // the filtered IDs.
                    ostrParams.Add(oCustomCharLOVProjectLink.ORDER_ID.Value.ToString());

                    oDataSetOperand = oDBM.GetData(GetSQL(Modules.Api_Values, 258, ostrParams));

                    // Any returned row fails the request with message 191. Validation does not
                    // stop, so messages added earlier are kept.
                    if (oDataSetOperand != null && oDataSetOperand.Tables.Count > 0 && oDataSetOperand.Tables[0].Rows.Count > 0)
                    {
                        mbValid = false;

                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Api_Values, 191, null, 1));
                    }
                }
                // mbValid stays true only if no check above cleared it.
                if (mbValid)
                {
                    eFunctionReturnValue = ReturnCode.Success;
                }
                return eFunctionReturnValue;
            }
            catch (Exception oException)
            {
                // The exception text becomes the message parameter. The routine then falls through
                // to the final return, which still holds GeneralError.
                ostrParam = new List<string>();
                ostrParam.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Api_GetData, 1, ostrParam, 1));

            }
            finally
            {
                // Diagnostics: trace out of this routine
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);
                // Runs after every return in the try block as well as after the catch.
                oDiagnostics = null;
                oDBM = null;
                oTool = null;
                ostrParam = null;
            }
            return eFunctionReturnValue;
        }

        /// <summary>
        /// Checks a prequalification template request for one order. The order is taken from the
        /// first header. Then each header that links a template is checked: it must not repeat a
        /// template, must not duplicate an existing link unless the same request also unlinks it,
        /// and must name a template header of object type 84.
        /// </summary>
        public ReturnCode ValidateManageOrderPrequalificationTemplate(OrderPrequalificationTemplate orderPrequalificationTemplate)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Created inside the try block, so a failure in its constructor is reported through
            // the catch.
            CDBManager oDBM = null;
            CTools oTools = new CTools(ref moBaton);
            ReturnCode oReturnCode = ReturnCode.GeneralError;
            List<string> ostrParam = null;
            DataSet oDataSet = null;
            List<OrderPrequalificationHeader> oOrderPrequalificationHeader = null;
            CUtility moUtility = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Enter);
                oDBM = new CDBManager(ref moBaton);
                moUtility = new CUtility(ref moBaton);

                if (orderPrequalificationTemplate == null)
                {
                    // A null request gets message 2 and ends validation.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Api_Values, 2, null));
                    return oReturnCode;
                }
                if (moUtility.ValidateInputData(orderPrequalificationTemplate.orderPrequalificationHeader) == ReturnCode.GeneralError)
                {
                    return oReturnCode;
                }

                oDataSet = new DataSet();
                // Only the first header's ORDER_ID is used for the order existence and security
                // checks. Every header is therefore validated against that single order.
                MakeParm(ref oDataSet, "ORDER_ID", DataTypes.Number, orderPrequalificationTemplate.orderPrequalificationHeader[0].ORDER_ID.Value.ToString(), DBOperators.Equal);

                if (oDBM.GetRowCount("ORDER_MASTER", "ORDER_ID", oDataSet) <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Api_Values, 11, null));
                    return oReturnCode;
                }

                CSecurity oSecurity = new CSecurity(ref moBaton);
                // The caller needs UPDATE1 access on the project for that order ID, otherwise
                // validation stops.
                if (oSecurity.CheckSecurity(Objects.Project, orderPrequalificationTemplate.orderPrequalificationHeader[0].ORDER_ID.Value, Wrench_Shared.CEnumerator.Project.Security.UPDATE1, moBaton.msLoginName, false) != SecurityAccess.GRANTED)
                {
                    return oReturnCode;
                }

                if (orderPrequalificationTemplate.orderPrequalificationHeader != null && orderPrequalificationTemplate.orderPrequalificationHeader.Count > 0)
                {
                    // Only headers whose operation is LinkOrderTemplate are checked below. Unlink
                    // headers are used only to pair with them.
                    oOrderPrequalificationHeader = orderPrequalificationTemplate.orderPrequalificationHeader.
                                                   Where(x => x.OPERATION_ID == (int)Wrench_Shared.CEnumerator.Project.Operations.LinkOrderTemplate).ToList();
                    if (oOrderPrequalificationHeader != null && oOrderPrequalificationHeader.Count > 0)
                    {
                        // A repeated TEMPLATE_ID adds message 207 and ends validation.
                        if (oOrderPrequalificationHeader.Count() !=
                                    oOrderPrequalificationHeader.Select(x => x.TEMPLATE_ID).
                                    Distinct().
                                    Count())
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Api_Values, 207, null, 1));
                            return oReturnCode;
                        }

                        for (int iTemplateId = 0; iTemplateId < oOrderPrequalificationHeader.Count(); iTemplateId++)
                        {
                            // If the same request also unlinks this template from this order, the
                            // existing-link check is skipped. A relink then passes even though the
                            // row already exists in ORDER_PREQUALIFICATION_TEMPLATE.
                            if (!orderPrequalificationTemplate.orderPrequalificationHeader.Any(x => x.OPERATION_ID == (int)Wrench_Shared.CEnumerator.Project.Operations.UnlinkOrderTemplate && x.TEMPLATE_ID == oOrderPrequalificationHeader[iTemplateId].TEMPLATE_ID.Value && x.ORDER_ID == oOrderPrequalificationHeader[iTemplateId].ORDER_ID.Value))
                            {
                                oDataSet = new DataSet();
                                MakeParm(ref oDataSet, "TEMPLATE_ID", DataTypes.Number, oOrderPrequalificationHeader[iTemplateId].TEMPLATE_ID.Value.ToString(), DBOperators.Equal);
                                MakeParm(ref oDataSet, "ORDER_ID", DataTypes.Number, oOrderPrequalificationHeader[iTemplateId].ORDER_ID.Value.ToString(), DBOperators.Equal);
                                // An existing link row for this template and order fails the
                                // request with message 206.
                                if (oDBM.GetRowCount("ORDER_PREQUALIFICATION_TEMPLATE", "TEMPLATE_ID", oDataSet) > 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Api_Values, 206, ostrParam, 1));
                                    return oReturnCode;
                                }
                            }

                            // This check runs for every link header, including one paired with an
                            // unlink.
                            oDataSet = new DataSet();
                            MakeParm(ref oDataSet, "TEMPLATE_ID", DataTypes.Number, oOrderPrequalificationHeader[iTemplateId].TEMPLATE_ID.Value.ToString(), DBOperators.Equal);
                            MakeParm(ref oDataSet, "TEMPLATE_OBJECT_TYPE", DataTypes.Number, 84.ToString(), DBOperators.Equal);
                            // The template must exist in TEMPLATE_HEADER with object type 84,
                            // otherwise message 205 is added.
                            if (oDBM.GetRowCount("TEMPLATE_HEADER", "TEMPLATE_ID", oDataSet) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Api_Values, 205, null, 1));
                                return oReturnCode;
                            }
                        }
                    }
                }

                // Reaching here means no early return fired.
                oReturnCode = ReturnCode.Success;
                return oReturnCode;
            }
            catch (Exception oException)
            {
                // The exception text is passed as the message parameter. oReturnCode is still
                // GeneralError, and that is returned after the finally block.
                ostrParam = new List<string>();
                ostrParam.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Api_Values, 1, ostrParam, 1));
            }
            finally
            {
                // Runs on every exit path, including the early returns inside the loop.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiagnostics = null;
                ostrParam = null;
            }
            return oReturnCode;
        }
        #endregion
    }
}
