/*
 * Builds and returns an empty DataSet whose seven tables describe the input expected when a
 * document is added: a main document table plus correspondence, recipient, custom property,
 * distribution option file, link and delink tables. Every column is created through
 * CTools.AddInputDataColumn, which receives the table by reference together with a column name, a
 * DB.DBManager.DataTypes value and further arguments. The local enumDataType carries the current
 * type from one call to the next until it is reassigned. One DataTable variable is reused, but
 * each table is a fresh instance added to the DataSet before the next is made, and PROCESS_ID
 * becomes the primary key of INPUT_MAIN once all tables exist.
 */
#region Namespaces

using System.Data;
using DB = Wrench_Shared.CEnumerator;
using Wrench_Utilities;
#endregion

namespace PelvaNix
{
    public partial class CDocument
    {
        /* #region: GetSchemaAddDocument */
        //Begin function: To return the schema for adding a document
        public DataSet GetSchemaAddDocument()
        {
            //-----------------------------------
            // Declare and initialize variables
            //-----------------------------------
            CDiagnostics oDiagnostics = new CDiagnostics(ref this.moBaton);
            // ds is created before the try so the return after the finally can reach it; there is
            // no catch block, so any exception thrown while building propagates to the caller and
            // the return is never reached.
            DataSet ds = new DataSet();
            // dt is declared outside the try because the finally block clears it; it starts null
            // and gets a new DataTable before each table is built.
            DataTable dt = null;
            // enumDataType keeps its last value between calls, so any AddInputDataColumn call
            // without an assignment just above it inherits whatever type was set earlier; moving a
            // call to another spot can silently change its column type.
            DB.DBManager.DataTypes enumDataType;
            //-----------------------------------
            try
            {
                // Trace the begining of the function
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.BEGINING_OF_FUNCTION);

                // Create a CTools object
                CTools oTools = new CTools(ref this.moBaton);

                #region Data Table

                //-----------------------------------------------------------------
                // Create INPUT_MAIN data table and add the columns [process_id and attributes]
                //-----------------------------------------------------------------
                dt = new DataTable();
                // Callers locate the tables by these names, and this literal is also looked up
                // again near the end of the method to set the primary key, so a rename must change
                // both places.
                dt.TableName = "INPUT_MAIN";
                // call this common function to add columns to data table for export service
                enumDataType = DB.DBManager.DataTypes.NUMBER;
                // PROCESS_ID passes false as the fourth argument, as it does in every table here,
                // while most of the columns that follow pass true.
                oTools.AddInputDataColumn(ref dt, "PROCESS_ID", enumDataType, false);

                // call this common function to add columns to data table
                oTools.AddInputDataColumn(ref dt, "DOC_TYPE", enumDataType, true);
                // GENO_KEY, like DOC_TYPE just above it, is numeric only because enumDataType
                // still holds the NUMBER set before PROCESS_ID.
                oTools.AddInputDataColumn(ref dt, "GENO_KEY", enumDataType, true);
                // From here DOC_NO and DOC_DESCRIPTION are text; the type flips again around the
                // sheet columns below.
                enumDataType = DB.DBManager.DataTypes.NVARCHAR;
                oTools.AddInputDataColumn(ref dt, "DOC_NO", enumDataType, true);
                oTools.AddInputDataColumn(ref dt, "DOC_DESCRIPTION", enumDataType, true);

                // SHEET_NO is text while NO_OF_SHEETS and SHEET_SIZE are numeric, so the variable
                // changes twice across these three adjacent columns.
                enumDataType = DB.DBManager.DataTypes.NVARCHAR;
                oTools.AddInputDataColumn(ref dt, "SHEET_NO", enumDataType, true);
                enumDataType = DB.DBManager.DataTypes.NUMBER;
                oTools.AddInputDataColumn(ref dt, "NO_OF_SHEETS", enumDataType, true);
                oTools.AddInputDataColumn(ref dt, "SHEET_SIZE", enumDataType, true);

                // ORDER_ID inherits NUMBER from the assignment made before NO_OF_SHEETS, and so do
                // the template and revision columns below it.
                oTools.AddInputDataColumn(ref dt, "ORDER_ID", enumDataType, true);

                oTools.AddInputDataColumn(ref dt, "TEMPLATE_ID", enumDataType, true);

                oTools.AddInputDataColumn(ref dt, "REV_SERIES_ID", enumDataType, true);

                // REV_NO_INDEX, USER_REV_SERIES_ID and USER_REV_NO_INDEX are still NUMBER through
                // that same earlier assignment.
                oTools.AddInputDataColumn(ref dt, "REV_NO_INDEX", enumDataType, true);

                oTools.AddInputDataColumn(ref dt, "USER_REV_SERIES_ID", enumDataType, true);

                oTools.AddInputDataColumn(ref dt, "USER_REV_NO_INDEX", enumDataType, true);


                // USER_REV_NO_VALUE is the only text column among the revision columns.
                enumDataType = DB.DBManager.DataTypes.NVARCHAR;
                oTools.AddInputDataColumn(ref dt, "USER_REV_NO_VALUE", enumDataType, true);

                // USER_REV_NO_STATUS uses the six-argument form, passing false as the fourth
                // argument plus false and the string "0"; GROUP_ID in the recipients table uses
                // the same form but with true as its fourth argument.
                enumDataType = DB.DBManager.DataTypes.NUMBER;
                //added on 07-01-2020  for DCR_WRENCH-280
                oTools.AddInputDataColumn(ref dt, "USER_REV_NO_STATUS", enumDataType, false, false, "0");
                ////end
                enumDataType = DB.DBManager.DataTypes.NVARCHAR;
                // LCS_CODE is text; the type returns to NUMBER for the two columns after it.
                oTools.AddInputDataColumn(ref dt, "LCS_CODE", enumDataType, true);


                enumDataType = DB.DBManager.DataTypes.NUMBER;
                oTools.AddInputDataColumn(ref dt, "AUTOCAD_SPACE", enumDataType, true);
                oTools.AddInputDataColumn(ref dt, "FILE_COMPOSITION", enumDataType, true);

                // END_OF_LIFE passes DATE inline instead of assigning enumDataType, so the
                // variable still holds NUMBER afterwards.
                oTools.AddInputDataColumn(ref dt, "END_OF_LIFE", DB.DBManager.DataTypes.DATE, true);


                enumDataType = DB.DBManager.DataTypes.NUMBER;
                oTools.AddInputDataColumn(ref dt, "DOC_WF_TEAM_ID", enumDataType, true);


                // FETCH_MODE also appears in the correspondence table; column names only have to
                // be distinct within one DataTable, not across the DataSet.
                oTools.AddInputDataColumn(ref dt, "FETCH_MODE", enumDataType, true);

                oTools.AddInputDataColumn(ref dt, "FETCH_OPTION", enumDataType, true);

                oTools.AddInputDataColumn(ref dt, "IS_RELEASED", enumDataType, true);

                enumDataType = DB.DBManager.DataTypes.NVARCHAR;
                // CLIENT_DOC_NO and VENDOR_DOC_NO both take NVARCHAR from the line above.
                oTools.AddInputDataColumn(ref dt, "CLIENT_DOC_NO", enumDataType, true);
                oTools.AddInputDataColumn(ref dt, "VENDOR_DOC_NO", enumDataType, true);

                enumDataType = DB.DBManager.DataTypes.NVARCHAR;
                oTools.AddInputDataColumn(ref dt, "INT_APPR_STATUS_CODE", enumDataType, true);

                enumDataType = DB.DBManager.DataTypes.NUMBER;
                // WRENCH_DOC_ID and IS_PHYSICAL_FILE_AVAILABLE are numeric.
                oTools.AddInputDataColumn(ref dt, "WRENCH_DOC_ID", enumDataType, true);

                enumDataType = DB.DBManager.DataTypes.NUMBER;
                oTools.AddInputDataColumn(ref dt, "IS_PHYSICAL_FILE_AVAILABLE", enumDataType, true);

                //For DCR_WRENCH-596
                enumDataType = DB.DBManager.DataTypes.NVARCHAR;
                // EXT_AGENCY_TRN_NO is text and its receipt date is DATE, each set through the
                // variable just before it.
                oTools.AddInputDataColumn(ref dt, "EXT_AGENCY_TRN_NO", enumDataType, true);

                enumDataType = DB.DBManager.DataTypes.DATE;
                oTools.AddInputDataColumn(ref dt, "EXT_AGENCY_TRN_RCPT_DATE", enumDataType, true);
                //end

                enumDataType = DB.DBManager.DataTypes.NUMBER;
                oTools.AddInputDataColumn(ref dt, "IS_DEPENDENT", enumDataType, true);
                // Passing NVARCHAR inline here leaves enumDataType at NUMBER, which is why
                // DOC_ORIGIN_TYPE on the next call is numeric even though it follows a text
                // column.
                oTools.AddInputDataColumn(ref dt, "TEMPLATE_FILE_NAME", DB.DBManager.DataTypes.NVARCHAR, true);

                //For streamline tags
                oTools.AddInputDataColumn(ref dt, "DOC_ORIGIN_TYPE", enumDataType, true);

                //For standard file upload service
                oTools.AddInputDataColumn(ref dt, "DOC_ORIGIN", DB.DBManager.DataTypes.NVARCHAR, true);
                // FILE_ID, AREACODE_ID, SYSTEM_ID, IS_ENCRYPTED, BULK_OPERATION_ID and
                // REGISTER_FILE take NUMBER through this variable, while the text columns between
                // them pass NVARCHAR inline and leave the variable untouched.
                enumDataType = DB.DBManager.DataTypes.NUMBER;
                // calling the common function oTools.AddInputDataColumn to add columns to data table   
                oTools.AddInputDataColumn(ref dt, "FILE_ID", enumDataType, true);
                oTools.AddInputDataColumn(ref dt, "AREACODE_ID", enumDataType, true);
                oTools.AddInputDataColumn(ref dt, "SYSTEM_ID", enumDataType, true);
                oTools.AddInputDataColumn(ref dt, "APR_REQ_CODE", DB.DBManager.DataTypes.NVARCHAR, true);
                oTools.AddInputDataColumn(ref dt, "FILE_URL", DB.DBManager.DataTypes.NVARCHAR, true);
                oTools.AddInputDataColumn(ref dt, "FILE_NAME", DB.DBManager.DataTypes.NVARCHAR, true);
                oTools.AddInputDataColumn(ref dt, "SOURCE_FILE_LOCATION", DB.DBManager.DataTypes.NVARCHAR, true);
                oTools.AddInputDataColumn(ref dt, "IS_ENCRYPTED", enumDataType, true);

                //Added for Auto approval
                oTools.AddInputDataColumn(ref dt, "BULK_OPERATION_ID", enumDataType, true);

                //end
                //For import and upload of external file format
                oTools.AddInputDataColumn(ref dt, "REGISTER_FILE", enumDataType, true);


                //For GeoLocation
                enumDataType = DB.DBManager.DataTypes.DECIMAL;
                // Latitude and longitude are DECIMAL, altitude is BINARY_DOUBLE and the location
                // name is NVARCHAR, each set through the variable.
                oTools.AddInputDataColumn(ref dt, "GPS_LATITUDE", enumDataType, true);
                oTools.AddInputDataColumn(ref dt, "GPS_LONGITUDE", enumDataType, true);
                enumDataType = DB.DBManager.DataTypes.BINARY_DOUBLE;
                oTools.AddInputDataColumn(ref dt, "GPS_ALTITUDE", enumDataType, true);
                enumDataType = DB.DBManager.DataTypes.NVARCHAR;
                oTools.AddInputDataColumn(ref dt, "GPS_LOCATION", enumDataType, true);

                enumDataType = DB.DBManager.DataTypes.NUMBER;
                // REVISION_STATUS is numeric and REVISED_ON passes DATE inline, finishing the main
                // table.
                oTools.AddInputDataColumn(ref dt, "REVISION_STATUS", enumDataType, true);
                oTools.AddInputDataColumn(ref dt, "REVISED_ON", DB.DBManager.DataTypes.DATE, true);

                // A DataTable can belong to only one DataSet, so after this Add each further table
                // must be a new instance rather than this one cleared and reused.
                ds.Tables.Add(dt);
                //-----------------------------------------------------------------
                #endregion
                #region Correspondence

                #region " INPUT_CORR "
                //For inward outward
                //-----------------------------------------------------------------
                // Create INPUT_CORR data table and add the columns 
                //( [process_id] and [corresspondence attributes] )
                //-----------------------------------------------------------------
                dt = new DataTable();
                // The region label says INPUT_CORR, but callers find this table by the name
                // INPUT_DOC_CORRESPONDENCE set here.
                dt.TableName = "INPUT_DOC_CORRESPONDENCE";
                // call this common function to add columns to data table for export service
                enumDataType = DB.DBManager.DataTypes.NUMBER;
                oTools.AddInputDataColumn(ref dt, "PROCESS_ID", enumDataType, false);

                // call this common function to add columns to data table
                enumDataType = DB.DBManager.DataTypes.NVARCHAR;
                // The four address columns share NVARCHAR from the assignment above.
                oTools.AddInputDataColumn(ref dt, "MAIL_FROM", enumDataType, true);
                oTools.AddInputDataColumn(ref dt, "MAIL_TO", enumDataType, true);
                oTools.AddInputDataColumn(ref dt, "MAIL_CC", enumDataType, true);
                oTools.AddInputDataColumn(ref dt, "MAIL_BCC", enumDataType, true);

                enumDataType = DB.DBManager.DataTypes.DATE;
                // Dates in this table such as MAIL_RECEIPT_DATE, LETTER_DATE and the reply dates
                // each get DATE through a separate assignment just before them.
                oTools.AddInputDataColumn(ref dt, "MAIL_RECEIPT_DATE", enumDataType, true);

                enumDataType = DB.DBManager.DataTypes.NVARCHAR;
                oTools.AddInputDataColumn(ref dt, "MAIL_SUBJECT", enumDataType, true);

                enumDataType = DB.DBManager.DataTypes.NVARCHAR;
                oTools.AddInputDataColumn(ref dt, "MAIL_BODY", enumDataType, true);

                enumDataType = DB.DBManager.DataTypes.NUMBER;
                // MAIL_DIRECTION and REPLY_REQUIRED are numeric.
                oTools.AddInputDataColumn(ref dt, "MAIL_DIRECTION", enumDataType, true);

                oTools.AddInputDataColumn(ref dt, "REPLY_REQUIRED", enumDataType, true);

                enumDataType = DB.DBManager.DataTypes.NVARCHAR;
                oTools.AddInputDataColumn(ref dt, "GROUP_CAPTION", enumDataType, true);

                enumDataType = DB.DBManager.DataTypes.DATE;
                oTools.AddInputDataColumn(ref dt, "EXPECTED_REPLY_RECEIPT_DATE", enumDataType, true);

                enumDataType = DB.DBManager.DataTypes.NVARCHAR;
                oTools.AddInputDataColumn(ref dt, "REPLAY_EXPECTED_FROM", enumDataType, true);

                enumDataType = DB.DBManager.DataTypes.DATE;
                oTools.AddInputDataColumn(ref dt, "LETTER_DATE", enumDataType, true);

                enumDataType = DB.DBManager.DataTypes.NVARCHAR;
                oTools.AddInputDataColumn(ref dt, "REPLY_RECEIVED_BY", enumDataType, true);

                enumDataType = DB.DBManager.DataTypes.DATE;
                oTools.AddInputDataColumn(ref dt, "CORR_ISSUE_DATE", enumDataType, true);

                enumDataType = DB.DBManager.DataTypes.DATE;
                oTools.AddInputDataColumn(ref dt, "CORR_RECEIPT_DATE", enumDataType, true);

                enumDataType = DB.DBManager.DataTypes.NVARCHAR;
                oTools.AddInputDataColumn(ref dt, "TO_BE_REPLIED_BY", enumDataType, true);

                enumDataType = DB.DBManager.DataTypes.DATE;
                oTools.AddInputDataColumn(ref dt, "EXPECTED_REPLY_DATE", enumDataType, true);

                enumDataType = DB.DBManager.DataTypes.NUMBER;
                // AGEING_DAYS_PRIORITY, CORR_MODE, CORR_SOURCE and IS_READ all share the NUMBER
                // set above.
                oTools.AddInputDataColumn(ref dt, "AGEING_DAYS_PRIORITY", enumDataType, true);
                oTools.AddInputDataColumn(ref dt, "CORR_MODE", enumDataType, true);
                oTools.AddInputDataColumn(ref dt, "CORR_SOURCE", enumDataType, true);
                oTools.AddInputDataColumn(ref dt, "IS_READ", enumDataType, true);

                enumDataType = DB.DBManager.DataTypes.NVARCHAR;
                // UNIQUE_MAIL_ID is the only text column between the two numeric groups.
                oTools.AddInputDataColumn(ref dt, "UNIQUE_MAIL_ID", enumDataType, true);

                enumDataType = DB.DBManager.DataTypes.NUMBER;
                oTools.AddInputDataColumn(ref dt, "FETCH_MAIL_INFO_ID", enumDataType, true);
                // TRACK_MAIL, IS_CONFIDENTIAL, FETCH_MODE and FOLLOWUP_STATUS continue the NUMBER
                // set for FETCH_MAIL_INFO_ID.
                oTools.AddInputDataColumn(ref dt, "TRACK_MAIL", enumDataType, true);
                oTools.AddInputDataColumn(ref dt, "IS_CONFIDENTIAL", enumDataType, true);
                oTools.AddInputDataColumn(ref dt, "FETCH_MODE", enumDataType, true);
                oTools.AddInputDataColumn(ref dt, "FOLLOWUP_STATUS", enumDataType, true);

                enumDataType = DB.DBManager.DataTypes.DATE;
                oTools.AddInputDataColumn(ref dt, "FOLLOWUP_DUE_DATE", enumDataType, true);

                enumDataType = DB.DBManager.DataTypes.NVARCHAR;
                // COMMENTS and SHORT_MESSAGE are text.
                oTools.AddInputDataColumn(ref dt, "COMMENTS", enumDataType, true);
                oTools.AddInputDataColumn(ref dt, "SHORT_MESSAGE", enumDataType, true);

                // ORIGINAL_FILE_ID passes NUMBER inline, so enumDataType is still NVARCHAR from
                // COMMENTS; the reassignment on the next line is what makes PARENT_CORR_ID
                // numeric.
                oTools.AddInputDataColumn(ref dt, "ORIGINAL_FILE_ID", DB.DBManager.DataTypes.NUMBER, true);

                enumDataType = DB.DBManager.DataTypes.NUMBER;
                oTools.AddInputDataColumn(ref dt, "PARENT_CORR_ID", enumDataType, true);
                oTools.AddInputDataColumn(ref dt, "CORR_GROUP_ID", enumDataType, true);

                // USE_DISTRIBUTION_OPTION takes NUMBER from the assignment before PARENT_CORR_ID.
                oTools.AddInputDataColumn(ref dt, "USE_DISTRIBUTION_OPTION", enumDataType, true);

                ds.Tables.Add(dt);
                //-----------------------------------------------------------------
                #endregion

                #region " INPUT_CORR_RECIPIENTS  "

                //-----------------------------------------------------------------
                // Create CORR_RECIPIENTS data table and add the columns ( [process_id] 
                // and [correspondence Recipients attributes] )
                //-----------------------------------------------------------------
                dt = new DataTable();
                // This table is registered as CORRESPONDENCE_RECIPIENTS, without the INPUT_ prefix
                // the region label suggests.
                dt.TableName = "CORRESPONDENCE_RECIPIENTS";
                // call this common function to add columns to data table for export service
                enumDataType = DB.DBManager.DataTypes.NUMBER;
                oTools.AddInputDataColumn(ref dt, "PROCESS_ID", enumDataType, false);

                // call this common function to add columns to data table
                oTools.AddInputDataColumn(ref dt, "RECIPIENTS_TYPE", enumDataType, false);

                enumDataType = DB.DBManager.DataTypes.NVARCHAR;
                // RECIPIENTS, RECIPIENTS_TYPE, RECIPIENTS_MODE and GROUP_TYPE pass false as the
                // fourth argument, while READ_STATUS passes true.
                oTools.AddInputDataColumn(ref dt, "RECIPIENTS", enumDataType, false);

                enumDataType = DB.DBManager.DataTypes.NUMBER;
                oTools.AddInputDataColumn(ref dt, "READ_STATUS", enumDataType, true);

                oTools.AddInputDataColumn(ref dt, "RECIPIENTS_MODE", enumDataType, false);

                oTools.AddInputDataColumn(ref dt, "GROUP_TYPE", enumDataType, false);

                // GROUP_ID uses the six-argument form, with the same trailing false and "0" as
                // USER_REV_NO_STATUS in the main table.
                oTools.AddInputDataColumn(ref dt, "GROUP_ID", enumDataType, true, false, "0");

                ds.Tables.Add(dt);
                //-----------------------------------------------------------------
                #endregion
                #region " INPUT_DOC_CUST_PROPERTY  "

                //-----------------------------------------------------------------
                // Create DOC_CUST_PROPERTY data table and add the columns ( [process_id] 
                // and [custom property attributes] )
                //-----------------------------------------------------------------
                dt = new DataTable();
                // Custom properties go into DOCUMENT_CUSTOM_PROPERTY.
                dt.TableName = "DOCUMENT_CUSTOM_PROPERTY";
                // call this common function to add columns to data table for export service
                enumDataType = DB.DBManager.DataTypes.NUMBER;
                oTools.AddInputDataColumn(ref dt, "PROCESS_ID", enumDataType, false);

                // call this common function to add columns to data table
                oTools.AddInputDataColumn(ref dt, "OBJECT_ID", enumDataType, false);
                // OBJECT_ID, OBJECT_TYPE and CHAR_FIELD pass false as the fourth argument;
                // CHAR_VALUE and LOV_ID pass true.
                oTools.AddInputDataColumn(ref dt, "OBJECT_TYPE", enumDataType, false);
                enumDataType = DB.DBManager.DataTypes.NVARCHAR;
                oTools.AddInputDataColumn(ref dt, "CHAR_FIELD", enumDataType, false);
                oTools.AddInputDataColumn(ref dt, "CHAR_VALUE", enumDataType, true);

                enumDataType = DB.DBManager.DataTypes.NUMBER;
                oTools.AddInputDataColumn(ref dt, "LOV_ID", enumDataType, true);

                ds.Tables.Add(dt);
                //-----------------------------------------------------------------
                #endregion
                #region " INPUT_CORR_DISTRIBUTION_OPTION_FILES  "

                //-----------------------------------------------------------------
                // Create INPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD data table and add the columns ( [process_id] 
                // and [distribution option file attributes] )
                //-----------------------------------------------------------------
                dt = null;
                // A new instance is needed here as well, because the previous table now belongs to
                // ds.
                dt = new DataTable();
                dt.TableName = "INPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD";
                // call this common function to add columns to data table for export service
                enumDataType = DB.DBManager.DataTypes.NUMBER;
                oTools.AddInputDataColumn(ref dt, "PROCESS_ID", enumDataType, false);

                // call this common function to add columns to data table
                oTools.AddInputDataColumn(ref dt, "DOC_TYPE", enumDataType, true);

                // DOC_TYPE, IDOC_ID, FILE_ID and IS_CHECKED are numeric; REMARKS passes NVARCHAR
                // inline.
                oTools.AddInputDataColumn(ref dt, "IDOC_ID", enumDataType, true);

                oTools.AddInputDataColumn(ref dt, "FILE_ID", enumDataType, true);

                oTools.AddInputDataColumn(ref dt, "IS_CHECKED", enumDataType, true);

                oTools.AddInputDataColumn(ref dt, "REMARKS", DB.DBManager.DataTypes.NVARCHAR, true);

                ds.Tables.Add(dt);
                //-----------------------------------------------------------------
                #endregion

                #region " INPUT_CORR_LINK  "
                dt = new DataTable();
                // The link and delink tables have identical columns, PROCESS_ID and CORR_ID, and
                // differ only by table name.
                dt.TableName = "INPUT_DOC_CORRESPONDENCE_LINK";
                // call this common function to add columns to data table
                enumDataType = DB.DBManager.DataTypes.NUMBER;
                oTools.AddInputDataColumn(ref dt, "PROCESS_ID", enumDataType, false);
                oTools.AddInputDataColumn(ref dt, "CORR_ID", enumDataType, false);

                ds.Tables.Add(dt);
                #endregion

                #region " INPUT_CORR_DELINK  "
                dt = new DataTable();
                // Table names must be unique within the DataSet; adding a second table with a name
                // already used would throw.
                dt.TableName = "INPUT_DOC_CORRESPONDENCE_DELINK";

                // call this common function to add columns to data table
                enumDataType = DB.DBManager.DataTypes.NUMBER;
                oTools.AddInputDataColumn(ref dt, "PROCESS_ID", enumDataType, false);
                oTools.AddInputDataColumn(ref dt, "CORR_ID", enumDataType, false);

                // After this last table is added, PROCESS_ID becomes the primary key of
                // INPUT_MAIN, which requires its values to be unique and non-null, so INPUT_MAIN
                // accepts only one row per PROCESS_ID, while the other tables have no key and can
                // hold several rows with the same PROCESS_ID.
                ds.Tables.Add(dt);
                #endregion

                #endregion
                //set primary key column  in the data table INPUT_MAIN
                ds.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { ds.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                //Trace the End of the function
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.END_OF_FUNCTION);
                // The end trace runs whether or not building succeeded, so BEGINING_OF_FUNCTION
                // and END_OF_FUNCTION always come in pairs.
                oDiagnostics = null;
                // Clearing dt does not affect the returned DataSet, which still references every
                // table added to it.
                dt = null;
            }
            // ds is returned only when every table and the primary key were built without an
            // exception.
            return ds;
        }//End function
    }
}
