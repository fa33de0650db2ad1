/*
 * Validates a BlockMaster before creation and returns S0 only when every rule passes, F0
 * otherwise. Failed input validation, missing Write access or a null object end the run at once.
 * After that, each failing rule adds its own message to moBaton.Messages and clears bValidated, so
 * one call can report several problems. Length, data type and query rules depend on BLOCK_TYPE;
 * DATA_TYPE, BLOCK_CODE uniqueness and the default value are then checked for every block type.
 * The database is read to count existing codes and, for LOV blocks, to run the supplied query.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Master;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CMaster
    {
        /// <summary>
        /// Failures are reported only as messages in moBaton.Messages, so callers read them after
        /// an F0 result; for Date blocks the method also writes LENGTH back onto the passed object.
        /// </summary>
        CEnumerator.ReturnCode ValidateCreateBlockMaster(BlockMaster oBlockMaster)
        {
            // Starts as failure so every early return and the catch path report F0; only the final
            // bValidated check upgrades it to S0.
            CEnumerator.ReturnCode iRC = CEnumerator.ReturnCode.F0;

            CDiagnostics oDiagnostics = new CDiagnostics(ref this.moBaton);
            CDBManager oDBManager = new CDBManager(ref this.moBaton);
            CTools oTools = new CTools(ref this.moBaton);
            CSecurity oSecurity = new CSecurity(ref this.moBaton);

            DataSet oDataSet = new DataSet();

            DataSet oParmDataSet = new DataSet();
            DataSet oParmDataSet2 = new DataSet();
            DataSet oParmDataSet3 = new DataSet();
            DataSet oParmDataSet4 = new DataSet();

            List<string> sErrorMessages = null;
            List<CMessage> oReturnMessages = new List<CMessage>();

            List<string> blockTypes = new List<string>
            {
                "Autogenerate",
                "Date",
                "LOV",
                "Manual",
                "WRENCH"
            };

            // The only DATE_FORMAT values a Date block accepts; the match below is exact string
            // equality, so "mm/yy" or "MM-YY" are refused.
            List<string> datetypes = new List<string>() {
                "MM/YY",
                "MMM/YY",
                "MM/YYYY",
                "MMM/YYYY",
                "DD/MM/YY",
                "DD/MM/YYYY",
                "DD/MMM/YYYY" };


            // Cleared by any failing rule; checking continues after it turns false so that all
            // messages are collected in one pass.
            bool bValidated = true;
            string sError = string.Empty;

            try
            {
                // Paired with the EXIT call in finally, which also runs on the early returns
                // below.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTRY);
                // Messages from generic input validation are copied into the baton, and the run
                // stops with F0 before any block rule is applied.
                if (!oTools.ValidateInputData<BlockMaster>(oBlockMaster, ref oReturnMessages))
                {
                    if (oReturnMessages != null && oReturnMessages.Count > 0)
                        this.moBaton.Messages.AddRange(oReturnMessages);
                    return iRC;
                }
                CSecurity sdo = new CSecurity(ref this.moBaton);
                // The caller needs Write access on the block master security object; any other
                // access level returns F0 without adding a message here.
                if (sdo.CheckSecurity(CEnumerator.Objects.Master, (int)CEnumerator.Masters.Security.BLOCK_MASTER_INST, CEnumerator.Masters.Security.BLOCK_MASTER_UPDT, 
                    this.moBaton.msLoginName) != CEnumerator.SecurityAccess.Write)
                    return iRC;
                // A null object adds the required-parameter message and stops, since every later
                // rule reads its properties.
                if (oBlockMaster == null)
                {
                    bValidated = false;
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, (int)CEnumerator.Masters.REQ_PARAM_OBJ, null), string.Empty,-1,-1, string.Empty);
                    return iRC;
                }
                // BLOCK_CODE and BLOCK_DESC are required; an empty string fails like null, but " "
                // passes because only the length is tested.
                if (oBlockMaster.BLOCK_CODE == null || oBlockMaster.BLOCK_CODE.ToString().Length == 0)
                {
                    bValidated = false;
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, (int)CEnumerator.Masters.BLOCK_MASTER_BLOCK_CODE_REQ, null), string.Empty, 
                        -1, -1, string.Empty);
                }
                if (oBlockMaster.BLOCK_DESC == null || oBlockMaster.BLOCK_DESC.ToString().Length == 0)
                {
                    bValidated = false;
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, (int)CEnumerator.Masters.BLOCK_MASTER_BLOCK_DESC_REQ, null), string.Empty,
                         -1, -1, string.Empty);
                }

                // BLOCK_TYPE must be present and name a BlockType member; when it does not, none
                // of the type-specific rules run, but the DATA_TYPE and later checks still do.
                if (!oBlockMaster.BLOCK_TYPE.HasValue || !Enum.IsDefined(typeof(CEnumerator.NumberGenerator.BlockType), oBlockMaster.BLOCK_TYPE.Value))
                {
                    bValidated = false;
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, (int)CEnumerator.Masters.BLOCK_MASTER_BLOCK_TYPE_REQ, null), string.Empty,
                        -1, -1, string.Empty);
                }
                else
                {
                    // Autogenerate: DATA_TYPE may be empty or Numeric, a Numeric block may be at
                    // most 9 long, and LENGTH must be set. The branches are exclusive: Numeric
                    // with LENGTH 12 yields only the length-limit message, while Numeric with
                    // LENGTH 0 passes the first two tests and fails the third.
                    if ((CEnumerator.NumberGenerator.BlockType)oBlockMaster.BLOCK_TYPE == CEnumerator.NumberGenerator.BlockType.Autogenerate)
                    {
                        if (oBlockMaster.DATA_TYPE != null &&
                            oBlockMaster.DATA_TYPE != (int)CEnumerator.NumberGenerator.DataType.Numeric)
                        {
                            bValidated = false;
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, (int)CEnumerator.Masters.BLOCK_MASTER_AUTOGEN_BLOCK_DATA_TYPE_MSG, null), string.Empty,
                           -1, -1, string.Empty);
                        }
                        else if (oBlockMaster.DATA_TYPE == (int)CEnumerator.NumberGenerator.DataType.Numeric && oBlockMaster.LENGTH > 9)
                        {
                            bValidated = false;
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, (int)CEnumerator.Masters.BLOCK_MASTER_AUTOGEN_BLOCK_NUM_LENGTH_MSG, null), string.Empty,
                       -1, -1, string.Empty);
                        }
                        else if (oBlockMaster.LENGTH == null || oBlockMaster.LENGTH == 0)
                        {
                            bValidated = false;
                            // The list is empty, so the message gets no substitution values.
                            sErrorMessages = new List<string>();
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, (int)CEnumerator.Masters.BLOCK_MASTER_BLOCK_LENGTH_MIN, sErrorMessages), string.Empty, 
                                -1, -1, string.Empty);
                        }

                    }
                    // Manual: LENGTH must be set and non-zero. A Numeric block may then be at most
                    // 9 long and an AlphaNumeric block at most 100. Each limit tests a different
                    // data type, so LENGTH 150 adds one message for either type, and any other
                    // data type has no upper limit here.
                    if ((CEnumerator.NumberGenerator.BlockType)oBlockMaster.BLOCK_TYPE == CEnumerator.NumberGenerator.BlockType.Manual)
                    {
                        if (oBlockMaster.LENGTH == null || oBlockMaster.LENGTH == 0)
                        {
                            bValidated = false;
                            sErrorMessages = new List<string>();
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, (int)CEnumerator.Masters.BLOCK_MASTER_BLOCK_LENGTH_MIN, sErrorMessages), string.Empty,
                                -1, -1, string.Empty);
                        }
                        else
                        {
                            if (oBlockMaster.LENGTH > 9)
                            {
                                if (oBlockMaster.DATA_TYPE == (int)CEnumerator.NumberGenerator.DataType.Numeric)
                                {
                                    bValidated = false;
                                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, (int)CEnumerator.Masters.BLOCK_MASTER_AUTOGEN_BLOCK_NUM_LENGTH_MSG, null), string.Empty,
                               -1, -1, string.Empty);
                                }
                            }
                            if (oBlockMaster.LENGTH > 100)
                            {
                                if (oBlockMaster.DATA_TYPE == (int)CEnumerator.NumberGenerator.DataType.AlphaNumeric)
                                {
                                    bValidated = false;
                                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, (int)CEnumerator.Masters.BLOCK_MASTER_MANUAL_BLOCK_ALPHANUM_LENGTH_MSG, null), string.Empty,
                                                 -1, -1, string.Empty);
                                }
                            }

                        }
                    }
                    // Date: DATE_FORMAT must be one of the listed patterns, and LENGTH is not
                    // required.
                    if ((CEnumerator.NumberGenerator.BlockType)oBlockMaster.BLOCK_TYPE == CEnumerator.NumberGenerator.BlockType.Date)
                    {
                        if (oBlockMaster.DATE_FORMAT == null || oBlockMaster.DATE_FORMAT.ToString().Length == 0 || datetypes.Where(x => x == oBlockMaster.DATE_FORMAT.ToString()).FirstOrDefault() == null)
                        {
                            bValidated = false;
                            sErrorMessages = new List<string>();
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, (int)CEnumerator.Masters.BLOCK_MASTER_BLOCK_DATE_FORMAT_REQ, sErrorMessages), string.Empty,
                                -1, -1, string.Empty);
                        }
                        if (oBlockMaster.LENGTH == null || oBlockMaster.LENGTH == 0)
                        {
                            // The 0 is written to the caller's object and feeds the default-value
                            // check: a Date block with DEFAULT_VALUE "A" and no LENGTH fails
                            // there, since 1 > 0.
                            oBlockMaster.LENGTH = 0;
                        }

                    }
                    // LOV: QUERY must be non-empty and must return data through GetData, and both
                    // failures share one message; the length rules match those for Manual blocks.
                    if ((CEnumerator.NumberGenerator.BlockType)oBlockMaster.BLOCK_TYPE == CEnumerator.NumberGenerator.BlockType.LOV)
                    {
                        if (oBlockMaster.QUERY == null || oBlockMaster.QUERY.ToString().Length == 0)
                        {
                            bValidated = false;
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, (int)CEnumerator.Masters.BLOCK_MASTER_BLOCK_LOV_QUERY_MIN, null), string.Empty,
                                -1, -1, string.Empty);
                        }
                        else if (oDBManager.GetData(oBlockMaster.QUERY.ToString(), false) == null)
                        {
                            bValidated = false;
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, (int)CEnumerator.Masters.BLOCK_MASTER_BLOCK_LOV_QUERY_MIN, null), string.Empty,
                                -1, -1, string.Empty);
                        }


                        if (oBlockMaster.LENGTH == null || oBlockMaster.LENGTH == 0)
                        {
                            bValidated = false;
                            sErrorMessages = new List<string>();
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, (int)CEnumerator.Masters.BLOCK_MASTER_BLOCK_LENGTH_MIN, sErrorMessages), string.Empty,
                                -1, -1, string.Empty);
                        }
                        else
                        {
                            if (oBlockMaster.LENGTH > 9)
                            {
                                if (oBlockMaster.DATA_TYPE == (int)CEnumerator.NumberGenerator.DataType.Numeric)
                                {
                                    bValidated = false;
                                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, (int)CEnumerator.Masters.BLOCK_MASTER_AUTOGEN_BLOCK_NUM_LENGTH_MSG, null), string.Empty,
                               -1, -1, string.Empty);
                                }
                            }
                            if (oBlockMaster.LENGTH > 100)
                            {
                                if (oBlockMaster.DATA_TYPE == (int)CEnumerator.NumberGenerator.DataType.AlphaNumeric)
                                {
                                    bValidated = false;
                                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, (int)CEnumerator.Masters.BLOCK_MASTER_MANUAL_BLOCK_ALPHANUM_LENGTH_MSG, null), string.Empty,
                                                 -1, -1, string.Empty);
                                }
                            }

                        }
                    }
                }
                // DATA_TYPE is required for every block type and must name a DataType member, so
                // an Autogenerate block that passed above with no DATA_TYPE still fails here.
                if (!oBlockMaster.DATA_TYPE.HasValue || !Enum.IsDefined(typeof(CEnumerator.NumberGenerator.DataType), oBlockMaster.DATA_TYPE.Value))
                {
                    bValidated = false;
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, (int)CEnumerator.Masters.BLOCK_MASTER_BLOCK_DATA_TYPE_REQ, null), string.Empty,
                        -1, -1, string.Empty);
                }

                // Any NGEN_BLOCK_MASTER row with the same BLOCK_CODE rejects the new block; this
                // count runs even when BLOCK_CODE was found empty above.
                oParmDataSet = new DataSet();
                CSQLManager.MakeParm(ref oParmDataSet, "BLOCK_CODE", CEnumerator.DBManager.DataTypes.String, oBlockMaster.BLOCK_CODE, CEnumerator.DBManager.DBOperators.Equal);
                if (oDBManager.GetRowCount("NGEN_BLOCK_MASTER", "BLOCK_CODE", oParmDataSet) > 0)
                {
                    bValidated = false;
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, (int)CEnumerator.Masters.BLOCK_MASTER_BLOCK_CODE_SAME_AS_WRENCH_CODE_ERROR, null), string.Empty,
                        -1, -1, string.Empty);
                }
                // The default may not be longer than LENGTH; when LENGTH is null the lifted
                // comparison is false and no message is added. A Numeric block also needs a
                // default that IsNumeric accepts.
                if (oBlockMaster.DEFAULT_VALUE != null)
                {
                    if (oBlockMaster.DEFAULT_VALUE.Length > oBlockMaster.LENGTH)
                    {
                        bValidated = false;
                        sErrorMessages = new List<string>();
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, (int)CEnumerator.Masters.BLOCK_MASTER_DEFAULT_VALUE_LENGTH, sErrorMessages), string.Empty,
                            -1, -1, string.Empty);
                    }
                    if (oBlockMaster.DATA_TYPE == (int)CEnumerator.NumberGenerator.DataType.Numeric && !oTools.IsNumeric(oBlockMaster.DEFAULT_VALUE))
                    {
                        bValidated = false;
                        sErrorMessages = new List<string>();
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, (int)CEnumerator.Masters.BLOCK_MASTER_DEFAULT_VALUE_NUMERIC, sErrorMessages), string.Empty,
                            -1, -1, string.Empty);
                    }
                }
                // Reached only if no exception occurred; S0 is set only when no rule cleared
                // bValidated.
                if (bValidated)
                {
                    iRC = CEnumerator.ReturnCode.S0;
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes a VALIDATION_FAIL message carrying its text, and F0 is
                // returned because iRC is set to S0 only as the last step of the try block.
                sErrorMessages = new List<string> { ex.Message };
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, (int)CEnumerator.Masters.VALIDATION_FAIL, sErrorMessages), string.Empty,
                    -1, -1, string.Empty);

            }
            finally
            {
                // Runs on every exit path, including the early returns.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiagnostics = null;
                oDBManager = null;
                oTools = null;
                sErrorMessages = null;
                oReturnMessages = null;
                oDataSet = null;
            }

            return iRC;
        }
    }
}
