using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using SQL = Wrench_DataContract.Utilities.SQL;

namespace PelvaNix
{
    /// <summary>
    /// Represents the CNumberGenerator class for Dynamic Masable Number Generation.
    /// </summary>
    public partial class CNumberGenerator
    {
        #region "Generate"

        /// <summary>
        /// This method is used to Validate the Generated Number, already used or not
        /// </summary>
        /// <param name="sGeneratedNumber">Number to validate</param>
        /// <param name="iObjectType">Object type the number belongs to</param>
        public CEnumerator.ReturnCode ValidateGeneratedNumber(string sGeneratedNumber, int iObjectType)
        {
            // Diagnostics start with the NIL trigger here and stop in finally with Stop, so every
            // exit path, early returns included, closes the trace.
            CDiagnostics mDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager mDBManager = null;

            // The result starts at Success. Several paths fall through without setting it again,
            // so reaching the end with no failure means the number is accepted.
            CEnumerator.ReturnCode enmReturnCode = CEnumerator.ReturnCode.Success;

            DataSet ds = null;
            DataSet dsDelSerNo = null;
            DataSet dsDelBlock = null;

            DataTable dtDynamicTable = null;
            DataRow dr = null;

            DataRow[] drSelected = null;
            DataRow[] drSelectedAfter = null;

            List<string> lstParameter = null;

            string sDelGeneratedSerNo = string.Empty;
            string sDelBlockValue = string.Empty;
            string sDelSerNo = string.Empty;

            string[] arrMasks = null;

            string sSql = string.Empty;
            int iTemplateID = -1;

            int intBlockID = -1;
            int iCount = 1;
            List<SQL> lsSQL;

            // dsSQL is replaced by each lookup in the block loop. Only the latest query result is
            // ever read from it.
            DataSet dsSQL = new DataSet();
            List<string> lstQuery = new List<string>();

            
            try
            {
                //Start WrenchDiagnostics
                mDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.NIL);

                // A null or empty number, or a negative object type, fails with message 2 before
                // any database work.
                if (sGeneratedNumber == null || sGeneratedNumber.Length == 0 || iObjectType < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NumberGenerator, 2), "", -1, -1, "", 1);
                    enmReturnCode = CEnumerator.ReturnCode.Failed;
                    return enmReturnCode;
                }

