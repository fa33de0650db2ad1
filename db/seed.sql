-- Rows a first start needs: this server, the system configuration, one administrator. No licence.
INSERT INTO SERVER_MST (SERVER_ID, SERVER_NAME, SERVER_TYPE, PARENT_SERVER_ID) VALUES (1, 'LOCALHOST', 1, NULL);
INSERT INTO SYS_CONFIG (SYSTEM_ID, NATIVE_SERVER_ID, CALENDAR_ID, TIME_OUT, IS_STRONG_PWD) VALUES (1, 1, NULL, 30, 0);
INSERT INTO USER_MSTR (LOGIN_NAME, USER_NAME, LANGUAGE, USERDISABLED, IS_DELETED) VALUES ('ADMIN', 'Administrator', 'en-US', 0, 0);
-- The administrator's password is Admin@123, stored as the code stores passwords (CCryptography.EncryptString
-- with the hosts' CryptographyKey "change-this-key-on-each-installation"; another key needs another value).
UPDATE USER_MSTR SET PASSWORD = 'TqVS8EyogenRVc//ZupFRQIvm0n4VHewp0brvTJGEqQ=', PRIVACY_POLICY_VERSION = 1, PWD_LAST_EDITED_ON = getdate() WHERE LOGIN_NAME = 'ADMIN';
INSERT INTO SYS_COUNTERS (NEXT_TOKEN_ID, NEXT_USER_LOG_ID, NEXT_OTP_ID, NEXT_GUEST_USER_ID, NEXT_GUEST_LOGIN_ID) VALUES (0, 0, 0, 0, 0);
-- The system setting of the recent-items list length (object type 601: Objects.SYSTEM).
INSERT INTO CONFIG_MSTR (CONFIG_ID, CONFIG_DESCRIPTION, OBJECT_TYPE, CONFIG_TABLE_NAME, CONFIG_FIELD_NAME, CONFIG_DATA_TYPE, IS_MANDATORY, DEFAULT_VALUE)
VALUES (901, 'Number of recently opened objects listed', 601, 'SYS_CONFIG', 'NUMBER_OF_OPENED_PROJECTS', 2, '1', '5');
-- The organisation's name and e-mail address, which Xchange enrolment reads from SYS_CONFIG (its one-time password goes
-- to that address); set as system settings (SaveControlSettings), as nothing else writes them.
INSERT INTO CONFIG_MSTR (CONFIG_ID, CONFIG_DESCRIPTION, OBJECT_TYPE, CONFIG_TABLE_NAME, CONFIG_FIELD_NAME, CONFIG_DATA_TYPE, IS_MANDATORY, DEFAULT_VALUE)
VALUES (902, 'Name of the organisation', 601, 'SYS_CONFIG', 'ORGANISATION_NAME', 1, '0', NULL), (903, 'E-mail address of the organisation', 601, 'SYS_CONFIG', 'ORG_EMAIL', 1, '0', NULL);
-- Masters: one counter row; the standard calendar (Monday to Friday, 09:00-17:00, 2024-2035), the system's default.
INSERT INTO COUNTERS_MASTER (NEXT_OPERATION_LOG_ID) SELECT 1 WHERE NOT EXISTS (SELECT 1 FROM COUNTERS_MASTER);
INSERT INTO CALENDAR_MASTER (CALENDAR_ID, CALENDAR_NAME, HOURS_DAY, HOURS_WEEK, HOURS_MONTH, WEEK_STARTS_ON, WEEK_TYPE) VALUES (1, 'Standard', 8, 40, 200, 2, 0);
INSERT INTO WEEK_CALENDAR (CALENDAR_ID, WEEK_ID, WEEK_YEAR, WEEK_NAME, DAY_STATUS, SESSION1_FROM, SESSION1_TO)
SELECT 1, D.WEEK_ID, Y.WEEK_YEAR, D.WEEK_NAME, CASE WHEN D.WEEK_ID IN (1, 7) THEN 0 ELSE 1 END,
       CASE WHEN D.WEEK_ID IN (1, 7) THEN NULL ELSE make_timestamp(Y.WEEK_YEAR, 1, 1, 9, 0, 0) END,
       CASE WHEN D.WEEK_ID IN (1, 7) THEN NULL ELSE make_timestamp(Y.WEEK_YEAR, 1, 1, 17, 0, 0) END
FROM generate_series(2024, 2035) AS Y (WEEK_YEAR),
     (VALUES (1, 'SUNDAY'), (2, 'MONDAY'), (3, 'TUESDAY'), (4, 'WEDNESDAY'), (5, 'THURSDAY'), (6, 'FRIDAY'), (7, 'SATURDAY')) AS D (WEEK_ID, WEEK_NAME);
INSERT INTO CALENDAR_DETAILS (CALENDAR_ID, CALENDAR_DATE, DAY_STATUS, DURATION, DAY_START_TIME, DAY_END_TIME)
SELECT 1, G::date, CASE WHEN extract(dow FROM G) IN (0, 6) THEN 0 ELSE 1 END, CASE WHEN extract(dow FROM G) IN (0, 6) THEN 0 ELSE 8 END,
       G + interval '9 hours', G + interval '17 hours'
FROM generate_series(timestamp '2024-01-01', timestamp '2035-12-31', interval '1 day') AS G;
UPDATE SYS_CONFIG SET CALENDAR_ID = 1;
INSERT INTO COUNTERS_COST (NEXT_COST_ID) SELECT 1 WHERE NOT EXISTS (SELECT 1 FROM COUNTERS_COST);
-- The user caches' counter row (CUtility.GetNextId ConfigId).
INSERT INTO CONFIG_CACHE (NEXT_ID) SELECT 0 WHERE NOT EXISTS (SELECT 1 FROM CONFIG_CACHE);
-- The sheet-size master (master 20) of the master engine.
INSERT INTO MASTER_HEADER (MASTER_ID, MASTER_NAME, TABLE_NAME) VALUES (20, 'Sheet sizes', 'DOC_SIZE_MSTR');
INSERT INTO MASTER_DTL (PROPERTY_ID, MASTER_ID, FIELD_NAME, PROPERTY_NAME, DATA_TYPE, IS_PRIMARY_KEY, IS_UNIQUE, IS_MANDATORY, DEFAULT_VALUE, DEFAULT_ON_OPERATION, SL_NO) VALUES
    (2001, 20, 'SHT_SIZE', 'Sheet size id', 2, 1, 0, 0, NULL, NULL, 1),
    (2002, 20, 'SHEET_SIZE', 'Sheet size', 1, 0, 1, 1, NULL, NULL, 2),
    (2003, 20, 'DESCRIPTION', 'Description', 1, 0, 0, 0, NULL, NULL, 3),
    (2004, 20, 'CREATED_BY', 'Created by', 1, 0, 0, 0, '_#WRENCH_TAG_START#_LOGIN_NAME_#WRENCH_TAG_END#_', 1, 4),
    (2005, 20, 'CREATED_ON', 'Created on', 3, 0, 0, 0, '_#WRENCH_TAG_START#_DATETIME_#WRENCH_TAG_END#_', 1, 5);
