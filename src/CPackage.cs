/*
 * Builds and checks the input DataSet used to create a package. GetSchemaCreatePackage returns an
 * empty four-table schema: INPUT_MAIN, an INPUT_PACKAGE_DOC_ADD table copied from
 * GetSchemaAttachPackageDocs, INPUT_PACKAGE_USERS_ADD and INPUT_TRANS_USERS.
 * ValidateDataCreatePackage checks a filled copy of that shape table by table against fixed column
 * lists and returns a ReturnCode. It also gathers every message into the shared baton. Both
 * methods log diagnosis enter and exit events around their work, using tool objects built from the
 * same baton.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;

// Exchange Web Services assembly
using Microsoft.Exchange.WebServices.Data;


using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CPackage
    {
        #region declare
        /// <summary>
        /// Shared context handed to every CDiagnostics and CTools instance this class creates.
        /// ValidateDataCreatePackage also appends its error messages to this object's Messages
        /// collection.
        /// </summary>
        private Wrench_Shared.CBaton moBaton;
        #endregion declare

        #region constructors
        /// <summary>
        /// The baton is taken by ref, but only the reference it holds at this moment is stored. If
        /// the caller later points its variable at a different baton, this instance keeps using the
        /// original.
        /// </summary>
        public CPackage(ref Wrench_Shared.CBaton roBaton)
        {
            moBaton = roBaton;
        }
        #endregion constructors

        #region public methods
        /// <summary>
        /// Returns an empty schema with no rows. Callers fill it in and pass it back for
        /// validation, so table and column names here must match the enum members
        /// ValidateDataCreatePackage builds its column lists from.
        /// </summary>
        public DataSet GetSchemaCreatePackage()
        {
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);

            DataSet oDSSchema = new DataSet();
            DataSet oAttachDocsDS = new DataSet();
            DataTable oTable = null;
            try
            {
                // Paired with the exit call in the finally block, so the exit event is logged even
                // if building a table throws.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ProcessMethodEnter);

                Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);
                oTable = new DataTable();
                oTable.TableName = "INPUT_MAIN";
                // PROCESS_ID is the one column present in all four tables. Here, as in each table,
                // it is the only column that passes false as the first flag after its data type.
                oTools.AddInputDataColumn(ref oTable, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oTable, "PACKAGE_NUMBER", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oTable, "PACKAGE_CATEGORY", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oTable, "DESCRIPTION", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oTable, "ORDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oTable, "PACKAGE_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oTable, "LEAD_REVIEWER", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oTable, "COMPLETION_DUE_ON", Wrench_Shared.CEnumerator.DBManager.DataTypes.TIMESTAMP, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oTable, "APPROVAL_DUE_ON", Wrench_Shared.CEnumerator.DBManager.DataTypes.TIMESTAMP, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oTable, "TRANS_CATEGORY", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oTable, "TRANS_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oTable, "LCS_CODE", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oTable, "TRANS_DESCRIPTION", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, true, false, null, null, null, false, false, 0);
                // The spelling TRANS_REAMARKS must stay as it is. Validation looks the column up
                // through CEnumerator.InputCreatePackage.TRANS_REAMARKS, so renaming one side
                // alone breaks the match.
                oTools.AddInputDataColumn(ref oTable, "TRANS_REAMARKS", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, true, false, null, null, null, false, false, 0);
                oDSSchema.Tables.Add(oTable);

                oAttachDocsDS = GetSchemaAttachPackageDocs();
                // A copy is required because a DataTable can belong to only one DataSet. Adding
                // the table still owned by oAttachDocsDS would throw an ArgumentException.
                oDSSchema.Tables.Add(oAttachDocsDS.Tables[CEnumerator.TableName.INPUT_PACKAGE_DOC_ADD.ToString()].Copy());

                oTable = new DataTable();
                oTable.TableName = "INPUT_PACKAGE_USERS_ADD";
                oTools.AddInputDataColumn(ref oTable, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oTable, "LOGIN_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oTable, "TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oTable, "SEQUENCE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oTable, "PLAN_FINISH_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.TIMESTAMP, true, false, null, null, null, false, false, 0);
                oDSSchema.Tables.Add(oTable);

                oTable = new DataTable();
                oTable.TableName = "INPUT_TRANS_USERS";
                oTools.AddInputDataColumn(ref oTable, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oTable, "LOGIN_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oTable, "TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, false, null, null, null, false, false, 0);
                oDSSchema.Tables.Add(oTable);

                // Setting the primary key also makes PROCESS_ID unique and non-null. INPUT_MAIN
                // therefore accepts at most one row per process ID, and adding a second row with
                // the same ID throws a ConstraintException.
                oDSSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDSSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ProcessMethodExit);
                oDiagnostics = null;
                oTable = null;
                oAttachDocsDS = null;
            }
            // This method has no catch block, so any exception thrown while building tables
            // reaches the caller after the exit diagnosis is logged.
            return oDSSchema;
        }
        #endregion public methods

        #region private methods
        /// <summary>
        /// Returns SucceededNoChangeMade when every table passes and Failed otherwise. Failures are
        /// reported through moBaton.Messages rather than thrown, because exceptions raised inside
        /// the method are caught below.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataCreatePackage(DataSet oDsInput)
        {
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);

            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.SucceededNoChangeMade;
            string sTableName = string.Empty;
            string sColumns = string.Empty;
            string sPKColumns = string.Empty;
            List<CMessage> oMessages = null;
            List<string> oParameters = null;
            // All four flags are assigned before the final check reads them, so their starting
            // values do not change the result.
            bool IsMainValid = false, IsPackageDocAddValid = true, IsPackageUsersAddValid = true, IsTransUsersValid = true;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ProcessMethodEnter);

                // This exception is caught by the method's own catch block. A null input therefore
                // yields Failed plus one error message built from the exception text, not an
                // exception for the caller.
                if (oDsInput == null)
                {
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.PELVANIX, 2, null, 1));
                }

                // Only the number of tables is checked here. Whether the expected table names
                // exist is left to ValidateInputDataTable.
                if (oDsInput.Tables.Count < 4)
                {
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_UTILITIES, 36, null, 1));
                }

                // One shared list is passed by ref to each ValidateInputDataTable call, so
                // messages from all four tables accumulate in it.
                oMessages = new List<CMessage>();
                Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

                sTableName = CEnumerator.TableName.INPUT_MAIN.ToString();
                // Columns are passed as one comma-and-space separated string. For example, the
                // first two parts produce "PROCESS_ID, PACKAGE_NUMBER".
                sColumns = CEnumerator.InputCreatePackage.PROCESS_ID.ToString()
                            + ", " + CEnumerator.InputCreatePackage.PACKAGE_NUMBER.ToString()
                            + ", " + CEnumerator.InputCreatePackage.PACKAGE_CATEGORY.ToString()
                            + ", " + CEnumerator.InputCreatePackage.DESCRIPTION.ToString()
                            + ", " + CEnumerator.InputCreatePackage.ORDER_ID.ToString()
                            + ", " + CEnumerator.InputCreatePackage.PACKAGE_TYPE.ToString()
                            + ", " + CEnumerator.InputCreatePackage.LEAD_REVIEWER.ToString()
                            + ", " + CEnumerator.InputCreatePackage.COMPLETION_DUE_ON.ToString()
                            + ", " + CEnumerator.InputCreatePackage.APPROVAL_DUE_ON.ToString()
                            + ", " + CEnumerator.InputCreatePackage.TRANS_CATEGORY.ToString()
                            + ", " + CEnumerator.InputCreatePackage.TRANS_TYPE.ToString()
                            + ", " + CEnumerator.InputCreatePackage.LCS_CODE.ToString()
                            + ", " + CEnumerator.InputCreatePackage.TRANS_DESCRIPTION.ToString()
                            + ", " + CEnumerator.InputCreatePackage.TRANS_REAMARKS.ToString();

                // This six-column key list for INPUT_MAIN is wider than the PROCESS_ID-only
                // primary key that GetSchemaCreatePackage sets on the same table.
                sPKColumns = CEnumerator.InputCreatePackage.PROCESS_ID.ToString()
                                + ", " + CEnumerator.InputCreatePackage.PACKAGE_NUMBER.ToString()
                                + ", " + CEnumerator.InputCreatePackage.PACKAGE_CATEGORY.ToString()
                                + ", " + CEnumerator.InputCreatePackage.ORDER_ID.ToString()
                                + ", " + CEnumerator.InputCreatePackage.PACKAGE_TYPE.ToString()
                                + ", " + CEnumerator.InputCreatePackage.COMPLETION_DUE_ON.ToString();

                IsMainValid = oTools.ValidateInputDataTable(CEnumerator.Modules.PELVANIX, ref oMessages, ref oDsInput, sTableName, sColumns, sPKColumns, null);

                sTableName = CEnumerator.TableName.INPUT_PACKAGE_DOC_ADD.ToString();
                sColumns = CEnumerator.InputAttachNewPackageDoc.PROCESS_ID.ToString()
                            + ", " + CEnumerator.InputAttachNewPackageDoc.IDOC_ID.ToString()
                            + ", " + CEnumerator.InputAttachNewPackageDoc.INT_REV_NO.ToString()
                            + ", " + CEnumerator.InputAttachNewPackageDoc.DOC_VERSION_NO.ToString();

                // The child tables pass an empty key list, unlike INPUT_MAIN.
                sPKColumns = string.Empty;

                IsPackageDocAddValid = oTools.ValidateInputDataTable(CEnumerator.Modules.PELVANIX, ref oMessages, ref oDsInput, sTableName, sColumns, sPKColumns, null);

                sTableName = CEnumerator.TableName.INPUT_PACKAGE_USERS_ADD.ToString();
                sColumns = CEnumerator.InputAddPackageUsers.PROCESS_ID.ToString()
                            + ", " + CEnumerator.InputAddPackageUsers.LOGIN_NAME.ToString()
                            + ", " + CEnumerator.InputAddPackageUsers.TYPE.ToString()
                            + ", " + CEnumerator.InputAddPackageUsers.SEQUENCE.ToString()
                            + ", " + CEnumerator.InputAddPackageUsers.PLAN_FINISH_DATE.ToString();

                sPKColumns = string.Empty;

                // Each table is validated unconditionally, so a failure in an earlier table does
                // not skip the later ones. One call can therefore report problems in all four
                // tables.
                IsPackageUsersAddValid = oTools.ValidateInputDataTable(CEnumerator.Modules.PELVANIX, ref oMessages, ref oDsInput, sTableName, sColumns, sPKColumns, null);

                sTableName = CEnumerator.TableName.INPUT_TRANS_USERS.ToString();
                sColumns = CEnumerator.InputCreateTransUsers.PROCESS_ID.ToString()
                            + ", " + CEnumerator.InputCreateTransUsers.LOGIN_NAME.ToString()
                            + ", " + CEnumerator.InputCreateTransUsers.TYPE.ToString();


                sPKColumns = string.Empty;

                // INPUT_TRANS_USERS is checked for only three columns, matching the three columns
                // its schema defines.
                IsTransUsersValid = oTools.ValidateInputDataTable(CEnumerator.Modules.PELVANIX, ref oMessages, ref oDsInput, sTableName, sColumns, sPKColumns, null);


                // A single invalid table is enough to fail the whole input. For example, if main
                // and users pass but document rows fail, the result is Failed.
                if (!IsMainValid || !IsPackageDocAddValid || !IsPackageUsersAddValid || !IsTransUsersValid)
                {
                    oReturnCode = CEnumerator.ReturnCode.Failed;
                }

            }
            catch (Exception ex)
            {
                // Any exception, including the two explicit throws above, is converted into Failed
                // plus one ERROR message that carries the exception text as its parameter.
                oReturnCode = CEnumerator.ReturnCode.Failed;
                oParameters = new List<string>();
                oParameters.Add(ex.Message);

                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.PELVANIX, 1, oParameters, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.Failed, null);

            }
            finally
            {
                // This runs after the catch, so a catch message is added to the baton before any
                // per-table messages. Per-table messages collected before an exception are still
                // kept.
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ProcessMethodExit);
                oDiagnostics = null;
                sTableName = null;
                sColumns = null;
                sPKColumns = null;
                oMessages = null;
                oParameters = null;
            }

            // The return code is the only result. Callers must read moBaton.Messages to learn why
            // validation failed.
            return oReturnCode;
        }


        #endregion private methods

    }
}
