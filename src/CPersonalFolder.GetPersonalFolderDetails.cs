/*
 * Builds and runs the set of queries that return one personal folder's details, loading only the
 * sections the caller selects with numeric codes under PERSONAL_FOLDER_PROPERTIES. It first checks
 * that the property list names a folder id, a fetch mode and section codes, then reads those
 * values. It then adds one named SQL command per requested section to a dictionary, each filled
 * from a numbered CSQLManager template. The folder-levels section also normalizes an optional
 * filter, may seed the user's cache table with an immediate ExecuteSQL call, and picks its chain
 * of templates by fetch mode and correspondence filter. A system-rules visibility query is always
 * added, and the whole dictionary runs in one GetData call whose response is returned; failures
 * are recorded on moBaton.Messages.
 */
using System;
using Wrench_Shared;

using System.Collections.Generic;
using System.Data;

using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;

using Wrench_MessageBank;
using Wrench_SQLBank;

namespace PelvaNix
{
   /// <summary>
   /// Business Processing of Personal Folder        
   /// </summary>  
   public partial class CPersonalFolder
   {
      #region Get
      /// <summary>
      /// Getting Personal Folder Details
      /// </summary>
      /// <param name="objectProperty">List of Custom Properties(Please refer CPersonalFolder-GetPersonalFolderDetails docx)</param>
      /// <returns>DataResponse</returns>
      public DataResponse GetPersonalFolderDetails(List<ObjectProperty> objectProperty)
      {
         CDiagnostics oDiagnostics = new(ref moBaton);
         CDBManager oDBManager = null;
         DataResponse oDataResponse = new();
         List<string> sErrors = null;
         // Reused list of template parameters, rebuilt before each GetSQL call because every
         // template reads its values by position.
         List<string> oPar = null; //Param replacement

         string sSQLCmd = string.Empty;
         Dictionary<string, string> oSQLCommand = null;

         // Keeps -1 unless a FOLDER_ID entry carries a boxed long; that value is then substituted
         // as text into the folder queries.
         long lFolderId = -1;
         // Keeps -1 unless a FETCH_MODE entry carries a boxed long; the levels section rejects -1
         // with message 38.
         long lFetchMode = -1;
         // Section codes from PERSONAL_FOLDER_PROPERTIES; code 1 turns on every section, the other
         // codes each select one section.
         List<int> loRulesInfo = null;

         bool bCustomLOVList = false;
         string sFilterCriteria = string.Empty;
         long lCorrFilterCriteria = -1;

         CTools _Tools = new(ref moBaton);
         DataSet oParamList = new();
         // Filled only when the user's cache is seeded, and run on its own through ExecuteSQL
         // rather than GetData.
         List<SQL> oQueries = new();
         Dictionary<string, string> oDatasetTableName = new();
         try
         {
            oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeforeFunctionEntry);
            CUtility oUtility = new(ref moBaton);
            oDBManager = new CDBManager(ref moBaton);

            // An empty list returns the empty response with message 2 and status -1; the finally
            // block still logs the exit diagnosis.
            if (objectProperty.Count <= 0)
            {
               moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PF, 2, null, 1));
               moBaton.Messages.ProcessStatus = -1;
               return oDataResponse;
            }

            oSQLCommand = new();