                // IsNumberAlreadyUsed also returns true when its own lookup throws, so a database
                // error there ends here as Failed with message 52, after it has added its own
                // message 1.
                if (IsNumberAlreadyUsed(iObjectType, sGeneratedNumber))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NumberGenerator, 52), "", -1, -1, "", 1);
                    enmReturnCode = CEnumerator.ReturnCode.Failed;
                    return enmReturnCode;
                }

                // Query 16 receives the number first and the object type second, in that order.
                lstParameter = new List<string>(); 
                lstParameter.Add(sGeneratedNumber);
                lstParameter.Add(iObjectType.ToString()); //OBJECT_TYPE

                lsSQL = new List<SQL>(); 

                lsSQL.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.NumberGenerator, 16), Parameter = lstParameter }); //Get Template Structure

                mDBManager = new CDBManager(ref moBaton);
                ds = new DataSet();
                // The new DataSet made just above is discarded, because GetData's return value
                // replaces it.
                ds = mDBManager.GetData(lsSQL, false);

                #region Prepare dataTable for Block Validation
                // When query 16 returns no rows, none of the checks below run and the method
                // returns Success.
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    // int.TryParse sets iTemplateID to 0 when TEMPLATE_ID is not a whole number,
                    // so later queries would get 0 rather than the starting -1.
                    int.TryParse(ds.Tables[0].Rows[0]["TEMPLATE_ID"].ToString(), out iTemplateID);

                    // A record marked used fails only while IS_DELETED is "0". A used record with
                    // any other IS_DELETED value skips the block checks entirely and ends as
                    // Success.
                    if (ds.Tables[0].Rows[0]["IS_USED"].ToString() == "1")
                    {
                        if (ds.Tables[0].Rows[0]["IS_DELETED"].ToString() == "0")
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NumberGenerator, 52), "", -1, -1, "", 1);
                            enmReturnCode = CEnumerator.ReturnCode.Failed;
                            return enmReturnCode;
                        }
                    }
                    else
                    {
                        // sGeneratedNumber is overwritten with the stored WRENCH_GEN_NO. From here
                        // on the block values come from the database record, not from the caller's
                        // argument.
                        sGeneratedNumber = ds.Tables[0].Rows[0]["WRENCH_GEN_NO"].ToString();
                        sDelGeneratedSerNo = ds.Tables[0].Rows[0]["WRENCH_BLOCK_ID"].ToString();
                        // Block checks need both stored strings. If either is empty, nothing
                        // further is checked and the result stays Success.
                        if (sGeneratedNumber.Length > 0 && sDelGeneratedSerNo.Length > 0)
                        {
                            dtDynamicTable = new DataTable();
                            dtDynamicTable.Columns.Add("BLOCK_ID", typeof(int));
                            dtDynamicTable.Columns.Add("BLOCK_VALUE", typeof(string));
                            // BLOCK_ID is the key, so a repeated id in the stored string throws
                            // ConstraintException. A non-numeric id throws when it is converted to
                            // int. Either way the catch block returns GracefulExit.
                            dtDynamicTable.PrimaryKey = new DataColumn[] { dtDynamicTable.Columns["BLOCK_ID"] };

                            // For example, a WRENCH_BLOCK_ID of "3_#WRENCH_SEPERATOR#_5" gives two
                            // rows, with block ids 3 and 5, in that order.
                            string[] arrSerNo = sDelGeneratedSerNo.Split(new string[] { "_#WRENCH_SEPERATOR#_" }, StringSplitOptions.None);
                            for (int iSerNoCount = 0; iSerNoCount < arrSerNo.Length; iSerNoCount++)
                            {
                                dr = dtDynamicTable.NewRow();
                                dr["BLOCK_ID"] = arrSerNo[iSerNoCount];
                                dtDynamicTable.Rows.Add(dr);
                            }
                            arrSerNo = null;

                            // Values are split the same way and filled in by position. With a
                            // WRENCH_GEN_NO of "ABC_#WRENCH_SEPERATOR#_0007", block 3 gets "ABC"
                            // and block 5 gets "0007".
                            arrMasks = sGeneratedNumber.Split(new string[] { "_#WRENCH_SEPERATOR#_" }, StringSplitOptions.None);
                            dr = null;
                            for (int iMaskCount = 0; iMaskCount < arrMasks.Length; iMaskCount++)
                            {
                                // If the value string has more parts than the id string,
                                // Rows[iMaskCount] throws and the method ends as GracefulExit. If
                                // it has fewer parts, the remaining rows keep a null BLOCK_VALUE.
                                dtDynamicTable.Rows[iMaskCount]["BLOCK_VALUE"] = arrMasks[iMaskCount];
                            }

                            lstParameter = new List<string>();
                            lstParameter.Add(iTemplateID.ToString());

                            List<string> lstTblName = new List<string>();

                            lsSQL = new List<SQL>();

                            // Queries 7 and 8 both take the template id. Their results are used
                            // below as the block definitions and the block links.
                            lsSQL.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.NumberGenerator, 7), Parameter = lstParameter });
                            lsSQL.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.NumberGenerator, 8), Parameter = lstParameter, }) ;

                            dsDelSerNo = new DataSet();
                            dsDelSerNo = mDBManager.GetData(lsSQL, false);

                            // The renames let the loop below refer to the two result tables by
                            // name rather than by index.
                            dsDelSerNo.Tables[0].TableName = "BLOCK_DETAILS";
                            dsDelSerNo.Tables[1].TableName = "BLOCK_LINKS";

                            // DataTable.Merge pairs rows by primary key when the target table has
                            // one, and otherwise appends them. It also adds the BLOCK_VALUE column
                            // if the target lacks it.
                            dsDelSerNo.Tables["BLOCK_DETAILS"].Merge(dtDynamicTable);


                            List<string> lstParam = new List<string>();
                           
                            #region Validate dependent blocks
                            // The loop returns Failed on the first block that fails. Later blocks
                            // are not checked.
                            for (int iBlock = 0; iBlock < dsDelSerNo.Tables["BLOCK_DETAILS"].Rows.Count; iBlock++)
                            {
                                // Convert.ToInt32 throws on a non-numeric BLOCK_ID, and the catch
                                // block turns that into GracefulExit.
                                intBlockID = Convert.ToInt32(dsDelSerNo.Tables["BLOCK_DETAILS"].Rows[iBlock]["BLOCK_ID"].ToString());
                                // Only blocks whose BLOCK_TYPE is AUTOGENERATE, compared without
                                // regard to case, are checked for reuse. Every other block type is
                                // skipped.
                                if (dsDelSerNo.Tables["BLOCK_DETAILS"].Rows[iBlock]["BLOCK_TYPE"].ToString().ToUpper() == "AUTOGENERATE")
                                {
                                    drSelected = null;
                                    sDelBlockValue = string.Empty;
                                    // A block with IS_INDEPENDENT "0" depends on other blocks. For
                                    // such a block, the current values of the blocks it links to
                                    // become extra conditions. Independent blocks keep
                                    // sDelBlockValue empty.
                                    if (dsDelSerNo.Tables["BLOCK_DETAILS"].Rows[iBlock]["IS_INDEPENDENT"].ToString() == "0")
                                    {
                                        // DataTable.Select with a filter expression returns every
                                        // link row whose BLOCK_ID equals this block. One row is
                                        // returned per block it depends on.
                                        drSelected = dsDelSerNo.Tables["BLOCK_LINKS"].Select("BLOCK_ID=" + intBlockID); ;
                                        if (drSelected != null && drSelected.Length > 0)
                                        {
                                            iCount = 1;
                                            for (int iLinkBlocks = 0; iLinkBlocks < drSelected.Length; iLinkBlocks++)
                                            {
                                                // Each dependency's value is read from the merged
                                                // block table. If no block row matches
                                                // DEPENDENT_BLOCK_ID, index 0 throws and the method
                                                // ends as GracefulExit.
                                                drSelectedAfter = dsDelSerNo.Tables["BLOCK_DETAILS"].Select("BLOCK_ID=" + drSelected[iLinkBlocks]["DEPENDENT_BLOCK_ID"].ToString());
                                                // With two links whose dependent values are "A" and
                                                // "B", the text becomes " AND
                                                // DEPENDENT_BLOCK_VALUE_1=*_NCS_SINGLE_QUOTES_*A*_NCS_SINGLE_QUOTES_*
                                                // AND
                                                // DEPENDENT_BLOCK_VALUE_2=*_NCS_SINGLE_QUOTES_*B*_NCS_SINGLE_QUOTES_*".
                                                // The numbering follows the order of the link rows.
                                                sDelBlockValue = sDelBlockValue + " AND " + "DEPENDENT_BLOCK_VALUE_" + iCount + "=*_NCS_SINGLE_QUOTES_*" + drSelectedAfter[0]["BLOCK_VALUE"].ToString() + "*_NCS_SINGLE_QUOTES_*" ;
                                                iCount++;
                                            }
                                        }
                                    }

                                    // Query 23 gets, in this order: an empty string, the template
                                    // id, the block id, the block value or its list id, the
                                    // dependency condition text, and "1".
                                    lstParam = new List<string>();
                                    lstParam.Add("");
                                    lstParam.Add(iTemplateID.ToString());
                                    lstParam.Add(intBlockID.ToString());
                                    // For a PRE-DEFINED block, the stored text is replaced by the
                                    // id of its matching list entry. Query 32 finds that id from
                                    // the block id and the value.
                                    if (dsDelSerNo.Tables["BLOCK_DETAILS"].Rows[iBlock]["DATA_TYPE"].ToString().ToUpper() == "PRE-DEFINED")
                                    {
                                        List<string> lstParamter1 = new List<string>();
                                        lstParamter1.Add( intBlockID.ToString());
                                        lstParamter1.Add(dsDelSerNo.Tables["BLOCK_DETAILS"].Rows[iBlock]["BLOCK_VALUE"].ToString());

                                        sSql = CSQLManager.GetSQL(Modules.NumberGenerator, 32, lstParamter1);
                                        dsSQL = new DataSet();
                                        dsSQL = mDBManager.GetData(sSql, false);
                                        if (dsSQL != null && dsSQL.Tables.Count > 0 && dsSQL.Tables[0].Rows.Count > 0)
                                        {
                                            lstParam.Add(dsSQL.Tables[0].Rows[0]["BLOCK_LOV_ID"].ToString()); //Block Value ID
                                        }
                                        else
                                        {
                                            // A pre-defined value with no matching list entry
                                            // fails with message 58.
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NumberGenerator, 58), "", -1, -1, "", 1);
                                            enmReturnCode = CEnumerator.ReturnCode.Failed;
                                            return enmReturnCode;
                                        }
                                    }
                                    else
                                    {
                                        // For any other data type, the block value text is passed
                                        // as it is, in the same position the list id takes above.
                                        lstParam.Add(dsDelSerNo.Tables["BLOCK_DETAILS"].Rows[iBlock]["BLOCK_VALUE"].ToString()); //Block Value ID
                                    }

                                    lstParam.Add(sDelBlockValue);
                                    // iCount is reset, so a query 23 that returns no rows leaves
                                    // the count at zero and the block passes.
                                    iCount = 0;
                                    lstParam.Add("1");


                                    sSql = CSQLManager.GetSQL(Modules.NumberGenerator, 23, lstParam);
                                    dsSQL = new DataSet();
                                    dsSQL = mDBManager.GetData(sSql, false);
                                    if (dsSQL != null && dsSQL.Tables.Count > 0 && dsSQL.Tables[0].Rows.Count > 0)
                                    {
                                        // int.TryParse sets iCount to 0 when CNT cannot be parsed,
                                        // so an unreadable count also lets the block pass.
                                        int.TryParse(dsSQL.Tables[0].Rows[0]["CNT"].ToString(), out iCount);
                                        if (iCount > 0)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NumberGenerator, 59), "", -1, -1, "", 1);
                                            return enmReturnCode = CEnumerator.ReturnCode.Failed;
                                        }
                                    }
                                }
                            } 
                            #endregion
                        }
                    }
                }

                #endregion
            }
            catch (Exception exp)
            {
                // Exceptions end as GracefulExit rather than Failed, so a caller can tell an error
                // apart from a number that was rejected. The exception text goes into message 1.
                enmReturnCode = CEnumerator.ReturnCode.GracefulExit;
                List<string> lstTemp = new List<string>();
                lstTemp.Add(exp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NumberGenerator, 1, lstTemp, 1), "", -1, -1, "", 1);
            }
            finally
            {
                // Stop WrenchDiagnostics
                mDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                mDiagnostics = null;

                mDBManager = null;
                ds = null;
                dsDelBlock = null;
                dsDelSerNo = null;

                dtDynamicTable = null;
                dr = null;

                drSelected = null;
                drSelectedAfter = null;
                lstParameter = null;
            }
            return enmReturnCode;
        }

        /// <summary>
        /// Returns true when the number already exists in a business table for the given object
        /// type. The argument holds the caller's object type, even though it is named as a module
        /// id. Object types not listed in the switch always return false, and any exception returns
        /// true.
        /// </summary>
        private bool IsNumberAlreadyUsed(int iModuleID, string sGeneratedNumber)
        {
            CDiagnostics mDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager mDBManager = null;

            DataSet ds = null;
            List<string> lstArgs = null;
            bool blnExists = false;
            
            try
            {
                //Start WrenchDiagnostics
                mDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.NIL);

                // With a null sGeneratedNumber, .Length throws before the comparison is made. That
                // exception is caught below and the method returns true.
                if (iModuleID < 0 && sGeneratedNumber.Length == 0)
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.NumberGenerator, 2));

                ds = new DataSet();
                mDBManager = new CDBManager(ref moBaton);

                // Each case fills ds with one equality parameter and calls GetRowCount on a table
                // and column. Cases that check several places make a new DataSet for each
                // parameter.
                switch (iModuleID)
                {
                    case (int)CDBEnumManager.EnumObjectType.DocNumber://0
                    case (int)CDBEnumManager.EnumObjectType.RecordApprovalFlow://17
                    case (int)CDBEnumManager.EnumObjectType.DocumentReview://19
                        // Document-type numbers are checked against DOC_NO, CLIENT_DOC_NO and
                        // VENDOR_DOC_NO, first in DOC_INFO and then in WBS_DETAILS. The search
                        // stops at the first place that has a match.
                        CSQLManager.MakeParm(ref ds, "DOC_NO", CEnumerator.DBManager.DataTypes.Varchar, sGeneratedNumber, CEnumerator.DBManager.DBOperators.EqualTo);
                        // The WITH(NOLOCK) table hint makes SQL Server count without taking shared
                        // locks, so rows that are not yet committed can be counted.
                        if (mDBManager.GetRowCount("DOC_INFO WITH(NOLOCK)", "DOC_NO", ds) < 1)
                        {
                            ds = new DataSet();
                            CSQLManager.MakeParm(ref ds, "CLIENT_DOC_NO", CEnumerator.DBManager.DataTypes.Varchar, sGeneratedNumber, CEnumerator.DBManager.DBOperators.EqualTo);
                            if (mDBManager.GetRowCount("DOC_INFO WITH(NOLOCK)", "CLIENT_DOC_NO", ds) < 1)
                            {
                                ds = new DataSet();
                                CSQLManager.MakeParm(ref ds, "VENDOR_DOC_NO", CEnumerator.DBManager.DataTypes.Varchar, sGeneratedNumber, CEnumerator.DBManager.DBOperators.EqualTo);
                                if (mDBManager.GetRowCount("DOC_INFO WITH(NOLOCK)", "VENDOR_DOC_NO", ds) < 1)
                                {
                                    ds = new DataSet();
                                    CSQLManager.MakeParm(ref ds, "DOC_NO", CEnumerator.DBManager.DataTypes.Varchar, sGeneratedNumber, CEnumerator.DBManager.DBOperators.EqualTo);
                                    if (mDBManager.GetRowCount("WBS_DETAILS WITH(NOLOCK)", "DOC_NO", ds) < 1)
                                    {
                                        ds = new DataSet();
                                        CSQLManager.MakeParm(ref ds, "CLIENT_DOC_NO", CEnumerator.DBManager.DataTypes.Varchar, sGeneratedNumber, CEnumerator.DBManager.DBOperators.EqualTo);
                                        if (mDBManager.GetRowCount("WBS_DETAILS WITH(NOLOCK)", "CLIENT_DOC_NO", ds) < 1)
                                        {
                                            ds = new DataSet();
                                            CSQLManager.MakeParm(ref ds, "VENDOR_DOC_NO", CEnumerator.DBManager.DataTypes.Varchar, sGeneratedNumber, CEnumerator.DBManager.DBOperators.EqualTo);
                                            if (mDBManager.GetRowCount("WBS_DETAILS WITH(NOLOCK)", "VENDOR_DOC_NO", ds) > 0)
                                            {
                                                blnExists = true;
                                            }
                                        }
                                        else
                                        {
                                            blnExists = true;
                                        }
                                    }
                                    else
                                    {
                                        blnExists = true;
                                    }
                                }
                                else
                                {
                                    blnExists = true;
                                }
                            }
                            else
                            {
                                blnExists = true;
                            }
                        }
                        else
                        {
                            blnExists = true;
                        }
                        break;
                    case (int)CDBEnumManager.EnumObjectType.ItemMaster://2
                        CSQLManager.MakeParm(ref ds, "PART_NO", CEnumerator.DBManager.DataTypes.Varchar, sGeneratedNumber, CEnumerator.DBManager.DBOperators.EqualTo);
                        if (mDBManager.GetRowCount("PART_MASTER", "PART_NO", ds) > 0)
                        {
                            blnExists = true;
                        }
                        break;
                    case (int)CDBEnumManager.EnumObjectType.DCN://4
                        CSQLManager.MakeParm(ref ds, "DCN_REF_NO", CEnumerator.DBManager.DataTypes.Varchar, sGeneratedNumber, CEnumerator.DBManager.DBOperators.EqualTo);
                        if (mDBManager.GetRowCount("DCN_MST", "DCN_REF_NO", ds) > 0)
                        {
                            blnExists = true;
                        }
                        break;
                    case (int)CDBEnumManager.EnumObjectType.ChangeRequest://3
                        CSQLManager.MakeParm(ref ds, "CR_REF_NO", CEnumerator.DBManager.DataTypes.Varchar, sGeneratedNumber, CEnumerator.DBManager.DBOperators.EqualTo);
                        if (mDBManager.GetRowCount("CR_MST", "CR_REF_NO", ds) > 0)
                        {
                            blnExists = true;
                        }
                        break;
                    case (int)CDBEnumManager.EnumObjectType.MoM://9
                        CSQLManager.MakeParm(ref ds, "MOM_REF_NO", CEnumerator.DBManager.DataTypes.Varchar, sGeneratedNumber, CEnumerator.DBManager.DBOperators.EqualTo);
                        if (mDBManager.GetRowCount("MOM_MASTER", "MOM_REF_NO", ds) > 0)
                        {
                            blnExists = true;
                        }

                        //Meeting
                        try
                        {
                            // A match in MOM_MASTER has already set blnExists. Any failure while
                            // checking MEETING_HEADER is swallowed, so it neither clears that
                            // result nor reaches the outer catch.
                            ds = new DataSet();
                            CSQLManager.MakeParm(ref ds, "MEETING_REF_NO", CEnumerator.DBManager.DataTypes.Varchar, sGeneratedNumber, CEnumerator.DBManager.DBOperators.EqualTo);
                            if (mDBManager.GetRowCount("MEETING_HEADER", "MEETING_REF_NO", ds) > 0)
                            {
                                blnExists = true;
                            }
                        }
                        catch
                        {

                        }

                        break;
                    case (int)CDBEnumManager.EnumObjectType.PWO://5
                        CSQLManager.MakeParm(ref ds, "ORDER_NO", CEnumerator.DBManager.DataTypes.Varchar, sGeneratedNumber, CEnumerator.DBManager.DBOperators.EqualTo);
                        if (mDBManager.GetRowCount("ORDER_MASTER", "ORDER_NO", ds) > 0)
                        {
                            blnExists = true;
                        }
                        break;
                    case (int)CDBEnumManager.EnumObjectType.BudgetFollowUp://26
                        CSQLManager.MakeParm(ref ds, "FO_NO", CEnumerator.DBManager.DataTypes.Varchar, sGeneratedNumber, CEnumerator.DBManager.DBOperators.EqualTo);
                        if (mDBManager.GetRowCount("FO_HDR", "FO_NO", ds) > 0)
                        {
                            blnExists = true;
                        }
                        break;
                    case (int)CDBEnumManager.EnumObjectType.Transmittal://13
                        CSQLManager.MakeParm(ref ds, "TRANS_REF_NO", CEnumerator.DBManager.DataTypes.Varchar, sGeneratedNumber, CEnumerator.DBManager.DBOperators.EqualTo);
                        if (mDBManager.GetRowCount("TRANSMITTAL_MST", "TRANS_REF_NO", ds) > 0)
                        {
                            blnExists = true;
                        }
                        break;
                    case (int)CDBEnumManager.EnumObjectType.clsSubmittal://39
                        CSQLManager.MakeParm(ref ds, "SUBMITTAL_REF_NO", CEnumerator.DBManager.DataTypes.Varchar, sGeneratedNumber, CEnumerator.DBManager.DBOperators.EqualTo);
                        if (mDBManager.GetRowCount("SUBMITTAL_MST", "SUBMITTAL_REF_NO", ds) > 0)
                        {
                            blnExists = true;
                        }
                        break;
                    case (int)CDBEnumManager.EnumObjectType.NCRDSB://40
                        CSQLManager.MakeParm(ref ds, "PACKAGE_NUMBER", CEnumerator.DBManager.DataTypes.Varchar, sGeneratedNumber, CEnumerator.DBManager.DBOperators.EqualTo);
                        if (mDBManager.GetRowCount("PACKAGE_HDR", "PACKAGE_NUMBER", ds) > 0)
                        {
                            blnExists = true;
                        }
                        break;
                    case (int)CDBEnumManager.EnumObjectType.CBSModule154://54
                        // Cost numbers are checked in order against budget line items,
                        // commitments, change orders and change requests. The first positive count
                        // ends the search.
                        ds = new DataSet();
                        CSQLManager.MakeParm(ref ds, "BUDGET_LINEITEM_NO", CEnumerator.DBManager.DataTypes.Varchar, sGeneratedNumber, CEnumerator.DBManager.DBOperators.EqualTo);
                        if (mDBManager.GetRowCount("COST_BUDGET_LINEITEM", "BUDGET_LINEITEM_NO", ds) > 0)
                        {
                            blnExists = true;
                        }
                        else
                        {
                            ds = new DataSet();
                            CSQLManager.MakeParm(ref ds, "COMMITMENT_REF_NO", CEnumerator.DBManager.DataTypes.Varchar, sGeneratedNumber, CEnumerator.DBManager.DBOperators.EqualTo);
                            if (mDBManager.GetRowCount("COST_COMMITMENT", "COMMITMENT_REF_NO", ds) > 0)
                            {
                                blnExists = true;
                            }
                            else
                            {
                                ds = new DataSet();
                                CSQLManager.MakeParm(ref ds, "CHANGE_ORDER_REF_NO", CEnumerator.DBManager.DataTypes.Varchar, sGeneratedNumber, CEnumerator.DBManager.DBOperators.EqualTo);
                                if (mDBManager.GetRowCount("COST_CHANGE_ORDER_HDR", "CHANGE_ORDER_REF_NO", ds) > 0)
                                {
                                    blnExists = true;
                                }
                                else
                                {
                                    ds = new DataSet();
                                    CSQLManager.MakeParm(ref ds, "CHANGE_REQUEST_REF_NO", CEnumerator.DBManager.DataTypes.Varchar, sGeneratedNumber, CEnumerator.DBManager.DBOperators.EqualTo);
                                    if (mDBManager.GetRowCount("COST_CHANGE_REQUEST_HDR", "CHANGE_REQUEST_REF_NO", ds) > 0)
                                    {
                                        blnExists = true;
                                    }
                                }
                            }
                        }
                        break;
                    case (int)CDBEnumManager.EnumObjectType.RecordResponse://53
                        CSQLManager.MakeParm(ref ds, "COMMENT_NO", CEnumerator.DBManager.DataTypes.Varchar, sGeneratedNumber, CEnumerator.DBManager.DBOperators.EqualTo);
                        if (mDBManager.GetRowCount("COMMENTS_RESPONSE_SHEET", "COMMENT_NO", ds) > 0)
                        {
                            blnExists = true;
                        }
                        break;
                    //SNAG Generation 
                    case (int)CDBEnumManager.EnumObjectType.Snag://69
                        CSQLManager.MakeParm(ref ds, "SNAG_REF_NO", CEnumerator.DBManager.DataTypes.Varchar, sGeneratedNumber, CEnumerator.DBManager.DBOperators.EqualTo);
                        if (mDBManager.GetRowCount("SNAG_HDR", "SNAG_REF_NO", ds) > 0)
                        {
                            blnExists = true;
                        }
                        break;
                    //ISSUE Generation 
                    case (int)CDBEnumManager.EnumObjectType.Issue://70
                        CSQLManager.MakeParm(ref ds, "ISSUE_REF_NO", CEnumerator.DBManager.DataTypes.Varchar, sGeneratedNumber, CEnumerator.DBManager.DBOperators.EqualTo);
                        if (mDBManager.GetRowCount("ISSUE_HDR", "ISSUE_REF_NO", ds) > 0)
                        {
                            blnExists = true;
                        }
                        break;
                    //NCR Generation 
                    case (int)CDBEnumManager.EnumObjectType.NCR://71
                        CSQLManager.MakeParm(ref ds, "NCR_REF_NO", CEnumerator.DBManager.DataTypes.Varchar, sGeneratedNumber, CEnumerator.DBManager.DBOperators.EqualTo);
                        if (mDBManager.GetRowCount("NCR_HDR", "NCR_REF_NO", ds) > 0)
                        {
                            blnExists = true;
                        }
                        break;
                    //Risk Generation
                    case (int)CDBEnumManager.EnumObjectType.Risk://72
                        CSQLManager.MakeParm(ref ds, "RISK_NUMBER", CEnumerator.DBManager.DataTypes.Varchar, sGeneratedNumber, CEnumerator.DBManager.DBOperators.EqualTo);
                        if (mDBManager.GetRowCount("RISK_REGISTER_DTL", "RISK_NUMBER", ds) > 0)
                        {
                            blnExists = true;
                        }
                        break;
                    case (int)CDBEnumManager.EnumObjectType.PreQualification://84
                        CSQLManager.MakeParm(ref ds, "PREQUALIFICATION_REF_NO", CEnumerator.DBManager.DataTypes.Varchar, sGeneratedNumber, CEnumerator.DBManager.DBOperators.EqualTo);
                        if (mDBManager.GetRowCount("VENDOR_PREQUALIFICATION_HDR", "PREQUALIFICATION_REF_NO", ds) > 0)
                        {
                            blnExists = true;
                        }
                        break;
                    //Live comment Generation
                    case (int)CDBEnumManager.EnumObjectType.LiveComment://86
                        CSQLManager.MakeParm(ref ds, "SESSION_NAME", CEnumerator.DBManager.DataTypes.Varchar, sGeneratedNumber, CEnumerator.DBManager.DBOperators.EqualTo);
                        if (mDBManager.GetRowCount("BB_SESSIONS", "SESSION_NAME", ds) > 0)
                        {
                            blnExists = true;
                        }
                        // Both session tables are always queried for live comments. A match in
                        // either one gives true.
                        ds = null;
                        CSQLManager.MakeParm(ref ds, "SESSION_NAME", CEnumerator.DBManager.DataTypes.Varchar, sGeneratedNumber, CEnumerator.DBManager.DBOperators.EqualTo);
                        if (mDBManager.GetRowCount("LIVE_COMMENT_SESSION", "SESSION_NAME", ds) > 0)
                        {
                            blnExists = true;
                        }
                        break;
                    case (int)CDBEnumManager.EnumObjectType.BOQhdr://30
                        CSQLManager.MakeParm(ref ds, "REV_NUMBER", CEnumerator.DBManager.DataTypes.Varchar, sGeneratedNumber, CEnumerator.DBManager.DBOperators.EqualTo);
                        if (mDBManager.GetRowCount("BOQ_HDR_REV", "REV_NUMBER", ds) > 0)
                        {
                            blnExists = true;
                        }
                        break;
                    case (int)CDBEnumManager.EnumObjectType.Tender://90
                        CSQLManager.MakeParm(ref ds, "TENDER_REF_NO", CEnumerator.DBManager.DataTypes.Varchar, sGeneratedNumber, CEnumerator.DBManager.DBOperators.EqualTo);
                        if (mDBManager.GetRowCount("TENDER_DTL", "TENDER_REF_NO", ds) > 0)
                        {
                            blnExists = true;
                        }
                        break;
                    case (int)CDBEnumManager.EnumObjectType.JMS://91
                        CSQLManager.MakeParm(ref ds, "JMS_REF_NO", CEnumerator.DBManager.DataTypes.Varchar, sGeneratedNumber, CEnumerator.DBManager.DBOperators.EqualTo);
                        if (mDBManager.GetRowCount("JMS_HDR", "JMS_REF_NO", ds) > 0)
                        {
                            blnExists = true;
                        }
                        break;
                    case (int)CDBEnumManager.EnumObjectType.RFI://93
                        CSQLManager.MakeParm(ref ds, "RFI_REF_NO", CEnumerator.DBManager.DataTypes.Varchar, sGeneratedNumber, CEnumerator.DBManager.DBOperators.EqualTo);
                        if (mDBManager.GetRowCount("RFI_HDR", "RFI_REF_NO", ds) > 0)
                        {
                            blnExists = true;
                        }
                        break;
                    // Technical tenders are checked against the same TENDER_DTL column as ordinary
                    // tenders, so a number used by either type counts as taken.
                    case (int)CDBEnumManager.EnumObjectType.TechnicalTender://101
                        CSQLManager.MakeParm(ref ds, "TENDER_REF_NO", CEnumerator.DBManager.DataTypes.Varchar, sGeneratedNumber, CEnumerator.DBManager.DBOperators.EqualTo);
                        if (mDBManager.GetRowCount("TENDER_DTL", "TENDER_REF_NO", ds) > 0)
                        {
                            blnExists = true;
                        }
                        break;
                    case (int)CDBEnumManager.EnumObjectType.COP://110
                        CSQLManager.MakeParm(ref ds, "COP_REF_NO", CEnumerator.DBManager.DataTypes.Varchar, sGeneratedNumber, CEnumerator.DBManager.DBOperators.EqualTo);
                        if (mDBManager.GetRowCount("COP_HDR", "COP_REF_NO", ds) > 0)
                        {
                            blnExists = true;
                        }
                        break;
                }
            }
            catch (Exception exp)
            {
                // Treating an error as "already used" makes the caller reject the number rather
                // than accept it.
                blnExists = true;
                lstArgs = new List<string>();
                lstArgs.Add(exp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NumberGenerator, 1, lstArgs, 1), "", -1, -1, "", 1);
            }
            finally
            {
                mDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                mDiagnostics = null;

                mDBManager = null;
                ds = null;
                lstArgs = null;
            }

            return blnExists;
        }
        #endregion

        /// <summary>
        /// This method is used to Get Deleted Numbers 
        /// </summary>
        /// <param name="iTemplateID">Passed</param>
        /// <param name="oDsFilterCondition">Passed</param>
        /// <param name="oDsDeletedNumbers">Returned</param>
        public CEnumerator.ReturnCode GetDeletedNumbers(int iTemplateID, DataSet oDsFilterCondition, ref DataSet oDsDeletedNumbers)
        {
            CDiagnostics mDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager mDBManager = null;
            // The result starts as Failed and becomes Success only when rows come back. An empty
            // result gives Failed with no message added.
            CEnumerator.ReturnCode enmReturnCode = CEnumerator.ReturnCode.Failed;

            List<string> lstArguments = null;
            List<string> lstParameter = null;
            string sSql = string.Empty;
            CUtility objUtility;
            string sFilterCondition = string.Empty;
            try
            {
                //Start WrenchDiagnostics
                mDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.NIL);

                // Template ids below 1 fail with message 2, and the output dataset is left
                // untouched.
                if (iTemplateID < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NumberGenerator, 2), "", -1, -1, "", 1);
                    return enmReturnCode;
                }

                objUtility = new CUtility(ref moBaton);

                // A filter is built only when the first table has at least one row. Otherwise the
                // query runs with an empty condition.
                if (oDsFilterCondition != null && oDsFilterCondition.Tables.Count > 0 && oDsFilterCondition.Tables[0].Rows.Count > 0)
                {
                    sFilterCondition = objUtility.MakeFilterCondition(oDsFilterCondition);
                }
                else
                {
                    sFilterCondition = string.Empty;
                }

                // A condition that does not already start with "and", in any case, is wrapped. For
                // example, "STATUS = 1" becomes " AND ( STATUS = 1 ) ".
                if (sFilterCondition.Length > 0 && !sFilterCondition.TrimStart().StartsWith("and", StringComparison.OrdinalIgnoreCase))
                {
                    sFilterCondition = " AND ( " + sFilterCondition + " ) ";
                }

                // Filters that mention BLOCK_VALUE go to query 30, which also takes the number of
                // times that column appears. All other filters go to query 18.
                if (sFilterCondition.Trim().Length > 0 && sFilterCondition.Contains("BLOCK_VALUE"))
                {
                    string searchText = "BLOCK_VALUE";
                    // Only whole tokens between spaces and dots are counted. "T.BLOCK_VALUE = 'x'
                    // OR T.BLOCK_VALUE = 'y'" counts 2, but "BLOCK_VALUE='x'" counts 0, because
                    // its token is the whole expression.
                    int totalOccurrences = sFilterCondition.Split(new[] { ' ', '.' }).Count(s => s.Equals(searchText.Trim()));

                    lstParameter = new List<string>();
                    lstParameter.Add(iTemplateID.ToString());
                    lstParameter.Add(sFilterCondition);
                    lstParameter.Add(totalOccurrences.ToString());

                    sSql = CSQLManager.GetSQL(Modules.NumberGenerator, 30, lstParameter);
                }
                else
                {
                    lstParameter = new List<string>();
                    lstParameter.Add(iTemplateID.ToString());
                    lstParameter.Add(sFilterCondition);

                    sSql = CSQLManager.GetSQL(Modules.NumberGenerator, 18, lstParameter);
                }

                mDBManager = new CDBManager(ref moBaton);

                // The caller's dataset reference is replaced with whatever GetData returns,
                // including when it returns no rows.
                oDsDeletedNumbers = mDBManager.GetData(sSql, false);
                if (oDsDeletedNumbers != null && oDsDeletedNumbers.Tables.Count > 0 && oDsDeletedNumbers.Tables[0].Rows.Count > 0)
                {
                    enmReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception exp)
            {
                // Exceptions keep the starting Failed result and add message 1, which carries the
                // exception text.
                lstArguments = new List<string>();
                lstArguments.Add(exp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NumberGenerator, 1, lstArguments, 1), "", -1, -1, "", 1);
            }
            finally
            {
                // Stop WrenchDiagnostics
                mDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                mDiagnostics = null;

                mDBManager = null;
                lstArguments = null;
                lstParameter = null;
            }
            return enmReturnCode;
        }
    }
}
