-- PostgreSQL schema of the PelvaNix library. Loaded first, then seed.sql.
-- Names are unquoted, so PostgreSQL folds them to lower case and the code's upper-case names match.

-- T-SQL names the given SQL uses ------------------------------------------------------------
CREATE OR REPLACE FUNCTION getdate() RETURNS timestamp LANGUAGE sql STABLE AS $$ SELECT localtimestamp $$;
CREATE OR REPLACE FUNCTION isnull(text, text) RETURNS text LANGUAGE sql IMMUTABLE AS $$ SELECT coalesce($1, $2) $$;
CREATE OR REPLACE FUNCTION isnull(integer, integer) RETURNS integer LANGUAGE sql IMMUTABLE AS $$ SELECT coalesce($1, $2) $$;
CREATE OR REPLACE FUNCTION isnull(bigint, bigint) RETURNS bigint LANGUAGE sql IMMUTABLE AS $$ SELECT coalesce($1, $2) $$;
CREATE OR REPLACE FUNCTION isnull(numeric, numeric) RETURNS numeric LANGUAGE sql IMMUTABLE AS $$ SELECT coalesce($1, $2) $$;
CREATE OR REPLACE FUNCTION isnull(timestamp, timestamp) RETURNS timestamp LANGUAGE sql IMMUTABLE AS $$ SELECT coalesce($1, $2) $$;
CREATE OR REPLACE FUNCTION isnull(date, date) RETURNS date LANGUAGE sql IMMUTABLE AS $$ SELECT coalesce($1, $2) $$;
CREATE OR REPLACE FUNCTION isnull(boolean, boolean) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$ SELECT coalesce($1, $2) $$;
CREATE OR REPLACE FUNCTION len(text) RETURNS integer LANGUAGE sql IMMUTABLE AS $$ SELECT length(rtrim($1)) $$;

-- System configuration (one row) ------------------------------------------------------------
CREATE TABLE SYS_CONFIG (
    SYSTEM_ID          integer PRIMARY KEY,
    NATIVE_SERVER_ID   integer NOT NULL,
    CALENDAR_ID        integer,
    TIME_OUT           integer NOT NULL DEFAULT 30,   -- idle minutes before a session ends
    IS_STRONG_PWD      integer NOT NULL DEFAULT 0
);

-- Servers of the installation ---------------------------------------------------------------
CREATE TABLE SERVER_MST (
    SERVER_ID          integer PRIMARY KEY,
    SERVER_NAME        varchar(100) NOT NULL,
    SERVER_TYPE        integer NOT NULL,
    PARENT_SERVER_ID   integer REFERENCES SERVER_MST (SERVER_ID),
    SERVER_URL         varchar(400)
);

-- Users ---------------------------------------------------------------------------------------
CREATE TABLE USER_MSTR (
    USER_ID            serial PRIMARY KEY,
    LOGIN_NAME         varchar(100) NOT NULL UNIQUE,
    USER_NAME          varchar(200) NOT NULL,
    PASSWORD           varchar(400),
    EMAIL_ADDRESS      varchar(200),
    LANGUAGE           varchar(20),
    USERDISABLED       integer NOT NULL DEFAULT 0,
    IS_DELETED         integer NOT NULL DEFAULT 0,
    VALID_FROM         timestamp,
    VALID_TO           timestamp,
    CREATED_ON         timestamp NOT NULL DEFAULT getdate()
);

-- Sessions: one row per sign-in ------------------------------------------------------------------
CREATE TABLE LOGIN_DETAILS (
    LOGIN_ID           serial PRIMARY KEY,
    LOGIN_NAME         varchar(100) NOT NULL,
    WORKSTATION_ID     varchar(64),
    SERVER_ID          integer REFERENCES SERVER_MST (SERVER_ID),
    LOGIN_TIME         timestamp NOT NULL DEFAULT getdate(),
    LAST_ACCESS_TIME   timestamp NOT NULL DEFAULT getdate(),
    LOGOUT_TIME        timestamp,
    LOGIN_STATUS       integer NOT NULL DEFAULT 1,
    IS_IN_PROCESS      integer NOT NULL DEFAULT 0,
    SAML_TOKEN         varchar(400)
);

-- Licence seats in use: one row per session holding a seat (none are shipped) ---------------------
CREATE TABLE USED_LICENSE (
    LOGIN_ID           integer PRIMARY KEY REFERENCES LOGIN_DETAILS (LOGIN_ID),
    ALLOTTED_ON        timestamp NOT NULL DEFAULT getdate()
);

-- Sign-in (job 1) --------------------------------------------------------------------------------
ALTER TABLE SYS_CONFIG ADD COLUMN DENY_MASKED_IP_LOGIN integer NOT NULL DEFAULT 0;      -- 1: a client must give its address
ALTER TABLE SYS_CONFIG ADD COLUMN PWD_EXPIRY_DAYS integer NOT NULL DEFAULT 0;           -- 0: passwords do not expire
ALTER TABLE SYS_CONFIG ADD COLUMN ALLOW_TERMINATE_USER integer NOT NULL DEFAULT 0;
ALTER TABLE SYS_CONFIG ADD COLUMN ALLOW_LOGIN_WITH_EMAIL integer NOT NULL DEFAULT 0;
ALTER TABLE SYS_CONFIG ADD COLUMN ALLOW_LOGIN_WITH_MOBILE_NO integer NOT NULL DEFAULT 0;
ALTER TABLE SYS_CONFIG ADD COLUMN PRIVACY_POLICY_VERSION integer NOT NULL DEFAULT 1;
ALTER TABLE SYS_CONFIG ADD COLUMN GUEST_USER_LOGIN_NAME varchar(100);
ALTER TABLE SYS_CONFIG ADD COLUMN AUTHENTICATION_MODE integer NOT NULL DEFAULT 0;

ALTER TABLE SERVER_MST ADD COLUMN DISABLED integer NOT NULL DEFAULT 0;

ALTER TABLE USER_MSTR ADD COLUMN TEMP_PASSWORD varchar(400);
ALTER TABLE USER_MSTR ADD COLUMN IS_STRONG_PWD integer NOT NULL DEFAULT 0;
ALTER TABLE USER_MSTR ADD COLUMN PWD_LAST_EDITED_ON timestamp;
ALTER TABLE USER_MSTR ADD COLUMN PRIVACY_POLICY_VERSION integer;                         -- version the user accepted
ALTER TABLE USER_MSTR ADD COLUMN EXT_MAIL_ID varchar(200);
ALTER TABLE USER_MSTR ADD COLUMN MOBILE varchar(40);
ALTER TABLE USER_MSTR ADD COLUMN AUTHENTICATION_MODE integer;                           -- 2: one-time password
ALTER TABLE USER_MSTR ADD COLUMN ORIGIN_ID integer;
ALTER TABLE USER_MSTR ADD COLUMN LAST_LOGIN_ON timestamp;

