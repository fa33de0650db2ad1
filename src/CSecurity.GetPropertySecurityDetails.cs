/*
 * Reads and removes property-level security settings for users and groups, passing the shared
 * moBaton context to every helper it creates. The delete path validates an INPUT_MAIN table and
 * runs one statement inside a database transaction. It commits or rolls back in its finally block,
 * depending on how far the work got. Each GetPropertySecurityDetails overload builds a filter from
 * its arguments and adds a localised display field name and message texts. It fetches a query
 * through CSQLManager, passes it through MakeDistinct and runs it with CDBManager.GetData. Every
 * method logs entry and exit through CDiagnostics and queues exceptions on moBaton.Messages
 * instead of rethrowing, so callers must check both the result and those messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using static Wrench_Shared.CEnumerator;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using System.Net.Mail;

namespace PelvaNix
{
    #region Class CSecurity

    /// <summary>
    /// <para>Function/Module           :   CSecurity</para>
    /// <para>Function of the Module     :   Class manages Manage the Operational Security in Wrench Application.</para>
    /// </summary>

    //3.1.2 Grp Security revoke based on previously existing security setup
    public partial class CSecurity
    {
        ///<summary>
        ///This method removes User Property Security in a detailwise.
        ///</summary>
        ///<example>
        ///   <code>
        ///     _CSecurity = New CSecurity(); 
        ///     iReturn = _CSecurity.RemoveUserPropertySecurityObjectDetailWise(oDSInput);</code>
        ///</example>
        private CEnumerator.ReturnCode RemoveUserPropertySecurityObjectDetailWise(DataSet oDsInput)
        {
            // Deletes the security-object detail row named by SEC_OBJECT_DTL_ID and returns Sucess
            // only when both the delete and the commit succeed. If validation fails, it returns
            // Failed before any transaction is opened.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBmanager = null;
            CTools _CTools = null;
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.Failed;
            // iSucessTrans stays TransactionInactive until Begin succeeds. The finally block
            // commits or cancels only when it equals Sucess, so exits before Begin, or a failed
            // Begin, never touch the transaction.
            CEnumerator.ReturnCode iSucessTrans = CEnumerator.ReturnCode.TransactionInactive;
            List<string> sArrMessage = default(List<string>);
            List<string> sSQLList = default(List<string>);
            List<string> sParageters = null;
            //Validation
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.APILogger);
                // The input needs an INPUT_MAIN table with at least one row; otherwise the thrown
                // message is queued by the catch below and the method returns Failed.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                    throw new Exception(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 2, null, 1));

                //Validation
                if (ValidateRemoveUserGroupPropertySecurityObjectDetailWise(oDsInput) == CEnumerator.ReturnCode.Failed)
                    return iReturn;


                sSQLList = new List<string>();
                sParageters = new List<string>();
                // Only the first row of INPUT_MAIN is read; any further rows are ignored.
                sParageters.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SEC_OBJECT_DTL_ID"].ToString());
                // GetSQL builds the delete statement from the USER_SEC_OBJECT_DTL_DELETE query,
                // with the detail id as its single parameter.
                sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Utilities, (int)CUtility.DBQueryID.Security_QUERY.USER_SEC_OBJECT_DTL_DELETE, sParageters));
               
                //Execute Query

                oDBmanager = new CDBManager(ref moBaton);
                // _CTools is created before the transaction begins so the finally block can log a
                // failed commit or rollback.
                _CTools = new CTools(ref moBaton);
                // Begin must come before ExecuteSQL so the delete runs inside a transaction the
                // finally block can complete or cancel.
                iSucessTrans = oDBmanager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);
                if (iSucessTrans == CEnumerator.ReturnCode.Failed)
                    return CEnumerator.ReturnCode.Failed;


                if (sSQLList.Count > 0)
                {
                    // A failed execute returns Failed here, and the finally block then cancels the
                    // open transaction.
                    if (oDBmanager.ExecuteSQL(sSQLList)!=CEnumerator.ReturnCode.Sucess)
                        return iReturn;
                }
                

                // Reaching this line lets the try block end normally, so the return at the bottom
                // reports any commit failure set in finally. A value returned from inside try is
                // fixed before finally runs.
                iReturn = CEnumerator.ReturnCode.Sucess;
            }
            catch (Exception ex)
            {
                sArrMessage = new List<string>();
                sArrMessage.Add(ex.Message);
                // The exception text is wrapped in message 1 and queued as an error. iReturn stays
                // Failed, so the finally block rolls back an open transaction.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 1, sArrMessage, 1),"", -1, -1, "", 1, null,  CEnumerator.MessageType.ErrorMessage);
            }
            finally
            {
                if (iReturn == CEnumerator.ReturnCode.Sucess)
                {
                    // On success with an open transaction, the state is first marked inactive and
                    // the transaction is then completed. A failed commit is logged and turns the
                    // result into Failed.
                    if (iSucessTrans == CEnumerator.ReturnCode.Sucess)
                    {
                        iSucessTrans = CEnumerator.ReturnCode.TransactionInactive;
                        if (oDBmanager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Compleate) != CEnumerator.ReturnCode.Sucess)
                        {
                            _CTools.TransactionErrorLogger("Method Name : RemoveSecUSerProperty" + "\t" + " Transaction Commit Failed", null);
                            iReturn = CEnumerator.ReturnCode.Failed;
                        }
                    }
                }
                else
                {
                    // On any failure, including an exception, an open transaction is cancelled; a
                    // failed rollback is logged and the result stays Failed.
                    if (iSucessTrans == CEnumerator.ReturnCode.Sucess)
                    {
                        iSucessTrans = CEnumerator.ReturnCode.TransactionInactive;
                        if (oDBmanager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Cancel) != CEnumerator.ReturnCode.Sucess)
                        {
                            _CTools.TransactionErrorLogger("Method Name :RemoveeSecGroupProperty" + "\t" + " Transaction Rollback Failed", null);
                            iReturn = CEnumerator.ReturnCode.Failed;
                        }
                    }
                }

                // The profiler call sits in finally so it runs on every exit path, pairing with
                // the logger call made on entry.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.APIProfiler);
                oDiag = null;
                sArrMessage = null;
            }
            return iReturn;
        }

        //----------------------------------------------
        //3.1.2 Grp Security revoke based on previously existing security setup
        public DataSet GetPropertySecurityDetails(int iSecurityType, int iObjectId, CEnumerator.Objects eObjectType)
        {
            // Returns the distinct property security rows for one object, sorted ascending by
            // PROPERTY_TYPE, PROPERTY_TYPE_DESC and DISPLAY_FIELD_NAME. An iSecurityType of 1
            // selects query 40, and any other value, such as 0 or 2, selects query 37.
            CTools oTools = new CTools(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oDS = null;
            string sRoot = string.Empty;
            List<string> sArrMessage = default(List<string>);
            List<string> sParameters = null;
            string sQuery = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.APILogger);

                // oDS starts as an empty DataSet, so an exception before GetData assigns a result
                // returns an empty set rather than null.
                oDS = new DataSet();
                CUtility oCut = new CUtility(ref moBaton);
                sParameters = new List<string>();
                // Parameters go in a fixed order and reach GetSQL as one list: object id, numeric
                // object type, the display field name from GetLanguageSpecificField, then message
                // texts 225, 226 and 227. For an iObjectId of 15, the first entry is "15".
                sParameters.Add(iObjectId.ToString());
                sParameters.Add(((int)eObjectType).ToString());
                sParameters.Add(oTools.GetLanguageSpecificField(CUtility.DBQueryID.uft_PROPERTY_MASTER_LANG.Field.DISPLAY_FIELD_NAME));
                sParameters.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 225, null, 1));
                sParameters.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 226, null, 1));
                sParameters.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 227, null, 1));

                CDBManager Dbman = new CDBManager(ref moBaton);
                // The query passes through MakeDistinct first and MakeOrder second, so the
                // ordering is applied to the distinct result.
                if (iSecurityType == 1)
                    sQuery = CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.Utilities, 40, sParameters), 0, ""), "PROPERTY_TYPE,PROPERTY_TYPE_DESC,DISPLAY_FIELD_NAME", CEnumerator.DBManager.OrderBy.ASC);
                else
                    sQuery = CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.Utilities, 37, sParameters), 0, ""), "PROPERTY_TYPE,PROPERTY_TYPE_DESC,DISPLAY_FIELD_NAME", CEnumerator.DBManager.OrderBy.ASC);
                // An exception while building or running the query is caught below, and the method
                // then returns oDS as it stood.
                oDS = Dbman.GetData(sQuery);
                Dbman = null;
                sParameters = null;
            }
            catch (Exception ex)
            {
                sArrMessage = new List<string>();
                sArrMessage.Add(ex.Message);
                // The exception text is queued on moBaton.Messages as an error, and the caller
                // still receives a DataSet.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 1, sArrMessage, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorMessage);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.APIProfiler);
                oDiag = null;
                sArrMessage = null;
                sParameters = null;
            }
            return oDS;
        }


        //----------------------------------------------
        //3.1.2 Grp Security revoke based on previously existing security setup
        public DataSet GetPropertySecurityDetails(CEnumerator.Security.PropertySecurityType eSecurityType)
        {
            // Returns the distinct property security rows of every user or of every group, with no
            // filter on id.
            CDiagnostics Diag = new CDiagnostics(ref moBaton);
            DataSet oDS = null;
            string sRoot = string.Empty;
            List<string> sArrMessage = default(List<string>);
            List<string> sParameters = null;
            string sQuery = string.Empty;
            CTools oTools = new CTools(ref moBaton);
            try
            {
                Diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.APILogger);

                oDS = new DataSet();
                CUtility oCut = new CUtility(ref moBaton);
                sParameters = new List<string>();
                // "1=1" fills the filter slot that the other overloads fill with USER_ID or
                // GROUP_CODE conditions; because it is always true, every row is kept.
                sParameters.Add("1=1");
                sParameters.Add(oTools.GetLanguageSpecificField(CUtility.DBQueryID.uft_PROPERTY_MASTER_LANG.Field.DISPLAY_FIELD_NAME));
                // Message texts 223 and 224 follow the display field name here, as in the other
                // id-filtered overloads, in place of the 225 to 227 used by the object-type
                // overload.
                sParameters.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 223, null, 1));
                sParameters.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 224, null, 1));

                CDBManager Dbman = new CDBManager(ref moBaton);
                // Only PropertySecurityType.User selects the user query; any other value falls
                // through to the group query.
                if (eSecurityType == CEnumerator.Security.PropertySecurityType.User)
                    sQuery = CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.Utilities, (int)CUtility.DBQueryID.Security_QUERY.PROPERTY_SEC_USER, sParameters), 0, "");
                else
                    sQuery = CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.Utilities, (int)CUtility.DBQueryID.Security_QUERY.PROPERTY_SEC_GROUOP, sParameters), 0, "");
                // No MakeOrder call is made here, so rows come back in whatever order the query
                // yields.
                oDS = Dbman.GetData(sQuery);
                Dbman = null;
                sParameters = null;
            }
            catch (Exception ex)
            {
                sArrMessage = new List<string>();
                sArrMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 1, sArrMessage, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorMessage);
            }
            finally
            {
                Diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.APIProfiler);
                Diag = null;
                sArrMessage = null;
                sParameters = null;
            }
            return oDS;
        }
        //----------------------------------------------


        //----------------------------------------------
        //3.1.2 Grp Security revoke based on previously existing security setup
        public DataSet GetPropertySecurityDetails(CEnumerator.Security.PropertySecurityType eSecurityType, int iObjectId)
        {
            // Returns the distinct property security rows of a single user or group. The id is
            // written into the filter text, so an iObjectId of 42 gives "USER_ID =42" in the user
            // branch and "GROUP_CODE =42" in the group branch.
            CDiagnostics Diag = new CDiagnostics(ref moBaton);
            DataSet oDS = null;
            string sRoot = string.Empty;
            List<string> sArrMessage = default(List<string>);
            List<string> sParameters = null;
            string sQuery = string.Empty;
            CTools oTools = new CTools(ref moBaton);
            try
            {
                Diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.APILogger);

                oDS = new DataSet();
                sParameters = new List<string>();
                CUtility oCut = new CUtility(ref moBaton);

                CDBManager Dbman = new CDBManager(ref moBaton);
                // The two branches differ only in the filter column and the query id; the
                // remaining three parameters are identical.
                if (eSecurityType == CEnumerator.Security.PropertySecurityType.User)
                {
                    sParameters.Add("USER_ID =" + iObjectId.ToString());
                    sParameters.Add(oTools.GetLanguageSpecificField(CUtility.DBQueryID.uft_PROPERTY_MASTER_LANG.Field.DISPLAY_FIELD_NAME));
                    sParameters.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 223, null, 1));
                    sParameters.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 224, null, 1));
                    sQuery = CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.Utilities, (int)CUtility.DBQueryID.Security_QUERY.PROPERTY_SEC_USER, sParameters), 0, "");
                }
                else
                {
                    sParameters.Add("GROUP_CODE =" + iObjectId.ToString());
                    sParameters.Add(oTools.GetLanguageSpecificField(CUtility.DBQueryID.uft_PROPERTY_MASTER_LANG.Field.DISPLAY_FIELD_NAME));
                    sParameters.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 223, null, 1));
                    sParameters.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 224, null, 1));
                    sQuery = CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.Utilities, (int)CUtility.DBQueryID.Security_QUERY.PROPERTY_SEC_GROUOP, sParameters), 0, "");
                }
                // GetData runs only after one of the branches has set sQuery; an exception before
                // this point leaves the empty DataSet to be returned.
                oDS = Dbman.GetData(sQuery);
                Dbman = null;
            }
            catch (Exception ex)
            {
                sArrMessage = new List<string>();
                sArrMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 1, sArrMessage, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorMessage);
            }
            finally
            {
                Diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.APIProfiler);
                Diag = null;
                sArrMessage = null;
                sParameters = null;
            }
            return oDS;
        }
        //----------------------------------------------


        //----------------------------------------------
        //3.1.2 Grp Security revoke based on previously existing security setup
        public DataSet GetPropertySecurityDetails(CEnumerator.Security.PropertySecurityType eSecurityType, int iObjectId, int iPropertyID, CEnumerator.Utilities.PropertType ePropertyType, CEnumerator.Objects eObjectType)
        {
            // Narrows the single-object lookup to one property by joining four conditions with
            // AND. With iObjectId 7, iPropertyID 3 and enum values of 2 and 1, the user filter
            // reads "USER_ID =7 AND PROPERTY_ID =3 AND PROPERTY_TYPE =2 AND OBJECT_TYPE =1".
            CDiagnostics Diag = new CDiagnostics(ref moBaton);
            DataSet oDS = null;
            string sRoot = string.Empty;
            List<string> sArrMessage = default(List<string>);
            // oDbmanager is declared outside try so the finally block can clear it on every path.
            CDBManager oDbmanager = null;
            List<string> sParameters = null;
            string sQuery = string.Empty;
            CTools oTools = new CTools(ref moBaton);
            try
            {
                Diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.APILogger);

                oDS = new DataSet();
                sParameters = new List<string>();
                CUtility oCut = new CUtility(ref moBaton);

                oDbmanager = new CDBManager(ref moBaton);
                if (eSecurityType == CEnumerator.Security.PropertySecurityType.User)
                {
                    // Both enums are cast to int, so their numeric values, not their names, go
                    // into the condition.
                    sParameters.Add("USER_ID =" + iObjectId.ToString() + " AND PROPERTY_ID =" + iPropertyID.ToString() + " AND PROPERTY_TYPE =" + (int)ePropertyType + " AND OBJECT_TYPE =" + (int)eObjectType);
                    sParameters.Add(oTools.GetLanguageSpecificField(CUtility.DBQueryID.uft_PROPERTY_MASTER_LANG.Field.DISPLAY_FIELD_NAME));
                    sParameters.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 223, null, 1));
                    sParameters.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 224, null, 1));
                    sQuery = CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.Utilities, (int)CUtility.DBQueryID.Security_QUERY.PROPERTY_SEC_USER, sParameters), 0, "");
                }
                else
                {
                    // The group branch builds the same four conditions but filters on GROUP_CODE
                    // in place of USER_ID.
                    sParameters.Add("GROUP_CODE =" + iObjectId.ToString() + " AND PROPERTY_ID =" + iPropertyID.ToString() + " AND PROPERTY_TYPE =" + (int)ePropertyType + " AND OBJECT_TYPE =" + (int)eObjectType);
                    sParameters.Add(oTools.GetLanguageSpecificField(CUtility.DBQueryID.uft_PROPERTY_MASTER_LANG.Field.DISPLAY_FIELD_NAME));
                    sParameters.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 223, null, 1));
                    sParameters.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 224, null, 1));
                    sQuery = CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.Utilities, (int)CUtility.DBQueryID.Security_QUERY.PROPERTY_SEC_GROUOP, sParameters), 0, "");
                }
                // Like the other overloads without MakeOrder, the rows come back unsorted.
                oDS = oDbmanager.GetData(sQuery);
                

            }
            catch (Exception ex)
            {
                sArrMessage = new List<string>();
                sArrMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 1, sArrMessage, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorMessage);
            }
            finally
            {
                Diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.APIProfiler);
                Diag = null;
                sArrMessage = null;
                oDbmanager = null;
                sParameters = null;
            }
            return oDS;
        }
        //----------------------------------------------


        //----------------------------------------------
        //3.1.2 Grp Security revoke based on previously existing security setup
        public DataSet GetPropertySecurityDetails(CEnumerator.Security.PropertySecurityType eSecurityType, List<string> sObjectIds)
        {
            // Returns the distinct property security rows for several users or groups at once by
            // turning sObjectIds into an IN list. For example, {"4", "x", "12"} yields "USER_ID
            // IN(4,12)" or "GROUP_CODE IN(4,12)".
            CDiagnostics Diag = new CDiagnostics(ref moBaton);
            DataSet oDS = null;
            string sRoot = string.Empty;
            List<string> sArrMessage = default(List<string>);
            List<string> sParameters = null;
            string sQuery = string.Empty;
            string sIDs = string.Empty;
            CTools oTools = new CTools(ref moBaton);
            try
            {
                Diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.APILogger);

                oDS = new DataSet();
                CUtility oCut = new CUtility(ref moBaton);
                // A null list throws when enumerated; the catch queues the error and the empty
                // DataSet is returned.
                foreach (string sObjectId in sObjectIds)
                {
                    int iId;
                    // Entries that fail int.TryParse are skipped. The others are rewritten from
                    // the parsed integer, so " 007" becomes "7". Duplicates are kept, so {"4",
                    // "4"} gives "4,4", which IN treats as one value.
                    if (int.TryParse(sObjectId, out iId))
                        sIDs = sIDs + iId.ToString() + ",";
                }
                // Removes the trailing comma left by the loop. If the list is empty or none of its
                // entries parse, the clause becomes "IN(NULL)", which matches no rows.
                sIDs = sIDs.TrimEnd(',');
                if (sIDs.Length == 0)
                    sIDs = "NULL";

                sParameters = new List<string>();
                // As in the other overloads, only User picks the user query, and the group query
                // handles every other value.
                if (eSecurityType == CEnumerator.Security.PropertySecurityType.User)
                {
                    sParameters.Add("USER_ID IN(" + sIDs + ")");
                    sParameters.Add(oTools.GetLanguageSpecificField(CUtility.DBQueryID.uft_PROPERTY_MASTER_LANG.Field.DISPLAY_FIELD_NAME));
                    sParameters.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 223, null, 1));
                    sParameters.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 224, null, 1));
                    sQuery = CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.Utilities, (int)CUtility.DBQueryID.Security_QUERY.PROPERTY_SEC_USER, sParameters), 0, "");
                }
                else
                {
                    sParameters.Add("GROUP_CODE IN(" + sIDs + ")");
                    sParameters.Add(oTools.GetLanguageSpecificField(CUtility.DBQueryID.uft_PROPERTY_MASTER_LANG.Field.DISPLAY_FIELD_NAME));
                    sParameters.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 223, null, 1));
                    sParameters.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 224, null, 1));
                    sQuery = CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.Utilities, (int)CUtility.DBQueryID.Security_QUERY.PROPERTY_SEC_GROUOP, sParameters), 0, "");
                }
                CDBManager Dbman = new CDBManager(ref moBaton);
                // Any failure in the query is caught below and leaves oDS as the empty DataSet.
                oDS = Dbman.GetData(sQuery);

                
            }
            catch (Exception ex)
            {
                sArrMessage = new List<string>();
                sArrMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 1, sArrMessage, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorMessage);
            }
            finally
            {
                // The profiler call runs on every exit, including the null-list and empty-list
                // cases.
                Diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.APIProfiler);
                Diag = null;
                sArrMessage = null;
                sParameters = null;
            }
            return oDS;
        }
        //----------------------------------------------

    }

    #endregion Class CSecurity
}
