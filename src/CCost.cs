using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Cost;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.Cost;
using Identifiers = Wrench_Shared.CEnumerator.Cost.Identifiers;

namespace PelvaNix
{
    public partial class CCost
    {
        private CBaton moBaton;

        /// <summary>
        /// Constructor for the cost module.
        /// </summary>
        /// <param name="roBaton">Shared baton object reference.</param>
        public CCost(ref CBaton roBaton)
        {
            this.moBaton = roBaton;
            return;
        }

        /// <summary>
        /// The API will fetch the next available id of the specifed.
        /// </summary>
        /// <param name="eIdentifierType">The CEnumerator.Cost.Identifiers type whose next available id you want to fetch.</param>
        /// <param name="iIdentifierCount">Optional parameter indicating the number of sequential id that are required.  Only the starting id is returned.  Defaults to 1.</param>
        /// <returns>Integer representing the next available id of the supplied identifier.  If a failure occurs, a NucleusException is thrown.</returns>
        public Int32 GetNextId(CEnumerator.Cost.Identifiers eIdentifierType, Int32 iIdentifierCount = 1)
        {
            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
            string sCounterCode = string.Empty;
            string sCountersTable = string.Empty;
            string sSql = string.Empty;
            List<string> osNotes = null;
            DataTable odtNextRow = null;
            Int32 iNextRow = -1;
            Int32 iSubKeyId = -1;
            Int32 iOutKeyId = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                CDBManager oDbManager = new CDBManager(ref this.moBaton);

                // A zero or negative count is treated as a request for a single id so the counter
                // is never moved backwards or left unchanged.
                if (iIdentifierCount <= 0) iIdentifierCount = 1;

                sCountersTable = "COUNTERS_COST";

                //Get the counter code that need to be updated
                if (eIdentifierType == Identifiers.COST_ID) sCounterCode = "NEXT_COST_ID";
                if (eIdentifierType == Identifiers.OPERATION_LOG_ID) sCounterCode = "NEXT_OPERATION_LOG_ID";
                if (eIdentifierType == Identifiers.BUDGET_DISTRIBUTION_DTL_ID) sCounterCode = "NEXT_BUDGET_DISTRIBUTION_DTL_ID";
                if (eIdentifierType == Identifiers.BASELINE_ID) sCounterCode = "NEXT_BASELINE_ID";
                if (eIdentifierType == Identifiers.CHANGE_REQUEST_DTL_ID) sCounterCode = "NEXT_CHANGE_REQUEST_DTL_ID";
                if (eIdentifierType == Identifiers.CHANGE_ORDER_DTL_ID) sCounterCode = "NEXT_CHANGE_ORDER_DTL_ID";
                if (eIdentifierType == Identifiers.COMMITMENT_INVOICE_ID) sCounterCode = "NEXT_COMMITMENT_INVOICE_ID";
                if (eIdentifierType == Identifiers.COMMITMENT_INVOICE_ATTACHMENT_ID) sCounterCode = "NEXT_COMMITMENT_INVOICE_ATTACHMENT_ID";
                if (eIdentifierType == Identifiers.COMMITMENT_ATTACHMENT_ID) sCounterCode = "NEXT_COMMITMENT_ATTACHMENT_ID";
                if (eIdentifierType == Identifiers.COMMITMENT_BOQ_ID) sCounterCode = "NEXT_COMMITMENT_BOQ_ID";

                osNotes = new List<string>();
                osNotes.Add(sCountersTable);
                osNotes.Add(sCounterCode);
                osNotes.Add(iIdentifierCount.ToString());
                sSql = CSQLManager.GetSQL(CEnumerator.Modules.COST
                    , 1035, osNotes);

                odtNextRow = new DataTable();
                // The counter is read and advanced outside any caller transaction, so a reserved
                // block is used up even if the caller later rolls back, leaving gaps in the
                // sequence.
                if (oDbManager.SQLOutOfTrans(sSql, ref odtNextRow) != CEnumerator.ReturnCode.SUCCESS)
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.COST, 26));

