/*
 * Validates a request to unpublish a personal folder before any change is made, and stops at the
 * first check that fails. The checks run in a fixed order: the request is not null, the folder row
 * exists, the caller's security access is approved, a stored procedure returns a row for the
 * folder id and current user id, and each publish entry has an allowed object type whose object
 * exists. Order entries also have their sub-types checked. Each failure adds one message to the
 * shared moBaton message list and returns Error, and an exception is caught and reported the same
 * way.
 */
using System.Collections.Generic;
using Wrench_DataContract.PersonalFolder;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_MessageBank;
using System;
using System.Data;

namespace PelvaNix
{
    /// <summary>
    ///     Handles all processing and calls to the database for personal folders
    /// </summary>
    public partial class CPersonalFolder
    {
        #region Public Methods                 
        /// <summary>
        /// Checks security, data validity, and data integrity to ensure the 
        /// unpublish can proceed. This method will reject the request if it 
        /// isn't valid.
        /// </summary>
        /// <param name="oUnPublishPersonalFolder">Class to check</param>
        /// <returns>ReturnCode</returns>
        public CEnumerator.ReturnCode ValidateUnPublishPersonalFolder(PersonalFolder oUnPublishPersonalFolder)
        {
            // Logs the begin and end of the method; the end is logged in the finally block, so it
            // is written on every return path, early ones included.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Starts as Error so every early return and the catch path report failure without
            // setting it again; only the assignment after the loop changes it.
            CEnumerator.ReturnCode iReturnValue = CEnumerator.ReturnCode.Error;
            CDBManager oDbManager = null;
            List<string> asParameters = null;
            List<string> asSqls = null;
            List<string> asLogin = null;
            // Nothing below assigns this flag, so it stays true; its negation, false, is passed as
            // the last argument to CheckSecurity.
            bool bIsValidationPassed = true;
            DataSet oDsTemp = null;
            DataSet oDsParms = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginMethod);

                // Get a new database manager
                oDbManager = new CDBManager(ref moBaton);

                // ---------------------------------
                // Verify the unpublish isn't null 
                // ---------------------------------
                if (oUnPublishPersonalFolder == null)
                {
                    // Message number 2 of the PersonalFolder module is also used below when an
                    // order sub-type's property or value is not a long.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, 2, null));
                    return iReturnValue;
                }

                // ------------------------------------
                //  Verify the PERSONAL_FOLDER exists
                // ------------------------------------
                oDsParms = new DataSet();
                // MakeParm fills oDsParms through ref with a numeric FOLDER_ID equality parameter,
                // and GetRowCount then counts the matching PERSONAL_FOLDER rows; any exception
                // while reading the header is reported through the catch block.
                CSQLManager.MakeParm(ref oDsParms, "FOLDER_ID", CEnumerator.DBManager.DataTypes.TypeNumber,
                    oUnPublishPersonalFolder.personalFolderHeader.FOLDER_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                // A count of zero means no folder has this id, so no later check runs.
                if (oDbManager.GetRowCount("PERSONAL_FOLDER", "FOLDER_ID", oDsParms) == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, (long)CEnumerator.PersonalFolder.Messages.NotfFound, null));
                    return iReturnValue;
                }

                // --------------------------------------------------
                //  Verify the person unpublishing the folder has 
                //  Delete rights to the folder
                // --------------------------------------------------
                // Initialize the security class
                CSecurity oSecurity = new CSecurity(ref moBaton);

