/*
 * Records the outcome of a mail fetch in its log row and updates one recipient's read status on a
 * document's correspondence. UpdateFetchMailLog finds the fetch log row for a mail id. It joins
 * every message queued on moBaton into error text and writes a status of 1 or -1.
 * GetSchemaManageCorrespondenceReadStatus builds the INPUT_MAIN layout that
 * ManageCorrespondenceReadStatus reads. That method calls ValidateManageCorrespondenceReadStatus,
 * which checks structure through ValidateDataManageCorrespondenceReadStatus before checking
 * values. The requested status is then reconciled with the stored one before the update runs, and
 * failures are reported through ReturnCode plus messages added to the shared moBaton.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;

using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_FileManager;
using Microsoft.Exchange.WebServices.Data;
using System.Net.Mail;
using System.Web.Hosting;
using static Wrench_Shared.CEnumerator;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Wrench_DataContract;
#endregion

namespace PelvaNix
{
public partial class CDocument
{
    #region Declarations


    #endregion

    #region Method(s)

    /// <summary>
    /// Returns Failure for a mail id below 1, a failed update or any exception. When no log row is
    /// found, or its id is not positive, nothing is written and Success is still returned.
    /// eRetValueParameter is the fetch outcome being recorded.
    /// </summary>
    public Wrench_Shared.CEnumerator.ReturnCode UpdateFetchMailLog(int iUniqueMailId, Wrench_Shared.CEnumerator.ReturnCode eRetValueParameter)
    {
        Wrench_Utilities.CDiagnostics moDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
        Wrench_Utilities.CDBManager moDBManager = null;
        List<string> Strings = null;
        List<string> SQLs = null;
        string strSetSQL = null;        
        DataSet moDsParm = null;
        string strErrMsg = null;        
        // Starting at Success lets the "no log row" path fall through to Success.
        Wrench_Shared.CEnumerator.ReturnCode eRetVal = Wrench_Shared.CEnumerator.ReturnCode.Success;
        int iFetchLogId = -1;
        DataSet moDs = new DataSet();

        try
        {
            moDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);

            if (iUniqueMailId < 1)
            {
                eRetVal = Wrench_Shared.CEnumerator.ReturnCode.Failure;

                return eRetVal;
            }

            moDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
            SQLs = new List<string>();

            Strings = new List<string>();
            Strings.Add(iUniqueMailId.ToString());

            // Query 51 of module D receives the mail id as its only argument and is read for
            // FETCH_MAIL_LOG_ID on the first returned row.
            moDs = moDBManager.GetData(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.D, 51, Strings));

            if (moDs != null && moDs.Tables.Count > 0 && moDs.Tables[0].Rows.Count > 0)
            {
                // If the value does not parse, TryParse sets iFetchLogId to 0, which the next
                // check treats the same as a missing row.
                int.TryParse(moDs.Tables[0].Rows[0]["FETCH_MAIL_LOG_ID"].ToString(),out iFetchLogId);

                if (iFetchLogId > 0)
                {
                    SQLs = new List<string>(); 

                    strSetSQL = string.Empty;
                    strErrMsg = string.Empty;

                    Strings = new List<string>();
                    moDsParm = new DataSet();

                    // Every message on moBaton at this point is included, including those from
                    // earlier steps that share the baton. For example, "A" and "B" become "A,B".
                    // The loop counts with Messages.Count but reads from MessageDetails.
                    for (int miCounter = 0; miCounter < moBaton.Messages.Count; miCounter++)
                    {
                        if (strErrMsg.Length == 0)
                        {
                            strErrMsg = (string)moBaton.Messages.MessageDetails[miCounter].Message;
                        }
                        else
                        {
                            strErrMsg = strErrMsg + "," + (string)moBaton.Messages.MessageDetails[miCounter].Message;
                        }
                    }
                    
                    // PrerequisiteFailure is recorded the same as Success, with PROCESS_STATUS 1.
                    // Every other code gets -1.
                    if (eRetValueParameter == Wrench_Shared.CEnumerator.ReturnCode.Success || eRetValueParameter == Wrench_Shared.CEnumerator.ReturnCode.PrerequisiteFailure)
                    {
                        CSQLManager.MakeParm(ref moDsParm, "PROCESS_STATUS", Wrench_Shared.CEnumerator.DBManager.DataTypes.TypeInt, 1.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
                    }
                    else
                    {
                        CSQLManager.MakeParm(ref moDsParm, "PROCESS_STATUS", Wrench_Shared.CEnumerator.DBManager.DataTypes.TypeInt, (-1).ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
                        // The ERROR parameter is added only when the joined text is non-empty, so
                        // a failure with no queued messages writes the status alone.
                        if (strErrMsg!=null && strErrMsg.Length > 0)
                        {
                            CSQLManager.MakeParm(ref moDsParm, "ERROR", Wrench_Shared.CEnumerator.DBManager.DataTypes.TypeNVarChar, strErrMsg, Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
                        }
                    }
                   
                    // The SET clause is built from the parameter DataSet, with the client time
                    // zone passed in.
                    strSetSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, moDsParm);

                    Strings.Add(strSetSQL);
                    Strings.Add(iFetchLogId.ToString());

                    // Query 1048 takes the SET clause first and the log id second, matching the
                    // order in Strings.
                    SQLs.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Correspondence, 1048, Strings));
                    
                    if (moDBManager.ExecuteSQL(SQLs) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                    {
                        eRetVal = Wrench_Shared.CEnumerator.ReturnCode.Failure;

                        return eRetVal;
                    }
                }
            }

            return eRetVal;
        }
        catch
        {
            // The exception is swallowed without queuing a message. Only the Failure code reports
            // it.
            eRetVal = Wrench_Shared.CEnumerator.ReturnCode.Failure;

            return eRetVal;
        }
        finally
        {
            moDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.End);

            moDiagnostics = null;
            moDBManager = null;
            moDsParm = null;

            Strings = null;
            strSetSQL = null;
            strErrMsg = null;
        }
    }

    /// <summary>
    /// No catch block is present, so an exception while building the columns reaches the caller
    /// after the finally block has run.
    /// </summary>
    public DataSet GetSchemaManageCorrespondenceReadStatus()
    {
        CDiagnostics moDiag = new CDiagnostics(ref moBaton);
        DataSet oDsInput = new DataSet();
        DataTable oDtInput = null;

        try
        {
            moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

            CTools oTools = new CTools(ref moBaton);

            oDtInput = new DataTable();
            oDtInput.TableName = "INPUT_MAIN";

            oTools.AddInputDataColumn(ref oDtInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.TypeInt, false, false, null, null, null, false, false, 0);
            oTools.AddInputDataColumn(ref oDtInput, "IDOC_ID", CEnumerator.DBManager.DataTypes.TypeInt, false, false, null, null, null, false, false, 0);
            // READ_ON is part of this layout but is absent from both column lists checked in
            // ValidateDataManageCorrespondenceReadStatus, so it is optional.
            oTools.AddInputDataColumn(ref oDtInput, "RECIPIENTS_TYPE", CEnumerator.DBManager.DataTypes.TypeInt, true, false, null, null, null, false, false, 0);            
            oTools.AddInputDataColumn(ref oDtInput, "RECIPIENTS", CEnumerator.DBManager.DataTypes.TypeNVarChar, true, false, null, null, null, false, false, 0);
            oTools.AddInputDataColumn(ref oDtInput, "READ_STATUS", CEnumerator.DBManager.DataTypes.TypeInt, true, false, null, null, null, false, false, 0);
            oTools.AddInputDataColumn(ref oDtInput, "READ_ON", CEnumerator.DBManager.DataTypes.TypeDateTime, true, false, null, null, null, false, false, 0);

            oDsInput.Tables.Add(oDtInput);
            // With PROCESS_ID as the primary key, a second row with the same PROCESS_ID is
            // rejected when it is added to the table.
            oDsInput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[1] { oDsInput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };            
        }
        finally
        {
            moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

            moDiag = null;
            oDtInput = null;
        }

        return oDsInput;
    }   

    /// <summary>
    /// Reads only the first INPUT_MAIN row. Status values handled are 0 to 3. Success is returned
    /// only after the update statement executes.
    /// </summary>
    public CEnumerator.ReturnCode ManageCorrespondenceReadStatus(ref DataSet oDsInput)
    {
        CDiagnostics oDiag = new CDiagnostics(ref moBaton);
        CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Failure;
        List<string> Strings = null;
        List<string> SQLs = null;
        string strSetSQL = string.Empty, strSQL = string.Empty, strReadOn = string.Empty;
        DataSet dsParm, ds;
        int idocumentcorr = -1, docreadstatus = -1, curreadstatus = -1;
        decimal dCorrId = decimal.MinusOne;

        try
        {
            oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

            // An empty or absent INPUT_MAIN queues message 2 of Correspondence and stops before
            // validation runs.
            if (oDsInput == null || oDsInput.Tables.Count <= 0 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count <= 0)
            {
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Correspondence,2,null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                return eRetVal;                
            }

            if (ValidateManageCorrespondenceReadStatus(oDsInput) != CEnumerator.ReturnCode.Success)
            {
                return eRetVal;
            }

            // Validation has already confirmed that IDOC_ID is positive and READ_STATUS is 0 to 3,
            // so these parses match what was checked.
            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), out idocumentcorr);
            
            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["READ_STATUS"].ToString(), out docreadstatus);

            CDBManager oDBManager = new CDBManager(ref moBaton);
            dsParm = new DataSet();

            CSQLManager.MakeParm(ref dsParm, "IDOC_ID", CEnumerator.DBManager.DataTypes.TypeInt, idocumentcorr.ToString(), CEnumerator.DBManager.DBOperators.Equal);            

            // CORR_ID is looked up in DOC_CORRESPONDENCE by IDOC_ID. dCorrId starts at -1 and is
            // passed by ref.
            oDBManager.GetFieldValue<decimal>("DOC_CORRESPONDENCE", "CORR_ID", ref dCorrId, dsParm);

            ds = new DataSet();

            Strings = new List<string>();
            Strings.Add(dCorrId.ToString());
            // Recipients text is placed directly into SQL text, so single quotes are doubled. For
            // example, O'Neil becomes O''Neil.
            Strings.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIPIENTS"].ToString().Replace("'", "''"));
            // Query 192, narrowed to READ_STATUS, fetches the stored status for this
            // correspondence and recipient.
            ds = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Correspondence, 192, Strings), "READ_STATUS"));
            if (ds != null && ds.Tables[0].Rows.Count > 0)
            {
                // If no row is returned, curreadstatus stays -1 and neither mapping below applies.
                int.TryParse(ds.Tables[0].Rows[0]["READ_STATUS"].ToString(), out curreadstatus);
            }

            // Requesting 0 while the stored value is 2 stores 3. Requesting 1 while it is 3 stores
            // 2. For example, requested 1 with stored 0 stays 1.
            if (docreadstatus == 0 && curreadstatus == 2)
            {
                docreadstatus = 3;
            }
            else if (docreadstatus == 1 && curreadstatus==3)
            {
                docreadstatus = 2;
            }

            // READ_ON is copied only when moving from stored 0 to 1 or 2, so a later read keeps
            // the earlier time. A null READ_ON yields an empty string, and no parameter is added.
            if (docreadstatus == 2 || docreadstatus == 1)
            {
                if (curreadstatus == 0)
                {
                    strReadOn = oDsInput.Tables["INPUT_MAIN"].Rows[0]["READ_ON"].ToString();
                }
            }            

            //update correspondence              
            dsParm = new DataSet();
            CSQLManager.MakeParm(ref dsParm, "READ_STATUS", CEnumerator.DBManager.DataTypes.TypeInt, docreadstatus.ToString(), CEnumerator.DBManager.DBOperators.Equal);
            // When strReadOn is empty, the SET clause carries READ_STATUS alone.
            if (strReadOn.Length > 0)
            {
                CSQLManager.MakeParm(ref dsParm, "READ_ON", CEnumerator.DBManager.DataTypes.TypeDateTime, strReadOn, CEnumerator.DBManager.DBOperators.Equal);
            }
            strSetSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsParm);

            Strings = new List<string>();            
            Strings.Add(strSetSQL);            
            Strings.Add(dCorrId.ToString());
            Strings.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIPIENTS"].ToString().Replace("'", "''"));
            // A supplied RECIPIENTS_TYPE narrows the update with "=". Without one, "<>" with -1 is
            // passed, so the row's type is compared against -1 instead.
            if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIPIENTS_TYPE"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIPIENTS_TYPE"].ToString().Length>0)
            {
                Strings.Add("=");
                Strings.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIPIENTS_TYPE"].ToString());
            }
            else
            {
                Strings.Add("<>");
                Strings.Add("-1");
            }

            // Query 1008 takes its arguments in this order: SET clause, CORR_ID, recipients,
            // operator, type value.
            strSQL = CSQLManager.GetSQL(CEnumerator.Modules.Correspondence, 1008, Strings);
            if (oDBManager.ExecuteSQL(strSQL) != CEnumerator.ReturnCode.Success)
            {
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MessageBoard, 26, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                return eRetVal;
            }
            eRetVal = CEnumerator.ReturnCode.Success;
        }
        catch (Exception objErr)
        {
            // The exception text is passed as the argument of message 1 and queued on moBaton.
            eRetVal = CEnumerator.ReturnCode.Failure;

            List<string> strMessageArr = new List<string>();            
            strMessageArr.Add(objErr.Message);
            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Correspondence, 1, strMessageArr,1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
        }
        finally
        {
            oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

            oDiag = null;
            Strings = null;
            SQLs = null;
            dsParm = null;
            ds = null;
        }

        return eRetVal;
    }

    /// <summary>
    /// Runs the structural check first, then reads the first row. IDOC_ID must be positive,
    /// READ_STATUS must be 0 to 3, and RECIPIENTS_TYPE, if present, must be 0 or 1. Each failure
    /// queues message 2 of Correspondence and stops.
    /// </summary>
    public CEnumerator.ReturnCode ValidateManageCorrespondenceReadStatus(DataSet oDsInput)
    {
        CDiagnostics oDiag = new CDiagnostics(ref moBaton);
        CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Failure;
        List<string> strMessageArr = null;
        int readstatus = -1, recipienttype=-1, ididoc=-1;

        try
        {
            oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

            if (ValidateDataManageCorrespondenceReadStatus(oDsInput) != CEnumerator.ReturnCode.Success)
            {
                return eRetVal;
            }

            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), out ididoc);
            if (ididoc <= 0)
            {
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Correspondence, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                return eRetVal;
            }

            // A READ_STATUS that does not parse becomes 0 through TryParse, which then passes the
            // range check below.
            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["READ_STATUS"].ToString(),out readstatus);
            if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIPIENTS_TYPE"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIPIENTS_TYPE"].ToString().Length > 0)
            {
                // The type is parsed only when present. An unparsable value becomes 0 and is
                // accepted.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIPIENTS_TYPE"].ToString(), out recipienttype);
            }

            if (readstatus != 1 && readstatus != 0 && readstatus != 2 && readstatus != 3)
            {
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Correspondence, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                return eRetVal;
            }

            // The presence test is repeated so that an absent type, which leaves recipienttype at
            // -1, is not rejected.
            if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIPIENTS_TYPE"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIPIENTS_TYPE"].ToString().Length > 0 && recipienttype != 0 && recipienttype != 1)
            {
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Correspondence, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                return eRetVal;
            }

            eRetVal = CEnumerator.ReturnCode.Success;
        }
        catch (Exception objErr)
        {
            eRetVal = CEnumerator.ReturnCode.Failure;

            strMessageArr = new List<string>();
            strMessageArr.Add(objErr.Message);

            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Correspondence, 1, strMessageArr,1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
        }
        finally
        {
            oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

            oDiag = null;
            strMessageArr = null;
        }

        return eRetVal;
    }

    /// <summary>
    /// Checks only structure. A null DataSet or one with no tables throws NucleusException, and the
    /// catch turns that into a queued message and Failure.
    /// </summary>
    private CEnumerator.ReturnCode ValidateDataManageCorrespondenceReadStatus(DataSet oDsInput)
    {
        CDiagnostics oDiag = new CDiagnostics(ref moBaton);
        string strMainTabName = string.Empty, strMainTabFixCols = string.Empty, strMainTabNotNullCols = string.Empty;
        List<CMessage> colMessages = null;
        List<string> strMessageArr = null;
        CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Success;

        try
        {
            oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

            if (oDsInput == null)
            {
                throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Correspondence, 2, null, 1));
            }

            if (oDsInput.Tables.Count < 1)
            {
                throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.MessageBoard, 36, null, 1));
            }                      

            colMessages = new List<CMessage>();
            CTools oTools = new CTools(ref moBaton);
            
            strMainTabName = "INPUT_MAIN";            
            // RECIPIENTS_TYPE must exist as a column but may hold nulls, because it is missing
            // from the not-null list.
            strMainTabFixCols = "PROCESS_ID,IDOC_ID,RECIPIENTS_TYPE,RECIPIENTS,READ_STATUS";            
            strMainTabNotNullCols = "PROCESS_ID,IDOC_ID,RECIPIENTS,READ_STATUS";

            // ValidateInputDataTable receives the module, the table name and both comma-separated
            // column lists, and collects its messages into colMessages.
            if (oTools.ValidateInputDataTable(CEnumerator.Modules.Correspondence, ref colMessages, ref oDsInput, strMainTabName, strMainTabFixCols, strMainTabNotNullCols) == false)
            {
                eRetVal = CEnumerator.ReturnCode.Failure;
            }
        }
        catch (Exception objErr)
        {
            eRetVal = CEnumerator.ReturnCode.Failure;

            strMessageArr = new List<string>();
            strMessageArr.Add(objErr.Message);

            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Correspondence, 1,strMessageArr,1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
        }
        finally
        {
            // Collected messages are moved onto moBaton in the finally block, so they are queued
            // even when an exception occurs after validation ran.
            if (colMessages != null && colMessages.Count > 0)
            {
                moBaton.Messages.AddRange(colMessages);
            }

            oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

            oDiag = null;
            colMessages = null;
            strMessageArr = null;
        }

        return eRetVal;
    }

    #endregion
}
}
