/*
 * Three entry points on the partial CProjects class handle prequalification templates. One writes
 * changes to an order's template links and two read template data. Each method reports problems
 * through moBaton.Messages and brackets its work with Start and End diagnosis calls; the finally
 * block makes the End call run even after an early return. The write path validates the request,
 * queues one SQL statement per header row and then runs the whole list through a single
 * CDBManager.ExecuteSQL call. Both read paths turn optional filter criteria into an extra SQL
 * condition and return the DataResponse from CDBManager.GetData.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// Applies the request's unlink and link rows for orders and templates, then logs one entry
        /// for the removed names and one for the added names. It returns OK only when at least one
        /// statement was queued and ExecuteSQL reports OK. A null request, failed validation, a
        /// request with no matching rows or an exception all leave the result at Error.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode ManageOrderPrequalificationTemplate(Wrench_DataContract.Projects.OrderPrequalificationTemplate orderPrequalificationTemplate)
        {
            // Starts as Error so that every exit path before a successful ExecuteSQL returns Error
            // without setting it again.
            Wrench_Shared.CEnumerator.ReturnCode lnRetCode = Wrench_Shared.CEnumerator.ReturnCode.Error;
            Wrench_Utilities.CDiagnostics moDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager moDBManager = null;
            List<string> loID = null;
            List<string> loSQL = null;
            List<Wrench_DataContract.Projects.OrderPrequalificationHeader> loOPTHeader = null;
            List<Wrench_DataContract.Projects.OrderPrequalificationHeader> loNPTHeader = null;
            DataSet loDataSet = null;
            string lcOldTemplateName = string.Empty;
            string lcNewTemplateName = string.Empty;
            string lcTemplateName = string.Empty;
            string lcLogMsg = string.Empty;
            try
            {
                moDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);
                moDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                Wrench_Utilities.CTools moTools = new Wrench_Utilities.CTools(ref moBaton);
                // Message 2 of the Projects module is the null-request message; the method returns
                // at once, but the finally block still logs the End diagnosis.
                if (orderPrequalificationTemplate == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Wrench_Projects, 2), count: 1);
                    return lnRetCode;
                }
                // ValidateManageOrderPrequalificationTemplate reports its own messages, so the
                // method only needs to return Error here.
                if (ValidateManageOrderPrequalificationTemplate(orderPrequalificationTemplate) == Wrench_Shared.CEnumerator.ReturnCode.Error)
                    return lnRetCode;
                // Collects every statement from both regions so they reach the database together
                // in one ExecuteSQL call, with the unlink deletes listed before the link
                // statements.
                loSQL = new List<string>();

                // Header rows whose OPERATION_ID is neither UnlinkOrderTemplate nor
                // LinkOrderTemplate are ignored by both filters below.
                if (orderPrequalificationTemplate.orderPrequalificationHeader != null && orderPrequalificationTemplate.orderPrequalificationHeader.Count > 0)
                {
                    #region Unlink Order Template
                    // For each row, queues a delete statement and looks up the template's name for
                    // the log. Names are joined with commas, so unlinking templates named A and B
                    // gives "A,B".
                    loOPTHeader = orderPrequalificationTemplate.orderPrequalificationHeader.Where(x => x.OPERATION_ID == (Int32)Project.Operations.UnlinkOrderTemplate).ToList();
                    if (loOPTHeader != null && loOPTHeader.Count > 0)
                    {
                        for (int i = 0; i < loOPTHeader.Count(); i++)
                        {
                            loID = new List<string>();
                            // The order of loID matters: the SQL bank template takes ORDER_ID
                            // first and TEMPLATE_ID second as positional values. Both IDs are read
                            // with .Value, so a row must carry both.
                            loID.Add(loOPTHeader[i].ORDER_ID.Value.ToString());
                            loID.Add(loOPTHeader[i].TEMPLATE_ID.Value.ToString());
                            loSQL.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Wrench_Projects, (Int32)Wrench_Shared.CEnumerator.ProjectsSQLs.DeleteOrderPrequalificationTemplate, loID));

                            // A fresh DataSet for each lookup keeps the previous row's TEMPLATE_ID
                            // parameter out of this query.
                            loDataSet = new DataSet();

                            Wrench_SQLBank.CSQLManager.MakeParm(ref loDataSet, "TEMPLATE_ID", DBManager.DataTypes.Int, loOPTHeader[i].TEMPLATE_ID.Value.ToString());
                            // A name is appended only when the lookup returns OK. A template
                            // without a TEMPLATE_HEADER row still gets its delete queued but is
                            // left out of the log text.
                            if (moDBManager.GetFieldValue("TEMPLATE_HEADER", "TEMPLATE_NAME", ref lcTemplateName, loDataSet) == Wrench_Shared.CEnumerator.ReturnCode.OK)
                            {
                                if (lcOldTemplateName.Length > 0)
                                    lcOldTemplateName += "," + lcTemplateName;
                                else
                                    lcOldTemplateName = lcTemplateName;
                            }

                        }

                    }
                    #endregion

                    #region Link Order Template
                    // For each link row, builds the statement for ORDER_PREQUALIFICATION_TEMPLATE
                    // from the parameter set, then looks up the template name the same way as the
                    // unlink region.
                    loNPTHeader = orderPrequalificationTemplate.orderPrequalificationHeader.Where(x => x.OPERATION_ID == (Int32)Project.Operations.LinkOrderTemplate).ToList();
                    if (loNPTHeader != null && loNPTHeader.Count > 0)
                    { 
                        for (int i = 0; i < loNPTHeader.Count(); i++)
                        {
                            loDataSet = new DataSet();

                            // These parameters feed the link statement built on the next step.
                            Wrench_SQLBank.CSQLManager.MakeParm(ref loDataSet, "TEMPLATE_ID", DBManager.DataTypes.Int, loNPTHeader[i].TEMPLATE_ID.Value.ToString());
                            Wrench_SQLBank.CSQLManager.MakeParm(ref loDataSet, "ORDER_ID", DBManager.DataTypes.Int, loNPTHeader[i].ORDER_ID.Value.ToString());

                            loSQL.Add(Wrench_SQLBank.CSQLManager.GetSQL("ORDER_PREQUALIFICATION_TEMPLATE", loDataSet));

                            // A new DataSet is created here because the one just used still holds
                            // ORDER_ID. The name lookup needs only TEMPLATE_ID.
                            loDataSet = new DataSet();

                            Wrench_SQLBank.CSQLManager.MakeParm(ref loDataSet, "TEMPLATE_ID", DBManager.DataTypes.Int, loNPTHeader[i].TEMPLATE_ID.Value.ToString());
                            if (moDBManager.GetFieldValue("TEMPLATE_HEADER", "TEMPLATE_NAME", ref lcTemplateName, loDataSet) == Wrench_Shared.CEnumerator.ReturnCode.OK)
                            {
                                if (lcNewTemplateName.Length > 0)
                                    lcNewTemplateName += "," + lcTemplateName;
                                else
                                    lcNewTemplateName = lcTemplateName;
                            }

                        }
                    }
                    #endregion
                }
                // When nothing was queued, ExecuteSQL is never called and the method returns
                // Error.
                if (loSQL.Count > 0)
                {
                    if (moDBManager.ExecuteSQL(loSQL) == Wrench_Shared.CEnumerator.ReturnCode.OK)
                    {
                        lnRetCode = Wrench_Shared.CEnumerator.ReturnCode.OK;
                        // Logging happens only after ExecuteSQL succeeds. A non-empty name string
                        // also means the matching header list had at least one row, so indexing
                        // [0] is backed by that.
                        if (lcOldTemplateName.Length > 0)
                        {
                            lcLogMsg = "Prequalification template '" + lcOldTemplateName + "' removed";
                            // The removal entry is filed under the ORDER_ID of the first unlink
                            // row, with 0 as the fourth argument.
                            LogOperation(Wrench_Shared.CEnumerator.Project.Operations.UnlinkOrderTemplate, 
                                Wrench_Shared.CEnumerator.Objects.Projects, 
                                (int)loOPTHeader[0].ORDER_ID, 
                                0, 
                                lcLogMsg);
                        }

                        if (lcNewTemplateName.Length > 0)
                        {
                            lcLogMsg = "Prequalification template '" + lcNewTemplateName + "' added";
                            // Mirrors the removal log for added templates and uses the first link
                            // row's ORDER_ID.
                            LogOperation(Wrench_Shared.CEnumerator.Project.Operations.LinkOrderTemplate, Wrench_Shared.CEnumerator.Objects.Projects, (int)loNPTHeader[0].ORDER_ID, 0, lcLogMsg);
                        }
                    }
                }

            }
            catch (Exception exc)
            {
                // The exception text goes in as the parameter of message 1. lnRetCode is not
                // changed, so the method returns Error.
                loID = new List<string>();
                loID.Add(exc.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Wrench_Projects, 1, loID), count: 1);
            }
            finally
            {
                // Runs on every exit, including the early returns inside the try block.
                moDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.End);
                moDiagnostics = null;
                moDBManager = null;
                loSQL = null;
                loID = null;
                loDataSet = null;
            }

            return lnRetCode;
        }

        /// <summary>
        /// Reads prequalification template details, optionally narrowed by the request's filter
        /// criteria. The result is keyed "PREQUALIFICATION_TEMPLATE_DETAILS" in the SQL map passed
        /// to GetData.
        /// </summary>
        public Wrench_DataContract.Utilities.DataResponse GetPrequalificationTemplateList(Wrench_DataContract.Utilities.DataRequest getPrequalificationTemplateListRequest)
        {
            Wrench_Utilities.CDiagnostics moDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            CUtility moUtility = null;
            string lcFilterString = string.Empty;
            List<string> loID = null;
            List<string> loSQLParms = null;
            Dictionary<string, string> loSQLs = null;
            Wrench_DataContract.Utilities.DataResponse loDataResponse = null;
            try
            {
                moDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);
                if (getPrequalificationTemplateListRequest == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Wrench_Projects, 2), count: 1);
                    // ProcessStatus -1 marks a rejected request, and the caller receives null.
                    moBaton.Messages.ProcessStatus = -1;
                    return loDataResponse;
                }
                moUtility = new CUtility(ref moBaton);
                // MakeFilterCondition turns the criteria into a condition string. It is wrapped as
                // " AND ( ... )" so it can be appended to the SQL bank statement's existing
                // condition.
                if (getPrequalificationTemplateListRequest.filterCriteria != null && getPrequalificationTemplateListRequest.filterCriteria.Count > 0)
                {
                    lcFilterString = moUtility.MakeFilterCondition(getPrequalificationTemplateListRequest.filterCriteria);
                    if (lcFilterString.Length > 0)
                        lcFilterString = " AND " + "( " + lcFilterString + " )";
                }

                loSQLs = new Dictionary<string, string>();
                loSQLParms = new List<string>();
                // A placeholder is always supplied, either the filter or an empty string, so the
                // statement's positional slot is filled even with no filter.
                if (lcFilterString.Length > 0)
                    loSQLParms.Add(lcFilterString);
                else
                    loSQLParms.Add(string.Empty);
                loSQLs.Add("PREQUALIFICATION_TEMPLATE_DETAILS", Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Wrench_Projects, (int)ProjectsSQLs.GetPrequalificationTempList, loSQLParms));
                loDataResponse = new Wrench_DataContract.Utilities.DataResponse();
                // If GetData throws, the caller gets the empty DataResponse created on the line
                // above instead of null.
                loDataResponse = new Wrench_Utilities.CDBManager(ref moBaton).GetData(loSQLs);
                // ProcessStatus 1 is set only after GetData returns. An exception skips it and
                // adds message 1 instead.
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception exc)
            {
                loID = new List<string>();
                loID.Add(exc.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Wrench_Projects, 1, loID), count: 1);
            }
            finally
            {
                moDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.End);
                moDiagnostics = null;
                loID = null;
                loSQLParms = null;
                loSQLs = null;
                moUtility = null;
            }
            return loDataResponse;
        }

        /// <summary>
        /// Reads the templates linked to one order. The order comes from the request's
        /// objectProperties and is combined with any filter criteria before GetData runs.
        /// </summary>
        public Wrench_DataContract.Utilities.DataResponse GetOrderPrequalificationTemplates(Wrench_DataContract.Utilities.DataRequest getOrderPrequalificationTemplatesRequest)
        {
            Wrench_Utilities.CDiagnostics moDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            CUtility moUtility = null;
            string lcFilterString = string.Empty;
            // Stays -1 when no ORDER_ID property is found, and -1 is then passed to the SQL as the
            // order ID.
            long lnOrderId = -1;
            List<string> loID = null;
            List<string> loSQLParms = null;
            Dictionary<string, string> loSQLs = null;
            Wrench_DataContract.Utilities.DataResponse loDataResponse = null;
            try
            {
                moDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);
                if (getOrderPrequalificationTemplatesRequest == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Wrench_Projects, 2), count: 1);
                    moBaton.Messages.ProcessStatus = -1;
                    return loDataResponse;
                }
                // Every property is checked, so if ORDER_ID appears more than once, the last
                // matching one is used.
                for (int i = 0; i < getOrderPrequalificationTemplatesRequest.objectProperties.Count; i++)
                {
                    // The name match ignores case through ToUpper. The value must be a boxed long,
                    // so an ORDER_ID sent as an int or a string does not match and lnOrderId stays
                    // -1.
                    if (getOrderPrequalificationTemplatesRequest.objectProperties[i].PROPERTY is string && (getOrderPrequalificationTemplatesRequest.objectProperties[i].PROPERTY).ToUpper() == "ORDER_ID" && getOrderPrequalificationTemplatesRequest.objectProperties[i].PROPERTY_VALUE is long)
                    {
                        lnOrderId = getOrderPrequalificationTemplatesRequest.objectProperties[i].PROPERTY_VALUE;
                    }
                }
                moUtility = new CUtility(ref moBaton);
                if (getOrderPrequalificationTemplatesRequest.filterCriteria != null && getOrderPrequalificationTemplatesRequest.filterCriteria.Count > 0)
                {
                    lcFilterString = moUtility.MakeFilterCondition(getOrderPrequalificationTemplatesRequest.filterCriteria);
                    if (lcFilterString.Length > 0)
                        lcFilterString = " AND " + "( " + lcFilterString + " )";
                }
                loSQLs = new Dictionary<string, string>();
                loSQLParms = new List<string>();
                // The order ID fills the first positional slot and the filter (or an empty string)
                // fills the second, the same order the GetOrderPrequalificationTemplate SQL bank
                // entry receives.
                loSQLParms.Add(lnOrderId.ToString());
                if (lcFilterString.Length > 0)
                    loSQLParms.Add(lcFilterString);
                else
                    loSQLParms.Add(string.Empty);
                loSQLs.Add("ORDER_PREQUALIFICATION_TEMPLATE_DETAILS", Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Wrench_Projects, (int)ProjectsSQLs.GetOrderPrequalificationTemplate, loSQLParms));
                loDataResponse = new Wrench_DataContract.Utilities.DataResponse();
                // As in the list method, an exception from GetData leaves the caller with the
                // empty response from the line above and no ProcessStatus of 1.
                loDataResponse = new Wrench_Utilities.CDBManager(ref moBaton).GetData(loSQLs);
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception exc)
            {
                loID = new List<string>();
                loID.Add(exc.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Wrench_Projects, 1, loID), count: 1);
            }
            finally
            {
                // Runs on every exit, including the early return for a null request.
                moDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.End);
                moDiagnostics = null;
                loID = null;
                loSQLParms = null;
                loSQLs = null;
                moUtility = null;
            }
            return loDataResponse;
        }

    }
}
