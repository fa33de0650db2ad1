/*
 * Validates and applies edits to a cost code record in COST_CODE_MASTER, and reads cost codes back
 * either as one record by id or as a filtered list. UpdateCostCode first runs
 * ValidateUpdateCostCode. That method checks the caller's update permission, that the id and any
 * parent id exist, that a newly supplied code is not taken, and that the resulting hierarchy level
 * stays within 9. Only after these checks does UpdateCostCode build a SET clause, execute the
 * update and log it. Each method turns failures, including caught exceptions, into messages on the
 * shared moBaton message collection, and brackets its work with diagnosis ENTRY and EXIT calls.
 * The read methods set moBaton.Messages.ProcessStatus to 1 on success, and GetCostCodeDetails sets
 * it to -1 when the id is missing or unknown.
 */
namespace PelvaNix
{
    using System;
    using System.Data;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using Wrench_DataContract;
    using Wrench_DataContract.Master;
    using Wrench_DataContract.Utilities;
    using Wrench_FileManager;
    using Wrench_MessageBank;
    using Wrench_Radar;
    using Wrench_SQLBank;
    using Wrench_Shared;
    using Wrench_Utilities;

    public partial class CMaster
    {
        /// <summary>
        /// Returns COMPLETED only when every check passes. Any early return leaves NOTCOMPLETED,
        /// usually with a message naming the failed check. The checks run in this order: null
        /// input, security, id existence, code uniqueness, parent existence, then depth limit.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode ValidateUpdateCostCode(CostCodeMaster oUpdateCostCode)
        {
            CDiagnostics oDG = new CDiagnostics(ref this.moBaton);
            // Starts as NOTCOMPLETED and becomes COMPLETED only as the last statement of the try,
            // so every early return and every caught exception reports failure.
            Wrench_Shared.CEnumerator.ReturnCode nReturnCode = Wrench_Shared.CEnumerator.ReturnCode.NOTCOMPLETED;
            CDBManager oDBManager = null;
            DataSet oCostCode = null;
            DataSet oParms = null;
            List<String> olsErrorDetails = null;
            List<string> olsParams = null;
            String sSQL = String.Empty;
            // nCostCodeLevel is the level the record would sit at; nCodeCodeLevel receives the
            // parent's stored level as a short from GetFieldValue.
            int nCostCodeLevel = -1;
            short nCodeCodeLevel = -1;
            int knCostCodeExists = -1;
            try
            {
                // ENTRY pairs with the EXIT call in finally, which also runs on every early return
                // below.
                oDG.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTRY);
                oDBManager = new CDBManager(ref this.moBaton);
                if (oUpdateCostCode == null)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 
                                              (int)Module_Master.CostCode.INVALIDCOSTCODE, null), "", -1, -1, "", 1);
                    return nReturnCode;
                }
                CSecurity oSecurity = new CSecurity(ref this.moBaton);
                // Checks UPDATE access on the cost code management object for the logged-in user.
                CEnumerator.SecurityAccess eSecurityAccess = oSecurity.CheckSecurity(CEnumerator.Objects.MASTER,
                                                                                     (int)CEnumerator.Masters.CostCodeSecurity.MANAGECOSTCODE,
                                                                                     CEnumerator.Masters.Security.UPDATE, this.moBaton.msLoginName);
                // Denied access returns NOTCOMPLETED without adding a message in this method.
                if(eSecurityAccess != Wrench_Shared.CEnumerator.SecurityAccess.ALLOWED)
                {
                    return nReturnCode;
                }
                oParms = new DataSet();
                Wrench_SQLBank.CSQLManager.MakeParm(ref oParms, "COST_CODE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER,
                                                    oUpdateCostCode.COST_CODE_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALTO);
                oDBManager = new CDBManager(ref this.moBaton);
                // A row count below 1 means no record has this id, so there is nothing to update.
                if(oDBManager.GetRowCount("COST_CODE_MASTER","COST_CODE_ID", oParms) < 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER,
                                              (int)Module_Master.CostCode.INVALIDCOSTCODEID, null), "", -1, -1, "", 1);
                    return nReturnCode;
                }
                // The uniqueness check runs only when a code is supplied; an empty code means
                // UpdateCostCode leaves the stored code unchanged.
                if(!string.IsNullOrEmpty(oUpdateCostCode.COST_CODE))
                {
                    olsParams = new List<string>();
                    // The code is placed into SQL text, so single quotes are doubled to keep it a
                    // valid string literal; for example A'1 becomes A''1.
                    olsParams.Add(oUpdateCostCode.COST_CODE.Replace("'", "''"));
                    olsParams.Add(oUpdateCostCode.COST_CODE_ID.Value.ToString());
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.MASTER, (int)MasterSQLCmds.VALIDATECOSTCODE, olsParams);
                    oCostCode = new DataSet();
                    oCostCode = oDBManager.GetData(sSQL);
                    // A missing result set or an empty one means the check could not be answered,
                    // and this is treated as invalid data rather than as a free code.
                    if(oCostCode == null || oCostCode.Tables.Count < 1 || oCostCode.Tables[0].Rows.Count < 1)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER,
                                                  (int)Module_Master.CostCode.INVALIDCOSTCODEDATA, null), "", -1, -1, "", 1);
                        return nReturnCode;
                    }
                    // If COST_CODE_EXISTS cannot be parsed, TryParse sets the count to 0 and the
                    // code is treated as not taken.
                    int.TryParse(oCostCode.Tables[0].Rows[0]["COST_CODE_EXISTS"].ToString(), out knCostCodeExists);
                    if(knCostCodeExists > 0)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER,
                                                  (int)Module_Master.CostCode.COSTCODEALREADYEXISTS, null), "", -1, -1, "", 1);
                        return nReturnCode;
                    }
                }
                // A parent id of zero or less is treated like no parent and skips this existence
                // lookup.
                if(oUpdateCostCode.COST_CODE_PARENT_ID.HasValue)
                {
                    if(oUpdateCostCode.COST_CODE_PARENT_ID.Value > 0)
                    {
                        oParms = new DataSet();
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oParms, "COST_CODE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.TEXT,
                                                            oUpdateCostCode.COST_CODE_PARENT_ID.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALTO);
                        oDBManager = new CDBManager(ref this.moBaton);
                        // A parent id that names no record rejects the update with a
                        // parent-specific message.
                        if(oDBManager.GetRowCount("COST_CODE_MASTER", "COST_CODE_ID", oParms) < 1)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER,
                                                      (int)Module_Master.CostCode.INVALIDCOSTCODEIDPARENTID, null), "", -1, -1, "", 1);
                            return nReturnCode;
                        }
                    }
                }
                // Derives the record's level as one below its parent, or 0 at the top. With a
                // parent at level 3 the result is 4; with no parent, or a parent id of 0, it is 0.
                if (oUpdateCostCode.COST_CODE_PARENT_ID.HasValue)
                {
                    if (oUpdateCostCode.COST_CODE_PARENT_ID.Value > 0)
                    {
                        oParms = new DataSet();
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oParms, "COST_CODE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER,
                                                            oUpdateCostCode.COST_CODE_PARENT_ID.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALTO);
                        // Any result other than NOTCOMPLETED counts as success, and nCodeCodeLevel
                        // then holds the parent's level.
                        if (oDBManager.GetFieldValue("COST_CODE_MASTER", "COST_CODE_LEVEL", ref nCodeCodeLevel, oParms) != CEnumerator.ReturnCode.NOTCOMPLETED)
                        {
                            nCostCodeLevel = Convert.ToInt32(nCodeCodeLevel);
                            nCostCodeLevel++;
                        }
                        else
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER,
                                                      (int)Module_Master.CostCode.INVALIDCOSTCODEDATA, null), "", -1, -1, "", 1);
                            return nReturnCode;
                        }
                    }
                    else
                    {
                        nCostCodeLevel = 0;
                    }
                }
                else
                {
                    nCostCodeLevel = 0;
                }
                // Levels 0 through 9 are allowed, ten in all. A parent already at level 9 would
                // give 10 and is rejected.
                if (nCostCodeLevel > 9)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER,
                                              (int)Module_Master.CostCode.UPTOMAXLEVEL, null), "", -1, -1, "", 1);
                    return nReturnCode;
                }
                nReturnCode = CEnumerator.ReturnCode.COMPLETED;
            }
            catch (Exception oEx)
            {
                // An exception becomes a generic unknown-module message carrying the exception
                // text, and nReturnCode stays NOTCOMPLETED.
                olsErrorDetails = new List<string>();
                olsErrorDetails.Add(oEx.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UNKNOWN, (int)Module_Unknown.UNKNOWN, olsErrorDetails), "", -1, -1, "", 1);
            }
            finally
            {
                oDG.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDG = null;
                oDBManager = null;
                olsErrorDetails = null;
                oParms = null;
            }
            return nReturnCode;
        }
        /// <summary>
        /// Applies a validated update and, on success, writes an operation log entry naming the
        /// cost code. Returns COMPLETED as soon as the update statement executes, even if the later
        /// lookup for the log text fails.
        /// </summary>
        public CEnumerator.ReturnCode UpdateCostCode(CostCodeMaster oUpdateCostCode)
        {
            CDiagnostics oDG = new CDiagnostics(ref this.moBaton);
            CEnumerator.ReturnCode nReturnCode = CEnumerator.ReturnCode.NOTCOMPLETED;
            CDBManager oDBManager = null;
            CTools oTools = null;
            DataSet oParms = null;
            List<String> olsErrorDetails = null;
            List<string> olsParams = null;
            List<string> olsValues = null;
            string sSet = string.Empty;
            string sCostCode = string.Empty;
            int nCostCodeLevel = -1;
            short nCodeCodeLevel = -1;
            try
            {
                oDG.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTRY);
                oDBManager = new CDBManager(ref this.moBaton);
                oTools = new CTools(ref this.moBaton);
                if(oUpdateCostCode == null)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER,
                                              (int)Module_Master.CostCode.INVALIDCOSTCODE, null), "", -1, -1, "", 1);
                    return nReturnCode;
                }
                // Validation repeats the null check and also computes the level, but it returns
                // only a status code, so the level is computed again below from the same parent
                // lookup.
                if (this.ValidateUpdateCostCode(oUpdateCostCode) == CEnumerator.ReturnCode.NOTCOMPLETED)
                {
                    return nReturnCode;
                }
                if (oUpdateCostCode.COST_CODE_PARENT_ID.HasValue)
                {
                    if (oUpdateCostCode.COST_CODE_PARENT_ID.Value > 0)
                    {
                        oParms = new DataSet();
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oParms, "COST_CODE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER,
                                                            oUpdateCostCode.COST_CODE_PARENT_ID.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALTO);
                        // Same derivation as in validation: the parent's level plus one, or 0 when
                        // there is no positive parent id.
                        if (oDBManager.GetFieldValue("COST_CODE_MASTER", "COST_CODE_LEVEL", ref nCodeCodeLevel, oParms) != CEnumerator.ReturnCode.NOTCOMPLETED)
                        {
                            nCostCodeLevel = Convert.ToInt32(nCodeCodeLevel);
                            nCostCodeLevel++;
                        }
                        else
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER,
                                                      (int)Module_Master.CostCode.INVALIDCOSTCODEDATA, null), "", -1, -1, "", 1);
                            return nReturnCode;
                        }
                    }
                    else
                    {
                        nCostCodeLevel = 0;
                    }
                }
                else
                {
                    nCostCodeLevel = 0;
                }
                oParms = new DataSet();
                // The description is always part of the SET clause. The code is added only when
                // supplied, so an empty code keeps the stored one.
                Wrench_SQLBank.CSQLManager.MakeParm(ref oParms, "COST_CODE_DESCRIPTION", Wrench_Shared.CEnumerator.DBManager.DataTypes.TEXT, oUpdateCostCode.COST_CODE_DESCRIPTION.ToString(),
                                                    Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALTO);
                if(!string.IsNullOrEmpty(oUpdateCostCode.COST_CODE))
                {
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oParms, "COST_CODE", Wrench_Shared.CEnumerator.DBManager.DataTypes.TEXT, oUpdateCostCode.COST_CODE.ToString(),
                                                        Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALTO);
                }
                // Parent and level are written only for a positive parent id. Otherwise both
                // columns keep their stored values, and the level of 0 computed above is not
                // written.
                if (oUpdateCostCode.COST_CODE_PARENT_ID.HasValue)
                {
                    if (oUpdateCostCode.COST_CODE_PARENT_ID.Value > 0)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oParms, "COST_CODE_PARENT_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER,
                                                            oUpdateCostCode.COST_CODE_PARENT_ID.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALTO);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oParms, "COST_CODE_LEVEL", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER,
                                                            nCostCodeLevel.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALTO);
                    }
                }
                Wrench_SQLBank.CSQLManager.MakeParm(ref oParms, "LAST_EDITED_USER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER,
                                                    this.moBaton.iUserId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALTO);              
                // LAST_EDITED_ON takes the current date at day accuracy from CTools.
                Wrench_SQLBank.CSQLManager.MakeParm(ref oParms, "LAST_EDITED_ON", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATETIME,
                                                    oTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.DAY, false), CEnumerator.DBManager.DBOperators.EQUALTO);
                // GetSetStatement turns the collected parameters into one SET clause, using the
                // client's time zone for date values.
                sSet = CSQLManager.GetSetStatement(this.moBaton.clientTimeZone, oParms);
                olsParams = new List<string>();
                olsParams.Add(sSet);
                // The record id is passed after the SET clause as the second argument to the
                // UPDATECOSTCODE statement.
                olsParams.Add(oUpdateCostCode.COST_CODE_ID.Value.ToString());
                olsValues = new List<string>();
                olsValues.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.MASTER, (int)MasterSQLCmds.UPDATECOSTCODE, olsParams));               
                // olsValues always holds exactly one statement here, so the outcome depends on
                // ExecuteSQL alone.
                if(olsValues.Count > 0 && oDBManager.ExecuteSQL(olsValues) == CEnumerator.ReturnCode.COMPLETED)
                {
                    // Success is recorded before the log step, so failures after this point still
                    // return COMPLETED.
                    nReturnCode= CEnumerator.ReturnCode.COMPLETED;
                    // When the request left the code empty, the stored code is read back so the
                    // log message can name it.
                    if(string.IsNullOrEmpty(oUpdateCostCode.COST_CODE))
                    {
                        oParms = new DataSet();
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oParms, "COST_CODE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER,
                                                            oUpdateCostCode.COST_CODE_ID.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALTO);
                        if (oDBManager.GetFieldValue("COST_CODE_MASTER", "COST_CODE", ref sCostCode, oParms) == CEnumerator.ReturnCode.NOTCOMPLETED)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER,
                                                      (int)Module_Master.CostCode.INVALIDCOSTCODEDATA, null), "", -1, -1, "", 1);
                            // Returns COMPLETED together with an invalid-data message, and no log
                            // entry is written.
                            return nReturnCode;
                        }
                    }  
                    else
                    {
                        sCostCode = oUpdateCostCode.COST_CODE;
                    }
                    // Log the operation..
                    LogOperation(CEnumerator.Masters.Operations.UPDATEOPERATION, (int)CEnumerator.Masters.CostCodeSecurity.MANAGECOSTCODE, oUpdateCostCode.COST_CODE_ID.Value, "Cost code " + sCostCode + " has been updated");
                }
            }
            catch (System.Exception ex)
            {
                // The exception text is reported. If the throw came before ExecuteSQL, nothing was
                // written; if it came after, the update stands and COMPLETED is returned.
                olsErrorDetails = new List<string>();
                olsErrorDetails.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UNKNOWN, (int)Module_Unknown.UNKNOWN, olsErrorDetails), "", -1, -1, "", 1);
            }
            finally
            {
                oDG.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDG = null;
                oDBManager = null;
                olsErrorDetails = null;
                oParms = null;
                oTools = null;
                olsValues = null;
            }
            return nReturnCode;
        }

        /// <summary>
        /// Reads the full details of one cost code, whose id comes from the request's COST_CODE_ID
        /// property. Returns an empty DataResponse with ProcessStatus -1 when the id is missing,
        /// below 1 or not found, and otherwise the query result with ProcessStatus 1.
        /// </summary>
        public DataResponse GetCostCodeDetails(DataRequest oGetCostCodeDetails)
        {
            CDiagnostics oDG = new CDiagnostics(ref this.moBaton);
            CDBManager oDBManager = null;
            DataSet oParms = null;
            List<String> olsErrorDetails = null;
            List<string> olsParams = null;
            Dictionary<string, string> odicSQLs = null;
            string sObjectPropertyName = string.Empty;
            int iCostCodeId = -1;
            DataResponse objGetCostCodeDetailsResponse = null;
            try
            {
                oDG.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTRY);
                objGetCostCodeDetailsResponse = new DataResponse();
                oDBManager = new CDBManager(ref this.moBaton);
                if (objGetCostCodeDetailsResponse == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, (int)Module_Master.CostCode.INVALIDCOSTCODE));
                }
                // Takes the first COST_CODE_ID property and stops, so later duplicates are
                // ignored. A non-numeric value makes Convert.ToInt32 throw, which is caught below.
                for (int i = 0; i < oGetCostCodeDetails.objectProperties.Count; i++)
                {
                    sObjectPropertyName = string.Empty;
                    if (Convert.ToString(oGetCostCodeDetails.objectProperties[i].PROPERTY) == "COST_CODE_ID")
                    {
                        iCostCodeId = Convert.ToInt32(oGetCostCodeDetails.objectProperties[i].PROPERTY_VALUE);
                        break;
                    }
                }
                // Covers both a missing property, which leaves the id at -1, and values such as 0
                // or negatives.
                if (iCostCodeId < 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER,
                                              (int)Module_Master.CostCode.INVALIDCOSTCODE, null), "", -1, -1, "", 1);
                    moBaton.Messages.ProcessStatus = -1;
                    return objGetCostCodeDetailsResponse;
                }
                
                oParms = new DataSet();
                Wrench_SQLBank.CSQLManager.MakeParm(ref oParms, "COST_CODE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER,
                                                    iCostCodeId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALTO);
                oDBManager = new CDBManager(ref this.moBaton);
                // An id of 1 or more that names no record gives NOCOSTCODE rather than
                // INVALIDCOSTCODE, so callers can tell a bad id from a missing one.
                if (oDBManager.GetRowCount("COST_CODE_MASTER", "COST_CODE_ID", oParms) < 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER,
                                              (int)Module_Master.CostCode.NOCOSTCODE, null), "", -1, -1, "", 1);
                    moBaton.Messages.ProcessStatus = -1;
                    return objGetCostCodeDetailsResponse;
                }
                odicSQLs = new Dictionary<string, string>();
                olsParams = new List<string>();
                olsParams.Add(iCostCodeId.ToString());
                // The result set is keyed COST_CODE_DETAILS in the dictionary passed to GetData,
                // and the response GetData builds replaces the empty one.
                odicSQLs.Add("COST_CODE_DETAILS", CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.MASTER, (int)MasterSQLCmds.GETDETAILEDCOSTCODE, olsParams));
                objGetCostCodeDetailsResponse = new DataResponse();
                objGetCostCodeDetailsResponse = oDBManager.GetData(odicSQLs);
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (System.Exception ex)
            {
                // After an exception, the response returned is the one last assigned before the
                // throw, and ProcessStatus is not changed here.
                olsErrorDetails = new List<string>();
                olsErrorDetails.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UNKNOWN, (int)Module_Unknown.UNKNOWN, olsErrorDetails), "", -1, -1, "", 1);
            }
            finally
            {
                oDG.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDG = null;
                oDBManager = null;
                olsErrorDetails = null;
                olsParams = null;
                oParms = null;
            }
            return objGetCostCodeDetailsResponse;
        }
        /// <summary>
        /// Returns cost codes matching an optional condition passed as the FILTER_CONDITION
        /// property. The condition text is appended to the GETCOSTCODELIST query with a leading
        /// AND, so it must be a SQL predicate; for example, COST_CODE_LEVEL = 0 becomes " AND
        /// COST_CODE_LEVEL = 0".
        /// </summary>
        public DataResponse GetCostCodeList(DataRequest getCostCodeDetailsRequest)
        {
            CDiagnostics oDG = new CDiagnostics(ref this.moBaton);
            CDBManager oDBManager = null;
            List<String> olsErrorDetails = null;
            List<string> olsValues = null;
            Dictionary<string, string> odicSQLs = null;
            string strFilterCondition = string.Empty;
            DataResponse objGetCostCodeDetailsResponse = null;
            string sCostCodeDetails = string.Empty;
            try
            {
                oDG.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTRY);
                oDBManager = new CDBManager(ref moBaton);
                // A null request throws into the catch below, which records the message and
                // returns null, because no response has been created yet.
                if (getCostCodeDetailsRequest == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, (int)Module_Common.INVALIDREQUEST));
                }
                if (getCostCodeDetailsRequest.objectProperties != null)
                {
                    for (int i = 0; i < getCostCodeDetailsRequest.objectProperties.Count; i++)
                    {
                        strFilterCondition = string.Empty;
                        if (Convert.ToString(getCostCodeDetailsRequest.objectProperties[i].PROPERTY) == "FILTER_CONDITION")
                        {
                            // The first FILTER_CONDITION property decides. An empty value stops
                            // the search and leaves the list unfiltered.
                            if (Convert.ToString(getCostCodeDetailsRequest.objectProperties[i].PROPERTY_VALUE).Length <= 0) { break; }
                            sCostCodeDetails = Convert.ToString(getCostCodeDetailsRequest.objectProperties[i].PROPERTY_VALUE);
                            break;
                        }
                    }
                }
                odicSQLs = new Dictionary<string, string>();
                olsValues = new List<string>();
                // The statement always receives exactly one argument, an empty string when no
                // filter was given, so its placeholder is filled either way.
                if (sCostCodeDetails.Length > 0)
                {
                    olsValues.Add(" AND " + sCostCodeDetails);
                }
                else
                {
                    olsValues.Add(string.Empty);
                }
                odicSQLs.Add("COST_CODE_DETAILS", CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.MASTER, (int)MasterSQLCmds.GETCOSTCODELIST, olsValues));
                objGetCostCodeDetailsResponse = new DataResponse();
                objGetCostCodeDetailsResponse = oDBManager.GetData(odicSQLs);
                // ProcessStatus is set only on success; a caught exception leaves it unchanged.
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (System.Exception ex)
            {
                olsErrorDetails = new List<string>();
                olsErrorDetails.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UNKNOWN, (int)Module_Unknown.UNKNOWN, olsErrorDetails), "", -1, -1, "", 1);
            }
            finally
            {
                oDG.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDG = null;
                oDBManager = null;
                olsErrorDetails = null;
                olsValues = null;
            }
            return objGetCostCodeDetailsResponse;
        }
    }
}
