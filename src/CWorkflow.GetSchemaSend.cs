/*
 * Builds empty, column-only DataSets that describe the input tables for eight workflow actions:
 * send, acknowledge, bypass, close route, complete, forward, hold and percentage update. Every
 * builder follows the same path. It opens a CDiagnostics scope on the shared moBaton with
 * eInLimits, then creates a CTools from that moBaton and adds typed columns to each new DataTable.
 * It adds each table to the DataSet and makes INPUT_MAIN's PROCESS_ID the primary key, then closes
 * the scope with eOutLimits in a finally block. No rows are added anywhere; callers receive only
 * the table layout.
 */
using System;
using System.Data;
using Wrench_Utilities;
using Wrench_Shared;

namespace PelvaNix
{
	public partial class CWorkflow
    {
		/// <summary>
		/// Returns the widest layout here, six tables: INPUT_MAIN, INPUT_STAGES, INPUT_RESOURCES,
		/// INPUT_ROBOS, INPUT_MAIL and INPUT_MAIL_BULK. The detail tables link back to INPUT_MAIN
		/// only through matching PROCESS_ID columns, or STAGE_ID for the bulk mail table. No
		/// DataRelation ties them, so the DataSet does not enforce those links.
		/// </summary>
		private System.Data.DataSet GetSchemaSend()
        {
            // The diagnostics object and the DataSet are created before the try. If either
            // constructor throws, the finally block never runs and no eOutLimits call is made.
            Wrench_Utilities.CDiagnostics diagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CTools mo_tools = null;
            System.Data.DataSet dataSet = new System.Data.DataSet();
            System.Data.DataTable dataTable;

            // Any exception from here on, including one from the eInLimits call itself, still
            // reaches the finally block's eOutLimits call.
            try
            {
                // Opens the diagnostic scope that the finally block closes with eOutLimits, so the
                // two calls bracket all schema building.
                diagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.eInLimits);

                // Initialize the tools object
                mo_tools = new Wrench_Utilities.CTools(ref moBaton);

                // A fresh DataTable is created for every table. A DataTable can belong to only one
                // DataSet, and each name must be unique within it. Adding the same object twice,
                // or a second "INPUT_MAIN", would throw.
                dataTable = new System.Data.DataTable();
                dataTable.TableName = "INPUT_MAIN";
                // dataTable is passed by ref, so CTools may replace the reference. The table is
                // added to the DataSet only after its last column so that whatever instance the
                // variable finally holds is the one stored. In every method, INPUT_MAIN's
                // PROCESS_ID is the only column given true for both flags, and it is also the
                // column made the primary key.
                mo_tools.AddInputDataColumn(ref dataTable, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, true, true);
                // RUN_ID, ROUTING_ID and ROUTING_SUB_ID are added with both flags false in every
                // INPUT_MAIN that has them, unlike the true/false pattern of most other columns.
                mo_tools.AddInputDataColumn(ref dataTable, "RUN_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, false, false);
                mo_tools.AddInputDataColumn(ref dataTable, "ROUTING_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, false, false);
                mo_tools.AddInputDataColumn(ref dataTable, "ROUTING_SUB_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, false, false);
                mo_tools.AddInputDataColumn(ref dataTable, "RESPONSE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, true, false);
                // Send's INPUT_MAIN carries RESPONSE_ID but no ROUTING_COMMENTS. Comments for a
                // send travel per stage in INPUT_STAGES.
                dataSet.Tables.Add(dataTable);

                dataTable = new System.Data.DataTable();
                dataTable.TableName = "INPUT_STAGES";
                // PROCESS_ID and STAGE_ID use the short call form with no flag arguments.
                // ROUTING_COMMENTS below does the same.
                mo_tools.AddInputDataColumn(ref dataTable, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric);
                mo_tools.AddInputDataColumn(ref dataTable, "STAGE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric);
                mo_tools.AddInputDataColumn(ref dataTable, "APPROVAL_OF_STAGE", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, true, false);
                mo_tools.AddInputDataColumn(ref dataTable, "STAGE_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, true, false);
                mo_tools.AddInputDataColumn(ref dataTable, "TASK_FOR_NEXT_STAGE", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtString, true, false);
                mo_tools.AddInputDataColumn(ref dataTable, "TASK_FOR_NEXT_STAGE_CC_USER", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtString, true, false);
                mo_tools.AddInputDataColumn(ref dataTable, "IS_FINAL_TRANSMITTAL", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, true, false);
                // Of the nine stage columns, APPROVAL_OF_STAGE, STAGE_TYPE, IS_FINAL_TRANSMITTAL
                // and RESPONSE appear only in this Send version. GetSchemaByPass builds
                // INPUT_STAGES without them.
                mo_tools.AddInputDataColumn(ref dataTable, "ROUTING_COMMENTS", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtString);
                mo_tools.AddInputDataColumn(ref dataTable, "RESPONSE", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, true, false);
                dataSet.Tables.Add(dataTable);

				dataTable = new System.Data.DataTable();
                dataTable.TableName = "INPUT_RESOURCES";
                // Resources are identified by PROCESS_ID, STAGE_ID and LOGIN_NAME. GetSchemaByPass
                // builds an identical column list.
                mo_tools.AddInputDataColumn(ref dataTable, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric);
                mo_tools.AddInputDataColumn(ref dataTable, "STAGE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric);
                mo_tools.AddInputDataColumn(ref dataTable, "LOGIN_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtString);
                mo_tools.AddInputDataColumn(ref dataTable, "RESOURCE_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, true, false);
				mo_tools.AddInputDataColumn(ref dataTable, "SEQUENCE", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, true, false);
                // PLAN_DATE is the only dbtDateTime3 column in Send's layout.
                mo_tools.AddInputDataColumn(ref dataTable, "PLAN_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtDateTime3, true, false);
				mo_tools.AddInputDataColumn(ref dataTable, "EXTERNAL_OPERATION_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, true, false);
                dataSet.Tables.Add(dataTable);

				// INPUT_ROBOS is a parameter list per ROBOS_ID, with PARAM_ID and PARAM_VAL
				// holding numeric and string parts. The same four columns appear in
				// GetSchemaByPass and GetSchemaComplete.
				dataTable = new System.Data.DataTable();
                dataTable.TableName = "INPUT_ROBOS";
                mo_tools.AddInputDataColumn(ref dataTable, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, true, false);
                mo_tools.AddInputDataColumn(ref dataTable, "ROBOS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, true, false);
                mo_tools.AddInputDataColumn(ref dataTable, "PARAM_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, true, false);
                mo_tools.AddInputDataColumn(ref dataTable, "PARAM_VAL", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtString, true, false);
                dataSet.Tables.Add(dataTable);

				// Per-process mail rows carry both PROCESS_ID and STAGE_ID.
				dataTable = new System.Data.DataTable();
                dataTable.TableName = "INPUT_MAIL";
                mo_tools.AddInputDataColumn(ref dataTable, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, true, false);
                mo_tools.AddInputDataColumn(ref dataTable, "MAIL_SUBJECT", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtString, true, false);
                mo_tools.AddInputDataColumn(ref dataTable, "MAIL_CONTENT", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtString, true, false);
                mo_tools.AddInputDataColumn(ref dataTable, "STAGE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, true, false);
                dataSet.Tables.Add(dataTable);


				// INPUT_MAIN is looked up by name, so this line depends on the table having been
				// added under exactly "INPUT_MAIN". Setting PrimaryKey in ADO.NET makes PROCESS_ID
				// unique and non-null. Adding two rows with PROCESS_ID 5 would raise a
				// ConstraintException, and Rows.Find(5) can locate a row. The tables are still
				// empty, so setting the key here cannot fail on existing data. It does not matter
				// that INPUT_MAIL_BULK is added afterwards.
				dataSet.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { dataSet.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

                // INPUT_MAIL_BULK has no PROCESS_ID. Its rows are keyed only by STAGE_ID, separate
                // from the per-process INPUT_MAIL table.
                dataTable = new System.Data.DataTable();
                dataTable.TableName = "INPUT_MAIL_BULK";
                mo_tools.AddInputDataColumn(ref dataTable, "STAGE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, true, false);
                mo_tools.AddInputDataColumn(ref dataTable, "MAIL_SUBJECT", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtString, true, false);
                mo_tools.AddInputDataColumn(ref dataTable, "MAIL_CONTENT", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtString, true, false);
                dataSet.Tables.Add(dataTable);


            }
            catch (Exception)
            {
                // A bare throw rethrows the caught exception with its original stack trace, after
                // the finally block has run.
                throw;
            }
            finally
            {
                // Runs on success and on failure, closing the scope opened by eInLimits.
                diagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.eOutLimits);
                // Clearing these locals does not touch dataSet. The tables already added stay
                // reachable through the returned DataSet even though dataTable is set to null.
                mo_tools = null;
                dataTable = null;
                diagnostics = null;
            }

            // If any step in the try threw, control never reaches here. The caller gets the
            // exception, not a partly built DataSet.
            return dataSet;
        }

        /// <summary>
        /// Builds a single INPUT_MAIN table of the routing identifiers plus ROUTING_COMMENTS.
        /// GetSchemaHold returns the same five columns.
        /// </summary>
        private System.Data.DataSet GetSchemaAcknowldge()
        {
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            System.Data.DataSet dataSet = new System.Data.DataSet();
            System.Data.DataTable dataTable;

            try
            {
                // Opens the diagnostic scope closed in the finally block. Unlike GetSchemaSend,
                // mo_tools here is local to the try, so the finally block has nothing of it to
                // clear.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.eInLimits);

				// Initialize the tools object
				Wrench_Utilities.CTools mo_tools = new Wrench_Utilities.CTools(ref moBaton);

                dataTable = new System.Data.DataTable();
                dataTable.TableName = "INPUT_MAIN";
                // PROCESS_ID goes first with both flags true, matching the column chosen as the
                // primary key below.
                mo_tools.AddInputDataColumn(ref dataTable, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, true, true);
                mo_tools.AddInputDataColumn(ref dataTable, "RUN_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, false, false);
                mo_tools.AddInputDataColumn(ref dataTable, "ROUTING_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, false, false);
                mo_tools.AddInputDataColumn(ref dataTable, "ROUTING_SUB_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, false, false);
                // ROUTING_COMMENTS uses the short form with no flags, like the stage and resource
                // identifiers in the larger schemas.
                mo_tools.AddInputDataColumn(ref dataTable, "ROUTING_COMMENTS", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtString);
                dataSet.Tables.Add(dataTable);

				// Same primary key rule as in GetSchemaSend: the name lookup must match the table
				// name set above, and PROCESS_ID becomes unique and non-null.
				dataSet.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { dataSet.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Runs whether or not the try succeeded. dataTable may still be unassigned if the
                // failure came early, but assigning null to it is always allowed.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.eOutLimits);
                oDiagnostics = null;
                dataTable = null;
            }

            return dataSet;
        }

        /// <summary>
        /// Returns the same six table names as GetSchemaSend with the same INPUT_MAIN,
        /// INPUT_RESOURCES, INPUT_ROBOS, INPUT_MAIL and INPUT_MAIL_BULK columns. Only INPUT_STAGES
        /// is narrower.
        /// </summary>
        private System.Data.DataSet GetSchemaByPass()
        {
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            System.Data.DataSet dataSet = new System.Data.DataSet();
            System.Data.DataTable dataTable;

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.eInLimits);

				// Initialize the tools object
				Wrench_Utilities.CTools mo_tools = new Wrench_Utilities.CTools(ref moBaton);

                dataTable = new System.Data.DataTable();
                dataTable.TableName = "INPUT_MAIN";
                // INPUT_MAIN here matches GetSchemaSend's: routing identifiers plus RESPONSE_ID,
                // with no ROUTING_COMMENTS column.
                mo_tools.AddInputDataColumn(ref dataTable, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, true, true);
                mo_tools.AddInputDataColumn(ref dataTable, "RUN_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, false, false);
                mo_tools.AddInputDataColumn(ref dataTable, "ROUTING_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, false, false);
                mo_tools.AddInputDataColumn(ref dataTable, "ROUTING_SUB_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, false, false);
                mo_tools.AddInputDataColumn(ref dataTable, "RESPONSE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, true, false);
                dataSet.Tables.Add(dataTable);

				dataTable = new System.Data.DataTable();
                dataTable.TableName = "INPUT_STAGES";
				// The bypass stage table keeps five columns: PROCESS_ID, STAGE_ID, the two task
				// strings and ROUTING_COMMENTS. It has no approval, stage-type, final-transmittal
				// or response columns.
				mo_tools.AddInputDataColumn(ref dataTable, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric);
                mo_tools.AddInputDataColumn(ref dataTable, "STAGE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric);
                mo_tools.AddInputDataColumn(ref dataTable, "TASK_FOR_NEXT_STAGE", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtString, true, false);
                mo_tools.AddInputDataColumn(ref dataTable, "TASK_FOR_NEXT_STAGE_CC_USER", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtString, true, false);
                mo_tools.AddInputDataColumn(ref dataTable, "ROUTING_COMMENTS", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtString);
                dataSet.Tables.Add(dataTable);

				dataTable = new System.Data.DataTable();
                dataTable.TableName = "INPUT_RESOURCES";
                // Column list identical to INPUT_RESOURCES in GetSchemaSend.
                mo_tools.AddInputDataColumn(ref dataTable, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric);
                mo_tools.AddInputDataColumn(ref dataTable, "STAGE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric);
                mo_tools.AddInputDataColumn(ref dataTable, "LOGIN_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtString);
                mo_tools.AddInputDataColumn(ref dataTable, "RESOURCE_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, true, false);
				mo_tools.AddInputDataColumn(ref dataTable, "SEQUENCE", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, true, false);
                mo_tools.AddInputDataColumn(ref dataTable, "PLAN_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtDateTime3, true, false);
				mo_tools.AddInputDataColumn(ref dataTable, "EXTERNAL_OPERATION_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, true, false);
                dataSet.Tables.Add(dataTable);

				dataTable = new System.Data.DataTable();
                dataTable.TableName = "INPUT_ROBOS";
                // Same parameter layout as INPUT_ROBOS in GetSchemaSend and GetSchemaComplete.
                mo_tools.AddInputDataColumn(ref dataTable, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, true, false);
                mo_tools.AddInputDataColumn(ref dataTable, "ROBOS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, true, false);
                mo_tools.AddInputDataColumn(ref dataTable, "PARAM_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, true, false);
                mo_tools.AddInputDataColumn(ref dataTable, "PARAM_VAL", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtString, true, false);
                dataSet.Tables.Add(dataTable);

				dataTable = new System.Data.DataTable();
                dataTable.TableName = "INPUT_MAIL";
                // Per-process mail, with STAGE_ID, as in GetSchemaSend.
                mo_tools.AddInputDataColumn(ref dataTable, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, true, false);
                mo_tools.AddInputDataColumn(ref dataTable, "MAIL_SUBJECT", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtString, true, false);
                mo_tools.AddInputDataColumn(ref dataTable, "MAIL_CONTENT", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtString, true, false);
                mo_tools.AddInputDataColumn(ref dataTable, "STAGE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, true, false);
                dataSet.Tables.Add(dataTable);

                dataTable = new System.Data.DataTable();
                dataTable.TableName = "INPUT_MAIL_BULK";
                // Stage-level bulk mail table with no PROCESS_ID, as in GetSchemaSend.
                mo_tools.AddInputDataColumn(ref dataTable, "STAGE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, true, false);
                mo_tools.AddInputDataColumn(ref dataTable, "MAIL_SUBJECT", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtString, true, false);
                mo_tools.AddInputDataColumn(ref dataTable, "MAIL_CONTENT", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtString, true, false);
                dataSet.Tables.Add(dataTable);

                // The key is set after all six tables are added. Only INPUT_MAIN's presence
                // matters, so moving this line earlier, after the first Tables.Add, would give the
                // same result.
                dataSet.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { dataSet.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Closes the diagnostic scope on both the normal and the exception path.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.eOutLimits);
                oDiagnostics = null;
                dataTable = null;
            }

            return dataSet;
        }

        /// <summary>
        /// Builds a single INPUT_MAIN table. It matches GetSchemaAcknowldge's five columns plus
        /// RESPONSE_ID at the end.
        /// </summary>
        private System.Data.DataSet GetSchemaCloseRoute()
        {
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            System.Data.DataSet dataSet = new System.Data.DataSet();
            System.Data.DataTable dataTable;

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.eInLimits);

				// Initialize the tools object
				Wrench_Utilities.CTools mo_tools = new Wrench_Utilities.CTools(ref moBaton);

                dataTable = new System.Data.DataTable();
                dataTable.TableName = "INPUT_MAIN";
                // Column order is PROCESS_ID, the three routing identifiers, ROUTING_COMMENTS,
                // then RESPONSE_ID.
                mo_tools.AddInputDataColumn(ref dataTable, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, true, true);
                mo_tools.AddInputDataColumn(ref dataTable, "RUN_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, false, false);
                mo_tools.AddInputDataColumn(ref dataTable, "ROUTING_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, false, false);
                mo_tools.AddInputDataColumn(ref dataTable, "ROUTING_SUB_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, false, false);
                mo_tools.AddInputDataColumn(ref dataTable, "ROUTING_COMMENTS", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtString);
                // RESPONSE_ID follows ROUTING_COMMENTS here, whereas in GetSchemaSend and
                // GetSchemaByPass it is the last of five columns with no comments column.
                mo_tools.AddInputDataColumn(ref dataTable, "RESPONSE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, true, false);
                dataSet.Tables.Add(dataTable);

				// PROCESS_ID becomes the unique, non-null primary key of INPUT_MAIN.
				dataSet.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { dataSet.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // The same cleanup as in the other builders, with the two assignments in the
                // opposite order, which has no effect.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.eOutLimits);
                dataTable = null;
                oDiagnostics = null;
            }

            return dataSet;
        }

        /// <summary>
        /// Returns INPUT_MAIN and INPUT_ROBOS, so a completion can carry robot parameters alongside
        /// its main row.
        /// </summary>
        private System.Data.DataSet GetSchemaComplete()
        {
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton); 
            System.Data.DataSet dataSet = new System.Data.DataSet();
            System.Data.DataTable dataTable;

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.eInLimits);

				// Initialize the tools object
				Wrench_Utilities.CTools mo_tools = new Wrench_Utilities.CTools(ref moBaton);

                dataTable = new System.Data.DataTable();
                dataTable.TableName = "INPUT_MAIN";
                mo_tools.AddInputDataColumn(ref dataTable, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, true, true);
                mo_tools.AddInputDataColumn(ref dataTable, "RUN_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, false, false);
                mo_tools.AddInputDataColumn(ref dataTable, "ROUTING_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, false, false);
                mo_tools.AddInputDataColumn(ref dataTable, "ROUTING_SUB_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, false, false);
                // NEED_RELEASED_OBJECT is the only column in the file added with an extra string
                // argument, "0", after the two flags.
                mo_tools.AddInputDataColumn(ref dataTable, "NEED_RELEASED_OBJECT", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, false, false, "0");
                mo_tools.AddInputDataColumn(ref dataTable, "ROUTING_COMMENTS", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtString);
                dataSet.Tables.Add(dataTable);

				dataTable = new System.Data.DataTable();
                dataTable.TableName = "INPUT_ROBOS";
                // Same four-column parameter layout as INPUT_ROBOS in GetSchemaSend and
                // GetSchemaByPass.
                mo_tools.AddInputDataColumn(ref dataTable, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, true, false);
                mo_tools.AddInputDataColumn(ref dataTable, "ROBOS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, true, false);
                mo_tools.AddInputDataColumn(ref dataTable, "PARAM_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, true, false);
                mo_tools.AddInputDataColumn(ref dataTable, "PARAM_VAL", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtString, true, false);
                dataSet.Tables.Add(dataTable);

				// Only INPUT_MAIN gets a primary key. INPUT_ROBOS has none, so several rows with
				// the same PROCESS_ID and ROBOS_ID are allowed.
				dataSet.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { dataSet.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Closes the diagnostic scope whether or not building succeeded.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.eOutLimits);
                oDiagnostics = null;
                dataTable = null;
            }

            return dataSet;
        }

		/// <summary>
		/// Returns INPUT_MAIN, INPUT_RESOURCES and INPUT_MAIL laid out for forwarding. INPUT_MAIN
		/// carries dates, a closure setting, a forward task and a purpose id. No table in this
		/// layout has a STAGE_ID column.
		/// </summary>
		private System.Data.DataSet GetSchemaForward()
        {
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            System.Data.DataSet dataSet = new System.Data.DataSet();
            System.Data.DataTable dataTable;

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.eInLimits);

				// Initialize the tools object
				Wrench_Utilities.CTools mo_tools = new Wrench_Utilities.CTools(ref moBaton);

                dataTable = new System.Data.DataTable();
                dataTable.TableName = "INPUT_MAIN";
                // INPUT_MAIN here is the widest of the file, with ten columns.
                mo_tools.AddInputDataColumn(ref dataTable, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, true, true);
                mo_tools.AddInputDataColumn(ref dataTable, "RUN_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, false, false);
                mo_tools.AddInputDataColumn(ref dataTable, "ROUTING_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, false, false);
                mo_tools.AddInputDataColumn(ref dataTable, "ROUTING_SUB_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, false, false);
                // ALERT_DATE and DUE_DATE are dbtDateTime3 columns, the same type used for
                // PLAN_DATE in the resource tables.
                mo_tools.AddInputDataColumn(ref dataTable, "ALERT_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtDateTime3, true, false);
                mo_tools.AddInputDataColumn(ref dataTable, "DUE_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtDateTime3, true, false);
                mo_tools.AddInputDataColumn(ref dataTable, "PROGRESS_AND_CLOSURE", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, true, false);
                mo_tools.AddInputDataColumn(ref dataTable, "ROUTING_COMMENTS", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtString);
                // TASK_FOR_FORWARD_USER and FORWARD_PURPOSE_ID appear only in this schema.
                mo_tools.AddInputDataColumn(ref dataTable, "TASK_FOR_FORWARD_USER", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtString, true, false);
                mo_tools.AddInputDataColumn(ref dataTable, "FORWARD_PURPOSE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, true, false);
                dataSet.Tables.Add(dataTable);

                // From here the columns are added through a second CTools built from the same
                // moBaton, replacing the reference from the start of the try.
                mo_tools = new Wrench_Utilities.CTools(ref moBaton);
                dataTable = new System.Data.DataTable();
                dataTable.TableName = "INPUT_RESOURCES";
                // The forward resource table identifies a resource by PROCESS_ID and LOGIN_NAME
                // alone, with CAN_FORWARD and PLAN_DATE as its other columns.
                mo_tools.AddInputDataColumn(ref dataTable, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric);
                mo_tools.AddInputDataColumn(ref dataTable, "LOGIN_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtString);
                mo_tools.AddInputDataColumn(ref dataTable, "CAN_FORWARD", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, true, false);
                mo_tools.AddInputDataColumn(ref dataTable, "PLAN_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtDateTime3, true, false);
                dataSet.Tables.Add(dataTable);

                // This INPUT_MAIL has only PROCESS_ID, MAIL_SUBJECT and MAIL_CONTENT, three
                // columns to the four in GetSchemaSend and GetSchemaByPass.
                dataTable = new System.Data.DataTable();
                dataTable.TableName = "INPUT_MAIL";
                mo_tools.AddInputDataColumn(ref dataTable, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, true, false);
                mo_tools.AddInputDataColumn(ref dataTable, "MAIL_SUBJECT", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtString, true, false);
                mo_tools.AddInputDataColumn(ref dataTable, "MAIL_CONTENT", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtString, true, false);
                dataSet.Tables.Add(dataTable);

                // Makes PROCESS_ID the unique, non-null key of INPUT_MAIN. The other two tables
                // are left without keys.
                dataSet.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { dataSet.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
			}
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Runs on both paths and closes the scope opened with eInLimits.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.eOutLimits);
                oDiagnostics = null;
                dataTable = null;
			}

            return dataSet;
        }

		/// <summary>
		/// Builds the same single five-column INPUT_MAIN as GetSchemaAcknowldge: routing
		/// identifiers and ROUTING_COMMENTS.
		/// </summary>
		private System.Data.DataSet GetSchemaHold()
        {
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton); 
            System.Data.DataSet dataSet = new System.Data.DataSet();
            System.Data.DataTable dataTable;

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.eInLimits);

				// Initialize the tools object
				Wrench_Utilities.CTools mo_tools = new Wrench_Utilities.CTools(ref moBaton);

                dataTable = new System.Data.DataTable();
                dataTable.TableName = "INPUT_MAIN";
                // The only column with both flags true is again PROCESS_ID, the one keyed below.
                mo_tools.AddInputDataColumn(ref dataTable, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, true, true);
                mo_tools.AddInputDataColumn(ref dataTable, "RUN_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, false, false);
                mo_tools.AddInputDataColumn(ref dataTable, "ROUTING_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, false, false);
                mo_tools.AddInputDataColumn(ref dataTable, "ROUTING_SUB_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, false, false);
                mo_tools.AddInputDataColumn(ref dataTable, "ROUTING_COMMENTS", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtString);
                dataSet.Tables.Add(dataTable);

				// PROCESS_ID becomes the unique, non-null primary key, so each process can appear
				// in INPUT_MAIN at most once.
				dataSet.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { dataSet.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Closes the diagnostic scope whether the try completed or threw.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.eOutLimits);
                oDiagnostics = null;
                dataTable = null;
            }

            return dataSet;
        }

		/// <summary>
		/// Builds a single INPUT_MAIN keyed by PROCESS_ID. Unlike every other builder here, it has
		/// no routing identifiers. It holds OBJECT_ID, OBJECT_TYPE and two percentage columns
		/// instead.
		/// </summary>
		private System.Data.DataSet GetSchemaPercentageUpdation()
        {
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton); 
            System.Data.DataSet dataSet = new System.Data.DataSet();
            System.Data.DataTable dataTable;

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.eInLimits);

				// Initialize the tools object
				Wrench_Utilities.CTools mo_tools = new Wrench_Utilities.CTools(ref moBaton);

                dataTable = new System.Data.DataTable();
                dataTable.TableName = "INPUT_MAIN";
                mo_tools.AddInputDataColumn(ref dataTable, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, true, true);
                // OBJECT_ID and OBJECT_TYPE are added with both flags false, like the routing
                // identifiers in the other INPUT_MAIN tables.
                mo_tools.AddInputDataColumn(ref dataTable, "OBJECT_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, false, false);
                mo_tools.AddInputDataColumn(ref dataTable, "OBJECT_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, false, false);
                mo_tools.AddInputDataColumn(ref dataTable, "PERCENTAGE", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtNumeric, true, false);
                // PERCENTAGE_DROPPED is the only column in the file declared with dbtAutoNumber.
                // How CTools maps that type onto the DataColumn is decided inside
                // AddInputDataColumn.
                mo_tools.AddInputDataColumn(ref dataTable, "PERCENTAGE_DROPPED", Wrench_Shared.CEnumerator.DBManager.DataTypes.dbtAutoNumber, true, false);
                dataSet.Tables.Add(dataTable);

				// Even with OBJECT_ID present, the primary key stays PROCESS_ID alone, as in every
				// other builder.
				dataSet.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { dataSet.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // The same paired eOutLimits call and local cleanup as the other builders.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.eOutLimits);
                oDiagnostics = null;
                dataTable = null;
            }

            // Returns the one-table DataSet. Its only constraint is the INPUT_MAIN primary key.
            return dataSet;
        }
    }
}
