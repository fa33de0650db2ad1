/*
 * Validates and stores a new view definition passed in as a DataSet, and builds the input schema
 * for deleting one. CreateView first calls ValidateCreateView. That method checks the enum-coded
 * fields of INPUT_MAIN and looks for an existing view with the same name, module, object type and
 * sub category, adding each failure as a message on moBaton. When validation passes, CreateView
 * reserves ids and builds inserts for VIEW_HEADER, each INPUT_CRITERIA_ADD row and each matching
 * key value row. It then runs them in one ExecuteSQL call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CUtility
    {
        /// <summary>
        /// Returns Success only when no check below fails. A failed check adds its own error
        /// message and clears isValid instead of returning, so one call can report several
        /// problems. Scalar fields are read from row 0 of INPUT_MAIN, but each enum check passes if
        /// any INPUT_MAIN row holds a defined value.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateCreateView(System.Data.DataSet oDsInput)
        {
            // Entry is logged here and exit in the finally block, so both entries are written on
            // every path, including the early returns.
            Wrench_Utilities.CDiagnostics oDebug = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode nReturnValue = Wrench_Shared.CEnumerator.ReturnCode.Error;
            Wrench_Utilities.CDBManager oDB = null;
            DataSet oDsTemp = null;
            DataSet oDsViewData = null;
            List<string> oValues = null;
            List<string> keyWords = null;
            // These hold values parsed from INPUT_MAIN. nObjSubCat keeps -1 when no sub category
            // is given, and the duplicate query below depends on that default.
            int nUtilityId = -1;
            int nAccVal = -1;
            int nModule = -1;
            int nObjectType = -1;
            int nObjSubCat = -1;
            bool isValid = true;
            try
            {
                oDebug.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.FunctionEntry);
                oDB = new Wrench_Utilities.CDBManager(ref moBaton);
                Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

                // A null set, a missing INPUT_MAIN table or an empty one gets message 2 and an
                // Error result before any field is read.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.UTILITIES, 2), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Error);
                    return nReturnValue;
                }

                // If this earlier check does not return Success, Error is returned at once and
                // this method adds no message of its own.
                if (this.ValidateDataCreateView(oDsInput) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                    return nReturnValue;

                oDB = new CDBManager(ref moBaton);
                oDsTemp = new DataSet();

                // if usage is 0 duplicate name check is needed for the same file id
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USAGE"].ToString().Equals(0.ToString()))
                {
                    // Counts FILE_INDEX rows with this FILE_ID and a file type of View, and any
                    // existing row fails validation with message 280. A FILE_ID that does not
                    // parse becomes 0, because TryParse sets its out value to 0 on failure.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out nUtilityId);
                    CSQLManager.MakeParm(ref oDsTemp, "FILE_ID", CEnumerator.DBManager.DataTypes.ValInt, nUtilityId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDsTemp, "FILE_TYPE", CEnumerator.DBManager.DataTypes.ValString, CEnumerator.Document.DocumentType.View.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (oDB.GetRowCount("FILE_INDEX", "FILE_ID", oDsTemp) != 0)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.UTILITIES, 280),
                            "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Error);
                        isValid = false;
                    }
                }
                #region "validation for property values"

                // validation for accessibility
                if (!oDsInput.Tables["INPUT_MAIN"].AsEnumerable().Any(row => Enum.GetValues(typeof(Wrench_Shared.CEnumerator.Utilities.ViewAccessibility))
                    .Cast<int>().Select(val => val).ToArray().Contains(row.Field<int>("ACCESSIBILITY"))))
                {
                    // Reached when no INPUT_MAIN row has an ACCESSIBILITY equal to a defined
                    // ViewAccessibility value. Field<int> throws for a null or non-int column, so
                    // such input ends in the catch block with message 1 instead of this message.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.UTILITIES, 282), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Error);
                    isValid = false;
                }
                //  validation for module
                if (!oDsInput.Tables["INPUT_MAIN"].AsEnumerable().Any(row => Enum.GetValues(typeof(Wrench_Shared.CEnumerator.Modules)).Cast<int>().Select(val => val)
                    .ToArray().Contains(row.Field<int>("MODULE"))))
                {
                    // Same any-row test as above, against the values of the Modules enum.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.UTILITIES, 283, oValues, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Error);
                    isValid = false;
                }

                //  validation for object type
                if (!oDsInput.Tables["INPUT_MAIN"].AsEnumerable().Any(row => Enum.GetValues(typeof(Wrench_Shared.CEnumerator.Objects)).Cast<int>().Select(val => val)
                    .ToArray().Contains(row.Field<int>("OBJECT_TYPE"))))
                {
                    // Same any-row test, against the values of the Objects enum.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.UTILITIES, 284), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Error);
                    isValid = false;
                }

                // validation for view type
                if (!oDsInput.Tables["INPUT_MAIN"].AsEnumerable().Any(row => Enum.GetValues(typeof(Wrench_Shared.CEnumerator.Utilities.ViewType)).Cast<int>().Select(val => val).
                    ToArray().Contains(row.Field<int>("VIEW_TYPE"))))
                {
                    // Same any-row test, against the values of the ViewType enum.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.UTILITIES, 285), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Error);
                    isValid = false;
                }

                // validation for object sub category
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_SUB_CATEGORY"].ToString().Length > 0)
                {
                    // The sub category is checked only when one is supplied, so a blank value
                    // stays optional and leaves nObjSubCat at -1. The parsed value is kept for the
                    // duplicate query, while the enum test reads the column again through
                    // Field<int>.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_SUB_CATEGORY"].ToString(), out nObjSubCat);
                    if (!oDsInput.Tables["INPUT_MAIN"].AsEnumerable().Any(row => Enum.GetValues(typeof(Wrench_Shared.CEnumerator.Document.ObjectSubType)).Cast<int>().Select(val => val).
                    ToArray().Contains(row.Field<int>("OBJECT_SUB_CATEGORY"))))
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.UTILITIES, 286), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Error);
                        isValid = false;
                    }
                }

                #endregion
                #region  "view name duplicate check"

                // Module and object type are parsed again from row 0 for the duplicate query, and
                // a failed parse yields 0.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["MODULE"].ToString(), out nModule);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"].ToString(), out nObjectType);
                // A fresh parameter set keeps the FILE_ID and FILE_TYPE parameters from the usage
                // check out of this query.
                oDsTemp = new DataSet();

                // The name is trimmed, so a name with leading or trailing spaces collides with the
                // same name without them.
                CSQLManager.MakeParm(ref oDsTemp, "VIEW_NAME", CEnumerator.DBManager.DataTypes.ValString, oDsInput.Tables["INPUT_MAIN"].Rows[0]["VIEW_NAME"].ToString().Trim(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDsTemp, "MODULE", CEnumerator.DBManager.DataTypes.ValInt, nModule.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDsTemp, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.ValInt, nObjectType.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // The column expression maps a null sub category to -1, the same value nObjSubCat
                // defaults to. With no sub category given, only headers whose sub category is null
                // count as duplicates. With sub category 4, only headers stored with 4 count.
                CSQLManager.MakeParm(ref oDsTemp, "ISNULL(OBJECT_SUB_CATEGORY, -1)", CEnumerator.DBManager.DataTypes.ValInt, nObjSubCat.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                // Any matching header triggers a lookup of the existing view through SQL 66,
                // filled with the name, module, object type, sub category and -1.
                if (oDB.GetRowCount("VIEW_HEADER", "VIEW_ID", oDsTemp) != 0)
                {
                    oValues = new List<string>();
                    oValues.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["VIEW_NAME"].ToString().Trim());
                    oValues.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["MODULE"].ToString());
                    oValues.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"].ToString());
                    oValues.Add(nObjSubCat.ToString());
                    oValues.Add("-1");
                    oDsViewData = new DataSet();
                    oDsViewData = oDB.GetData(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.UTILITIES,
                        66, oValues), false);
                    if (oDsViewData != null && oDsViewData.Tables.Count > 0 && oDsInput.Tables[0].Rows.Count > 0)
                    {
                        keyWords = new List<string>();
                        // Only the ACCESSIBILITY of the first returned row decides the outcome.
                        // Self blocks creation with message 338, which names the creator of the
                        // existing view. Group blocks it with message 339 only when a returned row
                        // was created by the current login. Any other accessibility value adds no
                        // error here.
                        int.TryParse(oDsViewData.Tables[0].Rows[0]["ACCESSIBILITY"].ToString(), out nAccVal);
                        if (nAccVal == (int)Wrench_Shared.CEnumerator.Utilities.ViewAccessibility.Self)
                        {
                            keyWords.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["VIEW_NAME"].ToString().Trim());
                            keyWords.Add(oDsViewData.Tables[0].Rows[0]["CREATED_BY_USER_NAME"].ToString());
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.UTILITIES, 338, keyWords),
                                "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Error);
                            isValid = false;
                        }
                        if (nAccVal == (int)Wrench_Shared.CEnumerator.Utilities.ViewAccessibility.Group)
                        {
                            // Single quotes in the login name are doubled so the DataTable.Select
                            // filter stays a valid string literal. For example, ab'c becomes
                            // 'ab''c'.
                            if (oDsViewData.Tables[0].Select("CREATED_BY = '" + (moBaton.msLoginName ?? string.Empty).Replace("'", "''") + "'").Length != 0)
                            {
                                keyWords.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["VIEW_NAME"].ToString().Trim());
                                keyWords.Add(moBaton.sUserName);
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.UTILITIES, 339, keyWords),
                                    "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Error);
                                isValid = false;
                            }
                        }
                    }
                }

                #endregion
                // Success is returned only if no check above cleared isValid.
                if (isValid)
                {
                    nReturnValue = Wrench_Shared.CEnumerator.ReturnCode.Success;
                }
                return nReturnValue;
            }
            catch (Exception ex)
            {
                // Any exception, including Field<int> cast failures and database errors, becomes
                // message 1 carrying the exception text, and Error is returned.
                oValues = new List<string>();
                oValues.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.UTILITIES,
                    1, oValues), "", -1, -1, "", 1, null,
                    Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Error);
                return nReturnValue;
            }
            finally
            {
                oDebug.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.FunctionExit);
                oDebug = null;
                oDB = null;
                oDsTemp = null;
                oDsViewData = null;
                oValues = null;
                keyWords = null;
            }
        }
        /// <summary>
        /// Validates the input, then writes the view header, its criteria and their key values as
        /// one batch. On Success the new view id is written back into INPUT_MAIN row 0 as VIEW_ID,
        /// so the caller can read it from the same DataSet. On Error no VIEW_ID value is set.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode CreateView(System.Data.DataSet oDsInput)
        {
            Wrench_Utilities.CDiagnostics oDebug = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode nReturnValue = Wrench_Shared.CEnumerator.ReturnCode.Error;
            Wrench_Utilities.CDBManager oDB = null;
            System.Data.DataSet oDsTemp = null;
            List<string> oValues = null;
            int nCriteriaId = -1;
            int nViewId = -1;
            DataRow[] drKeyValuePairs = null;
            List<string> sqls = null;

            try
            {
                oDebug.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.FunctionEntry);
                oDB = new Wrench_Utilities.CDBManager(ref moBaton);
                Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

                // The same guard as in ValidateCreateView, checked here so bad input gets message
                // 2 before any id is reserved.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.UTILITIES, 2), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Error);
                    return nReturnValue;
                }

                if (this.ValidateCreateView(oDsInput) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                    return nReturnValue;

                // The header id is reserved before any statement is built, because every criteria
                // insert below carries it as VIEW_ID.
                nViewId = GetNextId(Wrench_Shared.CEnumerator.Utilities.Identifiers.VIEW_HEADER_SEQ_ID, 1);
                oDsTemp = new System.Data.DataSet();
                // Statements are only collected here and run together at the end, so nothing is
                // written if building any of them throws.
                sqls = new List<string>();
                #region Insert Into VIEW_HEADER
                CSQLManager.MakeParm(ref oDsTemp, "VIEW_ID", CEnumerator.DBManager.DataTypes.ValInt, nViewId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDsTemp, "VIEW_NAME", CEnumerator.DBManager.DataTypes.ValString, oDsInput.Tables["INPUT_MAIN"].Rows[0]["VIEW_NAME"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDsTemp, "FILE_ID", CEnumerator.DBManager.DataTypes.ValString, oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDsTemp, "ACCESSIBILITY", CEnumerator.DBManager.DataTypes.ValInt, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ACCESSIBILITY"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDsTemp, "MODULE", CEnumerator.DBManager.DataTypes.ValInt, oDsInput.Tables["INPUT_MAIN"].Rows[0]["MODULE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDsTemp, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.ValInt, oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDsTemp, "VIEW_TYPE", CEnumerator.DBManager.DataTypes.ValInt, oDsInput.Tables["INPUT_MAIN"].Rows[0]["VIEW_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // IS_MODULE_DEFAULT is optional, and when it is blank the column is left out of
                // the insert.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_MODULE_DEFAULT"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref oDsTemp, "IS_MODULE_DEFAULT", CEnumerator.DBManager.DataTypes.ValInt, oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_MODULE_DEFAULT"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }
                // The creator comes from the current login, not from the input. The Group
                // duplicate check compares CREATED_BY against this same login.
                CSQLManager.MakeParm(ref oDsTemp, "CREATED_BY", CEnumerator.DBManager.DataTypes.ValString, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDsTemp, "USAGE", CEnumerator.DBManager.DataTypes.ValInt, oDsInput.Tables["INPUT_MAIN"].Rows[0]["USAGE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);

                // A blank sub category is left out of the insert, which matches the
                // ISNULL(OBJECT_SUB_CATEGORY, -1) form used by the duplicate query.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_SUB_CATEGORY"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref oDsTemp, "OBJECT_SUB_CATEGORY", CEnumerator.DBManager.DataTypes.ValInt, oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_SUB_CATEGORY"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }
                sqls.Add(CSQLManager.GetSQL("VIEW_HEADER", oDsTemp));
                #endregion

                // INPUT_CRITERIA_ADD must be present: a missing table makes the indexer return
                // null, and the loop then throws into the catch block. An empty table produces a
                // view with only a header.
                for (int i = 0; i < oDsInput.Tables["INPUT_CRITERIA_ADD"].Rows.Count; i++)
                {

                    // Each criteria row gets its own id, and its key value rows below reuse that
                    // id.
                    nCriteriaId = GetNextId(Wrench_Shared.CEnumerator.Utilities.Identifiers.VIEW_CRITERIA_SEQ_ID, 1);
                    #region "Insert into VIEW_CRITERIA"
                    oDsTemp = new System.Data.DataSet();
                    CSQLManager.MakeParm(ref oDsTemp, "VIEW_CRITERIA_ID", CEnumerator.DBManager.DataTypes.ValInt, nCriteriaId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDsTemp, "VIEW_ID", CEnumerator.DBManager.DataTypes.ValInt, nViewId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // SL_NO, PROPERTY_VALUE and CONDITION1 to CONDITION3 are written only when
                    // present. SL_NO is tested against DBNull, while the others are tested for an
                    // empty string.
                    if (oDsInput.Tables["INPUT_CRITERIA_ADD"].Rows[i]["SL_NO"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref oDsTemp, "SL_NO", CEnumerator.DBManager.DataTypes.ValInt, oDsInput.Tables["INPUT_CRITERIA_ADD"].Rows[i]["SL_NO"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    }
                    CSQLManager.MakeParm(ref oDsTemp, "PROPERTY_ID", CEnumerator.DBManager.DataTypes.ValInt, oDsInput.Tables["INPUT_CRITERIA_ADD"].Rows[i]["PROPERTY_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDsTemp, "PROPERTY_TYPE", CEnumerator.DBManager.DataTypes.ValInt, oDsInput.Tables["INPUT_CRITERIA_ADD"].Rows[i]["PROPERTY_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (!string.IsNullOrEmpty(oDsInput.Tables["INPUT_CRITERIA_ADD"].Rows[i]["PROPERTY_VALUE"].ToString()))
                    {
                        CSQLManager.MakeParm(ref oDsTemp, "PROPERTY_VALUE", CEnumerator.DBManager.DataTypes.ValString, oDsInput.Tables["INPUT_CRITERIA_ADD"].Rows[i]["PROPERTY_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    }
                    CSQLManager.MakeParm(ref oDsTemp, "OPERATOR", CEnumerator.DBManager.DataTypes.ValInt, oDsInput.Tables["INPUT_CRITERIA_ADD"].Rows[i]["OPERATOR"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (!string.IsNullOrEmpty(oDsInput.Tables["INPUT_CRITERIA_ADD"].Rows[i]["CONDITION1"].ToString()))
                    {
                        CSQLManager.MakeParm(ref oDsTemp, "CONDITION1", CEnumerator.DBManager.DataTypes.ValString, oDsInput.Tables["INPUT_CRITERIA_ADD"].Rows[i]["CONDITION1"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    }
                    if (!string.IsNullOrEmpty(oDsInput.Tables["INPUT_CRITERIA_ADD"].Rows[i]["CONDITION2"].ToString()))
                    {
                        CSQLManager.MakeParm(ref oDsTemp, "CONDITION2", CEnumerator.DBManager.DataTypes.ValString, oDsInput.Tables["INPUT_CRITERIA_ADD"].Rows[i]["CONDITION2"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    }
                    if (!string.IsNullOrEmpty(oDsInput.Tables["INPUT_CRITERIA_ADD"].Rows[i]["CONDITION3"].ToString()))
                    {
                        CSQLManager.MakeParm(ref oDsTemp, "CONDITION3", CEnumerator.DBManager.DataTypes.ValString, oDsInput.Tables["INPUT_CRITERIA_ADD"].Rows[i]["CONDITION3"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    }
                    CSQLManager.MakeParm(ref oDsTemp, "RANGE_ID", CEnumerator.DBManager.DataTypes.ValInt, oDsInput.Tables["INPUT_CRITERIA_ADD"].Rows[i]["RANGE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    sqls.Add(CSQLManager.GetSQL("VIEW_CRITERIA", oDsTemp));
                    #endregion
                    #region "insert into VIEW_CRITERIA_KEY_VALUES"
                    // Key values are matched to their criteria through SL_NO. When SL_NO is null
                    // no key values are matched, so criteria rows that
                    // have key values need an SL_NO.
                    drKeyValuePairs = oDsInput.Tables["INPUT_CRITERIA_ADD"].Rows[i]["SL_NO"] != DBNull.Value
                        ? oDsInput.Tables["INPUT_CRITERIA_ADD_KEYVALUE"].Select("SL_NO =" + oDsInput.Tables["INPUT_CRITERIA_ADD"].Rows[i]["SL_NO"].ToString())
                        : null;
                    // Example: a criteria row with SL_NO 3 builds the filter "SL_NO =3", and each
                    // key value row with SL_NO 3 becomes one VIEW_CRITERIA_KEY_VALUES insert under
                    // this criteria id. If SL_NO is set but INPUT_CRITERIA_ADD_KEYVALUE is
                    // missing, the Select call throws.
                    if (drKeyValuePairs != null && drKeyValuePairs.Length > 0)
                    {
                        for (int j = 0; j < drKeyValuePairs.Length; j++)
                        {
                            // A new parameter set for each key value keeps earlier
                            // PROPERTY_KEY_VALUE parameters from carrying over.
                            oDsTemp = new System.Data.DataSet();
                            CSQLManager.MakeParm(ref oDsTemp, "VIEW_CRITERIA_ID", CEnumerator.DBManager.DataTypes.ValInt, nCriteriaId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDsTemp, "PROPERTY_KEY_VALUE", CEnumerator.DBManager.DataTypes.ValString, drKeyValuePairs[j]["PROPERTY_KEY_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            sqls.Add(CSQLManager.GetSQL("VIEW_CRITERIA_KEY_VALUES", oDsTemp));
                        }
                    }
                    #endregion
                }
                // The header insert is always in the list by this point, so the result depends on
                // ExecuteSQL. VIEW_ID is written back, adding the column when it is absent, only
                // after ExecuteSQL reports Success.
                if (sqls.Count > 0 && oDB.ExecuteSQL(sqls) == Wrench_Shared.CEnumerator.ReturnCode.Success)
                {
                    nReturnValue = Wrench_Shared.CEnumerator.ReturnCode.Success;
                    if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("VIEW_ID"))
                    {
                        oDsInput.Tables["INPUT_MAIN"].Columns.Add("VIEW_ID", typeof(int));
                    }
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["VIEW_ID"] = nViewId;
                }
                return nReturnValue;
            }
            catch (Exception ex)
            {
                oValues = new List<string>();
                oValues.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.UTILITIES,
                    1, oValues), "", -1, -1, "", 1, null,
                    Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Error);
                return nReturnValue;
            }
            finally
            {
                oDebug.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.FunctionExit);
                oDebug = null;
                oDB = null;
                oValues = null;
                oDsTemp = null;
            }
        }
        /// <summary>
        /// Builds an empty input DataSet for deleting a view: one INPUT_MAIN table with integer
        /// PROCESS_ID and VIEW_ID columns, keyed on PROCESS_ID. There is no catch block, so an
        /// exception from column creation reaches the caller after the exit log is written.
        /// </summary>
        public System.Data.DataSet GetSchemaDeleteView()
        {
            Wrench_Utilities.CDiagnostics oDebug = new Wrench_Utilities.CDiagnostics(ref moBaton);
            DataTable oDTTemp = null;
            DataSet oDsSchema = null;
            try
            {
                oDebug.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.FunctionEntry);
                Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);
                oDTTemp = new DataTable();
                oDsSchema = new DataSet();
                oDTTemp.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDTTemp, "PROCESS_ID", CEnumerator.DBManager.DataTypes.ValInt, true, true, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDTTemp, "VIEW_ID", CEnumerator.DBManager.DataTypes.ValInt, true, false, null, null, null, false, false);
                oDsSchema.Tables.Add(oDTTemp);
                // The primary key on PROCESS_ID stops two rows with the same process id from both
                // being added to the returned table.
                oDsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }
            finally
            {
                oDebug.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.FunctionExit);
                oDebug = null;
                // oDsSchema is not cleared here because it is the return value.
                oDTTemp = null;
            }

            return oDsSchema;
        }
    }
}
