/*
 * Builds a summary of a single Joint Measurement Sheet: its header details, its own BOQ summary
 * and the BOQ summary of the commitment it belongs to. GetJMSSummary reads one JMS_ID and an
 * optional section list from the request and checks read permission. It then looks up the sheet's
 * COMMITMENT_ID in JMS_HDR, because the commitment summary is queried by that id rather than by
 * the sheet id. The selected sections each add a named SQL text, and all of them run in one
 * GetData call whose result list becomes the response. Failures are reported as warning or error
 * messages on the shared baton.
 */
using Microsoft.Exchange.WebServices.Data;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.JointMeasurementSheet;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_MessageBank.CMsgManager;
using static Wrench_Shared.CEnumerator.DBManager;
using static Wrench_Shared.CEnumerator.JointMeasurementSheet;
using static Wrench_Shared.CEnumerator.Objects;
using static Wrench_Shared.CEnumerator.ReturnCode;
using static Wrench_Shared.CEnumerator.WorkFlow;
using static Wrench_SQLBank.CSQLManager;

namespace PelvaNix
{
    public partial class CJointMeasurementSheet
    {
        #region DataPull
        /// <summary>
        /// Returns ReturnCode_InternalError on every failure path, including a missing id, denied
        /// access, a missing header row and any exception; only a completed fetch returns
        /// ReturnCode_Successful.
        /// </summary>
        public CEnumerator.ReturnCode GetJMSSummary(DataRequest oDataRequest, ref DataResponse oDataResponse)
        {
            CEnumerator.ReturnCode ReturnCode = ReturnCode_InternalError;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            List<string> Tokens = null;
            List<string> sqlParams = null;
            List<int> sqlSections = null;
            Dictionary<string, string> oSQLBank = null;
            DataSet oParms = null;
            string sCondition = string.Empty;

            // -1 marks an id that was not supplied; any value below 1 is rejected before a query
            // runs.
            int nJMSId = -1;
            int nCommitmentId = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);

                // Basic Validation (Cannot be a null request)
                if (oDataRequest == null)
                {
                    moBaton.Messages.Add(GetMessage(MessageBank_SQL, (int)CEnumerator.SQL.JointMeasurementSheetRead.Read_NullRequest, null, (int)CEnumerator.MessageType.Warning));
                    return ReturnCode;
                }

                //Processing the DataRequest configured by the core.
                for (int nOuterIndex = 0; nOuterIndex < oDataRequest.objectProperties.Count; nOuterIndex++)
                {
                    // Only a scalar long or int JMS_ID is accepted; a list value is skipped and
                    // leaves the id at -1, and a repeated JMS_ID keeps the last one.
                    if ((oDataRequest.objectProperties[nOuterIndex].PROPERTY is string) && (oDataRequest.objectProperties[nOuterIndex].PROPERTY.ToUpper() == "JMS_ID"))
                    {
                        if (oDataRequest.objectProperties[nOuterIndex].PROPERTY_VALUE is long || oDataRequest.objectProperties[nOuterIndex].PROPERTY_VALUE is int)
                        {
                            // Convert.ToInt32 accepts a boxed long as well as an int, and throws
                            // OverflowException for a long outside the int range, which the catch
                            // block then reports.
                            nJMSId = Convert.ToInt32(oDataRequest.objectProperties[nOuterIndex].PROPERTY_VALUE);
                        }
                    }

                    // Section numbers select result sets below: 0 for details, 3 for the JMS BOQ
                    // summary and 4 for the commitment BOQ summary; leaving JMS_PROPERTIES out
                    // builds all three.
                    if ((oDataRequest.objectProperties[nOuterIndex].PROPERTY is string) && (oDataRequest.objectProperties[nOuterIndex].PROPERTY.ToUpper() == "JMS_PROPERTIES"))
                    {
                        if (oDataRequest.objectProperties[nOuterIndex].PROPERTY_VALUE is long || oDataRequest.objectProperties[nOuterIndex].PROPERTY_VALUE is int)
                        {
                            sqlSections = new List<int>();
                            sqlSections.Add((int)oDataRequest.objectProperties[nOuterIndex].PROPERTY_VALUE);
                        }
                        else if (oDataRequest.objectProperties[nOuterIndex].PROPERTY_VALUE is List<int>)
                        {
                            sqlSections = new List<int>();
                            // The request's list is used directly, not copied.
                            sqlSections = (List<int>)oDataRequest.objectProperties[nOuterIndex].PROPERTY_VALUE;
                        }
                        else
                        {
                            // Other value shapes are converted with ToObject; when that yields a
                            // list, its items are copied in as ints.
                            if (oDataRequest.objectProperties[nOuterIndex].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                            {
                                sqlSections = new List<int>();
                                sqlSections.AddRange(oDataRequest.objectProperties[nOuterIndex].PROPERTY_VALUE.ToObject<List<int>>());
                            }

                        }
                    }
                }

                // Validating Input Parameters
                if (nJMSId < 1)
                {
                    // The null-request message is reused for an id that is missing or not
                    // positive.
                    moBaton.Messages.Add(GetMessage(MessageBank_SQL, (int)CEnumerator.SQL.JointMeasurementSheetRead.Read_NullRequest, null, (int)CEnumerator.MessageType.Warning));
                    return ReturnCode;
                }

                // Security Check
                CSecurity oSecurity = new CSecurity(ref moBaton);
                // A denied check returns the failure code without adding a message here.
                if (oSecurity.CheckSecurity<CEnumerator.JointMeasurementSheet.Security>(CEnumerator.Objects.JointMeasurementSheet, nJMSId, CEnumerator.JointMeasurementSheet.Security.ReadAccess, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allowed) { return ReturnCode; }

                // Filter Conditions
                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    sCondition = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);
                    // The parentheses keep OR terms in the caller filter from escaping the id
                    // condition that this text is appended to.
                    if (sCondition.Length > 0) { sCondition = " AND " + "( " + sCondition + " )"; }
                }

