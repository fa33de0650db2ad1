/*
 * Creates one personal folder record from the supplied contract and shares the new folder with the
 * users, groups and orders that its parent folder is published to. It then adds any folder rules,
 * clears the caller's folder-structure cache and logs the operation. Control runs in a fixed
 * order: input check and optional validation, path and level resolution from the parent's
 * ancestors, id allocation, and a parameter DataSet built column by column for a single insert. A
 * follow-up read of the parent's details and publish lists then feeds PersonalFoldePublish.
 * moBaton supplies the user id and the message list shared with the rest of the class, and
 * exceptions are turned into messages rather than rethrown.
 */
#region using
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract.PersonalFolder;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract.Utilities;


#endregion
namespace PelvaNix
{
	public partial class CPersonalFolder
	{
		/// <summary>
		/// Returns SUCCESS when the folder and all its rules are created, WARNING when the folder
		/// exists but ManagePersonalFolderRule fails, and ERROR on bad input, failed validation, a
		/// failed insert or any exception.
		/// </summary>
		public Wrench_Shared.CEnumerator.ReturnCode PersonalFolderCreate(Wrench_DataContract.PersonalFolder.PersonalFolder oCreatePersonalFolder)
		{
			#region variables
			// Starts as ERROR so that the early returns report failure without having to set the
			// code.
			Wrench_Shared.CEnumerator.ReturnCode iRetCode = Wrench_Shared.CEnumerator.ReturnCode.ERROR;
			// The Entering call below is paired with the Exiting call in the finally block, which
			// runs on every return path.
			Wrench_Utilities.CDiagnostics moDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
			Wrench_Utilities.CDBManager loDBManager = null;
			Wrench_Utilities.CTools oTools = null;
			List<string> loErrorParams; // For CMessages
			List<string> loAccessorList = null;
			List<string> loSqlQueve = null;
			string sFolderString = string.Empty;
			int iFolderLevel = -1;
			int iBulkOperationId = -1;
			int iOrganizationUserId = -1;
			int iFolderId = -1;
			DataSet loDsPersonalFolder = null;
			DataSet loDsFolderEntities = null;
			bool bRuleFlag = true;
			CUtility oUtility = null;
			DataSet loDsCreatePersonalFolder = null;
			bool isValidationSkipped = false;
			Wrench_DataContract.PersonalFolder.PersonalFolder oPersPublish = null;
			List<ObjectProperty> loOrderUSers = null;
			string sAction = string.Empty;
			#endregion
			try
			{

				moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entering);
				loDBManager = new CDBManager(ref moBaton);
				oTools = new Wrench_Utilities.CTools(ref moBaton);
				oUtility = new CUtility(ref moBaton);
				// A null contract adds an error message to moBaton.Messages and returns ERROR
				// before any database work.
				if (oCreatePersonalFolder == null)
				{
					// Please pass valid input parameters for creating personal folder.
					moBaton.Messages.Add(
						CMsgManager.GetMessage(
						CEnumerator.Modules.PERSONAL_FOLDER,
						2,
						null, // paramter array of strings
						1
						 )
						, "", -1
						, -1, "", 1, null,
						CEnumerator.MessageType.ERROR, null);
					return iRetCode;
				}


				// SKIP_VALIDATION equal to 1 bypasses ValidateCreatePersonalFolder, is copied onto
				// the publish request and later changes the log text.
				if (oCreatePersonalFolder.personalFolderHeader.SKIP_VALIDATION == 1) isValidationSkipped = true;
				//primarily used only in the case of rule driven actions
				if (oCreatePersonalFolder.personalFolderHeader.BULK_OPERATION_ID != null && oCreatePersonalFolder.personalFolderHeader.BULK_OPERATION_ID > 0)
				{
					// Only a positive BULK_OPERATION_ID is kept; otherwise iBulkOperationId stays
					// -1 and no BULK_OPERATION_ID column is written.
					int.TryParse(Convert.ToString(oCreatePersonalFolder.personalFolderHeader.BULK_OPERATION_ID), out iBulkOperationId);
				}

				//performing input validation
				if (!isValidationSkipped && ValidateCreatePersonalFolder(oCreatePersonalFolder) == CEnumerator.ReturnCode.ERROR)
				{
					// Validation failed, so nothing has been written yet and ERROR is returned.
					return iRetCode;
				}


				// Reused throughout as a list of SQL statements that are run or read together in
				// one call.
				loSqlQueve = new List<string>();
				//resolving the level and path structure (folder string) property for
				//folders
				if (oCreatePersonalFolder.personalFolderHeader.PARENT_FOLDER_ID != null && oCreatePersonalFolder.personalFolderHeader.PARENT_FOLDER_ID == 16) //Smart Folder
				{
					// Children of parent 16 skip the ancestors query and get a fixed prefix at
					// level 1, so a folder named Reports gets "Smart Folder -->Reports".
					sFolderString = string.Empty + "Smart Folder -->" + oCreatePersonalFolder.personalFolderHeader.FOLDER_NAME;
					iFolderLevel = 1;
				}
				else
				{
					loAccessorList = new List<string>();
					loAccessorList.Add(oCreatePersonalFolder.personalFolderHeader.PARENT_FOLDER_ID.ToString());
					loAccessorList.Add(oTools.GetLanguageSpecificField("SYS_CRITERIA_NAME"));
					loDsFolderEntities = new DataSet();
					// The ANCESTORS query takes the parent id and a language-specific
					// criteria-name column; its first row supplies the parent's FOLDER_STRING and
					// LEVEL_NUMBER.
					loDsFolderEntities = loDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolder.Accessors.ANCESTORS, loAccessorList), false);
					if (loDsFolderEntities != null && loDsFolderEntities.Tables.Count > 0 && loDsFolderEntities.Tables[0].Rows.Count > 0)
					{
						// The path extends the parent's path and the level is one deeper: a parent
						// "Clients" at level 2 with new name "Acme" gives "Clients-->Acme" at
						// level 3.
						sFolderString = string.Empty + loDsFolderEntities.Tables[0].Rows[0]["FOLDER_STRING"].ToString() + "-->" + oCreatePersonalFolder.personalFolderHeader.FOLDER_NAME;
						iFolderLevel = Convert.ToInt32(loDsFolderEntities.Tables[0].Rows[0]["LEVEL_NUMBER"].ToString()) + 1;
					}
					else
					{
						// A top-level folder: its path is its own name, at the first level.
						sFolderString = oCreatePersonalFolder.personalFolderHeader.FOLDER_NAME;
						iFolderLevel = 1;
					}
				}
				// The id is reserved before the insert so it can go into the FOLDER_ID column and
				// later be written back to the caller's header.
				iFolderId = oUtility.GetNextId(CEnumerator.Utilities.Identifiers.PERSONAL_FOLDER, 1);
				loDsPersonalFolder = new DataSet();
				// Each MakeParm call adds one column and value to loDsPersonalFolder, and GetSQL
				// turns the accumulated set into one statement. Optional columns whose input is
				// empty are simply absent from that statement.
				CSQLManager.MakeParm(ref loDsPersonalFolder, "FOLDER_ID", CEnumerator.DBManager.DataTypes.INT, Convert.ToString(iFolderId), CEnumerator.DBManager.DBOperators.EQ);
				CSQLManager.MakeParm(ref loDsPersonalFolder, "PARENT_FOLDER_ID", CEnumerator.DBManager.DataTypes.INT, Convert.ToString(oCreatePersonalFolder.personalFolderHeader.PARENT_FOLDER_ID), CEnumerator.DBManager.DBOperators.EQ);
				CSQLManager.MakeParm(ref loDsPersonalFolder, "FOLDER_NAME", CEnumerator.DBManager.DataTypes.STRING, Convert.ToString(oCreatePersonalFolder.personalFolderHeader.FOLDER_NAME), CEnumerator.DBManager.DBOperators.EQ);
				CSQLManager.MakeParm(ref loDsPersonalFolder, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.INT, Convert.ToString(oCreatePersonalFolder.personalFolderHeader.OBJECT_TYPE), CEnumerator.DBManager.DBOperators.EQ);
				CSQLManager.MakeParm(ref loDsPersonalFolder, "VIEW_MODE", CEnumerator.DBManager.DataTypes.INT, Convert.ToString(oCreatePersonalFolder.personalFolderHeader.VIEW_MODE), CEnumerator.DBManager.DBOperators.EQ);
				if (!string.IsNullOrEmpty(oCreatePersonalFolder.personalFolderHeader.RULE_EXTERNAL))
				{
					CSQLManager.MakeParm(ref loDsPersonalFolder, "RULE_EXTERNAL", CEnumerator.DBManager.DataTypes.STRING, Convert.ToString(oCreatePersonalFolder.personalFolderHeader.RULE_EXTERNAL), CEnumerator.DBManager.DBOperators.EQ);
				}
				if (!string.IsNullOrEmpty(oCreatePersonalFolder.personalFolderHeader.RULE_INTERNAL))
				{
					CSQLManager.MakeParm(ref loDsPersonalFolder, "RULE_INTERNAL", CEnumerator.DBManager.DataTypes.STRING, Convert.ToString(oCreatePersonalFolder.personalFolderHeader.RULE_INTERNAL), CEnumerator.DBManager.DBOperators.EQ);
				}
				// Created and last-edited columns both use today's date at DATE accuracy and
				// moBaton.iUserId, so a new row starts with creator and editor equal.
				CSQLManager.MakeParm(ref loDsPersonalFolder, "CREATED_ON", CEnumerator.DBManager.DataTypes.DATE, oTools.GetDate(CEnumerator.TimeAccuracy.DATE, false), CEnumerator.DBManager.DBOperators.EQ);
				CSQLManager.MakeParm(ref loDsPersonalFolder, "CREATED_USER_ID", CEnumerator.DBManager.DataTypes.INT, Convert.ToString(moBaton.iUserId), CEnumerator.DBManager.DBOperators.EQ);
				// OBJECT_SUB_TYPE is always written, with -1 standing in when the input is null.
				if (oCreatePersonalFolder.personalFolderHeader.OBJECT_SUB_TYPE != null)
					CSQLManager.MakeParm(ref loDsPersonalFolder, "OBJECT_SUB_TYPE", CEnumerator.DBManager.DataTypes.INT, Convert.ToString(oCreatePersonalFolder.personalFolderHeader.OBJECT_SUB_TYPE), CEnumerator.DBManager.DBOperators.EQ); else
					CSQLManager.MakeParm(ref loDsPersonalFolder, "OBJECT_SUB_TYPE", CEnumerator.DBManager.DataTypes.INT, Convert.ToString(-1), CEnumerator.DBManager.DBOperators.EQ);
				if (oCreatePersonalFolder.personalFolderHeader.SYS_CRITERIA_ID != null)
				{
					CSQLManager.MakeParm(ref loDsPersonalFolder, "SYS_CRITERIA_ID", CEnumerator.DBManager.DataTypes.INT, Convert.ToString(oCreatePersonalFolder.personalFolderHeader.SYS_CRITERIA_ID), CEnumerator.DBManager.DBOperators.EQ);
				}
				if (oCreatePersonalFolder.personalFolderHeader.CUST_CRITERIA_ID != null)
				{
					CSQLManager.MakeParm(ref loDsPersonalFolder, "CUST_CRITERIA_ID", CEnumerator.DBManager.DataTypes.INT, Convert.ToString(oCreatePersonalFolder.personalFolderHeader.CUST_CRITERIA_ID), CEnumerator.DBManager.DBOperators.EQ);
				}

