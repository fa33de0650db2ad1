/*
 * Manages bill-of-quantity headers through a shared CBaton. It reserves server-prefixed IDs from a
 * counters table, inserts a revision-0 header, and reads a header by BOQ id or by order
 * specialisation id. CreateBOQ validates the header, calls GetNextId for its key, builds and
 * executes one insert, and then logs the operation. GetBOQDetails resolves the BOQ id, checks view
 * security, and returns the rows from a live-entity query. Failures are reported through
 * moBaton.Messages or through thrown NucleusExceptions, and each method brackets its work with
 * FUNCTION_IN and FUNCTION_OUT diagnostics.
 */
#region NameSpaces

using System;
using System.Data;
using System.Collections.Generic;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_SQLBank;
using Wrench_MessageBank;

#endregion

namespace PelvaNix
{
    public partial class CBillOfQuantity
    {
        #region Inits

        /// <summary>
        /// Caller's context, shared by every helper this class constructs, so user id, login name
        /// and the message list are the same across all calls.
        /// </summary>
        private CBaton moBaton;

        /// <summary>
        /// Stores the caller's baton so that every method and helper built here works against the
        /// same messages and user context.
        /// </summary>
        public CBillOfQuantity(ref CBaton roBaton)
        {
            moBaton = roBaton;
        }
        #endregion

        #region Other Functions

        /// <summary>
        /// Gets the next ID for the object that is specified.
        /// Defaults as 1 for count since in this module, we have few counters as we do not have an ownership
        /// to the count counter and this will be difficult to maintain locks in the DB
        /// </summary>
        /// <param name="eIdentifiers">Object for which the ID is reserved</param>
        /// <param name="iIdentifierCount">Number of IDs to reserve</param>
        /// <returns>The generated ID</returns>
        public int GetNextId(CEnumerator.BillOfQuantity.Identifiers eIdentifiers, int iIdentifierCount = 1)
        {
            CDiagnostics oDG = new CDiagnostics(ref moBaton);
            CDBManager oDBM;
            DataTable oDT = new DataTable();
            List<string> lsValues = null;
            string sSQL = string.Empty;
            string sSQLTotal = string.Empty;
            string sSQLSuffix = string.Empty;
            string sCounter = string.Empty;
            string sCountersTable = string.Empty;
            int iRetrievedId = (int)CEnumerator.ReturnCode.INIT_FAIL;
            int iServerId = (int)CEnumerator.ReturnCode.INIT_FAIL;
            int iNextIdentifier = (int)CEnumerator.ReturnCode.INIT_FAIL;

            try
            {
                oDG.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FUNCTION_IN);

                oDBM = new CDBManager(ref moBaton);

                // A count of zero or below falls back to reserving a single ID, so the subtraction
                // below always steps back by at least one.
                if (iIdentifierCount <= 0)
                {
                    iIdentifierCount = 1;
                }

                // All four identifier kinds draw from this one counters table; only the counter
                // column named in sCounter differs.
                sCountersTable = "COUNTERS_BOQ";


                // An identifier outside these four branches leaves sCounter as an empty string,
                // and that empty string is still placed into the SQL template values.
                if (eIdentifiers == CEnumerator.BillOfQuantity.Identifiers.BILL_OF_QUANTITY)
                {
                    sCounter = CConstant.Counters.NEXT_BOQ_ID;
                }
                else if (eIdentifiers == CEnumerator.BillOfQuantity.Identifiers.BILL_OF_QUANTITY_ITEM)
                {
                    sCounter = CConstant.Counters.NEXT_BOQ_ITEM_ID;
                }
                else if (eIdentifiers == CEnumerator.BillOfQuantity.Identifiers.BILL_OF_QUANTITY_REVISION)
                {
                    sCounter = CConstant.Counters.NEXT_BOQ_REV_ID;
                }
                else if (eIdentifiers == CEnumerator.BillOfQuantity.Identifiers.OPERATION_LOG)
                {
                    sCounter = CConstant.Counters.NEXT_OPERATION_LOG_ID;
                }
                // Template values are positional: the table name first, then the counter column,
                // then how many IDs to reserve.
                lsValues = new List<string>();
                lsValues.Add(sCountersTable);
                lsValues.Add(sCounter);
                lsValues.Add(iIdentifierCount.ToString());
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BillOfQuantity, CEnumerator.BillOfQuantity.SQLs.GET_NEXT_BOQ_IDS_SEQUENCE, lsValues);

                oDT = new DataTable();

