/*
 * Validates an update to a custom characteristic before it is saved, collecting each rule
 * violation as a message on the shared baton instead of stopping at the first one. The method
 * first runs generic input validation and an edit-rights check. It then loads the stored
 * characteristic by CHAR_ID, and its field name, data type, LOV type and sizes serve as defaults
 * for values the request leaves null. If the data type or LOV type would change, it looks for
 * stored values of the field in each associated object table and rejects the change when any
 * exist. It then checks the name, the type-specific size and query rules, the default value and
 * the mandatory flag, and returns SUCCESS only when none of these checks failed. The request
 * object is adjusted in place along the way, so callers see filled-in sizes and coerced data types
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.DirectoryServices;
using System.Net.Mail;
using System.Net.Mime;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_Radar;
using Wrench_DataContract;
using DL = Wrench_Shared.CEnumerator.Masters;
using WRULE = Wrench_Shared.CEnumerator.BusinessRuleMasters;
using SQLBank = Wrench_SQLBank.CSQLManager;
using MessageBank = Wrench_MessageBank.CMsgManager;
using Wrench_DataContract.Master;
using System.ComponentModel.DataAnnotations;
using System.Web.Services;
using Microsoft.Exchange.WebServices.Data;

namespace PelvaNix
{
    public partial class CMaster
    {
        #region Update Custome Characteristics
        /// <summary>
        /// Returns ERROR from every early exit and from the catch path, and SUCCESS only when the
        /// full run finishes with bResult still true. Messages explaining each failure are appended
        /// to this.moBaton.Messages for the caller to read.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateUpdateCustomCharMaster(
           CustomCharMaster oCustomCharMaster)
       {

           // Starts as ERROR so that every early return and the catch path report failure without
           // any further assignment.
           Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.ERROR;

           // The helpers are given this same baton by reference, the one this method writes its
           // messages to.
           CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
           CDBManager oDM = new CDBManager(ref this.moBaton);
           CTools oTools = new CTools(ref this.moBaton);

           CSecurity oSecurity = new CSecurity(ref this.moBaton);

           DataSet oCustomDS = new DataSet();
           DataSet oLookupDS;



           oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ENTER);

           List<string> oArg = null;

           List<string> oParmsList = new List<string>();

           List<CMessage> oMessages = new List<CMessage>();



           bool bResult = true;

           string strFieldName = string.Empty;

           // Characters rejected anywhere in CHAR_NAME. Comma, space and period are not in this
           // set; commas and double spaces are checked separately below. A name like "Cost-Center"
           // fails here because of the hyphen.
           char[] achrInvalid = ("%!@#$%^&*()?/><:;\'\\|}]{[_~`+=-" + "\"").ToCharArray();


           // int.TryParse always writes its out argument and sets it to 0 on failure. Once the
           // stored row is read, these initial values are replaced rather than kept as fallbacks.
           int iDefaultDataType = (int)Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING; //1
           int iDefaultLOVType = (int)Wrench_Shared.CEnumerator.Masters.UDCLOVType.LOCAL;
           int iDefaultFieldSize = 1;
           int iDefaultDecimalSize = 0;
           DateTime dtResult;
           DataSet oAggrDS = null;
           string strAssociatedObjectTable = string.Empty;
           CCustomProperties oCustomProperties = null;

           try
           {
               // Generic validation of the request runs first. Its messages are copied to the
               // baton only on failure, and the method then exits with ERROR.
               if (oTools.ValidateInputData(oCustomCharMaster, ref oMessages) == false)
               {
                   if ((oMessages != null) && (oMessages.Count > 0))
                       this.moBaton.Messages.AddRange(oMessages);

                   return eReturnCode;


               }


               // Requires edit rights on custom characteristics for the logged-in user. Any result
               // other than ALLOWED exits with ERROR, and no message is added here.
               if (oSecurity.CheckSecurity(CEnumerator.Objects.CUSTOM_CHARACTERISTISC,
                       (int)CEnumerator.Masters.Security.EDIT_RIGHT, CEnumerator.Masters.Security.NONE,
                       this.moBaton.msLoginName, false) != CEnumerator.SecurityAccess.ALLOWED)
                   return eReturnCode;



               // A null request yields the mandatory-characteristic message and an immediate exit,
               // so the code below can dereference oCustomCharMaster.
               if (oCustomCharMaster == null)
               {
                   bResult = false;
                   this.moBaton.Messages.Add(MessageBank.GetMessage(Wrench_Shared.CEnumerator.Modules.UDC_MASTER,
                                  (int)Wrench_MessageBank.CEnumerator.UDCMessages.CustomCharacteristicMandatory));
                   return eReturnCode;
               }


               // A missing or negative CHAR_ID records a failure but does not return. The
               // stored-row lookup below still runs and, if it finds nothing, adds the not-found
               // message as well.
               if (oCustomCharMaster.CHAR_ID == null || oCustomCharMaster.CHAR_ID < 0)
               {
                   bResult = false;

                   this.moBaton.Messages.Add(MessageBank.GetMessage(Wrench_Shared.CEnumerator.Modules.UDC_MASTER,
                                                       (int)Wrench_MessageBank.CEnumerator.UDCMessages.CustomCharacteristicMandatory));
               }

               oCustomDS = new DataSet();

               oParmsList = new List<string>();

               oParmsList.Add(oCustomCharMaster.CHAR_ID.ToString());

               // Loads the stored characteristic for CHAR_ID. Row 0 supplies the field name and
               // the current data type, LOV type and sizes that are used as defaults below.
               oCustomDS = oDM.GetData(SQLBank.GetSQL((int)CEnumerator.Modules.UDC_MASTER,
                                              (int)CEnumerator.BusinessRuleMasters.UDC_CHAR_VALUES, oParmsList));

               // No stored row means the update targets a characteristic that does not exist, so
               // validation stops here.
               if (oCustomDS == null || oCustomDS.Tables.Count == 0 || oCustomDS.Tables[0].Rows.Count == 0)
               {
                   bResult = false;

                   this.moBaton.Messages.Add(MessageBank.GetMessage(Wrench_Shared.CEnumerator.Modules.UDC_MASTER,
                                              (int)Wrench_MessageBank.CEnumerator.UDCMessages.CustomCharMasterNotFound));
                   return eReturnCode;
               }

               // A positive DECIMAL_SIZE on any data type other than INT or STRING turns the
               // request into DECIMAL; a null DATA_TYPE also qualifies, since the lifted != is
               // true for null. For example, DATA_TYPE DATE with DECIMAL_SIZE 2 becomes DECIMAL
               // here, before it is compared with the stored type.
               if (oCustomCharMaster.DECIMAL_SIZE != null && oCustomCharMaster.DECIMAL_SIZE > 0
                       && oCustomCharMaster.DATA_TYPE != (int)Wrench_Shared.CEnumerator.DBManager.DataTypes.INT
                       && oCustomCharMaster.DATA_TYPE != (int)Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING)
                   oCustomCharMaster.DATA_TYPE = (int)Wrench_Shared.CEnumerator.DBManager.DataTypes.DECIMAL;
               strFieldName = oCustomDS.Tables[0].Rows[0]["FIELD_NAME"].ToString();
               // If a column holds DBNull or non-numeric text, the variable ends up as 0 rather
               // than keeping its initial value.
               int.TryParse(oCustomDS.Tables[0].Rows[0]["DATA_TYPE"].ToString(), out iDefaultDataType);
               int.TryParse(oCustomDS.Tables[0].Rows[0]["LOV_TYPE"].ToString(), out iDefaultLOVType);
               int.TryParse(oCustomDS.Tables[0].Rows[0]["FIELD_SIZE"].ToString(), out iDefaultFieldSize);
               int.TryParse(oCustomDS.Tables[0].Rows[0]["DECIMAL_SIZE"].ToString(), out iDefaultDecimalSize);
               // When the request keeps the stored data type, null sizes are taken from the stored
               // row. A null DATA_TYPE compares unequal here, so nothing is filled. A changed data
               // type must supply FIELD_SIZE itself, which is checked further down.
               if (oCustomCharMaster.DATA_TYPE == iDefaultDataType)
               {
                   if (oCustomCharMaster.FIELD_SIZE == null)
                       oCustomCharMaster.FIELD_SIZE = iDefaultFieldSize;
                   if (oCustomCharMaster.DECIMAL_SIZE == null)
                       oCustomCharMaster.DECIMAL_SIZE = iDefaultDecimalSize;
               }
               // The explicit null tests matter because a lifted != between a null int? and an int
               // is true. Without them, an omitted DATA_TYPE or CHAR_TYPE would count as a change.
               if (
                       (oCustomCharMaster.DATA_TYPE != null && oCustomCharMaster.DATA_TYPE != iDefaultDataType) ||
                       (oCustomCharMaster.CHAR_TYPE != null && oCustomCharMaster.CHAR_TYPE != iDefaultLOVType)
                  )
               {
                   // The aggregate lookup is keyed by the stored FIELD_NAME, not by CHAR_ID. Each
                   // returned row's OBJECT_TYPE selects one object table to inspect.
                   oParmsList = new List<string>();
                   oParmsList.Add(strFieldName);
                   oAggrDS = oDM.GetData(SQLBank.GetSQL((int)CEnumerator.Modules.UDC_MASTER,
                                                  (int)CEnumerator.BusinessRuleMasters.UDC_CHAR_VALUES_AGGR, oParmsList));
                   if (oAggrDS != null && oAggrDS.Tables.Count > 0
                            && oAggrDS.Tables[0].Rows.Count > 0)
                   {
                       oCustomProperties = new CCustomProperties(ref this.moBaton);
                       for (int i = 0; i < oAggrDS.Tables[0].Rows.Count; i++)
                       {
                           // int.Parse throws on a non-integer OBJECT_TYPE, which ends validation
                           // through the catch block with an unhandled-exception message.
                           strAssociatedObjectTable = oCustomProperties.GetCustomObjectTableName(
                                            int.Parse(oAggrDS.Tables[0].Rows[i]["OBJECT_TYPE"].ToString()), false);
                           oParmsList = new List<string>();
                           oParmsList.Add(strFieldName);
                           oParmsList.Add(strAssociatedObjectTable);
                           // Counts stored values of the field in the associated object's table.
                           // oCustomDS is reused here, so after this loop it no longer holds the
                           // stored characteristic row, whose values were already copied out
                           // above.
                           oCustomDS = oDM.GetData(SQLBank.GetSQL((int)CEnumerator.Modules.UDC_MASTER,
                                                          (int)CEnumerator.BusinessRuleMasters.UDC_CHAR_VALUES_DELETE, oParmsList));
                           // A positive CNT in any table blocks the type change. One message is
                           // added per object type that has values, so the same message can appear
                           // more than once.
                           if (oCustomDS != null && oCustomDS.Tables.Count > 0
                                  && oCustomDS.Tables[0].Rows.Count > 0 &&
                                   oCustomDS.Tables[0].Rows[0]["CNT"] != DBNull.Value &&
                                   Convert.ToInt32(oCustomDS.Tables[0].Rows[0]["CNT"].ToString()) > 0
                              )
                           {
                               bResult = false;

                               this.moBaton.Messages.Add(MessageBank.GetMessage(Wrench_Shared.CEnumerator.Modules.UDC_MASTER,
                                                              (int)Wrench_MessageBank.CEnumerator.UDCMessages.CustomCharacteristicExists));
                           }
                       }
                   }
               }
               // Name rules apply only when a non-empty name is sent, so a null or empty CHAR_NAME
               // skips them all. Each rule adds its own message, and one name can fail several.
               if (oCustomCharMaster.CHAR_NAME != null && oCustomCharMaster.CHAR_NAME.ToString().Length > 0)
               {
                   // Two consecutive spaces are rejected. Single spaces pass, since space is not
                   // in achrInvalid.
                   if (oCustomCharMaster.CHAR_NAME.ToString().Contains("  "))
                   {
                       bResult = false;
                       this.moBaton.Messages.Add(MessageBank.GetMessage(Wrench_Shared.CEnumerator.Modules.UDC_MASTER,
                                                                     (int)Wrench_MessageBank.CEnumerator.UDCMessages.ContiguousSpaces));
                   }
                   // Commas get their own message, separate from the special-character rule below.
                   if (oCustomCharMaster.CHAR_NAME.ToString().Contains(","))
                   {
                       bResult = false;
                       this.moBaton.Messages.Add(MessageBank.GetMessage(Wrench_Shared.CEnumerator.Modules.UDC_MASTER,
                                                                     (int)Wrench_MessageBank.CEnumerator.UDCMessages.NotAllowComma));
                   }
                   if (oCustomCharMaster.CHAR_NAME.IndexOfAny(achrInvalid) >= 0)
                   {
                       bResult = false;
                       this.moBaton.Messages.Add(MessageBank.GetMessage(Wrench_Shared.CEnumerator.Modules.UDC_MASTER,
                               (int)Wrench_MessageBank.CEnumerator.UDCMessages.SplecialCharactersNotAllowed));
                   }
                   // Reserved names are matched after trimming and upper-casing, so " task code "
                   // and "Actual Start" are rejected too.
                   if ((oCustomCharMaster.CHAR_NAME.ToString().Trim().ToUpper() == "TASK CODE") ||
                       (oCustomCharMaster.CHAR_NAME.ToString().Trim().ToUpper() == "ACTUAL START") ||
                       (oCustomCharMaster.CHAR_NAME.ToString().Trim().ToUpper() == "ACTUAL FINISH"))
                   {
                       bResult = false;
                       this.moBaton.Messages.Add(MessageBank.GetMessage(Wrench_Shared.CEnumerator.Modules.UDC_MASTER,
                           (int)Wrench_MessageBank.CEnumerator.UDCMessages.NotAllowedFieldNames));
                   }
                   // Counts rows in CUSTOM_CHAR_MSTR with the same CHAR_NAME but a different
                   // CHAR_ID. Keeping a characteristic's own current name therefore passes, while
                   // taking another characteristic's name fails.
                   oLookupDS = new DataSet();
                   SQLBank.MakeParm(ref oLookupDS, "CHAR_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING,
                                                        oCustomCharMaster.CHAR_NAME, Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                   SQLBank.MakeParm(ref oLookupDS, "CHAR_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT,
                                                       oCustomCharMaster.CHAR_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.NOT_EQUAL);
                   if (oDM.GetRowCount("CUSTOM_CHAR_MSTR", "CHAR_NAME", oLookupDS) > 0)
                   {
                       bResult = false;
                       this.moBaton.Messages.Add(MessageBank.GetMessage(Wrench_Shared.CEnumerator.Modules.UDC_MASTER,
                           (int)Wrench_MessageBank.CEnumerator.UDCMessages.UDCExits));
                   }
               }

               // Data-type rules run only when the request states a type, and that type may
               // already have been coerced to DECIMAL above.
               if (oCustomCharMaster.DATA_TYPE != null)
               {
                   // Enum.IsDefined checks the integer against the declared DataTypes values. A
                   // number outside that enum skips all the size checks in the else branch.
                   if (!Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.DBManager.DataTypes), (int)oCustomCharMaster.DATA_TYPE))
                   {
                       bResult = false;
                       this.moBaton.Messages.Add(MessageBank.GetMessage(Wrench_Shared.CEnumerator.Modules.UDC_MASTER,
                           (int)Wrench_MessageBank.CEnumerator.UDCMessages.InvalidDataType));
                   }
                   else
                   {
                       // Runs the DECIMAL coercion a second time because DECIMAL_SIZE may have
                       // been filled from the stored row since the first pass.
                       if (oCustomCharMaster.DECIMAL_SIZE != null && oCustomCharMaster.DECIMAL_SIZE > 0
                               && oCustomCharMaster.DATA_TYPE != (int)Wrench_Shared.CEnumerator.DBManager.DataTypes.INT
                               && oCustomCharMaster.DATA_TYPE != (int)Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING)
                           oCustomCharMaster.DATA_TYPE = (int)Wrench_Shared.CEnumerator.DBManager.DataTypes.DECIMAL;

                       // A type change without FIELD_SIZE is rejected. When the type is unchanged,
                       // FIELD_SIZE was already filled above, so this cannot fire.
                       if (oCustomCharMaster.DATA_TYPE != iDefaultDataType
                               && oCustomCharMaster.FIELD_SIZE == null)
                       {
                           bResult = false;
                           this.moBaton.Messages.Add(MessageBank.GetMessage(Wrench_Shared.CEnumerator.Modules.UDC_MASTER,
                              (int)Wrench_MessageBank.CEnumerator.UDCMessages.FieldSize_NullOrInvalidValue));
                       }
                       // Types other than INT, STRING, DECIMAL and DATE have no size rules here.
                       switch ((int)oCustomCharMaster.DATA_TYPE)
                       {
                           case (int)Wrench_Shared.CEnumerator.DBManager.DataTypes.INT:
                               // INT allows at most 15 digits and no decimal places, and both
                               // failures can be reported together.
                               if (oCustomCharMaster.FIELD_SIZE != null && oCustomCharMaster.FIELD_SIZE > 15)
                               {
                                   bResult = false;
                                   this.moBaton.Messages.Add(MessageBank.GetMessage(Wrench_Shared.CEnumerator.Modules.UDC_MASTER,
                                                                (int)Wrench_MessageBank.CEnumerator.UDCMessages.FieldSize));
                               }
                               if (oCustomCharMaster.DECIMAL_SIZE == null || oCustomCharMaster.DECIMAL_SIZE <= 0)
                                   break;
                               bResult = false;
                               this.moBaton.Messages.Add(MessageBank.GetMessage(Wrench_Shared.CEnumerator.Modules.UDC_MASTER,
                                                               (int)Wrench_MessageBank.CEnumerator.UDCMessages.DecimalSize_GreaterThanZero));
                               break;
                           case (int)Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING:
                               // STRING may not have decimal places and is capped at 4000
                               // characters; a null FIELD_SIZE passes.
                               if (oCustomCharMaster.DECIMAL_SIZE != null && oCustomCharMaster.DECIMAL_SIZE > 0)
                               {
                                   bResult = false;
                                   this.moBaton.Messages.Add(MessageBank.GetMessage(Wrench_Shared.CEnumerator.Modules.UDC_MASTER,
                                                               (int)Wrench_MessageBank.CEnumerator.UDCMessages.DecimalSize_GreaterThanZero));
                               }
                               if (oCustomCharMaster.FIELD_SIZE == null || oCustomCharMaster.FIELD_SIZE <= 4000)
                                   break;
                               bResult = false;
                               this.moBaton.Messages.Add(MessageBank.GetMessage(Wrench_Shared.CEnumerator.Modules.UDC_MASTER,
                                                           (int)Wrench_MessageBank.CEnumerator.UDCMessages.FieldSize4000));

                               break;
                           case (int)Wrench_Shared.CEnumerator.DBManager.DataTypes.DECIMAL:
                               // DECIMAL needs FIELD_SIZE of at most 15, DECIMAL_SIZE of at least
                               // 1, and DECIMAL_SIZE strictly below FIELD_SIZE. For example, sizes
                               // 10 and 2 pass, 10 and 10 fail the last rule, and 5 with a null
                               // DECIMAL_SIZE fails the second.
                               if (oCustomCharMaster.FIELD_SIZE != null && oCustomCharMaster.FIELD_SIZE > 15)
                               {
                                   bResult = false;
                                   this.moBaton.Messages.Add(MessageBank.GetMessage(Wrench_Shared.CEnumerator.Modules.UDC_MASTER,
                                                                (int)Wrench_MessageBank.CEnumerator.UDCMessages.FieldSize));
                               }
                               if (oCustomCharMaster.DECIMAL_SIZE == null || oCustomCharMaster.DECIMAL_SIZE < 1)
                               {
                                   bResult = false;
                                   this.moBaton.Messages.Add(MessageBank.GetMessage(Wrench_Shared.CEnumerator.Modules.UDC_MASTER,
                                                   (int)Wrench_MessageBank.CEnumerator.UDCMessages.DecimalSize_Decimal_0));
                               }
                               // The ordering test is skipped when either size is null.
                               if (oCustomCharMaster.DECIMAL_SIZE == null || oCustomCharMaster.FIELD_SIZE == null
                                       || oCustomCharMaster.DECIMAL_SIZE < oCustomCharMaster.FIELD_SIZE)
                                   break;
                               bResult = false;
                               this.moBaton.Messages.Add(MessageBank.GetMessage(Wrench_Shared.CEnumerator.Modules.UDC_MASTER,
                                                           (int)Wrench_MessageBank.CEnumerator.UDCMessages.DecimalSize_Decimal));
                               break;

                           case (int)Wrench_Shared.CEnumerator.DBManager.DataTypes.DATE:

                               // DATE discards any sizes and query sent with the request,
                               // overwriting them on the caller's object. Setting FIELD_SIZE to 0
                               // also switches off the default-value length check further down.
                               oCustomCharMaster.DECIMAL_SIZE = 0;
                               oCustomCharMaster.FIELD_SIZE = 0;
                               oCustomCharMaster.QUERY = null;
                               // && binds tighter than ||, so this fails in two cases: a non-LOCAL
                               // CHAR_TYPE is requested, or none is requested and the stored LOV
                               // type is not LOCAL.
                               if (oCustomCharMaster.CHAR_TYPE != null &&
                                       oCustomCharMaster.CHAR_TYPE != (int)Wrench_Shared.CEnumerator.Masters.UDCLOVType.LOCAL
                                           || (oCustomCharMaster.CHAR_TYPE == null
                                                   && iDefaultLOVType != (int)Wrench_Shared.CEnumerator.Masters.UDCLOVType.LOCAL))
                               {
                                   bResult = false;
                                   this.moBaton.Messages.Add(MessageBank.GetMessage(Wrench_Shared.CEnumerator.Modules.UDC_MASTER,
                                                   (int)Wrench_MessageBank.CEnumerator.UDCMessages.LOVType_Not_Local));
                               }
                               break;
                       }
                   }
               }
               // LOV-type rules run only for a positive CHAR_TYPE; zero or negative values skip
               // every check in this block.
               if (oCustomCharMaster.CHAR_TYPE != null)
               {
                   if (oCustomCharMaster.CHAR_TYPE > 0)
                   {
                       // A non-null int? is boxed as its int value, so IsDefined compares it
                       // against the declared UDCLOVType values.
                       if (!Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.Masters.UDCLOVType)
                                                               , oCustomCharMaster.CHAR_TYPE))
                       {
                           bResult = false;
                           this.moBaton.Messages.Add(MessageBank.GetMessage(Wrench_Shared.CEnumerator.Modules.UDC_MASTER,
                                           (int)Wrench_MessageBank.CEnumerator.UDCMessages.InvalidLOVType));
                       }
                       else
                       {

                           // Mirrors the data-type rule: a changed LOV type must come with
                           // FIELD_SIZE. A request that changes both types without a size can get
                           // this message twice.
                           if (oCustomCharMaster.CHAR_TYPE != iDefaultLOVType
                                   && oCustomCharMaster.FIELD_SIZE == null)
                           {
                               bResult = false;
                               this.moBaton.Messages.Add(MessageBank.GetMessage(Wrench_Shared.CEnumerator.Modules.UDC_MASTER,
                                                               (int)Wrench_MessageBank.CEnumerator.UDCMessages.FieldSize_NullOrInvalidValue));
                           }
                           switch ((int)oCustomCharMaster.CHAR_TYPE)
                           {
                               case (int)Wrench_Shared.CEnumerator.Masters.UDCLOVType.LOCAL:

                                   break;
                               case (int)Wrench_Shared.CEnumerator.Masters.UDCLOVType.RADIO:
                                   // RADIO caps FIELD_SIZE at 256; a null size passes.
                                   if (oCustomCharMaster.FIELD_SIZE == null || oCustomCharMaster.FIELD_SIZE <= 256)
                                       break;
                                   bResult = false;
                                   this.moBaton.Messages.Add(MessageBank.GetMessage(Wrench_Shared.CEnumerator.Modules.UDC_MASTER,
                                                              (int)Wrench_MessageBank.CEnumerator.UDCMessages.RADIO_Field_Size));
                                   break;
                               case (int)Wrench_Shared.CEnumerator.Masters.UDCLOVType.REFERENCE:


                                   // REFERENCE requires QUERY. The query text is executed through
                                   // oDM.GetData during validation so that its result shape can be
                                   // inspected.
                                   if (oCustomCharMaster.QUERY == null || oCustomCharMaster.QUERY.ToString().Length == 0)
                                   {
                                       bResult = false;
                                       this.moBaton.Messages.Add(MessageBank.GetMessage(Wrench_Shared.CEnumerator.Modules.UDC_MASTER,
                                           (int)Wrench_MessageBank.CEnumerator.UDCMessages.QueryMandatory));
                                   }

                                   else
                                   {
                                       oLookupDS = oDM.GetData(oCustomCharMaster.QUERY.ToString(), false);
                                       // A null result from running the query is reported with the
                                       // same QueryMandatory message as a missing query.
                                       if (oLookupDS == null)
                                       {
                                           bResult = false;
                                           this.moBaton.Messages.Add(MessageBank.GetMessage(Wrench_Shared.CEnumerator.Modules.UDC_MASTER,
                                               (int)Wrench_MessageBank.CEnumerator.UDCMessages.QueryMandatory));
                                       }

                                       else if (oLookupDS.Tables.Count > 1)
                                       {
                                           // A query that returns more than one result set is
                                           // rejected. A result with no tables falls through all
                                           // of these branches without a message.
                                           bResult = false;
                                           this.moBaton.Messages.Add(MessageBank.GetMessage(Wrench_Shared.CEnumerator.Modules.UDC_MASTER,
                                               (int)Wrench_MessageBank.CEnumerator.UDCMessages.Multiple_ResultSet));
                                       }
                                       else if (oLookupDS.Tables.Count > 0 && oLookupDS.Tables[0].Columns.Count > 2)
                                       {
                                           // More than two columns are rejected; one or two
                                           // columns go on to the type check.
                                           bResult = false;
                                           this.moBaton.Messages.Add(MessageBank.GetMessage(Wrench_Shared.CEnumerator.Modules.UDC_MASTER,
                                                           (int)Wrench_MessageBank.CEnumerator.UDCMessages.QueryColumns));

                                       }
                                       else if (oLookupDS.Tables.Count > 0 && oLookupDS.Tables[0].Columns.Count <= 2)
                                       {
                                           // Compares the CLR type name of the first column with
                                           // the name expected for the requested data type,
                                           // falling back to the stored type when DATA_TYPE is
                                           // null. For example, DATA_TYPE INT with an Int64 first
                                           // column compares "System.Int64" with "System.Int32"
                                           // and fails. A data type outside these four leaves
                                           // oVal1 empty, which never matches a type name.
                                           var oVal1 = string.Empty;
                                           var oType1 = oLookupDS.Tables[0].Columns[0].DataType.ToString();
                                           int iRefDataType = oCustomCharMaster.DATA_TYPE ?? iDefaultDataType;
                                           if (iRefDataType == (int)Wrench_Shared.CEnumerator.DBManager.DataTypes.INT)
                                               oVal1 = "System.Int32";
                                           else if (iRefDataType == (int)Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING)
                                               oVal1 = "System.String";
                                           else if (iRefDataType == (int)Wrench_Shared.CEnumerator.DBManager.DataTypes.DECIMAL)
                                               oVal1 = "System.Decimal";
                                           else if (iRefDataType == (int)Wrench_Shared.CEnumerator.DBManager.DataTypes.DATE)
                                               oVal1 = "System.DateTime";

                                           if (oVal1 != oType1)
                                           {
                                               bResult = false;
                                               this.moBaton.Messages.Add(MessageBank.GetMessage(Wrench_Shared.CEnumerator.Modules.UDC_MASTER,
                                                        (int)Wrench_MessageBank.CEnumerator.UDCMessages.DataType));
                                           }
                                       }
                                   }
                                   break;
                           }
                       }
                   }
               }
               // Default-value rules apply only when DEFAULT_VALUE is sent, and they use the
               // DATA_TYPE and sizes as adjusted above.
               if (oCustomCharMaster.DEFAULT_VALUE != null)
               {
                   // Length is checked against FIELD_SIZE only when that size is positive, so DATE
                   // (whose size was set to 0 above) and zero sizes skip it. For example,
                   // FIELD_SIZE 3 with the default "1234" fails.
                   if (oCustomCharMaster.DATA_TYPE != null && oCustomCharMaster.FIELD_SIZE != null
                       && oCustomCharMaster.FIELD_SIZE > 0 && oCustomCharMaster.DEFAULT_VALUE.Length > oCustomCharMaster.FIELD_SIZE)
                   {
                       bResult = false;
                       this.moBaton.Messages.Add(MessageBank.GetMessage(Wrench_Shared.CEnumerator.Modules.UDC_MASTER,
                           (int)Wrench_MessageBank.CEnumerator.UDCMessages.DefaultVal_Exceeds_Length));
                   }
                   // A null DATA_TYPE or a STRING type leaves the content of the default value
                   // unchecked.
                   if (oCustomCharMaster.DATA_TYPE != null)
                       switch ((int)oCustomCharMaster.DATA_TYPE)
                       {
                           case (int)Wrench_Shared.CEnumerator.DBManager.DataTypes.INT:
                               // An INT default must parse as Int32 and must not contain a period,
                               // so "1.5" fails both rules and gets two messages.
                               if (!(int.TryParse(oCustomCharMaster.DEFAULT_VALUE.ToString(), out iDefaultDataType)))
                               {
                                   bResult = false;
                                   this.moBaton.Messages.Add(MessageBank.GetMessage(Wrench_Shared.CEnumerator.Modules.UDC_MASTER,
                                           (int)Wrench_MessageBank.CEnumerator.UDCMessages.InvalidValue));
                               }
                               if (!(oCustomCharMaster.DEFAULT_VALUE.ToString().Contains(".")))
                                   break;
                               bResult = false;
                               this.moBaton.Messages.Add(MessageBank.GetMessage(Wrench_Shared.CEnumerator.Modules.UDC_MASTER,
                                       (int)Wrench_MessageBank.CEnumerator.UDCMessages.INT_Default_DecPoint));
                               break;
                           case (int)Wrench_Shared.CEnumerator.DBManager.DataTypes.DECIMAL:
                               // A DECIMAL default is accepted exactly when oTools.IsNumeric
                               // returns true for its text.
                               if (oTools.IsNumeric(oCustomCharMaster.DEFAULT_VALUE.ToString()))
                                   break;
                               bResult = false;
                               this.moBaton.Messages.Add(MessageBank.GetMessage(Wrench_Shared.CEnumerator.Modules.UDC_MASTER,
                                       (int)Wrench_MessageBank.CEnumerator.UDCMessages.InvalidValue));
                               break;
                           case (int)Wrench_Shared.CEnumerator.DBManager.DataTypes.DATE:
                               // A DATE default must parse with DateTime.TryParse, which uses the
                               // current culture's formats.
                               if (DateTime.TryParse(oCustomCharMaster.DEFAULT_VALUE.ToString(), out dtResult))
                                   break;
                               bResult = false;
                               this.moBaton.Messages.Add(MessageBank.GetMessage(Wrench_Shared.CEnumerator.Modules.UDC_MASTER,
                                       (int)Wrench_MessageBank.CEnumerator.UDCMessages.InvalidValue));
                               break;
                       }
               }
               // IS_MANDATORY must be null, 0 or 1. Any other value produces InvalidValue, with an
               // argument naming the property.
               if (oCustomCharMaster.IS_MANDATORY != null && oCustomCharMaster.IS_MANDATORY != 0
                   && oCustomCharMaster.IS_MANDATORY != 1)
               {
                   bResult = false;
                   oArg = new List<string>();
                   oArg.Add("value for Mandatory property");
                   this.moBaton.Messages.Add(MessageBank.GetMessage(Wrench_Shared.CEnumerator.Modules.UDC_MASTER,
                                               (int)Wrench_MessageBank.CEnumerator.UDCMessages.InvalidValue, oArg));
               }

               // SUCCESS is set only if no rule above cleared bResult. A single failed rule leaves
               // the ERROR value set at the start.
               if (bResult == true)
                   eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.SUCCESS;



           }
           catch (Exception ex)
           {
               // An exception, such as int.Parse failing on OBJECT_TYPE, becomes an
               // unhandled-exception message carrying ex.Message, and the method returns ERROR.
               oArg = new List<string>();
               oArg.Add(ex.Message);

               this.moBaton.Messages.Add(MessageBank.GetMessage(Wrench_Shared.CEnumerator.Modules.UDC_MASTER,
                                           (int)Wrench_MessageBank.CEnumerator.ExceptionMessages.UNHANDLED_EXCEPTION,
                                           oArg));

           }

           finally
           {
               // Runs on every exit path, including the early returns, so the ENTER and EXIT
               // diagnosis calls stay paired.
               oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EXIT);
               oDiag = null;
               oDM = null;
               oTools = null;
               oArg = null;
               oParmsList = null;
               oMessages = null;
               oCustomDS = null;
               oLookupDS = null;
           }

           return eReturnCode;


       }
        #endregion
    }
}
