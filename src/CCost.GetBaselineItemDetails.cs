/*
 * Looks up the items of one baseline. It reads a baseline id and an optional list of budget line
 * item ids from the request's property list, turns them into two SQL parameters, and runs Baseline
 * statement 12 through the database manager. Outcome and errors go into moBaton's messages rather
 * than out as exceptions, and diagnostics start and finish calls bracket the work.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_FileManager;
using Wrench_Shared;
using Wrench_SQLBank;
using static Wrench_Shared.CEnumerator;
using Newtonsoft.Json;
using Wrench_DataContract.Utilities;

namespace PelvaNix
{
  public partial class CCost
  {
    /// <summary>
    /// addition for baseline
    /// </summary>
    public DataResponse GetBaselineItemDetails(DataRequest oBaselineItemRequest)
    {
      CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
      List<string> oMessageParameters = null;
      List<string> oSQLParam = null;
      Dictionary<string, string> oSQL = null;
      DataResponse oBaselineItemsResponse = null;
      // Stays -1 when no BASELINE_ID property holds a long, and the query still runs with "-1".
      long lBaseLineID = -1;
      List<int> BudgetLineItemIds = new List<int>();
      // Defaults to "0" so the second SQL parameter is never empty when no ids are sent.
      string BudgetLineItems = "0";

      try
      {
        oDiagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);

        if (oBaselineItemRequest == null || oBaselineItemRequest.objectProperties == null)
        {
          // A null request or property list records a failed message, sets ProcessStatus to -1 and
          // returns null.
          moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Baseline, (long)Messages.MsgDataError, null), string.Empty, -1, -1, string.Empty, MessageLevel: (int)MessageStatus.Failed, MessageType: MessageType.ModuleError, returnCode: ReturnCode.SystemError);
          moBaton.Messages.ProcessStatus = -1;
          return oBaselineItemsResponse;
        }

        for (int index = 0; index < oBaselineItemRequest.objectProperties.Count; index++)
        {
          // Property names match case-insensitively, and values of any type but long are ignored.
          if (oBaselineItemRequest.objectProperties[index].PROPERTY is string && ((string)oBaselineItemRequest.objectProperties[index].PROPERTY).ToUpper() == "BASELINE_ID" && oBaselineItemRequest.objectProperties[index].PROPERTY_VALUE is long)
          {
            lBaseLineID = oBaselineItemRequest.objectProperties[index].PROPERTY_VALUE;
          }

          // Repeated BUDGET_LINEITEM_ID entries all add to the same list.
          if (oBaselineItemRequest.objectProperties[index].PROPERTY is string && ((string)oBaselineItemRequest.objectProperties[index].PROPERTY).ToUpper() == "BUDGET_LINEITEM_ID")
          {
            if (oBaselineItemRequest.objectProperties[index].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
            {
              BudgetLineItemIds.AddRange(oBaselineItemRequest.objectProperties[index].PROPERTY_VALUE.ToObject<List<int>>());
            }
          }

        }

        oSQL = new Dictionary<string, string>();
        CDBManager oDBManager = new CDBManager(ref moBaton);

        oBaselineItemsResponse = new DataResponse();
        oSQLParam = new List<string>();
        oSQLParam.Add(lBaseLineID.ToString());

        if (BudgetLineItemIds.Count > 0)
        {
          // Ids 4 and 7 become "4,7".
          BudgetLineItems = string.Join(",", BudgetLineItemIds.Select(n => n.ToString()).ToArray());

        }
        oSQLParam.Add(BudgetLineItems);

        // Parameter order matters: the baseline id comes first, then the id list.
        oSQL.Add("BASELINE_ITEMS", CSQLManager.GetSQL(Modules.Baseline, 12, oSQLParam));

        oBaselineItemsResponse = new DataResponse();
        oBaselineItemsResponse = oDBManager.GetData(oSQL);
        moBaton.Messages.ProcessStatus = 1;
       }
      catch (Exception oEx)
      {
        oMessageParameters = new List<string>();
        oMessageParameters.Add(oEx.Message);
        // ProcessStatus is not set to 1 here. The method returns null or an empty response,
        // depending on where the failure happened.
        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Baseline, (long)Messages.MsgSystemError, oMessageParameters), string.Empty, -1, -1, string.Empty, MessageLevel: (int)MessageStatus.Failed, MessageType: MessageType.ModuleError, returnCode: ReturnCode.SystemError);
      }
      finally
      {
        oDiagnostic.WrenchDiagnosis(DiagnosisTrigger.Finish);
        oDiagnostic = null;
        oMessageParameters = null;
        oSQLParam = null;
        BudgetLineItems = null;
        BudgetLineItemIds = null;
      }

      return oBaselineItemsResponse;
    }
  }
}