                // Making the Parm
                oParms = new DataSet();
                // This parameter set limits the header lookup to the one sheet.
                MakeParm(ref oParms, "JMS_ID", CEnumerator.DBManager.DataTypes.Int, nJMSId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                ///Get the Commitment of the JMS
                if (oDBManager.GetFieldValue<int>("JMS_HDR", "COMMITMENT_ID", ref nCommitmentId, oParms) != CEnumerator.ReturnCode.Successful)
                {
                    // The commitment id is read before any SQL is built, so a sheet with no header
                    // row stops here with a not-found warning; section 4 relies on the
                    // nCommitmentId set by this lookup.
                    moBaton.Messages.Add(GetMessage(MessageBank_SQL, (int)CEnumerator.SQL.JointMeasurementSheetRead.Read_MatchNotFound, null, (int)CEnumerator.MessageType.Warning));
                    return ReturnCode;
                }


                // Execute the Query

                oSQLBank = new Dictionary<string, string>();
                if (sqlSections == null || sqlSections.Contains(0)) //JMS Details
                {
                    sqlParams = new List<string>();
                    // The id is written into the SQL text and followed by the caller filter, e.g.
                    // id 7 with filter X gives " AND JH.JMS_ID = 7 AND ( X )".
                    sqlParams.Add(" AND JH.JMS_ID = " + nJMSId + sCondition);
                    sqlParams.Add(oTools.GetLanguageSpecificField("DESCRIPTION"));
                    oSQLBank.Add("JMS_DETAILS", GetSQL(CEnumerator.Modules.JointMeasurementSheet, (int)CEnumerator.SQL.JointMeasurementSheetRead.GetDetails, sqlParams));
                }

                if (sqlSections == null || sqlSections.Contains(3))//JMS BOQ Summary
                {
                    sqlParams = new List<string>();
                    // Both BOQ summaries take only a bare id and the language field, so the
                    // caller's filter condition is not applied to them.
                    sqlParams.Add(nJMSId.ToString());
                    sqlParams.Add(oTools.GetLanguageSpecificField("DESCRIPTION"));
                    oSQLBank.Add("JMS_BOQ_SUMMARY", GetSQL(CEnumerator.Modules.JointMeasurementSheet, (int)CEnumerator.SQL.JointMeasurementSheetRead.GetBOQSummary, sqlParams)); ;
                }

                if (sqlSections == null || sqlSections.Contains(4))//Commitment BOQ Summary
                {
                    sqlParams = new List<string>();
                    // The commitment summary is keyed by the commitment read from JMS_HDR, not by
                    // the sheet id.
                    sqlParams.Add(nCommitmentId.ToString());
                    sqlParams.Add(oTools.GetLanguageSpecificField("DESCRIPTION"));
                    oSQLBank.Add("JMS_COMMITMENT_SUMMARY", GetSQL(CEnumerator.Modules.JointMeasurementSheet, (int)CEnumerator.SQL.JointMeasurementSheetRead.GetCommitmentSummary, sqlParams)); ;
                }
                // If the section list named none of 0, 3 or 4, the dictionary passed here is
                // empty.
                oDataResponse.DataList = oDBManager.GetData(oSQLBank).DataList;

                ReturnCode = ReturnCode_Successful;
            }
            catch (Exception ex)
            {
                sqlParams = new List<string>();
                sqlParams.Add(ex.Message);
                // The exception text is passed as a message parameter with Error type, and
                // ReturnCode stays InternalError.
                moBaton.Messages.Add(GetMessage(MessageBank_SQL, (int)CEnumerator.SQL.JointMeasurementSheetRead.Read_Prog, sqlParams, (int)CEnumerator.MessageType.Error));
            }
            finally
            {
                // Runs on every return inside try, so the process status matches the returned
                // code.
                moBaton.Messages.ProcessStatus = (int)ReturnCode;
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitPoint);
                oDiagnostics = null;
                oDBManager = null;
                Tokens = null;
                sqlParams = null;
                oSQLBank = null;
                oUtility = null;
            }
            return ReturnCode;
        }
        #endregion

    }
}