                // Now check the security of this action 
                if (oSecurity.CheckSecurity(CEnumerator.Objects.PersonalFolder, (int)CEnumerator.Objects.PersonalFolder,
                    CEnumerator.PersonalFolder.Security.GroupFolderDelete, moBaton.msLoginName, !bIsValidationPassed) != CEnumerator.SecurityAccess.Approved)
                {
                    // When access is not approved, the last entry in the message list is removed
                    // by its string form and replaced with the unpublish-specific bounce message,
                    // so the caller sees one message rather than two.
                    moBaton.Messages.Remove(moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, (long)CEnumerator.PersonalFolder.Messages.UnpublishSecurityBounce, null));
                    return iReturnValue;
                }

                //  -----------------------------------------------
                //  Verify the logged in user is the owner of the 
                //  folder they are unpublishing
                //  ---------------------------------------------- 
                // Get the login 
                asLogin = new List<string>();
                // Folder id first, then the user id from the baton; the order must match the
                // parameter order that GetSQL uses when building the procedure call.
                asLogin.Add(oUnPublishPersonalFolder.personalFolderHeader.FOLDER_ID.ToString());
                asLogin.Add(moBaton.iUserId.ToString());

                asSqls = new List<string>();
                // GetSQL builds the call text for the PersonalFolderGetLoginName procedure from
                // the two values, and GetData runs it.
                asSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, (int)CSQLManager.StoredProcedures.PersonalFolderGetLoginName, asLogin));
                oDsTemp = new DataSet();
                // The result replaces the empty DataSet created on the line above.
                oDsTemp = oDbManager.GetData(asSqls, false);

                // If this user is not the owner of this folder, error
                if (oDsTemp == null || oDsTemp.Tables.Count < 1 || oDsTemp.Tables[0].Rows.Count < 1)
                {
                    // Any missing result counts as non-ownership: a null DataSet, no tables, or an
                    // empty first table; the contents of a returned row are never read.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, (long)CEnumerator.PersonalFolder.Messages.UnpublishNonOwner, null));
                    return iReturnValue;
                }
                
                // ------------------------------------------
                //  Verify all the objects to unpublish exist
                // ------------------------------------------
                for (int i = 0; i < oUnPublishPersonalFolder.personalFolderPublish.Count; i++)
                {
                    // Only User, UserGroup, Order and Subscription are accepted, and any other
                    // type rejects the whole request. Subscription entries pass here and get no
                    // further check below. An empty publish list skips the loop entirely and leads
                    // to Successful.
                    if ((oUnPublishPersonalFolder.personalFolderPublish[i].OBJECT_TYPE != (int)CEnumerator.Objects.User && oUnPublishPersonalFolder.personalFolderPublish[i].OBJECT_TYPE != (int)CEnumerator.Objects.UserGroup && oUnPublishPersonalFolder.personalFolderPublish[i].OBJECT_TYPE != (int)CEnumerator.Objects.Order && oUnPublishPersonalFolder.personalFolderPublish[i].OBJECT_TYPE != (int)CEnumerator.Objects.Subscription))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, (long)CEnumerator.PersonalFolder.Messages.UnpublishTypeInvalid, null));
                        return iReturnValue;
                    }

                    // The type tests are separate ifs on distinct values, so at most one branch
                    // runs for each entry.
                    if (oUnPublishPersonalFolder.personalFolderPublish[i].OBJECT_TYPE == (int)CEnumerator.Objects.User)
                    {
                        // A fresh DataSet is used for each lookup so that parameters from an
                        // earlier count are not carried into this one.
                        oDsParms = new DataSet();
                        CSQLManager.MakeParm(ref oDsParms, "USER_ID", CEnumerator.DBManager.DataTypes.TypeNumber,
                            oUnPublishPersonalFolder.personalFolderPublish[i].OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        // Counts USER_MSTR rows matching the USER_ID parameter built from
                        // OBJECT_ID; a count of zero or less is treated as a missing user.
                        if (oDbManager.GetRowCount("USER_MSTR", "LOGIN_NAME", oDsParms) <= 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, (long)CEnumerator.PersonalFolder.Messages.UnpublishUserNotFound, null));
                            return iReturnValue;
                        }
                    }

                    if (oUnPublishPersonalFolder.personalFolderPublish[i].OBJECT_TYPE == (int)CEnumerator.Objects.UserGroup)
                    {
                        oDsParms = new DataSet();
                        // The group's OBJECT_ID is passed as a numeric GROUP_CODE parameter and
                        // counted against USER_GROUP_MSTR.
                        CSQLManager.MakeParm(ref oDsParms, "GROUP_CODE", CEnumerator.DBManager.DataTypes.TypeNumber,
                            oUnPublishPersonalFolder.personalFolderPublish[i].OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        if (oDbManager.GetRowCount("USER_GROUP_MSTR", "GROUP_CODE", oDsParms) <= 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, (long)CEnumerator.PersonalFolder.Messages.UnpublishUserGroupNotFound, null));
                            return iReturnValue;
                        }
                    }

                    if (oUnPublishPersonalFolder.personalFolderPublish[i].OBJECT_TYPE == (int)CEnumerator.Objects.Order)
                    {
                        oDsParms = new DataSet();
                        // The order's OBJECT_ID is counted against ORDER_MASTER; only an order
                        // that exists goes on to the sub-type checks.
                        CSQLManager.MakeParm(ref oDsParms, "ORDER_ID", CEnumerator.DBManager.DataTypes.TypeNumber,
                            oUnPublishPersonalFolder.personalFolderPublish[i].OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        if (oDbManager.GetRowCount("ORDER_MASTER", "ORDER_ID", oDsParms) <= 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, (long)CEnumerator.PersonalFolder.Messages.UnpublishOrderNotFound, null));
                            return iReturnValue;
                        }
                        else
                        {
                            // --------------------------------------------
                            //  Validate the origin passed in from the UI
                            // --------------------------------------------
                            if (oUnPublishPersonalFolder.personalFolderPublish[i].objectSubTypes != null && oUnPublishPersonalFolder.personalFolderPublish[i].objectSubTypes.Count > 0)
                            {
                                // A null or empty sub-type list skips this loop. Otherwise each
                                // sub-type is checked in turn, and the first failure returns.
                                for (int j = 0; j < oUnPublishPersonalFolder.personalFolderPublish[i].objectSubTypes.Count; j++)
                                {
                                    // Orders can only have originId.
                                    if (oUnPublishPersonalFolder.personalFolderPublish[i].objectSubTypes[j].PROPERTY is long)
                                    {
                                        // A property that holds a long must equal 38: a value of
                                        // 38 passes, while 40 returns the UnpublishOrderSubType
                                        // message.
                                        if (oUnPublishPersonalFolder.personalFolderPublish[i].objectSubTypes[j].PROPERTY != 38)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, (long)CEnumerator.PersonalFolder.Messages.UnpublishOrderSubType, null));
                                            return iReturnValue;
                                        }
                                    }
                                    else
                                    {
                                        // A property that does not hold a long is rejected with
                                        // message number 2 before its value is looked at.
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, 2, null));
                                        return iReturnValue;
                                    }

                                    // Validate the Origin ID is really in the DB 
                                    if (oUnPublishPersonalFolder.personalFolderPublish[i].objectSubTypes[j].PROPERTY_VALUE is long)
                                    {
                                        // Only a long value is looked up: its text becomes a
                                        // numeric ORIGIN_ID parameter, and no matching ORIGIN row
                                        // means the origin is not found.
                                        oDsParms = new DataSet();
                                        CSQLManager.MakeParm(ref oDsParms, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.TypeNumber,
                                            oUnPublishPersonalFolder.personalFolderPublish[i].objectSubTypes[j].PROPERTY_VALUE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                        if (oDbManager.GetRowCount("ORIGIN", "ORIGIN_ID", oDsParms) <= 0)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, (long)CEnumerator.PersonalFolder.Messages.UnpublishOriginNotFound, null));
                                            return iReturnValue;
                                        }
                                    }
                                    else
                                    {
                                        // A value that does not hold a long is rejected with
                                        // message number 2.
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, 2, null));
                                        return iReturnValue;
                                    }
                                }
                            }
                        }

                    }
                }

                // Reached only when every check above has passed, and because the flag is never
                // cleared the result becomes Successful.
                if (bIsValidationPassed)
                    iReturnValue = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception oException)
            {
                // The exception text is the single parameter of the UnpublishException message, so
                // it is shown to the caller; the return value stays Error.
                asParameters = new List<string>();
                asParameters.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, (long)CEnumerator.PersonalFolder.Messages.UnpublishException, asParameters));
            }
            finally
            {
                // Runs on every exit from the try block, including each early return, and then
                // releases the local references.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndMethod);
                oDiag = null;
                oDbManager = null;
                asParameters = null;
                asSqls = null;
                asLogin = null;
                oDsTemp = null;
                oDsParms = null;
            }

            // Returns the result of the validation: Successful only when every check passed, and
            // Error otherwise.
            return iReturnValue;
        }
        #endregion Public Methods

    }
}
