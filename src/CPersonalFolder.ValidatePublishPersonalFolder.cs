/*
 * Decides whether a request to publish a personal folder to a list of users, groups and orders may
 * go ahead, and returns Success only when every check passes. The checks run in a fixed order: the
 * request must not be null, the folder must exist, the caller must have update access unless the
 * header asks to skip security, and the folder must be returned for the current user. After that,
 * each entry of the publish list is checked against its master table, along with its properties or
 * sub types. The first failure adds one error message to moBaton.Messages and returns
 * InitialValue, so at most one validation error is reported per call. The method shares moBaton
 * with the rest of CPersonalFolder: it reads the login name and user ID from it and writes its
 * messages into it.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_DataContract.PersonalFolder;

namespace PelvaNix
{
    public partial class CPersonalFolder
    {
        #region "Mobile Helper Methods"
        /// <summary>
        /// The return value is InitialValue on every rejection and on any exception, and Success
        /// only at the end, so callers should treat anything other than Success as a failed
        /// validation and read moBaton.Messages for the reason. The method only reads from the
        /// database and writes messages; it never changes the folder or the publish list it is
        /// given.
        /// </summary>
        public CEnumerator.ReturnCode ValidatePublishPersonalFolder(PersonalFolder oPublishPersonalFolder)
        {
            // The diagnostics object is created before the try block so that the finally block can
            // always call Stop on it, even when the method returns early.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // InitialValue is the result for every early return; only the final block replaces it
            // with Success.
            CEnumerator.ReturnCode mnRetCode = CEnumerator.ReturnCode.InitialValue;

            #region "Declaration Section"
            CDBManager moDBManager = null;
            List<string> msSQLFields = null;
            List<string> msSQLCols = null;
            List<string> msSQLWhereComps = null;

            // Nothing in the method assigns false to this flag, so reaching the end of the try
            // block is enough to return Success.
            bool mbBoolRetVal = true;

            // moCompleteDataSet holds the result of the user-scoped folder query, while
            // moPartialDataSet is rebuilt before each single-table lookup to carry that lookup's
            // filter parameter.
            DataSet moCompleteDataSet = null;
            DataSet moPartialDataSet = null;

            CSecurity mcSecurity = null;
            // When set, the permission check below is bypassed and the rest of the validation
            // still runs in full.
            bool mbSkipSecurity = false;
            #endregion

            try
            {
                // Starts at -1 and is filled from OBJECT_SUB_TYPE of the folder row; the
                // Notification rule inside the publish loop compares against it.
                int iFolderContentType = -1;

                // Paired with the Stop call in the finally block, so Stop runs on every exit path,
                // including the early returns and the catch block.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                moDBManager = new CDBManager(ref moBaton);

                #region "Validations"
                // This null test comes before any member access on the request. If
                // personalFolderHeader itself is null, the first dereference below throws and the
                // catch block reports message 1 with the exception text.
                if (oPublishPersonalFolder == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage
                                            (CEnumerator.Modules.PERSONAL_FOLDER, 2, null),
                                                "", -1, -1, "", 1,
                                                    type: CEnumerator.MessageType.Error, XCode: CEnumerator.ReturnCode.InitialValue);
                    return mnRetCode;
                }

                // The filter is FOLDER_ID equal to the header's ID, sent as an INT parameter. A
                // zero row count means the folder does not exist at all, which is reported with
                // message 29 before any security or ownership check is made.
                moPartialDataSet = new DataSet();
                CSQLManager.MakeParm(ref moPartialDataSet, "FOLDER_ID", CEnumerator.DBManager.DataTypes.INT, oPublishPersonalFolder.personalFolderHeader.FOLDER_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                if (moDBManager.GetRowCount("PERSONAL_FOLDER", "FOLDER_ID", moPartialDataSet) == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage
                                            (CEnumerator.Modules.PERSONAL_FOLDER, 29, null),
                                                "", -1, -1, "", 1,
                                                    type: CEnumerator.MessageType.Error, XCode: CEnumerator.ReturnCode.InitialValue);
                    return mnRetCode;
                }
                #endregion

                #region "Security"
                mcSecurity = new CSecurity(ref moBaton);

                // SKIP_SECURITY is compared with both a null test and a test for 1, so only an
                // explicit 1 turns the security check off; null, 0 or any other value leaves it
                // on.
                if (oPublishPersonalFolder.personalFolderHeader.SKIP_SECURITY != null && oPublishPersonalFolder.personalFolderHeader.SKIP_SECURITY == 1)
                {
                    mbSkipSecurity = true;
                }
                // Checks the PersonalFolderUpdate right on the PERSONAL_FOLDER object for
                // moBaton.msLoginName. Any answer other than Granted ends validation.
                if (!mbSkipSecurity &&
                    mcSecurity.CheckSecurity<CEnumerator.PersonalFolder.Security>(CEnumerator.Objects.PERSONAL_FOLDER, (int)CEnumerator.Objects.PERSONAL_FOLDER,
                                                                                    CEnumerator.PersonalFolder.Security.PersonalFolderUpdate, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Granted)
                {
                    // No message is added here; any message about the refusal must come from
                    // CheckSecurity, so the caller may see InitialValue without a personal folder
                    // error in moBaton.Messages.
                    return mnRetCode;
                }
                #endregion

                #region "Check Folder"
                // The two values are passed in this order, folder ID first and user ID second, as
                // the fill-in values for the GetPersonalFolderForUser SQL template. Swapping them
                // would change which folder and user the query matches.
                msSQLWhereComps = new List<string>();
                msSQLWhereComps.Add(oPublishPersonalFolder.personalFolderHeader.FOLDER_ID.ToString());
                msSQLWhereComps.Add(moBaton.iUserId.ToString());

                msSQLFields = new List<string>();
                // The SQL text comes from CSQLManager by module and statement number with the
                // values above filled in, and is then run through GetData as a one-item list of
                // statements.
                msSQLFields.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolder.SQLs.GetPersonalFolderForUser, msSQLWhereComps));

                moCompleteDataSet = new DataSet();
                moCompleteDataSet = moDBManager.GetData(msSQLFields, false);

                // A null result, no tables, or an empty first table all mean the folder exists but
                // was not returned for this user. Message 16 separates this case from the
                // missing-folder case above.
                if (moCompleteDataSet == null || moCompleteDataSet.Tables.Count < 1 || moCompleteDataSet.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage
                                            (CEnumerator.Modules.PERSONAL_FOLDER, 16, null),
                                                "", -1, -1, "", 1,
                                                    type: CEnumerator.MessageType.Error, XCode: CEnumerator.ReturnCode.InitialValue);
                    return mnRetCode;
                }

                // A fresh DataSet holds a single FOLDER_ID filter again, because the set built for
                // the existence check may have been changed by GetRowCount.
                moPartialDataSet = new DataSet();
                CSQLManager.MakeParm(ref moPartialDataSet, "FOLDER_ID", CEnumerator.DBManager.DataTypes.INT, oPublishPersonalFolder.personalFolderHeader.FOLDER_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // Reads OBJECT_SUB_TYPE into iFolderContentType by ref. Only an explicit Failure
                // return is rejected, and it is reported with the same message 29 used when the
                // folder is missing.
                if (moDBManager.GetFieldValue<int>("PERSONAL_FOLDER", "OBJECT_SUB_TYPE", ref iFolderContentType, moPartialDataSet) == CEnumerator.ReturnCode.Failure)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage
                                            (CEnumerator.Modules.PERSONAL_FOLDER, 29, null),
                                                "", -1, -1, "", 1,
                                                    type: CEnumerator.MessageType.Error, XCode: CEnumerator.ReturnCode.InitialValue);
                    return mnRetCode;
                }
                #endregion

                #region "Validate Publish List"
                // A null or empty publish list skips all per-entry checks, so a request that only
                // names an existing, accessible folder validates as Success.
                if (oPublishPersonalFolder.personalFolderPublish != null && oPublishPersonalFolder.personalFolderPublish.Count > 0)
                {
                    // Entries are checked in list order and the loop stops at the first bad one.
                    // For example, with entries [valid user, group code not in USER_GROUP_MSTR,
                    // valid order], the user is checked fully, the group fails with message 70,
                    // and the order is never looked at.
                    for (int iCounter = 0; iCounter < oPublishPersonalFolder.personalFolderPublish.Count; iCounter++)
                    {
                        #region "Only certain Object Types are allowed"
                        // Exactly four object types are accepted; anything else fails with message
                        // 8. ORIGIN entries pass this check but match none of the type branches
                        // below, so they get no database lookup.
                        if (oPublishPersonalFolder.personalFolderPublish[iCounter].OBJECT_TYPE != (int)CEnumerator.Objects.USER_MSTR &&
                            oPublishPersonalFolder.personalFolderPublish[iCounter].OBJECT_TYPE != (int)CEnumerator.Objects.USER_GROUP_MSTR &&
                            oPublishPersonalFolder.personalFolderPublish[iCounter].OBJECT_TYPE != (int)CEnumerator.Objects.ORDER_MASTER &&
                            oPublishPersonalFolder.personalFolderPublish[iCounter].OBJECT_TYPE != (int)CEnumerator.Objects.ORIGIN)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage
                                                                    (CEnumerator.Modules.PERSONAL_FOLDER, 8, null),
                                                                            "", -1, -1, "", 1,
                                                                                type: CEnumerator.MessageType.Error, XCode: CEnumerator.ReturnCode.InitialValue);
                            return mnRetCode;
                        }
                        #endregion

                        #region "Conditional check - If Folder Type is Notification then no order can be published"
                        // This rule applies per entry, so earlier non-order entries of a
                        // Notification folder are still checked fully. For example, [user, order]
                        // in a Notification folder passes the user and then fails on the order
                        // with message 79.
                        if (iFolderContentType == (int)CEnumerator.PersonalFolder.FolderObjectSubType.Notification &&
                            oPublishPersonalFolder.personalFolderPublish[iCounter].OBJECT_TYPE == (int)CEnumerator.Objects.ORDER_MASTER)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage
                                                                    (CEnumerator.Modules.PERSONAL_FOLDER, 79, null),
                                                                            "", -1, -1, "", 1,
                                                                                type: CEnumerator.MessageType.Error, XCode: CEnumerator.ReturnCode.InitialValue);
                            return mnRetCode;
                        }
                        #endregion

                        #region "Validate logins published"
                        // A user entry's OBJECT_ID is taken as a USER_ID, and the entry is
                        // rejected with message 69 unless USER_MSTR has at least one matching row.
                        if (oPublishPersonalFolder.personalFolderPublish[iCounter].OBJECT_TYPE == (int)CEnumerator.Objects.USER_MSTR)
                        {
                            moPartialDataSet = new DataSet();
                            CSQLManager.MakeParm(ref moPartialDataSet, "USER_ID", CEnumerator.DBManager.DataTypes.INT, oPublishPersonalFolder.personalFolderPublish[iCounter].OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            if (moDBManager.GetRowCount("USER_MSTR", "LOGIN_NAME", moPartialDataSet) <= 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage
                                                                        (CEnumerator.Modules.PERSONAL_FOLDER, 69, null),
                                                                                "", -1, -1, "", 1,
                                                                                    type: CEnumerator.MessageType.Error, XCode: CEnumerator.ReturnCode.InitialValue);
                                return mnRetCode;
                            }

                            #region "Validate required properties for logins being published"
                            // Properties are optional. A null or empty list accepts the user with
                            // no further checks, and each property that is present must pass all
                            // three checks below.
                            if (oPublishPersonalFolder.personalFolderPublish[iCounter].objectProperties != null && oPublishPersonalFolder.personalFolderPublish[iCounter].objectProperties.Count > 0)
                            {
                                for (int iPropCounter = 0; iPropCounter < oPublishPersonalFolder.personalFolderPublish[iCounter].objectProperties.Count; iPropCounter++)
                                {
                                    // A PROPERTY that does not pass the is long test is rejected
                                    // with the generic message 2, not with the property message
                                    // 43.
                                    if (oPublishPersonalFolder.personalFolderPublish[iCounter].objectProperties[iPropCounter].PROPERTY is long)
                                    {
                                        #region "Only the agency publish property is allowed"
                                        // The only accepted property number is 3; any other long,
                                        // for example 5, fails with message 43.
                                        if (oPublishPersonalFolder.personalFolderPublish[iCounter].objectProperties[iPropCounter].PROPERTY != 3)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage
                                                                                    (CEnumerator.Modules.PERSONAL_FOLDER, 43, null),
                                                                                            "", -1, -1, "", 1,
                                                                                                type: CEnumerator.MessageType.Error, XCode: CEnumerator.ReturnCode.InitialValue);
                                            return mnRetCode;
                                        }
                                        #endregion

                                        #region "Check value for agency publish for logins"
                                        // The value must also pass the is long test and be 0 or 1.
                                        // For example, PROPERTY 3 with PROPERTY_VALUE 1 passes,
                                        // PROPERTY_VALUE 2 fails with message 43, and a value that
                                        // is not a long fails with message 2.
                                        if (oPublishPersonalFolder.personalFolderPublish[iCounter].objectProperties[iPropCounter].PROPERTY_VALUE is long)
                                        {
                                            #region "Allowed Property values are only 0 or 1"
                                            if (!(oPublishPersonalFolder.personalFolderPublish[iCounter].objectProperties[iPropCounter].PROPERTY_VALUE == 1 ||
                                                    oPublishPersonalFolder.personalFolderPublish[iCounter].objectProperties[iPropCounter].PROPERTY_VALUE == 0))
                                            {
                                                moBaton.Messages.Add(CMsgManager.GetMessage
                                                                                        (CEnumerator.Modules.PERSONAL_FOLDER, 43, null),
                                                                                                "", -1, -1, "", 1,
                                                                                                    type: CEnumerator.MessageType.Error, XCode: CEnumerator.ReturnCode.InitialValue);
                                                return mnRetCode;
                                            }
                                            #endregion
                                        }
                                        else
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage
                                                                                    (CEnumerator.Modules.PERSONAL_FOLDER, 2, null),
                                                                                            "", -1, -1, "", 1,
                                                                                                type: CEnumerator.MessageType.Error, XCode: CEnumerator.ReturnCode.InitialValue);
                                            return mnRetCode;
                                        }
                                        #endregion
                                    }
                                    else
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage
                                                                                (CEnumerator.Modules.PERSONAL_FOLDER, 2, null),
                                                                                        "", -1, -1, "", 1,
                                                                                            type: CEnumerator.MessageType.Error, XCode: CEnumerator.ReturnCode.InitialValue);
                                        return mnRetCode;
                                    }
                                }
                            }
                            #endregion
                        }
                        #endregion

                        #region "Validate groups published"
                        else if (oPublishPersonalFolder.personalFolderPublish[iCounter].OBJECT_TYPE == (int)CEnumerator.Objects.USER_GROUP_MSTR)
                        {
                            // A group entry's OBJECT_ID is matched against GROUP_CODE as an INT
                            // parameter, and the group's properties are then checked under the
                            // same rules as a user's: property 3 only, with value 0 or 1.
                            moPartialDataSet = new DataSet();
                            CSQLManager.MakeParm(ref moPartialDataSet, "GROUP_CODE", CEnumerator.DBManager.DataTypes.INT, oPublishPersonalFolder.personalFolderPublish[iCounter].OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // A zero or negative row count for the group code rejects the entry
                            // with message 70.
                            if (moDBManager.GetRowCount("USER_GROUP_MSTR", "GROUP_CODE", moPartialDataSet) <= 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage
                                                                        (CEnumerator.Modules.PERSONAL_FOLDER, 70, null),
                                                                                "", -1, -1, "", 1,
                                                                                    type: CEnumerator.MessageType.Error, XCode: CEnumerator.ReturnCode.InitialValue);
                                return mnRetCode;
                            }

                            #region "Validate required properties for groups being published"
                            // As with users, a null or empty property list means the group entry
                            // needs nothing beyond the existence check.
                            if (oPublishPersonalFolder.personalFolderPublish[iCounter].objectProperties != null && oPublishPersonalFolder.personalFolderPublish[iCounter].objectProperties.Count > 0)
                            {
                                for (int iPropCounter = 0; iPropCounter < oPublishPersonalFolder.personalFolderPublish[iCounter].objectProperties.Count; iPropCounter++)
                                {
                                    if (oPublishPersonalFolder.personalFolderPublish[iCounter].objectProperties[iPropCounter].PROPERTY is long)
                                    {
                                        #region "Only the agency publish property is allowed"
                                        if (oPublishPersonalFolder.personalFolderPublish[iCounter].objectProperties[iPropCounter].PROPERTY != 3)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage
                                                                                    (CEnumerator.Modules.PERSONAL_FOLDER, 43, null),
                                                                                            "", -1, -1, "", 1,
                                                                                                type: CEnumerator.MessageType.Error, XCode: CEnumerator.ReturnCode.InitialValue);
                                            return mnRetCode;
                                        }
                                        #endregion

                                        #region "Check value for agency publish for groups"
                                        // A non-long value fails with message 2, while a long
                                        // outside 0 and 1 fails with message 43, the same split
                                        // used for users.
                                        if (oPublishPersonalFolder.personalFolderPublish[iCounter].objectProperties[iPropCounter].PROPERTY_VALUE is long)
                                        {
                                            #region "Allowed Property values are only 0 or 1"
                                            if (!(oPublishPersonalFolder.personalFolderPublish[iCounter].objectProperties[iPropCounter].PROPERTY_VALUE == 1 ||
                                                    oPublishPersonalFolder.personalFolderPublish[iCounter].objectProperties[iPropCounter].PROPERTY_VALUE == 0))
                                            {
                                                moBaton.Messages.Add(CMsgManager.GetMessage
                                                                                        (CEnumerator.Modules.PERSONAL_FOLDER, 43, null),
                                                                                                "", -1, -1, "", 1,
                                                                                                    type: CEnumerator.MessageType.Error, XCode: CEnumerator.ReturnCode.InitialValue);
                                                return mnRetCode;
                                            }
                                            #endregion
                                        }
                                        else
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage
                                                                                    (CEnumerator.Modules.PERSONAL_FOLDER, 2, null),
                                                                                            "", -1, -1, "", 1,
                                                                                                type: CEnumerator.MessageType.Error, XCode: CEnumerator.ReturnCode.InitialValue);
                                            return mnRetCode;
                                        }
                                        #endregion
                                    }
                                    else
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage
                                                                                (CEnumerator.Modules.PERSONAL_FOLDER, 2, null),
                                                                                        "", -1, -1, "", 1,
                                                                                            type: CEnumerator.MessageType.Error, XCode: CEnumerator.ReturnCode.InitialValue);
                                        return mnRetCode;
                                    }
                                }
                            }
                            #endregion
                        }
                        #endregion

                        #region "Validate orders published"
                        else if (oPublishPersonalFolder.personalFolderPublish[iCounter].OBJECT_TYPE == (int)CEnumerator.Objects.ORDER_MASTER)
                        {
                            // An order entry's OBJECT_ID is matched against ORDER_ID, and the
                            // entry is rejected with message 71 when ORDER_MASTER has no such row.
                            moPartialDataSet = new DataSet();
                            CSQLManager.MakeParm(ref moPartialDataSet, "ORDER_ID", CEnumerator.DBManager.DataTypes.INT, oPublishPersonalFolder.personalFolderPublish[iCounter].OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            if (moDBManager.GetRowCount("ORDER_MASTER", "ORDER_ID", moPartialDataSet) <= 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage
                                                                        (CEnumerator.Modules.PERSONAL_FOLDER, 71, null),
                                                                                "", -1, -1, "", 1,
                                                                                    type: CEnumerator.MessageType.Error, XCode: CEnumerator.ReturnCode.InitialValue);
                                return mnRetCode;
                            }

                            #region "Validate Object Sub Types for orders being published - allowed sub types are ORIGIN only"
                            // Orders carry objectSubTypes rather than objectProperties. Each sub
                            // type's PROPERTY names an object type and its PROPERTY_VALUE names an
                            // ID of that type, and a null or empty list accepts the order as it
                            // is.
                            if (oPublishPersonalFolder.personalFolderPublish[iCounter].objectSubTypes != null && oPublishPersonalFolder.personalFolderPublish[iCounter].objectSubTypes.Count > 0)
                            {
                                for (int iPropCounter = 0; iPropCounter < oPublishPersonalFolder.personalFolderPublish[iCounter].objectSubTypes.Count; iPropCounter++)
                                {
                                    // A sub type whose PROPERTY does not pass the is long test
                                    // fails with message 2 before the ORIGIN comparison is made.
                                    if (oPublishPersonalFolder.personalFolderPublish[iCounter].objectSubTypes[iPropCounter].PROPERTY is long)
                                    {
                                        #region "Check given sub type is ORIGIN"
                                        // The PROPERTY is compared with the integer value of the
                                        // ORIGIN object type, so any other object type number
                                        // fails with message 9.
                                        if (oPublishPersonalFolder.personalFolderPublish[iCounter].objectSubTypes[iPropCounter].PROPERTY != (int)CEnumerator.Objects.ORIGIN)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage
                                                                                    (CEnumerator.Modules.PERSONAL_FOLDER, 9, null),
                                                                                            "", -1, -1, "", 1,
                                                                                                type: CEnumerator.MessageType.Error, XCode: CEnumerator.ReturnCode.InitialValue);
                                            return mnRetCode;
                                        }
                                        #endregion

                                        #region "Validate if Origin ID published is valid"
                                        // The ORIGIN_ID to look up comes from PROPERTY_VALUE
                                        // converted with ToString, so it must pass the is long
                                        // test first; otherwise the entry fails with message 2.
                                        if (oPublishPersonalFolder.personalFolderPublish[iCounter].objectSubTypes[iPropCounter].PROPERTY_VALUE is long)
                                        {
                                            // A new DataSet is made for each sub type so that the
                                            // ORIGIN_ID lookup carries only this sub type's value.
                                            // Unlike the other lookups, no operator argument is
                                            // passed to MakeParm here.
                                            moPartialDataSet = new DataSet();
                                            CSQLManager.MakeParm(ref moPartialDataSet, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.INT, oPublishPersonalFolder.personalFolderPublish[iCounter].objectSubTypes[iPropCounter].PROPERTY_VALUE.ToString());
                                            // An ORIGIN_ID with no row in ORIGIN fails with
                                            // message 72. For example, an order with two sub types
                                            // whose second origin is missing passes the first and
                                            // stops on the second.
                                            if (moDBManager.GetRowCount("ORIGIN", "ORIGIN_ID", moPartialDataSet) <= 0)
                                            {
                                                moBaton.Messages.Add(CMsgManager.GetMessage
                                                                                        (CEnumerator.Modules.PERSONAL_FOLDER, 72, null),
                                                                                                "", -1, -1, "", 1,
                                                                                                    type: CEnumerator.MessageType.Error, XCode: CEnumerator.ReturnCode.InitialValue);
                                                return mnRetCode;
                                            }
                                        }
                                        else
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage
                                                                                    (CEnumerator.Modules.PERSONAL_FOLDER, 2, null),
                                                                                            "", -1, -1, "", 1,
                                                                                                type: CEnumerator.MessageType.Error, XCode: CEnumerator.ReturnCode.InitialValue);
                                            return mnRetCode;
                                        }
                                        #endregion
                                    }
                                    else
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage
                                                                                (CEnumerator.Modules.PERSONAL_FOLDER, 2, null),
                                                                                        "", -1, -1, "", 1,
                                                                                            type: CEnumerator.MessageType.Error, XCode: CEnumerator.ReturnCode.InitialValue);
                                        return mnRetCode;
                                    }
                                }
                            }
                            #endregion
                        }
                        #endregion
                    }
                }
                #endregion

                #region "Overall Method"
                // Reached only when no check above returned, which means the folder is accessible
                // and every publish entry passed.
                if (mbBoolRetVal == true)
                {
                    mnRetCode = CEnumerator.ReturnCode.Success;
                }

                return mnRetCode;
                #endregion
            }
            catch (Exception ex)
            {
                // msSQLCols is used here as the parameter list for message 1, carrying the
                // exception text so that the caller sees the cause while the method still returns
                // InitialValue rather than rethrowing.
                msSQLCols = new List<string>();
                msSQLCols.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER, 1, msSQLCols),
                                        "", -1, -1, "", 1,
                                            type: CEnumerator.MessageType.Error, XCode: CEnumerator.ReturnCode.InitialValue);
                return mnRetCode;
            }
            finally
            {
                #region "Finalization Section"
                // Runs after every return in the try and catch blocks, so each call records a Stop
                // that matches the Start logged at the beginning.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);

                // The locals are cleared after Stop is logged, so moving these lines above the
                // WrenchDiagnosis call would leave oDiagnostics null at that call.
                oDiagnostics = null;
                moDBManager = null;
                msSQLCols = null;
                msSQLWhereComps = null;
                msSQLFields = null;
                moCompleteDataSet = null;
                moPartialDataSet = null;

                #endregion
            }
        }
        #endregion
    }
}
