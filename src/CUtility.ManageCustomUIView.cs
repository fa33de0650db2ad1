/*
 * Holds the custom UI view operations of the utility business class, plus a few lookups and
 * helpers. GetInputSchemaManageCustomUIView hands back an input schema for a chosen operation.
 * ManageCustomUIView takes a filled copy of that schema and runs the matching operation inside one
 * database transaction, which it commits or rolls back. The lookup methods build parameter lists
 * for the SQL bank and read the results through CDBManager. All instance methods share moBaton:
 * they report errors as baton messages and log diagnostics ENTERING and EXIT around each call.
 */
#region Using statements
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_DataContract.Utilities;
using System.Data.SqlTypes;
#endregion

namespace PelvaNix
{
    /// <summary>
    /// Business logic class for Utility implementations.
    /// </summary>
    public partial class CUtility
    {
        #region "Methods"
        /// <summary>
        /// Maps the operation to its schema builder and returns INT_POS only when the resulting
        /// DataSet is non-null and holds at least one table. Otherwise it returns INT_NEG, with an
        /// error message already added to moBaton on the default and exception paths.
        /// </summary>
        public CEnumerator.ReturnCode GetInputSchemaManageCustomUIView(CEnumerator.Utilities.CustomUIViewOperation eOperation, ref DataSet roDsSchema)
        {
            CEnumerator.ReturnCode lReturnValue = CEnumerator.ReturnCode.INT_NEG;
            Wrench_Utilities.CDiagnostics loDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            List<string> loExceptionParameters = null;
            try
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTERING);
                // Starts with an empty DataSet so an unrecognised operation still hands back a
                // non-null set, but with zero tables, which the check below turns into INT_NEG.
                roDsSchema = new DataSet();