				// COUNT_REQURIED is always written and defaults to 0 when not supplied.
				if (oCreatePersonalFolder.personalFolderHeader.COUNT_REQURIED != null)
				{
					CSQLManager.MakeParm(ref loDsPersonalFolder, "COUNT_REQURIED", CEnumerator.DBManager.DataTypes.INT, Convert.ToString(oCreatePersonalFolder.personalFolderHeader.COUNT_REQURIED), CEnumerator.DBManager.DBOperators.EQ);
				}
				else
				{
					CSQLManager.MakeParm(ref loDsPersonalFolder, "COUNT_REQURIED", CEnumerator.DBManager.DataTypes.INT, Convert.ToString(0), CEnumerator.DBManager.DBOperators.EQ);
				}

				// -1 is the unset marker for the level, so LEVEL_NUMBER is only written once one
				// of the path branches has assigned it.
				if (iFolderLevel > -1)
				{
					CSQLManager.MakeParm(ref loDsPersonalFolder, "LEVEL_NUMBER", CEnumerator.DBManager.DataTypes.INT, Convert.ToString(iFolderLevel), CEnumerator.DBManager.DBOperators.EQ);
				}
				if (iBulkOperationId > 0)
				{
					CSQLManager.MakeParm(ref loDsPersonalFolder, "BULK_OPERATION_ID", CEnumerator.DBManager.DataTypes.INT, Convert.ToString(iBulkOperationId), CEnumerator.DBManager.DBOperators.EQ);
				}
				if (!string.IsNullOrEmpty(sFolderString))
				{
					CSQLManager.MakeParm(ref loDsPersonalFolder, "FOLDER_STRING", CEnumerator.DBManager.DataTypes.STRING, Convert.ToString(sFolderString), CEnumerator.DBManager.DBOperators.EQ);
				}
				CSQLManager.MakeParm(ref loDsPersonalFolder, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATE, oTools.GetDate(CEnumerator.TimeAccuracy.DATE, false), CEnumerator.DBManager.DBOperators.EQ);
				CSQLManager.MakeParm(ref loDsPersonalFolder, "LAST_EDITED_USER_ID", CEnumerator.DBManager.DataTypes.INT, Convert.ToString(moBaton.iUserId), CEnumerator.DBManager.DBOperators.EQ);

