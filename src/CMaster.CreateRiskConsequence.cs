/*
 * Creates a risk consequence master record and checks an update to an existing one; both methods
 * of this part of CMaster report problems by adding messages to moBaton.Messages and hand back a
 * return code. CreateRiskConsequence rejects a null input, calls ValidateCreateRiskConsequence,
 * takes a new id from CRiskManagement and reads the parent row, if any, to work out the tree
 * level. It then builds a parameter set, generates the insert from the table name and those
 * parameters, and runs it. ValidateUpdateRiskConsequence loads the stored type, leaf flag and
 * parent of the record and checks the requested values against them and against sibling and child
 * rows. Both methods open and close a diagnostic through the shared moBaton, and they give
 * ExecutionPass only on full success; on every other path they give NoReturnCode.
 */
using Wrench_DataContract.Master;
using Wrench_DataContract.Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.IO;
using System.Web;
using static Wrench_Shared.CEnumerator.BusinessEntities;
using static Wrench_Shared.CEnumerator.Masters;
using static Wrench_Shared.CEnumerator.Banners;
using SQL = Wrench_DataContract.Utilities.SQL;

namespace PelvaNix
{
    public partial class CMaster
    {
        /// <summary>
        /// Create a risk consequence
        /// </summary>
        /// <param name="oCreateRiskConsequence"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode CreateRiskConsequence(RiskConsequenceMaster oCreateRiskConsequence)
        {

            //declarations
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.NoReturnCode;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = null;
            List<SQL> oSQL = null;
            DataSet oCreateParms = null;
            DataSet oDataSet = null;
            List<string> oMessageParams = null;
            List<string> oParams = null;
            string sSQL = string.Empty;
            string sCreateSql = string.Empty;
            string sFilterSql = string.Empty;
            // Starts at -1, but both branches of the parent check below overwrite it before it is
            // used, so -1 never reaches the insert.
            int iRiskConsequenceLevelNumber = -1;
            try
            {
                //open diagnostic
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodOpen);

                //check that object isn't null
                if (oCreateRiskConsequence == null)
                {  //check to be sure object isn't null 
                    // A null input adds message 2 and returns NoReturnCode; the finally block
                    // still closes the diagnostic.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, 2), "", -1, -1, "");
                    //return false
                    return eReturnCode;
                }

                //validate the master
                if (ValidateCreateRiskConsequence(oCreateRiskConsequence) == CEnumerator.ReturnCode.ValidationFalse)
                    return eReturnCode;

                // The new id is taken before the parent lookup and the insert. It is written back
                // to the input object only once the insert passes.
                CRiskManagement oRiskManagement = new CRiskManagement(ref moBaton);

                //get the next serial id number  
                int iRiskConsequenceId = oRiskManagement.GetNextId(CEnumerator.Risk.Identifiers.RiskConsequenceId);

                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                //define sql object
                oSQL = new List<SQL>();
              
                // Only a parent id greater than zero counts as a parent; null, zero or a negative
                // value makes the new record a top-level one.
                if (oCreateRiskConsequence.RISK_CONSEQUENCE_PARENT_ID.HasValue && oCreateRiskConsequence.RISK_CONSEQUENCE_PARENT_ID > 0)
                {
                    //validate the Parent and get current level number
                    oParams = new List<string>();
                    oParams.Add(oCreateRiskConsequence.RISK_CONSEQUENCE_PARENT_ID.Value.ToString());
                    oSQL.Add(new SQL()
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.Masters, (int)CEnumerator.Masters.MasterDataIdentifiers.sqlQueryRiskConsequenceById),
                        Parameter = oParams
                    });

                    oDataSet = new DataSet();
                    // Loads the parent row by id; the same row supplies both its level number and
                    // its description below.
                    oDataSet = oDBManager.GetData(oSQL);

