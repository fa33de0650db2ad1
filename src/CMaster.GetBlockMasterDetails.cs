/*
 * Removes and reads block master records for CMaster. RemoveBlockMaster first runs
 * ValidateRemoveBlockMaster, which checks input, permission, that the block exists and that the
 * dependency query finds nothing. It then reads the block code for the audit text, optionally
 * calls ManagePredefinedLov, and runs one SQL statement. GetBlockMasterDetails turns request
 * properties into a comma-separated id list and a load option, builds a keyed set of SQL templates
 * and fetches them in a single GetData call. GetBlockMasterList fetches the block list with fixed
 * parameters. Each method wraps its work in Check_IN/Check_OUT diagnosis and reports errors as
 * messages on moBaton instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CMaster
    {
        /// <summary>
        /// Returns Success only when the SQL batch executes successfully. Every early return,
        /// failed check and caught exception leaves the default Failed value, so callers should
        /// read moBaton.Messages for the reason.
        /// </summary>
        public CEnumerator.ReturnCode RemoveBlockMaster(Wrench_DataContract.Master.BlockMaster oBlockMasters)
        {
            //Variable control
            CDiagnostics oDiag = new CDiagnostics(ref moBaton); //E
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Failed; //N
            CDBManager oDBManager = new CDBManager(ref moBaton); //E
            DataSet oData = null; //E
            List<string> oMessageParams = null; //E
            List<string> oSqlParamValues = null; //E
            List<string> oSQLs = null; //E
            int nBlockID = -1; //N
            string sBlockCode = string.Empty; //N
            string sErrors = string.Empty; //N

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Check_IN);

                #region Validate
                // Rejects a null request before validation and before BLOCK_ID.Value is read
                // below.
                if (oBlockMasters == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2), "", -1, -1, "", 1); //Invalid data received...
                    return oReturnCode;
                }

                //Validate request parameters
                if (ValidateRemoveBlockMaster(oBlockMasters) == CEnumerator.ReturnCode.Failed)
                {
                    return oReturnCode;
                }

                // BLOCK_ID.Value is reached only after validation returned Success, and that
                // requires BLOCK_ID to be non-null and not negative.
                nBlockID = oBlockMasters.BLOCK_ID.Value;
                oData = new DataSet();
                // Builds a BLOCK_ID = id filter and reads BLOCK_CODE before the statement runs, so
                // the audit text can still name the block's code.
                CSQLManager.MakeParm(ref oData, "BLOCK_ID", CEnumerator.DBManager.DataTypes.Integer, nBlockID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                oDBManager.GetFieldValue<string>("NGEN_BLOCK_MASTER", "BLOCK_CODE", ref sBlockCode, oData);
                oSQLs = new List<string>();
                oSqlParamValues = new List<string>();
                oSqlParamValues.Add(nBlockID.ToString());
                // SQL template 2035, filled with the block id, is the only statement in the batch.
                oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 2035, oSqlParamValues));
                // Because of short-circuit evaluation, ManagePredefinedLov is called only when the
                // LOV list has entries. If it returns Failed, the SQL is skipped and the method
                // returns Failed. If it succeeds, or the list is null or empty, the SQL runs.
                if (oBlockMasters.blockPredefinedLov != null && oBlockMasters.blockPredefinedLov.Count > 0 && ManagePredefinedLov(oBlockMasters) == CEnumerator.ReturnCode.Failed)
                {
                    oReturnCode = CEnumerator.ReturnCode.Failed;
                }
                else
                {
                    if (oSQLs.Count > 0)
                    {
                        // Only a Success from ExecuteSQL sets the result and writes the audit
                        // entry. The entry uses object id 44, the same id as the security check in
                        // validation.
                        if (oDBManager.ExecuteSQL(oSQLs) == CEnumerator.ReturnCode.Success)
                        {
                            oReturnCode = CEnumerator.ReturnCode.Success;
                            //Audit
                            LogOperation(CEnumerator.Masters.Operations.Remove, 44, nBlockID, "Block Master " + sBlockCode + "has been removed");
                        }
                    }
                }
                #endregion
            }
            catch (Exception oException)
            {
                // The exception text becomes a parameter of message 1. If the exception is raised
                // after Success was set, for example inside LogOperation, the method still returns
                // Success alongside this error message.
                oMessageParams = new List<string>();
                oMessageParams.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, oMessageParams), "", -1, -1, "", 1);
            }
            finally
            {
                // The finally block also runs on the early returns, so every Check_IN is paired
                // with a Check_OUT.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Check_OUT);
                oDiag = null;
                oDBManager = null;
                oMessageParams = null;
                oSQLs = null;
                oData = null;
            }
            return oReturnCode;
        }

        /// <summary>
        /// The input-data and security checks return at once. The id, existence and dependency
        /// checks each add their own message and clear the flag, so a single call can report
        /// several problems. Success is returned only when every check passes and no exception
        /// occurs.
        /// </summary>
        private CEnumerator.ReturnCode ValidateRemoveBlockMaster(Wrench_DataContract.Master.BlockMaster oBlockMasters)
        {
            //Variable control
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Failed; //N
            CDiagnostics oDiag = new CDiagnostics(ref moBaton); //E
            CDBManager oDBManager = new CDBManager(ref moBaton); //E
            CTools oTools = new CTools(ref moBaton); //E
            CSecurity oSecurity = new CSecurity(ref moBaton); //E
            DataSet oData = new DataSet();  //E
            DataSet oPreData = new DataSet(); //E
            DataSet oPostData = new DataSet(); //E
            List<string> oMessageParams = null; //E
            List<string> oSqlParamValues = null; //E
            List<CMessage> oValidationMessageList = new List<CMessage>(); //E
            bool bValidationFlag = true; //N
            string sApostaryPos = string.Empty; //N

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Check_IN);

                // When ValidateInputData fails, its messages are copied to moBaton only if there
                // are any. Failure always returns Failed.
                if (oTools.ValidateInputData<Wrench_DataContract.Master.BlockMaster>(oBlockMasters, ref oValidationMessageList) != true)
                {
                    if (oValidationMessageList != null && oValidationMessageList.Count > 0)
                    {
                        moBaton.Messages.AddRange(oValidationMessageList);
                    }
                    return oReturnCode;  
                }

                //Check security
                oSecurity = new CSecurity(ref moBaton);
                // Requires Allow for the Remove permission on event object 44 for the current
                // login. Any other access result returns Failed, and no message is added here.
                if (oSecurity.CheckSecurity<CEnumerator.Masters.Security>(CEnumerator.Objects.Event, 44, CEnumerator.Masters.Security.Remove, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allow)
                {
                    return oReturnCode;
                }

                //Check for not null
                if (oBlockMasters == null)
                {
                    bValidationFlag = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2), "", -1, -1, "", 1);
                    return oReturnCode;
                }


                //check BlockId
                if (oBlockMasters.BLOCK_ID == null || oBlockMasters.BLOCK_ID < 0)
                {
                    bValidationFlag = false;
                    //Not a valid BlockId
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2), "", -1, -1, "", 1);
                }

                oPreData = new DataSet();
                oSqlParamValues = new List<string>();
                oSqlParamValues.Add(oBlockMasters.BLOCK_ID.ToString());
                // Existence check: SQL template 134 must return at least one row. An absent
                // result, no tables or an empty first table adds message 252.
                oPreData = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 134, oSqlParamValues));
                if (oPreData == null || oPreData.Tables.Count == 0 || oPreData.Tables[0].Rows.Count == 0)
                {
                    bValidationFlag = false;

                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 252), "", -1, -1, "", 1);
                }

                oPostData = new DataSet();
                oSqlParamValues = new List<string>();
                oSqlParamValues.Add(oBlockMasters.BLOCK_ID.ToString());
                // Dependency check: SQL template 135 must return no rows. Any row adds message
                // 376. For example, a block that is missing and also matched here reports both 252
                // and 376.
                oPostData = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 135, oSqlParamValues));
                if (oPostData != null && oPostData.Tables.Count > 0 && oPostData.Tables[0].Rows.Count > 0)
                {
                    bValidationFlag = false;

                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 376), "", -1, -1, "", 1);
                }

                // The flag is cleared only by the three accumulating checks above. The
                // early-return checks never reach this point.
                if (bValidationFlag == true)
                {
                    oReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception oException)
            {
                // An exception from any query or check leaves the result Failed and records the
                // exception text.
                oMessageParams = new List<string>();
                oMessageParams.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, oMessageParams), "", -1, -1, "", 1);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Check_OUT);
                oDiag = null;
                oDBManager = null;
                oTools = null;
                oMessageParams = null;
                oSqlParamValues = null;
                oValidationMessageList = null;
                oData = null;
                oTools = null;
            }

            return oReturnCode;
        }

        /// <summary>
        /// filterCriteria only helps pass the empty-request gate and is never used in the queries.
        /// The response is the new empty object on rejection, the GetData result otherwise, and may
        /// be null when GetData returns null.
        /// </summary>
        public Wrench_DataContract.Utilities.DataResponse GetBlockMasterDetails(Wrench_DataContract.Utilities.DataRequest oDataRequest)
        {
            // Variable control
            CDiagnostics oDiag = new CDiagnostics(ref moBaton); // E
            CDBManager oDBManager = new CDBManager(ref moBaton); // E
            CSecurity oSecurity = new CSecurity(ref moBaton); // E
            CUtility oUtility = new CUtility(ref moBaton); // E
            Wrench_DataContract.Utilities.DataResponse oDataResponse = new Wrench_DataContract.Utilities.DataResponse(); // E
            List<string> oMessageParams = null; // E
            List<string> oSqlParamValues = null; // E
            List<int> oParams = null; // E
            Dictionary<string, string> oSQLs = null; // E
            int nLoadOption = -1; // N
            string sLoginUserName = string.Empty; // N
            string sNullThresholdValue = string.Empty; // N

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Check_IN);

                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                //Validate request
                if ((oDataRequest.objectProperties == null || oDataRequest.objectProperties.Count == 0)
                    && (oDataRequest.filterCriteria == null || oDataRequest.filterCriteria.Count == 0)
                    )
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2), "", -1, -1, "", 1); //Invalid data received...
                    return oDataResponse;
                }

                //Extract request properties
                if (oDataRequest.objectProperties != null && oDataRequest.objectProperties.Count > 0)
                {
                    for (int nCount = 0; nCount < oDataRequest.objectProperties.Count; nCount++)
                    {
                        string sProperty = string.Empty;
                        sProperty = Convert.ToString(oDataRequest.objectProperties[nCount].PROPERTY);
                        if (sProperty == "BLOCK_ID")
                        {
                            // A long, or a non-empty string, is kept only when every
                            // comma-separated piece parses as a long after trimming. For example,
                            // "3, 7,12" is stored exactly as given, spaces included, while "3,x"
                            // is dropped and the id list stays empty.
                            if ((oDataRequest.objectProperties[nCount].PROPERTY_VALUE is long || oDataRequest.objectProperties[nCount].PROPERTY_VALUE is string)
                                && Convert.ToString(oDataRequest.objectProperties[nCount].PROPERTY_VALUE).Length > 0)
                            {
                                string sValue = Convert.ToString(oDataRequest.objectProperties[nCount].PROPERTY_VALUE);
                                if (sValue.Split(',').All(sId => { long nId; return long.TryParse(sId.Trim(), out nId); }))
                                {
                                    sNullThresholdValue = sValue;
                                }
                            }
                            else if (((dynamic)oDataRequest.objectProperties[nCount].PROPERTY_VALUE).ToObject<List<long>>() is List<long>)
                            {
                                oParams = ((dynamic)oDataRequest.objectProperties[nCount].PROPERTY_VALUE).ToObject<List<int>>();
                                if (oParams != null && oParams.Count > 0)
                                {
                                    // Joins the ids without spaces, so [4, 9] becomes "4,9".
                                    sNullThresholdValue = String.Join(",", oParams.ToArray());
                                }
                            }
                        }

                        // Convert.ToInt32 throws on non-numeric text, which the outer catch
                        // handles. A later BlockProperty entry overwrites an earlier one.
                        if (sProperty == "BlockProperty" && Convert.ToString(oDataRequest.objectProperties[nCount].PROPERTY_VALUE).Length > 0)
                        {
                            nLoadOption = Convert.ToInt32(oDataRequest.objectProperties[nCount].PROPERTY_VALUE);
                        }
                    }
                }

                //Fetch data
                oSQLs = new Dictionary<string, string>();

                oSqlParamValues = new List<string>();
                // The joined id list is the single parameter for templates 169 and 170. It stays
                // empty when no valid BLOCK_ID was supplied.
                oSqlParamValues.Add(sNullThresholdValue);

                // A load option of -1 (no BlockProperty given) adds all three queries, and 0, 1 or
                // 2 add one each. Any other value adds none, so GetData receives an empty
                // dictionary. The dictionary keys name the result sets in the response.
                if (nLoadOption == -1 || nLoadOption == 0)
                {
                    oSQLs.Add("BlockMaster", CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 169, oSqlParamValues));
                }

                if (nLoadOption == -1 || nLoadOption == 1)
                {
                    // Template 168 takes no parameters, so DateFormats does not depend on the
                    // requested ids.
                    oSQLs.Add("DateFormats", CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 168));
                }

                if (nLoadOption == -1 || nLoadOption == 2)
                {
                    oSQLs.Add("Usage", CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 170, oSqlParamValues));
                }

                // All selected queries go to the database in one call, replacing the empty
                // response created earlier.
                oDataResponse = oDBManager.GetData(oSQLs);

                if (oDataResponse == null)
                {
                    // A null result adds message 416 and returns null, leaving ProcessStatus
                    // unchanged.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 416), "", -1, -1, "", 1); //No data found
                    return oDataResponse;
                }

                // ProcessStatus is set to 1 only when GetData returned a response.
                moBaton.Messages.ProcessStatus = 1; // Success
            }
            catch (Exception oException)
            {
                oMessageParams = new List<string>();
                oMessageParams.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, oMessageParams), "", -1, -1, "", 1); //Exception message
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Check_OUT);
                oDiag = null;
                oDBManager = null;
                oSqlParamValues = null;
                oMessageParams = null;
            }

            return oDataResponse;
        }

        /// <summary>
        /// Builds the response from template 166 alone, with the same null handling and success
        /// status as GetBlockMasterDetails.
        /// </summary>
        public Wrench_DataContract.Utilities.DataResponse GetBlockMasterList(Wrench_DataContract.Utilities.DataRequest DataRequest)
        {
            //Variable control
            CDiagnostics oDiag = new CDiagnostics(ref moBaton); //E
            CDBManager oDBManager = new CDBManager(ref moBaton); //E
            CSecurity oSecurity = new CSecurity(ref moBaton); //E
            CUtility oUtility = new CUtility(ref moBaton); //E
            Wrench_DataContract.Utilities.DataResponse oDataResponse = new Wrench_DataContract.Utilities.DataResponse(); //E
            List<string> oMessageParams = null; //E
            List<string> oSqlParamValues = null; //E
            Dictionary<string, string> oSQLs = null; //E
            string sLoginUserName = string.Empty; //N

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Check_IN);

                oDBManager = new CDBManager(ref moBaton);

                //Fetch data
                oSQLs = new Dictionary<string, string>();

                oSqlParamValues = new List<string>();
                // The template's two parameters are the operator ">" and the value "-1", in that
                // order.
                oSqlParamValues.Add(">");
                oSqlParamValues.Add("-1");

                oSQLs.Add("BlockMaster", CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 166, oSqlParamValues));
                oDataResponse = oDBManager.GetData(oSQLs);
                // As in GetBlockMasterDetails, a null GetData result adds message 416 and returns
                // null.
                if (oDataResponse == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 416), "", -1, -1, "", 1); //No data found
                    return oDataResponse;
                }
                moBaton.Messages.ProcessStatus = 1; //Success
            }
            catch (Exception oException)
            {
                oMessageParams = new List<string>();
                oMessageParams.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, oMessageParams), "", -1, -1, "", 1); //Exception message
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Check_OUT);
                oDiag = null;
                oDBManager = null;
                oSqlParamValues = null;
                oMessageParams = null;
            }
            return oDataResponse;
        }
    }
}
