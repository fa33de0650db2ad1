/*
 * Checks a part's header fields and order list before the part is saved, adding one message to the
 * shared moBaton message list for each failed rule rather than stopping at the first. The rules
 * draw on the incoming PartInfo values, a row of length limits and flags read for the part's
 * GENO_KEY, and row counts or field lookups against master tables through CDBManager. A single
 * flag, bValKO, starts true and most failing rules clear it, so the result is Successful only when
 * none did. One branch also writes a revision series back into the part, and any exception becomes
 * Error_Generic plus a message carrying the exception text.
 */
#region "Namespaces"
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_FileManager;
using Wrench_DataContract;
using Wrench_Radar;
#endregion

namespace PelvaNix
{
    public partial class CPart
    {
        #region "Methods"
        #region "Public"
        #region "Granular"
        /// <summary>
        /// Returns Successful or Error_Generic and leaves the reasons in moBaton.Messages, so
        /// callers should read the messages rather than rely on the code alone. It can change
        /// oPart.PartInfo (see the revision-series branch). A null oPart or PartInfo throws inside
        /// the try block and comes back as Error_Generic.
        /// </summary>
        private CEnumerator.ReturnCode ValidatePartProperties(Wrench_DataContract.Part.Part oPart)
        {
            CTools oTools = new CTools(ref moBaton);
            CDiagnostics oW = new CDiagnostics(ref moBaton);
            CDBManager oDM = new CDBManager(ref moBaton);
            // Starts as an error and becomes Successful only at the end, so an exception part-way
            // through still yields Error_Generic.
            CEnumerator.ReturnCode enRetCode = CEnumerator.ReturnCode.Error_Generic;
            DataSet oDS = new DataSet();
            DataSet oDSLen = new DataSet();
            DataSet oDSOIDs = null;
            List<string> oMsgParms = new List<string>();
            List<string> oColNames = new List<string>();
            List<string> oSQLParms = new List<string>();
            string sColValue = string.Empty;
            string sEntity = string.Empty;
            int iDetRevNo = -1;
            // True means no rule has failed so far. Each failing check sets it false, but checking
            // carries on so that every problem is reported in one pass.
            bool bValKO = true;

            try
            {
                // Paired with the Leave call in the finally block, so every exit path, including
                // exceptions, is traced.
                oW.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                // Validate both Part No, Part Desc only for parts
                if (oPart.PartInfo.OPERATION_ID == (int)CEnumerator.OperationType.PART)
                {
                    //check: may not be blank
                    if (oPart.PartInfo.PART_NO == null || oPart.PartInfo.PART_NO.Length < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PART, 50));
                        bValKO = false;
                    }

                    //check:may not be blank
                    if (oPart.PartInfo.PART_DESC == null || oPart.PartInfo.PART_DESC.Length < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PART, 51));
                        bValKO = false;
                    }
                }
                // Only the first row of the first table is read. It supplies the space-restriction
                // flag and the three length limits used below.
                oDSLen = oDM.GetData(CSQLManager.GetSQL(CEnumerator.Modules.PART, CEnumerator.ModuleSQLs.PART_GET_DATA_LEN, new List<string>() { oPart.PartInfo.GENO_KEY.ToString() }));
                if (oDSLen != null && oDSLen.Tables.Count > 0 && oDSLen.Tables[0].Rows.Count > 0)
                {
                    //Restict spaces
                    if (oDSLen.Tables[0].Rows[0]["RESTRICT_SPACE_IN_PART_NO"].ToString().Equals("1"))
                    {
                        // A null number, as for non-PART operations, has no spaces to refuse.
                        if (oPart.PartInfo.PART_NO != null && oPart.PartInfo.PART_NO.ToString().Contains(" "))
                        {
                            // The flag is compared as the string "1", so any other stored value
                            // turns the space check off. For example, with the flag set, "AB 12"
                            // fails.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PART, 25));
                            bValKO = false;
                        }
                    }

                    //Part Length
                    if (Convert.ToInt32(oDSLen.Tables[0].Rows[0]["PART_NO_LEN"].ToString()) > 0)
                    {
                        // A limit of zero or less turns the check off. The comparison is strict:
                        // with PART_NO_LEN 10, ten characters pass and eleven fail. A limit value
                        // that is not numeric makes Convert.ToInt32 throw, which ends in the catch
                        // block.
                        if (oPart.PartInfo.PART_NO != null && oPart.PartInfo.PART_NO.ToString().Length > Convert.ToInt32(oDSLen.Tables[0].Rows[0]["PART_NO_LEN"].ToString()))
                        {
                            // The limit is passed as the message parameter so that the text can
                            // show the allowed length.
                            oMsgParms = new List<string>();
                            oMsgParms.Add(oDSLen.Tables[0].Rows[0]["PART_NO_LEN"].ToString());
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PART, 26, oMsgParms));
                            bValKO = false;
                        }
                    }

                    //Desc length
                    if (Convert.ToInt32(oDSLen.Tables[0].Rows[0]["PART_DESC_LEN"].ToString()) > 0)
                    {
                        if (oPart.PartInfo.PART_DESC != null && oPart.PartInfo.PART_DESC.ToString().Length > Convert.ToInt32(oDSLen.Tables[0].Rows[0]["PART_DESC_LEN"].ToString()))
                        {
                            // A new parameter list is built for each failure so that values from
                            // an earlier message are not carried into this one.
                            oMsgParms = new List<string>();
                            oMsgParms.Add(oDSLen.Tables[0].Rows[0]["PART_DESC_LEN"].ToString());
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PART, 27, oMsgParms));
                            bValKO = false;
                        }
                    }


                    //Part Long Desc length
                    if (Convert.ToInt32(oDSLen.Tables[0].Rows[0]["PART_LONG_DESC_LEN"].ToString()) > 0)
                    {
                        // Long description is optional, so it is only measured when present.
                        // The PART_NO and PART_DESC length checks above are guarded the same way.
                        if (oPart.PartInfo.PART_LONG_DESC != null && oPart.PartInfo.PART_LONG_DESC.ToString().Length > Convert.ToInt32(oDSLen.Tables[0].Rows[0]["PART_LONG_DESC_LEN"].ToString()))
                        {
                            // PART_LONG_DESC_LEN follows the same rule: zero or less disables it,
                            // and only a length above the limit fails.
                            oMsgParms = new List<string>();
                            oMsgParms.Add(oDSLen.Tables[0].Rows[0]["PART_LONG_DESC_LEN"].ToString());
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PART, 28, oMsgParms));
                            bValKO = false;
                        }
                    }
                }
                else
                {
                    // With no limits row, this message is added but bValKO is left as it is, so
                    // this case alone does not turn the result into Error_Generic.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PART, 65));
                }

                if (oPart.PartInfo.VALID_FROM.ToString().Length > 0)
                {
                    // VALID_FROM is compared with the value from oTools.GetDate after
                    // Convert.ToDateTime. Only a date strictly earlier than that value fails.
                    if (oPart.PartInfo.VALID_FROM < Convert.ToDateTime(oTools.GetDate(CEnumerator.TimeAccuracy.LowestAccuracy, false)))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PART, 29));
                        bValKO = false;
                    }
                }

                if (oPart.PartInfo.VALID_FROM.ToString().Length > 0)
                {
                    if (oPart.PartInfo.END_OF_LIFE.ToString().Length > 0)
                    {
                        // An END_OF_LIFE equal to VALID_FROM passes; only an earlier one fails.
                        if (oPart.PartInfo.END_OF_LIFE < oPart.PartInfo.VALID_FROM)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PART, 30));
                            bValKO = false;
                        }
                    }
                }

                //Weight
                if (oPart.PartInfo.UNIT_WEIGHT > 0)
                {
                    // A positive weight needs a weight unit. For example, UNIT_WEIGHT 2.5 with
                    // WEIGHT_UOM_ID 0 fails, while a zero weight skips the check. Whether the unit
                    // exists is checked separately further down.
                    if (oPart.PartInfo.WEIGHT_UOM_ID <= 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PART, 66));
                        bValKO = false;
                    }
                }

                //check if internal rev is enabled
                if (oPart.PartInfo.REV_SERIES_ID.ToString().Length > 0 && oPart.PartInfo.REV_NO_INDEX.ToString().Length > 0)
                {
                    //Check external rev no
                    oDS = new DataSet();
                    // Both filters are equality matches: the series id and the internal revision
                    // index must name one detail row together.
                    CSQLManager.MakeParm(ref oDS, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.MSVarChar, oPart.PartInfo.REV_SERIES_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDS, "INTERNAL_REV_NO", CEnumerator.DBManager.DataTypes.MSVarChar, oPart.PartInfo.REV_NO_INDEX.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // The EXTERNAL_REV_NO value lands in sEntity but is not used afterwards. Only
                    // the lookup's return code decides whether this check fails.
                    if (oDM.GetFieldValue("REV_SERIES_DTL_MSTR", "EXTERNAL_REV_NO", ref sEntity, oDS) == CEnumerator.ReturnCode.Error_Generic)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PART, 67));
                        bValKO = false;
                    }
                }
                else
                {
                    oDS = new DataSet();
                    // Without an explicit series and index, the series is looked up from
                    // DP_LEVEL_PART by GENO_KEY.
                    CSQLManager.MakeParm(ref oDS, "GENO_KEY", CEnumerator.DBManager.DataTypes.MSVarChar, oPart.PartInfo.GENO_KEY.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (oDM.GetFieldValue("DP_LEVEL_PART", "REVISION_SERIES_ID", ref iDetRevNo, oDS) != CEnumerator.ReturnCode.Error_Generic)
                    {
                        // Writing the series back, with index 0, means the part carries a revision
                        // series after validation even though the caller did not supply one.
                        oPart.PartInfo.REV_SERIES_ID = iDetRevNo;
                        oPart.PartInfo.REV_NO_INDEX = 0;
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PART, 67));
                        bValKO = false;
                    }
                }

                if (oPart.PartInfo.OPERATION_ID == (int)CEnumerator.OperationType.PART)
                {
                    //Approval Mode
                    if (oPart.PartInfo.OPERATION_ID == (int)CEnumerator.OperationType.PART)
                    {
                        // APPROVAL_MODE is nullable, so any value, including zero, passes; only a
                        // missing value fails.
                        if (!oPart.PartInfo.APPROVAL_MODE.HasValue)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PART, 68));
                            bValKO = false;
                        }
                    }
                }


                //Part Type check
                if (oPart.PartInfo.PART_TYPE_ID.ToString().Length > 0)
                {
                    oDS = new DataSet();
                    CSQLManager.MakeParm(ref oDS, "PART_TYPE_ID", CEnumerator.DBManager.DataTypes.MSVarChar, oPart.PartInfo.PART_TYPE_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // An unknown type id and a missing type share the same message.
                    if (oDM.GetRowCount("PART_TYPE_MASTER", "PART_TYPE_ID", oDS) <= 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PART, 69));
                        bValKO = false;
                    }
                }
                else
                {
                    // Operations other than PART may omit the part type.
                    if (oPart.PartInfo.OPERATION_ID == (int)CEnumerator.OperationType.PART)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PART, 69));
                        bValKO = false;
                    }
                }

                // Primary UOM
                if (oPart.PartInfo.UOM_ID != null && oPart.PartInfo.UOM_ID.ToString().Length > 0)
                {
                    oDS = new DataSet();
                    // The primary unit is required for every operation type and must exist in
                    // UOM_MSTR.
                    CSQLManager.MakeParm(ref oDS, "UOM_ID", CEnumerator.DBManager.DataTypes.MSInteger, oPart.PartInfo.UOM_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (oDM.GetRowCount("UOM_MSTR", "UOM_ID", oDS) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PART, 53));
                        bValKO = false;
                    }
                }
                else
                {
                    oMsgParms = new List<string>();
                    oMsgParms.Add("UOM");

                    // This is a general required-field message, with "UOM" as its parameter naming
                    // the missing field.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PART, 3, oMsgParms));
                    bValKO = false;
                }

                // Weight UOM
                if (oPart.PartInfo.WEIGHT_UOM_ID > 0)
                {
                    // This runs whether or not a weight was given, so a positive WEIGHT_UOM_ID
                    // that is not in UOM_MSTR fails even when UNIT_WEIGHT is zero.
                    oDS = new DataSet();
                    CSQLManager.MakeParm(ref oDS, "UOM_ID", CEnumerator.DBManager.DataTypes.MSInteger, oPart.PartInfo.WEIGHT_UOM_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (oDM.GetRowCount("UOM_MSTR", "UOM_ID", oDS) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PART, 54));
                        bValKO = false;
                    }
                }

                // Shape
                if (oPart.PartInfo.SHAPE_ID != null)
                {
                    // A null, zero or negative shape id skips all shape checks.
                    if (oPart.PartInfo.SHAPE_ID > 0)
                    {
                        oDS = new DataSet();
                        CSQLManager.MakeParm(ref oDS, "SHAPE_ID", CEnumerator.DBManager.DataTypes.MSInteger, oPart.PartInfo.SHAPE_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        if (oDM.GetRowCount("SHAPE_MASTER", "SHAPE_ID", oDS) < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PART, 55));
                            bValKO = false;
                        }
                        else
                        {
                            // Shape attributes are validated only once the shape itself is known
                            // to exist. A failure there adds this extra message on top of whatever
                            // ValidatePartShapeAttributes reports.
                            if (ValidatePartShapeAttributes(oPart) == CEnumerator.ReturnCode.Error_Generic)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PART, 1));
                                bValKO = false;
                            }
                        }
                    }
                }

                // Workflow
                if (oPart.PartInfo.WF_TEAM_ID != null)
                {
                    if (oPart.PartInfo.WF_TEAM_ID > 0)
                    {
                        CWorkflow oWF = new CWorkflow(ref moBaton);
                        // The team must have a workflow available for PART objects, as decided by
                        // CWorkflow.
                        if (!oWF.WFAvailableInModule((Int32)oPart.PartInfo.WF_TEAM_ID, CEnumerator.Objects.PART))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PART, 31));
                            bValKO = false;
                        }
                    }
                }

                //Source
                if (oPart.PartInfo.SOURCE_ID != null)
                {
                    if (oPart.PartInfo.SOURCE_ID > 0)
                    {
                        oDS = new DataSet();
                        CSQLManager.MakeParm(ref oDS, "SOURCE_ID", CEnumerator.DBManager.DataTypes.MSInteger, oPart.PartInfo.SOURCE_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        // A positive SOURCE_ID must exist in SOURCE_MASTER; null or non-positive
                        // ids are not checked.
                        if (oDM.GetRowCount("SOURCE_MASTER", "SOURCE_ID", oDS) < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PART, 56));
                            bValKO = false;
                        }
                    }
                }

                //Part Orders validation
                if (oPart.PartOrders != null && oPart.PartOrders.Count > 0)
                {
                    //No Duplicate Part Orders
                    if (oPart.PartOrders.Select(x => new { x.ORDER_ID }).Distinct().Count() != oPart.PartOrders.Count)
                    {
                        // Distinct on the anonymous type compares ORDER_ID by value. For example,
                        // orders 5, 7, 5 give 2 distinct ids against 3 entries, so this check
                        // fails.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PART, 73));
                        bValKO = false;
                    }
                }

                //Part Order Validation
                //Distinct Orders
                if (oPart.PartOrders != null && oPart.PartOrders.Count > 0)
                {
                    // The distinct ids are joined with commas (for example "5,7") and passed as
                    // the parameter of the ORDER_GET_EXIST query.
                    var oOIDs = oPart.PartOrders.Select(x => new { x.ORDER_ID }).Distinct().ToList();
                    string sOIDs = string.Join(",", oOIDs.Select(a => a.ORDER_ID).ToArray());
                    oMsgParms = new List<string>();
                    oMsgParms.Add(sOIDs);
                    oDSOIDs = new DataSet();
                    oDSOIDs = oDM.GetData(CSQLManager.GetSQL(CEnumerator.Modules.PART, CEnumerator.ModuleSQLs.ORDER_GET_EXIST, oMsgParms));
                    // One returned row is expected per distinct id, so a single unknown order
                    // gives fewer rows and fails. A null or empty result fails as well.
                    if (oDSOIDs == null || oDSOIDs.Tables.Count == 0 || oDSOIDs.Tables[0].Rows.Count != oOIDs.Count)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PART, 70));
                        bValKO = false;
                    }
                }

                // For operations other than PART, a submitted order must not already appear in the
                // usage rows found for this part's PART_ID and INT_REV_NO.
                if (oPart.PartInfo.OPERATION_ID != (int)CEnumerator.OperationType.PART)
                {
                    if (oPart.PartOrders != null && oPart.PartOrders.Count > 0)
                    {
                        var oOIDs = oPart.PartOrders.Select(x => new { x.ORDER_ID }).Distinct().ToList();
                        string sOIDs = string.Join(",", oOIDs.Select(a => a.ORDER_ID).ToArray());
                        oMsgParms = new List<string>();
                        // Calling .Value on a null PART_ID or INT_REV_NO throws
                        // InvalidOperationException, which the catch block turns into
                        // Error_Generic.
                        oMsgParms.Add(oPart.PartInfo.PART_ID.Value.ToString());
                        oMsgParms.Add(oPart.PartInfo.INT_REV_NO.Value.ToString());
                        oDSOIDs = new DataSet();
                        oDSOIDs = oDM.GetData(CSQLManager.GetSQL(CEnumerator.Modules.PART, CEnumerator.ModuleSQLs.ORDER_GET_USAGE, oMsgParms));
                        // DataTable.Select filters the usage rows with an IN list built from the
                        // submitted ids, and any match fails. For example, usage rows 7 and 9 with
                        // submitted orders 5 and 7 give one match. A null or table-less result
                        // also fails.
                        if (oDSOIDs == null || oDSOIDs.Tables.Count == 0 || oDSOIDs.Tables[0].Select("ORDER_ID IN(" + sOIDs + ")").Length != 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PART, 76));
                            bValKO = false;
                        }
                    }
                }

                // Plant ID
                if (oPart.PartInfo.PLANT_ID != null)
                {
                    // A plant id, when given, must equal this instance's miPlantId; a null plant
                    // id is not checked.
                    if (oPart.PartInfo.PLANT_ID.Value != miPlantId)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PART, 41));
                        bValKO = false;
                    }
                }

                if(bValKO)
                {
                    enRetCode = CEnumerator.ReturnCode.Successful;
                }
            }
            catch (Exception ex)
            {
                // Messages added before the exception stay in moBaton, and this one is appended
                // with the exception text as its parameter.
                enRetCode = CEnumerator.ReturnCode.Error_Generic;
                oColNames = new List<string>();
                oColNames.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PART, 1, oColNames));
            }
            finally
            {
                // Runs on every exit, so the trace's Leave entry always pairs with the Enter
                // entry.
                oW.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Leave);
                oW = null;
                oTools = null;
                oSQLParms = null;
                oMsgParms = null;
                oDM = null;
                oDS = null;
                oDSOIDs = null;
                oDSLen = null;
                oColNames = null;
            }
            return enRetCode;
        }
        #endregion
        #endregion
        #endregion
    }
}
