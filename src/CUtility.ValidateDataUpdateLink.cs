/*
 * Checks a DataSet for a link update request, requiring a main table of link settings plus four
 * tables of objects and distribution options to add or remove. Each table is checked in turn by
 * one shared CTools instance, which gets the table name, comma-separated required columns and key
 * columns, and appends any problems to a local message list passed by reference. The method
 * returns Success only when every check passes. Messages gathered along the way are copied onto
 * the shared baton in the finally block, so callers read them there whatever the outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Data;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
  public partial class CUtility
  {
    private ReturnCode ValidateDataUpdateLink(DataSet oDsInputData)
    {
        // Entry is logged here and exit in the finally block, so the two diagnostic calls stay
        // paired on every path, including thrown exceptions.
        CDiagnostics clsDiag = new CDiagnostics(ref moBaton);
        //声明接口方法变量
        string sInputTable = "";
        string sInputFields = "";
        string sInputPK = "";
        StringBuilder sb;
        // Starts as Failure so that a null input, an exception or any failed table check all
        // return Failure without another assignment.
        ReturnCode retunValue = ReturnCode.Failure;
        // Stays null when the input is null, which the finally block checks before copying
        // messages to the baton.
        List<CMessage> lstValidateMsg = null;
        List<string> lstKeys = null;
        bool blnMainTable;//标题：数据集中包含必须的table名称。
        bool blnLinkObjectAdd;
        bool blnLinkObjectRemove;
        bool blnLinkDistributionOptionAdd;
        bool blnLinkDistributionOptionRemove;

        try
        {
            clsDiag.WrenchDiagnosis(DiagnosisTrigger.CallFastMethodIn);

            if (oDsInputData != null)
            {
              lstValidateMsg = new List<CMessage>();

              // Fewer than five tables only adds a message, and validation continues, so each of
              // the five checks below still runs.
              if (oDsInputData.Tables.Count < 5)
              {
                lstValidateMsg.Add(CMsgManager.GetMessage(Modules.BizLogic, 2));//DataSet incomplete.
              }

              CTools oValidateTable = new CTools(ref moBaton); 

              sb = new StringBuilder();

                //主要表格验证INPUT_MAIN
                #region  标题：数据集中包含必须的table名称。
                sInputTable = "INPUT_MAIN";
                sb.Append("PROCESS_ID,LINK_ID,EXPIRY_DATE,VERSION_SPECIFIC,ALLOW_EXTERNAL_ACCESS,ENABLE_OTP,DIRECT_DOWNLOAD");
                sInputFields = sb.ToString();
                // The main table always gets its key columns, unlike the four tables below.
                sInputPK = "PROCESS_ID,LINK_ID";

                blnMainTable = oValidateTable.ValidateInputDataTable(Modules.BizLogic, ref lstValidateMsg, ref oDsInputData, sInputTable,sInputFields,sInputPK);
                #endregion

                //主要表格验证INPUT_LINK_OBJECT_ADD
                #region  标题：数据集中包含必须的table名称。
                sb = null; sInputPK = String.Empty;
                sInputTable = "INPUT_LINK_OBJECT_ADD";
                sb = new StringBuilder();
                sb.Append("PROCESS_ID,OBJECT_ID");
                sInputFields = sb.ToString();
                // Key columns are passed only when the table exists and has at least one row. A
                // missing or empty table gets an empty key string, so an INPUT_LINK_OBJECT_ADD
                // table with zero rows is checked with key "".
                if (oDsInputData.Tables["INPUT_LINK_OBJECT_ADD"] != null && oDsInputData.Tables["INPUT_LINK_OBJECT_ADD"].Rows.Count > 0)
                {
                    sInputPK = sb.ToString();
                }
                else
                {
                    sInputPK = String.Empty;
                }

                blnLinkObjectAdd = oValidateTable.ValidateInputDataTable(Modules.BizLogic, ref lstValidateMsg, ref oDsInputData, sInputTable, sInputFields, sInputPK);
                #endregion

                //主要表格验证INPUT_LINK_OBJECT_REMOVE
                #region  标题：数据集中包含必须的table名称。
                sb = null; sInputPK = String.Empty;
                sInputTable = "INPUT_LINK_OBJECT_REMOVE";
                sb = new StringBuilder();
                sb.Append("PROCESS_ID,OBJECT_ID");
                sInputFields = sb.ToString();
                if (oDsInputData.Tables["INPUT_LINK_OBJECT_REMOVE"] != null && oDsInputData.Tables["INPUT_LINK_OBJECT_REMOVE"].Rows.Count > 0)
                {
                    sInputPK = sb.ToString();
                }
                else
                {
                    sInputPK = String.Empty;
                }
                blnLinkObjectRemove = oValidateTable.ValidateInputDataTable(Modules.BizLogic, ref lstValidateMsg, ref oDsInputData, sInputTable, sInputFields, sInputPK);
                #endregion

                //主要表格验证INPUT_LINK_DISTRIBUTION_OPTION_ADD
                #region  标题：数据集中包含必须的table名称。
                sb = null; sInputPK = String.Empty;
                sInputTable = "INPUT_LINK_DISTRIBUTION_OPTION_ADD";
                sb = new StringBuilder();
                sb.Append("PROCESS_ID,DISTRIBUTION_OPTION");
                if (oDsInputData.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"] != null && oDsInputData.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].Rows.Count > 0)
                {
                    sInputPK = sb.ToString();
                }
                else
                {
                    sInputPK = String.Empty;
                }
                // The fields and the key string come from the same builder text, so setting the
                // fields after the key changes nothing.
                sInputFields = sb.ToString();
                blnLinkDistributionOptionAdd = oValidateTable.ValidateInputDataTable(Modules.BizLogic,ref lstValidateMsg, ref oDsInputData, sInputTable, sInputFields, sInputPK);
                #endregion

                //主要表格验证INPUT_LINK_DISTRIBUTION_OPTION_REMOVE
                #region  标题：数据集中包含必须的table名称。
                sb = null; sInputPK = String.Empty;
                sInputTable = "INPUT_LINK_DISTRIBUTION_OPTION_REMOVE";
                sb = new StringBuilder();
                sb.Append("PROCESS_ID,DISTRIBUTION_OPTION");
                if (oDsInputData.Tables["INPUT_LINK_DISTRIBUTION_OPTION_REMOVE"] != null && oDsInputData.Tables["INPUT_LINK_DISTRIBUTION_OPTION_REMOVE"].Rows.Count > 0)
                {
                    sInputPK = sb.ToString();
                }
                else
                {
                    sInputPK = String.Empty;
                }
                sInputFields = sb.ToString();
                blnLinkDistributionOptionRemove = oValidateTable.ValidateInputDataTable(Modules.BizLogic, ref lstValidateMsg, ref oDsInputData, sInputTable, sInputFields,sInputPK);
                #endregion

                // All five results must be true. A single false leaves the return value at
                // Failure, and the gathered messages record the failed checks.
                if (blnMainTable && blnLinkObjectAdd && blnLinkObjectRemove && blnLinkDistributionOptionAdd && blnLinkDistributionOptionRemove) { retunValue = ReturnCode.Success; }
            }
            else
            {
                // A null input skips the message list and writes straight to the baton, so the
                // finally block has nothing more to add.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogic, 2), "");
            }
        }
        catch (Exception ex)
        {
            // The exception text becomes the single key filled into message 1.
            lstKeys = new List<string>();
            lstKeys.Add(ex.Message.ToString());
            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogic, 1, lstKeys), "");
        }
        finally
        {
            //Send back to caller
            if (lstValidateMsg != null && lstValidateMsg.Count > 0)
            {
                // This runs even after an exception, so table messages gathered before the failure
                // still reach the caller along with the error message.
                moBaton.Messages.AddRange(lstValidateMsg);
            }

            clsDiag.WrenchDiagnosis(DiagnosisTrigger.GlobalMethodOut);

            clsDiag = null;
            lstKeys = null;
            sb = null; 
            lstValidateMsg = null;
        }

        return retunValue;
    }
  }
}
