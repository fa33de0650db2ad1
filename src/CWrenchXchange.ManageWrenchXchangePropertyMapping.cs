/*
 * Builds and runs the SQL that adds, edits or deletes a property-mapping header and its value
 * rows, and wraps file-share upload, download and usage lookups.
 * ManageWrenchXchangePropertyMapping first calls ValidateManageWrenchXchangePropertyMapping. It
 * then picks a header statement by OPERATION_ID and appends one statement per value row that has
 * its own operation. The whole list goes to CDBManager.ExecuteSQL in a single call. Every helper
 * is built over the shared moBaton, which also collects error messages; the file-share methods
 * read the account and key through ReadAzureConnectionData before delegating to CFileManager.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Wrench_DataContract;
using Wrench_DataContract.Utilities;

using Wrench_Shared;
using Wrench_Utilities;
using System.Data.SqlClient;
using Wrench_SQLBank;
using Wrench_MessageBank;

using System.DirectoryServices;
using System.Web;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;
using Wrench_FileManager;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;


namespace PelvaNix
{
    public partial class CWrenchXchange
    {

        #region :::::::::::::::::::: Wrench Xchange Properties Mapping ::::::::::::::::::::

        /// <summary> This is the generic function to Create, Update and Delete WrenchXchange Property Mapping. </summary>
        /// <param> WrenchXchangePropertyMapping for add, edit and delete. </param>
        /// <returns> ReturnCode </returns>
        public ReturnCode ManageWrenchXchangePropertyMapping(Wrench_DataContract.WrenchXchange.WrenchXchangePropertyMapping wrenchXchangePropertyMapping)
        {
            // Starts as Failure, so every early return and the catch block report failure; only
            // reaching the end of the try block turns it into Successful.
            ReturnCode eReturnCode = ReturnCode.Failure;
            CDiagnostics _oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            DataSet oPropertyMappingSet = new DataSet();
            DataSet oPropertyMappingDtlSet = new DataSet();
            List<string> aMessages = null;
            List<string> aSQLs = new List<string>();
            List<string> aParameters = new List<string>();
            string sSQL = string.Empty; 
            // Holds ids from GetNextId; in the add path it first becomes the new header's
            // PROPERTY_MAP_ID and is then reused for each value row that is added.
            int iIdentityValue = -1;

            try
            {
                // The entry call pairs with the exit call in finally, which also runs on the early
                // returns below, so every entry gets a matching exit.
                _oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLogicMethodEntry);

                // A validation failure returns Failure before any SQL is built, so nothing is
                // written.
                if (ValidateManageWrenchXchangePropertyMapping(wrenchXchangePropertyMapping) == ReturnCode.Failure)
                {
                    return eReturnCode;
                }

                // The header action is chosen by OPERATION_ID; a value other than delete, add or
                // edit builds no header statement, and only the value-row statements below, if
                // any, are run.
                if (wrenchXchangePropertyMapping.OPERATION_ID == (int)CEnumerator.ModificationMode.DeleteRecord)
                {
                    // A delete needs only the record id as its single parameter, which fills the
                    // stored template selected by module and SQL id.
                    aSQLs = new List<string>();
                    aParameters = new List<string>();
                    aParameters.Add(wrenchXchangePropertyMapping.PROPERTY_MAP_ID.ToString());
                    aSQLs.Add(CSQLManager.GetSQL((int)CEnumerator.Modules.WRENCH_XCHANGE, (int)CEnumerator.SQL.WRENCH_XCHANGE_DELETE_PROPERTY_MAP_BY_ID, aParameters));
                }
                else
                {
                    if (wrenchXchangePropertyMapping.OPERATION_ID == (int)CEnumerator.ModificationMode.AddRecord)
                    {
                        // The id is requested before any column is checked, so it is consumed even
                        // when every field turns out null and no insert is built.
                        iIdentityValue = GetNextId(CEnumerator.WrenchXchange.Identifiers.WRENCH_XCHANGE_PROPERTY_MAP_ID, 1);

                        // Each non-null field becomes one parameter in this set; null fields are
                        // left out, so setting only SOURCE_SYSTEM_ID gives an insert with that
                        // column plus PROPERTY_MAP_ID.
                        oPropertyMappingSet = new DataSet();
                        if (wrenchXchangePropertyMapping.DESTINATION_PROPERTY_ID != null)
                            CSQLManager.MakeParm(ref oPropertyMappingSet, "DESTINATION_PROPERTY_ID", CEnumerator.DBManager.DataTypes.Long, (wrenchXchangePropertyMapping.DESTINATION_PROPERTY_ID).ToString(), CEnumerator.DBManager.DBOperators.NonQuery);
                        if (wrenchXchangePropertyMapping.DESTINATION_PROPERTY_TYPE != null)
                            CSQLManager.MakeParm(ref oPropertyMappingSet, "DESTINATION_PROPERTY_TYPE", CEnumerator.DBManager.DataTypes.Long, (wrenchXchangePropertyMapping.DESTINATION_PROPERTY_TYPE).ToString(), CEnumerator.DBManager.DBOperators.NonQuery);
                        if (wrenchXchangePropertyMapping.SOURCE_PROPERTY_ID != null)
                            CSQLManager.MakeParm(ref oPropertyMappingSet, "SOURCE_PROPERTY_ID", CEnumerator.DBManager.DataTypes.Long, (wrenchXchangePropertyMapping.SOURCE_PROPERTY_ID).ToString(), CEnumerator.DBManager.DBOperators.NonQuery);
                        if (wrenchXchangePropertyMapping.SOURCE_PROPERTY_TYPE != null)
                            CSQLManager.MakeParm(ref oPropertyMappingSet, "SOURCE_PROPERTY_TYPE", CEnumerator.DBManager.DataTypes.Long, (wrenchXchangePropertyMapping.SOURCE_PROPERTY_TYPE).ToString(), CEnumerator.DBManager.DBOperators.NonQuery);
                        if (wrenchXchangePropertyMapping.OBJECT_TYPE != null)
                            CSQLManager.MakeParm(ref oPropertyMappingSet, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Long, (wrenchXchangePropertyMapping.OBJECT_TYPE).ToString(), CEnumerator.DBManager.DBOperators.NonQuery);
                        if (wrenchXchangePropertyMapping.SOURCE_SYSTEM_ID != null)
                            CSQLManager.MakeParm(ref oPropertyMappingSet, "SOURCE_SYSTEM_ID", CEnumerator.DBManager.DataTypes.Long, (wrenchXchangePropertyMapping.SOURCE_SYSTEM_ID).ToString(), CEnumerator.DBManager.DBOperators.NonQuery);

                        // The insert is built only when at least one parameter was collected; with
                        // every field null no header is inserted and the input's PROPERTY_MAP_ID
                        // keeps its incoming value, yet value-row statements below are still
                        // built.
                        if (oPropertyMappingSet != null && oPropertyMappingSet.Tables.Count > 0 && oPropertyMappingSet.Tables[0].Rows.Count > 0)
                        {
                            CSQLManager.MakeParm(ref oPropertyMappingSet, "PROPERTY_MAP_ID", CEnumerator.DBManager.DataTypes.Long, (iIdentityValue).ToString(), CEnumerator.DBManager.DBOperators.NonQuery);
                            // Writes the new id back into the input object, so value rows added
                            // below reference it as their parent id and the caller can read the
                            // assigned id after the call.
                            wrenchXchangePropertyMapping.PROPERTY_MAP_ID = iIdentityValue;
                            // Builds the statement from the table name and the collected
                            // parameters, so its columns are exactly the fields that were set.
                            aSQLs.Add(CSQLManager.GetSQL("WRENCH_XCHANGE_PROPERTY_MAP", oPropertyMappingSet));
                        }
                    }
                    else if (wrenchXchangePropertyMapping.OPERATION_ID == (int)CEnumerator.ModificationMode.EditRecord)
                    {
                        // In edit mode only non-null fields reach the SET clause, so a null field
                        // means leave the column unchanged, not set it to null.
                        oPropertyMappingSet = new DataSet();
                        aSQLs = new List<string>();
                        if (wrenchXchangePropertyMapping.DESTINATION_PROPERTY_ID != null)
                            CSQLManager.MakeParm(ref oPropertyMappingSet, "DESTINATION_PROPERTY_ID", CEnumerator.DBManager.DataTypes.Long, (wrenchXchangePropertyMapping.DESTINATION_PROPERTY_ID).ToString(), CEnumerator.DBManager.DBOperators.NonQuery);
                        if (wrenchXchangePropertyMapping.DESTINATION_PROPERTY_TYPE != null)
                            CSQLManager.MakeParm(ref oPropertyMappingSet, "DESTINATION_PROPERTY_TYPE", CEnumerator.DBManager.DataTypes.Long, (wrenchXchangePropertyMapping.DESTINATION_PROPERTY_TYPE).ToString(), CEnumerator.DBManager.DBOperators.NonQuery);
                        if (wrenchXchangePropertyMapping.SOURCE_PROPERTY_ID != null)
                            CSQLManager.MakeParm(ref oPropertyMappingSet, "SOURCE_PROPERTY_ID", CEnumerator.DBManager.DataTypes.Long, (wrenchXchangePropertyMapping.SOURCE_PROPERTY_ID).ToString(), CEnumerator.DBManager.DBOperators.NonQuery);
                        if (wrenchXchangePropertyMapping.SOURCE_PROPERTY_TYPE != null)
                            CSQLManager.MakeParm(ref oPropertyMappingSet, "SOURCE_PROPERTY_TYPE", CEnumerator.DBManager.DataTypes.Long, (wrenchXchangePropertyMapping.SOURCE_PROPERTY_TYPE).ToString(), CEnumerator.DBManager.DBOperators.NonQuery);
                        if (wrenchXchangePropertyMapping.OBJECT_TYPE != null)
                            CSQLManager.MakeParm(ref oPropertyMappingSet, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Long, (wrenchXchangePropertyMapping.OBJECT_TYPE).ToString(), CEnumerator.DBManager.DBOperators.NonQuery);
                        if (wrenchXchangePropertyMapping.SOURCE_SYSTEM_ID != null)
                            CSQLManager.MakeParm(ref oPropertyMappingSet, "SOURCE_SYSTEM_ID", CEnumerator.DBManager.DataTypes.Long, (wrenchXchangePropertyMapping.SOURCE_SYSTEM_ID).ToString(), CEnumerator.DBManager.DBOperators.NonQuery);

                        // With no field set, no update is issued for the header.
                        if (oPropertyMappingSet != null && oPropertyMappingSet.Tables.Count > 0 && oPropertyMappingSet.Tables[0].Rows.Count > 0)
                        {
                            aParameters = new List<string>();
                            // GetSetStatement turns the parameter set into SET text using the
                            // client time zone held on moBaton; the template receives the SET text
                            // first and the record id second, and that order must match its
                            // placeholders.
                            aParameters.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oPropertyMappingSet));
                            aParameters.Add(wrenchXchangePropertyMapping.PROPERTY_MAP_ID.ToString());
                            aSQLs.Add(CSQLManager.GetSQL((int)CEnumerator.Modules.WRENCH_XCHANGE, (int)CEnumerator.SQL.WRENCH_XCHANGE_UPDATE_PROPERTY_MAP_BY_ID, aParameters));
                        }
                    }
                }


                // Value rows are handled after the header, so the list holds the header statement
                // first; for a header added in this call its insert comes before the rows that use
                // its id.
                if (wrenchXchangePropertyMapping.wrenchXchangePropertyMappingValues != null && (wrenchXchangePropertyMapping.wrenchXchangePropertyMappingValues).Count() > 0)
                {
                    for (int i = 0; i < (wrenchXchangePropertyMapping.wrenchXchangePropertyMappingValues).Count(); i++)
                    {
                        // Each value row carries its own OPERATION_ID, independent of the
                        // header's, so one call can for example edit the header while adding one
                        // row and deleting another.
                        if (wrenchXchangePropertyMapping.wrenchXchangePropertyMappingValues[i].OPERATION_ID == (int)CEnumerator.ModificationMode.DeleteRecord)
                        {
                            // A value-row delete is keyed only by MAP_DTL_ID.
                            aParameters = new List<string>();
                            aParameters.Add(wrenchXchangePropertyMapping.wrenchXchangePropertyMappingValues[i].MAP_DTL_ID.ToString());
                            aSQLs.Add(CSQLManager.GetSQL((int)CEnumerator.Modules.WRENCH_XCHANGE, (int)CEnumerator.SQL.WRENCH_XCHANGE_DELETE_PROPERTY_MAP_DTL_BY_ID, aParameters));
                        }
                        else
                        {
                            if (wrenchXchangePropertyMapping.wrenchXchangePropertyMappingValues[i].OPERATION_ID == (int)CEnumerator.ModificationMode.AddRecord)
                            {
                                iIdentityValue = GetNextId(CEnumerator.WrenchXchange.Identifiers.WRENCH_XCHANGE_PROPERTY_MAP_ID, 1);

                                oPropertyMappingDtlSet = new DataSet();
                                if (wrenchXchangePropertyMapping.wrenchXchangePropertyMappingValues[i].DESTINATION_VALUE != null)
                                    CSQLManager.MakeParm(ref oPropertyMappingDtlSet, "DESTINATION_VALUE", CEnumerator.DBManager.DataTypes.String, (wrenchXchangePropertyMapping.wrenchXchangePropertyMappingValues[i].DESTINATION_VALUE), CEnumerator.DBManager.DBOperators.NonQuery);
                                if (wrenchXchangePropertyMapping.wrenchXchangePropertyMappingValues[i].DESTINATION_VALUE_INTERNAL != null)
                                    CSQLManager.MakeParm(ref oPropertyMappingDtlSet, "DESTINATION_VALUE_INTERNAL", CEnumerator.DBManager.DataTypes.Long, (wrenchXchangePropertyMapping.wrenchXchangePropertyMappingValues[i].DESTINATION_VALUE_INTERNAL).ToString(), CEnumerator.DBManager.DBOperators.NonQuery);
                                if (wrenchXchangePropertyMapping.wrenchXchangePropertyMappingValues[i].SOURCE_VALUE != null)
                                    CSQLManager.MakeParm(ref oPropertyMappingDtlSet, "SOURCE_VALUE", CEnumerator.DBManager.DataTypes.Long, (wrenchXchangePropertyMapping.wrenchXchangePropertyMappingValues[i].SOURCE_VALUE).ToString(), CEnumerator.DBManager.DBOperators.NonQuery);
                                if (wrenchXchangePropertyMapping.wrenchXchangePropertyMappingValues[i].SOURCE_VALUE_INTERNAL != null)
                                    CSQLManager.MakeParm(ref oPropertyMappingDtlSet, "SOURCE_VALUE_INTERNAL", CEnumerator.DBManager.DataTypes.String, (wrenchXchangePropertyMapping.wrenchXchangePropertyMappingValues[i].SOURCE_VALUE_INTERNAL).ToString(), CEnumerator.DBManager.DBOperators.NonQuery);

                                // The parent id and row id are added only after at least one value
                                // was set, so a row whose values are all null adds no statement.
                                if (oPropertyMappingDtlSet != null && oPropertyMappingDtlSet.Tables.Count > 0 && oPropertyMappingDtlSet.Tables[0].Rows.Count > 0)
                                {
                                    // Reads the parent id from the input object, which for a
                                    // header added in this same call was already set when its
                                    // insert was built.
                                    CSQLManager.MakeParm(ref oPropertyMappingDtlSet, "PROPERTY_MAP_ID", CEnumerator.DBManager.DataTypes.Long, (wrenchXchangePropertyMapping.PROPERTY_MAP_ID).ToString(), CEnumerator.DBManager.DBOperators.NonQuery);
                                    CSQLManager.MakeParm(ref oPropertyMappingDtlSet, "MAP_DTL_ID", CEnumerator.DBManager.DataTypes.Long, (iIdentityValue).ToString(), CEnumerator.DBManager.DBOperators.NonQuery);
                                    aSQLs.Add(CSQLManager.GetSQL("WRENCH_XCHANGE_PROPERTY_MAP", oPropertyMappingDtlSet));
                                }
                            }
                            else if (wrenchXchangePropertyMapping.wrenchXchangePropertyMappingValues[i].OPERATION_ID == (int)CEnumerator.ModificationMode.EditRecord)
                            {
                                // As with the header, only non-null values are updated; null
                                // values leave their columns unchanged.
                                oPropertyMappingDtlSet = new DataSet();
                                if (wrenchXchangePropertyMapping.wrenchXchangePropertyMappingValues[i].DESTINATION_VALUE != null)
                                    CSQLManager.MakeParm(ref oPropertyMappingDtlSet, "DESTINATION_VALUE", CEnumerator.DBManager.DataTypes.String, (wrenchXchangePropertyMapping.wrenchXchangePropertyMappingValues[i].DESTINATION_VALUE), CEnumerator.DBManager.DBOperators.NonQuery);
                                if (wrenchXchangePropertyMapping.wrenchXchangePropertyMappingValues[i].DESTINATION_VALUE_INTERNAL != null)
                                    CSQLManager.MakeParm(ref oPropertyMappingDtlSet, "DESTINATION_VALUE_INTERNAL", CEnumerator.DBManager.DataTypes.Long, (wrenchXchangePropertyMapping.wrenchXchangePropertyMappingValues[i].DESTINATION_VALUE_INTERNAL).ToString(), CEnumerator.DBManager.DBOperators.NonQuery);
                                if (wrenchXchangePropertyMapping.wrenchXchangePropertyMappingValues[i].SOURCE_VALUE != null)
                                    CSQLManager.MakeParm(ref oPropertyMappingDtlSet, "SOURCE_VALUE", CEnumerator.DBManager.DataTypes.Long, (wrenchXchangePropertyMapping.wrenchXchangePropertyMappingValues[i].SOURCE_VALUE).ToString(), CEnumerator.DBManager.DBOperators.NonQuery);
                                if (wrenchXchangePropertyMapping.wrenchXchangePropertyMappingValues[i].SOURCE_VALUE_INTERNAL != null)
                                    CSQLManager.MakeParm(ref oPropertyMappingDtlSet, "SOURCE_VALUE_INTERNAL", CEnumerator.DBManager.DataTypes.String, (wrenchXchangePropertyMapping.wrenchXchangePropertyMappingValues[i].SOURCE_VALUE_INTERNAL).ToString(), CEnumerator.DBManager.DBOperators.NonQuery);

                                if (oPropertyMappingDtlSet != null && oPropertyMappingDtlSet.Tables.Count > 0 && oPropertyMappingDtlSet.Tables[0].Rows.Count > 0)
                                {
                                    // Same parameter order as the header update: SET text first,
                                    // then the row's MAP_DTL_ID.
                                    aParameters = new List<string>();
                                    aParameters.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oPropertyMappingDtlSet));
                                    aParameters.Add(wrenchXchangePropertyMapping.wrenchXchangePropertyMappingValues[i].MAP_DTL_ID.ToString());
                                    aSQLs.Add(CSQLManager.GetSQL((int)CEnumerator.Modules.WRENCH_XCHANGE, (int)CEnumerator.SQL.WRENCH_XCHANGE_UPDATE_PROPERTY_MAP_BY_ID, aParameters));
                                }
                            }
                        }
                    }
                }


                // If nothing was built, for example every field null or an unknown operation, no
                // database call is made and the method still returns Successful.
                if (aSQLs.Count > 0)
                {
                    // All collected statements go to ExecuteSQL in one call; any result other than
                    // Successful makes the method return Failure.
                    if (oDBManager.ExecuteSQL(aSQLs) != ReturnCode.Successful)
                    {
                        return eReturnCode;
                    }                    
                }

                eReturnCode = ReturnCode.Successful;
                return eReturnCode;
            }
            catch (Exception oException)
            {
                // The exception text is wrapped as an error message on moBaton.Messages, where the
                // caller must look, since only Failure is returned.
                aMessages = new List<string>();
                aMessages.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_XCHANGE, (int)CEnumerator.CommonMessages.Exception, aMessages, (int)CEnumerator.MessageType.Error));
                return eReturnCode;
            }
            finally
            {
                // Runs on every exit path, including the early returns and the catch block,
                // closing the entry diagnosis.
                _oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLogicMethodExit);

                // Collect garbage.
                _oDiag = null;
                oDBManager = null;
                aMessages = null;
                aSQLs = null;
                oPropertyMappingSet = null;
                oPropertyMappingDtlSet = null;
            }
        }

        /// <summary> Validates a WrenchXchange Property Mapping before it is added, edited or deleted. </summary>
        /// <param name="wrenchXchangePropertyMapping"> The property mapping to validate. </param>
        /// <returns> A ReturnCode value. </returns>        
        private ReturnCode ValidateManageWrenchXchangePropertyMapping(Wrench_DataContract.WrenchXchange.WrenchXchangePropertyMapping wrenchXchangePropertyMapping)
        {
            // Starts as Failure; if an exception is caught here, the caller stops before building
            // any SQL, so the whole change is abandoned.
            ReturnCode eReturnCode = ReturnCode.Failure;
            CDiagnostics _oDiag = new CDiagnostics(ref moBaton);
            CUtility oUtil = new CUtility(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            List<string> aMessages = null;
            string sSQL = string.Empty;
            string sParameter = string.Empty;
            string sDescription = string.Empty;
            string sConditionNumber = string.Empty;
            bool bIsValidData = true;

            try
            {
                _oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLogicMethodEntry);

                if (bIsValidData == true)
                {
                    eReturnCode = ReturnCode.Successful;
                }

                return eReturnCode;
            }
            catch (Exception oException)
            {
                aMessages = new List<string>();
                aMessages.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, (int)CEnumerator.CommonMessages.Exception, aMessages, (int)CEnumerator.MessageType.Error));
                return eReturnCode;
            }
            finally
            {
                // Closes the entry diagnosis on both the normal and the exception path.
                _oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLogicMethodExit);

                // Collect garbage.
                _oDiag = null;
                oDBManager = null;
                aMessages = null;
            }
        }


        /// <summary> This is the generic function that gets WrenchXchange Property Mapping. </summary>
        /// <param name="dataRequest"> The data request. </param>
        /// <returns> A ReturnCode value. </returns>  
        public ReturnCode GetWrenchXchangePropertyMapping(DataRequest dataRequest)
        {
            ReturnCode eReturnCode = ReturnCode.Failure;
            CDiagnostics _oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            List<string> aMessages = null;

            try
            {
                _oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLogicMethodEntry);

                eReturnCode = ReturnCode.Successful;

                return eReturnCode;
            }
            catch (Exception oException)
            {
                // An exception is recorded on moBaton.Messages under the WRENCH_XCHANGE module and
                // Failure is returned.
                aMessages = new List<string>();
                aMessages.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_XCHANGE, (int)CEnumerator.CommonMessages.Exception, aMessages, (int)CEnumerator.MessageType.Error));
                return eReturnCode;
            }
            finally
            {
                _oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLogicMethodExit);
            }
        }

        /// <summary>
        /// Reads the account and key, then passes them with the folder, file name and path to
        /// CFileManager.UploadToFileShare; the URL that call sets in sFileURL is passed back to the
        /// caller through the same ref argument.
        /// </summary>
        public ReturnCode UploadToFileShare(String sFolderName, String sFileName, String sFilePath, ref String sFileURL)
        {
            CDiagnostics _oDiag = new CDiagnostics(ref moBaton);

            ReturnCode eReturnCode = ReturnCode.Failure;

            string sAccount = string.Empty;
            string sKey = string.Empty;

            try
            {
                _oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLogicMethodEntry);

                // Both values are filled by ref and must be read before CFileManager is created,
                // because every file-share call below needs them.
                ReadAzureConnectionData(ref sAccount, ref sKey);

                CFileManager fileManager = new CFileManager(ref moBaton);

                // Only an explicit Failure counts as failure here; any other return code from
                // CFileManager falls through to Successful.
                if (fileManager.UploadToFileShare(sAccount, sKey, sFolderName, sFileName, sFilePath, ref sFileURL) == ReturnCode.Failure)
                {
                    return eReturnCode;
                }

                eReturnCode = ReturnCode.Successful;
                return eReturnCode;
            }
            catch (Exception oException)
            {
                // Unlike the database methods above, an exception is not recorded on
                // moBaton.Messages; it is rethrown as a new Exception carrying only the message,
                // so the original type and stack trace are lost and callers must catch it.
                throw new Exception(oException.Message);
            }
            finally
            {
                _oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLogicMethodExit);
            }
        }

        /// <summary>
        /// Reads the account and key, then has CFileManager.DownloadFromFileShare fetch the file at
        /// sFileURL into sTargetFilePath; the result mirrors that call, with only Failure reported
        /// as failure.
        /// </summary>
        public ReturnCode DownloadFromFileShare(String sFileURL, String sTargetFilePath)
        {
            CDiagnostics _oDiag = new CDiagnostics(ref moBaton);

            ReturnCode eReturnCode = ReturnCode.Failure;

            string sAccount = string.Empty;
            string sKey = string.Empty;

            try
            {
                _oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLogicMethodEntry);

                ReadAzureConnectionData(ref sAccount, ref sKey);

                CFileManager fileManager = new CFileManager(ref moBaton);

                // Any code other than Failure is treated as success, as in the upload method.
                if (fileManager.DownloadFromFileShare(sAccount, sKey, sFileURL, sTargetFilePath) == ReturnCode.Failure)
                {
                    return eReturnCode;
                }

                eReturnCode = ReturnCode.Successful;
                return eReturnCode;
            }
            catch (Exception oException)
            {
                // The same rethrow as the upload method: callers get a plain Exception with the
                // message only, and the finally block still closes the diagnosis.
                throw new Exception(oException.Message);
            }
            finally
            {
                _oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLogicMethodExit);
            }
        }

        /// <summary>
        /// Reads SYSTEM_ID from SYS_CONFIG, asks CFileManager for the share limit and the usage for
        /// that id, and returns both values in the response as a single record.
        /// </summary>
        public ReturnCode GetFileShareInfo(DataRequest oGetFileShareInfoquest, ref Wrench_DataContract.Utilities.DataResponse oGetFileShareInfoResponse)
        {
            CDiagnostics _oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CWebAPIManager oWebAPIManager = new CWebAPIManager(ref moBaton);

            string sAccount = string.Empty;
            string sKey = string.Empty;

            List<string> aMessges = null;

            string sSystemID = string.Empty;

            ReturnCode eReturnCode = ReturnCode.Failure;

            // Both values start at -1 and are passed by ref to CFileManager, which fills them
            // before they are copied into the response.
            int? iShareLimitInGB = -1;
            long lShareUsageInBytes = -1;

            DataResponse oDataResponse = new DataResponse();

            List<List<BaseDataType>> allRecords = null;
            List<BaseDataType> singleRecord = null;
            BaseDataType oDataContract = null;

            try
            {
                _oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLogicMethodEntry);

                // If the system id can't be read, the method returns Failure and leaves the
                // response untouched.
                if (oDBManager.GetFieldValue("SYS_CONFIG", "SYSTEM_ID", ref sSystemID) != ReturnCode.Successful)
                {
                    return eReturnCode;
                }

                // With an empty system id the method skips the lookup and returns Failure without
                // adding any message, so the caller gets no data and no explanation.
                if (sSystemID.Length > 0)
                {
                    ReadAzureConnectionData(ref sAccount, ref sKey);

                    CFileManager fileManager = new CFileManager(ref moBaton);

                    // A Failure from the lookup returns before the response is touched, so the
                    // caller never receives partial data.
                    if (fileManager.GetFileShareInfo(sAccount, sSystemID, ref iShareLimitInGB, ref lShareUsageInBytes) == ReturnCode.Failure)
                    {
                        return eReturnCode;
                    }                    

                    // The response holds one record of two fields under the key FileShareInfo, for
                    // example a limit of 5120 and a usage of 1048576 give [[ShareLimitInGB=5120,
                    // ShareUsageInBytes=1048576]].
                    oDataContract = new BaseDataType();
                    oDataContract.FieldName = "ShareLimitInGB";
                    oDataContract.Value = iShareLimitInGB;

                    singleRecord = new List<BaseDataType>();
                    allRecords = new List<List<BaseDataType>>();

                    singleRecord.Add(oDataContract);

                    oDataContract = new BaseDataType();
                    oDataContract.FieldName = "ShareUsageInBytes";
                    oDataContract.Value = lShareUsageInBytes;

                    singleRecord.Add(oDataContract);
                    allRecords.Add(singleRecord);
                    // A new dictionary replaces any DataList already on the response, so entries
                    // the caller put there before are dropped.
                    oGetFileShareInfoResponse.DataList = new Dictionary<string, List<List<BaseDataType>>>();
                    oGetFileShareInfoResponse.DataList.Add("FileShareInfo", allRecords);

                    eReturnCode = ReturnCode.Successful;
                }

                return eReturnCode;
            }
            catch (Exception oException)
            {                
                // The exception text is added to moBaton.Messages as an error under the
                // WRENCH_XCHANGE module and Failure is returned, unlike the upload and download
                // methods, which rethrow.
                aMessges = new List<string>();
                aMessges.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_XCHANGE, (int)CEnumerator.CommonMessages.Exception, aMessges, (int)CEnumerator.MessageType.Error));
                return eReturnCode;
            }
            finally
            {
                // Closes the diagnosis on every path, including the early returns after a failed
                // lookup.
                _oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLogicMethodExit);
            }
        }
        #endregion
    }
}