                if ((odtNextRow == null) || (odtNextRow.Rows.Count <= 0)) throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.COST, 32));
                // A value that does not parse leaves iNextRow at zero, so the block start goes
                // negative and the final id check turns the call into an error rather than a bad
                // id.
                Int32.TryParse(odtNextRow.Rows[0][0].ToString(), out iNextRow);

                // The counter query is taken to return the value after the block has been
                // reserved, so subtracting the count gives the first id of the block; with a count
                // of 3 and a returned 110, the ids handed out start at 107.
                iNextRow -= iIdentifierCount;

                // The server id must be positive because it becomes the leading digits of every
                // id; a zero or missing value would let ids from different servers collide.
                if (oDbManager.GetFieldValue("SYS_CONFIG", "NATIVE_SERVER_ID", ref iSubKeyId) == CEnumerator.ReturnCode.FAILED || iSubKeyId <= 0) throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.COST, 41));

                // The id is the server id, a literal zero, then the counter digits joined as text;
                // server 12 and row 107 give "120107" and so 120107. If the joined text is too
                // long for Int32 the parse fails and leaves zero, which the next check rejects.
                Int32.TryParse(iSubKeyId.ToString() + 0 + iNextRow, out iOutKeyId);

                if (iOutKeyId < 1) throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.COST, 200));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Normal);
                oDiag = null;
                sSql = null;
                osNotes = null;
                odtNextRow = null;
            }

            return iOutKeyId;
        }

        /// <summary>
        /// The log operation API will log the operation like Create/Modify/Delete or other operations of the specifed object and logg the details in operation log table.
        /// </summary>
        /// <param name="eOperation">The Wrench_Shared.CEnumerator.Cost.Operations type operation you want to log.</param>
        /// <param name="iObjectID">Int32 type object id will be the object on whch the operation took place.</param>
        /// <param name="sDescription">String descripton to log more details of the operation like oldvalue and new value.</param>
        /// <returns>Wrench_Shared.CEnumerator.ReturnCode representing Success(1) or failure(-1) of log operation.</returns>
        public ReturnCode LogOperation(CEnumerator.Cost.Operations eOperation, Int32 iObjectID, string sDescription)
        {
            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
            CTools oTools = null;
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.FAILED;
            DataSet oParameters = null;
            List<string> osInputs = null;
            string sSQL = string.Empty;
            Int32 iOperationLogId = 0;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // A non-positive object id records an error message and no log entry is written.
                if (iObjectID < 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CIRQUIT,
                        2), "", -1, -1, "", 1, null,
                        CEnumerator.MessageType.Error, null);

                    return eReturn;
                }

                //Instantiate the data base manager class to perform the DB operations.
                CDBManager oDBManager = new CDBManager(ref this.moBaton);
                //Instantiate the Tools class to use the date related methods.
                oTools = new CTools(ref this.moBaton);

                // A failure to get an id throws, and the catch below turns it into an error
                // message and a FAILED result, so no row is inserted.
                iOperationLogId = GetNextId(CEnumerator.Cost.Identifiers.OPERATION_LOG_ID);

                //Create and Add the Parameters to the Parameter Collection to log the operation.
                CSQLManager.MakeParm(ref oParameters, "OPERATION_LOG_ID", CEnumerator.DBManager.DataTypes.INTEGER, iOperationLogId.ToString(), CEnumerator.DBManager.DBOperators.NONE);
                CSQLManager.MakeParm(ref oParameters, "OPERATION_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, ((Int32)eOperation).ToString(), CEnumerator.DBManager.DBOperators.NONE);
                CSQLManager.MakeParm(ref oParameters, "OBJECT_ID", CEnumerator.DBManager.DataTypes.INTEGER, iObjectID.ToString(), CEnumerator.DBManager.DBOperators.NONE);
                CSQLManager.MakeParm(ref oParameters, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, ((Int32)CEnumerator.Objects.COST).ToString(), CEnumerator.DBManager.DBOperators.NONE);
                CSQLManager.MakeParm(ref oParameters, "USER_ID", CEnumerator.DBManager.DataTypes.INTEGER, this.moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.NONE);
                // The log time comes from CTools rather than the database, so entries reflect the
                // application server clock.
                CSQLManager.MakeParm(ref oParameters, "LOG_TIME", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(TimeAccuracy.Timestamp), CEnumerator.DBManager.DBOperators.NONE);
                CSQLManager.MakeParm(ref oParameters, "LOG_DESCRIPTION", CEnumerator.DBManager.DataTypes.TEXT, sDescription, CEnumerator.DBManager.DBOperators.NONE);
                CSQLManager.MakeParm(ref oParameters, "IP_ADDRESS", CEnumerator.DBManager.DataTypes.TEXT, this.moBaton.msWorkStationID.ToString(), CEnumerator.DBManager.DBOperators.NONE);

                //Get the insert sql for the operation log with the oParameters.
                sSQL = CSQLManager.GetSQL("COST_OPERATION_LOG", oParameters);

                //Execute the Sql for inserting the operation log entry with the Parameters. 
                if (oDBManager.ExecuteSQL(sSQL) != CEnumerator.ReturnCode.SUCCESS)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST,
                        26), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);

                    return eReturn;
                }

                eReturn = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception oEx)
            {
                osInputs = new List<string>();
                osInputs.Add(oEx.Message);

                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST
                    , 1, osInputs), "",
                    -1, -1, "", 1, null, CEnumerator.MessageType.Error);

                eReturn = CEnumerator.ReturnCode.FAILED;
            }

            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Normal);
                oDiag = null;
                oParameters = null;
                oTools = null;
                osInputs = null;
            }
            return eReturn;
        }

        /// <summary>
        /// Validates the details to ensure the Budget Line Item creation can proceed.  This method will make sure the specified Data Contract object has valid data to successfully create a Budget Line Item.
        /// </summary>
        /// <param name="oBudgetLineItemRequest">Wrench_DataContract.Cost.BudgetLineItem request object to confirm validity.</param>
        /// <returns>A Wrench_Shared.CEnumerator.ReturnCode value representing Success (a Budget Line Item can be created) or failure (there is some issue preventing the line item from being created).</returns>
        public ReturnCode ValidateCreateBudgetLineItem(BudgetLineItem oBudgetLineItemRequest)
        {
            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.FAILED;
            CDBManager oDBManager = null;
            DataSet oParameters = null;
            List<string> osInputs = null;
            Int32 iOrderStatus = -1;


            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                if (oBudgetLineItemRequest == null)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CIRQUIT,
                        2), "",
                        -1, -1, "", 1, null, CEnumerator.MessageType.Error);

                    return eReturn;
                }

                CUtility oUtility = new CUtility(ref this.moBaton);
                // ValidateInputData is expected to report its own messages, so none is added here
                // on failure.
                if (oUtility.ValidateInputData(oBudgetLineItemRequest) == ReturnCode.FAILED)
                {
                    return eReturn;
                }

                //CREATE AN OBJECT OF DIBDBMANAGER TO OBTAIN ACCESS TO ITS METHODS AND CONNECTION.

                oDBManager = new CDBManager(ref this.moBaton);

                oParameters = new DataSet();
                // ORDER_ID.Value throws when the order id is null; the catch below reports that as
                // a general error.
                CSQLManager.MakeParm(ref oParameters, "ORDER_ID", CEnumerator.DBManager.DataTypes.INTEGER, oBudgetLineItemRequest.ORDER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.NONE);

                if (oDBManager.GetFieldValue("ORDER_MASTER", "ORDER_STATUS", ref iOrderStatus, oParameters) != CEnumerator.ReturnCode.SUCCESS)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORDERS, 11), "",
                    -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return eReturn;
                }

                // An order status of 1 stops the item from being added, the order being taken as
                // not open.
                if (iOrderStatus == 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CIRQUIT,
                        33), "",
                        -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return eReturn;
                }

                //Perform security checks to ensure the user has sufficient access to create the cost object
                CSecurity oSecurity = new CSecurity(ref this.moBaton);

                // CheckSecurity returning zero means the user lacks COST_EDIT on this order; it is
                // passed the login name, not the user id.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.COST, oBudgetLineItemRequest.ORDER_ID.Value, CEnumerator.Cost.Security.COST_EDIT, this.moBaton.msLoginName, false) == 0)
                {
                    return eReturn;
                }
                //Check if the Budget Line item Id is already existing in DB for a 
                //particular order, throw exception if the Budget Line Item Is already existing.

                oParameters = new DataSet();
                CSQLManager.MakeParm(ref oParameters, "ORDER_ID", CEnumerator.DBManager.DataTypes.INTEGER, oBudgetLineItemRequest.ORDER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.NONE);
                CSQLManager.MakeParm(ref oParameters, "BUDGET_LINEITEM_NO", CEnumerator.DBManager.DataTypes.TEXT, oBudgetLineItemRequest.BUDGET_LINEITEM_NO.ToString(), CEnumerator.DBManager.DBOperators.NONE);


                // Uniqueness is per order: the same line item number may exist on another order.
                if (oDBManager.GetRowCount("COST_BUDGET_LINEITEM", "BUDGET_LINEITEM_ID", oParameters) > 0)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CIRQUIT,
                   11), "",
                   -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return eReturn;
                }

                //Check if the Cost Code Id is valid and exists in the DB, throw exception if the Cost Code Id is invalid.

                oParameters = new DataSet();
                CSQLManager.MakeParm(ref oParameters, "COST_CODE_ID", CEnumerator.DBManager.DataTypes.INTEGER, oBudgetLineItemRequest.COST_CODE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.NONE);

                if (oDBManager.GetRowCount("COST_CODE_MASTER", "COST_CODE_ID", oParameters) < 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CIRQUIT,
                      12), "",
                     -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return eReturn;
                }

                //Check if the Rule Set Id is valid and exists in the DB, throw exception if the Rule Set Id is invalid;
                //Continue with creating the new Budget Line Item with the input data.

                if (oBudgetLineItemRequest.RULE_SET_ID != null && oBudgetLineItemRequest.RULE_SET_ID > 0)
                {
                    oParameters = new DataSet();
                    CSQLManager.MakeParm(ref oParameters, "RULE_SET_ID", CEnumerator.DBManager.DataTypes.INTEGER, oBudgetLineItemRequest.RULE_SET_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.NONE);

                    if (oDBManager.GetRowCount("ORDER_RULE_SET_MSTR", "RULE_SET_ID", oParameters) < 1)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CIRQUIT,
                          13), "",
                         -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                        return eReturn;
                    }
                }


                eReturn = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception oEx)
            {
                osInputs = new List<string>();
                osInputs.Add(oEx.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CIRQUIT, 1, osInputs), "",
                       -1, -1, "", 1, null, CEnumerator.MessageType.Error);
            }

            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Normal);
                oDiag = null;
                oDBManager = null;
                osInputs = null;
                oParameters = null;
            }

            return eReturn;
        }


    }
}
