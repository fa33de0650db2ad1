/*
 * Reads a part's revision history, reserves blocks of id numbers from shared counters, and writes
 * entries to the part operation log. GetPartRevisionHistory resolves a part, revision and plant
 * row, runs one batched query per requested section, then merges the part and part-plant custom
 * properties into the result before converting it to a DataResponse. LogOperation calls GetNextId
 * to get the new log row's key, then inserts a PART_OPERATION_LOG row. All three methods report
 * through the shared moBaton message list, and each wraps its work in BeginModule/EndModule
 * diagnostics.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_DataContract;
using System.Xml.Serialization;
using Part = Wrench_DataContract.Part;
using Utilities = Wrench_DataContract.Utilities;


namespace PelvaNix
{
    #region Class Structure

    public partial class CPart
    {
        #region  GetPartRevisionHistory

        /// <summary>
        /// Builds the part's revision data as named tables in one DataSet and returns it as a
        /// DataResponse. On a handled failure it adds a message, sets ProcessStatus to Warning and
        /// returns a response that carries only the caller's token.
        /// </summary>
        public Utilities.DataResponse GetPartRevisionHistory(Part.GetPartDetails roGetPartDetails)
        {
            CDiagnostics loDiag = null;
            CDBManager loDb = new CDBManager(ref moBaton);
            CCustomProperties loCP = new CCustomProperties(ref moBaton);
            CUtility loUtil = new CUtility(ref moBaton);
            CSecurity loSec = new CSecurity(ref moBaton);
            Utilities.DataResponse loRetVal = new Utilities.DataResponse();
            DataSet loRetDS = null;
            DataSet loDS = null;
            DataSet loCPDS = null;
            List<string> loSQLParms = null;
            List<string> loMsgParms = null;
            List<string> loTableNames = null;
            bool lbSingleRev = false;
            int liPartId = -1;
            int liRevNo = -1;
            int liVendorId = -1;
            int liPCNId = -1;

            try
            {
                loDiag = new CDiagnostics(ref moBaton);
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginModule);

                // The token is copied before any check, so every early return below still carries
                // it.
                loRetVal.Token = roGetPartDetails.Token;
                loDb = new CDBManager(ref moBaton);

                // A PART_ID of zero passes this check; only negative ids are rejected here, with
                // message 2.
                if(roGetPartDetails.PART_ID < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Warning, null);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Warning;
                    return loRetVal;
                }

                liPartId = roGetPartDetails.PART_ID;

                // When no revision is given, the revision is read from PART_MASTER_REV. A supplied
                // revision is copied into liRevNo for the queries below.
                if (roGetPartDetails.INT_REV_NO == null || roGetPartDetails.INT_REV_NO < 0)
                {
                    loDS = new DataSet();
                    CSQLManager.MakeParm(ref loDS, "PART_ID", CEnumerator.DBManager.DataTypes.Number, liPartId.ToString(), CEnumerator.DBManager.DBOperators.Equal); ;
                    // A part with no PART_MASTER_REV row for this PART_ID stops here with message
                    // 57.
                    if (loDb.GetFieldValue("PART_MASTER_REV", "INT_REV_NO", ref liRevNo, loDS) != CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 57), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Warning, null);
                        moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Warning;
                        return loRetVal;
                    }
                }
                else
                {
                    liRevNo = (int)roGetPartDetails.INT_REV_NO;
                }

                loDS = new DataSet();
                CSQLManager.MakeParm(ref loDS, "PART_ID", CEnumerator.DBManager.DataTypes.Number, liPartId.ToString(), CEnumerator.DBManager.DBOperators.Equal); ;
                // A part without a PART_MASTER row stops here with message 57, before the security
                // check is reached.
                if (loDb.GetFieldValue("PART_MASTER", "GENO_KEY", ref liVendorId, loDS) != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 57), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Warning, null);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Warning;
                    return loRetVal;
                }

                // A denied PartsView check sets the Warning status but adds no message of its own.
                if (loSec.CheckSecurity<CEnumerator.Part.Security>(CEnumerator.Objects.PART, liPartId, CEnumerator.Part.Security.PartsView, moBaton.msLoginName) != CEnumerator.SecurityAccess.Granted)
                {
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Warning;
                    return loRetVal;
                }

                loDS = new DataSet();
                CSQLManager.MakeParm(ref loDS, "PART_ID", CEnumerator.DBManager.DataTypes.Number, liPartId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref loDS, "PLANT_ID", CEnumerator.DBManager.DataTypes.Number, miPlantId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // The part-plant row for this part and the session plant gives liPCNId, which the
                // second merge loop uses as the object id for plant attributes; a missing row
                // stops here with message 72.
                if (loDb.GetFieldValue("PART_PLANTS", "PART_PLANT_ID", ref liPCNId, loDS) != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 72), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Warning, null);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Warning;
                    return loRetVal;
                }

                // An empty or missing property list means both sections are fetched. Putting an
                // empty list in its place keeps the Contains calls below from running against
                // null.
                if (roGetPartDetails.PartProperty == null || roGetPartDetails.PartProperty.Count < 1)
                {
                    lbSingleRev = true;
                    roGetPartDetails.PartProperty = new List<int>();
                }
                loSQLParms = new List<string>();
                loTableNames = new List<string>();
               
                // Each selected section appends its table name and its SQL at the same position in
                // the two lists. The names are later matched to the result tables by that
                // position.
                if (roGetPartDetails.PartProperty.Contains((int)CEnumerator.Part.GetRevisionDetails.RevDetails) || lbSingleRev)
                {
                    loMsgParms = new List<string>();
                    loMsgParms.Add(liPartId.ToString());
                    loMsgParms.Add(liRevNo.ToString());

                    loTableNames.Add("PART_RevDetails");
                    // SQL template 35 is filled with the part id and the resolved revision number,
                    // in that order; template 36 below takes the same two values.
                    loSQLParms.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 35, loMsgParms));
                }

                if (roGetPartDetails.PartProperty.Contains((int)CEnumerator.Part.GetRevisionDetails.RevDocDetails) || lbSingleRev)
                {
                    loMsgParms = new List<string>();
                    loMsgParms.Add(liPartId.ToString());
                    loMsgParms.Add(liRevNo.ToString());

                    loTableNames.Add("PART_RevDocDetails");
                    loSQLParms.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 36, loMsgParms));
                }

                // All queued statements run in one GetData call, which returns one DataSet.
                loRetDS = loDb.GetData(loSQLParms);

                // The result must hold at least as many tables as were requested, and the first
                // table must have a row; otherwise message 57 is returned.
                if (loRetDS == null || loRetDS.Tables.Count < loTableNames.Count || loRetDS.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 57), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Warning, null);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Warning;
                    return loRetVal;
                }

                for (int loIndex = 0; loIndex < loTableNames.Count; loIndex++)
                {
                    // Names follow the order of the requests. If only RevDocDetails was asked for,
                    // table 0 becomes PART_RevDocDetails.
                    loRetDS.Tables[loIndex].TableName = loTableNames[loIndex];
                }

                // The first table drives this loop, whichever section came first. Each row's
                // INT_REV_NO selects the part's custom properties for that revision; a value that
                // does not parse leaves liRevNo at 0.
                for (int liRow = 0; liRow < loRetDS.Tables[0].Rows.Count; liRow++)
                {
                    int.TryParse(loRetDS.Tables[0].Rows[liRow]["INT_REV_NO"].ToString(), out liRevNo);
                    // This compares against ReturnCode.Successful, not ReturnCode.Success; a
                    // failure for any revision stops the whole call with message 58.
                    if (loCP.GetCustomProperties(CEnumerator.Objects.PART, liPartId, liRevNo, ref loCPDS) != CEnumerator.ReturnCode.Successful)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 58), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Warning, null);
                        moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Warning;
                        return loRetVal;
                    }
                    // Every revision's result gets the same table name, so DataSet.Merge matches
                    // the tables by that name and collects all rows under Part_CustomProperty.
                    loCPDS.Tables[0].TableName = "Part_CustomProperty";
                    loRetDS.Merge(loCPDS);
                    // Clearing the reference makes the next GetCustomProperties call fill a new
                    // DataSet instead of the one already merged.
                    loCPDS = null;
                }

                // Plant attributes are read with revision -1 for the part-plant object, so each
                // row of the first table triggers the same lookup. The liPCNId > 0 guard skips the
                // lookup when no positive plant row id was found.
                for (int liRow = 0; liRow < loRetDS.Tables[0].Rows.Count; liRow++)
                {
                    int.TryParse(loRetDS.Tables[0].Rows[liRow]["INT_REV_NO"].ToString(), out liRevNo);

                    if (liPCNId > 0 && loCP.GetCustomProperties(CEnumerator.Objects.PART_PLANT, liPCNId, -1, ref loCPDS) != CEnumerator.ReturnCode.Successful)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 59), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Warning, null);
                        moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Warning;
                        return loRetVal;
                    }
                    // The rename is guarded, because the lookup can return a DataSet with no
                    // tables.
                    if(loCPDS != null && loCPDS.Tables.Count > 0)
                    { 
                        loCPDS.Tables[0].TableName = "Part_Plant_Attributes";
                    }
                    loRetDS.Merge(loCPDS);
                }

                // The conversion yields a new response object, so the token is set on it again.
                loRetVal = loUtil.ConvertDataSetToDataResponse(loRetDS);
                loRetVal.Token = roGetPartDetails.Token;
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // An unexpected exception is recorded as message 1 with the exception text.
                // ProcessStatus is not changed here, and the method returns whatever loRetVal held
                // at that point.
                loMsgParms = new List<string>();
                loMsgParms.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, loMsgParms), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Warning, null);
            }
            finally
            {
            
                // This runs after every return above, so each exit logs EndModule.
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndModule);
                loDiag = null;
                loUtil = null;
                loDb = null;
                loDS = null;
                loMsgParms = null;
                loTableNames = null;
                loCP = null;
                loUtil = null;
                loSec = null;
            }
            return loRetVal;
        }
        #endregion

        #region GetNextId
        /// <summary>
        /// Reserves iIdentifierCount consecutive values from the chosen SYS_COUNTERS column and
        /// returns the first one, with the native server id and a 0 digit placed in front. Failures
        /// are thrown to the caller, because the method has no catch.
        /// </summary>
        public int GetNextId(CEnumerator.Part.Identifiers eIdentifiers, int iIdentifierCount = 1)
        {
            CDiagnostics loDiag = null;
            CDBManager loDb = new CDBManager(ref moBaton);
            List<string> lsMessage;
            DataTable loRetVal = null;
            string tsSQL = String.Empty;
            string lsTableName = String.Empty;
            string lsFieldName = String.Empty;
            int liCurrentId = -1;
            int liNextId = -1;
            int liNativeServerId = -1;

            try
            {
                loDiag = new CDiagnostics(ref moBaton);
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginModule);

                // A zero or negative count is treated as a request for one id.
                if (iIdentifierCount <= 0)
                    iIdentifierCount = 1;

                lsTableName = "SYS_COUNTERS";

                // The identifier selects the counter column; the table is always SYS_COUNTERS.
                if (eIdentifiers == CEnumerator.Part.Identifiers.PartId)
                    lsFieldName = "NEXT_PART_ID";

                if (eIdentifiers == CEnumerator.Part.Identifiers.PartDocId)
                    lsFieldName = "NEXT_PART_DOC_ID";

                if (eIdentifiers == CEnumerator.Part.Identifiers.PartPlantId)
                    lsFieldName = "NEXT_PART_PLANT_ID";

                if (eIdentifiers == CEnumerator.Part.Identifiers.LogOperationId)
                    lsFieldName = "NEXT_LOG_OPERATION_ID";

                lsMessage = new List<string>();
                lsMessage.Add(lsTableName);
                lsMessage.Add(lsFieldName);
                lsMessage.Add(iIdentifierCount.ToString());
                // Template 1035 takes the table, the column and the block size, in that order. The
                // statement runs through SQLOutOfTrans and must return a row; the first cell is
                // the counter value.
                tsSQL = CSQLManager.GetSQL(CEnumerator.Modules.PART, 1035, lsMessage);

                loRetVal = new DataTable();
                if (loDb.SQLOutOfTrans(tsSQL, ref loRetVal) != CEnumerator.ReturnCode.Success)
                    throw new Exception((string)CMsgManager.GetMessage(CEnumerator.Modules.PART, 26));

                if (loRetVal == null || loRetVal.Rows.Count <= 0)
                    throw new Exception((string)CMsgManager.GetMessage(CEnumerator.Modules.PART, 32));

                int.TryParse(loRetVal.Rows[0][0].ToString(), out liCurrentId);

                // Subtracting the count turns the returned value into the first id of the reserved
                // block. For example, a returned 105 with a count of 5 gives 100.
                liCurrentId = liCurrentId - iIdentifierCount;
                // Both an Error result and a missing or non-positive server id raise message 41.
                if (loDb.GetFieldValue("SYS_CONFIG", "NATIVE_SERVER_ID", ref liNativeServerId) == CEnumerator.ReturnCode.Error || liNativeServerId <= 0)
                    throw new Exception((string)CMsgManager.GetMessage(CEnumerator.Modules.PART, 41));

                // The id is built as text and then parsed. Server id 3 and counter 100 give "3" +
                // "0" + "100" = "30100", so 30100. A result past int's range, or a negative
                // counter such as "30-5", fails to parse and leaves 0.
                int.TryParse(liNativeServerId.ToString() + 0 + liCurrentId, out liNextId);

                // Any id below 1, including a failed parse, raises NucleusException with message
                // 200.
                if (liNextId < 1)
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.PART, 200));
            }
            finally
            {
                // The null check keeps the finally block from failing when the diagnostics object
                // was never created.
                if (loDiag != null)
                    loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndModule);
                loDiag = null;
                loRetVal = null;
            }
            return liNextId;
        }
        #endregion

        #region LogOperation
        /// <summary>
        /// Writes one PART_OPERATION_LOG row for an operation on an object and revision. It returns
        /// ReturnCode.Successful on success, and ReturnCode.Error on an execute failure or any
        /// exception.
        /// </summary>
        public CEnumerator.ReturnCode LogOperation(CEnumerator.Part.LogOperations eOperation, int iObjectId, int iRevisionNo, string sDescription)
        {
            CDiagnostics loDiag = null;
            CDBManager loDb = new CDBManager(ref moBaton);
            CTools loTools = new CTools(ref moBaton);
            CEnumerator.ReturnCode leRetVal = CEnumerator.ReturnCode.Error;
            DataSet loSourceDS;
            string tsSQL = string.Empty;
            string tsIpAddress = string.Empty;
            int liLogOpId = -1;

            try
            {
                loDiag = new CDiagnostics(ref moBaton);
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginModule);
                loSourceDS = new DataSet();

                // The workstation id is read in its own try, so any exception there leaves the
                // IP_ADDRESS value empty and the log row is still written.
                try
                {
                    tsIpAddress = moBaton.msWorkStationID;
                }
                catch { }

                // GetNextId throws when it fails; the outer catch turns that into a message and an
                // Error return, and no row is written.
                liLogOpId = GetNextId(CEnumerator.Part.Identifiers.LogOperationId);
                CSQLManager.MakeParm(ref loSourceDS, "LOG_OPERATION_ID", CEnumerator.DBManager.DataTypes.Number, liLogOpId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref loSourceDS, "OPERATION_TYPE", CEnumerator.DBManager.DataTypes.Number, Convert.ToString((int)eOperation), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref loSourceDS, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Number, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref loSourceDS, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.Text, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                // LOG_TIME comes from GetDate with seconds accuracy and the yyyyMMdd custom
                // format.
                CSQLManager.MakeParm(ref loSourceDS, "LOG_TIME", CEnumerator.DBManager.DataTypes.DateTime, loTools.GetDate(CEnumerator.TimeAccuracy.Seconds, false, CEnumerator.Utilities.CustomDateFormat.yyyyMMdd), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref loSourceDS, "DESCRIPTION", CEnumerator.DBManager.DataTypes.Text, sDescription, CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref loSourceDS, "INT_REV_NO", CEnumerator.DBManager.DataTypes.Number, iRevisionNo.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref loSourceDS, "IP_ADDRESS", CEnumerator.DBManager.DataTypes.Text, tsIpAddress.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                // The statement is built from the table name and the parameter rows collected
                // above.
                tsSQL = CSQLManager.GetSQL("PART_OPERATION_LOG", loSourceDS);

                if (loDb.ExecuteSQL(tsSQL) != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PART, 26),
                                          "", -1, -1, "", 1, null,
                                          CEnumerator.MessageType.Error, null,
                                          CEnumerator.ReturnCode.Error, null);
                    // Returning here still runs the finally block, which logs EndModule.
                    return leRetVal;
                }
                leRetVal = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception ex)
            {
                // The exception text is added as a plain message; leRetVal stays Error and
                // ProcessStatus is not touched.
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                // This is reached after both the normal path and the early return above.
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndModule);
                loDiag = null;
                loDb = null;
                loSourceDS = null;
                loTools = null;
            }
            return leRetVal;
        }
        #endregion
    }
    #endregion
}
