/*
 * Decides whether a requested personal folder may be created, and returns Success or Failure while
 * adding error messages to the shared moBaton.Messages list for the caller to report. The checks
 * run in a fixed order. A null request, a failed permission check, an unusable parent folder or a
 * missing parent user folder return at once. The later checks only clear bIsValid and carry on, so
 * one call can add several messages. Two database lookups on the parent folder supply its object
 * type and sub type, and several later checks depend on those values. Any unexpected exception is
 * caught and reported as a ValidateError message, and the result is then Failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace PelvaNix
{
    public partial class CPersonalFolder
    {
        #region [ValidateCreatePersonalFolder]
        /// <summary>
        /// Business logic rule(s) to validate when CreatePersonalFolder is called.
        /// </summary>
        /// <param name="oCreatePersonalFolder">Object instance of PersonalFolder.</param>
        /// <returns>Returns an enumerator indicating success (1) or fail (-1).</returns>
        public Wrench_Shared.CEnumerator.ReturnCode ValidateCreatePersonalFolder(Wrench_DataContract.PersonalFolder.PersonalFolder oCreatePersonalFolder)
        {
            // The diagnostics helper is bound to the shared moBaton, so the entry trace below and
            // the exit trace in the finally block are recorded against the same request context.
            Wrench_Utilities.CDiagnostics oDiagnosis = new Wrench_Utilities.CDiagnostics(ref moBaton);
            // The result starts as Failure, so every early return, and the outer catch, reports
            // failure without setting it again; only the final bIsValid test switches it to
            // Success.
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Failure;

            // These locals are declared outside the try so that the finally block can reach them
            // and release them on every exit path, including the early returns.
            Wrench_Utilities.CDBManager oDBManager = null;
            // asParam carries only the exception text for the ValidateError message, while
            // asParams below holds the positional values for the SQL bank queries; the two lists
            // are separate.
            List<string> asParam = null;
            // Starts true and is only ever cleared; each soft check that fails sets it false and
            // lets the rest of the checks still run and add their own messages.
            bool bIsValid = true;
            DataSet dsDB = null;
            // iObjectType and iSubObjectType start at -1 but are overwritten by the parent-row
            // parse. Int32.TryParse writes 0 when the text is not an integer, so a non-numeric or
            // empty cell ends up as 0, not -1.
            int iObjectType = -1;
            List<string> asSQL = null;
            List<string> asParams = null;
            DataSet dsPFDB = null;
            int iSubObjectType = -1;
            // The tools object supplies the language-specific column name that the system-folder
            // query needs.
            Wrench_Utilities.CTools oTool = new Wrench_Utilities.CTools(ref moBaton);

            try
            {
                // The entry trace is taken first inside the try; the matching exit trace in
                // finally runs even when a check returns early.
                oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Boundary_Entry);

                // Start by assuming that the object is valid is pass only if all validation rule(s) pass.

                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                new CUtility(ref moBaton);

                // Is the parameter null?
                if (oCreatePersonalFolder == null)
                {
                    // Yes.  Prepare error message and exit.
                    moBaton.Messages.Add(
                        Wrench_MessageBank.CMsgManager.GetMessage(
                            Wrench_Shared.CEnumerator.Modules.PersonalFolder,
                            Wrench_Shared.CEnumerator.MessageNumber.PersonalFolder
                            .ParameterNullException, null),
                            "", -1, -1, "", 1, null,
                            Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure,
                            (List<Wrench_Shared.SubObject>)null
                        );

                    // Exit - Note the radar in finally block.
                    return eReturnCode;
                }

                // Does the user have permission?
                CSecurity oSecurity = new CSecurity(ref moBaton);
                // Asks the security layer whether the login name holds ADD_PERSONAL_FOLDER on the
                // PersonalFolder object. Any answer other than Authorized ends validation with
                // Failure. No message is added at this point, unlike the other early exits.
                if (oSecurity.CheckSecurity(
                    Wrench_Shared.CEnumerator.Objects.PersonalFolder,
                    (int)Wrench_Shared.CEnumerator.Objects.PersonalFolder,
                    Wrench_Shared.CEnumerator.PersonalFolder.Security.ADD_PERSONAL_FOLDER,
                    moBaton.msLoginName) != Wrench_Shared.CEnumerator.SecurityAccess.Authorized)
                {
                    // No. Exit - Note the radar in finally block.
                    return eReturnCode;
                }

                // Is there a folder name?
                if (oCreatePersonalFolder.personalFolderHeader.FOLDER_NAME.Length == 0)
                {
                    // We need one always, add message.
                    moBaton.Messages.Add(
                        Wrench_MessageBank.CMsgManager.GetMessage(
                            Wrench_Shared.CEnumerator.Modules.PersonalFolder,
                            Wrench_Shared.CEnumerator.MessageNumber.PersonalFolder
                            .FolderNameRequired, null),
                            "", -1, -1, "", 1, null,
                            Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure,
                            (List<Wrench_Shared.SubObject>)null
                        );

                    // No further need to process.
                    bIsValid = false;
                }

                // Validate length of the folder name
                if (oCreatePersonalFolder.personalFolderHeader.FOLDER_NAME.Length > 300)
                {
                    // Names over 300 characters fail here. An empty name cannot also fail this
                    // test, so at most one of the two name messages is added. If FOLDER_NAME is
                    // null, the earlier Length read throws, and the outer catch reports it as
                    // ValidateError.
                    moBaton.Messages.Add(
                        Wrench_MessageBank.CMsgManager.GetMessage(
                            Wrench_Shared.CEnumerator.Modules.PersonalFolder,
                            Wrench_Shared.CEnumerator.MessageNumber.PersonalFolder
                            .FolderNameMaxLength, null),
                            "", -1, -1, "", 1, null,
                            Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure,
                            (List<Wrench_Shared.SubObject>)null
                        );

                    // No further need to process.
                    bIsValid = false;
                }

                // Verify that the parent folder selected is not a system required folder.
                asSQL = new List<string>();
                // The parent folder id and the language-specific criteria column name are passed
                // to GetSQL as a list in this order, so their positions must match what the
                // SQLValidateCreatePersonalFolder entry expects.
                asParams = new List<string>();
                asParams.Add(oCreatePersonalFolder.personalFolderHeader.PARENT_FOLDER_ID.ToString());
                asParams.Add(oTool.GetLanguageSpecificField("SYS_CRITERIA_NAME"));

                dsPFDB = new DataSet();
                asSQL.Add(Wrench_SQLBank.CSQLManager.GetSQL(
                    Wrench_Shared.CEnumerator.Modules.PersonalFolder,
                    Wrench_Shared.CEnumerator.MessageNumber.PersonalFolder
                    .SQLValidateCreatePersonalFolder,
                    asParams));

                // GetData runs the statements in asSQL and returns a DataSet; only the first table
                // is read below, and its first row describes the parent folder.
                dsPFDB = oDBManager.GetData(asSQL);

                // Only a result with at least one table and zero rows counts as a rejected parent.
                // A null DataSet or one with no tables skips this block, and the row read that
                // follows then throws, which ends in the outer catch.
                if (dsPFDB != null && dsPFDB.Tables.Count > 0 && dsPFDB.Tables[0].Rows.Count <= 0)
                {
                    // An empty result from the parent query is treated as the parent being a
                    // system folder that cannot hold new folders; validation stops at once because
                    // the later parent checks need this row.
                    moBaton.Messages.Add(
                        Wrench_MessageBank.CMsgManager.GetMessage(
                            Wrench_Shared.CEnumerator.Modules.PersonalFolder,
                            Wrench_Shared.CEnumerator.MessageNumber.PersonalFolder
                            .CannotAddFolderToSystemFolder, null),
                            "", -1, -1, "", 1, null,
                            Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure,
                            (List<Wrench_Shared.SubObject>)null
                        );

                    // Exit - Note the radar in finally block.
                    return eReturnCode;
                }

                // The parent's OBJECT_TYPE and OBJECT_SUB_TYPE are kept for the later
                // parent-matching checks. A DBNull cell turns into an empty string, so TryParse
                // stores 0 for it.
                Int32.TryParse(dsPFDB.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out iObjectType);
                Int32.TryParse(dsPFDB.Tables[0].Rows[0]["OBJECT_SUB_TYPE"].ToString(), out iSubObjectType);

                // Make sure selected parent user folder exists.
                if (oCreatePersonalFolder.personalFolderHeader.PARENT_FOLDER_ID != 16)
                {
                    // This second lookup runs only when the parent id is not 16, and the same 16
                    // test also controls the Task sub-type rule and the parent type comparisons
                    // further down.
                    asSQL = new List<string>();
                    asParams = new List<string>();
                    asParams.Add(oCreatePersonalFolder.personalFolderHeader.PARENT_FOLDER_ID.ToString());
                    // The current user's id is the second parameter, so the lookup only finds a
                    // parent user folder that belongs to this user.
                    asParams.Add(moBaton.iUserId.ToString());

                    dsPFDB = new DataSet();
                    asSQL.Add(Wrench_SQLBank.CSQLManager.GetSQL(
                        Wrench_Shared.CEnumerator.Modules.PersonalFolder,
                        Wrench_Shared.CEnumerator.MessageNumber.PersonalFolder
                        .SQLValidateUserParentFolder,
                        asParams));

                    // The DataSet from the first query is replaced here; the parent type values
                    // were already read from it, so nothing else is lost.
                    dsPFDB = oDBManager.GetData(asSQL);

                    // As with the first query, only an empty first table counts as not found; the
                    // method then returns Failure with ParentUserFolderNotFound and skips every
                    // remaining check.
                    if (dsPFDB != null && dsPFDB.Tables.Count > 0 && dsPFDB.Tables[0].Rows.Count <= 0)
                    {
                        moBaton.Messages.Add(
                            Wrench_MessageBank.CMsgManager.GetMessage(
                                Wrench_Shared.CEnumerator.Modules.PersonalFolder,
                                Wrench_Shared.CEnumerator.MessageNumber.PersonalFolder
                                .ParentUserFolderNotFound, null),
                                "", -1, -1, "", 1, null,
                                Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure,
                                (List<Wrench_Shared.SubObject>)null
                            );

                        // Exit - Note the radar in finally block.
                        return eReturnCode;
                    }
                }

                // dsDB holds the filter set for a row count. Each MakeParm call adds one Equals
                // condition, here on folder name, parent id and the creating user's id.
                dsDB = new DataSet();
                Wrench_SQLBank.CSQLManager.MakeParm(ref dsDB, "FOLDER_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.String,
                     oCreatePersonalFolder.personalFolderHeader.FOLDER_NAME.ToString(),
                     Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals
                );

                // The parent id is passed as text tagged as Int, so the same ToString form is used
                // here as in the earlier query parameters.
                Wrench_SQLBank.CSQLManager.MakeParm(ref dsDB, "PARENT_FOLDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int,
                     oCreatePersonalFolder.personalFolderHeader.PARENT_FOLDER_ID.ToString(),
                     Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals
                );

                // Scoping by CREATED_USER_ID means two different users may each have a folder with
                // the same name under the same parent.
                Wrench_SQLBank.CSQLManager.MakeParm(ref dsDB, "CREATED_USER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int,
                     moBaton.iUserId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals
                );

                // Any matching PERSONAL_FOLDER row counts as a duplicate. For example, a request
                // for "Reports" under parent 42 from user 7 fails when user 7 already has
                // "Reports" under 42. The other checks still run.
                if (oDBManager.GetRowCount("PERSONAL_FOLDER", "FOLDER_ID", dsDB) > 0)
                {
                    moBaton.Messages.Add(
                        Wrench_MessageBank.CMsgManager.GetMessage(
                            Wrench_Shared.CEnumerator.Modules.PersonalFolder,
                            Wrench_Shared.CEnumerator.MessageNumber.PersonalFolder
                            .ValidateCreateFolderNameUnique, null),
                            "", -1, -1, "", 1, null,
                            Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure,
                            (List<Wrench_Shared.SubObject>)null
                        );

                    // No further need to process.
                    bIsValid = false;
                }

                // Is OBJECT_TYPE valid?
                if (oCreatePersonalFolder.personalFolderHeader.OBJECT_TYPE.Value != (int)Wrench_Shared.CEnumerator.Objects.Document &&
                    oCreatePersonalFolder.personalFolderHeader.OBJECT_TYPE.Value != (int)Wrench_Shared.CEnumerator.Objects.Task &&
                    oCreatePersonalFolder.personalFolderHeader.OBJECT_TYPE.Value != (int)Wrench_Shared.CEnumerator.Objects.Email &&
                    oCreatePersonalFolder.personalFolderHeader.OBJECT_TYPE.Value != (int)Wrench_Shared.CEnumerator.Objects.Incident &&
                    oCreatePersonalFolder.personalFolderHeader.OBJECT_TYPE.Value != (int)Wrench_Shared.CEnumerator.Objects.RequestConversations &&
                    oCreatePersonalFolder.personalFolderHeader.OBJECT_TYPE.Value != (int)Wrench_Shared.CEnumerator.Objects.Appointments &&
                    oCreatePersonalFolder.personalFolderHeader.OBJECT_TYPE.Value != (int)Wrench_Shared.CEnumerator.Objects.Order &&
                    oCreatePersonalFolder.personalFolderHeader.OBJECT_TYPE.Value != (int)Wrench_Shared.CEnumerator.Objects.POPMessage &&
                    oCreatePersonalFolder.personalFolderHeader.OBJECT_TYPE.Value != (int)Wrench_Shared.CEnumerator.Objects.Quote &&
                    oCreatePersonalFolder.personalFolderHeader.OBJECT_TYPE.Value != (int)Wrench_Shared.CEnumerator.Objects.Invoice &&
                    oCreatePersonalFolder.personalFolderHeader.OBJECT_TYPE.Value != (int)Wrench_Shared.CEnumerator.Objects.Contract &&
                    oCreatePersonalFolder.personalFolderHeader.OBJECT_TYPE.Value != (int)Wrench_Shared.CEnumerator.Objects.All &&
                    oCreatePersonalFolder.personalFolderHeader.OBJECT_TYPE.Value != (int)Wrench_Shared.CEnumerator.Objects.Opportunity &&
                    oCreatePersonalFolder.personalFolderHeader.OBJECT_TYPE.Value != (int)Wrench_Shared.CEnumerator.Objects.Contact &&
                    oCreatePersonalFolder.personalFolderHeader.OBJECT_TYPE.Value != (int)Wrench_Shared.CEnumerator.Objects.Campaign &&
                    oCreatePersonalFolder.personalFolderHeader.OBJECT_TYPE.Value != (int)Wrench_Shared.CEnumerator.Objects.DAL)
                {
                    // OBJECT_TYPE must be one of the sixteen listed Objects values.
                    // OBJECT_TYPE.Value throws when OBJECT_TYPE has no value, which ends in the
                    // outer catch rather than producing this message.
                    moBaton.Messages.Add(
                        Wrench_MessageBank.CMsgManager.GetMessage(
                            Wrench_Shared.CEnumerator.Modules.PersonalFolder,
                            Wrench_Shared.CEnumerator.MessageNumber.PersonalFolder
                            .InvalidObjectType, null),
                            "", -1, -1, "", 1, null,
                            Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure,
                            (List<Wrench_Shared.SubObject>)null
                        );

                    // No further need to process.
                    bIsValid = false;
                }
                else if (oCreatePersonalFolder.personalFolderHeader.OBJECT_SUB_TYPE.HasValue == true)
                {
                    // Is OBJECT_SUB_TYPE valid?
                    switch (oCreatePersonalFolder.personalFolderHeader.OBJECT_TYPE.Value)
                    {
                        // The sub-type checks run only when the object type passed the list above
                        // and a sub type was supplied. For Document, EnumConverter is asked to
                        // name the sub type within DocumentPersonalFolderSubType, and an empty
                        // result is taken to mean the value is not a known Document sub type.
                        case (int)Wrench_Shared.CEnumerator.Objects.Document:
                            if (EnumConverter(Wrench_Shared.CEnumerator.Objects.Document,
                                    "DocumentPersonalFolderSubType",
                                    oCreatePersonalFolder.personalFolderHeader.OBJECT_SUB_TYPE.Value, "", -1, "").Length <= 0)
                            {
                                moBaton.Messages.Add(
                                    Wrench_MessageBank.CMsgManager.GetMessage(
                                        Wrench_Shared.CEnumerator.Modules.PersonalFolder,
                                        Wrench_Shared.CEnumerator.MessageNumber.PersonalFolder
                                        .InvalidObjectSubType, null),
                                        "", -1, -1, "", 1, null,
                                        Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure,
                                        (List<Wrench_Shared.SubObject>)null
                                    );

                                // No further need to process.
                                bIsValid = false;
                            }
                            // Object types without a case here accept any sub type at this step;
                            // only Document and Task sub types are checked by name.
                            break;
                        // The Task sub type is checked the same way against
                        // TaskPersonalFolderSubType, and a failure adds the same
                        // InvalidObjectSubType message as Document.
                        case (int)Wrench_Shared.CEnumerator.Objects.Task:
                            if (EnumConverter(Wrench_Shared.CEnumerator.Objects.Task,
                                    "TaskPersonalFolderSubType",
                                    oCreatePersonalFolder.personalFolderHeader.OBJECT_SUB_TYPE.Value, "", -1, "").Length <= 0)
                            {
                                moBaton.Messages.Add(
                                    Wrench_MessageBank.CMsgManager.GetMessage(
                                        Wrench_Shared.CEnumerator.Modules.PersonalFolder,
                                        Wrench_Shared.CEnumerator.MessageNumber.PersonalFolder
                                        .InvalidObjectSubType, null),
                                        "", -1, -1, "", 1, null,
                                        Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure,
                                        (List<Wrench_Shared.SubObject>)null
                                    );

                                // No further need to process.
                                bIsValid = false;
                            }
                            // Control continues to the Task-parent and criteria rules below
                            // whatever the switch decided, so a bad sub type can add more than one
                            // message.
                            break;
                    }

                    // To avoid confusion, a folder is either a Task folder or a Document folder based on parent.
                    if (oCreatePersonalFolder.personalFolderHeader.OBJECT_SUB_TYPE == (int)Wrench_Shared.CEnumerator.PersonalFolder.SubType.Task
                        && iObjectType != -1)
                    {
                        // A new Task sub-type folder under any parent other than 16 needs a parent
                        // whose sub type is also Task. For example, a parent whose sub type cell
                        // was empty parses to 0, and the request fails unless Task's value is 0.
                        if (oCreatePersonalFolder.personalFolderHeader.PARENT_FOLDER_ID != 16 &&
                            iSubObjectType != (int)Wrench_Shared.CEnumerator.PersonalFolder.SubType.Task)
                        {
                            moBaton.Messages.Add(
                                Wrench_MessageBank.CMsgManager.GetMessage(
                                    Wrench_Shared.CEnumerator.Modules.PersonalFolder,
                                    Wrench_Shared.CEnumerator.MessageNumber.PersonalFolder
                                    .TaskInvalitOnDocumentLimit, null),
                                    "", -1, -1, "", 1, null,
                                    Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure,
                                    (List<Wrench_Shared.SubObject>)null
                                );

                            // No further need to process.
                            bIsValid = false;
                        }
                    }

                    // A folder that has a real sub type, meaning any value other than -1, is
                    // treated as a plain user folder and may not carry system or custom criteria.
                    if (oCreatePersonalFolder.personalFolderHeader.OBJECT_SUB_TYPE != -1)
                    {
                        // Either criteria id on its own is enough to reject the folder here; the
                        // same condition is tested again below for the All object type.
                        if (oCreatePersonalFolder.personalFolderHeader.SYS_CRITERIA_ID != null
                            || oCreatePersonalFolder.personalFolderHeader.CUST_CRITERIA_ID != null)
                        {
                            moBaton.Messages.Add(
                                Wrench_MessageBank.CMsgManager.GetMessage(
                                    Wrench_Shared.CEnumerator.Modules.PersonalFolder,
                                    Wrench_Shared.CEnumerator.MessageNumber.PersonalFolder
                                    .CriteriaInvalidOnUserFolder, null),
                                    "", -1, -1, "", 1, null,
                                    Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure,
                                    (List<Wrench_Shared.SubObject>)null
                                );

                            // No further need to process.
                            bIsValid = false;
                        }
                    }
                }

                // This test runs whether or not a sub type was given. An All folder with a sub
                // type and criteria can therefore get both CriteriaInvalidOnUserFolder and this
                // message.
                if (oCreatePersonalFolder.personalFolderHeader.OBJECT_TYPE.Value == (int)Wrench_Shared.CEnumerator.Objects.All)
                {
                    // For the All type, any SYS or CUST criteria id is refused, under the
                    // SpecificCriteriaRequiredOnUserFolder message.
                    if (oCreatePersonalFolder.personalFolderHeader.SYS_CRITERIA_ID != null
                        || oCreatePersonalFolder.personalFolderHeader.CUST_CRITERIA_ID != null)
                    {
                        moBaton.Messages.Add(
                            Wrench_MessageBank.CMsgManager.GetMessage(
                                Wrench_Shared.CEnumerator.Modules.PersonalFolder,
                                Wrench_Shared.CEnumerator.MessageNumber.PersonalFolder
                                .SpecificCriteriaRequiredOnUserFolder, null),
                                "", -1, -1, "", 1, null,
                                Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure,
                                (List<Wrench_Shared.SubObject>)null
                            );

                        // No further need to process.
                        bIsValid = false;
                    }

                }

                // Is VIEW_MODE valid?
                if (oCreatePersonalFolder.personalFolderHeader.VIEW_MODE.Value != (int)Wrench_Shared.CEnumerator.PersonalFolder.ViewMode.Thumbnail &&
                    oCreatePersonalFolder.personalFolderHeader.VIEW_MODE.Value != (int)Wrench_Shared.CEnumerator.PersonalFolder.ViewMode.Details &&
                    oCreatePersonalFolder.personalFolderHeader.VIEW_MODE.Value != (int)Wrench_Shared.CEnumerator.PersonalFolder.ViewMode.Preview &&
                    oCreatePersonalFolder.personalFolderHeader.VIEW_MODE.Value != (int)Wrench_Shared.CEnumerator.PersonalFolder.ViewMode.List)
                {
                    // VIEW_MODE must be Thumbnail, Details, Preview or List. As with OBJECT_TYPE,
                    // reading Value on an empty VIEW_MODE throws and is reported through the outer
                    // catch.
                    moBaton.Messages.Add(
                        Wrench_MessageBank.CMsgManager.GetMessage(
                            Wrench_Shared.CEnumerator.Modules.PersonalFolder,
                            Wrench_Shared.CEnumerator.MessageNumber.PersonalFolder
                            .InvalidViewMode, null),
                            "", -1, -1, "", 1, null,
                            Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure,
                            (List<Wrench_Shared.SubObject>)null
                        );

                    // No further need to process.
                    bIsValid = false;
                }

                // Is SYS_CRITERIA_ID valid? THIS IS PERSONAL FOLDERS VERSION, NOT THE SEARCH VERSION.
                if (oCreatePersonalFolder.personalFolderHeader.SYS_CRITERIA_ID != null)
                {
                    // A new filter set replaces the one from the duplicate-name check. It matches
                    // the system criteria id together with the folder's object type, so a valid id
                    // fails if it belongs to a different object type.
                    dsDB = new DataSet();
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsDB, "SYS_CRITERIA_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int,
                        oCreatePersonalFolder.personalFolderHeader.SYS_CRITERIA_ID.ToString(),
                        Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals
                    );

                    // OBJECT_TYPE is formatted with ToString on the nullable value, which gives
                    // the plain number text when a value is present.
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsDB, "OBJECT_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int,
                        oCreatePersonalFolder.personalFolderHeader.OBJECT_TYPE.ToString(),
                        Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals
                    );

                    // No row in PERSONAL_FOLDER_SYS_CRITERIA for this id and type means the
                    // criteria is not valid for this folder; the rule checks below still run.
                    if (oDBManager.GetRowCount("PERSONAL_FOLDER_SYS_CRITERIA", "SYS_CRITERIA_ID", dsDB) == 0)
                    {
                        moBaton.Messages.Add(
                            Wrench_MessageBank.CMsgManager.GetMessage(
                                Wrench_Shared.CEnumerator.Modules.PersonalFolder,
                                Wrench_Shared.CEnumerator.MessageNumber.PersonalFolder
                                .InvalidSysCriteria, null),
                                "", -1, -1, "", 1, null,
                                Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure,
                                (List<Wrench_Shared.SubObject>)null
                            );

                        // No further need to process.
                        bIsValid = false;
                    }

                    // Only the listed system folders may have rules.
                    if (oCreatePersonalFolder.personalFolderHeader.SYS_CRITERIA_ID != (int)Wrench_Shared.CEnumerator.PersonalFolderSysCriteria.ID.InBox
                        && oCreatePersonalFolder.personalFolderHeader.SYS_CRITERIA_ID != (int)Wrench_Shared.CEnumerator.PersonalFolderSysCriteria.ID.SentItems
                        && oCreatePersonalFolder.personalFolderHeader.SYS_CRITERIA_ID != (int)Wrench_Shared.CEnumerator.PersonalFolderSysCriteria.ID.Trash
                        && oCreatePersonalFolder.personalFolderHeader.SYS_CRITERIA_ID != (int)Wrench_Shared.CEnumerator.PersonalFolderSysCriteria.ID.Active
                        && oCreatePersonalFolder.personalFolderHeader.SYS_CRITERIA_ID != (int)Wrench_Shared.CEnumerator.PersonalFolderSysCriteria.ID.Completed
                        && oCreatePersonalFolder.personalFolderHeader.SYS_CRITERIA_ID != (int)Wrench_Shared.CEnumerator.PersonalFolderSysCriteria.ID.Forgotten
                        && oCreatePersonalFolder.personalFolderHeader.SYS_CRITERIA_ID != (int)Wrench_Shared.CEnumerator.PersonalFolderSysCriteria.ID.Deferred
                        && oCreatePersonalFolder.personalFolderHeader.SYS_CRITERIA_ID != (int)Wrench_Shared.CEnumerator.PersonalFolderSysCriteria.ID.Waiting
                        && oCreatePersonalFolder.personalFolderHeader.SYS_CRITERIA_ID != (int)Wrench_Shared.CEnumerator.PersonalFolderSysCriteria.ID.Unsent
                        && oCreatePersonalFolder.personalFolderHeader.SYS_CRITERIA_ID != (int)Wrench_Shared.CEnumerator.PersonalFolderSysCriteria.ID.Drafts
                        && oCreatePersonalFolder.personalFolderHeader.SYS_CRITERIA_ID != (int)Wrench_Shared.CEnumerator.PersonalFolderSysCriteria.ID.Outbox
                        && oCreatePersonalFolder.personalFolderRules != null && oCreatePersonalFolder.personalFolderRules.Count > 0
                    )
                    {
                        // Rules are allowed only on the eleven listed system criteria ids, from
                        // InBox through Outbox. Any other system criteria id with at least one
                        // rule fails, while a null or empty rules list always passes.
                        moBaton.Messages.Add(
                            Wrench_MessageBank.CMsgManager.GetMessage(
                                Wrench_Shared.CEnumerator.Modules.PersonalFolder,
                                Wrench_Shared.CEnumerator.MessageNumber.PersonalFolder
                                .CannotAddRuleToSystemFolder, null),
                                "", -1, -1, "", 1, null,
                                Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure,
                                (List<Wrench_Shared.SubObject>)null
                            );

                        // No further need to process.
                        bIsValid = false;
                    }

                }
                // Either SYS or CUST can be selected, not both, but one must be selected if no other rules are present.
                else if (oCreatePersonalFolder.personalFolderHeader.COUNT_REQURIED != null
                    && oCreatePersonalFolder.personalFolderHeader.COUNT_REQURIED == 1
                    && oCreatePersonalFolder.personalFolderHeader.CUST_CRITERIA_ID == null)
                {
                    // This branch runs only when no system criteria id was given. COUNT_REQURIED
                    // equal to 1 then needs a custom criteria id; a null COUNT_REQURIED, or any
                    // other value, skips the check.
                    moBaton.Messages.Add(
                        Wrench_MessageBank.CMsgManager.GetMessage(
                            Wrench_Shared.CEnumerator.Modules.PersonalFolder,
                            Wrench_Shared.CEnumerator.MessageNumber.PersonalFolder
                            .CriteriaRequriedWithCount, null),
                            "", -1, -1, "", 1, null,
                            Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure,
                            (List<Wrench_Shared.SubObject>)null
                        );

                    // No further need to process.
                    bIsValid = false;
                }

                // Is CUST_CRITERIA_ID valid?
                if (oCreatePersonalFolder.personalFolderHeader.CUST_CRITERIA_ID != null)
                {
                    // Custom criteria are checked the same way: a row must exist for this
                    // CUST_CRITERIA_ID with the same OBJECT_TYPE.
                    dsDB = new DataSet();
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsDB, "CUST_CRITERIA_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int,
                        oCreatePersonalFolder.personalFolderHeader.CUST_CRITERIA_ID.ToString(),
                        Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals
                    );

                    // The object type is part of the filter, so a custom criteria defined for
                    // another object type counts as invalid here.
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsDB, "OBJECT_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int,
                        oCreatePersonalFolder.personalFolderHeader.OBJECT_TYPE.ToString(),
                        Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals
                    );

                    // A count of zero adds InvalidCustCriteria; validation continues so the rule
                    // check below can add its own message.
                    if (oDBManager.GetRowCount("PERSONAL_FOLDER_CUSTOM_CRITERIA ", "CUST_CRITERIA_ID", dsDB) == 0)
                    {
                        moBaton.Messages.Add(
                            Wrench_MessageBank.CMsgManager.GetMessage(
                                Wrench_Shared.CEnumerator.Modules.PersonalFolder,
                                Wrench_Shared.CEnumerator.MessageNumber.PersonalFolder
                                .InvalidCustCriteria, null),
                                "", -1, -1, "", 1, null,
                                Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure,
                                (List<Wrench_Shared.SubObject>)null
                            );

                        // No further need to process.
                        bIsValid = false;
                    }

                    // A folder with custom criteria cannot have rules.
                    if (oCreatePersonalFolder.personalFolderRules != null && oCreatePersonalFolder.personalFolderRules.Count > 0)
                    {
                        // A folder with custom criteria may not carry any rule at all, whatever
                        // the criteria id; a null or empty rules list passes.
                        moBaton.Messages.Add(
                            Wrench_MessageBank.CMsgManager.GetMessage(
                                Wrench_Shared.CEnumerator.Modules.PersonalFolder,
                                Wrench_Shared.CEnumerator.MessageNumber.PersonalFolder
                                .CannotAddRuleToUserFolder, null),
                                "", -1, -1, "", 1, null,
                                Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure,
                                (List<Wrench_Shared.SubObject>)null
                            );

                        // No further need to process.
                        bIsValid = false;
                    }
                }

                // Is the OBJECT_TYPE the same as the parent user folder's type?
                if (oCreatePersonalFolder.personalFolderHeader.PARENT_FOLDER_ID != 16 && iObjectType != -1)
                {
                    // The parent user folders an object type does not match the new user folder's object type.
                    // && no exceptions (All).
                    if (oCreatePersonalFolder.personalFolderHeader.OBJECT_TYPE.Value != iObjectType
                        && !(oCreatePersonalFolder.personalFolderHeader.OBJECT_TYPE.Value == (int)Wrench_Shared.CEnumerator.Objects.Document
                        && iObjectType == (int)Wrench_Shared.CEnumerator.Objects.DAL)
                        && !(oCreatePersonalFolder.personalFolderHeader.OBJECT_TYPE.Value == (int)Wrench_Shared.CEnumerator.Objects.DAL
                        && iObjectType == (int)Wrench_Shared.CEnumerator.Objects.Document)
                    )
                    {

                        // The new folder's object type must equal the parent's. Document and DAL
                        // are accepted as a match in either direction. For example, a Document
                        // folder under a DAL parent passes, but a Task folder under a Document
                        // parent fails. This check is skipped when the parent id is 16.
                        moBaton.Messages.Add(
                            Wrench_MessageBank.CMsgManager.GetMessage(
                                Wrench_Shared.CEnumerator.Modules.PersonalFolder,
                                Wrench_Shared.CEnumerator.MessageNumber.PersonalFolder
                                .InvalidParentFolder, null),
                                "", -1, -1, "", 1, null,
                                Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure,
                                (List<Wrench_Shared.SubObject>)null
                            );
                        // No further need to process.
                        bIsValid = false;
                    }
                    
                    // This check runs only when a sub type was supplied, and then it must equal
                    // the parent's parsed sub type. For example, new sub type 3 under a parent
                    // whose sub type cell was empty (parsed to 0) fails. The message is the same
                    // InvalidParentFolder used for a type mismatch.
                    if (oCreatePersonalFolder.personalFolderHeader.OBJECT_SUB_TYPE != null)
                    {
                        // The parent user folders sub type does not match the new user folder's sub type.
                        if (oCreatePersonalFolder.personalFolderHeader.OBJECT_SUB_TYPE != iSubObjectType)
                        {
                            moBaton.Messages.Add(
                                Wrench_MessageBank.CMsgManager.GetMessage(
                                    Wrench_Shared.CEnumerator.Modules.PersonalFolder,
                                    Wrench_Shared.CEnumerator.MessageNumber.PersonalFolder
                                    .InvalidParentFolder, null),
                                    "", -1, -1, "", 1, null,
                                    Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure,
                                    (List<Wrench_Shared.SubObject>)null
                                );
                            // No further need to process.
                            bIsValid = false;
                        }
                    }
                }

                // Validate the rule.
                if (!string.IsNullOrEmpty(oCreatePersonalFolder.personalFolderHeader.RULE_INTERNAL))
                {
                    // Rule validation has its own try, so an exception here adds
                    // RuleValidationException and lets the method finish normally instead of
                    // falling into the outer ValidateError handler.
                    try
                    {
                        // The rule text is checked as SEARCH criteria, together with the folder's
                        // object type, its sub type or -1, its FOLDER_ID and its system criteria
                        // id or -1. If FOLDER_ID is null, Convert.ToInt32 turns it into 0.
                        Wrench_Shared.CEnumerator.ReturnCode eRetVal = ValidatePersonalFolderRuleCriteria(
                            oCreatePersonalFolder.personalFolderHeader.RULE_INTERNAL,
                            Convert.ToInt32(oCreatePersonalFolder.personalFolderHeader.OBJECT_TYPE),
                            (int)Wrench_Shared.CEnumerator.PersonalFolderRuleType.CriteriaType.SEARCH,
                            oCreatePersonalFolder.personalFolderHeader.OBJECT_SUB_TYPE != null
                            ? Convert.ToInt32(oCreatePersonalFolder.personalFolderHeader.OBJECT_SUB_TYPE) : -1,
                            "",
                            Convert.ToInt32(oCreatePersonalFolder.personalFolderHeader.FOLDER_ID), "",
                            oCreatePersonalFolder.personalFolderHeader.SYS_CRITERIA_ID != null
                            ? Convert.ToInt32(oCreatePersonalFolder.personalFolderHeader.SYS_CRITERIA_ID) : -1
                        );

                        // A Failure from the rule check only clears bIsValid; this method adds no
                        // message of its own for that case.
                        if (eRetVal == Wrench_Shared.CEnumerator.ReturnCode.Failure)
                        {
                            // No further need to process.
                            bIsValid = false;
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception raised while validating the rule becomes a single
                        // RuleValidationException message, and the exception itself is not passed
                        // on.
                        moBaton.Messages.Add(
                            Wrench_MessageBank.CMsgManager.GetMessage(
                                Wrench_Shared.CEnumerator.Modules.PersonalFolder,
                                Wrench_Shared.CEnumerator.MessageNumber.PersonalFolder
                                .RuleValidationException, null),
                                "", -1, -1, "", 1, null,
                                Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure,
                                (List<Wrench_Shared.SubObject>)null
                            );

                        // No further need to process.
                        bIsValid = false;
                    }
                }

                // Reached only when no check returned early. Success needs every soft check to
                // have left bIsValid true, so one failing rule anywhere gives Failure.
                if (bIsValid)
                {
                    // If still valid, the object is ok.
                    eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception oException)
            {
                // Capture any system level error(s) to database, will pass if already passed.
                asParam = new List<string>();
                // The exception's message text is the single parameter for the ValidateError
                // message, so the caller sees the underlying error. eReturnCode stays Failure,
                // because Success is only set as the last step of the try.
                asParam.Add(oException.Message);
                moBaton.Messages.Add(
                    Wrench_MessageBank.CMsgManager.GetMessage(
                        Wrench_Shared.CEnumerator.Modules.PersonalFolder,
                        Wrench_Shared.CEnumerator.MessageNumber.PersonalFolder.ValidateError,
                        asParam),
                        "", -1, -1, "", 1, null,
                        Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure,
                        (List<Wrench_Shared.SubObject>)null
                    );
            }
            finally
            {
                // Wrap it up, tell the world we are exiting.
                oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Boundary_Exit);
                // The exit trace has to be written before oDiagnosis is set to null; swapping
                // these two lines would throw inside finally.
                oDiagnosis = null;
                // Setting the local to null releases only this method's reference to the database
                // manager.
                oDBManager = null;
                asParam = null;
                dsDB = null;
                asSQL = null;
                asParams = null;
                // The parent-row DataSet is released last; its values were already copied into
                // iObjectType and iSubObjectType.
                dsPFDB = null;
            }

            // Early returns inside the try pass through finally first, so every path records the
            // exit trace before the caller sees the result.
            return eReturnCode;
        }
        #endregion
    }
}