ALTER TABLE LOGIN_DETAILS ADD COLUMN WORKSTATION_NAME varchar(200);

-- Counters behind the ids GetNextId hands out (one row) ------------------------------------------------
CREATE TABLE SYS_COUNTERS (
    NEXT_TOKEN_ID        integer NOT NULL DEFAULT 0,   -- login ids
    NEXT_USER_LOG_ID     integer NOT NULL DEFAULT 0,
    NEXT_OTP_ID          integer NOT NULL DEFAULT 0,
    NEXT_GUEST_USER_ID   integer NOT NULL DEFAULT 0,
    NEXT_GUEST_LOGIN_ID  integer NOT NULL DEFAULT 0
);

-- Origins (organisations users belong to) ------------------------------------------------------------
CREATE TABLE ORIGIN (
    ORIGIN_ID            integer PRIMARY KEY,
    ORIGIN_NAME          varchar(200) NOT NULL,
    ORIGIN               integer NOT NULL DEFAULT 0,
    AUTHENTICATION_MODE  integer
);

-- Sign-in log: one row per sign-in, closed at sign-out ---------------------------------------------------
CREATE TABLE USER_LOG (
    LOG_ID               integer PRIMARY KEY,
    LOGIN_NAME           varchar(100),
    LOGIN_ON             timestamp,
    LOGOUT_ON            timestamp,
    LOGOUT_TYPE          integer,
    MACHINE_NAME         varchar(200),
    IP_ADDRESS           varchar(64),
    SERVER_ID            integer,
    LOG_TYPE             integer,
    SRV_LOGIN_ID         integer,
    PEAK_USAGE           integer,
    LAST_ACCESS_TIME     timestamp,
    GPS_LATITUDE         numeric(12, 8),
    GPS_LONGITUDE        numeric(12, 8),
    GPS_ALTITUDE         double precision,
    GPS_LOCATION         varchar(400)
);

-- One-time codes of Windows sign-in (GetWindowsLoginOTP) ------------------------------------------------
CREATE TABLE LOGIN_OTP (
    OTP_ID               integer PRIMARY KEY,
    OTP                  varchar(400),
    CREATED_ON           timestamp NOT NULL DEFAULT getdate(),
    CREATED_BY           integer
);

-- One-time passwords (CUtility.GenerateOTP) and each one handed out -------------------------------------
CREATE TABLE WRENCH_OTP (
    OTP_ID               integer PRIMARY KEY,
    AUTHENTICATION_TYPE  integer,
    AUTHENTICATION_ID    varchar(200),
    OTP                  varchar(400),
    OBJECT_TYPE          integer,
    OBJECT_ID            integer,
    OTP_TYPE             integer,
    OTP_COUNTER          integer NOT NULL DEFAULT 1,
    SOURCE_ID            integer,
    REMARKS              varchar(400),
    CREATED_BY           integer,
    CREATED_ON           timestamp NOT NULL DEFAULT getdate(),
    LAST_EDITED_ON       timestamp
);
CREATE TABLE WRENCH_OTP_DTL (
    OTP_DTL_ID           integer PRIMARY KEY,
    OTP_ID               integer NOT NULL,
    OTP                  varchar(400),
    CREATED_ON           timestamp NOT NULL DEFAULT getdate()
);
ALTER TABLE SYS_CONFIG ADD COLUMN MULTI_FACTOR_AUTH_OTP_SOURCE integer NOT NULL DEFAULT 1;   -- 1 e-mail, 3 SMS
ALTER TABLE ORIGIN ADD COLUMN MULTI_FACTOR_AUTH_OTP_SOURCE integer;

-- Licences installed on this installation: concurrent seats and the licensed modules (module and
-- sub-module ids, comma separated) of a server for a period. None ships with the library.
CREATE TABLE LICENSE_DETAILS (
    LICENSE_ID           serial PRIMARY KEY,
    SERVER_ID            integer NOT NULL REFERENCES SERVER_MST (SERVER_ID),
    TOTAL_NO_OF_LICENSE  integer NOT NULL,
    LICENSED_MODULES     varchar(4000),
    START_DATE           timestamp NOT NULL,
    EXPIRY_DATE          timestamp NOT NULL,
    INSTALLED_ON         timestamp NOT NULL DEFAULT getdate()
);

-- Other ways a user authenticates (Windows account) ---------------------------------------------------
CREATE TABLE USER_AUTHENTICATION_DETAILS (
    USER_ID              integer NOT NULL,
    LOGIN_NAME           varchar(100) NOT NULL,
    WINDOWS_USER_NAME    varchar(200),
    DOMAIN_MACID         varchar(200)
);

-- Guest sign-in (object links opened with an access code) --------------------------------------------------
ALTER TABLE SYS_CONFIG ADD COLUMN TIMEOUT_NORMAL_USER integer NOT NULL DEFAULT 30;   -- idle minutes of a guest session
CREATE TABLE GUEST_USER (
    GUEST_USER_ID        integer PRIMARY KEY,
    OBJECT_TYPE          integer NOT NULL,
    OBJECT_ID            integer NOT NULL,
    AUTHENTICATION_ID    varchar(200) NOT NULL,
    PASSWORD             varchar(400),
    CREATED_ON           timestamp NOT NULL DEFAULT getdate()
);
CREATE TABLE GUEST_LOGIN_DETAILS (
    GUEST_LOGIN_ID       integer PRIMARY KEY,
    GUEST_USER_ID        integer NOT NULL,
    LOGIN_ON             timestamp,
    IP_ADDRESS           varchar(64)
);

-- Legacy admin facade (CMaster.103/.104 and src/Components) ----------------------------------------------
CREATE TABLE IF NOT EXISTS COST_CODE_MSTR (
    SL_NO serial PRIMARY KEY, COST_CODE_ID integer, COST_CODE varchar(100), COST_CODE_DESCRIPTION varchar(400), COST_CODE_PARENT_ID integer,
    IS_ACTIVE integer NOT NULL DEFAULT 1, FOR_VRS integer NOT NULL DEFAULT 0, FNA_ID integer, PROCESS_ID integer);
CREATE TABLE IF NOT EXISTS COST_CODE_REVISION (
    REVISION_ID serial PRIMARY KEY, SL_NO integer NOT NULL, COST_CODE_ID integer, COST_CODE varchar(100), COST_CODE_DESCRIPTION varchar(400),
    COST_CODE_PARENT_ID integer, IS_ACTIVE integer, FNA_ID integer, REVISED_ON timestamp NOT NULL DEFAULT getdate());
