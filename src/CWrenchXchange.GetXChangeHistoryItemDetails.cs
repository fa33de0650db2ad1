/*
 * Looks up the stored details of one exchange by the XCHANGE_CODE property of the request and
 * returns them as the WRENCH_XCHANGE_DETAILS table. Errors are logged to moBaton.Messages, and the
 * response is then returned without that table.
 */
using System;
using System.Collections.Generic;
using PelvaNix;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
public partial class CWrenchXchange
	{

		public DataResponse GetXChangeHistoryItemDetails(DataRequest dataRequest)
		{
			DataResponse dataResponse = new DataResponse();
			CDiagnostics cDiagnostics = new CDiagnostics(ref moBaton);
			CDBManager cDBManager = new CDBManager(ref moBaton);
			CWebAPIManager cWebAPIManager = new CWebAPIManager(ref moBaton);
			string empty = string.Empty;
			try
			{
				cDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLayer);
				// A null dataRequest throws here, and the catch logs it as message 1.
				if (dataRequest.objectProperties != null)
				{
					for (int i = 0; i < dataRequest.objectProperties.Count; i++)
					{
						// Names match case-insensitively and the last XCHANGE_CODE wins; without
						// one, an empty code is passed to the SQL.
						if ((dataRequest.objectProperties[i].PROPERTY is string && dataRequest.objectProperties[i].PROPERTY.ToUpper().Equals("XCHANGE_CODE")))
						{
							empty = dataRequest.objectProperties[i].PROPERTY_VALUE;
						}
					}
				}
				Dictionary<string, string> dictionary = new Dictionary<string, string>();
				List<string> list = new List<string>();
				list.Add(empty);
				dictionary.Add("WRENCH_XCHANGE_DETAILS", CSQLManager.GetSQL(CEnumerator.Modules.Wrench_XChange, 11, list));
				// DataList is replaced by the query result, keyed by the dictionary name above.
				dataResponse.DataList = cDBManager.GetData(dictionary, false, null).DataList;
			}
			catch (Exception ex)
			{
				List<string> list2 = new List<string>();
				list2.Add(ex.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Wrench_XChange, 1, list2));
			}
			finally
			{
				cDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitModule);
			}
			return dataResponse;
		}
	}
}
