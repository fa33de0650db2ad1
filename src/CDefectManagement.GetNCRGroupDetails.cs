/*
 * Removes an NCR group and reads back the details of one group, both working through the shared
 * moBaton for messages, diagnostics and database access. RemoveNCRGroup checks the request and has
 * ValidateRemoveNCRGroup approve it. It then reads the group's header row for its order, type and
 * name, passes four removal statements together to CDBManager.ExecuteSQL, and logs a project
 * operation chosen by the group type. GetNCRGroupDetails takes the group id and an optional list
 * of section numbers from the request's property list, turns any filter criteria into an extra AND
 * clause, and builds one named query per requested section, fetched in a single GetData call. Both
 * methods report problems by adding error messages to moBaton.Messages rather than throwing, and
 * both bracket their work with start and end diagnostics calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Enumarators=Wrench_Shared.CEnumerator;
using Wrench_DataContract.DefectManagement;
using PelvaNix;
using System.Timers;
using System.Security;
using Microsoft.Exchange.WebServices.Data;
using System.Net.Mail;

namespace PelvaNix
{
    public partial class CDefectManagement
    {
        /// <summary>
        /// To remove an existing NCRgroup
        /// </summary>
        public Wrench_Enumarators.ReturnCode RemoveNCRGroup(NCRGroup oRemoveNCRGroup)
        {
            // Starts as Failed; every early return hands this value back unchanged, so only a
            // successful ExecuteSQL below turns it into Successfull.
            Wrench_Enumarators.ReturnCode eRC = Wrench_Enumarators.ReturnCode.Failed;
            // Created before the try so the finally block can call the End diagnosis on every exit
            // path, early returns included.
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = null;
            List<string> osMsgInfo = null;
            List<string> obSQLParameter = null;
            int iNCR_GROUP_ID = -1;
            List<string> obNCRGroupSqlParameter = null;
            int iProjectID = -1;
            int iNCR_TYPE_ID = -1;
            DataSet oHeaderInfo = new DataSet();
            string sSQL = string.Empty;
            List<SQL> oSQLs = null;
            string sGROUP_NAME = string.Empty;
            try
            {
                oCDiagnostics.WrenchDiagnosis(Wrench_Enumarators.DiagnosisTrigger.Start);
                oCDBManager = new CDBManager(ref moBaton);
                CTools oCTools = new CTools(ref moBaton);
                // A null request is reported as message 2 and returns Failed before any database
                // object is touched.
                if (oRemoveNCRGroup == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Enumarators.Modules.NCRQualityGroup, 2), "", -1, -1, "", 1, null, Wrench_Enumarators.MessageType.Error);
                    return eRC;
                }
                // ValidateRemoveNCRGroup answers SQLNoRowsFound on a refusal (a missing group or right) and Success alone on a pass.
                if (ValidateRemoveNCRGroup(oRemoveNCRGroup) != Wrench_Enumarators.ReturnCode.Success)
                {
                    return eRC;
                }
                // Reads .Value directly; if the id were null this would throw
                // InvalidOperationException, which the catch block reports as message 1.
                iNCR_GROUP_ID = oRemoveNCRGroup.nCRGroupHeader.NCR_GROUP_ID.Value;

                #region GET HEADER INFO
                obNCRGroupSqlParameter = new List<string>();
                // The group id's string form is the only parameter header query 61 receives.
                obNCRGroupSqlParameter.Add(oRemoveNCRGroup.nCRGroupHeader.NCR_GROUP_ID.ToString());
                sSQL = CSQLManager.GetSQL(Wrench_Enumarators.Modules.NCRQualityGroup, 61);

                oSQLs = new List<SQL>();
                oSQLs.Add(new SQL { Query = sSQL, Parameter = obNCRGroupSqlParameter });

                oHeaderInfo = new DataSet();
                // GetData's result replaces the empty DataSet created just above.
                oHeaderInfo = oCDBManager.GetData(oSQLs);

                // With no header row, message 3 is added and nothing is removed; the header is
                // read before the removal so the log entry can still name the group and its order
                // afterwards.
                if (oHeaderInfo == null || oHeaderInfo.Tables.Count < 1 || oHeaderInfo.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Enumarators.Modules.NCRQualityGroup, 3), "", -1, -1, "", 1, null, Wrench_Enumarators.MessageType.Error);
                    return eRC;
                }

                // TryParse writes 0 when the column is empty or not numeric, so the -1 defaults do
                // not survive a failed parse; a type of 0 then matches neither log branch.
                int.TryParse(oHeaderInfo.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iProjectID);
                int.TryParse(oHeaderInfo.Tables[0].Rows[0]["NCR_TYPE_ID"].ToString(), out iNCR_TYPE_ID);
                sGROUP_NAME = oHeaderInfo.Tables[0].Rows[0]["GROUP_NAME"].ToString();
                #endregion

                #region REMOVE
                osMsgInfo = new List<string>();

                obSQLParameter = new List<string>();
                // The same two-item list, group id then moBaton.iServerId, is passed to all four
                // removal statements, so each must expect parameters in that order.
                obSQLParameter.Add(iNCR_GROUP_ID.ToString());
                obSQLParameter.Add(moBaton.iServerId.ToString());

                //To remove from NCR group propertyMapping
                osMsgInfo.Add(CSQLManager.GetSQL(Wrench_Enumarators.Modules.NCRQualityGroup, 2031, obSQLParameter));
                osMsgInfo.Add(CSQLManager.GetSQL(Wrench_Enumarators.Modules.NCRQualityGroup, 2032, obSQLParameter));
                osMsgInfo.Add(CSQLManager.GetSQL(Wrench_Enumarators.Modules.NCRQualityGroup, 2033, obSQLParameter));
                osMsgInfo.Add(CSQLManager.GetSQL(Wrench_Enumarators.Modules.NCRQualityGroup, 2034, obSQLParameter));

                //TO REMOVE NCR GROUP
                if (oCDBManager.ExecuteSQL(osMsgInfo) == Wrench_Enumarators.ReturnCode.Successfull)
                {
                    // Type 2 logs a quality-group removal and type 1 a safety-group removal
                    // against the project from ORDER_ID; any other type still counts as removed
                    // but leaves no log entry.
                    if (iNCR_TYPE_ID == 2)
                    {
                        CProjects oCProjects = new CProjects(ref moBaton);
                        oCProjects.LogOperation(Wrench_Enumarators.Project.Operations.NONCONFORMANCE_QUALITY_GROUP_REMOVE, Wrench_Enumarators.Objects.PROJECT, iProjectID, 0, "NonConformance Quality Group '" + sGROUP_NAME + "' has been removed.");
                    }
                    else if (iNCR_TYPE_ID == 1)
                    {
                        CProjects oCProjects = new CProjects(ref moBaton);
                        oCProjects.LogOperation(Wrench_Enumarators.Project.Operations.NONCONFORMANCE_SAFETY_GROUP_REMOVE, Wrench_Enumarators.Objects.PROJECT, iProjectID, 0, "NonConformance Safety Group '" + sGROUP_NAME + "' has been removed.");
                    }
                    // If LogOperation throws, the removal has already run but the catch block
                    // leaves eRC at Failed, because this assignment comes after the logging.
                    eRC = Wrench_Enumarators.ReturnCode.Successfull;
                }
                else
                {
                    // A failed ExecuteSQL returns Failed without logging and without adding a
                    // message here.
                    return eRC;
                }
                #endregion

            }
            catch (Exception oException)
            {
                // Any exception becomes message 1 carrying the exception text; eRC keeps whatever
                // value it held when the exception was thrown.
                osMsgInfo = new List<string>();
                osMsgInfo.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Enumarators.Modules.NCRQualityGroup, 1, osMsgInfo), "", -1, -1, "", 1, null, Wrench_Enumarators.MessageType.Error);
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(Wrench_Enumarators.DiagnosisTrigger.End);
                oCDiagnostics = null;
                oCDBManager = null;
                osMsgInfo = null;
                osMsgInfo = null;
                obSQLParameter = null;
                oHeaderInfo = null;
                oSQLs = null;
            }
            return eRC;
        }

        /// <summary>
        /// To get that NCR group
        /// </summary>
        public DataResponse GetNCRGroupDetails(DataRequest oNCRGroupeDetailsRequest)
        {
            // Created before the try so the End diagnosis in finally runs even on early returns.
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            List<string> osMsgInfo = null;
            List<string> sFilterBySQLParameter = null;
            Dictionary<string, string> osSQLs = null;
            DataResponse oGroupDetailsResponse = null;
            string sFilter = string.Empty;
            long lNCR_GROUP_ID = -1;
            CUtility oCUtility = null;
            string sNCR_GROUP_ID = string.Empty;
            List<int> oDataTablesList = null;
            try
            {
                oCDiagnostics.WrenchDiagnosis(Wrench_Enumarators.DiagnosisTrigger.Start);
                // A null request or a null property list adds message 2, sets ProcessStatus to -1
                // and returns a null response.
                if (oNCRGroupeDetailsRequest == null || oNCRGroupeDetailsRequest.objectProperties == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Enumarators.Modules.NCRQualityGroup, 2), "", -1, -1, "", 1, null, Wrench_Enumarators.MessageType.Error);
                    moBaton.Messages.ProcessStatus = -1;
                    return oGroupDetailsResponse;
                }
                // Every property is scanned, and property names are compared after ToUpper; if a
                // name appears twice, the later entry wins.
                for (int iLoopCount = 0; iLoopCount < oNCRGroupeDetailsRequest.objectProperties.Count; iLoopCount++)
                {
                    if (oNCRGroupeDetailsRequest.objectProperties[iLoopCount].PROPERTY is string && (oNCRGroupeDetailsRequest.objectProperties[iLoopCount].PROPERTY).ToUpper() == "NCR_GROUP_ID")
                    {
                        // Only a boxed long is accepted; a value boxed as int, for example 5,
                        // leaves the id at -1, and the request is rejected further down.
                        if (oNCRGroupeDetailsRequest.objectProperties[iLoopCount].PROPERTY_VALUE is long)
                        {
                            lNCR_GROUP_ID = (long)oNCRGroupeDetailsRequest.objectProperties[iLoopCount].PROPERTY_VALUE;
                        }
                    }
                    //To get tables
                    if (oNCRGroupeDetailsRequest.objectProperties[iLoopCount].PROPERTY is string && (oNCRGroupeDetailsRequest.objectProperties[iLoopCount].PROPERTY).ToUpper() == "GROUP_PROPERTIES")
                    {
                        // The GROUP_PROPERTIES value is a list of section numbers, 0 to 3, each
                        // choosing one of the four named queries below.
                        if (oNCRGroupeDetailsRequest.objectProperties[iLoopCount].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                        {
                            oDataTablesList = new List<int>();
                            oDataTablesList.AddRange(oNCRGroupeDetailsRequest.objectProperties[iLoopCount].PROPERTY_VALUE.ToObject<List<int>>());
                        }
                    }
                }

                // Only a positive id is turned into text; 0 or a negative id leaves the string
                // empty and is rejected by the check below.
                if (lNCR_GROUP_ID > 0)
                {
                    sNCR_GROUP_ID = lNCR_GROUP_ID.ToString();
                }
                oCUtility = new CUtility(ref moBaton);
                if (oNCRGroupeDetailsRequest.filterCriteria != null && oNCRGroupeDetailsRequest.filterCriteria.Count > 0)
                {
                    sFilter = oCUtility.MakeFilterCondition(oNCRGroupeDetailsRequest.filterCriteria);
                    if (sFilter.Length > 0)
                    {
                        // The filter is wrapped so the query template can append it after its own
                        // conditions; a condition text C becomes " AND ( C )".
                        sFilter = " AND " + "( " + sFilter + " )";
                    }
                }

                // This check runs after the filter is built; a missing id adds message 2, sets
                // ProcessStatus -1 and returns null without querying.
                if (String.IsNullOrEmpty(sNCR_GROUP_ID))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Enumarators.Modules.NCRQualityGroup, 2), "", -1, -1, "", 1, null, Wrench_Enumarators.MessageType.Error);
                    moBaton.Messages.ProcessStatus = -1;
                    return oGroupDetailsResponse;
                }
                osSQLs = new Dictionary<string, string>();
                CDBManager oCDBManager = new CDBManager(ref moBaton);

                // A null section list selects all four queries. A list such as [0, 2] fetches only
                // GROUP_HEADER and NOTIFICATION_USERS, an empty list fetches nothing, and numbers
                // outside 0 to 3 are ignored.
                if (oDataTablesList == null || oDataTablesList.Contains(0))
                {
                    // Each section builds a fresh two-item parameter list, the group id and then
                    // the wrapped filter or an empty string, so every template always gets both
                    // parameters and the same filter.
                    sFilterBySQLParameter = new List<string>();
                    sFilterBySQLParameter.Add(lNCR_GROUP_ID.ToString());
                    if (sFilter.Length > 0)
                    {
                        sFilterBySQLParameter.Add(sFilter);
                    }
                    else
                    {
                        sFilterBySQLParameter.Add(string.Empty);
                    }

                    osSQLs.Add("GROUP_HEADER", CSQLManager.GetSQL(Wrench_Enumarators.Modules.NCRQualityGroup, 38, sFilterBySQLParameter));
                }
                if (oDataTablesList == null || oDataTablesList.Contains(1))
                {
                    sFilterBySQLParameter = new List<string>();
                    sFilterBySQLParameter.Add(lNCR_GROUP_ID.ToString());
                    if (sFilter.Length > 0)
                    {
                        sFilterBySQLParameter.Add(sFilter);
                    }
                    else
                    {
                        sFilterBySQLParameter.Add(string.Empty);
                    }

                    osSQLs.Add("RESOLVE_USERS", CSQLManager.GetSQL(Wrench_Enumarators.Modules.NCRQualityGroup, 39, sFilterBySQLParameter));
                }
                if (oDataTablesList == null || oDataTablesList.Contains(2))
                {
                    sFilterBySQLParameter = new List<string>();
                    sFilterBySQLParameter.Add(lNCR_GROUP_ID.ToString());
                    if (sFilter.Length > 0)
                    {
                        sFilterBySQLParameter.Add(sFilter);
                    }
                    else
                    {
                        sFilterBySQLParameter.Add(string.Empty);
                    }

                    osSQLs.Add("NOTIFICATION_USERS", CSQLManager.GetSQL(Wrench_Enumarators.Modules.NCRQualityGroup, 40, sFilterBySQLParameter));
                }
                if (oDataTablesList == null || oDataTablesList.Contains(3))
                {
                    sFilterBySQLParameter = new List<string>();
                    sFilterBySQLParameter.Add(lNCR_GROUP_ID.ToString());
                    if (sFilter.Length > 0)
                    {
                        sFilterBySQLParameter.Add(sFilter);
                    }
                    else
                    {
                        sFilterBySQLParameter.Add(string.Empty);
                    }

                    osSQLs.Add("CLOSURE_USERS", CSQLManager.GetSQL(Wrench_Enumarators.Modules.NCRQualityGroup, 41, sFilterBySQLParameter));
                }

                // The dictionary keys label each query in the single GetData call that fetches all
                // chosen sections together.
                oGroupDetailsResponse = oCDBManager.GetData(osSQLs, false);

                // ProcessStatus 1 is set only when every step above finished without an exception.
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception eException)
            {
                // On an exception, message 1 carries its text and the method returns whatever
                // oGroupDetailsResponse held, which is null unless GetData had already returned.
                osMsgInfo = new List<string>();
                osMsgInfo.Add(eException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Enumarators.Modules.NCRQualityGroup, 1, osMsgInfo), "", -1, -1, "", 1, null, Wrench_Enumarators.MessageType.Error);
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(Wrench_Enumarators.DiagnosisTrigger.End);
                oCDiagnostics = null;
                osMsgInfo = null;
                sFilterBySQLParameter = null;
                osSQLs = null;
                oCUtility = null;
            }
            return oGroupDetailsResponse;
        }

    }
}
