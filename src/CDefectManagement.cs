/*
 * Issues global defect identifiers, writes entries to the defect operation log and reads them
 * back, with every helper sharing the CBaton handed to the constructor. GetNextId reads a counter
 * from COUNTERS_DEFECT through a SQL template, steps it back by the requested count and prefixes
 * it with the server id from SYS_CONFIG plus a zero digit to form a global id. LogOperation asks
 * GetNextId for a log id, collects column parameters and runs the resulting statement against
 * DEFECT_OPERATION_LOG. GetLogOperation reads object id and type from the request, adds any filter
 * and returns the data fetched for the log query. GetNextId reports failures by throwing, while
 * the other two methods turn failures into baton messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Utilities;

using reDefine = Wrench_Shared;

using _Shared = Wrench_Shared;
using _Utilities = Wrench_Utilities;

using _DirectoryServices = System.DirectoryServices;

using _WCF_Comm_DataContract = Wrench_DataContract;

namespace PelvaNix
{
    /// <summary>
    /// Class Definition for CDEfectManagement
    /// </summary>
    public partial class CDefectManagement
    {
        #region Constructor
        /// <summary>
        /// Shared context for the whole class; the constructor stores it and each method passes it
        /// by ref to the diagnostics, tools, utility and database helpers it creates.
        /// </summary>
        private CBaton moBaton;

        /// <summary>
        /// The stored baton is the one every later call reads the user id, workstation id and
        /// Messages from, so it must be set before any method runs.
        /// </summary>
        public CDefectManagement(ref CBaton roBaton)
        {
            this.moBaton = roBaton;
        } 
        #endregion

        #region Get Next ID
        /// <summary>
        /// Returns the global id or throws NucleusException; it never writes to the baton's
        /// Messages, so callers must catch. An identifier matching none of the branches below
        /// leaves msParameterName empty, and that empty name is still passed to the SQL template.
        /// </summary>
        public int GetNextId(reDefine.CEnumerator.DefectManagement.Identifiers eIdentifiers, int iIdentifierCount = 1)
        {
            CDiagnostics moDiagnostics = new CDiagnostics(ref this.moBaton);
            CDBManager moDBManager;

            System.Data.DataTable moDataTable = new DataTable();

            string msSQL = string.Empty;
            string msError = string.Empty;
            string msParameterName = string.Empty;
            string msTableName = string.Empty;

            List<string> moStringCol = null;

            // Holds the raw counter first and is then overwritten with the composed global id that
            // the method returns.
            int miCounterId = -1;
            int miServerId = -1;

            try
            {
                // Start Diagnostics
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);

                // Create DB Manager
                moDBManager = new CDBManager(ref this.moBaton);

                // Get Table Name
                msTableName = "COUNTERS_DEFECT";

                // Handle Null/Zeros
                if (iIdentifierCount <= 0)
                {
                    // Zero or negative counts become 1, so the counter is always stepped by at
                    // least one.
                    iIdentifierCount = 1;
                }

                // Use Case
                // Defect Control Identifiers
                if (eIdentifiers == reDefine.CEnumerator.DefectManagement.Identifiers.GlobalSnagId)
                {
                    // Each identifier picks the counter name that goes into the SQL template
                    // together with the table name.
                    msParameterName = "NEXT_SNAG_ID";
                }
                else if (eIdentifiers == reDefine.CEnumerator.DefectManagement.Identifiers.GlobalIssueId)
                {
                    msParameterName = "NEXT_ISSUE_ID";
                }
                else if (eIdentifiers == reDefine.CEnumerator.DefectManagement.Identifiers.GlobalNcrId)
                {
                    msParameterName = "NEXT_NCR_ID";
                }
                else if (eIdentifiers == reDefine.CEnumerator.DefectManagement.Identifiers.GlobalDefectCategoryId)
                {
                    msParameterName = "NEXT_DEFECT_CATEGORY_ID";
                }

                // Defect Process Identifiers
                else if (eIdentifiers == reDefine.CEnumerator.DefectManagement.Identifiers.GlobalSnagProcessId)
                {
                    msParameterName = "NEXT_SNAG_PROCESS_ID";
                }
                else if (eIdentifiers == reDefine.CEnumerator.DefectManagement.Identifiers.GlobalIssueProcessId)
                {
                    msParameterName = "NEXT_ISSUE_PROCESS_ID";
                }
                else if (eIdentifiers == reDefine.CEnumerator.DefectManagement.Identifiers.GlobalNcrProcessId)
                {
                    msParameterName = "NEXT_NCR_PROCESS_ID";
                }
                // Defect Group Identifiers
                else if (eIdentifiers == reDefine.CEnumerator.DefectManagement.Identifiers.GlobalSnagGroupId)
                {
                    msParameterName = "NEXT_SNAG_GROUP_ID";
                }
                else if (eIdentifiers == reDefine.CEnumerator.DefectManagement.Identifiers.GlobalIssueGroupId)
                {
                    msParameterName = "NEXT_ISSUE_GROUP_ID";
                }
                else if (eIdentifiers == reDefine.CEnumerator.DefectManagement.Identifiers.GlobalNcrGroupId)
                {
                    msParameterName = "NEXT_NCR_GROUP_ID";
                }

                // Defect Operation Log
                else if (eIdentifiers == reDefine.CEnumerator.DefectManagement.Identifiers.GlobalOperationLogId)
                {
                    msParameterName = "NEXT_OPERATION_LOG_ID";
                }

                // Table name, counter name and count are handed to the counter template in this
                // order.
                moStringCol = new List<string>();
                moStringCol.Add(msTableName);
                moStringCol.Add(msParameterName);
                moStringCol.Add(iIdentifierCount.ToString());

                // Create SQL

                msSQL = CSQLManager.GetSQL(_Shared.CEnumerator.Modules.WrenchDefectManagement, 
                                           _Shared.CEnumerator.SQLID.sqlidGetNextCounterId_001, 
                                           moStringCol);

                // Create DataTable
                moDataTable = new System.Data.DataTable();

                // Get Data
                if (moDBManager.SQLOutOfTrans(msSQL, ref moDataTable) != 
                    _Shared.CEnumerator.ReturnCode.Success)
                {
                    // A failed query ends the call here; the finally block still records the
                    // method end before the exception leaves.
                    throw new _Shared.NucleusException(
                            CMsgManager.GetMessage(_Shared.CEnumerator.Modules.WrenchDefectManagement,
                                                   _Shared.CEnumerator.MessageID.msgGenericRequestDenied));
                }

                // Check if DataTable has the data designed for our use

                if (moDataTable == null || moDataTable.Rows.Count <= 0)
                {
                    // An empty result means there is no counter value to use, reported as an
                    // invalid counter.
                    throw new _Shared.NucleusException(
                        CMsgManager.GetMessage(_Shared.CEnumerator.Modules.WrenchDefectManagement,
                                               _Shared.CEnumerator.MessageID.msgDefectManagementInvalidCounter));
                }

                // Everything is ok so far. Continue with methods and controls.

                int.TryParse(moDataTable.Rows[0][0].ToString(), out miCounterId);

                // Next Counter should be able to fetch the next available number,
                // but in our case it needs to fetch it in reverse, because we are
                // generating a global constant using a part of the counter as the master
                // server counter id.

                miCounterId -= iIdentifierCount;

                // Get the Server Id (Left Part of GlID)

                if ((int)moDBManager.GetFieldValue<int>("SYS_CONFIG", "NATIVE_SERVER_ID", ref miServerId) == -1 || miServerId <= 0)
                {
                    // GetFieldValue returning -1 or a server id of zero or less stops the build,
                    // because the server id forms the left part of the global id.
                    throw new _Shared.NucleusException(
                            CMsgManager.GetMessage(_Shared.CEnumerator.Modules.WrenchDefectManagement,
                                                   _Shared.CEnumerator.MessageID.msgDefectManagementInvalidServerId));
                }

                // Calculate GlobalId

                int.TryParse(miServerId.ToString() +
                        (0).ToString() + 
                        miCounterId.ToString(), out miCounterId);

                // Example: a counter row of 350 with a count of 5 gives 345, and server id 12
                // gives the string "120345", so 120345 is returned. A negative counter such as -5
                // gives "120-5", and a string longer than int can hold also fails to parse. In
                // both cases TryParse leaves 0, which this check rejects.
                if (miCounterId < 1)
                {
                    throw new _Shared.NucleusException(
                            CMsgManager.GetMessage(_Shared.CEnumerator.Modules.WrenchDefectManagement,
                                                   _Shared.CEnumerator.MessageID.msgDefectManagementCannotMakeGlobalCounter));
                }
            }
            finally
            {
                // Runs on success and on every throw above, so the diagnostics end marker pairs
                // with the start marker either way.
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                moDiagnostics = null;
                moDataTable = null;
                moStringCol = null;
            }

            // Reached only when no exception was thrown, so the value has passed the check for
            // being at least 1.
            return miCounterId;
        }
        #endregion // Get Next ID

        #region Log Operation to Defect Operation Log
        /// <summary>
        /// Creates a new defect operation log record and inserts it in the DEFECT_OPERATION_LOG table.
        /// </summary>
        /// <param name="eOperation">Operation Type - Enum</param>
        /// <param name="sDescription">Description (String)</param>
        /// <param name="iObjectID">Object ID (Int)</param>
        /// <param name="iObjectType">Object Type (Int)</param>
        public _Shared.CEnumerator.ReturnCode LogOperation(reDefine.CEnumerator.DefectManagement.Operations eOperation,
                string sDescription, int iObjectID = -1, int iObjectType = -1)
        {
            // Returns Success only after the statement executes; every failure, including
            // exceptions thrown by GetNextId, comes back as GenericError with a message added to
            // the baton.
            CDiagnostics moDiagnostics = new CDiagnostics(ref this.moBaton);
            CTools moTools = null;
            _Shared.CEnumerator.ReturnCode siReturnValue = _Shared.CEnumerator.ReturnCode.GenericError;

            System.Data.DataSet poParms = null;
            List<string> stringCol = null;

            string sSQL = string.Empty;

            int iLogOperationId = 0;

            try
            {
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);

                // An object id below 1, which includes the default of -1, ends the call with
                // GenericError before any log id is requested.
                if (iObjectID < 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WrenchSecurity, 
                                    CEnumerator.MessageID.msgGenericSpecifyAValue));
                    return siReturnValue;
                }

                // Init objects
                CDBManager doDBManager = new CDBManager(ref this.moBaton);
                // Used further down to produce the LOG_TIME value at minute accuracy.
                moTools = new CTools(ref this.moBaton);

                //Get the next available Operation Log ID
                iLogOperationId = GetNextId(reDefine.CEnumerator.DefectManagement.Identifiers.GlobalOperationLogId, 1);

                // Create Parameters

                CSQLManager.MakeParm(ref poParms, "OPERATION_LOG_ID", CEnumerator.DBManager.DataTypes.Num,
                    iLogOperationId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                // The operation enum is stored as its integer value, so changing the enum's
                // numbering changes what existing log rows mean.
                CSQLManager.MakeParm(ref poParms, "OPERATION_TYPE", CEnumerator.DBManager.DataTypes.Num,
                    ((int)eOperation).ToString(), CEnumerator.DBManager.DBOperators.Equal);

                if (iObjectID > 0)
                {
                    CSQLManager.MakeParm(ref poParms, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Num,
                        iObjectID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }
                // An object type of 0 is recorded; only negative values, such as the default -1,
                // leave OBJECT_TYPE out.
                if (iObjectType > -1)
                {
                    CSQLManager.MakeParm(ref poParms, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Num,
                        iObjectType.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                // Get User ID and insert in the Operation Log

                CSQLManager.MakeParm(ref poParms, "USER_ID", CEnumerator.DBManager.DataTypes.Num,
                    this.moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                // Get Time and Format it to the right Data Base Type and Structure

                CSQLManager.MakeParm(ref poParms, "LOG_TIME", CEnumerator.DBManager.DataTypes.Dtime,
                    moTools.GetDate(CEnumerator.TimeAccuracy.Minutes), CEnumerator.DBManager.DBOperators.Equal);

                CSQLManager.MakeParm(ref poParms, "LOG_DESCRIPTION", CEnumerator.DBManager.DataTypes.Str,
                    sDescription, CEnumerator.DBManager.DBOperators.Equal);

                // The IP_ADDRESS column is filled from the baton's workstation id.
                CSQLManager.MakeParm(ref poParms, "IP_ADDRESS", CEnumerator.DBManager.DataTypes.Str,
                    this.moBaton.msWorkStationID.ToString(), CEnumerator.DBManager.DBOperators.Equal);


                // Builds the statement for DEFECT_OPERATION_LOG from the parameters collected
                // above; optional columns that were skipped are absent from it.
                sSQL = CSQLManager.GetSQL("DEFECT_OPERATION_LOG", poParms);

                // On failure the generic request-denied message is added and GenericError is
                // returned; the finally block still runs.
                if (doDBManager.ExecuteSQL(sSQL) != CEnumerator.ReturnCode.Success)
                {
                    this.moBaton.Messages.Add(
                            CMsgManager.GetMessage(CEnumerator.Modules.WrenchDefectManagement, 
                                                   CEnumerator.MessageID.msgGenericRequestDenied));
                        return siReturnValue;
                }

                siReturnValue = CEnumerator.ReturnCode.Success;
            }
            catch (Exception Ex)
            {
                // The exception text becomes the argument of the unknown-error message, so nothing
                // is rethrown to the caller.
                stringCol = new List<string>();
                stringCol.Add(Ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WrenchDefectManagement, 
                        CEnumerator.MessageID.msgGenericUnknowError, stringCol));
                siReturnValue = CEnumerator.ReturnCode.GenericError;
            }
            finally
            {
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                moDiagnostics = null;
                poParms = null;
                moTools = null;
                stringCol = null;
            }
            // Success only when the statement ran; otherwise it is still the GenericError set at
            // the start or in the catch.
            return siReturnValue;
        }
        #endregion


        #region Get Log Operation
        /// <summary>
        /// Get the Defect Operation Log of an object.
        /// </summary>
        /// <param name="getLogOperationRequest">dataRequest Data Struct - Defect Data Request.</param>
        /// <returns>DataResponse Data Struct - Response that contains DataSet(s) and Data of the Defect.</returns>
        public _WCF_Comm_DataContract.Utilities.DataResponse GetLogOperation(_WCF_Comm_DataContract.Utilities.DataRequest getLogOperationRequest)
        {
            // Returns null when the request is null or an error comes before GetData. The outcome
            // is signalled through the baton's Messages and ProcessStatus.
            CDiagnostics moDiagnostics = new CDiagnostics(ref this.moBaton);
            CUtility moUtility = null;
            List<string> stringCol = null;
            List<string> stringCol2 = null;
            Dictionary<string, string> poSQLCol = null;

            _WCF_Comm_DataContract.Utilities.DataResponse poResponse = null;

            string psSQL = string.Empty;
            string psFilter = string.Empty;

            long objectTypeID = -1;
            long objectID = -1;

            try
            {
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);

                // A missing request sets ProcessStatus to GenericError and returns the still-null
                // response.
                if (getLogOperationRequest == null)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WrenchSecurity,
                        CEnumerator.MessageID.msgGenericSpecifyAValue));
                    this.moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.GenericError;
                    return poResponse;
                }

                // Only entries whose PROPERTY is a string and whose PROPERTY_VALUE is a long
                // count; names match case-insensitively through ToUpper. A later match overwrites
                // an earlier one, and anything not found stays -1. A null property list throws
                // here and is handled by the catch.
                for (int iPropertiesIndex = 0; iPropertiesIndex < getLogOperationRequest.objectProperties.Count; iPropertiesIndex++)
                {
                    if (getLogOperationRequest.objectProperties[iPropertiesIndex].PROPERTY is string &&
                        ((string)getLogOperationRequest.objectProperties[iPropertiesIndex].PROPERTY).ToUpper() == "OBJECT_ID" &&
                        getLogOperationRequest.objectProperties[iPropertiesIndex].PROPERTY_VALUE is long)
                    {
                        objectID = (long)getLogOperationRequest.objectProperties[iPropertiesIndex].PROPERTY_VALUE;
                    }
                    if (getLogOperationRequest.objectProperties[iPropertiesIndex].PROPERTY is string &&
                        ((string)getLogOperationRequest.objectProperties[iPropertiesIndex].PROPERTY).ToUpper() == "OBJECT_TYPE" &&
                        getLogOperationRequest.objectProperties[iPropertiesIndex].PROPERTY_VALUE is long)
                    {
                        objectTypeID = (long)getLogOperationRequest.objectProperties[iPropertiesIndex].PROPERTY_VALUE;
                    }
                }

                moUtility = new CUtility(ref this.moBaton);

                // Filter criteria are optional; when none are given or MakeFilterCondition returns
                // an empty string, no filter clause is added.
                if (getLogOperationRequest.filterCriteria != null && getLogOperationRequest.filterCriteria.Count > 0)
                {
                    psFilter = moUtility.MakeFilterCondition(getLogOperationRequest.filterCriteria);

                    if (psFilter.Length > 0)
                    {
                        // Example: a condition "STATUS = 1" becomes " AND ( STATUS = 1 )", ready
                        // to be appended after the query's own conditions.
                        psFilter = " AND " + "( " + psFilter + " )";
                    }
                }

                poSQLCol = new Dictionary<string, string>();

                stringCol = new List<string>();
                stringCol.Add(objectID.ToString());
                stringCol.Add(objectTypeID.ToString());
                // The third value is always added, empty when there is no filter, so the template
                // always receives object id, object type and filter in that order.
                if (psFilter.Length > 0)
                {
                    stringCol.Add(psFilter);
                }
                else
                {
                    stringCol.Add(string.Empty);
                }

                // The LOG_OPERATION key names this statement in the collection; its SQL text comes
                // from the WrenchSecurity module's template set.
                poSQLCol.Add("LOG_OPERATION", CSQLManager.GetSQL(CEnumerator.Modules.WrenchSecurity,
                    CEnumerator.SQLID.sqlidGetLogOperation_001, stringCol));

                poResponse = new _WCF_Comm_DataContract.Utilities.DataResponse();
                // GetData runs each statement in poSQLCol and builds the response that is
                // returned.
                poResponse = (new CDBManager(ref this.moBaton)).GetData(poSQLCol, false);
                // Success status is set only after GetData has returned without throwing.
                this.moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Success;
            }
            catch (Exception Ex)
            {
                // The catch adds the unknown-error message with the exception text but leaves
                // ProcessStatus unchanged, and the response stays null when the error came before
                // GetData.
                stringCol2 = new List<string>();
                stringCol2.Add(Ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WrenchSecurity, 
                        CEnumerator.MessageID.msgGenericUnknowError, stringCol2));
            }
            finally
            {
                // Runs on every exit, including the early return for a null request, so the
                // diagnostics end marker is always written.
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                moDiagnostics = null;
                stringCol = null;
                stringCol2 = null;
                poSQLCol = null;
                moUtility = null;
            }

            return poResponse;
        }
        #endregion
    }
}
