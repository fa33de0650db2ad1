/*
 * Validates and then records the publishing of a view to user groups, and can extend that
 * publishing to child content. ManagePublishView first runs the private ValidatePublishView, which
 * checks the input tables, the view's existence and type, the target object and the group codes.
 * It then builds a list of SQL statements for each group row and runs them together in one
 * ExecuteSQL call. When EXTEND_TO_CHILD is 1 and an object id is given, a second batch follows,
 * driven by a count query on that object. Both methods report problems by adding messages to
 * moBaton.Messages and return GeneralException unless every required step succeeds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
namespace PelvaNix
{
    public partial class CUtility
    {
        /// <summary>
        /// Returns GoodCode only when the input has an INPUT_MAIN row, the detailed data check
        /// passes, VIEW_ID exists in VIEW_HEADER, the view's module and object type can be read,
        /// and any object id and group codes are valid. The first failures return at once. The
        /// object and group checks only clear lbRetVal, so both of their messages can be reported
        /// in one call.
        /// </summary>
        private ReturnCode ValidatePublishView(DataSet oDsInput)
        {
            CDiagnostics oDg = new CDiagnostics(ref moBaton);

            // Starts as a failure code and is set to GoodCode only at the end, so every early
            // return and any caught exception report failure.
            ReturnCode liRetVal = ReturnCode.GeneralException;
            CDBManager oDB = null;
            DataSet oDs = null;
            DataSet oDsChk = null;
            DataSet oDsView = null;
            List<string> loMsgList = null;
            string sSQL = null;
            string lsGroupCode = string.Empty;
            // These -1 starting values are overwritten by each int.TryParse, which writes 0 when
            // parsing fails; an unreadable id therefore ends up as 0, not -1.
            int liHyperTextObject = -1;
            int iCount = -1;
            int liView = -1;
            int liObjectType = -1;
            int liModule = -1;

            // Collects the outcome of the checks that do not return early, so that several errors
            // can be added before the result is decided.
            bool lbRetVal = true;

            try
            {
                // Opens a diagnostic scope that the finally block closes with WrenchDiagnosis(1),
                // so the pair stays balanced even on the early returns.
                oDg.WrenchDiagnosis(0);

                oDB = new CDBManager(ref moBaton);
                // Every later step reads row 0 of INPUT_MAIN, so a missing table or an empty one
                // is rejected here, before that row is ever indexed.
                if (oDsInput == null || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.HyperView, 2), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.GeneralException, null);
                    return liRetVal;
                }

                // The field-level checks live in ValidateDataPublishView; that method adds its own
                // messages, so this one only returns the failure code.
                if (ValidateDataPublishView(oDsInput) != ReturnCode.GoodCode)
                {
                    return liRetVal;
                }

                // A VIEW_ID such as "abc" leaves liView at 0, and the VIEW_HEADER count below then
                // rejects it unless a view 0 exists.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["VIEW_ID"].ToString(), out liView);

                oDsChk = new DataSet();
                // Builds a one-parameter set so that GetRowCount can count the VIEW_HEADER rows
                // whose VIEW_ID matches.
                CSQLManager.MakeParm(ref oDsChk, "VIEW_ID", DBManager.DataTypes.IntType, liView.ToString());
                if (oDB.GetRowCount("VIEW_HEADER", "VIEW_ID", oDsChk) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.HyperView, 68), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.GeneralException, null);
                    return liRetVal;
                }

                oDs = new DataSet();
                loMsgList = new List<string>();
                loMsgList.Add(liView.ToString());
                // Looks up the view's own row by its id; MODULE and OBJECT_TYPE are read from the
                // first returned row and used to validate the target object.
                oDs = oDB.GetData(CSQLManager.GetSQL(Modules.HyperView, 6, loMsgList), false);
                if (oDs == null || oDs.Tables.Count < 1 || oDs.Tables[0].Rows.Count < 1)
                {
                    lbRetVal = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.HyperView, 139), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.GeneralException, null);
                    return liRetVal;
                }

                int.TryParse(oDs.Tables[0].Rows[0]["MODULE"].ToString(), out liModule);
                int.TryParse(oDs.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out liObjectType);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ID"].ToString(), out liHyperTextObject);

                // An object id of 0 or less, including an unparsable one, means no target object,
                // so isValidObject is only asked when a positive id is given.
                if (liHyperTextObject > 0 && !isValidObject(liHyperTextObject, liObjectType, liModule))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.HyperView, 287), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.GeneralException, null);
                    lbRetVal = false;
                }

                #region Validate group code if present in inputs
                if (oDsInput.Tables.Contains("INPUT_PUBLISH_USER_GROUP") && oDsInput.Tables["INPUT_PUBLISH_USER_GROUP"].Rows.Count > 0)
                {
                    // Field<int> needs GROUP_CODE to hold int values; a null or differently typed
                    // cell throws and is reported through the catch. Distinct removes repeats, so
                    // rows 3, 5, 3 give {3, 5} and the list "3,5".
                    int[] GroupCodes = (oDsInput.Tables["INPUT_PUBLISH_USER_GROUP"].AsEnumerable().Select(row => row.Field<int>("GROUP_CODE")).Distinct()).ToArray<int>();
                    lsGroupCode = string.Join(",", GroupCodes);
                    loMsgList = new List<string>();
                    loMsgList.Add(lsGroupCode);
                    sSQL = CSQLManager.GetSQL(Modules.Masters, 54, loMsgList);
                    oDsView = new DataSet();
                    oDsView = oDB.GetData(sSQL);
                    // If the count query returns no table or no row, no comparison is made and the
                    // group codes are accepted.
                    if (oDsView != null && oDsView.Tables.Count > 0 && oDsView.Tables.Count > 0 && oDsView.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(oDsView.Tables[0].Rows[0]["COUNT"].ToString(), out iCount);
                        // The query's COUNT is compared with the number of distinct codes sent;
                        // for "3,5" a COUNT of 1 means one code did not match, and the error is
                        // raised.
                        if (GroupCodes.Length != iCount)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Masters, 259), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.GeneralException, null);
                            lbRetVal = false;
                        }
                    }
                }
                #endregion
                if (lbRetVal)
                {
                    liRetVal = ReturnCode.GoodCode;
                }

            }
            catch (Exception ex)
            {
                // Any exception is turned into a general message that carries ex.Message, and the
                // method returns the failure code that liRetVal still holds.
                loMsgList = new List<string>();
                loMsgList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.HyperView, 1, loMsgList), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.GeneralException, null);
            }
            finally
            {
                oDg.WrenchDiagnosis(1);
                oDg = null;
                oDB = null;
                oDs = null;
                loMsgList = null;
                oDsChk = null;
            }

            return liRetVal;
        }

        /// <summary>
        /// Publishes the view in VIEW_ID to each group in INPUT_PUBLISH_USER_GROUP, for the object
        /// in OBJECT_ID, and optionally extends it to child content when EXTEND_TO_CHILD is 1. The
        /// statements are only queued while each row is handled and are sent in batches through
        /// ExecuteSQL. GoodCode is returned only when the last batch that is run succeeds.
        /// </summary>
        public ReturnCode ManagePublishView(DataSet oDsInput)
        {
            CDiagnostics oDg = new CDiagnostics(ref moBaton);
            ReturnCode liRetVal = ReturnCode.GeneralException;
            CDBManager oDB = null;
            CTools oTool = null;
            int liPublishID = -1;
            int liViewObject = -1;
            int liExtendObject = -1;
            int liGroup = -1;
            int liView = -1;
            int liObjectType = -1;
            int liModule = -1;
            int liPublishCount = -1;
            DataSet oDsLocalInput = null;
            DataSet oDsObject = null;
            DataSet oPublishCount = null;
            List<string> loMsgList = null;
            List<string> loSQLList = null;
            string sSQL = null;
            try
            {
                oDg.WrenchDiagnosis(0);

                oDB = new CDBManager(ref moBaton);
                // Repeats the input guard from the validator so that this method can report the
                // missing-input message before any validation runs.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.HyperView, 2), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.GeneralException, null);
                    return liRetVal;
                }
                // All checks run before any statement is built; a failure here has already added
                // its messages, so the method only returns.
                if (ValidatePublishView(oDsInput) != ReturnCode.GoodCode)
                {
                    return liRetVal;
                }
                loSQLList = new List<string>();
                oDB = new CDBManager(ref moBaton);
                oTool = new CTools(ref moBaton);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["VIEW_ID"].ToString(), out liView);

                oDsObject = new DataSet();
                loMsgList = new List<string>();
                loMsgList.Add(liView.ToString());
                // Fetches the view's module and object type again; they fill the default-reset
                // statements for groups whose row marks IS_DEFAULT as "1".
                oDsObject = oDB.GetData(CSQLManager.GetSQL(Modules.HyperView, 6, loMsgList), false);
                if (oDsObject == null || oDsObject.Tables.Count < 1 || oDsObject.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.HyperView, 139), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.GeneralException, null);
                    return liRetVal;
                }
                int.TryParse(oDsObject.Tables[0].Rows[0]["MODULE"].ToString(), out liModule);
                int.TryParse(oDsObject.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out liObjectType);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ID"].ToString(), out liViewObject);

                // Only the value 1 chooses the extend path; 0, an empty value or unparsable text
                // all mean "do not extend".
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXTEND_TO_CHILD"].ToString(), out liExtendObject);

                // The extend path needs both a positive object id and the flag; every other case
                // falls through to the plain publish loop in the else branch.
                if (liViewObject > 0 && liExtendObject == 1)
                {

                    if (oDsInput.Tables.Contains("INPUT_PUBLISH_USER_GROUP") && oDsInput.Tables["INPUT_PUBLISH_USER_GROUP"].Rows.Count > 0)
                    {
                        // Each group row either adds a new publish record or updates the existing
                        // one. Nothing is executed inside the loop: statements only pile up in
                        // loSQLList.
                        for (int li = 0; li < oDsInput.Tables["INPUT_PUBLISH_USER_GROUP"].Rows.Count; li++)
                        {
                            int.TryParse(oDsInput.Tables["INPUT_PUBLISH_USER_GROUP"].Rows[li]["GROUP_CODE"].ToString(), out liGroup);
                            // Checks the database as it is before this batch runs; the queued
                            // statements are not yet visible to it.
                            if (!IsAlreadyPublished(liView, liGroup, liViewObject))
                            {
                                // A fresh VIEW_PUBLISH_ID is taken only for groups that get a new
                                // publish row.
                                liPublishID = GetNextId(Utilities.Identifiers.VIEW_PUBLISH_ID);
                                // When this group's row is to become the default, the queued reset
                                // statements, whose first argument is "0", run ahead of the insert
                                // in the same batch, so they act on the group's earlier rows
                                // first.
                                if (oDsInput.Tables["INPUT_PUBLISH_USER_GROUP"].Rows[li]["IS_DEFAULT"].ToString().Equals("1"))
                                {
                                    #region reset the default one
                                    loMsgList = new List<string>();
                                    loMsgList.Add("0");
                                    loMsgList.Add(liGroup.ToString());
                                    // The object condition is passed as SQL text: for object 12
                                    // the fragment is " = 12", and for no object it is " IS NULL
                                    // ".
                                    if (liViewObject > 0)
                                    {
                                        loMsgList.Add(" = " + liViewObject.ToString());
                                    }
                                    else
                                    {
                                        loMsgList.Add(" IS NULL ");
                                    }
                                    loMsgList.Add(liObjectType.ToString());
                                    loMsgList.Add(liModule.ToString());
                                    // On the extend path the same arguments fill two statements,
                                    // 1010 and 1025; the plain path below queues only 1010.
                                    loSQLList.Add(CSQLManager.GetSQL(Modules.HyperView, 1010, loMsgList));
                                    loSQLList.Add(CSQLManager.GetSQL(Modules.HyperView, 1025, loMsgList));
                                    #endregion
                                }

                                // Named parameters for the VIEW_PUBLISH insert; each MakeParm call
                                // adds one column and its value to oDsLocalInput.
                                oDsLocalInput = new DataSet();
                                CSQLManager.MakeParm(ref oDsLocalInput, "VIEW_PUBLISH_ID", DBManager.DataTypes.IntType, liPublishID.ToString(), DBManager.DBOperators.Equal);
                                CSQLManager.MakeParm(ref oDsLocalInput, "VIEW_ID", DBManager.DataTypes.IntType, liView.ToString(), DBManager.DBOperators.Equal);


                                // OBJECT_ID is left out entirely when no object is given, so the
                                // column takes whatever the insert supplies by default.
                                if (liViewObject > 0)
                                {
                                    CSQLManager.MakeParm(ref oDsLocalInput, "OBJECT_ID", DBManager.DataTypes.IntType, liViewObject.ToString(), DBManager.DBOperators.Equal);
                                }
                                CSQLManager.MakeParm(ref oDsLocalInput, "GROUP_CODE", DBManager.DataTypes.IntType, liGroup.ToString(), DBManager.DBOperators.Equal);
                                // IS_DEFAULT is only set when the input cell is non-empty; an
                                // empty or null cell converts to "", which leaves the column out.
                                if (oDsInput.Tables["INPUT_PUBLISH_USER_GROUP"].Rows[li]["IS_DEFAULT"].ToString().Length > 0)
                                {
                                    CSQLManager.MakeParm(ref oDsLocalInput, "IS_DEFAULT", DBManager.DataTypes.IntType, oDsInput.Tables["INPUT_PUBLISH_USER_GROUP"].Rows[li]["IS_DEFAULT"].ToString());
                                }
                                // The publish time uses the default time zone of GetDate, whereas
                                // the child-extension statements below ask for the client time
                                // zone.
                                CSQLManager.MakeParm(ref oDsLocalInput, "PUBLISHED_ON", DBManager.DataTypes.DateTimeType, oTool.GetDate(TimeAccuracy.Microsecond), DBManager.DBOperators.Equal);
                                CSQLManager.MakeParm(ref oDsLocalInput, "PUBLISHED_BY", DBManager.DataTypes.VarcharType, moBaton.msLoginName, DBManager.DBOperators.Equal);

                                // Produces an insert statement for VIEW_PUBLISH from the parameter
                                // set; the login name travels as a parameter value here, not as
                                // text spliced into the SQL.
                                loSQLList.Add(CSQLManager.GetSQL("VIEW_PUBLISH", oDsLocalInput));
                                // Only a row marked as default queues statement 2047 for the
                                // object; the 2049 and 2051 statements below are queued for every
                                // newly published group.
                                if (oDsInput.Tables["INPUT_PUBLISH_USER_GROUP"].Rows[li]["IS_DEFAULT"].ToString().Equals("1"))
                                {
                                    #region Update Content header
                                    loMsgList = new List<string>();
                                    loMsgList.Add(liViewObject.ToString());
                                    loSQLList.Add(CSQLManager.GetSQL(Modules.HyperView, 2047, loMsgList));
                                    #endregion
                                }
                                #region Upadte the view 
                                loMsgList = new List<string>();
                                loMsgList.Add(liViewObject.ToString());
                                loSQLList.Add(CSQLManager.GetSQL(Modules.HyperView, 2049, loMsgList));
                                #endregion
                                #region Update the first view id in association table
                                loMsgList = new List<string>();
                                loMsgList.Add(liViewObject.ToString());
                                loMsgList.Add(liView.ToString());
                                // Statement 2051 takes the object id first and the view id second,
                                // in the order its template expects.
                                loSQLList.Add(CSQLManager.GetSQL(Modules.HyperView, 2051, loMsgList));
                                #endregion
                            }
                            else
                            {
                                #region Check if the default one is updated.
                                // The group already has this view published, so instead of
                                // inserting a row, the default flag on the existing row is
                                // updated.
                                if (oDsInput.Tables["INPUT_PUBLISH_USER_GROUP"].Rows[li]["IS_DEFAULT"].ToString().Equals("1"))
                                {
                                    #region reset the default one
                                    loMsgList = new List<string>();
                                    loMsgList.Add("0");
                                    loMsgList.Add(liGroup.ToString());
                                    if (liViewObject > 0)
                                    {
                                        loMsgList.Add(" = " + liViewObject.ToString());
                                    }
                                    else
                                    {
                                        loMsgList.Add(" IS NULL ");
                                    }
                                    loMsgList.Add(liObjectType.ToString());
                                    loMsgList.Add(liModule.ToString());
                                    loSQLList.Add(CSQLManager.GetSQL(Modules.HyperView, 1010, loMsgList));
                                    loSQLList.Add(CSQLManager.GetSQL(Modules.HyperView, 1025, loMsgList));
                                    #endregion
                                }
                                #region Update default flag
                                loMsgList = new List<string>();
                                // The IS_DEFAULT text is parsed so that only a number reaches the
                                // SQL: "1" gives "1", while an empty or non-numeric value gives an
                                // empty string.
                                loMsgList.Add(int.TryParse(oDsInput.Tables["INPUT_PUBLISH_USER_GROUP"].Rows[li]["IS_DEFAULT"].ToString(), out int liDefault) ? liDefault.ToString() : string.Empty);
                                loMsgList.Add(liView.ToString());
                                loMsgList.Add(liGroup.ToString());
                                if (liViewObject > 0)
                                {
                                    loMsgList.Add(" = " + liViewObject.ToString());
                                }
                                else
                                {
                                    loMsgList.Add("IS NULL");
                                }
                                // Statement 1008 takes, in this order: the default value, the view
                                // id, the group code and the object condition fragment.
                                loSQLList.Add(CSQLManager.GetSQL(Modules.HyperView, 1008, loMsgList));
                                #endregion
                                if (oDsInput.Tables["INPUT_PUBLISH_USER_GROUP"].Rows[li]["IS_DEFAULT"].ToString().Equals("1"))
                                {
                                    #region Update Content header
                                    loMsgList = new List<string>();
                                    loMsgList.Add(liViewObject.ToString());
                                    loSQLList.Add(CSQLManager.GetSQL(Modules.HyperView, 2047, loMsgList));
                                    #endregion
                                }
                                #endregion
                            }
                        }

                        // The first batch runs only when it holds at least one statement. If it is
                        // empty, or ExecuteSQL fails, the child extension is skipped and the
                        // method returns GeneralException without adding a message here.
                        if (loSQLList.Count > 0 && oDB.ExecuteSQL(loSQLList) == ReturnCode.GoodCode)
                        {
                            // Starts a fresh list so that the statements already executed are not
                            // sent again with the extension batch.
                            loSQLList = new List<string>();
                            loMsgList = new List<string>();

                            loMsgList.Add(liViewObject.ToString());
                            // Statement 199 returns a COUNT for the object, which decides whether
                            // there are child items to extend the publishing to and how large that
                            // set is.
                            sSQL = CSQLManager.GetSQL(Modules.HyperView, 199, loMsgList);
                            oPublishCount = new DataSet();
                            oPublishCount = oDB.GetData(sSQL);
                            if (oPublishCount != null && oPublishCount.Tables.Count > 0 && oPublishCount.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(oPublishCount.Tables[0].Rows[0]["COUNT"].ToString(), out liPublishCount);
                            }
                            else
                            {
                                // A missing count result is treated as an error and stops the
                                // method, leaving liRetVal at GeneralException.
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CONTENT, 25), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.GeneralException, null);
                                return liRetVal;
                            }
                            // With a count of 0 there is nothing to extend, and the already
                            // executed first batch counts as success.
                            if (liPublishCount > 0)
                            {
                                #region Extend to Child
                                // Unlike the single-id calls above, the count is passed to
                                // GetNextId together with the identifier; the id it returns is the
                                // one handed to statement 3002.
                                liPublishID = GetNextId(Utilities.Identifiers.VIEW_PUBLISH_ID, liPublishCount);
                                #region Update the association

                                loMsgList = new List<string>();
                                loMsgList.Add(liViewObject.ToString());
                                loMsgList.Add(liView.ToString());
                                loSQLList.Add(CSQLManager.GetSQL(Modules.HyperView, 2045, loMsgList));
                                #endregion

                                #region Insert child content in folder content
                                loMsgList = new List<string>();
                                loMsgList.Add(liPublishID.ToString());
                                // The login name is spliced into SQL text here, so single quotes
                                // are doubled (O'Neil becomes O''Neil); a null name stays null.
                                loMsgList.Add(moBaton.msLoginName?.Replace("'", "''"));
                                // This timestamp is requested in the client time zone, unlike the
                                // PUBLISHED_ON value set on the direct inserts.
                                loMsgList.Add(oTool.GetDate(TimeAccuracy.Microsecond, bClientTimeZone: true));
                                loMsgList.Add(liViewObject.ToString());
                                loMsgList.Add(liView.ToString());
                                loSQLList.Add(CSQLManager.GetSQL(Modules.HyperView, 3002, loMsgList));
                                #endregion

                                #region Update VIEW content_header
                                loMsgList = new List<string>();
                                loMsgList.Add(liViewObject.ToString());
                                // The four update statements that follow all key on the object id,
                                // and 2052 also on the view id; they run after the 3002 insert
                                // because they come later in the same list.
                                loSQLList.Add(CSQLManager.GetSQL(Modules.HyperView, 2046, loMsgList));
                                #endregion

                                #region Update child content header content
                                loMsgList = new List<string>();
                                loMsgList.Add(liViewObject.ToString());
                                loSQLList.Add(CSQLManager.GetSQL(Modules.HyperView, 2048, loMsgList));
                                #endregion

                                #region Update folder content (FIRST_VIEW_ID)
                                loMsgList = new List<string>();
                                loMsgList.Add(liViewObject.ToString());
                                loMsgList.Add(liView.ToString());
                                loSQLList.Add(CSQLManager.GetSQL(Modules.HyperView, 2052, loMsgList));
                                #endregion
                                // The extension batch always holds the five statements queued
                                // above, so the result depends only on whether ExecuteSQL reports
                                // GoodCode.
                                if (loSQLList.Count > 0 && oDB.ExecuteSQL(loSQLList) == ReturnCode.GoodCode)
                                {
                                    liRetVal = ReturnCode.GoodCode;
                                }
                                #endregion
                            }
                            else
                            {
                                liRetVal = ReturnCode.GoodCode;
                            }

                        }
                    }
                    else
                    {
                        // With the extend flag set but no group rows given, no publish records are
                        // touched and only the child extension is attempted.
                        loSQLList = new List<string>();
                        loMsgList = new List<string>();

                        loMsgList.Add(liViewObject.ToString());
                        sSQL = CSQLManager.GetSQL(Modules.HyperView, 199, loMsgList);
                        oPublishCount = new DataSet();
                        oPublishCount = oDB.GetData(sSQL);
                        if (oPublishCount != null && oPublishCount.Tables.Count > 0 && oPublishCount.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oPublishCount.Tables[0].Rows[0]["COUNT"].ToString(), out liPublishCount);
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CONTENT, 25), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.GeneralException, null);
                            return liRetVal;
                        }
                        // Same extension steps as after the group batch: with a COUNT of 0 nothing
                        // is queued and liRetVal stays GeneralException, unlike the group path,
                        // which treats 0 as success.
                        if (liPublishCount > 0)
                        {
                            #region Extend to Child
                            liPublishID = GetNextId(Utilities.Identifiers.VIEW_PUBLISH_ID, liPublishCount);
                            #region Update the association

                            loMsgList = new List<string>();
                            loMsgList.Add(liViewObject.ToString());
                            loMsgList.Add(liView.ToString());
                            loSQLList.Add(CSQLManager.GetSQL(Modules.HyperView, 2045, loMsgList));
                            #endregion

                            #region Insert child content in folder content
                            loMsgList = new List<string>();
                            loMsgList.Add(liPublishID.ToString());
                            loMsgList.Add(moBaton.msLoginName?.Replace("'", "''"));
                            loMsgList.Add(oTool.GetDate(TimeAccuracy.Microsecond, bClientTimeZone: true));
                            loMsgList.Add(liViewObject.ToString());
                            loMsgList.Add(liView.ToString());
                            loSQLList.Add(CSQLManager.GetSQL(Modules.HyperView, 3002, loMsgList));
                            #endregion

                            #region Update VIEW content_header
                            loMsgList = new List<string>();
                            loMsgList.Add(liViewObject.ToString());
                            loSQLList.Add(CSQLManager.GetSQL(Modules.HyperView, 2046, loMsgList));
                            #endregion

                            #region Update child content header content
                            loMsgList = new List<string>();
                            loMsgList.Add(liViewObject.ToString());
                            loSQLList.Add(CSQLManager.GetSQL(Modules.HyperView, 2048, loMsgList));
                            #endregion

                            #region Update folder content (FIRST_VIEW_ID)
                            loMsgList = new List<string>();
                            loMsgList.Add(liViewObject.ToString());
                            loMsgList.Add(liView.ToString());
                            loSQLList.Add(CSQLManager.GetSQL(Modules.HyperView, 2052, loMsgList));
                            #endregion
                            if (loSQLList.Count > 0 && oDB.ExecuteSQL(loSQLList) == ReturnCode.GoodCode)
                            {
                                liRetVal = ReturnCode.GoodCode;
                            }
                            #endregion
                        }
                    }
                }
                else
                {
                    // OBJECT_ID is read again here; a value of 0 or less makes the statements
                    // below use the IS NULL object condition and leave out the OBJECT_ID
                    // parameter.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ID"].ToString(), out liViewObject);
                    // This loop indexes INPUT_PUBLISH_USER_GROUP directly, so callers on this path
                    // must supply that table; if it is absent, the lookup throws and the error is
                    // reported through the catch.
                    for (int li = 0; li < oDsInput.Tables["INPUT_PUBLISH_USER_GROUP"].Rows.Count; li++)
                    {
                        int.TryParse(oDsInput.Tables["INPUT_PUBLISH_USER_GROUP"].Rows[li]["GROUP_CODE"].ToString(), out liGroup);
                        if (!IsAlreadyPublished(liView, liGroup, liViewObject))
                        {
                            liPublishID = GetNextId(Utilities.Identifiers.VIEW_PUBLISH_ID);
                            if (oDsInput.Tables["INPUT_PUBLISH_USER_GROUP"].Rows[li]["IS_DEFAULT"].ToString().Equals("1"))
                            {
                                #region reset the default one
                                loMsgList = new List<string>();
                                loMsgList.Add("0");
                                loMsgList.Add(liGroup.ToString());
                                if (liViewObject > 0)
                                {
                                    loMsgList.Add(" = " + liViewObject.ToString());
                                }
                                else
                                {
                                    loMsgList.Add(" IS NULL ");
                                }
                                loMsgList.Add(liObjectType.ToString());
                                loMsgList.Add(liModule.ToString());
                                // Only statement 1010 is queued for the default reset on this
                                // path; the extend path also queues 1025.
                                loSQLList.Add(CSQLManager.GetSQL(Modules.HyperView, 1010, loMsgList));
                                #endregion
                            }
                            oDsLocalInput = new DataSet();
                            CSQLManager.MakeParm(ref oDsLocalInput, "VIEW_PUBLISH_ID", DBManager.DataTypes.IntType, liPublishID.ToString(), DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDsLocalInput, "VIEW_ID", DBManager.DataTypes.IntType, liView.ToString(), DBManager.DBOperators.Equal);


                            if (liViewObject > 0)
                            {
                                CSQLManager.MakeParm(ref oDsLocalInput, "OBJECT_ID", DBManager.DataTypes.IntType, liViewObject.ToString(), DBManager.DBOperators.Equal);
                            }
                            CSQLManager.MakeParm(ref oDsLocalInput, "GROUP_CODE", DBManager.DataTypes.IntType, liGroup.ToString(), DBManager.DBOperators.Equal);
                            if (oDsInput.Tables["INPUT_PUBLISH_USER_GROUP"].Rows[li]["IS_DEFAULT"].ToString().Length > 0)
                            {
                                CSQLManager.MakeParm(ref oDsLocalInput, "IS_DEFAULT", DBManager.DataTypes.IntType, oDsInput.Tables["INPUT_PUBLISH_USER_GROUP"].Rows[li]["IS_DEFAULT"].ToString());
                            }
                            CSQLManager.MakeParm(ref oDsLocalInput, "PUBLISHED_ON", DBManager.DataTypes.DateTimeType, oTool.GetDate(TimeAccuracy.Microsecond), DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDsLocalInput, "PUBLISHED_BY", DBManager.DataTypes.VarcharType, moBaton.msLoginName, DBManager.DBOperators.Equal);

                            // The insert is queued together with the default reset that precedes
                            // it, so both land in the same ExecuteSQL call at the end of the loop.
                            loSQLList.Add(CSQLManager.GetSQL("VIEW_PUBLISH", oDsLocalInput));
                            if (oDsInput.Tables["INPUT_PUBLISH_USER_GROUP"].Rows[li]["IS_DEFAULT"].ToString().Equals("1"))
                            {
                                #region Update content header
                                loMsgList = new List<string>();
                                loMsgList.Add(liViewObject.ToString());
                                loSQLList.Add(CSQLManager.GetSQL(Modules.HyperView, 2047, loMsgList));
                                #endregion
                            }
                            #region Upadte the view 
                            loMsgList = new List<string>();
                            loMsgList.Add(liViewObject.ToString());
                            loSQLList.Add(CSQLManager.GetSQL(Modules.HyperView, 2049, loMsgList));
                            #endregion
                            #region Update the first view id in association table
                            loMsgList = new List<string>();
                            loMsgList.Add(liViewObject.ToString());
                            loMsgList.Add(liView.ToString());
                            loSQLList.Add(CSQLManager.GetSQL(Modules.HyperView, 2051, loMsgList));
                            #endregion
                        }
                        else
                        {
                            #region Check if the default one is updated.
                            if (oDsInput.Tables["INPUT_PUBLISH_USER_GROUP"].Rows[li]["IS_DEFAULT"].ToString().Equals("1"))
                            {
                                #region reset the default one
                                loMsgList = new List<string>();
                                loMsgList.Add("0");
                                loMsgList.Add(liGroup.ToString());
                                if (liViewObject > 0)
                                {
                                    loMsgList.Add(" = " + liViewObject.ToString());
                                }
                                else
                                {
                                    loMsgList.Add(" IS NULL ");
                                }
                                loMsgList.Add(liObjectType.ToString());
                                loMsgList.Add(liModule.ToString());
                                loSQLList.Add(CSQLManager.GetSQL(Modules.HyperView, 1010, loMsgList));
                                #endregion
                            }
                            #region Update default flag
                            loMsgList = new List<string>();
                            // As on the extend path, a non-numeric IS_DEFAULT becomes an empty
                            // argument to statement 1008 rather than stopping the method.
                            loMsgList.Add(int.TryParse(oDsInput.Tables["INPUT_PUBLISH_USER_GROUP"].Rows[li]["IS_DEFAULT"].ToString(), out int liDefault) ? liDefault.ToString() : string.Empty);
                            loMsgList.Add(liView.ToString());
                            loMsgList.Add(liGroup.ToString());
                            if (liViewObject > 0)
                            {
                                loMsgList.Add(" = " + liViewObject.ToString());
                            }
                            else
                            {
                                loMsgList.Add("IS NULL");
                            }
                            loSQLList.Add(CSQLManager.GetSQL(Modules.HyperView, 1008, loMsgList));
                            #endregion

                            // Statement 2047 is queued after the flag update for the same group,
                            // so it runs once the new default value is in place.
                            if (oDsInput.Tables["INPUT_PUBLISH_USER_GROUP"].Rows[li]["IS_DEFAULT"].ToString().Equals("1"))
                            {
                                #region Update content header
                                loMsgList = new List<string>();
                                loMsgList.Add(liViewObject.ToString());
                                loSQLList.Add(CSQLManager.GetSQL(Modules.HyperView, 2047, loMsgList));
                                #endregion
                            }
                            #endregion
                        }
                    }
                    // The whole plain-publish batch runs once, after the loop. If the group table
                    // has no rows, the list is empty and the method returns GeneralException
                    // without a message.
                    if (loSQLList.Count > 0 && oDB.ExecuteSQL(loSQLList) == ReturnCode.GoodCode)
                    {
                        liRetVal = ReturnCode.GoodCode;
                    }
                }
            }
            catch (Exception ex)
            {
                // A separate list carries ex.Message, so the general error text shows what failed,
                // whichever step threw it.
                List<string> loMessageList = new List<string>();
                loMessageList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.HyperView, 1, loMessageList), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.GeneralException, null);
            }
            finally
            {
                // Closes the diagnostic scope opened at the start; it runs on every exit,
                // including the early returns and caught exceptions.
                oDg.WrenchDiagnosis(1);
                oDg = null;
                oDB = null;
                loMsgList = null;
                oDsLocalInput = null;
                loSQLList = null;
            }

            // GoodCode only when the final executed batch succeeded, or when the extend path found
            // a count of 0 after the group batch ran.
            return liRetVal;
        }
    }
}
