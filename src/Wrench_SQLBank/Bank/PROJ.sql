--#5 GetProject: the project (order) row ({0} ORDER_ID); ValidateRemoveProject and RemoveProject keep the columns they read with FilterFields
SELECT * FROM ORDER_MASTER WHERE ORDER_ID = {0}
--#9 GetProjectAmbitProject: the projects that refer to a project ({0} ORDER_ID); a row keeps the project from being removed
SELECT ORDER_ID FROM ORDER_REFERENCE WHERE REF_ORDER_ID = {0}
--#23 GetProjectLabForms: RemoveProject drops the documents attached to the project ({0} ORDER_ID; the numbers #1-#50 each drop one part of the project, #27 the project itself)
DELETE FROM ORDER_DOCUMENTS WHERE ORDER_ID = {0}
--#25 GetProjectMaterial: drops the line items of the project ({0} ORDER_ID)
DELETE FROM ORDER_LINE_ITEMS WHERE ORDER_ID = {0}
--#21 GetProjectIngredients: drops the project types (items) of the project ({0} ORDER_ID)
DELETE FROM ORDER_TYPE WHERE ORDER_ID = {0}
--#35 GetProjectRemarks: drops the correspondence attached to the project ({0} ORDER_ID)
DELETE FROM ORDER_CORRESPONDENCE WHERE ORDER_ID = {0}
--#36 GetProjectSamples: drops the project's references to other projects ({0} ORDER_ID)
DELETE FROM ORDER_REFERENCE WHERE ORDER_ID = {0}
--#22 GetProjectInvoices: drops the role costs of the project ({0} ORDER_ID)
DELETE FROM ORDER_GROUP WHERE ORDER_ID = {0}
--#26 GetProjectOrderFees: drops the time booking codes of the project ({0} ORDER_ID)
DELETE FROM ORDER_TIMELOG_BOOKINGCODE WHERE ORDER_ID = {0}
--#34 GetProjectRecipients: drops the resources of the project and their time-log rights and timesheet rows ({0} ORDER_ID)
DELETE FROM ORDER_RESOURCES_TIMELOG WHERE ORDER_ID = {0}; DELETE FROM ORDER_RESOURCES_TS WHERE ORDER_ID = {0}; DELETE FROM ORDER_RESOURCES WHERE ORDER_ID = {0}
--#32 GetProjectRecipientGroups: drops the roles held on the project ({0} ORDER_ID)
DELETE FROM ORDER_RES_GROUP WHERE ORDER_ID = {0}
--#33 GetProjectRecipientNotifyEmailsByOrder: drops the external contacts of the project ({0} ORDER_ID)
DELETE FROM ORDER_RESOURCES_EXT WHERE ORDER_ID = {0}
--#43 GetProjectTransportationCost: drops the timesheet locking exceptions of the project ({0} ORDER_ID)
DELETE FROM ORDER_TIMELOG_LOCK_EXCEPTIONS WHERE ORDER_ID = {0}
--#8 GetProjectAddress: drops the IP addresses of the project ({0} ORDER_ID)
DELETE FROM ORDER_IP_ADDRESS WHERE ORDER_ID = {0}
--#24 GetProjectManufacturingLocations: drops the resources of the project's areas ({0} ORDER_ID)
DELETE FROM ORDER_AREA_RESOURCES WHERE ORDER_ID = {0}
--#37 GetProjectSchedule: drops the settings of the project ({0} ORDER_ID)
DELETE FROM ORDER_SETTINGS WHERE ORDER_ID = {0}
--#40 GetProjectTasks: drops the timesheet activities of the project ({0} ORDER_ID)
DELETE FROM ORDER_TIMELOG_ACTIVITY WHERE ORDER_ID = {0}
--#28 GetProjectPayment: drops the users the project's transmittal types are distributed to ({0} ORDER_ID)
DELETE FROM ORDER_TRANS_DISTRIBUTION WHERE ORDER_ID = {0}
--#15 GetProjectCancellationDetails: drops the reopenings of the project ({0} ORDER_ID)
DELETE FROM ORDER_REOPEN WHERE ORDER_ID = {0}
--#10 GetProjectAssignedTasks: drops the user disciplines of the project ({0} ORDER_ID)
DELETE FROM ORDER_RES_DISCIPLINE WHERE ORDER_ID = {0}
--#4 GetOrderBeforeDispatch: drops the external contacts the project's transmittal types are distributed to ({0} ORDER_ID)
DELETE FROM ORDER_TRANS_DISTRIBUTION_EXT WHERE ORDER_ID = {0}
--#3 GetOrderAfterDispatch: drops the user groups the project's transmittal types are distributed to ({0} ORDER_ID)
DELETE FROM DISTRIBUTION_LIST_ORDER_GROUP WHERE ORDER_ID = {0}
--#7 GetProjectAdditionalServices: drops the mail templates of the project's transmittal types ({0} ORDER_ID)
DELETE FROM ORDER_TRANS_TYPE_MAIL_TMPL WHERE ORDER_ID = {0}
--#49 GetTender (CEnumerator.Load.SQLBank): drops the internal tender distribution list of the project ({0} ORDER_ID)
DELETE FROM ORDER_TENDER_INT_DISTRIBUTION_LIST WHERE ORDER_ID = {0}
--#20 GetProjectFollowingJobs: drops the exchange origins of the project's transmittal types ({0} ORDER_ID)
DELETE FROM ORDER_TRANS_TYPE_XCHANGE_ORIGIN WHERE ORDER_ID = {0}
--#45 GetTaskReferTo: drops the status codes of the project's transmittal types ({0} ORDER_ID)
DELETE FROM ORDER_TRANSMITTAL_TYPES_LCS WHERE ORDER_ID = {0}
--#46 GetTempProject: drops the transmittal types of the project ({0} ORDER_ID)
DELETE FROM ORDER_TRANSMITTAL_TYPES WHERE ORDER_ID = {0}
--#50 GetQuotation (CEnumerator.Quote.SQLBank): drops the enquiry code row of the project ({0} ORDER_ID)
DELETE FROM ORDER_ENQUIRY_CODE WHERE ORDER_ID = {0}
--#11 GetProjectBOM: drops the resources of the project's systems ({0} ORDER_ID)
DELETE FROM ORDER_SYSTEM_RESOURCES WHERE ORDER_ID = {0}
--#13 GetProjectBWSRuns: drops the vendors of the project's systems ({0} ORDER_ID)
DELETE FROM ORDER_SYSTEM_VENDORS WHERE ORDER_ID = {0}
--#12 GetProjectBWSRunRecipes: drops the systems of the project ({0} ORDER_ID)
DELETE FROM ORDER_SYSTEM WHERE ORDER_ID = {0}
--#29 GetProjectPlanning: drops the genealogy nodes of the project ({0} ORDER_ID)
DELETE FROM ORDER_GENEALOGY WHERE ORDER_ID = {0}
--#48 GetInwardProjectBOMCleanup (CEnumerator.Load.SQLBank): drops the rule sets of the project with their rules, rule details and rule access ({0} ORDER_ID)
DELETE FROM ORDER_RULE_ACCESS_USER_GROUP WHERE RULE_ID IN (SELECT R.RULE_ID FROM ORDER_RULE R JOIN ORDER_RULE_SET_MSTR S ON S.RULE_SET_ID = R.RULE_SET_ID WHERE S.ORDER_ID = {0});
DELETE FROM ORDER_RULE_DTLS WHERE RULE_ID IN (SELECT R.RULE_ID FROM ORDER_RULE R JOIN ORDER_RULE_SET_MSTR S ON S.RULE_SET_ID = R.RULE_SET_ID WHERE S.ORDER_ID = {0});
DELETE FROM ORDER_RULE WHERE RULE_SET_ID IN (SELECT RULE_SET_ID FROM ORDER_RULE_SET_MSTR WHERE ORDER_ID = {0}); DELETE FROM ORDER_RULE_SET_MSTR WHERE ORDER_ID = {0}
--#2 DeleteProjectBOM: drops the areas of the project ({0} ORDER_ID)
DELETE FROM ORDER_AREA WHERE ORDER_ID = {0}
--#6 GetProjectAcceptance: drops the approval status codes of the project ({0} ORDER_ID)
DELETE FROM ORDER_APP_STATUS_CODES WHERE ORDER_ID = {0}
--#39 GetProjectTaskAssignee: drops the internal status codes of the project ({0} ORDER_ID)
DELETE FROM ORDER_INT_STATUS_CODES WHERE ORDER_ID = {0}
--#16 GetProjectContinuation: drops the approval requirement codes of the project ({0} ORDER_ID)
DELETE FROM ORDER_APR_REQ_CODES WHERE ORDER_ID = {0}
--#47 GetTransferDetails: drops the users, groups and external contacts the project's lifecycle is distributed to ({0} ORDER_ID)
DELETE FROM ORDER_LCS_USER_DISTRIBUTION WHERE ORDER_ID = {0}; DELETE FROM ORDER_LCS_USER_GROUP_DISTRIBUTION WHERE ORDER_ID = {0}; DELETE FROM ORDER_LCS_USER_DISTRIBUTION_EXT WHERE ORDER_ID = {0}
--#1 DeleteMandatorySummaryLink: drops the document link types of the project ({0} ORDER_ID)
DELETE FROM ORDER_DOC_LINK_TYPES WHERE ORDER_ID = {0}
--#14 GetProjectCan: drops the document templates of the project ({0} ORDER_ID)
DELETE FROM ORDER_DOC_TEMPLATES WHERE ORDER_ID = {0}
--#38 GetProjectSnapshot: drops the meeting templates of the project ({0} ORDER_ID)
DELETE FROM ORDER_MEETING_TEMPLATES WHERE ORDER_ID = {0}
--#18 GetProjectEquipment: drops the meeting boards of the project ({0} ORDER_ID)
DELETE FROM ORDER_MOM_BOARD WHERE ORDER_ID = {0}
--#31 GetProjectPrePrintMandatory: drops the document numbering templates of the project ({0} ORDER_ID)
DELETE FROM ORDER_DOC_NUM_TEMPLATE WHERE ORDER_ID = {0}
--#19 GetProjectFinalDocuments: drops the file matching options of the project ({0} ORDER_ID)
DELETE FROM ORDER_FILE_MATCHING_DTL WHERE FILE_MATCHING_ID IN (SELECT FILE_MATCHING_ID FROM ORDER_FILE_MATCHING_HDR WHERE ORDER_ID = {0}); DELETE FROM ORDER_FILE_MATCHING_HDR WHERE ORDER_ID = {0}
--#44 GetProjectWeb: drops the file paths of the project ({0} ORDER_ID)
DELETE FROM ORDER_FILE_PATH WHERE ORDER_ID = {0}
--#17 GetProjectCustomDocumentForm: drops the ageing days of the project ({0} ORDER_ID)
DELETE FROM ORDER_GENO_AGEING_DAYS WHERE ORDER_ID = {0}
--#30 GetProjectPostPrintMandatory: drops the replication servers of the project ({0} ORDER_ID)
DELETE FROM ORDER_REPLICA_SERVER_CONFIG WHERE ORDER_ID = {0}
--#41 GetProjectTestData: drops the specialisations of the project with their areas, resources and attachments ({0} ORDER_ID)
DELETE FROM ORDER_SPECIALISATION_AREA WHERE ORDER_SPECIALISATION_ID IN (SELECT ORDER_SPECIALISATION_ID FROM ORDER_SPECIALISATION WHERE ORDER_ID = {0});
DELETE FROM ORDER_SPECIALISATION_RESOURCES WHERE ORDER_SPECIALISATION_ID IN (SELECT ORDER_SPECIALISATION_ID FROM ORDER_SPECIALISATION WHERE ORDER_ID = {0});
DELETE FROM ORDER_SPECIALISATION_ATTACHMENTS WHERE ORDER_SPECIALISATION_ID IN (SELECT ORDER_SPECIALISATION_ID FROM ORDER_SPECIALISATION WHERE ORDER_ID = {0}); DELETE FROM ORDER_SPECIALISATION WHERE ORDER_ID = {0}
--#42 GetProjectThirdPartyMapping: drops the users who may view the project ({0} ORDER_ID)
DELETE FROM ORDER_VIEW_RESOURCES WHERE ORDER_ID = {0}
--#27 GetProjectPathMapping: drops the folder of the project and, last, the project row itself ({0} ORDER_ID)
DELETE FROM ORDER_FOLDER WHERE ORDER_ID = {0}; DELETE FROM ORDER_MASTER WHERE ORDER_ID = {0}
