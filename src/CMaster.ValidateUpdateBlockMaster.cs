/*
 * Validates an update to a number-generator block definition and returns Ok only when no check
 * fails. Input validation, a security check and a BLOCK_ID check come first, and each can return
 * at once. If the block is found by ID, its stored row is loaded and any supplied field that
 * differs from it stops validation. Otherwise the code falls through to rules that depend on
 * BLOCK_TYPE, a DATA_TYPE check, a uniqueness check on BLOCK_CODE and checks on DEFAULT_VALUE,
 * which each add a message and keep going. Every message goes into moBaton.Messages, and a
 * diagnosis call pairs with one in finally.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_Utilities;
using System.Web;
using Microsoft.Exchange.WebServices.Data;
using Wrench_DataContract.Master;
using System.Linq;
using Wrench_DataContract;
using System.Runtime.ExceptionServices;
using Newtonsoft.Json;

namespace PelvaNix
{
    public partial class CMaster
    {

        /// <summary>
        /// Validate Block master update.
        /// </summary>

        private CEnumerator.ReturnCode ValidateUpdateBlockMaster(BlockMaster oBlockMaster)
        {
            // Starts as ValidationFailed, so every early return and the catch block report failure
            // unless the end of the try block replaces it with Ok.
            CEnumerator.ReturnCode nRetCode = CEnumerator.ReturnCode.ValidationFailed;
            var oDiagnostics = new CDiagnostics(ref moBaton);
            var oDBManager = new CDBManager(ref moBaton);
            var oTools = new CTools(ref moBaton);
            var oSecurity = new CSecurity(ref moBaton);
            DataSet oDataSet = new DataSet();
            // oDataSetLov holds the stored row for the block, and the supplied fields are compared
            // with the columns of its first row.
            DataSet oDataSetLov = new DataSet();
            DataSet oDataSetManual = new DataSet();
            DataSet loSQLParameters = new DataSet();
            List<string> actionItems = new List<string>();
            List<CMessage> colMsgs = new List<CMessage>();
            string errMsg = string.Empty;
            string sdateformat = string.Empty;
            // Each failed check clears this flag. Some checks return at once, while others only
            // add a message so that later checks still run and report their problems together.
            bool bResult = true;
            actionItems.Add("Autogenerate");
            actionItems.Add("Date");
            actionItems.Add("LOV");
            actionItems.Add("Manual");
            actionItems.Add("WRENCH");
            // Only these exact strings are accepted as DATE_FORMAT for Date blocks. The match uses
            // string Equals, which is case-sensitive, so "dd/mm/yy" fails.
            List<string> colDateFormat = new List<string>() { "MM/YY", "MMM/YY", "MM/YYYY", "MMM/YYYY", "DD/MM/YY", "DD/MM/YYYY", "DD/MMM/YYYY" };
            try
            {
                // Pairs with the TaskCompleted diagnosis in finally, which runs on every exit
                // path.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.UserActivity);
                // Runs before the null check below, so it can receive a null oBlockMaster. Any
                // messages it produces are copied to the baton before returning.
                if (!oTools.ValidateInputData<BlockMaster>(oBlockMaster, ref colMsgs))
                {
                    if (colMsgs != null && colMsgs.Count > 0)
                        moBaton.Messages.AddRange(colMsgs);
                    return nRetCode;
                }
                CSecurity oSecurityUser = new CSecurity(ref moBaton);
                // Only an exact Allow result lets validation continue. Any other access value
                // returns ValidationFailed without adding a message here.
                CEnumerator.SecurityAccess nAccess = oSecurityUser.CheckSecurity(CEnumerator.Objects.SettingsMasters, (int)CEnumerator.Masters.Security.Add, CEnumerator.Masters.Security.RunWild, moBaton.msLoginName);
                if (nAccess != CEnumerator.SecurityAccess.Allow)
                    return nRetCode;
                // A null oBlockMaster is caught by the short-circuit. A null BLOCK_ID makes .Value
                // throw, and the catch block turns that into the general message with the
                // exception text. A negative ID adds a message and returns.
                if (oBlockMaster == null || oBlockMaster.BLOCK_ID.Value < 0)
                {
                    bResult = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterSettings, 2),
                                                    "", -1, -1, "", 1, null,
                                                        CEnumerator.MessageType.VALIDATION,
                                                        null, CEnumerator.ReturnCode.ValidationFailed, null);
                    return nRetCode;
                }

                List<string> aoInParam = new List<string>();
                // Concatenating with "" turns the nullable ID into text, so BLOCK_ID 5 becomes
                // "5".
                aoInParam.Add("" + oBlockMaster.BLOCK_ID);
                oDataSet = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MasterSettings, 135, aoInParam), false);

                // Everything in this block runs only when the first lookup for this ID returns at
                // least one row. If it returns no rows, execution goes straight to the general
                // checks further down.
                if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                {

                    aoInParam = new List<string>();
                    // The second lookup receives the operator "=" and the ID as two separate
                    // parameters.
                    aoInParam.Add("=");
                    aoInParam.Add(oBlockMaster.BLOCK_ID.ToString());
                    oDataSetLov = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MasterSettings, 166, aoInParam), false);
                    // When the first lookup found the block but this one returns nothing,
                    // validation stops with its own message.
                    if (oDataSetLov == null || oDataSetLov.Tables.Count == 0 || oDataSetLov.Tables[0].Rows.Count == 0)
                    {
                        bResult = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterSettings, 252),
                                                "", -1, -1, "", 1, null,
                                                    CEnumerator.MessageType.VALIDATION,
                                                    null, CEnumerator.ReturnCode.ValidationFailed, null);
                        return nRetCode;
                    }

                    // A null field counts as not supplied and skips its comparison. A supplied
                    // BLOCK_CODE must match the stored text exactly, so "blk1" against a stored
                    // "BLK1" fails and returns.
                    if (oBlockMaster.BLOCK_CODE != null && !oBlockMaster.BLOCK_CODE.Equals(oDataSetLov.Tables[0].Rows[0]["BLOCK_CODE"].ToString()))
                    {
                        bResult = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterSettings, 395),
                                                        "", -1, -1, "", 1, null,
                                                            CEnumerator.MessageType.VALIDATION,
                                                            null, CEnumerator.ReturnCode.ValidationFailed, null);
                        return nRetCode;
                    }

                    if (oBlockMaster.BLOCK_DESC != null && !oBlockMaster.BLOCK_DESC.Equals(oDataSetLov.Tables[0].Rows[0]["BLOCK_DESC"].ToString()))
                    {
                        bResult = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterSettings, 396),
                                                        "", -1, -1, "", 1, null,
                                                            CEnumerator.MessageType.VALIDATION,
                                                            null, CEnumerator.ReturnCode.ValidationFailed, null);
                        return nRetCode;
                    }

                    // The integer is cast to the BlockType enum, and its name is compared with the
                    // stored BLOCK_TYPE text. An undefined value such as 7 turns into the string
                    // "7", which does not match a stored name.
                    if (oBlockMaster.BLOCK_TYPE != null && ((CEnumerator.NumberGenerator.BlockType)oBlockMaster.BLOCK_TYPE).ToString() != oDataSetLov.Tables[0].Rows[0]["BLOCK_TYPE"].ToString())
                    {
                        bResult = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterSettings, 397),
                                                        "", -1, -1, "", 1, null,
                                                            CEnumerator.MessageType.VALIDATION,
                                                            null, CEnumerator.ReturnCode.ValidationFailed, null);
                        return nRetCode;
                    }

                    // DATA_TYPE is compared in the same way, using the name of the DataType enum
                    // value.
                    if (oBlockMaster.DATA_TYPE != null && ((CEnumerator.NumberGenerator.DataType)oBlockMaster.DATA_TYPE).ToString() != oDataSetLov.Tables[0].Rows[0]["DATA_TYPE"].ToString())
                    {
                        bResult = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterSettings, 398),
                                                        "", -1, -1, "", 1, null,
                                                            CEnumerator.MessageType.VALIDATION,
                                                            null, CEnumerator.ReturnCode.ValidationFailed, null);
                        return nRetCode;
                    }

                    if (oBlockMaster.DATE_FORMAT != null && !oBlockMaster.DATE_FORMAT.Equals(oDataSetLov.Tables[0].Rows[0]["DATE_FORMAT"].ToString()))
                    {
                        bResult = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterSettings, 399),
                                                        "", -1, -1, "", 1, null,
                                                            CEnumerator.MessageType.VALIDATION,
                                                            null, CEnumerator.ReturnCode.ValidationFailed, null);
                        return nRetCode;
                    }

                    // The stored LENGTH is parsed with Convert.ToInt32. An empty or non-numeric
                    // stored value throws, and the catch block reports it as a general failure.
                    if (oBlockMaster.LENGTH != null && oBlockMaster.LENGTH != Convert.ToInt32(oDataSetLov.Tables[0].Rows[0]["LENGTH"].ToString()))
                    {
                        bResult = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterSettings, 400),
                                                        "", -1, -1, "", 1, null,
                                                            CEnumerator.MessageType.VALIDATION,
                                                            null, CEnumerator.ReturnCode.ValidationFailed, null);
                        return nRetCode;
                    }

                    // The lifted comparison is false when LENGTH is null, so this check passes in
                    // that case. A DEFAULT_VALUE of "12345" with LENGTH 4 fails it. This check and
                    // the next two do not return, so their messages can add up.
                    if (oBlockMaster.DEFAULT_VALUE != null && oBlockMaster.DEFAULT_VALUE.Length > oBlockMaster.LENGTH)
                    {
                        bResult = false;
                        actionItems = new List<string> { };
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterSettings, 74, actionItems),
                                                        "", -1, -1, "", 1, null,
                                                            CEnumerator.MessageType.VALIDATION,
                                                            null, CEnumerator.ReturnCode.ValidationFailed, null);
                    }

                    // A DATA_TYPE of 0 requires DEFAULT_VALUE to pass oTools.IsNumeric.
                    if (oBlockMaster.DEFAULT_VALUE != null && oBlockMaster.DATA_TYPE == 0 && !oTools.IsNumeric(oBlockMaster.DEFAULT_VALUE))
                    {
                        bResult = false;
                        actionItems = new List<string> { };
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterSettings, 75, actionItems),
                                                        "", -1, -1, "", 1, null,
                                                            CEnumerator.MessageType.VALIDATION,
                                                            null, CEnumerator.ReturnCode.ValidationFailed, null);
                    }

                    // Any DEFAULT_VALUE at all fails this check when BLOCK_TYPE is 1.
                    if (oBlockMaster.DEFAULT_VALUE != null && oBlockMaster.BLOCK_TYPE == 1)
                    {
                        bResult = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterSettings, 305),
                                                        "", -1, -1, "", 1, null,
                                                            CEnumerator.MessageType.VALIDATION,
                                                            null, CEnumerator.ReturnCode.ValidationFailed, null);
                    }

                    // When any of the three checks above failed, the six compared fields on
                    // oBlockMaster are set to null before returning ValidationFailed.
                    if (bResult == false)
                    {
                        oBlockMaster.BLOCK_CODE = null;
                        oBlockMaster.BLOCK_DESC = null;
                        oBlockMaster.BLOCK_TYPE = null;
                        oBlockMaster.DATA_TYPE = null;
                        oBlockMaster.DATE_FORMAT = null;
                        oBlockMaster.LENGTH = null;
                        return nRetCode;
                    }
                }

                // Only an empty string is rejected here. A null BLOCK_CODE or BLOCK_DESC skips the
                // check.
                if (oBlockMaster.BLOCK_CODE != null && oBlockMaster.BLOCK_CODE.ToString().Length == 0)
                {
                    bResult = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterSettings, 340),
                                                "", -1, -1, "", 1, null,
                                                    CEnumerator.MessageType.VALIDATION,
                                                    null, CEnumerator.ReturnCode.ValidationFailed, null);
                }
                if (oBlockMaster.BLOCK_DESC != null && oBlockMaster.BLOCK_DESC.ToString().Length == 0)
                {
                    bResult = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterSettings, 341),
                                                "", -1, -1, "", 1, null,
                                                    CEnumerator.MessageType.VALIDATION,
                                                    null, CEnumerator.ReturnCode.ValidationFailed, null);
                }

                // When BLOCK_TYPE is null, this test and every else-if below are false, so none of
                // the type-specific rules run. An undefined value gets its own message and also
                // skips those rules.
                if (oBlockMaster.BLOCK_TYPE != null && !Enum.IsDefined(typeof(CEnumerator.NumberGenerator.BlockType), oBlockMaster.BLOCK_TYPE))
                {
                    bResult = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterSettings, 302),
                                                    "", -1, -1, "", 1, null,
                                                        CEnumerator.MessageType.VALIDATION,
                                                        null, CEnumerator.ReturnCode.ValidationFailed, null);
                }
                else if (oBlockMaster.BLOCK_TYPE == (int)CEnumerator.NumberGenerator.BlockType.Auto)
                {
                    // An Auto block that supplies a DATA_TYPE other than Number is rejected. The
                    // length cap in the else-if is checked only when the data type passes this
                    // test, for example LENGTH 10 with Number.
                    if (oBlockMaster.DATA_TYPE != null && oBlockMaster.DATA_TYPE != (int)CEnumerator.NumberGenerator.DataType.Number)
                    {
                        bResult = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterSettings, 387),
                                                        "", -1, -1, "", 1, null,
                                                            CEnumerator.MessageType.VALIDATION,
                                                            null, CEnumerator.ReturnCode.ValidationFailed, null);
                    }
                    else if ((oBlockMaster.LENGTH > 9 && oBlockMaster.DATA_TYPE == (int)CEnumerator.NumberGenerator.DataType.Number))
                    {
                        bResult = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterSettings, 393),
                                                        "", -1, -1, "", 1, null,
                                                            CEnumerator.MessageType.VALIDATION,
                                                            null, CEnumerator.ReturnCode.ValidationFailed, null);
                    }
                }

                else if (oBlockMaster.BLOCK_TYPE == (int)CEnumerator.NumberGenerator.BlockType.Manual)
                {
                    // Manual blocks allow a LENGTH of at most 9 for Number and at most 100 for
                    // Alphanumeric. A null LENGTH passes both, because the lifted comparison is
                    // false.
                    if ((oBlockMaster.LENGTH > 9 && oBlockMaster.DATA_TYPE == (int)CEnumerator.NumberGenerator.DataType.Number))
                    {
                        bResult = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterSettings, 393),
                                                        "", -1, -1, "", 1, null,
                                                            CEnumerator.MessageType.VALIDATION,
                                                            null, CEnumerator.ReturnCode.ValidationFailed, null);
                    }
                    else if ((oBlockMaster.LENGTH > 100 && oBlockMaster.DATA_TYPE == (int)CEnumerator.NumberGenerator.DataType.Alphanumeric))
                    {
                        bResult = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterSettings, 394),
                                                        "", -1, -1, "", 1, null,
                                                            CEnumerator.MessageType.VALIDATION,
                                                            null, CEnumerator.ReturnCode.ValidationFailed, null);
                    }
                }
                else if (oBlockMaster.BLOCK_TYPE == (int)CEnumerator.NumberGenerator.BlockType.Date)
                {
                    // The null and empty tests come first, so the list lookup never calls ToString
                    // on a null value. A format missing from colDateFormat adds the same message.
                    if (oBlockMaster.DATE_FORMAT == null ||
                        oBlockMaster.DATE_FORMAT.ToString().Length == 0 ||
                        colDateFormat.Where(x => x.Equals(oBlockMaster.DATE_FORMAT.ToString())).FirstOrDefault() == null)
                    {
                        bResult = false;
                        actionItems = new List<string> { };
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterSettings, 76, actionItems),
                                                        "", -1, -1, "", 1, null,
                                                            CEnumerator.MessageType.VALIDATION,
                                                            null, CEnumerator.ReturnCode.ValidationFailed, null);
                    }
                    // A Date block needs a LENGTH that is neither null nor 0.
                    if (oBlockMaster.LENGTH == null || oBlockMaster.LENGTH == 0)
                    {
                        bResult = false;
                        actionItems = new List<string> { };
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterSettings, 72, actionItems),
                                                        "", -1, -1, "", 1, null,
                                                            CEnumerator.MessageType.VALIDATION,
                                                            null, CEnumerator.ReturnCode.ValidationFailed, null);
                    }
                    // A Date block may not carry a DEFAULT_VALUE. The three Date checks are
                    // independent, so one request can add all three messages.
                    if (oBlockMaster.DEFAULT_VALUE != null)
                    {
                        bResult = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterSettings, 305),
                                                        "", -1, -1, "", 1, null,
                                                            CEnumerator.MessageType.VALIDATION,
                                                            null, CEnumerator.ReturnCode.ValidationFailed, null);
                    }
                }
                else if (oBlockMaster.BLOCK_TYPE == (int)CEnumerator.NumberGenerator.BlockType.LOV)
                {
                    // An LOV block needs a non-empty QUERY. The length caps are the same as for
                    // Manual blocks, and each else-if runs only when the conditions before it did
                    // not match.
                    if (oBlockMaster.QUERY == null || oBlockMaster.QUERY.ToString().Length == 0)
                    {
                        bResult = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterSettings, 303),
                                                        "", -1, -1, "", 1, null,
                                                            CEnumerator.MessageType.VALIDATION,
                                                            null, CEnumerator.ReturnCode.ValidationFailed, null);
                    }
                    else if ((oBlockMaster.LENGTH > 9 && oBlockMaster.DATA_TYPE == (int)CEnumerator.NumberGenerator.DataType.Number))
                    {
                        bResult = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterSettings, 393),
                                                        "", -1, -1, "", 1, null,
                                                            CEnumerator.MessageType.VALIDATION,
                                                            null, CEnumerator.ReturnCode.ValidationFailed, null);
                    }
                    else if ((oBlockMaster.LENGTH > 100 && oBlockMaster.DATA_TYPE == (int)CEnumerator.NumberGenerator.DataType.Alphanumeric))
                    {
                        bResult = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterSettings, 394),
                                                        "", -1, -1, "", 1, null,
                                                            CEnumerator.MessageType.VALIDATION,
                                                            null, CEnumerator.ReturnCode.ValidationFailed, null);
                    }
                    else if (oDBManager.GetData(oBlockMaster.QUERY.ToString(), false) == null)
                    {
                        bResult = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterSettings, 303),
                                                        "", -1, -1, "", 1, null,
                                                            CEnumerator.MessageType.VALIDATION,
                                                            null, CEnumerator.ReturnCode.ValidationFailed, null);
                    }

                }

                // Runs for every block type after the type-specific rules, so an undefined
                // DATA_TYPE gets its own message even when those rules already failed.
                if (oBlockMaster.DATA_TYPE != null && !Enum.IsDefined(typeof(CEnumerator.NumberGenerator.DataType), oBlockMaster.DATA_TYPE))
                {
                    bResult = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterSettings, 304),
                                                    "", -1, -1, "", 1, null,
                                                        CEnumerator.MessageType.VALIDATION,
                                                        null, CEnumerator.ReturnCode.ValidationFailed, null);
                }

                loSQLParameters = new DataSet();
                // Together these parameters count rows with the same BLOCK_CODE but a different
                // BLOCK_ID. For example, ID 5 with code "INV" conflicts when ID 8 already has
                // "INV".
                CSQLManager.MakeParm(ref loSQLParameters, "BLOCK_CODE", CEnumerator.DBManager.DataTypes.StringType, oBlockMaster.BLOCK_CODE, CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref loSQLParameters, "BLOCK_ID", CEnumerator.DBManager.DataTypes.ShortType, oBlockMaster.BLOCK_ID.ToString(), CEnumerator.DBManager.DBOperators.NotEqual);

                // Any count above zero means the code is already used by another block, which adds
                // a message without returning.
                if (oDBManager.GetRowCount("NGEN_BLOCK_MASTER", "BLOCK_CODE", loSQLParameters) > 0)
                {
                    bResult = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterSettings, 369),
                                                    "", -1, -1, "", 1, null,
                                                        CEnumerator.MessageType.VALIDATION,
                                                        null, CEnumerator.ReturnCode.ValidationFailed, null);
                }
                // A found block that reaches this point has already passed these two DEFAULT_VALUE
                // checks with unchanged values. So they can add messages only for blocks the first
                // lookup did not find.
                if (oBlockMaster.DEFAULT_VALUE != null && oBlockMaster.DEFAULT_VALUE.Length > oBlockMaster.LENGTH)
                {
                    bResult = false;
                    actionItems = new List<string> { };
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterSettings, 74, actionItems),
                                                    "", -1, -1, "", 1, null,
                                                        CEnumerator.MessageType.VALIDATION,
                                                        null, CEnumerator.ReturnCode.ValidationFailed, null);
                }

                if (oBlockMaster.DEFAULT_VALUE != null && oBlockMaster.DATA_TYPE == 0 && !oTools.IsNumeric((oBlockMaster.DEFAULT_VALUE)))
                {
                    bResult = false;
                    actionItems = new List<string> { };
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterSettings, 75, actionItems),
                                                    "", -1, -1, "", 1, null,
                                                        CEnumerator.MessageType.VALIDATION,
                                                        null, CEnumerator.ReturnCode.ValidationFailed, null);
                }

                // Ok replaces the initial ValidationFailed only if no check above cleared bResult.
                if (bResult)
                    nRetCode = CEnumerator.ReturnCode.Ok;

                return nRetCode;
            }

            catch (Exception e)
            {
                // Any exception becomes a general message carrying its text, and the method
                // returns the initial ValidationFailed.
                actionItems = new List<string> { };
                actionItems.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterSettings, 1, actionItems),
                                "", -1, -1, "", 1, null,
                                    CEnumerator.MessageType.VALIDATION,
                                    null, CEnumerator.ReturnCode.ValidationFailed, null);
                return nRetCode;
            }
            finally
            {
                // Finally runs after every return inside the try block as well as after the catch,
                // so the completion diagnosis always pairs with the start call. The locals are
                // then set to null.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TaskCompleted);
                oDiagnostics = null;
                oDBManager = null;
                oTools = null;
                actionItems = null;
                colMsgs = null;
                oDataSet = null;
                oDataSetLov = null;
                colDateFormat = null;
                colMsgs = null;
                loSQLParameters = null;
            }
        }
}
}
