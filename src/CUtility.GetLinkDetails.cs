/*
 * Converts data sets into DataResponse objects and drives link operations. Schema lookup,
 * validation and execution are each picked by a switch on the link operation, and an unknown
 * operation adds LINK message 2. GetLinkList turns a filter data set into WHERE text through
 * GetFilterCondition and runs one list query. GetLinkDetails builds up to four queries, names the
 * returned tables in query order and merges generated URLs into LINK_DETAILS. Each method with a
 * catch block turns an exception into LINK message 1 carrying the exception text, while
 * CDiagnostics logs entry and exit on the shared baton.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Runtime.InteropServices;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Identity.Client;
using System.Net.Mail;


namespace PelvaNix
{
	public partial class CUtility
	{
		/// <summary>
		/// Each table becomes one DataList entry keyed by its table name, holding one field list
		/// per row and one BaseDataType per column, named by the column caption. There is no catch
		/// block, so a null data set or a failing DataList.Add reaches the caller.
		/// </summary>
		public DataResponse ConvertDataSetToDataResponse(DataSet roDs)
		{
			List<List<BaseDataType>> oListOfObjects = null;
			List<BaseDataType> oListOfFields = null;
			BaseDataType oBaseDataType = null;
			DataResponse oDataResponse = new DataResponse();
			try
			{
				for (int iTable = 0; iTable < roDs.Tables.Count; iTable++)
				{
					oListOfObjects = new List<List<BaseDataType>>();
					for (int iRow = 0; iRow < roDs.Tables[iTable].Rows.Count; iRow++)
					{
						oListOfFields = new List<BaseDataType>();
						for (int iCol = 0; iCol < roDs.Tables[iTable].Columns.Count; iCol++)
						{
							oBaseDataType = new BaseDataType();
							oBaseDataType.FieldName = roDs.Tables[iTable].Columns[iCol].Caption;
							oBaseDataType.Value = roDs.Tables[iTable].Rows[iRow][iCol];

							// Only these four exact column types set ValueType. A long, bool or
							// double column, for example, keeps whatever ValueType BaseDataType
							// starts with, and its value is passed through unchanged.
							if (roDs.Tables[iTable].Columns[iCol].DataType == typeof(int))
							{
								oBaseDataType.ValueType = (int)CEnumerator.DBManager.DataTypes.Integer;
							}
							else if (roDs.Tables[iTable].Columns[iCol].DataType == typeof(string))
							{
								oBaseDataType.ValueType = (int)CEnumerator.DBManager.DataTypes.String;
								// String values are converted to text, so a DBNull cell in a
								// string column becomes an empty string, not DBNull.
								oBaseDataType.Value = oBaseDataType.Value.ToString();
							}
							else if (roDs.Tables[iTable].Columns[iCol].DataType == typeof(DateTime))
							{
								oBaseDataType.ValueType = (int)CEnumerator.DBManager.DataTypes.DateTime;
							}
							else if (roDs.Tables[iTable].Columns[iCol].DataType == typeof(decimal))
							{
								oBaseDataType.ValueType = (int)CEnumerator.DBManager.DataTypes.Decimal;
							}

							oListOfFields.Add(oBaseDataType);
						}
						oListOfObjects.Add(oListOfFields);
					}
					oDataResponse.DataList.Add(roDs.Tables[iTable].TableName.ToString(), oListOfObjects);

				}
			}
			finally
			{
				oListOfObjects = null;
				oListOfFields = null;

			}
			return oDataResponse;
		}

		public CEnumerator.ReturnCode GetInputSchemaManageLink(CEnumerator.Link.Operations eOperation, ref DataSet roDsSchema)
		{
			CEnumerator.ReturnCode functionReturnValue = CEnumerator.ReturnCode.NS_FAILED;
			CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
			List<string> oErrorInfo = null;
			try
			{
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
				// Starts from an empty data set, so an unknown operation leaves zero tables and
				// the check below keeps NS_FAILED.
				roDsSchema = new DataSet();
				switch (eOperation)
				{
					case CEnumerator.Link.Operations.CREATE_LINK:
						roDsSchema = GetSchemaCreateLink();
						break;
					case CEnumerator.Link.Operations.UPDATE_LINK:
						roDsSchema = GetSchemaUpdateLink();
						break;
					case CEnumerator.Link.Operations.ACCESS_LINK:
						roDsSchema = GetSchemaAccessLink();
						break;
					case CEnumerator.Link.Operations.GENERATE_OTP:
						roDsSchema = GetSchemaGenerateOTP();
						break;
					case CEnumerator.Link.Operations.REMOVE_LINK:
						roDsSchema = GetSchemaRemoveLink();
						break;
					default:
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.LINK, 2));
						break;
				}
				// Success depends only on the schema having at least one table, not on which
				// branch ran.
				if (roDsSchema != null && roDsSchema.Tables.Count > 0)
				{
					functionReturnValue = CEnumerator.ReturnCode.NS_SUCCESS;
				}
			}
			catch (Exception oExp)
			{
				oErrorInfo = new List<string>();
				oErrorInfo.Add(oExp.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.LINK, 1, oErrorInfo, 1));
			}
			finally
			{
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
				oDiagnostics = null;
				oErrorInfo = null;
			}
			return functionReturnValue;
		}

		/// <summary>
		/// Validation for Create, Update and Access Link
		/// </summary>
		public CEnumerator.ReturnCode ValidateManageLink(CEnumerator.Link.Operations eOperation, ref DataSet oDsInput)
		{
			CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
			List<string> oErrorInfo = null;
			CEnumerator.ReturnCode eFunctionReturnValue = CEnumerator.ReturnCode.NS_FAILED;
			DataSet oLinkDetails = null;
			try
			{
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
				switch (eOperation)
				{
					case CEnumerator.Link.Operations.CREATE_LINK:
						eFunctionReturnValue = ValidateCreateLink(oDsInput);
						break;
					case CEnumerator.Link.Operations.UPDATE_LINK:
						// The link details loaded by update validation stay local to this method
						// and are not returned to the caller.
						eFunctionReturnValue = ValidateUpdateLink(oDsInput, ref oLinkDetails);
						break;
					case CEnumerator.Link.Operations.ACCESS_LINK:
						eFunctionReturnValue = ValidateAccessLink(oDsInput);
						break;
					case CEnumerator.Link.Operations.GENERATE_OTP:
						eFunctionReturnValue = ValidateGenerateOTP(oDsInput);
						break;
					case CEnumerator.Link.Operations.REMOVE_LINK:
						eFunctionReturnValue = ValidateRemoveLink(oDsInput);
						break;
					default:
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.LINK, 2));
						break;

				}
			}
			catch (Exception oExp)
			{
				oErrorInfo = new List<string>();
				oErrorInfo.Add(oExp.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.LINK, 1, oErrorInfo, 1));
				eFunctionReturnValue = CEnumerator.ReturnCode.NS_FAILED;
			}

			finally
			{
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
				oErrorInfo = null;
				oDiagnostics = null;
			}
			return eFunctionReturnValue;
		}

		/// <summary>
		/// Performs Create, Update, Access, Generate OTP and Remove Link
		/// </summary>
		public CEnumerator.ReturnCode ManageLink(CEnumerator.Link.Operations eLinkOperation, ref DataSet roDsInput)
		{
			CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
			List<string> oErrorInfo = null;
			CEnumerator.ReturnCode eFunctionReturnValue = CEnumerator.ReturnCode.NS_FAILED;

			try
			{
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
				switch (eLinkOperation)
				{
					case CEnumerator.Link.Operations.CREATE_LINK:
						eFunctionReturnValue = CreateLink(ref roDsInput);
						break;
					case CEnumerator.Link.Operations.UPDATE_LINK:
						eFunctionReturnValue = UpdateLink(ref roDsInput);
						break;
					case CEnumerator.Link.Operations.ACCESS_LINK:
						eFunctionReturnValue = AccessLink(ref roDsInput);
						break;
					case CEnumerator.Link.Operations.GENERATE_OTP:
						eFunctionReturnValue = GenerateOTP(ref roDsInput);
						break;
					case CEnumerator.Link.Operations.REMOVE_LINK:
						// RemoveLink gets the data set by value, so it cannot replace the caller's
						// reference the way the other operations can.
						eFunctionReturnValue = RemoveLink(roDsInput);
						break;
					default:
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.LINK, 2));
						// Returns from inside try, but the finally block still logs the exit.
						return eFunctionReturnValue;
				}
			}
			catch (Exception oExp)
			{
				oErrorInfo = new List<string>();
				oErrorInfo.Add(oExp.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.LINK, 1, oErrorInfo, 1));
				eFunctionReturnValue = CEnumerator.ReturnCode.NS_FAILED;
			}

			finally
			{
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
				oErrorInfo = null;
				oDiagnostics = null;
			}
			return eFunctionReturnValue;
		}

		public CEnumerator.ReturnCode GetLinkList(string[] sLinkFieldList, DataSet oDsListFilter, bool bLinkAccessDetailsRequired, ref DataSet roDsLinkDetails,bool bAllowDirtyReads = true)
		{
			CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
			CDBManager oDBManager;
			CTools oTools;
			CEnumerator.ReturnCode eFunctionReturnValue = CEnumerator.ReturnCode.NS_FAILED;
			List<string> oListOrderColumn = null;
			List<string> oTempList = null;

			List<string> olstErrorMessage = null;
			string sRestrictedLinkID = string.Empty;
			string sAdditionalListQuery = string.Empty;


			try
			{
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
				// Set before any query, so a failure before the fetch still hands the caller an
				// empty data set.
				roDsLinkDetails = new DataSet();
				oDBManager = new CDBManager(ref moBaton);
				oTools = new CTools(ref moBaton);

				//In case of empty field list default fields to be retrieved
				if (sLinkFieldList == null || ((sLinkFieldList != null) && sLinkFieldList.Length == 0))
				{
					sLinkFieldList = new string[] { "LINK_ID", "LINK_DESC", "CREATED_ON" };
				}

				// The return code is not checked. Without filter rows both strings keep the values
				// passed in, which are empty here, so the query runs unrestricted.
				GetFilterCondition(oDsListFilter,ref sRestrictedLinkID,ref sAdditionalListQuery);

				oListOrderColumn = new List<string>();
				oTempList = new List<string>();
				oTempList.Add(oTools.CompileSQL(sRestrictedLinkID));

				//If link access details are required then including in field list
				if (bLinkAccessDetailsRequired == true)
				{
					#region Adding Field List
					// The three access columns are appended only when absent. Contains compares
					// exactly, so a differently cased name already in the list gets added a second
					// time.
					if (!sLinkFieldList.Contains("ACCESSED_BY"))
					{ 
						List<string> oLinkList = sLinkFieldList.ToList();                  
						oLinkList.Add("ACCESSED_BY");
						sLinkFieldList = oLinkList.ToArray(); 
					}
					if (!sLinkFieldList.Contains("FIRST_ACCESSED_ON"))
					{ 
						List<string> oLinkList = sLinkFieldList.ToList();                   
						oLinkList.Add("FIRST_ACCESSED_ON");
						sLinkFieldList = oLinkList.ToArray(); 
					}
					if (!sLinkFieldList.Contains("LAST_ACCESSED_ON"))
					{ 
						List<string> oLinkList = sLinkFieldList.ToList();                  
						oLinkList.Add("LAST_ACCESSED_ON");
						sLinkFieldList = oLinkList.ToArray(); 
					} 
					#endregion Adding Field List

					// The additional filter text goes after the field-filtered list query, and the
					// whole statement is then ordered by CREATED_ON.
					oListOrderColumn.Add(CSQLManager.MakeOrder(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.LINK, (int)CEnumerator.SQLBank.LINK.Q_LINK_LIST, oTempList), string.Join(",", sLinkFieldList)) + sAdditionalListQuery, "CREATED_ON"));
				}
				//If link access details are not required then using restricted link query
				else
				{
					// Without access details the restricted-link query is used, and it is not
					// ordered here.
					oListOrderColumn.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.LINK, (int)CEnumerator.SQLBank.LINK.Q_RESTRICTED_LINK, oTempList), string.Join(",", sLinkFieldList))+ sAdditionalListQuery);
				}
				roDsLinkDetails = oDBManager.GetData(oListOrderColumn,bAllowDirtyReads);
				// An empty result is thrown and caught just below, so it is reported as LINK
				// message 1 with the GET_LINK_LIST_FAILED text and returns NS_FAILED.
				if ((roDsLinkDetails == null) || (roDsLinkDetails.Tables.Count < 1))
				{
					throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.LINK, (int)CEnumerator.F_LINK.GET_LINK_LIST_FAILED));
				}
				eFunctionReturnValue = CEnumerator.ReturnCode.NS_SUCCESS;
			}
			catch (Exception oExp)
			{
				olstErrorMessage = new List<string>();
				olstErrorMessage.Add(oExp.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.LINK, 1, olstErrorMessage, 1));
				eFunctionReturnValue = CEnumerator.ReturnCode.NS_FAILED;
			}
			finally
			{
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
				oDiagnostics = null;
				oDBManager = null;
				oListOrderColumn = null;
				oTempList = null;
				olstErrorMessage = null;
				oTools = null;
			}
			return eFunctionReturnValue;
		}

		public CEnumerator.ReturnCode GetLinkDetails(int iLinkID, ref DataSet roDsLinkDetails, List<CEnumerator.Link.LinkProperties> eLinkProperties = null,bool bAllowDirtyReads = false)
		{
			CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
			CDBManager oDBManager=null;
			CEnumerator.ReturnCode eFunctionReturnValue = CEnumerator.ReturnCode.NS_FAILED;
			CEnumerator.ReturnCode eReturnValue = CEnumerator.ReturnCode.NS_FAILED;
			DataSet oLinkDetails = null;
			List<string> oListOrderColumn = null;
			List<string> oTempList = null;
			List<string> olstTableName = null;

			List<string> olstErrorMessage = null;
			bool bAllDetailsRequired = false;

			try
			{
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

				// Only negative ids are rejected. Zero goes on to the queries.
				if (iLinkID < 0)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.LINK, 2));
					return eFunctionReturnValue;
				}
				oDBManager = new CDBManager(ref moBaton);
				CTools oTools = new CTools(ref moBaton);
				if (eLinkProperties == null)
				{
					eLinkProperties = new List<CEnumerator.Link.LinkProperties>();
				}
				// A null or empty property list means that all four sections are fetched.
				if (eLinkProperties.Count <= 0)
				{
					bAllDetailsRequired = true;
				}
				olstTableName = new List<string>();
				oListOrderColumn = new List<string>();
				roDsLinkDetails = new DataSet();

				// The order of these blocks fixes both the query order and the table names.
				// olstTableName and oListOrderColumn must stay in step, because the names are
				// applied by index below.
				if (eLinkProperties.Contains(CEnumerator.Link.LinkProperties.LINK_DETAILS) || bAllDetailsRequired == true)
				{
					oTempList = new List<string>();
					oTempList.Add(iLinkID.ToString());                    
					// The four empty URL columns reserve places that the ATOM_LINK_URL merge fills
					// in later.
					oListOrderColumn.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.LINK, (int)CEnumerator.SQLBank.LINK.Q_GET_LINK, oTempList), "LINK_ID,LINK_DESC,OBJECT_TYPE,ALLOW_EXT_ACCESS,VERSION_SPECIFIC,ENABLE_OTP,DIRECT_DOWNLOAD,EXPIRY_DATE,CREATED_ON,CREATED_BY,'' as INT_URL,'' as EXT_URL,'' as RESTRICTED_INT_URL,'' as RESTRICTED_EXT_URL"));
					olstTableName.Add("LINK_DETAILS");
				}
				if (eLinkProperties.Contains(CEnumerator.Link.LinkProperties.LINK_OBJECTS) || bAllDetailsRequired == true)
				{
					oTempList = new List<string>();
					oTempList.Add(iLinkID.ToString());
					oListOrderColumn.Add(CSQLManager.GetSQL(CEnumerator.Modules.LINK,(int)CEnumerator.SQLBank.LINK.Q_LINK_OBJECTS, oTempList));
					olstTableName.Add("LINK_OBJECTS");                   
				}
				if (bAllDetailsRequired == true || eLinkProperties.Contains(CEnumerator.Link.LinkProperties.DIST_OPTIONS) == true)
				{
					oTempList = new List<string>();
					oTempList.Add(iLinkID.ToString());
					oListOrderColumn.Add(CSQLManager.GetSQL(CEnumerator.Modules.LINK, (int)CEnumerator.SQLBank.LINK.Q_LINK_DIST_OPTIONS, oTempList));
					olstTableName.Add("LINK_DIST_OPTIONS");
				}
				if (bAllDetailsRequired == true || eLinkProperties.Contains(CEnumerator.Link.LinkProperties.ACCESS_DETAILS) == true)
				{
					oTempList = new List<string>();
					oTempList.Add(iLinkID.ToString());
					oListOrderColumn.Add(CSQLManager.GetSQL(CEnumerator.Modules.LINK, (int)CEnumerator.SQLBank.LINK.Q_LINK_ACCESS_DETAILS, oTempList));
					olstTableName.Add("LINK_ACCESS_DETAILS");
				}
				roDsLinkDetails = oDBManager.GetData(oListOrderColumn,bAllowDirtyReads);
				// Fewer tables than queries is treated as a failure. For example, two requested
				// sections with one table returned adds GET_LINK_DETAILS_FAILED and gives
				// NS_FAILED.
				if (roDsLinkDetails == null || roDsLinkDetails.Tables.Count < olstTableName.Count)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.LINK, (int)CEnumerator.F_LINK.GET_LINK_DETAILS_FAILED));
					return eFunctionReturnValue;
				}
				// For example, properties {LINK_OBJECTS, ACCESS_DETAILS} produce Tables[0] =
				// LINK_OBJECTS and Tables[1] = LINK_ACCESS_DETAILS. With no LINK_DETAILS table,
				// neither branch below runs and the result is NS_SUCCESS.
				for (int iList = 0; iList < olstTableName.Count; iList++)
				{
					roDsLinkDetails.Tables[iList].TableName = olstTableName[iList];
				}

				if ((roDsLinkDetails != null) && (roDsLinkDetails.Tables.Contains("LINK_DETAILS")) && (roDsLinkDetails.Tables["LINK_DETAILS"].Rows.Count > 0))
				{
					eReturnValue = CreateLinkURL(new int[] { iLinkID }, ref oLinkDetails);
					// The primary key on LINK_ID lets Merge match the URL row to the existing
					// detail row by key and fill its URL columns.
					roDsLinkDetails.Tables["LINK_DETAILS"].PrimaryKey = new DataColumn[1] { roDsLinkDetails.Tables["LINK_DETAILS"].Columns["LINK_ID"] };
					if ((oLinkDetails != null) && (oLinkDetails.Tables.Count > 0) && (oLinkDetails.Tables["ATOM_LINK_URL"].Rows.Count > 0))
					{
						// The merge runs before the URL result is checked, so any URLs that came
						// back are kept even when NS_WARNING is returned.
						roDsLinkDetails.Tables["LINK_DETAILS"].Merge(oLinkDetails.Tables["ATOM_LINK_URL"]);
					}
					//If fails return with warning
					if (eReturnValue != CEnumerator.ReturnCode.NS_SUCCESS)
					{
						eFunctionReturnValue = CEnumerator.ReturnCode.NS_WARNING;
						return eFunctionReturnValue;
					}
				}
				//Check if link doesnt exists
				else if ((roDsLinkDetails != null) && (roDsLinkDetails.Tables.Contains("LINK_DETAILS")) && (roDsLinkDetails.Tables["LINK_DETAILS"].Rows.Count == 0))
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.LINK, (int)CEnumerator.F_LINK.ACCESS_LINK_FAILED));
					return eFunctionReturnValue;
				}
				eFunctionReturnValue = CEnumerator.ReturnCode.NS_SUCCESS;
			}
			catch (Exception oExp)
			{
				olstErrorMessage = new List<string>();
				olstErrorMessage.Add(oExp.Message);

				// The return value is set to NS_SUCCESS only as the last step, so any exception
				// leaves NS_FAILED.
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.LINK, 1, olstErrorMessage, 1));
			}
			finally
			{
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
				oDiagnostics = null;
				oDBManager = null;
				olstErrorMessage = null;

				oListOrderColumn = null;
				oTempList = null;
				olstTableName = null;

			}
			return eFunctionReturnValue;
		}

		/// <summary>
		/// Returns list filter schema
		/// </summary>
		public DataSet GetSchemaLinkFilter()
		{
			// Describes the filter shape that GetFilterCondition reads: one CONDITION code and one
			// VALUE text per row. There is no catch block.
			CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
			DataSet oDsFilterData = new DataSet();
			DataTable oInputMain = null;

			try
			{
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
				CTools oTools = new CTools(ref moBaton);

				oInputMain = new DataTable();
				oInputMain.TableName = "INPUT_MAIN";

				oTools.AddInputDataColumn(ref oInputMain, "CONDITION", CEnumerator.DBManager.DataTypes.INTEGER);
				oTools.AddInputDataColumn(ref oInputMain, "VALUE", CEnumerator.DBManager.DataTypes.STRING);

				oDsFilterData.Tables.Add(oInputMain);
				// CONDITION is the key, so adding a second row with the same condition code to
				// this table raises a constraint error.
				oDsFilterData.Tables["INPUT_MAIN"].PrimaryKey = new System.Data.DataColumn[1] { oDsFilterData.Tables["INPUT_MAIN"].Columns["CONDITION"] };



			}
			finally
			{
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
				oDiagnostics = null;
				oInputMain = null;
			}
			return oDsFilterData;
		}
		/// <summary>
		/// This function returns filter condition for GetLinkList
		/// </summary>
		private CEnumerator.ReturnCode GetFilterCondition(DataSet oDsLinkFilter, ref string sResultantCondition,ref string sAdditionalCondition)
		{
			CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
			int iCondition = -1;
			int iResult = -1;
			List<string> olstErrorMessage = null;
			string sLinkId = string.Empty;
			CEnumerator.ReturnCode eFunctionReturnValue = CEnumerator.ReturnCode.NS_FAILED;
			try
			{
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

				// The output strings are touched only when INPUT_MAIN has at least one row.
				// Otherwise both keep the caller's values and NS_FAILED is returned.
				if (!(oDsLinkFilter == null) && (oDsLinkFilter.Tables.Count >= 1) && oDsLinkFilter.Tables.Contains("INPUT_MAIN") && (oDsLinkFilter.Tables["INPUT_MAIN"].Rows.Count >= 1))
				{
					sResultantCondition= string.Empty;

					for (int i = 0; i < oDsLinkFilter.Tables["INPUT_MAIN"].Rows.Count; i++)
					{
						// Rows whose CONDITION does not parse as an integer are skipped without a
						// message.
						if (Int32.TryParse(oDsLinkFilter.Tables["INPUT_MAIN"].Rows[i]["CONDITION"].ToString(), out iCondition))
						{
							switch (iCondition)
							{
								//Fetching link ids
								case (int)CEnumerator.F_LINK.CONDITION_LINK_ID:
									// Link ids from several rows are joined with commas. For
									// example, values "5" and "7" give "5,7" and later " WHERE
									// LH.LINK_ID IN (5,7)".
									sLinkId = (sLinkId.Length > 0 ? sLinkId + "," : "") + oDsLinkFilter.Tables["INPUT_MAIN"].Rows[i]["VALUE"].ToString();
									break;
								//Fetching filter condition regarding , Created by me
								case (int)CEnumerator.F_LINK.CONDITION_CREATED_BY_ME:
									// A VALUE that does not parse sets iResult to 0, and only
									// exactly 1 turns on the created-by condition.
									Int32.TryParse(oDsLinkFilter.Tables["INPUT_MAIN"].Rows[i]["VALUE"].ToString(),out iResult);
									break;
								case (int)CEnumerator.F_LINK.CONDITION_ADDITIONAL_FILTER:
									// If several rows carry this condition, the last one wins. The
									// text is used as given.
									sAdditionalCondition=oDsLinkFilter.Tables["INPUT_MAIN"].Rows[i]["VALUE"].ToString();break;
							}
						}
					}
					if (iResult == 1)
					{
						// The login name is wrapped on both sides by the same marker token instead
						// of literal quote characters.
						sResultantCondition = "WHERE LH.CREATED_BY=*_NCS_SINGLE_QUOTES_*" + moBaton.msLoginName + "*_NCS_SINGLE_QUOTES_*";
					}
					if (sLinkId.Length > 0)
					{
						// When both filters are present, the link id condition replaces the
						// created-by condition instead of being combined with it.
						sResultantCondition= " WHERE LH.LINK_ID IN (" + sLinkId + ")";
					}
					if (sAdditionalCondition.Length>0)
					{
						// GetLinkList appends this WHERE clause after the restriction built from
						// sResultantCondition.
						sAdditionalCondition = " WHERE " + sAdditionalCondition;
					}
					eFunctionReturnValue = CEnumerator.ReturnCode.NS_SUCCESS;
				}
			}

			catch (Exception oExp)
			{
				olstErrorMessage = new List<string>();
				olstErrorMessage.Add(oExp.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.LINK, 1, olstErrorMessage, 1));
			}
			finally
			{
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
				oDiagnostics = null;
				olstErrorMessage = null;
			}
			return eFunctionReturnValue;
		}

		/// <summary>
		/// This function creates the ATOM_LINK_URL table holding the URLs of links
		/// </summary>
		private DataTable CreateLinkURLTable()
		{
			// Builds the empty shape that CreateLinkURL results use. Its four URL column names
			// match the blank columns that GetLinkDetails selects, which is what lets the merge
			// fill them.
			CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
			DataTable oInputMain = null;
			try
			{
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
				CTools oTools = new CTools(ref moBaton);
				oInputMain = new DataTable();
				oInputMain.TableName = "ATOM_LINK_URL";
				oTools.AddInputDataColumn(ref oInputMain, "LINK_ID", CEnumerator.DBManager.DataTypes.INTEGER, true);
				oTools.AddInputDataColumn(ref oInputMain, "INT_URL", CEnumerator.DBManager.DataTypes.STRING , true);
				oTools.AddInputDataColumn(ref oInputMain, "EXT_URL", CEnumerator.DBManager.DataTypes.STRING , true);
				oTools.AddInputDataColumn(ref oInputMain, "RESTRICTED_INT_URL", CEnumerator.DBManager.DataTypes.STRING , true);
				oTools.AddInputDataColumn(ref oInputMain, "RESTRICTED_EXT_URL", CEnumerator.DBManager.DataTypes.STRING , true);
				// Keying on LINK_ID gives one URL row per link and lets the merge in
				// GetLinkDetails find the matching detail row.
				oInputMain.PrimaryKey = new System.Data.DataColumn[1] { oInputMain.Columns["LINK_ID"] };

			}
			finally
			{
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
				oDiagnostics = null;
			}
			return oInputMain;
		}
	}
}