            // These three presence checks look only at names, compared case-insensitively, not at
            // value types, and each failure returns the same message 2.
            if (!objectProperty.Exists(x =>
            {
               return x.PROPERTY is string && ((string)x.PROPERTY).ToUpper() == "FOLDER_ID";
            }))
            {
               moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PF, 2, null, 1));
               moBaton.Messages.ProcessStatus = -1;
               return oDataResponse;
            }

            if (!objectProperty.Exists(x =>
            {
               return x.PROPERTY is string && ((string)x.PROPERTY).ToUpper() == "FETCH_MODE";
            }))
            {
               moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PF, 2, null, 1));
               moBaton.Messages.ProcessStatus = -1;
               return oDataResponse;
            }

            if (!objectProperty.Exists(x =>
            {
               return x.PROPERTY is string && ((string)x.PROPERTY).ToUpper() == "PERSONAL_FOLDER_PROPERTIES";
            }))
            {
               moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PF, 2, null, 1));
               moBaton.Messages.ProcessStatus = -1;
               return oDataResponse;
            }

            // For each name, the last matching entry wins. A value of the wrong type leaves the
            // default: FOLDER_ID given as int 42 passes the check above, but lFolderId stays -1
            // and "-1" is used in every folder query.
            for (int i = 0; i < objectProperty.Count; i++)
            {
               if (((string)objectProperty[i].PROPERTY).ToUpper() == "FOLDER_ID" && objectProperty[i].PROPERTY_VALUE is long)
               {
                  lFolderId = (long)objectProperty[i].PROPERTY_VALUE;
               }
               else if (((string)objectProperty[i].PROPERTY).ToUpper() == "FETCH_MODE" && objectProperty[i].PROPERTY_VALUE is long)
               {
                  lFetchMode = (long)objectProperty[i].PROPERTY_VALUE;
               }
               else if (((string)objectProperty[i].PROPERTY).ToUpper() == "PERSONAL_FOLDER_PROPERTIES" && objectProperty[i].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
               {
                  // The list is replaced on each matching entry, so codes spread over several
                  // entries do not combine; only the last entry's codes count.
                  loRulesInfo = new List<int>();
                  loRulesInfo.AddRange(objectProperty[i].PROPERTY_VALUE.ToObject<List<int>>());
               }
               else if (((string)objectProperty[i].PROPERTY).ToUpper() == "FILTER_CONDITION")
               {
                  // The filter text is taken without a type test and later embedded into the
                  // levels SQL as text.
                  sFilterCriteria = (string)objectProperty[i].PROPERTY_VALUE;
               }
               else if (((string)objectProperty[i].PROPERTY).ToUpper() == "CORRESPONDENCE_FOLDER_FILTER_CITERIA" && (objectProperty[i].PROPERTY_VALUE is long || objectProperty[i].PROPERTY_VALUE is int))
               {
                  lCorrFilterCriteria = (long)objectProperty[i].PROPERTY_VALUE;
               }
            }

            // With code 1 present, the flag satisfies every section condition below, whatever
            // other codes are listed.
            if (loRulesInfo != null && loRulesInfo.Count > 0 && loRulesInfo.Contains(1))
            {
               bCustomLOVList = true;
            }

            // Code 2, the header section: folder id plus the language-specific criteria name
            // column.
            if (bCustomLOVList || loRulesInfo.Contains(2))
            {
               oPar = new();
               oPar.Add(Convert.ToString(lFolderId));
               oPar.Add(_Tools.GetLanguageSpecificField("SYS_CRITERIA_NAME"));

               oSQLCommand.Add("PERSONAL_FOLDER_HEADER", CSQLManager.GetSQL(CEnumerator.Modules.PF, 1, oPar));
            }
            // Code 3 needs the folder's own object type, read from its PERSONAL_FOLDER row before
            // template 21 is filled.
            if (bCustomLOVList || loRulesInfo.Contains(3)) //PersonalFolderObjects-CUSTOM
            {
               oParamList = null;
               int lObjectType = -1;
               CCustomProperties oCustomProp = new(ref moBaton);
               oParamList = new DataSet();
               CSQLManager.MakeParm(ref oParamList, "FOLDER_ID", CEnumerator.DBManager.DataTypes.NUMBER, Convert.ToString(lFolderId), CEnumerator.DBManager.DBOperators.EqualTo);
               oDBManager.GetFieldValue("PERSONAL_FOLDER", "OBJECT_TYPE", ref lObjectType, oParamList);
               // Type 6 is mapped to 5 and type 19 to 0 before GetCustomFieldObjectType, the same
               // remap GetPersonalFolderCriteria applies to its mapped object type.
               if (lObjectType == 6)
               {
                  lObjectType = 5;
               }
               else if (lObjectType == 19)
               {
                  lObjectType = 0;
               }
               // Template 21 takes five values in this order: folder id, description field,
               // display-name field, value-list field, custom field object type.
               oPar = new();
               oPar.Add(Convert.ToString(lFolderId));
               oPar.Add(_Tools.GetLanguageSpecificField("DESCRIPTION"));
               oPar.Add(_Tools.GetLanguageSpecificField("DISPLAY_FIELD_NAME"));
               oPar.Add(_Tools.GetLanguageSpecificField("LOV_VALUE"));
               oPar.Add(Convert.ToString(oCustomProp.GetCustomFieldObjectType(lObjectType)));

               oSQLCommand.Add("PERSONAL_FOLDER_RULE_DETAILS", CSQLManager.GetSQL(CEnumerator.Modules.PF, 21, oPar));

            }
            if (bCustomLOVList || loRulesInfo.Contains(4))//PersonalFolderCustomLOVObjects-CUSTOM_LOV 
            {
               oPar = new();
               oPar.Add(Convert.ToString(lFolderId));
               oSQLCommand.Add("PERSONAL_FOLDER_CUSTOMLOV_DETAILS", CSQLManager.GetSQL(CEnumerator.Modules.PF, 22, oPar));
            }
            if (bCustomLOVList || loRulesInfo.Contains(5))//PersonalFolderObjects-PUBLISHED_BY_USER
            {
               oPar = new();
               oPar.Add(Convert.ToString(lFolderId));
               oSQLCommand.Add("PERSONAL_FOLDER_PUBLISHED_USER", CSQLManager.GetSQL(CEnumerator.Modules.PF, 23, oPar));
            }
            if (bCustomLOVList || loRulesInfo.Contains(6))//PersonalFolderObjects-PUBLISHED_BY_GROUP
            {
               oPar = new();
               oPar.Add(Convert.ToString(lFolderId));
               oSQLCommand.Add("PERSONAL_FOLDER_PUBLISHED_GROUP", CSQLManager.GetSQL(CEnumerator.Modules.PF, 24, oPar));
            }
            if (bCustomLOVList || loRulesInfo.Contains(7))//PersonalFolderObjects-PUBLISHED_ORDER
            {
               oPar = new();
               oPar.Add(Convert.ToString(lFolderId));
               oSQLCommand.Add("PERSONAL_FOLDER_PUBLISHED_ORDER", CSQLManager.GetSQL(CEnumerator.Modules.PF, 25, oPar));
            }
            if (bCustomLOVList || loRulesInfo.Contains(8)) //PersonalFolderObjects-PUBLISHED_ORDER_ORIGIN
            {
               oPar = new();
               oPar.Add(Convert.ToString(lFolderId));
               oSQLCommand.Add("PERSONAL_FOLDER_PUBLISHED_ORDER_ORIGIN", CSQLManager.GetSQL(CEnumerator.Modules.PF, 26, oPar));
            }
            if (bCustomLOVList || loRulesInfo.Contains(9)) //PersonalFolderObjects
            {
               oPar = new();
               oPar.Add(Convert.ToString(lFolderId));
               oSQLCommand.Add("PERSONAL_FOLDER_OBJECTS", CSQLManager.GetSQL(CEnumerator.Modules.PF, 13, oPar));
            }
            if (bCustomLOVList || loRulesInfo.Contains(11)) //PersonalFolderObjects-PUBLISHER_INFO
            {
               oPar = new();

               // Unlike the other sections, this template takes the user id first and the folder
               // id second.
               oPar.Add(Convert.ToString(moBaton.iUserId));
               oPar.Add(Convert.ToString(lFolderId));
               oSQLCommand.Add("PUBLISHER_INFO", CSQLManager.GetSQL(CEnumerator.Modules.PF, 127, oPar));
            }
            // Code 10, the folder levels section; it is the only section that uses the filter, the
            // correspondence criteria and the fetch mode.
            if (bCustomLOVList || loRulesInfo.Contains(10))//PersonalFolderLevels
            {
               if (!string.IsNullOrEmpty(sFilterCriteria))
               {
                  // A filter that does not already start with AND (ignoring case and leading
                  // spaces) gets " AND " in front: "STATUS = 1" becomes " AND STATUS = 1", while "
                  // and STATUS = 1" is kept as it is.
                  sFilterCriteria = sFilterCriteria.TrimStart(new char[] { ' ' }).StartsWith("AND", StringComparison.OrdinalIgnoreCase) ? sFilterCriteria : " AND " + sFilterCriteria;
                  // The SentToMe correspondence criteria further restricts the levels to the
                  // correspondence folder object type.
                  if (lCorrFilterCriteria == (long)CEnumerator.CorrespondenceFilterCriteria.SentToMe)
                  {
                     sFilterCriteria = sFilterCriteria + " AND OBJECT_TYPE = " + Convert.ToString((int)CEnumerator.ObjectType.Folder_CorrespondenceFolder);
                  }
               }

               else if (lCorrFilterCriteria == (long)CEnumerator.CorrespondenceFilterCriteria.SentToMe)
               {
                  sFilterCriteria = " AND OBJECT_TYPE = " + (int)CEnumerator.ObjectType.Folder_CorrespondenceFolder;
               }

               // This check runs only when levels are requested; returning here drops the commands
               // already built and hands back the empty response.
               if (lFetchMode == -1)
               {
                  moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PF, 38, null, 1));
                  moBaton.Messages.ProcessStatus = -1;
                  return oDataResponse;
               }

               oParamList = new();
               CSQLManager.MakeParm(ref oParamList, "USER_ID", CEnumerator.DBManager.DataTypes.NUMBER, Convert.ToString(moBaton.iUserId), CEnumerator.DBManager.DBOperators.EqualTo);

               // The cache is seeded only when the current user has no rows in
               // PERSONAL_FOLDER_USER_CACHE, and the seeding runs at once, before the GetData call
               // below.
               if (oDBManager.GetRowCount("PERSONAL_FOLDER_USER_CACHE", "FOLDER_ID", oParamList) < 1)
               {
                  oPar = new();
                  // Three templates nest here: 37 takes the filter, its text becomes the parameter
                  // of 33, and that text goes with the user id into 149. Single quotes are swapped
                  // for the marker token before each fragment is embedded.
                  oPar.Add(sFilterCriteria.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                  sSQLCmd = CSQLManager.GetSQL(CEnumerator.Modules.PF, 37, oPar);

                  oPar = null;
                  oPar = new();
                  oPar.Add(sSQLCmd.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                  sSQLCmd = CSQLManager.GetSQL(CEnumerator.Modules.PF, 33, oPar);

                  oPar = null;
                  oPar = new();
                  oPar.Add(Convert.ToString(moBaton.iUserId));
                  oPar.Add(sSQLCmd.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));

                  string _sql = CSQLManager.GetSQL(CEnumerator.Modules.PF, 149);
                  SQL _SP = new()
                  {
                     Query = _sql,
                     Parameter = oPar
                  };
                  oQueries.Add(_SP);
                  oDBManager.ExecuteSQL(oQueries);
               }

               // Each fetch-mode branch adds at most one PERSONAL_FOLDER_LEVELS command; a fetch
               // mode matching none of them adds no levels query.
               if (lFetchMode == (long)CEnumerator.FetchMode.ExpandNoLimit)
               {
                  // The SentToMe chain runs 35 (folder id, filter), then 131 with "AND " prefixed,
                  // then 130 with the correspondence folder type, then 157 with the user id.
                  if (lCorrFilterCriteria == (long)CEnumerator.CorrespondenceFilterCriteria.SentToMe)
                  {
                     oPar = new();
                     oPar.Add(Convert.ToString(lFolderId));
                     oPar.Add(sFilterCriteria.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                     sSQLCmd = CSQLManager.GetSQL(CEnumerator.Modules.PF, 35, oPar);

                     oPar = null;
                     oPar = new();
                     oPar.Add("AND " + sSQLCmd.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                     sSQLCmd = CSQLManager.GetSQL(CEnumerator.Modules.PF, 131, oPar);

                     oPar = null;
                     oPar = new();
                     oPar.Add(Convert.ToString((int)CEnumerator.ObjectType.Folder_CorrespondenceFolder));
                     oPar.Add(sSQLCmd.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                     sSQLCmd = CSQLManager.GetSQL(CEnumerator.Modules.PF, 130, oPar);

                     oPar = null;
                     oPar = new();
                     oPar.Add(Convert.ToString(moBaton.iUserId));
                     oPar.Add(sSQLCmd.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                     oSQLCommand.Add("PERSONAL_FOLDER_LEVELS", CSQLManager.GetSQL(CEnumerator.Modules.PF, 157, oPar));

                  }
                  else
                  {
                     // Without SentToMe the chain runs 152 (folder id, filter), then 151, then 150
                     // with the user id.
                     oPar = new();
                     oPar.Add(Convert.ToString(lFolderId));
                     oPar.Add(sFilterCriteria.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                     sSQLCmd = CSQLManager.GetSQL(CEnumerator.Modules.PF, 152, oPar);

                     oPar = null;
                     oPar = new();
                     oPar.Add(sSQLCmd.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                     sSQLCmd = CSQLManager.GetSQL(CEnumerator.Modules.PF, 151, oPar);

                     oPar = null;
                     oPar = new();
                     oPar.Add(Convert.ToString(moBaton.iUserId));
                     oPar.Add(sSQLCmd.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                     oSQLCommand.Add("PERSONAL_FOLDER_LEVELS", CSQLManager.GetSQL(CEnumerator.Modules.PF, 150, oPar));
                  }
               }
               else if (lFetchMode == (long)CEnumerator.FetchMode.PrimarySecondaryTertiary)
               {
                  // With SentToMe this mode adds no levels query; the same holds for the collapse
                  // and expand-by-limit modes below.
                  if (lCorrFilterCriteria != (long)CEnumerator.CorrespondenceFilterCriteria.SentToMe)
                  {
                     oPar = new();

                     oPar.Add(Convert.ToString(moBaton.iUserId));
                     oPar.Add(Convert.ToString(lFolderId));
                     oPar.Add(sFilterCriteria.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                     oSQLCommand.Add("PERSONAL_FOLDER_LEVELS", CSQLManager.GetSQL(CEnumerator.Modules.PF, 153, oPar));
                  }
               }
               else if (lFetchMode == (long)CEnumerator.FetchMode.HeaderOnly)
               {
                  // Template 40 builds the folder part, which template 150 then wraps with the
                  // user id.
                  if (lCorrFilterCriteria != (long)CEnumerator.CorrespondenceFilterCriteria.SentToMe)
                  {
                     oPar = new();
                     oPar.Add(Convert.ToString(lFolderId));
                     oPar.Add(sFilterCriteria.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                     sSQLCmd = CSQLManager.GetSQL(CEnumerator.Modules.PF, 40, oPar);
                  }

                  oPar = null;
                  oPar = new();
                  oPar.Add(Convert.ToString(moBaton.iUserId));
                  oPar.Add(sSQLCmd.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                  oSQLCommand.Add("PERSONAL_FOLDER_LEVELS", CSQLManager.GetSQL(CEnumerator.Modules.PF, 150, oPar));
               }
               else if (lFetchMode == (long)CEnumerator.FetchMode.CollapseNoLimit)
               {
                  if (lCorrFilterCriteria != (long)CEnumerator.CorrespondenceFilterCriteria.SentToMe)
                  {
                     oPar = new();

                     oPar.Add(Convert.ToString(moBaton.iUserId));
                     oPar.Add(Convert.ToString(lFolderId));
                     oPar.Add(sFilterCriteria.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                     oSQLCommand.Add("PERSONAL_FOLDER_LEVELS", CSQLManager.GetSQL(CEnumerator.Modules.PF, 154, oPar));
                  }
               }
               else if (lFetchMode == (long)CEnumerator.FetchMode.ExpandByLimit)
               {
                  if (lCorrFilterCriteria != (long)CEnumerator.CorrespondenceFilterCriteria.SentToMe)
                  {
                     oPar = new();
                     oPar.Add(Convert.ToString(moBaton.iUserId));
                     oPar.Add(Convert.ToString(lFolderId));
                     oPar.Add(sFilterCriteria.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                     oSQLCommand.Add("PERSONAL_FOLDER_LEVELS", CSQLManager.GetSQL(CEnumerator.Modules.PF, 155, oPar));
                  }
               }

               else if (lFetchMode == (long)CEnumerator.FetchMode.Refresh)
               {
                  // Template 151 here gets only the filter, not the folder id, unlike the expand
                  // path above.
                  if (lCorrFilterCriteria != (long)CEnumerator.CorrespondenceFilterCriteria.SentToMe)
                  {
                     oPar = new();
                     oPar.Add(sFilterCriteria.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                     sSQLCmd = CSQLManager.GetSQL(CEnumerator.Modules.PF, 151, oPar);
                  }

                  oPar = null;
                  oPar = new();
                  oPar.Add(Convert.ToString(moBaton.iUserId));
                  oPar.Add(sSQLCmd.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                  oSQLCommand.Add("PERSONAL_FOLDER_LEVELS", CSQLManager.GetSQL(CEnumerator.Modules.PF, 150, oPar));
               }
               else if (lFetchMode == (long)CEnumerator.FetchMode.SentToMe)
               {
                  // Same nesting as the SentToMe expand path, but it starts from template 34,
                  // which takes only the filter and no folder id.
                  if (lCorrFilterCriteria == (long)(CEnumerator.CorrespondenceFilterCriteria.SentToMe))
                  {
                     oPar = new();
                     oPar.Add(sFilterCriteria.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                     sSQLCmd = CSQLManager.GetSQL(CEnumerator.Modules.PF, 34, oPar);

                     oPar = null;
                     oPar = new();
                     oPar.Add("AND " + sSQLCmd.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                     sSQLCmd = CSQLManager.GetSQL(CEnumerator.Modules.PF, 131, oPar);

                     oPar = null;
                     oPar = new();
                     oPar.Add(Convert.ToString((int)CEnumerator.ObjectType.Folder_CorrespondenceFolder));
                     oPar.Add(sSQLCmd.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                     sSQLCmd = CSQLManager.GetSQL(CEnumerator.Modules.PF, 130, oPar);

                     oPar = null;
                     oPar = new();
                     oPar.Add(Convert.ToString(moBaton.iUserId));
                     oPar.Add(sSQLCmd.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                     oSQLCommand.Add("PERSONAL_FOLDER_LEVELS", CSQLManager.GetSQL(CEnumerator.Modules.PF, 157, oPar));

                  }
                  else
                  {
                     // Template 156 takes the user id and filter directly, with no nesting.
                     oPar = new();
                     oPar.Add(Convert.ToString(moBaton.iUserId));
                     oPar.Add(sFilterCriteria.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                     oSQLCommand.Add("PERSONAL_FOLDER_LEVELS", CSQLManager.GetSQL(CEnumerator.Modules.PF, 156, oPar));
                  }
               }
            }
            // This query is added on every path that reaches here, so the dictionary is never
            // empty and the count check below always passes.
            oPar = null;
            oPar = new();
            oPar.Add(_Tools.GetLanguageSpecificField("SYS_CRITERIA_NAME"));
            oSQLCommand.Add("PERSONAL_FOLDER_SYSTEM_RULES_VISIBILITY_INFO", CSQLManager.GetSQL(CEnumerator.Modules.PF, 107, oPar));

            if (oSQLCommand.Count > 0)
            {
               // Only the levels result gets an entry in the name map passed to GetData.
               oDatasetTableName.Add("PERSONAL_FOLDER_LEVELS", "FOLDER_NAME");
               oDataResponse = oDBManager.GetData(oSQLCommand, true, oDatasetTableName);
            }

            // Success is set even when the queries return no rows; any exception goes to the catch
            // block and leaves the response built so far.
            moBaton.Messages.ProcessStatus = (int)CEnumerator.ProcessStatus.Success;
         }
         catch (Exception _Exception)
         {
            sErrors = new();
            // The exception text is passed as the message argument, so the displayed error carries
            // the underlying failure message.
            sErrors.Add(_Exception.Message);
            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ERROR, 1, sErrors, 1));
            moBaton.Messages.ProcessStatus = (int)CEnumerator.ProcessStatus.Failed;
         }
         finally
         {
            // Runs on every path, including the early validation returns, so the exit diagnosis
            // always pairs with the entry call.
            oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.AfterFunctionExit);
            oDiagnostics = null;
            oDBManager = null;
            oPar = null;
            sErrors = null;
            loRulesInfo = null;
            oDatasetTableName = null;
            oSQLCommand = null;
         }
         return oDataResponse;
      }
      #endregion
   }
}
