/*
 * Runs master-specific business checks on the first row of the INPUT_MAIN table before a master
 * record is updated, and returns Success only when the chosen branch finds nothing to reject. A
 * basic shape check comes first. A switch on the master id then picks one branch: a security and
 * duplicate-code check for documents, a duplicate check for check points, rules for revision
 * series and their detail rows, or a range check for response values. Each rejection adds a Master
 * module message to moBaton.Messages and returns Failure at once, so only the first problem found
 * is reported. Any exception also becomes a message and yields Failure, and the diagnostic stop
 * trace runs on every path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using static Wrench_Shared.CEnumerator;
using Newtonsoft.Json;

namespace PelvaNix
{
    public partial class CMaster
    {
        /// <summary>
        /// Additional validations for master updates
        /// </summary>
        /// <param name="iMasterID">Values from CEnumerator.Masters </param>
        /// <returns>
        /// -1 for error
        /// 1 is success
        /// </returns>
        public ReturnCode AdditionalValidateUpdateMaster(int iMasterID, ref DataSet oDsInput)
        {
            var oDiag = new CDiagnostics(ref moBaton);
            // Starts as Failure so that every early return and the catch path report failure
            // without setting it again; only the end of the try block switches it to Success.
            ReturnCode iMasterValidated = ReturnCode.Failure;
            CDBManager oDBManager = null;
            List<string> oSqlTrans = null;
            DataSet oParm = null;
            List<string> oParmValues = null;
            List<string> oParmField = null;
            int iOriginId = -1;
            DataSet oDsOriginRecord = null;
            List<string> oOriginParms = null;
            var oCSecurity = new CSecurity(ref moBaton);
            DataSet oDsDialogue = null;
            DataSet oDsCktPtChecker = null;
            string sCheckPointDescription = string.Empty;
            string sSecurableOrigin = string.Empty;
            int iOriRevMode = -1;
            int iCntext = -1;
            bool bSuccess = true;
            long outputFileSize;
            try
            {

                //strt diag src...
                oDiag.WrenchDiagnosis(DiagnosisTrigger.SOURCE);

                // Created before the input check so that every branch shares one database manager;
                // the finally block releases it.
                oDBManager = new CDBManager(ref moBaton);


                // Every branch reads only Rows[0], so the table must exist with at least one row.
                // The PROCESS_ID column must be present and the master id must be at least 1.
                // Failing any of these gives message 2 and Failure.
                if (oDsInput == null || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count <= 0 || !oDsInput.Tables["INPUT_MAIN"].Columns.Contains("PROCESS_ID") || iMasterID < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MASTER, 2, null, 1), "", -1, -1);
                    return iMasterValidated;
                }


                // A master id that matches no case skips every check and falls through to Success.
                switch (iMasterID)
                {
                    case (int)Masters.DOC_MASTER:
                        // ORIGIN is compared as text with the integer value of each origin type,
                        // so it must hold the plain number. Each origin type needs the Add right
                        // on its own securable item. An ORIGIN matching none of the four skips the
                        // security check. A refused check returns Failure without adding a message
                        // here.
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORIGIN"].ToString() == ((int)Document.OriginType.INTERNAL).ToString())
                        {
                            if (oCSecurity.CheckSecurity<CEnumerator.Masters.Security>(Objects.DOC_MASTER,(int)Masters.DocMaster.SecurableItems.NEW_SEQUENCE_INTERNAL_DOC, Masters.Security.Add, moBaton.msLoginName) != SecurityAccess.Granted) return iMasterValidated;
                        }
                        else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORIGIN"].ToString() == ((int)Document.OriginType.SUBCONTRACTOR).ToString())
                        {
                            if (oCSecurity.CheckSecurity<CEnumerator.Masters.Security>(Objects.DOC_MASTER, (int)Masters.DocMaster.SecurableItems.NEW_SEQUENCE_SUBCONTRACTOR_DOCUMENT, Masters.Security.Add, moBaton.msLoginName) != SecurityAccess.Granted) return iMasterValidated;
                        }
                        else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORIGIN"].ToString() == ((int)Document.OriginType.MAIN_CONTRACTOR).ToString())
                        {
                            if (oCSecurity.CheckSecurity<CEnumerator.Masters.Security>(Objects.DOC_MASTER, (int)Masters.DocMaster.SecurableItems.NEW_SEQUENCE_MAIN_CONTRACTOR_DOCUMENT, Masters.Security.Add, moBaton.msLoginName) != SecurityAccess.Granted) return iMasterValidated;
                        }
                        else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORIGIN"].ToString() == ((int)Document.OriginType.OTHER).ToString())
                        {
                            if (oCSecurity.CheckSecurity<CEnumerator.Masters.Security>(Objects.DOC_MASTER,(int)Masters.DocMaster.SecurableItems.NEW_SEQUENCE_OTHER_ORIGIN_DOC, Masters.Security.Add,moBaton.msLoginName) != SecurityAccess.Granted) return iMasterValidated;
                        }






                        // The duplicate-code check runs only when ORIGIN_CODE is present and not
                        // blank after trimming; a missing column or blank code skips it.
                        if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("ORIGIN_CODE") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORIGIN_CODE"].ToString().Trim().Length > 0)
                        {

                            //check if origin already exists...
                            oDsOriginRecord = new DataSet();
                            // The input ORIGIN_ID keys a lookup whose result is read into
                            // iOriginId, which starts at -1.
                            CSQLManager.MakeParm(ref oDsOriginRecord, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.Num, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORIGIN_ID"].ToString());
                            oDBManager.GetFieldValue<int>("ORIGIN", "ORIGIN", ref iOriginId, oDsOriginRecord);
                            oOriginParms = new List<string>();
                            oOriginParms.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORIGIN_CODE"].ToString());
                            oOriginParms.Add(iOriginId.ToString());
                            oOriginParms.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORIGIN_ID"].ToString());

                            // The query gets three values in order: the new origin code, the value
                            // read into iOriginId, and the input ORIGIN_ID.
                            oDsOriginRecord = oDBManager.GetData(CSQLManager.GetSQL(Modules.MASTER, (int)Masters.DocMaster.OriginMaster.CODE_ALREADY_EXISTS, oOriginParms), false);

                            // Any returned row counts as an existing code and rejects the update
                            // with message 34; a null result or an empty table passes.
                            if (oDsOriginRecord != null && oDsOriginRecord.Tables.Count > 0 && oDsOriginRecord.Tables[0].Rows.Count > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MASTER, 34, null, 1), "", -1, -1);
                                return iMasterValidated;
                            }
                        }
                        // Rejects MAXIMUM_ALLOWED_FILE_SIZE with message 43 when its text is
                        // longer than the ten digits of UInt32.MaxValue (4294967295), or when it
                        // parses as a long greater than 4294967296. For example, "5000000000" has
                        // ten characters but parses above the limit, so it is rejected. DBNull, a
                        // missing column, or text of at most ten characters that does not parse
                        // all pass.
                        if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("MAXIMUM_ALLOWED_FILE_SIZE") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAXIMUM_ALLOWED_FILE_SIZE"].Equals(DBNull.Value) == false && (oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAXIMUM_ALLOWED_FILE_SIZE"].ToString().Length > UInt32.MaxValue.ToString().Length || ((Int64.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAXIMUM_ALLOWED_FILE_SIZE"].ToString(), out outputFileSize) && outputFileSize > 4294967296L))))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MASTER, 43, null, 1), "", -1, -1);
                            return iMasterValidated;
                        }
                        break;

                    case (int)Masters.DOC_POINTS_MASTER:

                        // A CHECK_POINT_ID that does not parse leaves iCntext at 0 rather than -1,
                        // and the lookup below then runs with 0.
                        Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CHECK_POINT_ID"].ToString(), out iCntext);
                        oParmValues = new List<string>();
                        oParmValues.Add(iCntext.ToString());

                        oSqlTrans = new List<string>();
                        oSqlTrans.Add(CSQLManager.GetSQL(Modules.CHECK_POINT, (int)Masters.DocMaster.CheckPointMaster.SELECT_CHECK_POINT, oParmValues));

                        oDsDialogue = new DataSet();
                        oDsDialogue = oDBManager.GetData(oSqlTrans, false);

                        // The check point must already exist; when no row is returned, message 2
                        // is added with "checkpoint" as its parameter.
                        if (oDsDialogue == null || oDsDialogue.Tables.Count < 1 || oDsDialogue.Tables[0].Rows.Count < 1)
                        {
                            oParmValues = new List<string>();
                            oParmValues.Add("checkpoint");
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MASTER, 2, oParmValues, 1), "", -1, -1);
                            return iMasterValidated;

                        }

                        // Remarks come from the input when non-null and non-empty, and from the
                        // stored record when the input is DBNull. They stay empty when the input
                        // is an empty string.
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CHECK_POINT_REMARKS"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["CHECK_POINT_REMARKS"].ToString().Length > 0)
                        {
                            sSecurableOrigin = oDsInput.Tables["INPUT_MAIN"].Rows[0]["CHECK_POINT_REMARKS"].ToString();
                        }
                        else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CHECK_POINT_REMARKS"].Equals(DBNull.Value))
                        {
                            sSecurableOrigin = oDsDialogue.Tables[0].Rows[0]["CHECK_POINT_REMARKS"].ToString();
                        }

                        // A blank input description falls back to the stored one, so the duplicate
                        // check always has a description to compare.
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CHECK_POINT_DESCRIPTION"].ToString().Length > 0)
                        {
                            sCheckPointDescription = oDsInput.Tables["INPUT_MAIN"].Rows[0]["CHECK_POINT_DESCRIPTION"].ToString();
                        }
                        else
                        {
                            sCheckPointDescription = oDsDialogue.Tables[0].Rows[0]["CHECK_POINT_DESCRIPTION"].ToString();
                        }


                        // Parameters for the existence query, in order: the description, a remarks
                        // comparison fragment, and the check point id.
                        oParmValues = new List<string>();
                        oParmValues.Add(sCheckPointDescription);
                        // With remarks present, the fragment is " = " followed by the remarks with
                        // the marker text on both sides. With no remarks it is "IS NULL".
                        if (sSecurableOrigin.Length > 0)
                        {
                            oParmValues.Add(" = " + "*_ZENDAVO_SINGLE_QUOTES_*" + sSecurableOrigin + "*_ZENDAVO_SINGLE_QUOTES_*" + "");
                        }
                        else
                        {
                            oParmValues.Add("IS NULL");

                        }
                        oParmValues.Add(iCntext.ToString());


                        oSqlTrans = new List<string>();
                        oSqlTrans.Add(CSQLManager.GetSQL(Modules.CHECK_POINT, (int)Masters.DocMaster.CheckPointMaster.CHECK_IF_ALREADY_EXISTS, oParmValues));

                        oDsCktPtChecker = new DataSet();

                        oDsCktPtChecker = oDBManager.GetData(oSqlTrans, false);

                        // The query is expected to return a row carrying CNT; no row at all is
                        // itself treated as an error with message 243.
                        if (oDsCktPtChecker == null || oDsCktPtChecker.Tables.Count < 1 || oDsCktPtChecker.Tables[0].Rows.Count < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MASTER, 243, null, 1), "", -1, -1);
                            return iMasterValidated;
                        }

                        // A CNT that does not parse becomes 0 and lets the update pass. Any count
                        // above 0 is treated as a duplicate and rejected with message 161.
                        Int32.TryParse(oDsCktPtChecker.Tables[0].Rows[0]["CNT"].ToString(), out iOriRevMode);

                        if (iOriRevMode > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MASTER, 161, oParmField, 1), "", -1, -1);
                            return iMasterValidated;
                        }
                        break;

                    case (int)Masters.DOC_MASTER_DOC_REV_SERIES:
                        // A series that uses an external revision series may not also carry a
                        // REV_SERIES_ID; that pair is rejected with message 110.
                        // USE_EXT_REV_SERIES is compared with the text "1", so other values such
                        // as "true" do not trigger this rule.
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USE_EXT_REV_SERIES"].ToString() == "1" && oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"].ToString().Length > 0)
                        {

                            oParmField = new List<string>();
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MASTER, 110, oParmField, 1), "", -1, -1);
                            return iMasterValidated;
                        }
                        else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"].ToString().Length > 0)
                        {
                            // Otherwise a supplied REV_SERIES_ID must match at least one
                            // REV_SERIES_HDR_MST row flagged IS_DOC_SERIES 1; a null or empty id
                            // skips the check.
                            oParm = new DataSet();
                            CSQLManager.MakeParm(ref oParm, "IS_DOC_SERIES", CEnumerator.DBManager.DataTypes.Num, "1");
                            CSQLManager.MakeParm(ref oParm, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Num, oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"].ToString());

                            // Fewer than one matching row gives message 403.
                            if (oDBManager.GetRowCount("REV_SERIES_HDR_MST", "REV_SERIES_ID", oParm) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MASTER, 403, null, 1), "", -1, -1);
                                return iMasterValidated;
                            }
                        }

                        break;

                    case (int)Masters.DOC_MASTER_DOC_REV_SERIES_DTLS:

                        // Both duplicate checks run only when the series id and the internal and
                        // external numbers are all non-null, and the internal number is non-empty.
                        // Otherwise the detail row passes unchecked.
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["INTERNAL_REV_NO"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXTERNAL_REV_NO"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["INTERNAL_REV_NO"].ToString().Length > 0)
                        {
                            oParm = new DataSet();
                            CSQLManager.MakeParm(ref oParm, "INTERNAL_REV_NO", CEnumerator.DBManager.DataTypes.Num, oDsInput.Tables["INPUT_MAIN"].Rows[0]["INTERNAL_REV_NO"].ToString());
                            CSQLManager.MakeParm(ref oParm, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Num, oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);

                            // First rule: the internal revision number must be unique within its
                            // series, else message 404.
                            if (oDBManager.GetRowCount("REV_SERIES_DTL_MSTR", "REV_SERIES_ID", oParm) > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MASTER, 404, null, 1), "", -1, -1);
                                return iMasterValidated;
                            }

                            // Second rule: no other internal number in the same series may already
                            // use this external number. For example, if series 7 holds internal 2
                            // with external "B", a new row with internal 3 and external "B" is
                            // counted here and rejected with message 391.
                            oParm = new DataSet();
                            CSQLManager.MakeParm(ref oParm, "INTERNAL_REV_NO", CEnumerator.DBManager.DataTypes.Num, oDsInput.Tables["INPUT_MAIN"].Rows[0]["INTERNAL_REV_NO"].ToString(), CEnumerator.DBManager.DBOperators.NotEquals);
                            CSQLManager.MakeParm(ref oParm, "EXTERNAL_REV_NO", CEnumerator.DBManager.DataTypes.AlNum, oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXTERNAL_REV_NO"].ToString());
                            CSQLManager.MakeParm(ref oParm, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Num, oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);

                            if (oDBManager.GetRowCount("REV_SERIES_DTL_MSTR", "REV_SERIES_ID", oParm) > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MASTER, 391, null, 1), "", -1, -1);
                                return iMasterValidated;
                            }
                        }
                        break;

                    case (int)Masters.DS_MASTER_DS_RESPONSE:
                        // RESPONSE_VALUE must lie between 0 and 100 inclusive, so 100 passes while
                        // 100.5 and -1 give message 481. Text that is not a number makes
                        // Convert.ToDecimal throw, and the catch block reports that as a general
                        // error.
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["RESPONSE_VALUE"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["RESPONSE_VALUE"].ToString().Length > 0 && (Convert.ToDecimal(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RESPONSE_VALUE"].ToString()) > 100 || Convert.ToDecimal(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RESPONSE_VALUE"].ToString()) < 0))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MASTER, 481, null, 1), "", -1, -1);
                            return iMasterValidated;
                        }
                        
                        break;

                }

                // Reaching this point means no branch returned early, so the result becomes
                // Success.
                if (bSuccess)
                {
                    iMasterValidated = ReturnCode.Success;
                }

            }
            catch (Exception oEx)
            {
                // The exception text becomes the parameter of message 1. iMasterValidated is still
                // Failure, so the method returns Failure.
                oParmValues = new List<string>();
                oParmValues.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MASTER, 1, oParmValues, 1), "", -1, -1);
                
            }
            finally
            {
                //stop diag
                oDiag.WrenchDiagnosis(DiagnosisTrigger.STOP);
                // The stop trace above runs on every path, including the early returns inside the
                // switch, so each SOURCE trace is paired with a stop; the locals are then
                // released.
                oDiag = null;
                oDBManager = null;
                oParmValues = null;
                oParm = null;
                oSqlTrans = null;
                oCSecurity = null;
            }

            // Reached after a normal finish or after the catch block; early returns leave from
            // inside the try block.
            return iMasterValidated;
        }

    }
}
