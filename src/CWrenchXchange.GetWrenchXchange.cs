/*
 * Loads the Azure storage settings used to send exchange documents, and reads exchange records
 * from the database. ReadAzureConnectionData reads SYSTEM_ID from SYS_CONFIG, builds a token from
 * it, and posts it to the web API. It then decrypts the two returned values into the caller's ref
 * arguments. GetWrenchXchange reads XCHANGE_ID and XCHANGE_PROPERTIES from the request, builds a
 * dictionary of named SQL statements, and runs them through CDBManager. Both methods share
 * moBaton, report errors as messages on it instead of throwing, and bracket their work with
 * diagnostic Begin/End calls.
 */
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Utilities;
using Wrench_Shared;


namespace PelvaNix
{
    public partial class CWrenchXchange
    {
        #region Attributes


        #endregion

        #region Public Methods

        /// <summary>
        /// The ref arguments are written only at the very end, so an early return or an exception
        /// leaves them holding whatever the caller passed in.
        /// </summary>
        public void ReadAzureConnectionData(ref string sConnectionString, ref string sFileShareName)
        {
            //get the configuration for Azure when sending xchange documents
            new CTools(ref moBaton);

            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            DataResponse oDataResponse = new DataResponse();
            CWebAPIManager oWebAPI = new CWebAPIManager(ref moBaton);
            DataRequest oDataRequest = new DataRequest();
            try
            {
                string sConnectionStringText;
                string sFileShareNameText;

                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);

                string sSYSTEM_ID = string.Empty;
                string sStorageAccount = string.Empty;
                string sStorageAccountKey = string.Empty;
                //begin the necessary Cryptography
                CDBManager oDBManager = new CDBManager(ref moBaton);
                CCryptography oCCryptography = new CCryptography(ref moBaton);

                // Without a SYSTEM_ID the method returns before any web call, and adds no message
                // of its own.
                if (oDBManager.GetFieldValue<string>("SYS_CONFIG", "SYSTEM_ID", ref sSYSTEM_ID) != CEnumerator.ReturnCode.Success)
                    return;

                // The token depends on the SYSTEM_ID, so the lookup above must come first.
                oDataRequest.Token = GenerateToken(sSYSTEM_ID, 2);

                oDataRequest.sortByProperties = new List<string> { };
                oDataResponse = oWebAPI.Post<DataRequest, DataResponse>("Enrollment/GetXchangeServerConfiguration", oDataRequest);
                // A null reply adds message 6 and returns, leaving both outputs untouched.
                if (oDataResponse == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_XCHANGE, 6));
                    return;
                }
                // If DataList is null, empty or lacks the key, both storage strings stay
                // string.Empty, and those empty strings are what get decrypted below.
                if (oDataResponse.DataList != null && oDataResponse.DataList.Count > 0)
                {
                    if (oDataResponse.DataList.ContainsKey("XchangeConfig"))
                    {
                        // Only row 0 is read: column 0 becomes the connection string and column 1
                        // the file share name.
                        List<List<BaseDataType>> oTableRows = oDataResponse.DataList["StorageAccount"];//We are interested only in the first row
                        sStorageAccount = oTableRows[0][0].Value;
                        sStorageAccountKey = oTableRows[0][1].Value;
                    }
                }
                sConnectionStringText = oCCryptography.DecryptString(sStorageAccount);
                sFileShareNameText = oCCryptography.DecryptString(sStorageAccountKey);
                
                // Both decryptions finish before either output is assigned, so a throw in the
                // second leaves both outputs unchanged.
                sConnectionString = sConnectionStringText;
                sFileShareName = sFileShareNameText;
            }

            catch (Exception error)
            {
                List<string> oError = new List<string>();
                oError.Add(error.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_XCHANGE, 1, oError));
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
            }
        }

        /// <summary>
        /// Returns Failure unless the query completes. On success it replaces
        /// dataResponse.DataList, so dataResponse must be non-null or the call ends as Failure
        /// through the catch.
        /// </summary>
        public CEnumerator.ReturnCode GetWrenchXchange(DataRequest dataRequest, ref DataResponse dataResponse)
        {
            CEnumerator.ReturnCode oGetWrenchXchange = CEnumerator.ReturnCode.Failure;
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            Dictionary<string, string> oAdditionalSQL;
            List<string> oError = null;
            List<string> oInputList = null;
            string sProperty = string.Empty;
            string sPropertyValue = string.Empty;
            // If no Int64 XCHANGE_ID is found, -1 is kept and the queries still run with "-1".
            Int64 iXchangeID = -1;
            List<int> oAdditionalTables = null;
            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);

                // A null request is thrown into the catch, so the caller gets Failure and a
                // message rather than an exception.
                if (dataRequest == null)
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_XCHANGE, 2));

                //Get the parameter values from the request
                oAdditionalTables = new List<int>();
                // Property names are matched without regard to case. A repeated XCHANGE_ID keeps
                // the last Int64 value, and repeated XCHANGE_PROPERTIES lists add up.
                for (int iIndex = 0; iIndex < dataRequest.objectProperties.Count; iIndex++)
                {
                    if (dataRequest.objectProperties[iIndex].PROPERTY is string && dataRequest.objectProperties[iIndex].PROPERTY.ToString().ToUpper().Equals("XCHANGE_ID"))
                    {
                        if(dataRequest.objectProperties[iIndex].PROPERTY_VALUE is Int64)
                             iXchangeID = (Int64)dataRequest.objectProperties[iIndex].PROPERTY_VALUE;

                    }
                    if (dataRequest.objectProperties[iIndex].PROPERTY is string && dataRequest.objectProperties[iIndex].PROPERTY.ToString().ToUpper().Equals("XCHANGE_PROPERTIES"))
                    {
                        if (dataRequest.objectProperties[iIndex].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                        {
                            oAdditionalTables.AddRange(dataRequest.objectProperties[iIndex].PROPERTY_VALUE.ToObject<List<int>>());
                        }
                    }


                }

                oAdditionalSQL = new Dictionary<string, string>();
                oInputList = new List<string>();
                // Both statements receive the same single input, e.g. XCHANGE_ID 42 becomes "42".
                oInputList.Add(iXchangeID.ToString());

                // Selector 1 adds the info query and selector 2 adds the files query. [1,2] runs
                // both, [2] runs only files, and an empty list adds no query.
                if (oAdditionalTables == null || oAdditionalTables.Contains(1))
                {
                    oAdditionalSQL.Add("WRENCH_XCHANGE_INFO", CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_XCHANGE, 14, oInputList));
                }
                if (oAdditionalTables == null || oAdditionalTables.Contains(2))
                {
                    oAdditionalSQL.Add("WRENCH_XCHANGE_FILES", CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_XCHANGE, 15, oInputList));
                }
                // Any DataList the caller already had is overwritten by the result.
                dataResponse.DataList = oDBManager.GetData(oAdditionalSQL).DataList;
                oGetWrenchXchange = CEnumerator.ReturnCode.Success;

            }
            catch (Exception error)
            {
                oError = new List<string>();
                oError.Add(error.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_XCHANGE, 1, oError));
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
            }

            return oGetWrenchXchange;
        }

        #endregion
    }
}
