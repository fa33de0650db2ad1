/*
 * Loads personal folder definitions and folder counts through TableGateway loaders, then, for full
 * fetches, adds the folder's custom characteristics and rules. GetPersonalFolderDef is the entry
 * point. Its fetch-mode filter either routes to GetMinimumProperties, stops after the basic row,
 * or goes on to query characteristics and rules through POFUtils with the fetch mode forced to
 * FetchAll. For some folder types the stored rules and characteristics are merged into fixed
 * templates built here, with CreateRule, CopyRule and ConstructAccountStatusUpdateFolderRules
 * shaping the rule list and its SL_NO numbering. Each loader writes its result through a closure
 * over a local, so the gateway must be given its parameters and loaded before that local is read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;

using Wrench_DataContract;
using Wrench_DataContract.PersonalFolder;
using Wrench_DataContract.Utilities;

using Wrench_Utilities;

using Wrench_SQLBank;
using static Wrench_Shared.CEnumerator;


namespace PelvaNix
{
    public partial class CPersonalFolder
    {

        /// <summary>
        /// Gets folder definition.
        /// </summary>
        /// <param name="filterParams">Filter parameters.</param>
        /// <returns>
        /// Folder definition.
        /// </returns>
        public PersonalFolder GetPersonalFolderDef(List<ObjectProperty> filterParams, List<ObjectProperty> orderParams)
        {
            // Takes the value of the first filter whose name, upper-cased, equals FETCH_MODE;
            // entries whose PROPERTY is not a string are ignored. Only the first match counts
            // here, unlike the SingleOrDefault lookup further down.
            string fetchMode = filterParams.Where(x => x.PROPERTY is string && x.PROPERTY.ToString().ToUpper() == SQLConstant.StoredProcedureParameterName.FETCH_MODE).Select(x => (object)x.PROPERTY_VALUE).FirstOrDefault().ToSafeString();

            // The minimum mode bypasses all of the loading below and returns only the user id and
            // a derived folder id.
            if (fetchMode == FetchMode.MinimumProperties)
            {
                return GetMinimumProperties(filterParams, orderParams);
            }

            var filterProps = filterParams.Where(x => x.PROPERTY is string && x.PROPERTY.ToString().ToUpper() == SQLConstant.StoredProcedureParameterName.PERSONAL_FOLDER_PROPERTIES);

            // The folder is treated as basic-only when any PERSONAL_FOLDER_PROPERTIES filter
            // carries the BasicProps value, compared in upper case; non-string values never match.
            bool basicProps = filterProps.Where(x => x.PROPERTY_VALUE is string && x.PROPERTY_VALUE.ToString().ToUpper() == PersonalFolder.PersonalFolderProperties.PersonalFolderProperty.BasicProps).Any();

            PersonalFolder personalFolder = new PersonalFolder();

            TableGateway tableGateway = new TableGateway();

            DataObject personalFolderDataObject = new DataObject();

            // The delegate runs once per loaded row and overwrites the captured personalFolder
            // each time. With several rows the last one wins; with none, the freshly constructed
            // folder is returned.
            tableGateway.AddDataObjectLoader(PersonalFolder.DataContractName, personalFolderDataObject,

                CSetValuesUtility.SetDataRowValuesDelegate(PersonalFolder =>
                {
                    PersonalFolder personalFolderObj = CPersonalFolder.SetDataRowValues(PersonalFolder);

                    personalFolder = personalFolderObj;
                }));

            // The same filter and order lists go to the gateway, so any FETCH_MODE or
            // PERSONAL_FOLDER_PROPERTIES entries travel with the query unchanged.
            tableGateway.AssignLoaderParams(SQLConstant.Instances.Default(), filterParams, orderParams);

            tableGateway.LoadObjects();

            // A basic request returns right after the row load, leaving characteristics and rules
            // unset.
            if (basicProps)
            {
                return personalFolder;
            }
            
            // A folder whose FOLDER_ID is zero skips the characteristic and rule queries and is
            // returned as loaded.
            if (personalFolder.FOLDER_ID != 0)
            {
                POFUtils pofUtils = new POFUtils();

                // Cloning keeps the caller's list untouched, since the fetch mode entry is
                // rewritten or added just below.
                filterParams = DevUtils.Clone(filterParams);

                // SingleOrDefault throws when more than one FETCH_MODE entry is present, and
                // unlike the first lookup this one calls ToString on every PROPERTY, string or
                // not.
                ObjectProperty objTypeProp = filterParams.Where(x => x.PROPERTY.ToString().ToUpper() == SQLConstant.StoredProcedureParameterName.FETCH_MODE).SingleOrDefault();

                // Either branch leaves exactly one FETCH_MODE entry set to FetchAll for the two
                // POFUtils queries that follow.
                if (objTypeProp == null)
                {
                    filterParams.Add(
                        new ObjectProperty(SQLConstant.StoredProcedureParameterName.FETCH_MODE, FetchMode.FetchAll));
                }
                else
                {
                    objTypeProp.PROPERTY_VALUE = FetchMode.FetchAll;
                }

                // Stored characteristics are sorted by LOV_ID, but they only supply values, since
                // the array assigned to the folder is the template below.
                PersonalFolderCustomCharacteristic[] customCharacteristics = pofUtils.GetPersonalFolderCustomCharacteristics(filterParams, orderParams).OrderBy(x => x.LOV_ID).ToArray();

                // With no stored characteristics PF_CUSTOM_CHARS is not assigned at all, so the
                // template defaults are not applied.
                if (customCharacteristics.Count() > 0)
                {

                    // Fixed template of twelve characteristics, all defaulting to False. Every
                    // entry is visible and enabled except FundingDate, which is neither. The
                    // template order, not LOV_ID order, is the order returned.
                    PersonalFolderCustomCharacteristic[] confirmCustomCharacteristics = new
                        PersonalFolderCustomCharacteristic[]
                        {
                            new PersonalFolderCustomCharacteristic { LOV_CODE = LOVData.EmailSecondaryPlacementMandate.Code,             CHARACTERISTIC_VALUE = BooleanLOVData.False, LOV_ID = LOVData.EmailSecondaryPlacementMandate.Id,              IS_VISIBLE_FLAG = BooleanLOVData.True, IS_ENABLE_FLAG = BooleanLOVData.True},
                            new PersonalFolderCustomCharacteristic { LOV_CODE = LOVData.EmailPrimaryPlacement.Code,                     CHARACTERISTIC_VALUE = BooleanLOVData.False, LOV_ID = LOVData.EmailPrimaryPlacement.Id,                       IS_VISIBLE_FLAG = BooleanLOVData.True, IS_ENABLE_FLAG = BooleanLOVData.True},
                            new PersonalFolderCustomCharacteristic { LOV_CODE = LOVData.EmailDefaultToAccountCategory.Code,             CHARACTERISTIC_VALUE = BooleanLOVData.False, LOV_ID = LOVData.EmailDefaultToAccountCategory.Id,              IS_VISIBLE_FLAG = BooleanLOVData.True, IS_ENABLE_FLAG = BooleanLOVData.True},
                            new PersonalFolderCustomCharacteristic { LOV_CODE = LOVData.EmailDefaultToLean.Code,                        CHARACTERISTIC_VALUE = BooleanLOVData.False, LOV_ID = LOVData.EmailDefaultToLean.Id,                         IS_VISIBLE_FLAG = BooleanLOVData.True, IS_ENABLE_FLAG = BooleanLOVData.True},
                            new PersonalFolderCustomCharacteristic { LOV_CODE = LOVData.EmailHeaderColor.Code,                          CHARACTERISTIC_VALUE = BooleanLOVData.False, LOV_ID = LOVData.EmailHeaderColor.Id,                           IS_VISIBLE_FLAG = BooleanLOVData.True, IS_ENABLE_FLAG = BooleanLOVData.True},
                            new PersonalFolderCustomCharacteristic { LOV_CODE = LOVData.EmailHeaderText.Code,                           CHARACTERISTIC_VALUE = BooleanLOVData.False, LOV_ID = LOVData.EmailHeaderText.Id,                            IS_VISIBLE_FLAG = BooleanLOVData.True, IS_ENABLE_FLAG = BooleanLOVData.True},
                            new PersonalFolderCustomCharacteristic { LOV_CODE = LOVData.EmailPrimAccLogic.Code,                         CHARACTERISTIC_VALUE = BooleanLOVData.False, LOV_ID = LOVData.EmailPrimAccLogic.Id,                          IS_VISIBLE_FLAG = BooleanLOVData.True, IS_ENABLE_FLAG = BooleanLOVData.True},
                            new PersonalFolderCustomCharacteristic { LOV_CODE = LOVData.EmailSecndryAccLogic.Code,                      CHARACTERISTIC_VALUE = BooleanLOVData.False, LOV_ID = LOVData.EmailSecndryAccLogic.Id,                       IS_VISIBLE_FLAG = BooleanLOVData.True, IS_ENABLE_FLAG = BooleanLOVData.True},
                            new PersonalFolderCustomCharacteristic { LOV_CODE = LOVData.HideFrmPrimaryPlacementMndateVariousEmails.Code, CHARACTERISTIC_VALUE = BooleanLOVData.False, LOV_ID = LOVData.HideFrmPrimaryPlacementMndateVariousEmails.Id,  IS_VISIBLE_FLAG = BooleanLOVData.True, IS_ENABLE_FLAG = BooleanLOVData.True},
                            new PersonalFolderCustomCharacteristic { LOV_CODE = LOVData.DefPrimaryRelOnEntityMandtType.Code,            CHARACTERISTIC_VALUE = BooleanLOVData.False, LOV_ID = LOVData.DefPrimaryRelOnEntityMandtType.Id,             IS_VISIBLE_FLAG = BooleanLOVData.True, IS_ENABLE_FLAG = BooleanLOVData.True},
                            new PersonalFolderCustomCharacteristic { LOV_CODE = LOVData.FromYesterday.Code,                             CHARACTERISTIC_VALUE = BooleanLOVData.False, LOV_ID = LOVData.FromYesterday.Id,                              IS_VISIBLE_FLAG = BooleanLOVData.True, IS_ENABLE_FLAG = BooleanLOVData.True},
                            new PersonalFolderCustomCharacteristic { LOV_CODE = LOVData.FundingDate.Code,                               CHARACTERISTIC_VALUE = BooleanLOVData.False, LOV_ID = LOVData.FundingDate.Id,                                IS_VISIBLE_FLAG = BooleanLOVData.False, IS_ENABLE_FLAG = BooleanLOVData.False}
                        };

                    // ToDictionary throws if two stored characteristics share a LOV_ID.
                    var userCharDict = customCharacteristics.ToDictionary(x => x.LOV_ID);

                    foreach (var charac in confirmCustomCharacteristics)
                    {
                        // Only CHARACTERISTIC_VALUE is taken from the stored entry; the visible
                        // and enabled flags stay as the template sets them, and stored entries
                        // whose LOV_ID is not in the template are dropped. For example, a stored
                        // FundingDate entry with value True yields a FundingDate entry with value
                        // True that is still hidden and disabled.
                        if (userCharDict.TryGetValue(charac.LOV_ID.Value, out var userChar))
                            charac.CHARACTERISTIC_VALUE = userChar.CHARACTERISTIC_VALUE;
                    }

                    personalFolder.PF_CUSTOM_CHARS = confirmCustomCharacteristics;
                }

                // Rules are read with the same FetchAll filters and sorted by PF_CRITERIA_ID,
                // which is the order stored rules keep when assigned or appended below.
                var folderRules = pofUtils.GetPersonalFolderRules(filterParams, orderParams).OrderBy(x => x.PF_CRITERIA_ID).ToArray();

                if (personalFolder.FOLDER_ID == PersonlFolderTypeId.MyEmail)
                {
                    // Single template rule with PF_CRITERIA_ID 1, condition AND, operation 8,
                    // property 1 and value 0; CreateRule leaves its SL_NO unset.
                    var confirmFolderRules = new List<PersonalFolderRule>
                    {
                        CreateRule(personalFolder.FOLDER_ID, 1,   "AND",      8,   1,   "0")
                    };

                    if (folderRules.Length == 0)
                    {
                        // With no stored rules the template goes out as is, SL_NO still unset.
                        personalFolder.PF_RULES = confirmFolderRules.ToArray();
                    }
                    else
                    {
                        // The template rule has no SL_NO yet, so it counts as 0 and the stored
                        // rules decide the start. Stored rules are sorted by PF_CRITERIA_ID, not
                        // SL_NO, so the largest number among all stored rules is used. For
                        // example, if the largest stored SL_NO is 5, new template rules are
                        // numbered from 6.
                        var maxSlNo = Math.Max(confirmFolderRules.Last().SL_NO.GetValueOrDefault(), folderRules.Max(x => x.SL_NO.GetValueOrDefault()));
                        int slCount = maxSlNo + 1;

                        // Stored rules are keyed by PROPERTY_ID, leaving out the Status property
                        // so it never overwrites a template rule. ToDictionary throws if two
                        // remaining stored rules share a PROPERTY_ID.
                        var existingRules = folderRules
                            .Where(r => r.PROPERTY_ID != PersonalFolderPropertyCodes.Status)
                            .ToDictionary(r => r.PROPERTY_ID);
                        foreach (var rule in confirmFolderRules)
                        {
                            // A template rule with a stored counterpart takes over all of that
                            // rule's fields, including its SL_NO; one without gets the next free
                            // number. Tracing with a largest stored SL_NO of 5 and no stored rule
                            // for property 1: the template rule gets SL_NO 6.
                            if (existingRules.TryGetValue(rule.PROPERTY_ID, out var existingRule))
                            {
                                CopyRule(existingRule, rule);
                            }
                            else
                            {
                                rule.SL_NO = slCount;
                                slCount++;
                            }
                        }

                        // Keyed by PROPERTY_ID after CopyRule, which copies PROPERTY_ID from a
                        // matching stored rule and so leaves the key unchanged.
                        var ruleLookUp = confirmFolderRules.ToDictionary(x => x.PROPERTY_ID);

                        // Stored rules whose property the template already covers are left out,
                        // since their values now live in the template copy. The rest are appended
                        // after the template rules, in PF_CRITERIA_ID order.
                        foreach (var folderRule in folderRules)
                        {
                            if (!ruleLookUp.ContainsKey(folderRule.PROPERTY_ID))
                            {
                                confirmFolderRules.Add(folderRule);
                            }
                        }

                        personalFolder.PF_RULES = confirmFolderRules.ToArray();
                    }
                }
                else
                {
                    personalFolder.PF_RULES = folderRules;
                }

                // Runs after PF_RULES is assigned, because it appends to that array.
                if (personalFolder.FOLDER_ID == PersonlFolderTypeId.AccountStatusUpdate)
                {
                    ConstructAccountStatusUpdateFolderRules(personalFolder);
                }
                
            }

            return personalFolder;
        }

        /// <summary>
        /// Builds a rule from the given values only; SL_NO, CONDITION2, CONDITION3 and the
        /// remaining fields are not set here, so callers number the rule afterwards.
        /// </summary>
        private static PersonalFolderRule CreateRule(int folderId, int? pfCriteriaId, string andOr, int? operationId, int propertyId, string value)
        {
            return new PersonalFolderRule
            {
                FOLDER_ID = folderId,
                PF_CRITERIA_ID = pfCriteriaId,
                CONDITION1 = andOr,
                OPERATION_ID = operationId,
                PROPERTY_ID = propertyId,
                PROPERTY_VALUE = value
            };
        }

        /// <summary>
        /// Copies every rule field the merge relies on from source to target. FOLDER_ID is not
        /// among them, so the target keeps the folder id it was created with.
        /// </summary>
        private static void CopyRule(PersonalFolderRule source, PersonalFolderRule target)
        {
            target.CONDITION1 = source.CONDITION1;
            target.CONDITION2 = source.CONDITION2;
            target.CONDITION3 = source.CONDITION3;
            target.OPERATION_ID = source.OPERATION_ID;
            target.OPERATOR = source.OPERATOR;
            target.PF_CRITERIA_ID = source.PF_CRITERIA_ID;
            target.PROPERTY_TYPE = source.PROPERTY_TYPE;
            target.PROPERTY_ID = source.PROPERTY_ID;
            target.PROPERTY_VALUE = source.PROPERTY_VALUE;
            target.SL_NO = source.SL_NO;
            target.EXTENT_REQUIED = source.EXTENT_REQUIED;
            target.PROPERTY_KEY_VALUE = source.PROPERTY_KEY_VALUE;
        }

        /// <summary>
        /// Appends six fixed rules to the folder's current PF_RULES and writes the longer array
        /// back, so the folder must already have PF_RULES assigned.
        /// </summary>
        private static void ConstructAccountStatusUpdateFolderRules(PersonalFolder personalFolder)
        {
            var uList = new List<PersonalFolderRule>();

            // Copies the current array into a list so new rules can be appended.
            var folderRules = personalFolder.PF_RULES.ToList();

            // Each added rule has a null PF_CRITERIA_ID, condition AND, and a PROPERTY_VALUE equal
            // to its PROPERTY_ID constant. Operation 9 is used for the state rules and 8 for the
            // day-count and start-date rules.
            PersonalFolderRule ppNoResponseStatesCondition = new PersonalFolderRule() { PF_CRITERIA_ID = null, CONDITION1 = SQLConstant.StoredProcedureParameterValue.AND, OPERATION_ID = 9, PROPERTY_ID = PersonalFolder.PersonalFolderProperties.PersonalFolderProperty.PrimAccNoResponsePrimPlmdtStates, PROPERTY_VALUE = PersonalFolder.PersonalFolderProperties.PersonalFolderProperty.PrimAccNoResponsePrimPlmdtStates };
            PersonalFolderRule ppNoResponseDaysCondition = new PersonalFolderRule() { PF_CRITERIA_ID = null, CONDITION1 = SQLConstant.StoredProcedureParameterValue.AND, OPERATION_ID = 8, PROPERTY_ID = PersonalFolder.PersonalFolderProperties.PersonalFolderProperty.NumDaysPrimAccNoResponsePrimPlmdt, PROPERTY_VALUE = PersonalFolder.PersonalFolderProperties.PersonalFolderProperty.NumDaysPrimAccNoResponsePrimPlmdt };

            PersonalFolderRule pmNoResponseStatesCondition = new PersonalFolderRule() { PF_CRITERIA_ID = null, CONDITION1 = SQLConstant.StoredProcedureParameterValue.AND, OPERATION_ID = 9, PROPERTY_ID = PersonalFolder.PersonalFolderProperties.PersonalFolderProperty.SecAccNoResponsePrimPlmdtStates, PROPERTY_VALUE = PersonalFolder.PersonalFolderProperties.PersonalFolderProperty.SecAccNoResponsePrimPlmdtStates };
            PersonalFolderRule pmNoResponseDaysCondition = new PersonalFolderRule() { PF_CRITERIA_ID = null, CONDITION1 = SQLConstant.StoredProcedureParameterValue.AND, OPERATION_ID = 8, PROPERTY_ID = PersonalFolder.PersonalFolderProperties.PersonalFolderProperty.NumDaysSecAccNoResponsePrimPlmdt, PROPERTY_VALUE = PersonalFolder.PersonalFolderProperties.PersonalFolderProperty.NumDaysSecAccNoResponsePrimPlmdt };

            PersonalFolderRule pmCOrLeanRejectedStates = new PersonalFolderRule() { PF_CRITERIA_ID = null, CONDITION1 = SQLConstant.StoredProcedureParameterValue.AND, OPERATION_ID = 9, PROPERTY_ID = PersonalFolder.PersonalFolderProperties.PersonalFolderProperty.RejectStatePrimaryCData, PROPERTY_VALUE = PersonalFolder.PersonalFolderProperties.PersonalFolderProperty.RejectStatePrimaryCData };

            PersonalFolderRule earliestStartDateInNDays = new PersonalFolderRule() { PF_CRITERIA_ID = null, CONDITION1 = SQLConstant.StoredProcedureParameterValue.AND, OPERATION_ID = 8, PROPERTY_ID = PersonalFolderPropertyCodes.LeanMandateStartDateOrOtherPlacementStartDateInNDays, PROPERTY_VALUE = PersonalFolderPropertyCodes.LeanMandateStartDateOrOtherPlacementStartDateInNDays };

            uList.Add(ppNoResponseStatesCondition);
            uList.Add(ppNoResponseDaysCondition);
            uList.Add(pmNoResponseStatesCondition);
            uList.Add(pmNoResponseDaysCondition);
            uList.Add(pmCOrLeanRejectedStates);
            uList.Add(earliestStartDateInNDays);

            // The six status rules are numbered after the largest existing SL_NO. If the largest
            // is 4, they get 5 through 10 in the order they were added. When PF_RULES is empty
            // they start at 1, and .Value throws when any SL_NO is null.
            int newSlNo = folderRules.Select(x => x.SL_NO.Value).DefaultIfEmpty(0).Max();

            uList.OrderBy(x => x.OPERATION_ID == 8);

            // Pre-increment gives the first added rule the largest existing number plus one. The
            // rules are appended whether or not a stored rule already uses the same PROPERTY_ID.
            foreach (PersonalFolderRule rule in uList)
            {
                rule.SL_NO = ++newSlNo;
                folderRules.Add(rule);
            }

            personalFolder.PF_RULES = folderRules.ToArray();
        }       

        /// <summary>
        /// Gets personal folder counts.
        /// </summary>
        /// <param name="filterParams">Filter parameters.</param>
        /// <param name="orderParams">Order parameters.</param>
        /// <returns>
        /// Personal folders.
        /// </returns>
        public List<Count> GetPersonalFolderCounts(List<ObjectProperty> filterParams, List<ObjectProperty> orderParams)
        {
            // Counts are loaded the same way as the folder, but here each row adds a Count instead
            // of replacing one.
            TableGateway tableSet = new TableGateway();

            List<Count> personalFolderCounts = new List<Count>();

            tableSet.AddDataObjectLoader(Count.DataContractName, new DataObject(), row =>
            {
                Count personalFolderCount = new Count();

				// Field<int> throws when TOTAL is DBNull, so the query must return a non-null
				// integer per row.
				personalFolderCount.TOTAL = row.Field<int>("TOTAL");

                personalFolderCounts.Add(personalFolderCount);
            });

            tableSet.AssignLoaderParams(SQLConstant.Instances.Default(), filterParams, orderParams);

            tableSet.LoadObjects();

            // Empty when no rows come back; otherwise there is one Count per row, in row order.
            return personalFolderCounts;
        }

        /// <summary>
        /// Counts personal folders.
        /// </summary>
        /// <param name="filterParams">Filter parameters.</param>
        public void CountPersonalFolders(List<ObjectProperty> filterParams)
        {
        }

        #region Utilities

        /// <summary>
        /// Lightweight load used for the minimum fetch mode. It queries only by folder id and user
        /// id and fills USER_ID and a derived FOLDER_ID.
        /// </summary>
        private static PersonalFolder GetMinimumProperties(List<ObjectProperty> filterParams, List<ObjectProperty> orderParams)
        {

            // Keeps only the FolderId and USER_ID filters, so the fetch mode and any property
            // filters are not sent. The caller's list is not modified because a new list is built.
            filterParams = filterParams.Where(x => (x.PROPERTY.ToString().ToUpper() == PersonalFolder.PersonalFolderProperties.PersonalFolderProperty.FolderId || x.PROPERTY.ToString().ToUpper() == SQLConstant.StoredProcedureParameterName.USER_ID)).ToList().ToDevList();

            // Ordering is dropped for this query.
            orderParams = new List<ObjectProperty>();

            PersonalFolder personalFolder = new PersonalFolder();

            TableGateway tableGateway = new TableGateway();

            DataObject personalFolderDataObject = new DataObject();

            // Unlike the full load, this loader names the GetPersonalFolderDef procedure
            // explicitly.
            tableGateway.AddDataObjectLoader(SQLConstant.Instances.MnfUploadTemplate.ProcedureNames.GetPersonalFolderDef, PersonalFolder.DataContractName, personalFolderDataObject,

                CSetValuesUtility.SetDataRowValuesDelegate(PersonalFolder =>
                {
                    PersonalFolder personalFolderObj = new PersonalFolder();

                    personalFolderObj.USER_ID = PersonalFolder.Field<int>("USER_ID");

                    // FOLDER_ID is derived rather than read from the row: USER_ID 42 gives
                    // FOLDER_ID 100042.
                    personalFolderObj.FOLDER_ID = 100000 + personalFolderObj.USER_ID;

                    // As in the full load, the last row read is the one returned.
                    personalFolder = personalFolderObj;
                }));

            tableGateway.AssignLoaderParams(SQLConstant.Instances.Default(), filterParams, orderParams);

            tableGateway.LoadObjects();

            return personalFolder;
        }


        /// <summary>
        /// Sets personal folder rows values.
        /// </summary>
        /// <param name="row">The data row.</param>
        /// <returns>
        /// Folder.
        /// </returns>
        public static PersonalFolder SetDataRowValues(DataRow row)
        {
            // Only FOLDER_ID is mapped from the row, and Field<int> throws if that column is
            // DBNull. GetPersonalFolderDef relies on this value to decide whether to load
            // characteristics and rules.
            PersonalFolder personalFolder = new PersonalFolder
            {
                FOLDER_ID = row.Field<int>(SQLConstant.RowColumnNames.Folder.FolderId)
            };

            return personalFolder;
        }



        /// <summary>
        /// Sets personal folder count values.
        /// </summary>
        /// <param name="pfCount">The folder count.</param>
        /// <param name="pfCounts">The folder counts.</param>
        public static void SetDataRowValues(Count pfCount, List<Count> pfCounts)
        {
            

        }        

        #endregion

    }
}
