/*
 * Validates a request to manage file matching options before it is applied. The input DataSet
 * holds an INPUT_MAIN row plus optional tables for adding, updating and removing matching headers
 * and their property detail rows, and each of these parts is checked against database queries.
 * Checks do not stop at the first failure: each problem adds a message to moBaton.Messages and
 * clears lbChkFail, and per-check flags keep most error kinds to one message per call.
 * NucleusSuccess comes back only if lbChkFail is still true at the end; malformed input, a failed
 * ValidateDataManageFileMatchingOption pass or any exception yields NucleusFailure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Mbs = Wrench_MessageBank.CMsgManager;
using Sql = Wrench_SQLBank.CSQLManager;
using Wrench_Utilities;
using System.IO;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using Microsoft.Exchange.WebServices.Data;
using System.Net.Mail;
using Newtonsoft.Json;

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// The result depends only on lbChkFail; the messages explaining a failure are left in
        /// moBaton.Messages for the caller to read.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageFileMatchingOption(DataSet oDsInput)
        {

            // Both helpers take the shared moBaton by reference, and that baton also collects
            // every message this method adds.
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = new CTools(ref moBaton);

            // Starts as failure so that the early return, the thrown input error and the catch
            // block all report failure without further assignment.
            CEnumerator.ReturnCode lnReturnValue = CEnumerator.ReturnCode.NucleusFailure;
            DataSet loDs = null;
            DataSet loDs1 = null;
            string lsSQL = string.Empty;
            string lsValues = string.Empty;
            string lsFields = string.Empty;
            string lsFileType = string.Empty;
            string lsSQLFields = string.Empty;
            string lsSQLValues = string.Empty;
            List<string> loValue = null;
            List<string> loValueNM = null;
            List<string> loParamList = null;
            int lnCount = 0;
            // Stays true only while no check has failed; every failing check sets it to false but
            // lets the remaining checks run.
            bool lbChkFail = true;
            bool lbFileMatchDescError = false;
            bool lbBasic = false;
            // Each of these flags is set when its message is first added, so that message appears
            // at most once however many rows trip the same check.
            bool lbFileMatchIdBasic = false;
            bool lbFileMatchIdBasic1 = false;
            bool lbFileMatchIdSlNo = false;
            bool lbFileMatchIdSlNo1 = false;
            bool lbRemoveSlNo = false;
            string lsFileMatchDesc = string.Empty;
            string lsCustProperties = string.Empty;
            // The -1 start values are overwritten by int.TryParse, which writes 0 when the text
            // does not parse.
            int lnIsBasic = -1;
            int lnIsCustProperty = -1;
            int lnIsBasic1 = -1;
            int lnOrderId = 0;
            int lnFileMatchingId = 0;
            int lnSlNo = 0;
            int lnFileMatchId = 0;


            try
            {
                // Paired with the End trigger in the finally block, which also runs on the early
                // return below.
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBManager = new CDBManager(ref moBaton);


                // The throw is caught by this method's own catch block, so it ends as message 1
                // and a failure result rather than escaping to the caller.
                if (oDsInput == null || oDsInput.Tables.Count < 4 || !oDsInput.Tables.Contains("INPUT_MAIN") ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new NucleusException(Mbs.GetMessage(CEnumerator.Modules.PBSM, 2, null, 1));
                }

                // Returns failure before any database check runs; the finally block still closes
                // the diagnosis.
                if (ValidateDataManageFileMatchingOption(oDsInput) == CEnumerator.ReturnCode.NucleusFailure)
                {
                    return lnReturnValue;
                }

                //Check Order Id already exist in DB or not
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString().Length > 0)
                {
                    // If ORDER_ID is not an integer, lnOrderId becomes 0. It also stays 0 when
                    // ORDER_ID is empty, and the update-description query below uses that value.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out lnOrderId);
                    loDs1 = new DataSet();
                    Sql.MakeParm(ref loDs1, "ORDER_ID", CEnumerator.DBManager.DataTypes.clsINT, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), CEnumerator.DBManager.DBOperators.IS_EQUAL);

                    // A missing order adds message 247 but does not stop the later checks.
                    if (oDBManager.GetRowCount("ORDER_MASTER", "ORDER_ID", loDs1) < 1)
                    {
                        moBaton.Messages.Add(Mbs.GetMessage(CEnumerator.Modules.PBSM, 247, null, 1));
                        lbChkFail = false;
                    }
                }


                //Check Add File Options Desc
                if (oDsInput.Tables.Contains("ADD_FILE_OPTIONS") && oDsInput.Tables["ADD_FILE_OPTIONS"] != null && oDsInput.Tables["ADD_FILE_OPTIONS"].Rows.Count > 0)
                {

                    // Only the first ADD_FILE_OPTIONS row is examined.
                    lsFileMatchDesc = oDsInput.Tables["ADD_FILE_OPTIONS"].Rows[0]["FILE_MATCHING_DESC"].ToString();

                    if (lsFileMatchDesc.Length > 0)
                    {

                        loDs1 = new DataSet();
                        Sql.MakeParm(ref loDs1, "FILE_MATCHING_DESC", CEnumerator.DBManager.DataTypes.clsSTRING, lsFileMatchDesc, CEnumerator.DBManager.DBOperators.IS_EQUAL);
                        Sql.MakeParm(ref loDs1, "ORDER_ID", CEnumerator.DBManager.DataTypes.clsINT, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), CEnumerator.DBManager.DBOperators.IS_EQUAL);

                        // The description is already in use for this order when a header row
                        // matches both FILE_MATCHING_DESC and ORDER_ID; its id is kept for the
                        // remove-table test.
                        if (oDBManager.GetRowCount("ORDER_FILE_MATCHING_HDR", "FILE_MATCHING_DESC", loDs1) > 0)
                        {
                            oDBManager.GetFieldValue("ORDER_FILE_MATCHING_HDR", "FILE_MATCHING_ID", ref lnFileMatchingId, loDs1);
                            lbFileMatchDescError = true;
                        }

                        // A clashing description is accepted only when the same request removes
                        // that header. For example, if header 12 already has the description, the
                        // add passes only when REMOVE_FILE_OPTIONS has a row with FILE_MATCHING_ID
                        // = 12; otherwise message 113 is added.
                        if ((lbFileMatchDescError && (oDsInput.Tables.Contains("REMOVE_FILE_OPTIONS") && oDsInput.Tables["REMOVE_FILE_OPTIONS"] != null && oDsInput.Tables["REMOVE_FILE_OPTIONS"].Rows.Count > 0) && oDsInput.Tables["REMOVE_FILE_OPTIONS"].Select("FILE_MATCHING_ID =" + lnFileMatchingId.ToString()).Length == 0))
                        {

                            moBaton.Messages.Add(Mbs.GetMessage(CEnumerator.Modules.PBSM, 113, null, 1));
                            lbChkFail = false;
                        }
                        else if (lbFileMatchDescError && (oDsInput.Tables["REMOVE_FILE_OPTIONS"] == null || (oDsInput.Tables["REMOVE_FILE_OPTIONS"] != null && oDsInput.Tables["REMOVE_FILE_OPTIONS"].Rows.Count == 0)))
                        {
                            // Message 113 is also added when the remove table is missing (the name
                            // indexer then returns null) or has no rows, since nothing in the
                            // request frees the description.
                            moBaton.Messages.Add(Mbs.GetMessage(CEnumerator.Modules.PBSM, 113, null, 1));
                            lbChkFail = false;
                        }
                    }


                }

                //Check for Property Values
                if (oDsInput.Tables.Contains("ADD_FILE_OPTIONS_DTL") && oDsInput.Tables["ADD_FILE_OPTIONS_DTL"] != null && oDsInput.Tables["ADD_FILE_OPTIONS_DTL"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["ADD_FILE_OPTIONS_DTL"].Rows.Count; i++)
                    {
                        lsFileType = string.Empty;
                        lnIsBasic = -1;
                        lnIsCustProperty = -1;

                        lsFileType = oDsInput.Tables["ADD_FILE_OPTIONS_DTL"].Rows[i]["PROPERTY_NAME"].ToString();

                        // An IS_BASIC that does not parse becomes 0, and the duplicate filter
                        // below then compares against 0.
                        int.TryParse(oDsInput.Tables["ADD_FILE_OPTIONS_DTL"].Rows[i]["IS_BASIC"].ToString(), out lnIsBasic);
                        int.TryParse(oDsInput.Tables["ADD_FILE_OPTIONS_DTL"].Rows[i]["IS_CUST_PROPERTY"].ToString(), out lnIsCustProperty);

                        loValue = new List<string>();
                        loValueNM = new List<string>();


                        // The property name is passed through CompileSQL before it goes into the
                        // OADT 73 template. A CNT of zero in the result is treated as an error for
                        // that name.
                        loValue.Add(oTools.CompileSQL(lsFileType));

                        loValueNM.Add(Sql.GetSQL(CEnumerator.Modules.OADT, 73, loValue));

                        loDs = new DataSet();
                        loDs = oDBManager.GetData(loValueNM, false);

                        // If the query returns no rows, no message is added for this property.
                        if (loDs != null && loDs.Tables.Count > 0 && loDs.Tables[0].Rows.Count > 0)
                        {
                            lnCount = 0;
                            int.TryParse(loDs.Tables[0].Rows[0]["CNT"].ToString(), out lnCount);

                            // Only the first failing property name is reported in message 114;
                            // lbBasic suppresses the rest.
                            if (lnCount == 0 && !lbBasic)
                            {

                                loParamList = new List<string>();
                                loParamList.Add(lsFileType);
                                moBaton.Messages.Add(Mbs.GetMessage(CEnumerator.Modules.PBSM, 114, loParamList, 1));
                                lbChkFail = false;
                                lbBasic = true;

                            }

                        }

                        // This catches duplicates within the request itself. Two rows with
                        // PROPERTY_NAME Size and IS_BASIC 1 make Select return 2 rows, so message
                        // 115 is added. Quotes are doubled so that a name containing an apostrophe
                        // stays a valid filter literal.
                        if (oDsInput.Tables["ADD_FILE_OPTIONS_DTL"].Select("PROPERTY_NAME='" + lsFileType.Replace("'", "''") + "' AND IS_BASIC = " + lnIsBasic).Length > 1 && !lbFileMatchIdBasic1)
                        {
                            moBaton.Messages.Add(Mbs.GetMessage(CEnumerator.Modules.PBSM, 115, null, 1));
                            lbChkFail = false;
                            lbFileMatchIdBasic1 = true;
                        }

                    }

                }

                // Clears the header id found by the add-description lookup before the update
                // branch reads its own.
                lnFileMatchingId = 0;

                if (oDsInput.Tables.Contains("UPDATE_FILE_OPTIONS") && oDsInput.Tables["UPDATE_FILE_OPTIONS"] != null && oDsInput.Tables["UPDATE_FILE_OPTIONS"].Rows.Count > 0)
                {

                    // Only the first UPDATE_FILE_OPTIONS row is examined.
                    lsFileMatchDesc = oDsInput.Tables["UPDATE_FILE_OPTIONS"].Rows[0]["FILE_MATCHING_DESC"].ToString();

                    int.TryParse(oDsInput.Tables["UPDATE_FILE_OPTIONS"].Rows[0]["FILE_MATCHING_ID"].ToString(), out lnFileMatchingId);

                    if (lsFileMatchDesc.Length > 0)
                    {

                        loValue = new List<string>();
                        loValueNM = new List<string>();

                        loValue.Add(lnOrderId.ToString());
                        loValue.Add(oTools.CompileSQL(lsFileMatchDesc));
                        loValueNM.Add(Sql.GetSQL(CEnumerator.Modules.PBSM, 179, loValue));

                        loDs = new DataSet();
                        loDs = oDBManager.GetData(loValueNM, false);

                        // Renaming a header to its own current description is allowed; only
                        // another header is a clash. For example, updating id 7 to X while header
                        // 9 already has X returns a row with id 9, so message 118 is added.
                        if (loDs != null && loDs.Tables.Count > 0 && loDs.Tables[0].Rows.Count > 0 && loDs.Tables[0].Select("FILE_MATCHING_ID <> " + lnFileMatchingId.ToString() + " AND FILE_MATCHING_DESC = '" + oTools.CompileSQL(lsFileMatchDesc) + "'").Length != 0)
                        {
                            moBaton.Messages.Add(Mbs.GetMessage(CEnumerator.Modules.PBSM, 118, null, 1));
                            lbChkFail = false;
                        }


                    }
                }

                //check for Order Check File's Property Value details
                if (oDsInput.Tables.Contains("UPDATE_FILE_OPTIONS_DTL") && oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"] != null && oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows.Count > 0)
                {

                    // Each update detail row is checked on its own, but the once-only flags keep
                    // message 116 and each of the two message-117 checks to a single report.
                    for (int i = 0; i < oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows.Count; i++)
                    {

                        lsFileType = string.Empty;
                        lnIsBasic = -1;
                        // lnIsBasic is reset to -1 here and then read from the row, so the
                        // duplicate filter further down compares the row's own IS_BASIC.
                        lnIsCustProperty = -1;

                        lsFileType = oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows[i]["PROPERTY_NAME"].ToString();

                        int.TryParse(oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows[i]["IS_BASIC"].ToString(), out lnIsBasic);

                        int.TryParse(oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows[i]["FILE_MATCHING_ID"].ToString(), out lnFileMatchId);

                        int.TryParse(oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows[i]["SL_NO"].ToString(), out lnSlNo);


                        loDs1 = new DataSet();
                        Sql.MakeParm(ref loDs1, "FILE_MATCHING_ID", CEnumerator.DBManager.DataTypes.clsINT, lnFileMatchId.ToString(), CEnumerator.DBManager.DBOperators.IS_EQUAL);
                        Sql.MakeParm(ref loDs1, "SL_NO", CEnumerator.DBManager.DataTypes.clsINT, lnSlNo.ToString(), CEnumerator.DBManager.DBOperators.IS_EQUAL);

                        // The detail row being updated must already exist for this header and
                        // serial number; otherwise message 116 is added.
                        if (oDBManager.GetRowCount("ORDER_FILE_MATCHING_DTL", "SL_NO", loDs1) == 0 && !lbFileMatchIdSlNo)
                        {

                            moBaton.Messages.Add(Mbs.GetMessage(CEnumerator.Modules.PBSM, 116, null, 1));
                            lbChkFail = false;
                            lbFileMatchIdSlNo = true;

                        }

                        DataRow[] drSlNo = null;
                        int lnSlNo1 = 0;
                        int lnIsBasicNo1 = 0;

                        // Rows with an empty property name skip both duplicate checks.
                        if (lsFileType.Length > 0)
                        {

                            loValue = new List<string>();
                            loValueNM = new List<string>();

                            loValue.Add(oTools.CompileSQL(lsFileType.ToString()));
                            loValue.Add(lnFileMatchId.ToString());
                            // Fetches the stored detail rows for this property name under this
                            // header, and their IS_BASIC values are compared below.
                            loValueNM.Add(Sql.GetSQL(CEnumerator.Modules.PBSM, 175, loValue));


                            loDs = new DataSet();
                            loDs = oDBManager.GetData(loValueNM, false);

                            // Only rows other than the one being updated drive the loop.
                            if (loDs != null && loDs.Tables.Count > 0 && loDs.Tables[0].Rows.Count > 0 && loDs.Tables[0].Select("SL_NO<>" + lnSlNo.ToString()).Length != 0)
                            {
                                drSlNo = loDs.Tables[0].Select("SL_NO<>" + lnSlNo.ToString());

                                for (int j = 0; j < drSlNo.Length; j++)
                                {
                                    int.TryParse(drSlNo[j]["SL_NO"].ToString(), out lnSlNo1);
                                    int.TryParse(drSlNo[j]["IS_BASIC"].ToString(), out lnIsBasicNo1);

                                    // The count covers all fetched rows, including the one being
                                    // updated, and uses stored IS_BASIC values rather than the
                                    // incoming one. For example, with stored rows SL_NO 1 and 2
                                    // both IS_BASIC 1 and an update of SL_NO 1, row 2 gives
                                    // Select("IS_BASIC=1") a length of 2, so message 117 is added.
                                    if (loDs.Tables[0].Select("IS_BASIC=" + lnIsBasicNo1).Length > 1 && !lbFileMatchIdSlNo1)
                                    {
                                        moBaton.Messages.Add(Mbs.GetMessage(CEnumerator.Modules.PBSM, 117, null, 1));
                                        lbChkFail = false;
                                        lbFileMatchIdSlNo1 = true;
                                    }

                                }
                            }

                            // Same in-request duplicate test as for added rows. It has its own
                            // flag, so message 117 can appear twice in one call: once from the
                            // stored-row check and once from this one.
                            if (oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Select("PROPERTY_NAME='" + lsFileType.Replace("'", "''") + "' AND IS_BASIC = " + lnIsBasic).Length > 1 && !lbFileMatchIdBasic)
                            {
                                moBaton.Messages.Add(Mbs.GetMessage(CEnumerator.Modules.PBSM, 117, null, 1));
                                lbChkFail = false;
                                lbFileMatchIdBasic = true;
                            }
                        }
                    }

                }

                //Remove Property details
                if (oDsInput.Tables.Contains("REMOVE_FILE_OPTIONS_DTL") && oDsInput.Tables["REMOVE_FILE_OPTIONS_DTL"] != null && oDsInput.Tables["REMOVE_FILE_OPTIONS_DTL"].Rows.Count > 0)
                {

                    // Each removed detail must already exist in ORDER_FILE_MATCHING_DTL.
                    for (int i = 0; i < oDsInput.Tables["REMOVE_FILE_OPTIONS_DTL"].Rows.Count; i++)
                    {

                        lnIsBasic = -1;

                        int.TryParse(oDsInput.Tables["REMOVE_FILE_OPTIONS_DTL"].Rows[i]["FILE_MATCHING_ID"].ToString(), out lnFileMatchId);

                        int.TryParse(oDsInput.Tables["REMOVE_FILE_OPTIONS_DTL"].Rows[i]["SL_NO"].ToString(), out lnSlNo);


                        loDs1 = new DataSet();
                        Sql.MakeParm(ref loDs1, "FILE_MATCHING_ID", CEnumerator.DBManager.DataTypes.clsINT, lnFileMatchId.ToString(), CEnumerator.DBManager.DBOperators.IS_EQUAL);
                        Sql.MakeParm(ref loDs1, "SL_NO", CEnumerator.DBManager.DataTypes.clsINT, lnSlNo.ToString(), CEnumerator.DBManager.DBOperators.IS_EQUAL);

                        // lbRemoveSlNo is separate from lbFileMatchIdSlNo, so message 116 can be
                        // added once here and once by the update check.
                        if (oDBManager.GetRowCount("ORDER_FILE_MATCHING_DTL", "SL_NO", loDs1) == 0 && !lbRemoveSlNo)
                        {

                            moBaton.Messages.Add(Mbs.GetMessage(CEnumerator.Modules.PBSM, 116, null, 1));
                            lbChkFail = false;
                            lbRemoveSlNo = true;
                        }
                    }

                }


                // Reached only if no check cleared the flag; otherwise the failure default stands.
                if (lbChkFail == true)
                {
                    lnReturnValue = CEnumerator.ReturnCode.NucleusSuccess;
                }

            }
            catch (Exception foException)
            {

                // The exception text becomes the parameter of message 1, and the return value
                // keeps its failure default.
                loParamList = new List<string>();
                loParamList.Add(foException.Message);

                moBaton.Messages.Add(Mbs.GetMessage(CEnumerator.Modules.PBSM, 1, loParamList, 1));
            }
            finally
            {


                // Runs on every path, including the early return, so each Start trigger gets its
                // End.
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostic = null;

                // Drops the references held by the locals once the method is finished with them.
                oDBManager = null;
                loDs = null;
                loParamList = null;
                loValueNM = null;
                loValue = null;
                oTools = null;
                loDs1 = null;
            }

            return lnReturnValue;
        }

    }
}