INSERT INTO CONFIG_TRANSMITTAL (NEXT_TRANS_TYPE_ID) SELECT 1 WHERE NOT EXISTS (SELECT 1 FROM CONFIG_TRANSMITTAL);
-- The control settings a new user is given (CMaster.CreateUser)
INSERT INTO CONFIG_MSTR (CONFIG_ID, CONFIG_DESCRIPTION, OBJECT_TYPE, CONFIG_TABLE_NAME, CONFIG_FIELD_NAME, CONFIG_DATA_TYPE, DEFAULT_VALUE) VALUES
(332, 'Authorize projects when the user is assigned to them', 20, 'USER_SETTINGS', 'AUTHORIZE_PROJECT_ON_ASSIGN', 2, '1'),
(333, 'Authorize all projects', 20, 'USER_SETTINGS', 'AUTHORIZE_ALL_PROJECTS', 2, '1'),
(342, 'Default genealogy of cross references', 20, 'USER_SETTINGS', 'DEFAULT_XREF_GENO_KEY', 2, NULL),
(343, 'Default sheet size of cross references', 20, 'USER_SETTINGS', 'DEFAULT_XREF_SHT_SIZE', 2, NULL),
(429, 'Use commas in numeric values', 20, 'USER_SETTINGS', 'USE_COMMA_SEPERATD_FOR_NUMERIC_VALUES', 2, '0');
-- Projects: the counters and settings of projects, and one genealogy node projects are created under.
INSERT INTO CONFIG_ORDER (NEXT_ORDER_ID, NEXT_OPERATION_LOG_ID, AUTO_ADD_USER_ROLE, CALC_PROGRESS_BASED_ON) VALUES (1, 1, 0, 0);
INSERT INTO CONFIG_DOC (ALLOW_DUPLICATE_FILE_NAME) VALUES (0);
INSERT INTO CONFIG_WBS (AUTO_GEN_WBS, AUTO_GEN_ENQ_WBS, DEF_GENO_KEY) VALUES (NULL, NULL, NULL);
INSERT INTO GENEALOGY (GENO_KEY, PARENT_GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, LEVEL_DESCRIPTION, GENEALOGY_STRING) VALUES (1, NULL, 490, 1, 'PROJECTS', 'Projects', 'PROJECTS');
INSERT INTO DP_LEVEL_PROJECT (GENO_KEY, PROJECT_REVISION_SERIES_ID, TIMESHEET_LEVEL_ID) VALUES (1, NULL, NULL);
-- Documents: the genealogy root document folders are created under (CreateGenealogy takes a parent; nothing creates a root).
-- A root's GENEALOGY_STRING is its code; CreateGenealogy gives a level its parent's string followed by its code (MASTERDATA #4).
INSERT INTO GENEALOGY (GENO_KEY, PARENT_GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, LEVEL_DESCRIPTION, GENEALOGY_STRING) VALUES (2, NULL, 0, 1, 'DOCUMENTS', 'Documents', 'DOCUMENTS');
-- Its document-level settings (DP_LEVEL_DOC, defaults), which a folder takes from its parent as project levels do (CONFIG_MSTR
-- object type 10, sub type 0, documents; CreateGenealogy -> InheritOrExtendGenealogySettings); Checkin reads INC_REV_NO_ON_REPLACE there.
INSERT INTO DP_LEVEL_DOC (GENO_KEY) VALUES (2);
INSERT INTO CONFIG_MSTR (CONFIG_ID, CONFIG_DESCRIPTION, OBJECT_TYPE, OBJECT_SUB_TYPE, CONFIG_TABLE_NAME, CONFIG_FIELD_NAME, CONFIG_DATA_TYPE, DEFAULT_VALUE)
    VALUES (4001, 'Revision raised on replace', 10, 0, 'DP_LEVEL_DOC', 'INC_REV_NO_ON_REPLACE', 2, '0');
INSERT INTO WBS_COUNTERS (NEXT_WBS_ID, NEXT_OPERATION_LOG_ID, NEXT_BASELINE_ID) VALUES (1, 1, 1);
-- Meetings: one counter row; a meeting type is not mandatory.
INSERT INTO COUNTERS_MEETING (NEXT_MEETING_ID) SELECT 1 WHERE NOT EXISTS (SELECT 1 FROM COUNTERS_MEETING);
INSERT INTO CONFIG_MOM (MEETING_TYPE_IS_MANDATORY) SELECT 0 WHERE NOT EXISTS (SELECT 1 FROM CONFIG_MOM);
-- Custom screens: one counter row.
INSERT INTO COUNTERS_UI (NEXT_UI_ID) SELECT 1 WHERE NOT EXISTS (SELECT 1 FROM COUNTERS_UI);
-- Workflow design and team counters.
INSERT INTO WF_IDS (NEXT_WF_ID, NEXT_TEAM_ID) SELECT 1, 1 WHERE NOT EXISTS (SELECT 1 FROM WF_IDS);
INSERT INTO COUNTERS_MASTER (NEXT_OPERATION_LOG_ID) SELECT 0 WHERE NOT EXISTS (SELECT 1 FROM COUNTERS_MASTER);
INSERT INTO CONFIG_MAIL (NEXT_MAIL_ID) SELECT 0 WHERE NOT EXISTS (SELECT 1 FROM CONFIG_MAIL);
INSERT INTO COUNTERS_RISK (NEXT_RISK_ID) SELECT 1 WHERE NOT EXISTS (SELECT 1 FROM COUNTERS_RISK);
-- Timesheets: the company settings (nothing blocked, no automatic submission) and the counters.
INSERT INTO CONFIG_TIMESHEET (SUBMIT_APPROVE_MODE) SELECT 0 WHERE NOT EXISTS (SELECT 1 FROM CONFIG_TIMESHEET);
INSERT INTO TIMESHEET_COUNTERS (NEXT_TIMESHEET_ID) SELECT 0 WHERE NOT EXISTS (SELECT 1 FROM TIMESHEET_COUNTERS);
INSERT INTO CONFIG_WBS (WBS_LEVEL_DISPLAY_STYLE) SELECT 0 WHERE NOT EXISTS (SELECT 1 FROM CONFIG_WBS);
-- Documents: the counters of CONFIG_DOC (one row).
INSERT INTO CONFIG_DOC (NEXT_DOC_ID) SELECT 0 WHERE NOT EXISTS (SELECT 1 FROM CONFIG_DOC);
INSERT INTO COUNTERS_CONFIG (NEXT_OTP_ID) SELECT 0 WHERE NOT EXISTS (SELECT 1 FROM COUNTERS_CONFIG);
-- The control setting a user's profile saves with it (CMaster.ManageUserProfile): the password of the user's external mail account
INSERT INTO CONFIG_MSTR (CONFIG_ID, CONFIG_DESCRIPTION, OBJECT_TYPE, CONFIG_TABLE_NAME, CONFIG_FIELD_NAME, CONFIG_DATA_TYPE, DEFAULT_VALUE) VALUES
(336, 'Password of the external mail account', 20, 'USER_SETTINGS', 'EXT_MAIL_PWD', 3, NULL);
-- This server's web application, where shared links lead (CUtility.CreateLinkURL builds them on it): this machine
UPDATE SERVER_MST SET INTERNAL_ATOM_URL = 'http://localhost:8080/', EXTERNAL_ATOM_URL = 'http://localhost:8080/' WHERE SERVER_ID = 1 AND INTERNAL_ATOM_URL IS NULL;
-- The system folder 16, Smart Folder, under which a user's own top-level folders are made (CPersonalFolder.ValidateCreatePersonalFolder/.PersonalFolderCreate take
-- parent 16 as it, its type -1 as no type).
INSERT INTO PERSONAL_FOLDER (FOLDER_ID, FOLDER_NAME, FOLDER_STRING, LEVEL_NUMBER, OBJECT_TYPE, OBJECT_SUB_TYPE) VALUES (16, 'Smart Folder', 'Smart Folder', 0, -1, -1) ON CONFLICT DO NOTHING;
INSERT INTO COUNTERS_PERSONAL_FOLDER (NEXT_FOLDER_ID) SELECT 0 WHERE NOT EXISTS (SELECT 1 FROM COUNTERS_PERSONAL_FOLDER);
INSERT INTO CONFIG_PART (REL_PART_ON_DOC_REL) SELECT 0 WHERE NOT EXISTS (SELECT 1 FROM CONFIG_PART);
INSERT INTO CONFIG_CR (IS_CR_REQ_PART) SELECT 0 WHERE NOT EXISTS (SELECT 1 FROM CONFIG_CR);
INSERT INTO GENEALOGY_CONFIG_TABLES (OBJECT, CONFIG_TABLE_NAME, SL_NO) SELECT * FROM (VALUES (NULL::integer, 'ORDER_GENO_AGEING_DAYS', 1), (0, 'DP_LEVEL_DOC_NOTIFICATION_RESOURCE_POOL', 2),
    (0, 'DP_LEVEL_DOC', 3), (449, 'DP_LEVEL_PART', 3), (NULL::integer, 'GENEALOGY', 9)) V WHERE NOT EXISTS (SELECT 1 FROM GENEALOGY_CONFIG_TABLES);
-- This server's URL (WrenchENTService.asmx; its FileManager.asmx and Document.asmx beside it): on this machine the
-- stand-ins of stubs/StandIns answer there, as at the settings SatelliteFileServerUrl and SatelliteDocumentServerUrl.
UPDATE SERVER_MST SET SERVER_URL = 'http://localhost:8081/WrenchENTService.asmx' WHERE SERVER_ID = 1 AND SERVER_URL IS NULL;
-- Integration settings: no drive integration.
INSERT INTO CONFIG_INTEGRATION (INTEGRATE_WRENCH_DRIVE) SELECT 0 WHERE NOT EXISTS (SELECT 1 FROM CONFIG_INTEGRATION);

