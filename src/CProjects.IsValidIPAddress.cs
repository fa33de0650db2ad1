/*
 * Validates a DataSet of IP address changes for a project workstation order and reports problems
 * through moBaton.Messages. ValidateManageProjectWorkStation is the entry point. It first calls
 * ValidateDataManageProjectWorkStation to check the structure of the INPUT_MAIN, ADD_IP_ADDRESS,
 * UPDATE_IP_ADDRESS and REMOVE_IP_ADDRESS tables. For added and updated rows it then rejects
 * start/end/type triples that are repeated in the batch or already stored in ORDER_IP_ADDRESS.
 * Each endpoint is checked with IsValidIPAddress, and each range must share its leading groups and
 * run upward, which CompareIPAddress checks through IPAddressToInteger. REMOVE_IP_ADDRESS rows get
 * only the structural check.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PelvaNix;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// Returns Success only when all four input tables pass oTools.ValidateInputDataTable.
        /// Every table is validated even after an earlier one fails, so the messages for all of
        /// them are collected together.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataManageProjectWorkStation(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oRC = CEnumerator.ReturnCode.Failed;
            string sPrimaryKeys = string.Empty;
            string sForeignKeys = string.Empty;
            string sColumns = string.Empty;
            List<CMessage> oMessages = null;
            List<string> sParam = null;
            bool bInputMain;
            bool bAddIpAddress;
            bool bUpdateIpAddress;
            bool bRemoveIpAddress;

            try
            {
                // The trace call on entry is paired with the TraceExit call in finally, which also
                // runs on the early return for too few tables.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceEnterExit);
                CTools oTools = new CTools(ref moBaton);
                // Collects messages from ValidateInputDataTable; the finally block appends them to
                // moBaton.Messages whether validation passed, failed or threw.
                oMessages = new List<CMessage>();

                if (oDsInput != null)
                {
                    // The four tables are read by name below, so the DataSet needs at least four
                    // tables; a smaller one gets message 36 and Failed.
                    if (oDsInput.Tables.Count >= 4)
                    {
                        // sPrimaryKeys carries the table name that is passed to
                        // ValidateInputDataTable, and sColumns and sForeignKeys list column names
                        // for that table.
                        sPrimaryKeys = "INPUT_MAIN";
                        sColumns = "PROCESS_ID,ORDER_ID";
                        sForeignKeys = "PROCESS_ID,ORDER_ID";
                        bInputMain = oTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref oMessages, ref oDsInput, sPrimaryKeys, sColumns, sForeignKeys);

                        sPrimaryKeys = "ADD_IP_ADDRESS";
                        sColumns = "PROCESS_ID,IP_ADDRESS_TYPE,IP_ADDRESS_START,IP_ADDRESS_END,DESCRIPTION";
                        // The sForeignKeys list is passed only when the table has rows; an empty
                        // ADD_IP_ADDRESS table is passed an empty string instead. The same pattern
                        // is repeated for UPDATE_IP_ADDRESS and REMOVE_IP_ADDRESS.
                        if (oDsInput.Tables[sPrimaryKeys].Rows.Count > 0)
                        {
                            sForeignKeys = "PROCESS_ID,IP_ADDRESS_TYPE,IP_ADDRESS_START,IP_ADDRESS_END";
                        }
                        else
                        {
                            sForeignKeys = string.Empty;
                        }

                        bAddIpAddress = oTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref oMessages, ref oDsInput, sPrimaryKeys, sColumns, sForeignKeys);

                        sPrimaryKeys = "UPDATE_IP_ADDRESS";
                        sColumns = "PROCESS_ID,ORDER_IP_ADDRESS_ID,IP_ADDRESS_TYPE,IP_ADDRESS_START,IP_ADDRESS_END,DESCRIPTION";
                        if (oDsInput.Tables[sPrimaryKeys].Rows.Count > 0)
                        {
                            sForeignKeys = "PROCESS_ID,ORDER_IP_ADDRESS_ID";
                        }
                        else
                        {
                            sForeignKeys = string.Empty;
                        }

                        bUpdateIpAddress = oTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref oMessages, ref oDsInput, sPrimaryKeys, sColumns, sForeignKeys);

                        sPrimaryKeys = "REMOVE_IP_ADDRESS";
                        sColumns = "PROCESS_ID,ORDER_IP_ADDRESS_ID";
                        if (oDsInput.Tables[sPrimaryKeys].Rows.Count > 0)
                        {
                            sForeignKeys = "PROCESS_ID,ORDER_IP_ADDRESS_ID";
                        }
                        else
                        {
                            sForeignKeys = string.Empty;
                        }

                        bRemoveIpAddress = oTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref oMessages, ref oDsInput, sPrimaryKeys, sColumns, sForeignKeys);

                        // Check if all operation succeeded
                        if (bInputMain && bAddIpAddress && bUpdateIpAddress && bRemoveIpAddress)
                        {
                            oRC = CEnumerator.ReturnCode.Success;
                        }
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 36, null));
                        return oRC;
                    }
                }
                else
                {
                    // A null DataSet adds only this message; oRC stays Failed.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DataManagers, 2));
                }
            }
            catch (Exception oEx)
            {
                sParam = new List<string>();
                sParam.Add(oEx.Message);
                // The exception text becomes the message parameter, and oRC keeps its Failed
                // value.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DataManagers, 1, sParam));
            }
            finally
            {
                // Messages gathered before an exception are still moved to the baton, so partial
                // validation results are not lost.
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceExit);
                sParam = null;
                oMessages = null;
                oDiag = null;
            }

            return oRC;
        }

        /// <summary>
        /// This method is used to validate IP Address
        /// </summary>
        /// <param name="iIpAddressType">1.IPv4. 2.IPv6</param>
        /// <param name="sIPAddress">IP Address to validate</param>
        /// <returns>Success or failed to validate IP Address</returns>
        public CEnumerator.ReturnCode IsValidIPAddress(int iIpAddressType, string sIPAddress)
        {
            // Returns Success or Failed and adds no message of its own when an address is
            // rejected; callers add the user-facing messages.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oRC = CEnumerator.ReturnCode.Failed;
            IPAddress oIPaddress = null;
            List<string> sParam = null;

            /* Check if the IP address valid or not
             */
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceEnterExit);
                CTools oTools = new CTools(ref moBaton);
                // IPAddress.TryParse is the first gate; any string it cannot parse fails before
                // the type-specific checks run.
                if (!IPAddress.TryParse(sIPAddress, out oIPaddress))
                {
                    return oRC;
                }

                // A type other than the IPv4 or IPv6 enum values matches no case, so any string
                // that TryParse accepts is returned as Success.
                switch (iIpAddressType)
                {
                    // For IPv4, the string must pass CheckIpv4Valid, and the parsed address must
                    // have the InterNetwork family. This second check rejects an IPv6 string that
                    // is labelled as type IPv4.
                    case (int)CEnumerator.IpAddressType.IPv4:
                        // check if address contain specific char
                        if (CheckIpv4Valid(sIPAddress))
                        {
                            //check if IP v4
                            if (oIPaddress.AddressFamily != AddressFamily.InterNetwork)
                            {
                                return oRC;
                            }
                        }
                        else
                        {
                            return oRC;
                        }
                        break;
                    // For IPv6, the string must pass CheckIpv6Valid, and the parsed address family
                    // must be InterNetworkV6.
                    case (int)CEnumerator.IpAddressType.IPv6:
                        // check if address contain specific char
                        if (CheckIpv6Valid(sIPAddress))
                        {
                            //check if IP v6
                            if (oIPaddress.AddressFamily != AddressFamily.InterNetworkV6)
                            {
                                return oRC;
                            }
                        }
                        else
                        {
                            return oRC;
                        }
                            break;
                }

                oRC = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oEx)
            {
                sParam = new List<string>();
                sParam.Add(oEx.Message);
                // Exceptions are reported under the IPAddress module, unlike the BizLogic and
                // DataManagers modules that the validators in this class use.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.IPAddress, 1, sParam));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceExit);
                sParam = null;
                oDiag = null;
            }

            return oRC;
        }

        /// <summary>
        /// converts an IP address into an integer
        /// </summary>
        /// <param name="IP">The IPv4 address</param>
        /// <returns></returns>
        public int IPAddressToInteger(IPAddress IP)
        {
            // GetAddressBytes returns the bytes in network order, most significant first. The
            // shift packs bytes 0–3 into one int; for a 16-byte IPv6 address, the remaining bytes
            // are not read.
            var bytes = IP.GetAddressBytes();

            // flip big-endian(network order) to little-endian
            return bytes[0] << 24 | bytes[1] << 16 | bytes[2] << 8 | bytes[3];
        }

        /// <summary>
        /// Compares two IP addresses
        /// </summary>
        /// <param name="IP1">The IPv4 address</param>
        /// <param name="IP2">The IPv4 address</param>
        /// <returns>
        /// -1: IP1 is before IP2
        /// 0: IP1 is same as IP2
        /// 1: IP1 is after IP2
        /// </returns>
        public int CompareIPAddress(IPAddress IP1, IPAddress IP2)
        {
            // convert to integers
            uint ip1 = (uint)IPAddressToInteger(IP1);
            uint ip2 = (uint)IPAddressToInteger(IP2);

            // compare as unsigned integers
            return ip1.CompareTo(ip2);
        }

        /// <summary>
        /// Returns Success only if the structure check passes and no add or update row raises an
        /// error. A duplicate stops at once with Failed, while range errors are collected for every
        /// row before Failed is returned.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageProjectWorkStation(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oRC = CEnumerator.ReturnCode.Failed;
            List<string> sParam = null;
            string sIpAddress;
            string sIpTo;
            int iIpAddressType = -1;
            bool bIsValid = true;
            List<SQL> oSQLs = null;
            List<string> sSelectParam = null;
            DataSet oDsOrdersData = null;
            CDBManager oDBManager = null;
            bool bIpAddressFrom;
            bool bIpAddressTo;
            DataSet oDsSqlParam = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceEnterExit);
                CTools oTools = new CTools(ref moBaton);
                // A missing or empty INPUT_MAIN throws NucleusException inside the try. The catch
                // block below turns it into BizLogic message 1 with the exception text, and the
                // method returns Failed.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2));
                }

                // Structural problems have already been added to the baton by
                // ValidateDataManageProjectWorkStation, so this branch only returns.
                if (ValidateDataManageProjectWorkStation(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    oRC = CEnumerator.ReturnCode.Failed;
                    return oRC;
                }

                oDBManager = new CDBManager(ref moBaton);

                // Reads the ADD_IP_ADDRESS and UPDATE_IP_ADDRESS tables by name; the structure
                // check above requires at least four tables.
                if (oDsInput.Tables["ADD_IP_ADDRESS"].Rows.Count > 0)
                {
                    // ToTable(true, ...) keeps only distinct start/end/type combinations. If fewer
                    // rows survive than were sent, two rows in the batch repeat a triple, and
                    // message 436 is returned at once.
                    if (oDsInput.Tables["ADD_IP_ADDRESS"]
                        .DefaultView.ToTable(true, "IP_ADDRESS_START", "IP_ADDRESS_END", "IP_ADDRESS_TYPE").Rows.Count
                        != oDsInput.Tables["ADD_IP_ADDRESS"].Rows.Count)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 436));
                        return oRC;
                    }

                    // Each add row is checked against the stored rows of the order and then
                    // validated as a range. Range errors set bIsValid and the loop continues, so
                    // every row gets its messages.
                    for (int i = 0; i < oDsInput.Tables["ADD_IP_ADDRESS"].Rows.Count; i++)
                    {
                        // A fresh parameter DataSet is built per row, so filters from the previous
                        // row don't carry over.
                        oDsSqlParam = new DataSet();

                        // ORDER_ID always comes from the first INPUT_MAIN row; every add row is
                        // checked against that one order.
                        CSQLManager.MakeParm(ref oDsSqlParam, "ORDER_ID", CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref oDsSqlParam, "IP_ADDRESS_START", CEnumerator.DBManager.DataTypes.VARCHAR, oDsInput.Tables["ADD_IP_ADDRESS"].Rows[i]["IP_ADDRESS_START"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref oDsSqlParam, "IP_ADDRESS_END", CEnumerator.DBManager.DataTypes.VARCHAR, oDsInput.Tables["ADD_IP_ADDRESS"].Rows[i]["IP_ADDRESS_END"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref oDsSqlParam, "IP_ADDRESS_TYPE", CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables["ADD_IP_ADDRESS"].Rows[i]["IP_ADDRESS_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                        // Any stored ORDER_IP_ADDRESS row of this order with the same start, end
                        // and type counts as a duplicate. It gets the same message 436 as a repeat
                        // within the batch and also returns immediately.
                        if (oDBManager.GetRowCount("ORDER_IP_ADDRESS", "ORDER_ID", oDsSqlParam) >= 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 436));
                            return oRC;
                        }
                        // Both flags start true. An empty start or end is not validated and leaves
                        // its flag true.
                        bIpAddressFrom = true;
                        bIpAddressTo = true;
                        sIpAddress = oDsInput.Tables["ADD_IP_ADDRESS"].Rows[i]["IP_ADDRESS_START"].ToString();
                        sIpTo = oDsInput.Tables["ADD_IP_ADDRESS"].Rows[i]["IP_ADDRESS_END"].ToString();
                        // If IP_ADDRESS_TYPE does not parse, TryParse sets iIpAddressType to 0.
                        // That matches neither enum case, so IsValidIPAddress accepts any
                        // parseable address.
                        int.TryParse(oDsInput.Tables["ADD_IP_ADDRESS"].Rows[i]["IP_ADDRESS_TYPE"].ToString(), out iIpAddressType);
                        if (!string.IsNullOrEmpty(sIpAddress) && IsValidIPAddress(iIpAddressType, sIpAddress) ==
                            CEnumerator.ReturnCode.Failed)
                        {
                            bIpAddressFrom = false;
                            bIsValid = false;
                        }

                        if (!string.IsNullOrEmpty(sIpTo) && IsValidIPAddress(iIpAddressType, sIpTo) ==
                            CEnumerator.ReturnCode.Failed)
                        {
                            bIpAddressTo = false;
                            bIsValid = false;
                        }

                        // When both ends are invalid, one combined message 395 is added instead of
                        // the separate 392 and 393.
                        if (!bIpAddressFrom && !bIpAddressTo)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 395));
                            bIsValid = false;
                        }
                        else
                        {
                            if (!bIpAddressFrom) 
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 392));
                                bIsValid = false;
                            }
                            if (!bIpAddressTo)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 393));
                                bIsValid = false;
                            }
                        }

                        // The prefix and order checks run only when neither end was rejected.
                        if (bIpAddressFrom & bIpAddressTo)
                        {
                            if (iIpAddressType == (int) CEnumerator.IpAddressType.IPv4)
                            {
                                var sFrom = sIpAddress.Split('.');
                                var sTo = sIpTo.Split('.');

                                for (int j = 0; j < 3; j++)
                                {
                                    if (sFrom[j] != sTo[j])
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 396));
                                        bIsValid = false;
                                        break;
                                    }
                                }
                            }
                            else if (iIpAddressType == (int)CEnumerator.IpAddressType.IPv6)
                            {
                                // For IPv6 the first seven colon-separated groups are compared as
                                // text, so only the final group may vary within a range.
                                var sFrom = sIpAddress.Split(':');
                                var sTo = sIpTo.Split(':');

                                for (int j = 0; j < 7; j++)
                                {
                                    if (sFrom[j] != sTo[j])
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 397));
                                        bIsValid = false;
                                        break;
                                    }
                                }
                            }

                            
                            if (CompareIPAddress(IPAddress.Parse(sIpAddress), IPAddress.Parse(sIpTo)) == 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 394));
                                bIsValid = false;
                            }
                        }
                    }
                }

                // Update rows go through the same batch and stored-duplicate checks as add rows
                // before their ranges are validated.
                if (oDsInput.Tables["UPDATE_IP_ADDRESS"].Rows.Count > 0)
                {
                    if (oDsInput.Tables["UPDATE_IP_ADDRESS"]
                        .DefaultView.ToTable(true, "IP_ADDRESS_START", "IP_ADDRESS_END", "IP_ADDRESS_TYPE").Rows.Count
                        != oDsInput.Tables["UPDATE_IP_ADDRESS"].Rows.Count)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 436));
                        return oRC;
                    }

                    for (int i = 0; i < oDsInput.Tables["UPDATE_IP_ADDRESS"].Rows.Count; i++)
                    {
                        oDsSqlParam = new DataSet();

                        CSQLManager.MakeParm(ref oDsSqlParam, "ORDER_ID", CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref oDsSqlParam, "IP_ADDRESS_START", CEnumerator.DBManager.DataTypes.VARCHAR, oDsInput.Tables["UPDATE_IP_ADDRESS"].Rows[i]["IP_ADDRESS_START"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref oDsSqlParam, "IP_ADDRESS_END", CEnumerator.DBManager.DataTypes.VARCHAR, oDsInput.Tables["UPDATE_IP_ADDRESS"].Rows[i]["IP_ADDRESS_END"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref oDsSqlParam, "IP_ADDRESS_TYPE", CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables["UPDATE_IP_ADDRESS"].Rows[i]["IP_ADDRESS_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                        // This stored-duplicate lookup uses the values exactly as they were sent,
                        // before the merge below fills empty fields from the stored row.
                        if (oDBManager.GetRowCount("ORDER_IP_ADDRESS", "ORDER_ID", oDsSqlParam) >= 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 436));
                            return oRC;
                        }

                        // Query 278 is run with ORDER_IP_ADDRESS_ID first and ORDER_ID second. The
                        // parameter order must match the placeholders in that query.
                        sSelectParam = new List<string>();
                        oSQLs = new List<SQL>();

                        sSelectParam.Add(oDsInput.Tables["UPDATE_IP_ADDRESS"].Rows[i]["ORDER_IP_ADDRESS_ID"].ToString());
                        sSelectParam.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString());
                        oSQLs.Add(new SQL()
                        {
                            Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 278),
                            Parameter = sSelectParam
                        });
                        oDsOrdersData = new DataSet();
                        oDsOrdersData = oDBManager.GetData(oSQLs);
                        // If no stored row comes back, the update row is skipped without a message
                        // and does not affect bIsValid.
                        if (oDsOrdersData != null && oDsOrdersData.Tables.Count > 0 && oDsOrdersData.Tables[0].Rows.Count > 0)
                        {
                            sIpAddress = oDsInput.Tables["UPDATE_IP_ADDRESS"].Rows[i]["IP_ADDRESS_START"].ToString();
                            sIpTo = oDsInput.Tables["UPDATE_IP_ADDRESS"].Rows[i]["IP_ADDRESS_END"].ToString();
                            int.TryParse(oDsInput.Tables["UPDATE_IP_ADDRESS"].Rows[i]["IP_ADDRESS_TYPE"].ToString(), out iIpAddressType);
                            // Values that are sent override the stored row. A type of 0 or less,
                            // or an empty start or end, falls back to the stored value. This lets
                            // a partial update be validated as the complete resulting range.
                            if (iIpAddressType > 0)
                            {
                                // The merged values are written into oDsOrdersData, a local
                                // DataSet that the finally block clears.
                                oDsOrdersData.Tables[0].Rows[0]["IP_ADDRESS_TYPE"] = iIpAddressType;
                            }
                            else
                            {
                                int.TryParse(oDsOrdersData.Tables[0].Rows[0]["IP_ADDRESS_TYPE"].ToString(), out iIpAddressType);
                            }

                            if (!string.IsNullOrEmpty(sIpAddress))
                            {
                                oDsOrdersData.Tables[0].Rows[0]["IP_ADDRESS_START"] = sIpAddress;
                            }
                            else
                            {
                                sIpAddress = oDsOrdersData.Tables[0].Rows[0]["IP_ADDRESS_START"].ToString();
                            }

                            if (!string.IsNullOrEmpty(sIpTo))
                            {
                                oDsOrdersData.Tables[0].Rows[0]["IP_ADDRESS_END"] = sIpTo;
                            }
                            else
                            {
                                sIpTo = oDsOrdersData.Tables[0].Rows[0]["IP_ADDRESS_END"].ToString();
                            }

                            bIpAddressFrom = true;
                            bIpAddressTo = true;

                            // From here on, update rows follow the same endpoint, prefix and
                            // ordering rules as add rows, applied to the merged values.
                            if (!string.IsNullOrEmpty(sIpAddress) && IsValidIPAddress(iIpAddressType, sIpAddress) ==
                                CEnumerator.ReturnCode.Failed)
                            {
                                bIpAddressFrom = false;
                                bIsValid = false;
                            }

                            if (!string.IsNullOrEmpty(sIpTo) && IsValidIPAddress(iIpAddressType, sIpTo) ==
                                CEnumerator.ReturnCode.Failed)
                            {
                                bIpAddressTo = false;
                                bIsValid = false;
                            }

                            if (!bIpAddressFrom && !bIpAddressTo)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 395));
                                bIsValid = false;
                            }
                            else
                            {
                                if (!bIpAddressFrom)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 392));
                                    bIsValid = false;
                                }
                                if (!bIpAddressTo)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 393));
                                    bIsValid = false;
                                }
                            }

                            if (bIpAddressFrom & bIpAddressTo)
                            {
                                if (iIpAddressType == (int)CEnumerator.IpAddressType.IPv4)
                                {
                                    var sFrom = sIpAddress.Split('.');
                                    var sTo = sIpTo.Split('.');

                                    for (int j = 0; j < 3; j++)
                                    {
                                        if (sFrom[j] != sTo[j])
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 396));
                                            bIsValid = false;
                                            break;
                                        }
                                    }
                                }
                                else if (iIpAddressType == (int)CEnumerator.IpAddressType.IPv6)
                                {
                                    var sFrom = sIpAddress.Split(':');
                                    var sTo = sIpTo.Split(':');

                                    for (int j = 0; j < 7; j++)
                                    {
                                        if (sFrom[j] != sTo[j])
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 397));
                                            bIsValid = false;
                                            break;
                                        }
                                    }
                                }


                                if (CompareIPAddress(IPAddress.Parse(sIpAddress), IPAddress.Parse(sIpTo)) == 1)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 394));
                                    bIsValid = false;
                                }
                            }
                        }
                    }
                }

                // bIsValid collects failures across all add and update rows; any single failure
                // leaves oRC Failed.
                if (bIsValid)
                {
                    oRC = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception oEx)
            {
                sParam = new List<string>();
                sParam.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, sParam));
            }
            finally
            {
                // Clears the locals and closes the entry trace; this runs after early returns and
                // exceptions too.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TraceExit);
                sParam = null;
                oDiag = null;
                oDsOrdersData = null;
                sSelectParam = null;
                oSQLs = null;
            }

            return oRC;
        }
    }
}
