/*
 * Builds the notification data for one change request. It reads the request ID, the mail operation
 * ID and a list of section codes from the request properties, then fills the response with up to
 * three tables. Section 0 renders the default HTML mail for that operation and puts its two
 * outputs into a one-row CR_NOTIFICATION_DETAILS table. Sections 1 and 2 queue queries for
 * CR_NOTIFICATION_RESOURCES and CR_NOTIFICATION_PROPERTIES, which run together in one GetData
 * call. Leaving out the section list selects all three, and outcomes are reported through messages
 * and the process status on the shared baton.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Mail;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    /// <summary>
    /// The class provides methods for change management operations.
    /// </summary>
    public partial class CChangeManagement
    {
        /// <summary>
        /// The method retrieves change request notification details.
        /// </summary>
        /// <param name="oDataRequest">
        /// The data request object containing parameters for retrieving change request notification details.
        /// </param>
        /// <param name="oDataResponse">
        /// The data response object to receive the retrieved change request notification details.
        /// </param>
        /// <returns>
        /// A <c>CEnumerator.ReturnCode</c> indicating the result of the operation.
        /// </returns>
        public CEnumerator.ReturnCode GetCRNotificationDetails(DataRequest oDataRequest, ref DataResponse oDataResponse)
        {
            // No path assigns nReturn after this line, so every return hands back this initial
            // value; callers learn of success from the baton's ProcessStatus instead.
            CEnumerator.ReturnCode nReturn = CEnumerator.ReturnCode.RollbackAsExpected;
            // All helpers get the same baton by reference, so their messages and state go to the
            // one shared object.
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = new CDBManager(ref moBaton);
            CMail oCMail = new CMail(ref moBaton);
            CTools oCTools = new CTools(ref moBaton);
            DataResponse oDataResponseForHtmlFormat = null;
            DataSet oDataSetAdv = null;
            DataSet oDataSet = null;
            List<string> oContainer = null;
            List<string> oExceptionLog = null;
            List<string> oResource = null;
            List<SQLClass> oSQLClasses = null;
            List<SQL> lqSQL = null;
            List<int> omittedResults = null;
            // The dictionary is rebuilt in section 0 before use; it is passed to the mail builder
            // as additional information.
            Dictionary<string, List<string>> resultAdditionalCollection = new Dictionary<string, List<string>>();
            // A -1 marks an ID the request did not supply or supplied with the wrong type; a mail
            // template ID of -1 skips the mail step.
            long CRId = -1;
            long mailTemplateId = -1;
            string sData = string.Empty;
            string sSubject = string.Empty;
            string strFormat = string.Empty;
            Int32 subOperationId = -1;
            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_IN);

                #region CHECK_PREREQUISITES

                // Without a request or its property list nothing can be read, so a critical
                // change-management message is queued and the method returns early; the finally
                // block still logs METHOD_OUT.
                if (oDataRequest == null ||
                    oDataRequest.objectProperties == null)
                {
                    moBaton.Messages.Add
                    (
                        CMsgManager.GetMessage
                        (
                            CMsgManager.BizLogicModules.CCHANGEMANAGEMENT,
                            2,
                            null,
                            1
                        ),
                        "",
                        -1,
                        -1,
                        "",
                        1,
                        null,
                        CEnumerator.MessageType.CRITICAL,
                        null,
                        CEnumerator.ReturnCode.RollbackAsExpected,
                        null
                    );
                    return nReturn;
                }

                // Each property name is compared in upper case, so "cr_id" and "CR_ID" both match;
                // later duplicates overwrite earlier values.
                foreach (ObjectProperty oProperty in oDataRequest.objectProperties)
                {
                    switch (oProperty.PROPERTY)
                    {
                        case var value when value is string && value.ToUpper() == "CR_ID":
                            // Only a value that is exactly a boxed Int64 is taken; an Int32 value
                            // leaves CRId at -1.
                            if (oProperty.PROPERTY_VALUE is Int64)
                            {
                                CRId = oProperty.PROPERTY_VALUE;
                            }
                            break;
                        default:
                            switch (oProperty.PROPERTY)
                            {
                                case var value when value is string && value.ToUpper() == "MAIL_OPERATION_ID":
                                    if (oProperty.PROPERTY_VALUE is Int64)
                                    {
                                        mailTemplateId = oProperty.PROPERTY_VALUE;
                                    }
                                    break;
                                default:
                                    switch (oProperty.PROPERTY)
                                    {
                                        // Despite its name, omittedResults holds the sections to
                                        // include: 0 for the mail details, 1 for resources, 2 for
                                        // properties.
                                        case var value when value is string && value.ToUpper() == "CR_NOTIFICATION_PROPERTIES":
                                            // A single number becomes a one-element list, so a
                                            // value of 1 selects only the resources section.
                                            if (oProperty.PROPERTY_VALUE is Int64 || oProperty.PROPERTY_VALUE is int)
                                            {
                                                omittedResults = new List<int>();
                                                omittedResults.Add((int)oProperty.PROPERTY_VALUE);
                                            }
                                            else if (oProperty.PROPERTY_VALUE is List<int>)
                                            {
                                                omittedResults = new List<int>();
                                                omittedResults = oProperty.PROPERTY_VALUE;
                                            }
                                            else if (oProperty.PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                                            {
                                                omittedResults = new List<int>();
                                                omittedResults.AddRange(oProperty.PROPERTY_VALUE.ToObject<List<int>>());
                                            }
                                            break;
                                    }
                                    break;
                            }
                            break;
                    }
                }
                #endregion

                // A null list means no sections were given, so every section is produced; for
                // example [0, 2] yields the details and properties tables but no resources.
                if (omittedResults == null || omittedResults.Contains(0))
                {
                    resultAdditionalCollection = new Dictionary<string, List<string>>();
                    // These two placeholder tags are passed to the mail builder under OMITED_TAGS,
                    // and the same strings are restored in the output below.
                    resultAdditionalCollection.Add("OMITED_TAGS", new List<string>() { "<<Change Proposal Reference Number(Internal)>>", "<<Change Proposal Reference Number(External)>>" });
                    if (mailTemplateId > 0)
                    {
                        List<int> subObjects = new List<int>();
                        // Operation 2 maps to sub-operation 2 and operation 143 to sub-operation
                        // 3; any other operation keeps -1.
                        switch (mailTemplateId)
                        {
                            case 2:
                                subOperationId = 2;
                                break;
                            case 143:
                                subOperationId = 3;
                                break;
                        }
                        oContainer = new List<string>();
                        // Query 47 takes the change request ID as its only parameter and is
                        // expected to return OBJECT_ID values.
                        oContainer.Add(CRId.ToString());
                        lqSQL = new List<SQL>();
                        lqSQL.Add
                        (
                            new SQL()
                            {
                                Query = CSQLManager.GetSQL
                                (
                                    CSQLManager.BizLogicModules.CCHANGEMANAGEMENT,
                                    47,
                                    oContainer
                                ),
                            }

                        );
                        oDataSet = new DataSet();
                        // The empty DataSet is replaced by whatever GetData returns, so the null
                        // and row checks below guard the result.
                        oDataSet = oCDBManager.GetData(lqSQL, false);
                        if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                        {
                            // OBJECT_ID is read as int and duplicates are removed before the IDs
                            // are passed as sub-objects of the mail.
                            subObjects = oDataSet.Tables[0].AsEnumerable().Select(row => row.Field<int>("OBJECT_ID")).Distinct().ToList();
                        }
                        // The mail builder fills strFormat and sSubject by reference; if this call
                        // is skipped because no template ID was given, both stay empty and the
                        // table below still gets one row of empty strings.
                        oCMail.GetDefaultMail
                        (
                            new MailHeader
                            {
                                OPERATION_ID = (int)mailTemplateId,
                                SUB_OPERATION_ID = subOperationId,
                                CONTENT_TYPE = (int)CEnumerator.MailMsgType.BODY_HTML,
                                OBJECT_ID = new List<int>() { (int)CRId },
                                ADDITIONAL_INFORMATION = resultAdditionalCollection,
                                SUB_OBJECT_ID = subObjects
                            },
                            ref strFormat,
                            ref sSubject
                        );
                    }
                    // The output may carry the placeholders HTML-encoded as &lt;&lt;...&gt;&gt;;
                    // these replacements turn them back into literal <<...>> text in the value
                    // later stored under MESSAGE.
                    if (resultAdditionalCollection["OMITED_TAGS"].Contains("<<Change Proposal Reference Number(Internal)>>"))
                    {
                        sSubject = sSubject.Replace("&lt;&lt;Change Proposal Reference Number(Internal)&gt;&gt;", "<<Change Proposal Reference Number(Internal)>>");
                    }
                    if (resultAdditionalCollection["OMITED_TAGS"].Contains("<<Change Proposal Reference Number(External)>>"))
                    {
                        sSubject = sSubject.Replace("&lt;&lt;Change Proposal Reference Number(External)&gt;&gt;", "<<Change Proposal Reference Number(External)>>");
                    }
                    // The two mail outputs are wrapped in a one-row table so they travel in the
                    // same DataList form as the query results.
                    oDataSetAdv = new DataSet();
                    DataTable dt = new DataTable("CR_NOTIFICATION_DETAILS");
                    dt.Columns.Add("SUBJECT", typeof(string));
                    dt.Columns.Add("MESSAGE", typeof(string));
                    oDataSetAdv.Tables.Add(dt);
                    DataRow dr = dt.NewRow();
                    dr["SUBJECT"] = strFormat;
                    dr["MESSAGE"] = sSubject;
                    dt.Rows.Add(dr);
                    oCTools = new CTools(ref moBaton);
                    oDataResponseForHtmlFormat = new DataResponse();
                    // The table is converted to a list here so the EXECUTE_QUERIES step can add it
                    // to the response under CR_NOTIFICATION_DETAILS.
                    oDataResponseForHtmlFormat.DataList = oCTools.DataSetToList(oDataSetAdv);
                }

                // All selected query sections collect here so that a single GetData call runs
                // them.
                oSQLClasses = new List<SQLClass>();
                //RESOURCES
                if (omittedResults == null || omittedResults.Contains(1))
                {
                    // Query 45 takes three parameters: the change request ID, the fixed value "0"
                    // and an empty string.
                    oResource = new List<string>();
                    oResource.Add(CRId.ToString());
                    oResource.Add("0");
                    oResource.Add("");
                    oSQLClasses.Add
                    (
                        new SQLClass()
                        {
                            Query = CSQLManager.GetSQL
                            (
                                CSQLManager.BizLogicModules.CCHANGEMANAGEMENT,
                                45,
                                oResource
                            ),
                            TableName = "CR_NOTIFICATION_RESOURCES",
                        }
                    );
                }
                //PROPERTIES
                if (omittedResults == null || omittedResults.Contains(2))
                {
                    // Query 46 takes the fixed value "3" and the language-specific display field
                    // name returned by CTools, so the labels follow the caller's language.
                    oResource = new List<string>();
                    oResource.Add("3");
                    oResource.Add(oCTools.GetLanguageSpecificField("FIELD_NAME_DISPLAY"));
                    oSQLClasses.Add
                    (
                        new SQLClass()
                        {
                            Query = CSQLManager.GetSQL
                            (
                                CSQLManager.BizLogicModules.CCHANGEMANAGEMENT,
                                46,
                                oResource
                            ),
                            TableName = "CR_NOTIFICATION_PROPERTIES",
                        }
                    );
                }

                #region EXECUTE_QUERIES

                // When only section 0 is selected the list is empty, no query runs, and the
                // response keeps whatever DataList it already had.
                if (oSQLClasses != null && oSQLClasses.Count > 0)
                {
                    // GetData returns one entry per SQLClass, keyed by its TableName, and this
                    // replaces the response's DataList.
                    oDataResponse.DataList = oCDBManager.GetData(oSQLClasses, false).DataList;
                }

                if (oDataResponseForHtmlFormat != null)
                {
                    // The details table is added under its own key; Add throws if that key already
                    // exists, and the catch block below would report it.
                    oDataResponse.DataList.Add("CR_NOTIFICATION_DETAILS", oDataResponseForHtmlFormat.DataList["CR_NOTIFICATION_DETAILS"]);
                }
                #endregion

                // Success is recorded only after every selected section has been built and merged;
                // an exception skips this line.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ProcessStatus.SUCCESS;
            }
            catch (Exception oException)
            {
                // The exception text becomes the single parameter of the user-management message
                // 1, queued as critical on the baton.
                oExceptionLog = new List<string>();
                oExceptionLog.Add(oException.Message);
                moBaton.Messages.Add
                (
                    CMsgManager.GetMessage
                    (
                        CMsgManager.BizLogicModules.CUSERMANAGE,
                        1,
                        oExceptionLog,
                        1
                    ),
                    "",
                    -1,
                    -1,
                    "",
                    1,
                    null,
                    CEnumerator.MessageType.CRITICAL,
                    null,
                    CEnumerator.ReturnCode.RollbackAsExpected,
                    null
                );
            }
            finally
            {
                // The METHOD_OUT diagnostic runs on every exit, including the early return, so it
                // always pairs with METHOD_IN.
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_OUT);
                oCDiagnostics = null; oCDBManager = null; oExceptionLog = null; oResource = null; oSQLClasses = null; oDataSetAdv = null;
                oCMail = null; oCTools = null;
            }

            // The caller receives the method's result only through the ref response and the baton;
            // the return code itself is the initial value.
            return nReturn;

        }
    }
}