-- The rights CSecurity keeps (the fields of GetSecurityAccessFields) with the id the security operation log
-- writes for each (CSecurity.GetSecurityID) and the description GetSecurityList reads.
INSERT INTO SECURITY_ATTRIBUTES_MASTER (SECURITY_ID, FIELD_NAME, DESCRIPTION) VALUES
    (1, 'ADD_TENDER', 'Add tender'), (2, 'APPR_REJ_CST_CHG_ORD', 'Appr rej cst chg ord'), (3, 'CAN_ADD', 'Can add'),
    (4, 'CAN_ADD_BOM', 'Can add bom'), (5, 'CAN_ADD_BOQ', 'Can add boq'),
    (6, 'CAN_ADD_COMMENTS_MARKUPS', 'Can add comments markups'), (7, 'CAN_ADD_COP', 'Can add cop'),
    (8, 'CAN_ADD_JMS', 'Can add jms'), (9, 'CAN_ADD_RELATED_FILES', 'Can add related files'),
    (10, 'CAN_ADD_REVERSE_BID', 'Can add reverse bid'), (11, 'CAN_ADD_RFI', 'Can add rfi'),
    (12, 'CAN_ADD_TENDER', 'Can add tender'), (13, 'CAN_ADD_TO_WRENCH', 'Can add to wrench'),
    (14, 'CAN_ADMIN_SESSION', 'Can admin session'), (15, 'CAN_ADMIN_TIME_LOGS', 'Can admin time logs'),
    (16, 'CAN_APPROVE', 'Can approve'), (17, 'CAN_APPROVE_CHANGE', 'Can approve change'),
    (18, 'CAN_APPROVE_COP', 'Can approve cop'), (19, 'CAN_APPROVE_JMS', 'Can approve jms'),
    (20, 'CAN_APPROVE_PRINT_REQUEST', 'Can approve print request'),
    (21, 'CAN_APPROVE_SCAN_REQUEST', 'Can approve scan request'),
    (22, 'CAN_APPR_REJ_CST_CHG_ORD', 'Can appr rej cst chg ord'),
    (23, 'CAN_APP_REJ_CN_REQUEST_BOM', 'Can app rej cn request bom'),
    (24, 'CAN_APP_REJ_CN_REQUEST_PART', 'Can app rej cn request part'),
    (25, 'CAN_APP_REJ_CR_REQUEST_BOM', 'Can app rej cr request bom'),
    (26, 'CAN_APP_REJ_CR_REQUEST_PART', 'Can app rej cr request part'),
    (27, 'CAN_ASSIGN_BID_EVALUATORS', 'Can assign bid evaluators'),
    (28, 'CAN_ASSIGN_CHEKLIST', 'Can assign cheklist'), (29, 'CAN_BYPASS', 'Can bypass'),
    (30, 'CAN_CANCEL_OTHERS_CHECKOUT', 'Can cancel others checkout'),
    (31, 'CAN_CANCEL_REVERSE_BID', 'Can cancel reverse bid'), (32, 'CAN_CERTIFY_COP', 'Can certify cop'),
    (33, 'CAN_COMPLETE', 'Can complete'), (34, 'CAN_COMPLETE_BOM', 'Can complete bom'),
    (35, 'CAN_CONVERTTO_PDF', 'Can convertto pdf'), (36, 'CAN_COPY', 'Can copy'),
    (37, 'CAN_COPY_TRANSREL_WFCOMP', 'Can copy transrel wfcomp'), (38, 'CAN_COPY_WIP', 'Can copy wip'),
    (39, 'CAN_CREATE_FROM', 'Can create from'), (40, 'CAN_CREATE_SPECIAL', 'Can create special'),
    (41, 'CAN_DELETE', 'Can delete'), (42, 'CAN_DELETE_COP', 'Can delete cop'),
    (43, 'CAN_DELETE_JMS', 'Can delete jms'), (44, 'CAN_DELETE_REVERSE_BID', 'Can delete reverse bid'),
    (45, 'CAN_DELETE_RFI', 'Can delete rfi'), (46, 'CAN_DELETE_TENDER', 'Can delete tender'),
    (47, 'CAN_EDIT', 'Can edit'), (48, 'CAN_EDIT_BOM', 'Can edit bom'), (49, 'CAN_EDIT_BOQ', 'Can edit boq'),
    (50, 'CAN_EDIT_COP', 'Can edit cop'), (51, 'CAN_EDIT_CST_BUDGET', 'Can edit cst budget'),
    (52, 'CAN_EDIT_CST_CHG_ORD', 'Can edit cst chg ord'), (53, 'CAN_EDIT_CST_CMTMNT', 'Can edit cst cmtmnt'),
    (54, 'CAN_EDIT_CST_CR', 'Can edit cst cr'), (55, 'CAN_EDIT_JMS', 'Can edit jms'),
    (56, 'CAN_EDIT_REVERSE_BID', 'Can edit reverse bid'), (57, 'CAN_EDIT_RFI', 'Can edit rfi'),
    (58, 'CAN_EDIT_TENDER', 'Can edit tender'),
    (59, 'CAN_EDIT_TRANSMITTAL_RELEASED', 'Can edit transmittal released'),
    (60, 'CAN_EDIT_WORKFLOW_COMPLETED', 'Can edit workflow completed'),
    (61, 'CAN_EDIT_WORK_IN_PROGRESS', 'Can edit work in progress'),
    (62, 'CAN_FAST_TRACK_REVISE_BOM', 'Can fast track revise bom'),
    (63, 'CAN_FAST_TRACK_REVISE_PART', 'Can fast track revise part'),
    (64, 'CAN_FLUSH_WORKFLOW', 'Can flush workflow'), (65, 'CAN_HANDLE_OBSELETE', 'Can handle obselete'),
    (66, 'CAN_HANDLE_OLD_REV', 'Can handle old rev'), (67, 'CAN_HANDLE_PR', 'Can handle pr'),
    (68, 'CAN_HANDLE_SR', 'Can handle sr'), (69, 'CAN_MANAGE_RESOURCE_BOOKING', 'Can manage resource booking'),
    (70, 'CAN_MANAGE_REVERSE_BID', 'Can manage reverse bid'), (71, 'CAN_MANAGE_RFI', 'Can manage rfi'),
    (72, 'CAN_MANAGE_SECURITY', 'Can manage security'), (73, 'CAN_MANAGE_TASKCODE', 'Can manage taskcode'),
    (74, 'CAN_MODERATOR', 'Can moderator'), (75, 'CAN_OBSOLETE', 'Can obsolete'),
    (76, 'CAN_OBSOLETE_TENDER', 'Can obsolete tender'), (77, 'CAN_PRINT', 'Can print'),
    (78, 'CAN_PRINT_TRANSREL_WFCOMP', 'Can print transrel wfcomp'), (79, 'CAN_PRINT_WIP', 'Can print wip'),
    (80, 'CAN_PUBLISH', 'Can publish'), (81, 'CAN_PUBLISH_TENDER', 'Can publish tender'),
    (82, 'CAN_RAISE_CHANGE', 'Can raise change'), (83, 'CAN_REASSIGN_ADD', 'Can reassign add'),
    (84, 'CAN_REASSIGN_REMOVE', 'Can reassign remove'), (85, 'CAN_REASSIGN_RESOURCES', 'Can reassign resources'),
    (86, 'CAN_REASSIGN_SELF', 'Can reassign self'), (87, 'CAN_REDIRECT', 'Can redirect'),
    (88, 'CAN_REGRET', 'Can regret'), (89, 'CAN_REJECT', 'Can reject'), (90, 'CAN_RELEASE', 'Can release'),
    (91, 'CAN_RELEASE_BOM', 'Can release bom'), (92, 'CAN_REMOVE_BOM', 'Can remove bom'),
    (93, 'CAN_REMOVE_BOQ', 'Can remove boq'), (94, 'CAN_REPLACE', 'Can replace'),
    (95, 'CAN_REPLACE_REMOVE_MARKUPS_COMMENTS', 'Can replace remove markups comments'),
    (96, 'CAN_REPLACE_REMOVE_RELATED_FILES', 'Can replace remove related files'), (97, 'CAN_REVISE', 'Can revise'),
    (98, 'CAN_REVISE_BOM', 'Can revise bom'), (99, 'CAN_REVISE_TENDER', 'Can revise tender'),
    (100, 'CAN_REVOKE', 'Can revoke'), (101, 'CAN_SEND_PRINT_REQUEST', 'Can send print request'),
    (102, 'CAN_SEND_RFI', 'Can send rfi'), (103, 'CAN_SEND_SCAN_REQUEST', 'Can send scan request'),
    (104, 'CAN_SHARE', 'Can share'), (105, 'CAN_STAMP', 'Can stamp'),
    (106, 'CAN_START_WORKFLOW', 'Can start workflow'), (107, 'CAN_SUBMIT', 'Can submit'),
    (108, 'CAN_SUBMIT_COP', 'Can submit cop'), (109, 'CAN_SUBMIT_JMS', 'Can submit jms'),
    (110, 'CAN_TRANSMIT_OLD_REVISION', 'Can transmit old revision'),
    (111, 'CAN_UPDATE_APP_STAT_CODE', 'Can update app stat code'),
    (112, 'CAN_UPDATE_COMMENT_CODE', 'Can update comment code'),
    (113, 'CAN_UPDATE_INT_APP_STAT_CODE', 'Can update int app stat code'),
    (114, 'CAN_UPDATE_MULT_CHECKLIST', 'Can update mult checklist'), (115, 'CAN_VIEW', 'Can view'),
    (116, 'CAN_VIEW_BOM', 'Can view bom'), (117, 'CAN_VIEW_BOQ', 'Can view boq'),
    (118, 'CAN_VIEW_COMMENTS_MARKUPS', 'Can view comments markups'), (119, 'CAN_VIEW_COP', 'Can view cop'),
    (120, 'CAN_VIEW_JMS', 'Can view jms'), (121, 'CAN_VIEW_OLD_REVISIONS', 'Can view old revisions'),
    (122, 'CAN_VIEW_RELATED_FILES', 'Can view related files'), (123, 'CAN_VIEW_REVERSE_BID', 'Can view reverse bid'),
    (124, 'CAN_VIEW_RFI', 'Can view rfi'), (125, 'CAN_VIEW_SPECTOR', 'Can view spector'),
    (126, 'CAN_VIEW_TENDER', 'Can view tender'),
    (127, 'CAN_VIEW_TRANSMITTAL_RELEASED', 'Can view transmittal released'),
    (128, 'CAN_VIEW_WORKFLOW_COMPLETED', 'Can view workflow completed'),
    (129, 'CAN_VIEW_WORK_IN_PROGRESS', 'Can view work in progress'), (130, 'DELETE_TENDER', 'Delete tender'),
    (131, 'EDIT_CST_BUDGET', 'Edit cst budget'), (132, 'EDIT_CST_CHG_ORD', 'Edit cst chg ord'),
    (133, 'EDIT_CST_CMTMNT', 'Edit cst cmtmnt'), (134, 'EDIT_CST_CR', 'Edit cst cr'),
    (135, 'EDIT_ISSUE', 'Edit issue'), (136, 'EDIT_NCR_QUALITY', 'Edit ncr quality'),
    (137, 'EDIT_NCR_SAFETY', 'Edit ncr safety'), (138, 'EDIT_PROJECT', 'Edit project'),
    (139, 'EDIT_RISK', 'Edit risk'), (140, 'EDIT_SNAG', 'Edit snag'), (141, 'EDIT_TENDER', 'Edit tender'),
    (142, 'EDIT_WBS', 'Edit wbs'), (143, 'MANAGE_BOQ', 'Manage boq'), (144, 'OBSOLETE_TENDER', 'Obsolete tender'),
    (145, 'PUBLISH_TENDER', 'Publish tender'), (146, 'REVISE_TENDER', 'Revise tender'),
    (147, 'USER_ACCESS_ATTACHMENT', 'User access attachment'),
    (148, 'USER_ACCESS_CHECKIN_CHECKOUT', 'User access checkin checkout'),
    (149, 'USER_ACCESS_CLIENT_COMMENTS', 'User access client comments'),
    (150, 'USER_ACCESS_COMMENT_MARKUP', 'User access comment markup'),
    (151, 'USER_ACCESS_COMMENT_MARKUP_MANDATORY', 'User access comment markup mandatory'),
    (152, 'USER_ACCESS_EDIT_TRANSMITTAL_RELEASED', 'User access edit transmittal released'),
    (153, 'USER_ACCESS_LINK', 'User access link'), (154, 'USER_ACCESS_REFER', 'User access refer'),
    (155, 'USER_ACCESS_REFER_DOCUMENT', 'User access refer document'),
    (156, 'USER_ACCESS_SPECTER', 'User access specter'), (157, 'USER_ACCESS_SQUADCHECK', 'User access squadcheck'),
    (158, 'USER_ACCESS_VIEW_DOC', 'User access view doc'), (159, 'USR_ACCESS', 'Usr access'),
    (160, 'USR_ACCESS_PART', 'Usr access part'), (161, 'VIEW_CST', 'View cst'), (162, 'VIEW_TENDER', 'View tender')
