/*
 * Validates and applies an update to a custom UI view property set, and builds the input schema
 * for removing one. UpdatePropertySet checks the shape of the input DataSet, calls
 * ValidateUpdatePropertySet, and then queues statements: an optional one keyed by the view link
 * when the set is marked active, an update of the set's name and active flag, one per
 * REMOVE_PROPERTY_DTL row, and one insert per ADD_PROPERTY_DTL row. It runs them all in a single
 * ExecuteSQL call. Validation must pass before anything is queued, so a rejected request writes
 * nothing. Problems are reported by adding numbered messages to the shared moBaton and returning
 * FAILURE, while GetSchemaRemovePropertySet only returns an empty DataSet describing the expected
 * INPUT_MAIN table.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_Shared;

namespace PelvaNix
{
    public partial class CUtility
    {
        #region Update Property Set

        /// <summary>
        /// Returns SUCCESS only when every check passes. Early checks return FAILURE at the first
        /// problem, but the count checks near the end only clear bValidationsSuccessful, so several
        /// of their messages can pile up in moBaton before FAILURE is returned.
        /// </summary>
        private CEnumerator.ReturnCode ValidateUpdatePropertySet(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode gnReturnValue = CEnumerator.ReturnCode.FAILURE;
            CDBManager oDBManager = null;
            List<string> gsSqlFromParms = null;
            List<string> gsParms = null;
            List<string> gsErrorParms = null;
            DataSet oDsSelect = null;
            DataSet oDsParm = null;
            DataSet oDsCount = null;
            DataRow[] gorDr = null;
            bool bValidationsSuccessful = true;
            string languageCode = string.Empty;
            string countryCode = string.Empty;
            string clientCode = string.Empty;
            string lAdd_Prop_Id = string.Empty;
            string lRemove_Prop_Id = string.Empty;
            int lPropertySetID = -1;
            int lCustViewLinkId = -1;
            int lCustomUIViewID = -1;
            int lRec_Count = 0;
            // Holds each COUNT read back from the batched lookup queries, compared against the
            // distinct property id counts taken from the input.
            int gnTotalRecordCount = -1;
            int gnActualRecordCount = -1;
            int gnType = -1;
            int ctr = 0;

            try
            {
                // ENTRY is paired with the EXIT logged in the finally block, which runs on every
                // early return as well as on normal exit.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTRY);
                oDBManager = new CDBManager(ref moBaton);

                // Needs at least three tables, while UpdatePropertySet accepts two. A two-table
                // input therefore passes the caller's shape check but is rejected here with the
                // same message 2.
                if (oDsInput == null || oDsInput.Tables.Count < 3 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_UTILITY, 2));
                    return gnReturnValue;
                }

                // Field-level checks on the input run before any database lookups, so badly formed
                // data never reaches the queries below.
                if (ValidateDataUpdatePropertySet(oDsInput) != CEnumerator.ReturnCode.SUCCESS)
                {
                    return gnReturnValue;
                }

                oDBManager = new CDBManager(ref moBaton);

                CTools oTools = new CTools(ref moBaton);
                // Only users whose login name passes the admin check may update a property set.
                // Anyone else gets message 309.
                if (!oTools.IsAdminUser(moBaton.msLoginName))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_UTILITY, 309, gsParms));
                    return gnReturnValue;
                }

                // If PROPERTY_SET_ID does not parse, TryParse leaves lPropertySetID at 0 rather
                // than the initial -1, and the lookup below then runs with 0.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROPERTY_SET_ID"].ToString(), out lPropertySetID);

                oDsParm = new DataSet();
                CSQLManager.MakeParm(ref oDsParm, "PROPERTY_SET_ID", CEnumerator.DBManager.DataTypes.INT, lPropertySetID.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                // Reads the view link that owns this property set. The check below treats any
                // negative value, including the untouched initial -1, as "no such set" and reports
                // message 72.
                oDBManager.GetFieldValue("CUSTOM_UI_VIEW_PROPERTY_SET", "CUST_UI_VIEW_LINK_ID", ref lCustViewLinkId, oDsParm);

                if (lCustViewLinkId < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_UTILITY, 72));
                    return gnReturnValue;
                }

                oDsParm = new DataSet();
                CSQLManager.MakeParm(ref oDsParm, "CUST_UI_VIEW_LINK_ID", CEnumerator.DBManager.DataTypes.INT, lCustViewLinkId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                // The owning view id is needed later as a parameter for the BIZ_UTILITY 126
                // queries, so a failed lookup stops validation with message 227.
                if (oDBManager.GetFieldValue("CUSTOM_UI_VIEW_LINK", "CUST_UI_VIEW_ID", ref lCustomUIViewID, oDsParm) == CEnumerator.ReturnCode.FAILURE)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_UTILITY, 227));
                    return gnReturnValue;
                }
                else
                {
                    //Validate duplicate property set name
                    string lPropertySetName = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROPERTY_SET_NAME"].ToString();

                    oDsParm = new DataSet();
                    CSQLManager.MakeParm(ref oDsParm, "PROPERTY_SET_NAME", CEnumerator.DBManager.DataTypes.VAR, lPropertySetName, CEnumerator.DBManager.DBOperators.EQUALTO);
                    CSQLManager.MakeParm(ref oDsParm, "CUST_UI_VIEW_LINK_ID", CEnumerator.DBManager.DataTypes.INT, lCustViewLinkId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);

                    oDsCount = new DataSet();
                    CSQLManager.MakeParm(ref oDsCount, "PROPERTY_SET_NAME", CEnumerator.DBManager.DataTypes.VAR, lPropertySetName, CEnumerator.DBManager.DBOperators.EQUALTO);
                    CSQLManager.MakeParm(ref oDsCount, "CUST_UI_VIEW_LINK_ID", CEnumerator.DBManager.DataTypes.INT, lCustViewLinkId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                    CSQLManager.MakeParm(ref oDsCount, "PROPERTY_SET_ID", CEnumerator.DBManager.DataTypes.INT, lPropertySetID.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);

                    // Compares the rows in this link with the requested name against those that
                    // also match this set's id. For example, if name "A" is held by sets 5 and 7
                    // in link 3, updating set 5 gives 2 against 1 and is rejected. If only set 5
                    // holds "A", it is 1 against 1 and passes.
                    if (oDBManager.GetRowCount("CUSTOM_UI_VIEW_PROPERTY_SET", "PROPERTY_SET_ID", oDsParm) > oDBManager.GetRowCount("CUSTOM_UI_VIEW_PROPERTY_SET", "PROPERTY_SET_ID", oDsCount))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_UTILITY, 69));
                        return gnReturnValue;
                    }
                }

                // All property detail checks run only when ADD_PROPERTY_DTL exists and has rows.
                // An update that only renames or removes skips straight to the final result.
                if (oDsInput.Tables["ADD_PROPERTY_DTL"] != null && oDsInput.Tables["ADD_PROPERTY_DTL"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["ADD_PROPERTY_DTL"].Rows.Count; i++)
                    {
                        oDsParm = new DataSet();
                        CSQLManager.MakeParm(ref oDsParm, "PROPERTY_SET_ID", CEnumerator.DBManager.DataTypes.INT, lPropertySetID.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oDsParm, "PROPERTY_ID", CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables["ADD_PROPERTY_DTL"].Rows[i]["PROPERTY_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        // A property that is already in this set may be added again only if the
                        // same PROPERTY_ID is also listed in REMOVE_PROPERTY_DTL, which means it
                        // is being replaced. Otherwise message 73 stops validation.
                        if (oDBManager.GetRowCount("CUSTOM_UI_VIEW_PROPERTY_SET_DTL", "PROPERTY_ID", oDsParm) > 0)
                        {
                            if (oDsInput.Tables["REMOVE_PROPERTY_DTL"].Select($"PROPERTY_ID={oDsInput.Tables["ADD_PROPERTY_DTL"].Rows[i]["PROPERTY_ID"].ToString()}").Length == 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_UTILITY, 73));
                                return gnReturnValue;
                            }
                            else
                            {
                                continue;
                            }
                        }
                    }

                    // Rejects the request with message 300 if any two add rows share the same
                    // PROPERTY_ID, PROPERTY_TYPE and PROPERTY_KEY_VALUE. Field<int> throws on a
                    // DBNull id or type, and that exception ends up in the catch block as message
                    // 1.
                    if (oDsInput.Tables["ADD_PROPERTY_DTL"].AsEnumerable()
                       .Select(row => new
                       {
                           PROPERTY_ID = row.Field<int>("PROPERTY_ID"),
                           PROPERTY_TYPE = row.Field<int>("PROPERTY_TYPE"),
                           PROPERTY_KEY_VALUE = row.Field<string>("PROPERTY_KEY_VALUE")
                       })
                       .Distinct().ToArray().Length.ToString() == oDsInput.Tables["ADD_PROPERTY_DTL"].Rows.Count.ToString())
                    {
                        // Builds comma-joined lists of distinct ids: check-box rows go into
                        // lAdd_Prop_Id and combo-box rows into lRemove_Prop_Id. For rows (4, check
                        // box), (4, check box, other key) and (9, combo box), this gives "4" and
                        // "9".
                        lAdd_Prop_Id = string.Join(",", oDsInput.Tables["ADD_PROPERTY_DTL"].AsEnumerable().Where(row => row.Field<int>("PROPERTY_TYPE") == (int)CEnumerator.UIType.CHECK_BOX).Select(row => row.Field<int>("PROPERTY_ID")).Distinct().ToArray());
                        lRemove_Prop_Id = string.Join(",", oDsInput.Tables["ADD_PROPERTY_DTL"].AsEnumerable().Where(row => row.Field<int>("PROPERTY_TYPE") == (int)CEnumerator.UIType.COMBO_BOX).Select(row => row.Field<int>("PROPERTY_ID")).Distinct().ToArray());

                        // Any check-box row without a PROPERTY_VALUE is refused with message 81
                        // before any lookup query is built.
                        if (oDsInput.Tables["ADD_PROPERTY_DTL"].Select($"PROPERTY_TYPE = {(int)CEnumerator.UIType.CHECK_BOX}" + "AND PROPERTY_VALUE IS NULL").Length != 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_UTILITY, 81));
                            return gnReturnValue;
                        }

                        // Statements are queued in a fixed order, and lRec_Count counts the result
                        // tables expected back. The reading code below walks oDsSelect.Tables by
                        // position in the same order, so the two blocks must be changed together.
                        gsSqlFromParms = new List<string>();
                        if (lRemove_Prop_Id.Length > 0)
                        {
                            gsParms = new List<string>();
                            gsParms.Add(lRemove_Prop_Id);
                            gsSqlFromParms.Add(CSQLManager.GetSQL(CEnumerator.Modules.COMMON_UI, 41, gsParms));
                            lRec_Count++;

                            gsSqlFromParms.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_SECURITY, 77, gsParms));
                            lRec_Count++;

                            // The same parameter list is extended with the view id and 0, so the
                            // BIZ_UTILITY 126 query receives the id list, the view id and 0 in
                            // that order.
                            gsParms.Add(lCustomUIViewID.ToString());
                            gsParms.Add(0.ToString());
                            gsSqlFromParms.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_UTILITY, 126, gsParms));
                            lRec_Count++;
                        }

                        if (lAdd_Prop_Id.Length > 0)
                        {
                            // A fresh parameter list is used here so the check-box id list is not
                            // mixed with the combo-box parameters built above.
                            gsParms = new List<string>();
                            gsParms.Add(lAdd_Prop_Id);
                            gsSqlFromParms.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_SECURITY, 78, gsParms));
                            lRec_Count++;
                            gsParms.Add(lCustomUIViewID.ToString());
                            gsParms.Add(0.ToString());
                            gsSqlFromParms.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_UTILITY, 126, gsParms));
                        }

                        oDsSelect = new DataSet();
                        // All queued lookups run through one GetData call, which returns one
                        // result table per statement.
                        oDsSelect = oDBManager.GetData(gsSqlFromParms);

                        // Missing results, fewer tables than expected, or an empty first table all
                        // stop validation with message 299.
                        if (oDsSelect == null || oDsSelect.Tables.Count < lRec_Count || oDsSelect.Tables[0].Rows.Count < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_UTILITY, 299));
                            return gnReturnValue;
                        }
                        // lRec_Count is reset and reused as the index of the next result table to
                        // read.
                        lRec_Count = 0;
                        if (lRemove_Prop_Id.Length > 0)
                        {
                            // Walks the rows of the first result, one per combo-box property, and
                            // finds the input rows whose PROPERTY_ID equals that row's CHAR_ID, so
                            // each row's LOV_TYPE decides how its inputs are checked.
                            for (int i = 0; i < oDsSelect.Tables[lRec_Count].Rows.Count; i++)
                            {
                                gorDr = oDsInput.Tables["ADD_PROPERTY_DTL"].Select($"PROPERTY_ID = {oDsSelect.Tables[0].Rows[i]["CHAR_ID"].ToString()}");
                                for (int j = 0; j < gorDr.Length; j++)
                                {
                                    // When LOV_TYPE is "1", the key value must parse as an int.
                                    // The result of the parse decides the check, and a parsed -1
                                    // is also rejected. For any other LOV_TYPE, a
                                    // non-empty PROPERTY_VALUE is required.
                                    if (oDsSelect.Tables[0].Rows[i]["LOV_TYPE"].ToString() == "1")
                                    {
                                        bool bKeyParsed = int.TryParse(gorDr[j]["PROPERTY_KEY_VALUE"].ToString(), out gnType);

                                        if (bKeyParsed && gnType != -1)
                                        {
                                            continue;
                                        }

                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_UTILITY, 311));
                                        return gnReturnValue;
                                    }
                                    else
                                    {
                                        if (gorDr[j]["PROPERTY_VALUE"].ToString() == string.Empty)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_UTILITY, 312));
                                            return gnReturnValue;
                                        }
                                    }
                                }
                            }
                            // The next two result tables each hold a COUNT that must equal the
                            // number of distinct combo-box ids in the input. A mismatch records
                            // message 301 or 75 and lets the remaining checks still run.
                            lRec_Count++;
                            int.TryParse(oDsSelect.Tables[lRec_Count].Rows[0]["COUNT"].ToString(), out gnTotalRecordCount);
                            // Recounts the distinct combo-box ids from the input; for ids 9, 9 and
                            // 12 this gives 2, which each returned COUNT must equal.
                            int Remove_Prop_Id_Count = oDsInput.Tables["ADD_PROPERTY_DTL"].AsEnumerable().Where(row => row.Field<int>("PROPERTY_TYPE") == (int)CEnumerator.UIType.COMBO_BOX).Select(row => row.Field<int>("PROPERTY_ID")).Distinct().ToArray().Length;
                            if (gnTotalRecordCount != Remove_Prop_Id_Count)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_UTILITY, 301));
                                bValidationsSuccessful = false;
                            }
                            lRec_Count++;
                            int.TryParse(oDsSelect.Tables[lRec_Count].Rows[0]["COUNT"].ToString(), out gnTotalRecordCount);
                            if (gnTotalRecordCount != Remove_Prop_Id_Count)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_UTILITY, 75));
                                bValidationsSuccessful = false;
                            }
                            // Moves past the combo-box results so the check-box block below starts
                            // at the right table index.
                            lRec_Count++;
                        }

                        if (lAdd_Prop_Id.Length > 0)
                        {
                            // The check-box results follow at the current index. Their COUNT
                            // values must equal the number of distinct check-box ids, otherwise
                            // message 299 or 75 is recorded.
                            int.TryParse(oDsSelect.Tables[lRec_Count].Rows[0]["COUNT"].ToString(), out gnTotalRecordCount);
                            int Add_Prop_Id_Count = oDsInput.Tables["ADD_PROPERTY_DTL"].AsEnumerable().Where(row => row.Field<int>("PROPERTY_TYPE") == (int)CEnumerator.UIType.CHECK_BOX).Select(row => row.Field<int>("PROPERTY_ID")).Distinct().ToArray().Length;
                            if (gnTotalRecordCount != Add_Prop_Id_Count)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_UTILITY, 299));
                                bValidationsSuccessful = false;
                            }
                            lRec_Count++;

                            int.TryParse(oDsSelect.Tables[lRec_Count].Rows[0]["COUNT"].ToString(), out gnTotalRecordCount);
                            if (gnTotalRecordCount != Add_Prop_Id_Count)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_UTILITY, 75));
                                bValidationsSuccessful = false;
                            }
                        }
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_UTILITY, 300));
                        bValidationsSuccessful = false;
                    }
                }

                // SUCCESS is set only here, so any return above, any cleared flag, or any
                // exception leaves the result at FAILURE.
                if (bValidationsSuccessful)
                {
                    gnReturnValue = CEnumerator.ReturnCode.SUCCESS;
                }
            }
            catch (Exception e)
            {
                // The exception text is passed as the parameter of message 1, so callers see the
                // reason through moBaton rather than as a thrown exception.
                gsParms = new List<string>();
                gsParms.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_UTILITY, 1, gsParms));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiagnostics = null;
                oDBManager = null;
                gsParms = null;
                oDsParm = null;
                gsSqlFromParms = null;
                gorDr = null;
                oDsSelect = null;
                oDsCount = null;
            }
            return gnReturnValue;
        }

        /// <summary>
        /// Entry point for updating a property set. It returns SUCCESS only when validation passes
        /// and the whole queued batch executes successfully.
        /// </summary>
        public CEnumerator.ReturnCode UpdatePropertySet(DataSet oDsInput)
        {
            List<string> gsParms = null;
            CEnumerator.ReturnCode gnReturnValue = CEnumerator.ReturnCode.FAILURE;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            DataSet oDsParm = null;
            List<string> gsSqlFromParms = null;
            string lPROP_VALUE = string.Empty;
            DataSet oDsParameter = null;
            List<string> gsSqlParms = null;
            int lLastUpdate = -1;
            int lCustViewLinkId = 0;
            int lActive_Property_Set = 0;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTRY);
                // Checks the basic input shape before the stricter validation, which also requires
                // a third table.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_UTILITY, 2));
                    return gnReturnValue;
                }
                // Nothing is queued or executed unless validation succeeds, so a rejected request
                // leaves the database untouched.
                if (ValidateUpdatePropertySet(oDsInput) == CEnumerator.ReturnCode.FAILURE)
                {
                    return gnReturnValue;
                }

                gsSqlFromParms = new List<string>();
                oDBManager = new CDBManager(ref moBaton);

                // An ACTIVE_PROPERTY_SET that is DBNull or not a number parses as 0, so the extra
                // link-level statement is queued only when the flag is exactly 1.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ACTIVE_PROPERTY_SET"].ToString(), out lActive_Property_Set);
                // When the set is marked active, the BIZ_UTILITY 1024 statement, parameterised
                // with the set's view link id, is queued first, ahead of the set update.
                if (lActive_Property_Set == 1)
                {
                    oDsParameter = new DataSet();
                    CSQLManager.MakeParm(ref oDsParm, "PROPERTY_SET_ID", CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROPERTY_SET_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                    oDBManager.GetFieldValue("CUSTOM_UI_VIEW_PROPERTY_SET", "CUST_UI_VIEW_LINK_ID", ref lCustViewLinkId, oDsParm);
                    gsParms = new List<string>();
                    gsParms.Add(lCustViewLinkId.ToString());
                    gsSqlFromParms.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_UTILITY, 1024, gsParms));
                }

                // lLastUpdate receives the PROPERTY_SET_ID, which keys the set update and every
                // remove and insert statement queued below.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROPERTY_SET_ID"].ToString(), out lLastUpdate);

                oDsParm = new DataSet();
                CSQLManager.MakeParm(ref oDsParm, "PROPERTY_SET_NAME", CEnumerator.DBManager.DataTypes.VAR, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROPERTY_SET_NAME"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);

                // The active flag is written into the SET clause only when the input supplies a
                // value. A DBNull flag leaves that column out of the update.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ACTIVE_PROPERTY_SET"] != System.DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDsParm, "ACTIVE_PROPERTY_SET", CEnumerator.DBManager.DataTypes.VAR, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ACTIVE_PROPERTY_SET"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                }
                gsParms = new List<string>();
                // The SET clause is built from the name and flag parameters using the client's
                // time zone, and the set id follows it as the second parameter of statement 1013.
                gsParms.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParm));
                gsParms.Add(lLastUpdate.ToString());
                gsSqlFromParms.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_UTILITY, 1013, gsParms));

                if (oDsInput.Tables.Contains("REMOVE_PROPERTY_DTL"))
                {
                    if (oDsInput.Tables["REMOVE_PROPERTY_DTL"].Rows.Count > 0)
                    {
                        for (int i = 0; i < oDsInput.Tables["REMOVE_PROPERTY_DTL"].Rows.Count; i++)
                        {
                            int lRemovePropertyId;
                            // A remove row whose PROPERTY_ID is not an integer aborts with message
                            // 2. Because statements are only queued at this point, nothing has
                            // been written yet.
                            if (!int.TryParse(oDsInput.Tables["REMOVE_PROPERTY_DTL"].Rows[i]["PROPERTY_ID"].ToString(), out lRemovePropertyId))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_UTILITY, 2));
                                return gnReturnValue;
                            }
                            gsParms = new List<string>();
                            gsParms.Add(lRemovePropertyId.ToString());
                            gsParms.Add(lLastUpdate.ToString());
                            // Each removal is one BIZ_UTILITY 2015 statement, taking the property
                            // id and the set id.
                            gsSqlFromParms.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_UTILITY, 2015, gsParms));
                        }
                    }
                }

                if (oDsInput.Tables.Contains("ADD_PROPERTY_DTL"))
                {
                    if (oDsInput.Tables["ADD_PROPERTY_DTL"].Rows.Count > 0)
                    {
                        for (int i = 0; i < oDsInput.Tables["ADD_PROPERTY_DTL"].Rows.Count; i++)
                        {
                            // A new parameter set is built for every add row, so values from one
                            // row never carry over into the next insert.
                            oDsParm = new DataSet();
                            CSQLManager.MakeParm(ref oDsParm, "PROPERTY_SET_ID", CEnumerator.DBManager.DataTypes.INT, lLastUpdate.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                            CSQLManager.MakeParm(ref oDsParm, "PROPERTY_ID", CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables["ADD_PROPERTY_DTL"].Rows[i]["PROPERTY_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                            CSQLManager.MakeParm(ref oDsParm, "PROPERTY_TYPE", CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables["ADD_PROPERTY_DTL"].Rows[i]["PROPERTY_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                            CSQLManager.MakeParm(ref oDsParm, "PROPERTY_VALUE", CEnumerator.DBManager.DataTypes.VAR, oDsInput.Tables["ADD_PROPERTY_DTL"].Rows[i]["PROPERTY_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);

                            // PROPERTY_KEY_VALUE is included only when it is non-empty; otherwise
                            // the inserted row is built without that column.
                            if (!string.IsNullOrEmpty(oDsInput.Tables["ADD_PROPERTY_DTL"].Rows[i]["PROPERTY_KEY_VALUE"].ToString()))
                            {
                                CSQLManager.MakeParm(ref oDsParm, "PROPERTY_KEY_VALUE", CEnumerator.DBManager.DataTypes.VAR, oDsInput.Tables["ADD_PROPERTY_DTL"].Rows[i]["PROPERTY_KEY_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                            }
                            // The insert statement is generated from the detail table name and
                            // this row's parameters.
                            gsSqlFromParms.Add(CSQLManager.GetSQL("CUSTOM_UI_VIEW_PROPERTY_SET_DTL ", oDsParm));
                        }
                    }
                }

                // The set update is always queued by this point, so the batch is never empty. The
                // result depends only on whether ExecuteSQL reports SUCCESS.
                if (gsSqlFromParms.Count > 0)
                {
                    if (oDBManager.ExecuteSQL(gsSqlFromParms) == CEnumerator.ReturnCode.SUCCESS)
                    {
                        gnReturnValue = CEnumerator.ReturnCode.SUCCESS;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception while queuing or executing is turned into message 1 carrying the
                // exception text, and the result stays FAILURE.
                gsParms = new List<string>();
                gsParms.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_UTILITY, 1, gsParms));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiagnostics = null;
                oDBManager = null;
                gsParms = null;
                oDsParameter = null;
                gsSqlFromParms = null;
            }

            return gnReturnValue;
        }

        #endregion Update Property Set

        #region Remove Property Set

        /// <summary>
        /// Returns an empty DataSet describing the input expected for removing a property set. It
        /// has no catch block, so any exception goes to the caller after the EXIT diagnostic is
        /// logged.
        /// </summary>
        public DataSet GetSchemaRemovePropertySet()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDsSchema = null;
            DataTable oDtInputMain = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTRY);
                CTools oTools = new CTools(ref moBaton);

                oDtInputMain = new DataTable();
                oDsSchema = new DataSet();

                oDtInputMain.TableName = "INPUT_MAIN";
                // INPUT_MAIN carries two integer columns: PROCESS_ID and the PROPERTY_SET_ID to
                // remove.
                oTools.AddInputDataColumn(ref oDtInputMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT, true, true);
                oTools.AddInputDataColumn(ref oDtInputMain, "PROPERTY_SET_ID", CEnumerator.DBManager.DataTypes.INT, true, true);
                oDsSchema.Tables.Add(oDtInputMain);

                // Making PROCESS_ID the primary key means a filled-in table can hold only one row
                // for each process id.
                oDsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiagnostics = null;
                oDtInputMain = null;
            }
            return oDsSchema;
        }
        #endregion
    }
}