                    //check if ok
                    if (oDataSet == null ||
                            oDataSet.Tables.Count < 1 ||
                            oDataSet.Tables[0].Rows.Count < 1)
                    {
                        //fail
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, 169), "", -1, -1, "");
                        //return false
                        return eReturnCode;
                    }


                    // If the stored level is empty or not a number, TryParse leaves 0, so the
                    // child still gets level 1.
                    int.TryParse(oDataSet.Tables[0].Rows[0]["CONSEQUENCE_LEVEL_NUMBER"].ToString(), out iRiskConsequenceLevelNumber);
                    string oJoinQuery = oDataSet.Tables[0].Rows[0]["RISK_CONSEQUENCE_DESC"].ToString();

                    // The child sits one level below its parent: a parent at level 2 gives the new
                    // record level 3.
                    iRiskConsequenceLevelNumber = iRiskConsequenceLevelNumber + 1;
                    string sSearchDescription = oJoinQuery + "->" + oCreateRiskConsequence.RISK_CONSEQUENCE_DESC;
                }
                else
                {
                    // Top-level records always get level 0, whatever the input carries.
                    iRiskConsequenceLevelNumber = 0;
                    string sSearchDescription = oCreateRiskConsequence.RISK_CONSEQUENCE_DESC;

                }

                //build the create sql
                oCreateParms = new DataSet();
                // Each MakeParm call adds one column with its data type and value to oCreateParms,
                // and the insert statement is generated from that set further down.
                CSQLManager.MakeParm(ref oCreateParms, "RISK_CONSEQUENCE_ID", CEnumerator.DBManager.DataTypes.Numeric, iRiskConsequenceId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
               
                // The parent column is added only when there is a real parent, so top-level
                // records are inserted without a parent value.
                if (oCreateRiskConsequence.RISK_CONSEQUENCE_PARENT_ID.HasValue && oCreateRiskConsequence.RISK_CONSEQUENCE_PARENT_ID > 0)
                {
                    CSQLManager.MakeParm(ref oCreateParms, "RISK_CONSEQUENCE_PARENT_ID", CEnumerator.DBManager.DataTypes.Numeric, oCreateRiskConsequence.RISK_CONSEQUENCE_PARENT_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                CSQLManager.MakeParm(ref oCreateParms, "CONSEQUENCE_LEVEL_NUMBER", CEnumerator.DBManager.DataTypes.Numeric, iRiskConsequenceLevelNumber.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref oCreateParms, "RISK_CONSEQUENCE_CODE", CEnumerator.DBManager.DataTypes.Text, oCreateRiskConsequence.RISK_CONSEQUENCE_CODE, CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref oCreateParms, "RISK_CONSEQUENCE_DESC", CEnumerator.DBManager.DataTypes.Text, oCreateRiskConsequence.RISK_CONSEQUENCE_DESC, CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref oCreateParms, "RISK_CONSEQUENCE_TYPE", CEnumerator.DBManager.DataTypes.Numeric, oCreateRiskConsequence.RISK_CONSEQUENCE_TYPE.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                // SL_NO is sent only when it is positive; a null or zero serial number leaves the
                // column out of the insert.
                if (oCreateRiskConsequence.SL_NO.HasValue && oCreateRiskConsequence.SL_NO > 0)
                {
                    CSQLManager.MakeParm(ref oCreateParms, "SL_NO", CEnumerator.DBManager.DataTypes.Numeric, oCreateRiskConsequence.SL_NO.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                // IS_LEAF_LEVEL is sent only when it is positive, so a leaf flag of 0 is left out
                // of the insert rather than written.
                if (oCreateRiskConsequence.IS_LEAF_LEVEL.HasValue && oCreateRiskConsequence.IS_LEAF_LEVEL > 0)
                {
                    CSQLManager.MakeParm(ref oCreateParms, "IS_LEAF_LEVEL", CEnumerator.DBManager.DataTypes.Numeric, oCreateRiskConsequence.IS_LEAF_LEVEL.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                // Financial and consequence values are optional text columns and are added only
                // when they are non-empty.
                if (!string.IsNullOrEmpty(oCreateRiskConsequence.FINANCIAL_VALUE))
                {
                    CSQLManager.MakeParm(ref oCreateParms, "FINANCIAL_VALUE", CEnumerator.DBManager.DataTypes.Text, oCreateRiskConsequence.FINANCIAL_VALUE.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (!string.IsNullOrEmpty(oCreateRiskConsequence.CONSEQUENCE_VALUE))
                {
                    CSQLManager.MakeParm(ref oCreateParms, "CONSEQUENCE_VALUE", CEnumerator.DBManager.DataTypes.Text, oCreateRiskConsequence.CONSEQUENCE_VALUE, CEnumerator.DBManager.DBOperators.Equals);
                }

                // Created-by and last-edited-by are both the current user id from moBaton, so a
                // new record starts out as last edited by its creator.
                CSQLManager.MakeParm(ref oCreateParms, "CREATED_BY ", CEnumerator.DBManager.DataTypes.Numeric, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                // The two timestamps come from separate GetDate calls at millisecond accuracy.
                CSQLManager.MakeParm(ref oCreateParms, "CREATED_ON ", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Milliseconds, false), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref oCreateParms, "LAST_EDITED_BY ", CEnumerator.DBManager.DataTypes.Numeric, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref oCreateParms, "LAST_EDITED_ON ", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Milliseconds, false), CEnumerator.DBManager.DBOperators.Equals);
              
                //generate the sql
                sCreateSql = CSQLManager.GetSQL("RISK_CONSEQUENCE_MASTER", oCreateParms);
                //execute the sql
                if (oDBManager.ExecuteSQL(sCreateSql) == CEnumerator.ReturnCode.ExecutionPass)
                {
                  
                    //add to log and update baton status
                    LogOperation(CEnumerator.Masters.Operations.Create, (int)CEnumerator.Objects.RiskConsequenceMaster, iRiskConsequenceId, "Risk consequence" + oCreateRiskConsequence.RISK_CONSEQUENCE_CODE + "has been created");

                  

                    //set pk in risk object
                    oCreateRiskConsequence.RISK_CONSEQUENCE_ID = iRiskConsequenceId;

                    //complete 
                    eReturnCode = CEnumerator.ReturnCode.ExecutionPass;
                }

            }
            catch (Exception exception)
            {
                //supply message params
                oMessageParams = new List<string>();
                // The exception text becomes the parameter of message 1. eReturnCode is never set
                // to ExecutionPass here, so the caller gets NoReturnCode.
                oMessageParams.Add(exception.Message);

                //add fail to message object
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, 1, oMessageParams), "", -1, -1, "");
            }
            finally
            {
                //close diagnosis
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodClose);

                //destroy objs
                oDiagnostics = null;
                // The finally block runs on the early returns as well, so the method-close
                // diagnostic is recorded on every path.
                oDBManager = null;
                oTools = null;
                oSQL = null;
                oCreateParms = null;
                oDataSet = null;
                oMessageParams = null;
                oParams = null;
               
            }

            // This is ExecutionPass only when ExecuteSQL reported ExecutionPass; in that case the
            // create has been logged and RISK_CONSEQUENCE_ID has been set on the caller's object.
            return eReturnCode;

        }


        /// <summary>
        /// Validate update risk consequence master rec
        /// </summary>
        /// <param name="oUpdateRiskConsequence"></param>
        /// <returns></returns>
        private CEnumerator.ReturnCode ValidateUpdateRiskConsequence(RiskConsequenceMaster oUpdateRiskConsequence)
        {

            //declarations
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.NoReturnCode;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<SQL> oSQL = null;
            DataSet oCompareParms = null;
            DataSet oDataSet = null;
            List<string> oMessageParams = null;
            List<string> oParams = null;
            int iConsequenceLevelNumber = -1;
            int iConsequenceType = -1;
            int iIsLeafLevel = -1;
            // TryParse below overwrites this; an empty stored parent gives 0, which the code
            // treats as having no parent.
            int iParentId = -1;
            // Most failed checks clear this flag and let later checks run, so several messages can
            // build up in one call. The null input, missing record and bad type checks return at
            // once instead.
            bool bDataValid = true;

            try
            {
                //open diagnostic
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodOpen);

                //check that object isn't null
                if (oUpdateRiskConsequence == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, 2), "", -1, -1, "");
                    //return false
                    return eReturnCode;
                }

                // Without FullAccess for Edit the record is marked invalid, but checking carries
                // on and no message is added for this case.
                CSecurity oSecurity = new CSecurity(ref moBaton);

                //check User has Edit rights
                if (oSecurity.CheckSecurity(CEnumerator.Objects.RiskConsequenceMaster, (int)Security.Edit, CEnumerator.Masters.Security.Edit, moBaton.msLoginName,false) != CEnumerator.SecurityAccess.FullAccess)
                {
                    //no edit rights - data not valid
                    bDataValid = false;
                }

                //define db manager
                oDBManager = new CDBManager(ref moBaton);

                //define sql object
                oParams = new List<string>();
                // The record being updated is located by its own id; the stored row gives fallback
                // values for fields the request leaves empty.
                oParams.Add(oUpdateRiskConsequence.RISK_CONSEQUENCE_ID.Value.ToString());

                //define sql object
                oSQL = new List<SQL>();
                // FilterFields limits the lookup to the three columns this method reads: type,
                // leaf flag and parent id.
                oSQL.Add(new SQL()
                {
                    Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Masters, (int)CEnumerator.Masters.MasterDataIdentifiers.sqlQueryRiskConsequenceById), "RISK_CONSEQUENCE_TYPE,IS_LEAF_LEVEL,RISK_CONSEQUENCE_PARENT_ID"),
                    Parameter = oParams
                });

                //execute sql
                oDataSet = new DataSet();
                oDataSet = oDBManager.GetData(oSQL);

                //check if ok
                if (oDataSet == null ||
                        oDataSet.Tables.Count < 1 ||
                        oDataSet.Tables[0].Rows.Count < 1)
                {
                    //fail
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, 187), "", -1, -1, "");
                    //return false
                    return eReturnCode;
                }

                int.TryParse(oDataSet.Tables[0].Rows[0]["RISK_CONSEQUENCE_PARENT_ID"].ToString(), out iParentId);

                CTools oTools = new CTools(ref moBaton);

                //validate RISK_CONSEQUENCE_CODE
                if (!string.IsNullOrEmpty(oUpdateRiskConsequence.RISK_CONSEQUENCE_CODE))
                {

                    // Code uniqueness is checked among siblings only. For record 7 under parent 3
                    // taking code "A", the query counts rows with code "A", parent 3 and an id
                    // other than 7.
                    if (iParentId > 0)
                    {
                        oCompareParms = new DataSet();
                        CSQLManager.MakeParm(ref oCompareParms, "RISK_CONSEQUENCE_CODE", CEnumerator.DBManager.DataTypes.Text, oUpdateRiskConsequence.RISK_CONSEQUENCE_CODE, CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oCompareParms, "RISK_CONSEQUENCE_PARENT_ID", CEnumerator.DBManager.DataTypes.Numeric, iParentId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        // NotEqual on the record's own id stops the record from clashing with
                        // itself when it keeps its current code.
                        CSQLManager.MakeParm(ref oCompareParms, "RISK_CONSEQUENCE_ID", CEnumerator.DBManager.DataTypes.Numeric, oUpdateRiskConsequence.RISK_CONSEQUENCE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.NotEqual);

                    }
                    else
                    {
                        oCompareParms = new DataSet();
                        CSQLManager.MakeParm(ref oCompareParms, "RISK_CONSEQUENCE_CODE", CEnumerator.DBManager.DataTypes.Text, oUpdateRiskConsequence.RISK_CONSEQUENCE_CODE, CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oCompareParms, "RISK_CONSEQUENCE_ID", CEnumerator.DBManager.DataTypes.Numeric, oUpdateRiskConsequence.RISK_CONSEQUENCE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.NotEqual);
                        // For a top-level record the parent value given is NULL, so the comparison
                        // covers records without a parent and not the children of some other
                        // parent.
                        CSQLManager.MakeParm(ref oCompareParms, "RISK_CONSEQUENCE_PARENT_ID", CEnumerator.DBManager.DataTypes.Numeric, "NULL", CEnumerator.DBManager.DBOperators.Equals);

                    }

                    // Any matching row means a duplicate code, which adds message 163.
                    if (oDBManager.GetRowCount("RISK_CONSEQUENCE_MASTER", "RISK_CONSEQUENCE_CODE", oCompareParms) > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, 163), "", -1, -1, "");
                        bDataValid = false;
                    }

                }


                // A positive requested type must be a defined RiskConsequenceType value; otherwise
                // the stored type is used as the effective type.
                if (oUpdateRiskConsequence.RISK_CONSEQUENCE_TYPE.HasValue && oUpdateRiskConsequence.RISK_CONSEQUENCE_TYPE > 0)
                {
                    if (!Enum.IsDefined(typeof(CEnumerator.Risk.RiskConsequenceType), (int)oUpdateRiskConsequence.RISK_CONSEQUENCE_TYPE))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, 171), "", -1, -1, "");
                        // An undefined type adds message 171 and returns at once, skipping the
                        // checks that depend on the type.
                        return eReturnCode;
                    }
                    iConsequenceType = oUpdateRiskConsequence.RISK_CONSEQUENCE_TYPE.Value;
                }
                else
                {
                    int.TryParse(oDataSet.Tables[0].Rows[0]["RISK_CONSEQUENCE_TYPE"].ToString(), out iConsequenceType);
                }

                // A financial value is allowed only when the effective type, requested or stored,
                // is Income_Expenses.
                if (!string.IsNullOrEmpty(oUpdateRiskConsequence.FINANCIAL_VALUE) && iConsequenceType != (int)CEnumerator.Risk.RiskConsequenceType.Income_Expenses)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, 172), "", -1, -1, "");
                    bDataValid = false;
                }
                // Any supplied leaf flag, 0 included, overrides the stored one; the stored value
                // is used only when the request leaves it null.
                if (oUpdateRiskConsequence.IS_LEAF_LEVEL.HasValue)
                {
                    iIsLeafLevel = oUpdateRiskConsequence.IS_LEAF_LEVEL.Value;

                }
                else
                {
                    int.TryParse(oDataSet.Tables[0].Rows[0]["IS_LEAF_LEVEL"].ToString(), out iIsLeafLevel);
                }

                // A record can become a leaf only if no row names it as parent. For example,
                // marking record 7 as a leaf while record 9 has parent 7 gives a count of 1 and
                // message 174.
                if (iIsLeafLevel == 1)
                {
                    oCompareParms = new DataSet();
                    CSQLManager.MakeParm(ref oCompareParms, "RISK_CONSEQUENCE_PARENT_ID", CEnumerator.DBManager.DataTypes.Numeric, oUpdateRiskConsequence.RISK_CONSEQUENCE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    if (oDBManager.GetRowCount("RISK_CONSEQUENCE_MASTER", "RISK_CONSEQUENCE_ID", oCompareParms) > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, 174), "", -1, -1, "");
                        bDataValid = false;
                    }
                }
                else if (!string.IsNullOrEmpty(oUpdateRiskConsequence.FINANCIAL_VALUE) || !string.IsNullOrEmpty(oUpdateRiskConsequence.CONSEQUENCE_VALUE))
                {
                    // Any effective leaf flag other than 1, including an unparsable stored value
                    // left at 0, counts as non-leaf. A non-leaf record may carry neither a
                    // financial value nor a consequence value (message 175).
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, 175), "", -1, -1, "");
                    bDataValid = false;
                }

                //set return code
                if (bDataValid == true)
                {

                    // ExecutionPass is given only when every check that does not return early has
                    // left bDataValid true.
                    eReturnCode = CEnumerator.ReturnCode.ExecutionPass;

                }

            }
            catch (Exception exception)
            {
                //supply message params
                oMessageParams = new List<string>();
                oMessageParams.Add(exception.Message);

                //add fail to message object
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, 1, oMessageParams), "", -1, -1, "");
            }
            finally
            {
                //close diagnosis
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodClose);

                //destroy objs
                oDiagnostics = null;
                oDBManager = null;
                oSQL = null;
                oCompareParms = null;
                oDataSet = null;
                oMessageParams = null;
                oParams = null;
            }

            // The caller sees NoReturnCode for a null input, a missing record, an undefined type,
            // an exception or any failed check, and the reasons are in moBaton.Messages.
            return eReturnCode;

        }
    }
}