ON CONFLICT DO NOTHING;
INSERT INTO COUNTERS_DEFECT (NEXT_DEFECT_CATEGORY_ID) SELECT 1 WHERE NOT EXISTS (SELECT 1 FROM COUNTERS_DEFECT);
-- The origin types (DOC_ORG_MSTR): internal, vendor, approver and customer, as CMaster's origin checks number them.
INSERT INTO DOC_ORG_MSTR (ID, CODE, DESCR) SELECT * FROM (VALUES (0, 'INT', 'Internal'), (1, 'VEN', 'Vendor'), (2, 'APP', 'Approver'), (3, 'CUS', 'Customer')) T
    WHERE NOT EXISTS (SELECT 1 FROM DOC_ORG_MSTR);
-- The origin master (Masters.DOC_ORIGIN, Maxkeytype.Origin: master 1) keeps the counter of origin ids (CMaster.GetNextId).
INSERT INTO MASTER_HEADER (MASTER_ID, MASTER_NAME, TABLE_NAME) SELECT 1, 'Origins', 'ORIGIN' WHERE NOT EXISTS (SELECT 1 FROM MASTER_HEADER WHERE MASTER_ID = 1);
-- The standard results of a checklist check.
INSERT INTO CHECKLIST_CHECK_RESULT_MASTER (CHECK_RESULT_ID, CHECK_RESULT_CODE, CHECK_RESULT_DESC)
    SELECT * FROM (VALUES (1, 'PASS', 'Passed'), (2, 'FAIL', 'Failed'), (3, 'NA', 'Not applicable')) T WHERE NOT EXISTS (SELECT 1 FROM CHECKLIST_CHECK_RESULT_MASTER);
-- The RFI-type master (master 120) of the master engine (CMaster.CreateRFIType/UpdateRFIType/RemoveRFIType).
INSERT INTO MASTER_HEADER (MASTER_ID, MASTER_NAME, TABLE_NAME) SELECT 120, 'RFI types', 'RFI_TYPE_MASTER' WHERE NOT EXISTS (SELECT 1 FROM MASTER_HEADER WHERE MASTER_ID = 120);
INSERT INTO MASTER_DTL (PROPERTY_ID, MASTER_ID, FIELD_NAME, PROPERTY_NAME, DATA_TYPE, IS_PRIMARY_KEY, IS_UNIQUE, IS_MANDATORY, DEFAULT_VALUE, DEFAULT_ON_OPERATION, SL_NO)
    SELECT * FROM (VALUES
    (12001, 120, 'RFI_TYPE_ID', 'RFI type id', 2, 1, 0, 0, NULL, NULL, 1),
    (12002, 120, 'RFI_TYPE', 'RFI type', 2, 0, 1, 1, NULL, NULL, 2),
    (12003, 120, 'DESCRIPTION', 'Description', 1, 0, 0, 0, NULL, NULL, 3),
    (12004, 120, 'RFI_CATEGORY', 'Category', 2, 0, 0, 0, NULL, NULL, 4),
    (12005, 120, 'AGEING_DAYS_HIGH', 'Ageing days (high)', 2, 0, 0, 0, NULL, NULL, 5),
    (12006, 120, 'AGEING_DAYS_MEDIUM', 'Ageing days (medium)', 2, 0, 0, 0, NULL, NULL, 6),
    (12007, 120, 'AGEING_DAYS_LOW', 'Ageing days (low)', 2, 0, 0, 0, NULL, NULL, 7),
    (12008, 120, 'CREATED_BY', 'Created by', 1, 0, 0, 0, '_#WRENCH_TAG_START#_LOGIN_NAME_#WRENCH_TAG_END#_', 1, 8),
    (12009, 120, 'CREATED_ON', 'Created on', 3, 0, 0, 0, '_#WRENCH_TAG_START#_DATETIME_#WRENCH_TAG_END#_', 1, 9),
    (12010, 120, 'LAST_EDITED_BY', 'Last edited by', 1, 0, 0, 0, '_#WRENCH_TAG_START#_LOGIN_NAME_#WRENCH_TAG_END#_', 3, 10),
    (12011, 120, 'LAST_EDITED_ON', 'Last edited on', 3, 0, 0, 0, '_#WRENCH_TAG_START#_DATETIME_#WRENCH_TAG_END#_', 3, 11)) T
    WHERE NOT EXISTS (SELECT 1 FROM MASTER_DTL WHERE MASTER_ID = 120);

-- The file types a template file may have, and the project fields a template can map (object 2, the main order, as
-- CUtility.GetTemplateMappingData reads them).
INSERT INTO MAPPING_FILE_EXTENTIONS (FILE_EXTETION) VALUES ('doc'), ('docx'), ('xls'), ('xlsx'), ('pdf'), ('htm'), ('html'), ('txt'), ('rtf')
ON CONFLICT DO NOTHING;
INSERT INTO PROPERTY_MASTER (PROPERTY_ID, PROPERTY_TYPE, OBJECT_TYPE_ID, FIELD_NAME, DISPLAY_FIELD_NAME, DATA_TYPE) VALUES
    (1, 1, 2, 'ORDER_NO', 'Project number', 1), (2, 1, 2, 'ORDER_DESCRIPTION', 'Project description', 1),
    (3, 1, 2, 'CUSTOMER', 'Customer', 1), (4, 1, 2, 'PROJECT_MANAGER', 'Project manager', 1),
    (5, 1, 2, 'START_DATE', 'Start date', 3), (6, 1, 2, 'END_DATE', 'End date', 3)
ON CONFLICT DO NOTHING;

-- The system workflow 1 and its team 1 that hold the un-guided workflow stages, with their start stage 1.
INSERT INTO WF_MST (WF_ID, WF_NAME, SERVER_ID, NEXT_OBJ_ID, STATUS, LAST_EDITED_BY) VALUES (1, 'Un-guided workflow', 1, 2, 1, 'SYSTEM') ON CONFLICT DO NOTHING;
INSERT INTO WF_STAGE_DET (WF_ID, STAGE_ID, STAGE_NAME, STAGE_TYPE, IS_COND, APPROVAL_OF_STAGE, ACCEPTED, REJECTED, MOREINFO, TIME_ALLOT)
    VALUES (1, 1, 'Start', 1, 0, 0, 'OK', 'REJECTED', 'MORE INFO', 0) ON CONFLICT DO NOTHING;
INSERT INTO WF_TEAM_MST (WF_TEAM_ID, WF_ID, WF_TEAM_NAME, STATUS, LAST_EDITED_BY) VALUES (1, 1, 'Un-guided workflow', 1, 'SYSTEM') ON CONFLICT DO NOTHING;
INSERT INTO WF_TEAM_STAGE_DET (WF_TEAM_ID, WF_ID, STAGE_ID, STAGE_NAME, STAGE_TYPE, IS_COND, APPROVAL_OF_STAGE, ACCEPTED, REJECTED, MOREINFO, TIME_ALLOT)
    SELECT 1, 1, 1, 'Start', 1, 0, 0, 'OK', 'REJECTED', 'MORE INFO', 0 WHERE NOT EXISTS (SELECT 1 FROM WF_TEAM_STAGE_DET WHERE WF_TEAM_ID = 1 AND STAGE_ID = 1);
-- The time requests' route (CTimeSheet.submitTimeRequest submitTimeRequest: team 1, to stage 2 and, from 2, back to stage 1) on the un-guided team 1.
INSERT INTO WF_STAGE_DET (WF_ID, STAGE_ID, STAGE_NAME, STAGE_TYPE, IS_COND, APPROVAL_OF_STAGE, ACCEPTED, REJECTED, MOREINFO, TIME_ALLOT)
    VALUES (1, 2, 'Approval', 4, 0, 0, 'OK', 'REJECTED', 'MORE INFO', 0) ON CONFLICT DO NOTHING;
