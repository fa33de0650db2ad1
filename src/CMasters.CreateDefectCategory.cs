/*
 * Validates and inserts a new defect category row into DEFECT_CATEGORY_MASTER for the CMaster
 * partial class. CreateDefectCategory first calls ValidateCreateDefectCategory, which rejects a
 * null input, a denied permission, a missing parent, a level above 5, an undefined defect type on
 * a top-level category and a code the duplicate query reports as existing. Creation then takes a
 * new id, derives level, serial number and defect type from the parent row or from the input, and
 * executes a generated insert. On success it writes the id back, logs the operation and calls
 * ManageDefectCategoryLevel; exceptions become an error message and Failure.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_DataContract.Master;
using Wrench_Radar;
using Enumerators = Wrench_Shared.CEnumerator;
using Wrench_SQLBank;
using Wrench_MessageBank;
using static Wrench_Shared.CEnumerator.DefectManagement;
using Wrench_FileManager;
namespace PelvaNix
{
    public partial class CMaster
    {
        /// <summary>
        /// Function to validate Defect Category
        /// </summary>
        /// <param name="oDefectCategory"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode ValidateCreateDefectCategory(DefectCategory oDefectCategory)
        {
            // Created before the try block so the finally block can always record the diagnostics
            // exit, even after an early return or an exception.
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);
            // Starts as Failure so every early return below reports failure without assigning it
            // again; only the final step sets Success.
            Enumerators.ReturnCode loRtnCode = Enumerators.ReturnCode.Failure;
            CDBManager loMgrSql = null;
            DataSet loDs = null;
            List<string> loErrValues = null;
            int lnCategoryLevel = 0;
            // Sentinel -1 marks a parent level that has not been read yet.
            int lnParentCategoryLevel = -1;
            List<string> loSQLValues = null;
            DataSet loSQLDs = null;
            // Stays -1 for a top-level category until the input type is copied in below, and the
            // value is then passed to the duplicate check.
            int lnDefectType = -1;
            try
            {
                loDiag.WrenchDiagnosis(Enumerators.DiagnosisTrigger.Entry);     // Diagnostics Entry;

                // One database manager serves the parent existence check, the level and type
                // lookups and the duplicate query.
                loMgrSql = new CDBManager(ref moBaton);
                // A null input adds the missing-parameter message and returns before any property
                // is read.
                if (oDefectCategory == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Enumerators.Modules.Masters,
                      (int)CMessages.Masters.InputParameterIsMissing, null,
                      (int)CEnumerator.MessageType.Error),
                      "", CMessages.NOPARAMETER, CMessages.NOPARAMETER,
                      "", 1, null,
                      Enumerators.MessageType.Error, null, Enumerators.ReturnCode.Failure);
                    return loRtnCode;
                }

                CSecurity loSecurity = new CSecurity(ref moBaton);
                // Denied access returns Failure here without adding a message of its own.
                if ((loSecurity.CheckSecurity(Enumerators.Objects.Masters, (int)CMessages.Masters.AddDefectCategory,
                     Enumerators.Masters.Security.Granted, moBaton.msLoginName)) !=
                     Enumerators.SecurityAccess.Granted)
                {
                    return loRtnCode;
                }

                // A child category inherits its level and defect type from its parent, so the
                // parent row must exist and be readable before anything else is checked.
                if (oDefectCategory.PARENT_CATEGORY_ID != null)
                {
                    loDs = new DataSet();
                    CSQLManager.MakeParm(ref loDs, "DEFECT_CATEGORY_ID", Enumerators.DBManager.DataTypes.Number,
                                             oDefectCategory.PARENT_CATEGORY_ID.ToString(),
                                             Enumerators.DBManager.DBOperators.Equal);
                    // A count below 1 means no row has the given parent id, so the caller picked a
                    // parent that does not exist.
                    if (loMgrSql.GetRowCount("DEFECT_CATEGORY_MASTER", "DEFECT_CATEGORY_ID", loDs) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Enumerators.Modules.Masters,
                          (int)CMessages.Masters.SelectedParentCategoryCodeIsInvalidSelectAnotherParentCategoryCodefromMaster, null,
                          (int)CEnumerator.MessageType.Error),
                          "", CMessages.NOPARAMETER, CMessages.NOPARAMETER,
                          "", 1, null,
                          Enumerators.MessageType.Error, null, Enumerators.ReturnCode.Failure);
                        return loRtnCode;
                    }

                    //get the parent category level. against the parent category level is only 5 defect category level are to be created.
                    loDs = new DataSet();
                    // A fresh DataSet for each lookup keeps the filter to the single parent-id
                    // parameter; MakeParm adds to whatever set it is given.
                    CSQLManager.MakeParm(ref loDs, "DEFECT_CATEGORY_ID", Enumerators.DBManager.DataTypes.Number,
                                             oDefectCategory.PARENT_CATEGORY_ID.ToString(),
                                             Enumerators.DBManager.DBOperators.Equal);
                    // The new level is parent level plus one; for example, parent level 4 gives 5,
                    // which passes, while parent level 5 gives 6, which fails below.
                    if (loMgrSql.GetFieldValue("DEFECT_CATEGORY_MASTER", "CATEGORY_LEVEL", ref lnParentCategoryLevel, loDs) != Enumerators.ReturnCode.Failure)
                    {
                        lnCategoryLevel = lnParentCategoryLevel;
                        lnCategoryLevel++;
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Enumerators.Modules.Masters,
                          (int)CMessages.Masters.CouldNotDecideTheParentIDPleaseCorrectItAndTryAgain, null,
                          (int)CEnumerator.MessageType.Error),
                          "", CMessages.NOPARAMETER, CMessages.NOPARAMETER,
                          "", 1, null,
                          Enumerators.MessageType.Error, null, Enumerators.ReturnCode.Failure);
                        return loRtnCode;
                    }
                    // Top-level categories are stored at level 0, so levels 0 to 5 are accepted,
                    // six levels deep in all.
                    if (lnCategoryLevel > 5)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Enumerators.Modules.Masters,
                          (int)CMessages.Masters.Only5FloatsAreAllowed, null,
                          (int)CEnumerator.MessageType.Error),
                          "", CMessages.NOPARAMETER, CMessages.NOPARAMETER,
                          "", 1, null,
                          Enumerators.MessageType.Error, null, Enumerators.ReturnCode.Failure);
                        return loRtnCode;
                    }

                    loDs = new DataSet();
                    CSQLManager.MakeParm(ref loDs, "DEFECT_CATEGORY_ID", Enumerators.DBManager.DataTypes.Number,
                                             oDefectCategory.PARENT_CATEGORY_ID.ToString(),
                                             Enumerators.DBManager.DBOperators.Equal);
                    // The parent's DEFECT_TYPE is read here because a child takes its type from
                    // the parent rather than from the input; this test needs exactly Success.
                    if (loMgrSql.GetFieldValue("DEFECT_CATEGORY_MASTER", "DEFECT_TYPE", ref lnDefectType, loDs) != Enumerators.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Enumerators.Modules.Masters,
                          (int)CMessages.Masters.CouldNotDecideTheParentIDPleaseCorrectItAndTryAgain, null,
                          (int)CEnumerator.MessageType.Error),
                          "", CMessages.NOPARAMETER, CMessages.NOPARAMETER,
                          "", 1, null,
                          Enumerators.MessageType.Error, null, Enumerators.ReturnCode.Failure);
                        return loRtnCode;
                    }
                }
                else
                {
                    // Only a top-level category must bring its own type, and it must be non-null
                    // and a defined member of DefectType; the empty branch means the value is
                    // accepted.
                    if (oDefectCategory.DEFECT_TYPE != null && Enum.IsDefined(typeof(Enumerators.DefectManagement.DefectType),
                        oDefectCategory.DEFECT_TYPE))
                    {

                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Enumerators.Modules.Masters,
                              (int)CMessages.Masters.TypeShouldBeFromTheList, null,
                              (int)CEnumerator.MessageType.Error),
                              "", CMessages.NOPARAMETER, CMessages.NOPARAMETER,
                              "", 1, null,
                              Enumerators.MessageType.Error, null, Enumerators.ReturnCode.Failure);
                        return loRtnCode;
                    }

                }

                // For a top-level category lnDefectType is still -1 here, so the input type is
                // used; for a child whose parent type reads below 1, the input type is also used
                // if valid, otherwise the parent value stays.
                if (lnDefectType < 1)
                {
                    if(oDefectCategory.DEFECT_TYPE != null && Enum.IsDefined(typeof(Enumerators.DefectManagement.DefectType),
                     oDefectCategory.DEFECT_TYPE))
                    {
                        lnDefectType = oDefectCategory.DEFECT_TYPE.Value;
                    }
                    
                }
                loDs = new DataSet();
                loSQLDs = new DataSet();
                loSQLValues = new List<string>();
                // Single quotes are doubled because the code is placed into SQL-bank query text; a
                // null CATEGORY_CODE throws here and the catch block turns it into Failure.
                loSQLValues.Add(oDefectCategory.CATEGORY_CODE.ToString().Replace("'", "''"));
                // A top-level category passes 0 as its parent id, so the duplicate check compares
                // codes among categories with the same parent value and type.
                loSQLValues.Add((oDefectCategory.PARENT_CATEGORY_ID ?? 0).ToString());
                loSQLValues.Add(lnDefectType + "");
                // Fetches the SQL-bank query for the code, parent id and type and runs it; a
                // single COUNT column is read from the result.
                loSQLDs = loMgrSql.GetData(CSQLManager.GetSQL(Enumerators.Modules.Masters,
                          (int)CMessages.Masters.DefectCategoryCodeDoesNotExists, loSQLValues));
                // A null or empty result is not treated as a duplicate, so validation falls
                // through to Success.
                if (loSQLDs != null && loSQLDs.Tables.Count > 0 && loSQLDs.Tables[0].Rows.Count > 0)
                {
                    // The count is compared as text, so any value other than exactly "0" is
                    // reported as an existing code.
                    if (!loSQLDs.Tables[0].Rows[0]["COUNT"].ToString()
                    .Equals("0"))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Enumerators.Modules.Masters,
                        (int)CMessages.Masters.DefectCategoryCodeAlreadyExistsPleaseTryAnotherCode, null,
                        (int)CEnumerator.MessageType.Error),
                        "", CMessages.NOPARAMETER, CMessages.NOPARAMETER,
                        "", 1, null,
                        Enumerators.MessageType.Error, null, Enumerators.ReturnCode.Failure);
                        return loRtnCode;
                    }

                }
                // Reached only when every check above has passed.
                loRtnCode = Enumerators.ReturnCode.Success;
                return loRtnCode;
            }
            catch (Exception ex)
            {
                // The exception text is passed as the message value so the caller sees the cause
                // in moBaton.Messages.
                loErrValues = new List<string>();
                loErrValues.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Enumerators.Modules.DefectManagement,
                        (int)CMessages.DefectManagement.ExceptionOccurred, loErrValues,
                        (int)CEnumerator.MessageType.Error),
                        "", CMessages.NOPARAMETER, CMessages.NOPARAMETER,
                        "", 1, null,
                        Enumerators.MessageType.Error, null, Enumerators.ReturnCode.Failure);
                return loRtnCode;
            }
            finally
            {
                // Runs after every return path, including the early ones, so entry and exit
                // diagnostics always pair up.
                loDiag.WrenchDiagnosis(Enumerators.DiagnosisTrigger.Exit);       // Diagnostics Exit;
                loDiag = null;
                loMgrSql = null;
                loErrValues = null;
                loDs = null;
                loSQLValues = null;
                loSQLDs = null;
            }
        }
        /// <summary>
        /// Function to create defect category master
        /// </summary>
        /// <param name="oDefectCategory"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode CreateDefectCategory(DefectCategory oDefectCategory)
        {
            // Created outside the try so the finally block can record the exit.
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);
            // Stays Failure on every path except the final successful insert and level update.
            Enumerators.ReturnCode loRtnCode = Enumerators.ReturnCode.Failure;
            CDBManager loMgrSql = null;
            CTools loTools = null;
            DataSet loDs = null;
            // Holds the current highest serial number among siblings, from which the next serial
            // number is derived.
            DataSet loDataSetForDecideSerialNumber = null;
            List<string> loErrValues = null;
            List<string> loParentCategoryID = null;
            List<string> loSQLValues = null; 
            string lsSQL = string.Empty;
            // Kept at -1 until an id is issued; the issued id becomes both the inserted key and
            // the value written back to the caller.
            int lnDefectCategoryID = -1;
            int lnCategoryLevel = 0;
            int lnSerialNumber = 0;
            int lnParentCategoryLevel = -1;
            int lnDefectType = -1;
            try
            {
                loDiag.WrenchDiagnosis(Enumerators.DiagnosisTrigger.Entry);     // Diagnostics Entry;

                loMgrSql = new CDBManager(ref moBaton);
                loTools = new CTools(ref moBaton);
                // Rejects null before validation so that no database or id work starts for a
                // missing input.
                if (oDefectCategory == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Enumerators.Modules.Masters,
                       (int)CMessages.Masters.InputParameterIsMissing, null,
                       (int)CEnumerator.MessageType.Error),
                       "", CMessages.NOPARAMETER, CMessages.NOPARAMETER,
                       "", 1, null,
                       Enumerators.MessageType.Error, null, Enumerators.ReturnCode.Failure);
                    return loRtnCode;
                }

                // Every rule check runs before an id is requested, so rejected input never reaches
                // GetNextId.
                if (ValidateCreateDefectCategory(oDefectCategory) == Enumerators.ReturnCode.Failure)
                {
                    return loRtnCode;
                }

                //Get Next Id from Id Master For Defect
                CDefectManagement loDefectManager = new CDefectManagement(ref moBaton);
                // The id comes from the shared id source rather than from the table, and it is
                // obtained before the level and serial lookups.
                lnDefectCategoryID = loDefectManager.GetNextId(Identifiers.DefectCategory);
                //Category level is computed as (Mother Category Level + 1) and is not to be client driven
                if (oDefectCategory.PARENT_CATEGORY_ID != null)
                {
                    loDs = new DataSet();
                    CSQLManager.MakeParm(ref loDs, "DEFECT_CATEGORY_ID", Enumerators.DBManager.DataTypes.Number,
                                             oDefectCategory.PARENT_CATEGORY_ID.ToString(),
                                             Enumerators.DBManager.DBOperators.Equal);
                    // Validation already read this same field, so a Failure here only leaves
                    // lnCategoryLevel at 0 and the method goes on.
                    if (loMgrSql.GetFieldValue("DEFECT_CATEGORY_MASTER", "CATEGORY_LEVEL", ref lnParentCategoryLevel, loDs) != Enumerators.ReturnCode.Failure)
                    {
                        lnCategoryLevel = lnParentCategoryLevel;
                        lnCategoryLevel++;
                    }
                    //Get the next SERIAL NUMBER from SQL Bank
                    loParentCategoryID = new List<string>();
                    // The parent id is the only value passed to the serial-number query, so
                    // numbering restarts under each parent.
                    loParentCategoryID.Add(oDefectCategory.PARENT_CATEGORY_ID.Value.ToString());
                    lsSQL = CSQLManager.GetSQL(Enumerators.Modules.Masters,
                    (int)CMessages.Masters.DecideSerialNumberBasedOnParentCategoryID, loParentCategoryID);
                    loDataSetForDecideSerialNumber = new DataSet();
                    loDataSetForDecideSerialNumber = loMgrSql.GetData(lsSQL);
                    // Without a row there is no base number to increment, so creation stops with
                    // an error.
                    if (loDataSetForDecideSerialNumber == null || loDataSetForDecideSerialNumber.Tables.Count < 1 ||
                    loDataSetForDecideSerialNumber.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Enumerators.Modules.Masters,
                        (int)CMessages.Masters.CouldNotDecideTheParentIDPleaseCorrectItAndTryAgain, null,
                        (int)CEnumerator.MessageType.Error),
                        "", CMessages.NOPARAMETER, CMessages.NOPARAMETER,
                        "", 1, null,
                        Enumerators.MessageType.Error, null, Enumerators.ReturnCode.Failure);
                        return loRtnCode;
                    }

                    // An unparsable or empty SL_NO leaves lnSerialNumber at 0, giving 1 after the
                    // increment; for example, SL_NO 7 gives 8.
                    int.TryParse(loDataSetForDecideSerialNumber.Tables[0].Rows[0]["SL_NO"].ToString(), out lnSerialNumber);
                    lnSerialNumber++;

                    loDs = new DataSet();

                    CSQLManager.MakeParm(ref loDs, "DEFECT_CATEGORY_ID", Enumerators.DBManager.DataTypes.Number,
                                             oDefectCategory.PARENT_CATEGORY_ID.ToString(),
                                             Enumerators.DBManager.DBOperators.Equal);
                    // The child's type is copied from the parent; the input DEFECT_TYPE is not
                    // used on this path.
                    if (loMgrSql.GetFieldValue("DEFECT_CATEGORY_MASTER", "DEFECT_TYPE", ref lnDefectType, loDs) != Enumerators.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Enumerators.Modules.Masters,
                       (int)CMessages.Masters.CouldNotDecideTheParentIDPleaseCorrectItAndTryAgain, null,
                       (int)CEnumerator.MessageType.Error),
                       "", CMessages.NOPARAMETER, CMessages.NOPARAMETER,
                       "", 1, null,
                       Enumerators.MessageType.Error, null, Enumerators.ReturnCode.Failure);
                        return loRtnCode;
                    }
                }
                else
                {
                    //Defect type is only to be defined for top level category. 
                    //For all other levels it is to be extracted from top most parent
                    //With the help of the category level we can decide what is the parent of it
                    //Rest the category level is 0 only in case of top most parent
                    //For child parent exact category level has to be inserted.
                    lnCategoryLevel = 0;
                    // Validation has already confirmed this value is non-null and a defined
                    // DefectType, so the cast does not fail on valid input.
                    lnDefectType = (int)oDefectCategory.DEFECT_TYPE;
                    // Top-level serial numbers come from a query that takes no values, so all
                    // top-level categories share one sequence.
                    lsSQL = CSQLManager.GetSQL(Enumerators.Modules.Masters,
                    (int)CMessages.Masters.DecideSerialNumberWhenNthereIsNoParentCategoryID);
                    loDataSetForDecideSerialNumber = new DataSet();
                    loDataSetForDecideSerialNumber = loMgrSql.GetData(lsSQL);
                    if (loDataSetForDecideSerialNumber == null || loDataSetForDecideSerialNumber.Tables.Count < 1 ||
                    loDataSetForDecideSerialNumber.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Enumerators.Modules.Masters,
                        (int)CMessages.Masters.CouldNotDecideTheParentIDPleaseCorrectItAndTryAgain, null,
                        (int)CEnumerator.MessageType.Error),
                        "", CMessages.NOPARAMETER, CMessages.NOPARAMETER,
                        "", 1, null,
                        Enumerators.MessageType.Error, null, Enumerators.ReturnCode.Failure);
                        return loRtnCode;
                    }

                    // Same rule as the child path: an unreadable SL_NO yields 0 and then 1.
                    int.TryParse(loDataSetForDecideSerialNumber.Tables[0].Rows[0]["SL_NO"].ToString(), out lnSerialNumber);
                    lnSerialNumber++;
                }
                //Exceute the SQL to Insert into DEFECT CATEGORY MASTER
                loDs = new DataSet();
                // Each MakeParm call adds one column and value to this set, and GetSQL later
                // builds the insert from all of them.
                CSQLManager.MakeParm(ref loDs, "DEFECT_CATEGORY_ID", Enumerators.DBManager.DataTypes.Number, 
                lnDefectCategoryID.ToString(), Enumerators.DBManager.DBOperators.Equal);
                // A top-level category omits PARENT_CATEGORY_ID entirely instead of storing a
                // value.
                if (oDefectCategory.PARENT_CATEGORY_ID != null)
                {
                    CSQLManager.MakeParm(ref loDs, "PARENT_CATEGORY_ID", Enumerators.DBManager.DataTypes.Number,
                        oDefectCategory.PARENT_CATEGORY_ID.Value.ToString(),
                        Enumerators.DBManager.DBOperators.Equal);
                }
                CSQLManager.MakeParm(ref loDs, "DEFECT_TYPE", Enumerators.DBManager.DataTypes.Number,
                    lnDefectType.ToString(),
                    Enumerators.DBManager.DBOperators.Equal);
                // Unlike the duplicate check, the code is passed raw, as a parameter value for the
                // insert builder.
                CSQLManager.MakeParm(ref loDs, "CATEGORY_CODE", Enumerators.DBManager.DataTypes.String, 
                    oDefectCategory.CATEGORY_CODE.ToString(),
                    Enumerators.DBManager.DBOperators.Equal);
                // The description is optional; null or empty leaves the column out of the insert.
                if(!string.IsNullOrEmpty(oDefectCategory.CATEGORY_DESCRIPTION))
                {
                    CSQLManager.MakeParm(ref loDs, "CATEGORY_DESCRIPTION", Enumerators.DBManager.DataTypes.String, 
                    oDefectCategory.CATEGORY_DESCRIPTION.ToString(),
                    Enumerators.DBManager.DBOperators.Equal);
                }
                // The level is always computed here, 0 for top level or parent plus one, and never
                // taken from the input.
                CSQLManager.MakeParm(ref loDs, "CATEGORY_LEVEL", Enumerators.DBManager.DataTypes.Number, 
                    lnCategoryLevel.ToString(),
                    Enumerators.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref loDs, "SL_NO", Enumerators.DBManager.DataTypes.Number, 
                    lnSerialNumber.ToString(),
                    Enumerators.DBManager.DBOperators.Equal);
                // Creator and last editor are both set to the current user, so a new row starts as
                // its own last edit.
                CSQLManager.MakeParm(ref loDs, "CREATED_BY", Enumerators.DBManager.DataTypes.Number,
                 moBaton.iUserId.ToString(),
                 Enumerators.DBManager.DBOperators.Equal);
                // Each timestamp comes from its own GetDate call at millisecond accuracy, so the
                // two values can differ slightly.
                CSQLManager.MakeParm(ref loDs, "CREATED_ON", Enumerators.DBManager.DataTypes.Date,
                 loTools.GetDate(Enumerators.TimeAccuracy.MilliSeconds),
                 Enumerators.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref loDs, "LAST_EDITED_BY", Enumerators.DBManager.DataTypes.Number,
                 moBaton.iUserId.ToString(),
                 Enumerators.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref loDs, "LAST_EDITED_ON", Enumerators.DBManager.DataTypes.Date,
                 loTools.GetDate(Enumerators.TimeAccuracy.MilliSeconds),
                 Enumerators.DBManager.DBOperators.Equal);
                
                loSQLValues = new List<string>();
                // GetSQL builds a single statement for DEFECT_CATEGORY_MASTER from the collected
                // parameters, and ExecuteSQL takes it as a list.
                loSQLValues.Add(CSQLManager.GetSQL("DEFECT_CATEGORY_MASTER", loDs));
                if(loSQLValues.Count > 0)
                {
                    // A failed execution leaves loRtnCode at Failure and skips the write-back, log
                    // and level update.
                    if(loMgrSql.ExecuteSQL(loSQLValues) == Enumerators.ReturnCode.Success)
                    {
                        // The id is written back to the caller's object only after the row has
                        // been stored.
                        oDefectCategory.DEFECT_CATEGORY_ID = lnDefectCategoryID;
                        LogOperation(Enumerators.Masters.Operations.Created, (int)CMessages.Masters.AddDefectCategory,
                        lnDefectCategoryID, "Defect Category " + oDefectCategory.CATEGORY_CODE + " has been created.");
                        // The row is already inserted and logged by this point, so a failure here
                        // returns Failure while the new category stays in the table.
                        if(ManageDefectCategoryLevel(lnDefectCategoryID, Enumerators.Masters.Operations.Insert) !=
                        Enumerators.ReturnCode.Success)
                        {
                            return loRtnCode;
                        }
                        // Success is set only after both the insert and the level update succeed.
                        loRtnCode = Enumerators.ReturnCode.Success;
                    }
                }

            }
            catch (Exception ex)
            {
                loErrValues = new List<string>();
                loErrValues.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Enumerators.Modules.DefectManagement,
                        (int)CMessages.DefectManagement.ExceptionOccurred, loErrValues,
                        (int)CEnumerator.MessageType.Error),
                        "", CMessages.NOPARAMETER, CMessages.NOPARAMETER,
                        "", 1, null,
                        Enumerators.MessageType.Error, null, Enumerators.ReturnCode.Failure);
                return loRtnCode;
            }
            finally
            {
                loDiag.WrenchDiagnosis(Enumerators.DiagnosisTrigger.Exit);       // Diagnostics Exit;
                loDiag = null;
                loMgrSql = null;
                loTools = null;
                loDs = null;
                loErrValues = null;
                loSQLValues = null;
                loParentCategoryID = null;
                loDataSetForDecideSerialNumber = null;
            }
            // Reached when the insert or its follow-up did not return earlier, returning Success
            // or Failure as set above.
            return loRtnCode;
        }
    }
}