                switch (eOperation)
                {
                    case CEnumerator.Utilities.CustomUIViewOperation.ADD_CUST_VIEW:
                        roDsSchema = this.GetSchemaCreateCustomUIView();
                        // Guards against a null or table-less schema before Tables[0] is indexed.
                        // Without it the ADD path would throw, and the catch block would report an
                        // exception instead of a plain failure.
                        if (roDsSchema != null && roDsSchema.Tables.Count > 0)//BugID - 113260
                        {
                            // ManageCustomUIView reads GENO_KEY from the first INPUT_MAIN row for
                            // ADD_CUST_VIEW, so the column must be in the schema the caller fills.
                            // The Contains check stops Columns.Add from throwing a duplicate-name
                            // error when the builder already supplies it.
                            if (!roDsSchema.Tables[0].Columns.Contains("GENO_KEY"))
                            {
                                roDsSchema.Tables[0].Columns.Add("GENO_KEY", typeof(Int32));
                            }
                        }
                        break;
                    case CEnumerator.Utilities.CustomUIViewOperation.UPD_CUST_VIEW:
                        roDsSchema = this.GetSchemaUpdateCustomUIView();
                        break;
                    case CEnumerator.Utilities.CustomUIViewOperation.DEL_CUST_VIEW:
                        roDsSchema = this.GetSchemaRemoveCustomUIView();
                        break;
                    case CEnumerator.Utilities.CustomUIViewOperation.ADD_PROPERTY_SET:
                        roDsSchema = this.GetSchemaCreatePropertySet();
                        break;
                    case CEnumerator.Utilities.CustomUIViewOperation.UPD_PROPERTY_SET:
                        roDsSchema = this.GetSchemaUpdatePropertySet();
                        break;
                    case CEnumerator.Utilities.CustomUIViewOperation.DEL_PROPERTY_SET:
                        roDsSchema = this.GetSchemaRemovePropertySet();
                        break;
                    case CEnumerator.Utilities.CustomUIViewOperation.ADD_PROPERTY_GROUP:
                        roDsSchema = this.GetSchemaCreatePropertyGroup();
                        break;
                    case CEnumerator.Utilities.CustomUIViewOperation.UPD_PROPERTY_GROUP:
                        roDsSchema = this.GetSchemaUpdatePropertyGroup();
                        break;
                    case CEnumerator.Utilities.CustomUIViewOperation.DEL_PROPERTY_GROUP:
                        roDsSchema = this.GetSchemaRemovePropertyGroup();
                        break;
                    case CEnumerator.Utilities.CustomUIViewOperation.LINK_CUST_VIEW:
                        roDsSchema = this.GetSchemaCustomUIViewOrderLink();
                        break;
                    case CEnumerator.Utilities.CustomUIViewOperation.DELINK_CUST_VIEW:
                        roDsSchema = this.GetSchemaCustomUIViewOrderDeLink();
                        break;
                    case CEnumerator.Utilities.CustomUIViewOperation.DEFAULT_CUST_VIEW:
                        roDsSchema = this.GetSchemaCustomUIMakeDefault();
                        break;
                    default:
                        // An operation with no case gets a FAILURE message under the DIANOGA_UTIL
                        // module. The return value stays INT_NEG because roDsSchema is still the
                        // empty set from above.
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.DIANOGA_UTIL, CEnumerator.StatusCode.FAILURE, null), "", -1, -1, "",
                            Convert.ToInt32(1), default(int?), CEnumerator.MessageType.ERROR, default(int?), CEnumerator.ReturnCode.INT_NEG, default(List<SubObject>));
                        break;
                }

                // Success means at least one table exists. A builder that returns null or an empty
                // DataSet therefore yields INT_NEG without any message from this method.
                if (roDsSchema != null && roDsSchema.Tables.Count > 0)
                {
                    lReturnValue = CEnumerator.ReturnCode.INT_POS;
                }
            }
            catch (Exception ex)
            {
                //Routine exception is handled and logged in the External exception of Wrench_AppServer may be ignored
                loExceptionParameters = new List<string>();
                loExceptionParameters.Add(ex.Message);
                // The exception text becomes the single parameter of the EXCEPTION message.
                // lReturnValue is not touched here, so the method returns INT_NEG.
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.UTILS, CEnumerator.StatusCode.EXCEPTION, loExceptionParameters), "", -1, -1, "", 1, default(int?),
                    CEnumerator.MessageType.ERROR, default(int?), CEnumerator.ReturnCode.INT_NEG, default(List<SubObject>));
            }
            finally
            {
                // Runs on every exit path, including the exception path, so each ENTERING
                // diagnosis is paired with an EXIT.
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);

                loDiagnostics = null;
                loExceptionParameters = null;
            }

            return lReturnValue;
        }

        /// <summary>
        /// This will manage all the cutomization operations like creating CustoUIView
        /// PropertySet, PropertyGroup, Linking CustomUIView to Genelogy Order etc.
        /// </summary>
        /// <param name="roDsInput">Input set contains the required values to perform the operation. Check the schema for details</param>
        /// <returns></returns>
        public CEnumerator.ReturnCode ManageCustomUIView(CEnumerator.Utilities.CustomUIViewOperation eOperations, ref DataSet roDsInput)
        {
            #region Local Declaration
            // The diagnostics, tools and DB manager are all built over moBaton by reference. The
            // transaction begun through loDBManager is the one the later commit and rollback calls
            // act on.
            Wrench_Utilities.CDiagnostics loDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CTools loTools = new Wrench_Utilities.CTools(ref moBaton);
            Wrench_Utilities.CDBManager loDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
            List<string> loExceptionParameters = null;
            CEnumerator.ReturnCode lReturnValue = CEnumerator.ReturnCode.INT_NEG;
            CEnumerator.ReturnCode lTransactionProcessed = CEnumerator.ReturnCode.INT_ZERO;
            // Tracks whether this method opened a transaction. It takes the BEGIN result and is
            // reset to INT_ZERO before any commit or rollback, so the finally block rolls back
            // only a transaction still left open.
            CEnumerator.ReturnCode lCreateTransaction = CEnumerator.ReturnCode.INT_ZERO;
            string sFailedMessage = string.Empty;
            DataSet oCustomUIViewLinkDataSet = new DataSet();
            DataRow loDataRow = null;
            #endregion

            try
            {
                loDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ENTERING);

                #region input validations
                // A null set, a missing INPUT_MAIN table or an INPUT_MAIN with no rows throws. The
                // catch block turns this into an EXCEPTION message and INT_NEG, and no transaction
                // has been started yet.
                if (roDsInput == null || !roDsInput.Tables.Contains("INPUT_MAIN") || roDsInput.Tables["INPUT_MAIN"].Rows.Count <= 0)
                {
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.UTILS, CEnumerator.StatusCode.PARAMS_INSUFFICIENT, null));
                }

                #endregion

                // The transaction is opened only after validation succeeds. On INT_NEG the early
                // return still runs the finally block, but no rollback happens there because
                // lCreateTransaction is not INT_POS.
                lCreateTransaction = loDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.BEGIN);
                if (lCreateTransaction == CEnumerator.ReturnCode.INT_NEG)
                {
                    //Transaction creation failed
                    return CEnumerator.ReturnCode.INT_NEG;
                }
                // There is no default case, so an unlisted operation leaves lReturnValue at
                // INT_NEG and falls into the rollback branch below.
                switch (eOperations)
                {
                    case CEnumerator.Utilities.CustomUIViewOperation.ADD_CUST_VIEW:
                        // Creating a view is followed, in the same transaction, by linking it. If
                        // either step fails, the failure branch below rolls the transaction back.
                        lReturnValue = this.CreateCustomUIView(roDsInput);
                        if (lReturnValue == CEnumerator.ReturnCode.INT_POS)
                        {
                            // The link input gets one INPUT_MAIN row and one INPUT_LINK_DTL row.
                            // Both carry PROCESS_ID 1, which pairs the detail row with its main
                            // row.
                            oCustomUIViewLinkDataSet = this.GetSchemaCustomUIViewLink();

                            loDataRow = oCustomUIViewLinkDataSet.Tables["INPUT_MAIN"].NewRow();
                            loDataRow["PROCESS_ID"] = 1;
                            // Taken from the first input row, the GENO_KEY column added by
                            // GetInputSchemaManageCustomUIView. Convert.ToString turns a DBNull
                            // value into an empty string.
                            loDataRow["GENO_KEY"] = Convert.ToString(roDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"]);
                            oCustomUIViewLinkDataSet.Tables["INPUT_MAIN"].Rows.Add(loDataRow);

                            loDataRow = oCustomUIViewLinkDataSet.Tables["INPUT_LINK_DTL"].NewRow();
                            loDataRow["PROCESS_ID"] = 1;
                            // CUST_UI_VIEW_ID is read from the first input row after
                            // CreateCustomUIView has returned INT_POS.
                            loDataRow["CUST_UI_VIEW_ID"] = Convert.ToString(roDsInput.Tables["INPUT_MAIN"].Rows[0]["CUST_UI_VIEW_ID"]);
                            oCustomUIViewLinkDataSet.Tables["INPUT_LINK_DTL"].Rows.Add(loDataRow);

                            // The link result replaces the create result, so the commit below
                            // happens only when both steps return INT_POS.
                            lReturnValue = this.CustomUIViewLink(oCustomUIViewLinkDataSet);
                        }
                        break;
                    case CEnumerator.Utilities.CustomUIViewOperation.UPD_CUST_VIEW:
                        lReturnValue = this.UpdateCustomUIView(roDsInput);
                        break;
                    case CEnumerator.Utilities.CustomUIViewOperation.DEL_CUST_VIEW:
                        lReturnValue = this.RemoveCustomUIView(roDsInput);
                        break;
                    case CEnumerator.Utilities.CustomUIViewOperation.ADD_PROPERTY_SET:
                        lReturnValue = this.CreatePropertySet(roDsInput);
                        break;
                    case CEnumerator.Utilities.CustomUIViewOperation.UPD_PROPERTY_SET:
                        lReturnValue = this.UpdatePropertySet(roDsInput);
                        break;
                    case CEnumerator.Utilities.CustomUIViewOperation.DEL_PROPERTY_SET:
                        lReturnValue = this.RemovePropertySet(roDsInput);
                        break;
                    case CEnumerator.Utilities.CustomUIViewOperation.ADD_PROPERTY_GROUP:
                        lReturnValue = this.CreatePropertyGroup(roDsInput);
                        break;
                    case CEnumerator.Utilities.CustomUIViewOperation.UPD_PROPERTY_GROUP:
                        lReturnValue = this.UpdatePropertyGroup(roDsInput);
                        break;
                    case CEnumerator.Utilities.CustomUIViewOperation.DEL_PROPERTY_GROUP:
                        lReturnValue = this.RemovePropertyGroup(roDsInput);
                        break;
                    case CEnumerator.Utilities.CustomUIViewOperation.LINK_CUST_VIEW:
                        lReturnValue = this.CustomUIViewOrderLink(roDsInput);
                        break;
                    case CEnumerator.Utilities.CustomUIViewOperation.DELINK_CUST_VIEW:
                        lReturnValue = this.CustomUIViewOrderDeLink(roDsInput);
                        break;
                    case CEnumerator.Utilities.CustomUIViewOperation.DEFAULT_CUST_VIEW:
                        lReturnValue = this.CustomUIMakeDefault(roDsInput);
                        break;
                }

                // Commits only when the operation succeeded and this method's BEGIN returned
                // INT_POS. With any other BEGIN result apart from INT_NEG, the operation runs, but
                // this block issues neither a commit nor a rollback.
                if (lReturnValue == CEnumerator.ReturnCode.INT_POS)
                {
                    if (lCreateTransaction == CEnumerator.ReturnCode.INT_POS)
                    {
                        // Reset before the commit attempt so a failed commit is not followed by a
                        // rollback from the finally block. A failed commit is logged and returns
                        // INT_NEG, with the finally block still running.
                        lCreateTransaction = CEnumerator.ReturnCode.INT_ZERO;
                        if (loDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.COMMIT) != CEnumerator.ReturnCode.INT_POS)
                        {
                            //Transaction Commit failed
                            loTools.TransactionErrorLogger("Method Name : ManageCustomUIView" + "\t" + " Transaction Commit Failed", null);//Event ID- 46292,This function is used for Error Logger.
                            return CEnumerator.ReturnCode.INT_NEG;
                        }
                    }
                }
                else
                {
                    // Any result other than INT_POS, including INT_NEG and INT_ZERO, rolls back. A
                    // failed rollback is logged and returns INT_NEG; a successful one leaves
                    // lReturnValue as the operation's own result.
                    if (lCreateTransaction == CEnumerator.ReturnCode.INT_POS)
                    {
                        lCreateTransaction = CEnumerator.ReturnCode.INT_ZERO;
                        if (loDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.ROLLBACK) != CEnumerator.ReturnCode.INT_POS)
                        {
                            //Transaction Rollback failed
                            loTools.TransactionErrorLogger("Method Name : ManageCustomUIView" + "\t" + " Transaction Rollback Failed", null);//Event ID- 46292,This function is used for Error Logger.
                            return CEnumerator.ReturnCode.INT_NEG;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                //Routine exception is handled and logged in the External exception of Wrench_AppServer may be ignored
                loExceptionParameters = new List<string>();
                loExceptionParameters.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.UTILS, CEnumerator.StatusCode.EXCEPTION, loExceptionParameters), "", -1, -1, "", 1, default(int?),
                    CEnumerator.MessageType.ERROR, default(int?), CEnumerator.ReturnCode.INT_NEG, default(List<SubObject>));
                // An exception thrown after BEGIN but before the commit or rollback leaves
                // lCreateTransaction at INT_POS, so the finally block below still rolls the open
                // transaction back.
                lReturnValue = CEnumerator.ReturnCode.INT_NEG;
            }
            finally
            {
                if (sFailedMessage != null && sFailedMessage.Length > 0)
                {
                    moBaton.Messages.Add(sFailedMessage);
                }
                // Acts as the fallback rollback, reached only when an exception interrupted the
                // try block while the transaction was open. A failure here is logged and does not
                // change the return value.
                if (lCreateTransaction == CEnumerator.ReturnCode.INT_POS)
                {
                    if (loDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.ROLLBACK) != CEnumerator.ReturnCode.INT_POS)
                    {
                        //Transaction Rollback failed
                        loTools.TransactionErrorLogger("Method Name : ManageCustomUIView" + "\t" + " Transaction Rollback Failed", null);//Event ID- 46292,This function is used for Error Logger.
                    }

                }

                // The EXIT diagnosis runs on every path, including the early returns inside the
                // try block.
                loDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EXIT);
                loExceptionParameters = null;
                loDBManager = null;
                loDiagnostics = null;
                oCustomUIViewLinkDataSet = null;
            }

            if (lTransactionProcessed == CEnumerator.ReturnCode.INT_FAILURE)
            {
                lReturnValue = CEnumerator.ReturnCode.INT_FAILURE == lReturnValue ? lReturnValue : CEnumerator.ReturnCode.INT_FAILURE;
            }
            return lReturnValue;
        }

        /// <summary>
        /// |This will fetch the property set details of the given UICustomId
        /// </summary>
        /// <param name="iGenoKey">Key with which the property will be identified (Optional field)</param>
        /// <param name="iCustomUIViewID">Key with which the property will be identified (Mandatory field)</param>
        /// <param name="oDsPropertySetInfo"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode GetUICustomizationPropertySetDetails(int iGenoKey, int iCustomUIViewID, ref DataSet oDsPropertySetInfo)
        {
            // Diagnostics are created before the try block so the EXIT call in finally always has
            // an object to use.
            Wrench_Utilities.CDiagnostics loDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);

            #region Local Declaration

            CEnumerator.ReturnCode lReturnValue = CEnumerator.ReturnCode.INT_NEG;
            Wrench_Utilities.CDBManager loDBManager = null;
            Wrench_Utilities.CTools loTools = new Wrench_Utilities.CTools(ref moBaton);
            List<string> loExceptionParameters = null;
            List<string> loSQLHelperParams = null;
            List<string> loSQLBank = null;
            #endregion

            try
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTERING);
                
                loDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

                #region input validations

                // Rejects the call only when both keys are out of range. For example,
                // iCustomUIViewID 0 with iGenoKey -1 is rejected, while iCustomUIViewID 0 with
                // iGenoKey 0 goes through to the query.
                if (iCustomUIViewID < 1 && iGenoKey < 0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.UTILS, CEnumerator.StatusCode.PARAMS_INSUFFICIENT, null), "", -1, -1, "",
                        Convert.ToInt32(1), default(int?), CEnumerator.MessageType.ERROR, default(int?), CEnumerator.ReturnCode.INT_NEG, default(List<SubObject>));
                    return lReturnValue;
                }

                #endregion
                loDBManager = new Wrench_Utilities.CDBManager(ref moBaton);


                loSQLHelperParams = new List<string>();
                loSQLBank = new List<string>();

                #region Recoreds Property Set detail info



                // Parameter order is the genealogy key first, then the view id, both as decimal
                // strings. The same list feeds both the header and detail SQL statements.
                loSQLHelperParams.Add(Convert.ToString(iGenoKey));
               
                loSQLHelperParams.Add(Convert.ToString(iCustomUIViewID));



                loSQLBank.Add(CSQLManager.GetSQL(CEnumerator.Modules.UTILS, CEnumerator.Utilities.UTIL_SQLBANK_GetCustomUIViewPropertySetHeader, loSQLHelperParams));
                loSQLBank.Add(CSQLManager.GetSQL(CEnumerator.Modules.UTILS, CEnumerator.Utilities.UTIL_SQLBANK_GetCustomUIViewPropertySetDetail, loSQLHelperParams));
                #endregion

                // Both statements go to GetData in one call, so the returned tables are expected
                // in the same order: header first, then detail.
                oDsPropertySetInfo = loDBManager.GetData(loSQLBank, false);

                // A null result or a set with no tables adds a NO_DETAILS_FOUND message and
                // returns INT_NEG.
                if (oDsPropertySetInfo == null || oDsPropertySetInfo.Tables.Count < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.UTILS, CEnumerator.StatusCode.NO_DETAILS_FOUND, null), "", -1, -1, "",
                            Convert.ToInt32(1), default(int?), CEnumerator.MessageType.ERROR, default(int?), CEnumerator.ReturnCode.INT_NEG, default(List<SubObject>));

                    //No records found (in DB)
                    return lReturnValue;
                }

                //Naming the tables
                oDsPropertySetInfo.Tables[0].TableName = "PROPERTY_SET_HEADER";
                // Callers address the result as PROPERTY_SET_HEADER and PROPERTY_SET_DTL. If only
                // one table comes back, indexing Tables[1] throws, and the catch block reports it
                // and leaves INT_NEG.
                oDsPropertySetInfo.Tables[1].TableName = "PROPERTY_SET_DTL";

                // Reached only after both tables are named, so INT_POS means both names exist in
                // the returned set.
                lReturnValue = CEnumerator.ReturnCode.INT_POS;
            }
            catch (Exception ex)
            {
                //Routine exception is handled and logged in the External exception of Wrench_AppServer may be ignored
                loExceptionParameters = new List<string>();
                loExceptionParameters.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.UTILS, CEnumerator.StatusCode.EXCEPTION, loExceptionParameters), "", -1, -1, "", 1, default(int?),
                    CEnumerator.MessageType.ERROR, default(int?), CEnumerator.ReturnCode.INT_NEG, default(List<SubObject>));
            }
            finally
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);

                loDiagnostics = null;
                loDBManager = null;
                loExceptionParameters = null;
                loSQLHelperParams = null;
                loSQLBank = null;
            }

            return lReturnValue;
        }


        /// <summary>
        /// This will fetch the order link details of the given custom UIViewID and genealogy key
        /// </summary>
        /// <param name="iGenoKey">Key with which the property will be identified (Mandatory field)</param>
        /// <param name="iCustomUIViewID">Key with which the property will be identified (Mandatory field)</param>
        /// <param name="oDsLinkInfo"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode GetUICustomizationGenealogyOrderLinkDetails(int iGenoKey, int iCustomUIViewID, ref DataSet oDsLinkInfo)
        {
            Wrench_Utilities.CDiagnostics loDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);

            #region Local Declaration

            CEnumerator.ReturnCode lReturnValue = CEnumerator.ReturnCode.INT_NEG;
            Wrench_Utilities.CDBManager loDBManager = null;
            Wrench_Utilities.CTools loTools = new Wrench_Utilities.CTools(ref moBaton);
            List<string> loExceptionParameters = null;
            List<string> loSQLHelperParams = null;
            List<string> loSQLBank = null;
            #endregion

            try
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTERING);

                loDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

                #region input validations

                // Uses the same rule as the property set lookup: the call is refused only when the
                // view id is below 1 and the genealogy key is below 0 at the same time.
                if (iCustomUIViewID < 1 && iGenoKey < 0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.UTILS, CEnumerator.StatusCode.PARAMS_INSUFFICIENT, null), "", -1, -1, "",
                        Convert.ToInt32(1), default(int?), CEnumerator.MessageType.ERROR, default(int?), CEnumerator.ReturnCode.INT_NEG, default(List<SubObject>));
                    return lReturnValue;
                }

                #endregion

                loDBManager = new Wrench_Utilities.CDBManager(ref moBaton);


                loSQLHelperParams = new List<string>();
                loSQLBank = new List<string>();

                #region Recoreds Order Link Details

                // The genealogy key goes in as a plain value, while the second parameter is built
                // as a comparison fragment.
                loSQLHelperParams.Add(Convert.ToString(iGenoKey));
                // A view id of 7 gives the fragment "= 7". A view id of 0 or less gives "<> -1",
                // so the SQL bank text receives the operator along with the value.
                if (iCustomUIViewID > 0)
                {
                    loSQLHelperParams.Add("= " + Convert.ToString(iCustomUIViewID));
                }
                else
                {
                    loSQLHelperParams.Add("<> -1");
                }

                loSQLBank.Add(CSQLManager.GetSQL(CEnumerator.Modules.UTILS, CEnumerator.Utilities.UTIL_SQLBANK_GetCustomUIViewOrderLinkHeaderDetail_V3, loSQLHelperParams)); 
                #endregion

                // A single statement is sent here. The resulting DataSet is returned with whatever
                // table names GetData assigns.
                oDsLinkInfo = loDBManager.GetData(loSQLBank, false);

                // Only a null set or one with zero tables counts as not found. A table with zero
                // rows still returns INT_POS.
                if (oDsLinkInfo == null || oDsLinkInfo.Tables.Count < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.UTILS, CEnumerator.StatusCode.NO_DETAILS_FOUND, null), "", -1, -1, "",
                            Convert.ToInt32(1), default(int?), CEnumerator.MessageType.ERROR, default(int?), CEnumerator.ReturnCode.INT_NEG, default(List<SubObject>));

                    //No records found (in DB)
                    return lReturnValue;
                }

                lReturnValue = CEnumerator.ReturnCode.INT_POS;
            }
            catch (Exception ex)
            {
                //Routine exception is handled and logged in the External exception of Wrench_AppServer may be ignored
                loExceptionParameters = new List<string>();
                loExceptionParameters.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.UTILS, CEnumerator.StatusCode.EXCEPTION, loExceptionParameters), "", -1, -1, "", 1, default(int?),
                    CEnumerator.MessageType.ERROR, default(int?), CEnumerator.ReturnCode.INT_NEG, default(List<SubObject>));
            }
            finally
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);

                loDiagnostics = null;
                loDBManager = null;
                loExceptionParameters = null;
                loSQLHelperParams = null;
                loSQLBank = null;
            }

            return lReturnValue;
        }

        /// <summary>
        /// Method to get restricted document uploading file types
        /// </summary>
        /// <param name="oDsRestrictedFileTypes"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode GetRestrictedFileTypes(ref DataSet oDsRestrictedFileTypes)
        {
            CEnumerator.ReturnCode lReturnValue = CEnumerator.ReturnCode.INT_NEG;
            Wrench_Utilities.CDiagnostics loDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CTools loTools = new Wrench_Utilities.CTools(ref moBaton);
            List<string> loExceptionParameters = null;
            // The document class shares moBaton, so any messages it adds reach the same caller as
            // this method's own messages.
            CDocument loDocument = new CDocument(ref moBaton);
            try
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTERING);
                Wrench_Utilities.CDBManager loDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                // A fresh DataSet is passed by reference, and the document class may replace or
                // fill it.
                oDsRestrictedFileTypes = new DataSet();
                // All three filter arguments are passed as -1. Only an INT_NEG result counts as
                // failure; any other return code is treated as success.
                if (loDocument.GetRestrictedFileTypes(-1, -1, -1, ref oDsRestrictedFileTypes) == CEnumerator.ReturnCode.INT_NEG)
                {
                    return lReturnValue;
                }
                
                lReturnValue = CEnumerator.ReturnCode.INT_POS;
            }
            catch (Exception ex)
            {
                //Routine exception is handled and logged in the External exception of Wrench_AppServer may be ignored
                loExceptionParameters = new List<string>();
                loExceptionParameters.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.UTILS, CEnumerator.StatusCode.EXCEPTION, loExceptionParameters), "", -1, -1, "", 1, default(int?),
                    CEnumerator.MessageType.ERROR, default(int?), CEnumerator.ReturnCode.INT_NEG, default(List<SubObject>));
            }
            finally
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);

                loDiagnostics = null;
                loExceptionParameters = null;
            }

            return lReturnValue;
        }
        
        /// <summary>
        /// To get the UserOperation logs
        /// </summary>
        /// <param name="sLoginName"></param>
        /// <param name="roDsInput"></param>
        /// <param name="iRowCount"></param>
        /// <param name="sFilterCondition"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode GetUserOperationLogs(string sLoginName, ref DataSet roDsInput, string sFilterCondition = null, int iRowCount = 3)
        {
            Wrench_Utilities.CDiagnostics loDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);

            #region Local Declaration

            List<string> loExceptionParameters = null;
            List<string> loSQLHelperParams = null;
            List<string> loSQLBank = null;
            Wrench_Utilities.CDBManager loDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
            CEnumerator.ReturnCode lReturnValue = CEnumerator.ReturnCode.INT_NEG;
            #endregion

            try
            {
                loDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ENTERING);

                loSQLHelperParams = new List<string>();
                loSQLBank = new List<string>();
                // A null login name throws at ToString(), which the catch block reports as an
                // EXCEPTION message with INT_NEG.
                loSQLHelperParams.Add(sLoginName.ToString());
                // The row count is passed as text. A count of 0 becomes an empty string, and the
                // default of 3 becomes "3".
                loSQLHelperParams.Add(iRowCount == 0 ? "" : iRowCount.ToString());
                // A null filter is replaced by an empty string so the SQL bank always receives
                // three parameters.
                loSQLHelperParams.Add(sFilterCondition == null ? "" : sFilterCondition);
                loSQLBank.Add(CSQLManager.GetSQL(CEnumerator.Modules.UTILS, CEnumerator.Utilities.UTIL_SQLBANK_GetUserOperationLogs, loSQLHelperParams));
                roDsInput = loDBManager.GetData(loSQLBank, false);
                // INT_POS is set without inspecting the returned DataSet, so an empty result still
                // counts as success.
                lReturnValue = CEnumerator.ReturnCode.INT_POS;

            }
            catch (Exception ex)
            {
                //Routine exception is handled and logged in the External exception of Wrench_AppServer may be ignored
                loExceptionParameters = new List<string>();
                loExceptionParameters.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.UTILS, CEnumerator.StatusCode.EXCEPTION, loExceptionParameters), "", -1, -1, "", 1, default(int?),
                    CEnumerator.MessageType.ERROR, default(int?), CEnumerator.ReturnCode.INT_NEG, default(List<SubObject>));
                lReturnValue = CEnumerator.ReturnCode.INT_NEG;
            }
            finally
            {
                loDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EXIT);
                loDiagnostics = null;
                loExceptionParameters = null;
                loDBManager = null;
                loSQLHelperParams = null;
                loSQLBank = null;
            }
            return lReturnValue;
        }
        /// <summary>
        /// Method to convert datalist to individual datasets of each list based on key
        /// </summary>
        /// <param name="oDataList"></param>
        /// <returns></returns>
        public static DataSet ConvertDataListToDataSet(Dictionary<string, List<List<BaseDataType>>> oDataList)
        {
            // Static and independent of moBaton. It returns null both for null input and for any
            // failure during conversion.
            DataSet oDsTableData = null;
            DataTable oTableData = null;
            DataColumn oColumnData = null;
            DataRow oRowData = null;
            try
            {
                if (oDataList != null)
                {
                    oDsTableData = new DataSet();
                    KeyValuePair<string, List<List<BaseDataType>>> oDataListItem;
                    List<BaseDataType> oRowDataList;
                    // Dictionary Collection
                    for (int iDictionaryList = 0; iDictionaryList < oDataList.Count; iDictionaryList++)
                    {
                        // Tables are added in the dictionary's enumeration order, one DataTable
                        // per key, each named after that key.
                        oDataListItem = oDataList.ElementAt(iDictionaryList);
                        oTableData = new DataTable();
                        oTableData.TableName = oDataListItem.Key;
                        // RowData Collection
                        for (int iRowDataList = 0; iRowDataList < oDataListItem.Value.Count; iRowDataList++)
                        {
                            oRowDataList = oDataListItem.Value[iRowDataList];

                            // Add table Columns
                            if (oTableData.Columns.Count == 0)
                            {
                                for (int iColumnDataList = 0; iColumnDataList < oRowDataList.Count; iColumnDataList++)
                                {
                                    oColumnData = new DataColumn();
                                    oColumnData.ColumnName = oRowDataList[iColumnDataList].FieldName;
                                    // The column type is found by prefixing the DataType enum name
                                    // with "System.". For example, a name Int32 gives
                                    // System.Int32; a name with no matching System type makes
                                    // Type.GetType return null.
                                    oColumnData.DataType = Type.GetType("System." + ((DataType)(oRowDataList[iColumnDataList].ValueType)).ToString());
                                    oTableData.Columns.Add(oColumnData);
                                }
                                oTableData.AcceptChanges();
                            }

                            // Add values to the table
                            oRowData = oTableData.NewRow();
                            for (int iColumnDataList = 0; iColumnDataList < oRowDataList.Count; iColumnDataList++)
                            {
                                // A null value is stored as DBNull.Value so typed columns accept
                                // it. A non-null value must convert to the column type, or the row
                                // assignment throws.
                                oRowData[oRowDataList[iColumnDataList].FieldName] = oRowDataList[iColumnDataList].Value == null ? DBNull.Value : oRowDataList[iColumnDataList].Value;
                            }
                            // A key with an empty row list produces a table with no columns and no
                            // rows, which is still added to the set.
                            oTableData.Rows.Add(oRowData);
                        }

                        // Add table to the dataset
                        oDsTableData.Tables.Add(oTableData);
                        // AcceptChanges marks every added row as unchanged, so the returned set
                        // reports no pending changes.
                        oDsTableData.AcceptChanges();
                    }
                }
            }
            catch (Exception)
            {
                // Any exception discards the partly built set. Callers cannot tell a conversion
                // failure from null input.
                oDsTableData = null;
            }

            return oDsTableData;
        }

        /// <summary>
        /// Builds a new baton carrying the session and user identity fields of osBaton plus its
        /// message ProcessId; no messages are copied. A null osBaton throws NullReferenceException,
        /// which this method does not catch.
        /// </summary>
        public CBaton CopyBaton(CBaton osBaton)
        {
            CBaton LoBaton = new CBaton();          
            LoBaton.clientTimeZone = osBaton.clientTimeZone;
            LoBaton.msToken = osBaton.msToken;
            LoBaton.miLoginId = osBaton.miLoginId;
            LoBaton.msLoginName = osBaton.msLoginName;
            LoBaton.iServerId = osBaton.iServerId;
            LoBaton.msWorkStationID = osBaton.msWorkStationID;
            LoBaton.iUserId = osBaton.iUserId;
            LoBaton.sUserName = osBaton.sUserName;
            // Only ProcessId is carried over, so messages added to the copy start from an empty
            // collection under the same process id.
            LoBaton.Messages.ProcessId = osBaton.Messages.ProcessId;
            return LoBaton;
        }
        #endregion
    }
}
