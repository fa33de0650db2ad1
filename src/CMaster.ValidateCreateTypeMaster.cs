/*
 * Validates a TypeMasters request before a type master is created, and returns Success only if
 * every check passes. Failures from input validation, the security check or a missing header end
 * the run at once. After that, each failed rule adds a message to moBaton.Messages and clears
 * bIsValid, so the caller gets every header, database and mail-template error in one pass. The
 * database checks look for a duplicate type code in the same category, an unknown distribution
 * list and an unknown template. For Document and FileManager categories, mail templates with no
 * operation are checked for conflicts and repeats.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Master;
using Wrench_MessageBank;
using Wrench_Shared;
using static Wrench_Shared.CEnumerator;
using Wrench_SQLBank;
using Wrench_Utilities;
using EnumD = Wrench_Shared.CEnumerator.DBManager;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

#endregion

namespace PelvaNix
{
    public partial class CMaster
    {
        /********************************************************************************
        Function: ValidateCreateTypeMaster 
        Description: This function is to Validate input for CreateTypeMaster
        Input:  Argument Entity containing TypeMasterHeader, TypeMasterAttributes and TypeMasterMailTemplates
        Return: ReturnCode (-1 : Failure, 1: Success)
        Created: 12-Jan-2011 
        ********************************************************************************/

        
        private ReturnCode ValidateCreateTypeMaster(TypeMasters oTypeMasters)
        {
            // Starts as Failure and only becomes Success at the end, so every early return and the
            // catch block report Failure.
            var eReturnCode = ReturnCode.Failure;
            CDiagnostics diag = new CDiagnostics(ref moBaton);
            CDBManager DB = new CDBManager(ref moBaton);
            CTools tools = new CTools(ref moBaton);
            new CSecurity(ref moBaton);



            DataSet dst = new DataSet();
            DataSet dstCN = new DataSet();           
            DataSet dsResult = new DataSet();
            DataSet dsParams = new DataSet();
            DataSet dsItem = new DataSet();
            List<string> objParms = null;
            List<string> objOprParms = null;           
            var moMessages = new List<CMessage>();
            var bIsValid = true;
            string strOprIDs = string.Empty;

           
            try
            {

                diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // Messages from the generic input check go onto the baton before returning, so the
                // caller can see why validation stopped.
                if (!tools.ValidateInputData(oTypeMasters, ref moMessages))
                {
                    if (moMessages != null && moMessages.Count > 0)
                        moBaton.Messages.AddRange(moMessages);
                    return eReturnCode;
                }
                CSecurity security = new CSecurity(ref moBaton);
                // A denied security check returns Failure without adding a message here.
                if ((int)security.CheckSecurity(CEnumerator.Objects.TYPE, (int)CEnumerator.Masters.TypeMaster.Create, CEnumerator.Masters.Security.Create, moBaton.msLoginName, false)!= (int)CEnumerator.SecurityAccess.Granted)
                    return eReturnCode;


                // A missing header stops validation at once, because every later check reads
                // header fields.
                if (oTypeMasters == null || oTypeMasters.TypeMasterHeader == null)
                {
                    bIsValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, (int)MessageBank.ObjectType.TYPE_MASTER, null, (int)MessageBank.Operation.CREATE));
                    return eReturnCode;
                }

                
                // The header field checks do not return, so a request with an empty code, an empty
                // description and a bad category gets all three messages.
                if (oTypeMasters.TypeMasterHeader.TYPE_CODE == null || oTypeMasters.TypeMasterHeader.TYPE_CODE.ToString().Length == 0)
                {
                    bIsValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 332, null));
                }
                if (oTypeMasters.TypeMasterHeader.TYPE_DESC == null || oTypeMasters.TypeMasterHeader.TYPE_DESC.ToString().Length == 0)
                {
                    bIsValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER,333, null));
                }
                // CATEGORY must be between 0 and 2 inclusive; for example 3 or -1 fails.
                if (!(oTypeMasters.TypeMasterHeader.CATEGORY >= 0 && oTypeMasters.TypeMasterHeader.CATEGORY <= 2))
                {
                    bIsValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 298, null));
                }

                // Duplicate check: the same TYPE_CODE in the same CATEGORY counts as a clash, so
                // one code can be reused across different categories.
                dst = new DataSet();
                CSQLManager.MakeParm(ref dst, "TYPE_CODE", EnumD.DataTypes.String, oTypeMasters.TypeMasterHeader.TYPE_CODE, EnumD.DBOperators.Equal);
                CSQLManager.MakeParm(ref dst, "CATEGORY", EnumD.DataTypes.Numeric, oTypeMasters.TypeMasterHeader.CATEGORY.ToString(), EnumD.DBOperators.Equal);
                if (DB.GetRowCount("TYPE_MSTR", "TYPE_CODE", dst) > 0)
                {
                    bIsValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 367, null));
                }

                dst = new DataSet();
                // The parameter is built before the test, but a DIST_LIST_ID of 0 or below skips
                // the lookup and passes.
                CSQLManager.MakeParm(ref dst, "DIST_LIST_ID", EnumD.DataTypes.Numeric, oTypeMasters.TypeMasterHeader.DIST_LIST_ID.ToString(), EnumD.DBOperators.Equal);
                if (oTypeMasters.TypeMasterHeader.DIST_LIST_ID >0)
                {
                    if (Convert.ToInt32(oTypeMasters.TypeMasterHeader.DIST_LIST_ID.ToString()) > 0 && DB.GetRowCount("DISTRIBUTION_LIST_MSTR", "DIST_LIST_ID", dst) < 1)
                    {
                        bIsValid = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 412, null));
                    }
                }
                // Only Document-category types have their TEMPLATE_ID checked, and the lookup is
                // limited to the transmittal document links object type; a TEMPLATE_ID of 0 or
                // below is not looked up.
                if (oTypeMasters.TypeMasterHeader.CATEGORY == (int)CEnumerator.CategoryType.Document)
                {
                    dst = new DataSet();
                    CSQLManager.MakeParm(ref dst, "TEMPLATE_ID", EnumD.DataTypes.Numeric, oTypeMasters.TypeMasterHeader.TEMPLATE_ID.ToString(), EnumD.DBOperators.Equal);
                    CSQLManager.MakeParm(ref dst, "OBJECT_TYPE", EnumD.DataTypes.Numeric, ((int)CEnumerator.Objects.TRANSMITTAL_DOCUMENT_LINKS).ToString(), EnumD.DBOperators.Equal);
                    if (oTypeMasters.TypeMasterHeader.TEMPLATE_ID > 0)
                    {
                        if (Convert.ToInt32(oTypeMasters.TypeMasterHeader.TEMPLATE_ID.ToString()) > 0 && DB.GetRowCount("TRANSMITTAL_TEMPLATE", "TEMPLATE_ID", dst) < 1)
                        {
                            bIsValid = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 413, null));
                        }
                    }
                }
                // Mail template rules apply only to Document and FileManager categories; a null
                // template list skips them.
                if (oTypeMasters.TypeMasterHeader.CATEGORY == (int)CEnumerator.CategoryType.Document || oTypeMasters.TypeMasterHeader.CATEGORY == (int)CEnumerator.CategoryType.FileManager)
                {
                    if (oTypeMasters.TypeMasterMailTemplates != null)
                    {
                        // Only templates whose OPERATION_ID is Operation.None are checked; their
                        // distinct TYPE_OPERATION_IDs become one comma list, for example 5,7,5
                        // gives "5,7".
                        if (oTypeMasters.TypeMasterMailTemplates.Where(x => x.OPERATION_ID == (int)CEnumerator.Operation.None).Count() > 0)
                        {
                            strOprIDs = string.Join(",", oTypeMasters.TypeMasterMailTemplates.Where(x => x.OPERATION_ID == (int)CEnumerator.Operation.None).Select(x => x.TYPE_OPERATION_ID.ToString()).Distinct().ToList());
                            if (strOprIDs.Length > 0)
                            {
                                objOprParms = new List<string>();
                                objOprParms.Add(strOprIDs);
                                objOprParms.Add(oTypeMasters.TypeMasterHeader.CATEGORY.ToString());
                                // The comma list and the category fill SQL statement 126; any row
                                // returned counts as a conflict.
                                dsItem = DB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 126, objOprParms), false);
                                if (dsItem != null && dsItem.Tables.Count > 0 && dsItem.Tables[0].Rows.Count > 0)
                                {
                                    bIsValid = false;
                                    objParms = new List<string>();
                                    // The "item" column of each returned row goes into the message
                                    // in parentheses, for example "(5,7)".
                                    objParms.Add("(" + string.Join(",", dsItem.Tables[0].AsEnumerable().Select(s => s.Field<int>("item").ToString()).ToArray()) + ")");
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 12, objParms));
                                }
                            }
                        }
                        // Groups the same None-operation templates by TYPE_OPERATION_ID and
                        // OPERATION_ID; since OPERATION_ID is the same for all of them, any group
                        // of two or more means a repeated TYPE_OPERATION_ID.
                        if (oTypeMasters.TypeMasterMailTemplates.Where(x => x.OPERATION_ID == (int)CEnumerator.Operation.None)
                            .GroupBy(i => new { MAIL_OPERATION_ID = i.TYPE_OPERATION_ID, i.OPERATION_ID }).Where(g => g.Count() > 1)
                            .Select(g => g.Key).Count() > 0)
                        {
                            bIsValid = false;
                            objParms = new List<string>();
                            // The grouping is run again to build the text; two entries with
                            // TYPE_OPERATION_ID 5 give "Mail Operation (5)".
                            objParms.Add("Mail Operation (" + string.Join(",", oTypeMasters.TypeMasterMailTemplates.Where(x => x.OPERATION_ID == (int)CEnumerator.Operation.None)
                            .GroupBy(i => new { MAIL_OPERATION_ID = i.TYPE_OPERATION_ID, i.OPERATION_ID }).Where(g => g.Count() > 1)
                            .Select(g => g.Key).ToList().Select(a => a.MAIL_OPERATION_ID.ToString()).ToArray()) + ")");
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 50, objParms));
                        }
                    }
                }
            
                // Reached only if no early return was taken; any failed check along the way keeps
                // the result at Failure.
                if (bIsValid)
                    eReturnCode = ReturnCode.Success;
            
            }
            catch (Exception oException)
            {
                // An exception's message becomes the message parameter, and the return code stays
                // Failure.
                objParms = new List<string>();
                objParms.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 1, objParms));
            }
            finally
            {
                
                // Because this is in finally, the exit trace runs on every path, early returns
                // included, pairing with the entry trace.
                diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                diag = null;
                DB = null;
                tools = null;
                objParms = null;
                objOprParms = null;
                moMessages = null;
                dst = null;
                dsItem = null;                
            }
            return eReturnCode;
        }
    }
 }
