/*
 * Resolves a shared network path for a file through a chain of database lookups and returns it in
 * the ref parameter sSharedPath. The file's properties decide whether a path is sought at all. The
 * document-info query then supplies ORDER_ID, GENO_KEY and INT_REV_NO, and the ENABLE_WRENCH_DRIVE
 * flag in DP_LEVEL_DOC must be 1. The app server's drive letter and shared path then feed one of
 * two path builders: a template query for the configuration creation type, or folder creation
 * through CUtility for the custom type. Many exits report TransactionSucceeded without touching
 * sSharedPath, so success alone does not mean a path was produced.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_DataContract.Utilities;
using Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CDocument
    {
        #region Get Path for Wrench Drive 
        /// <summary>
        /// A negative iServerId, which is the default -1, means the server id held on moBaton is
        /// used for the drive lookup, while zero or above is passed as given. sSharedPath is
        /// written only when a STATIC_PATH or PATH value is found, so callers should preset it to
        /// the location they want by default.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode GetWrenchDrivePath(int iFileId, ref string sSharedPath, int iServerId = -1)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDB;
            CUtility oUtility = null;

            // Every early return that adds a message leaves this as GenericErrorCode. Every early
            // return that adds no message first sets it to TransactionSucceeded.
            Wrench_Shared.CEnumerator.ReturnCode enRetVal = Wrench_Shared.CEnumerator.ReturnCode.GenericErrorCode;
            Wrench_Shared.CEnumerator.Document.DocumentType enDocType = Wrench_Shared.CEnumerator.Document.DocumentType.Master;

            DataTable dt_FILE_CHECK = null;

            DataSet ds_File_Details = null;
            DataSet ds_FILE_CUSTOM_INFO = null;
            DataSet ds_Gen_Pri = null;
            DataSet ds_DOCUMENT_PATH = null;
            DataSet ds_WrenchApp = null;
            DataSet ds_loadSQLParms = null;
            DataSet ds_loadSQLParms1 = null;

            DataRow dr_main = null;

            DataRow[] oFields;
            List<string> saOtherPara = null;
            List<string> saBuffer = null;
            List<string> oClientDB = null;

            // sFields collects the distinct CHAR_FIELD names, comma-separated. sCustomFilter holds
            // the AND-joined conditions built from those names for the configuration query.
            string sFields = String.Empty, sDocPathCmd = String.Empty;
            string sCustomFilter = String.Empty;
            string sWrenchDriveLetter = String.Empty;
            string sWrenchSharedDrive = String.Empty;
            // These -1 starting values are overwritten by each int.TryParse, which writes 0 when
            // the text is not a number. iGenDispStyle keeps -1 when ORDER_ID is not above zero,
            // because only the order branch parses GEN_DISP_STYLE.
            int iIDocId = -1;
            int iOrderID = -1;
            int iGenoKey = -1;
            int iIsLatestRev = -1;
            int iIsLatestVer = -1;
            int iINTRev = -1;
            int iShow = -1;
            int iPathCreID = -1;
            int iGenDispStyle = -1;
            int iNodeType = -1;
            bool bFound = false;
            List<SQL> arrSQLDC = null;


            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                CTools oTools = new CTools(ref moBaton);

                oDB = new CDBManager(ref moBaton);

                #region "Validations"
                // A zero or negative file id stops here with message 2 and GenericErrorCode.
                if (iFileId <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Documents, 2), "");
                    return enRetVal;
                }
                #endregion

                // The new DataTable is replaced by the GetFileProperties result, and only its
                // first row is read below.
                dt_FILE_CHECK = new DataTable();
                dt_FILE_CHECK = GetFileProperties(iFileId);

                // if no data found for file, return 
                if (dt_FILE_CHECK == null || dt_FILE_CHECK.Rows.Count <= 0)
                {
                    saBuffer = new List<string>();
                    saBuffer.Add("file");

                    // The word "file" is passed as the message parameter of the no-data message.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Business, (int)Wrench_Shared.CEnumerator.Business.NameNoData, saBuffer), "");
                    return enRetVal;
                }

                //check for default values for doc type, idoc id and if the document is a revision document
                if (string.IsNullOrEmpty(dt_FILE_CHECK.Rows[0]["DOC_TYPE"].ToString()) || string.IsNullOrEmpty(dt_FILE_CHECK.Rows[0]["IDOC_ID"].ToString()))
                {
                    // A blank DOC_TYPE or IDOC_ID is not treated as an error. The method succeeds
                    // and leaves sSharedPath as the caller passed it.
                    enRetVal = Wrench_Shared.CEnumerator.ReturnCode.TransactionSucceeded;
                    return enRetVal;
                }

                // DOC_TYPE is unboxed straight into the enum, so the column must hold a value of
                // the enum's underlying type. A boxed value of another numeric type throws and
                // ends in the catch block.
                enDocType = (Wrench_Shared.CEnumerator.Document.DocumentType)dt_FILE_CHECK.Rows[0]["DOC_TYPE"];


                // Only Master and Project documents look for a path. Every other type returns
                // TransactionSucceeded in the outer else branch.
                if (enDocType == Wrench_Shared.CEnumerator.Document.DocumentType.Master || enDocType == Wrench_Shared.CEnumerator.Document.DocumentType.Project)
                {
                    // A non-numeric IS_LATEST_REV or IS_LATEST_VER parses to 0, which fails the ==
                    // 1 test below, so the file is treated as not latest.
                    int.TryParse(dt_FILE_CHECK.Rows[0]["IDOC_ID"].ToString(), out iIDocId);
                    int.TryParse(dt_FILE_CHECK.Rows[0]["IS_LATEST_REV"].ToString(), out iIsLatestRev);
                    int.TryParse(dt_FILE_CHECK.Rows[0]["IS_LATEST_VER"].ToString(), out iIsLatestVer);

                    //avoid panel & panel versions and revisions apart from the latest
                    if (iIDocId > 0 && iIsLatestRev == 1 && iIsLatestVer == 1)
                    {
                        // Only the latest revision and version of a document with a positive
                        // IDOC_ID reach this lookup. Other files fall to the else branch, which
                        // succeeds without setting a path.
                        ds_File_Details = new DataSet();
                        oFields = null;
                        saOtherPara = new List<string>();
                        saOtherPara.Add(iIDocId.ToString());

                        arrSQLDC = new List<SQL>();
                        // The document-info query is passed through FilterFields with the column
                        // list INT_REV_NO,ORDER_ID,GENO_KEY, which are the three columns read from
                        // its first row below. The IDOC_ID is its only parameter.
                        arrSQLDC.Add(new SQL
                        {
                            Query = CSQLManager.FilterFields(CSQLManager.GetSQL
                            (Wrench_Shared.CEnumerator.Modules.Documents, (int)Wrench_Shared.CEnumerator.Documents.DocumentInfo), "INT_REV_NO,ORDER_ID,GENO_KEY" ),
                            Parameter = saOtherPara
                        });

                        ds_File_Details = oDB.GetData(arrSQLDC, true);

                        //getting required info
                        if (ds_File_Details != null && ds_File_Details.Tables.Count >= 1 && ds_File_Details.Tables[0].Rows.Count >= 1)
                        {
                            // A missing or non-numeric GENO_KEY, INT_REV_NO or ORDER_ID becomes 0.
                            // An ORDER_ID of 0 later selects the lookups that use -1 and the
                            // general creation type.
                            int.TryParse(ds_File_Details.Tables[0].Rows[0]["GENO_KEY"].ToString(), out iGenoKey);
                            int.TryParse(ds_File_Details.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iINTRev);
                            int.TryParse(ds_File_Details.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderID);

                            ds_loadSQLParms = new DataSet();
                            // GENO_KEY becomes a typed integer parameter with an equality
                            // operator, and it filters the DP_LEVEL_DOC read below.
                            CSQLManager.MakeParm(ref ds_loadSQLParms, "GENO_KEY", CEnumerator.DBManager.DataTypes.IntegerType, iGenoKey.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                            //getting "ENABLE_WRENCH_DRIVE" value
                            if (oDB.GetFieldValue<int>("DP_LEVEL_DOC", "ENABLE_WRENCH_DRIVE", ref iShow, ds_loadSQLParms) != Wrench_Shared.CEnumerator.ReturnCode.TransactionSucceeded)
                            {
                                // If ENABLE_WRENCH_DRIVE cannot be read, the call fails with
                                // message 2. A value that is read but is not 1 instead succeeds
                                // with no path, in the matching else branch further down.
                                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Documents, 2), "");
                                return enRetVal;
                            }
                            //wrench drive need to be enabled
                            if (iShow == 1)
                            {
                                // Custom properties for this document and internal revision are
                                // loaded once here. Their first table is searched by FIELD_NAME in
                                // both the configuration and the custom branch, and its CHAR_VALUE
                                // column supplies the field values.
                                CCustomProperties oProperty = new CCustomProperties(ref moBaton);

                                //getting all custom properties
                                ds_FILE_CUSTOM_INFO = new DataSet();
                                if (oProperty.GetCustomProperties(Wrench_Shared.CEnumerator.Objects.Document, iIDocId, iINTRev, ref ds_FILE_CUSTOM_INFO) != Wrench_Shared.CEnumerator.ReturnCode.TransactionSucceeded)
                                {
                                    // A failed custom-property read stops the call with a message
                                    // before any server or path query runs.
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.GoldEdge, (int)Wrench_Shared.CEnumerator.GoldEdge.CheckCustomProperties), "");
                                    return enRetVal;
                                }

                                ds_WrenchApp = new DataSet();
                                #region Getting Path and Drive Based on Wrench App Server Id
                                arrSQLDC = new List<SQL>();
                                saOtherPara = new List<string>();
                                // A caller-given server id of zero or more overrides
                                // moBaton.iServerId. For example, the default -1 sends moBaton's
                                // server id as the only query parameter.
                                if (iServerId < 0)
                                {
                                    saOtherPara.Add(moBaton.iServerId.ToString());
                                }
                                else
                                {
                                    saOtherPara.Add(iServerId.ToString());
                                }
                                arrSQLDC.Add(new SQL
                                {
                                    Query = CSQLManager.GetSQL(CEnumerator.Modules.Monitor, (int)CEnumerator.Monitor.GetWrenchAppServerDetailsById),
                                    Parameter = saOtherPara
                                });
                                ds_WrenchApp = oDB.GetData(arrSQLDC, false);

                                // Both the drive letter and the shared path must be non-empty on
                                // the first row. Otherwise message 278 is added and the call
                                // fails, because every path found later is rewritten with these
                                // two values.
                                if (ds_WrenchApp == null || ds_WrenchApp.Tables.Count == 0 || ds_WrenchApp.Tables[0].Rows.Count == 0
                                    || ds_WrenchApp.Tables[0].Rows[0]["WRENCH_DRIVE_LETTER"].ToString().Length < 1
                                    || ds_WrenchApp.Tables[0].Rows[0]["WRENCH_DRIVE_SHARED_PATH"].ToString().Length < 1)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Documents, 278), "");
                                    return enRetVal;
                                }

                                // The letter is trimmed and gets a colon if it has none. For
                                // example, " W " becomes "W:", while "W:" stays as it is. The
                                // shared path is taken untrimmed.
                                sWrenchDriveLetter = ds_WrenchApp.Tables[0].Rows[0]["WRENCH_DRIVE_LETTER"].ToString().Trim();
                                if (!sWrenchDriveLetter.Contains(":"))
                                {
                                    sWrenchDriveLetter += ":";
                                }
                                sWrenchSharedDrive = ds_WrenchApp.Tables[0].Rows[0]["WRENCH_DRIVE_SHARED_PATH"].ToString();
                                #endregion Getting Path and Drive Based on Wrench App Server Id

                                // A positive ORDER_ID reads the order's root-path setting for the
                                // wrench_drive creation type. Otherwise the general setting is
                                // read with order -1.
                                if (iOrderID > 0)
                                {
                                    ds_DOCUMENT_PATH = new DataSet();
                                    saOtherPara = new List<string>();
                                    // The parameters are passed positionally as operator, order id
                                    // and creation type value.
                                    saOtherPara.Add("=");
                                    saOtherPara.Add(iOrderID.ToString());
                                    saOtherPara.Add(((int)Wrench_Shared.CEnumerator.ROOTPATHCREATIONTYPE.wrench_drive).ToString());

                                    ds_DOCUMENT_PATH = oDB.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL
                                    (CEnumerator.Modules.Business, (int)CEnumerator.Business.GetRootPathCreationType, saOtherPara), "ROOT_PATH,PATH_CREATION_TYPE,GEN_DISP_STYLE" ), false);

                                    // Without a root-path row the call succeeds and sSharedPath is
                                    // left unchanged.
                                    if (ds_DOCUMENT_PATH == null || ds_DOCUMENT_PATH.Tables.Count == 0 || ds_DOCUMENT_PATH.Tables[0].Rows.Count == 0)
                                    {
                                        enRetVal = Wrench_Shared.CEnumerator.ReturnCode.TransactionSucceeded;
                                        return enRetVal;
                                    }
                                    // PATH_CREATION_TYPE picks the builder below, since
                                    // configuration and custom each have one. Any other value
                                    // skips both, nothing sets the result, and the method returns
                                    // GenericErrorCode without a message. GEN_DISP_STYLE is kept
                                    // for the INPUT_MAIN row of the custom builder.
                                    int.TryParse(ds_DOCUMENT_PATH.Tables[0].Rows[0]["PATH_CREATION_TYPE"].ToString(), out iPathCreID);
                                    int.TryParse(ds_DOCUMENT_PATH.Tables[0].Rows[0]["GEN_DISP_STYLE"].ToString(), out iGenDispStyle);

                                    // For the custom type, CheckCustomPath must return at least
                                    // one row for the order and GENO_KEY, and those rows later
                                    // become FOLDER_CREATION_LOGIC rows. An empty result succeeds
                                    // with no path.
                                    if (iPathCreID == (int)Wrench_Shared.CEnumerator.ROOTPATHCREATIONTYPE.custom)
                                    {
                                        ds_Gen_Pri = new DataSet();
                                        saOtherPara = new List<string>();
                                        saOtherPara.Add(iOrderID.ToString());
                                        saOtherPara.Add(iGenoKey.ToString());

                                        arrSQLDC = new List<SQL>();
                                        arrSQLDC.Add(new SQL
                                        {
                                            Query = CSQLManager.GetSQL(CEnumerator.Modules.Business, (int)CEnumerator.Business.CheckCustomPath),
                                            Parameter = saOtherPara
                                        });

                                        ds_Gen_Pri = oDB.GetData(arrSQLDC, false);

                                        if (ds_Gen_Pri == null || ds_Gen_Pri.Tables.Count == 0 || ds_Gen_Pri.Tables[0].Rows.Count == 0)
                                        {
                                            enRetVal = Wrench_Shared.CEnumerator.ReturnCode.TransactionSucceeded;
                                            return enRetVal;
                                        }
                                    }
                                }
                                else
                                {
                                    ds_DOCUMENT_PATH = new DataSet();
                                    saOtherPara = new List<string>();
                                    saOtherPara.Add("=");
                                    saOtherPara.Add("-1");
                                    saOtherPara.Add(((int)CEnumerator.ROOTPATHCREATIONTYPE.general).ToString());

                                    // Unlike the order branch, this query is not passed through
                                    // FilterFields and GEN_DISP_STYLE is not read, so
                                    // iGenDispStyle stays -1 for the custom builder.
                                    ds_DOCUMENT_PATH = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Business, (int)CEnumerator.Business.GetRootPathCreationType, saOtherPara), false);

                                    if (ds_DOCUMENT_PATH == null || ds_DOCUMENT_PATH.Tables.Count == 0 || ds_DOCUMENT_PATH.Tables[0].Rows.Count == 0)
                                    {
                                        enRetVal = Wrench_Shared.CEnumerator.ReturnCode.TransactionSucceeded;
                                        return enRetVal;
                                    }
                                    int.TryParse(ds_DOCUMENT_PATH.Tables[0].Rows[0]["PATH_CREATION_TYPE"].ToString(), out iPathCreID);

                                    // Without an order, the custom path rows come from
                                    // CheckCustomPathGeneral, filtered by GENO_KEY alone.
                                    if (iPathCreID == (int)Wrench_Shared.CEnumerator.ROOTPATHCREATIONTYPE.custom)
                                    {
                                        ds_Gen_Pri = new DataSet();
                                        saOtherPara = new List<string>();
                                        saOtherPara.Add(iGenoKey.ToString());

                                        arrSQLDC = new List<SQL>();
                                        arrSQLDC.Add(new SQL
                                        {
                                            Query = CSQLManager.GetSQL(CEnumerator.Modules.Business, (int)CEnumerator.Business.CheckCustomPathGeneral),
                                            Parameter = saOtherPara
                                        });

                                        ds_Gen_Pri = oDB.GetData(arrSQLDC, false);

                                        if (ds_Gen_Pri == null || ds_Gen_Pri.Tables.Count == 0 || ds_Gen_Pri.Tables[0].Rows.Count == 0)
                                        {
                                            enRetVal = Wrench_Shared.CEnumerator.ReturnCode.TransactionSucceeded;
                                            return enRetVal;
                                        }
                                    }
                                }

                                //if files configuration contains path with dynamic fields
                                if (iPathCreID == (int)Wrench_Shared.CEnumerator.ROOTPATHCREATIONTYPE.configuration)
                                {
                                    // For the configuration type, the filename template rows for
                                    // the order (or -1) and GENO_KEY list the CHAR_FIELD names
                                    // that the path depends on. With no names listed, the first
                                    // template row's STATIC_PATH is used directly. Otherwise the
                                    // path is looked up again with those fields matched to this
                                    // document's custom property values.
                                    ds_DOCUMENT_PATH = new DataSet();
                                    oClientDB = new List<string>();
                                    saOtherPara = new List<string>();
                                    if (iOrderID > 0)
                                    {
                                        saOtherPara.Add("=");
                                        saOtherPara.Add(iOrderID.ToString());
                                    }
                                    else
                                    {
                                        saOtherPara.Add("=");
                                        saOtherPara.Add("-1");
                                    }
                                    saOtherPara.Add(iGenoKey.ToString());
                                    oClientDB.Add(CSQLManager.GetSQL(CEnumerator.Modules.Business, (int)CEnumerator.Business.GetfilenameTemplatData, saOtherPara));
                                    ds_DOCUMENT_PATH = oDB.GetData(oClientDB, false);

                                    if (ds_DOCUMENT_PATH != null && ds_DOCUMENT_PATH.Tables.Count > 0 && ds_DOCUMENT_PATH.Tables[0].Rows.Count > 0)
                                    {
                                        // Distinct CHAR_FIELD names are gathered into sFields. For
                                        // example, rows AREA, UNIT and AREA yield "AREA,UNIT",
                                        // because the Split check skips the repeat.
                                        for (int row = 0; row < ds_DOCUMENT_PATH.Tables[0].Rows.Count; row++)
                                        {
                                            if (!sFields.Split(',').Contains(ds_DOCUMENT_PATH.Tables[0].Rows[row]["CHAR_FIELD"].ToString()))
                                            {
                                                if (sFields.Trim().Length > 1)
                                                {
                                                    sFields += "," + ds_DOCUMENT_PATH.Tables[0].Rows[row]["CHAR_FIELD"].ToString();
                                                }
                                                else
                                                {
                                                    sFields += ds_DOCUMENT_PATH.Tables[0].Rows[row]["CHAR_FIELD"].ToString();
                                                }
                                            }
                                        }
                                    }
                                    //if there are dynamic fields created need to replace with actual values and get the path
                                    if (sFields.Trim().Length < 1)
                                    {
                                        // With no dynamic fields, the first template row's
                                        // STATIC_PATH is returned with only the drive rewrite
                                        // applied. With no template rows at all, the call still
                                        // succeeds and sSharedPath is untouched.
                                        if (ds_DOCUMENT_PATH != null && ds_DOCUMENT_PATH.Tables.Count > 0 && ds_DOCUMENT_PATH.Tables[0].Rows.Count > 0)
                                        {
                                            sSharedPath = ds_DOCUMENT_PATH.Tables[0].Rows[0]["STATIC_PATH"].ToString();
                                            // Replace swaps every occurrence of the drive letter,
                                            // not just a leading one. For example, with letter
                                            // "W:" and shared path \\srv\docs, W:\Proj\A becomes
                                            // \\srv\docs\Proj\A.
                                            if (sSharedPath.Contains(sWrenchDriveLetter))
                                            {
                                                sSharedPath = sSharedPath.Replace(sWrenchDriveLetter, sWrenchSharedDrive);
                                            }
                                        }
                                        enRetVal = Wrench_Shared.CEnumerator.ReturnCode.TransactionSucceeded;
                                        return enRetVal;
                                    }

                                    // Each field adds one condition, and conditions are joined by
                                    // " AND ". A field whose custom property has a non-empty
                                    // CHAR_VALUE must equal that value, and a field without one
                                    // must be null or empty through ISNULL.
                                    List<string> sFieldArr = sFields.Split(',').ToList();
                                    for (int i = 0; i < sFieldArr.Count; i++)
                                    {
                                        if (sFieldArr[i].ToString().Length > 0)
                                        {
                                            if (sCustomFilter.Length > 0)
                                                sCustomFilter += " AND ";

                                            oFields = null;
                                            // ds_FILE_CUSTOM_INFO.Tables[0] is read with no
                                            // table-count check, so the custom-property result
                                            // must hold at least one table when dynamic fields
                                            // exist.
                                            oFields = ds_FILE_CUSTOM_INFO.Tables[0].Select("FIELD_NAME = '" + sFieldArr[i].ToString() + "'");

                                            if (oFields.Length > 0 && oFields[0]["CHAR_VALUE"].ToString().Length > 0)
                                            {
                                                // The value is wrapped in the *_NCS_SINGLE_QUOTES_*
                                                // marker on each side, and each apostrophe inside it
                                                // becomes two markers. For example, field AREA with
                                                // value B'1 gives
                                                // AREA=*_NCS_SINGLE_QUOTES_*B*_NCS_SINGLE_QUOTES_**_NCS_SINGLE_QUOTES_*1*_NCS_SINGLE_QUOTES_*.
                                                sCustomFilter += sFieldArr[i].ToString() + "=*_NCS_SINGLE_QUOTES_*" + oFields[0]["CHAR_VALUE"].ToString().Replace("'", "*_NCS_SINGLE_QUOTES_**_NCS_SINGLE_QUOTES_*") + "*_NCS_SINGLE_QUOTES_*";
                                            }
                                            else
                                            {
                                                sCustomFilter += " ISNULL(" + sFieldArr[i].ToString() + ",*_NCS_SINGLE_QUOTES_**_NCS_SINGLE_QUOTES_*) = *_NCS_SINGLE_QUOTES_**_NCS_SINGLE_QUOTES_*";
                                            }
                                        }
                                    }

                                    ds_DOCUMENT_PATH = new DataSet();
                                    oClientDB = new List<string>();
                                    saOtherPara = new List<string>();
                                    // The parameters go positionally as field list, operator,
                                    // order id or -1, creation type, GENO_KEY and then the filter.
                                    // The creation type is wrench_drive when there is an order and
                                    // general when there is none.
                                    saOtherPara.Add(sFields.ToString());
                                    if (iOrderID > 0)
                                    {
                                        saOtherPara.Add("=");
                                        saOtherPara.Add(iOrderID.ToString());
                                        saOtherPara.Add(((int)CEnumerator.ROOTPATHCREATIONTYPE.wrench_drive).ToString());
                                    }
                                    else
                                    {
                                        saOtherPara.Add("=");
                                        saOtherPara.Add("-1");
                                        saOtherPara.Add(((int)CEnumerator.ROOTPATHCREATIONTYPE.general).ToString());
                                    }
                                    saOtherPara.Add(iGenoKey.ToString());
                                    saOtherPara.Add(sCustomFilter.ToString());
                                    oClientDB.Add(CSQLManager.GetSQL(CEnumerator.Modules.Business, (int)CEnumerator.Business.ROOTPATHCREFROMCONFIG, saOtherPara));

                                    ds_DOCUMENT_PATH = oDB.GetData(oClientDB, false);

                                    // A matching row with a non-blank STATIC_PATH succeeds after
                                    // the drive rewrite, and a blank one fails with message 155.
                                    // No matching row succeeds without a path.
                                    if (ds_DOCUMENT_PATH != null && ds_DOCUMENT_PATH.Tables.Count > 0 && ds_DOCUMENT_PATH.Tables[0].Rows.Count > 0)
                                    {
                                        sSharedPath = ds_DOCUMENT_PATH.Tables[0].Rows[0]["STATIC_PATH"].ToString();

                                        if (sSharedPath.Trim().Length > 0)
                                        {
                                            if (sSharedPath.Contains(sWrenchDriveLetter))
                                            {
                                                sSharedPath = sSharedPath.Replace(sWrenchDriveLetter, sWrenchSharedDrive);
                                            }
                                            enRetVal = Wrench_Shared.CEnumerator.ReturnCode.TransactionSucceeded;
                                            return enRetVal;
                                        }
                                        else
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Documents, 155), "");
                                            return enRetVal;
                                        }
                                    }
                                    else
                                    {
                                        enRetVal = Wrench_Shared.CEnumerator.ReturnCode.TransactionSucceeded;
                                        return enRetVal;
                                    }
                                }

                                //create path based on configuration
                                if (iPathCreID == (int)Wrench_Shared.CEnumerator.ROOTPATHCREATIONTYPE.custom)
                                {
                                    // For the custom type, INPUT_MAIN and FOLDER_CREATION_LOGIC
                                    // rows are filled from the order, GENO_KEY, GEN_DISP_STYLE and
                                    // the custom path rows. The dataset is then passed to
                                    // WrenchDriveCreateFolder, and afterwards its INPUT_MAIN PATH
                                    // column is read.
                                    oUtility = new CUtility(ref moBaton);
                                    ds_loadSQLParms1 = new DataSet();

                                    ds_loadSQLParms1 = oUtility.GetSchemaWrenchDriveCreateFolder();
                                    dr_main = ds_loadSQLParms1.Tables["INPUT_MAIN"].NewRow();
                                    dr_main["PROCESS_ID"] = 1;
                                    dr_main["ORDER_ID"] = iOrderID;
                                    dr_main["GENO_KEY"] = iGenoKey;
                                    dr_main["GEN_DISP_STYLE"] = iGenDispStyle;

                                    // The row is added through Tables[0], so INPUT_MAIN must be
                                    // the first table of the schema that
                                    // GetSchemaWrenchDriveCreateFolder returns.
                                    ds_loadSQLParms1.Tables[0].Rows.Add(dr_main);

                                    if (ds_FILE_CUSTOM_INFO != null && ds_FILE_CUSTOM_INFO.Tables.Count > 0 && ds_FILE_CUSTOM_INFO.Tables[0].Rows.Count > 0)
                                    {
                                        // bFound records whether any custom property rows exist.
                                        // Without them, CUSTOM nodes keep only their field name
                                        // and get no CUSTOM_CHAR_VALUE.
                                        bFound = true;
                                    }
                                    if (ds_Gen_Pri != null && ds_Gen_Pri.Tables.Count > 0 && ds_Gen_Pri.Tables[0].Rows.Count > 0)
                                    {
                                        // Each custom path row becomes one FOLDER_CREATION_LOGIC
                                        // row, in the same order. Only nodes of type CUSTOM get a
                                        // CUSTOM_CHAR_VALUE, taken from the first custom property
                                        // whose FIELD_NAME matches, and a missing match leaves it
                                        // unset.
                                        for (int outer = 0; outer < ds_Gen_Pri.Tables[0].Rows.Count; outer++)
                                        {
                                            dr_main = ds_loadSQLParms1.Tables["FOLDER_CREATION_LOGIC"].NewRow();
                                            dr_main["PROCESS_ID"] = 1;
                                            int.TryParse(ds_Gen_Pri.Tables[0].Rows[outer]["PATH_NODE_TYPE"].ToString(), out iNodeType);
                                            dr_main["PATH_NODE_TYPE"] = iNodeType;
                                            dr_main["PATH_NODE_FIELD_NAME"] = ds_Gen_Pri.Tables[0].Rows[outer]["PATH_NODE_FIELD_NAME"];
                                            if (iNodeType == (int)Wrench_Shared.CEnumerator.ROOTPATH_FIELD_TYPE.CUSTOM)
                                            {
                                                if (bFound)
                                                {
                                                    dr_main["PATH_NODE_FIELD_NAME"] = ds_Gen_Pri.Tables[0].Rows[outer]["PATH_NODE_FIELD_NAME"];
                                                    oFields = null;
                                                    oFields = ds_FILE_CUSTOM_INFO.Tables[0].Select("FIELD_NAME = '" + ds_Gen_Pri.Tables[0].Rows[outer]["PATH_NODE_FIELD_NAME"] + "'");
                                                    if (oFields.Length > 0)
                                                    {
                                                        dr_main["CUSTOM_CHAR_VALUE"] = oFields[0]["CHAR_VALUE"].ToString();
                                                    }
                                                }
                                            }
                                            ds_loadSQLParms1.Tables["FOLDER_CREATION_LOGIC"].Rows.Add(dr_main);
                                        }
                                    }

                                    // AcceptChanges marks all added rows as unchanged before the
                                    // dataset is passed on.
                                    ds_loadSQLParms1.AcceptChanges();
                                    if (oUtility.WrenchDriveCreateFolder(ds_loadSQLParms1) == Wrench_Shared.CEnumerator.ReturnCode.TransactionSucceeded)
                                    {
                                        // PATH is read from the first INPUT_MAIN row only when
                                        // that column exists. Without it, the call still succeeds
                                        // with sSharedPath unchanged.
                                        if (ds_loadSQLParms1.Tables["INPUT_MAIN"].Columns.Contains("PATH"))
                                        {
                                            sSharedPath = ds_loadSQLParms1.Tables["INPUT_MAIN"].Rows[0]["PATH"].ToString();
                                            if (sSharedPath.Contains(sWrenchDriveLetter))
                                            {
                                                sSharedPath = sSharedPath.Replace(sWrenchDriveLetter, sWrenchSharedDrive);
                                            }
                                        }
                                        // This success does not return, so control leaves the
                                        // branches and reaches the final return after finally.
                                        enRetVal = Wrench_Shared.CEnumerator.ReturnCode.TransactionSucceeded;
                                    }
                                    else
                                    {
                                        //if path is wrong switching to default path configuration
                                        enRetVal = Wrench_Shared.CEnumerator.ReturnCode.TransactionSucceeded;
                                        // A failed folder build also reports TransactionSucceeded
                                        // and leaves sSharedPath at the caller's value.
                                        return enRetVal;
                                    }
                                }
                            }
                            else
                            {
                                enRetVal = Wrench_Shared.CEnumerator.ReturnCode.TransactionSucceeded;
                                return enRetVal;
                            }
                        }
                        else
                        {
                            // A document with no document-info row fails with message 258.
                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Documents, 258), "");
                            return enRetVal;
                        }
                    }
                    else
                    {
                        //panel level and panel version will not get the path here .return default location to wrench
                        enRetVal = Wrench_Shared.CEnumerator.ReturnCode.TransactionSucceeded;
                    }
                }
                else
                {
                    enRetVal = Wrench_Shared.CEnumerator.ReturnCode.TransactionSucceeded;
                    return enRetVal;
                }
            }
            catch (Exception e)
            {
                // The exception text becomes the message parameter. The result is not changed
                // here, so it keeps the value it held when the exception was thrown.
                List<string> sBuffer = new List<string>();
                sBuffer.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Business, 1, sBuffer), "");
            }
            finally
            {
                // Exit is logged on every path, including early returns and exceptions.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                oDiagnostics = null;
                oDB = null;
                oUtility = null;
                dt_FILE_CHECK = null;
                ds_File_Details = null;
                ds_FILE_CUSTOM_INFO = null;
                ds_WrenchApp = null;
                ds_DOCUMENT_PATH = null;
                ds_Gen_Pri = null;
                ds_loadSQLParms = null;
                ds_loadSQLParms1 = null;
                dr_main = null;
                oFields = null;
                saOtherPara = null;
                saBuffer = null;
                oClientDB = null;
                sFields = String.Empty;
                sCustomFilter = String.Empty;
                sWrenchDriveLetter = String.Empty;
                sWrenchSharedDrive = String.Empty;
                arrSQLDC = null;
            }
            return enRetVal;
        }
        #endregion

    }
}
