using System.Web.Services;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using System.Data;
using System.DirectoryServices;
using System.Data.SqlClient;

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// Returns a new, row-less DataSet on each call, so callers can fill it without affecting
        /// other callers; any exception from the helpers propagates because there is no catch
        /// block, and the return is then never reached.
        /// </summary>
        public DataSet GetSchemaManageTranstype()
        {
            // Created before the try, so a failure in this constructor skips the finally block and
            // its RELEASE call; the shared moBaton field is passed by ref here and to CTools, so
            // either helper may replace the field's value.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Kept null until the try block runs, so the return at the end yields the built
            // DataSet only when every table was added without an exception.
            DataSet oTransTypes = null;
            DataTable dtInputMain = null;
            try
            {
                // Called inside the try so that the matching RELEASE in the finally block still
                // runs if this call or any later step throws.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.STORE);
                CTools Tools = new CTools(ref moBaton);
                oTransTypes = new DataSet();

                // The single dtInputMain variable is reused for every table; reassigning it does
                // not touch tables already added, because oTransTypes.Tables keeps its own
                // reference to each one.
                dtInputMain = new DataTable();
                dtInputMain.TableName = "INPUT_MAIN";
                Tools.AddInputDataColumn(ref dtInputMain, "PROCESS_ID");
                Tools.AddInputDataColumn(ref dtInputMain, "ORDER_ID");
                oTransTypes.Tables.Add(dtInputMain);
                // Clearing the variable does not remove the table from the DataSet; it only drops
                // this local reference before the next table is built.
                dtInputMain = null;

                // A new DataTable is needed for each entry because a DataTable can belong to only
                // one DataSet at a time.
                dtInputMain = new DataTable();
                dtInputMain.TableName = "ADD_TRANS_TYPE";
                // The two-argument form leaves the column's data type and trailing flag to the
                // helper's own defaults, as for every PROCESS_ID column in this method.
                Tools.AddInputDataColumn(ref dtInputMain, "PROCESS_ID");
                Tools.AddInputDataColumn(ref dtInputMain, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.STR);
                Tools.AddInputDataColumn(ref dtInputMain, "NUM_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.Integer);
                // default(CEnumerator.DBManager.DataTypes) passes the enum's zero value, so these
                // columns get whichever member has value 0, while explicitly typed columns such as
                // TRANS_TYPE_CODE get STR or Integer.
                Tools.AddInputDataColumn(ref dtInputMain, "REV_REQ_EXT_AGENCY_DOCS", default(CEnumerator.DBManager.DataTypes), true);
                Tools.AddInputDataColumn(ref dtInputMain, "IS_CLIENT_DOC_NO_MANDATORY", default(CEnumerator.DBManager.DataTypes), true);
                Tools.AddInputDataColumn(ref dtInputMain, "CONVERT_RPT_TO_PDF", default(CEnumerator.DBManager.DataTypes), true);
                Tools.AddInputDataColumn(ref dtInputMain, "START_SERIAL_NO", default(CEnumerator.DBManager.DataTypes), true);
                Tools.AddInputDataColumn(ref dtInputMain, "LAST_GENERATED_NO", CEnumerator.DBManager.DataTypes.STR, true);
                Tools.AddInputDataColumn(ref dtInputMain, "IS_LCS_MANDATORY", default(CEnumerator.DBManager.DataTypes), true);
                Tools.AddInputDataColumn(ref dtInputMain, "DISTR_OPTION", default(CEnumerator.DBManager.DataTypes), true);
                Tools.AddInputDataColumn(ref dtInputMain, "OVERRIDE_DISTR_OPTION", default(CEnumerator.DBManager.DataTypes), true);
                Tools.AddInputDataColumn(ref dtInputMain, "REQ_MAIL_ATTACH_DISTR_USERS", default(CEnumerator.DBManager.DataTypes), true);
                Tools.AddInputDataColumn(ref dtInputMain, "ROUTE_ON_RELEASE", default(CEnumerator.DBManager.DataTypes), true);
                Tools.AddInputDataColumn(ref dtInputMain, "AGING_DAYS", default(CEnumerator.DBManager.DataTypes), true);
                Tools.AddInputDataColumn(ref dtInputMain, "FILTER_RESOURCES", CEnumerator.DBManager.DataTypes.STR, true);
                Tools.AddInputDataColumn(ref dtInputMain, "ALLOW_MULT_TRANS_FOR_SAME_DOC_REV", default(CEnumerator.DBManager.DataTypes), true);
                Tools.AddInputDataColumn(ref dtInputMain, "SEND_MAILS_IN_BCC", default(CEnumerator.DBManager.DataTypes), true);
                // Declared Integer here but STR in UPDATE_TRANS_TYPE, as NUM_TEMPLATE_ID is; a
                // caller copying values between the add and update tables must convert them rather
                // than assume matching column types.
                Tools.AddInputDataColumn(ref dtInputMain, "REPORT_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.Integer, true);
                Tools.AddInputDataColumn(ref dtInputMain, "TRANS_CATEGORY", default(CEnumerator.DBManager.DataTypes), true);
                Tools.AddInputDataColumn(ref dtInputMain, "CAN_OVERRIDE_DISTRIBUTION_LIST", default(CEnumerator.DBManager.DataTypes), true);
                Tools.AddInputDataColumn(ref dtInputMain, "AUTOMATIC_LIVE_COMMENTS", default(CEnumerator.DBManager.DataTypes), true);
                Tools.AddInputDataColumn(ref dtInputMain, "REF_DOC_DET_IN_COVERSHEET", default(CEnumerator.DBManager.DataTypes), true);
                Tools.AddInputDataColumn(ref dtInputMain, "ASSIGN_TRANS_RECIPIENTS_TO_WF_STAGE", default(CEnumerator.DBManager.DataTypes), true);
                Tools.AddInputDataColumn(ref dtInputMain, "RELEASE_MAIL_MODE", default(CEnumerator.DBManager.DataTypes), true);
                Tools.AddInputDataColumn(ref dtInputMain, "IS_TRANS_REPORT_MANDATORY", default(CEnumerator.DBManager.DataTypes), true);
                Tools.AddInputDataColumn(ref dtInputMain, "AUTO_EXPIRE_TRANS_DISTRIBUTION_LINK", default(CEnumerator.DBManager.DataTypes), true);
                Tools.AddInputDataColumn(ref dtInputMain, "ALLOW_DOC_WITH_TRANS_LCS", default(CEnumerator.DBManager.DataTypes), true);
                Tools.AddInputDataColumn(ref dtInputMain, "ALLOW_DOC_WITH_SAME_LCS", default(CEnumerator.DBManager.DataTypes), true);
                Tools.AddInputDataColumn(ref dtInputMain, "USE_COMMON_EMAIL_ID_FOR_TRANSMITTAL_RELEASE", default(CEnumerator.DBManager.DataTypes), true);
                Tools.AddInputDataColumn(ref dtInputMain, "EMAIL_ADDRESS", CEnumerator.DBManager.DataTypes.STR, true);
                Tools.AddInputDataColumn(ref dtInputMain, "EMAIL_PWD", CEnumerator.DBManager.DataTypes.STR, true);
                Tools.AddInputDataColumn(ref dtInputMain, "ALLOW_TRANS_ACK_ONLY_TO_RECIPIENTS", default(CEnumerator.DBManager.DataTypes), true);
                Tools.AddInputDataColumn(ref dtInputMain, "ENABLE_OTP_AUTH_IN_TRANSMITTAL_DIST_LINK", default(CEnumerator.DBManager.DataTypes), true);
                Tools.AddInputDataColumn(ref dtInputMain, "WRENCH_XCHANGE_ENABLED", default(CEnumerator.DBManager.DataTypes), true);
                Tools.AddInputDataColumn(ref dtInputMain, "DISTRIBUTION_LINK_EXPIRY_DAYS", default(CEnumerator.DBManager.DataTypes), true);
                Tools.AddInputDataColumn(ref dtInputMain, "RESTRICT_TRANSMITTAL_VISIBLITY_TO_USER", default(CEnumerator.DBManager.DataTypes), true);
                oTransTypes.Tables.Add(dtInputMain);
                dtInputMain = null;

                // Holds the same 36 column names as ADD_TRANS_TYPE, in the same order, but mostly
                // passes STR where the add table passes the enum's zero value; FILTER_RESOURCES
                // goes the other way, STR in the add table and the zero value here.
                dtInputMain = new DataTable();
                dtInputMain.TableName = "UPDATE_TRANS_TYPE";
                Tools.AddInputDataColumn(ref dtInputMain, "PROCESS_ID");
                Tools.AddInputDataColumn(ref dtInputMain, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.STR);
                Tools.AddInputDataColumn(ref dtInputMain, "NUM_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.STR);
                Tools.AddInputDataColumn(ref dtInputMain, "REV_REQ_EXT_AGENCY_DOCS", CEnumerator.DBManager.DataTypes.STR, true);
                Tools.AddInputDataColumn(ref dtInputMain, "IS_CLIENT_DOC_NO_MANDATORY", CEnumerator.DBManager.DataTypes.STR, true);
                Tools.AddInputDataColumn(ref dtInputMain, "CONVERT_RPT_TO_PDF", CEnumerator.DBManager.DataTypes.STR, true);
                Tools.AddInputDataColumn(ref dtInputMain, "START_SERIAL_NO", CEnumerator.DBManager.DataTypes.STR, true);
                Tools.AddInputDataColumn(ref dtInputMain, "LAST_GENERATED_NO", CEnumerator.DBManager.DataTypes.STR, true);
                Tools.AddInputDataColumn(ref dtInputMain, "IS_LCS_MANDATORY", CEnumerator.DBManager.DataTypes.STR, true);
                Tools.AddInputDataColumn(ref dtInputMain, "DISTR_OPTION", CEnumerator.DBManager.DataTypes.STR, true);
                Tools.AddInputDataColumn(ref dtInputMain, "OVERRIDE_DISTR_OPTION", CEnumerator.DBManager.DataTypes.STR, true);
                Tools.AddInputDataColumn(ref dtInputMain, "REQ_MAIL_ATTACH_DISTR_USERS", CEnumerator.DBManager.DataTypes.STR, true);
                Tools.AddInputDataColumn(ref dtInputMain, "ROUTE_ON_RELEASE", CEnumerator.DBManager.DataTypes.STR, true);
                Tools.AddInputDataColumn(ref dtInputMain, "AGING_DAYS", CEnumerator.DBManager.DataTypes.STR, true);
                // One of the few columns whose type argument differs in the opposite direction
                // from its ADD_TRANS_TYPE counterpart, which passes STR for it.
                Tools.AddInputDataColumn(ref dtInputMain, "FILTER_RESOURCES", default(CEnumerator.DBManager.DataTypes), true);
                Tools.AddInputDataColumn(ref dtInputMain, "ALLOW_MULT_TRANS_FOR_SAME_DOC_REV", default(CEnumerator.DBManager.DataTypes), true);
                Tools.AddInputDataColumn(ref dtInputMain, "SEND_MAILS_IN_BCC", default(CEnumerator.DBManager.DataTypes), true);
                Tools.AddInputDataColumn(ref dtInputMain, "REPORT_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.STR, true);
                Tools.AddInputDataColumn(ref dtInputMain, "TRANS_CATEGORY", CEnumerator.DBManager.DataTypes.STR, true);
                Tools.AddInputDataColumn(ref dtInputMain, "CAN_OVERRIDE_DISTRIBUTION_LIST", CEnumerator.DBManager.DataTypes.STR, true);
                Tools.AddInputDataColumn(ref dtInputMain, "AUTOMATIC_LIVE_COMMENTS", default(CEnumerator.DBManager.DataTypes), true);
                Tools.AddInputDataColumn(ref dtInputMain, "REF_DOC_DET_IN_COVERSHEET", default(CEnumerator.DBManager.DataTypes), true);
                Tools.AddInputDataColumn(ref dtInputMain, "ASSIGN_TRANS_RECIPIENTS_TO_WF_STAGE", default(CEnumerator.DBManager.DataTypes), true);
                Tools.AddInputDataColumn(ref dtInputMain, "RELEASE_MAIL_MODE", CEnumerator.DBManager.DataTypes.STR, true);
                Tools.AddInputDataColumn(ref dtInputMain, "IS_TRANS_REPORT_MANDATORY", CEnumerator.DBManager.DataTypes.STR, true);
                Tools.AddInputDataColumn(ref dtInputMain, "AUTO_EXPIRE_TRANS_DISTRIBUTION_LINK", CEnumerator.DBManager.DataTypes.STR, true);
                Tools.AddInputDataColumn(ref dtInputMain, "ALLOW_DOC_WITH_TRANS_LCS", CEnumerator.DBManager.DataTypes.STR, true);
                Tools.AddInputDataColumn(ref dtInputMain, "ALLOW_DOC_WITH_SAME_LCS", CEnumerator.DBManager.DataTypes.STR, true);
                Tools.AddInputDataColumn(ref dtInputMain, "USE_COMMON_EMAIL_ID_FOR_TRANSMITTAL_RELEASE", default(CEnumerator.DBManager.DataTypes), true);
                Tools.AddInputDataColumn(ref dtInputMain, "EMAIL_ADDRESS", CEnumerator.DBManager.DataTypes.STR, true);
                Tools.AddInputDataColumn(ref dtInputMain, "EMAIL_PWD", CEnumerator.DBManager.DataTypes.STR, true);
                Tools.AddInputDataColumn(ref dtInputMain, "ALLOW_TRANS_ACK_ONLY_TO_RECIPIENTS", CEnumerator.DBManager.DataTypes.STR, true);
                Tools.AddInputDataColumn(ref dtInputMain, "ENABLE_OTP_AUTH_IN_TRANSMITTAL_DIST_LINK", CEnumerator.DBManager.DataTypes.STR, true);
                Tools.AddInputDataColumn(ref dtInputMain, "WRENCH_XCHANGE_ENABLED", CEnumerator.DBManager.DataTypes.STR, true);
                Tools.AddInputDataColumn(ref dtInputMain, "DISTRIBUTION_LINK_EXPIRY_DAYS", CEnumerator.DBManager.DataTypes.STR, true);
                Tools.AddInputDataColumn(ref dtInputMain, "RESTRICT_TRANSMITTAL_VISIBLITY_TO_USER", CEnumerator.DBManager.DataTypes.STR, true);
                oTransTypes.Tables.Add(dtInputMain);
                dtInputMain = null;

                dtInputMain = new DataTable();
                // Only PROCESS_ID and TRANS_TYPE_CODE are needed to pick the type to remove; the
                // earlier tables were followed by a null assignment, but the next line's
                // reassignment has the same effect on the local variable.
                dtInputMain.TableName = "REMOVE_TRANS_TYPE";
                Tools.AddInputDataColumn(ref dtInputMain, "PROCESS_ID");
                Tools.AddInputDataColumn(ref dtInputMain, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.STR);
                oTransTypes.Tables.Add(dtInputMain);

                // Links a transmittal type to a mail template for a given operation; OPERATION_ID
                // and MAIL_TMPL_ID use the helper's default type, while TRANS_TYPE_CODE is
                // explicitly STR.
                dtInputMain = new DataTable();
                dtInputMain.TableName = "ADD_TRANS_TYPE_MAIL_TMPL";
                Tools.AddInputDataColumn(ref dtInputMain, "PROCESS_ID");
                Tools.AddInputDataColumn(ref dtInputMain, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.STR);
                Tools.AddInputDataColumn(ref dtInputMain, "OPERATION_ID");
                Tools.AddInputDataColumn(ref dtInputMain, "MAIL_TMPL_ID");
                oTransTypes.Tables.Add(dtInputMain);

                dtInputMain = new DataTable();
                dtInputMain.TableName = "REMOVE_TRANS_TYPE_MAIL_TMPL";
                Tools.AddInputDataColumn(ref dtInputMain, "PROCESS_ID");
                // Removal of a mail template link is identified by ORDER_TRANS_TYPE_MAIL_TMPL_ID
                // alone rather than by the code and template pair used when adding.
                Tools.AddInputDataColumn(ref dtInputMain, "ORDER_TRANS_TYPE_MAIL_TMPL_ID");
                oTransTypes.Tables.Add(dtInputMain);

                dtInputMain = new DataTable();
                dtInputMain.TableName = "ADD_TRANS_AUTO_GEN_VALUES";
                Tools.AddInputDataColumn(ref dtInputMain, "PROCESS_ID");
                Tools.AddInputDataColumn(ref dtInputMain, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.STR);
                Tools.AddInputDataColumn(ref dtInputMain, "BLK_ID");
                Tools.AddInputDataColumn(ref dtInputMain, "START_SERIAL_NO");
                oTransTypes.Tables.Add(dtInputMain);

                dtInputMain = new DataTable();
                dtInputMain.TableName = "UPDATE_TRANS_AUTO_GEN_VALUES";
                Tools.AddInputDataColumn(ref dtInputMain, "PROCESS_ID");
                // Update carries only the reserve identifier and the new START_SERIAL_NO, not
                // TRANS_TYPE_CODE.
                Tools.AddInputDataColumn(ref dtInputMain, "BLK_RESERVE_ID");
                Tools.AddInputDataColumn(ref dtInputMain, "START_SERIAL_NO");
                oTransTypes.Tables.Add(dtInputMain);

                dtInputMain = new DataTable();
                dtInputMain.TableName = "REMOVE_TRANS_AUTO_GEN_VALUES";
                Tools.AddInputDataColumn(ref dtInputMain, "PROCESS_ID");
                Tools.AddInputDataColumn(ref dtInputMain, "BLK_RESERVE_ID");
                oTransTypes.Tables.Add(dtInputMain);

                dtInputMain = new DataTable();
                // NEED_REF_DOC is the only column beyond the code and DOC_TYPE; the remove table
                // below identifies the option by TRANS_TYPE_CODE and DOC_TYPE only.
                dtInputMain.TableName = "ADD_TRANS_DISTRIBUTION_OPTION";
                Tools.AddInputDataColumn(ref dtInputMain, "PROCESS_ID");
                Tools.AddInputDataColumn(ref dtInputMain, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.STR);
                Tools.AddInputDataColumn(ref dtInputMain, "DOC_TYPE");
                Tools.AddInputDataColumn(ref dtInputMain, "NEED_REF_DOC");
                oTransTypes.Tables.Add(dtInputMain);

                dtInputMain = new DataTable();
                dtInputMain.TableName = "REMOVE_TRANS_DISTRIBUTION_OPTION";
                Tools.AddInputDataColumn(ref dtInputMain, "PROCESS_ID");
                Tools.AddInputDataColumn(ref dtInputMain, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.STR);
                Tools.AddInputDataColumn(ref dtInputMain, "DOC_TYPE");
                oTransTypes.Tables.Add(dtInputMain);


                // Exchange origin links are added with the type code, but the remove table below
                // carries only ORIGIN_ID, so removal does not name a transmittal type.
                dtInputMain = new DataTable();
                dtInputMain.TableName = "ADD_TRANS_TYPE_EXCHANGE_ORIGIN";
                Tools.AddInputDataColumn(ref dtInputMain, "PROCESS_ID");
                Tools.AddInputDataColumn(ref dtInputMain, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.STR);
                Tools.AddInputDataColumn(ref dtInputMain, "ORIGIN_ID");
                oTransTypes.Tables.Add(dtInputMain);

                dtInputMain = new DataTable();
                dtInputMain.TableName = "REMOVE_TRANS_TYPE_EXCHANGE_ORIGIN";
                Tools.AddInputDataColumn(ref dtInputMain, "PROCESS_ID");
                Tools.AddInputDataColumn(ref dtInputMain, "ORIGIN_ID");
                oTransTypes.Tables.Add(dtInputMain);

                // Runs after all tables exist, and the indexer lookups depend on the INPUT_MAIN
                // name and PROCESS_ID column above; if either is renamed the lookup yields null
                // and this line throws. Setting the key makes PROCESS_ID unique and non-null, so
                // adding a second INPUT_MAIN row with PROCESS_ID 1 throws a ConstraintException,
                // while ADD_TRANS_TYPE may hold two rows with PROCESS_ID 1. No DataRelation is
                // declared, so the other tables match INPUT_MAIN by PROCESS_ID value only.
                oTransTypes.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oTransTypes.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
               
                // Always paired with the STORE call at the start of the try, whether the build
                // succeeds or throws.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.RELEASE);
                oDiag = null;
                // Drops only the local reference; the tables stay reachable through oTransTypes,
                // which is still returned on success.
                dtInputMain = null;
            }
            // Reached only when the try block completed, so the caller receives all 13 tables,
            // each without rows and with the key on INPUT_MAIN already set.
            return oTransTypes;
        }
    }
}