                //Retrieve the next counter dynamically and be assure of it being unique
                if (oDBM.SQLOutOfTrans(sSQL, ref oDT) != CEnumerator.ReturnCode.SUCCESS)
                {
                    //Failed to get Next Id for the BOQ counter
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BillOfQuantity, CEnumerator.BillOfQuantity.Messages.SQL_RETRIEVAL_FAILED, null, 1));
                }

                //Check data
                if (oDT == null || oDT.Rows.Count <= 0) {
                    // Reached when the counter query returns no rows; GetNextId does not catch its
                    // own exceptions, so callers receive these throws.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BillOfQuantity, CEnumerator.BillOfQuantity.Messages.ID_RETRIEVAL_FAILED, null, 1));
                }

                // Reads the first column of the first row; if the text does not parse, TryParse
                // leaves iNextIdentifier at 0.
                int.TryParse(oDT.Rows[0][0].ToString(), out iNextIdentifier);
                
                // Treats the returned value as the counter after the reservation was added. For
                // example, reserving 3 when the query returns 53 gives 50.
                iNextIdentifier = iNextIdentifier - iIdentifierCount;//The first of the reserved IDs

                //Get native server Id for prefix
                if ((int)oDBM.GetFieldValue("SYS_CONFIG", CConstant.SystemConfigurationTable.NATIVE_SERVER_ID, ref iServerId) == CConstant.Generic.FAIL || iServerId <= 0)
                {
                    //Failed to get Native Server ID
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BillOfQuantity, CEnumerator.BillOfQuantity.Messages.DATA_FIELD_VALUE_NOT_SET, null, 1));
                }

                //Append server number (as 10s, 100, or 1000s since this could go beyond 9 still)
                int.TryParse(iServerId + "0" + iNextIdentifier, out iRetrievedId);

                // The ID is built by joining digits as text, server id then "0" then the counter:
                // server 2 with counter 50 becomes "2050", which is 2050. A negative counter such
                // as -1 gives "20-1", and text above int.MaxValue also fails to parse; both leave
                // iRetrievedId at 0, which this check rejects.
                if (iRetrievedId < 1)
                {
                    //Failed to get ID as the value is illegitimate
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BillOfQuantity, CEnumerator.BillOfQuantity.Messages.BAD_ID_GENERATED, null, 1));
                }
            }
            finally
            {
                // Runs whether the method returns or throws, so FUNCTION_OUT is always recorded,
                // while any exception still propagates to the caller.
                oDG.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FUNCTION_OUT);

                oDG = null;
                oDT = null;
                lsValues = null;
            }
            // Only reached when nothing was thrown, so the value has passed the positive check
            // above.
            return iRetrievedId;
        }

        /// <summary>
        /// Will create the BOQ header/Version 0
        /// </summary>
        /// <param name="obOQHdr">BOQ header to create</param>
        /// <returns>Return code of the creation</returns>
        public CEnumerator.ReturnCode CreateBOQ(Wrench_DataContract.BillOfQuantity.BOQHdr obOQHdr)
        {
            // Starts as FAIL, so a validation failure or a caught exception leaves a failure code
            // to return.
            var xiReturnCode = (CEnumerator.ReturnCode)CConstant.Generic.FAIL;
            // Every header created here is written with internal revision number 0.
            var xiBOQRevNo = 0;//Always First Revision

            CDiagnostics oDG = new CDiagnostics(ref moBaton);
            CDBManager oDBM = null;
            CTools oTools = new CTools(ref moBaton);
            DataSet oDS = null;

            List<string> loDeleteErrorList = new List<string>();
            List<string> loAssociatedObjectsList = new List<string>();
            var loSQLs = new List<string>();
            int liBOQId = -1;
            string sMessage = string.Empty;

            try
            {
                oDG.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FUNCTION_IN);
                //Get a DB Manager object
                oDBM = new CDBManager(ref moBaton);

                //Validate entire BOQ
                if (ValidateCreateBOQ(obOQHdr) != CEnumerator.ReturnCode.SUCCESS)
                {
                    //Messages are already created in validation functions
                    return xiReturnCode;
                }

                //Get the next BOQ counter
                liBOQId = GetNextId(CEnumerator.BillOfQuantity.Identifiers.BILL_OF_QUANTITY, 1);

                //Create BOQ 0 HDR
                //Create parm list
                oDS = new DataSet();
                // Each MakeParm call appends a column, type, value and operator entry to oDS;
                // GetSQL then turns the whole set into the insert for BOQ_HDR.
                CSQLManager.MakeParm(ref oDS, CConstant.BOQHeaderTable.BOQ_ID, CEnumerator.DBManager.DataTypes.Id, liBOQId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                // ORDER_ID is read through .Value, which throws if it holds no value; that
                // exception is caught below and reported as an insert exception.
                CSQLManager.MakeParm(ref oDS, CConstant.BOQHeaderTable.ORDER_ID, CEnumerator.DBManager.DataTypes.Id, obOQHdr.ORDER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref oDS, CConstant.BOQHeaderTable.ORDER_SPECIALISATION_ID, CEnumerator.DBManager.DataTypes.Id, obOQHdr.ORDER_SPECIALISATION_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref oDS, CConstant.BOQHeaderTable.INT_REV_NO, CEnumerator.DBManager.DataTypes.Id, xiBOQRevNo.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                // The creator comes from the baton's user id, and the creation date comes from
                // CTools.GetDate as text.
                CSQLManager.MakeParm(ref oDS, CConstant.BOQHeaderTable.CREATED_BY, CEnumerator.DBManager.DataTypes.Id, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref oDS, CConstant.BOQHeaderTable.CREATED_ON, CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(), CEnumerator.DBManager.DBOperators.Equals);

                //Create SQL and add to the list of SQLs
                loSQLs.Add(CSQLManager.GetSQL("BOQ_HDR", oDS));

                //Commit / execute transaction
                if (loSQLs.Count > 0)
                {
                    //Process with Execution
                    xiReturnCode = oDBM.ExecuteSQL(loSQLs);
                }

                // The operation is logged only after the insert executes successfully, with the
                // new BOQ id and the initial revision constant.
                if (xiReturnCode == CEnumerator.ReturnCode.SUCCESS)
                {
                    sMessage = " BOQ Header created.";
                    LogOperation(CEnumerator.BillOfQuantity.Operations.CREATE_BOQ, liBOQId, CConstant.Generic.FAIL, CConstant.Revision.INITIAL_BOQ_REV_NO, sMessage);

                    xiReturnCode = CEnumerator.ReturnCode.SUCCESS;
                }
            }
            catch (Exception e)
            {
                // The exception text becomes the single parameter of the insert-exception message.
                // The return code is left as it stands, so an exception thrown by LogOperation
                // after a successful execute still returns SUCCESS.
                loDeleteErrorList = new List<string>() { e.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities_Database, CEnumerator.Utilities_Database.Messages.EXCEPTION_INSERT, loDeleteErrorList), "", -1, -1, "", 1);
            }
            finally
            {
                // Diagnostics close on every path, including the early return after failed
                // validation.
                oDG.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FUNCTION_OUT);

                oDG = null;
                oDBM = null;
                oTools = null;
                loDeleteErrorList = null;
                loAssociatedObjectsList = null;
                loSQLs = null;
                oDS = null;
            }
            return xiReturnCode;
        }


        /// <summary>
        /// Returns BOQ header rows for a request that identifies the BOQ either directly or through
        /// its order specialisation. An invalid request or denied access returns the empty response
        /// created at the start.
        /// </summary>
        public Wrench_DataContract.Utilities.DataResponse GetBOQDetails(Wrench_DataContract.Utilities.DataRequest oDataRequest)
        {
            CDiagnostics oDG = new CDiagnostics(ref moBaton);
            CDBManager oDBM = new CDBManager(ref moBaton);
            CUtility oCU = new CUtility(ref moBaton);
            Wrench_DataContract.Utilities.DataResponse oResp = new Wrench_DataContract.Utilities.DataResponse();
            DataSet oParamDS = null;
            List<string> loErrorDetails = null;
            List<string> loValues = null;
            Dictionary<string, string> loSQLs = null;
            string strCondition = string.Empty;
            string strProspectCondition = string.Empty;
            string loPipedValues = string.Empty;
            int intOrdID = -1;
            int intBOQID = -1;

            try
            {
                oDG.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FUNCTION_IN);

                if (oDataRequest == null)
                {
                    //Invalid Request
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities_Database, CEnumerator.Utilities_Database.Messages.REQUEST_NOT_VALID));
                    // A null request is flagged as ERROR before any property is read.
                    moBaton.Messages.ProcessStatus = CConstant.Status.ERROR;
                    return oResp;
                }

                //Get the BOQ Id and the Order Specialisation Id from the object properties
                for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
                {
                    // Property names are matched case-insensitively by upper-casing them. A value
                    // counts only if it is boxed as int or long, so a string such as "5" is
                    // ignored, and if a property appears twice the later entry wins.
                    if (oDataRequest.objectProperties[i].PROPERTY is string
                      && ((oDataRequest.objectProperties[i].PROPERTY as string).ToUpper() == CConstant.BOQHeaderTable.BOQ_ID))
                    {
                        if (oDataRequest.objectProperties[i].PROPERTY_VALUE is long || oDataRequest.objectProperties[i].PROPERTY_VALUE is int)
                        {
                            // Convert.ToInt32 throws OverflowException for a long outside int
                            // range; that exception is caught below.
                            intBOQID = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                        }
                    }
                    if (oDataRequest.objectProperties[i].PROPERTY is string
                      && ((oDataRequest.objectProperties[i].PROPERTY as string).ToUpper() == CConstant.BOQHeaderTable.ORDER_SPECIALISATION_ID))
                    {
                        if (oDataRequest.objectProperties[i].PROPERTY_VALUE is long || oDataRequest.objectProperties[i].PROPERTY_VALUE is int)
                        {
                            intOrdID = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                        }
                    }
                }
                // At least one of the two ids must be positive for the request to proceed.
                if (intBOQID < 1 && intOrdID < 1)
                {
                    //Invalid ID 
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities_Database, CEnumerator.Utilities_Database.Messages.REQUEST_NOT_VALID));
                    moBaton.Messages.ProcessStatus = CConstant.Status.ERROR;
                    return oResp;
                }

                // A directly supplied BOQ id takes precedence; the order specialisation id is used
                // to look up a BOQ id only when no BOQ id was given.
                if (intOrdID >= 1 && intBOQID < 1)
                {
                    oParamDS = new DataSet();
                    CSQLManager.MakeParm(ref oParamDS, CConstant.BOQHeaderTable.ORDER_SPECIALISATION_ID, CEnumerator.DBManager.DataTypes.Id, intOrdID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    oDBM.GetFieldValue("BOQ_HDR", CConstant.BOQHeaderTable.BOQ_ID, ref intBOQID, oParamDS);
                }

                //Security
                CSecurity oSecurity = new CSecurity(ref moBaton);
                // Requires VIEW access for the resolved BOQ id under the baton's login. Denial
                // returns the empty response without setting ProcessStatus here.
                if (oSecurity.CheckSecurity<CEnumerator.BillOfQuantity.Security>(CEnumerator.Objects.BillOfQuantity, intBOQID, CEnumerator.BillOfQuantity.Security.VIEW, moBaton.msLoginName) != CEnumerator.SecurityAccess.GRANTED)
                {
                    return oResp;
                }

                //Any other filter criteria to be added? Include as AND conditions
                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    // Extra filters are AND-ed inside parentheses so that OR terms cannot widen
                    // the BOQ id match. For example, "A OR B" becomes " AND ( A OR B )".
                    strCondition = oCU.MakeFilterCondition(oDataRequest.filterCriteria);
                    if (strCondition.Length > 0)
                    {
                        strCondition = " AND " + "( " + strCondition + " )";
                    }
                }

                //Getting data from BOQ HDR table
                loSQLs = new Dictionary<string, string>();
                //Deflect a 'Where not deleted condition'
                loValues = new List<string>();
                // The LIVE_ENTITY template takes the BOQ id first and then the optional extra
                // condition, which is empty when no filters were sent.
                loValues.Add(intBOQID.ToString());
                loValues.Add(strCondition);
                //attach a 'where condition'
                loSQLs.Add("BOQ_HDR", CSQLManager.GetSQL(CEnumerator.Modules.Utilities_Database, CEnumerator.Utilities_Database.SQLs.LIVE_ENTITY, loValues));

                // The dictionary is keyed by table name, so the response holds the header query's
                // result under BOQ_HDR.
                oResp = oDBM.GetData(loSQLs);

                // SUCCESS is set only once GetData has returned without throwing.
                moBaton.Messages.ProcessStatus = CConstant.Status.SUCCESS;
            }

            catch (Exception ex)
            {
                // On an exception the response keeps whatever was last assigned, and ProcessStatus
                // is not changed in this handler.
                loErrorDetails = new List<string>() { ex.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities_Database, CEnumerator.Utilities_Database.Messages.EXCEPTION_INSERT, loErrorDetails));
            }
            finally
            {
                // Diagnostics close on every path, including the early returns for invalid
                // requests and denied access.
                oDG.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FUNCTION_OUT);
                oDG = null;
                oDBM = null;
                loErrorDetails = null;
                loValues = null;
                loSQLs = null;
                oCU = null;
            }
            // Returns a response object on every path, never null, even when it is empty.
            return oResp;
        }
        #endregion
    }
}
