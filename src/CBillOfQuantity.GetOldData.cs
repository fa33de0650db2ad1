/*
 * Loads the stored details of one bill-of-quantity item as a multi-table DataSet. GetOldData
 * builds one filter on the item ID and passes it, with the bill ID and a language-specific
 * description field, to five SQL bank templates, one per result table. It runs all five in a
 * single GetData call. The shared moBaton carries the context that the tools, diagnostics and
 * database manager work on, and it also collects error messages.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
	public partial class CBillOfQuantity
	{
		#region BOQ_ITEM

        /// <summary>
        /// Gets Old Data.
        /// </summary>
        /// <param name="iBoqItemID"></param>
        /// <param name="iBoqId"></param>
        /// <returns></returns>
        /// <exception cref="T:Wrench_Shared.CWrenchException"></exception>
        /// <exception cref="T:Wrench_Shared.CDBException"></exception>
        /// <exception cref="T:Wrench_Shared.CMailBeeException"></exception>
        /// <exception cref="T:Wrench_Shared.CMetaException"></exception>
        /// <exception cref="T:Wrench_Shared.CMissingException"></exception>
        /// <exception cref="T:Wrench_Shared.CXmlException"></exception>
        /// <exception cref="T:Wrench_Shared.CCachingException"></exception>
        /// <exception cref="T:Wrench_Shared.CCryption_Exception"></exception>
        /// <exception cref="T:Wrench_Shared.CDataSetDoesntMatchClassException"></exception>
        /// <exception cref="T:Wrench_Shared.CZipException"></exception>
        /// <exception cref="T:System.Exception"></exception>
        /// <exception cref="T:Wrench_Shared.CJsonParseException"></exception>
        /// <exception cref="T:Wrench_Shared.CDefaultSetting_NotFoundException"></exception>
        /// <exception cref="T:Wrench_Shared.COperationFailedException"></exception>
        /// <exception cref="T:Wrench_Shared.CInvalidSQLException"></exception>
        /// <exception cref="T:Wrench_Shared.CInvalidReturnCodeException"></exception>
        /// <exception cref="T:Wrench_Shared.CInvalidAttributeValueException"></exception>
        /// <exception cref="T:Wrench_Shared.CInadequateUserRightsException"></exception>
        /// <exception cref="T:Wrench_Shared.CWrongUsageException"></exception>
        /// <exception cref="T:Wrench_Shared.CMissingSettingException"></exception>
        /// <exception cref="T:Wrench_Shared.CNoneReturnedException"></exception>
        /// <exception cref="T:Wrench_Shared.CDoubleEntryException"></exception>
        /// <exception cref="T:Wrench_Shared.CExcessReturnedException"></exception>
        /// <exception cref="T:Wrench_Shared.CMissingDataException"></exception>
        /// <exception cref="T:MailBee.ImapMail.ImapException"></exception>
        /// <exception cref="T:Wrench_Shared.COrganizationCreationException"></exception>
        /// <exception cref="T:Wrench_Shared.COrganizationModuleCreationException"></exception>
        /// <exception cref="T:Wrench_Shared.COrganizationTypeSettingCreationException"></exception>
        /// <exception cref="T:Wrench_Shared.COrganizationUserCreationException"></exception>
        /// <exception cref="T:Wrench_Shared.CFailedToRollBackException"></exception>
        /// <exception cref="T:Wrench_Shared.CSubObjectDoesntExistException"></exception>
        /// <exception cref="T:Wrench_Shared.CFailedToCommit"></exception>
        /// <exception cref="T:Wrench_Shared.CConstraintException"></exception>
        /// <exception cref="T:Wrench_Shared.CAlreadyUpdatedException"></exception>
        /// <exception cref="T:Wrench_Shared.CInvalidModelStateException"></exception>
        /// <exception cref="T:Wrench_Shared.CUnAuthorizedOperationException"></exception>
        public DataSet GetOldData(int iBoqItemID, int iBoqId)
		{
			IResponse oResponse = new DataResponse();
			IResponse oChildResponse = new DataResponse();
			CTools oTools = new CTools(ref moBaton);
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			CDBManager oDBManager = null;
			List<string> olstMessageParameters = null;
			List<string> olstSQLParameters = null;
			List<SQL> olstSQL = new List<SQL>();
			DataSet oDataSet = null;
			string condition = string.Empty;


			try
			{
				// The Started trigger is paired with the Ended trigger in the finally block, so
				// every call logs both, even when a query fails.
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Started);
				oDBManager = new CDBManager(ref moBaton);

				// Builds the item filter from the integer ID, so for iBoqItemID 42 the text is "
				// AND BID.BOQ_ITEM_ID IN( 42 )". Because it starts with AND, it is meant to follow
				// other conditions in the query text.
				condition = condition + " AND BID.BOQ_ITEM_ID IN( " + iBoqItemID + " )";

				// Get Details
				olstSQL = new System.Collections.Generic.List<Wrench_DataContract.Utilities.SQL>();

				olstSQLParameters = new List<string>();

				// All five queries receive this same three-item list: the item filter, then the
				// bill ID as text, then the description column chosen for the current language.
				// Changing the order changes what each template is given.
				olstSQLParameters.Add(condition);
				olstSQLParameters.Add(iBoqId.ToString());
				olstSQLParameters.Add(oTools.GetLanguageSpecificField("DESCRIPTION"));
				// Each SQL entry pairs a template number with a table name, and that table name is
				// how callers find each result in the returned DataSet. The tables come back as
				// BOQ_ITEM_DETAILS, BOQ_ITEM_IMAGES, BOQ_ITEM_ATTACHMENTS, BOQ_ITEM_RATESPLITUP
				// and BOQ_ITEM_AREA_QTY.
				olstSQL.Add(new SQL() { TableName = "BOQ_ITEM_DETAILS", Query = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 3, olstSQLParameters) });
				olstSQL.Add(new SQL() { TableName = "BOQ_ITEM_IMAGES", Query = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 4, olstSQLParameters) });
				olstSQL.Add(new SQL() { TableName = "BOQ_ITEM_ATTACHMENTS", Query = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 5, olstSQLParameters) });
				olstSQL.Add(new SQL() { TableName = "BOQ_ITEM_RATESPLITUP", Query = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 6, olstSQLParameters) });
				olstSQL.Add(new SQL() { TableName = "BOQ_ITEM_AREA_QTY", Query = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 7, olstSQLParameters) });

				if (olstSQL != null && olstSQL.Count > 0)
				{
					// One GetData call runs the whole batch and fills a single DataSet with one
					// table per entry.
					oDataSet = oDBManager.GetData(olstSQL, false);
				}
			}
			catch (Exception oException)
			{
				// The exception is not rethrown. Its message becomes the parameter of BIZLOGIC
				// message 1 and is added to moBaton.Messages, so callers must read the baton to
				// learn that the call failed.
				olstMessageParameters = new List<string>();
				olstMessageParameters.Add(oException.Message);

				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, olstMessageParameters));
			}
			finally
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Ended);

				oDiag = null;
				oDBManager = null;

				olstMessageParameters = null;
				olstSQLParameters = null;
			}

			// Returns null when anything before or during GetData threw. Otherwise it returns the
			// DataSet produced by GetData.
			return oDataSet;
		}



		#endregion BOQ_ITEM
	}
}
