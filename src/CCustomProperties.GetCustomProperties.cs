/*
 * Loads the custom property setup and stored values for one record and returns them through the
 * ref DataSet. GetCustomProperties first turns the caller's object type and id into a module id
 * and a revision, in a way that depends on the type. Some types read a record row, some look up
 * one field in GENEALOGY or ORDER_TYPE, and others use the id directly. Several types also switch
 * to another object type whose setup then applies. With that mapped type the method reads the
 * table names and the field setup, then runs a setup-and-values batch, or a setup-only batch if
 * the first one gives no rows. Date-time values are then reformatted for the client's time zone,
 * and the result is reported through the ReturnCode and through messages added to
 * moBaton.Messages.
 */
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Radar;
using Wrench_DataContract;
using System;
using System.Data;
using System.Collections.Generic;
using static Wrench_Shared.CEnumerator;
using static Wrench_Utilities.CDiagnostics;
using static Wrench_Utilities.CTools;
using Wrench_Utilities;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CCustomProperties
    {
        /// <summary>
        /// Resolves the module and revision for the record type, then loads its custom property
        /// setup and values into oDsCustomProperty. On failure a message is added to
        /// moBaton.Messages and RollbackTransaction is returned. On the paths that stop with a
        /// message, oDsCustomProperty is left as passed.
        /// </summary>
        public CEnumerator.ReturnCode GetCustomProperties(
            CEnumerator.Objects eObjectType,
            int iObjectId,
            int iObjectRevNo,
            ref System.Data.DataSet oDsCustomProperty)
        {
            // Entry and exit diagnosis are paired. Exit runs in finally, so it is logged on early
            // returns and exceptions too.
            CDiagnostics oDiagnostics = new CDiagnostics(
                ref moBaton); 
            // Assigned only after the negative-id check, so a rejected id never creates a database
            // manager. Once created, this one instance serves every lookup in the switch and both
            // batches at the end.
            CDBManager oDBManager;
            // Created only on the negative-id path, where it supplies the object description used
            // as the message parameter.
            Wrench_Utilities.CTools oTools;
            // Starting with RollbackTransaction makes every early return report failure. Success
            // is set only after the date conversion loop has finished.
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.RollbackTransaction;
            // Holds the field setup result. The CHAR_FIELD_CONVERTED of its first row decides
            // whether the value batch is built, and both CHAR_FIELD_CONVERTED and CHAR_FIELD from
            // that row are passed into it.
            DataSet oDSObject = null;

            // oDsObject_ carries the filter built by MakeParm for the GetFieldValue lookups.
            // oDSObject_ on the next line is a separate variable, because C# names are
            // case-sensitive. It receives query results in the record-row cases and in MailBox.
            DataSet oDsObject_ = null;
            DataSet oDSObject_ = null;
            // Receives the row that supplies TRANS_TYPE_ID in the Non_Conf_Dispo and File_Upload
            // cases.
            DataSet oDSOrderTransType = null;
            DataSet oDSSpecialisation = null;
            DataSet oDSForm = null;
            // oParameters holds message parameters, oParms holds SQL parameters for the query
            // being built, and oQuery collects statements that are run together as one batch.
            List<string> oParameters = null;
            List<string> oParms = null;
            List<string> oQuery = null;

            // -1 marks "not resolved". The revision value -1 also means "use the current
            // revision".
            int iModuleId = -1;
            // Current revision read from the record row. A requested revision is compared against
            // it and, when negative, replaced by it.
            int iIntRevNo = -1;
            // Filled only in the CCO case, from the OBJECT column of the GENEALOGY row, and then
            // cast to the mapped object type.
            int iObject = -1;
            // Set again for each row of the result in the final loop. A failed parse sets the
            // value to 0, so nothing carries over from the previous row.
            int iDataType = -1;
            int iMultipleLOV = -1;
            // This holds the type whose custom setup and tables are used. It starts as the
            // caller's type and may be remapped by the switch.
            CEnumerator.Objects eObjectType_ = eObjectType;
            // Both table names are resolved from the mapped type after the switch, and they are
            // passed only to query 3.
            string sCustomTable = string.Empty;
            string scOriginalTable = string.Empty;

            try
            {
                // Called inside the try block, so an exception from the entry diagnosis is caught
                // as well. It becomes a rollback message, and the exit diagnosis still runs in
                // finally.
                oDiagnostics.WrenchDiagnosis(
                    CEnumerator.DiagnosisTrigger.Entry);

                // A negative id is rejected before any database access. The message names the
                // object type, and the result stays RollbackTransaction.
                if (iObjectId < 0)
                {
                    oTools = new Wrench_Utilities.CTools(
                        ref moBaton);

                    oParameters = new List<string>();
                    // The description comes from the caller's original type, passed with false. It
                    // is the only parameter of the message.
                    oParameters.Add(
                        oTools.GetObjectDescription(
                            eObjectType,
                            false));

                    // This message comes from the BizLogic module. Every other failure in this
                    // method uses a Base message.
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 43, oParameters, 1));

                    // Nothing has been queried yet, so this return adds only the message and
                    // leaves the caller's DataSet as it was.
                    return eRetVal;
                }

                oDBManager = new CDBManager(
                    ref moBaton);
                // Each branch either stops with a message or leaves iModuleId, iObjectRevNo and
                // eObjectType_ as the values used by the shared queries after the switch. A
                // missing row is treated differently by branch. Accept_Exception, Procedure,
                // Mix_Step, QBD_BOM, BOM_Usage, Assessment and MailBox continue with iModuleId at
                // -1. The lookup-based branches stop with a message instead.
                switch (eObjectType)
                {
                    // Accept_Exception reads its record row through a Radar query. FilterFields
                    // narrows the output to GENO_KEY, renamed MODULE_ID, and INT_REV_NO, so the
                    // same column names are read in every record-row case.
                    case CEnumerator.Objects.Accept_Exception:
                        oParms = new List<string>();
                        oParms.Add(iObjectId.ToString());
                        // With an explicit revision, query 15 takes the id and revision. Without
                        // one, query 1 takes the id only and passes true to GetData.
                        if (iObjectRevNo >= 0)
                        {
                            oParms.Add(iObjectRevNo.ToString());
                            oDSObject_ = oDBManager.GetData(
                            CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Radar, 15, oParms), "GENO_KEY AS MODULE_ID, INT_REV_NO"), false);
                        }
                        else
                        {
                            oDSObject_ = oDBManager.GetData(
                            CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Radar, 1, oParms), "GENO_KEY AS MODULE_ID, INT_REV_NO"), true);
                        }
                        // If nothing is returned, iModuleId stays -1 and the revision is left as
                        // passed. The method still goes on to the setup query.
                        if (oDSObject_ != null)
                        {
                            // Only row 0 is read. If the query returns more than one row, the
                            // others are ignored.
                            if (oDSObject_.Tables.Count > 0 && oDSObject_.Tables[0].Rows.Count > 0)
                            {
                                // If the parse fails, TryParse sets the value to 0, not -1. For
                                // example, a DBNull MODULE_ID gives iModuleId = 0.
                                int.TryParse(oDSObject_.Tables[0].Rows[0]["MODULE_ID"].ToString(), out iModuleId);
                                // Worked example: with a current INT_REV_NO of 3, a requested
                                // revision of 5 is rejected below, 2 is kept as 2, and -1 becomes
                                // 3.
                                int.TryParse(oDSObject_.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iIntRevNo);
                                // A requested revision above the current internal revision is
                                // rejected. A negative request means "current" and is replaced by
                                // the internal revision.
                                if (iObjectRevNo > iIntRevNo)
                                {
                                    // Base message 2 takes no parameters, so the message does not
                                    // show which revision was asked for or what the current
                                    // revision is.
                                    moBaton.Messages.Add(
                                    CMsgManager.GetMessage(CEnumerator.Modules.Base, 2));
                                    return eRetVal;
                                }
                                else
                                {
                                    // In this case only -1 is replaced. The other revisioned cases
                                    // below replace any negative value.
                                    if (iObjectRevNo == -1)
                                    {
                                        iObjectRevNo = iIntRevNo;
                                    }
                                }
                            }
                        }
                        break;
                    // Procedure uses Plan query 130 when a revision is given and Plan query 4 when
                    // it is not. Unlike Accept_Exception, both branches pass false to GetData.
                    case CEnumerator.Objects.Procedure:
                        oParms = new List<string>();
                        oParms.Add(iObjectId.ToString());
                        // Procedure revisions come from TASK_REVNO, which is aliased to INT_REV_NO
                        // so that the check below is the same as in the other cases.
                        if (iObjectRevNo >= 0)
                        {
                            oParms.Add(iObjectRevNo.ToString());
                            oDSObject_ = oDBManager.GetData(
                                CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Plan, 130, oParms), "GENO_KEY AS MODULE_ID, TASK_REVNO AS INT_REV_NO"), false);
                        }
                        else
                        {
                            oDSObject_ = oDBManager.GetData(
                                CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Plan, 4, oParms), "GENO_KEY AS MODULE_ID, TASK_REVNO AS INT_REV_NO"), false);
                        }

                        if (oDSObject_ != null)
                        {
                            if (oDSObject_.Tables.Count > 0 && oDSObject_.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(oDSObject_.Tables[0].Rows[0]["MODULE_ID"].ToString(), out iModuleId);
                                int.TryParse(oDSObject_.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iIntRevNo);
                                if (iObjectRevNo > iIntRevNo)
                                {
                                    moBaton.Messages.Add(
                                    CMsgManager.GetMessage(CEnumerator.Modules.Base, 2));
                                    return eRetVal;
                                }
                                else
                                {
                                    if (iObjectRevNo < 0)
                                    {
                                        iObjectRevNo = iIntRevNo;
                                    }
                                }
                            }
                        }
                        break;
                    // Mix_Step sends only the id to Blender query 2, so the requested revision
                    // does not filter the row. It is only compared with the INT_REV_NO that comes
                    // back.
                    case CEnumerator.Objects.Mix_Step:
                        oParms = new List<string>();
                        oParms.Add(iObjectId.ToString());
                        oDSObject_ = oDBManager.GetData(
                        CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Blender, 2, oParms), "GENO_KEY AS MODULE_ID, INT_REV_NO"), false);

                        if (oDSObject_ != null)
                        {
                            if (oDSObject_.Tables.Count > 0 && oDSObject_.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(oDSObject_.Tables[0].Rows[0]["MODULE_ID"].ToString(), out iModuleId);
                                int.TryParse(oDSObject_.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iIntRevNo);
                                if (iObjectRevNo > iIntRevNo)
                                {
                                    moBaton.Messages.Add(
                                    CMsgManager.GetMessage(CEnumerator.Modules.Base, 2));
                                    return eRetVal;
                                }
                                else
                                {
                                    if (iObjectRevNo < 0)
                                    {
                                        iObjectRevNo = iIntRevNo;
                                    }
                                }
                            }
                        }
                        break;
                    // Same row pattern as Mix_Step, using QualDoc query 1. If no row is found, the
                    // type stays QBD_BOM and the module id stays -1.
                    case CEnumerator.Objects.QBD_BOM:
                        oParms = new List<string>();
                        oParms.Add(iObjectId.ToString());
                        oDSObject_ = oDBManager.GetData(
                        CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.QualDoc, 1, oParms), "GENO_KEY AS MODULE_ID, INT_REV_NO"), false);
                        if (oDSObject_ != null)
                        {
                            if (oDSObject_.Tables.Count > 0 && oDSObject_.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(oDSObject_.Tables[0].Rows[0]["MODULE_ID"].ToString(), out iModuleId);
                                int.TryParse(oDSObject_.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iIntRevNo);
                                if (iObjectRevNo > iIntRevNo)
                                {
                                    moBaton.Messages.Add(
                                    CMsgManager.GetMessage(CEnumerator.Modules.Base, 2));
                                    return eRetVal;
                                }
                                else
                                {
                                    if (iObjectRevNo < 0)
                                    {
                                        iObjectRevNo = iIntRevNo;
                                    }
                                }
                            }
                        }
                        break;
                    // The module id is taken from BOM_USAGE_ID rather than GENO_KEY. The alias
                    // MODULE_ID lets the shared parsing lines below read it unchanged.
                    case CEnumerator.Objects.BOM_Usage:
                        oParms = new List<string>();
                        oParms.Add(iObjectId.ToString());
                        oDSObject_ = oDBManager.GetData(
                        CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Wizard, 1, oParms), "BOM_USAGE_ID AS MODULE_ID, INT_REV_NO"), false);

                        if (oDSObject_ != null)
                        {
                            if (oDSObject_.Tables.Count > 0 && oDSObject_.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(oDSObject_.Tables[0].Rows[0]["MODULE_ID"].ToString(), out iModuleId);
                                int.TryParse(oDSObject_.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iIntRevNo);

                                // Bill-of-material usage records take their custom setup from
                                // Bill_item. The mapping is set before the revision check and is
                                // used only when a row was found.
                                eObjectType_ = CEnumerator.Objects.Bill_item;
                                if (iObjectRevNo > iIntRevNo)
                                {
                                    moBaton.Messages.Add(
                                    CMsgManager.GetMessage(CEnumerator.Modules.Base, 2));
                                    return eRetVal;
                                }
                                else
                                {
                                    if (iObjectRevNo < 0)
                                    {
                                        iObjectRevNo = iIntRevNo;
                                    }
                                }
                            }
                        }
                        break;
                    // Same row pattern as BOM_Usage, using QualDoc query 16. If no row is
                    // returned, the type stays Assessment and the module id stays -1, because the
                    // remap is inside the row check.
                    case CEnumerator.Objects.Assessment:
                        oParms = new List<string>();
                        oParms.Add(iObjectId.ToString());
                        oDSObject_ = oDBManager.GetData(
                        CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.QualDoc, 16, oParms), "GROUP_ID AS MODULE_ID, INT_REV_NO"), false);

                        if (oDSObject_ != null)
                        {
                            if (oDSObject_.Tables.Count > 0 && oDSObject_.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(oDSObject_.Tables[0].Rows[0]["MODULE_ID"].ToString(), out iModuleId);
                                int.TryParse(oDSObject_.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iIntRevNo);

                                // Assessments take their custom setup from Ass_Level, keyed by the
                                // record's GROUP_ID.
                                eObjectType_ = CEnumerator.Objects.Ass_Level;
                                if (iObjectRevNo > iIntRevNo)
                                {
                                    moBaton.Messages.Add(
                                    CMsgManager.GetMessage(CEnumerator.Modules.Base, 2));
                                    return eRetVal;
                                }
                                else
                                {
                                    if (iObjectRevNo < 0)
                                    {
                                        iObjectRevNo = iIntRevNo;
                                    }
                                }
                            }
                        }
                        break;
                    // For these genealogy-backed types, the module is the GENEALOGY row whose
                    // OBJECT equals the type and whose LEVEL_NUMBER is -1. The revision is always
                    // forced to 0.
                    case CEnumerator.Objects.Equipment:
                        // A new filter DataSet is built for each lookup. Each MakeParm call passes
                        // a column, the Number data type, a value as text and the Equal operator
                        // into it. GetFieldValue then receives that DataSet as its filter.
                        oDsObject_ = new DataSet();
                        // The filter value is the numeric value of the enum member itself, written
                        // as a decimal string. The filter therefore depends on the type and not on
                        // the caller's id.
                        CSQLManager.MakeParm(
                            ref oDsObject_,
                            "OBJECT",
                            CEnumerator.DBManager.DataTypes.Number,
                            ((int)CEnumerator.Objects.Equipment).ToString(),
                            CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(
                            ref oDsObject_,
                            "LEVEL_NUMBER",
                            CEnumerator.DBManager.DataTypes.Number,
                            "-1",
                            CEnumerator.DBManager.DBOperators.Equal);

                        // GetFieldValue fills iModuleId only on Success. Any other return code
                        // stops the method with a type-specific message.
                        if (oDBManager.GetFieldValue(
                                "GENEALOGY",
                                "GENO_KEY",
                                ref iModuleId,
                                oDsObject_) == CEnumerator.ReturnCode.Success)
                        {
                            // Any requested revision is replaced, including a positive one.
                            // eObjectType_ stays Equipment, so the setup and table names are read
                            // for Equipment itself.
                            iObjectRevNo = 0;
                        }
                        else
                        {
                            // Base message 41 is also used by Supplier_Method, Supplier_Material
                            // and both Setup_Scale cases, so this text alone does not identify
                            // which lookup failed.
                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(CEnumerator.Modules.Base, 41));
                            return eRetVal;
                        }
                        break;
                    // Same GENEALOGY lookup as Equipment, filtered on Pest's own value. On failure
                    // it adds Base message 42.
                    case CEnumerator.Objects.Pest:
                        oDsObject_ = new DataSet();
                        CSQLManager.MakeParm(
                            ref oDsObject_,
                            "OBJECT",
                            CEnumerator.DBManager.DataTypes.Number,
                            ((int)CEnumerator.Objects.Pest).ToString(),
                            CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(
                            ref oDsObject_,
                            "LEVEL_NUMBER",
                            CEnumerator.DBManager.DataTypes.Number,
                            "-1",
                            CEnumerator.DBManager.DBOperators.Equal);

                        if (oDBManager.GetFieldValue(
                                "GENEALOGY",
                                "GENO_KEY",
                                ref iModuleId,
                                oDsObject_) == CEnumerator.ReturnCode.Success)
                        {
                            iObjectRevNo = 0;
                        }
                        else
                        {
                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(CEnumerator.Modules.Base, 42));
                            return eRetVal;
                        }
                        break;

                    // The GENEALOGY lookup filters on the Supplier object value.
                    case CEnumerator.Objects.Supplier:
                        oDsObject_ = new DataSet();
                        CSQLManager.MakeParm(
                            ref oDsObject_,
                            "OBJECT",
                            CEnumerator.DBManager.DataTypes.Number,
                            ((int)CEnumerator.Objects.Supplier).ToString(),
                            CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(
                            ref oDsObject_,
                            "LEVEL_NUMBER",
                            CEnumerator.DBManager.DataTypes.Number,
                            "-1",
                            CEnumerator.DBManager.DBOperators.Equal);

                        // The same two filters as the cases above, with Supplier as the OBJECT
                        // value. This branch differs in how it treats the revision and in its
                        // failure message.
                        if (oDBManager.GetFieldValue(
                                "GENEALOGY",
                                "GENO_KEY",
                                ref iModuleId,
                                oDsObject_) == CEnumerator.ReturnCode.Success)
                        {
                            // Unlike the genealogy cases above, a non-negative caller revision is
                            // kept here. Only a negative revision becomes 0.
                            if (iObjectRevNo < 0)
                            {
                                iObjectRevNo = 0;
                            }
                            eObjectType_ = CEnumerator.Objects.Supplier;
                        }
                        else
                        {
                            // This is Base message 43. It is not the BizLogic message 43 used for
                            // a negative id.
                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(CEnumerator.Modules.Base, 43));
                            return eRetVal;
                        }

                        break;
                    // The module is the ORDER_TYPE_ID of the row whose ORD_ITEM_ID equals the
                    // given id. The custom setup is then read as Order_Type.
                    case CEnumerator.Objects.Supplier_Contact:
                        // The only filter here is the caller's id in ORD_ITEM_ID. Unlike the
                        // GENEALOGY cases, the result therefore depends on the record.
                        oDsObject_ = new DataSet();
                        CSQLManager.MakeParm(
                            ref oDsObject_,
                            "ORD_ITEM_ID",
                            CEnumerator.DBManager.DataTypes.Number,
                            iObjectId.ToString(),
                            CEnumerator.DBManager.DBOperators.Equal);

                        if (oDBManager.GetFieldValue(
                                "ORDER_TYPE",
                                "ORDER_TYPE_ID",
                                ref iModuleId,
                                oDsObject_) == CEnumerator.ReturnCode.Success)
                        {
                            // No revision is read in this case, so no upper limit is checked. For
                            // example, a request of 2 passes through as 2, and -1 becomes 0.
                            if (iObjectRevNo < 0)
                            {
                                iObjectRevNo = 0;
                            }
                            eObjectType_ = CEnumerator.Objects.Order_Type;
                        }
                        else
                        {
                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(CEnumerator.Modules.Base, 44));
                            return eRetVal;
                        }
                        break;
                    // The given id is itself a GENEALOGY key. Its OBJECT column decides the type
                    // whose setup is used, so the cast depends on OBJECT holding a defined Objects
                    // value.
                    case CEnumerator.Objects.CCO:
                        // The filter puts the caller's id in GENO_KEY, and GetFieldValue returns
                        // that row's OBJECT value into iObject.
                        oDsObject_ = new DataSet();
                        CSQLManager.MakeParm(
                            ref oDsObject_,
                            "GENO_KEY",
                            CEnumerator.DBManager.DataTypes.Number,
                            iObjectId.ToString(),
                            CEnumerator.DBManager.DBOperators.Equal);
                        if (oDBManager.GetFieldValue(
                                "GENEALOGY",
                                "OBJECT",
                                ref iObject,
                                oDsObject_) == CEnumerator.ReturnCode.Success)
                        {
                            // The id stays the module id and only the type changes. For example,
                            // if OBJECT holds the numeric value of Equipment, the setup is read as
                            // Equipment for module iObjectId at revision 0.
                            iModuleId = iObjectId;
                            eObjectType_ = (CEnumerator.Objects)iObject;
                            iObjectRevNo = 0;
                        }
                        else
                        {
                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(CEnumerator.Modules.Base, 45));
                            return eRetVal;
                        }
                        break;
                    // Non_Conf_Dispo takes its module id from TRANS_TYPE_ID in the row returned by
                    // PSMOrder query 43, with the id as the only parameter. The revision is not
                    // set here, so the caller's value is passed on unchanged.
                    case CEnumerator.Objects.Non_Conf_Dispo:
                        oDSOrderTransType = new DataSet();
                        oParms = new List<string>();
                        oParms.Add(iObjectId.ToString());
                        // The GetData result replaces the DataSet that was just created, and all
                        // the checks below read that result.
                        oDSOrderTransType = oDBManager.GetData(
                        CSQLManager.GetSQL(CEnumerator.Modules.PSMOrder, 43, oParms), false);
                        // A missing result and a non-positive transition id both give message 46.
                        // A parsed 0 is rejected as well.
                        if (oDSOrderTransType != null &&
                            oDSOrderTransType.Tables.Count > 0 && oDSOrderTransType.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDSOrderTransType.Tables[0].Rows[0]["TRANS_TYPE_ID"].ToString(), out iModuleId);
                            if (iModuleId <= 0)
                            {
                                moBaton.Messages.Add(
                                CMsgManager.GetMessage(CEnumerator.Modules.Base, 46));
                                return eRetVal;
                            }
                        }
                        else
                        {
                            moBaton.Messages.Add(
                            CMsgManager.GetMessage(CEnumerator.Modules.Base, 46));
                            return eRetVal;
                        }
                        // This mapping is reached only after a valid transition id was found.
                        eObjectType_ = CEnumerator.Objects.NCR_Transition;
                        break;
                    // Form keeps its own type, and this case never sets iObjectRevNo. A requested
                    // -1 therefore reaches query 46 as -1.
                    case CEnumerator.Objects.Form:
                        oDSForm = new DataSet();
                        oParms = new List<string>();
                        oParms.Add(iObjectId.ToString());
                        oDSForm = oDBManager.GetData(
                        CSQLManager.GetSQL(CEnumerator.Modules.Form, 49, oParms), false);
                        if (oDSForm != null &&
                            oDSForm.Tables.Count > 0 && oDSForm.Tables[0].Rows.Count > 0)
                        {
                            // A blank or non-numeric MODULE_ID parses to 0. That value passes the
                            // check below and is used as module 0.
                            int.TryParse(oDSForm.Tables[0].Rows[0]["MODULE_ID"].ToString(), out iModuleId);
                            // Form accepts a module id of 0. Only a negative value is rejected,
                            // unlike the "<= 0" checks in the transition cases.
                            if (iModuleId < 0)
                            {
                                moBaton.Messages.Add(
                                CMsgManager.GetMessage(CEnumerator.Modules.Base, 47));
                                return eRetVal;
                            }
                        }
                        else
                        {
                            moBaton.Messages.Add(
                            CMsgManager.GetMessage(CEnumerator.Modules.Base, 47));
                            return eRetVal;
                        }
                        break;
                    // Same GENEALOGY lookup as Equipment, filtered on this type's own value. On
                    // failure it adds Base message 48.
                    case CEnumerator.Objects.Stand_Alone_Test_Request:
                        oDsObject_ = new DataSet();
                        CSQLManager.MakeParm(
                            ref oDsObject_,
                            "OBJECT",
                            CEnumerator.DBManager.DataTypes.Number,
                            ((int)CEnumerator.Objects.Stand_Alone_Test_Request).ToString(),
                            CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(
                            ref oDsObject_,
                            "LEVEL_NUMBER",
                            CEnumerator.DBManager.DataTypes.Number,
                            "-1",
                            CEnumerator.DBManager.DBOperators.Equal);

                        if (oDBManager.GetFieldValue(
                                "GENEALOGY",
                                "GENO_KEY",
                                ref iModuleId,
                                oDsObject_) == CEnumerator.ReturnCode.Success)
                        {
                            iObjectRevNo = 0;
                        }
                        else
                        {
                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(CEnumerator.Modules.Base, 48));
                            return eRetVal;
                        }
                        break;
                    // Same shape as Non_Conf_Dispo, but it reads Print query 16 and uses Base
                    // message 49. The type becomes File_Upload_Transition only after a positive
                    // TRANS_TYPE_ID has been found.
                    case CEnumerator.Objects.File_Upload:
                        oDSOrderTransType = new DataSet();
                        oParms = new List<string>();
                        oParms.Add(iObjectId.ToString());
                        // As in Non_Conf_Dispo, the result of GetData replaces the new DataSet,
                        // and only row 0's TRANS_TYPE_ID is used.
                        oDSOrderTransType = oDBManager.GetData(
                        CSQLManager.GetSQL(CEnumerator.Modules.Print, 16, oParms), false);
                        if (oDSOrderTransType != null &&
                            oDSOrderTransType.Tables.Count > 0 && oDSOrderTransType.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDSOrderTransType.Tables[0].Rows[0]["TRANS_TYPE_ID"].ToString(), out iModuleId);
                            if (iModuleId <= 0)
                            {
                                moBaton.Messages.Add(
                                CMsgManager.GetMessage(CEnumerator.Modules.Base, 49));
                                return eRetVal;
                            }
                        }
                        else
                        {
                            moBaton.Messages.Add(
                            CMsgManager.GetMessage(CEnumerator.Modules.Base, 49));
                            return eRetVal;
                        }
                        eObjectType_ = CEnumerator.Objects.File_Upload_Transition;
                        break;
                    case CEnumerator.Objects.Base_Form:
                        // The id must itself be a defined Objects value. It becomes the module id,
                        // and the setup is read as Form.
                        if (Enum.IsDefined(typeof(CEnumerator.Objects), iObjectId))
                        {
                            // For example, passing the numeric value of Procedure as the id makes
                            // that value the module id, and the setup is read as Form at revision
                            // 0.
                            iModuleId = iObjectId;
                            eObjectType_ = CEnumerator.Objects.Form;
                            iObjectRevNo = 0;
                        }
                        else
                        {
                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(CEnumerator.Modules.Base, 50));
                            return eRetVal;
                        }
                        break;
                    // The query result is narrowed to SPECIALISATION_ID and INT_REV_NO. A missing
                    // row and a non-positive specialisation id both add Base message 49, the same
                    // message File_Upload uses.
                    case CEnumerator.Objects.SOP_Specialisation:
                        oDSSpecialisation = new DataSet();
                        oParms = new List<string>();
                        oParms.Add(iObjectId.ToString());
                        oDSSpecialisation = oDBManager.GetData(
                        CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.QualAdmin, 2, oParms), "SPECIALISATION_ID,INT_REV_NO"), false);
                        if (oDSSpecialisation != null &&
                            oDSSpecialisation.Tables.Count > 0 && oDSSpecialisation.Tables[0].Rows.Count > 0)
                        {
                            // SOP specialisations use SPECIALISATION_ID as the module. The
                            // revision is checked against the specialisation's INT_REV_NO before
                            // mapping to SOP_Trans.
                            int.TryParse(oDSSpecialisation.Tables[0].Rows[0]["SPECIALISATION_ID"].ToString(), out iModuleId);
                            if (iModuleId <= 0)
                            {
                                moBaton.Messages.Add(
                                CMsgManager.GetMessage(CEnumerator.Modules.Base, 49));
                                return eRetVal;
                            }

                            int.TryParse(oDSSpecialisation.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iIntRevNo);
                            if (iObjectRevNo > iIntRevNo)
                            {
                                moBaton.Messages.Add(
                                CMsgManager.GetMessage(CEnumerator.Modules.Base, 2));
                                return eRetVal;
                            }
                            else
                            {
                                if (iObjectRevNo < 0)
                                {
                                    iObjectRevNo = iIntRevNo;
                                }
                            }
                        }
                        else
                        {
                            moBaton.Messages.Add(
                            CMsgManager.GetMessage(CEnumerator.Modules.Base, 49));
                            return eRetVal;
                        }
                        // This line is reached only with a positive module id and a revision no
                        // higher than INT_REV_NO, so the SOP_Trans setup is never read for a
                        // rejected specialisation.
                        eObjectType_ = CEnumerator.Objects.SOP_Trans;
                        break;
                    // Same GENEALOGY lookup pattern, but a failure adds Base message 3 with one
                    // parameter instead of a message with no parameters.
                    case CEnumerator.Objects.NCR_Report_Sheet:
                        oDsObject_ = new DataSet();
                        CSQLManager.MakeParm(
                            ref oDsObject_,
                            "OBJECT",
                            CEnumerator.DBManager.DataTypes.Number,
                            ((int)CEnumerator.Objects.NCR_Report_Sheet).ToString(),
                            CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(
                            ref oDsObject_,
                            "LEVEL_NUMBER",
                            CEnumerator.DBManager.DataTypes.Number,
                            "-1",
                            CEnumerator.DBManager.DBOperators.Equal);

                        if (oDBManager.GetFieldValue(
                                "GENEALOGY",
                                "GENO_KEY",
                                ref iModuleId,
                                oDsObject_) == CEnumerator.ReturnCode.Success)
                        {
                            iObjectRevNo = 0;
                        }
                        else
                        {
                            oParameters = new List<string>();
                            // This literal is passed as the message parameter, not as an object
                            // description from CTools.
                            oParameters.Add("Comment Response Sheet");

                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(CEnumerator.Modules.Base, 3, oParameters, 1));
                            return eRetVal;
                        }

                        break;
                    // Same GENEALOGY lookup as Equipment, filtered on Supplier_Method's own value.
                    // On failure it shares message 41.
                    case CEnumerator.Objects.Supplier_Method:
                        oDsObject_ = new DataSet();
                        CSQLManager.MakeParm(
                            ref oDsObject_,
                            "OBJECT",
                            CEnumerator.DBManager.DataTypes.Number,
                            ((int)CEnumerator.Objects.Supplier_Method).ToString(),
                            CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(
                            ref oDsObject_,
                            "LEVEL_NUMBER",
                            CEnumerator.DBManager.DataTypes.Number,
                            "-1",
                            CEnumerator.DBManager.DBOperators.Equal);

                        if (oDBManager.GetFieldValue(
                                "GENEALOGY",
                                "GENO_KEY",
                                ref iModuleId,
                                oDsObject_) == CEnumerator.ReturnCode.Success)
                        {
                            iObjectRevNo = 0;
                        }
                        else
                        {
                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(CEnumerator.Modules.Base, 41));
                            return eRetVal;
                        }
                        break;
                    // Same GENEALOGY lookup as Equipment, filtered on Supplier_Material's own
                    // value. On failure it shares message 41.
                    case CEnumerator.Objects.Supplier_Material:
                        oDsObject_ = new DataSet();
                        CSQLManager.MakeParm(
                            ref oDsObject_,
                            "OBJECT",
                            CEnumerator.DBManager.DataTypes.Number,
                            ((int)CEnumerator.Objects.Supplier_Material).ToString(),
                            CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(
                            ref oDsObject_,
                            "LEVEL_NUMBER",
                            CEnumerator.DBManager.DataTypes.Number,
                            "-1",
                            CEnumerator.DBManager.DBOperators.Equal);

                        if (oDBManager.GetFieldValue(
                                "GENEALOGY",
                                "GENO_KEY",
                                ref iModuleId,
                                oDsObject_) == CEnumerator.ReturnCode.Success)
                        {
                            iObjectRevNo = 0;
                        }
                        else
                        {
                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(CEnumerator.Modules.Base, 41));
                            return eRetVal;
                        }
                        break;
                    // Same GENEALOGY lookup as Equipment, filtered on Setup_Scale_Calibration's
                    // own value. On failure it shares message 41.
                    case CEnumerator.Objects.Setup_Scale_Calibration:
                        oDsObject_ = new DataSet();
                        CSQLManager.MakeParm(
                            ref oDsObject_,
                            "OBJECT",
                            CEnumerator.DBManager.DataTypes.Number,
                            ((int)CEnumerator.Objects.Setup_Scale_Calibration).ToString(),
                            CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(
                            ref oDsObject_,
                            "LEVEL_NUMBER",
                            CEnumerator.DBManager.DataTypes.Number,
                            "-1",
                            CEnumerator.DBManager.DBOperators.Equal);

                        if (oDBManager.GetFieldValue(
                                "GENEALOGY",
                                "GENO_KEY",
                                ref iModuleId,
                                oDsObject_) == CEnumerator.ReturnCode.Success)
                        {
                            iObjectRevNo = 0;
                        }
                        else
                        {
                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(CEnumerator.Modules.Base, 41));
                            return eRetVal;
                        }
                        break;
                    // Same GENEALOGY lookup as Equipment, filtered on Setup_Scale_Reading's own
                    // value. On failure it shares message 41.
                    case CEnumerator.Objects.Setup_Scale_Reading:
                        oDsObject_ = new DataSet();
                        CSQLManager.MakeParm(
                            ref oDsObject_,
                            "OBJECT",
                            CEnumerator.DBManager.DataTypes.Number,
                            ((int)CEnumerator.Objects.Setup_Scale_Reading).ToString(),
                            CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(
                            ref oDsObject_,
                            "LEVEL_NUMBER",
                            CEnumerator.DBManager.DataTypes.Number,
                            "-1",
                            CEnumerator.DBManager.DBOperators.Equal);

                        if (oDBManager.GetFieldValue(
                                "GENEALOGY",
                                "GENO_KEY",
                                ref iModuleId,
                                oDsObject_) == CEnumerator.ReturnCode.Success)
                        {
                            iObjectRevNo = 0;
                        }
                        else
                        {
                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(CEnumerator.Modules.Base, 41));
                            return eRetVal;
                        }
                        break;
                    case CEnumerator.Objects.MailBox:
                        oDSObject_ = new DataSet();
                        oParms = new List<string>();
                        oParms.Add(iObjectId.ToString());
                        // Plan query 364 is run without FilterFields, so the whole row comes back.
                        // Only its GENO_KEY column is parsed.
                        oDSObject_ = oDBManager.GetData(
                        CSQLManager.GetSQL(CEnumerator.Modules.Plan, 364, oParms), false);
                        // If there is no row, iModuleId stays -1 and the method still continues
                        // with the attachment setup at revision 0.
                        if (oDSObject_ != null)
                        {
                            if (oDSObject_.Tables.Count > 0 && oDSObject_.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(oDSObject_.Tables[0].Rows[0]["GENO_KEY"].ToString(), out iModuleId);
                                // A row whose GENO_KEY is blank or zero stops with Base message
                                // 46, the same message Non_Conf_Dispo uses. A missing row does not
                                // stop the method.
                                if (iModuleId <= 0)
                                {
                                    moBaton.Messages.Add(
                                    CMsgManager.GetMessage(CEnumerator.Modules.Base, 46));
                                    return eRetVal;
                                }
                            }
                        }
                        // The remap and the revision of 0 are applied whether or not a row was
                        // found.
                        eObjectType_ = CEnumerator.Objects.MailBox_Attachment;
                        iObjectRevNo = 0;
                        break;
                    // An attachment id is used directly as the module id.
                    case CEnumerator.Objects.MailBox_Attachment:
                        iModuleId = iObjectId;
                        // The type stays the caller's own, so the setup, table names and value key
                        // all use MailBox_Attachment.
                        eObjectType_ = CEnumerator.Objects.MailBox_Attachment;
                        iObjectRevNo = 0;
                        break;
                    // For all other types, the record id is the module id and the revision is
                    // always 0.
                    default:
                        iModuleId = iObjectId;
                        iObjectRevNo = 0;
                        break;
                }
                // The first call returns the custom table name. The second call passes true and
                // returns the original table name. Both use the mapped type.
                sCustomTable = GetCustomObjectTableName((int)eObjectType_);
                scOriginalTable = GetCustomObjectTableName((int)eObjectType_, true);

                // Base query 2 takes three parameters in this order: mapped type, module id and
                // custom field object type. For example, for BOM_Usage with a row found, the first
                // is the value of Bill_item and the second is that row's BOM_USAGE_ID.
                oParms = new List<string>();
                oParms.Add(((int)eObjectType_).ToString());
                oParms.Add(iModuleId.ToString());
                // The custom field object type is derived from the mapped type, not the caller's
                // type, so a remapped record shares the setup of its target type.
                oParms.Add(GetCustomFieldObjectType((int)eObjectType_).ToString());
                oDSObject = null;
                // FilterFields narrows the setup output to the two columns that query 3 needs
                // below.
                oDSObject = oDBManager.GetData(
                    CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Base, 2, oParms), "CHAR_FIELD_CONVERTED,CHAR_FIELD"), false);

                // The value query is built only when the first setup row has a non-blank
                // CHAR_FIELD_CONVERTED. Only row 0 of the setup result is used.
                if (oDSObject != null &&
                    oDSObject.Tables.Count > 0 && oDSObject.Tables[0].Rows.Count > 0 &&
                    oDSObject.Tables[0].Rows[0]["CHAR_FIELD_CONVERTED"].ToString().Trim().Length > 0)
                {
                    // Query 3 receives ten parameters in this order: original type, module id,
                    // record id, revision, CHAR_FIELD_CONVERTED, CHAR_FIELD, login name, mapped
                    // type, custom table and original table.
                    oParms = new List<string>();
                    // Values are keyed by the caller's original object type, id and revision. The
                    // setup lookup and table names below use the mapped type in eObjectType_, so
                    // both types must be passed.
                    oParms.Add(((int)eObjectType).ToString());
                    oParms.Add(iModuleId.ToString());
                    oParms.Add(iObjectId.ToString());
                    oParms.Add(iObjectRevNo.ToString());
                    // CHAR_FIELD_CONVERTED is known to be non-blank here because of the condition
                    // above. CHAR_FIELD is passed as read, with no check.
                    oParms.Add(oDSObject.Tables[0].Rows[0]["CHAR_FIELD_CONVERTED"].ToString());
                    oParms.Add(oDSObject.Tables[0].Rows[0]["CHAR_FIELD"].ToString());
                    oParms.Add(moBaton.msLoginName);

                    // The mapped type and the two table names are appended after the login name,
                    // so the parameter positions must stay in this order for query 3.
                    oParms.Add(((int)eObjectType_).ToString());
                    oParms.Add(sCustomTable);
                    oParms.Add(scOriginalTable);

                    // Statements are collected in a list so that one GetData call runs them
                    // together and returns their tables in a single DataSet.
                    oQuery = new List<string>();
                    oQuery.Add(
                        CSQLManager.GetSQL(CEnumerator.Modules.Base, 3, oParms));

                    // The second statement in the batch lists values for the original type, id and
                    // resolved revision. The batch is read as one DataSet, so this statement's
                    // table follows the property table.
                    oParms = new List<string>();
                    oParms.Add(((int)eObjectType).ToString());
                    oParms.Add(iObjectId.ToString());
                    oParms.Add(iObjectRevNo.ToString());
                    oQuery.Add(
                        CSQLManager.GetSQL(CEnumerator.Modules.Base, 46, oParms));

                    // This overwrites the caller's reference. If it yields null or an empty first
                    // table, the fallback below runs.
                    oDsCustomProperty = oDBManager.GetData(
                        oQuery, false);
                }

                // This fallback runs when the field setup had no CHAR_FIELD_CONVERTED text, or
                // when the value query returned no rows. It reads the setup for the mapped type
                // and module only, so no values are joined in.
                if (oDsCustomProperty == null ||
                    oDsCustomProperty.Tables.Count <= 0 ||
                    oDsCustomProperty.Tables[0].Rows.Count <= 0)
                {
                    // Query 4 takes only the mapped type, the module id and the login name. It
                    // receives neither the CHAR_FIELD values nor the table names that query 3
                    // gets.
                    oParms = new List<string>();
                    oParms.Add(((int)eObjectType_).ToString());
                    oParms.Add(iModuleId.ToString());
                    oParms.Add(moBaton.msLoginName);
                    oQuery = new List<string>();
                    oQuery.Add(
                        CSQLManager.GetSQL(CEnumerator.Modules.Base, 4, oParms));

                    // The value statement is built exactly as in the first batch, so its table
                    // means the same thing on both paths.
                    oParms = new List<string>();
                    oParms.Add(((int)eObjectType).ToString());
                    oParms.Add(iObjectId.ToString());
                    oParms.Add(iObjectRevNo.ToString());
                    oQuery.Add(
                        CSQLManager.GetSQL(CEnumerator.Modules.Base, 46, oParms));

                    // This result is kept even if it is empty as well. No third attempt is made,
                    // and the loop then runs over zero rows.
                    oDsCustomProperty = oDBManager.GetData(
                        oQuery, false);
                }

                // The loop reads Tables[0] without a null check. If the fallback query also
                // returns no DataSet, the resulting exception is caught below and the method
                // returns RollbackTransaction.
                for (int iRow = 0; iRow < oDsCustomProperty.Tables[0].Rows.Count; iRow++)
                {
                    // Each row is parsed from text, and the value is then formatted as a
                    // four-digit year, month and day followed by 24-hour time with milliseconds.
                    // If Convert.ToDateTime throws on a value, the catch turns it into a rollback,
                    // and rows already converted in this loop keep their new text.
                    int.TryParse(oDsCustomProperty.Tables[0].Rows[iRow]["DATA_TYPE"].ToString(), out iDataType);
                    int.TryParse(oDsCustomProperty.Tables[0].Rows[iRow]["MULTIPLE_LOV"].ToString(), out iMultipleLOV);

                    // Only single-valued Date_Time fields with a non-blank value are converted.
                    // Multi-select LOV values and other data types are returned as stored.
                    if (oDsCustomProperty.Tables[0].Rows[iRow]["CHAR_VALUE"].ToString().Trim().Length > 0 &&
                        iDataType == (int)CEnumerator.CustomFieldDataTypes.Date_Time &&
                        iMultipleLOV == 0)
                    {
                        //convert back to local time and format to string - cannot be pre-converted in sp since server kills display format
                        oDsCustomProperty.Tables[0].Rows[iRow]["CHAR_VALUE"] = Convert.ToDateTime(CSQLManager.ConvertTimeZone(oDsCustomProperty.Tables[0].Rows[iRow]["CHAR_VALUE"].ToString(), TimeZoneInfo.Local, moBaton.clientTimeZone)).ToString("yyyy/MM/dd HH:mm:ss.fff");
                    }
                }

                // Reached only after the date conversion loop has completed for every row.
                eRetVal = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oEx)
            {
                // Any exception becomes a rollback result plus a generic message carrying the
                // exception text. Nothing is rethrown.
                eRetVal = CEnumerator.ReturnCode.RollbackTransaction;

                // The exception text is the only message parameter, so the caller sees the raw
                // Message and nothing about which step failed.
                oParameters = new List<string>();
                oParameters.Add(oEx.Message);
                moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.Base, 1, oParameters, 1));
            }
            finally
            {
                // The finally block runs before each return inside the try block, so the exit
                // diagnosis is always written.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                // References are cleared after the exit diagnosis. oDsCustomProperty is a ref
                // parameter and is not cleared, so the caller keeps whatever the try block
                // assigned to it.
                oDiagnostics = null;
                oDBManager = null;
                oDsObject_ = null;
                oDSObject_ = null;
                oDSObject = null;
                oParms = null;
                oParameters = null;
                oQuery = null;
                oTools = null;
                oDSOrderTransType = null;
                oDSSpecialisation = null;
                oDSForm = null;
            }
            // Success is returned only when the try block ran to its end. Every message path and
            // the catch leave RollbackTransaction in place.
            return eRetVal;
        } // end method
    } // end class
} // end namespace
