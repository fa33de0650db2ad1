/*
 * Two CMaster operations that share the moBaton state for messages, diagnostics and the login
 * name. GetTimeSheetApproverUserList checks view access, reads an optional approver id and filter
 * from the request, fills positional parameters for stored SQL template 162 and returns the rows
 * from CDBManager.GetData. CreateCustomCharMaster validates a CustomCharMaster, takes the next
 * characteristic id, builds named insert parameters in a DataSet, runs the insert and logs it.
 * Both write diagnostics start and end around their work and turn exceptions into baton messages
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.Master;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;
using System.Data;

namespace PelvaNix
{
    public partial class CMaster
    {
        #region CommonMasters
        /// <summary>
        /// This method gets the timesheet aprroved user list
        /// </summary>
        /// <param name="oDataRequest">DataRequest</param>
        /// <returns></returns>
        public DataResponse GetTimeSheetApproverUserList(DataRequest oDataRequest)
        {
            //Get Data and Return
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            DataResponse oDataResponse = new DataResponse();
            List<string> olstParams = null;
            List<string> olstInput = null;
            Dictionary<string, string> odctSQL = null;
            int iPROJECT_USER_ROLE_ID = -1;
            string sFilterCondition = string.Empty;
            try
            {
                //Write Diagnosis start
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                //Open Database Connection
                oDBManager = new CDBManager(ref moBaton);
                //Check Security
                CSecurity oCSecurity = new CSecurity(ref moBaton);
                // If access is anything but Allow, an empty DataResponse is returned and no
                // message is added here. ProcessStatus is not set to 1 in that case.
                if (oCSecurity.CheckSecurity(CEnumerator.Objects.Masters, 70, CEnumerator.Masters.Security.View_Access, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allow)
                    { return oDataResponse; }

                //Get data from input
                if (oDataRequest.objectProperties == null || oDataRequest.objectProperties.Count == 0)
                {
                    // The request is rejected only when both objectProperties and filterCriteria
                    // are missing or empty. Either one alone is enough to continue.
                    if (oDataRequest.filterCriteria == null || oDataRequest.filterCriteria.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters,2,null,1));
                        return oDataResponse;
                    }
                }

                // Only the first property is read, and it counts only when it is named
                // APPROVER_USER_ID and has a non-empty value. A non-numeric value makes
                // Convert.ToInt32 throw, and the catch block reports that as message 1.
                if ((oDataRequest.objectProperties != null && oDataRequest.objectProperties.Count > 0))
                {
                    //Project RoleID
                    if (Convert.ToString(oDataRequest.objectProperties[0].PROPERTY) == "APPROVER_USER_ID" && Convert.ToString(oDataRequest.objectProperties[0].PROPERTY_VALUE).Length > 0)
                    { iPROJECT_USER_ROLE_ID = Convert.ToInt32(oDataRequest.objectProperties[0].PROPERTY_VALUE); }
                }
                //Filter
                oUtility = new CUtility(ref moBaton);
                // The filter text is wrapped in a leading AND and parentheses so it joins onto the
                // query's other conditions as one group. For example, "A = 1 OR B = 2" becomes "
                // AND ( A = 1 OR B = 2 )".
                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    sFilterCondition = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);
                    if (sFilterCondition.Length > 0)
                    {   //Add paranthesis
                        sFilterCondition = " AND " + "( " + sFilterCondition + " )";
                    }
                }

                //Get SQL
                odctSQL = new Dictionary<string, string>();
                // Template 162 takes its parameters by position: comparison operator, id value,
                // then filter text. With approver id 15 and no filter the list is "=", "15", "".
                // Without an id it is ">", "0", which matches every positive id.
                olstParams = new List<string>();

                //Project
                if (iPROJECT_USER_ROLE_ID > 0)
                {
                    olstParams.Add("=");
                    olstParams.Add(iPROJECT_USER_ROLE_ID.ToString());
                }
                else
                {
                    olstParams.Add(">");
                    olstParams.Add("0");
                }


                // The third slot is always added, even when it is empty, so the template always
                // receives three parameters.
                if (sFilterCondition.Length > 0)
                { olstParams.Add(sFilterCondition); }
                else
                { olstParams.Add(string.Empty); }
                odctSQL.Add("TimeSheetApproversUserList", CSQLManager.GetSQL(CEnumerator.Modules.Masters, 162, olstParams));

                //Get Data
                oDataResponse = oDBManager.GetData(odctSQL);

                //Finish
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception Ex)
            {
                // The exception text becomes the argument of message 1. The method then returns
                // whatever oDataResponse held when the failure happened.
                olstInput = new List<string>();
                olstInput.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, 1, olstInput, 1));
            }
            finally
            {
                //Write Diagnosis end
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDBManager = null;
                olstParams = null;
                olstInput = null;
                oUtility = null;
            }

            // ProcessStatus is set to 1 only when GetData returns without throwing.
            return oDataResponse; //LAST STATEMENT
        }      
        #endregion

        #region CustomCharMastersMethods
        //This method will Add new Custom ChararteristicsMaster
        public CEnumerator.ReturnCode CreateCustomCharMaster(CustomCharMaster oCustomCharMaster)
        {
            //Get Data and Return
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // rc stays ERR_GENERIC on every early exit. Only the return code of ExecuteSQL can
            // change it.
            CEnumerator.ReturnCode rc = CEnumerator.ReturnCode.ERR_GENERIC;
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CTools oCTools = new CTools(ref moBaton);
            DataSet oDataSet = null;
            List<string> olstParams = null;
            List<string> olstSQL = null;
            int iCHAR_ID = -1;
            string sNewChar = string.Empty;
            string sDataType = string.Empty;
            try
            {
                //Write Diagnosis start
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                //Check object
                if (oCustomCharMaster == null)
                {
                    // A null input adds message 2 and returns at once. The finally block still
                    // writes the diagnostics end entry.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, 2, null, 1));
                    return rc;
                }
                //Validate
               else if (ValidateCreateCustomCharMaster(oCustomCharMaster) == CEnumerator.ReturnCode.ERR_GENERIC)
                { return rc; }
                //Get Next CharID
                iCHAR_ID = GetNextId(CEnumerator.Masters.Identifiers.CustomChar, 1);
                // The new column name is built from the id taken from GetNextId after validation
                // passes. An id of 42 gives "CHAR_42". Validation stops creation only when it
                // returns ERR_GENERIC.
                sNewChar = "CHAR_" + Convert.ToString(iCHAR_ID);
                // sDataType is used only in the log text below and is not part of the insert. A
                // CHAR_TYPE of 1 always describes the column as NVARCHAR(1024), whatever DATA_TYPE
                // holds.
                if (oCustomCharMaster.CHAR_TYPE == 1)
                { sDataType = "NVARCHAR(1024)"; }
                else
                {
                    // A null DATA_TYPE makes .Value throw, and the catch block reports it. Values
                    // outside 0 to 3 leave sDataType empty.
                    switch (oCustomCharMaster.DATA_TYPE.Value)
                    {
                        case 0: // integers
                            sDataType = "INT";
                            break;

                        case 1: // String
                            sDataType = "NVARCHAR(" + oCustomCharMaster.FIELD_SIZE + ")";
                            break;

                        case 2: // decimal
                            // With FIELD_SIZE 10 and DECIMAL_SIZE 2 the text is "DECIMAL(10,2)". A
                            // null DECIMAL_SIZE yields "DECIMAL(10,)".
                            sDataType = "DECIMAL(" + oCustomCharMaster.FIELD_SIZE + "," + oCustomCharMaster.DECIMAL_SIZE + ")";
                            break;
                        case 3: // DATETIME
                            sDataType = "DATETIME";
                            break;

                    }
                }

                //Add
                oDataSet = new DataSet();
                // Each MakeParm call adds one named column value to oDataSet for the insert
                // statement. The data type chosen there decides whether the value is treated as a
                // number or as text.
                CSQLManager.MakeParm(ref oDataSet, "CHAR_ID", CEnumerator.DBManager.DataTypes.NumberData, Convert.ToString(iCHAR_ID), CEnumerator.DBManager.DBOperators.SQLInsert);
                CSQLManager.MakeParm(ref oDataSet, "CHAR_NAME", CEnumerator.DBManager.DataTypes.CharacterData, Convert.ToString(oCustomCharMaster.CHAR_NAME), CEnumerator.DBManager.DBOperators.SQLInsert);
                CSQLManager.MakeParm(ref oDataSet, "FIELD_NAME", CEnumerator.DBManager.DataTypes.CharacterData, sNewChar, CEnumerator.DBManager.DBOperators.SQLInsert);
                CSQLManager.MakeParm(ref oDataSet, "DATA_TYPE", CEnumerator.DBManager.DataTypes.NumberData, Convert.ToString(oCustomCharMaster.DATA_TYPE), CEnumerator.DBManager.DBOperators.SQLInsert);
                CSQLManager.MakeParm(ref oDataSet, "FIELD_SIZE", CEnumerator.DBManager.DataTypes.NumberData, Convert.ToString(oCustomCharMaster.FIELD_SIZE), CEnumerator.DBManager.DBOperators.SQLInsert);
                // A null DECIMAL_SIZE or IS_MANDATORY is stored as 0. In contrast, DEFAULT_VALUE
                // and QUERY are left out of the insert entirely when null, and QUERY is also left
                // out when empty.
                if (oCustomCharMaster.DECIMAL_SIZE != null)
                { CSQLManager.MakeParm(ref oDataSet, "DECIMAL_SIZE", CEnumerator.DBManager.DataTypes.NumberData, Convert.ToString(oCustomCharMaster.DECIMAL_SIZE), CEnumerator.DBManager.DBOperators.SQLInsert); }
                else
                { CSQLManager.MakeParm(ref oDataSet, "DECIMAL_SIZE", CEnumerator.DBManager.DataTypes.NumberData, Convert.ToString((0)), CEnumerator.DBManager.DBOperators.SQLInsert); };
                if (oCustomCharMaster.IS_MANDATORY != null)
                { CSQLManager.MakeParm(ref oDataSet, "IS_MANDATORY", CEnumerator.DBManager.DataTypes.NumberData, Convert.ToString(oCustomCharMaster.IS_MANDATORY), CEnumerator.DBManager.DBOperators.SQLInsert); }
                else
                { CSQLManager.MakeParm(ref oDataSet, "IS_MANDATORY", CEnumerator.DBManager.DataTypes.NumberData, Convert.ToString(0), CEnumerator.DBManager.DBOperators.SQLInsert); };
                // The characteristic type is stored in the LOV_TYPE column.
                CSQLManager.MakeParm(ref oDataSet, "LOV_TYPE", CEnumerator.DBManager.DataTypes.NumberData, Convert.ToString(oCustomCharMaster.CHAR_TYPE), CEnumerator.DBManager.DBOperators.SQLInsert);
                if (oCustomCharMaster.DEFAULT_VALUE != null)
                { CSQLManager.MakeParm(ref oDataSet, "DEFAULT_VALUE", CEnumerator.DBManager.DataTypes.CharacterData, Convert.ToString(oCustomCharMaster.DEFAULT_VALUE), CEnumerator.DBManager.DBOperators.SQLInsert); }
                // TABLE_ID is always inserted as 1.
                CSQLManager.MakeParm(ref oDataSet, "TABLE_ID", CEnumerator.DBManager.DataTypes.NumberData, "1", CEnumerator.DBManager.DBOperators.SQLInsert);
                if (oCustomCharMaster.QUERY != null && (oCustomCharMaster.QUERY).Length > 0)
                { CSQLManager.MakeParm(ref oDataSet, "QUERY", CEnumerator.DBManager.DataTypes.CharacterData, Convert.ToString(oCustomCharMaster.QUERY), CEnumerator.DBManager.DBOperators.SQLInsert); }
               
                olstSQL = new List<string>();

                // The list always holds this single insert, so ExecuteSQL always runs once.
                olstSQL.Add(CSQLManager.GetSQL("CUSTOM_CHAR_MSTR", oDataSet));
                if (olstSQL.Count > 0)
                {
                    rc = oDBManager.ExecuteSQL(olstSQL);
                }

                // On success the new id is written back into the caller's object, and the creation
                // is logged under operation 30 with the descriptive data type.
                if (rc == CEnumerator.ReturnCode.SUCCESSFUL)
                {
                    oCustomCharMaster.CHAR_ID = iCHAR_ID;
                    LogOperation(CEnumerator.Masters.Operations.Add, 30, iCHAR_ID, "Characteristics " +
                      oCustomCharMaster.CHAR_NAME + " with Data Type:" + sDataType + " has been created");
                    rc = CEnumerator.ReturnCode.SUCCESSFUL;
                }
            }
            catch (Exception Ex)
            {
                // An exception raised by LogOperation after a successful insert still adds message
                // 1, but rc remains SUCCESSFUL.
                olstParams = new List<string>();
                olstParams.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, 1, olstParams, 1));
            }
            finally
            {
                //Write Diagnosis end
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDBManager = null;
                oDataSet = null;
                olstParams = null;
                olstSQL = null;
            }

            // The caller receives SUCCESSFUL only when ExecuteSQL returned it. Any other code
            // means no id was written back.
            return rc;
        }
        #endregion //CustomCharMastersMethods
    }
}
