/*
 * Holds the type master operations of CMaster: checking whether a type can be removed, listing
 * types and reading the details of one type. ValidateRemoveTypeMaster runs its checks in sequence:
 * input, delete permission, existence, then use in the configuration master. It returns a return
 * code and leaves the reasons in moBaton.Messages. GetTypeMasterList and GetTypeMasterDetails turn
 * a DataRequest into named SQL statements from CSQLManager and run them in one CDBManager.GetData
 * call. All three methods report exceptions as a Master message rather than rethrowing, and
 * bracket their work with Begin and End diagnosis triggers on the shared moBaton.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using Wrench_DataContract.Master;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{

    public partial class CMaster
    {

        /// <summary>
        /// Decides whether the type in oTypeMasters may be removed. Some failures return at once
        /// (bad input, no permission, missing header). Others only clear isValid and let the later
        /// database checks still run, so several messages can pile up in moBaton.Messages for one
        /// call.
        /// </summary>
        private CEnumerator.ReturnCode ValidateRemoveTypeMaster(TypeMasters oTypeMasters)
        {
            // Starts as Failed, and only the final isValid test can change it to Success, so every
            // early return and the catch path report Failed.
            CEnumerator.ReturnCode oResult = CEnumerator.ReturnCode.Failed;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);
            DataSet odsValidate = new DataSet();
            DataSet odsType = new DataSet();
            DataSet odsConfig = new DataSet();
            DataSet odsTask = new DataSet();
            DataSet odsWorkFlow = new DataSet();
            List<string> parameters = null;
            List<string> Params = null;
            List<CMessage> oMessages = new List<CMessage>();
            bool isValid = true;
            string category = string.Empty;
            string typecode = string.Empty;
            int typeid = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);

                //Validate input data
                if (!oTools.ValidateInputData<TypeMasters>(oTypeMasters, ref oMessages))
                {
                    // Messages from ValidateInputData are copied into moBaton only when it
                    // produced some; the method still returns Failed either way.
                    if (oMessages != null && oMessages.Count > 0)
                    {
                        moBaton.Messages.AddRange(oMessages);
                    }
                    return oResult;
                }

                //Check permission
                CSecurity oUtility = new CSecurity(ref moBaton);
                // Removal needs Others_Delete on the Other type master object for the logged-in
                // user; any answer other than Allowed returns Failed without adding a message
                // here.
                if (oUtility.CheckSecurity<CEnumerator.Masters.Security>(CEnumerator.Objects.TypeMaster, (int)CEnumerator.TypeMaster.Other, CEnumerator.Masters.Security.Others_Delete, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allowed)
                {                    
                    return oResult;
                }

                // A missing container or header cannot be checked further, so this case returns
                // instead of only flagging isValid.
                if (oTypeMasters == null || oTypeMasters.TypeMasterHeader == null)
                {
                    isValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 2));
                    //ERROR MESSAGE IN CASE OF VALIDATION FAILED.
                    return oResult;
                }

                // A null or negative TYPE_ID flags the request invalid, but execution continues
                // and the lookups below still run with that id as text (empty for null).
                if (oTypeMasters.TypeMasterHeader.TYPE_ID == null || oTypeMasters.TypeMasterHeader.TYPE_ID < 0)
                {
                    isValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 2));
                    //ERROR MESSAGE IN CASE OF VALIDATION FAILED.
                }

                //check dependency on Type Code master
                odsValidate = new DataSet();
                parameters = new List<string>();
                parameters.Add(oTypeMasters.TypeMasterHeader.TYPE_ID.ToString());
                // Looks up the type by its id; no rows means the type does not exist, which makes
                // the removal invalid.
                odsValidate = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Master, (int)CEnumerator.TypeMaster.GetTypeCategory, parameters));
                if (odsValidate == null || odsValidate.Tables.Count == 0 || odsValidate.Tables[0].Rows.Count == 0)
                {
                    isValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, (int)CEnumerator.TypeMaster.ErrorInValidateType, null));
                    //ERROR MESSAGE IN CASE OF VALIDATION FAILED.
                }
                else
                {
                    // The first row supplies the CATEGORY value parsed into typeid and the
                    // TYPE_CODE used by the next query; when the lookup found nothing, typecode
                    // stays empty.
                    int.TryParse(odsValidate.Tables[0].Rows[0]["CATEGORY"].ToString(), out typeid);
                    typecode = odsValidate.Tables[0].Rows[0]["TYPE_CODE"].ToString();
                }
                Params = new List<string>();
                Params.Add(typecode);
                // Checks by type code whether the configuration master still refers to this type;
                // any returned row blocks removal with a message asking for that reference to be
                // removed first.
                odsValidate = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Master, (int)CEnumerator.TypeMaster.ValidateTypeInConfigurationMaster, Params));
                if (odsValidate != null && odsValidate.Tables.Count > 0 && odsValidate.Tables[0].Rows.Count > 0)
                {
                    isValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, (int)CEnumerator.TypeMaster.ErrorInValidateTypeInConfigurationMaster, null));
                    //ERROR MESSAGE;FOR REMOVE THIS TYPE FROM CONFIGURATION MASTER
                }
                // Success only when no check above cleared isValid, for example an existing type
                // whose code has no configuration master rows.
                if (isValid)
                {
                    oResult = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // An exception leaves oResult as Failed and reports the exception text as Master
                // message 1.
                parameters = new List<string>();
                parameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 1, parameters));
            }
            finally
            {
                // The End trigger pairs with the Begin trigger at entry and runs on every exit
                // path, early returns included.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDBManager = null;
                oTools = null;
                parameters = null;
                Params = null;
                oMessages = null;
                odsValidate = null;
            }
            return oResult;

        }

        /// <summary>
        /// Returns the type master rows as one result set keyed TYPE_MASTER_LIST, always ordered by
        /// TYPE_ID. Optional filter criteria become a WHERE clause and optional filterProperties
        /// narrow the returned columns.
        /// </summary>
        public DataResponse GetTypeMasterList(DataRequest oDataRequest)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            DataResponse oDataResponse = new DataResponse();
            List<string> parameters = null;
            List<string> Params = null;
            Dictionary<string, string> oSQLs = null;
            string sFilterEvent = string.Empty;
            string sFilterProperties = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);
                oDBManager = new CDBManager(ref moBaton);

                // A null request is thrown as a NucleusException so the catch turns it into a
                // Master message and an empty response is returned.
                if (oDataRequest == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 2));
                }
                if (oDataRequest.objectProperties != null && oDataRequest.objectProperties.Count > 0)
                {
                    for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
                    {
                        string strproprety = string.Empty;
                        strproprety = Convert.ToString(oDataRequest.objectProperties[i].PROPERTY);

                    }
                }
                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    CUtility oUtility = new CUtility(ref moBaton);
                    sFilterEvent = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);
                    if (sFilterEvent.Length > 0)
                    {
                        // The filter goes into the statement as its only parameter, wrapped as "
                        // WHERE ( ... )"; with no criteria an empty string is passed and all types
                        // are returned.
                        sFilterEvent = " WHERE " + "( " + sFilterEvent + " )";
                    }
                }
                if (oDataRequest.filterProperties != null && oDataRequest.filterProperties.Count > 0)
                {
                    // Column names are joined straight into SQL, so each non-null name may hold
                    // only letters, digits, '_' and '.'; for example "TYPE_CODE" passes while
                    // "TYPE_CODE DESC" fails on the space and raises an exception.
                    if (oDataRequest.filterProperties.Any(p => p != null && !p.All(c => char.IsLetterOrDigit(c) || c == '_' || c == '.')))
                    {
                        throw new ArgumentException("Invalid filter property name.");
                    }
                    sFilterProperties = string.Join(",", oDataRequest.filterProperties.ToArray());
                }

                oSQLs = new Dictionary<string, string>();
                parameters = new List<string>();
                parameters.Add(sFilterEvent);

                // With a column list the generated SQL is first narrowed by FilterFields and then
                // ordered; without one the full statement is only ordered by TYPE_ID.
                if (sFilterProperties.Length > 0)
                {
                    oSQLs.Add("TYPE_MASTER_LIST", CSQLManager.MakeOrder(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Master, (int)CEnumerator.TypeMaster.GetTypeMasterList, parameters), sFilterProperties), "TYPE_ID"));
                }
                else
                {
                    oSQLs.Add("TYPE_MASTER_LIST", CSQLManager.MakeOrder(CSQLManager.GetSQL(CEnumerator.Modules.Master, (int)CEnumerator.TypeMaster.GetTypeMasterList, parameters), "TYPE_ID"));
                }
                oDataResponse = new DataResponse();

                // The response from GetData replaces the one created above, so the caller receives
                // exactly the tables GetData returned.
                oDataResponse = oDBManager.GetData(oSQLs);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                parameters = new List<string>();
                parameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 1, parameters));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDBManager = null;
                parameters = null;
                Params = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Reads one type by TYPE_ID and returns two result sets from one GetData call: the type
        /// record (TYPE_MASTER) and its mail template details (TYPE_MAIL_TEMP_DTLS).
        /// </summary>
        public DataResponse GetTypeMasterDetails(DataRequest oDataRequest)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            DataResponse oDataResponse = new DataResponse();
            List<string> parameters = null;
            List<string> Params = null;
            Dictionary<string, string> oSQLs = null;
            long piType = -1;
            string sFilterTeam = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);
                oDBManager = new CDBManager(ref moBaton);

                if (oDataRequest == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 2));
                }
                if (oDataRequest.objectProperties != null && oDataRequest.objectProperties.Count > 0)
                {
                    for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
                    {
                        // TYPE_ID is taken only when its value is a long, so a value given as int
                        // or string is ignored and piType stays -1; if the property appears more
                        // than once, the last long wins.
                        if (oDataRequest.objectProperties[i].PROPERTY is string && oDataRequest.objectProperties[i].PROPERTY.ToUpper() == ("TYPE_ID") &&
                            oDataRequest.objectProperties[i].PROPERTY_VALUE is long)
                        {
                            piType = oDataRequest.objectProperties[i].PROPERTY_VALUE;
                        }
                    }
                }
                // Zero, a negative id or a missing id adds Master message 2 and returns the empty
                // response without querying.
                if (piType <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 2));
                    return oDataResponse;
                }
                oSQLs = new Dictionary<string, string>();
                parameters = new List<string>();
                parameters.Add(piType.ToString());
                // Both statements receive the same single parameter, the id as text, for example
                // "15" for TYPE_ID 15.
                oSQLs.Add("TYPE_MASTER", CSQLManager.GetSQL(CEnumerator.Modules.Master, (int)CEnumerator.TypeMaster.GetTypeMasterDetails, parameters));
                oSQLs.Add("TYPE_MAIL_TEMP_DTLS", CSQLManager.GetSQL(CEnumerator.Modules.Master, (int)CEnumerator.TypeMaster.GetTypeMaprDetails, parameters));
                oDataResponse = oDBManager.GetData(oSQLs);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                parameters = new List<string>();
                parameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 1, parameters));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDBManager = null;
                parameters = null;
                Params = null;
            }
            return oDataResponse;
        }
    }
}
