/*
 * Moves older mail settings into the mail-mapping scheme and fills in related setup tables, all in
 * one call to ManageOldData. It reads team-level and stage-level mail settings and turns each
 * source row into six mapping requests for AddMailMappingDetails. Each rejected request is
 * recorded in TEMP_MAIL_MAPPING_FAILURE. It then checks the rows of WF_OBJECT_CONFIG_MAIL with
 * ValidateMailMapping and logs the failures both to that table and through query template 2013.
 * Finally it runs fixed T-SQL scripts that fill MAPPING_MASTER from the custom characteristic
 * tables and copy per-user settings from USER_CACHE and MESSAGE_SETTING into CACHE_DETAILS. An
 * exception stops the remaining steps and is reported as a message on moBaton instead of being
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using System.Diagnostics;
using System.Web;
using Wrench_Shared;
using CEnumerator = Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CUtility
    {
        /// <summary>
        /// Runs the whole migration in a fixed order and returns nothing, so the outcome shows only
        /// in the database and in moBaton.Messages. Every step uses the one oDBManager. Later steps
        /// still run when earlier ones record failures, but an exception skips everything after it.
        /// On a second run, the MAPPING_MASTER and CACHE_DETAILS inserts check NOT EXISTS first,
        /// and the failure table is cleared before it is refilled, so those rows are not
        /// duplicated. What AddMailMappingDetails does with repeated requests is up to that method.
        /// </summary>
        public void ManageOldData()
        {
            // The diagnostics helper shares moBaton by reference and brackets the run with the IN
            // and OUT triggers.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CDBManager oDBManager = null;
            DataSet oDataSet = new DataSet();
            DataSet oDataSet2;
            // Holds rejected mapping requests. In the first phase, table 0 holds failures from
            // WF_TEAM_MAIL rows and table 1 holds failures from WF_TEAM_STAGE_DET rows, following
            // the index of the source query. The second phase replaces it with a single, wider
            // table.
            DataSet oFailData = new DataSet();
            DataSet _oDS = null;
            DataRow _oDataRow = null;
            DataRow _oDataRowF = null;
            List<string> loSQLList = new List<string>();
            List<string> loMsgParams;
            List<string> loSQLParams = new List<string>();
            List<string> loSQLParams2 = new List<string>();
            List<string> _oListR = new List<string>();
            // Statements built from query template 2013, one per failed WF_OBJECT_CONFIG_MAIL row;
            // they run after the failure inserts.
            List<string> loSQLOldDataParams = new List<string>();
            List<string> loSQLDropSQLParams = new List<string>();
            List<string> loSQLDropParams = null;
          
            try
            {

                // Paired with the BIZ_LOGIC_OUT call in finally, which runs on both the normal and
                // the exception path.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BIZ_LOGIC_IN);
                // Both failure tables share the seven mapping fields, so the insert loop further
                // down can treat them alike; only the FROM_TABLE value differs, chosen by table
                // index.
                oFailData.Tables.Add();
                oFailData.Tables[0].Columns.Add("WF_TEAM_ID");
                oFailData.Tables[0].Columns.Add("OBJECT_TYPE");
                oFailData.Tables[0].Columns.Add("SUBJECT");
                oFailData.Tables[0].Columns.Add("MESSAGE");
                oFailData.Tables[0].Columns.Add("SOURCE_STAGE_ID");
                oFailData.Tables[0].Columns.Add("DESTINATION_STAGE_ID");
                oFailData.Tables[0].Columns.Add("RESPONSE");

                oFailData.Tables.Add();
                oFailData.Tables[1].Columns.Add("WF_TEAM_ID");
                oFailData.Tables[1].Columns.Add("OBJECT_TYPE");
                oFailData.Tables[1].Columns.Add("SUBJECT");
                oFailData.Tables[1].Columns.Add("MESSAGE");
                oFailData.Tables[1].Columns.Add("SOURCE_STAGE_ID");
                oFailData.Tables[1].Columns.Add("DESTINATION_STAGE_ID");
                oFailData.Tables[1].Columns.Add("RESPONSE");
                // Query order matters here: the index of each result table is reused as the
                // failure table index and decides the FROM_TABLE label. WF_TEAM_MAIL is read with
                // SELECT *, so it must expose columns named WF_TEAM_ID, SUBJECT, MESSAGE,
                // SOURCE_STAGE_ID, DESTINATION_STAGE_ID and RESPONSE. A missing column throws when
                // the row is read and ends the whole run in the catch block.
                loSQLList.Add("SELECT * FROM WF_TEAM_MAIL");
                // Stage rows are reshaped to the same column names. The stage serves as both
                // source and destination, and RESPONSE is fixed at -1. Only stages with a custom
                // subject or message are taken.
                loSQLList.Add(@"SELECT WF_TEAM_ID,CUST_MAIL_SUB AS SUBJECT,CUST_MAIL_MESS AS MESSAGE,STAGE_ID AS SOURCE_STAGE_ID,
                           STAGE_ID AS DESTINATION_STAGE_ID,-1 AS RESPONSE 
                           FROM WF_TEAM_STAGE_DET WHERE CUST_MAIL_SUB IS NOT NULL OR CUST_MAIL_MESS IS NOT NULL");

                // _oListR collects status notes in this phase and is reused later as the
                // positional parameter list for template 2013.
                _oListR = new List<string>();

                oDBManager = new CDBManager(ref moBaton);
                // Both queries go in one call; the loop below expects one result table per query,
                // in list order.
                oDataSet = oDBManager.GetData(loSQLList, false);
                // An empty result is only noted in the local list and the run goes on. It skips
                // the mapping loop but still clears the failure table and moves on to the later
                // phases.
                if (oDataSet == null || oDataSet.Tables.Count <= 0)
                {                    
                    _oListR.Add("Existing data not found");                  
                }

              

                // The null check in the loop condition keeps a null result from throwing here.
                for (int i = 0; oDataSet != null && i < oDataSet.Tables.Count; i++)
                {

                    for (int _i = 0; _i < oDataSet.Tables[i].Rows.Count; _i++)
                    {
                        // Each source row is offered six times, once per mail trigger. Values 0 to
                        // 3 of _j are used directly as the object type, and 4 and 5 become
                        // STAGE_START and STAGE_END. Example: a result table with 3 rows gives 18
                        // calls to AddMailMappingDetails.
                        for (int _j = 0; _j < 6; _j++)
                        {
                            int _iMapType = 0;
                            if (_j == 0 || _j == 1 || _j == 2 || _j == 3)
                            {
                                _iMapType = _j;
                            }
                            else if (_j == 4)
                            {
                                _iMapType = (int)CEnumerator.MailTrigger.STAGE_START;
                            }
                            else if (_j == 5)
                            {
                                _iMapType = (int)CEnumerator.MailTrigger.STAGE_END;
                            }

                            _oDataRow = null;
                            _oDS = null;

                            _oDS = new DataSet();
                            // A fresh schema is fetched for each request, so INPUT_MAIN holds
                            // exactly one row when it is passed on. The empty DataSet created on
                            // the line above is replaced at once.
                            _oDS = GetSchemaMailMapping();

                            _oDataRow = _oDS.Tables["INPUT_MAIN"].NewRow();

                            // Both phases mark the request with ADD_MAIL_MAPPING as its
                            // PROCESS_ID.
                            _oDataRow["PROCESS_ID"] = (int)CEnumerator.Process.ADD_MAIL_MAPPING;
                            // Cells are copied with ToString, so a DBNull becomes an empty string
                            // rather than null.
                            _oDataRow["WF_TEAM_ID"] = oDataSet.Tables[i].Rows[_i]["WF_TEAM_ID"].ToString();
                            _oDataRow["OBJECT_TYPE"] = _iMapType;
                            _oDataRow["SUBJECT"] = oDataSet.Tables[i].Rows[_i]["SUBJECT"].ToString();
                            _oDataRow["MESSAGE"] = oDataSet.Tables[i].Rows[_i]["MESSAGE"].ToString();
                            _oDataRow["SOURCE_STAGE_ID"] = oDataSet.Tables[i].Rows[_i]["SOURCE_STAGE_ID"].ToString();
                            _oDataRow["DESTINATION_STAGE_ID"] = oDataSet.Tables[i].Rows[_i]["DESTINATION_STAGE_ID"].ToString();
                            _oDataRow["RESPONSE"] = oDataSet.Tables[i].Rows[_i]["RESPONSE"].ToString();
                            _oDS.Tables["INPUT_MAIN"].Rows.Add(_oDataRow);
                            // AcceptChanges marks the new row as unchanged before the data set is
                            // handed over.
                            _oDS.AcceptChanges();

                            // Any return code other than SUCCESS counts as a failure. The request
                            // is copied, with the object type that was tried, to the failure table
                            // of the same index, so one source row can yield up to six failure
                            // rows.
                            if (AddMailMappingDetails(_oDS) != CEnumerator.ReturnCode.SUCCESS)
                            {
                                _oListR.Add("Adding failed");
                                _oDataRowF = null;
                                _oDataRowF = oFailData.Tables[i].NewRow();
                                _oDataRowF["WF_TEAM_ID"] = oDataSet.Tables[i].Rows[_i]["WF_TEAM_ID"].ToString();
                                _oDataRowF["OBJECT_TYPE"] = _iMapType;
                                _oDataRowF["SUBJECT"] = oDataSet.Tables[i].Rows[_i]["SUBJECT"].ToString();
                                _oDataRowF["MESSAGE"] = oDataSet.Tables[i].Rows[_i]["MESSAGE"].ToString();
                                _oDataRowF["SOURCE_STAGE_ID"] = oDataSet.Tables[i].Rows[_i]["SOURCE_STAGE_ID"].ToString();
                                _oDataRowF["DESTINATION_STAGE_ID"] = oDataSet.Tables[i].Rows[_i]["DESTINATION_STAGE_ID"].ToString();
                                _oDataRowF["RESPONSE"] = oDataSet.Tables[i].Rows[_i]["RESPONSE"].ToString();
                                // Failure rows stay in memory until the loop after this one writes
                                // them out.
                                oFailData.Tables[i].Rows.Add(_oDataRowF);
                                oFailData.AcceptChanges();
                            }
                        }
                    }
                }


                // The failure table is emptied before the first-phase failures are written, so it
                // reflects only this run. The second phase then appends to it without clearing it
                // again.
                oDBManager.ExecuteSQL("DELETE FROM TEMP_MAIL_MAPPING_FAILURE");
                for (int i = 0; i < oFailData.Tables.Count; i++)
                {
                    for (int j = 0; j < oFailData.Tables[i].Rows.Count; j++)
                    {
                        _oDS = new DataSet();
                        // Each failure row becomes one parameter set. Text fields use NSTRING and
                        // ids use STRING, and the TEMP_MAIL_MAPPING_FAILURE template turns the set
                        // into one statement.
                        CSQLManager.MakeParm(ref _oDS, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.STRING, oFailData.Tables[i].Rows[j]["WF_TEAM_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        CSQLManager.MakeParm(ref _oDS, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.STRING, oFailData.Tables[i].Rows[j]["OBJECT_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        CSQLManager.MakeParm(ref _oDS, "SUBJECT", CEnumerator.DBManager.DataTypes.NSTRING, oFailData.Tables[i].Rows[j]["SUBJECT"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        CSQLManager.MakeParm(ref _oDS, "MESSAGE", CEnumerator.DBManager.DataTypes.NSTRING, oFailData.Tables[i].Rows[j]["MESSAGE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        CSQLManager.MakeParm(ref _oDS, "SOURCE_STAGE_ID", CEnumerator.DBManager.DataTypes.STRING, oFailData.Tables[i].Rows[j]["SOURCE_STAGE_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        CSQLManager.MakeParm(ref _oDS, "DESTINATION_STAGE_ID", CEnumerator.DBManager.DataTypes.STRING, oFailData.Tables[i].Rows[j]["DESTINATION_STAGE_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        CSQLManager.MakeParm(ref _oDS, "RESPONSE", CEnumerator.DBManager.DataTypes.STRING, oFailData.Tables[i].Rows[j]["RESPONSE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        // Table index 0 is the WF_TEAM_MAIL result and index 1 the
                        // WF_TEAM_STAGE_DET result, following the order of loSQLList.
                        if (i == 0)
                        {
                            CSQLManager.MakeParm(ref _oDS, "FROM_TABLE", CEnumerator.DBManager.DataTypes.NSTRING, "WF_TEAM_MAIL", CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        }
                        else
                        {
                            CSQLManager.MakeParm(ref _oDS, "FROM_TABLE", CEnumerator.DBManager.DataTypes.NSTRING, "WF_TEAM_STAGE_DET", CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        }

                        // Statements are collected here and run together after both loops rather
                        // than one at a time.
                        loSQLParams2.Add(CSQLManager.GetSQL(CEnumerator.SQLList.TEMP_MAIL_MAPPING_FAILURE, _oDS));
                    }                    
                }

                oDBManager.ExecuteSQL(loSQLParams2);

                oDataSet2 = null;

                oDataSet2 = new DataSet();
                int _iObjType = -1;
                // The second source is processed only when it returns at least one row; otherwise
                // the run jumps to the MAPPING_MASTER scripts.
                oDataSet2 = oDBManager.GetData("SELECT * FROM WF_OBJECT_CONFIG_MAIL",false);
                if (oDataSet2 != null && oDataSet2.Tables.Count > 0 && oDataSet2.Tables[0].Rows.Count > 0)
                {

                    _oDS = GetSchemaMailMapping();

                    // The first-phase failures are already written, so the set is rebuilt with one
                    // table and three extra columns. OBJECT_TYPE_STRING keeps the raw object type
                    // text alongside the mapped number.
                    oFailData = null;
                    oFailData = new DataSet();
                    oFailData.Tables.Add();
                    oFailData.Tables[0].Columns.Add("WF_TEAM_ID");
                    oFailData.Tables[0].Columns.Add("OBJECT_TYPE");
                    oFailData.Tables[0].Columns.Add("SUBJECT");
                    oFailData.Tables[0].Columns.Add("MESSAGE");
                    oFailData.Tables[0].Columns.Add("SOURCE_STAGE_ID");
                    oFailData.Tables[0].Columns.Add("DESTINATION_STAGE_ID");
                    oFailData.Tables[0].Columns.Add("RESPONSE");
                    oFailData.Tables[0].Columns.Add("ATTACH_FILE");
                    oFailData.Tables[0].Columns.Add("REMINDER_DATE");
                    oFailData.Tables[0].Columns.Add("OBJECT_TYPE_STRING");

                    // Here each row produces one request, not six, because the object type comes
                    // from the stored type text instead of a fixed trigger list.
                    for (int i = 0; i < oDataSet2.Tables[0].Rows.Count; i++)
                    {

                        _oDataRow = null;
                        _oDS = null;

                        _oDS = new DataSet();
                        // As in the first phase, a fresh schema per row keeps exactly one
                        // INPUT_MAIN row in each request.
                        _oDS = GetSchemaMailMapping();

                        _oDataRow = _oDS.Tables["INPUT_MAIN"].NewRow();

                        _oDataRow["PROCESS_ID"] = (int)CEnumerator.Process.ADD_MAIL_MAPPING;
                        // OBJECT_ID fills the WF_TEAM_ID field, and MAIL_SUBJECT and MAIL_CONTENT
                        // fill the subject and message.
                        _oDataRow["WF_TEAM_ID"] = oDataSet2.Tables[0].Rows[i]["OBJECT_ID"].ToString();

                        // The stored object type text is turned into a number by
                        // GetNucleusObjectAgainstClientObject, called with -1 as its first
                        // argument; the same number is reused in the failure row.
                        _iObjType = GetNucleusObjectAgainstClientObject(-1, oDataSet2.Tables[0].Rows[i]["OBJECT_TYPE"].ToString());
                        _oDataRow["OBJECT_TYPE"] = _iObjType;

                        _oDataRow["SUBJECT"] = oDataSet2.Tables[0].Rows[i]["MAIL_SUBJECT"].ToString();
                        _oDataRow["MESSAGE"] = oDataSet2.Tables[0].Rows[i]["MAIL_CONTENT"].ToString();
                        _oDataRow["SOURCE_STAGE_ID"] = oDataSet2.Tables[0].Rows[i]["SOURCE_STAGE_ID"].ToString();
                        _oDataRow["DESTINATION_STAGE_ID"] = oDataSet2.Tables[0].Rows[i]["DESTINATION_STAGE_ID"].ToString();
                        _oDataRow["RESPONSE"] = oDataSet2.Tables[0].Rows[i]["RESPONSE"].ToString();
                        _oDS.Tables["INPUT_MAIN"].Rows.Add(_oDataRow);
                        _oDS.AcceptChanges();

                        // This phase calls only ValidateMailMapping, not AddMailMappingDetails.
                        // Rows that do not return SUCCESS are kept with their attachment, reminder
                        // date and raw type text for the failure logging below.
                        if (ValidateMailMapping(_oDS) != CEnumerator.ReturnCode.SUCCESS)
                        {
                            _oDataRowF = null;
                            _oDataRowF = oFailData.Tables[0].NewRow();
                            _oDataRowF["WF_TEAM_ID"] = oDataSet2.Tables[0].Rows[i]["OBJECT_ID"].ToString();
                            _oDataRowF["OBJECT_TYPE"] = _iObjType;
                            _oDataRowF["SUBJECT"] = oDataSet2.Tables[0].Rows[i]["MAIL_SUBJECT"].ToString();
                            _oDataRowF["MESSAGE"] = oDataSet2.Tables[0].Rows[i]["MAIL_CONTENT"].ToString();
                            _oDataRowF["SOURCE_STAGE_ID"] = oDataSet2.Tables[0].Rows[i]["SOURCE_STAGE_ID"].ToString();
                            _oDataRowF["DESTINATION_STAGE_ID"] = oDataSet2.Tables[0].Rows[i]["DESTINATION_STAGE_ID"].ToString();
                            _oDataRowF["RESPONSE"] = oDataSet2.Tables[0].Rows[i]["RESPONSE"].ToString();
                            _oDataRowF["ATTACH_FILE"] = oDataSet2.Tables[0].Rows[i]["ATTACH_FILE"].ToString();
                            _oDataRowF["REMINDER_DATE"] = oDataSet2.Tables[0].Rows[i]["REMINDER_DATE"].ToString();
                            _oDataRowF["OBJECT_TYPE_STRING"] = oDataSet2.Tables[0].Rows[i]["OBJECT_TYPE"].ToString();
                            oFailData.Tables[0].Rows.Add(_oDataRowF);
                            oFailData.AcceptChanges();
                        }
                    }

                    // Fresh lists are needed because loSQLParams2 still holds the first-phase
                    // statements, which have already been executed and would otherwise run again.
                    loSQLParams2 = new List<string>();
                    loSQLParams = new List<string>();

                    loSQLOldDataParams = new List<string>();
                    // Nothing is built when every row passed validation, and the two ExecuteSQL
                    // calls below then receive empty lists.
                    if (oFailData.Tables[0].Rows.Count > 0)
                    {
                        for (int j = 0; j < oFailData.Tables[0].Rows.Count; j++)
                        {
                            _oDS = new DataSet();
                            CSQLManager.MakeParm(ref _oDS, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.STRING, oFailData.Tables[0].Rows[j]["WF_TEAM_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            CSQLManager.MakeParm(ref _oDS, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.STRING, oFailData.Tables[0].Rows[j]["OBJECT_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            CSQLManager.MakeParm(ref _oDS, "SUBJECT", CEnumerator.DBManager.DataTypes.NSTRING, oFailData.Tables[0].Rows[j]["SUBJECT"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            CSQLManager.MakeParm(ref _oDS, "MESSAGE", CEnumerator.DBManager.DataTypes.NSTRING, oFailData.Tables[0].Rows[j]["MESSAGE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            CSQLManager.MakeParm(ref _oDS, "SOURCE_STAGE_ID", CEnumerator.DBManager.DataTypes.STRING, oFailData.Tables[0].Rows[j]["SOURCE_STAGE_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            CSQLManager.MakeParm(ref _oDS, "DESTINATION_STAGE_ID", CEnumerator.DBManager.DataTypes.STRING, oFailData.Tables[0].Rows[j]["DESTINATION_STAGE_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            CSQLManager.MakeParm(ref _oDS, "RESPONSE", CEnumerator.DBManager.DataTypes.STRING, oFailData.Tables[0].Rows[j]["RESPONSE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            // These failures are labelled with their own source table. Unlike the
                            // first phase, they carry the attachment and the reminder date, and
                            // the reminder date is sent as DATE.
                            CSQLManager.MakeParm(ref _oDS, "FROM_TABLE", CEnumerator.DBManager.DataTypes.NSTRING, "WF_OBJECT_CONFIG_MAIL", CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            CSQLManager.MakeParm(ref _oDS, "ATTACH_FILE", CEnumerator.DBManager.DataTypes.STRING, oFailData.Tables[0].Rows[j]["ATTACH_FILE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            CSQLManager.MakeParm(ref _oDS, "REMINDER_DATE", CEnumerator.DBManager.DataTypes.DATE, oFailData.Tables[0].Rows[j]["REMINDER_DATE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);

                            loSQLParams2.Add(CSQLManager.GetSQL(CEnumerator.SQLList.TEMP_MAIL_MAPPING_FAILURE, _oDS));



                            // A new list per row holds six positional values for template 2013:
                            // team id, raw object type text, source stage, destination stage,
                            // response and attachment. This order must match the template's
                            // placeholders, and the raw text is passed rather than the mapped
                            // number.
                            _oListR = new List<string>();
                            _oListR.Add(oFailData.Tables[0].Rows[j]["WF_TEAM_ID"].ToString());
                            _oListR.Add(oFailData.Tables[0].Rows[j]["OBJECT_TYPE_STRING"].ToString());
                            _oListR.Add(oFailData.Tables[0].Rows[j]["SOURCE_STAGE_ID"].ToString());
                            _oListR.Add(oFailData.Tables[0].Rows[j]["DESTINATION_STAGE_ID"].ToString());
                            _oListR.Add(oFailData.Tables[0].Rows[j]["RESPONSE"].ToString());
                            _oListR.Add(oFailData.Tables[0].Rows[j]["ATTACH_FILE"].ToString());
                            loSQLOldDataParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_DATA_COLLECTION, 2013, _oListR));
                        }

                    }
                    // The failure rows are written first, then the template 2013 statements, each
                    // list in its own call.
                    oDBManager.ExecuteSQL(loSQLParams2);
                    oDBManager.ExecuteSQL(loSQLOldDataParams);

                }
                loSQLDropSQLParams = new List<string>();
                // Each of the three scripts runs only when all four tables exist. It adds one
                // MAPPING_MASTER row per field of a custom characteristic whose class is linked to
                // OBJ_TYPE 0, skipping fields already mapped for the same OBJECT_TYPE. The three
                // scripts differ only in the OBJECT_TYPE they write and check, 0, 1 and 13; all of
                // them read classes linked to OBJ_TYPE 0.
                loSQLDropSQLParams.Add(@"IF  EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME='CUSTOM_OBJ_TYPE_CLASS_LINK')
                                BEGIN
	                                IF  EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME='CUSTOM_CLASS_CHAR_MSTR')
	                                BEGIN
		                                IF  EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME='CUSTOM_CHAR_MSTR')
	                                    BEGIN
			                                IF  EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME='MAPPING_MASTER')
			                                BEGIN
                                                SET IDENTITY_INSERT [dbo].[MAPPING_MASTER] OFF
                                                
				                                INSERT INTO MAPPING_MASTER(OBJECT_TYPE, FIELD_NAME, FIELD_NAME_DISPLAY, TABLE_NAME, TABLE_NAME_ALIAS)
				                                SELECT 0, C.FIELD_NAME, C.CHAR_NAME,'CUSTOM_OBJECT_CHAR_DETAILS', 'COCD'   FROM CUSTOM_CHAR_MSTR C
				                                WHERE	CHAR_ID IN(
								                                   SELECT	CHAR_ID FROM CUSTOM_CLASS_CHAR_MSTR 
								                                   WHERE	CLASS_ID IN(
												                                SELECT	DISTINCT CLASS_ID FROM CUSTOM_OBJ_TYPE_CLASS_LINK 
												                                WHERE	OBJ_TYPE IN(0)
												                                )
								                                   )
				                                AND NOT EXISTS(SELECT 1 FROM MAPPING_MASTER M WHERE M.FIELD_NAME = C.FIELD_NAME AND M.TABLE_NAME='CUSTOM_OBJECT_CHAR_DETAILS' 
							                                   AND M.OBJECT_TYPE=0)
			                                END	
	                                    END	
	                                END	
                                END	");
                // Same as the script above, but it writes OBJECT_TYPE 1 and checks for duplicates
                // against type 1.
                loSQLDropSQLParams.Add(@"IF  EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME='CUSTOM_OBJ_TYPE_CLASS_LINK')
                                BEGIN
	                                IF  EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME='CUSTOM_CLASS_CHAR_MSTR')
	                                BEGIN
		                                IF  EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME='CUSTOM_CHAR_MSTR')
	                                    BEGIN
			                                IF  EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME='MAPPING_MASTER')
			                                BEGIN
                                                SET IDENTITY_INSERT [dbo].[MAPPING_MASTER] OFF
                                                
				                                INSERT INTO MAPPING_MASTER(OBJECT_TYPE, FIELD_NAME, FIELD_NAME_DISPLAY, TABLE_NAME, TABLE_NAME_ALIAS)
				                                SELECT 1, C.FIELD_NAME, C.CHAR_NAME,'CUSTOM_OBJECT_CHAR_DETAILS', 'COCD'   FROM CUSTOM_CHAR_MSTR C
				                                WHERE	CHAR_ID IN(
								                                   SELECT	CHAR_ID FROM CUSTOM_CLASS_CHAR_MSTR 
								                                   WHERE	CLASS_ID IN(
												                                SELECT	DISTINCT CLASS_ID FROM CUSTOM_OBJ_TYPE_CLASS_LINK 
												                                WHERE	OBJ_TYPE IN(0)
												                                )
								                                   )
				                                AND NOT EXISTS(SELECT 1 FROM MAPPING_MASTER M WHERE M.FIELD_NAME = C.FIELD_NAME AND M.TABLE_NAME='CUSTOM_OBJECT_CHAR_DETAILS' 
							                                   AND M.OBJECT_TYPE=1)
			                                END	
	                                    END	
	                                END	
                                END");
                // Same again for OBJECT_TYPE 13.
                loSQLDropSQLParams.Add(@"IF  EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME='CUSTOM_OBJ_TYPE_CLASS_LINK')
                                BEGIN
	                                IF  EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME='CUSTOM_CLASS_CHAR_MSTR')
	                                BEGIN
		                                IF  EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME='CUSTOM_CHAR_MSTR')
	                                    BEGIN
			                                IF  EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME='MAPPING_MASTER')
			                                BEGIN
                                                SET IDENTITY_INSERT [dbo].[MAPPING_MASTER] OFF
                                                
				                                INSERT INTO MAPPING_MASTER(OBJECT_TYPE, FIELD_NAME, FIELD_NAME_DISPLAY, TABLE_NAME, TABLE_NAME_ALIAS)
				                                SELECT 13, C.FIELD_NAME, C.CHAR_NAME,'CUSTOM_OBJECT_CHAR_DETAILS', 'COCD'   FROM CUSTOM_CHAR_MSTR C
				                                WHERE	CHAR_ID IN(
								                                   SELECT	CHAR_ID FROM CUSTOM_CLASS_CHAR_MSTR 
								                                   WHERE	CLASS_ID IN(
												                                SELECT	DISTINCT CLASS_ID FROM CUSTOM_OBJ_TYPE_CLASS_LINK 
												                                WHERE	OBJ_TYPE IN(0)
												                                )
								                                   )
				                                AND NOT EXISTS(SELECT 1 FROM MAPPING_MASTER M WHERE M.FIELD_NAME = C.FIELD_NAME AND M.TABLE_NAME='CUSTOM_OBJECT_CHAR_DETAILS' 
			                                    AND M.OBJECT_TYPE=13)
			                                END	
	                                    END	
	                                END	
                                END	");

                // Because of the NOT EXISTS guards, these inserts add nothing on a later run for
                // fields that are already present.
                oDBManager.ExecuteSQL(loSQLDropSQLParams);

                loSQLDropParams = new List<string>();
                // The script creates a temporary procedure, runs it and drops it. It walks
                // USER_CACHE with a cursor and, for each row with a non-empty login, copies each
                // non-empty setting into CACHE_DETAILS under its own cache type (28 to 37, except
                // 31), unless the same login, type and value already exist. MAIL_DRAG_DROP is
                // tested as a number above 0 rather than as non-empty text. GO is a client batch
                // separator, not T-SQL, and CREATE PROCEDURE must start its own batch, so the text
                // works only if it is split at each GO before it reaches the server.
                loSQLDropParams.Add(@"IF  EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[HANDLE_USER_CACHE]') AND type in (N'P', N'PC'))
                                DROP PROCEDURE [dbo].[HANDLE_USER_CACHE]
                                GO

                                CREATE PROCEDURE [dbo].[HANDLE_USER_CACHE]
                                AS
                                BEGIN
                                DECLARE @MY_DOC_GENO_KEY NVARCHAR(MAX)
                                DECLARE @PROJECT_GENO_KEY NVARCHAR(MAX)
                                DECLARE @EXPLORER_GENO_KEY NVARCHAR(MAX)
                                DECLARE @SHOW_ALL_REVISIONS NVARCHAR(MAX)
                                DECLARE @HIDE_PRJ_HDR_DTLS NVARCHAR(MAX)
                                DECLARE @CHECK_OUT_MANAGER_HIDE NVARCHAR(MAX)
                                DECLARE @CHECK_IN_MANAGER_HIDE NVARCHAR(MAX)
                                DECLARE @CHECK_IN_KEEP_DOC_AS_CHECKOUT NVARCHAR(MAX)
                                DECLARE @MAIL_DRAG_DROP NVARCHAR(MAX)
                                DECLARE @LOGIN_NAME NVARCHAR(MAX) 


                                SET NOCOUNT ON

                                DECLARE DATA_CORRECTION_CURSOR CURSOR  FORWARD_ONLY FOR
                                SELECT  MY_DOC_GENO_KEY,PROJECT_GENO_KEY,EXPLORER_GENO_KEY,SHOW_ALL_REVISIONS,
                                HIDE_PRJ_HDR_DTLS,CHECK_OUT_MANAGER_HIDE,CHECK_IN_MANAGER_HIDE,
                                CHECK_IN_KEEP_DOC_AS_CHECKOUT,MAIL_DRAG_DROP,LOGIN_NAME
                                FROM USER_CACHE 

                                OPEN DATA_CORRECTION_CURSOR

                                FETCH NEXT FROM DATA_CORRECTION_CURSOR INTO @MY_DOC_GENO_KEY,@PROJECT_GENO_KEY,@EXPLORER_GENO_KEY,@SHOW_ALL_REVISIONS,
                                @HIDE_PRJ_HDR_DTLS,@CHECK_OUT_MANAGER_HIDE,@CHECK_IN_MANAGER_HIDE,@CHECK_IN_KEEP_DOC_AS_CHECKOUT,@MAIL_DRAG_DROP,@LOGIN_NAME

                                WHILE @@FETCH_STATUS = 0
                                BEGIN 
                                IF ISNULL(@MY_DOC_GENO_KEY,'') <> '' AND ISNULL(@LOGIN_NAME,'') <> '' AND NOT EXISTS (SELECT 1 FROM CACHE_DETAILS WHERE LOGIN_NAME = @LOGIN_NAME AND  CACHE_TYPE = 28 AND CACHE_VALUE = @MY_DOC_GENO_KEY)
                                INSERT INTO CACHE_DETAILS(LOGIN_NAME,CACHE_TYPE,CACHE_ITEM_TYPE,CACHE_ITEM_ID,CACHE_VALUE)VALUES(@LOGIN_NAME,28,0,'',@MY_DOC_GENO_KEY)
                                IF ISNULL(@PROJECT_GENO_KEY,'') <> '' AND ISNULL(@LOGIN_NAME,'') <> '' AND NOT EXISTS (SELECT 1 FROM CACHE_DETAILS WHERE LOGIN_NAME = @LOGIN_NAME AND  CACHE_TYPE = 29 AND CACHE_VALUE = @PROJECT_GENO_KEY)
                                INSERT INTO CACHE_DETAILS(LOGIN_NAME,CACHE_TYPE,CACHE_ITEM_TYPE,CACHE_ITEM_ID,CACHE_VALUE)VALUES(@LOGIN_NAME,29,0,'',@PROJECT_GENO_KEY)
                                IF ISNULL(@EXPLORER_GENO_KEY,'') <> '' AND ISNULL(@LOGIN_NAME,'') <> '' AND NOT EXISTS (SELECT 1 FROM CACHE_DETAILS WHERE LOGIN_NAME = @LOGIN_NAME AND  CACHE_TYPE = 30 AND CACHE_VALUE = @EXPLORER_GENO_KEY)
                                INSERT INTO CACHE_DETAILS(LOGIN_NAME,CACHE_TYPE,CACHE_ITEM_TYPE,CACHE_ITEM_ID,CACHE_VALUE)VALUES(@LOGIN_NAME,30,0,'',@EXPLORER_GENO_KEY)
                                IF ISNULL(@SHOW_ALL_REVISIONS,'') <> '' AND ISNULL(@LOGIN_NAME,'') <> '' AND NOT EXISTS (SELECT 1 FROM CACHE_DETAILS WHERE LOGIN_NAME = @LOGIN_NAME AND  CACHE_TYPE = 32 AND CACHE_VALUE = @SHOW_ALL_REVISIONS)
                                INSERT INTO CACHE_DETAILS(LOGIN_NAME,CACHE_TYPE,CACHE_ITEM_TYPE,CACHE_ITEM_ID,CACHE_VALUE)VALUES(@LOGIN_NAME,32,0,'',@SHOW_ALL_REVISIONS)
                                IF ISNULL(@HIDE_PRJ_HDR_DTLS,'') <> '' AND ISNULL(@LOGIN_NAME,'') <> '' AND NOT EXISTS (SELECT 1 FROM CACHE_DETAILS WHERE LOGIN_NAME = @LOGIN_NAME AND  CACHE_TYPE = 37 AND CACHE_VALUE = @HIDE_PRJ_HDR_DTLS)
                                INSERT INTO CACHE_DETAILS(LOGIN_NAME,CACHE_TYPE,CACHE_ITEM_TYPE,CACHE_ITEM_ID,CACHE_VALUE)VALUES(@LOGIN_NAME,37,0,'',@HIDE_PRJ_HDR_DTLS)
                                IF ISNULL(@CHECK_OUT_MANAGER_HIDE,'') <> '' AND ISNULL(@LOGIN_NAME,'') <> '' AND NOT EXISTS (SELECT 1 FROM CACHE_DETAILS WHERE LOGIN_NAME = @LOGIN_NAME AND  CACHE_TYPE = 33 AND CACHE_VALUE = @CHECK_OUT_MANAGER_HIDE)
                                INSERT INTO CACHE_DETAILS(LOGIN_NAME,CACHE_TYPE,CACHE_ITEM_TYPE,CACHE_ITEM_ID,CACHE_VALUE)VALUES(@LOGIN_NAME,33,0,'',@CHECK_OUT_MANAGER_HIDE)
                                IF ISNULL(@CHECK_IN_MANAGER_HIDE,'') <> '' AND ISNULL(@LOGIN_NAME,'') <> '' AND NOT EXISTS (SELECT 1 FROM CACHE_DETAILS WHERE LOGIN_NAME = @LOGIN_NAME AND  CACHE_TYPE = 34 AND CACHE_VALUE = @CHECK_IN_MANAGER_HIDE)
                                INSERT INTO CACHE_DETAILS(LOGIN_NAME,CACHE_TYPE,CACHE_ITEM_TYPE,CACHE_ITEM_ID,CACHE_VALUE)VALUES(@LOGIN_NAME,34,0,'',@CHECK_IN_MANAGER_HIDE)
                                IF ISNULL(@CHECK_IN_KEEP_DOC_AS_CHECKOUT,'') <> '' AND ISNULL(@LOGIN_NAME,'') <> '' AND NOT EXISTS (SELECT 1 FROM CACHE_DETAILS WHERE LOGIN_NAME = @LOGIN_NAME AND  CACHE_TYPE = 35 AND CACHE_VALUE = @CHECK_IN_KEEP_DOC_AS_CHECKOUT)
                                INSERT INTO CACHE_DETAILS(LOGIN_NAME,CACHE_TYPE,CACHE_ITEM_TYPE,CACHE_ITEM_ID,CACHE_VALUE)VALUES(@LOGIN_NAME,35,0,'',@CHECK_IN_KEEP_DOC_AS_CHECKOUT)
                                IF ISNULL(@MAIL_DRAG_DROP,0) > 0 AND ISNULL(@LOGIN_NAME,'') <> '' AND NOT EXISTS (SELECT 1 FROM CACHE_DETAILS WHERE LOGIN_NAME = @LOGIN_NAME AND  CACHE_TYPE = 36 AND CACHE_VALUE = @MAIL_DRAG_DROP)
                                INSERT INTO CACHE_DETAILS(LOGIN_NAME,CACHE_TYPE,CACHE_ITEM_TYPE,CACHE_ITEM_ID,CACHE_VALUE)VALUES(@LOGIN_NAME,36,0,'',@MAIL_DRAG_DROP)
		
		
                                FETCH NEXT FROM DATA_CORRECTION_CURSOR INTO @MY_DOC_GENO_KEY,@PROJECT_GENO_KEY,@EXPLORER_GENO_KEY,@SHOW_ALL_REVISIONS,
                                @HIDE_PRJ_HDR_DTLS,@CHECK_OUT_MANAGER_HIDE,@CHECK_IN_MANAGER_HIDE,@CHECK_IN_KEEP_DOC_AS_CHECKOUT,@MAIL_DRAG_DROP,@LOGIN_NAME

                                END

                                CLOSE DATA_CORRECTION_CURSOR
                                DEALLOCATE DATA_CORRECTION_CURSOR

                                END
                                GO
                                EXEC  HANDLE_USER_CACHE
                                GO
                                DROP PROCEDURE HANDLE_USER_CACHE
                                GO");
                // Same create, run and drop pattern for MESSAGE_SETTING, writing cache types 38 to
                // 42. Types 39, 41 and 42 are stored with CACHE_ITEM_TYPE 1 and a fixed label in
                // CACHE_ITEM_ID. Types 38 and 40 use 0 and an empty id, as every user-cache entry
                // above does. Existing rows with the same login, type and value are again skipped.
                loSQLDropParams.Add(@"IF  EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[HANDLE_MESSAGE_SETTINGS]') AND type in (N'P', N'PC'))
                                DROP PROCEDURE [dbo].[HANDLE_MESSAGE_SETTINGS]
                                GO

                                CREATE PROCEDURE [dbo].[HANDLE_MESSAGE_SETTINGS]
                                AS
                                BEGIN
                                DECLARE @DOUBLE_CLICK_OPERATION NVARCHAR(MAX)
                                DECLARE @INHERIT_DOC_PROPS NVARCHAR(MAX)
                                DECLARE @SEARCH_BOTH NVARCHAR(MAX)
                                DECLARE @TASK_CLIENT_VENDER_DUP NVARCHAR(MAX)
                                DECLARE @DOCUMENT_VIEW NVARCHAR(MAX)
                                DECLARE @LOGIN_NAME NVARCHAR(MAX)

                                SET NOCOUNT ON

                                DECLARE DATA_CORRECTION_CURSOR CURSOR  FORWARD_ONLY FOR
                                SELECT DOUBLE_CLICK_OPERATION,
                                INHERIT_DOC_PROPS,
                                SEARCH_BOTH,
                                TASK_CLIENT_VENDER_DUP,
                                DOCUMENT_VIEW,LOGIN_NAME FROM MESSAGE_SETTING

                                OPEN DATA_CORRECTION_CURSOR

                                FETCH NEXT FROM DATA_CORRECTION_CURSOR INTO @DOUBLE_CLICK_OPERATION, 
                                @INHERIT_DOC_PROPS,@SEARCH_BOTH,@TASK_CLIENT_VENDER_DUP,@DOCUMENT_VIEW,@LOGIN_NAME

                                WHILE @@FETCH_STATUS = 0
                                  BEGIN 
                                IF ISNULL(@DOUBLE_CLICK_OPERATION,'') <> '' AND ISNULL(@LOGIN_NAME,'') <> '' AND NOT EXISTS (SELECT 1 FROM CACHE_DETAILS WHERE LOGIN_NAME = @LOGIN_NAME AND  CACHE_TYPE = 38 AND CACHE_VALUE = @DOUBLE_CLICK_OPERATION)
		                                INSERT INTO CACHE_DETAILS(LOGIN_NAME,CACHE_TYPE,CACHE_ITEM_TYPE,CACHE_ITEM_ID,CACHE_VALUE)VALUES(@LOGIN_NAME,38,0,'',@DOUBLE_CLICK_OPERATION)
                                IF ISNULL(@INHERIT_DOC_PROPS,'') <> '' AND ISNULL(@LOGIN_NAME,'') <> '' AND NOT EXISTS (SELECT 1 FROM CACHE_DETAILS WHERE LOGIN_NAME = @LOGIN_NAME AND  CACHE_TYPE = 39 AND CACHE_VALUE = @INHERIT_DOC_PROPS)
		                                INSERT INTO CACHE_DETAILS(LOGIN_NAME,CACHE_TYPE,CACHE_ITEM_TYPE,CACHE_ITEM_ID,CACHE_VALUE)VALUES(@LOGIN_NAME,39,1,'Inherit Document properties',@INHERIT_DOC_PROPS)
                                IF ISNULL(@SEARCH_BOTH,'') <> '' AND ISNULL(@LOGIN_NAME,'') <> '' AND NOT EXISTS (SELECT 1 FROM CACHE_DETAILS WHERE LOGIN_NAME = @LOGIN_NAME AND  CACHE_TYPE = 40 AND CACHE_VALUE = @SEARCH_BOTH)
		                                INSERT INTO CACHE_DETAILS(LOGIN_NAME,CACHE_TYPE,CACHE_ITEM_TYPE,CACHE_ITEM_ID,CACHE_VALUE)VALUES(@LOGIN_NAME,40,0,'',@SEARCH_BOTH)
                                IF ISNULL(@TASK_CLIENT_VENDER_DUP,'') <> '' AND ISNULL(@LOGIN_NAME,'') <> '' AND NOT EXISTS (SELECT 1 FROM CACHE_DETAILS WHERE LOGIN_NAME = @LOGIN_NAME AND  CACHE_TYPE = 41 AND CACHE_VALUE = @TASK_CLIENT_VENDER_DUP)
		                                INSERT INTO CACHE_DETAILS(LOGIN_NAME,CACHE_TYPE,CACHE_ITEM_TYPE,CACHE_ITEM_ID,CACHE_VALUE)VALUES(@LOGIN_NAME,41,1,'Task Client Vendor Number Duplication',@TASK_CLIENT_VENDER_DUP)
                                IF ISNULL(@DOCUMENT_VIEW,'') <> '' AND ISNULL(@LOGIN_NAME,'') <> '' AND NOT EXISTS (SELECT 1 FROM CACHE_DETAILS WHERE LOGIN_NAME = @LOGIN_NAME AND  CACHE_TYPE = 42 AND CACHE_VALUE = @DOCUMENT_VIEW)
		                                INSERT INTO CACHE_DETAILS(LOGIN_NAME,CACHE_TYPE,CACHE_ITEM_TYPE,CACHE_ITEM_ID,CACHE_VALUE)VALUES(@LOGIN_NAME,42,1,'Document View',@DOCUMENT_VIEW)
		
		
                                FETCH NEXT FROM DATA_CORRECTION_CURSOR INTO @DOUBLE_CLICK_OPERATION, 
                                @INHERIT_DOC_PROPS,@SEARCH_BOTH,@TASK_CLIENT_VENDER_DUP,@DOCUMENT_VIEW,@LOGIN_NAME

                                END

                                CLOSE DATA_CORRECTION_CURSOR
                                DEALLOCATE DATA_CORRECTION_CURSOR

                                END
                                GO
                                EXEC  HANDLE_MESSAGE_SETTINGS
                                GO
                                DROP PROCEDURE HANDLE_MESSAGE_SETTINGS
                                GO

                                ");
                // Both cache scripts go in one call, after the MAPPING_MASTER inserts and after
                // all mail mapping work.
                oDBManager.ExecuteSQL(loSQLDropParams);
                return;
                }
            catch (Exception e)
            {
                // Any exception from a step ends the run. Its message text is wrapped in message 1
                // of the data collection module and added to moBaton.Messages instead of being
                // rethrown. This method does not roll back statements already executed, so a
                // partial run leaves the earlier steps in place.
                loMsgParams = new List<string>();
                loMsgParams.Add(e.Message);
             
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_DATA_COLLECTION, 1, loMsgParams));
                return;
            }
            finally
            {
                // Runs on every exit, including after the catch, so the diagnostics exit is always
                // logged. The assignments that follow only drop local references.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BIZ_LOGIC_OUT);
                oDiagnostics = null;
                oDBManager = null;
                oDataSet = null;
                _oDS = null;
                _oDataRow = null;
                _oDataRowF = null;
                loSQLList = null;
                loMsgParams = null;
                _oListR = null;
                oDataSet2 = null;
                loSQLParams2 = null;
                loSQLParams = null;
                loSQLDropSQLParams = null;
                loSQLDropParams = null;
            }
        }
    }
}