INSERT INTO WF_TEAM_STAGE_DET (WF_TEAM_ID, WF_ID, STAGE_ID, STAGE_NAME, STAGE_TYPE, IS_COND, APPROVAL_OF_STAGE, ACCEPTED, REJECTED, MOREINFO, TIME_ALLOT)
    SELECT 1, 1, 2, 'Approval', 4, 0, 0, 'OK', 'REJECTED', 'MORE INFO', 0 WHERE NOT EXISTS (SELECT 1 FROM WF_TEAM_STAGE_DET WHERE WF_TEAM_ID = 1 AND STAGE_ID = 2);
INSERT INTO WF_TEAM_LINK_DET (WF_TEAM_ID, WF_ID, LINK_ID, SOURCE_STAGE_ID, DESTINATION_STAGE_ID, LINK_TYPE, LINK_TEXT, LAST_EDITED_BY)
    SELECT 1, 1, V.LINK_ID, V.SRC, V.DST, 1, V.TXT, 'SYSTEM' FROM (VALUES (1, 1, 2, 'Submit'), (2, 2, 1, 'Return')) AS V (LINK_ID, SRC, DST, TXT)
    WHERE NOT EXISTS (SELECT 1 FROM WF_TEAM_LINK_DET WHERE WF_TEAM_ID = 1);
-- This server's URL (WrenchENTService.asmx; its FileManager.asmx and Document.asmx beside it): on this machine the
-- stand-ins of stubs/StandIns answer there, as at the settings SatelliteFileServerUrl and SatelliteDocumentServerUrl.
-- Mail-template placeholders of users (object type 663, CEnumerator.Objects.Users) that CUtility.MessageInterpreter fills.
INSERT INTO MAIL_MAP_FIELDS (FIELD_ID, OBJECT_TYPE, FIELD_NAME, FIELD_NAME_DISPLAY, FIELD_NAME_DISPLAY_ENGLISH)
SELECT V.* FROM (VALUES (66301, 663, 'LOGIN_NAME', 'Login Name', 'Login Name'), (66302, 663, 'USER_NAME', 'User Name', 'User Name'),
    (66303, 663, 'EMAIL_ADDRESS', 'Email Address', 'Email Address')) AS V
WHERE NOT EXISTS (SELECT 1 FROM MAIL_MAP_FIELDS WHERE FIELD_ID = 66301);
INSERT INTO COUNTERS_CONFIG (NEXT_NOTIFICATION_ID) SELECT 0 WHERE NOT EXISTS (SELECT 1 FROM COUNTERS_CONFIG);
-- Projects: the operation log counter.
INSERT INTO ORDER_COUNTER (NEXT_OPERATION_LOG_ID) SELECT 1 WHERE NOT EXISTS (SELECT 1 FROM ORDER_COUNTER);
INSERT INTO CONFIG_NGEN (NEXT_NGEN_TEMPLATE_ID) SELECT 1 WHERE NOT EXISTS (SELECT 1 FROM CONFIG_NGEN);
-- What an opened document link gives for each of its files (object type 0, documents)
INSERT INTO LINK_CONFIG_FIELDS (OBJECT_TYPE, FIELD_NAME, DESCRIPTION, DISPLAY_ORDER) VALUES
    (0, 'IDOC_ID', 'Document id', 1), (0, 'FILE_ID', 'File id', 2), (0, 'DOC_NO', 'Document number', 3), (0, 'DOC_DESCRIPTION', 'Title', 4),
    (0, 'FILE_NAME', 'File name', 5), (0, 'INT_REV_NO', 'Revision', 6), (0, 'VERSION_NO', 'Version', 7) ON CONFLICT DO NOTHING;
-- SMS: the configuration row (no provider chosen yet), the provider the code sends through, the operations an SMS is sent for, the counters.
INSERT INTO CONFIG_SMS (SMS_PROVIDER_ID) SELECT NULL WHERE NOT EXISTS (SELECT 1 FROM CONFIG_SMS);
INSERT INTO SMS_PROVIDERS (SMS_PROVIDER_ID, SMS_PROVIDER_NAME) VALUES (1, 'GupShup') ON CONFLICT DO NOTHING;
INSERT INTO SMS_OPERATIONS (SMS_OPERATION_ID, SMS_OPERATION_NAME) VALUES (1, 'Initiation'), (2, 'Approval') ON CONFLICT DO NOTHING;
INSERT INTO SMS_COUNTERS (NEXT_SMS_ID) SELECT 1 WHERE NOT EXISTS (SELECT 1 FROM SMS_COUNTERS);
-- Projects: the counters of specialisations and groups.
INSERT INTO COUNTERS_ORDER (NEXT_ORDER_SPECIALISATION_ID, NEXT_ORDER_GROUP_ID) SELECT 1, 1 WHERE NOT EXISTS (SELECT 1 FROM COUNTERS_ORDER);
-- Documents: the vault of this server, a folder under the host's FileManagerRoot (a relative path is taken under it).
UPDATE SERVER_MST SET SERVER_VAULT_PATH = 'vault' WHERE SERVER_ID = 1 AND SERVER_VAULT_PATH IS NULL;
-- This server's URL (WrenchENTService.asmx; its FileManager.asmx and Document.asmx beside it): on this machine the
-- stand-ins of stubs/StandIns answer there, as at the settings SatelliteFileServerUrl and SatelliteDocumentServerUrl.
-- Projects: the operation log counter.
-- Xchange: the counters of its ids.
INSERT INTO COUNTERS_WRENCH_XCHANGE (NEXT_PROPERTY_MAP_ID) SELECT 0 WHERE NOT EXISTS (SELECT 1 FROM COUNTERS_WRENCH_XCHANGE);
-- The counters of a project's role costs (CProjects.GetNextId reads COUNTERS_ORDER)
INSERT INTO COUNTERS_ORDER (NEXT_ORDER_GROUP_ID) SELECT 1 WHERE NOT EXISTS (SELECT 1 FROM COUNTERS_ORDER);
-- The counters of the certificates of payment
INSERT INTO COUNTERS_COP (NEXT_COP_ID) SELECT 0 WHERE NOT EXISTS (SELECT 1 FROM COUNTERS_COP);
INSERT INTO COUNTERS_CHECKLIST (NEXT_CHECKLIST_ITEM_ID) SELECT 1 WHERE NOT EXISTS (SELECT 1 FROM COUNTERS_CHECKLIST);
-- The viewer type of live comment sessions (1, the PDF viewer that a private session uses)
INSERT INTO LIVE_COMMENT_VIEWER_TYPES (VIEWER_TYPE_ID, VIEWER_TYPE_NAME) VALUES (1, 'PDF') ON CONFLICT DO NOTHING;
-- The submittal counters
INSERT INTO COUNTERS_SUBMITTAL (NEXT_SUBMITTAL_ID) SELECT 1 WHERE NOT EXISTS (SELECT 1 FROM COUNTERS_SUBMITTAL);
INSERT INTO CONFIG_SUBMITTAL (NEXT_OPERATION_LOG_ID) SELECT 1 WHERE NOT EXISTS (SELECT 1 FROM CONFIG_SUBMITTAL);
-- The tender counters (CTender.GetNextId).
INSERT INTO COUNTERS_TENDER (NEXT_TENDER_ID) SELECT 1 WHERE NOT EXISTS (SELECT 1 FROM COUNTERS_TENDER);
-- The counters of vendor management (registrations, prequalifications and their logs)
INSERT INTO COUNTERS_VENDOR_MANAGEMENT (NEXT_REGISTRATION_ID) SELECT 1 WHERE NOT EXISTS (SELECT 1 FROM COUNTERS_VENDOR_MANAGEMENT);
INSERT INTO COUNTERS_BOQ (NEXT_BOQ_ID) SELECT 1 WHERE NOT EXISTS (SELECT 1 FROM COUNTERS_BOQ);
INSERT INTO COUNTERS_RFI (NEXT_RFI_ID) SELECT 1 WHERE NOT EXISTS (SELECT 1 FROM COUNTERS_RFI);
INSERT INTO COUNTERS_JMS (NEXT_JMS_ID) SELECT 1 WHERE NOT EXISTS (SELECT 1 FROM COUNTERS_JMS);
-- The search criteria and display columns of a document search (searchable object and object type 0); a title is DOC_INFO.DOC_DESCRIPTION, as AddDocument writes it
INSERT INTO SEARCH_CRITERIA (SEARCH_CRITERIA_ID, SEARCHABLE_OBJECT, OBJECT_TYPE, BRANCH_SEARCH, SL_NO, CRITERIA_FIELD_NAME, CRITERIA_NAME, CRITERIA_DATA_TYPE, CRITERIA_FIELD_SIZE)
VALUES (1, 0, 0, 0, 1, 'DOC_NO', 'Document No', 1, 100), (2, 0, 0, 0, 2, 'DOC_DESCRIPTION', 'Title', 1, 400) ON CONFLICT DO NOTHING;
INSERT INTO SEARCH_DISPLAY_DETAILS (SEARCH_DISPLAY_ID, SEARCHABLE_OBJECT, OBJECT_TYPE, BRANCH_SEARCH, SL_NO, FIELD_NAME, DISPLAY_FIELD_NAME)
VALUES (1, 0, 0, 0, 1, 'DOC_NO', 'Document No'), (2, 0, 0, 0, 2, 'DOC_DESCRIPTION', 'Title') ON CONFLICT DO NOTHING;
-- time log statuses of GEN_LOV (GENLOVType.TimeLogStatus 1): Draft is a saved log (0), ReSubmission a log sent for resubmission (11)
INSERT INTO GEN_LOV (LOV_TYPE, LOV_ID, LOV_VALUE, LOV_DESC) VALUES (1, 1, 0, 'Draft'), (1, 2, 11, 'ReSubmission') ON CONFLICT DO NOTHING;
-- The document-modification mails (ModuleOperations.DOCUMENT 1; DOCUMENT_REVISED 4, DOCUMENT_UPDATED 5; content type 1)
INSERT INTO MAIL_DEFAULT_MESSAGE (OPERATION_ID, SUB_OPERATION_ID, CONTENT_TYPE, SUBJECT, MESSAGE) VALUES
    (1, 4, 1, 'Documents revised', 'The documents you follow have been revised. Open them to see the new revision.'),
    (1, 5, 1, 'Documents modified', 'The documents you follow have been modified. Open them to see the changes.') ON CONFLICT DO NOTHING;
