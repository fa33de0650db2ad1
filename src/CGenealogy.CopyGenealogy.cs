/*
 * Copies or moves genealogy nodes under a new parent inside one database transaction, and
 * bulk-creates nodes from a request while reporting progress. For a copy, CopyGenealogy reads each
 * selected node's rows (optionally with its descendants) and creates new nodes top-down, remapping
 * parent keys in the DataTable as it goes. It then copies the setting columns and applies inherit
 * and extend to the new node. When DELETE_SOURCE is 1 it instead reparents the existing nodes.
 * BulkImportGenealogy creates each requested node in list order, links later children to parents
 * created earlier by serial number, and records per-item and overall status on the shared moBaton
 * messages and an optional bulk-operation record.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Wrench_DataContract;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.Genealogy;

namespace PelvaNix
{
	public partial class CGenealogy
	{
		/// <summary>
		/// Returns WrenchFunctionOK only when every step and the commit succeed. Any early return
		/// leaves iRetVal aborted, and the finally block turns that into a rollback. Returns taken
		/// before Begin succeeds skip both commit and rollback, because iTransactionalRetVal is not
		/// OK at that point.
		/// </summary>
		public CEnumerator.ReturnCode CopyGenealogy(GenealogyCopy oGenealogyCopy)
		{

			Genealogy oGeno;
			// Starts as aborted so that every early return and any exception count as failure;
			// only the assignment at the end of the try block sets OK.
			CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.WrenchFunctionAborted;
			CEnumerator.ReturnCode iTransactionalRetVal = CEnumerator.ReturnCode.DefaultNull;
			GenealogyInheritOrExtendSettings oGenealogyInheritORExtendSettings = new GenealogyInheritOrExtendSettings();

			DataSet dsGenealogyList;
			int iPARENT_GENO_KEY = -1;
			int iNEW_GENO_KEY = -1;
			int iPARENT_GENO_KEY_Org = -1;

			CDBManager oDB = new CDBManager(ref moBaton);
			CDiagnostics oLogger = new CDiagnostics(ref moBaton);
			CTools tools = new CTools(ref moBaton);

			System.Collections.Generic.List<string> sqlparam1 = new System.Collections.Generic.List<string>();
			try
			{
				oLogger.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);


				// Fails before the transaction is opened, so there is nothing to roll back.
				if (ValidateCopyGenealogy(oGenealogyCopy) == CEnumerator.ReturnCode.WrenchFunctionAborted) return iRetVal;

				// .Value throws if PARENT_GENO_KEY is null; the exception is caught below and the
				// method returns aborted without touching a transaction.
				iPARENT_GENO_KEY = oGenealogyCopy.PARENT_GENO_KEY.Value;

				iTransactionalRetVal = oDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);
				if (iTransactionalRetVal == CEnumerator.ReturnCode.WrenchFunctionAborted)
				{
					return CEnumerator.ReturnCode.WrenchFunctionAborted; 
				}

				// A DELETE_SOURCE of null or 0 clones the nodes and 1 moves them. Any other value
				// matches neither branch, and the method commits with no changes.
				if (!oGenealogyCopy.DELETE_SOURCE.HasValue || oGenealogyCopy.DELETE_SOURCE.Value == 0)
				{
					for (int i = 0; i < oGenealogyCopy.GENO_KEYS.Count; i++)
					{
						// A COPY_CHILD of 1 selects GENOLIST, otherwise GENOPARENTLIST; both
						// queries take the source key as their only parameter.
						if (oGenealogyCopy.COPY_CHILD.HasValue && oGenealogyCopy.COPY_CHILD.Value == 1)
						{
							sqlparam1 = new System.Collections.Generic.List<string>();
							sqlparam1.Add(oGenealogyCopy.GENO_KEYS[i].ToString());
							dsGenealogyList = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Genealogy,
								(int)CSQLManager.Genealogy.GENOLIST, sqlparam1), false);
						}
						else
						{
							sqlparam1 = new System.Collections.Generic.List<string>();
							sqlparam1.Add(oGenealogyCopy.GENO_KEYS[i].ToString());
							dsGenealogyList = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Genealogy,
							(int)CSQLManager.Genealogy.GENOPARENTLIST, sqlparam1), false);
						}
						// A source key that yields no rows aborts the whole call, which rolls back
						// copies already made for earlier keys in GENO_KEYS.
						if (dsGenealogyList == null ||
						   dsGenealogyList.Tables.Count == 0 ||
						   dsGenealogyList.Tables[0].Rows.Count == 0)
						{
							moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Genealogy, 3));
							return iRetVal;
						}
						// The first row's key is kept as the original key passed to UPDTGNGEY
						// below; if it does not parse, TryParse leaves 0.
						int.TryParse(dsGenealogyList.Tables[0].Rows[0]["GENO_KEY"].ToString(), out iPARENT_GENO_KEY_Org);
						// The source row is attached to the target parent, and every other row
						// uses NEW_PARENT_GENO_KEY, filled in when its parent row was copied. Rows
						// must therefore arrive with each parent before its children. Example: A
						// (source), B (parent A), C (parent B). A is copied as A2 under the
						// target, B gets NEW_PARENT A2 and is copied as B2, then C gets B2 and is
						// copied under it.
						for (int j = 0; j < dsGenealogyList.Tables[0].Rows.Count; j++)
						{
							if (Convert.ToInt32(dsGenealogyList.Tables[0].Rows[j]["GENO_KEY"].ToString()) == oGenealogyCopy.GENO_KEYS[i])
							{
								iPARENT_GENO_KEY = oGenealogyCopy.PARENT_GENO_KEY.Value;
							}
							else
							{
								iPARENT_GENO_KEY = Convert.ToInt32(dsGenealogyList.Tables[0].Rows[j]["NEW_PARENT_GENO_KEY"].ToString());
							}
							oGeno = new Genealogy()
							{
								PARENT_GENO_KEY = iPARENT_GENO_KEY,
								PROCESS_ID = 1,
								LEVEL_CODE = dsGenealogyList.Tables[0].Rows[j]["LEVEL_CODE"].ToString(),
								LEVEL_DESCRIPTION = dsGenealogyList.Tables[0].Rows[j]["LEVEL_DESCRIPTION"].ToString()
							};

							// CreateGenealogy is expected to fill oGeno.GENO_KEY, which the
							// remapping and the new-key check below read.
							if (CreateGenealogy(oGeno, false) != CEnumerator.ReturnCode.WrenchFunctionOK)
							{
								return iRetVal;
							}

							// Hands the new key to every row whose PARENT_GENO_KEY is this row's
							// original key, so those children attach to the copy; the filter
							// compares against the key as a quoted string.
							dsGenealogyList.Tables[0].Select(string.Format("[PARENT_GENO_KEY] = '{0}'", dsGenealogyList.Tables[0].Rows[j]["GENO_KEY"].ToString())).ToList().ForEach(r => r["NEW_PARENT_GENO_KEY"] = oGeno.GENO_KEY);

							// Remembers the new key of the copied source node; the settings copy,
							// inheritance and the key update below all target this node.
							if (Convert.ToInt32(dsGenealogyList.Tables[0].Rows[j]["GENO_KEY"].ToString()) == oGenealogyCopy.GENO_KEYS[i])
							{
								iNEW_GENO_KEY = oGeno.GENO_KEY.Value;
							}
						}

						// Reads the current user's security details for iPARENT_GENO_KEY, which at
						// this point holds the parent key assigned to the last row copied in the
						// loop.
						CSecurity oSecurity = new CSecurity(ref moBaton);
						DataSet dsSetSetting, dsGetSetting;
						dsSetSetting = new DataSet();
						dsSetSetting = oSecurity.GetSchemaGetSecurityDetails(CEnumerator.SecurityLevel.Genealogy, true);

						DataRow drRow = dsSetSetting.Tables["INPUT_MAIN"].NewRow();
						drRow["LOGIN_NAME"] = moBaton.msLoginName;
						drRow["GENO_KEY"] = iPARENT_GENO_KEY;
						dsSetSetting.Tables["INPUT_MAIN"].Rows.Add(drRow);
						dsSetSetting.AcceptChanges();
						dsGetSetting = oSecurity.GetSecurityDetails(CEnumerator.SecurityLevel.Genealogy, dsSetSetting);

						System.Collections.Generic.List<string> sqlParam = new System.Collections.Generic.List<string>();
						List<string> lstColumns = new List<string>();
						String sAuditFilter = "";
						System.Collections.Generic.List<string> sqlSetting = new System.Collections.Generic.List<string>();

						// Drops identity and audit columns, so only setting columns remain; their
						// names become the column list for the settings copy.
						for (int j = 0; j < dsGetSetting.Tables[0].Columns.Count; j++)
						{
							sAuditFilter = dsGetSetting.Tables[0].Columns[j].ColumnName;
							if (sAuditFilter != "USERDISABLED" &&
							sAuditFilter != "OBJECT_TYPE" &&
							sAuditFilter != "GENO_KEY" &&
							sAuditFilter != "LOGIN_NAME" &&
							sAuditFilter != "LAST_EDITED_BY" &&
							sAuditFilter != "LAST_EDITED_ON" &&
							sAuditFilter != "IS_INHERITED" &&
							sAuditFilter != "IS_EXTENDED" &&
							sAuditFilter != "IS_MODIFIED")
							{
								lstColumns.Add(sAuditFilter);
							}
						}

						if (lstColumns != null && lstColumns.Count > 0)
						{
							sqlSetting = new System.Collections.Generic.List<string>();
							sqlParam = new System.Collections.Generic.List<string>();
							sqlParam.Add(iNEW_GENO_KEY.ToString());
							sqlParam.Add(oGenealogyCopy.PARENT_GENO_KEY.ToString());
							// The column list carries a leading comma, so columns X and Y are
							// passed as ",X,Y".
							sqlParam.Add("," + string.Join(",", lstColumns.ToArray()));
							// Delete and insert run together as one ExecuteSQL batch with the same
							// parameters: new key, target parent key and column list.
							sqlSetting.Add(CSQLManager.GetSQL(CEnumerator.Modules.Genealogy,
								(int)CSQLManager.Genealogy.DELETESTTNG, sqlParam));

							sqlSetting.Add(CSQLManager.GetSQL(CEnumerator.Modules.Genealogy,
								(int)CSQLManager.Genealogy.INSERTSTTNG, sqlParam));

							if ((CEnumerator.ReturnCode)oDB.ExecuteSQL(sqlSetting) != CEnumerator.ReturnCode.WrenchFunctionOK)
							{
								return iRetVal;
							}
						}

						// Inherit from the new parent runs first, then extend to the copied
						// subtree. Each call gets a fresh header, so only one flag is set per
						// call.
						oGenealogyInheritORExtendSettings.oHeaderInfo = new GenealogyInheritOrExtendSettingsHeader();
						oGenealogyInheritORExtendSettings.oHeaderInfo.GENO_KEY = iNEW_GENO_KEY;
						oGenealogyInheritORExtendSettings.oHeaderInfo.INHERIT_FROM_PARENT = 1;
						if (InheritOrExtendGenealogySettings(oGenealogyInheritORExtendSettings) != CEnumerator.ReturnCode.WrenchFunctionOK)
						{
							return iRetVal;
						}

						oGenealogyInheritORExtendSettings.oHeaderInfo = new GenealogyInheritOrExtendSettingsHeader();
						oGenealogyInheritORExtendSettings.oHeaderInfo.GENO_KEY = iNEW_GENO_KEY;
						oGenealogyInheritORExtendSettings.oHeaderInfo.EXTEND_TO_CHILD = 1;
						if (InheritOrExtendGenealogySettings(oGenealogyInheritORExtendSettings) != CEnumerator.ReturnCode.WrenchFunctionOK)
						{
							return iRetVal;
						}
						// UPDTGNGEY takes the new key, the target parent key and the original key
						// read from the first query row.
						sqlSetting = new System.Collections.Generic.List<string>();
						sqlParam = new System.Collections.Generic.List<string>();
						sqlParam.Add(iNEW_GENO_KEY.ToString());
						sqlParam.Add(oGenealogyCopy.PARENT_GENO_KEY.ToString());
						sqlParam.Add(iPARENT_GENO_KEY_Org.ToString());
						sqlSetting.Add(CSQLManager.GetSQL(CEnumerator.Modules.Genealogy,
								(int)CSQLManager.Genealogy.UPDTGNGEY, sqlParam));

						if ((CEnumerator.ReturnCode)oDB.ExecuteSQL(sqlSetting) != CEnumerator.ReturnCode.WrenchFunctionOK)
						{
							return iRetVal;
						}
					}
					
				}
				else if (oGenealogyCopy.DELETE_SOURCE.HasValue && oGenealogyCopy.DELETE_SOURCE.Value == 1)
				{
					// Move mode: each listed node keeps its key and is reparented under the target
					// through UpdateGenealogy; no rows are read or created.
					iPARENT_GENO_KEY=oGenealogyCopy.PARENT_GENO_KEY.Value;
					for (int i = 0; i < oGenealogyCopy.GENO_KEYS.Count; i++)
					{
						oGeno = new Genealogy()
						{
							GENO_KEY = oGenealogyCopy.GENO_KEYS[i],
							PARENT_GENO_KEY = iPARENT_GENO_KEY,
							PROCESS_ID = 1
						};
						if (UpdateGenealogy(oGeno) != CEnumerator.ReturnCode.WrenchFunctionOK)
						{
							return iRetVal;
						}
					}
				}
				// Reached only when no step returned early and no exception was thrown.
				iRetVal = CEnumerator.ReturnCode.WrenchFunctionOK;
			}
			catch (Exception exe)
			{
				// The exception text is reported under the Document module message, and iRetVal
				// stays aborted, so finally rolls back.
				sqlparam1 = new System.Collections.Generic.List<string>();
				sqlparam1.Add(exe.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CMsgManager.SystemMessage.EXCEPTION_ERROR, sqlparam1));
			}
			finally
			{
				// Commit or rollback runs only if Begin succeeded. Clearing iTransactionalRetVal
				// first keeps the transaction from being ended twice. A failure to commit is
				// logged and the method returns aborted.
				if (iRetVal == CEnumerator.ReturnCode.WrenchFunctionOK ||
					iRetVal == CEnumerator.ReturnCode.WrenchFunction_NoDataFound)
				{
					if (iTransactionalRetVal == CEnumerator.ReturnCode.WrenchFunctionOK)
					{
						iTransactionalRetVal = CEnumerator.ReturnCode.DefaultNull;
						if (oDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.WrenchFunctionOK)
						{
							tools.TransactionErrorLogger("Method Name : CopyGenealogy" + "\t" + " Transaction Commit Failed", null);
							iRetVal = CEnumerator.ReturnCode.WrenchFunctionAborted;
						}
					}
				}
				else
				{
					if (iTransactionalRetVal == CEnumerator.ReturnCode.WrenchFunctionOK)
					{
						iTransactionalRetVal = CEnumerator.ReturnCode.DefaultNull;
						if (oDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.WrenchFunctionOK)
						{
							tools.TransactionErrorLogger("Method Name : CopyGenealogy" + "\t" + " Transaction Rollback Failed", null);
						}
					}
				}

				oLogger.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
				tools = null;
				sqlparam1 = null;
				oLogger = null;
				oDB = null;
			}
			return iRetVal;
		}
		/// <summary>
		/// Returns null for a null request. Otherwise it returns a response listing the process id
		/// and new key of each item created, even when other items fail. This method opens no
		/// transaction of its own, so items created before a failure stay.
		/// </summary>
		public ProcessResponse BulkImportGenealogy(GenealogyRequest oGenealogyRequest)
		{
			CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.DefaultNull;

			CDiagnostics oLogger = new CDiagnostics(ref moBaton);
			CUtility oUtility=null;

			ProcessResponse oProcessResponse = null;
			ObjectInfo oObjectInfo = null;
			DataSet dsBulkOperationParam = null;
			DataRow drBulkOperation = null;
			int iBulkOperation = -1;
			int iTotalCount = -1;
			int iProcessStatus = -1;
			int iErrorCount = 0;
			try
			{
				oLogger.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

				if (oGenealogyRequest == null)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SharedUtilities, (int)CMsgManager.Utility.METHOD_ARGUMENT_NULL));
					moBaton.Messages.ProcessStatus = -1;
					return oProcessResponse;
				}
				CDBManager oDB = new CDBManager(ref moBaton);
				CTools tools = new CTools(ref moBaton);
				oUtility = new CUtility(ref moBaton);
				oProcessResponse = new ProcessResponse();
				oProcessResponse.ObjectInfo = new List<ObjectInfo>();

				// Without a positive BULK_OPERATION_ID, no progress record is written at any
				// stage.
				if (oGenealogyRequest.BULK_OPERATION_ID != null)
				{
				iBulkOperation = oGenealogyRequest.BULK_OPERATION_ID.Value;
				}

				iTotalCount = oGenealogyRequest.genealogy.Count;

				// The total count is written here, then each item writes PROCESS_COUNT, and the
				// end writes PROCESS_STATUS.
				if (iBulkOperation > 0)
				{
					dsBulkOperationParam = new DataSet();
					dsBulkOperationParam = oUtility.GetSchemaBulkOperation();
					drBulkOperation = dsBulkOperationParam.Tables["INPUT_MAIN"].NewRow();
					drBulkOperation["PROCESS_ID"] = 1;
					drBulkOperation["BULK_OPERATION_ID"] = iBulkOperation;
					drBulkOperation["TOTAL_COUNT"] = iTotalCount;
					dsBulkOperationParam.Tables["INPUT_MAIN"].Rows.Add(drBulkOperation);
					oUtility.UpdateBulkOperation(dsBulkOperationParam);
				}

				for (int iCount = 0; iCount < oGenealogyRequest.genealogy.Count; iCount++)
				{
					// PROCESS_ID.Value throws when an item has no process id, and the catch then
					// ends processing of all remaining items.
					moBaton.Messages.ProcessId = oGenealogyRequest.genealogy[iCount].PROCESS_ID.Value;

					iRetVal = CreateGenealogy(oGenealogyRequest.genealogy[iCount], true);

					if (iRetVal == CEnumerator.ReturnCode.WrenchFunctionOK || iRetVal == CEnumerator.ReturnCode.WrenchFunction_NoDataFound)
					{

						// Items with OPERATION_ID 0 link children by serial number. Every such
						// item whose PARENT_SL_NO equals this SL_NO gets this item's new GENO_KEY
						// as its parent. ToList forces the Select to run for this side effect. A
						// child must come later in the list than its parent to pick up the key.
						if (oGenealogyRequest.genealogy[iCount].OPERATION_ID == 0)
						{
							oGenealogyRequest.genealogy
							.Where(p => p.OPERATION_ID == 0 && p.PARENT_SL_NO == oGenealogyRequest.genealogy[iCount].SL_NO)
							.Select(u => { u.PARENT_GENO_KEY = oGenealogyRequest.genealogy[iCount].GENO_KEY; return u; })
							.ToList();
						}
						// NoDataFound counts as success and is stored as its own numeric status.
						moBaton.Messages.ProcessStatus = (int)iRetVal;
						oObjectInfo = new ObjectInfo();
						oObjectInfo.ProcessId = oGenealogyRequest.genealogy[iCount].PROCESS_ID.Value;
						oObjectInfo.ObjectId = oGenealogyRequest.genealogy[iCount].GENO_KEY.Value;
						oProcessResponse.ObjectInfo.Add(oObjectInfo);
					}
					else
					{
						moBaton.Messages.ProcessStatus = -1;
					}

					if (iBulkOperation > 0)
					{
						dsBulkOperationParam = new DataSet();
						dsBulkOperationParam = oUtility.GetSchemaBulkOperation();
						drBulkOperation = dsBulkOperationParam.Tables["INPUT_MAIN"].NewRow();
						drBulkOperation["PROCESS_ID"] = 1;
						drBulkOperation["BULK_OPERATION_ID"] = iBulkOperation;
						drBulkOperation["PROCESS_COUNT"] = iCount + 1;
						dsBulkOperationParam.Tables["INPUT_MAIN"].Rows.Add(drBulkOperation);
						oUtility.UpdateBulkOperation(dsBulkOperationParam);
					}
				}
				// The overall status comes from the -1 entries in ResponseProcessStatus. For
				// example, 5 items with 2 failures give -3, all 5 failing give -1, and no -1
				// entries give 1.
				iErrorCount = moBaton.Messages.ResponseProcessStatus.Where(x => x.Value == -1).ToList().Count();
				if (iErrorCount > 0)
				{
					if (iErrorCount == iTotalCount)
					{
						iProcessStatus = -1;
					}
					else
					{
						iProcessStatus = -3; // PARTIAL_PROCESSED
					}
				}
				else
				{
					iProcessStatus = 1;
				}
				if (iBulkOperation > 0)
				{
					dsBulkOperationParam = new DataSet();
					dsBulkOperationParam = oUtility.GetSchemaBulkOperation();
					drBulkOperation = dsBulkOperationParam.Tables["INPUT_MAIN"].NewRow();
					drBulkOperation["PROCESS_ID"] = 1;
					drBulkOperation["BULK_OPERATION_ID"] = iBulkOperation;
					drBulkOperation["PROCESS_STATUS"] = iProcessStatus;
					dsBulkOperationParam.Tables["INPUT_MAIN"].Rows.Add(drBulkOperation);
					oUtility.UpdateBulkOperation(dsBulkOperationParam);
				}
			}
			catch (Exception exe)
			{
				// The response returned holds the items processed before the exception, and the
				// final bulk-operation status is not written.
				moBaton.Messages.Add(exe.Message);
			}
			finally
			{
				oLogger.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);				
				oLogger = null;
				oGenealogyRequest = null;					
				oUtility = null;
			}
			return oProcessResponse;
		}		
    }
}
