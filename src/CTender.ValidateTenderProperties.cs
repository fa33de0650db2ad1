/*
 * Decides whether an incoming tender may be saved by checking it against its stored row, the
 * order, reference and master tables, and its own date fields, and reports each problem as an
 * Exception message on the shared moBaton. The stored row, loaded first by tender ID, supplies the
 * order, status and category that most later checks branch on. Structural problems add a message
 * and return Failure at once. The specialisation, location, master-data and mandatory-date checks
 * instead clear a single flag and carry on, so one call can gather several messages. The return
 * value becomes NoErrorFound only at the very end, and only if that flag is still set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CTender
    {
        #region



        #region "Mange Tender"

        /// <summary>
        /// Validates a tender before it is saved. Returns Failure whenever any check fails or an
        /// exception is caught, and NoErrorFound only when every check passes. Every failure is
        /// reported by adding an Exception-type message to moBaton.Messages, so callers must read
        /// the messages as well as the return code.
        /// </summary>
        public CEnumerator.ReturnCode ValidateTenderProperties(Wrench_DataContract.Tender.Tender oTenderProperties)
        {
            #region "Declaration"
            // Every path leaves this at Failure except the last line of the try block, so early
            // returns and the catch block need not set it.
            CEnumerator.ReturnCode functionReturnValue = CEnumerator.ReturnCode.Failure;
            
            // The logger is built before the try block so that the finally block can always reach
            // it to write the End diagnosis.
            CDiagnostics log = new CDiagnostics(ref moBaton);

            // lsPara is rebuilt from scratch before each query, so no parameter from one check
            // carries into the next.
            System.Collections.Generic.List<string> lsPara = null;

            CDBManager objDBMgr = null;

            string strSQLDML = string.Empty;
            System.Collections.Generic.List<string> lstMsg = null;

            CUtility objUtils = new CUtility(ref moBaton);

            DataSetMapper objMapper = new DataSetMapper();
            System.Collections.Generic.List<Wrench_DataContract.Utilities.SQL> lstSql = null;

            CTools objTools = null;

            // Starts true and is only ever set to false; each check that records a message and
            // continues clears it, and it is read once, just before the method returns.
            bool isSpecialisationProperty = true;

            // All four stay at -1 unless set below. tenderID at -1 means a new tender to every
            // "tenderID > 0" branch, and a category of -1 matches neither Procurring nor Selling,
            // so both category-specific blocks are skipped.
            int statusID = -1;
            int orderId = -1;
            int tenderID = -1;
            int tenderCategory = -1;

            System.Collections.Generic.List<Wrench_DataContract.Utilities.SQL> lstSQL = null;

            // objDS is reused as the parameter set for each row-count check, so it is replaced
            // with a new DataSet before every MakeParm sequence.
            DataSet objDS = null;
            DataSet dsTender = null;
            DataSet dsData = null;

            System.Collections.Generic.List<Wrench_DataContract.Tender.TenderSpecialisation> specialisation = null;
            System.Collections.Generic.List<Wrench_DataContract.Tender.TenderSpecialisation> lstSpecialisation = null;
            System.Collections.Generic.List<Wrench_DataContract.Tender.TenderLocation> lstLocations = null;

            string strSpecialisationIDs = string.Empty;
            DataSet objDsSPE = null;
            int intCount = -1;

            string strLocationIds = string.Empty;
            DataSet objDSLocation = null;
            #endregion

            try
            {
                // The Start diagnosis is written inside the try block; the matching End is written
                // in the finally block on every exit.
                log.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // These two managers share moBaton with the rest of the class. The specialisation
                // and location blocks swap in fresh instances built on the same baton.
                objDBMgr = new CDBManager(ref moBaton);
                objTools = new CTools(ref moBaton);

                // A null tender adds the invalid-object message and returns Failure before any
                // query runs. The finally block still writes the End diagnosis.
                if (oTenderProperties == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix,
                                                               (int)CRuleSet.WrenchMsgID.Exception_InvalidObject),
                                        string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Exception);

                    return functionReturnValue;
                }

                // For a new tender, tenderID stays -1. The lookup below then finds no row, which
                // leaves orderId and statusID at -1, so the tender counts as non-draft; its
                // category is the one it is given, for the category-specific reference and date
                // checks.
                if (oTenderProperties.tenderDetails.TENDER_ID != null)
                {
                    // The nullable ID is cast only after the null test above, so the cast cannot
                    // fail here.
                    tenderID = (int)oTenderProperties.tenderDetails.TENDER_ID;

                }
                lsPara = new System.Collections.Generic.List<string>();
                // TenderByProps receives a single parameter, the tender ID as text. For a new
                // tender that text is "-1".
                lsPara.Add(tenderID.ToString());

                lstSQL = new System.Collections.Generic.List<Wrench_DataContract.Utilities.SQL>();
                // Here the parameter list travels with the SQL object to GetData. The later
                // ActiveSpe and ActiveLocation queries instead pass their parameters into GetSQL,
                // which builds the final query text.
                lstSQL.Add(new Wrench_DataContract.Utilities.SQL
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, (int)CRuleSet.WrenchSqlRulesID.TenderByProps),
                    Parameter = lsPara

                });

                // Later checks rely on dsTender holding the stored row for an existing tender: its
                // order, status, category and bid dates.
                dsTender = new DataSet();
                // The call replaces the empty DataSet created above. The result is tested for
                // null, no tables and no rows before any column is read.
                dsTender = objDBMgr.GetData(lstSQL, false);

                // Each column is parsed separately. A value that does not parse leaves that field
                // at 0, not -1, because TryParse writes 0 on failure.
                if (dsTender != null && dsTender.Tables.Count > 0 && dsTender.Tables[0].Rows.Count > 0)
                {
                    // For an existing tender the stored category is used, not the incoming
                    // CATEGORY. For example, a stored Selling tender stays Selling even if the
                    // details say Procurring.
                    int.TryParse(dsTender.Tables[0].Rows[0]["ORDER_ID"].ToString(), out orderId);
                    int.TryParse(dsTender.Tables[0].Rows[0]["TENDER_STATUS"].ToString(), out statusID);
                    int.TryParse(dsTender.Tables[0].Rows[0]["CATEGORY"].ToString(), out tenderCategory);

                }
                else if (oTenderProperties.tenderDetails.CATEGORY != null)
                {
                    // This fallback applies only when no stored row exists. If CATEGORY is also
                    // null, tenderCategory stays -1 and no category-specific rule applies.
                    tenderCategory = (int)oTenderProperties.tenderDetails.CATEGORY;
                }

                // The order check runs before the reference check because the new-tender reference
                // branch reads ORDER_ID.Value. Note that this check itself runs only when ORDER_ID
                // is supplied.
                if (oTenderProperties.tenderDetails.ORDER_ID != null)
                {
                    // ORDER_ID is passed as a numeric parameter. The existence test below counts
                    // ORDER_MASTER rows keyed on the ORDER_ID column and fails on a count of zero
                    // or less.
                    objDS = new DataSet();
                    Wrench_SQLBank.CSQLManager.MakeParm(ref objDS, "ORDER_ID", CEnumerator.DBManager.DataTypes.DT_Number,
                                                            oTenderProperties.tenderDetails.ORDER_ID.Value.ToString());

                    if (objDBMgr.GetRowCount(Wrench_Shared.NameCollection.lstTables[(int)Wrench_Shared.CEnumerator.WrenchTables.ORDER_MASTER],
                                             Wrench_Shared.NameCollection.lstColumns[(int)Wrench_Shared.CEnumerator.WrenchColumns.ORDER_ID],
                                             objDS) <= 0)
                    {
                        // A missing order is a blocking failure: the message is added and the
                        // method returns Failure before the reference or any later check runs.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix,
                                                                    (int)CRuleSet.WrenchMsgID.Check_OrderIDExistence),
                                             string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Exception);
                        return functionReturnValue;
                    }
                }

                // The block is entered for any non-null reference, including an empty string. The
                // empty-string rule for non-draft tenders is applied separately, after this block.
                if (oTenderProperties.tenderDetails.TENDER_REF_NO != null)
                {

                    #region "Validate Tender Reference No"

                    // add parameters

                    if (tenderID > 0)
                    {
                        lsPara = new System.Collections.Generic.List<string>();
                        // orderId is the order stored on the tender, not the order in the incoming
                        // details.
                        lsPara.Add(orderId.ToString());
                        // The four values go to TenderInByRef in this order: stored order, tender
                        // ID, reference, stored category.
                        lsPara.Add(tenderID.ToString());
                        lsPara.Add(oTenderProperties.tenderDetails.TENDER_REF_NO);
                        lsPara.Add(tenderCategory.ToString());

                        lstSQL = new System.Collections.Generic.List<Wrench_DataContract.Utilities.SQL>();
                        lstSQL.Add(new Wrench_DataContract.Utilities.SQL
                        {
                            Query = CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, (int)CRuleSet.WrenchSqlRulesID.TenderInByRef),
                            Parameter = lsPara
                        });

                        dsData = new DataSet();
                        // TenderInByRef is given this tender's own ID, so a returned row is
                        // treated as a different tender already using the reference.
                        dsData = objDBMgr.GetData(lstSQL, false);

                        // Any returned row counts as a clash. The message depends on the category,
                        // and any other category returns with no message.
                        if (dsData != null && dsData.Tables.Count > 0 && dsData.Tables[0].Rows.Count > 0)
                        {
                            if (tenderCategory == (int)CEnumerator.TenderCategory.Procurring)
                            {
                                // Procurement and selling clashes use different messages
                                // (ReferenceNoExistence and ReferenceNoExistSell). The return
                                // below applies whatever the category.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix,
                                                                            (int)CRuleSet.WrenchMsgID.ReferenceNoExistence),
                                                     string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Exception);
                            }
                            else if (tenderCategory == (int)CEnumerator.TenderCategory.Selling)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix,
                                                                            (int)CRuleSet.WrenchMsgID.ReferenceNoExistSell),
                                                     string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Exception);
                            }

                            // The method returns even when the category matched neither branch and
                            // no message was added. The caller then sees Failure with no
                            // explaining message.
                            return functionReturnValue;
                        }

                    }
                    else
                    {
                        // A new tender is checked by the category it is given.
                        if (tenderCategory == (int)CEnumerator.TenderCategory.Procurring)
                        {
                            // A new procurement tender's reference is checked through three
                            // parameters: the reference as text, plus the incoming order and the
                            // category as numbers.
                            objDS = new DataSet();
                            Wrench_SQLBank.CSQLManager.MakeParm(ref objDS, "TENDER_REF_NO", CEnumerator.DBManager.DataTypes.DT_Text,
                                                                oTenderProperties.tenderDetails.TENDER_REF_NO.ToString());
                            Wrench_SQLBank.CSQLManager.MakeParm(ref objDS, "ORDER_ID", CEnumerator.DBManager.DataTypes.DT_Number,
                                                                oTenderProperties.tenderDetails.ORDER_ID.Value.ToString());
                            Wrench_SQLBank.CSQLManager.MakeParm(ref objDS, "CATEGORY", CEnumerator.DBManager.DataTypes.DT_Number,
                                                                tenderCategory.ToString());

                            // GetRowCount is asked for TENDER_DTL rows under those three
                            // parameters, keyed on TENDER_ID. Any count above zero means the
                            // reference is already taken.
                            if (objDBMgr.GetRowCount(Wrench_Shared.NameCollection.lstTables[(int)Wrench_Shared.CEnumerator.WrenchTables.TENDER_DTL],
                                                     Wrench_Shared.NameCollection.lstColumns[(int)Wrench_Shared.CEnumerator.WrenchColumns.TENDER_ID],
                                                     objDS) > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix,
                                                                            (int)CRuleSet.WrenchMsgID.ReferenceNoExistence),
                                                     string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Exception);
                                // A clash here blocks, just like the existing-tender clash above.
                                return functionReturnValue;
                            }

                        }
                        else if (tenderCategory == (int)CEnumerator.TenderCategory.Selling)
                        {
                            // The selling branch mirrors the procurement branch with the same
                            // three parameters. Only the message ID differs.
                            objDS = new DataSet();
                            Wrench_SQLBank.CSQLManager.MakeParm(ref objDS, "TENDER_REF_NO", CEnumerator.DBManager.DataTypes.DT_Text,
                                                                oTenderProperties.tenderDetails.TENDER_REF_NO.ToString());
                            Wrench_SQLBank.CSQLManager.MakeParm(ref objDS, "ORDER_ID", CEnumerator.DBManager.DataTypes.DT_Number,
                                                                oTenderProperties.tenderDetails.ORDER_ID.Value.ToString());
                            Wrench_SQLBank.CSQLManager.MakeParm(ref objDS, "CATEGORY", CEnumerator.DBManager.DataTypes.DT_Number,
                                                                tenderCategory.ToString());

                            if (objDBMgr.GetRowCount(Wrench_Shared.NameCollection.lstTables[(int)Wrench_Shared.CEnumerator.WrenchTables.TENDER_DTL],
                                                     Wrench_Shared.NameCollection.lstColumns[(int)Wrench_Shared.CEnumerator.WrenchColumns.TENDER_ID],
                                                     objDS) > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix,
                                                                            (int)CRuleSet.WrenchMsgID.ReferenceNoExistSell),
                                                     string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Exception);
                                // After this, a new tender whose category is still -1 has had no
                                // reference check at all.
                                return functionReturnValue;
                            }
                        }
                    }



                    #endregion

                }

                // Reference and description are required only when the stored status is not Draft.
                // A new tender has status -1 and so is treated as non-draft. Only an exact empty
                // string fails; null passes this test.
                if (statusID != (int)CEnumerator.TenderStatus.Draft)
                {
                    // A reference that is exactly empty blocks a non-draft save. A reference of
                    // whitespace only is not empty and passes.
                    if (oTenderProperties.tenderDetails.TENDER_REF_NO == string.Empty)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix,
                                                                    (int)CRuleSet.WrenchMsgID.InvalidTenderRef),
                                             string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Exception);
                        return functionReturnValue;
                    }
                    // The description check runs only after the reference passes, so at most one
                    // of these two messages is added per call.
                    if (oTenderProperties.tenderDetails.TENDER_DESCRIPTION == string.Empty)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix,
                                                                    (int)CRuleSet.WrenchMsgID.TenderDescrition),
                                             string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Exception);
                        return functionReturnValue;
                    }
                }


                #region "Validate Tender Specialisation"

                // A null or empty specialisation list skips every specialisation rule, including
                // the keep-at-least-one rule.
                if (oTenderProperties.tenderSpecialisation != null && oTenderProperties.tenderSpecialisation.Count > 0)
                {

                    // The keep-at-least-one rule applies only to non-draft procurement tenders.
                    // Draft tenders and selling tenders may remove every specialisation.
                    if (statusID != (int)CEnumerator.TenderStatus.Draft && tenderCategory == (int)CEnumerator.TenderCategory.Procurring)
                    {
                        // Rows with operation 12 are removals. If the number of removals equals
                        // the stored specialisation count, every stored specialisation would be
                        // removed. In that case, a non-draft procurement tender must add at least
                        // one (operation 11).
                        specialisation = (from data in oTenderProperties.tenderSpecialisation where data.OPERATION_ID == 12 select data).ToList();

                        // Without removal rows the stored count is never queried.
                        if (specialisation.Count > 0)
                        {
                            objDBMgr = new CDBManager(ref moBaton);
                            objTools = new CTools(ref moBaton);

                            objDsSPE = new DataSet();

                            lsPara = new System.Collections.Generic.List<string>();
                            lsPara.Add(tenderID.ToString());
                            // SelectTenderSpecialisation takes the tender ID as its only
                            // parameter, and GetSQL folds it into the query text. That is why the
                            // SQL object below carries no Parameter list.
                            strSQLDML = CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, (int)CRuleSet.WrenchSqlRulesID.SelectTenderSpecialisation, lsPara);

                            lstSql = new System.Collections.Generic.List<Wrench_DataContract.Utilities.SQL>();
                            lstSql.Add(new Wrench_DataContract.Utilities.SQL
                            {
                                Query = strSQLDML
                            });

                            objDsSPE = new DataSet();
                            objDsSPE = objDBMgr.GetData(lstSql, false);

                            // A "COUNT" of "0" skips the check, because with no stored
                            // specialisations there is nothing to empty. If the count text is not
                            // numeric, TryParse leaves intCount at 0 and the equality test fails.
                            if (objDsSPE != null && objDsSPE.Tables.Count > 0 && objDsSPE.Tables[0].Rows.Count > 0 && !objDsSPE.Tables[0].Rows[0]["COUNT"].ToString().Equals("0"))
                            {
                                // For example, a stored COUNT of "2" with two removal rows and no
                                // add rows gives the AtleatOneSpeCliPresent message and returns.
                                // One removal against a stored count of 2 passes.
                                int.TryParse(objDsSPE.Tables[0].Rows[0]["COUNT"].ToString(), out intCount);

                                if (specialisation.Count == intCount)
                                {
                                    // One add row anywhere in the incoming list is enough for this
                                    // test to pass.
                                    if (!oTenderProperties.tenderSpecialisation.Any(x => x.OPERATION_ID == 11))
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix,
                                            (int)CRuleSet.WrenchMsgID.AtleatOneSpeCliPresent),
                                            string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Exception);

                                        // Unlike the later specialisation checks, this rule
                                        // blocks: it returns at once instead of clearing the flag.
                                        return functionReturnValue;
                                    }

                                }
                            }
                        }

                    }



                    // Any specialisation being added must not clash with an active exclusion, as
                    // judged by the ActiveSpe query. A clash is recorded, but validation continues
                    // so that further messages can be collected.
                    if (oTenderProperties.tenderSpecialisation.Any(x => x.OPERATION_ID == 11))
                    {
                        // The list is reset before it is rebuilt, because the same variable could
                        // otherwise hold text from an earlier step.
                        strSpecialisationIDs = string.Empty;
                        // This builds the IDs being added (operation 11) minus those being removed
                        // (operation 12) as a comma-separated list. For example, adds {3, 5, 7}
                        // and removes {5} give "3,7". If every added ID is also removed, the list
                        // is empty and the ActiveSpe check is skipped.
                        strSpecialisationIDs = string.Join(",", (oTenderProperties.tenderSpecialisation.Where(x => x.OPERATION_ID == 11).Select(x => x.SPECIALISATION_ID).ToList()).Except((oTenderProperties.tenderSpecialisation.Where(x => x.OPERATION_ID == 12).Select(x => x.SPECIALISATION_ID).ToList()).ToArray()));

                        // When the net list is empty, no exclusion query is run, so adding and
                        // then removing the same IDs skips the check entirely.
                        if (strSpecialisationIDs.Length > 0)
                        {
                            objDBMgr = new CDBManager(ref moBaton);
                            objTools = new CTools(ref moBaton);
                            objDsSPE = new DataSet();

                            lsPara = new System.Collections.Generic.List<string>();
                            // The whole comma-separated ID list goes in as one parameter string,
                            // followed by the tender ID. GetSQL places both into the ActiveSpe
                            // query text.
                            lsPara.Add(strSpecialisationIDs);
                            // The tender ID for this check comes from the first specialisation
                            // row, not from tenderID. The rows are expected to belong to the
                            // tender being validated.
                            lsPara.Add(oTenderProperties.tenderSpecialisation[0].TENDER_ID.ToString());
                            strSQLDML = CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, (int)CRuleSet.WrenchSqlRulesID.ActiveSpe, lsPara);

                            lstSql = new System.Collections.Generic.List<Wrench_DataContract.Utilities.SQL>();
                            lstSql.Add(new Wrench_DataContract.Utilities.SQL
                            {
                                Query = strSQLDML
                            });

                            objDsSPE = new DataSet();
                            // The result is judged only by the COUNT column of its first row. Any
                            // value other than the exact text "0" is treated as a clash.
                            objDsSPE = objDBMgr.GetData(lstSql, false);

                            if (objDsSPE != null && objDsSPE.Tables.Count > 0 && objDsSPE.Tables[0].Rows.Count > 0 && !objDsSPE.Tables[0].Rows[0]["COUNT"].ToString().Equals("0"))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix,
                                                                            (int)CRuleSet.WrenchMsgID.ActiveTenderSpeXclusion),
                                                     string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Exception);

                                // From here on, failures clear isSpecialisationProperty instead of
                                // returning at once. Despite its name, the flag also gathers
                                // location, cost code, currency, task and date failures.
                                isSpecialisationProperty = false;
                            }
                        }


                    }

                    // Only added specialisations are checked against the master table. Rows with a
                    // null ID are skipped, and the first missing ID stops the loop.
                    lstSpecialisation = (from data in oTenderProperties.tenderSpecialisation where data.OPERATION_ID == 11 select data).ToList();
                    // The loop calls the database once per added ID. It runs even when the
                    // ActiveSpe check above has already recorded a clash.
                    for (int intIndex = 0; intIndex < lstSpecialisation.Count; intIndex++)
                    {
                        if (lstSpecialisation[intIndex].SPECIALISATION_ID != null)
                        {
                            objDS = new DataSet();
                            // The parameter is named from the shared column-name list, the same
                            // name used as the key column in the count below.
                            Wrench_SQLBank.CSQLManager.MakeParm(ref objDS, Wrench_Shared.NameCollection.lstColumns[(int)Wrench_Shared.CEnumerator.WrenchColumns.SPECIALISATION_ID],
                                                                Wrench_Shared.CEnumerator.DBManager.DataTypes.DT_Number,
                                                                lstSpecialisation[intIndex].SPECIALISATION_ID.Value.ToString());
                            // A count of zero or less in SPECIALISATION_MASTER means the ID does
                            // not exist.
                            if (objDBMgr.GetRowCount(Wrench_Shared.NameCollection.lstTables[(int)Wrench_Shared.CEnumerator.WrenchTables.SPECIALISATION_MASTER],
                                                     Wrench_Shared.NameCollection.lstColumns[(int)Wrench_Shared.CEnumerator.WrenchColumns.SPECIALISATION_ID], objDS) <= 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix,
                                                                           (int)CRuleSet.WrenchMsgID.CheckSpecilisationIDExistence),
                                                    string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Exception);
                                isSpecialisationProperty = false;
                                // Because of the break, each call adds at most one
                                // missing-specialisation message, however many IDs are missing.
                                break;
                            }
                        }
                    }

                }
                #endregion

                #region "Validate tender location"

                // Locations follow the same add/remove/exists pattern as specialisations, but
                // without the requirement to keep at least one.
                if (oTenderProperties.tenderLocation != null && oTenderProperties.tenderLocation.Count > 0)
                {
                    // Location add rows carry operation 13. Without any add row, both the
                    // exclusion query and the existence loop have nothing to check.
                    if (oTenderProperties.tenderLocation.Any(x => x.OPERATION_ID == 13))
                    {
                        strLocationIds = string.Empty;
                        // This follows the same rule as for specialisations, using operations 13
                        // (add) and 14 (remove). For example, adds {1, 2} and removes {2} give
                        // "1".
                        strLocationIds = string.Join(",", (oTenderProperties.tenderLocation.Where(x => x.OPERATION_ID == 13).Select(x => x.LOCATION_ID).ToList()).Except((oTenderProperties.tenderLocation.Where(x => x.OPERATION_ID == 14).Select(x => x.LOCATION_ID).ToList()).ToArray()));
                        // As with specialisations, an empty net list skips the ActiveLocation
                        // query.
                        if (strLocationIds.Length > 0)
                        {
                            objDBMgr = new CDBManager(ref moBaton);
                            objTools = new CTools(ref moBaton);
                            objDSLocation = new DataSet();

                            lsPara = new System.Collections.Generic.List<string>();
                            // The comma-separated location IDs go in as a single parameter, and
                            // the tender ID follows as the second parameter.
                            lsPara.Add(strLocationIds);
                            // The tender ID here comes from the first location row.
                            lsPara.Add(oTenderProperties.tenderLocation[0].TENDER_ID.ToString());
                            strSQLDML = CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix, (int)CRuleSet.WrenchSqlRulesID.ActiveLocation, lsPara);

                            lstSql = new System.Collections.Generic.List<Wrench_DataContract.Utilities.SQL>();
                            lstSql.Add(new Wrench_DataContract.Utilities.SQL
                            {
                                Query = strSQLDML
                            });

                            objDSLocation = new DataSet();
                            // The ActiveLocation result is read the same way as ActiveSpe: a
                            // first-row COUNT other than "0" is a clash.
                            objDSLocation = objDBMgr.GetData(lstSql, false);

                            if (objDSLocation != null && objDSLocation.Tables.Count > 0 && objDSLocation.Tables[0].Rows.Count > 0 && !objDSLocation.Tables[0].Rows[0]["COUNT"].ToString().Equals("0"))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix,
                                                                            (int)CRuleSet.WrenchMsgID.ActiveTenderLocExclusion),
                                                     string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Exception);

                                // A location clash is collected, not blocking, so the existence
                                // loop and the later checks still run.
                                isSpecialisationProperty = false;
                            }
                        }

                    }

                    // Only add rows (operation 13) are checked against LOCATION_MASTER. Removal
                    // rows are never looked up.
                    lstLocations = (from data in oTenderProperties.tenderLocation where data.OPERATION_ID == 13 select data).ToList();
                    for (int intIndex = 0; intIndex < lstLocations.Count; intIndex++)
                    {
                        // Location rows with a null ID are passed over without a query or a
                        // message.
                        if (lstLocations[intIndex].LOCATION_ID != null)
                        {
                            objDS = new DataSet();
                            Wrench_SQLBank.CSQLManager.MakeParm(ref objDS, Wrench_Shared.NameCollection.lstColumns[(int)Wrench_Shared.CEnumerator.WrenchColumns.LOCATION_ID],
                                                                Wrench_Shared.CEnumerator.DBManager.DataTypes.DT_Number, lstLocations[intIndex].LOCATION_ID.Value.ToString());

                            // A count of zero or less means the location ID is missing from
                            // LOCATION_MASTER.
                            if (objDBMgr.GetRowCount(Wrench_Shared.NameCollection.lstTables[(int)Wrench_Shared.CEnumerator.WrenchTables.LOCATION_MASTER],
                                                     Wrench_Shared.NameCollection.lstColumns[(int)Wrench_Shared.CEnumerator.WrenchColumns.LOCATION_ID],
                                                     objDS) <= 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix,
                                                                           (int)CRuleSet.WrenchMsgID.CheckLocationIDExistence),
                                                    string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Exception);
                                isSpecialisationProperty = false;
                                // As in the specialisation loop, the first missing location ends
                                // the loop, so at most one such message is added per call.
                                break;
                            }
                        }
                    }
                }

                #endregion

                #region "Validate tender properties"


                // int.MinValue acts as the "not set" marker for these ID fields. A null or marker
                // value skips the existence check.
                if (oTenderProperties.tenderDetails != null && oTenderProperties.tenderDetails.COST_CODE_ID != null && oTenderProperties.tenderDetails.COST_CODE_ID != int.MinValue)
                {
                    // check whether cost code exists 
                    objDS = new DataSet();
                    // The cost code is sent as a numeric parameter and counted in
                    // COST_CODE_MASTER, keyed on COST_CODE_ID.
                    Wrench_SQLBank.CSQLManager.MakeParm(ref objDS, "COST_CODE_ID", CEnumerator.DBManager.DataTypes.DT_Number,
                                                        oTenderProperties.tenderDetails.COST_CODE_ID.Value.ToString());

                    if (objDBMgr.GetRowCount(Wrench_Shared.NameCollection.lstTables[(int)Wrench_Shared.CEnumerator.WrenchTables.COST_CODE_MASTER],
                                             Wrench_Shared.NameCollection.lstColumns[(int)Wrench_Shared.CEnumerator.WrenchColumns.COST_CODE_ID],
                                             objDS) <= 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix,
                                                                    (int)CRuleSet.WrenchMsgID.Check_CostCodeIDExistence),
                                             string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Exception);
                        // A missing cost code is collected and does not stop the later currency,
                        // task and date checks.
                        isSpecialisationProperty = false;
                    }
                }

                if (oTenderProperties.tenderDetails != null && oTenderProperties.tenderDetails.CURRENCY_ID != null && oTenderProperties.tenderDetails.CURRENCY_ID != int.MinValue)
                {
                    // check whether currency exists 
                    objDS = new DataSet();
                    // The currency is looked up the same way, in CURRENCY_MASTER keyed on
                    // CURRENCY_ID.
                    Wrench_SQLBank.CSQLManager.MakeParm(ref objDS, "CURRENCY_ID", CEnumerator.DBManager.DataTypes.DT_Number,
                                                        oTenderProperties.tenderDetails.CURRENCY_ID.Value.ToString());

                    if (objDBMgr.GetRowCount(Wrench_Shared.NameCollection.lstTables[(int)Wrench_Shared.CEnumerator.WrenchTables.CURRENCY_MASTER],
                                             Wrench_Shared.NameCollection.lstColumns[(int)Wrench_Shared.CEnumerator.WrenchColumns.CURRENCY_ID],
                                             objDS) <= 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix,
                                                                    (int)CRuleSet.WrenchMsgID.Check_CurrencyIDExistence),
                                             string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Exception);
                        // The existence check and the mandatory check below need opposite marker
                        // conditions, so at most one of the two can add a message for a given
                        // currency value.
                        isSpecialisationProperty = false;
                    }
                }

                // A currency left at the marker is rejected for non-draft tenders. A null currency
                // is not.
                if (oTenderProperties.tenderDetails != null && oTenderProperties.tenderDetails.CURRENCY_ID != null && oTenderProperties.tenderDetails.CURRENCY_ID == int.MinValue &&
                    statusID != (int)CEnumerator.TenderStatus.Draft)
                {

                    // This message applies only to the int.MinValue marker on a non-draft tender.
                    // A draft may keep the marker without any message.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix,
                                                                    (int)CRuleSet.WrenchMsgID.CurrencyMandatory),
                                             string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Exception);
                    isSpecialisationProperty = false;
                }

                if (oTenderProperties.tenderDetails != null && oTenderProperties.tenderDetails.TASK_ID != null && oTenderProperties.tenderDetails.TASK_ID != int.MinValue)
                {
                    // check whether task exists 
                    objDS = new DataSet();
                    // Task IDs are checked against WBS_DETAILS, not a table named after tasks.
                    Wrench_SQLBank.CSQLManager.MakeParm(ref objDS, "TASK_ID", CEnumerator.DBManager.DataTypes.DT_Number,
                                                        oTenderProperties.tenderDetails.TASK_ID.Value.ToString());

                    if (objDBMgr.GetRowCount(Wrench_Shared.NameCollection.lstTables[(int)Wrench_Shared.CEnumerator.WrenchTables.WBS_DETAILS],
                                             Wrench_Shared.NameCollection.lstColumns[(int)Wrench_Shared.CEnumerator.WrenchColumns.TASK_ID],
                                             objDS) <= 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix,
                                                                    (int)CRuleSet.WrenchMsgID.Check_TaskIDExistence),
                                             string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Exception);
                        // A missing task is collected like the other master-data failures.
                        isSpecialisationProperty = false;
                    }
                }

                #endregion

                #region "Validate Date"

                // For procurement tenders, DateTime.MinValue marks a missing bid date. Missing
                // dates are mandatory only when the status is not Draft, and are only recorded, so
                // the comparisons below still run.
                if (tenderCategory == (int)CEnumerator.TenderCategory.Procurring)
                {
                    // For a new procurement tender, statusID is -1 and never equals Draft, so both
                    // bid dates are mandatory whenever they are sent as the marker.
                    if (statusID != (int)CEnumerator.TenderStatus.Draft)
                    {
                        // Only the MinValue marker counts as missing here. A null date produces no
                        // message.
                        if (oTenderProperties.tenderDetails.BID_SUBMISSION_DATE != null && oTenderProperties.tenderDetails.BID_SUBMISSION_DATE == System.DateTime.MinValue)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix,
                                                                        (int)CRuleSet.WrenchMsgID.BidSubmissionDateMandatory),
                                                         string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Exception);
                            isSpecialisationProperty = false;
                        }

                        // The opening-date rule is checked on its own, so both mandatory-date
                        // messages can appear in one call.
                        if (oTenderProperties.tenderDetails.BID_OPENING_DATE != null && oTenderProperties.tenderDetails.BID_OPENING_DATE == System.DateTime.MinValue)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix,
                                                                        (int)CRuleSet.WrenchMsgID.BidOpeningDateMandatory),
                                                         string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Exception);
                            isSpecialisationProperty = false;
                        }
                    }

                    // Both real dates are supplied, so each is checked here without reading the
                    // stored row.
                    if (oTenderProperties.tenderDetails.BID_SUBMISSION_DATE != null && oTenderProperties.tenderDetails.BID_SUBMISSION_DATE != System.DateTime.MinValue &&
                        oTenderProperties.tenderDetails.BID_OPENING_DATE != null && oTenderProperties.tenderDetails.BID_OPENING_DATE != System.DateTime.MinValue)
                    {

                        // The current time, truncated to the minute, comes from objTools. A
                        // submission date earlier than that is rejected.
                        if (oTenderProperties.tenderDetails.BID_SUBMISSION_DATE < System.Convert.ToDateTime(objTools.GetDate(CEnumerator.TimeAccuracy.MINUTE, false)))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix,
                                                                          (int)CRuleSet.WrenchMsgID.BidSubmissionDateLessThenCurrentDate),
                                                           string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Exception);
                            // A submission date in the past blocks. The opening-date comparison
                            // below is then never reached.
                            return functionReturnValue;
                        }

                        // Opening may equal submission; only an earlier opening date fails.
                        if (oTenderProperties.tenderDetails.BID_OPENING_DATE < oTenderProperties.tenderDetails.BID_SUBMISSION_DATE)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix,
                                                                          (int)CRuleSet.WrenchMsgID.BidOpeningDateLessThenBidSubdate),
                                                           string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Exception);
                            // For example, submission at 10:00 and opening at 09:30 on the same
                            // day blocks here, while both at 10:00 passes.
                            return functionReturnValue;
                        }

                    }
                    else if (oTenderProperties.tenderDetails.BID_SUBMISSION_DATE != null && oTenderProperties.tenderDetails.BID_SUBMISSION_DATE != System.DateTime.MinValue)
                    {

                        // This uses the same minute-precision current time as the two-date case.
                        if (oTenderProperties.tenderDetails.BID_SUBMISSION_DATE < System.Convert.ToDateTime(objTools.GetDate(CEnumerator.TimeAccuracy.MINUTE, false)))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix,
                                                                          (int)CRuleSet.WrenchMsgID.BidSubmissionDateLessThenCurrentDate),
                                                           string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Exception);
                            return functionReturnValue;
                        }

                        // Only this branch reads the stored bid opening date. It is guarded by
                        // tenderID > 0 and depends on the stored tender row having been loaded
                        // earlier; the stored date is only used when its text is not empty.
                        if (tenderID > 0 && dsTender.Tables[0].Rows[0]["BID_OPENING_DATE"].ToString() != string.Empty &&
                            oTenderProperties.tenderDetails.BID_SUBMISSION_DATE > System.Convert.ToDateTime(dsTender.Tables[0].Rows[0]["BID_OPENING_DATE"].ToString()))
                        {
                            // For example, a stored opening at 12:00 with a new submission at
                            // 13:00 on the same day gives
                            // BidSubmissionDateGreaterThenBidOpeningDate.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix,
                                                                      (int)CRuleSet.WrenchMsgID.BidSubmissionDateGreaterThenBidOpeningDate),
                                                       string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Exception);
                            // This return blocks, unlike the mandatory-date messages above.
                            return functionReturnValue;
                        }
                    }
                    else if (oTenderProperties.tenderDetails.BID_OPENING_DATE != null && oTenderProperties.tenderDetails.BID_OPENING_DATE != System.DateTime.MinValue &&
                        tenderID > 0 && dsTender.Tables[0].Rows[0]["BID_SUBMISSION_DATE"].ToString() != string.Empty &&
                        oTenderProperties.tenderDetails.BID_OPENING_DATE < System.Convert.ToDateTime(dsTender.Tables[0].Rows[0]["BID_SUBMISSION_DATE"].ToString()))
                    {
                        // This reuses the same message as the two-date case, whichever side
                        // supplied the submission date.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix,
                                                                  (int)CRuleSet.WrenchMsgID.BidOpeningDateLessThenBidSubdate),
                                                   string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Exception);
                        // An opening date passed on its own for a new tender is never compared
                        // with anything, because tenderID is -1.
                        return functionReturnValue;
                    }

                }

                // Selling rules run only when the category, stored or given, is Selling. A
                // category of -1 skips them as well.
                if (tenderCategory == (int)CEnumerator.TenderCategory.Selling)
                {

                    // For selling tenders, a start date equal to the end date is allowed. If
                    // either date is null, the lifted comparison is false and the check passes.
                    if (oTenderProperties.tenderDetails.BID_START_DATE > oTenderProperties.tenderDetails.BID_END_DATE)
                    {
                        // For example, a start at 15:00 and an end at 14:00 on the same day block
                        // the save, while equal times pass.
                        moBaton.Messages.Add(CMsgManager.GetMessage
                            (CEnumerator.Modules.PelvaNix, (int)CRuleSet.WrenchMsgID.BidStartDateGreatherThanBidEnd),
                             string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Exception);

                        // The invitation check below is reached only when the bid start is not
                        // after the bid end.
                        return functionReturnValue;
                    }


                    // An invitation that expires after bid start is rejected. Expiry on the start
                    // date itself is allowed.
                    if (oTenderProperties.tenderSettings != null && oTenderProperties.tenderSettings.INVITATION_EXPIRE_ON != null &&
                         oTenderProperties.tenderSettings.INVITATION_EXPIRE_ON > oTenderProperties.tenderDetails.BID_START_DATE)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix,
                                                                 (int)CRuleSet.WrenchMsgID.InviteExpireDateLessBidStartDate),
                                                  string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Exception);

                        // Both selling date rules block, so no more than one selling-date message
                        // is added per call.
                        return functionReturnValue;

                    }
                }
                #endregion

                // All blocking failures have already returned. This flag reflects only the checks
                // that collect messages and continue.
                if (isSpecialisationProperty)
                    functionReturnValue = CEnumerator.ReturnCode.NoErrorFound;
            }
            catch (Exception ex)
            {
                // An exception is turned into a general message that carries its text, and the
                // method returns Failure.
                lstMsg = new System.Collections.Generic.List<string>();
                // The exception text is the only entry in the message parameter list passed to
                // Exception_General.
                lstMsg.Add(ex.Message);
                // functionReturnValue is not touched here, so a caught exception returns Failure
                // even if isSpecialisationProperty was still true.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix, (int)CRuleSet.WrenchMsgID.Exception_General, lstMsg), string.Empty,
                                    -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Exception);
            }
            finally
            {
                // The end diagnosis is written on every path, including the early returns inside
                // the try block.
                log.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                // The references are cleared only after the End diagnosis is written, because that
                // call still needs log.
                log = null;
                objDBMgr = null;
                lstMsg = null;
            }
            // Reached after the try block completes or after the catch block. Early returns inside
            // the try block have already left with Failure.
            return functionReturnValue;
        }

        #endregion

        #endregion
    }
}