-- The mail operation of document-modification mails (MailOperationList.DocumentAlteration 44; CMail.ConsolidateAndSendMail)
INSERT INTO MAIL_SETTINGS_SYS (OPERATION_ID, OPERATION_NAME, ENABLE_INT_MAIL) VALUES (44, 'Document alteration', 1) ON CONFLICT DO NOTHING;
-- the items a user may delegate (CEnumerator.Delegation.DelegationItems): 1 every item, else the work of one kind
INSERT INTO DELEGATION_ITEMS (DELEGATION_ITEM_ID, DELEGATION_ITEM_DESC) VALUES (1, 'All items'), (2, 'Workflow'), (3, 'Timesheet approval') ON CONFLICT DO NOTHING;
-- SearchDocument: a document search by folder (GENEALOGY_STRING, a text criterion); a document is searchable object and object type 0 (SearchableObject.DOCUMENT = Objects.DOCUMENT, as CSearch.GetSearchCriteria casts one to the other)
INSERT INTO SEARCH_CRITERIA (SEARCH_CRITERIA_ID, SEARCHABLE_OBJECT, OBJECT_TYPE, BRANCH_SEARCH, SL_NO, CRITERIA_FIELD_NAME, CRITERIA_NAME, CRITERIA_DATA_TYPE, CRITERIA_FIELD_SIZE)
VALUES (3, 0, 0, 0, 3, 'GENEALOGY_STRING', 'Folder', 1, 400) ON CONFLICT DO NOTHING;
-- A document search by its group (GROUP_CODE, GROUP_DESC: the project system the document is set to, SEARCH #9/#10@CSearch.Search), text criteria of PART_GROUP_MSTR's sizes
INSERT INTO SEARCH_CRITERIA (SEARCH_CRITERIA_ID, SEARCHABLE_OBJECT, OBJECT_TYPE, BRANCH_SEARCH, SL_NO, CRITERIA_FIELD_NAME, CRITERIA_NAME, CRITERIA_DATA_TYPE, CRITERIA_FIELD_SIZE)
VALUES (4, 0, 0, 0, 4, 'GROUP_CODE', 'System code', 1, 100), (5, 0, 0, 0, 5, 'GROUP_DESC', 'System description', 1, 400) ON CONFLICT DO NOTHING;
-- LogSearch: the user-management log (searchable object 661 = Objects.USER_MGMT) is searched by login name and user group
INSERT INTO LOG_SEARCH_CRITERIA (LOG_SEARCH_CRITERIA_ID, SEARCHABLE_OBJECT, SL_NO, CRITERIA_FIELD_NAME, CRITERIA_NAME, CRITERIA_DATA_TYPE, CRITERIA_FIELD_SIZE)
VALUES (1, 661, 1, 'LOGIN_NAME', 'Login name', 1, 100), (2, 661, 2, 'GROUP_CODE', 'User group', 0, 10) ON CONFLICT DO NOTHING;
-- The package id counters (CPackage.GetNextId).
INSERT INTO CONFIG_PACKAGE (NEXT_PACKAGE_ID, NEXT_OPERATION_LOG_ID) SELECT 1, 1 WHERE NOT EXISTS (SELECT 1 FROM CONFIG_PACKAGE);
-- The settings of project genealogy levels (object type 10, genealogy levels; sub type 490, projects), kept in
-- DP_LEVEL_PROJECT, which the project code reads; a level takes them from its parent (CGenealogy.InheritOrExtendGenealogySettings).
INSERT INTO CONFIG_MSTR (CONFIG_ID, CONFIG_DESCRIPTION, OBJECT_TYPE, OBJECT_SUB_TYPE, CONFIG_TABLE_NAME, CONFIG_FIELD_NAME, CONFIG_DATA_TYPE, DEFAULT_VALUE) VALUES
(4901, 'Revision series of projects', 10, 490, 'DP_LEVEL_PROJECT', 'PROJECT_REVISION_SERIES_ID', 2, NULL),
(4902, 'Timesheet level of projects', 10, 490, 'DP_LEVEL_PROJECT', 'TIMESHEET_LEVEL_ID', 2, NULL),
(4903, 'Line items are mandatory', 10, 490, 'DP_LEVEL_PROJECT', 'IS_LINE_ITEM_MANDATORY', 2, '0'),
(4904, 'Release is mandatory', 10, 490, 'DP_LEVEL_PROJECT', 'IS_RELEASE_MANDATORY', 2, '0') ON CONFLICT DO NOTHING;
-- The unit-of-measure master (master 56: CMaster.AdditionalValidateRemoveMaster checks a removal of 56 by UOM_ID and UOM_CODE
-- of UOM_MSTR): a unit is added through the engine, then a part names it (UOM_ID)
INSERT INTO MASTER_HEADER (MASTER_ID, MASTER_NAME, TABLE_NAME) VALUES (56, 'Units of measure', 'UOM_MSTR') ON CONFLICT DO NOTHING;
INSERT INTO MASTER_DTL (PROPERTY_ID, MASTER_ID, FIELD_NAME, PROPERTY_NAME, DATA_TYPE, IS_PRIMARY_KEY, IS_UNIQUE, IS_MANDATORY, DEFAULT_VALUE, DEFAULT_ON_OPERATION, SL_NO) VALUES
    (5601, 56, 'UOM_ID', 'Unit id', 2, 1, 0, 0, NULL, NULL, 1),
    (5602, 56, 'UOM_CODE', 'Unit code', 1, 0, 1, 1, NULL, NULL, 2),
    (5603, 56, 'UOM', 'Unit of measure', 1, 0, 0, 0, NULL, NULL, 3) ON CONFLICT DO NOTHING;
-- The default mail a vendor gets when it asks for its registration code (CVendorManagement.GenerateVendorRegistrationOTP:
-- operation 100 MailOperationList.VendorRegistration, sub-operation 1, content type 1; CMail.NotifyVendorRegistration)
INSERT INTO MAIL_DEFAULT_MESSAGE (OPERATION_ID, SUB_OPERATION_ID, CONTENT_TYPE, SUBJECT, MESSAGE) VALUES
    (100, 1, 1, 'Vendor registration', 'A vendor registration was started with this e-mail id. Enter the verification code you were given to set your password and go on with the registration.') ON CONFLICT DO NOTHING;
-- The mail operation of the vendor registration mails (MailOperationList.VendorRegistration 100), sent to the vendor's e-mail id at once
INSERT INTO MAIL_SETTINGS_SYS (OPERATION_ID, OPERATION_NAME, ENABLE_INT_MAIL, ENABLE_EXT_MAIL, IMMEDIATE_EXT_MAIL_REQD) VALUES (100, 'Vendor registration', 1, 1, 1) ON CONFLICT DO NOTHING;
-- The mail the approvers of resubmitted time logs get (CTimeSheet.ReSubmitTimeSheet: operation 138 MailOperationList.TSApproval,
-- sub-operation 1 TimesheetSubOperations.PENDINGMAIL, content type 1; CMail.NotifyTimesheet), saved as an internal mail
INSERT INTO MAIL_DEFAULT_MESSAGE (OPERATION_ID, SUB_OPERATION_ID, CONTENT_TYPE, SUBJECT, MESSAGE) VALUES
    (138, 1, 1, 'Time logs resubmitted for your approval', 'Time logs you approve have been changed and resubmitted. Open your timesheet approvals to review them.') ON CONFLICT DO NOTHING;
INSERT INTO MAIL_SETTINGS_SYS (OPERATION_ID, OPERATION_NAME, ENABLE_INT_MAIL) VALUES (138, 'Timesheet approval', 1) ON CONFLICT DO NOTHING;
-- The mails CDefectManagement.NotifyIssue sends for a submitted issue (operation Mail.Operations.IssueManagement 33,
-- MailOperationList.Dashboard_Issue; sub-operations Issue.MailOperations NotifyIssueApprover 1, NotifyIssueUsers 2; content type 1;
-- CMail.NotifyIssue), saved as internal mails
INSERT INTO MAIL_DEFAULT_MESSAGE (OPERATION_ID, SUB_OPERATION_ID, CONTENT_TYPE, SUBJECT, MESSAGE) VALUES
    (33, 1, 1, 'An issue awaits your approval', 'An issue you approve has been raised. Open the issue list to review and approve it.'),
    (33, 2, 1, 'An issue was raised', 'An issue you are told of has been raised. Open the issue list to see it.') ON CONFLICT DO NOTHING;
INSERT INTO MAIL_SETTINGS_SYS (OPERATION_ID, OPERATION_NAME, ENABLE_INT_MAIL) VALUES (33, 'Issue notification', 1) ON CONFLICT DO NOTHING;
-- The mails CDefectManagement.ProcessIssue sends on a status change (operation 94, MailOperationList.IssueReply; content type 1;
-- CMail.NotifyIssue), as its comments name them: 3 the owners of a closed new issue, 6 the resolve users of an issue sent for completion,
-- 7 the approver, users and owners of an issue completed, closed, cancelled or reopened, 8 the owners of a resolved issue
INSERT INTO MAIL_DEFAULT_MESSAGE (OPERATION_ID, SUB_OPERATION_ID, CONTENT_TYPE, SUBJECT, MESSAGE) VALUES
    (94, 3, 1, 'An issue was closed', 'An issue you own has been closed. Open the issue list to see it.'),
    (94, 6, 1, 'An issue awaits completion', 'An issue you resolve has been sent for completion. Open the issue list to complete it.'),
    (94, 7, 1, 'An issue changed its status', 'An issue you take part in has changed its status. Open the issue list to see it.'),
    (94, 8, 1, 'An issue was resolved', 'An issue you own has been resolved. Open the issue list to see it.') ON CONFLICT DO NOTHING;
INSERT INTO MAIL_SETTINGS_SYS (OPERATION_ID, OPERATION_NAME, ENABLE_INT_MAIL) VALUES (94, 'Issue status change', 1) ON CONFLICT DO NOTHING;
-- The mails CDefectManagement.UpdateNCR sends when an NCR's users change (operation 97, MailOperationList.NCR; content type 1;
-- CMail.NotifyNCR): 2 the newly added notification users, 4 the removed users and the previous approver
INSERT INTO MAIL_DEFAULT_MESSAGE (OPERATION_ID, SUB_OPERATION_ID, CONTENT_TYPE, SUBJECT, MESSAGE) VALUES
    (97, 2, 1, 'You were added to an NCR', 'You have been added to the users told of an NCR. Open the NCR list to see it.'),
    (97, 4, 1, 'You were taken off an NCR', 'You are no longer among the users of an NCR.') ON CONFLICT DO NOTHING;