				// The whole folder row is a single statement against the PERSONAL_FOLDER table.
				loSqlQueve.Add(CSQLManager.GetSQL("PERSONAL_FOLDER", loDsPersonalFolder));

				if (loSqlQueve.Count > 0)
				{
					// If the insert fails, the method returns ERROR at once, and no rules,
					// publishing, cache clearing or logging happen.
					if (loDBManager.ExecuteSQL(loSqlQueve) == CEnumerator.ReturnCode.SUCCESS)
					{
						iRetCode = CEnumerator.ReturnCode.SUCCESS;
						// The new id is written back into the caller's object so both the caller
						// and ManagePersonalFolderRule can see which folder was created.
						oCreatePersonalFolder.personalFolderHeader.FOLDER_ID = iFolderId;
						loAccessorList = new List<string>();
						loDsCreatePersonalFolder = new DataSet();
						loDsFolderEntities = new DataSet();
						loAccessorList.Add(oCreatePersonalFolder.personalFolderHeader.PARENT_FOLDER_ID.ToString());
						loSqlQueve = new List<string>();
						// The details query is built while the accessor list holds only the parent
						// id, and the criteria-name field is appended afterwards for ANCESTORS.
						// Moving the Add above this line would change the first query's arguments.
						// Table 0 of the result carries the EXIST column and table 1 carries the
						// ancestor rows.
						loSqlQueve.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolder.Accessors.GET_PARENT_FOLDER_DETAILS, loAccessorList));
						loAccessorList.Add(oTools.GetLanguageSpecificField("SYS_CRITERIA_NAME"));
						loSqlQueve.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolder.Accessors.ANCESTORS, loAccessorList));
						loDsCreatePersonalFolder = loDBManager.GetData(loSqlQueve, false);
						if (loDsCreatePersonalFolder != null && loDsCreatePersonalFolder.Tables.Count > 0 && loDsCreatePersonalFolder.Tables[0].Rows.Count > 0)
						{
							// The publish request is a separate contract that carries only the new
							// folder id and the share targets, with SKIP_SECURITY set to 1.
							oPersPublish = new Wrench_DataContract.PersonalFolder.PersonalFolder();
							oPersPublish.personalFolderHeader = new PersonalFolderHeader();
							oPersPublish.personalFolderHeader.OPERATION_ID = 6;
							oPersPublish.personalFolderHeader.FOLDER_ID = iFolderId;
							oPersPublish.personalFolderHeader.SKIP_SECURITY = 1;
							if (isValidationSkipped) oPersPublish.personalFolderHeader.SKIP_VALIDATION = 1;
							oPersPublish.personalFolderPublish = new List<PersonalFolderPublish>();

							//publishing to the entities that have been associated to the parent folder
							if (Convert.ToInt32(loDsCreatePersonalFolder.Tables[0].Rows[0]["EXIST"]) > 0)
							{
								// Four queries on the parent id return tables 0 to 3 in this
								// order: users, groups, orders and order users. The table indexes
								// below depend on that order.
								loAccessorList = new List<string>();
								loSqlQueve = new List<string>();
								loAccessorList.Add(oCreatePersonalFolder.personalFolderHeader.PARENT_FOLDER_ID.ToString());
								loSqlQueve.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolder.Accessors.PUBLISH_USER, loAccessorList));
								loSqlQueve.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolder.Accessors.PUBLISH_GROUP, loAccessorList));
								loSqlQueve.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolder.Accessors.PUBLISH_ORDER, loAccessorList));
								loSqlQueve.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (int)CEnumerator.PersonalFolder.Accessors.PUBLISH_ORDER_USERS, loAccessorList));
								loDsFolderEntities = loDBManager.GetData(loSqlQueve, false);

								if (loDsFolderEntities != null && loDsFolderEntities.Tables.Count > 0)
								{
									// Each parent user other than the current one becomes a USER
									// share, with CAN_MANAGE copied from that user's row on the
									// parent.
									for (int iPublishUser = 0; iPublishUser < loDsFolderEntities.Tables[0].Rows.Count; iPublishUser++)
									{
										if (Convert.ToInt32(loDsFolderEntities.Tables[0].Rows[iPublishUser]["USER_ID"]) != moBaton.iUserId)//skip  on the logged in user's personal folders
										{
											oPersPublish.personalFolderPublish.Add(new PersonalFolderPublish
											{
												OBJECT_TYPE = (int)SecurityEnum.EntityType.USER,
												OBJECT_ID = Convert.ToInt32(loDsFolderEntities.Tables[0].Rows[iPublishUser]["USER_ID"]),
												objectProperties = new List<ObjectProperty>() {
													new ObjectProperty()
													{
														PROPERTY_VALUE =Convert.ToInt64( loDsFolderEntities.Tables[0].Rows[iPublishUser]["CAN_MANAGE"]),
														PROPERTY = (long)PersonalFolder.PersonalFolderPublishObjectProperties.CAN_MANAGE
													}
												}
											});
										}
									}
									// Every parent group becomes a GROUP share with its CAN_MANAGE
									// value, with no exclusion.
									for (int iPublishGroup = 0; iPublishGroup < loDsFolderEntities.Tables[1].Rows.Count; iPublishGroup++)
									{
										oPersPublish.personalFolderPublish.Add(new PersonalFolderPublish
										{
											OBJECT_TYPE = (int)SecurityEnum.EntityType.GROUP,
											OBJECT_ID = Convert.ToInt32(loDsFolderEntities.Tables[1].Rows[iPublishGroup]["GROUP_CODE"]),
											objectProperties = new List<ObjectProperty>() {
												new ObjectProperty()
												{
													PROPERTY_VALUE =Convert.ToInt64( loDsFolderEntities.Tables[1].Rows[iPublishGroup]["CAN_MANAGE"]),
													PROPERTY = (long)PersonalFolder.PersonalFolderPublishObjectProperties.CAN_MANAGE
												}
											},
										});

									}

									// Each order collects the ORIGIN_ID of every order-user row
									// with the same ORDER_ID, compared as strings. Rows (10,a),
									// (10,b) and (11,c) give order 10 two entries and order 11
									// one.
									for (int iPublishOrder = 0; iPublishOrder < loDsFolderEntities.Tables[2].Rows.Count; iPublishOrder++)
									{
										loOrderUSers = new List<ObjectProperty>();
										for (int j = 0; j < loDsFolderEntities.Tables[3].Rows.Count; j++)
										{
											if (loDsFolderEntities.Tables[2].Rows[iPublishOrder]["ORDER_ID"].ToString() == loDsFolderEntities.Tables[3].Rows[j]["ORDER_ID"].ToString())
											{
                                                loOrderUSers.Add(new ObjectProperty()
                                                {
                                                    PROPERTY_VALUE = Convert.ToInt64(loDsFolderEntities.Tables[3].Rows[j]["ORIGIN_ID"]),
													PROPERTY = (long)SecurityEnum.OrderProperties.ORDER_USERS
												});
											}
										}
										oPersPublish.personalFolderPublish.Add(new PersonalFolderPublish
										{
											OBJECT_TYPE = (int)SecurityEnum.EntityType.ORDER,
											OBJECT_ID = Convert.ToInt32(loDsFolderEntities.Tables[2].Rows[iPublishOrder]["ORDER_ID"]),
											objectSubTypes = loOrderUSers
										});
									}


								}

							}

							//publishing to the creater of the folder if the user is different the user who has the parent folder
							if (oCreatePersonalFolder.personalFolderHeader.PARENT_FOLDER_ID != 16 && loDsCreatePersonalFolder.Tables[1].Rows.Count > 0 && Convert.ToInt32(loDsCreatePersonalFolder.Tables[1].Rows[0]["CREATED_USER_ID"]) != moBaton.iUserId)
							{
								// If EXIST was 0, loDsFolderEntities is still the empty DataSet
								// from above with no tables, so the else branch adds the parent's
								// creator directly. Otherwise the creator is added with CAN_MANAGE
								// 1 only when no row for them exists in the user table.
								if (loDsFolderEntities != null && loDsFolderEntities.Tables.Count > 0 && loDsFolderEntities.Tables[0].Rows.Count > 0)
								{
									int.TryParse(Convert.ToString(loDsCreatePersonalFolder.Tables[1].Rows[0]["CREATED_USER_ID"]), out iOrganizationUserId);
									// Select filters the parent's user share table by the parsed
									// creator id to avoid adding a second USER entry for the same
									// person.
									if (loDsFolderEntities.Tables[0].Select("USER_ID = " + iOrganizationUserId).Length < 1) //just in case the user has been added as a security object anyways
									{
										oPersPublish.personalFolderPublish.Add(new PersonalFolderPublish
										{
											OBJECT_TYPE = (int)SecurityEnum.EntityType.USER,
											OBJECT_ID = Convert.ToInt32(loDsCreatePersonalFolder.Tables[1].Rows[0]["CREATED_USER_ID"]),
											objectProperties = new List<ObjectProperty>() {
													new ObjectProperty()
													{
														PROPERTY_VALUE =Convert.ToInt64(1),
														PROPERTY = (long)PersonalFolder.PersonalFolderPublishObjectProperties.CAN_MANAGE
													}
											},
										});
									}
								}
								else
								{
									oPersPublish.personalFolderPublish.Add(new PersonalFolderPublish
									{
										OBJECT_TYPE = (int)SecurityEnum.EntityType.USER,
										OBJECT_ID = Convert.ToInt32(loDsCreatePersonalFolder.Tables[1].Rows[0]["CREATED_USER_ID"]),
										objectProperties = new List<ObjectProperty>() {
												new ObjectProperty()
												{
													PROPERTY_VALUE =Convert.ToInt64(1),
													PROPERTY = (long)PersonalFolder.PersonalFolderPublishObjectProperties.CAN_MANAGE
												}
										},
									});
								}
							}

							// Publishing runs only when at least one share entry was collected,
							// and its return code does not affect iRetCode.
							if (oPersPublish.personalFolderPublish.Count > 0) PersonalFoldePublish(oPersPublish, false);
						}
					}
					else
					{
						return iRetCode; // CEnumerator.ReturnCode.ERROR
					}
				}

				//we need to create rules after creating the folder as the folder is referenced
				if (oCreatePersonalFolder.personalFolderRules != null && oCreatePersonalFolder.personalFolderRules.Count > 0 && ManagePersonalFolderRule(oCreatePersonalFolder, false) == CEnumerator.ReturnCode.ERROR)
				{
					// A rule failure does not undo the folder insert; it only turns the outcome
					// into WARNING.
					bRuleFlag = false;
				}
				if (bRuleFlag)
				{
					iRetCode = CEnumerator.ReturnCode.SUCCESS;
					try
					{
						// The cache is cleared in both branches, and any exception is swallowed so
						// cache trouble cannot change the return code.
						ClearPersonalFolderStructureUserCache(new List<int> { moBaton.iUserId });
					}
					catch
					{

					}
				}
				else
				{
					iRetCode = CEnumerator.ReturnCode.WARNING;
					try
					{
						ClearPersonalFolderStructureUserCache(new List<int> { moBaton.iUserId });
					}
					catch
					{

					}
				}
				// Log this operaion
				ManageLog(oCreatePersonalFolder, CEnumerator.PersonalFolder.Operations.CREATE, ref sAction);
				// The "Folder Created." text in sAction from ManageLog is replaced only when
				// validation was skipped and the parent-details read returned a row.
				if (isValidationSkipped == true && loDsCreatePersonalFolder != null && loDsCreatePersonalFolder.Tables.Count > 0
					&& loDsCreatePersonalFolder.Tables[0].Rows.Count > 0)
				{
					sAction = sAction.Replace("Folder Created.", "Folder Created and Published.");
				}
				// The log entry is keyed by the new folder id.
				LogOperation(CEnumerator.PersonalFolder.Operations.CREATE, iFolderId, sAction);
			}
			catch (Exception Ex)
			{
				// Any exception, including one raised after the insert succeeded, turns the result
				// into ERROR with Ex.Message in the error message. The inserted row is not removed
				// here.
				iRetCode = Wrench_Shared.CEnumerator.ReturnCode.ERROR;
				loErrorParams = new List<string>();
				loErrorParams.Add(Ex.Message);
				moBaton.Messages.Add(
					CMsgManager.GetMessage(
					CEnumerator.Modules.PERSONAL_FOLDER,
					1,
					loErrorParams, // paramter array of strings
					1
					 )
					, "", -1
					, -1, "", 1, null,
					CEnumerator.MessageType.ERROR, null);
			}
			finally
			{
				// The finally block runs on every path, including the early returns, so Exiting is
				// always logged.
				moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exiting);
				moDiag = null;
				loDBManager = null;
				loAccessorList = null;
				oTools = null;
				loAccessorList = null;
				loErrorParams = null;
				loDsPersonalFolder = null;
				loDsFolderEntities = null;
				oUtility = null;
				loDsCreatePersonalFolder = null;
				oPersPublish = null;
				loOrderUSers = null;
				loSqlQueve = null;
			}
			return iRetCode;
		}
	}
}