CREATE TABLE IF NOT EXISTS COST_CODE_ORDER_TYPES (COST_CODE_ID integer NOT NULL, ORDER_TYPE_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS COST_CODE_TRIGGER (TRIGGER_NAME varchar(50) PRIMARY KEY, COST_CODE_ID integer);   -- DIRECT_COST, OTC, FUNCTIONAL_AREA, PSE, ACTIVE
CREATE TABLE IF NOT EXISTS USER_GROUP_MSTR (GROUP_CODE serial PRIMARY KEY, GROUP_NAME varchar(200));
ALTER TABLE USER_GROUP_MSTR ADD COLUMN IF NOT EXISTS GROUP_DESC varchar(400), ADD COLUMN IF NOT EXISTS IS_ACTIVE integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS FNA_ID integer;
CREATE TABLE IF NOT EXISTS USER_GROUP_PRIVILEGE (
    GROUP_CODE integer NOT NULL, PRIVILEGE_ID integer, OPERATION_TYPE varchar(50), ACTION_TYPE varchar(50), IS_MANDATORY integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS USER_GROUP (USER_ID integer NOT NULL, GROUP_CODE integer NOT NULL, IS_PRIMARY integer NOT NULL DEFAULT 0, IS_ADMIN integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS ACTIVITY_USER_RANDR (PROJ_TYPE_ID integer NOT NULL, STAGE_ID integer, GROUP_CODE integer, RESPONSIBILITY varchar(400));
CREATE TABLE IF NOT EXISTS USER_COST_DETAILS (
    USER_ID integer, WF_ID integer, PROJ_TYPE_ID integer, CA_CODE integer, PLANT_ID integer, OTC_CODE integer, FNA_CODE integer, PSE_CODE integer);
CREATE TABLE IF NOT EXISTS FUNCTIONAL_AREA (FNA_ID serial PRIMARY KEY, FNA_NAME varchar(200), IS_ACTIVE integer NOT NULL DEFAULT 1);
CREATE TABLE IF NOT EXISTS FNA_PLANTS (FNA_ID integer NOT NULL, PLANT_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS EMAIL_MSTR (EMAIL_ID serial PRIMARY KEY, EMAIL_SUBJECT varchar(400), EMAIL_BODY text);
CREATE TABLE IF NOT EXISTS CONFIG_KEY_MSTR (CONFIG_ID serial PRIMARY KEY, CONFIG_KEY varchar(100), CONFIG_TYPE varchar(100), VALUE text);   -- KNOWLEDGE_BASE_LINK, SITE_GUIDE; type ACTIVITY_TYPE
CREATE TABLE IF NOT EXISTS CONFIG_CODES (CONFIG_ID integer NOT NULL, CODE varchar(100), VALUE text);
CREATE TABLE IF NOT EXISTS AD_GROUP_AUTHENTICATION (USER_AUTHENTICATION_ID serial PRIMARY KEY, AD_DOMAIN_NAME varchar(200), AD_USER_NAME varchar(200), GROUP_CODE integer);
CREATE TABLE IF NOT EXISTS PLANT_MSTR (PLANT_ID serial PRIMARY KEY, PLANT_CODE varchar(50), PLANT_NAME varchar(200), BRANCH_ID integer, IS_ACTIVE integer NOT NULL DEFAULT 1);
CREATE TABLE IF NOT EXISTS BRANCH_MSTR (BRANCH_ID serial PRIMARY KEY, BRANCH_CODE varchar(50), BRANCH_NAME varchar(200), UNIT_ID integer, IS_ACTIVE integer NOT NULL DEFAULT 1);
CREATE TABLE IF NOT EXISTS UNIT_MSTR (UNIT_ID serial PRIMARY KEY, UNIT_CODE varchar(50), UNIT_NAME varchar(200), IS_ACTIVE integer NOT NULL DEFAULT 1);
CREATE TABLE IF NOT EXISTS USER_PLANTS (USER_ID integer NOT NULL, LOGIN_NAME varchar(100), PLANT_ID integer NOT NULL, IS_DEFAULT integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS SUB_ACTIVITY (
    SUB_ACTIVITY_ID serial PRIMARY KEY, SUB_ACTIVITY_DESCRIPTION varchar(400), PLANT_ID integer, PROJ_TYPE_ID integer, DOC_CATEGORY_ID integer, IS_ACTIVE integer NOT NULL DEFAULT 1);
CREATE TABLE IF NOT EXISTS DISCIPLINE_MSTR (
    DISCPLINE_ID serial PRIMARY KEY, DISCPLINE_CODE varchar(50), DISCPLINE_DESCRIPTION varchar(400), PLANT_ID integer, IS_ACTIVE integer NOT NULL DEFAULT 1);
CREATE TABLE IF NOT EXISTS PROJECT_TYPES (
    ORDER_TYPE_ID serial PRIMARY KEY, ORDER_TYPE_NAME varchar(200), PLANT_ID integer, CA_CODE integer, FNA_ID integer, OTC_ID integer, SOW_ID integer,
    LOB varchar(100), IS_ACTIVE integer NOT NULL DEFAULT 1);
CREATE TABLE IF NOT EXISTS SOW_MSTR (SOW_ID serial PRIMARY KEY, SOW_DESCRIPTION varchar(400), IS_ACTIVE integer NOT NULL DEFAULT 1);
CREATE TABLE IF NOT EXISTS WF_STAGES (
    STAGE_ID serial PRIMARY KEY, WF_ID integer, PLANT_ID integer, PROJ_TYPE_ID integer, STAGE_NAME varchar(200), STAGE_SEQUENCE integer, WF_TEAM_ID integer,
    IS_ACTIVE integer NOT NULL DEFAULT 1);
CREATE TABLE IF NOT EXISTS STAGE_DOCUMENTS (
    DOC_ID serial PRIMARY KEY, WF_ID integer, PROJ_TYPE_ID integer, DOC_TYPE integer, DOC_CAT_ID integer, DOC_STYPE integer, DOC_DISCIPLINE integer, STAGE_ID integer,
    REVISION_NO integer, OPERATION_ID integer, FILE_NAME varchar(400), IS_ADDITIONAL integer NOT NULL DEFAULT 0, UPLOADED_ON timestamp NOT NULL DEFAULT getdate());
CREATE TABLE IF NOT EXISTS MENU_MSTR (MENU_ID serial PRIMARY KEY, PARENT_MENU_ID integer, MENU_NAME varchar(200), MENU_URL varchar(400), SEQUENCE integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS EMAIL_CONFIG (SMTP_SERVER varchar(200), SMTP_PORT integer, SENDER_ADDRESS varchar(200), USER_NAME varchar(200), ENABLE_SSL integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS SMS_CONFIG (PROVIDER_NAME varchar(200), PROVIDER_URL varchar(400), SENDER_ID varchar(50), USER_NAME varchar(200));
ALTER TABLE ORIGIN ADD COLUMN IF NOT EXISTS ORIGIN_TYPE integer, ADD COLUMN IF NOT EXISTS ORIGIN_DESCR_REGIONAL varchar(200), ADD COLUMN IF NOT EXISTS ENTRY_TYPE_ID integer,
    ADD COLUMN IF NOT EXISTS PLANT_ID integer, ADD COLUMN IF NOT EXISTS PARENT_ORIGIN_ID integer, ADD COLUMN IF NOT EXISTS IS_TRANSMITTAL integer NOT NULL DEFAULT 0;
CREATE TABLE IF NOT EXISTS PROJECT_MSTR (
    PROJECT_ID serial PRIMARY KEY, PROJECT_CODE varchar(50), PROJECT_NAME varchar(200), PLANT_ID integer, START_DATE timestamp, END_DATE timestamp, IS_ACTIVE integer NOT NULL DEFAULT 1);
CREATE TABLE IF NOT EXISTS DOC_NUMBER_SENDER (SENDER_ID serial PRIMARY KEY, SENDER_CODE varchar(50), SENDER_NAME varchar(200), PLANT_ID integer);
CREATE TABLE IF NOT EXISTS DOC_NUMBER_SETUP (DOC_NUMBER_SETUP_ID serial PRIMARY KEY, SENDER_ID integer NOT NULL, NUMBER_FORMAT varchar(200), NEXT_NUMBER integer NOT NULL DEFAULT 1);
CREATE TABLE IF NOT EXISTS WF_DESIGN_MSTR (WF_ID serial PRIMARY KEY, WF_NAME varchar(200), FILE_ID integer, ZOOM_PIXEL varchar(50), PLANT_ID integer, PROCESS_ID integer);
CREATE TABLE IF NOT EXISTS WF_DESIGN_STAGES (
    WF_ID integer NOT NULL, STAGE_ID integer, STAGE_NAME varchar(200), STAGE_TYPE integer, ACCEPTED_TEXT varchar(200), REJECTED_TEXT varchar(200), MOREINFO_TEXT varchar(200),
    ALERT_DAYS_AFTER_PLAN_FINISH integer, ALERT_DAYS_BEFORE_PLAN_FINISH integer, RECURRING_ALERT_REQD_AFTER_PLAN_FINISH integer, ALLOW_SINGLE_RES_ONLY integer,
    APPROVAL_OF_PARALLEL_STAGES integer, APPROVAL_OF_STAGE integer, AUTO_ROUTE integer, DEF_MAIL_INTIMATE integer, IS_COND integer, IS_RECEIPT_STAGE integer,
    LEAD_TIME_ALLOT integer, PERCENT_COMP numeric, TRANSMITTAL_NEEDED integer);
CREATE TABLE IF NOT EXISTS WF_DESIGN_LINKS (
    WF_ID integer NOT NULL, LINK_ID integer, LINK_TEXT varchar(200), LINK_TYPE integer, SOURCE_STAGE_ID integer, DESTINATION_STAGE_ID integer, DROP_PERCENTAGE numeric);
CREATE TABLE IF NOT EXISTS WF_DESIGN_SEQ (WF_DESIGN_SEQ_ID serial PRIMARY KEY, WF_ID integer, PLANT_ID integer, SEQ_NAME varchar(200), PREFIX varchar(50), NEXT_NUMBER integer NOT NULL DEFAULT 1);
CREATE TABLE IF NOT EXISTS WF_STAGE_CATEGORY (CATEGORY_CODE serial PRIMARY KEY, CATEGORY_NAME varchar(200), IS_ACTIVE integer NOT NULL DEFAULT 1);
CREATE TABLE IF NOT EXISTS ORIGIN_ACTION (ACTION_LINK_CODE serial PRIMARY KEY, ACTION_CODE integer NOT NULL, ACTION_NAME varchar(200), ORIGIN_ID integer);
CREATE TABLE IF NOT EXISTS WF_TEAM_MSTR (TEAM_SEQ_ID serial PRIMARY KEY, TEAM_NAME varchar(200), PLANT_ID integer);
CREATE TABLE IF NOT EXISTS WF_TEAM_MEMBERS (TEAM_SEQ_ID integer NOT NULL, MEMBER_TYPE varchar(10) NOT NULL, USER_ID integer, GROUP_CODE integer);   -- RES, ESCAL, MAIL
CREATE TABLE IF NOT EXISTS WF_TEAM_ORIGINS (TEAM_SEQ_ID integer NOT NULL, ORIGIN_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS DEFECT_CATEGORY_MASTER (DEFECT_CATEGORY_ID integer PRIMARY KEY, SL_NO integer);
ALTER TABLE DEFECT_CATEGORY_MASTER ADD COLUMN IF NOT EXISTS DEFECT_CATEGORY_CODE varchar(100), ADD COLUMN IF NOT EXISTS CATEGORY_CODE varchar(100),
    ADD COLUMN IF NOT EXISTS CATEGORY_DESCRIPTION varchar(400), ADD COLUMN IF NOT EXISTS CONTRACTOR_RESPONSIBILITY varchar(100), ADD COLUMN IF NOT EXISTS PARENT_CATEGORY_ID integer,
    ADD COLUMN IF NOT EXISTS DEFECT_TYPE integer, ADD COLUMN IF NOT EXISTS IS_OBSOLETE varchar(10), ADD COLUMN IF NOT EXISTS PROCESS_ID integer, ADD COLUMN IF NOT EXISTS CATEGORY_LEVEL integer;
CREATE TABLE IF NOT EXISTS DATA_ENTRY_TYPES (ENTRY_ID serial PRIMARY KEY, ENTRY_NAME varchar(200), IS_ACTIVE integer NOT NULL DEFAULT 1, UPDATED_BY integer, UPDATED_ON timestamp);

-- Recently opened objects of each user (CUtility.ManageRecentList / GetRecentList) ----------------------
ALTER TABLE SYS_CONFIG ADD COLUMN IF NOT EXISTS NUMBER_OF_OPENED_PROJECTS integer NOT NULL DEFAULT 5;   -- length of each list
CREATE TABLE USER_RECENT_LIST (
    RECENT_ID            serial PRIMARY KEY,   -- renewed on each opening, so the highest is the latest
    USER_ID              integer NOT NULL,
    OBJECT_TYPE          integer NOT NULL,
    OBJECT_ID            integer NOT NULL,
    GROUP_TYPE           integer,
    ACCESSED_BY          varchar(100),
    ACCESSED_ON          timestamp NOT NULL DEFAULT getdate(),
    UNIQUE (USER_ID, OBJECT_TYPE, OBJECT_ID)
);

-- Operation log of reports (GW CReports.OperationLogReport) ---------------------------------------------
ALTER TABLE SYS_COUNTERS ADD COLUMN IF NOT EXISTS NEXT_REPORT_ID integer NOT NULL DEFAULT 0;
CREATE TABLE REPORT_OPERATION_LOG (
    REPORT_ID            integer PRIMARY KEY,
    OPERATION_TYPE       integer,
    OBJECT_ID            varchar(100),
    OBJECT_TYPE          integer,
    USER_ID              integer,
    USER_NAME            varchar(200),
    LOG_TIME             timestamp,
    DESCRIPTION          varchar(4000),
    IP_ADDRESS           varchar(64),
    REPORT_NAME          varchar(400)
);

-- Links to share objects (CUtility.ManageLink / GetLinkDetails / GetLinkList) ----------------------------
ALTER TABLE SYS_COUNTERS ADD COLUMN IF NOT EXISTS NEXT_LINK_ID integer NOT NULL DEFAULT 0;
ALTER TABLE SYS_CONFIG ADD COLUMN IF NOT EXISTS AUTO_EXPIRE_TRANS_DISTRIBUTION_LINK integer NOT NULL DEFAULT 1;
ALTER TABLE SERVER_MST ADD COLUMN IF NOT EXISTS INTERNAL_ATOM_URL varchar(400);   -- base URLs of download links
ALTER TABLE SERVER_MST ADD COLUMN IF NOT EXISTS EXTERNAL_ATOM_URL varchar(400);
CREATE TABLE IF NOT EXISTS DOC_INFO (IDOC_ID integer PRIMARY KEY);
ALTER TABLE DOC_INFO ADD COLUMN IF NOT EXISTS FILE_ID integer;
ALTER TABLE DOC_INFO ADD COLUMN IF NOT EXISTS DOC_TYPE integer;
CREATE TABLE LINK_HDR (
    LINK_ID              integer PRIMARY KEY,
    OBJECT_TYPE          integer NOT NULL,
    LINK_DESC            varchar(200),
    EXPIRES_ON           timestamp,
    VERSION_SPECIFIC     integer,
    ALLOW_EXT_ACCESS     integer,
    ENABLE_OTP           integer,
    DIRECT_DOWNLOAD      integer,
    CREATED_BY           varchar(100),
    CREATED_ON           timestamp
);
CREATE TABLE LINK_OBJECTS (
    LINK_ID              integer NOT NULL REFERENCES LINK_HDR (LINK_ID),
    OBJECT_ID            integer NOT NULL,
    INT_REV_NO           integer,
    VERSION_NO           integer
);
CREATE TABLE LINK_OBJECT_DIST_OPTIONS (
    LINK_ID              integer NOT NULL REFERENCES LINK_HDR (LINK_ID),
    DIST_OPTION          integer NOT NULL
);
CREATE TABLE LINK_OBJECT_ATTACHMENTS (
    LINK_ID                integer NOT NULL REFERENCES LINK_HDR (LINK_ID),
    OBJECT_ID              integer NOT NULL,
    ATTACHMENT_OBJECT_TYPE integer,
    ATTACHMENT_OBJECT_ID   integer,
    ATTACHMENT_TYPE        integer
);
CREATE TABLE LINK_ACCESS_DTLS (
    LINK_ACCESS_ID       integer PRIMARY KEY,
    LINK_ID              integer NOT NULL,
    LOGIN_NAME           varchar(100),
    OTP_ID               integer,
    ACCESSED_ON          timestamp
);

-- Control settings: what each setting is and where it is stored (CUtility.SaveControlSettings / GetControlSettings) ---
CREATE TABLE CONFIG_MSTR (
    CONFIG_ID            integer PRIMARY KEY,
    CONFIG_DESCRIPTION   varchar(400) NOT NULL,
    OBJECT_TYPE          integer NOT NULL,          -- the kind of object the setting belongs to
    OBJECT_SUB_TYPE      integer NOT NULL DEFAULT -1,
    CONFIG_TABLE_NAME    varchar(100) NOT NULL,     -- stored in this table's column
    CONFIG_FIELD_NAME    varchar(100) NOT NULL,
    CONFIG_DATA_TYPE     integer NOT NULL,          -- a DBManager.DataTypes value
    CONFIG_TYPE          integer NOT NULL DEFAULT 0, -- 1: saving it is checked against access rights
    IS_LOV               integer NOT NULL DEFAULT 0, -- 1: only the values of CONFIG_LOV
    IS_MANDATORY         varchar(1) NOT NULL DEFAULT '0',
    DEFAULT_VALUE        varchar(400),
    REFERENCE_TABLE      varchar(100),              -- the value is a key of this table
    REFERENCE_FIELD      varchar(100)
);
CREATE TABLE CONFIG_LOV (
    CONFIG_ID            integer NOT NULL REFERENCES CONFIG_MSTR (CONFIG_ID),
    LOV_VALUE            varchar(400) NOT NULL,
    LOV_DESCRIPTION      varchar(400)
);

-- Masters (jobs 8, 9, 12, 14): the counters of CMaster.GetNextId and the log of CMaster.LogOperation.
CREATE TABLE IF NOT EXISTS COUNTERS_MASTER (NEXT_OPERATION_LOG_ID integer NOT NULL DEFAULT 1);
ALTER TABLE COUNTERS_MASTER ADD COLUMN IF NOT EXISTS NEXT_OPERATION_LOG_ID integer NOT NULL DEFAULT 1;
ALTER TABLE COUNTERS_MASTER ADD COLUMN IF NOT EXISTS NEXT_CALENDAR_ID integer NOT NULL DEFAULT 1;
CREATE TABLE IF NOT EXISTS MASTER_OPERATION_LOG (
    OPERATION_LOG_ID     integer PRIMARY KEY,
    OPERATION_TYPE       integer,
    MASTER_ID            integer,
    OBJECT_ID            integer,
    USER_ID              integer,
    LOG_TIME             timestamp,
    DESCRIPTION          varchar(4000),
    IP_ADDRESS           varchar(64)
);

-- Working calendars (job 14). CALENDAR_DETAILS holds one row a day: DAY_STATUS 1 working, 2 holiday (Calendar.Status).
CREATE TABLE CALENDAR_MASTER (
    CALENDAR_ID          integer PRIMARY KEY,
    CALENDAR_NAME        varchar(200) NOT NULL,
    HOURS_DAY            numeric(10, 2),
    HOURS_WEEK           numeric(10, 2),
    HOURS_MONTH          numeric(10, 2),
    WEEK_STARTS_ON       integer,
    WEEK_TYPE            integer
);
CREATE TABLE WEEK_CALENDAR (
    CALENDAR_ID          integer NOT NULL,
    WEEK_ID              integer NOT NULL,                 -- 1 Sunday .. 7 Saturday
    WEEK_YEAR            integer NOT NULL,
    WEEK_NAME            varchar(20),
    DAY_STATUS           integer NOT NULL DEFAULT 1,
    SESSION1_FROM timestamp, SESSION1_TO timestamp, SESSION2_FROM timestamp, SESSION2_TO timestamp,
    SESSION3_FROM timestamp, SESSION3_TO timestamp, SESSION4_FROM timestamp, SESSION4_TO timestamp,
    SESSION5_FROM timestamp, SESSION5_TO timestamp,
    PRIMARY KEY (CALENDAR_ID, WEEK_ID, WEEK_YEAR)
);
CREATE TABLE HOLIDAY_CALENDER (
    HOLIDAY_ID           integer PRIMARY KEY,
    CALENDAR_ID          integer NOT NULL,
    DATE                 timestamp NOT NULL,
    DESCRIPTION          varchar(400)
);
CREATE TABLE CALENDAR_DETAILS (
    CALENDAR_ID          integer NOT NULL,
    CALENDAR_DATE        date NOT NULL,
    DAY_STATUS           integer NOT NULL DEFAULT 1,
    DURATION             numeric(10, 2),
    DAY_START_TIME       timestamp,
    DAY_END_TIME         timestamp,
    PRIMARY KEY (CALENDAR_ID, CALENDAR_DATE)
);
ALTER TABLE USER_MSTR ADD COLUMN IF NOT EXISTS CALENDAR_ID integer;

-- The cost-code tree (job 9); its ids come from the NEXT_COST_ID counter of CCost.GetNextId.
CREATE TABLE IF NOT EXISTS COUNTERS_COST (NEXT_COST_ID integer NOT NULL DEFAULT 1);
ALTER TABLE COUNTERS_COST ADD COLUMN IF NOT EXISTS NEXT_COST_ID integer NOT NULL DEFAULT 1;
CREATE TABLE COST_CODE_MASTER (
    COST_CODE_ID         integer PRIMARY KEY,
    COST_CODE            varchar(100) NOT NULL,
    COST_CODE_DESCRIPTION varchar(400),
    COST_CODE_PARENT_ID  integer REFERENCES COST_CODE_MASTER (COST_CODE_ID),
    COST_CODE_LEVEL      smallint NOT NULL DEFAULT 0,      -- 0 at the root, at most 9
    SL_NO                integer,                          -- order among the children of one parent
    CREATED_USER_ID      integer,
    CREATED_ON           timestamp,
    LAST_EDITED_USER_ID  integer,
    LAST_EDITED_ON       timestamp
);

-- The generic master engine (job 8): a master (MASTER_HEADER) names its table and keeps the counter of its keys; its
-- properties (MASTER_DTL) name the columns, their kind (CEnumerator.DBManager.DataTypes) and rules.
CREATE TABLE MASTER_HEADER (
    MASTER_ID            integer PRIMARY KEY,
    MASTER_NAME          varchar(200) NOT NULL,
    TABLE_NAME           varchar(100) NOT NULL,
    IS_READ_ONLY         integer NOT NULL DEFAULT 0,
    NEXT_ID              integer NOT NULL DEFAULT 1
);
CREATE TABLE MASTER_DTL (
    PROPERTY_ID          integer PRIMARY KEY,
    MASTER_ID            integer NOT NULL REFERENCES MASTER_HEADER (MASTER_ID),
    FIELD_NAME           varchar(100) NOT NULL,
    PROPERTY_NAME        varchar(200) NOT NULL,
    DATA_TYPE            integer NOT NULL,
    IS_PRIMARY_KEY       integer NOT NULL DEFAULT 0,
    IS_UNIQUE            integer NOT NULL DEFAULT 0,
    IS_MANDATORY         integer NOT NULL DEFAULT 0,
    REFERENCE_PROPERTY_ID integer,
    DEFAULT_VALUE        varchar(200),
    DEFAULT_ON_OPERATION integer,                          -- 1 on create, 2 on update, 3 both
    SL_NO                integer
);
-- Sheet sizes (MasterItems.SHEET_SIZE), a list kept through the master engine.
CREATE TABLE DOC_SIZE_MSTR (
    SHT_SIZE             integer PRIMARY KEY,
    SHEET_SIZE           varchar(50) NOT NULL,
    DESCRIPTION          varchar(400),
    CREATED_BY           varchar(100),
    CREATED_ON           timestamp
);

-- Object types (job 12): TYPE_MSTR with its per-operation mail templates; ids from NEXT_TRANS_TYPE_ID of CONFIG_TRANSMITTAL.
CREATE TABLE IF NOT EXISTS CONFIG_TRANSMITTAL (NEXT_TRANS_TYPE_ID integer NOT NULL DEFAULT 1);
ALTER TABLE CONFIG_TRANSMITTAL ADD COLUMN IF NOT EXISTS NEXT_TRANS_TYPE_ID integer NOT NULL DEFAULT 1;
CREATE TABLE IF NOT EXISTS TYPE_MSTR (
    TYPE_ID              integer PRIMARY KEY,
    TYPE_CODE            varchar(100) NOT NULL,
    TYPE_DESC            varchar(400) NOT NULL,
    CATEGORY             integer NOT NULL,                 -- 0, 1 document, 2 file manager (CategoryType)
    TEMPLATE_ID          integer,
    IS_CLIENT_DOC_NO_MANDATORY integer,
    IS_CONVERT_RPT_TO_PDF integer,
    REF_DOC_DET_IN_COVERSHEET integer,
    IS_LCS_MANDATORY     integer,
    DIST_LIST_ID         integer,
    AGING_DAYS           integer,
    SEND_MAILS_IN_BCC    integer,
    ALLOW_MULT_TRANS_FOR_SAME_DOC_REV integer,
    OVRRIDE_DISTRIBUTION_LIST integer,
    AUTOMATIC_LIVE_COMMENTS integer,
    ENABLE_OTP_AUTH_IN_TRANSMITTAL_DIST_LINK integer,
    SRV_ID               integer,
    LAST_EDITED_BY       varchar(100),
    LAST_EDITED_ON       timestamp
);
CREATE TABLE IF NOT EXISTS TYPE_MAIL_TEMP_DTLS (
    TYPE_ID              integer NOT NULL,
    OPERATION_ID         integer NOT NULL,
    MAIL_TMPL_ID         integer NOT NULL
);
-- Documents (jobs 27, 28): revision series, the document settings of a genealogy node.
CREATE TABLE IF NOT EXISTS REV_SERIES_DTL_MSTR (REV_SERIES_ID integer NOT NULL, INTERNAL_REV_NO integer NOT NULL, EXTERNAL_REV_NO varchar(20), PRIMARY KEY (REV_SERIES_ID, INTERNAL_REV_NO));
CREATE TABLE IF NOT EXISTS DP_LEVEL_DOC (GENO_KEY integer PRIMARY KEY);
ALTER TABLE DP_LEVEL_DOC ADD COLUMN IF NOT EXISTS ALLOW_ADD_DUMMY_DOC_NO integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS DOC_ORIGIN_CODE integer,
    ADD COLUMN IF NOT EXISTS GENO_CORRES integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS REVISION_SERIES_ID integer;
CREATE TABLE IF NOT EXISTS CONFIG_DOC (NEXT_DOC_ID integer NOT NULL DEFAULT 0);
ALTER TABLE CONFIG_DOC ADD COLUMN IF NOT EXISTS NEXT_CORR_ID integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS NEXT_FILE_ID integer NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS NEXT_OPERATION_LOG_ID integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS NEXT_BATCH_ID integer NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS NEXT_DOC_ORIGIN_ID integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS NEXT_FILE_UPLOAD_ID integer NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS REV_SERIES_ID integer, ADD COLUMN IF NOT EXISTS ALLOW_DUPLICATE_FILE_NAME integer NOT NULL DEFAULT 1;
ALTER TABLE ORIGIN ADD COLUMN IF NOT EXISTS ORIGIN_CODE varchar(50);
ALTER TABLE DOC_INFO ADD COLUMN IF NOT EXISTS GENO_KEY integer, ADD COLUMN IF NOT EXISTS DOC_NO varchar(200), ADD COLUMN IF NOT EXISTS DOC_DESCRIPTION varchar(2000),
    ADD COLUMN IF NOT EXISTS SHEET_NO varchar(50), ADD COLUMN IF NOT EXISTS NO_OF_SHEETS integer, ADD COLUMN IF NOT EXISTS SHEET_SIZE integer, ADD COLUMN IF NOT EXISTS ORDER_ID integer,
    ADD COLUMN IF NOT EXISTS TEMPLATE_ID integer, ADD COLUMN IF NOT EXISTS REV_SERIES_ID integer, ADD COLUMN IF NOT EXISTS REV_NO_INDEX integer, ADD COLUMN IF NOT EXISTS REV_NO_VALUE varchar(20),
    ADD COLUMN IF NOT EXISTS INT_REV_NO integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS VERSION_NO integer NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS USER_REV_SERIES_ID integer, ADD COLUMN IF NOT EXISTS USER_REV_NO_INDEX integer, ADD COLUMN IF NOT EXISTS USER_REV_NO_VALUE varchar(20),
    ADD COLUMN IF NOT EXISTS USER_REV_NO_STATUS integer, ADD COLUMN IF NOT EXISTS USER_REV_CREATED_ON timestamp, ADD COLUMN IF NOT EXISTS USER_REV_REMARKS varchar(400),
    ADD COLUMN IF NOT EXISTS OVERRIDEN_BY varchar(100), ADD COLUMN IF NOT EXISTS INT_USER_REV_NO integer, ADD COLUMN IF NOT EXISTS LCS_CODE varchar(50), ADD COLUMN IF NOT EXISTS LCS_CODE_EDITED_ON timestamp,
    ADD COLUMN IF NOT EXISTS AUTOCAD_SPACE integer, ADD COLUMN IF NOT EXISTS FILE_COMPOSITION integer, ADD COLUMN IF NOT EXISTS END_OF_LIFE timestamp, ADD COLUMN IF NOT EXISTS DOC_WF_TEAM_ID integer,
    ADD COLUMN IF NOT EXISTS FETCH_MODE integer, ADD COLUMN IF NOT EXISTS FETCH_OPTION integer, ADD COLUMN IF NOT EXISTS CLIENT_DOC_NO varchar(200), ADD COLUMN IF NOT EXISTS VENDOR_DOC_NO varchar(200),
    ADD COLUMN IF NOT EXISTS INT_APPR_STATUS_CODE varchar(50), ADD COLUMN IF NOT EXISTS APR_REQ_CODE varchar(50), ADD COLUMN IF NOT EXISTS EXT_AGENCY_TRN_NO varchar(200), ADD COLUMN IF NOT EXISTS EXT_AGENCY_TRN_RCPT_DATE timestamp,
    ADD COLUMN IF NOT EXISTS IS_DEPENDENT integer, ADD COLUMN IF NOT EXISTS DOC_ORIGIN varchar(50), ADD COLUMN IF NOT EXISTS DOC_ORIGIN_TYPE varchar(50), ADD COLUMN IF NOT EXISTS AREACODE_ID integer,
    ADD COLUMN IF NOT EXISTS SYSTEM_ID integer, ADD COLUMN IF NOT EXISTS DOC_STATUS integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS ASSOCIATION_STATUS integer, ADD COLUMN IF NOT EXISTS IS_PUBLISHED integer,
    ADD COLUMN IF NOT EXISTS IS_CONFIDENTIAL integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS IS_DUMMY_DOC_NO integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS SRV_ID integer,
    ADD COLUMN IF NOT EXISTS CREATED_BY varchar(100), ADD COLUMN IF NOT EXISTS CREATED_ON timestamp, ADD COLUMN IF NOT EXISTS LAST_EDITED_BY varchar(100), ADD COLUMN IF NOT EXISTS LAST_EDITED_ON timestamp,
    ADD COLUMN IF NOT EXISTS FILE_ID_ON_CHECK_IN integer;
CREATE TABLE IF NOT EXISTS FILE_INDEX (FILE_ID integer PRIMARY KEY, VAULT_PATH varchar(1000), PDF_CREATION_STATUS integer NOT NULL DEFAULT 0, LOGIN_NAME varchar(100), TN_STATUS integer NOT NULL DEFAULT 0,
    SERVER_ID integer, DOC_TYPE integer, UPLOAD_STATUS integer, FILE_TYPE varchar(50), ORIGINAL_F_NAME varchar(1000), STATUS integer, REGISTERED_ON timestamp, REGISTERED_BY varchar(100));
CREATE TABLE IF NOT EXISTS CUSTOM_CLASS_CHAR_MSTR (CHAR_ID integer PRIMARY KEY, CHAR_FIELD varchar(200));
CREATE TABLE IF NOT EXISTS CUSTOM_OBJECT_CHAR_LOV_VALUES (OBJECT_TYPE integer NOT NULL, OBJECT_ID integer NOT NULL, OBJECT_REV_NO integer NOT NULL DEFAULT 0, CHAR_ID integer NOT NULL, LOV_ID integer, CHAR_VALUE text);
CREATE TABLE IF NOT EXISTS GENEALOGY (GENO_KEY integer PRIMARY KEY, PARENT_GENO_KEY integer, OBJECT integer NOT NULL DEFAULT 0, GENO_NAME varchar(200));
ALTER TABLE DP_LEVEL_DOC ADD COLUMN IF NOT EXISTS PROJ_MANDATORY integer NOT NULL DEFAULT 0;
CREATE TABLE IF NOT EXISTS WBS_DETAILS (TASK_ID integer);
ALTER TABLE WBS_DETAILS ADD COLUMN IF NOT EXISTS DOC_NO varchar(200), ADD COLUMN IF NOT EXISTS CLIENT_DOC_NO varchar(200), ADD COLUMN IF NOT EXISTS VENDOR_DOC_NO varchar(200);
CREATE TABLE IF NOT EXISTS AUTO_GEN_STATUS (TEMPLATE_ID integer, GENERATED_NO varchar(200), OBJECT_TYPE integer, OBJECT_ID varchar(50), IS_USED varchar(1) NOT NULL DEFAULT '0',
    IS_DELETED varchar(1) NOT NULL DEFAULT '0', WRENCH_GEN_NO varchar(1000), WRENCH_BLOCK_ID varchar(1000));
CREATE TABLE IF NOT EXISTS DOC_OPERATION_LOG (ID integer PRIMARY KEY, OPERATION_TYPE integer, IDOC_ID integer, FILE_ID integer, LOGIN_NAME varchar(100), LOG_TIME timestamp,
    DESCRIPTION varchar(2000), INT_REV_NO integer, VERSION_NO integer, IP_ADDRESS varchar(64));
CREATE TABLE IF NOT EXISTS DP_LEVEL_DOC_NOTIFICATION_RESOURCE_POOL (GENO_KEY integer NOT NULL, USER_ID integer NOT NULL, OPERATION_TYPE integer NOT NULL DEFAULT 1, NOTIFY_ON_ADD integer NOT NULL DEFAULT 0,
    NOTIFY_ON_EDIT integer NOT NULL DEFAULT 0, NOTIFY_ON_DELETE integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS CORRESPONDENCE_EXT_RECIPIENTS (CORR_ID integer NOT NULL, SL_NO integer, RECIPIENTS varchar(400), RECIPIENTS_TYPE integer);
CREATE TABLE IF NOT EXISTS EMAIL_ADDRESS_BOOK_MST (EMAIL_ADDRESS_ID serial PRIMARY KEY, OBJECT_TYPE integer, OBJECT_ID varchar(100), OBJECT_SUB_TYPE integer, EMAIL_ADDRESS varchar(400),
    EMAIL_NAME varchar(200), COMPANY varchar(200), DESIGNATION varchar(200), PHONE varchar(50), SHOW_IN_AUTOSUGGEST integer NOT NULL DEFAULT 1);
ALTER TABLE DOC_INFO ADD COLUMN IF NOT EXISTS APP_STAT_CODE varchar(50), ADD COLUMN IF NOT EXISTS REV_REQ integer, ADD COLUMN IF NOT EXISTS CLIENT_REF varchar(200), ADD COLUMN IF NOT EXISTS RECIVE_BACK_ON timestamp,
    ADD COLUMN IF NOT EXISTS EXPECTED_RCPT_DATE timestamp, ADD COLUMN IF NOT EXISTS PERCENTAGE_COMPLETED_DOC numeric, ADD COLUMN IF NOT EXISTS TRANS_ID integer, ADD COLUMN IF NOT EXISTS NEXT_LCS_CODE varchar(50),
    ADD COLUMN IF NOT EXISTS NEXT_LCS_REV_SER_ID integer, ADD COLUMN IF NOT EXISTS NEXT_USER_REV_NO_VALUE varchar(20), ADD COLUMN IF NOT EXISTS NEXT_USER_REV_NO_INDEX integer,
    ADD COLUMN IF NOT EXISTS NEXT_REV_OVERRIDDEN integer, ADD COLUMN IF NOT EXISTS SHOW_IN_MYDOC integer, ADD COLUMN IF NOT EXISTS USER_REV_COMMENTS varchar(400), ADD COLUMN IF NOT EXISTS REV_REQ_INTERNAL integer,
    ADD COLUMN IF NOT EXISTS FILE_LAST_MODIFIED_ON timestamp, ADD COLUMN IF NOT EXISTS EXPECTED_RECEIVE_BACK_DATE timestamp;
CREATE TABLE IF NOT EXISTS DOC_CORRESPONDENCE (CORR_ID integer PRIMARY KEY, IDOC_ID integer NOT NULL);
ALTER TABLE DOC_CORRESPONDENCE ADD COLUMN IF NOT EXISTS MAIL_FROM varchar(400), ADD COLUMN IF NOT EXISTS MAIL_TO text, ADD COLUMN IF NOT EXISTS MAIL_CC text, ADD COLUMN IF NOT EXISTS MAIL_BCC text,
    ADD COLUMN IF NOT EXISTS MAIL_RECEIPT_DATE timestamp, ADD COLUMN IF NOT EXISTS MAIL_SUBJECT varchar(1000), ADD COLUMN IF NOT EXISTS MAIL_BODY text, ADD COLUMN IF NOT EXISTS MAIL_DIRECTION integer,
    ADD COLUMN IF NOT EXISTS REPLY_REQUIRED integer, ADD COLUMN IF NOT EXISTS IS_CONFIDENTIAL integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS UNIQUE_MAIL_ID integer;
CREATE TABLE IF NOT EXISTS WF_RUN_STAGES (RUN_ID integer NOT NULL, ROUTING_ID integer, ROUTING_SUB_ID integer, STAGE_TYPE integer, IS_EXTERNAL integer NOT NULL DEFAULT 0, RECEIPT_STAGE integer,
    OBJECT_ID integer NOT NULL, OBJECT_TYPE varchar(20) NOT NULL, STATUS integer NOT NULL DEFAULT 0, SENT_TO_STAGE_ID integer, ENFORCE_SEQUENCE_FOR_STAGE_ACTIVATION integer NOT NULL DEFAULT 0,
    APPROVAL_OF_STAGE integer, WF_TEAM_ID integer, LOGIN_NAME varchar(100), IS_ACTIVE integer NOT NULL DEFAULT 1);
ALTER TABLE USER_MSTR ADD COLUMN IF NOT EXISTS ENABLE_PROJ_SECURITY integer NOT NULL DEFAULT 0;
ALTER TABLE CUSTOM_CLASS_CHAR_MSTR ADD COLUMN IF NOT EXISTS DISPLAY_LEVEL integer;