INSERT INTO MAIL_SETTINGS_SYS (OPERATION_ID, OPERATION_NAME, ENABLE_INT_MAIL) VALUES (97, 'NCR users changed', 1) ON CONFLICT DO NOTHING;
-- The default mail of a released correspondence without a mail template (CDocument.SendCorrespondenceInternalMail:
-- operation 25, sub-operation 1, content type 1; the marker @#$NCS$#@ takes the correspondence's body file), saved for its
-- internal and external recipients and sent to the external ones at once (SendCorrespondenceExternalMail)
INSERT INTO MAIL_DEFAULT_MESSAGE (OPERATION_ID, SUB_OPERATION_ID, CONTENT_TYPE, SUBJECT, MESSAGE) VALUES
    (25, 1, 1, 'Correspondence', 'A correspondence has been sent to you.<br/>@#$NCS$#@') ON CONFLICT DO NOTHING;
INSERT INTO MAIL_SETTINGS_SYS (OPERATION_ID, OPERATION_NAME, ENABLE_INT_MAIL, ENABLE_EXT_MAIL, IMMEDIATE_EXT_MAIL_REQD) VALUES (25, 'Correspondence', 1, 1, 1) ON CONFLICT DO NOTHING;
-- The mail operation of the document-added mail (CDocument.AddDocument, the literal 27, MailOperationList.Document),
-- saved for the users the document's genealogy node notifies on add
INSERT INTO MAIL_SETTINGS_SYS (OPERATION_ID, OPERATION_NAME, ENABLE_INT_MAIL) VALUES (27, 'Document added', 1) ON CONFLICT DO NOTHING;
-- The risk-cause master (master 109) of the master engine: a cause is added, changed and removed through ManageMaster
INSERT INTO MASTER_HEADER (MASTER_ID, MASTER_NAME, TABLE_NAME) SELECT 109, 'Risk causes', 'RISK_CAUSE_MASTER' WHERE NOT EXISTS (SELECT 1 FROM MASTER_HEADER WHERE MASTER_ID = 109);
INSERT INTO MASTER_DTL (PROPERTY_ID, MASTER_ID, FIELD_NAME, PROPERTY_NAME, DATA_TYPE, IS_PRIMARY_KEY, IS_UNIQUE, IS_MANDATORY, DEFAULT_VALUE, DEFAULT_ON_OPERATION, SL_NO) VALUES
    (10901, 109, 'RISK_CAUSE_ID', 'Risk cause id', 2, 1, 0, 0, NULL, NULL, 1),
    (10902, 109, 'RISK_CAUSE_CODE', 'Risk cause code', 1, 0, 1, 1, NULL, NULL, 2) ON CONFLICT DO NOTHING;
-- The revision-series master (master 53: CMaster.ManageRevisionSeriesList checks its right and logs a series under 53): a series header is
-- added through the engine, then ManageRevisionSeriesList adds its revisions
INSERT INTO MASTER_HEADER (MASTER_ID, MASTER_NAME, TABLE_NAME) VALUES (53, 'Revision series', 'REV_SERIES_HDR_MST') ON CONFLICT DO NOTHING;
INSERT INTO MASTER_DTL (PROPERTY_ID, MASTER_ID, FIELD_NAME, PROPERTY_NAME, DATA_TYPE, IS_PRIMARY_KEY, IS_UNIQUE, IS_MANDATORY, DEFAULT_VALUE, DEFAULT_ON_OPERATION, SL_NO) VALUES
    (5301, 53, 'REV_SERIES_ID', 'Revision series id', 2, 1, 0, 0, NULL, NULL, 1),
    (5302, 53, 'REV_SERIES_NAME', 'Revision series', 1, 0, 1, 1, NULL, NULL, 2),
    (5303, 53, 'USE_MINOR', 'Minor revisions', 2, 0, 0, 0, NULL, NULL, 3),
    (5304, 53, 'IS_DOC_SERIES', 'Document series', 2, 0, 0, 0, NULL, NULL, 4) ON CONFLICT DO NOTHING;
-- The default mail a vendor gets when its registration is rejected (CVendorManagement.RejectVendorRegistration:
-- operation 100 MailOperationList.VendorRegistration, sub-operation 5 RejectVendor, content type 1; CMail.NotifyVendorRegistration)
INSERT INTO MAIL_DEFAULT_MESSAGE (OPERATION_ID, SUB_OPERATION_ID, CONTENT_TYPE, SUBJECT, MESSAGE) VALUES
    (100, 5, 1, 'Vendor registration rejected', 'The vendor registration made with this e-mail id was rejected.') ON CONFLICT DO NOTHING;
-- The mail operation of workflow routing mails (CEnumerator.Operations.Route 54, the OPERATION_ID with which CWorkflow.IsWFDocumentFileUploaded
-- and CWorkflow.GetMailDetails save them: the start's assignment, the route and completion mails), saved as internal mails
INSERT INTO MAIL_SETTINGS_SYS (OPERATION_ID, OPERATION_NAME, ENABLE_INT_MAIL) VALUES (54, 'Workflow routing', 1) ON CONFLICT DO NOTHING;
-- The delegation mails (CDelegation: operation 144, MailOperationList.DelegateRequest; content type 1; CMail.NotifyDelegateRequest),
-- as their writers send them: 1 the delegate of a new delegation, 2 the user whose work ADMIN delegated, 3 the delegates of a changed one,
-- 4/6 the delegates and the delegating user of a cancelled one, 5/7 the delegating user of one that ended (4/5 with the status sheet attached)
INSERT INTO MAIL_DEFAULT_MESSAGE (OPERATION_ID, SUB_OPERATION_ID, CONTENT_TYPE, SUBJECT, MESSAGE) VALUES
    (144, 1, 1, 'Work delegated to you', 'A user has delegated work to you for a period. Open the delegation list to see it.'),
    (144, 2, 1, 'Your work was delegated', 'Your work has been delegated to another user for a period. Open the delegation list to see it.'),
    (144, 3, 1, 'A delegation was changed', 'A delegation you take part in has been changed. Open the delegation list to see it.'),
    (144, 4, 1, 'A delegation was cancelled', 'A delegation you take part in has been cancelled. The attached sheet lists the work handed on under it.'),
    (144, 5, 1, 'Your delegation has ended', 'Your delegation has ended. The attached sheet lists the work handed on under it.'),
    (144, 6, 1, 'A delegation was cancelled', 'A delegation you take part in has been cancelled.'),
    (144, 7, 1, 'Your delegation has ended', 'Your delegation has ended.') ON CONFLICT DO NOTHING;
INSERT INTO MAIL_SETTINGS_SYS (OPERATION_ID, OPERATION_NAME, ENABLE_INT_MAIL) VALUES (144, 'Delegation', 1) ON CONFLICT DO NOTHING;
-- The WBS notification event (WorkBreakdownStructure.NotificationEvent.TaskScheduled 1), its fields those of a task (object type 605).
INSERT INTO WBS_NOTIFICATION_EVENTS_MASTER (NOTIFICATION_EVENT_ID, OBJECT_TYPE) VALUES (1, 605) ON CONFLICT DO NOTHING;
-- The mail EnrollWrenchXchange sends the Xchange operator for approval (operation 145 MailOperationList.WrenchXchangeInvite,
-- sub-operation 1 PROC_WRENCHXCHANGE_SENDING, content type 1; CMail.NotifyWrenchXchange), sent to the operator's address at once
INSERT INTO MAIL_DEFAULT_MESSAGE (OPERATION_ID, SUB_OPERATION_ID, CONTENT_TYPE, SUBJECT, MESSAGE) VALUES
    (145, 1, 1, 'Xchange enrolment for approval', 'A system has asked to be enrolled in Xchange. Review its enrolment and approve it.') ON CONFLICT DO NOTHING;
INSERT INTO MAIL_SETTINGS_SYS (OPERATION_ID, OPERATION_NAME, ENABLE_INT_MAIL, ENABLE_EXT_MAIL, IMMEDIATE_EXT_MAIL_REQD) VALUES (145, 'Xchange enrolment', 1, 1, 1) ON CONFLICT DO NOTHING;
-- The mail the participants of a live comment session get when it is created or they are added to it
-- (CDocument.CreateLiveCommentSession and ManageLiveCommentSessionActvites: operation 139, sub-operation 1, content type 1;
-- FrameMailStructure hands it to CMail.NotifyMail), saved as an internal mail
INSERT INTO MAIL_DEFAULT_MESSAGE (OPERATION_ID, SUB_OPERATION_ID, CONTENT_TYPE, SUBJECT, MESSAGE) VALUES
    (139, 1, 1, 'Live comment session', 'You have been invited to a live comment session. Open the session to review its documents and add your comments.') ON CONFLICT DO NOTHING;
INSERT INTO MAIL_SETTINGS_SYS (OPERATION_ID, OPERATION_NAME, ENABLE_INT_MAIL) VALUES (139, 'Live comment session', 1) ON CONFLICT DO NOTHING;
-- The customer master of the master engine (CUSTOMER_MSTR, whose CUSTOMER_CODE CreateProject/UpdateProject check a
-- project's customer against; no other entry writes it; master 172, Objects.Customer): a customer is added through ManageMaster
INSERT INTO MASTER_HEADER (MASTER_ID, MASTER_NAME, TABLE_NAME) VALUES (172, 'Customers', 'CUSTOMER_MSTR') ON CONFLICT DO NOTHING;
INSERT INTO MASTER_DTL (PROPERTY_ID, MASTER_ID, FIELD_NAME, PROPERTY_NAME, DATA_TYPE, IS_PRIMARY_KEY, IS_UNIQUE, IS_MANDATORY, DEFAULT_VALUE, DEFAULT_ON_OPERATION, SL_NO) VALUES
    (17201, 172, 'CUSTOMER_CODE', 'Customer code', 1, 1, 1, 1, NULL, NULL, 1),
    (17202, 172, 'CUSTOMER_NAME', 'Customer name', 1, 0, 0, 0, NULL, NULL, 2) ON CONFLICT DO NOTHING;
-- The lifecycle-status master of the master engine (master 40: CMaster.AdditionalValidateRemoveMaster checks a removal of 40 by the STATUS_ID of
-- LIFECYCLE_STATUS_MASTER): a status is added through ManageMaster, then ManageLifecycle gives it to a project
INSERT INTO MASTER_HEADER (MASTER_ID, MASTER_NAME, TABLE_NAME) VALUES (40, 'Lifecycle statuses', 'LIFECYCLE_STATUS_MASTER') ON CONFLICT DO NOTHING;
INSERT INTO MASTER_DTL (PROPERTY_ID, MASTER_ID, FIELD_NAME, PROPERTY_NAME, DATA_TYPE, IS_PRIMARY_KEY, IS_UNIQUE, IS_MANDATORY, DEFAULT_VALUE, DEFAULT_ON_OPERATION, SL_NO) VALUES
    (4001, 40, 'STATUS_ID', 'Status id', 2, 1, 0, 0, NULL, NULL, 1),
    (4002, 40, 'STATUS_CODE', 'Status code', 1, 0, 1, 1, NULL, NULL, 2),
    (4003, 40, 'STATUS_DESC', 'Description', 1, 0, 0, 0, NULL, NULL, 3),
    (4004, 40, 'STATUS_TYPE', 'Status type', 2, 0, 0, 0, NULL, NULL, 4),
    (4005, 40, 'REV_SERIES_ID', 'Revision series', 2, 0, 0, 0, NULL, NULL, 5),
    (4006, 40, 'USE_EXT_REV_SERIES', 'Use the external revision series', 2, 0, 0, 0, NULL, NULL, 6) ON CONFLICT DO NOTHING;
-- The approval-status and internal-status code masters of the master engine (APPROV_STAT_MSTR by APP_STAT_CODE, of a
-- customer, and INT_STAT_MSTR by INTR_STAT_CODE, which ManageApprovalStatusCode/ManageInternalStatusCode give a project; no entry
-- writes them and no first-commit line numbers their masters: 41 and 42 here)
INSERT INTO MASTER_HEADER (MASTER_ID, MASTER_NAME, TABLE_NAME) VALUES (41, 'Approval status codes', 'APPROV_STAT_MSTR'), (42, 'Internal status codes', 'INT_STAT_MSTR') ON CONFLICT DO NOTHING;
INSERT INTO MASTER_DTL (PROPERTY_ID, MASTER_ID, FIELD_NAME, PROPERTY_NAME, DATA_TYPE, IS_PRIMARY_KEY, IS_UNIQUE, IS_MANDATORY, DEFAULT_VALUE, DEFAULT_ON_OPERATION, SL_NO) VALUES
    (4101, 41, 'APP_STAT_CODE', 'Approval status code', 1, 1, 1, 1, NULL, NULL, 1),
    (4102, 41, 'DESCRIPTION', 'Description', 1, 0, 0, 0, NULL, NULL, 2),
    (4103, 41, 'CUSTOMER', 'Customer', 1, 0, 0, 0, NULL, NULL, 3),
    (4201, 42, 'INTR_STAT_CODE', 'Internal status code', 1, 1, 1, 1, NULL, NULL, 1),
    (4202, 42, 'DESCRIPTION', 'Description', 1, 0, 0, 0, NULL, NULL, 2) ON CONFLICT DO NOTHING;
-- The genealogy root part levels are created under (CreateGenealogy takes a parent and its object type, Objects.PART;
-- nothing creates a root), with the part-level settings a level takes from its parent (DP_LEVEL_PART, GENEALOGY_CONFIG_TABLES: no limits)
INSERT INTO GENEALOGY (GENO_KEY, PARENT_GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, LEVEL_DESCRIPTION, GENEALOGY_STRING) VALUES (3, NULL, 449, 1, 'PARTS', 'Parts', 'PARTS') ON CONFLICT DO NOTHING;
INSERT INTO DP_LEVEL_PART (GENO_KEY) VALUES (3) ON CONFLICT DO NOTHING;
-- the settings of part levels (object type 10, genealogy levels; sub type 449, parts), kept in DP_LEVEL_PART, which ManagePart
-- reads (PART #103 and the level's revision series); a level takes them from its parent (CGenealogy.InheritOrExtendGenealogySettings)
INSERT INTO CONFIG_MSTR (CONFIG_ID, CONFIG_DESCRIPTION, OBJECT_TYPE, OBJECT_SUB_TYPE, CONFIG_TABLE_NAME, CONFIG_FIELD_NAME, CONFIG_DATA_TYPE, DEFAULT_VALUE) VALUES
(4491, 'Revision series of parts', 10, 449, 'DP_LEVEL_PART', 'REVISION_SERIES_ID', 2, NULL),
(4492, 'No spaces in part numbers', 10, 449, 'DP_LEVEL_PART', 'RESTRICT_SPACE_IN_PART_NO', 2, '0'),
(4493, 'Length of part numbers', 10, 449, 'DP_LEVEL_PART', 'PART_NO_LEN', 2, '0'),
(4494, 'Length of part descriptions', 10, 449, 'DP_LEVEL_PART', 'PART_DESC_LEN', 2, '0'),
(4495, 'Length of long part descriptions', 10, 449, 'DP_LEVEL_PART', 'PART_LONG_DESC_LEN', 2, '0') ON CONFLICT DO NOTHING;
-- The part-type master of the master engine (PART_TYPE_MASTER by PART_TYPE_ID and PART_TYPE_CODE, as CUtility.GetTableKeyFields
-- keys it; a part create names its type, PART 69; no entry writes it and no first-commit line numbers its master: 57 here)
INSERT INTO MASTER_HEADER (MASTER_ID, MASTER_NAME, TABLE_NAME) VALUES (57, 'Part types', 'PART_TYPE_MASTER') ON CONFLICT DO NOTHING;
INSERT INTO MASTER_DTL (PROPERTY_ID, MASTER_ID, FIELD_NAME, PROPERTY_NAME, DATA_TYPE, IS_PRIMARY_KEY, IS_UNIQUE, IS_MANDATORY, DEFAULT_VALUE, DEFAULT_ON_OPERATION, SL_NO) VALUES
    (5701, 57, 'PART_TYPE_ID', 'Part type id', 2, 1, 0, 0, NULL, NULL, 1),
    (5702, 57, 'PART_TYPE_CODE', 'Part type code', 1, 0, 1, 1, NULL, NULL, 2),
    (5703, 57, 'PART_TYPE_DESC', 'Part type', 1, 0, 0, 0, NULL, NULL, 3) ON CONFLICT DO NOTHING;
-- The mail operation of the package mails (Mail.MailOperations.Send 3, the OPERATION_ID CPackage.SendPackageMail saves its
-- submit and approval mails under), saved as internal mails
INSERT INTO MAIL_SETTINGS_SYS (OPERATION_ID, OPERATION_NAME, ENABLE_INT_MAIL) VALUES (3, 'Package', 1) ON CONFLICT DO NOTHING;
