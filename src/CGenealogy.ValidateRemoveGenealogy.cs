/*
 * Decides whether a genealogy record may be removed, returning RCOk only when every check passes
 * and RCUnknown otherwise. It loads the record by key, reads its parent key, object type and
 * level, and for non-admin users asks the security component for delete-genealogy permission on
 * the parent. It then rejects negative levels and runs a second query, where any returned row
 * blocks removal. Most failures add a Debug message to the shared moBaton message collection, and
 * diagnostics are opened at the start and closed in finally.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace PelvaNix
{
    public partial class CGenealogy
    {
        #region Remove Genealogy

        private Wrench_Shared.CEnumerator.ReturnCode ValidateRemoveGenealogy(Wrench_DataContract.Genealogy.Genealogy oGeno)
        { //validate all objects involved in the genealogy as expected to be removed
            // rc is set to RCOk in just one place, so every early return and the catch path yield
            // RCUnknown.
            Wrench_Shared.CEnumerator.ReturnCode rc = Wrench_Shared.CEnumerator.ReturnCode.RCUnknown;

            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);
            Wrench_Utilities.CDBManager oDBM = new Wrench_Utilities.CDBManager(ref moBaton);
            PelvaNix.GateWay.CMaster oGateway = new PelvaNix.GateWay.CMaster();
            PelvaNix.CSecurity oSecurity = new PelvaNix.CSecurity(ref moBaton);

            List<string> saParams = new List<string>();
            List<string> saParams1 = new List<string>();

            DataSet dsMsg = new DataSet();
            DataSet ds = new DataSet();
            DataSet ds1 = null;
            bool bValueReturn = true;

            string sWhere = string.Empty;
            int iParentKey = -1;
            int iObjType = -1;
            int iLevel = -1;


            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Open);

                // A key below 1 is rejected before any query runs; for example, GENO_KEY 0 returns
                // RCUnknown with message 2.
                if (oGeno == null || oGeno.GENO_KEY < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.GENEALOGY, 2, null), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Debug);
                    rc = Wrench_Shared.CEnumerator.ReturnCode.RCUnknown;
                    return rc;
                }

                saParams1 = new List<string>();
                saParams1.Add(oGeno.GENO_KEY.ToString());

                // Looks up the record with the key as the only parameter; only the first returned
                // row is read below.
                ds1 = oDBM.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DEFAULT, 3, saParams1));
                if (ds1 == null || ds1.Tables.Count == 0 || ds1.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DEFAULT, 3, null), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Debug);
                    bValueReturn = false;
                    // A missing record also returns RCUnknown; bValueReturn is set here but not
                    // read again on this path.
                    return rc;
                }
                else
                {
                    // Convert.ToInt32 throws on a DBNull column, and that exception lands in the
                    // catch block below.
                    iParentKey = Convert.ToInt32(ds1.Tables[0].Rows[0]["PARENT_GENO_KEY"]);
                    iObjType = Convert.ToInt32(ds1.Tables[0].Rows[0]["OBJECT"]);
                    iLevel = Convert.ToInt32(ds1.Tables[0].Rows[0]["LEVEL_NUMBER"]);

                    //not an admin, validate against security
                    if (!oTools.IsAdminUser(moBaton.msLoginName))
                    {
                        // Permission is checked against the parent key rather than the record's
                        // own key. Object types other than these four get no security check. A
                        // result other than Allow returns RCUnknown without adding a message.
                        if (iObjType == (int)Wrench_Shared.CEnumerator.Objects.Document)
                        {
                            if (oSecurity.CheckSecurity(Wrench_Shared.CEnumerator.Objects.Document, iParentKey, Wrench_Shared.CEnumerator.Document.Security.DELETEGENEALOGY, moBaton.msLoginName, false) != Wrench_Shared.CEnumerator.SecurityAccess.Allow)
                            {
                                return rc;
                            }
                        }
                        if (iObjType == (int)Wrench_Shared.CEnumerator.Objects.Task)
                        {
                            if (oSecurity.CheckSecurity(Wrench_Shared.CEnumerator.Objects.Task, iParentKey, Wrench_Shared.CEnumerator.Task.Security.DELETEGENEALOGY, moBaton.msLoginName, false) != Wrench_Shared.CEnumerator.SecurityAccess.Allow)
                            {
                                return rc;
                            }
                        }
                        if (iObjType == (int)Wrench_Shared.CEnumerator.Objects.Part)
                        {
                            if (oSecurity.CheckSecurity(Wrench_Shared.CEnumerator.Objects.Part, iParentKey, Wrench_Shared.CEnumerator.Part.Security.DELETEGENEALOGY, moBaton.msLoginName, false) != Wrench_Shared.CEnumerator.SecurityAccess.Allow)
                            {
                                return rc;
                            }
                        }
                        if (iObjType == (int)Wrench_Shared.CEnumerator.Objects.Project)
                        {
                            if (oSecurity.CheckSecurity(Wrench_Shared.CEnumerator.Objects.Project, iParentKey, Wrench_Shared.CEnumerator.Project.Security.DELETEGENEALOGY, moBaton.msLoginName, false) != Wrench_Shared.CEnumerator.SecurityAccess.Allow)
                            {
                                return rc;
                            }
                        }
                    }
                    //security went alright
                    if (iLevel < 0)
                    {
                        // A level below zero, such as -1, stops removal with message 75.
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DEFAULT, 75, null), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Debug);
                        return rc;
                    }
                    else
                    {
                        //check for no child records
                        saParams = new List<string>();
                        saParams.Add(oGeno.GENO_KEY.ToString());

                        // Runs a second query with the same key; per the child-record check above,
                        // any row it returns means the record still has children.
                        ds = oDBM.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DEFAULT, 20, saParams));
                        if (ds == null || ds.Tables.Count == 0)
                        {
                            // A null result or one with no tables is reported with the same
                            // message as a missing record.
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DEFAULT, 3, null), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Debug);
                            return rc;
                        }
                        else
                        {
                            // Even a single row sets bValueReturn to false, so rc keeps RCUnknown
                            // and message 72 is recorded.
                            if (ds.Tables[0].Rows.Count > 0)
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DEFAULT, 72, null), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Debug);
                                bValueReturn = false;
                            }
                            if (bValueReturn)
                            {
                                rc = Wrench_Shared.CEnumerator.ReturnCode.RCOk;
                            }
                        }
                    }
                }
            }
            catch (System.Exception oExc)
            {

                // The exception text becomes the sole parameter of WRENCH message 1, and rc keeps
                // its last value, which is RCUnknown because RCOk is only set after all checks
                // have finished.
                saParams1 = new List<string>();
                saParams1.Add(oExc.Message);

                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WRENCH, 1, saParams1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Debug);
            }
            finally
            {
                // Runs on every path, including the early returns inside try, so each Open at the
                // start is matched by a Close.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Close);

                oTools = null;
                saParams1 = null;
                oDiagnostics = null;
                oDBM = null;
                oSecurity = null;
            }

            // Reached after normal completion or after the catch block has logged an exception.
            return rc;
        }

        #endregion
    }
}
