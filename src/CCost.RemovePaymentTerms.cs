/*
 * Removes a cost payment term and reads its payment details, with both paths driven by the
 * PAYMENT_TERM_ID carried in the request. RemovePaymentTerms first calls
 * ValidateRemovePaymentTerms, which loads the term's row, rejects invoice-type terms and checks
 * COST_EDIT access on the owning contract or job. Only when that returns SuccessWithData does
 * removal read the parent link and description, build a list of SQL statements and hand them to
 * ExecuteSQL in one call. GetPaymentTermsDetails picks a query by the term's owning object type
 * and returns the resulting DataResponse. Each method adds its errors to moBaton.Messages and
 * brackets its work with start and END diagnosis calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using System.Transactions;
using Newtonsoft.Json.Linq;

using Wrench_DataContract;
using Wrench_DataContract.Cost;
using Wrench_DataContract.Utilities;
using Cost = Wrench_DataContract.Cost;


using WrenchReturnCode = Wrench_Shared.CEnumerator.ReturnCode;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_SQLBank;
using Microsoft.Exchange.WebServices.Data;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
	public partial class CCost
	{
        /// <summary>
        /// Returns SuccessWithData only when the term exists, is not an invoice term and, for
        /// contract or job owners, the login has COST_EDIT on that owner; every other path returns
        /// Error. Owners of any other object type pass without a security check.
        /// </summary>
        public WrenchReturnCode ValidateRemovePaymentTerms(PaymentTerm oPaymentTerm)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            WrenchReturnCode iReturnCode = WrenchReturnCode.Error;

            DataSet oDataSet = null;
            List<string> oErrorList = null;

            int _iObjectID = -1;
            int _iObjectType = -1;
            List<string> oParameters = null;
            DataSet _oPaymentTerms = null;
            int _iPaymentTermType = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis();

                CDBManager oDBManager = new CDBManager(ref moBaton);
                oDataSet = new DataSet();

                CSQLManager.MakeParm(ref oDataSet, "PAYMENT_TERM_ID", DBManager.DataTypes.INTEGER, oPaymentTerm.paymentTermDetail.PAYMENT_TERM_ID.ToString(), DBManager.DBOperators.EqualTo);
                // Whenever query 73 returns a row, the OBJECT_TYPE parsed from that row replaces
                // the value read here.
                oDBManager.GetFieldValue<int>("COST_COMMITMENT_PAYMENT_TERMS", "OBJECT_TYPE", ref _iObjectType, oDataSet);

                oParameters = new List<string>();
                oParameters.Add(oPaymentTerm.paymentTermDetail.PAYMENT_TERM_ID.ToString());
                _oPaymentTerms = new DataSet();
                _oPaymentTerms = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.COST, 73, oParameters), "PAYMENT_TERM_LEVEL,OBJECT_ID,OBJECT_TYPE,PAYMENT_TERM_ID,PAYMENT_TERM_TYPE"), false);

                // A null result, no table or an empty first table all mean the term could not be
                // found, and the method stops with an error message.
                if (_oPaymentTerms == null || (_oPaymentTerms.Tables.Count < 1 || _oPaymentTerms.Tables[0].Rows.Count < 1))
                { moBaton.Messages.Add(CMsgManager.GetMessage(Modules.COST, (int)CNS_COST_MSG.MsgCPAYMENTTERMDETAILS.MSGC_PAYMENT_TERM_DETAIL_MISSING), "", -1, -1, "", 1, null, MessageType.ERROR, null, WrenchReturnCode.Error, null); return iReturnCode; }
                
                // int.TryParse leaves 0 in the out variable when a value cannot be parsed, so an
                // unreadable OBJECT_TYPE matches neither owner branch below and skips the security
                // check.
                int.TryParse(_oPaymentTerms.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out _iObjectID);
                int.TryParse(_oPaymentTerms.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out _iObjectType);
                int.TryParse(_oPaymentTerms.Tables[0].Rows[0]["PAYMENT_TERM_TYPE"].ToString(), out _iPaymentTermType);
                // An invoice-type term is rejected before any security check runs.
                if (_iPaymentTermType == (int)CEnumerator.Cost.PaymentTermType.INVOICE)
                { moBaton.Messages.Add(CMsgManager.GetMessage(Modules.COST, (int)CNS_COST_MSG.MsgCPAYMENTTERMDETAILS.MSGC_PARENTVALIDATION_NOTPOSSIBLE_FOR_INVOICE), "", -1, -1, "", 1, null, MessageType.ERROR, null, WrenchReturnCode.Error, null); return iReturnCode; }

                if (_iObjectType == (int)CEnumerator.Objects.CONTRACT)
                {
                    CSecurity oSecurity = new CSecurity(ref moBaton);
                    // A denied check returns Error without adding a message of its own in this
                    // method.
                    if (oSecurity.CheckSecurity<CEnumerator.Cost.Security>(CEnumerator.Objects.CONTRACT, _iObjectID, CEnumerator.Cost.Security.COST_EDIT, moBaton.msLoginName) != CEnumerator.SecurityAccess.GRANTED)
                    {
                        iReturnCode = WrenchReturnCode.Error;
                        return iReturnCode;
                    }
                }
                else if (_iObjectType == (int)CEnumerator.Objects.JOB)
                {
                    CSecurity oSecurity = new CSecurity(ref moBaton);
                    if (oSecurity.CheckSecurity<CEnumerator.Cost.Security>(CEnumerator.Objects.JOB, _iObjectID, CEnumerator.Cost.Security.COST_EDIT, moBaton.msLoginName) != CEnumerator.SecurityAccess.GRANTED)
                    {
                        iReturnCode = WrenchReturnCode.Error;
                        return iReturnCode;
                    }
                }

                // Reached only after the existence, type and security checks have all passed.
                iReturnCode = WrenchReturnCode.SuccessWithData;
            }
            catch (Exception ex)
            {
                // Any exception becomes a module 1 message that carries the exception text, and
                // the method then returns Error because iReturnCode was not yet changed.
                oErrorList = new List<string>();
                oErrorList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.COST, 1, (List<string>)oErrorList), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, WrenchReturnCode.Error, null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiagnostics = null;
                oErrorList = null;
                oDataSet = null;
            }
            return iReturnCode;
        }

        /// <summary>
        /// Deletes one payment term with its dependent rows, then resets the parent's summary flag
        /// if the parent has no children left. All statements go to the database as one ExecuteSQL
        /// batch, and the removal is logged only when that batch succeeds.
        /// </summary>
        public WrenchReturnCode RemovePaymentTerms(PaymentTerm oPaymentTerm)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            WrenchReturnCode iReturnCode = WrenchReturnCode.Error;

            CDBManager oDBManager = null;
            DataSet oDataSet = null;
            List<string> oErrorList = null;

            List<string> oColumns = null;
            List<string> oSQL = null;

            string sSetStatement = string.Empty;
            string _sPaymentTermDesc = string.Empty;

            int _iParentPaymentTermID = -1;
            DataSet oResult = null;
            int _iChildCount = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis();

                CTools ooTools = new CTools(ref moBaton);
                oDBManager = new CDBManager(ref moBaton);

                // A null term is caught here because ValidateRemovePaymentTerms reads
                // paymentTermDetail without checking for null.
                if (oPaymentTerm == null)
                { moBaton.Messages.Add(CMsgManager.GetMessage(Modules.COST, (int)CNS_COST_MSG.MsgCPAYMENTTERMDETAILS.MSGC_NO_PAYMENTTERMS_ADDED), "", -1, -1, "", 1, null, MessageType.ERROR, null, WrenchReturnCode.Error, null); return iReturnCode; }
                if (ValidateRemovePaymentTerms(oPaymentTerm) != WrenchReturnCode.SuccessWithData)
                { return iReturnCode; }

                oDataSet = new DataSet();
                CSQLManager.MakeParm(ref oDataSet, "PAYMENT_TERM_ID", DBManager.DataTypes.INTEGER, oPaymentTerm.paymentTermDetail.PAYMENT_TERM_ID.ToString(), DBManager.DBOperators.EqualTo);
                // The parent id keeps its initial -1 unless the lookup writes a value, and a value
                // that is not positive skips the parent update below.
                oDBManager.GetFieldValue<int>("COST_COMMITMENT_PAYMENT_TERMS", "PARENT_PAYMENT_TERM_ID", ref _iParentPaymentTermID, oDataSet);
                // The description is also read before the batch runs, while the row still exists.
                oDBManager.GetFieldValue<string>("COST_COMMITMENT_PAYMENT_TERMS", "PAYMENT_TERM_DESC", ref _sPaymentTermDesc, oDataSet);

                oSQL = new List<string>();
                oColumns = new List<string>();

                // All four statements take the same single parameter, the term's id, and run in
                // the order they are added.
                oColumns.Add(oPaymentTerm.paymentTermDetail.PAYMENT_TERM_ID.ToString());
                oSQL.Add(CSQLManager.GetSQL(Modules.COST, 2026, oColumns));
                oSQL.Add(CSQLManager.GetSQL(Modules.COST, 2027, oColumns));
                oSQL.Add(CSQLManager.GetSQL(Modules.COST, 2019, oColumns));
                oSQL.Add(CSQLManager.GetSQL(Modules.COST, 2020, oColumns));
                
                if (_iParentPaymentTermID > 0)
                {
                    oColumns = new List<string>();
                    oColumns.Add(_iParentPaymentTermID.ToString());
                    oResult = new DataSet();
                    // CHILD_COUNT is read before the batch runs, so the removed term is still
                    // counted. For example, if parent 40 has this term as its only child,
                    // CHILD_COUNT is 1 and statement 1005 is appended.
                    oResult = oDBManager.GetData(CSQLManager.GetSQL(Modules.COST, 22, oColumns), false);
                    if(oResult!=null && oResult.Tables.Count>0 && oResult.Tables[0].Rows.Count>0)
                    {
                        int.TryParse(oResult.Tables[0].Rows[0]["CHILD_COUNT"].ToString(),out _iChildCount);
                        // IS_SUMMARY is set to 0 only when the removed term is the last child. A
                        // parent with other children left is not touched by this batch.
                        if (_iChildCount == 1)
                        {
                            oDataSet = new DataSet();
                            CSQLManager.MakeParm(ref oDataSet, "IS_SUMMARY", DBManager.DataTypes.INTEGER, "0", DBManager.DBOperators.EqualTo);
                            // The SET clause is built from a one-field parameter set, IS_SUMMARY
                            // with value 0, and is formatted with the client's time zone.
                            sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet);

                            oColumns = new List<string>();
                            // Statement 1005 takes the SET clause first and the parent id second,
                            // so this order must match that statement's placeholders.
                            oColumns.Add(sSetStatement);
                            oColumns.Add(_iParentPaymentTermID.ToString());
                            oSQL.Add(CSQLManager.GetSQL(Modules.COST, 1005, oColumns));
                        }
                    }
                }
                
                // If ExecuteSQL returns anything other than SuccessWithData, no log entry is
                // written and the method returns Error.
                if( oSQL.Count>0 && oDBManager.ExecuteSQL(oSQL) == WrenchReturnCode.SuccessWithData)
                {
                    // The return code is set before LogOperation runs, so an exception thrown
                    // while logging adds an error message but the method still returns
                    // SuccessWithData.
                    iReturnCode = WrenchReturnCode.SuccessWithData;
                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "PAYMENT_TERM_ID", DBManager.DataTypes.INTEGER, oPaymentTerm.paymentTermDetail.PAYMENT_TERM_ID.ToString(), DBManager.DBOperators.EqualTo);
                    // The log text uses the description read before the batch, because the row no
                    // longer exists at this point.
                    LogOperation(CEnumerator.Cost.Operations.PAYMENT_TERM_DELETED, System.Convert.ToInt32(oPaymentTerm.paymentTermDetail.PAYMENT_TERM_ID), "Payment trem " + _sPaymentTermDesc + " has been removed.");
                }
            }
            catch (Exception ex)
            {
                // An exception before a successful ExecuteSQL leaves the return code at Error,
                // with the exception text added as a module 1 message.
                oErrorList = new List<string>();
                oErrorList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.COST, 1, (List<string>)oErrorList), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, WrenchReturnCode.Error, null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiagnostics = null;
                oDBManager = null;
                oErrorList = null;
                oSQL = null;
                oDataSet = null;
                oResult = null;
                oColumns = null;
            }
            return iReturnCode;
        }

        /// <summary>
        /// Returns null when the request has no usable PAYMENT_TERM_ID, when the term's object type
        /// is neither contract nor job, or when an exception is raised. Otherwise it returns the
        /// DataResponse from GetData with the rows under the table name PAYMENT_DETAILS.
        /// </summary>
        public DataResponse GetPaymentTermsDetails(DataRequest oPaymentTermRequest)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            CDBManager oDBManager = null;
            List<string> oErrorList = null;
            List<string> oListQuery = null;
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();

            CUtility cUtility = new CUtility(ref moBaton);
            string sVersionID = string.Empty;

            List<SQLClass> oSQLClass = null;
            DataResponse oPaymentTermDetailsResult = null;

            long _lPaymentTermID = -1;
            DataSet oDataSet = null;
            int _iObjectType = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis();
                oDBManager = new CDBManager(ref moBaton);

                oSQLClass = new List<SQLClass>();

                // Input errors set ProcessStatus to -1 as well as adding a message, while the
                // exception path below only adds a message.
                if (oPaymentTermRequest.objectProperties == null || oPaymentTermRequest.objectProperties.Count<1)
                { moBaton.Messages.Add(CMsgManager.GetMessage(Modules.COST, (int)CNS_COST_MSG.MsgCPAYMENTTERMDETAILS.MSGC_NO_PAYMENTTERMS_ADDED), "", -1, -1, "", 1, null, MessageType.ERROR, null, WrenchReturnCode.Error, null); moBaton.Messages.ProcessStatus = -1; return oPaymentTermDetailsResult; }

                // Only a property whose name is a string equal to PAYMENT_TERM_ID, ignoring case,
                // and whose value is a boxed long is taken. A boxed int or a numeric string is
                // skipped, and if several properties match, the last one wins.
                for (int i = 0; i < oPaymentTermRequest.objectProperties.Count; i++)
                {
                    if (oPaymentTermRequest.objectProperties[i].PROPERTY is string)
                    {
                        if ((oPaymentTermRequest.objectProperties[i].PROPERTY.ToString().ToUpper().Equals("PAYMENT_TERM_ID")) && (oPaymentTermRequest.objectProperties[i].PROPERTY_VALUE is long))
                            _lPaymentTermID = (long)oPaymentTermRequest.objectProperties[i].PROPERTY_VALUE;
                    }
                }
                // Zero or a negative id is treated the same as a missing one.
                if (_lPaymentTermID < 1)
                { moBaton.Messages.Add(CMsgManager.GetMessage(Modules.COST, (int)CNS_COST_MSG.MsgCPAYMENTTERMDETAILS.MSGC_NO_PAYMENTTERMS_ADDED), "", -1, -1, "", 1, null, MessageType.ERROR, null, WrenchReturnCode.Error, null); moBaton.Messages.ProcessStatus = -1; return oPaymentTermDetailsResult; }
                
                oDataSet = new DataSet();
                CSQLManager.MakeParm(ref oDataSet, "PAYMENT_TERM_ID", DBManager.DataTypes.INTEGER, _lPaymentTermID.ToString(), DBManager.DBOperators.EqualTo);
                // A failed OBJECT_TYPE lookup adds message 108 but does not return. If no owner
                // type is read, neither branch below runs and the method returns null.
                if(oDBManager.GetFieldValue<int>("COST_COMMITMENT_PAYMENT_TERMS", "OBJECT_TYPE", ref _iObjectType, oDataSet) != WrenchReturnCode.SuccessWithData)
                { moBaton.Messages.Add(CMsgManager.GetMessage(Modules.COST, 108), "", -1, -1, "", 1, null, MessageType.ERROR, null, WrenchReturnCode.Error, null); }
                
                if (_iObjectType == (int)CEnumerator.Objects.CONTRACT)
                {
                    oListQuery = new List<string>();
                    oListQuery.Add(_lPaymentTermID.ToString());
                    // Contract-owned terms use query 23 with the id as their only parameter, and
                    // the same parameter list is passed along with the query.
                    oSQLClass.Add(new SQLClass() { Query = CSQLManager.GetSQL(Modules.COST, 23 ,oListQuery), TableName= "PAYMENT_DETAILS", Parameter= oListQuery });
                    
                    if (oSQLClass.Count > 0)
                    { oPaymentTermDetailsResult = oDBManager.GetData(oSQLClass,false); }
                }
                else if (_iObjectType == (int)CEnumerator.Objects.JOB)
                {
                    oListQuery = new List<string>();
                    oListQuery.Add(_lPaymentTermID.ToString());
                    // Job-owned terms use query 71 but the same PAYMENT_DETAILS table name, so
                    // callers read the result the same way for either owner.
                    oSQLClass.Add(new SQLClass() { Query = CSQLManager.GetSQL(Modules.COST, 71, oListQuery), TableName = "PAYMENT_DETAILS", Parameter = oListQuery });

                    if (oSQLClass.Count > 0)
                    { oPaymentTermDetailsResult = oDBManager.GetData(oSQLClass, false); }
                }
            }
            catch (Exception ex)
            {
                // An exception adds its text as a module 1 message, and the method returns
                // whatever result was assigned before it, which is null unless GetData had already
                // returned.
                oErrorList = new List<string>();
                oErrorList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.COST, 1, (List<string>)oErrorList), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, WrenchReturnCode.Error, null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiagnostics = null;
                oDBManager = null;
                oErrorList = null;
                oListQuery = null;
                oSQLClass = null;
            }
            return oPaymentTermDetailsResult;
        }
	}
}
