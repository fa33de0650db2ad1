/*
 * Builds an HTML table for a mail body from database rows chosen by the mail's operation,
 * sub-operation and placeholder type, and hands the markup back through the ref string. It first
 * loads a column template for text-table placeholders and turns the template's field list into a
 * comma-led column string. A large switch on operationId and subOperationId then picks one query
 * text from CSQLManager and fills its parameters from ObjectIds, AdditionalInformation and the
 * user details on moBaton. After the query runs, web links from CUtility may be written into link
 * columns, helper and empty columns are dropped, and CTools renders the rows either against the
 * template or without it. Messages and diagnostics go through the shared moBaton field, and the
 * return code separates success from failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Mail;
using System.Web.UI.WebControls;
using System.Web;
using Wrench_DataContract.Mail;

using Wrench_SQLBank;
using Wrench_Shared;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.Mail;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_DataContract;
using static Wrench_Shared.CEnumerator.WAFileManager;

using Microsoft.Exchange.WebServices;
using System.Configuration.Assemblies;
using MailSubOperations = Wrench_Shared.CEnumerator.Works.MailSubOperations;
using Core = Wrench_Shared.CEnumerator.Works;

namespace PelvaNix
{
    public partial class CMail
    {
        /// <summary>
        /// This method is used to get the Email Table In HTML Format by Table/Grid FieldName Value
        /// </summary>
        /// <param name="oHTMLTableDetails">Details of the table to build</param>
        /// <param name="sInsertTable">Receives the generated HTML table</param>
        public ReturnCode GetMailMessageHTMLTable(HTMLTableDetails oHTMLTableDetails, ref string sInsertTable)
        {
            // The diagnostics object wraps the shared moBaton field. Its Start call pairs with the
            // Finish call in the finally block, which runs on every exit, including the early
            // returns inside the try.
            CDiagnostics d = new CDiagnostics(ref moBaton);
            // The database manager, utility and tools helpers start as null here and are built
            // inside the try, so a constructor that throws is reported through the catch block
            // instead of leaving the method.
            CDBManager dbmgr = default(CDBManager);
            CUtility oCUtility = default(CUtility);
            Wrench_Utilities.CTools otools = default(Wrench_Utilities.CTools);
            // dummyStr collects the positional parameters for one query text, dummySql collects
            // the finished statements handed to GetData, and args serves only the follow-up
            // correspondence lookup. Each branch of the switch below builds a fresh dummyStr
            // before filling it, so values from one branch never carry into another.
            System.Collections.Generic.List<string> dummyStr = new System.Collections.Generic.List<string>();
            System.Collections.Generic.List<string> dummySql = new System.Collections.Generic.List<string>();
            System.Collections.Generic.List<string> args = new System.Collections.Generic.List<string>();
            // Starts as the failure code so that each early return and the path through the catch
            // block report ErrorProcessingData; only the last step of the try sets Success.
            ReturnCode eRetVal = ReturnCode.ErrorProcessingData;
            
            // Stays null unless the mail type is a vertical or horizontal text table. The
            // rendering step at the end reads null here as the signal to use the generic table
            // builders instead of the template-driven ones.
            DataSet dbTemplate = null;
            // An empty DataSet has zero tables, so if no query is queued the row check after the
            // switch fails and no HTML is produced.
            DataSet dsData = new DataSet();
            // Passed empty to GenerateWebLink; nothing in this method adds entries to it.
            Dictionary<string, System.Collections.Generic.List<string>> htParam = new Dictionary<string, System.Collections.Generic.List<string>>();

            // Holds the comma-led list of template fields that the vertical-table queries select.
            // It stays empty when no template rows exist, and every vertical-table query branch
            // tests for a non-empty list, so none of them runs in that case.
            string sColumnList = string.Empty;
            // dsSourceTable and drwTemp serve the correspondence lookup in the web-link step;
            // iCorrSourceType starts at -1 to mean the source type was never read.
            DataSet dsSourceTable = null;
            DataRow[] drwTemp = null;
            int iCorrSourceType = -1;

            try
            {
                #region Diagnosis_Section_Header

                // *** Start Diagnosis & Processing Steps
                d.WrenchDiagnosis(DiagnosisTrigger.Start);

                #endregion Diagnosis_Section_Header

                #region Populate_Data_Task

                // All three helpers receive the same moBaton by reference, so messages and user
                // details they add or read are shared with this method.
                dbmgr = new CDBManager(ref moBaton);
                oCUtility = new CUtility(ref moBaton);
                otools = new Wrench_Utilities.CTools(ref moBaton);
                // A null details object is reported as missing parameters and the method returns
                // the failure code; the finally block still records the diagnostic finish.
                if (oHTMLTableDetails == null)
                {
                    // The missing-parameters message is added to the shared moBaton list as an
                    // error carrying ErrorProcessingData, so the caller has the reason alongside
                    // the failure code.
                    this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CMAIL, (int)Wrench_Shared.CEnumerator.CMail.Messages.MISSING_PARAMETERS, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, ReturnCode.ErrorProcessingData);
                    return eRetVal;
                }
                // Replaces the DataSet made at declaration with another empty one, so the
                // zero-table case still holds until GetData runs.
                dsData = new DataSet();

                // Only the two text-table placeholder types load a template; any other mailType,
                // such as DRIVER_TABLE, leaves dbTemplate null. A failed template load returns at
                // once with the failure code and adds no message here.
                if (oHTMLTableDetails.mailType == (int)MailPlaceHolders.VERTICAL_TEXT_TABLE)
                {
                    if (GetMailTemplateDetails(MailTemplateType.VERTICAL_TEXT_TABLE, oHTMLTableDetails.MailTemplateId, ref dbTemplate) != ReturnCode.Success)
                    {
                        return eRetVal;
                    }
                }
                else if (oHTMLTableDetails.mailType == (int)MailPlaceHolders.HORIZONTAL_TEXT_TABLE)
                {
                    // For a horizontal text table the template is loaded and the column list is
                    // built, but each query branch below requires VERTICAL_TEXT_TABLE, so no
                    // statement is queued and the method ends with Success and sInsertTable
                    // unchanged.
                    if (GetMailTemplateDetails(MailTemplateType.HORIZONTAL_TEXT_TABLE, oHTMLTableDetails.MailTemplateId, ref dbTemplate) != ReturnCode.Success)
                    {
                        return eRetVal;
                    }
                }
                
                // Each test guards the next: a null template, a template without the
                // MAIL_TEMPLATE_DTLS table, or one with no rows all leave sColumnList empty.
                if (dbTemplate != null && dbTemplate.Tables.Contains("MAIL_TEMPLATE_DTLS") && dbTemplate.Tables["MAIL_TEMPLATE_DTLS"].Rows.Count > 0)
                {
                    // Distinct drops repeated field names before joining, and string.Join writes a
                    // null entry as an empty string. For example, rows holding "DRV.SL_NO",
                    // "T.REF" and "T.REF" give "DRV.SL_NO,T.REF", which the next step turns into
                    // ",DRV.SL_NO,T.REF".
                    sColumnList = String.Join(",", dbTemplate.Tables["MAIL_TEMPLATE_DTLS"].AsEnumerable().Select(row => row.Field<string>("FIELD_NAME_DESC")).Distinct().ToArray());
                    // The StartsWith test keeps the comma from doubling: if the first distinct
                    // value is null, the joined text already reads like ",T.REF" and is kept as it
                    // is.
                    if (!string.IsNullOrEmpty(sColumnList) && !sColumnList.StartsWith(","))
                        sColumnList = "," + sColumnList;
                }
                
                // Reset so that only statements added by the switch reach GetData. Each branch
                // adds at most one statement, because the DRIVER_TABLE and VERTICAL_TEXT_TABLE
                // tests cannot both hold for one mailType. An operationId with no matching case
                // queues nothing, and the method then returns Success without touching
                // sInsertTable.
                dummySql = new List<string>();
                switch (oHTMLTableDetails.operationId)
                {
                    // The three tender operations share one block: an optional driver query
                    // followed by a sub-operation switch that can add a vertical-table query.
                    case (int)Wrench_Shared.CEnumerator.Mail.MailOperationList.FINALISED_ENQUIRIES:
                    case (int)Wrench_Shared.CEnumerator.Mail.MailOperationList.TENDER_FINALISED:
                    case (int)Wrench_Shared.CEnumerator.Mail.MailOperationList.REVIEW_OF_TENDER_INFORMATION:
                        
                        {
                            // The driver query depends only on mailType and is queued before the
                            // sub-operation switch, so it is added whatever the subOperationId is.
                            // No template is loaded for this mail type, so the table is later
                            // rendered without one.
                            if (oHTMLTableDetails.mailType == (int)MailPlaceHolders.DRIVER_TABLE)
                            {
                                dummyStr = new List<string>();
                                // ObjectIds is joined into one comma-separated parameter; for
                                // example ids 12 and 15 become "12,15".
                                dummyStr.Add(string.Join(",", oHTMLTableDetails.ObjectIds));
                                dummySql.Add(CSQLManager.GetSQL(Modules.WORKS, (int)Core.WorksQueryList.GET_TENDER_DRIVER_LINE_ITEM, dummyStr));
                            }
                            // Only three sub-operations produce a vertical table here; any other
                            // sub-operation adds nothing beyond a driver query already queued.
                            switch (oHTMLTableDetails.subOperationId)
                            {
                                // Register interest, query submission and response share
                                // GET_VERTICAL_DTLS_TENDER_STATUS with two parameters and read
                                // nothing from AdditionalInformation.
                                case (int)Wrench_Shared.CEnumerator.Tender.TenderMailSubOperation.REGISTER_INTEREST:
                                case (int)Wrench_Shared.CEnumerator.Tender.TenderMailSubOperation.SubmitQueries:
                                case (int)Wrench_Shared.CEnumerator.Tender.TenderMailSubOperation.SendRespone:
                                    if (oHTMLTableDetails.mailType == (int)MailPlaceHolders.VERTICAL_TEXT_TABLE && !string.IsNullOrEmpty(sColumnList))
                                    {
                                        // Removes the serial-number field together with its
                                        // trailing comma, e.g. ",DRV.SL_NO,T.REF" becomes ",T.REF"
                                        // and keeps its leading comma. A DRV.SL_NO that is the
                                        // last entry has no trailing comma and is not matched. The
                                        // same step recurs in each branch below; since sColumnList
                                        // is shared and only one branch runs, it is changed at
                                        // most once.
                                        if (sColumnList.Contains("DRV.SL_NO,"))
                                        {
                                            sColumnList = sColumnList.Replace("DRV.SL_NO,", "");
                                        }
                                        // The parameters are added in list order: the joined ids
                                        // first, then the column list.
                                        dummyStr = new List<string>();
                                        dummyStr.Add(string.Join(",", oHTMLTableDetails.ObjectIds));
                                        dummyStr.Add(sColumnList);
                                        dummySql.Add(CSQLManager.GetSQL(Modules.WORKS, (int)Core.WorksQueryList.GET_VERTICAL_DTLS_TENDER_STATUS, dummyStr));
                                    }
                                    break;
                            }
                            break;
                        }
                    // Instruction, claim and appointment operations share one inner switch. Each
                    // group of sub-operations below selects its own vertical-table query, and all
                    // follow the same guard on mailType and column list.
                    case (int)MailOperationList.INSTRUCT_OR_CLAIM:
                    case (int)MailOperationList.FOR_APPOINTMENT:
                            
                        
                        {
                            // A subOperationId that matches none of the groups below queues
                            // nothing, so the method ends with Success and no table.
                            switch(oHTMLTableDetails.subOperationId)
                            {
                                // This group maps to GET_VERTICAL_DTLS_CW_STATUS and adds the
                                // destination stage as a third parameter.
                                case (int)MailSubOperations.RAISE_CLARIFICATION_FOR_CLAIM:
                                case (int)MailSubOperations.CONVERT_FROM_CLAIM_TO_WORK_INSTRUCTION:
                                case (int)MailSubOperations.APPROVE_CLARIFICATION_FOR_CLAIM:
                                case (int)MailSubOperations.REMOVE_CLARIFICATION_CONVERT_TO_CLAIM:
                                case (int)MailSubOperations.CREATE_WORK_INST_FROM_EXISTING_CLAIM:
                                case (int)MailSubOperations.CONVERT_FROM_CLAIM_TO_WORK_INSTRUCTION_RM:
                                case (int)MailSubOperations.CREATE_CLAIM:
                                case (int)MailSubOperations.CREATE_WORK_INSTRUCTION:
                                case (int)MailSubOperations.APPROVE_CLAIM_PARENT:
                                case (int)MailSubOperations.APPROVE_AS_CLAIM:
                                case (int)MailSubOperations.RAISE_CAR_FOR_WORK_INSTRUCTION:
                                case (int)MailSubOperations.RAISE_APPOINTMENT:
                                case (int)MailSubOperations.APPROVE_CLARIFICATION:
                                case (int)MailSubOperations.APPROVE_WORK_INSTRUCTION:
                                case (int)MailSubOperations.RAISE_CAR_FOR_CLAIM:
                                case (int)MailSubOperations.CLARIFICATION_FOR_CAR_CLAIM:
                                case (int)MailSubOperations.UPDATE_CAR_FOR_WORK_INSTRUCTION:
                                case (int)MailSubOperations.UPDATE_CAR_FOR_CLAIM:
                                case (int)MailSubOperations.CONVERT_CLARIFICATION_WI:
                                case (int)MailSubOperations.CONVERT_CLARIFICATION_FOR_CLAIM:
                                case (int)MailSubOperations.APPROVE_CLARIFICATION_WI:
                                case (int)MailSubOperations.APPROVE_CLARIFICATION_FOR_CLAIM_OR_WI:
                                case (int)MailSubOperations.UPDATE_CAR_FOR_APPOINTMENT:
                                    // The guard repeats in every vertical branch: a non-vertical
                                    // mailType or an empty column list skips the query but still
                                    // leaves the switch normally, so the method ends with Success
                                    // and no table.
                                    if (oHTMLTableDetails.mailType == (int)MailPlaceHolders.VERTICAL_TEXT_TABLE && !string.IsNullOrEmpty(sColumnList))
                                    {

                                        // Defaults to -1 when the DESTINATION_STAGE_ID key is
                                        // missing or its list is null or empty. Only the first
                                        // entry is read; Convert.ToInt32 turns a null entry into 0
                                        // and throws on text that is not a number, which the catch
                                        // block records before the method returns the failure
                                        // code.
                                        int destinationStageId = -1;
                                        if (oHTMLTableDetails.AdditionalInformation.Keys.Contains("DESTINATION_STAGE_ID"))
                                        {
                                            System.Collections.Generic.List<string>valIns = oHTMLTableDetails.AdditionalInformation["DESTINATION_STAGE_ID"];
                                            if (valIns != null && valIns.Count > 0)
                                            {
                                                destinationStageId = Convert.ToInt32(valIns[0]);
                                            }
                                        }
                                        if (sColumnList.Contains("DRV.SL_NO,"))
                                        {
                                            sColumnList = sColumnList.Replace("DRV.SL_NO,", "");
                                        }
                                        dummyStr = new List<string>();
                                        dummyStr.Add(string.Join(",", oHTMLTableDetails.ObjectIds));
                                        dummyStr.Add(sColumnList);
                                        // The stage id goes in as text, so the default reaches the
                                        // query as "-1".
                                        dummyStr.Add(destinationStageId.ToString());
                                        dummySql.Add(CSQLManager.GetSQL(Modules.WORKS, (int)Core.WorksQueryList.GET_VERTICAL_DTLS_CW_STATUS, dummyStr));
                                    }
                                    break;
                                // This group uses GET_VERTICAL_DTLS_CC_STATUS with the same three
                                // parameters as the group above: joined ids, column list and
                                // destination stage.
                                case (int)MailSubOperations.CONVERT_FROM_CLAIM_TO_WI:
                                case (int)MailSubOperations.APPROVE_AS_PCW:
                                case (int)MailSubOperations.APPROVE_AS_CONTRACT_WORK:
                                case (int)MailSubOperations.RAISE_EOT:
                                case (int)MailSubOperations.CONVERT_CLARIFICATION_CLAIM:
                                case (int)MailSubOperations.APPROVE_CLARIFICATION_CLAIM:
                                case (int)MailSubOperations.REMOVE_CLARIFICATION_CONVERT_TO_WI:
                                case (int)MailSubOperations.CREATE_CLAIM_FROM_EXISTING_WI:
                                case (int)MailSubOperations.CONVERT_FROM_WI_TO_CLAIM:
                                case (int)MailSubOperations.CREATE_PCW:
                                case (int)MailSubOperations.CREATE_CONTRACTOR_WORK:
                                case (int)MailSubOperations.CREATE_EOT:
                                case (int)MailSubOperations.APPROVE_PCW:
                                case (int)MailSubOperations.APPROVE_CONTRACTOR_WORK:
                                case (int)MailSubOperations.APPROVE_EOT:
                                case (int)MailSubOperations.CONVERT_CLARIFICATION_PCW:
                                case (int)MailSubOperations.CONVERT_CLARIFICATION_CW:
                                case (int)MailSubOperations.CONVERT_CLARIFICATION_EOT:
                                case (int)MailSubOperations.APPROVE_CLARIFICATION_PCW:
                                case (int)MailSubOperations.APPROVE_CLARIFICATION_CW:
                                case (int)MailSubOperations.APPROVE_CLARIFICATION_EOT:

                                    {
                                        // Same guard and stage handling as the first group; only
                                        // the query id chosen at the end differs.
                                        if (oHTMLTableDetails.mailType == (int)MailPlaceHolders.VERTICAL_TEXT_TABLE && !string.IsNullOrEmpty(sColumnList))
                                        {

                                            int destinationStageId1 = -1;
                                            if (oHTMLTableDetails.AdditionalInformation.Keys.Contains("DESTINATION_STAGE_ID"))
                                            {
                                                System.Collections.Generic.List<string>valIns = oHTMLTableDetails.AdditionalInformation["DESTINATION_STAGE_ID"];
                                                if (valIns != null && valIns.Count > 0)
                                                {
                                                    destinationStageId1 = Convert.ToInt32(valIns[0]);
                                                }
                                            }
                                            if (sColumnList.Contains("DRV.SL_NO,"))
                                            {
                                                sColumnList = sColumnList.Replace("DRV.SL_NO,", "");
                                            }
                                            dummyStr = new List<string>();
                                            dummyStr.Add(string.Join(",", oHTMLTableDetails.ObjectIds));
                                            dummyStr.Add(sColumnList);
                                            dummyStr.Add(destinationStageId1.ToString());
                                            dummySql.Add(CSQLManager.GetSQL(Modules.WORKS, (int)Core.WorksQueryList.GET_VERTICAL_DTLS_CC_STATUS, dummyStr));
                                        }
                                        break;
                                    }
                                // The two recall cases read the destination stage plus the first
                                // ADD_USERS and REMOVE_USERS entries, and pass all five values to
                                // GET_VERTICAL_DTLS_REJECT_STATUS.
                                case (int)MailSubOperations.RECALL_FROM_CLAIM:
                                case (int)MailSubOperations.RECALL_FROM_PCW:
                                    if (oHTMLTableDetails.mailType == (int)MailPlaceHolders.VERTICAL_TEXT_TABLE && !string.IsNullOrEmpty(sColumnList))
                                    {

                                        // The stage is read the same way as in the groups above:
                                        // first entry, -1 by default.
                                        int destinationStageId = -1;
                                        if (oHTMLTableDetails.AdditionalInformation.Keys.Contains("DESTINATION_STAGE_ID"))
                                        {
                                            System.Collections.Generic.List<string>valIns = oHTMLTableDetails.AdditionalInformation["DESTINATION_STAGE_ID"];
                                            if (valIns != null && valIns.Count > 0)
                                            {
                                                destinationStageId = Convert.ToInt32(valIns[0]);
                                            }
                                        }
                                        // A missing key or an empty or null list leaves the user
                                        // text empty. Only the first entry of the list is used, so
                                        // further entries are ignored.
                                        string sRemoveUsers = string.Empty;
                                        if (oHTMLTableDetails.AdditionalInformation.Keys.Contains("REMOVE_USERS"))
                                        {
                                            System.Collections.Generic.List<string>value = oHTMLTableDetails.AdditionalInformation["REMOVE_USERS"];
                                            if (value != null && value.Count > 0)
                                            {
                                                sRemoveUsers = value[0];
                                            }
                                        }


                                        string sAddUsers = string.Empty;
                                        if (oHTMLTableDetails.AdditionalInformation.Keys.Contains("ADD_USERS"))
                                        {
                                            System.Collections.Generic.List<string>value = oHTMLTableDetails.AdditionalInformation["ADD_USERS"];
                                            if (value != null && value.Count > 0)
                                            {
                                                sAddUsers = value[0];
                                            }
                                        }
                                        if (sColumnList.Contains("DRV.SL_NO,"))
                                        {
                                            sColumnList = sColumnList.Replace("DRV.SL_NO,", "");
                                        }
                                        // Added users are passed before removed users even though
                                        // they are read in the opposite order, so this list, not
                                        // the order of the reads above, fixes their positions:
                                        // ids, columns, stage, added users, removed users.
                                        dummyStr = new List<string>();
                                        dummyStr.Add(string.Join(",", oHTMLTableDetails.ObjectIds));
                                        dummyStr.Add(sColumnList);
                                        dummyStr.Add(destinationStageId.ToString());
                                        dummyStr.Add(sAddUsers);
                                        dummyStr.Add(sRemoveUsers);

                                        dummySql.Add(CSQLManager.GetSQL(Modules.WORKS, (int)Core.WorksQueryList.GET_VERTICAL_DTLS_REJECT_STATUS, dummyStr));
                                    }
                                    break;
                                // Same five parameters as the previous group, sent to
                                // GET_VERTICAL_DTLS_REJECT_WI_CW_STATUS instead.
                                case (int)MailSubOperations.RECALL_FROM_WI:
                                case (int)MailSubOperations.RECALL_FROM_CONTRCTOR_WORK:
                                    if (oHTMLTableDetails.mailType == (int)MailPlaceHolders.VERTICAL_TEXT_TABLE && !string.IsNullOrEmpty(sColumnList))
                                    {

                                        int destinationStageId = -1;
                                        if (oHTMLTableDetails.AdditionalInformation.Keys.Contains("DESTINATION_STAGE_ID"))
                                        {
                                            System.Collections.Generic.List<string>valIns = oHTMLTableDetails.AdditionalInformation["DESTINATION_STAGE_ID"];
                                            if (valIns != null && valIns.Count > 0)
                                            {
                                                destinationStageId = Convert.ToInt32(valIns[0]);
                                            }
                                        }
                                        string sRemoveUsers = string.Empty;
                                        if (oHTMLTableDetails.AdditionalInformation.Keys.Contains("REMOVE_USERS"))
                                        {
                                            System.Collections.Generic.List<string>value = oHTMLTableDetails.AdditionalInformation["REMOVE_USERS"];
                                            if (value != null && value.Count > 0)
                                            {
                                                sRemoveUsers = value[0];
                                            }
                                        }


                                        string sAddUsers = string.Empty;
                                        if (oHTMLTableDetails.AdditionalInformation.Keys.Contains("ADD_USERS"))
                                        {
                                            System.Collections.Generic.List<string>value = oHTMLTableDetails.AdditionalInformation["ADD_USERS"];
                                            if (value != null && value.Count > 0)
                                            {
                                                sAddUsers = value[0];
                                            }
                                        }
                                        if (sColumnList.Contains("DRV.SL_NO,"))
                                        {
                                            sColumnList = sColumnList.Replace("DRV.SL_NO,", "");
                                        }
                                        dummyStr = new List<string>();
                                        dummyStr.Add(string.Join(",", oHTMLTableDetails.ObjectIds));
                                        dummyStr.Add(sColumnList);
                                        dummyStr.Add(destinationStageId.ToString());
                                        dummyStr.Add(sAddUsers);
                                        dummyStr.Add(sRemoveUsers);

                                        dummySql.Add(CSQLManager.GetSQL(Modules.WORKS, (int)Core.WorksQueryList.GET_VERTICAL_DTLS_REJECT_WI_CW_STATUS, dummyStr));
                                    }
                                    break;
                                // These recall cases take the whole ROUTING_ID list rather than
                                // its first entry. A missing key gives an empty list and so an
                                // empty third parameter; a key mapped to a null list makes
                                // string.Join throw, which ends in the catch block.
                                case (int)MailSubOperations.RECALL_FROM_ASSOCIATE_CW:
                                case (int)MailSubOperations.RECALL_FROM_ASSOCIATE_WI:
                                    if (oHTMLTableDetails.mailType == (int)MailPlaceHolders.VERTICAL_TEXT_TABLE && !string.IsNullOrEmpty(sColumnList))
                                    {
                                        List<string> drmIds = new List<string>();
                                        if (oHTMLTableDetails.AdditionalInformation.Keys.Contains("ROUTING_ID"))
                                        {
                                            drmIds = oHTMLTableDetails.AdditionalInformation["ROUTING_ID"];
                                        }
                                        if (sColumnList.Contains("DRV.SL_NO,"))
                                        {
                                            sColumnList = sColumnList.Replace("DRV.SL_NO,", "");
                                        }
                                        dummyStr = new List<string>();
                                        dummyStr.Add(string.Join(",", oHTMLTableDetails.ObjectIds));
                                        dummyStr.Add(sColumnList);
                                        // Routing ids are joined the same way as object ids; for
                                        // example 7 and 9 become "7,9".
                                        dummyStr.Add(string.Join(",", drmIds));
                                        dummySql.Add(CSQLManager.GetSQL(Modules.WORKS, (int)Core.WorksQueryList.GET_VERTICAL_DTLS_ATTACH_STATUS, dummyStr));
                                    }
                                    break;
                                // Same ids, columns and routing ids as the previous group, sent to
                                // GET_VERTICAL_DTLS_ATTACH_STATUS_CC.
                                case (int)MailSubOperations.RECALL_FROM_ASSOCIATE_CONTRCTOR_WORK:
                                case (int)MailSubOperations.RECALL_FROM_ASSOCIATE_CLAIM:
                                    if (oHTMLTableDetails.mailType == (int)MailPlaceHolders.VERTICAL_TEXT_TABLE && !string.IsNullOrEmpty(sColumnList))
                                    {
                                        List<string> drmIds = new List<string>();
                                        if (oHTMLTableDetails.AdditionalInformation.Keys.Contains("ROUTING_ID"))
                                        {
                                            drmIds = oHTMLTableDetails.AdditionalInformation["ROUTING_ID"];
                                        }
                                        if (sColumnList.Contains("DRV.SL_NO,"))
                                        {
                                            sColumnList = sColumnList.Replace("DRV.SL_NO,", "");
                                        }
                                        dummyStr = new List<string>();
                                        dummyStr.Add(string.Join(",", oHTMLTableDetails.ObjectIds));
                                        dummyStr.Add(sColumnList);
                                        dummyStr.Add(string.Join(",", drmIds));
                                        dummySql.Add(CSQLManager.GetSQL(Modules.WORKS, (int)Core.WorksQueryList.GET_VERTICAL_DTLS_ATTACH_STATUS_CC, dummyStr));
                                    }
                                    break;
                                // All of these recall, reconvert and reject-then-approve cases
                                // share GET_VERTICAL_DTLS_CW_STATUS_RECALL with ids, columns and
                                // the destination stage.
                                case (int)MailSubOperations.RECALL_FROM_WI_AND_ATTACH_DRMS:
                                case (int)MailSubOperations.RECALL_FROM_CLAIM_AND_ATTACH_DRMS:
                                case (int)MailSubOperations.RECALL_FROM_CLARIFICATION_WI_AND_ATTACH_DRMS:
                                case (int)MailSubOperations.RECALL_FROM_CLARIFICATION_CLAIM_AND_ATTACH_DRMS:
                                case (int)MailSubOperations.RECALL_CLARIFICATION_AND_APPROVE_WI:
                                case (int)MailSubOperations.RECALL_CLARIFICATION_AND_APPROVE_CLAIM:
                                case (int)MailSubOperations.RECALL_CLARIFICATION_AND_RECONVERT_WI:
                                case (int)MailSubOperations.RECALL_CLARFICATION_AND_RECONVERT_CLAIM:
                                case (int)MailSubOperations.CLARIFICATION_REJECT_AND_RECONVERT_WI:
                                case (int)MailSubOperations.CLARIFICATION_REJECT_AND_RECONVERT_CLAIM:
                                case (int)MailSubOperations.CLARIFICATION_REJECT_AND_APPROVE_WI:
                                case (int)MailSubOperations.CLARIFICATION_REJECT_AND_APPROVE_CLAIM:
                                case (int)MailSubOperations.RECALL_CW_CLAIM_AND_ATTACH_DRMS:
                                case (int)MailSubOperations.RECALL_CLAIM_AND_ATTACH_DRMS:
                                case (int)MailSubOperations.RECALL_FROM_WI_CLARIFICATION_AND_ATTACH_DRMS:
                                case (int)MailSubOperations.RECALL_FROM_CLAIM_CLARIFICATION_AND_ATTACH_DRMS:
                                case (int)MailSubOperations.RECALL_WI_CLARIFICATION_AND_APPROVE_WI:
                                case (int)MailSubOperations.RECALL_CLAIM_CLARIFICATION_AND_APPROVE_CLAIM:
                                case (int)MailSubOperations.RECALL_WI_CLARIFICATION_AND_RECONVERT_WI:
                                case (int)MailSubOperations.RECALL_CLAIM_CLARFICATION_AND_RECONVERT_CLAIM:
                                case (int)MailSubOperations.CLARIFICATION_REJECT_AND_RECONVERT_CW_WI:
                                case (int)MailSubOperations.CLARIFICATION_REJECT_AND_APPROVE_CW_WI:
                                case (int)MailSubOperations.RECALL_CONTRCTOR_WORKCLAIM_AND_ATTACH_DRMS:
                                case (int)MailSubOperations.RECALL_CLAIM_CLARIFICATION_AND_APPROVE_WORK:
                                case (int)MailSubOperations.CLARIFICATION_REJECT_AND_APPROVE_WORK:
                                case (int)MailSubOperations.RECALL_UPDATE_CAR_APPOINTMENT:
                                    {
                                        if (oHTMLTableDetails.mailType == (int)MailPlaceHolders.VERTICAL_TEXT_TABLE && !string.IsNullOrEmpty(sColumnList))
                                        {

                                            // The stage defaults to -1 and takes only the first
                                            // DESTINATION_STAGE_ID entry, as in the other
                                            // stage-reading groups.
                                            int destinationStageId = -1;
                                            if (oHTMLTableDetails.AdditionalInformation.Keys.Contains("DESTINATION_STAGE_ID"))
                                            {
                                                System.Collections.Generic.List<string>valIns = oHTMLTableDetails.AdditionalInformation["DESTINATION_STAGE_ID"];
                                                if (valIns != null && valIns.Count > 0)
                                                {
                                                    destinationStageId = Convert.ToInt32(valIns[0]);
                                                }
                                            }
                                            if (sColumnList.Contains("DRV.SL_NO,"))
                                            {
                                                sColumnList = sColumnList.Replace("DRV.SL_NO,", "");
                                            }
                                            dummyStr = new List<string>();
                                            dummyStr.Add(string.Join(",", oHTMLTableDetails.ObjectIds));
                                            dummyStr.Add(sColumnList);
                                            dummyStr.Add(destinationStageId.ToString());
                                            dummySql.Add(CSQLManager.GetSQL(Modules.WORKS, (int)Core.WorksQueryList.GET_VERTICAL_DTLS_CW_STATUS_RECALL, dummyStr));
                                        }
                                        break;
                                    }
                                // The clarification instruct and date-change cases use
                                // GET_VERTICAL_CLARIFICATION_CC_STATUS with ids, columns and
                                // destination stage.
                                case (int)MailSubOperations.CLARIFICATION_ACTUAL_INSTRUCT_RAISE_CW_WI:
                                case (int)MailSubOperations.CLARIFICATION_ACTUAL_INSTRUCT_APPROVE_CW_WI:
                                case (int)MailSubOperations.CLARIFICATION_ACTUAL_INSTRUCT_RAISE_CLAIM:
                                case (int)MailSubOperations.CLARIFICATION_ACTUAL_INSTRUCT_APPROVE_CLAIM:
                                case (int)MailSubOperations.CLARIFICATION_INSTRUCT_DATECHANGE_RAISE_CW_WI:
                                case (int)MailSubOperations.CLARIFICATION_INSTRUCT_DATECHANGE_APPROVE_CW_WI:
                                case (int)MailSubOperations.CLARIFICATION_INSTRUCT_DATECHANGE_RAISE_CLAIM:
                                case (int)MailSubOperations.CLARIFICATION_INSTRUCT_DATECHANGE_APPROVE_CLAIM:
                                case (int)MailSubOperations.CLARIFICATION_ACTUAL_INSTRUCT_RAISE_PCW:
                                case (int)MailSubOperations.CLARIFICATION_ACTUAL_INSTRUCT_APPROVE_PCW:
                                case (int)MailSubOperations.CLARIFICATION_ACTUAL_INSTRUCT_RAISE_CW:
                                case (int)MailSubOperations.CLARIFICATION_ACTUAL_INSTRUCT_APPROVE_CW:
                                case (int)MailSubOperations.CLARIFICATION_ACTUAL_INSTRUCT_RAISE_EOT:
                                case (int)MailSubOperations.CLARIFICATION_ACTUAL_INSTRUCT_APPROVE_EOT:
                                case (int)MailSubOperations.CLARIFICATION_INSTRUCT_DATECHANGE_RAISE_PCW:
                                case (int)MailSubOperations.CLARIFICATION_INSTRUCT_DATECHANGE_APPROVE_PCW:
                                case (int)MailSubOperations.CLARIFICATION_INSTRUCT_DATECHANGE_RAISE_CW:
                                case (int)MailSubOperations.CLARIFICATION_INSTRUCT_DATECHANGE_APPROVE_CW:
                                case (int)MailSubOperations.CLARIFICATION_INSTRUCT_DATECHANGE_RAISE_EOT:
                                case (int)MailSubOperations.CLARIFICATION_INSTRUCT_DATECHANGE_APPROVE_EOT:

                                    {
                                        if (oHTMLTableDetails.mailType == (int)MailPlaceHolders.VERTICAL_TEXT_TABLE && !string.IsNullOrEmpty(sColumnList))
                                        {

                                            int destinationStageId1 = -1;
                                            if (oHTMLTableDetails.AdditionalInformation.Keys.Contains("DESTINATION_STAGE_ID"))
                                            {
                                                System.Collections.Generic.List<string>valIns = oHTMLTableDetails.AdditionalInformation["DESTINATION_STAGE_ID"];
                                                if (valIns != null && valIns.Count > 0)
                                                {
                                                    destinationStageId1 = Convert.ToInt32(valIns[0]);
                                                }
                                            }
                                            if (sColumnList.Contains("DRV.SL_NO,"))
                                            {
                                                sColumnList = sColumnList.Replace("DRV.SL_NO,", "");
                                            }
                                            dummyStr = new List<string>();
                                            dummyStr.Add(string.Join(",", oHTMLTableDetails.ObjectIds));
                                            dummyStr.Add(sColumnList);
                                            dummyStr.Add(destinationStageId1.ToString());
                                            dummySql.Add(CSQLManager.GetSQL(Modules.WORKS, (int)Core.WorksQueryList.GET_VERTICAL_CLARIFICATION_CC_STATUS, dummyStr));
                                        }
                                        break;
                                    }
                                // Destination, cut-off and period-for-completion changes send only
                                // ids and columns to GET_VERTICAL_DTLS_DATE_CHANGE_ACTUAL_CC and
                                // read nothing from AdditionalInformation.
                                case (int)MailSubOperations.APPOINTMENT_DESTINATION_CHANGE:
                                case (int)MailSubOperations.APPOINTMENT_CUT_OF_START_CHANGE:
                                case (int)MailSubOperations.APPOINTMENT_PERIOD_FOR_COMPLETION_CHANGE:
                                case (int)MailSubOperations.CONTRACTORWORK_DESTINATION_CHANGE:
                                case (int)MailSubOperations.CONTRACTORWORK_CUT_OF_START_CHANGE:
                                case (int)MailSubOperations.CONTRACTORWORK_PERIOD_FOR_COMPLETION_CHANGE:
                                case (int)MailSubOperations.WI_DESTINATION_CHANGE:
                                case (int)MailSubOperations.WI_CUT_OF_START_CHANGE:
                                case (int)MailSubOperations.WI_PERIOD_FOR_COMPLETION_CHANGE:
                                case (int)MailSubOperations.CLAIM_DESTINATION_CHANGE:
                                case (int)MailSubOperations.CLAIM_CUT_OF_START_CHANGE:
                                case (int)MailSubOperations.CLAIM_PERIOD_FOR_COMPLETION_CHANGE:
                                case (int)MailSubOperations.CLAIM_WORK_START_DATE_CHANGE:
                                case (int)MailSubOperations.CLAIM_WORK_END_DATE_CHANGE:
                                case (int)MailSubOperations.CLAIM_PERIOD_FOR_COMPLETION_CHANGE_WELRORA:
                                case (int)MailSubOperations.CW_DESTINATION_CHANGE:
                                case (int)MailSubOperations.CW_CUT_OF_START_CHANGE:
                                case (int)MailSubOperations.CW_PERIOD_FOR_COMPLETION_CHANGE:
                                case (int)MailSubOperations.CW_WORK_START_DATE_CHANGE:
                                case (int)MailSubOperations.CW_WORK_END_DATE_CHANGE:

                                    {
                                        if (oHTMLTableDetails.mailType == (int)MailPlaceHolders.VERTICAL_TEXT_TABLE && !string.IsNullOrEmpty(sColumnList))
                                        {
                                            if (sColumnList.Contains("DRV.SL_NO,"))
                                            {
                                                sColumnList = sColumnList.Replace("DRV.SL_NO,", "");
                                            }
                                            dummyStr = new List<string>();
                                            dummyStr.Add(string.Join(",", oHTMLTableDetails.ObjectIds));
                                            dummyStr.Add(sColumnList);
                                            dummySql.Add(CSQLManager.GetSQL(Modules.WORKS, (int)Core.WorksQueryList.GET_VERTICAL_DTLS_DATE_CHANGE_ACTUAL_CC, dummyStr));
                                        }
                                        break;
                                    }
                                // These two cases strip the serial field before reading
                                // ROUTING_ID, the reverse of the recall groups above. The two
                                // steps are independent, so the order does not change the
                                // parameters sent to GET_VERTICAL_DTLS_REMOVE_ATTACH_STATUS.
                                case (int)MailSubOperations.CONTRACTOR_WORK_REMOVE_FROM_REPLY_PERIOD:
                                case (int)MailSubOperations.WI_REMOVE_FROM_REPLY_PERIOD:
                                    {
                                        if (oHTMLTableDetails.mailType == (int)MailPlaceHolders.VERTICAL_TEXT_TABLE && !string.IsNullOrEmpty(sColumnList))
                                        {
                                            if (sColumnList.Contains("DRV.SL_NO,"))
                                            {
                                                sColumnList = sColumnList.Replace("DRV.SL_NO,", "");
                                            }
                                            List<string> drmIds = new List<string>();
                                            if (oHTMLTableDetails.AdditionalInformation.Keys.Contains("ROUTING_ID"))
                                            {
                                                drmIds = oHTMLTableDetails.AdditionalInformation["ROUTING_ID"];
                                            }
                                            dummyStr = new List<string>();
                                            dummyStr.Add(string.Join(",", oHTMLTableDetails.ObjectIds));
                                            dummyStr.Add(sColumnList);
                                            dummyStr.Add(string.Join(",", drmIds));
                                            dummySql.Add(CSQLManager.GetSQL(Modules.WORKS, (int)Core.WorksQueryList.GET_VERTICAL_DTLS_REMOVE_ATTACH_STATUS, dummyStr));
                                        }
                                        break;
                                    }
                                // Same three parameters as the case above, sent to
                                // GET_VERTICAL_DTLS_REMOVE_ATTACH_STATUS_CC.
                                case (int)MailSubOperations.CLAIM_REMOVE_FROM_REPLY_PERIOD:
                                    {
                                        if (oHTMLTableDetails.mailType == (int)MailPlaceHolders.VERTICAL_TEXT_TABLE && !string.IsNullOrEmpty(sColumnList))
                                        {
                                            if (sColumnList.Contains("DRV.SL_NO,"))
                                            {
                                                sColumnList = sColumnList.Replace("DRV.SL_NO,", "");
                                            }
                                            List<string> drmIds = new List<string>();
                                            if (oHTMLTableDetails.AdditionalInformation.Keys.Contains("ROUTING_ID"))
                                            {
                                                drmIds = oHTMLTableDetails.AdditionalInformation["ROUTING_ID"];
                                            }
                                            dummyStr = new List<string>();
                                            dummyStr.Add(string.Join(",", oHTMLTableDetails.ObjectIds));
                                            dummyStr.Add(sColumnList);
                                            dummyStr.Add(string.Join(",", drmIds));
                                            dummySql.Add(CSQLManager.GetSQL(Modules.WORKS, (int)Core.WorksQueryList.GET_VERTICAL_DTLS_REMOVE_ATTACH_STATUS_CC, dummyStr));
                                        }
                                        break;
                                    }
                                // The remaining date-change and alternate-address cases send just
                                // ids and columns to GET_VERTICAL_DTLS_CC.
                                case (int)MailSubOperations.APPOINTMENT_WORK_START_DATE_CHANGE:
                                case (int)MailSubOperations.APPOINTMENT_WORK_END_DATE_CHANGE:
                                case (int)MailSubOperations.CW_DATE_CHANGE_CLARIFICATION_RAISE:
                                case (int)MailSubOperations.CW_DATE_CHANGE_CLARIFICATION_APPOVE:
                                case (int)MailSubOperations.CLAIM_DATE_CHANGE_CLARIFICATION_RAISE:
                                case (int)MailSubOperations.CLAIM_DATE_CHANGE_CLARIFICATION_APPOVE:
                                case (int)MailSubOperations.FOR_APPOINTMENT_ALTERNATE_ADDRESS_EDIT:
                                case (int)MailSubOperations.CW_DATE_CHANGE_ACTUAL_RAISE:
                                case (int)MailSubOperations.CW_DATE_CHANGE_ACTUAL_APPOVE:
                                case (int)MailSubOperations.CLAIM_DATE_CHANGE_ACTUAL_RAISE:
                                case (int)MailSubOperations.CLAIM_DATE_CHANGE_ACTUAL_APPOVE:
                                case (int)MailSubOperations.CLAIM_DATE_CHANGE_CLARIFICATION_RAISE_WELRORA:
                                case (int)MailSubOperations.CLAIM_DATE_CHANGE_CLARIFICATION_APPROVE_WELRORA:
                                case (int)MailSubOperations.PCW_DATE_CHANGE_CLARIFICATION_RAISE:
                                case (int)MailSubOperations.PCW_DATE_CHANGE_CLARIFICATION_APPOVE:
                                case (int)MailSubOperations.EOT_DATE_CHANGE_CLARIFICATION_RAISE:
                                case (int)MailSubOperations.EOT_DATE_CHANGE_CLARIFICATION_APPOVE:
                                case (int)MailSubOperations.PCW_DATE_CHANGE_ACTUAL_RAISE:
                                case (int)MailSubOperations.PCW_DATE_CHANGE_ACTUAL_APPOVE:
                                case (int)MailSubOperations.EOT_DATE_CHANGE_ACTUAL_RAISE:
                                case (int)MailSubOperations.EOT_DATE_CHANGE_ACTUAL_APPOVE:

                                    {
                                        if (oHTMLTableDetails.mailType == (int)MailPlaceHolders.VERTICAL_TEXT_TABLE && !string.IsNullOrEmpty(sColumnList))
                                        {
                                            if (sColumnList.Contains("DRV.SL_NO,"))
                                            {
                                                sColumnList = sColumnList.Replace("DRV.SL_NO,", "");
                                            }
                                            dummyStr = new List<string>();
                                            dummyStr.Add(string.Join(",", oHTMLTableDetails.ObjectIds));
                                            dummyStr.Add(sColumnList);
                                            dummySql.Add(CSQLManager.GetSQL(Modules.WORKS, (int)Core.WorksQueryList.GET_VERTICAL_DTLS_CC, dummyStr));
                                        }
                                        break;
                                    }

                            }
                            break;
                        }
                    // For change proposal forms the sub-operation values come from the
                    // CPM_CommonCoreV2 enum, not from MailSubOperations. The three cases differ in
                    // their query and in the user detail they add.
                    case (int)MailOperationList.CHANGE_PROPOSAL_FORM:
                       
                        
                        {
                            

                            switch (oHTMLTableDetails.subOperationId)
                            {
                                case (int)CPM_CommonCoreV2.MailSubOperation.REJECT:
                                    if (oHTMLTableDetails.mailType == (int)MailPlaceHolders.VERTICAL_TEXT_TABLE && !string.IsNullOrEmpty(sColumnList))
                                    {
                                        if (sColumnList.Contains("DRV.SL_NO,"))
                                        {
                                            sColumnList = sColumnList.Replace("DRV.SL_NO,", "");
                                        }
                                        dummyStr = new List<string>();
                                        dummyStr.Add(string.Join(",", oHTMLTableDetails.ObjectIds));
                                        dummyStr.Add(sColumnList);
                                        // The reject query receives the numeric user id from
                                        // moBaton as its third parameter.
                                        dummyStr.Add(moBaton.iUserId.ToString());
                                        dummySql.Add(CSQLManager.GetSQL(Modules.WORKS, (int)Core.WorksQueryList.GET_VERTICAL_DTLS_CP_REJECT_STATUS, dummyStr));
                                    }
                                    break;
                                // Return sends only ids and columns to its own query.
                                case (int)CPM_CommonCoreV2.MailSubOperation.RETURN:
                                    if (oHTMLTableDetails.mailType == (int)MailPlaceHolders.VERTICAL_TEXT_TABLE && !string.IsNullOrEmpty(sColumnList))
                                    {
                                        if (sColumnList.Contains("DRV.SL_NO,"))
                                        {
                                            sColumnList = sColumnList.Replace("DRV.SL_NO,", "");
                                        }
                                        dummyStr = new List<string>();
                                        dummyStr.Add(string.Join(",", oHTMLTableDetails.ObjectIds));
                                        dummyStr.Add(sColumnList);
                                        dummySql.Add(CSQLManager.GetSQL(Modules.WORKS, (int)Core.WorksQueryList.GET_VERTICAL_DTLS_CP_RETURN_STATUS, dummyStr));
                                    }
                                    break;
                                case (int)CPM_CommonCoreV2.MailSubOperation.CANCEL:
                                    if (oHTMLTableDetails.mailType == (int)MailPlaceHolders.VERTICAL_TEXT_TABLE && !string.IsNullOrEmpty(sColumnList))
                                    {
                                        if (sColumnList.Contains("DRV.SL_NO,"))
                                        {
                                            sColumnList = sColumnList.Replace("DRV.SL_NO,", "");
                                        }
                                        dummyStr = new List<string>();
                                        dummyStr.Add(string.Join(",", oHTMLTableDetails.ObjectIds));
                                        dummyStr.Add(sColumnList);
                                        // Cancel passes the user name from moBaton rather than the
                                        // numeric id.
                                        dummyStr.Add(moBaton.sUserName);
                                        dummySql.Add(CSQLManager.GetSQL(Modules.WORKS, (int)Core.WorksQueryList.GET_VERTICAL_DTLS_CP_SUBMISSION_WITHDRAW_STATUS, dummyStr));
                                    }
                                    break;
                            }
                            break;
                        }
                    // Submission forms handle only cancel, using the same withdraw-status query
                    // and user name as the change proposal cancel above.
                    case (int)MailOperationList.SUBMISSION_FORM:
                        
                        
                        {
                            switch (oHTMLTableDetails.subOperationId)
                            {
                                case (int)CPM_CommonCoreV2.MailSubOperation.CANCEL:
                                    if (oHTMLTableDetails.mailType == (int)MailPlaceHolders.VERTICAL_TEXT_TABLE && !string.IsNullOrEmpty(sColumnList))
                                    {
                                        if (sColumnList.Contains("DRV.SL_NO,"))
                                        {
                                            sColumnList = sColumnList.Replace("DRV.SL_NO,", "");
                                        }
                                        dummyStr = new List<string>();
                                        dummyStr.Add(string.Join(",", oHTMLTableDetails.ObjectIds));
                                        dummyStr.Add(sColumnList);
                                        dummyStr.Add(moBaton.sUserName);
                                        dummySql.Add(CSQLManager.GetSQL(Modules.WORKS, (int)Core.WorksQueryList.GET_VERTICAL_DTLS_CP_SUBMISSION_WITHDRAW_STATUS, dummyStr));
                                    }
                                    break;
                            }
                            break;
                        }
                    // Photo receipt forms and incoming transmittals handle DELETE through the same
                    // withdraw-status query and user name.
                    case (int)MailOperationList.CPM_PHOTO_RECEIPT_FORM:
                    case (int)MailOperationList.INCOMING_TRANSMITTAL:
                           
                        {
                            switch (oHTMLTableDetails.subOperationId)
                            {
                                case (int)MailSubOperations.DELETE:
                                    if (oHTMLTableDetails.mailType == (int)MailPlaceHolders.VERTICAL_TEXT_TABLE && !string.IsNullOrEmpty(sColumnList))
                                    {
                                        if (sColumnList.Contains("DRV.SL_NO,"))
                                        {
                                            sColumnList = sColumnList.Replace("DRV.SL_NO,", "");
                                        }
                                        dummyStr = new List<string>();
                                        dummyStr.Add(string.Join(",", oHTMLTableDetails.ObjectIds));
                                        dummyStr.Add(sColumnList);
                                        dummyStr.Add(moBaton.sUserName);
                                        dummySql.Add(CSQLManager.GetSQL(Modules.WORKS, (int)Core.WorksQueryList.GET_VERTICAL_DTLS_CP_SUBMISSION_WITHDRAW_STATUS, dummyStr));
                                    }
                                    break;
                            }
                            break;
                        }
                    // The three live-comment operations also reuse the withdraw-status query for
                    // create, save and raise.
                    case (int)MailOperationList.INTERNAL_LIVE_COMMENTS:
                    case (int)MailOperationList.EXTERNAL_LIVE_COMMENTS:
                    case (int)MailOperationList.FINAL_LIVE_COMMENTS:
                        {
                            switch (oHTMLTableDetails.subOperationId)
                            {
                               
                                case (int)MailSubOperations.CPM_CREATE:
                                case (int)MailSubOperations.SAVE_CHANGES:
                                case (int)MailSubOperations.RAISE_LIVE_COMMENT:
                                    if (oHTMLTableDetails.mailType == (int)MailPlaceHolders.VERTICAL_TEXT_TABLE && !string.IsNullOrEmpty(sColumnList))
                                    {
                                        if (sColumnList.Contains("DRV.SL_NO,"))
                                        {
                                            sColumnList = sColumnList.Replace("DRV.SL_NO,", "");
                                        }
                                        dummyStr = new List<string>();
                                        dummyStr.Add(string.Join(",", oHTMLTableDetails.ObjectIds));
                                        dummyStr.Add(sColumnList);
                                        dummyStr.Add(moBaton.sUserName);
                                        dummySql.Add(CSQLManager.GetSQL(Modules.WORKS, (int)Core.WorksQueryList.GET_VERTICAL_DTLS_CP_SUBMISSION_WITHDRAW_STATUS, dummyStr));
                                    }
                                    break;
                            }
                            break;
                        }

                    // The comment-round operations reuse the withdraw-status query for the
                    // CPM_CommonCoreV2 cancel value.
                    case (int)MailOperationList.CPM_FIRST_COMMENT_ROUND_INTERNAL:
                    case (int)MailOperationList.CPM_SECOND_COMMENTS_FROM_CLIENT:
                    case (int)MailOperationList.CPM_DETAIL_COMMENTS_FROM_AGENCY:
                       
                        
                        {
                            

                            switch (oHTMLTableDetails.subOperationId)
                            {
                                case (int)CPM_CommonCoreV2.MailSubOperation.CANCEL:
                                    if (oHTMLTableDetails.mailType == (int)MailPlaceHolders.VERTICAL_TEXT_TABLE && !string.IsNullOrEmpty(sColumnList))
                                    {
                                        if (sColumnList.Contains("DRV.SL_NO,"))
                                        {
                                            sColumnList = sColumnList.Replace("DRV.SL_NO,", "");
                                        }
                                        dummyStr = new List<string>();
                                        dummyStr.Add(string.Join(",", oHTMLTableDetails.ObjectIds));
                                        dummyStr.Add(sColumnList);
                                        dummyStr.Add(moBaton.sUserName);
                                        dummySql.Add(CSQLManager.GetSQL(Modules.WORKS, (int)Core.WorksQueryList.GET_VERTICAL_DTLS_CP_SUBMISSION_WITHDRAW_STATUS, dummyStr));
                                    }
                                    break;
                            }
                            break;
                        }
                    // Only the reject sub-operation builds a table here. It passes the numeric
                    // user id like the change proposal reject, but to
                    // GET_VERTICAL_REJECT_SUBMISSION.
                    case (int)CPM_CommonCoreV2.MailOperationList.REJECT_SUBMISSION:
                        

                        {
                            if (oHTMLTableDetails.subOperationId == (int)CPM_CommonCoreV2.MailSubOperation.REJECT)
                            {
                                if (oHTMLTableDetails.mailType == (int)MailPlaceHolders.VERTICAL_TEXT_TABLE && !string.IsNullOrEmpty(sColumnList))
                                {
                                    if (sColumnList.Contains("DRV.SL_NO,"))
                                    {
                                        sColumnList = sColumnList.Replace("DRV.SL_NO,", "");
                                    }
                                    dummyStr = new List<string>();
                                    dummyStr.Add(string.Join(",", oHTMLTableDetails.ObjectIds));
                                    dummyStr.Add(sColumnList);
                                    dummyStr.Add(moBaton.iUserId.ToString());
                                    dummySql.Add(CSQLManager.GetSQL(Modules.WORKS, (int)Core.WorksQueryList.GET_VERTICAL_REJECT_SUBMISSION, dummyStr));
                                }
                            }
                            break;
                        }
                    // Reject on non-conformance reports sends only ids and columns to
                    // GET_VERTICAL_REJECT_NCR.
                    case (int)CPM_CommonCoreV2.MailOperationList.NON_CONFORMANCE_REPORTS:
                         

                        {
                            if (oHTMLTableDetails.subOperationId == (int)CPM_CommonCoreV2.MailSubOperation.REJECT)
                            {
                                if (oHTMLTableDetails.mailType == (int)MailPlaceHolders.VERTICAL_TEXT_TABLE && !string.IsNullOrEmpty(sColumnList))
                                {
                                    if (sColumnList.Contains("DRV.SL_NO,"))
                                    {
                                        sColumnList = sColumnList.Replace("DRV.SL_NO,", "");
                                    }
                                    dummyStr = new List<string>();
                                    dummyStr.Add(string.Join(",", oHTMLTableDetails.ObjectIds));
                                    dummyStr.Add(sColumnList);
                                    dummySql.Add(CSQLManager.GetSQL(Modules.WORKS, (int)Core.WorksQueryList.GET_VERTICAL_REJECT_NCR, dummyStr));
                                }
                            }
                            break;
                        }
                    case (int)MailOperationList.TNR_SNAG_LIST:
                        {
                            // Casting an int to an enum does not check the value, so an id outside
                            // SnagList.MailSubOperations matches no case and nothing is queued.
                            // This branch and the next two take their query text from the SNAGS
                            // module rather than WORKS.
                            SnagList.MailSubOperations et = (SnagList.MailSubOperations)oHTMLTableDetails.subOperationId;
                            switch (et)
                            {
                                case SnagList.MailSubOperations.MovetoRouteMap:
                                case SnagList.MailSubOperations.Submit:
                                case SnagList.MailSubOperations.Accept:
                                case SnagList.MailSubOperations.Approve:
                                case SnagList.MailSubOperations.Finalise:
                                case SnagList.MailSubOperations.ReRouteSnag:
                                case SnagList.MailSubOperations.MarkasLinked:
                                case SnagList.MailSubOperations.CustomerReject:
                                    {
                                        // Each of the eight sub-operations above builds the same
                                        // snag-list table from ids and columns.
                                        if (oHTMLTableDetails.mailType == (int)MailPlaceHolders.VERTICAL_TEXT_TABLE && !string.IsNullOrEmpty(sColumnList))
                                        {
                                            if (sColumnList.Contains("DRV.SL_NO,"))
                                            {
                                                sColumnList = sColumnList.Replace("DRV.SL_NO,", "");
                                            }
                                            dummyStr = new List<string>();
                                            dummyStr.Add(string.Join(",", oHTMLTableDetails.ObjectIds));
                                            dummyStr.Add(sColumnList);
                                            dummySql.Add(CSQLManager.GetSQL(Modules.SNAGS, (int)Snag.SnagQueryList.GET_VERTICAL_DTLS_TNR_SNAG_LIST, dummyStr));
                                        }
                                        break;
                                    }
                            }
                            break;
                        }
                    case (int)MailOperationList.TNR_ISSUE_LIST:
                        {
                            // Same eight sub-operations as the snag list, named on
                            // IssueList.MailSubOperations and sent to the issue-list query.
                            IssueList.MailSubOperations et = (IssueList.MailSubOperations)oHTMLTableDetails.subOperationId;
                            switch (et)
                            {
                                case IssueList.MailSubOperations.MovetoRouteMap:
                                case IssueList.MailSubOperations.Submit:
                                case IssueList.MailSubOperations.Accept:
                                case IssueList.MailSubOperations.Approve:
                                case IssueList.MailSubOperations.Finalise:
                                case IssueList.MailSubOperations.ReRouteSnag:
                                case IssueList.MailSubOperations.MarkasLinked:
                                case IssueList.MailSubOperations.CustomerReject:
                                    {
                                        if (oHTMLTableDetails.mailType == (int)MailPlaceHolders.VERTICAL_TEXT_TABLE && !string.IsNullOrEmpty(sColumnList))
                                        {
                                            if (sColumnList.Contains("DRV.SL_NO,"))
                                            {
                                                sColumnList = sColumnList.Replace("DRV.SL_NO,", "");
                                            }
                                            dummyStr = new List<string>();
                                            dummyStr.Add(string.Join(",", oHTMLTableDetails.ObjectIds));
                                            dummyStr.Add(sColumnList);
                                            dummySql.Add(CSQLManager.GetSQL(Modules.SNAGS, (int)Snag.SnagQueryList.GET_VERTICAL_DTLS_TNR_ISSUE_LIST, dummyStr));
                                        }
                                        break;
                                    }
                            }
                            break;
                        }
                    case (int)MailOperationList.TNR_NCR_LIST:
                        {
                            // Same eight sub-operations again, named on
                            // NonConformanceList.MailSubOperations and sent to the NCR-list query.
                            NonConformanceList.MailSubOperations et = (NonConformanceList.MailSubOperations)oHTMLTableDetails.subOperationId;
                            switch (et)
                            {
                                case NonConformanceList.MailSubOperations.MovetoRouteMap:
                                case NonConformanceList.MailSubOperations.Submit:
                                case NonConformanceList.MailSubOperations.Accept:
                                case NonConformanceList.MailSubOperations.Approve:
                                case NonConformanceList.MailSubOperations.Finalise:
                                case NonConformanceList.MailSubOperations.ReRouteSnag:
                                case NonConformanceList.MailSubOperations.MarkasLinked:
                                case NonConformanceList.MailSubOperations.CustomerReject:
                                    {
                                        if (oHTMLTableDetails.mailType == (int)MailPlaceHolders.VERTICAL_TEXT_TABLE && !string.IsNullOrEmpty(sColumnList))
                                        {
                                            if (sColumnList.Contains("DRV.SL_NO,"))
                                            {
                                                sColumnList = sColumnList.Replace("DRV.SL_NO,", "");
                                            }
                                            dummyStr = new List<string>();
                                            dummyStr.Add(string.Join(",", oHTMLTableDetails.ObjectIds));
                                            dummyStr.Add(sColumnList);
                                            dummySql.Add(CSQLManager.GetSQL(Modules.SNAGS, (int)Snag.SnagQueryList.GET_VERTICAL_DTLS_TNR_NCR_LIST, dummyStr));
                                        }
                                        break;
                                    }
                            }
                            break;
                        }
                    // Material approval builds a table only for DELETE.
                    case (int)MailOperationList.CPM_MATERIAL_APPROVAL:
                        {
                            if (oHTMLTableDetails.subOperationId == (int)MailSubOperations.DELETE)
                            {
                                if (oHTMLTableDetails.mailType == (int)MailPlaceHolders.VERTICAL_TEXT_TABLE && !string.IsNullOrEmpty(sColumnList))
                                {
                                    if (sColumnList.Contains("DRV.SL_NO,"))
                                    {
                                        sColumnList = sColumnList.Replace("DRV.SL_NO,", "");
                                    }
                                    dummyStr = new List<string>();
                                    dummyStr.Add(string.Join(",", oHTMLTableDetails.ObjectIds));
                                    dummyStr.Add(sColumnList);
                                    dummySql.Add(CSQLManager.GetSQL(Modules.WORKS, (int)Core.WorksQueryList.GET_VERTICAL_DTLS_MATERIAL_APPROVAL_STATUS, dummyStr));
                                }
                            }
                            break;
                        }
                    // Equipment approval mirrors material approval with its own query.
                    case (int)MailOperationList.CPM_EQUIPMENT_APPROVAL:
                        {
                            if (oHTMLTableDetails.subOperationId == (int)MailSubOperations.DELETE)
                            {
                                if (oHTMLTableDetails.mailType == (int)MailPlaceHolders.VERTICAL_TEXT_TABLE && !string.IsNullOrEmpty(sColumnList))
                                {
                                    if (sColumnList.Contains("DRV.SL_NO,"))
                                    {
                                        sColumnList = sColumnList.Replace("DRV.SL_NO,", "");
                                    }
                                    dummyStr = new List<string>();
                                    dummyStr.Add(string.Join(",", oHTMLTableDetails.ObjectIds));
                                    dummyStr.Add(sColumnList);
                                    dummySql.Add(CSQLManager.GetSQL(Modules.WORKS, (int)Core.WorksQueryList.GET_VERTICAL_DTLS_EQUIPMENT_APPROVAL_STATUS, dummyStr));
                                }
                            }
                            break;
                        }
                    // The enum value is turned into an int with Convert.ToInt32 for the
                    // comparison; only the system notice of a submission delay to the creator
                    // builds a table.
                    case (int)MailOperationList.DOCUMENTSUBMISSIONREQUEST:
                        if (oHTMLTableDetails.subOperationId == Convert.ToInt32(DocumentSubmissionMailSubOperation.Notify_Submission_Delay_Creator_BySystem))
                        {
                            if (oHTMLTableDetails.mailType == (int)MailPlaceHolders.VERTICAL_TEXT_TABLE && !string.IsNullOrEmpty(sColumnList))
                            {
                                if (sColumnList.Contains("DRV.SL_NO,"))
                                {
                                    sColumnList = sColumnList.Replace("DRV.SL_NO,", "");
                                }
                                dummyStr = new List<string>();
                                dummyStr.Add(string.Join(",", oHTMLTableDetails.ObjectIds));
                                dummyStr.Add(sColumnList);
                                dummyStr.Add(moBaton.sUserName);
                                // Besides ids, columns and user name, the query gets the current
                                // date from CTools at day accuracy as a fourth parameter.
                                dummyStr.Add(otools.GetDate(TimeAccuracy.Day));

                                dummySql.Add(CSQLManager.GetSQL(Modules.WORKS, (int)Core.WorksQueryList.GET_CPM_DSR_VERTICAL_DTLS, dummyStr));
                            }
                        }
                        break;
                }

                // With no statement queued, dsData keeps the empty DataSet created before the
                // switch and the whole block below is skipped.
                if (dummySql.Count > 0)
                    dsData = dbmgr.GetData(dummySql);
                // Only the first result table is used, and it must have at least one row;
                // otherwise sInsertTable is left as the caller passed it and the method still
                // returns Success.
                if (dsData != null && dsData.Tables.Count > 0 && dsData.Tables[0].Rows.Count > 0)
                {
                    // Link filling needs an object type, at least one id in urlObjectId, and at
                    // least one of the four link columns in the result; otherwise the rows keep
                    // whatever link values the query returned.
                    if (oHTMLTableDetails.urlObjectType != null && oHTMLTableDetails.urlObjectId != null && oHTMLTableDetails.urlObjectId.Count > 0)
                    {
                        if (dsData.Tables[0].Columns.Contains("INTERNAL_ATOM_URL") || dsData.Tables[0].Columns.Contains("EXTERNAL_ATOM_URL") || dsData.Tables[0].Columns.Contains("INTERNAL_WEB_LINK") || dsData.Tables[0].Columns.Contains("EXTERNAL_WEB_LINK"))
                        {
                            // The array feeds both GenerateWebLink and the correspondence query;
                            // only its first element picks the row whose source type is read.
                            int[] oIds = oHTMLTableDetails.urlObjectId.ToArray();
                            System.Data.DataTable dtWebLink = new System.Data.DataTable();
                            // GenerateWebLink fills dtWebLink, and the loops below read its
                            // OBJECT_ID, INTERNAL_ATOM_URL and EXTERNAL_ATOM_URL columns.
                            oCUtility.GenerateWebLink(oIds, (Objects)oHTMLTableDetails.urlObjectType, ref dtWebLink, htParam);
                            if (dtWebLink != null && dtWebLink.Rows.Count > 0)
                            {
                                // For correspondence, the source type is read from the row whose
                                // IDOC_ID equals the first url object id, and that single value
                                // decides the matching mode for every link row. For any other
                                // object type this lookup is skipped and iCorrSourceType stays -1.
                                if (oHTMLTableDetails.urlObjectType == (int)Objects.Correspondence)
                                {
                                    // The statement and parameter lists are rebuilt so that the
                                    // query already run is not run a second time.
                                    dummySql = new List<string>();
                                    args = new List<string>();
                                    args.Add(string.Join(",", oIds));
                                    dummySql.Add(CSQLManager.GetSQL(Modules.WORKS, (int)Core.WorksQueryList.GET_INTERNAL_CORRESPONDENCE, args));
                                    // A separate DataSet holds the correspondence rows so that
                                    // dsData keeps the rows that will be rendered.
                                    dsSourceTable = dbmgr.GetData(dummySql);
                                    if (dsSourceTable != null && dsSourceTable.Tables.Count > 0 && dsSourceTable.Tables[0].Rows.Count > 0)
                                    {
                                        // The filter is built as text; for example a first id of
                                        // 500 gives "IDOC_ID=500".
                                        drwTemp = dsSourceTable.Tables[0].Select("IDOC_ID=" + oIds[0].ToString());
                                        if (drwTemp != null && drwTemp.Length > 0)
                                        {
                                            // int.TryParse writes 0 into iCorrSourceType when
                                            // CORR_SOURCE is not a number, so a failed parse
                                            // leaves 0 rather than the -1 start value.
                                            int.TryParse(drwTemp[0]["CORR_SOURCE"].ToString(), out iCorrSourceType);
                                        }
                                    }
                                }
                                // In reference mode a link row does not match a result row
                                // directly: its OBJECT_ID is looked up as CORR_ID in the
                                // correspondence table, and that row's IDOC_ID is then matched to
                                // OBJECT_ID in the result. For example, link row 900 finds the
                                // correspondence row with CORR_ID 900 and IDOC_ID 500, and its
                                // URLs go into every result row with OBJECT_ID 500.
                                if (iCorrSourceType == (int)Wrench_Shared.CEnumerator.Document.CorrespondenceSourceType.REFERENCE)
                                {
                                    for (int i = 0; i < dtWebLink.Rows.Count; i++)
                                    {
                                        // Convert.ToInt32 puts the id into the filter as a plain
                                        // number, e.g. "CORR_ID = 900"; a link row with no
                                        // correspondence match is passed over.
                                        DataRow[] drows = dsSourceTable.Tables[0].Select("CORR_ID = " + Convert.ToInt32(dtWebLink.Rows[i]["OBJECT_ID"]));
                                        if (drows != null && drows.Length > 0)
                                        {
                                            // Every result row with that id receives the URLs, so
                                            // several result rows can share one link row.
                                            var drowsdsData = dsData.Tables[0].Select("OBJECT_ID = " + Convert.ToInt32(drows[0]["IDOC_ID"]));
                                            if (drowsdsData != null && drowsdsData.Length > 0)
                                            {
                                                for (int j = 0; j < drowsdsData.Length; j++)
                                                {

                                                    // Each target column is written only if the result
                                                    // has it, so a result with just one of the four link
                                                    // columns still works. The web-link columns take the
                                                    // same values as the matching ATOM URL columns.
                                                    if (dsData.Tables[0].Columns.Contains("INTERNAL_ATOM_URL"))
                                                    {
                                                        drowsdsData[j]["INTERNAL_ATOM_URL"] = dtWebLink.Rows[i]["INTERNAL_ATOM_URL"].ToString();
                                                    }
                                                    if (dsData.Tables[0].Columns.Contains("EXTERNAL_ATOM_URL"))
                                                    {
                                                        drowsdsData[j]["EXTERNAL_ATOM_URL"] = dtWebLink.Rows[i]["EXTERNAL_ATOM_URL"].ToString();
                                                    }
                                                    if (dsData.Tables[0].Columns.Contains("INTERNAL_WEB_LINK"))
                                                    {
                                                        drowsdsData[j]["INTERNAL_WEB_LINK"] = dtWebLink.Rows[i]["INTERNAL_ATOM_URL"].ToString();
                                                    }
                                                    if (dsData.Tables[0].Columns.Contains("EXTERNAL_WEB_LINK"))
                                                    {
                                                        drowsdsData[j]["EXTERNAL_WEB_LINK"] = dtWebLink.Rows[i]["EXTERNAL_ATOM_URL"].ToString();
                                                    }


                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Otherwise each link row's OBJECT_ID is matched straight to
                                    // OBJECT_ID in the result, and all matching rows get its URLs;
                                    // a link row with no match changes nothing.
                                    for (int i = 0; i < dtWebLink.Rows.Count; i++)
                                    {
                                        var drows = dsData.Tables[0].Select("OBJECT_ID = " + Convert.ToInt32(dtWebLink.Rows[i]["OBJECT_ID"]));
                                        if (drows != null && drows.Length > 0)
                                        {
                                            for (int j = 0; j < drows.Length; j++)
                                            {

                                                if (dsData.Tables[0].Columns.Contains("INTERNAL_ATOM_URL"))
                                                {
                                                    drows[j]["INTERNAL_ATOM_URL"] = dtWebLink.Rows[i]["INTERNAL_ATOM_URL"].ToString();
                                                }
                                                if (dsData.Tables[0].Columns.Contains("EXTERNAL_ATOM_URL"))
                                                {
                                                    drows[j]["EXTERNAL_ATOM_URL"] = dtWebLink.Rows[i]["EXTERNAL_ATOM_URL"].ToString();
                                                }
                                                if (dsData.Tables[0].Columns.Contains("INTERNAL_WEB_LINK"))
                                                {
                                                    drows[j]["INTERNAL_WEB_LINK"] = dtWebLink.Rows[i]["INTERNAL_ATOM_URL"].ToString();
                                                }
                                                if (dsData.Tables[0].Columns.Contains("EXTERNAL_WEB_LINK"))
                                                {
                                                    drows[j]["EXTERNAL_WEB_LINK"] = dtWebLink.Rows[i]["EXTERNAL_ATOM_URL"].ToString();
                                                }

                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    

                    #region Remove 'OBJECT_ID' Column, only incase of CPM CORR Mail
                    // OBJECT_ID is removed from any result that has it, whatever the operation,
                    // and only after link matching, because the filters above select rows by this
                    // column.
                    if (dsData.Tables[0].Columns.Contains("OBJECT_ID"))
                        dsData.Tables[0].Columns.Remove("OBJECT_ID");

                    // For MVPO submit or internal-comment mails, each of four columns is dropped
                    // when no row holds a non-empty value in it.
                    if (oHTMLTableDetails.operationId == ((int)Wrench_Shared.CEnumerator.Mail.MailOperationList.MVPO))
                    {
                        var enumValue = (Wrench_Shared.CEnumerator.Document.MailSubOperation)oHTMLTableDetails.subOperationId;
                        // The int is cast to the Document enum without a range check; only these
                        // two values start the cleanup.
                        if (enumValue == Wrench_Shared.CEnumerator.Document.MailSubOperation.Submit
                                                || enumValue == Wrench_Shared.CEnumerator.Document.MailSubOperation.InterComment)
                        {
                            // Field<string> throws if the named column is absent, so these checks
                            // expect the result to carry all four columns.
                            if (dsData.Tables[0].AsEnumerable().Where(row => !string.IsNullOrEmpty(row.Field<string>("INTERNAL_WEB_LINK"))).Select(row => row.Field<string>("INTERNAL_WEB_LINK")).ToArray().Length == 0)
                                dsData.Tables[0].Columns.Remove("INTERNAL_WEB_LINK");

                            if (dsData.Tables[0].AsEnumerable().Where(row => !string.IsNullOrEmpty(row.Field<string>("EXTERNAL_WEB_LINK"))).Select(row => row.Field<string>("EXTERNAL_WEB_LINK")).ToArray().Length == 0)
                                dsData.Tables[0].Columns.Remove("EXTERNAL_WEB_LINK");

                            // The agency transmittal number and receipt date columns are dropped
                            // by the same rule as the two link columns.
                            if (dsData.Tables[0].AsEnumerable().Where(row => !string.IsNullOrEmpty(row.Field<string>("EXT_AGENCY_TRN_NO"))).Select(row => row.Field<string>("EXT_AGENCY_TRN_NO")).ToArray().Length == 0)
                                dsData.Tables[0].Columns.Remove("EXT_AGENCY_TRN_NO");

                            if (dsData.Tables[0].AsEnumerable().Where(row => !string.IsNullOrEmpty(row.Field<string>("EXT_AGENCY_TRN_RCPT_DATE"))).Select(row => row.Field<string>("EXT_AGENCY_TRN_RCPT_DATE")).ToArray().Length == 0)
                                dsData.Tables[0].Columns.Remove("EXT_AGENCY_TRN_RCPT_DATE");
                        }
                    }
                    #endregion Remove 'OBJECT_ID' Column, only incase of CPM CORR Mail

                    #region DeleteEmptyColumns from HTMLTable
                    // Template rows with USE_ONLY_WHEN_DATA_EXIST equal to 2 name columns that are
                    // shown only when some row has data. This check reads FIELD_NAME, whereas the
                    // query's column list was built from FIELD_NAME_DESC.
                    if (oHTMLTableDetails.mailType == (int)MailPlaceHolders.VERTICAL_TEXT_TABLE)
                    {
                        // Select returns an array, so removing template rows inside the loop does
                        // not disturb the iteration.
                        var drConditions = dbTemplate.Tables["MAIL_TEMPLATE_DTLS"].Select("USE_ONLY_WHEN_DATA_EXIST =2");
                        if (drConditions != null && drConditions.Length > 0)
                        {
                            for (int i = 0; i < drConditions.Length; i++)
                            {
                                // The filter is built from the field name; for example REMARKS
                                // gives "REMARKS is not null and Convert(REMARKS, 'System.String')
                                // <> ''", which matches rows with a non-empty value. Zero matching
                                // rows means the column is empty in every row.
                                if (dsData.Tables[0].Select(drConditions[i]["FIELD_NAME"].ToString() + " is not null and Convert(" + drConditions[i]["FIELD_NAME"].ToString() + ", 'System.String') <> '' ").Length == 0)
                                {
                                    // The column and its template row are removed together, so the
                                    // template handed to the table builder no longer lists a
                                    // column that the data lacks.
                                    dsData.Tables[0].Columns.Remove(drConditions[i]["FIELD_NAME"].ToString()); dbTemplate.Tables["MAIL_TEMPLATE_DTLS"].Rows.Remove(drConditions[i]);
                                }
                            }
                        }
                    }
                    #endregion DeleteEmptyColumns from HTMLTable

                    // PLAIN and VERTICAL each choose a generic CTools builder when no template was
                    // loaded and a template-driven builder otherwise; any other hTMLTableFormat
                    // value leaves sInsertTable unchanged.
                    if (oHTMLTableDetails.hTMLTableFormat == (int)HTMLTableFormat.PLAIN)
                    {
                        // A driver-table mail reaches here with dbTemplate null, so in plain
                        // format it is built by CreateHTMLTable from the result table alone.
                        sInsertTable = dbTemplate == null ? otools.CreateHTMLTable(dsData.Tables[0]) : otools.CreateHTMLTableForConfiguredMail(dbTemplate.Tables["MAIL_TEMPLATE_DTLS"], dsData.Tables[0]);
                    }
                    else if (oHTMLTableDetails.hTMLTableFormat == (int)HTMLTableFormat.VERTICAL)
                    {
                        // The configured vertical builder receives the template rows left after
                        // the empty-column step, together with the trimmed result table.
                        sInsertTable = dbTemplate == null ? otools.CreateHTMLTableVertical(dsData.Tables[0]) : otools.CreateVerticalHTMLTableForConfiguredMail(dbTemplate.Tables["MAIL_TEMPLATE_DTLS"], dsData.Tables[0]);
                    }
                }
                // Success is set whenever the try finishes, including when no query ran, no rows
                // came back or the format matched neither branch. The return code does not
                // separate these cases; only sInsertTable does.
                eRetVal = Wrench_Shared.CEnumerator.ReturnCode.Success;

                #endregion Populate_Data_Task

            }
            catch (Exception ex)
            {

                #region Catch

                {
                    // The exception text becomes the single parameter of the EXCEPTION_OCCURED
                    // message on moBaton. eRetVal keeps its failure value, so the method returns
                    // ErrorProcessingData.
                    dummyStr = new System.Collections.Generic.List<string>();
                    dummyStr.Add(ex.Message);
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CMAIL, (int)Wrench_Shared.CEnumerator.CMail.Messages.EXCEPTION_OCCURED, dummyStr, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, ReturnCode.ErrorProcessingData);
                }

                #endregion Catch
            }
            finally
            {

                #region After Processing Blocks

                #region Diagnostics
                // Runs on every exit, pairing with the Start call, including the early returns for
                // missing details or a failed template load.
                d.WrenchDiagnosis(DiagnosisTrigger.Finish);
                #endregion Diagnostics

                #region Destroy_Local_Objects_Task
                // Clearing these locals does not affect the result: sInsertTable already holds the
                // finished string, and eRetVal is read after the finally block.
                d = null;
                dummyStr = null;
                oCUtility = null;
                otools = null;
                dummyStr = null;
                dsData = null;
                dbmgr = null;
                #endregion Destroy_Local_Objects_Task
                #endregion After Processing Blocks

            }
            // Returns Success only when the try ran to its end; the early returns inside the try
            // have already handed back the failure code.
            return eRetVal;
        }
    }
}
