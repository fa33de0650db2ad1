/*
 * Validates whether a custom characteristic class may be removed, and fetches one or all custom
 * characteristic classes for a caller. Both methods use the same sequence: start diagnostics,
 * check the login's security permission, query through the database manager, and record any
 * problems as messages on the shared baton. They log the diagnostic exit in their finally blocks.
 * The validation returns only a Success or Failure code and leaves the reasons in
 * moBaton.Messages. The fetch returns the query result as a DataResponse.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_FileManager;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_Radar;
using PelvaNix;
using Wrench_DataContract.Master;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CMaster
    {
        /// <summary>
        /// Returns Failure unless every check passes. A null object or a CLASS_ID of zero or less
        /// stops at the first failure. A missing class and existing dependent rows are checked
        /// together, so both messages can be reported in one call.
        /// </summary>
        private ReturnCode ValidateRemoveCustomCharClassMaster(CustomCharClassMaster oCustomCharClassMaster)
        {

            ReturnCode nRet = ReturnCode.Failure;
            CDiagnostics oDiagnos = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);

            DataSet odsResults = new DataSet();
            DataSet odsCustomClassChar = new DataSet();
            DataSet ods = new DataSet();

            List<string> oParams = null;
            List<string> oOutputString = null;

            List<CMessage> oMessages = new List<CMessage>();

            bool bFlag = true;
            string outputCustomData = string.Empty;

            try
            {
                oDiagnos.WrenchDiagnosis();

                // Messages collected by the input check are copied to the baton only when the list
                // is non-empty. The method still returns Failure either way.
                if (!oTools.ValidateInputData(oCustomCharClassMaster, ref oMessages))
                {
                    if (oMessages != null && oMessages.Count > 0)
                    {
                        moBaton.Messages.AddRange(oMessages);
                    }

                    return nRet;
                }

                CSecurity oSecurities = new CSecurity(ref moBaton);

                // Removal requires the AllowDelete permission on the CustomCharacteristics master
                // module for the current login. Any answer other than Yes returns Failure without
                // adding a message here.
                if (oSecurities.CheckSecurity(Objects.Master, Convert.ToInt32(Wrench_Shared.CEnumerator.Masters.Modules.CustomCharacteristics), Wrench_Shared.CEnumerator.Masters.Security.AllowDelete, moBaton.msLoginName) != SecurityAccess.Yes)
                {
                    return nRet;
                }


                if (oCustomCharClassMaster == null)
                {
                    bFlag = false;

                    moBaton.Messages.Add(CMsgManager.GetMessage((Modules)CustomCharacteristics.CustomCharacteristicClass, (int)CustomCharacteristicClass.ROW_REQUIRED), "", -1, -1, "", 1);
                    return nRet;
                }

                // CLASS_ID is nullable. Both null and non-positive values get the same
                // ROW_REQUIRED message as a null row.
                if (oCustomCharClassMaster.CLASS_ID == null || oCustomCharClassMaster.CLASS_ID <= 0)
                {
                    bFlag = false;

                    moBaton.Messages.Add(CMsgManager.GetMessage((Modules)CustomCharacteristics.CustomCharacteristicClass, (int)CustomCharacteristicClass.ROW_REQUIRED), "", -1, -1, "", 1);
                    return nRet;
                }

                odsCustomClassChar = new DataSet();
                oParams = new List<string>() { oCustomCharClassMaster.CLASS_ID.ToString() };

                odsCustomClassChar = oDBManager.GetData(CSQLManager.GetSQL(Modules.CustomCharacteristics, (int)CustomCharacteristics.CUSTOMCHARACTCLASST_GET, oParams), false);
                // A missing class clears the flag but does not return. Execution continues so the
                // dependent-row check below still runs.
                if (odsCustomClassChar == null || odsCustomClassChar.Tables.Count == 0 || odsCustomClassChar.Tables[0].Rows.Count == 0)
                {
                    bFlag = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage((Modules)CustomCharacteristics.CustomCharacteristicClass, (int)CustomCharacteristicClass.CUSTOM_CHARACTERISTIC_CLASS_NOT_FOUND), "", -1, -1, "", 1);   // "Custom Characteristics Class Not Found": 239
                }

                ods = new DataSet();
                // Builds a parameter set of the form CLASS_ID = value, which the row count uses to
                // filter the child table.
                CSQLManager.MakeParm(ref ods, "CLASS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oCustomCharClassMaster.CLASS_ID.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);

                // Any row in CUSTOM_CLASS_CHAR_MSTR that still references this CLASS_ID blocks
                // removal.
                if (oDBManager.GetRowCount("CUSTOM_CLASS_CHAR_MSTR", "CLASS_ID", ods) > 0)
                {
                    bFlag = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage((Modules)CustomCharacteristics.CustomCharacteristicClass, (int)CustomCharacteristicClass.CUSTOM_CHARACT_CLASS_CHILD_EXISTS), "", -1, -1, "", 1);  //"Cannot remove custom Characteristics Class. Other rows depend on this row": 371
                }

                // bFlag stays true only if neither the not-found check nor the child-row check
                // cleared it.
                if (bFlag)
                {
                    nRet = ReturnCode.Success;
                }
            }
            catch (Exception Ex)
            {
                // An exception leaves nRet at Failure and records the exception text under the
                // module's general message.
                oOutputString = new List<string>() { Ex.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage((Modules)CustomCharacteristics.CustomCharacteristicClass, (int)CustomCharacteristicClass.MODULE_NAME, oOutputString, 1), "", -1, -1, "", 1);
            }
            finally
            {
                oDiagnos.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDBManager = null;
                oDiagnos = null;
                oTools = null;
                oOutputString = null;
                odsResults = null;
                ods = null;
                odsCustomClassChar = null;
            }

            return nRet;
        }

        #region Custom Characteristics 
        /// <summary>
        /// Returns one class when the request names a positive CLASS_ID, and otherwise returns
        /// every class. A failed security check returns a fresh, empty DataResponse with no message
        /// added.
        /// </summary>
        public DataResponse GetCustomCharClassList(DataRequest oDataRequest)
        {

            CDiagnostics oDiagnos = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);

            DataResponse oDataResponse = new DataResponse();
            List<string> oParams = null;
            List<string> oOutputString = null;
            Dictionary<string, string> oSqlFetchgetCharClassList = null;
            int nFetchClassID = -1;

            try
            {
                oDiagnos.WrenchDiagnosis();
                oDBManager = new CDBManager(ref moBaton);

                CSecurity oSecurityCheck = new CSecurity(ref moBaton);
                if (oSecurityCheck.CheckSecurity(Objects.Master, (int)Wrench_Shared.CEnumerator.Masters.Modules.CustomCharacteristics, Wrench_Shared.CEnumerator.Masters.Security.AllowView, moBaton.msLoginName, false) != SecurityAccess.Yes)
                {
                    return oDataResponse;
                }

                // Only the first object property is examined, and only when its name is exactly
                // CLASS_ID and its value is non-empty. A non-numeric value makes Convert.ToInt32
                // throw, which the catch block turns into a message.
                if (oDataRequest.objectProperties != null && oDataRequest.objectProperties.Count > 0)
                {
                    string outputMessage = string.Empty;

                    if (Convert.ToString(oDataRequest.objectProperties[0].PROPERTY) == "CLASS_ID" && Convert.ToString(oDataRequest.objectProperties[0].PROPERTY_VALUE).Length > 0)
                    {
                        nFetchClassID = Convert.ToInt32(oDataRequest.objectProperties[0].PROPERTY_VALUE);
                    }
                }

                oSqlFetchgetCharClassList = new Dictionary<string, string>();
                // The comparison operator and the id are passed as two SQL parameters. For
                // example, CLASS_ID "5" gives "=" and "5", selecting that class. With no usable
                // property the id stays -1, giving ">" and "-1", which selects every class. A
                // value of "0" gives ">" and "0".
                oParams = new List<string>() { ((nFetchClassID > 0) ? "=" : ">"), nFetchClassID.ToString() };
                // The query result is keyed as CharacteristicsClass in the response.
                oSqlFetchgetCharClassList.Add("CharacteristicsClass", CSQLManager.GetSQL(Modules.CustomCharacteristics, (int)CustomCharacteristics.CUSTOMCHARACTCLASST_GET, oParams));
                oDataResponse = oDBManager.GetData(oSqlFetchgetCharClassList, false);

                // Only a null response is treated as not found. A non-null response with no rows
                // still reaches the success status below.
                if (oDataResponse == null)
                {

                    moBaton.Messages.Add(CMsgManager.GetMessage((Modules)CustomCharacteristics.CustomCharacteristicClass, (int)CustomCharacteristicClass.CUSTOM_CHARACTERISTIC_CLASS_NOT_FOUND), "", -1, -1, "", 1);
                    return oDataResponse;
                }

                // ProcessStatus 1 marks the call as processed. It is not set on the security,
                // not-found or exception paths.
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception Ex)
            {
                oOutputString = new List<string>() { Ex.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage((Modules)CustomCharacteristics.CustomCharacteristicClass, (int)CustomCharacteristicClass.MODULE_NAME, oOutputString, 1), "", -1, -1, "", 1);
            }
            finally
            {
                oDiagnos.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnos = null;
                oDBManager = null;
                oParams = null;
                oOutputString = null;
                oSqlFetchgetCharClassList = null;
            }

            return oDataResponse;
        }

        #endregion
    }
}
