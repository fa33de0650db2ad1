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

-- Sign-in --------------------------------------------------------------------------------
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
    AUTHENTICATION_MODE  integer NOT NULL DEFAULT 0  -- CMaster.ValidateCreateUser/.ValidateUpdateUser read it unguarded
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
ALTER TABLE SYS_CONFIG ADD COLUMN MULTI_FACTOR_AUTH_OTP_SOURCE integer NOT NULL DEFAULT 0;   -- 0 e-mail, 2 SMS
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

-- Legacy admin facade (CMaster.UpdateDocumentActivities/.SaveWorkFlowTeam and src/Components) ----------------------------------------------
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

-- Masters: the counters of CMaster.GetNextId and the log of CMaster.LogOperation.
CREATE TABLE IF NOT EXISTS COUNTERS_MASTER (NEXT_OPERATION_LOG_ID integer NOT NULL DEFAULT 1);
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

-- Working calendars. CALENDAR_DETAILS holds one row a day: DAY_STATUS 1 working, 0 holiday (Calendar.Status).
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

-- The cost-code tree; its ids come from the NEXT_COST_ID counter of CCost.GetNextId.
CREATE TABLE IF NOT EXISTS COUNTERS_COST (NEXT_COST_ID integer NOT NULL DEFAULT 1);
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

-- The generic master engine: a master (MASTER_HEADER) names its table and keeps the counter of its keys; its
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

-- Object types: TYPE_MSTR with its per-operation mail templates; ids from NEXT_TRANS_TYPE_ID of CONFIG_TRANSMITTAL.
CREATE TABLE IF NOT EXISTS CONFIG_TRANSMITTAL (NEXT_TRANS_TYPE_ID integer NOT NULL DEFAULT 1);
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

-- Users and user groups ----------------------------------------------------------------------
ALTER TABLE SYS_CONFIG ADD COLUMN IF NOT EXISTS AUTHENTICATION_METHOD integer NOT NULL DEFAULT 0;            -- 0: two-factor
ALTER TABLE SYS_CONFIG ADD COLUMN IF NOT EXISTS CAN_OVERRIDE_MULTI_FACTOR_AUTH_OTP_SOURCE integer NOT NULL DEFAULT 0;
ALTER TABLE SYS_CONFIG ADD COLUMN IF NOT EXISTS USER_NAME_DUPLICATION integer;                               -- 1: the same user name may be used twice
ALTER TABLE SYS_CONFIG ADD COLUMN IF NOT EXISTS ENABLE_ORIGIN_WISE_USER_ACCOUNT integer NOT NULL DEFAULT 0;
ALTER TABLE ORIGIN ADD COLUMN IF NOT EXISTS AUTHENTICATION_METHOD integer NOT NULL DEFAULT 0;
ALTER TABLE ORIGIN ADD COLUMN IF NOT EXISTS CAN_OVERRIDE_MULTI_FACTOR_AUTH_OTP_SOURCE integer NOT NULL DEFAULT 0;
ALTER TABLE SYS_COUNTERS ADD COLUMN IF NOT EXISTS NEXT_LOGIN_ID integer NOT NULL DEFAULT 1;   -- user ids (CMaster.GetNextId)
ALTER TABLE SYS_COUNTERS ADD COLUMN IF NOT EXISTS NEXT_GROUP_CODE integer NOT NULL DEFAULT 1; -- user group codes
-- A user's id is written as LOGIN_ID and read as USER_ID: one value under both names.
ALTER TABLE USER_MSTR ADD COLUMN IF NOT EXISTS LOGIN_ID integer;
CREATE OR REPLACE FUNCTION user_mstr_login_id() RETURNS trigger LANGUAGE plpgsql AS $$
BEGIN
    IF NEW.LOGIN_ID IS NOT NULL AND (TG_OP = 'INSERT' OR NEW.LOGIN_ID IS DISTINCT FROM OLD.LOGIN_ID) THEN
        NEW.USER_ID := NEW.LOGIN_ID;
    END IF;
    NEW.LOGIN_ID := NEW.USER_ID;
    RETURN NEW;
END $$;
CREATE TRIGGER USER_MSTR_LOGIN_ID BEFORE INSERT OR UPDATE ON USER_MSTR FOR EACH ROW EXECUTE FUNCTION user_mstr_login_id();
ALTER TABLE USER_MSTR ADD COLUMN IF NOT EXISTS ADD1 varchar(200);
ALTER TABLE USER_MSTR ADD COLUMN IF NOT EXISTS ADD2 varchar(200);
ALTER TABLE USER_MSTR ADD COLUMN IF NOT EXISTS ADD3 varchar(200);
ALTER TABLE USER_MSTR ADD COLUMN IF NOT EXISTS ADD4 varchar(200);
ALTER TABLE USER_MSTR ADD COLUMN IF NOT EXISTS CITY varchar(100);
ALTER TABLE USER_MSTR ADD COLUMN IF NOT EXISTS PIN varchar(20);
ALTER TABLE USER_MSTR ADD COLUMN IF NOT EXISTS COUNTRY_CODE varchar(10);
ALTER TABLE USER_MSTR ADD COLUMN IF NOT EXISTS MOBILE_NO varchar(40);
ALTER TABLE USER_MSTR ADD COLUMN IF NOT EXISTS PHONE varchar(40);
ALTER TABLE USER_MSTR ADD COLUMN IF NOT EXISTS FAX varchar(40);
ALTER TABLE USER_MSTR ADD COLUMN IF NOT EXISTS DESIGNATION varchar(200);
ALTER TABLE USER_MSTR ADD COLUMN IF NOT EXISTS STAFF_CODE varchar(100);
ALTER TABLE USER_MSTR ADD COLUMN IF NOT EXISTS COST_PER_HR numeric(18, 2);
ALTER TABLE USER_MSTR ADD COLUMN IF NOT EXISTS ORIGIN_CODE varchar(100);
ALTER TABLE USER_MSTR ADD COLUMN IF NOT EXISTS DISPLN_CODE varchar(100);
ALTER TABLE USER_MSTR ADD COLUMN IF NOT EXISTS INITIAL varchar(20);
ALTER TABLE USER_MSTR ADD COLUMN IF NOT EXISTS NATIONALITY varchar(100);
ALTER TABLE USER_MSTR ADD COLUMN IF NOT EXISTS IS_VIP_USER integer NOT NULL DEFAULT 0;
ALTER TABLE USER_MSTR ADD COLUMN IF NOT EXISTS IMAGE_FILE_ID integer;
ALTER TABLE USER_MSTR ADD COLUMN IF NOT EXISTS SIGN_FILE_ID integer;
ALTER TABLE USER_MSTR ADD COLUMN IF NOT EXISTS WITH_VALID_FROM timestamp;
ALTER TABLE USER_MSTR ADD COLUMN IF NOT EXISTS SRV_ID integer;
ALTER TABLE USER_MSTR ADD COLUMN IF NOT EXISTS CREATED_BY varchar(100);
ALTER TABLE USER_MSTR ADD COLUMN IF NOT EXISTS LAST_EDITED_BY varchar(100);
ALTER TABLE USER_MSTR ADD COLUMN IF NOT EXISTS LAST_EDITED_ON timestamp;
-- User groups and their members
CREATE TABLE IF NOT EXISTS USERS_IN_GROUP (
    GROUP_CODE           integer NOT NULL,
    USER_ID              integer NOT NULL,
    LOGIN_NAME           varchar(100),
    IS_PRIMARY           integer NOT NULL DEFAULT 0
);
-- Counters of the masters (CMaster.GetNextId), one row
ALTER TABLE COUNTERS_MASTER ADD COLUMN IF NOT EXISTS NEXT_USER_AUTHENTICATION_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_USER_COST_ID integer NOT NULL DEFAULT 1;
-- Custom properties: fields, the classes that group them, the object types/modules a class is linked to, values
CREATE TABLE IF NOT EXISTS CUSTOM_CHAR_MSTR (
    CHAR_ID              integer PRIMARY KEY,
    CHAR_NAME            varchar(200) NOT NULL,
    FIELD_NAME           varchar(100) NOT NULL,
    DATA_TYPE            integer NOT NULL,
    FIELD_SIZE           integer,
    DECIMAL_SIZE         integer NOT NULL DEFAULT 0,
    IS_MANDATORY         integer NOT NULL DEFAULT 0,
    LOV_TYPE             integer,
    DEFAULT_VALUE        varchar(1024),
    TABLE_ID             integer,
    QUERY                text
);
CREATE TABLE IF NOT EXISTS CUSTOM_CLASS_CHAR_MSTR (
    CLASS_ID             integer NOT NULL,
    CHAR_ID              integer NOT NULL,
    IS_OBSOLETE          integer NOT NULL DEFAULT 0,
    MULTIPLE_LOV         integer NOT NULL DEFAULT 0,
    IS_MANDATORY         integer NOT NULL DEFAULT 0,
    INHERIT_ON_REVISE    integer NOT NULL DEFAULT 0
);
CREATE TABLE IF NOT EXISTS CUSTOM_OBJ_TYPE_CLASS_LINK (
    OBJ_TYPE_ID          integer NOT NULL,
    OBJ_TYPE             integer NOT NULL,
    CLASS_ID             integer NOT NULL,
    IS_MODIFIED          integer
);
CREATE TABLE IF NOT EXISTS CUSTOM_PROPERTY_DETAILS (
    OBJECT_TYPE          integer NOT NULL,
    OBJECT_ID            integer NOT NULL,
    INT_REV_NO           integer NOT NULL DEFAULT 0,
    CHAR_ID              integer NOT NULL,
    CHAR_VALUE           varchar(4000),
    LOV_ID               integer
);
ALTER TABLE ORIGIN ADD COLUMN IF NOT EXISTS ORIGIN_CODE varchar(100);
ALTER TABLE SYS_CONFIG ADD COLUMN IF NOT EXISTS PROJECT_SEC_BEHAVIOR integer NOT NULL DEFAULT 0;
ALTER TABLE SYS_CONFIG ADD COLUMN IF NOT EXISTS USE_COMMA_SEPERATD_FOR_NUMERIC_VALUES integer NOT NULL DEFAULT 0;
ALTER TABLE SYS_CONFIG ADD COLUMN IF NOT EXISTS DEFAULT_XREF_GENO_KEY integer;
ALTER TABLE SYS_CONFIG ADD COLUMN IF NOT EXISTS DEFAULT_XREF_SHT_SIZE integer;
-- The personal folder structure cached per user (cleared when a user's groups change)
CREATE TABLE IF NOT EXISTS PERSONAL_FOLDER_USER_CACHE (
    USER_ID              integer NOT NULL,
    FOLDER_ID            integer NOT NULL,
    CREATED_ON           timestamp NOT NULL DEFAULT getdate()
);
-- The control settings of each user
CREATE TABLE IF NOT EXISTS USER_SETTINGS (
    USER_ID                                integer PRIMARY KEY,
    AUTHORIZE_PROJECT_ON_ASSIGN            integer,
    AUTHORIZE_ALL_PROJECTS                 integer,
    USE_COMMA_SEPERATD_FOR_NUMERIC_VALUES  integer,
    DEFAULT_XREF_GENO_KEY                  integer,
    DEFAULT_XREF_SHT_SIZE                  integer
);
-- The custom property values of users (one column per custom field, added when a field is set up)
CREATE TABLE IF NOT EXISTS CUSTOM_USER_CHAR_DETAILS (
    OBJECT_ID            integer NOT NULL,
    INT_REV_NO           integer NOT NULL DEFAULT 0
);

-- Projects (orders): the project row, its team, viewers and settings (CProjects.CreateProject) -----------------
CREATE TABLE ORDER_MASTER (
    ORDER_ID                                         integer PRIMARY KEY,
    ORDER_NO                                         varchar(200) NOT NULL,
    ORDER_DESCRIPTION                                varchar(4000),
    ORDER_SHORT_DESCRIPTION                          varchar(4000),
    REMARKS                                          varchar(4000),
    START_DATE                                       timestamp,
    END_DATE                                         timestamp,
    CUSTOMER                                         varchar(4000),
    SRV_ID                                           integer,
    PROJECT_MANAGER                                  varchar(4000),
    PM_DESIGNATION                                   varchar(4000),
    MAN_HOUR_RATE                                    numeric,
    REV_SERIES_ID                                    integer,
    AGING_DAYS                                       integer,
    MAIL_ID                                          varchar(4000),
    MAIL_GENO_KEY                                    integer,
    PERCENTAGE_COMPLETED_ORDER                       integer,
    MAIL_PASSWORD                                    varchar(4000),
    DELETE_MAILS                                     integer,
    AUTO_FETCH_MAILS                                 integer,
    PROJECT_ENQUIRY                                  integer,
    GENO_KEY                                         integer,
    DOC_REV_SERIES_ID                                integer,
    AGEING_DAYS_HIGH                                 integer,
    AGEING_DAYS_MEDIUM                               integer,
    AGEING_DAYS_LOW                                  integer,
    CALENDAR_ID                                      integer,
    BLOCK_MANUAL_REPLICATION                         integer,
    ORDER_VIEW_ALL_RESOURCES                         integer,
    LAST_EDITED_BY                                   varchar(4000),
    IS_PACKAGE_BASED_PROGRESS                        integer,
    CALC_PROGRESS_BASED_ON                           integer,
    ALLOW_DUPLICATE_FILE_NAME                        integer,
    LAST_EDITED_ON                                   timestamp,
    CUSTOMER_NAME                                    varchar(4000),
    INHERIT_TSHT_CUST_PROP_OBJ                       integer,
    RESTRICT_TIMELOG_FOR_PROJ_RES                    integer,
    COMPLETE_TASK_ON_LINKED_DOC_WF_COMPLETE          integer,
    ALLOW_MULT_DOC_REV                               integer,
    RETAIN_MANUALLY_ADDED_WF_RES                     integer,
    CURRENCY_SYMBOL                                  varchar(4000),
    CAN_EDIT_SCHEDULE_AFTER_APPROVAL                 integer,
    COMPLETE_TASK_ON_PERCENTAGE_COMPLETION           integer,
    LINK_REPLY                                       integer,
    TIME_BOOKING_MODE                                integer,
    ALLOW_TIME_LOG                                   integer,
    APPROVAL_MANDATORY_FOR_MEETING                   integer,
    RESTRICT_EDIT_RECEIVE_BACK_DATE                  integer,
    TIME_BOOKING_LEVEL                               integer,
    DECIMAL_PRECISION                                integer,
    DECIMAL_PRECISION_GENERAL                        integer,
    IS_CONFIDENTIAL                                  integer,
    FETCH_CORRES_AS_DRAFT                            integer,
    BASE_CURRENCY                                    varchar(4000),
    INHERIT_CUSTOM_PROPERTY_TO_LINK_OBJECT           integer,
    SYNCH_INHERITED_CUSTOM_PROPERTY                  integer,
    RISK_ANALYSIS_MODE                               integer,
    MIN_RULE_DATE_AS_SCH_START                       integer,
    PF_FOLDER_ID                                     integer,
    ENABLE_PREVIOUS_ACTUAL_VALUE                     integer,
    ALLOW_VENDOR_TO_CHANGE_MAKE_MODEL                integer,
    BID_INVITATION_MANDATORY                         integer,
    TENDER_RECOMMENDATION_MANDATORY                  integer,
    TENDER_REMINDER_MAIL_REQUIRED                    integer,
    TENDER_REMINDER_MAIL_DAYS                        integer,
    PROJECT_INFORMATION                              varchar(4000),
    BIDDING_INSTRUCTION                              varchar(4000),
    BID_RECEIPT_ACKNOWLEDGEMENT                      varchar(4000),
    BID_SUBMISSION_REPLY_TEMPLATE_ID                 integer,
    TENDER_INVITATION_TEMPLATE_ID                    integer,
    TENDER_PUBLISHING_TEMPLATE_ID                    integer,
    TENDER_REPUBLISHING_TEMPLATE_ID                  integer,
    TENDER_REMINDER_TEMPLATE_ID                      integer,
    TENDER_CLOSURE_TEMPLATE_ID                       integer,
    TENDER_OBSOLETE_TEMPLATE_ID                      integer,
    TENDER_PO_ISSUED_TEMPLATE_ID                     integer,
    ENABLE_PLANNED_PROGRESS_AS_ON                    integer,
    ROLE_MANDATORY_FOR_TIMESHEET                     integer,
    BLOCK_TIMELOG_EXCEED_BOOKED_MAN_HOURS            integer,
    IS_APPROVAL_REQURIED_FOR_OVERTIME                integer,
    TIME_SHEET_OVER_TIME_APPROVER                    varchar(4000),
    AUTO_REFORECAST_RULE_FORECAST_DATE               integer,
    ENABLE_PREFIX_RULESET_NAME_IN_TEMPLATE           integer,
    BLOCK_ACTUAL_PROGRESS_GREATER_THAN_SUBSEQUENT_RULE integer,
    ENABLE_TIMESHEET_LOCKING                         integer,
    LOCKING_INTERVAL_TYPE                            integer,
    LOCKING_INTERVAL_VALUE                           integer,
    ROLLUP_WBS_WEIGHTAGE                             integer,
    UPDATE_RULE_ACTUAL_DATE_AS_FORECAST              integer,
    LINK_TRANSMITAL_TYPE_ONLY_AGAINST_PRIMARY_ROLE   integer,
    XCHANGE_INCOMING_TRANS_TYPE_CODE                 varchar(4000),
    BASE_CURRENCY_RATE_TYPE_ID_FOR_HOUR_RATE         integer,
    FUNCTIONAL_ROLE_RATE_TYPE_ID                     integer,
    GENERIC_SEARCH_RATE_TYPE_ID_FOR_HOUR_RATE        integer,
    MARGIN_PERCENT                                   numeric(18,4),
    FUNCTIONAL_ROLE_HOUR_RATE                        numeric(18,4),
    BASE_CURRENCY_HOUR_RATE                          numeric(18,4),
    GENERIC_SEARCH_HOUR_RATE                         numeric(18,4),
    FUNCTIONAL_CURRENCY                              varchar(4000),
    FUNCTIONAL_CURRENCY_DECIMAL_PRECISION            numeric(18,4),
    OVERWRITE_MAN_HOUR_COST_MANUAL                   integer,
    SOURCE_PROJECT_ID                                integer,
    CREATED_ON                                       timestamp,
    CREATED_BY                                       integer
);
CREATE TABLE ORDER_RESOURCES (
    ORDER_ID                                         integer,
    LOGIN_NAME                                       varchar(4000),
    EDIT_WBS                                         integer,
    EDIT_PROJECT                                     integer,
    TIMESHEET_LEVEL_ID                               integer,
    ASSIGN_ISSUES                                    integer,
    ASSIGN_SNAGS                                     integer,
    ASSIGN_PUNCH_LIST_ITEMS                          integer
);
CREATE TABLE ORDER_VIEW_RESOURCES (
    ORDER_ID                                         integer,
    LOGIN_NAME                                       varchar(4000)
);
CREATE TABLE ORDER_SETTINGS (
    ORDER_ID                                         integer,
    ASSIGN_ISSUE_CREATOR_AS_APPROVER_BY_DEFAULT      integer,
    ASSIGN_SNAG_CREATOR_AS_APPROVER_BY_DEFAULT       integer,
    ASSIGN_QUALITY_CREATOR_AS_APPROVER_BY_DEFAULT    integer,
    ASSIGN_SAFETY_CREATOR_AS_APPROVER_BY_DEFAULT     integer,
    ALLOW_REASSIGN_TO_BE_RECTIFIED_NCR_QUALITY       integer,
    ALLOW_REASSIGN_TO_BE_RECTIFIED_NCR_SAFETY        integer,
    ALLOW_REASSIGN_TO_BE_RECTIFIED_ISSUE             integer,
    ALLOW_REASSIGN_TO_BE_RECTIFIED_SNAG              integer,
    ALLOW_ONLY_ORDER_RES_AS_RECP_ON_DOC_SHARING      integer,
    BLOCK_TIMESHEET_WITHOUT_TASK                     integer,
    TIMESHEET_APPROVAL_LEVEL                         integer,
    BLOCK_TIMESHEET_WITHOUT_RES_BOOKING              integer,
    TIME_ZONE                                        varchar(4000),
    BID_EVAL_OTP_EXPIRY_DUR_MIN                      integer,
    RETAIN_WF_RES_ON_REV                             integer,
    XCHANGE_USE_SOURCE_TRANS_NO                      integer
);
CREATE TABLE ORDER_ENQUIRY_CODE (
    ORDER_ID             integer NOT NULL,
    CUSTOMER             varchar(200)
);
CREATE TABLE ORDER_FOLDER (
    ORDER_ID             integer NOT NULL,
    FOLDER_ID            integer
);
CREATE TABLE DP_LEVEL_PROJECT (
    GENO_KEY                   integer PRIMARY KEY,
    PROJECT_REVISION_SERIES_ID integer,
    TIMESHEET_LEVEL_ID         integer
);
CREATE TABLE CUSTOMER_MSTR (
    CUSTOMER_CODE        varchar(200) PRIMARY KEY,
    CUSTOMER_NAME        varchar(400)
);
CREATE TABLE REV_SERIES_HDR_MST (
    REV_SERIES_ID        integer PRIMARY KEY,
    REV_SERIES_NAME      varchar(200)
);
CREATE TABLE CONFIG_ORDER (
    NEXT_ORDER_ID              integer NOT NULL DEFAULT 1,
    NEXT_OPERATION_LOG_ID      integer NOT NULL DEFAULT 1,
    AUTO_ADD_USER_ROLE         integer NOT NULL DEFAULT 0,
    CALC_PROGRESS_BASED_ON     integer,
    INHERIT_TSHT_CUST_PROP_OBJ integer,
    RISK_ANALYSIS_MODE         integer
);
CREATE TABLE CONFIG_DOC (
    ALLOW_DUPLICATE_FILE_NAME  integer
);
CREATE TABLE CONFIG_WBS (
    AUTO_GEN_WBS               integer,
    AUTO_GEN_ENQ_WBS           integer,
    DEF_GENO_KEY               integer
);
ALTER TABLE SYS_CONFIG ADD COLUMN IF NOT EXISTS CURRENCY_SYMBOL varchar(10);

-- Work breakdown structures (CWorkBreakdownStructure.ManageWBS) ---------------------------------------------
CREATE TABLE WBS_COUNTERS (
    NEXT_WBS_ID                 integer NOT NULL DEFAULT 1,
    NEXT_OPERATION_LOG_ID       integer NOT NULL DEFAULT 1,
    NEXT_BASELINE_ID            integer NOT NULL DEFAULT 1
);
CREATE TABLE WBS_HEADER (
    WBS_ID               integer PRIMARY KEY,
    ORDER_ID             integer,
    STATUS               integer,
    WBS_REVNO            integer,
    TENANT_ID            integer,
    REMARKS              varchar(4000),
    SERVER_ID            integer,
    CREATED_BY           varchar(200),
    CREATED_ON           timestamp,
    LAST_EDITED_BY       varchar(200),
    LAST_EDITED_ON       timestamp
);
CREATE TABLE WBS_USERS (
    WBS_ID               integer NOT NULL,
    LOGIN_NAME           varchar(200) NOT NULL,
    WBS_PERMISSION       integer,
    LAST_EDITED_BY       varchar(200),
    LAST_EDITED_ON       timestamp
);
CREATE TABLE WBS_ACCESS (
    WBS_ID               integer NOT NULL,
    LAST_ACCESS_BY       varchar(200),
    LAST_ACCESS_ON       timestamp
);
CREATE TABLE WBS_OPERATION_LOG (
    OPERATION_ID          integer PRIMARY KEY,
    OPERATION_TYPE        integer,
    OBJECT_TYPE           integer,
    OBJECT_ID             integer,
    LOGIN_NAME            varchar(200),
    LOG_TIME              timestamp,
    DESCRIPTION           varchar(4000),
    REVISION_NO           integer,
    IP_ADDRESS            varchar(64),
    OBJECT_SUB_TYPE       integer,
    OBJECT_SUB_ID         integer,
    OBJECT_SUB_VERSION_NO integer
);
CREATE TABLE ORDER_RES_GROUP (
    ORDER_ID             integer NOT NULL,
    USER_GROUP_ID        integer NOT NULL,
    LOGIN_NAME           varchar(200) NOT NULL
);
ALTER TABLE ORDER_MASTER ADD COLUMN IF NOT EXISTS STATUS integer;
ALTER TABLE WBS_HEADER ADD COLUMN IF NOT EXISTS IS_LOCKED integer;
ALTER TABLE WBS_HEADER ADD COLUMN IF NOT EXISTS LOCKED_BY varchar(200);

-- Tasks of a WBS (CWorkBreakdownStructure.ManageTask) ---------------------------------------------------------
CREATE TABLE WBS_DETAILS (
    TASK_ID                            integer PRIMARY KEY,
    WBS_ID                             integer NOT NULL,
    TASK_NAME                          varchar(4000) NOT NULL,
    GENO_KEY                           integer,
    PARENT_ID                          integer,
    SLNO                               integer,
    TASK_LEVEL                         integer,
    TASK_CODE                          varchar(4000),
    TASK_REVNO                         integer,
    REMARKS                            varchar(4000),
    PRIORITY                           integer,
    IS_MILESTONE                       integer,
    IS_CUST_SCH                        integer,
    IS_SUMMARY                         integer,
    CONTRIBUTION_TO_PROJECT            numeric(18,4),
    OUTSTANDING_DURATION               numeric(18,4),
    CHECKLIST_ID                       integer,
    SYSTEM_ID                          integer,
    AREACODE_ID                        integer,
    STATUS                             integer,
    CAPTURE_WEIGHTAGE_AS               integer,
    WEIGHTAGE                          numeric(18,4),
    BUDGETED_QUANTITY                  numeric(18,4),
    UOM                                varchar(4000),
    CONTRIBUTION_TOWARDS               integer,
    CONVERSION_FACTOR                  numeric(18,4),
    AS_BUILT_QUANTITY                  numeric(18,4),
    PROGRESS_VALUE_TYPE                integer,
    CUST_WEIGHTAGE                     numeric(18,4),
    BUDGETED_COST                      numeric(18,4),
    NEXT_MAND_DATE                     timestamp,
    ALPHA_VALUE                        numeric(18,4),
    BETA_VALUE                         numeric(18,4),
    BETA_DISTRIBUTION_TYPE             integer,
    BETA_INTERVAL                      integer,
    INT_STATUS_CODE                    varchar(4000),
    REV_REQ_INTERNAL                   varchar(4000),
    FORECAST_START_DATE                timestamp,
    FORECAST_FINISH_DATE               timestamp,
    INTR_START_DATE                    timestamp,
    INTR_FINISH_DATE                   timestamp,
    CONSTRAINT_START                   timestamp,
    CONSTRAINT_FINISH                  timestamp,
    CONSTRAINT_CREATED_BY              varchar(4000),
    PLAN_START_DATE                    timestamp,
    PLAN_FINISH_DATE                   timestamp,
    IS_DOCUMENTTASK                    integer,
    DOC_GENO_KEY                       integer,
    SHEET_NO                           varchar(4000),
    CLIENT_DOC_NO                      varchar(4000),
    VENDOR_DOC_NO                      varchar(4000),
    DOC_ORGIN_CODE                     varchar(4000),
    ORGIN_NAME_CODE                    varchar(4000),
    APR_REQ_CODE                       varchar(4000),
    DOC_CREATED_ON                     timestamp,
    LAST_EDITED_BY                     varchar(4000),
    LAST_EDITED_ON                     timestamp,
    CREATED_BY                         varchar(4000),
    CREATED_ON                         timestamp,
    STATUS_UPDATE_METHOD               integer,
    BUDGETED_DURATION                  numeric(18,4),
    FORECAST_DURATION                  numeric(18,4),
    FORECAST_COST                      numeric(18,4),
    FORECAST_QUANTITY                  numeric(18,4),
    ACTUAL_DURATION                    numeric(18,4),
    ACTUAL_COST                        numeric(18,4),
    ACTUAL_QUANTITY                    numeric(18,4),
    WBS_CODE                           varchar(4000),
    PLANNING_MODE                      integer,
    IGNORE_CHILD_SUMMARY_WEIGHTAGE     integer,
    PART_GENO_KEY                      integer,
    SERVER_ID                          integer,
    BOOK_RESOURCE                      integer,
    EDIT_ACTUAL                        integer,
    LOADING_TYPE                       integer,
    WEEK                               integer,
    MONTH_END                          integer,
    DISTRIBUTION_DATE                  timestamp,
    EARLY_START_DATE                   timestamp,
    EARLY_FINISH_DATE                  timestamp,
    EARLY_PERCENT                      numeric(18,4),
    LATE_START_DATE                    timestamp,
    LATE_FINISH_DATE                   timestamp,
    LATE_PERCENT                       numeric(18,4),
    AUTO_SCHEDULE_ENABLED              integer,
    CALENDAR_ID                        integer,
    CONSTRAINT_TYPE                    integer,
    CONSTRAINT_DATE                    timestamp,
    PREDECESSORS                       varchar(4000),
    MSP_TASK_ID                        varchar(4000),
    IS_INACTIVE                        integer,
    TOTAL_FLOAT                        numeric(18,4),
    IS_PROJECTED_PROGRESS              integer,
    FORECAST_DISTRIBUTE_FROM           timestamp,
    ACTIVITY_ID                        integer,
    SUB_ACTIVITY_ID                    integer
);
ALTER TABLE CONFIG_WBS ADD COLUMN IF NOT EXISTS PROJECTED_PROGRESS integer;
ALTER TABLE WBS_DETAILS ADD COLUMN IF NOT EXISTS DOC_NO varchar(400);

-- In-app messages to users (GW CMaster.CreateMessageToUser / GetMessageToUser / UpdateMessageToUserStatus); ids from NEXT_MESSAGE_ID.
ALTER TABLE SYS_COUNTERS ADD COLUMN IF NOT EXISTS NEXT_MESSAGE_ID integer NOT NULL DEFAULT 0;
CREATE TABLE IF NOT EXISTS MESSAGE_QUEUE (
    MESSAGE_ID           integer PRIMARY KEY,
    LOGIN_NAME           varchar(100) NOT NULL,            -- the user it is for
    SUBJECT              varchar(400),
    POPUP_MESSAGE        text,
    POPUP_STATUS         integer NOT NULL DEFAULT 0,       -- set by UpdateMessageToUserStatus (e.g. 1 once read)
    DISPLAY_MODE         integer,
    SENT_BY              varchar(100),
    SENT_ON              timestamp,
    SENT_TO_USER_ID      integer,
    SENT_BY_USER_ID      integer
);

-- Meetings (GW CMeeting.ManageMeeting create, GetMeetingDetails); ids from COUNTERS_MEETING (CMeeting.GetNextId).
CREATE TABLE IF NOT EXISTS COUNTERS_MEETING (NEXT_MEETING_ID integer NOT NULL DEFAULT 1);
ALTER TABLE COUNTERS_MEETING ADD COLUMN IF NOT EXISTS NEXT_OPERATION_LOG_ID integer NOT NULL DEFAULT 1;
ALTER TABLE COUNTERS_MEETING ADD COLUMN IF NOT EXISTS NEXT_MEETING_EXT_USER_ID integer NOT NULL DEFAULT 1;
ALTER TABLE COUNTERS_MEETING ADD COLUMN IF NOT EXISTS NEXT_MEETING_AGENDA_ID integer NOT NULL DEFAULT 1;
CREATE TABLE IF NOT EXISTS CONFIG_MOM (MEETING_TYPE_IS_MANDATORY integer NOT NULL DEFAULT 0);   -- one row: 1 when a meeting needs a meeting type
CREATE TABLE IF NOT EXISTS MEETING_HEADER (
    MEETING_ID           integer PRIMARY KEY,
    MEETING_REF_NO       varchar(100) NOT NULL,
    SUBJECT              varchar(400),
    START_TIME           timestamp,
    END_TIME             timestamp,
    ORDER_ID             integer,
    ADDL_DETAILS         text,
    STATUS               integer,                          -- Meeting.Statuses
    VENUE                varchar(400),
    CLOSE_ON_ALL_ITEM_CLOSE integer,
    MEETING_ACCESS_TYPE  integer,                          -- 1 hybrid, 2 internal, 3 private
    MEETING_TYPE_ID      integer,
    CREATED_ON           timestamp,
    CREATED_BY           varchar(100),
    LAST_EDITED_ON       timestamp,
    LAST_EDITED_BY       varchar(100)
);
CREATE TABLE IF NOT EXISTS MEETING_USERS (
    MEETING_ID           integer NOT NULL,
    LOGIN_NAME           varchar(100) NOT NULL,
    USER_TYPE            integer,                          -- Meeting.MeetingUser (1 organizer)
    COMMENTS             varchar(4000),
    BOARD_ID             integer,
    STATUS               integer,                          -- Meeting.MeetingUserInvitationStatus
    ACKNOWLEDGE_ON       timestamp,
    CREATED_ON           timestamp,
    CREATED_BY           varchar(100)
);
CREATE TABLE IF NOT EXISTS MEETING_OPERATION_LOG (
    ID                   integer PRIMARY KEY,
    OPERATION_TYPE       integer,
    OBJECT_ID            integer,
    OBJECT_TYPE          integer,
    LOGIN_NAME           varchar(100),
    LOG_TIME             timestamp,
    DESCRIPTION          varchar(4000)
);

-- Custom screens (CUICustomization.ManageCustomUI create, GetUIDetails); ids from COUNTERS_UI (CUICustomization.GetNextId).
CREATE TABLE IF NOT EXISTS COUNTERS_UI (NEXT_UI_ID integer NOT NULL DEFAULT 1);
ALTER TABLE COUNTERS_UI ADD COLUMN IF NOT EXISTS NEXT_UI_OBJECT_LINK_ID integer NOT NULL DEFAULT 1;
CREATE TABLE IF NOT EXISTS UI_MASTER (
    UI_ID                integer PRIMARY KEY,
    UI_DESCRIPTION       varchar(400),
    PARENT_UI_ID         integer,                          -- the screen it was customised from
    UI_TYPE              integer,                          -- UICustomization.UITypes (1 page)
    OBJECT_TYPE          integer,
    OBJECT_SUB_TYPE      integer,
    UI_CATEGORY          integer,                          -- UICustomization.Category
    SYSTEM_UI_ID         integer,
    UI_ACCESSIBILITY     integer,                          -- 1 global, 2 user, 3 user for several objects
    UI_SOURCE            integer,
    STATUS               integer,
    CREATED_BY           integer,                          -- user id
    CREATED_ON           timestamp
);
CREATE TABLE IF NOT EXISTS UI_OBJECT_LINKS (
    UI_OBJECT_LINK_ID    integer PRIMARY KEY,
    UI_ID                integer,
    OBJECT_ID            integer,
    OBJECT_TYPE          integer,
    PARENT_UI_OBJECT_LINK_ID integer,
    INHERITED_FROM       integer,
    PRIORITY             integer,                          -- UICustomization.Priority
    IS_DEFAULT           integer,
    STATUS               integer
);

-- Distribution lists: the list (OBJECT_TYPE 1 master, 2 personal; DL_TYPE 1 default, 2 manual), its internal users,
-- user groups and external contacts of the address book; ids from NEXT_DIST_LIST_ID of SYS_COUNTERS.
ALTER TABLE SYS_COUNTERS ADD COLUMN IF NOT EXISTS NEXT_DIST_LIST_ID integer NOT NULL DEFAULT 0;
CREATE TABLE IF NOT EXISTS DISTRIBUTION_LIST (
    DL_ID                integer PRIMARY KEY,
    DL_CODE              varchar(100),
    DL_DESC              varchar(400),
    OBJECT_TYPE          integer NOT NULL,
    OBJECT_ID            integer,
    DL_TYPE              integer NOT NULL DEFAULT 0,
    DL_CATEGORY          integer
);
CREATE TABLE IF NOT EXISTS DISTRIBUTION_LIST_USERS (
    DIST_LIST_ID         integer NOT NULL,
    USER_ID              integer NOT NULL,
    LOGIN_NAME           varchar(100),
    USER_TYPE            integer NOT NULL DEFAULT 0,       -- 0 to, 1 cc
    SL_NO                integer
);
CREATE TABLE IF NOT EXISTS DISTRIBUTION_LIST_GROUP (
    DIST_LIST_ID         integer NOT NULL,
    GROUP_CODE           integer NOT NULL,
    USER_TYPE            integer NOT NULL DEFAULT 0,
    SL_NO                integer
);
CREATE TABLE IF NOT EXISTS DISTRIBUTION_LIST_USERS_EXTERNAL (
    DL_ID                integer NOT NULL,
    EXTERNAL_USER_ID     integer NOT NULL,                 -- EMAIL_ADDRESS_ID of the address book
    USER_TYPE            integer NOT NULL DEFAULT 0,
    SL_NO                integer
);
CREATE TABLE IF NOT EXISTS EMAIL_ADDRESS_BOOK_MST (
    EMAIL_ADDRESS_ID     integer PRIMARY KEY,
    OBJECT_TYPE          integer,
    OBJECT_ID            varchar(100),
    OBJECT_SUB_TYPE      integer,
    EMAIL_NAME           varchar(200),
    EMAIL_ADDRESS        varchar(200),
    DESIGNATION          varchar(200),
    COMPANY              varchar(200),
    PHONE                varchar(50),
    SHOW_IN_AUTOSUGGEST  integer NOT NULL DEFAULT 1
);

-- Workflow designs and workflow teams: a design (WF_MST, STATUS 1 active) with its stages and links; a team
-- (WF_TEAM_MST) of a design takes a copy of its stages and links and names who acts at each stage.
-- Ids from NEXT_WF_ID / NEXT_TEAM_ID of WF_IDS.
CREATE TABLE IF NOT EXISTS WF_IDS (NEXT_WF_ID integer NOT NULL DEFAULT 1, NEXT_TEAM_ID integer NOT NULL DEFAULT 1);
CREATE TABLE IF NOT EXISTS WF_MST (
    WF_ID                integer PRIMARY KEY,
    WF_NAME              varchar(200) NOT NULL,
    SERVER_ID            integer,
    NEXT_OBJ_ID          integer,
    STATUS               integer NOT NULL DEFAULT 0,
    FILE_ID              integer,
    ZOOM_PIXEL           varchar(50),
    LAST_EDITED_BY       varchar(100),
    LAST_EDITED_ON       timestamp
);
CREATE TABLE IF NOT EXISTS WF_STAGE_DET (
    WF_ID                integer NOT NULL,
    STAGE_ID             integer NOT NULL,
    STAGE_NAME           varchar(200),
    STAGE_TYPE           integer,
    IS_COND              integer,
    RECEIPT_STAGE        integer,
    APPROVAL_OF_STAGE    integer, APPROVAL_OF_PARALLEL_STAGES integer,
    ACCEPTED             varchar(200), REJECTED varchar(200), MOREINFO varchar(200),
    TIME_ALLOT           integer, PERCENT_COMP numeric(10, 2), DEF_MAIL_INTIMATE integer, TRANSMITTAL_NEEDED integer,
    SINGLE_STAGE_CLOSE   integer, AUTO_ROUTE integer,
    ALERT_DAYS_BEFORE_PLAN_FINISH integer, ALERT_DAYS_AFTER_PLAN_FINISH integer, RECURRING_ALERT_REQD_AFTER_PLAN_FINISH integer,
    LAST_EDITED_BY       varchar(100),
    LAST_EDITED_ON       timestamp,
    PRIMARY KEY (WF_ID, STAGE_ID)
);
CREATE TABLE IF NOT EXISTS WF_LINK_DET (
    WF_ID                integer NOT NULL,
    LINK_ID              integer NOT NULL,
    SOURCE_STAGE_ID      integer,
    DESTINATION_STAGE_ID integer,
    LINK_TYPE            integer,
    LINK_TEXT            varchar(200),
    DROP_PCNT            numeric(10, 2),
    LAST_EDITED_BY       varchar(100),
    LAST_EDITED_ON       timestamp,
    PRIMARY KEY (WF_ID, LINK_ID)
);
CREATE TABLE IF NOT EXISTS WF_TEAM_MST (
    WF_TEAM_ID           integer PRIMARY KEY,
    WF_ID                integer NOT NULL,
    WF_TEAM_NAME         varchar(200) NOT NULL,
    STATUS               integer NOT NULL DEFAULT 1,
    SHOW_ONLY_ASSIGNED_ORIGINS integer NOT NULL DEFAULT 0,
    BYPASS_FIRST_STAGE_ON_START integer NOT NULL DEFAULT 0,
    ALL_STAGE_RES_MANDATORY integer NOT NULL DEFAULT 0,
    LAST_EDITED_BY       varchar(100),
    LAST_EDITED_ON       timestamp
);
CREATE TABLE IF NOT EXISTS WF_TEAM_STAGE_DET (LIKE WF_STAGE_DET);
ALTER TABLE WF_TEAM_STAGE_DET ADD COLUMN IF NOT EXISTS WF_TEAM_ID integer NOT NULL, ADD COLUMN IF NOT EXISTS BLOCK_PROGRESS_IF_REF_DOC_REVISED integer,
    ADD COLUMN IF NOT EXISTS FILE_UPLOAD_MANDATORY integer, ADD COLUMN IF NOT EXISTS APP_STAT_CODE_MANDATORY integer,
    ADD COLUMN IF NOT EXISTS FILTER_ESC_MAIL_USR_USING_PRJ integer, ADD COLUMN IF NOT EXISTS FILTER_ESC_MAIL_GRP_USING_PRJ integer;
CREATE TABLE IF NOT EXISTS WF_TEAM_LINK_DET (LIKE WF_LINK_DET);
ALTER TABLE WF_TEAM_LINK_DET ADD COLUMN IF NOT EXISTS WF_TEAM_ID integer NOT NULL;
CREATE TABLE IF NOT EXISTS WF_TEAM_RES_DET (WF_TEAM_ID integer NOT NULL, STAGE_ID integer NOT NULL, LOGIN_NAME varchar(100), USER_ID integer,
    GROUP_CODE integer, SEQUENCE integer, SEND_MAIL integer, LOCK_SEQUENCE integer, LAST_EDITED_BY varchar(100), LAST_EDITED_ON timestamp);
CREATE TABLE IF NOT EXISTS WF_TEAM_CC_RES_DET (WF_TEAM_ID integer NOT NULL, STAGE_ID integer NOT NULL, LOGIN_NAME varchar(100), USER_ID integer,
    LAST_EDITED_BY varchar(100), LAST_EDITED_ON timestamp);
CREATE TABLE IF NOT EXISTS WF_TEAM_STAGE_RES_GROUP (WF_TEAM_ID integer NOT NULL, STAGE_ID integer NOT NULL, GROUP_CODE integer,
    SEQUENCE integer, SEND_MAIL integer, LOCK_SEQUENCE integer, LAST_EDITED_BY varchar(100), LAST_EDITED_ON timestamp);
CREATE TABLE IF NOT EXISTS WF_TEAM_STAGE_CC_RES_GROUP (WF_TEAM_ID integer NOT NULL, STAGE_ID integer NOT NULL, GROUP_CODE integer,
    LAST_EDITED_BY varchar(100), LAST_EDITED_ON timestamp);
CREATE TABLE IF NOT EXISTS WF_TEAM_ESCAL_USER (WF_TEAM_ID integer NOT NULL, STAGE_ID integer NOT NULL, LOGIN_NAME varchar(100), USER_ID integer,
    ESC_DAYS integer, CALENDAR_ID integer, LAST_EDITED_BY varchar(100), LAST_EDITED_ON timestamp);
CREATE TABLE IF NOT EXISTS WF_TEAM_ESCAL_GROUP (WF_TEAM_ID integer NOT NULL, STAGE_ID integer NOT NULL, GROUP_CODE integer,
    ESC_DAYS integer, CALENDAR_ID integer, LAST_EDITED_BY varchar(100), LAST_EDITED_ON timestamp);
CREATE TABLE IF NOT EXISTS WF_TEAM_CUS_MAIL_RES_DET (WF_TEAM_ID integer NOT NULL, STAGE_ID integer NOT NULL, LOGIN_NAME varchar(100), USER_ID integer,
    LAST_EDITED_BY varchar(100), LAST_EDITED_ON timestamp);
CREATE TABLE IF NOT EXISTS WF_TEAM_CUS_MAIL_GROUP_DET (WF_TEAM_ID integer NOT NULL, STAGE_ID integer NOT NULL, GROUP_CODE integer,
    LAST_EDITED_BY varchar(100), LAST_EDITED_ON timestamp);
CREATE TABLE IF NOT EXISTS WF_TEAM_STAGE_ORIGIN_DTLS (WF_TEAM_ID integer NOT NULL, STAGE_ID integer NOT NULL, ORIGIN_ID integer, WF_ORIGIN_TYPE integer, WF_ORIGIN varchar(100));
CREATE TABLE IF NOT EXISTS WF_MODULE_MANGER (WF_TEAM_ID integer NOT NULL, MODULE_ID integer NOT NULL);

-- Custom characteristics: a characteristic names its column FIELD_NAME (CHAR_<id>), its kind DATA_TYPE and
-- LOV_TYPE (CEnumerator.DBManager.DataTypes: 1 integer, 2 decimal, 3 string, 4 date and time), its size and default.

-- Mail: the system mail settings of each mail operation (OPERATION_ID: CMail.ConfigureMailSettings/GetMailSettings call it
-- MAIL_OPERATION_ID, CMail.ProcessInternalMail reads it as OPERATION_ID) ----------------------------------------------
CREATE TABLE MAIL_SETTINGS_SYS (
    OPERATION_ID             integer PRIMARY KEY,
    OPERATION_NAME           varchar(200) NOT NULL,
    MAIL_SUBJECT             varchar(400),
    ENABLE_INT_MAIL          integer NOT NULL DEFAULT 1,
    ENABLE_EXT_MAIL          integer NOT NULL DEFAULT 0,
    IMMEDIATE_EXT_MAIL_REQD  integer NOT NULL DEFAULT 0,
    ENABLE_SMS               integer NOT NULL DEFAULT 0,
    ENABLE_SUBJECT_PREFIX    integer NOT NULL DEFAULT 0,
    ENABLE_LINK_IN_INT_MAIL  integer NOT NULL DEFAULT 0,
    ENABLE_LINK_IN_EXT_MAIL  integer NOT NULL DEFAULT 0
);
ALTER TABLE SYS_CONFIG ADD COLUMN IF NOT EXISTS SUBJECT_PREFIX varchar(100);

-- Mail: the in-app mailbox (CMail.ProcessInternalMail writes it; GetMailList/GetMailDetails read it) ---------------------
CREATE TABLE MAIL_BOX (
    MAIL_ID             integer PRIMARY KEY,
    MAIL_FROM           varchar(100) NOT NULL,
    SUBJECT             varchar(1000),
    MESSAGE             text,
    MESSAGE_FILE_ID     integer,
    MESSAGE_CONTENT_ID  integer,
    DATE_SENT           timestamp NOT NULL DEFAULT getdate(),
    OBJECT_ID           integer,
    OBJECT_TYPE         integer,
    OBJECT_SUB_ID       integer,
    PRIORITY            integer,
    HAS_ATTACHMENT      integer NOT NULL DEFAULT 0,
    POP_STATUS          integer NOT NULL DEFAULT 0,
    OPERATION_ID        integer,
    SUB_OPERATION_ID    integer,
    SERVER_ID           integer,
    EXT_MAIL_PENDING    integer NOT NULL DEFAULT 0
);
CREATE TABLE MAIL_RECIPIENTS (
    MAIL_ID             integer NOT NULL REFERENCES MAIL_BOX (MAIL_ID),
    MAIL_TO             varchar(100) NOT NULL,
    FOLDER_ID           integer,
    MAIL_MODE           integer,
    MAIL_STATUS         integer NOT NULL DEFAULT 0,
    NOTIFICATION_STATUS integer NOT NULL DEFAULT 0,
    EXT_MAIL_PENDING    integer NOT NULL DEFAULT 0,
    SL_NO               integer
);
CREATE TABLE MAIL_RECIPIENTS_EXTERNAL (
    MAIL_ID             integer NOT NULL REFERENCES MAIL_BOX (MAIL_ID),
    EXTERNAL_EMAIL_ID   varchar(400) NOT NULL,
    MAIL_MODE           integer,
    MAIL_STATUS         integer NOT NULL DEFAULT 0,
    REMARKS             varchar(2000),
    EXT_MAIL_PENDING    integer NOT NULL DEFAULT 0,
    SL_NO               integer
);
CREATE TABLE MAIL_ATTACHMENTS (
    MAIL_ID             integer NOT NULL REFERENCES MAIL_BOX (MAIL_ID),
    IDOC_ID             integer,
    REV_NO              varchar(20),
    WRENCH_DOC          integer NOT NULL DEFAULT 1
);

-- Genealogy: the classification tree (CGenealogy) ------------------------------------------------------------------------
CREATE TABLE GENEALOGY (
    GENO_KEY            integer PRIMARY KEY,
    PARENT_GENO_KEY     integer REFERENCES GENEALOGY (GENO_KEY),
    OBJECT              integer NOT NULL,
    LEVEL_NUMBER        integer NOT NULL DEFAULT 0,
    LEVEL_CODE          varchar(100) NOT NULL,
    LEVEL_DESCRIPTION   varchar(400),
    DISP_ORDER          integer,
    ACCESS_TYPE         integer,
    CREATED_ON          timestamp NOT NULL DEFAULT getdate()
);
ALTER TABLE SYS_COUNTERS ADD COLUMN IF NOT EXISTS NEXT_GENO_KEY integer NOT NULL DEFAULT 0;

-- Personal folders (CPersonalFolder) -----------------------------------------------------------------------------------
CREATE TABLE PERSONAL_FOLDER (
    FOLDER_ID           integer PRIMARY KEY,
    PARENT_FOLDER_ID    integer,
    FOLDER_NAME         varchar(300) NOT NULL,
    FOLDER_STRING       varchar(4000),
    LEVEL_NUMBER        integer,
    OBJECT_TYPE         integer,
    OBJECT_SUB_TYPE     integer NOT NULL DEFAULT -1,
    VIEW_MODE           integer,
    RULE_EXTERNAL       text,
    RULE_INTERNAL       text,
    SYS_CRITERIA_ID     integer,
    CUST_CRITERIA_ID    integer,
    COUNT_REQURIED      integer NOT NULL DEFAULT 0,
    BULK_OPERATION_ID   integer,
    CREATED_ON          timestamp,
    CREATED_USER_ID     integer,
    LAST_EDITED_ON      timestamp,
    LAST_EDITED_USER_ID integer
);
CREATE TABLE PERSONAL_FOLDER_PUBLISH (
    FOLDER_ID           integer NOT NULL REFERENCES PERSONAL_FOLDER (FOLDER_ID),
    OBJECT_TYPE         integer NOT NULL,
    OBJECT_ID           integer NOT NULL,
    CAN_MANAGE          integer NOT NULL DEFAULT 0
);
ALTER TABLE SYS_COUNTERS ADD COLUMN IF NOT EXISTS NEXT_PERSONAL_FOLDER integer NOT NULL DEFAULT 0;
CREATE TABLE PERSONAL_FOLDER_SYS_CRITERIA (
    SYS_CRITERIA_ID     integer PRIMARY KEY,
    OBJECT_TYPE         integer NOT NULL,
    SYS_CRITERIA_NAME   varchar(200) NOT NULL,
    IS_VISIBLE          integer NOT NULL DEFAULT 1
);
ALTER TABLE SYS_CONFIG ADD COLUMN IF NOT EXISTS ALLOW_INTERNAL_MAIL integer NOT NULL DEFAULT 1;
ALTER TABLE SYS_CONFIG ADD COLUMN IF NOT EXISTS ALLOW_EXTERNAL_MAIL integer NOT NULL DEFAULT 1;
CREATE TABLE IF NOT EXISTS CONFIG_MAIL (NEXT_MAIL_ID integer NOT NULL DEFAULT 0);
ALTER TABLE CONFIG_MAIL ADD COLUMN IF NOT EXISTS NEXT_EXT_MAIL_LOG_ID integer NOT NULL DEFAULT 0;
ALTER TABLE CONFIG_MAIL ADD COLUMN IF NOT EXISTS NEXT_FETCH_MAIL_LOG_ID integer NOT NULL DEFAULT 0;
ALTER TABLE USER_MSTR ADD COLUMN IF NOT EXISTS ALLOW_EXTERNAL_MAIL integer NOT NULL DEFAULT 1;
ALTER TABLE USER_MSTR ADD COLUMN IF NOT EXISTS DENY_EXT_MAIL integer NOT NULL DEFAULT 0;
CREATE TABLE USER_MAIL_SETTINGS (
    OPERATION_ID             integer NOT NULL,
    LOGIN_NAME               varchar(100) NOT NULL,
    USER_ID                  integer,
    ENABLE_INT_MAIL          integer NOT NULL DEFAULT 1,
    ENABLE_EXT_MAIL          integer NOT NULL DEFAULT 0,
    IMMEDIATE_EXT_MAIL_REQD  integer NOT NULL DEFAULT 0,
    PRIMARY KEY (OPERATION_ID, LOGIN_NAME)
);
CREATE TABLE MAIL_FOLDER_RULES (
    LOGIN_NAME          varchar(100) NOT NULL,
    FROM_LOGIN_NAME     varchar(100) NOT NULL,
    FOLDER_ID           integer NOT NULL,
    PRIMARY KEY (LOGIN_NAME, FROM_LOGIN_NAME)
);
ALTER TABLE MAIL_BOX ADD COLUMN IF NOT EXISTS THREAD_ID integer;

-- Orders (projects) the licensed modules work on: risk registers, snags, budget line items.

-- Risk registers: RISK_REGISTER, one per order; ids from COUNTERS_RISK (CRiskManagement.GetNextId, RiskCounter).
CREATE TABLE IF NOT EXISTS COUNTERS_RISK (NEXT_RISK_ID integer NOT NULL DEFAULT 1);
ALTER TABLE COUNTERS_RISK ADD COLUMN IF NOT EXISTS NEXT_OPERATION_LOG_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_RISK_ACTION_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NEXT_RISK_CATEGORY_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_RISK_CAUSE_ANALYSIS_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NEXT_RISK_CONSEQUENCE_ANALYSIS_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_RISK_CONSEQUENCE_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NEXT_RISK_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_RISK_REGISTER_RESPONSE_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NEXT_RISK_REGISTER_OPERATION_LOG_ID integer NOT NULL DEFAULT 1;
CREATE TABLE IF NOT EXISTS RISK_REGISTER (
    RISK_REGISTER_ID     integer PRIMARY KEY,
    ORDER_ID             integer NOT NULL,
    RISK_REGISTER_REF_NO varchar(100) NOT NULL,
    RISK_REGISTER_REMARKS varchar(4000),
    RISK_REGISTER_STATUS varchar(10),
    COMPLETED_BY         integer,
    COMPLETED_ON         timestamp,
    CREATED_BY           integer,
    CREATED_ON           timestamp,
    LAST_EDITED_BY       integer,
    LAST_EDITED_ON       timestamp
);
ALTER TABLE ORDER_MASTER ADD COLUMN IF NOT EXISTS ORDER_STATUS integer;   -- 1: closed (no budget line item is added: CCost.ValidateCreateBudgetLineItem)

-- Object security (CSecurity.ManageObjectSecurity grants, CheckDocumentObjectSecurity reads back) -------
ALTER TABLE DOC_INFO ADD COLUMN IF NOT EXISTS GENO_KEY integer;
ALTER TABLE DOC_INFO ADD COLUMN IF NOT EXISTS CREATED_BY varchar(100);
ALTER TABLE DOC_INFO ADD COLUMN IF NOT EXISTS DOC_NO varchar(100);
ALTER TABLE DOC_INFO ADD COLUMN IF NOT EXISTS DOC_STATUS integer;
ALTER TABLE DOC_INFO ADD COLUMN IF NOT EXISTS ORDER_ID integer;
ALTER TABLE USER_MSTR ADD COLUMN IF NOT EXISTS ENABLE_PROJ_SECURITY integer NOT NULL DEFAULT 0;
CREATE TABLE IF NOT EXISTS OBJECT_USER_SECURITY (        -- one row per object and user: the rights (1 allow, 0 deny) of GetSecurityAccessFields
    OBJECT_TYPE integer NOT NULL, OBJECT_ID integer NOT NULL, LOGIN_NAME varchar(100) NOT NULL,
    CAN_ADD integer, CAN_ADD_COMMENTS_MARKUPS integer, CAN_ADD_RELATED_FILES integer, CAN_APPROVE_CHANGE integer, CAN_APPROVE_PRINT_REQUEST integer, CAN_APPROVE_SCAN_REQUEST integer, CAN_ASSIGN_CHEKLIST integer, CAN_BYPASS integer, CAN_CANCEL_OTHERS_CHECKOUT integer, CAN_CONVERTTO_PDF integer, CAN_COPY_TRANSREL_WFCOMP integer, CAN_COPY_WIP integer, CAN_DELETE integer, CAN_EDIT_TRANSMITTAL_RELEASED integer, CAN_EDIT_WORKFLOW_COMPLETED integer, CAN_EDIT_WORK_IN_PROGRESS integer, CAN_FLUSH_WORKFLOW integer, CAN_HANDLE_OBSELETE integer, CAN_HANDLE_OLD_REV integer, CAN_HANDLE_PR integer, CAN_HANDLE_SR integer, CAN_MANAGE_SECURITY integer, CAN_OBSOLETE integer, CAN_PRINT_TRANSREL_WFCOMP integer, CAN_PRINT_WIP integer, CAN_RAISE_CHANGE integer, CAN_REASSIGN_ADD integer, CAN_REASSIGN_REMOVE integer, CAN_REASSIGN_RESOURCES integer, CAN_REASSIGN_SELF integer, CAN_REDIRECT integer, CAN_RELEASE integer, CAN_REPLACE_REMOVE_MARKUPS_COMMENTS integer, CAN_REPLACE_REMOVE_RELATED_FILES integer, CAN_REVOKE integer, CAN_SEND_PRINT_REQUEST integer, CAN_SEND_SCAN_REQUEST integer, CAN_STAMP integer, CAN_START_WORKFLOW integer, CAN_UPDATE_APP_STAT_CODE integer, CAN_UPDATE_COMMENT_CODE integer, CAN_UPDATE_INT_APP_STAT_CODE integer, CAN_UPDATE_MULT_CHECKLIST integer, CAN_VIEW_COMMENTS_MARKUPS integer, CAN_VIEW_RELATED_FILES integer, CAN_VIEW_SPECTOR integer, CAN_VIEW_TRANSMITTAL_RELEASED integer, CAN_VIEW_WORKFLOW_COMPLETED integer, CAN_VIEW_WORK_IN_PROGRESS integer,
    IS_MODIFIED integer, CREATED_BY varchar(100), CREATED_ON timestamp, LAST_EDITED_BY varchar(100), LAST_EDITED_ON timestamp,
    PRIMARY KEY (OBJECT_TYPE, OBJECT_ID, LOGIN_NAME)
);
CREATE TABLE IF NOT EXISTS OBJECT_GROUP_SECURITY AS SELECT * FROM OBJECT_USER_SECURITY WITH NO DATA;   -- the same rights per group
ALTER TABLE OBJECT_GROUP_SECURITY DROP COLUMN IF EXISTS LOGIN_NAME;
ALTER TABLE OBJECT_GROUP_SECURITY ADD COLUMN IF NOT EXISTS GROUP_ID integer;

-- Number blocks and the number templates that use them (BLOCK_TYPE/DATA_TYPE hold enum member names).
CREATE TABLE IF NOT EXISTS NGEN_BLOCK_MASTER (
    BLOCK_ID integer PRIMARY KEY, BLOCK_CODE varchar(100) NOT NULL, BLOCK_DESC varchar(400), BLOCK_TYPE varchar(50), LENGTH integer,
    DATA_TYPE varchar(50), DEFAULT_VALUE varchar(400), QUERY text, DATE_FORMAT varchar(50), DISPLAY_ORDER integer,
    LAST_EDITED_BY varchar(100), LAST_EDITED_ON timestamp);
CREATE TABLE IF NOT EXISTS NGEN_TEMPLATE_MASTER (
    TEMPLATE_ID integer PRIMARY KEY, TEMPLATE_CODE varchar(100), TEMPLATE_DESC varchar(400), MODULE_ID integer, NO_OF_BLOCKS integer,
    LAST_EDITED_BY varchar(100), LAST_EDITED_ON timestamp);
CREATE TABLE IF NOT EXISTS NGEN_TEMPLATE_DETAILS (
    TEMPLATE_ID integer NOT NULL, BLOCK_ID integer NOT NULL, POSITION integer, DISPLAY_ORDER integer, SEPERATOR varchar(10), START_NO integer,
    END_NO integer, NEXT_NO integer, IS_INDEPENDENT integer, MAPPING_FIELD varchar(100), REVERSE_MAPPING_FIELD varchar(100),
    DEPENDENT_QUERY text, MODULE_ID integer, LAST_EDITED_BY varchar(100), LAST_EDITED_ON timestamp);
CREATE TABLE IF NOT EXISTS NGEN_BLOCK_LINKS (TEMPLATE_ID integer, BLOCK_ID integer NOT NULL, DEPENDENT_BLOCK_ID integer NOT NULL);

-- Timesheets and time requests. The timesheet code names the discipline code DISPLN_CODE, the legacy
-- discipline master DISCPLINE_CODE: one value under both names.
ALTER TABLE DISCIPLINE_MSTR ADD COLUMN IF NOT EXISTS DISPLN_CODE varchar(50) GENERATED ALWAYS AS (DISCPLINE_CODE) STORED;
CREATE TABLE IF NOT EXISTS CONFIG_TIMESHEET (
    IS_PROJECT_MANDATORY integer NOT NULL DEFAULT 0, BLOCK_OLD_TIMELOG_DAYS integer NOT NULL DEFAULT 0, BLOCK_FUTURE_TIMELOG_DAYS integer NOT NULL DEFAULT 0,
    DISALLOW_NORMAL_HOLIDAY_TIMELOG integer NOT NULL DEFAULT 0, DISALLOW_OVERTIME_HOLIDAY_TIMELOG integer NOT NULL DEFAULT 0,
    ALLOW_USR_CHANGE_DISPL integer NOT NULL DEFAULT 0, SUBMIT_APPROVE_MODE integer NOT NULL DEFAULT 0,
    RESTRICT_TL_MORE_THAN_CALENDER_HRS integer NOT NULL DEFAULT 0, RESTRICT_TL_LESS_THAN_CALENDER_HRS integer NOT NULL DEFAULT 0,
    NEXT_OPERATION_LOG_ID integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS CONFIG_LOOKUP_FIELDS (CONFIG_PARAMETER integer NOT NULL, FIELDS_LIST text);   -- 1: the timesheet's dynamic view fields
CREATE TABLE IF NOT EXISTS TIMESHEET_COUNTERS (NEXT_TIMESHEET_ID integer NOT NULL DEFAULT 0, NEXT_GROUP_ID integer NOT NULL DEFAULT 0, NEXT_TIME_REQUEST_ID integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS TIME_ZONE_MASTER (TIME_ZONE_INT_ID serial PRIMARY KEY, TIME_ZONE_ID varchar(100) NOT NULL, TIME_ZONE_NAME varchar(200));
CREATE TABLE IF NOT EXISTS TSHT_ACTIVITY_MASTER (ACTIVITY_ID serial PRIMARY KEY, ACTIVITY_DESCRIPTION varchar(400) NOT NULL, IS_ACTIVE integer NOT NULL DEFAULT 1);
CREATE TABLE IF NOT EXISTS TSHT_ACTIVITY_DETAILS (SUB_ACTIVITY_ID serial PRIMARY KEY, ACTIVITY_ID integer NOT NULL, SUB_ACTIVITY_DESCRIPTION varchar(400) NOT NULL);
CREATE TABLE IF NOT EXISTS TSHT_ACTIVITY_LIMITS (
    ACTIVITY_ID integer NOT NULL, DISPLN_CODE varchar(50), MODE integer NOT NULL DEFAULT 0, TIMELOG_LIMIT_INTERVAL numeric(9,2),
    TIME_SPAN_FROM timestamp, TIME_SPAN_TO timestamp);
ALTER TABLE ORDER_RESOURCES ADD COLUMN IF NOT EXISTS COST_PER_HOUR numeric(18,2), ADD COLUMN IF NOT EXISTS ALLOW_TIMELOG integer NOT NULL DEFAULT 1;
ALTER TABLE GENEALOGY ADD COLUMN IF NOT EXISTS GENO_NAME varchar(400);
ALTER TABLE CUSTOM_OBJ_TYPE_CLASS_LINK ADD COLUMN IF NOT EXISTS O_C_LINK_ID integer;
ALTER TABLE CONFIG_WBS ADD COLUMN IF NOT EXISTS WBS_LEVEL_DISPLAY_STYLE integer NOT NULL DEFAULT 0;
ALTER TABLE WBS_DETAILS ADD COLUMN IF NOT EXISTS ORDER_ID integer;
CREATE TABLE IF NOT EXISTS TSHT_TIME_LOGS (
    TL_ID integer PRIMARY KEY, TL_DATE timestamp NOT NULL, GROUP_ID integer, STATUS integer, SUBMITTED_ON timestamp, APPROVED_BY varchar(100), APPROVED_ON timestamp,
    LOGIN_NAME varchar(100) NOT NULL, CREATED_BY varchar(100), ACTIVITY_ID integer, ORDER_ID integer, DISCIPLINE_CODE varchar(50), SUB_ACTIVITY_ID integer,
    SUB_ACTIVITY varchar(255), REMARKS text, START_TIME timestamp, END_TIME timestamp, DURATION numeric(9,2), DURATION_BOOKED numeric(9,2), TASK_ID integer,
    IDOC_ID integer, DOC_INT_REV_NO integer, COMPLETION_PERCENT integer, TIME_ZONE integer, BILLABLE varchar(10), IS_OVERTIME integer, TASK_GENO_KEY integer,
    SYSTEM_ID integer, COST_PER_HOUR numeric(18,2), GROUP_CODE integer, REQUEST_ID integer, BOOKING_CODE_ID integer, LAST_EDITED_BY varchar(100), LAST_EDITED_ON timestamp);
CREATE TABLE IF NOT EXISTS TSHT_TIME_LOG_OPERATIONS (
    ID integer PRIMARY KEY, OPERATION_TYPE integer, TL_ID integer NOT NULL, OPERATION_ID integer, PRE_OPERATION_ID integer, SENT_BY varchar(100), SENT_TO varchar(100),
    REMARKS text, SENT_ON timestamp, IP_ADDRESS varchar(100));
-- CreateTimeRequest writes its optional ids as text ('' when not given): those columns are text.
CREATE TABLE IF NOT EXISTS TSHT_REQUEST (
    REQUEST_ID integer PRIMARY KEY, REQUEST_DATE timestamp, REQUEST_TYPE integer, STATUS integer, USER_ID integer NOT NULL, ACTIVITY_ID varchar(20),
    SUB_ACTIVITY_ID varchar(20), ORDER_ID varchar(20), ORIGIN_ID integer, REMARKS text, START_TIME timestamp, END_TIME timestamp, DURATION numeric(9,2),
    TASK_ID varchar(20), PARENT_TASK_ID varchar(20), IDOC_ID varchar(20), DOC_INT_REV_NO varchar(20), TIME_ZONE integer, CREATED_BY integer,
    LAST_EDITED_BY integer, LAST_EDITED_ON timestamp);

-- Object-type security (CSecurity.GetSecurityAccess at Org level, BizLogic 20/15: rights on an object type, no object id) --
CREATE TABLE IF NOT EXISTS ORG_USER_SECURITY (           -- one row per object type and user: the rights (1 allow, 0 deny) of GetSecurityAccessFields
    OBJECT_TYPE integer NOT NULL, LOGIN_NAME varchar(100) NOT NULL,
    CAN_ADD integer, CAN_EDIT integer, CAN_DELETE integer, CAN_VIEW integer,
    CREATED_BY varchar(100), CREATED_ON timestamp, LAST_EDITED_BY varchar(100), LAST_EDITED_ON timestamp,
    PRIMARY KEY (OBJECT_TYPE, LOGIN_NAME)
);
CREATE TABLE IF NOT EXISTS ORG_GROUP_SECURITY (          -- the same rights per group
    OBJECT_TYPE integer NOT NULL, GROUP_ID integer NOT NULL,
    CAN_ADD integer, CAN_EDIT integer, CAN_DELETE integer, CAN_VIEW integer,
    CREATED_BY varchar(100), CREATED_ON timestamp, LAST_EDITED_BY varchar(100), LAST_EDITED_ON timestamp,
    PRIMARY KEY (OBJECT_TYPE, GROUP_ID)
);
-- Documents: revision series, the document settings of a genealogy node.
CREATE TABLE IF NOT EXISTS REV_SERIES_DTL_MSTR (REV_SERIES_ID integer NOT NULL, INTERNAL_REV_NO integer NOT NULL, EXTERNAL_REV_NO varchar(20), PRIMARY KEY (REV_SERIES_ID, INTERNAL_REV_NO));
CREATE TABLE IF NOT EXISTS DP_LEVEL_DOC (GENO_KEY integer PRIMARY KEY);
ALTER TABLE DP_LEVEL_DOC ADD COLUMN IF NOT EXISTS ALLOW_ADD_DUMMY_DOC_NO integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS DOC_ORIGIN_CODE integer,
    ADD COLUMN IF NOT EXISTS GENO_CORRES integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS REVISION_SERIES_ID integer;
ALTER TABLE CONFIG_DOC ADD COLUMN IF NOT EXISTS NEXT_DOC_ID integer NOT NULL DEFAULT 0;
ALTER TABLE CONFIG_DOC ADD COLUMN IF NOT EXISTS NEXT_CORR_ID integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS NEXT_FILE_ID integer NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS NEXT_OPERATION_LOG_ID integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS NEXT_BATCH_ID integer NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS NEXT_DOC_ORIGIN_ID integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS NEXT_FILE_UPLOAD_ID integer NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS REV_SERIES_ID integer, ADD COLUMN IF NOT EXISTS ALLOW_DUPLICATE_FILE_NAME integer NOT NULL DEFAULT 1;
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
ALTER TABLE CUSTOM_CLASS_CHAR_MSTR ADD COLUMN IF NOT EXISTS CHAR_FIELD varchar(200);
CREATE TABLE IF NOT EXISTS CUSTOM_OBJECT_CHAR_LOV_VALUES (OBJECT_TYPE integer NOT NULL, OBJECT_ID integer NOT NULL, OBJECT_REV_NO integer NOT NULL DEFAULT 0, CHAR_ID integer NOT NULL, LOV_ID integer, CHAR_VALUE text);
ALTER TABLE DP_LEVEL_DOC ADD COLUMN IF NOT EXISTS PROJ_MANDATORY integer NOT NULL DEFAULT 0;
-- Whether a node's correspondence keeps to its sender's origin (CDocument.ValidateDocumentProperties, CMaster.GetDistributionListDetails).
ALTER TABLE DP_LEVEL_DOC ADD COLUMN IF NOT EXISTS RESTRICT_CORRES_TO_SAME_ORGIN integer NOT NULL DEFAULT 0;
CREATE TABLE IF NOT EXISTS AUTO_GEN_STATUS (TEMPLATE_ID integer, GENERATED_NO varchar(200), OBJECT_TYPE integer, OBJECT_ID varchar(50), IS_USED varchar(1) NOT NULL DEFAULT '0',
    IS_DELETED varchar(1) NOT NULL DEFAULT '0', WRENCH_GEN_NO varchar(1000), WRENCH_BLOCK_ID varchar(1000));
CREATE TABLE IF NOT EXISTS DOC_OPERATION_LOG (ID integer PRIMARY KEY, OPERATION_TYPE integer, IDOC_ID integer, FILE_ID integer, LOGIN_NAME varchar(100), LOG_TIME timestamp,
    DESCRIPTION varchar(2000), INT_REV_NO integer, VERSION_NO integer, IP_ADDRESS varchar(64));
CREATE TABLE IF NOT EXISTS DP_LEVEL_DOC_NOTIFICATION_RESOURCE_POOL (GENO_KEY integer NOT NULL, USER_ID integer NOT NULL, OPERATION_TYPE integer NOT NULL DEFAULT 1, NOTIFY_ON_ADD integer NOT NULL DEFAULT 0,
    NOTIFY_ON_EDIT integer NOT NULL DEFAULT 0, NOTIFY_ON_DELETE integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS CORRESPONDENCE_EXT_RECIPIENTS (CORR_ID integer NOT NULL, SL_NO integer, RECIPIENTS varchar(400), RECIPIENTS_TYPE integer);
ALTER TABLE DOC_INFO ADD COLUMN IF NOT EXISTS APP_STAT_CODE varchar(50), ADD COLUMN IF NOT EXISTS REV_REQ integer, ADD COLUMN IF NOT EXISTS CLIENT_REF varchar(200), ADD COLUMN IF NOT EXISTS RECIVE_BACK_ON timestamp,
    ADD COLUMN IF NOT EXISTS EXPECTED_RCPT_DATE timestamp, ADD COLUMN IF NOT EXISTS PERCENTAGE_COMPLETED_DOC numeric, ADD COLUMN IF NOT EXISTS TRANS_ID integer, ADD COLUMN IF NOT EXISTS NEXT_LCS_CODE varchar(50),
    ADD COLUMN IF NOT EXISTS NEXT_LCS_REV_SER_ID integer, ADD COLUMN IF NOT EXISTS NEXT_USER_REV_NO_VALUE varchar(20), ADD COLUMN IF NOT EXISTS NEXT_USER_REV_NO_INDEX integer,
    ADD COLUMN IF NOT EXISTS NEXT_REV_OVERRIDDEN integer, ADD COLUMN IF NOT EXISTS SHOW_IN_MYDOC integer, ADD COLUMN IF NOT EXISTS USER_REV_COMMENTS varchar(400), ADD COLUMN IF NOT EXISTS REV_REQ_INTERNAL integer,
    ADD COLUMN IF NOT EXISTS FILE_LAST_MODIFIED_ON timestamp, ADD COLUMN IF NOT EXISTS EXPECTED_RECEIVE_BACK_DATE timestamp;
CREATE TABLE IF NOT EXISTS DOC_CORRESPONDENCE (CORR_ID integer PRIMARY KEY, IDOC_ID integer NOT NULL);
-- UNIQUE_MAIL_ID: the mail server's id of a fetched mail is text (CMail writes it as VARCHAR); a correspondence registered by hand has none ('').
ALTER TABLE DOC_CORRESPONDENCE ADD COLUMN IF NOT EXISTS MAIL_FROM varchar(400), ADD COLUMN IF NOT EXISTS MAIL_TO text, ADD COLUMN IF NOT EXISTS MAIL_CC text, ADD COLUMN IF NOT EXISTS MAIL_BCC text,
    ADD COLUMN IF NOT EXISTS MAIL_RECEIPT_DATE timestamp, ADD COLUMN IF NOT EXISTS MAIL_SUBJECT varchar(1000), ADD COLUMN IF NOT EXISTS MAIL_BODY text, ADD COLUMN IF NOT EXISTS MAIL_DIRECTION integer,
    ADD COLUMN IF NOT EXISTS REPLY_REQUIRED integer, ADD COLUMN IF NOT EXISTS IS_CONFIDENTIAL integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS UNIQUE_MAIL_ID varchar(400);
CREATE TABLE IF NOT EXISTS WF_RUN_STAGES (RUN_ID integer NOT NULL, ROUTING_ID integer, ROUTING_SUB_ID integer, STAGE_TYPE integer, IS_EXTERNAL integer NOT NULL DEFAULT 0, RECEIPT_STAGE integer,
    OBJECT_ID integer NOT NULL, OBJECT_TYPE varchar(20) NOT NULL, STATUS integer NOT NULL DEFAULT 0, SENT_TO_STAGE_ID integer, ENFORCE_SEQUENCE_FOR_STAGE_ACTIVATION integer NOT NULL DEFAULT 0,
    APPROVAL_OF_STAGE integer, WF_TEAM_ID integer, LOGIN_NAME varchar(100), IS_ACTIVE integer NOT NULL DEFAULT 1);
ALTER TABLE CUSTOM_CLASS_CHAR_MSTR ADD COLUMN IF NOT EXISTS DISPLAY_LEVEL integer;
ALTER TABLE FILE_INDEX ADD COLUMN IF NOT EXISTS VAULT_TYPE integer NOT NULL DEFAULT 0;
ALTER TABLE DP_LEVEL_DOC ADD COLUMN IF NOT EXISTS ALLOW_MULT_DOC_REV integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS ENABLE_WRENCH_DRIVE integer NOT NULL DEFAULT 0;
CREATE TABLE IF NOT EXISTS CUSTOM_OBJECT_TYPE_CHAR_LINK (OBJECT_TYPE integer NOT NULL, OBJECT_ID integer NOT NULL, CHAR_ID integer NOT NULL);
ALTER TABLE CUSTOM_OBJECT_TYPE_CHAR_LINK ADD COLUMN IF NOT EXISTS FIELD_NAME varchar(200), ADD COLUMN IF NOT EXISTS CHAR_NAME varchar(200), ADD COLUMN IF NOT EXISTS IS_MANDATORY integer NOT NULL DEFAULT 0;
ALTER TABLE GENEALOGY ADD COLUMN IF NOT EXISTS GENEALOGY_STRING varchar(4000);
-- Parts: the part master, its plants, the per-genealogy number rules, types, units and the operation log
ALTER TABLE SYS_COUNTERS ADD COLUMN IF NOT EXISTS NEXT_PART_ID integer NOT NULL DEFAULT 0;
ALTER TABLE SYS_COUNTERS ADD COLUMN IF NOT EXISTS NEXT_PART_DOC_ID integer NOT NULL DEFAULT 0;
ALTER TABLE SYS_COUNTERS ADD COLUMN IF NOT EXISTS NEXT_PART_PLANT_ID integer NOT NULL DEFAULT 0;
ALTER TABLE SYS_COUNTERS ADD COLUMN IF NOT EXISTS NEXT_LOG_OPERATION_ID integer NOT NULL DEFAULT 0;
CREATE TABLE IF NOT EXISTS PART_MASTER (
    PART_ID integer PRIMARY KEY, PART_NO varchar(100) NOT NULL, PART_DESC varchar(400), PART_LONG_DESC varchar(4000),
    GENO_KEY integer, REV_SERIES_ID integer, INT_REV_NO integer NOT NULL DEFAULT 0, REV_NO_INDEX integer, UOM_ID integer,
    SOURCE_ID integer, PART_TYPE_ID integer, PART_STATUS integer NOT NULL DEFAULT 0, APPROVAL_MODE integer NOT NULL DEFAULT 0,
    IS_CONFIGURABLE integer, IS_APPROVAL_REQD integer, IS_CIR_REF_REQD integer, IS_ASSEMBLY integer, WORK_FLOW_TEAM_ID integer,
    END_OF_LIFE timestamp, VALID_FROM timestamp, CLBTR_PART_NO varchar(100), MANUFACTURER_PART_NO varchar(100), COST numeric(18,4),
    CURRENCY varchar(20), IMAGE_FILE_ID integer, SHAPE_ID integer, DIM_VALUE_1 numeric(18,4), DIM_VALUE_2 numeric(18,4),
    DIM_VALUE_3 numeric(18,4), DIM_VALUE_4 numeric(18,4), DIM_VALUE_5 numeric(18,4), DIM_VALUE_6 numeric(18,4), DIM_VALUE_7 numeric(18,4),
    DIM_VALUE_8 numeric(18,4), DIM_VALUE_9 numeric(18,4), PERCENT_COMPLETED numeric(9,2), UNIT_WEIGHT numeric(18,4), WEIGHT_UOM_ID integer,
    SIZE_DIMENSIONS varchar(400), SRV_ID integer, PLANT_ID integer, CREATED_BY varchar(100), CREATED_ON timestamp,
    LAST_EDITED_BY varchar(100), LAST_EDITED_ON timestamp);
CREATE TABLE IF NOT EXISTS PART_PLANTS (PART_PLANT_ID integer PRIMARY KEY, PART_ID integer NOT NULL, PLANT_ID integer NOT NULL, ERP_STATUS varchar(50));
CREATE TABLE IF NOT EXISTS DP_LEVEL_PART (GENO_KEY integer PRIMARY KEY, REVISION_SERIES_ID integer, RESTRICT_SPACE_IN_PART_NO integer NOT NULL DEFAULT 0,
    PART_NO_LEN integer NOT NULL DEFAULT 0, PART_DESC_LEN integer NOT NULL DEFAULT 0, PART_LONG_DESC_LEN integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS PART_TYPE_MASTER (PART_TYPE_ID integer PRIMARY KEY, PART_TYPE_DESC varchar(200));
CREATE TABLE IF NOT EXISTS UOM_MSTR (UOM_ID integer PRIMARY KEY, UOM_CODE varchar(50), UOM_DESC varchar(200));
-- UOM is the unit's name under the first commit's name (CUtility.GetTableKeyFields reads it beside UOM_CODE).
ALTER TABLE UOM_MSTR ADD COLUMN IF NOT EXISTS UOM varchar(200);
CREATE TABLE IF NOT EXISTS PART_OPERATION_LOG (LOG_OPERATION_ID integer PRIMARY KEY, OPERATION_TYPE integer, OBJECT_ID integer, LOGIN_NAME varchar(100),
    LOG_TIME timestamp, DESCRIPTION varchar(4000), INT_REV_NO integer, IP_ADDRESS varchar(100));
CREATE OR REPLACE VIEW PLANT_MASTER AS SELECT * FROM PLANT_MSTR;
CREATE TABLE IF NOT EXISTS PART_DOCUMENTS (PART_ID integer NOT NULL, IDOC_ID integer NOT NULL, INT_REV_NO_DOC integer, LINK_TYPE integer, LAST_EDITED_BY varchar(100), LAST_EDITED_ON timestamp);
CREATE TABLE IF NOT EXISTS PART_RELATED_ITEMS (PART_ID integer NOT NULL, RELATED_PART_ID integer NOT NULL, RELATION_TYPE integer, LAST_EDITED_BY varchar(100), LAST_EDITED_ON timestamp);
CREATE TABLE IF NOT EXISTS PART_SOURCE_VENDOR_DETAILS (PART_ID integer NOT NULL, VENDOR_ID integer NOT NULL, PRIORITY integer, VENDOR_REMARKS varchar(4000));
CREATE TABLE IF NOT EXISTS PART_UOM_CONV_FACTOR (PART_ID integer NOT NULL, CON_ID integer, CON_TYPE integer, CON_UOM_ID integer, CON_FACT numeric(18,6));
CREATE TABLE IF NOT EXISTS PART_ORDER (PART_ID integer NOT NULL, INT_REV_NO integer NOT NULL DEFAULT 0, ORDER_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS ORDER_GENO_AGEING_DAYS (ORDER_ID integer NOT NULL, GENO_KEY integer NOT NULL, AGEING_DAYS_LOW integer, AGEING_DAYS_MEDIUM integer, AGEING_DAYS_HIGH integer);
-- Transmittal types set up for a project (CProjects.ManageTranstype / ManageGroupWiseTransmittalTypeForProject)
CREATE TABLE IF NOT EXISTS ORDER_TRANSMITTAL_TYPES (ORDER_ID integer NOT NULL, TRANS_TYPE_CODE varchar(50) NOT NULL, GROUP_CODE integer, NUM_TEMPLATE_ID integer, AGING_DAYS integer);

-- Rules of tasks (CWorkBreakdownStructure.CreateTaskRule, GetWBSTaskRuleList) -----------------------------------
CREATE TABLE WBS_TASK_RULES (
    WBS_TASK_RULE_ID     integer PRIMARY KEY,
    TASK_ID              integer NOT NULL,
    TASK_REV_NO          integer NOT NULL DEFAULT 0,
    RULE_ID              integer,
    RULE_TYPE            integer,
    RULE_DESCRIPTION     varchar(4000),
    PLAN_START_DATE      timestamp,
    PLAN_FINISH_DATE     timestamp,
    ACT_START_DATE       timestamp,
    ACT_FINISH_DATE      timestamp
);
-- Where the key of a master engine record is used (RemoveMaster refuses to remove a record still used there).
CREATE TABLE IF NOT EXISTS MASTER_USAGE (
    MASTER_ID integer NOT NULL, USAGE_TABLE_NAME varchar(100) NOT NULL, USAGE_FIELD_NAME varchar(100) NOT NULL,
    USAGE_PROPERTY_NAME varchar(200), USAGE_TABLE_DESC varchar(200));
-- Risk categories, a tree of at most five levels (CMaster.CreateRiskCategory, .UpdateRiskCategory, .RemoveRiskCategory); ids from COUNTERS_RISK.NEXT_RISK_CATEGORY_ID.
CREATE TABLE IF NOT EXISTS RISK_CATEGORY_MASTER (
    RISK_CATEGORY_ID integer PRIMARY KEY, RISK_CATEGORY_PARENT_ID integer, CATEGORY_LEVEL_NUMBER integer NOT NULL DEFAULT 0,
    RISK_CATEGORY_CODE varchar(100) NOT NULL, RISK_CATEGORY_DESC varchar(400), SL_NO integer,
    CREATED_BY integer, CREATED_ON timestamp, LAST_EDITED_BY integer, LAST_EDITED_ON timestamp);
-- The risks of a register name their category (a category still used by a risk is not removed).
CREATE TABLE IF NOT EXISTS RISK_REGISTER_DTL (RISK_ID integer, RISK_REGISTER_ID integer);
ALTER TABLE RISK_REGISTER_DTL ADD COLUMN IF NOT EXISTS RISK_CATEGORY_ID integer;
-- Risk consequences, a tree whose leaves carry the value (CMaster.RemoveRiskCategory, .CreateRiskConsequence, .UpdateRiskConsequence, .CreateMessageToUser); ids from COUNTERS_RISK.NEXT_RISK_CONSEQUENCE_ID.
CREATE TABLE IF NOT EXISTS RISK_CONSEQUENCE_MASTER (
    RISK_CONSEQUENCE_ID integer PRIMARY KEY, RISK_CONSEQUENCE_PARENT_ID integer, CONSEQUENCE_LEVEL_NUMBER integer NOT NULL DEFAULT 0,
    RISK_CONSEQUENCE_CODE varchar(100) NOT NULL, RISK_CONSEQUENCE_DESC varchar(400), RISK_CONSEQUENCE_TYPE integer, SL_NO integer,
    IS_LEAF_LEVEL integer NOT NULL DEFAULT 0, FINANCIAL_VALUE varchar(100), CONSEQUENCE_VALUE varchar(400),
    CREATED_BY integer, CREATED_ON timestamp, LAST_EDITED_BY integer, LAST_EDITED_ON timestamp);
-- The consequences a risk is analysed with (a consequence still used there is not removed).
CREATE TABLE IF NOT EXISTS RISK_CONSEQUENCE_ANALYSIS (RISK_ID integer);
ALTER TABLE RISK_CONSEQUENCE_ANALYSIS ADD COLUMN IF NOT EXISTS RISK_CONSEQUENCE_ID integer;
-- The record queries that BizLogic #1 gives each calling class (CProjects, CDocument, CRequestForInformation, CWorkflow)
ALTER TABLE ORDER_MASTER ADD COLUMN IF NOT EXISTS INT_REV_NO integer NOT NULL DEFAULT 0;
ALTER TABLE DP_LEVEL_DOC ADD COLUMN IF NOT EXISTS DEF_GENO_KEY_COMMENT integer, ADD COLUMN IF NOT EXISTS ADD_AS_RELEASED integer;
CREATE TABLE IF NOT EXISTS RFI_HDR (RFI_ID integer PRIMARY KEY);
ALTER TABLE RFI_HDR ADD COLUMN IF NOT EXISTS ORDER_ID integer, ADD COLUMN IF NOT EXISTS RFI_STATUS integer, ADD COLUMN IF NOT EXISTS RFI_COORDINATOR integer;
CREATE TABLE IF NOT EXISTS WF_RUN (RUN_ID integer PRIMARY KEY);
ALTER TABLE WF_RUN ADD COLUMN IF NOT EXISTS OBJECT_ID integer, ADD COLUMN IF NOT EXISTS OBJECT_TYPE varchar(20), ADD COLUMN IF NOT EXISTS WF_TEAM_ID integer;
-- A project's resources (CProjects.ManageResource): the rights, position, budget, calendar and rate of each user on the project
ALTER TABLE ORDER_RESOURCES ADD COLUMN IF NOT EXISTS POSITION_CODE varchar(100), ADD COLUMN IF NOT EXISTS BUDGETED_DURATION numeric(18,2),
    ADD COLUMN IF NOT EXISTS MAIL_FETCH_ON integer, ADD COLUMN IF NOT EXISTS CALENDAR_ID integer,
    ADD COLUMN IF NOT EXISTS EDIT_CST_BUDGET integer, ADD COLUMN IF NOT EXISTS EDIT_CST_CMTMNT integer, ADD COLUMN IF NOT EXISTS EDIT_CST_CHG_ORD integer,
    ADD COLUMN IF NOT EXISTS APPR_REJ_CST_CHG_ORD integer, ADD COLUMN IF NOT EXISTS EDIT_CST_CR integer, ADD COLUMN IF NOT EXISTS EDIT_RISK integer,
    ADD COLUMN IF NOT EXISTS EDIT_SNAG integer, ADD COLUMN IF NOT EXISTS EDIT_ISSUE integer, ADD COLUMN IF NOT EXISTS EDIT_NCR_SAFETY integer,
    ADD COLUMN IF NOT EXISTS EDIT_NCR_QUALITY integer, ADD COLUMN IF NOT EXISTS MANAGE_BOQ integer, ADD COLUMN IF NOT EXISTS VIEW_CST integer;
-- The company's integration settings (one row): INTEGRATE_WRENCH_DRIVE 1 grants project resources the project's drive folder
CREATE TABLE IF NOT EXISTS CONFIG_INTEGRATION (INTEGRATE_WRENCH_DRIVE integer NOT NULL DEFAULT 0);
-- The drive (Windows) access of users (PERMISSION_TYPE 2, by login name) and external contacts (1, by e-mail address id) on an object (bank WRENCH)
CREATE TABLE IF NOT EXISTS WINDOWS_ACCESS (OBJECT_ID integer NOT NULL, OBJECT_TYPE integer NOT NULL, USER_NAME varchar(255) NOT NULL, PERMISSION_TYPE integer NOT NULL);
-- Per project and user: the time-log rights and the timesheet rows of a project resource (bank RESOURCE #11/#12 drop them with the resource)
CREATE TABLE IF NOT EXISTS ORDER_RESOURCES_TIMELOG (ORDER_ID integer NOT NULL, LOGIN_NAME varchar(100) NOT NULL, ACTIVITY_ID integer);
CREATE TABLE IF NOT EXISTS ORDER_RESOURCES_TS (ORDER_ID integer NOT NULL, LOGIN_NAME varchar(100) NOT NULL, APPROVER varchar(100));
-- The WBS reference number (WORKBREAKDOWNSTRUCTURE #1 for CWorkBreakdownStructure.ValidateUpdateWBS) and the user caches (Utilities #5 for CUtility.GetCacheDetails)
ALTER TABLE WBS_HEADER ADD COLUMN IF NOT EXISTS WBS_REF_NO varchar(100);
CREATE TABLE IF NOT EXISTS CACHE_DETAILS (CONFIG_CACHE_ID integer);
ALTER TABLE CACHE_DETAILS ADD COLUMN IF NOT EXISTS LOGIN_NAME varchar(100), ADD COLUMN IF NOT EXISTS CACHE_TYPE integer, ADD COLUMN IF NOT EXISTS CACHE_ITEM_TYPE integer,
    ADD COLUMN IF NOT EXISTS CACHE_ITEM_ID varchar(200), ADD COLUMN IF NOT EXISTS CACHE_VALUE text;
-- The counter of the user caches' ids (CUtility.GetNextId ConfigId, for CreateCache)
CREATE TABLE IF NOT EXISTS CONFIG_CACHE (NEXT_ID integer NOT NULL DEFAULT 0);

-- One-time passwords: the counters of their ids (GetNextId, one row) and the record of each code used (COREAPI #18, #19)
CREATE TABLE IF NOT EXISTS COUNTERS_CONFIG (NEXT_OTP_ID integer NOT NULL DEFAULT 0);
ALTER TABLE COUNTERS_CONFIG ADD COLUMN IF NOT EXISTS NEXT_OTP_ID integer NOT NULL DEFAULT 0;
ALTER TABLE COUNTERS_CONFIG ADD COLUMN IF NOT EXISTS NEXT_OTP_DTL_ID integer NOT NULL DEFAULT 0;
CREATE TABLE IF NOT EXISTS WRENCH_OTP_LOG (
    OTP_LOG_ID           serial PRIMARY KEY,
    LOG_TYPE             integer NOT NULL,
    OTP_ID               integer NOT NULL,
    OTP                  varchar(400),
    OTP_COUNTER          integer,
    CREATED_ON           timestamp NOT NULL DEFAULT getdate()
);
-- Windows sign-in: the id CreateUser gives each Windows account of a user
ALTER TABLE USER_AUTHENTICATION_DETAILS ADD COLUMN IF NOT EXISTS USER_AUTHENTICATION_ID integer;
-- User groups (CMaster.CreateUserGroupMaster/UpdateUserGroupMaster): kinds of group, server, calendar, self-registration, last edit
ALTER TABLE USER_GROUP_MSTR ADD COLUMN IF NOT EXISTS IS_VEND integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS IS_PM integer NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS IS_CUST integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS IS_OU integer NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS SRV_ID integer, ADD COLUMN IF NOT EXISTS CALENDAR_ID integer,
    ADD COLUMN IF NOT EXISTS ENABLE_SELF_REGISTRATION integer NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS LAST_EDITED_BY varchar(100), ADD COLUMN IF NOT EXISTS LAST_EDITED_ON timestamp;
-- The administrators of a user group (CMaster.ManageUsersInGroup's group admins)
CREATE TABLE IF NOT EXISTS GROUP_ADMIN_USERS (
    GROUP_CODE           integer NOT NULL,
    USER_ID              integer NOT NULL,
    LOGIN_NAME           varchar(100)
);
-- The external mail account of a user (CMaster.UpdateUser mirrors the user's external e-mail address into it)
CREATE TABLE IF NOT EXISTS EXT_USER_ACCOUNTS (
    USER_ID              integer NOT NULL,
    EMAIL                varchar(200),
    PASSWORD             varchar(400)
);
-- Passwords: the ones a user had (a new one must differ from the last DIFF_PREV_PASS_COUNT) and the stamp password
CREATE TABLE IF NOT EXISTS USER_RECENT_PASSWORD (
    SL_NO                integer NOT NULL,
    LOGIN_NAME           varchar(100) NOT NULL,
    PASSWORD             varchar(400),
    USER_ID              integer,
    CREATED_ON           timestamp NOT NULL DEFAULT getdate()
);
ALTER TABLE SYS_CONFIG ADD COLUMN IF NOT EXISTS DIFF_PREV_PASS_COUNT integer NOT NULL DEFAULT 3;
ALTER TABLE USER_MSTR ADD COLUMN IF NOT EXISTS STAMP_PASSWORD varchar(400);
-- Users: who disabled them and when, the password of their external mail; the default user of an origin or user group
ALTER TABLE USER_MSTR ADD COLUMN IF NOT EXISTS DISABLED_BY integer, ADD COLUMN IF NOT EXISTS DISABLED_ON timestamp, ADD COLUMN IF NOT EXISTS EXT_MAIL_PWD varchar(400);
ALTER TABLE ORIGIN ADD COLUMN IF NOT EXISTS DEFAULT_USER_ID integer;
ALTER TABLE USER_GROUP_MSTR ADD COLUMN IF NOT EXISTS DEFAULT_USER_ID integer;
ALTER TABLE COUNTERS_MASTER ADD COLUMN IF NOT EXISTS NEXT_USER_DISABLE_ID integer NOT NULL DEFAULT 1;   -- the numbers of users whose personal data was cleared
ALTER TABLE USER_SETTINGS ADD COLUMN IF NOT EXISTS EXT_MAIL_PWD varchar(400);
ALTER TABLE FILE_INDEX ADD COLUMN IF NOT EXISTS IS_DELETED integer NOT NULL DEFAULT 0;
-- Bulk operations and their progress (CUtility.GetBulkOperationIdentifier, UpdateBulkOperation); ids from NEXT_BULK_OPERATION_ID
CREATE TABLE IF NOT EXISTS BULK_OPERATIONS (
    BULK_OPERATION_ID    integer PRIMARY KEY,
    OBJECT_TYPE          integer,
    OPERATION_ID         integer,
    SUB_OPERATION_ID     integer,
    BULK_OPERATION_CODE  varchar(100),
    LOGIN_NAME           varchar(100),
    TOTAL_COUNT          integer,
    PROCESS_COUNT        integer,
    PROCESS_STATUS       integer,
    STATUS               integer,
    FILE_ID              integer,
    EXT_FILE_ID          integer,
    REMARKS              varchar(4000),
    CREATED_ON           timestamp NOT NULL DEFAULT getdate(),
    LAST_EDITED_ON       timestamp
);
ALTER TABLE SYS_COUNTERS ADD COLUMN IF NOT EXISTS NEXT_BULK_OPERATION_ID integer NOT NULL DEFAULT 0;
-- Operation logs of checklists and BOQs, as CChecklist and CBillOfQuantity write them (read by CUtility.GetObjectLogDetails)
CREATE TABLE IF NOT EXISTS CHECKLIST_OPERATION_LOG (OPERATION_LOG_ID integer PRIMARY KEY);
ALTER TABLE CHECKLIST_OPERATION_LOG ADD COLUMN IF NOT EXISTS OPERATION_TYPE integer, ADD COLUMN IF NOT EXISTS CHECKLIST_ITEM_ID integer,
    ADD COLUMN IF NOT EXISTS OBJECT_ID integer, ADD COLUMN IF NOT EXISTS OBJECT_TYPE integer, ADD COLUMN IF NOT EXISTS USER_ID integer,
    ADD COLUMN IF NOT EXISTS LOG_TIME timestamp, ADD COLUMN IF NOT EXISTS DESCRIPTION varchar(4000), ADD COLUMN IF NOT EXISTS IP_ADDRESS varchar(100);
CREATE TABLE IF NOT EXISTS BOQ_OPERATION_LOG (OPERATION_LOG_ID integer PRIMARY KEY);
ALTER TABLE BOQ_OPERATION_LOG ADD COLUMN IF NOT EXISTS OPERATION_TYPE integer, ADD COLUMN IF NOT EXISTS BOQ_ID integer, ADD COLUMN IF NOT EXISTS BOQ_ITEM_ID integer,
    ADD COLUMN IF NOT EXISTS INT_REV_NO integer, ADD COLUMN IF NOT EXISTS USER_ID integer, ADD COLUMN IF NOT EXISTS LOG_TIME timestamp,
    ADD COLUMN IF NOT EXISTS LOG_DESCRIPTION varchar(4000), ADD COLUMN IF NOT EXISTS IP_ADDRESS varchar(100);
-- Personal settings of a user (CUtility.ManagePersonalSettings): kept on the user, the tracking of sent mail beside it
ALTER TABLE USER_MSTR ADD COLUMN IF NOT EXISTS ASSIGNED_DOC_CHECK_OUT_MODE integer, ADD COLUMN IF NOT EXISTS DEFAULT_CHECK_OUT_PATH varchar(1000),
    ADD COLUMN IF NOT EXISTS DEFAULT_COPY_OUT_PATH varchar(1000), ADD COLUMN IF NOT EXISTS PERSONALFOLDER_SETTINGS integer,
    ADD COLUMN IF NOT EXISTS XREF_GENO_KEY integer, ADD COLUMN IF NOT EXISTS XREF_SHT_SIZE integer, ADD COLUMN IF NOT EXISTS LOCAL_FILE_DELETION integer,
    ADD COLUMN IF NOT EXISTS ON_ADDING_DELETE_LOCAL_FILE integer, ADD COLUMN IF NOT EXISTS ATTACH_TRANSMITTAL_REPORT integer,
    ADD COLUMN IF NOT EXISTS NO_TIME_LOGS integer, ADD COLUMN IF NOT EXISTS MYDOC_DISPLAY_COUNT integer, ADD COLUMN IF NOT EXISTS AUTO_ARCHIVAL_DAYS integer,
    ADD COLUMN IF NOT EXISTS AUTO_REFRESH_WS integer, ADD COLUMN IF NOT EXISTS EXT_MAIL_EXPIRY_DAYS integer, ADD COLUMN IF NOT EXISTS AUTO_MAIL_DEL_DAYS integer,
    ADD COLUMN IF NOT EXISTS STARTUP_MODULE integer, ADD COLUMN IF NOT EXISTS ALERT_INTERVAL integer, ADD COLUMN IF NOT EXISTS WIND_ENABLED integer,
    ADD COLUMN IF NOT EXISTS DEFAULT_SERVER_ID integer;
CREATE TABLE IF NOT EXISTS USER_PERSONAL_SETTINGS (
    LOGIN_NAME           varchar(100) NOT NULL,
    TRACK_MAIL           integer,
    PROMPT_TRACK_MAIL    integer
);
-- The menus a user or group has on a folder (copied by CUtility.CopyPasteSFMenus); ids from NEXT_MENU_SETTINGS_ID
CREATE TABLE IF NOT EXISTS MENU_SETTINGS (
    MENU_SETTINGS_ID     integer PRIMARY KEY,
    LOGIN_NAME           varchar(100),
    GROUP_ID             integer,
    MENU_ID              integer,
    MENU_ORDER           integer,
    PRIMARY_PIN          integer,
    SETTINGS_TYPE        integer,
    OBJECT_ID            integer
);
ALTER TABLE SYS_COUNTERS ADD COLUMN IF NOT EXISTS NEXT_MENU_SETTINGS_ID integer NOT NULL DEFAULT 0;
ALTER TABLE SYS_COUNTERS ADD COLUMN IF NOT EXISTS NEXT_EMAIL_ADDRESS_ID integer NOT NULL DEFAULT 0;   -- address book entries (CUtility.ManageAddressBook)
-- The items of a customised screen and their default values (CUICustomization.ManageUIItems)
CREATE TABLE IF NOT EXISTS UI_CUSTOMIZED_ITEMS (UI_CUSTOMIZED_ITEM_ID integer PRIMARY KEY);
ALTER TABLE UI_CUSTOMIZED_ITEMS ADD COLUMN IF NOT EXISTS UI_ID integer, ADD COLUMN IF NOT EXISTS UI_ITEM_ID integer, ADD COLUMN IF NOT EXISTS CUSTOM_PROPERTY_ID integer,
    ADD COLUMN IF NOT EXISTS UI_ITEM_GROUP_ID integer, ADD COLUMN IF NOT EXISTS UI_ITEM_DISPLAY_NAME varchar(400), ADD COLUMN IF NOT EXISTS IS_MANDATORY_ATTRIBUTE integer,
    ADD COLUMN IF NOT EXISTS IS_READ_ONLY_ATTRIBUTE integer, ADD COLUMN IF NOT EXISTS PINNED integer, ADD COLUMN IF NOT EXISTS DISPLAY_ORDER integer, ADD COLUMN IF NOT EXISTS UI_ITEM_FILE_ID integer;
CREATE TABLE IF NOT EXISTS UI_CUSTOMIZED_ITEM_DEFAULT_VALUES (DEFAULT_VALUE_ID integer PRIMARY KEY);
ALTER TABLE UI_CUSTOMIZED_ITEM_DEFAULT_VALUES ADD COLUMN IF NOT EXISTS UI_CUSTOMIZED_ITEM_ID integer, ADD COLUMN IF NOT EXISTS DEFAULT_PROPERTY_VALUE varchar(4000),
    ADD COLUMN IF NOT EXISTS PROPERTY_KEY_VALUE varchar(400);
-- Saved views (CUtility.CreateView/UpdateView/DeleteView), their criteria, publishing to user groups, visibility and users' defaults
CREATE TABLE IF NOT EXISTS VIEW_HEADER (VIEW_ID integer PRIMARY KEY);
ALTER TABLE VIEW_HEADER ADD COLUMN IF NOT EXISTS VIEW_NAME varchar(400), ADD COLUMN IF NOT EXISTS FILE_ID varchar(100), ADD COLUMN IF NOT EXISTS ACCESSIBILITY integer,
    ADD COLUMN IF NOT EXISTS MODULE integer, ADD COLUMN IF NOT EXISTS OBJECT_TYPE integer, ADD COLUMN IF NOT EXISTS VIEW_TYPE integer,
    ADD COLUMN IF NOT EXISTS IS_MODULE_DEFAULT integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS CREATED_BY varchar(100), ADD COLUMN IF NOT EXISTS CREATED_ON timestamp NOT NULL DEFAULT getdate(),
    ADD COLUMN IF NOT EXISTS USAGE integer, ADD COLUMN IF NOT EXISTS OBJECT_SUB_CATEGORY integer, ADD COLUMN IF NOT EXISTS LAST_EDITED_BY varchar(100), ADD COLUMN IF NOT EXISTS LAST_EDITED_ON timestamp;
CREATE TABLE IF NOT EXISTS VIEW_CRITERIA (VIEW_CRITERIA_ID integer PRIMARY KEY);
ALTER TABLE VIEW_CRITERIA ADD COLUMN IF NOT EXISTS VIEW_ID integer, ADD COLUMN IF NOT EXISTS SL_NO integer, ADD COLUMN IF NOT EXISTS PROPERTY_ID integer,
    ADD COLUMN IF NOT EXISTS PROPERTY_TYPE integer, ADD COLUMN IF NOT EXISTS PROPERTY_VALUE varchar(4000), ADD COLUMN IF NOT EXISTS OPERATOR integer,
    ADD COLUMN IF NOT EXISTS CONDITION1 varchar(100), ADD COLUMN IF NOT EXISTS CONDITION2 varchar(100), ADD COLUMN IF NOT EXISTS CONDITION3 varchar(100), ADD COLUMN IF NOT EXISTS RANGE_ID integer;
CREATE TABLE IF NOT EXISTS VIEW_CRITERIA_KEY_VALUES (VIEW_CRITERIA_ID integer NOT NULL);
ALTER TABLE VIEW_CRITERIA_KEY_VALUES ADD COLUMN IF NOT EXISTS PROPERTY_KEY_VALUE varchar(400);
CREATE TABLE IF NOT EXISTS VIEW_PUBLISH (VIEW_PUBLISH_ID integer PRIMARY KEY);
ALTER TABLE VIEW_PUBLISH ADD COLUMN IF NOT EXISTS VIEW_ID integer, ADD COLUMN IF NOT EXISTS OBJECT_ID integer, ADD COLUMN IF NOT EXISTS GROUP_CODE integer,
    ADD COLUMN IF NOT EXISTS IS_DEFAULT integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS PUBLISHED_ON timestamp, ADD COLUMN IF NOT EXISTS PUBLISHED_BY varchar(100);
CREATE TABLE IF NOT EXISTS VIEW_USER_VISIBILITY (VIEW_ID integer NOT NULL);
ALTER TABLE VIEW_USER_VISIBILITY ADD COLUMN IF NOT EXISTS LOGIN_NAME varchar(100), ADD COLUMN IF NOT EXISTS OBJECT_ID integer;
CREATE TABLE IF NOT EXISTS VIEW_USER_DEFAULTS (VIEW_USER_DEFAULTS_ID integer PRIMARY KEY);
ALTER TABLE VIEW_USER_DEFAULTS ADD COLUMN IF NOT EXISTS VIEW_ID integer, ADD COLUMN IF NOT EXISTS LOGIN_NAME varchar(100), ADD COLUMN IF NOT EXISTS OBJECT_ID integer,
    ADD COLUMN IF NOT EXISTS IS_MODULE_DEFAULT_PERSONAL integer NOT NULL DEFAULT 0;
ALTER TABLE SYS_COUNTERS ADD COLUMN IF NOT EXISTS NEXT_VIEW_HEADER_SEQ_ID integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS NEXT_VIEW_CRITERIA_ID integer NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS NEXT_VIEW_PUBLISH_ID integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS NEXT_VIEW_USER_DEFAULTS_ID integer NOT NULL DEFAULT 0;
-- The properties kept from a user group (CUtility.ManagePropertyRestriction)
CREATE TABLE IF NOT EXISTS PROPERTY_USER_GROUP_RESTRICTED_LIST (PROPERTY_ID integer NOT NULL, GROUP_CODE integer NOT NULL);
-- The one-time passwords sent to the recipients of a link (CUtility GENERATE_OTP of a link)
CREATE TABLE IF NOT EXISTS LINK_OTP_DTLS (OTP_ID integer PRIMARY KEY);
ALTER TABLE LINK_OTP_DTLS ADD COLUMN IF NOT EXISTS LINK_ID integer, ADD COLUMN IF NOT EXISTS RECIPIENT varchar(200), ADD COLUMN IF NOT EXISTS OTP integer,
    ADD COLUMN IF NOT EXISTS STATUS integer, ADD COLUMN IF NOT EXISTS GENERATED_ON timestamp, ADD COLUMN IF NOT EXISTS VERIFIED_ON timestamp;
-- Personal folder counters and operation log (CPersonalFolder.GetNextId, LogOperation) ---------------------------------
CREATE TABLE IF NOT EXISTS COUNTERS_PERSONAL_FOLDER (
    NEXT_FOLDER_ID        integer NOT NULL DEFAULT 0,
    NEXT_OPERATION_LOG_ID integer NOT NULL DEFAULT 0,
    NEXT_PF_CRITERIA_ID   integer NOT NULL DEFAULT 0
);
CREATE TABLE IF NOT EXISTS PERSONAL_FOLDER_OPERATION_LOG (
    ID             integer PRIMARY KEY,
    OPERATION_TYPE integer,
    OBJECT_ID      integer,
    OBJECT_TYPE    integer,
    USER_ID        varchar(50),
    LOG_TIME       timestamp,
    DESCRIPTION    varchar(4000),
    IP_ADDRESS     varchar(100)
);
-- Personal folders published to users, groups, projects and project origins; hidden folders, manually linked objects,
-- rule criteria, copies and custom characteristic value lists (CPersonalFolder.PersonalFoldePublish/.PersonalFolderHide/.ValidateCreatePersonalFolderLink/.CustomCriteriaSQLUsage/PersonalFolderCopy/.21)
CREATE TABLE IF NOT EXISTS PERSONAL_FOLDER_PUBLISHED_USER (FOLDER_ID integer NOT NULL, USER_ID integer NOT NULL, CAN_MANAGE integer NOT NULL DEFAULT 0,
    PUBLISHED_USER_ID integer, PUBLISHED_ON timestamp, LAST_EDITED_USER_ID integer, LAST_EDITED_ON timestamp);
CREATE TABLE IF NOT EXISTS PERSONAL_FOLDER_PUBLISHED_GROUP (FOLDER_ID integer NOT NULL, GROUP_CODE integer NOT NULL, CAN_MANAGE integer NOT NULL DEFAULT 0,
    PUBLISHED_USER_ID integer, PUBLISHED_ON timestamp, LAST_EDITED_USER_ID integer, LAST_EDITED_ON timestamp);
CREATE TABLE IF NOT EXISTS PERSONAL_FOLDER_PUBLISHED_ORDER (FOLDER_ID integer NOT NULL, ORDER_ID integer NOT NULL,
    PUBLISHED_USER_ID integer, PUBLISHED_ON timestamp, LAST_EDITED_USER_ID integer, LAST_EDITED_ON timestamp);
CREATE TABLE IF NOT EXISTS PERSONAL_FOLDER_PUBLISHED_ORDER_ORIGIN (FOLDER_ID integer NOT NULL, ORDER_ID integer NOT NULL, ORIGIN_ID integer NOT NULL,
    PUBLISHED_USER_ID integer, PUBLISHED_ON timestamp, LAST_EDITED_USER_ID integer, LAST_EDITED_ON timestamp);
CREATE TABLE IF NOT EXISTS PERSONAL_FOLDER_HIDDEN (FOLDER_ID integer NOT NULL, USER_ID integer NOT NULL, LAST_EDITED_ON timestamp);
CREATE TABLE IF NOT EXISTS PERSONAL_FOLDER_OBJECTS (FOLDER_ID integer NOT NULL, OBJECT_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS PERSONAL_FOLDER_CRITERIA (PF_CRITERIA_ID integer PRIMARY KEY, FOLDER_ID integer NOT NULL, SL_NO integer, PROPERTY_ID integer,
    PROPERTY_TYPE integer, PROPERTY_VALUE varchar(4000), OPERATOR integer, CONDITION1 varchar(50), CONDITION2 varchar(50), CONDITION3 varchar(50),
    PROPERTY_KEY_VALUE varchar(4000));
CREATE TABLE IF NOT EXISTS PERSONAL_FOLDER_COPY_LOG (FOLDER_ID integer NOT NULL, PARENT_FOLDER_ID integer, USER_ID integer, CREATED_ON timestamp);
CREATE TABLE IF NOT EXISTS PERSONAL_FOLDER_CUSTOM_CHAR_LOV (FOLDER_ID integer NOT NULL, LOV_ID integer NOT NULL);
-- Views published to groups for an object such as a personal folder, and the side-menu settings of a folder (CUtility.ManagePublishView, .CreateGuestPassword, .ReadQRCode)
CREATE TABLE IF NOT EXISTS VIEW_PUBLISH (VIEW_PUBLISH_ID integer PRIMARY KEY, VIEW_ID integer, OBJECT_ID integer, GROUP_CODE integer, IS_DEFAULT integer,
    PUBLISHED_ON timestamp, PUBLISHED_BY varchar(100));
ALTER TABLE VIEW_PUBLISH ADD COLUMN IF NOT EXISTS OBJECT_ID integer;
ALTER TABLE VIEW_PUBLISH ADD COLUMN IF NOT EXISTS GROUP_CODE integer;
ALTER TABLE VIEW_PUBLISH ADD COLUMN IF NOT EXISTS IS_DEFAULT integer;
ALTER TABLE VIEW_PUBLISH ADD COLUMN IF NOT EXISTS PUBLISHED_ON timestamp;
ALTER TABLE VIEW_PUBLISH ADD COLUMN IF NOT EXISTS PUBLISHED_BY varchar(100);
CREATE TABLE IF NOT EXISTS MENU_SETTINGS (MENU_SETTINGS_ID integer PRIMARY KEY, LOGIN_NAME varchar(100), GROUP_ID integer, MENU_ID integer, MENU_ORDER integer,
    PRIMARY_PIN integer, SETTINGS_TYPE integer, OBJECT_ID integer);
ALTER TABLE SYS_COUNTERS ADD COLUMN IF NOT EXISTS NEXT_VIEW_PUBLISH_ID integer NOT NULL DEFAULT 0;
-- The values of custom characteristics with a value list (CMaster.ManageCustomCharLOVMaster writes them; personal folder criteria read them)
CREATE TABLE IF NOT EXISTS CUSTOM_LOV_MSTR (LOV_ID integer PRIMARY KEY, CHAR_ID integer, CLASS_ID integer, ORDER_ID integer, LOV_VALUE varchar(1000),
    LOV_DESCRIPTION varchar(2000), LOV_DISPLAY varchar(1000));
-- The custom rules of personal folders per object type (ValidateUpdatePersonalFolder, GetPersonalFolderCriteria)
CREATE TABLE IF NOT EXISTS PERSONAL_FOLDER_CUSTOM_CRITERIA (CUST_CRITERIA_ID integer PRIMARY KEY, OBJECT_TYPE integer NOT NULL, OBJECT_SUB_TYPE integer,
    CUST_CRITERIA_NAME varchar(200) NOT NULL, RULE_INTERNAL text, IS_VISIBLE integer NOT NULL DEFAULT 1);
ALTER TABLE PERSONAL_FOLDER_SYS_CRITERIA ADD COLUMN IF NOT EXISTS OBJECT_SUB_TYPE integer;
-- The status marks of a part (ApprovePart, RejectPart, ReleasePart, RevokePart, ObsoletePart, ReplacePart)
ALTER TABLE PART_MASTER ADD COLUMN IF NOT EXISTS ERP_STATUS integer, ADD COLUMN IF NOT EXISTS IS_WF_REQD integer,
    ADD COLUMN IF NOT EXISTS APPROVED_BY varchar(100), ADD COLUMN IF NOT EXISTS APPROVED_ON timestamp,
    ADD COLUMN IF NOT EXISTS REJECTED_BY varchar(100), ADD COLUMN IF NOT EXISTS REJECTED_ON timestamp,
    ADD COLUMN IF NOT EXISTS RELEASED_BY varchar(100), ADD COLUMN IF NOT EXISTS RELEASED_ON timestamp,
    ADD COLUMN IF NOT EXISTS REVOKED_BY varchar(100), ADD COLUMN IF NOT EXISTS REVOKED_ON timestamp,
    ADD COLUMN IF NOT EXISTS OBSOLETED_BY varchar(100), ADD COLUMN IF NOT EXISTS OBSOLETED_ON timestamp,
    ADD COLUMN IF NOT EXISTS COMMENT_ON_CURRENT_STATUS varchar(4000), ADD COLUMN IF NOT EXISTS OLD_PART_NO varchar(100);
-- The revision history of parts (RevisePart keeps each revision; GetPartRevisionHistory reads it), the part configuration,
-- change-request settings and bill-of-material headers the part checks read
CREATE TABLE IF NOT EXISTS PART_MASTER_REV (PART_ID integer NOT NULL, INT_REV_NO integer NOT NULL, REV_NO_INDEX integer, PART_NO varchar(100),
    PART_DESC varchar(400), PART_STATUS integer, GENO_KEY integer, PLANT_ID integer, REV_SERIES_ID integer, APPROVED_BY varchar(100),
    APPROVED_ON timestamp, RELEASED_BY varchar(100), RELEASED_ON timestamp, REV_COMMENTS varchar(4000), REVISED_BY varchar(100),
    REVISED_ON timestamp, LATEST_INT_REV_NO integer, PRIMARY KEY (PART_ID, INT_REV_NO));
CREATE TABLE IF NOT EXISTS CONFIG_PART (REL_PART_ON_DOC_REL integer NOT NULL DEFAULT 0, DOC_NO_EQLTO_PART_NO integer NOT NULL DEFAULT 0,
    DOC_NO_EQLTO_PART_NO_PART_TYPE integer NOT NULL DEFAULT 0, DOC_NO_EQLTO_PART_NO_GENO_CODE integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS CONFIG_CR (IS_CR_REQ_PART integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS BOM_HDR (BOM_ID integer PRIMARY KEY, PARENT_PART_ID integer, INT_REV_NO integer, BOM_STATUS integer, BOM_USAGE_ID integer, ORDER_ID integer);
ALTER TABLE PART_TYPE_MASTER ADD COLUMN IF NOT EXISTS PART_TYPE_CODE varchar(50);
-- The tables that hold the settings of a genealogy level, per object type (NULL: every object type); RemoveGenealogy clears them, the level itself last
CREATE TABLE IF NOT EXISTS GENEALOGY_CONFIG_TABLES (OBJECT integer, CONFIG_TABLE_NAME varchar(100) NOT NULL, SL_NO integer NOT NULL DEFAULT 1);
CREATE TABLE IF NOT EXISTS DP_LEVEL_TASK (GENO_KEY integer PRIMARY KEY);
-- Timesheet workflow, time requests, mail, mailbox and notifications --------------------------------
ALTER TABLE CONFIG_TIMESHEET ADD COLUMN IF NOT EXISTS SUBMISSION_MODE integer NOT NULL DEFAULT 0;
ALTER TABLE CONFIG_TIMESHEET ADD COLUMN IF NOT EXISTS ALLOW_EDITING_SUBMITTED_TIMELOGS integer NOT NULL DEFAULT 0;
ALTER TABLE CONFIG_TIMESHEET ADD COLUMN IF NOT EXISTS ENABLE_SUBMISSION_LOCKING integer NOT NULL DEFAULT 0;
ALTER TABLE CONFIG_TIMESHEET ADD COLUMN IF NOT EXISTS LOCK_EFFECT_FROM timestamp;
ALTER TABLE CONFIG_TIMESHEET ADD COLUMN IF NOT EXISTS ENABLE_DAILY_WORK_HOUR_LIMIT integer NOT NULL DEFAULT 0;
ALTER TABLE CONFIG_TIMESHEET ADD COLUMN IF NOT EXISTS ALLOW_APPROVE_FUTURE_TIMELOG integer NOT NULL DEFAULT 0;
ALTER TABLE CONFIG_TIMESHEET ADD COLUMN IF NOT EXISTS IS_DISCIPLINE_BASED_APPROVER integer NOT NULL DEFAULT 0;
ALTER TABLE TSHT_TIME_LOGS ADD COLUMN IF NOT EXISTS APPROVER_REMARKS text;
ALTER TABLE TSHT_TIME_LOGS ADD COLUMN IF NOT EXISTS REJECTED_BY varchar(100);
ALTER TABLE TSHT_TIME_LOGS ADD COLUMN IF NOT EXISTS REJECTED_ON timestamp;
ALTER TABLE TSHT_TIME_LOGS ADD COLUMN IF NOT EXISTS RESUBMISSION integer;
-- A deleted time log is kept here (DeleteTimeSheet) for GetDeletedTimeLogs.
CREATE TABLE IF NOT EXISTS TSHT_TIME_LOGS_DELETED (
    TL_ID integer NOT NULL, TL_DATE timestamp, LOGIN_NAME varchar(100), STATUS integer, ACTIVITY_ID integer, SUB_ACTIVITY_ID integer, ORDER_ID integer,
    DISCIPLINE_CODE varchar(50), TASK_ID integer, REMARKS text, START_TIME timestamp, END_TIME timestamp, DURATION numeric(9,2), CREATED_BY varchar(100),
    DELETED_BY integer, DELETED_ON timestamp);
-- Timesheet approvers of users (CMaster.ManageTimeSheetApprovers) and of a project's users (CProjects.ManageTimesheetUsers).
CREATE TABLE IF NOT EXISTS TSHT_APROVERS_MST (APPROVER_USER_ID integer NOT NULL, USER_ID integer NOT NULL, PRIMARY KEY (USER_ID));
CREATE TABLE IF NOT EXISTS TSHT_APPROVAL_SETTINGS (ORDER_ID integer NOT NULL, APPROVER varchar(100) NOT NULL, USERS varchar(100) NOT NULL, CAN_MANAGE_OTHERS_TIMELOG integer);
-- Delegations as CDelegation writes them; the timesheet's approval path reads the active one of an approver (BizLogic #38 of CTimeSheet.LogOperation).
CREATE TABLE IF NOT EXISTS DELEGATION_REQUEST (
    DELEGATION_ID integer PRIMARY KEY, DELEGATION_ITEM_ID integer, FROM_USER integer, FROM_DATE timestamp, TO_DATE timestamp, STATUS integer, COMMENTS text,
    IS_ACTION integer, IS_INFORMATION integer, IS_FORWARD integer, CREATED_BY integer, CREATED_ON timestamp, LAST_EDITED_BY integer, LAST_EDITED_ON timestamp);
CREATE TABLE IF NOT EXISTS DELEGATION_RESOURCE_DTL (DELEGATION_ID integer NOT NULL, USER_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS DELEGATION_HISTORY (DELEGATION_ID integer, OBJECT_ID integer, OBJECT_TYPE integer, DELEGATED_USER_ID integer, DELEGATED_ON timestamp);
-- Booking codes of a project's time logs (CProjects.ManageTimeSheetBookingCode) and their links (ManageTimeSheetBookingCodeLink).
CREATE TABLE IF NOT EXISTS ORDER_TIMELOG_BOOKINGCODE (
    BOOKING_CODE_ID integer PRIMARY KEY, ORDER_ID integer NOT NULL, BOOKING_CODE varchar(100) NOT NULL, BOOKING_CODE_DESC varchar(400), STATUS integer NOT NULL DEFAULT 1,
    CREATED_BY varchar(100), CREATED_ON timestamp, LAST_EDITED_BY varchar(100), LAST_EDITED_ON timestamp);
ALTER TABLE CONFIG_ORDER ADD COLUMN IF NOT EXISTS NEXT_BOOKING_CODE_ID integer NOT NULL DEFAULT 1;
ALTER TABLE CONFIG_ORDER ADD COLUMN IF NOT EXISTS NEXT_BOOKING_CODE_ORIGIN_ID integer NOT NULL DEFAULT 1;
ALTER TABLE CONFIG_ORDER ADD COLUMN IF NOT EXISTS NEXT_TIMELOG_LOCK_EXCEPTION_ID integer NOT NULL DEFAULT 1;
CREATE TABLE IF NOT EXISTS ORDER_TIMELOG_BOOKINGCODE_ORIGIN (BOOKING_CODE_ORIGIN_ID integer PRIMARY KEY, BOOKING_CODE_ID integer NOT NULL, ORIGIN_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS ORDER_TIMELOG_BOOKINGCODE_ACTIVITY_DTL (BOOKING_CODE_ORIGIN_ID integer NOT NULL, ACTIVITY_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS ORDER_TIMELOG_BOOKINGCODE_ROLE_DTL (BOOKING_CODE_ORIGIN_ID integer NOT NULL, GROUP_CODE integer NOT NULL);
-- The activities a project's time logs may book (CProjects.ManageTimesheetActivity) and its time-log lock exceptions.
CREATE TABLE IF NOT EXISTS ORDER_TIMELOG_ACTIVITY (ORDER_ID integer NOT NULL, ACTIVITY_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS ORDER_TIMELOG_LOCK_EXCEPTIONS (
    EXCEPTION_ID integer PRIMARY KEY, USER_ID integer NOT NULL, ORDER_ID integer NOT NULL, DATE_FROM timestamp, DATE_TO timestamp, VALIDITY_DATE timestamp,
    STATUS integer, CREATED_BY integer, CREATED_ON timestamp, LAST_EDITED_BY integer, LAST_EDITED_ON timestamp);
ALTER TABLE CONFIG_MAIL ADD COLUMN IF NOT EXISTS EXT_MAIL_EXPIRY_DAYS integer NOT NULL DEFAULT 0;
ALTER TABLE USER_MSTR ADD COLUMN IF NOT EXISTS EXT_MAIL_EXPIRY_DAYS integer NOT NULL DEFAULT 0;
-- Background processes a business call asks for (CUtility.ScheduledProcessRequest); the gateway's ManageScheduledProcess runs them.
ALTER TABLE SYS_COUNTERS ADD COLUMN IF NOT EXISTS NEXT_PROCESS_BATCH integer NOT NULL DEFAULT 0;
CREATE TABLE IF NOT EXISTS SCHEDULED_PROCESS_LIST (
    BACKGROUND_PROCESS_ID integer PRIMARY KEY, OBJECT_ID integer, OBJECT_TYPE integer, OPERATION_ID integer, PARENT_PROCESS_ID integer, BATCH_PROCESS_ID integer,
    REQUEST_DATE timestamp, STATUS integer NOT NULL DEFAULT 0);
-- SendInBatch (CRUDMail.GetInternalMailId): of the mails given (a comma list), those with internal recipients; only the first when one mail is asked for.
CREATE OR REPLACE FUNCTION pr_wr_get_internal_mail_id(i_process_id integer, i_mail_ids text, i_is_single_mail integer)
RETURNS TABLE (MAIL_ID integer) AS $$
    SELECT B.MAIL_ID FROM MAIL_BOX B
    WHERE B.MAIL_ID = ANY (string_to_array(NULLIF(i_mail_ids, ''), ',')::integer[])
      AND EXISTS (SELECT 1 FROM MAIL_RECIPIENTS R WHERE R.MAIL_ID = B.MAIL_ID)
    ORDER BY B.MAIL_ID
    LIMIT CASE WHEN i_is_single_mail = 1 THEN 1 END
$$ LANGUAGE sql;
ALTER TABLE MAIL_BOX ADD COLUMN IF NOT EXISTS BATCH_MAIL_ID integer;
-- The fields a mail template may name as <<placeholder>> per object type (CUtility.MessageInterpreter, Utility #77).
CREATE TABLE IF NOT EXISTS MAIL_MAP_FIELDS (
    FIELD_ID integer PRIMARY KEY, OBJECT_TYPE integer NOT NULL, FIELD_NAME varchar(200) NOT NULL, FIELD_NAME_DISPLAY varchar(200) NOT NULL,
    FIELD_NAME_DISPLAY_ENGLISH varchar(200), IS_ACTIVE integer NOT NULL DEFAULT 1);
-- The rights CSecurity.ManageSecurity grants at the module, master and genealogy levels and the workflow level's
-- stage rights: one row per level (CEnumerator.SecurityLevel: 10 module, 9 master, 5 genealogy, 32 workflow), related
-- record (RELATED_ID: the module id, the master item or object type, the genealogy node, the workflow; STAGE_ID its
-- stage) and login or group, a column per field of CSecurity.GetSecurityAccessFields (1 allow, 0 deny, null not set).
-- CSecurity.GetSecurityAccess reads them back (BizLogic 20/15 by object type, 9301/9302 by level and related record).
CREATE TABLE IF NOT EXISTS SECURITY_RIGHTS (
    SECURITY_LEVEL integer NOT NULL, RELATED_ID integer NOT NULL, STAGE_ID integer, LOGIN_NAME varchar(100), GROUP_ID integer,
    OBJECT_TYPE integer,
    ADD_TENDER integer, APPR_REJ_CST_CHG_ORD integer, CAN_ADD integer, CAN_ADD_BOM integer, CAN_ADD_BOQ integer,
    CAN_ADD_COMMENTS_MARKUPS integer, CAN_ADD_COP integer, CAN_ADD_JMS integer, CAN_ADD_RELATED_FILES integer,
    CAN_ADD_REVERSE_BID integer, CAN_ADD_RFI integer, CAN_ADD_TENDER integer, CAN_ADD_TO_WRENCH integer,
    CAN_ADMIN_SESSION integer, CAN_ADMIN_TIME_LOGS integer, CAN_APPROVE integer, CAN_APPROVE_CHANGE integer,
    CAN_APPROVE_COP integer, CAN_APPROVE_JMS integer, CAN_APPROVE_PRINT_REQUEST integer,
    CAN_APPROVE_SCAN_REQUEST integer, CAN_APPR_REJ_CST_CHG_ORD integer, CAN_APP_REJ_CN_REQUEST_BOM integer,
    CAN_APP_REJ_CN_REQUEST_PART integer, CAN_APP_REJ_CR_REQUEST_BOM integer, CAN_APP_REJ_CR_REQUEST_PART integer,
    CAN_ASSIGN_BID_EVALUATORS integer, CAN_ASSIGN_CHEKLIST integer, CAN_BYPASS integer,
    CAN_CANCEL_OTHERS_CHECKOUT integer, CAN_CANCEL_REVERSE_BID integer, CAN_CERTIFY_COP integer, CAN_COMPLETE integer,
    CAN_COMPLETE_BOM integer, CAN_CONVERTTO_PDF integer, CAN_COPY integer, CAN_COPY_TRANSREL_WFCOMP integer,
    CAN_COPY_WIP integer, CAN_CREATE_FROM integer, CAN_CREATE_SPECIAL integer, CAN_DELETE integer,
    CAN_DELETE_COP integer, CAN_DELETE_JMS integer, CAN_DELETE_REVERSE_BID integer, CAN_DELETE_RFI integer,
    CAN_DELETE_TENDER integer, CAN_EDIT integer, CAN_EDIT_BOM integer, CAN_EDIT_BOQ integer, CAN_EDIT_COP integer,
    CAN_EDIT_CST_BUDGET integer, CAN_EDIT_CST_CHG_ORD integer, CAN_EDIT_CST_CMTMNT integer, CAN_EDIT_CST_CR integer,
    CAN_EDIT_JMS integer, CAN_EDIT_REVERSE_BID integer, CAN_EDIT_RFI integer, CAN_EDIT_TENDER integer,
    CAN_EDIT_TRANSMITTAL_RELEASED integer, CAN_EDIT_WORKFLOW_COMPLETED integer, CAN_EDIT_WORK_IN_PROGRESS integer,
    CAN_FAST_TRACK_REVISE_BOM integer, CAN_FAST_TRACK_REVISE_PART integer, CAN_FLUSH_WORKFLOW integer,
    CAN_HANDLE_OBSELETE integer, CAN_HANDLE_OLD_REV integer, CAN_HANDLE_PR integer, CAN_HANDLE_SR integer,
    CAN_MANAGE_RESOURCE_BOOKING integer, CAN_MANAGE_REVERSE_BID integer, CAN_MANAGE_RFI integer,
    CAN_MANAGE_SECURITY integer, CAN_MANAGE_TASKCODE integer, CAN_MODERATOR integer, CAN_OBSOLETE integer,
    CAN_OBSOLETE_TENDER integer, CAN_PRINT integer, CAN_PRINT_TRANSREL_WFCOMP integer, CAN_PRINT_WIP integer,
    CAN_PUBLISH integer, CAN_PUBLISH_TENDER integer, CAN_RAISE_CHANGE integer, CAN_REASSIGN_ADD integer,
    CAN_REASSIGN_REMOVE integer, CAN_REASSIGN_RESOURCES integer, CAN_REASSIGN_SELF integer, CAN_REDIRECT integer,
    CAN_REGRET integer, CAN_REJECT integer, CAN_RELEASE integer, CAN_RELEASE_BOM integer, CAN_REMOVE_BOM integer,
    CAN_REMOVE_BOQ integer, CAN_REPLACE integer, CAN_REPLACE_REMOVE_MARKUPS_COMMENTS integer,
    CAN_REPLACE_REMOVE_RELATED_FILES integer, CAN_REVISE integer, CAN_REVISE_BOM integer, CAN_REVISE_TENDER integer,
    CAN_REVOKE integer, CAN_SEND_PRINT_REQUEST integer, CAN_SEND_RFI integer, CAN_SEND_SCAN_REQUEST integer,
    CAN_SHARE integer, CAN_STAMP integer, CAN_START_WORKFLOW integer, CAN_SUBMIT integer, CAN_SUBMIT_COP integer,
    CAN_SUBMIT_JMS integer, CAN_TRANSMIT_OLD_REVISION integer, CAN_UPDATE_APP_STAT_CODE integer,
    CAN_UPDATE_COMMENT_CODE integer, CAN_UPDATE_INT_APP_STAT_CODE integer, CAN_UPDATE_MULT_CHECKLIST integer,
    CAN_VIEW integer, CAN_VIEW_BOM integer, CAN_VIEW_BOQ integer, CAN_VIEW_COMMENTS_MARKUPS integer,
    CAN_VIEW_COP integer, CAN_VIEW_JMS integer, CAN_VIEW_OLD_REVISIONS integer, CAN_VIEW_RELATED_FILES integer,
    CAN_VIEW_REVERSE_BID integer, CAN_VIEW_RFI integer, CAN_VIEW_SPECTOR integer, CAN_VIEW_TENDER integer,
    CAN_VIEW_TRANSMITTAL_RELEASED integer, CAN_VIEW_WORKFLOW_COMPLETED integer, CAN_VIEW_WORK_IN_PROGRESS integer,
    DELETE_TENDER integer, EDIT_CST_BUDGET integer, EDIT_CST_CHG_ORD integer, EDIT_CST_CMTMNT integer,
    EDIT_CST_CR integer, EDIT_ISSUE integer, EDIT_NCR_QUALITY integer, EDIT_NCR_SAFETY integer, EDIT_PROJECT integer,
    EDIT_RISK integer, EDIT_SNAG integer, EDIT_TENDER integer, EDIT_WBS integer, MANAGE_BOQ integer,
    OBSOLETE_TENDER integer, PUBLISH_TENDER integer, REVISE_TENDER integer, USER_ACCESS_ATTACHMENT integer,
    USER_ACCESS_CHECKIN_CHECKOUT integer, USER_ACCESS_CLIENT_COMMENTS integer, USER_ACCESS_COMMENT_MARKUP integer,
    USER_ACCESS_COMMENT_MARKUP_MANDATORY integer, USER_ACCESS_EDIT_TRANSMITTAL_RELEASED integer,
    USER_ACCESS_LINK integer, USER_ACCESS_REFER integer, USER_ACCESS_REFER_DOCUMENT integer,
    USER_ACCESS_SPECTER integer, USER_ACCESS_SQUADCHECK integer, USER_ACCESS_VIEW_DOC integer, USR_ACCESS integer,
    USR_ACCESS_PART integer, VIEW_CST integer, VIEW_TENDER integer,
    IS_MODIFIED integer, CREATED_BY varchar(100), CREATED_ON timestamp, LAST_EDITED_BY varchar(100), LAST_EDITED_ON timestamp);
-- ManageGenealogySecurity reads a user's genealogy rights under this name.
CREATE OR REPLACE VIEW SEC_GENEALOGY_USER AS SELECT R.RELATED_ID AS GENO_KEY, R.* FROM SECURITY_RIGHTS R WHERE R.SECURITY_LEVEL = 5 AND R.LOGIN_NAME IS NOT NULL;

-- The security operation log (CSecurity.ManageLog writes, GetSecuirtyOperationLog reads), the list of the rights
-- with their ids and descriptions, the counters CSecurity.GetNextId raises, and the T-SQL function the log's callers use.
ALTER TABLE SYS_COUNTERS ADD COLUMN IF NOT EXISTS NEXT_LOG_ID integer NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS NEXT_SEC_GROUP_PROPERTY_ID integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS NEXT_SEC_OBJECT_DTL_ID integer NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS NEXT_SEC_USER_PROPERTY_ID integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS NEXT_SEC_USER_OBJECT_DTL_ID integer NOT NULL DEFAULT 0;
CREATE TABLE IF NOT EXISTS SECURITY_ATTRIBUTES_MASTER (SECURITY_ID integer PRIMARY KEY, FIELD_NAME varchar(100) NOT NULL UNIQUE, DESCRIPTION varchar(400));
CREATE TABLE IF NOT EXISTS SEC_OPERATION_LOG (
    LOG_ID integer PRIMARY KEY, OBJECT_TYPE integer, USER_ID integer, LOG_TIME timestamp, IP_ADDRESS varchar(100),
    INHERITED_OBJECT_ID integer, INHERITED_MODE integer);
CREATE TABLE IF NOT EXISTS SEC_OPERATION_LOG_DETAILS (
    LOG_ID integer NOT NULL, SECURITY_ID integer, OBJECT_ID integer, RESOURCE_ID integer, RESOURCE_TYPE integer, OLD_VALUE integer, VALUE integer);
CREATE SCHEMA IF NOT EXISTS dbo;
CREATE OR REPLACE FUNCTION dbo.fnGetuserID(sLoginName text) RETURNS integer LANGUAGE sql STABLE AS
$$ SELECT USER_ID FROM USER_MSTR WHERE upper(LOGIN_NAME) = upper(sLoginName) $$;
-- Defect categories keep who made and last changed them (CMaster.CreateDefectCategory).
ALTER TABLE DEFECT_CATEGORY_MASTER ADD COLUMN IF NOT EXISTS CREATED_BY integer, ADD COLUMN IF NOT EXISTS CREATED_ON timestamp,
    ADD COLUMN IF NOT EXISTS LAST_EDITED_BY integer, ADD COLUMN IF NOT EXISTS LAST_EDITED_ON timestamp;
-- The counters of the defect module (CDefectManagement.GetNextId): each NEXT_ column holds the next number to give.
CREATE TABLE IF NOT EXISTS COUNTERS_DEFECT (NEXT_DEFECT_CATEGORY_ID integer NOT NULL DEFAULT 1);
ALTER TABLE COUNTERS_DEFECT ADD COLUMN IF NOT EXISTS NEXT_DEFECT_CATEGORY_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NEXT_SNAG_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_ISSUE_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NEXT_NCR_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_SNAG_PROCESS_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NEXT_ISSUE_PROCESS_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_NCR_PROCESS_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NEXT_SNAG_GROUP_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_ISSUE_GROUP_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NEXT_NCR_GROUP_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_OPERATION_LOG_ID integer NOT NULL DEFAULT 1;
-- The codes and descriptions of a defect category's path from the top, one pair per level (ManageDefectCategoryLevel).
ALTER TABLE DEFECT_CATEGORY_MASTER ADD COLUMN IF NOT EXISTS LEVEL_CODE_0 varchar(100), ADD COLUMN IF NOT EXISTS LEVEL_DESC_0 varchar(400),
    ADD COLUMN IF NOT EXISTS LEVEL_CODE_1 varchar(100), ADD COLUMN IF NOT EXISTS LEVEL_DESC_1 varchar(400),
    ADD COLUMN IF NOT EXISTS LEVEL_CODE_2 varchar(100), ADD COLUMN IF NOT EXISTS LEVEL_DESC_2 varchar(400),
    ADD COLUMN IF NOT EXISTS LEVEL_CODE_3 varchar(100), ADD COLUMN IF NOT EXISTS LEVEL_DESC_3 varchar(400),
    ADD COLUMN IF NOT EXISTS LEVEL_CODE_4 varchar(100), ADD COLUMN IF NOT EXISTS LEVEL_DESC_4 varchar(400),
    ADD COLUMN IF NOT EXISTS LEVEL_CODE_5 varchar(100), ADD COLUMN IF NOT EXISTS LEVEL_DESC_5 varchar(400);

-- Document/file templates (TEMPLATE_HEADER, ids from NEXT_TEMPLATE_ID of SYS_COUNTERS) with the properties each maps
-- (TEMPLATE_DETAILS, ids from NEXT_TEMPLATE_DETAILS_ID of COUNTERS_MASTER) and their workflow/group settings; the properties a
-- template can map (PROPERTY_MASTER: PROPERTY_TYPE 1 system, OBJECT_TYPE_ID the object the field is read from); the file types
-- a template file may have; a vendor template's own properties and value lists; the objects a template is linked to.
ALTER TABLE SYS_COUNTERS ADD COLUMN IF NOT EXISTS NEXT_TEMPLATE_ID integer NOT NULL DEFAULT 0;
ALTER TABLE COUNTERS_MASTER ADD COLUMN IF NOT EXISTS NEXT_TEMPLATE_DETAILS_ID integer NOT NULL DEFAULT 0;
CREATE TABLE IF NOT EXISTS PROPERTY_MASTER (
    PROPERTY_ID integer PRIMARY KEY, PROPERTY_TYPE integer NOT NULL DEFAULT 1, OBJECT_TYPE_ID integer, TEMPLATE_CATEGORY_ID integer,
    FIELD_NAME varchar(100) NOT NULL, DISPLAY_FIELD_NAME varchar(200), DATA_TYPE integer);
CREATE TABLE IF NOT EXISTS MAPPING_FILE_EXTENTIONS (FILE_EXTETION varchar(20) PRIMARY KEY);
CREATE TABLE IF NOT EXISTS TEMPLATE_HEADER (
    TEMPLATE_ID integer PRIMARY KEY, TEMPLATE_NAME varchar(200), TEMPLATE_CATEGORY_ID integer NOT NULL, TEMPLATE_FILE_TYPE varchar(20),
    TEMPLATE_OBJECT_TYPE integer, FILE_NAMING_LOGIC integer, INSERT_TEMPLATE integer, FILE_ID integer, USE_DESKTOP_CONNECTOR integer,
    MAP_DESKTOP_CONNECTOR integer, REMARKS varchar(4000), CREATED_BY integer, CREATED_ON timestamp, LAST_EDITED_BY integer, LAST_EDITED_ON timestamp);
CREATE TABLE IF NOT EXISTS TEMPLATE_DETAILS (
    TEMPLATE_ID integer NOT NULL, TEMPLATE_DETAILS_ID integer PRIMARY KEY, SL_NO integer, CONTAINER varchar(200), LOCATION varchar(200),
    SECTION integer, PROPERTY_ID integer NOT NULL, PROPERTY_TYPE integer NOT NULL, RELATED_PROPERTY_ID integer, MAPPING_MODE integer);
CREATE TABLE IF NOT EXISTS TEMPLATE_DETAIL_MORE_INFO (
    TEMPLATE_DETAILS_ID integer NOT NULL, WF_ID integer, WF_TEAM_ID integer, STAGE_ID integer, GROUP_CODE integer,
    UPDATE_IN_FIRST_REV_ONLY integer, IS_HIDDEN integer, IS_MANDATORY integer, CLASS_ID integer, INCLUDE_TIME integer);
CREATE TABLE IF NOT EXISTS TEMPLATE_PROPERTIES (
    TEMPLATE_ID integer NOT NULL, TEMPLATE_PROPERTY_ID integer NOT NULL, TEMPLATE_PROPERTY_NAME varchar(200), TEMPLATE_PROPERTY_DESC varchar(400),
    TEMPLATE_PROPERTY_TYPE integer, DATA_TYPE integer, IS_MANDATORY integer, GROUP_NAME varchar(200), MAX_SCORE numeric(18, 2), SL_NO integer,
    DEFECT_CATEGORY_ID integer);
CREATE TABLE IF NOT EXISTS TEMPLATE_PROPERTY_LOV (TEMPLATE_ID integer NOT NULL, TEMPLATE_PROPERTY_ID integer NOT NULL, LOV_ID integer, LOV_VALUE varchar(400), SL_NO integer);
-- Templates linked to genealogy nodes (CGenealogy.SaveGenealogySettings) and to projects (CProjects.UpdateProject);
-- a business-process template's own workflow (header, stage details, activities) and the tender stages using a document
-- template, which are cleared with the template.
CREATE TABLE IF NOT EXISTS DOC_GENO_TEMPLATES (GENO_KEY integer NOT NULL, TEMPLATE_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS WORKFLOW_TEMPLATE_HEADER (TEMPLATE_ID integer NOT NULL, WF_ID integer);
CREATE TABLE IF NOT EXISTS WORKFLOW_TEMPLATE_DETAILS (TEMPLATE_ID integer NOT NULL, STAGE_ID integer);
CREATE TABLE IF NOT EXISTS WORKFLOW_TEMPLATE_ACTIVITY (TEMPLATE_ID integer NOT NULL, STAGE_ID integer, ACTIVITY_ID integer);
CREATE TABLE IF NOT EXISTS TENDER_STAGE_DOC_TEMPLATES (TENDER_ID integer, STAGE_ID integer, TEMPLATE_ID integer NOT NULL);
-- A project's operation log (CProjects.LogOperation) and its counter (GetNextId OperationLog reads ORDER_COUNTER)
CREATE TABLE IF NOT EXISTS ORDER_COUNTER (NEXT_OPERATION_LOG_ID integer NOT NULL DEFAULT 1);
CREATE TABLE IF NOT EXISTS ORDER_OPERATION_LOG (
    OPERATION_ID bigint PRIMARY KEY, OPERATION_TYPE integer, OBJECT_TYPE integer, OBJECT_ID integer, LOGIN_NAME varchar(100), LOG_TIME timestamp,
    DESCRIPTION text, REVISION_NO integer, IP_ADDRESS varchar(100));
-- Project (order) set-up tables as CProjects' Manage entries write them: systems, areas, status codes, boards, documents, types,
-- references, lifecycles, templates, line items, distribution lists, IP addresses, booking codes, rules, disciplines, reopenings, specialisations
CREATE TABLE IF NOT EXISTS ORDER_SYSTEM (ORDER_ID integer, ORD_SYS_ID integer, PART_ID integer, SYSTEM_CODE varchar(255), DESCRIPTION varchar(4000), UOM varchar(255), QTY numeric(18,2), FILTER_TASK_RES_SYSTEM integer, WF_TEAM_ID integer, PARENT_ORD_SYS_ID integer);
CREATE TABLE IF NOT EXISTS ORDER_SYSTEM_RESOURCES (ORDER_ID integer, ORD_SYS_ID integer, USER_GROUP_ID integer, LOGIN_NAME varchar(255));
CREATE TABLE IF NOT EXISTS ORDER_SYSTEM_VENDORS (ORDER_ID integer, ORD_SYS_ID integer, VENDOR_CODE varchar(255));
CREATE TABLE IF NOT EXISTS ORDER_AREA (ORDER_ID integer, ORD_AREA_ID integer, SL_NO integer, AREA_CODE varchar(255), AREA_DESCRIPTION varchar(4000), FILTER_TASK_RES_AREA integer, WF_TEAM_ID integer, PARENT_ORD_AREA_ID integer, WEIGHTAGE numeric(18,2));
CREATE TABLE IF NOT EXISTS ORDER_AREA_RESOURCES (ORDER_ID integer, ORD_AREA_ID integer, USER_GROUP_ID integer, LOGIN_NAME varchar(255), RESOURCE_TYPE integer);
CREATE TABLE IF NOT EXISTS ORDER_APP_STATUS_CODES (ORDER_ID integer, APP_STAT_CODE varchar(255), DESCRIPTION varchar(4000), CLIENT_CODE varchar(255), PERCENTAGE_APPROVAL numeric(18,2), FIRST_ANTICIPATED integer, REVISION_REQUIRED integer);
CREATE TABLE IF NOT EXISTS ORDER_INT_STATUS_CODES (ORDER_ID integer, INT_STATUS_CODE varchar(255), INT_STATUS_DESC varchar(4000), REVISION_REQUIRED integer);
CREATE TABLE IF NOT EXISTS ORDER_MOM_BOARD (ORDER_ID integer, BOARD_CODE varchar(255), NEXT_SERIAL_NO integer, IS_DEFAULT integer);
CREATE TABLE IF NOT EXISTS ORDER_DOCUMENTS (ORDER_ID integer, IDOC_ID integer, LINK_TYPE integer, INT_REV_NO integer);
CREATE TABLE IF NOT EXISTS ORDER_TYPE (ORDER_ID integer, ORDER_TYPE_ID integer, ORD_ITEM_ID integer, ITEM_NAME varchar(255), SITE_NAME varchar(255));
CREATE TABLE IF NOT EXISTS ORDER_REFERENCE (ORDER_ID integer, REF_ORDER_ID integer);
CREATE TABLE IF NOT EXISTS ORDER_LCS (ORDER_ID integer, STATUS_CODE varchar(255), ORD_LCS_ID integer, REV_SERIES_ID integer, ESTIMATED_EFFORT numeric(18,2), STATUS_DESC varchar(4000), TRANS_TYPE_CODE varchar(255), AGING_DAYS integer, USE_EXISTING_REV_SERIES integer, RESTRICT_OVERRIDING_ON_TRANSMITTAL integer);
CREATE TABLE IF NOT EXISTS ORDER_DOC_TEMPLATES (ORDER_ID integer, TEMPLATE_ID integer);
CREATE TABLE IF NOT EXISTS ORDER_MEETING_TEMPLATES (ORDER_ID integer, TEMPLATE_ID integer);
CREATE TABLE IF NOT EXISTS ORDER_TIMELOG_ACTIVITY (ORDER_ID integer, ACTIVITY_ID integer);
CREATE TABLE IF NOT EXISTS ORDER_LINE_ITEMS (ORDER_ID integer, ORD_LINE_ITEM_ID integer, LINE_ITEM_STATUS integer, CUSTOMER_PART_NUMBER varchar(255), RESPONSE_DATE timestamp, REQUIRED_DELIVERY_DATE timestamp, COMPLETED_BY varchar(255), COMPLETED_ON timestamp, OBJECT_ID integer, OBJECT_TYPE integer, DESCRIPTION varchar(4000), UOM varchar(255), QUANTITY numeric(18,2));
CREATE TABLE IF NOT EXISTS ORDER_LCS_USER_DISTRIBUTION (ORDER_ID integer, STATUS_CODE varchar(255), LOGIN_NAME varchar(255), USER_TYPE integer, USER_SL_NO integer, NO_OF_COPIES integer, DIST_LIST_ID integer);
CREATE TABLE IF NOT EXISTS ORDER_LCS_USER_GROUP_DISTRIBUTION (ORDER_ID integer, STATUS_CODE varchar(255), GROUP_CODE integer, USER_TYPE integer, DIST_LIST_ID integer);
CREATE TABLE IF NOT EXISTS ORDER_LCS_USER_DISTRIBUTION_EXT (ORDER_ID integer, STATUS_CODE varchar(255), DIST_LIST_ID integer, EMAIL_ADDRESS_ID integer, USER_TYPE integer, USER_SL_NO integer);
CREATE TABLE IF NOT EXISTS ORDER_APR_REQ_CODES (ORDER_ID integer, APR_REQ_CODE varchar(255));
CREATE TABLE IF NOT EXISTS ORDER_DOC_NUM_TEMPLATE (ORDER_ID integer, DOC_NUM_TEMPLATE_ID integer, IS_INTERNAL_TYPE integer, IS_CLIENT_TYPE integer, IS_VENDOR_TYPE integer);
-- ORDER_TRANS_DISTRIBUTION.USER_ID holds the LOGIN_NAME of the input (CProjects.ValidateAddOrderTransTypeDistributionList/.AddOrderTransTypeDistributionList/.RemoveOrderTransTypeDistributionList).
CREATE TABLE IF NOT EXISTS ORDER_TRANS_DISTRIBUTION (ORDER_ID integer, TRANS_TYPE_CODE varchar(255), USER_ID varchar(255), USER_TYPE integer, USER_SL_NO integer, NO_OF_COPIES integer, DIST_LIST_ID integer);
CREATE TABLE IF NOT EXISTS DISTRIBUTION_LIST_ORDER_GROUP (ORDER_ID integer, TRANS_TYPE_CODE varchar(255), GROUP_CODE integer, USER_TYPE integer, DIST_LIST_ID integer);
CREATE TABLE IF NOT EXISTS ORDER_TRANS_DISTRIBUTION_EXT (ORDER_ID integer, TRANS_TYPE_CODE varchar(255), DIST_LIST_ID integer, EMAIL_ADDRESS_ID integer, USER_TYPE integer, USER_SL_NO integer);
CREATE TABLE IF NOT EXISTS ORDER_TENDER_INT_DISTRIBUTION_LIST (ORDER_ID integer, USER_ID integer);
CREATE TABLE IF NOT EXISTS ORDER_IP_ADDRESS (ORDER_ID integer, ORDER_IP_ADDRESS_ID integer, IP_ADDRESS_TYPE integer, IP_ADDRESS_START varchar(255), IP_ADDRESS_END varchar(255), DESCRIPTION varchar(4000));
CREATE TABLE IF NOT EXISTS ORDER_TIMELOG_BOOKINGCODE (ORDER_ID integer, BOOKING_CODE_ID integer, BOOKING_CODE varchar(255), BOOKING_CODE_DESC varchar(4000), STATUS integer);
CREATE TABLE IF NOT EXISTS ORDER_TIMELOG_LOCK_EXCEPTIONS (EXCEPTION_ID integer, USER_ID integer, ORDER_ID integer, DATE_FROM timestamp, DATE_TO timestamp, VALIDITY_DATE timestamp, CREATED_BY varchar(255), CREATED_ON timestamp, LAST_EDITED_BY varchar(255), LAST_EDITED_ON timestamp, STATUS integer);
CREATE TABLE IF NOT EXISTS ORDER_RULE_ACCESS_USER_GROUP (RULE_ID integer, GROUP_ID integer, CREATED_BY varchar(255), CREATED_ON timestamp);
CREATE TABLE IF NOT EXISTS ORDER_TRANS_TYPE_XCHANGE_ORIGIN (ORDER_ID integer, TRANS_TYPE_CODE varchar(255), ORIGIN_ID integer);
CREATE TABLE IF NOT EXISTS ORDER_RULE (RULE_ID integer, SL_NO integer, RULE_SET_ID integer, RULE_DESCRIPTION varchar(4000), RULE_TEXT varchar(4000), COMPLETION_PERCENTAGE_RULE numeric(18,2), FORECAST_FINISH_DATE timestamp, PLAN_FINISH_DATE timestamp, RULE_TEXT_INTERNAL varchar(4000), APPLY_ONLY_WHILE_ROUTING integer, COMPLETION_CUST_PERCENTAGE_RULE numeric(18,2));
CREATE TABLE IF NOT EXISTS ORDER_RULE_DTLS (RULE_ID integer, ATTRIBUTE_ID integer, ATTRIBUTE_VALUE varchar(255));
CREATE TABLE IF NOT EXISTS ORDER_RULE_SET_MSTR (RULE_SET_ID integer, ORDER_ID integer, RULE_SET_NAME varchar(255), TASK_LINK_CRITERIA_DISPLAY varchar(255), TASK_LINK_CRITERIA varchar(255), RULE_SET_TYPE integer, PROGRESS_VALUE_TYPE integer);
CREATE TABLE IF NOT EXISTS ORDER_RES_DISCIPLINE (ORDER_ID integer, LOGIN_NAME varchar(255), DISCIPLINE_CODE varchar(255));
CREATE TABLE IF NOT EXISTS ORDER_REOPEN (ORDER_ID integer, REOPEN_REASON varchar(4000), REV_SERIES_ID integer, INT_REV_NO integer, REOPENED_BY varchar(255), REOPENED_ON timestamp);
CREATE TABLE IF NOT EXISTS ORDER_SPECIALISATION (ORDER_SPECIALISATION_ID integer, ORDER_ID integer, SPECIALISATION_ID integer, CREATED_BY varchar(255), CREATED_ON timestamp);
CREATE TABLE IF NOT EXISTS ORDER_SPECIALISATION_AREA (ORDER_SPECIALISATION_ID integer, ORD_AREA_ID integer, CREATED_BY varchar(255), CREATED_ON timestamp);
CREATE TABLE IF NOT EXISTS ORDER_SPECIALISATION_ATTACHMENTS (ORDER_SPECIALISATION_ID integer, OBJECT_ID integer, OBJECT_TYPE integer, ATTACHMENT_DESCRIPTION varchar(4000), ATTACHMENT_TYPE integer, CREATED_BY varchar(255), CREATED_ON timestamp);
CREATE TABLE IF NOT EXISTS ORDER_SPECIALISATION_RESOURCES (ORDER_SPECIALISATION_ID integer, USER_ID integer, CAN_ADD_BOQ integer, CAN_EDIT_BOQ integer, CAN_REMOVE_BOQ integer, CAN_VIEW_BOQ integer);
CREATE TABLE IF NOT EXISTS ORDER_REPLICA_SERVER_CONFIG (ORDER_ID integer, SERVER_ID integer);
ALTER TABLE ORDER_TRANSMITTAL_TYPES ADD COLUMN IF NOT EXISTS REV_REQ_EXT_AGENCY_DOCS integer, ADD COLUMN IF NOT EXISTS IS_CLIENT_DOC_NO_MANDATORY integer, ADD COLUMN IF NOT EXISTS CONVERT_RPT_TO_PDF integer, ADD COLUMN IF NOT EXISTS START_SERIAL_NO integer, ADD COLUMN IF NOT EXISTS LAST_GENERATED_NO integer, ADD COLUMN IF NOT EXISTS IS_LCS_MANDATORY integer, ADD COLUMN IF NOT EXISTS DISTR_OPTION integer, ADD COLUMN IF NOT EXISTS OVERRIDE_DISTR_OPTION integer, ADD COLUMN IF NOT EXISTS REQ_MAIL_ATTCH_DISTR_USERS integer, ADD COLUMN IF NOT EXISTS ROUTE_ON_RELEASE integer, ADD COLUMN IF NOT EXISTS FILTER_RESOURCES integer, ADD COLUMN IF NOT EXISTS REPORT_TEMPLATE_ID integer, ADD COLUMN IF NOT EXISTS TRANS_CATEGORY integer, ADD COLUMN IF NOT EXISTS CAN_OVERRIDE_DISTRIBUTION_LIST integer, ADD COLUMN IF NOT EXISTS AUTOMATIC_LIVE_COMMENTS integer, ADD COLUMN IF NOT EXISTS REF_DOC_DET_IN_COVERSHEET integer, ADD COLUMN IF NOT EXISTS ALLOW_MULT_TRANS_FOR_SAME_DOC_REV integer, ADD COLUMN IF NOT EXISTS SEND_MAILS_IN_BCC integer, ADD COLUMN IF NOT EXISTS ASSIGN_TRANS_RECIPIENTS_TO_WF_STAGE integer, ADD COLUMN IF NOT EXISTS RELEASE_MAIL_MODE integer, ADD COLUMN IF NOT EXISTS IS_TRANS_REPORT_MANDATORY integer, ADD COLUMN IF NOT EXISTS AUTO_EXPIRE_TRANS_DISTRIBUTION_LINK integer, ADD COLUMN IF NOT EXISTS ALLOW_DOC_WITH_TRANS_LCS integer, ADD COLUMN IF NOT EXISTS ALLOW_DOC_WITH_SAME_LCS integer, ADD COLUMN IF NOT EXISTS USE_COMMON_EMAIL_ID_FOR_TRANSMITTAL_RELEASE integer, ADD COLUMN IF NOT EXISTS EMAIL_ADDRESS varchar(255), ADD COLUMN IF NOT EXISTS EMAIL_PWD varchar(255), ADD COLUMN IF NOT EXISTS ALLOW_TRANS_ACK_ONLY_TO_RECIPIENTS integer, ADD COLUMN IF NOT EXISTS WRENCH_XCHANGE_ENABLED integer, ADD COLUMN IF NOT EXISTS DISTRIBUTION_LINK_EXPIRY_DAYS integer, ADD COLUMN IF NOT EXISTS RESTRICT_TRANSMITTAL_VISIBLITY_TO_USER integer;
-- Project (order) columns UpdateProject writes and GetProjectDetails reads back; the attached correspondence, the transmittal types' lifecycles,
-- file paths, genealogy nodes, file matching options, role costs, transmittal mail templates and auto-numbering blocks of a project
ALTER TABLE ORDER_MASTER ADD COLUMN IF NOT EXISTS ACT_DUR_BASED_ON integer, ADD COLUMN IF NOT EXISTS BLOCK_TIMELOG_EXCEED_PLANNED_TIME integer,
    ADD COLUMN IF NOT EXISTS LAST_ARCHIVED_BY integer, ADD COLUMN IF NOT EXISTS LAST_ARCHIVED_ON timestamp, ADD COLUMN IF NOT EXISTS USE_MINOR_TILL_FIRST_APPROVAL integer,
    ADD COLUMN IF NOT EXISTS WRENCH_DRIVE_ROOT_PATH varchar(1000), ADD COLUMN IF NOT EXISTS XREF_ENABLED integer;
CREATE TABLE IF NOT EXISTS ORDER_CORRESPONDENCE (ORDER_ID integer, CORR_ID integer, GROUP_ID integer, INT_REV_NO integer);
CREATE TABLE IF NOT EXISTS ORDER_TRANSMITTAL_TYPES_LCS (ORDER_ID integer, TRANS_TYPE_CODE varchar(255), STATUS_CODE varchar(255));
CREATE TABLE IF NOT EXISTS ORDER_FILE_PATH (ORDER_FILE_PATH_ID integer, ORDER_ID integer, FILE_PATH varchar(1000));
CREATE TABLE IF NOT EXISTS ORDER_GENEALOGY (ORDER_GENO_ID integer, ORDER_ID integer, GENO_KEY integer, WF_TEAM_ID integer, ORD_LCS_ID integer);
CREATE TABLE IF NOT EXISTS ORDER_FILE_MATCHING_HDR (FILE_MATCHING_ID integer, ORDER_ID integer, FILE_MATCHING_DESC varchar(4000));
CREATE TABLE IF NOT EXISTS ORDER_FILE_MATCHING_DTL (FILE_MATCHING_ID integer, SL_NO integer, PROPERTY_NAME varchar(255), PROPERTY_CAPTION varchar(255), IS_BASIC integer,
    IS_CUST_PROPERTY integer, FROM_POSITION integer, FROM_CHARACTER varchar(50), TO_POSITION integer, TO_CHARACTER varchar(50), NO_OF_CHARACTER integer);
CREATE TABLE IF NOT EXISTS ORDER_GROUP (ORDER_GROUP_ID integer, ORDER_ID integer, GROUP_ID integer, COST numeric(18,2), OVERTIME_RATE numeric(18,2), CURRENCY_ID integer);
CREATE TABLE IF NOT EXISTS ORDER_TRANS_TYPE_MAIL_TMPL (ORDER_TRANS_TYPE_MAIL_TMPL_ID integer, ORDER_ID integer, TRANS_TYPE_CODE varchar(255), OPERATION_ID integer, MAIL_TMPL_ID integer);
CREATE TABLE IF NOT EXISTS ORDER_RULE_ATTR_MSTR (ATTRIBUTE_ID integer PRIMARY KEY, ATTRIBUTE_NAME varchar(255), ATTRIBUTE_DATA_TYPE integer);
CREATE TABLE IF NOT EXISTS ORDER_RESOURCES_EXT (ORDER_ID integer NOT NULL, EMAIL_ADDRESS_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS ORDER_DOC_LINK_TYPES (ORDER_ID integer NOT NULL, LINK_TYPE_ID integer NOT NULL, ALLOW_LINKING integer, IS_XREF_MANDATORY integer, PROCESS_XREF_AUTOMATICALLY integer);
-- A genealogy node's project settings that ReleaseProject and CompleteProject read (0: line items, release not mandatory)
ALTER TABLE DP_LEVEL_PROJECT ADD COLUMN IF NOT EXISTS IS_LINE_ITEM_MANDATORY integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS IS_RELEASE_MANDATORY integer NOT NULL DEFAULT 0;
-- A new project is open (ORDER_STATUS 0; ReleaseProject writes 2, CompleteProject 1, ReopenProject 0 again)
ALTER TABLE ORDER_MASTER ALTER COLUMN ORDER_STATUS SET DEFAULT 0;
ALTER TABLE ORDER_MASTER ADD COLUMN IF NOT EXISTS RELEASED_BY varchar(100), ADD COLUMN IF NOT EXISTS RELEASED_ON timestamp;
ALTER TABLE ORDER_MASTER ADD COLUMN IF NOT EXISTS COMPLETED_BY varchar(100), ADD COLUMN IF NOT EXISTS COMPLETED_ON timestamp;
-- The tenders of a project, which RemoveProject checks before it removes the project (the tender module adds its columns)
CREATE TABLE IF NOT EXISTS TENDER_DTL (TENDER_ID integer, ORDER_ID integer);
ALTER TABLE TENDER_DTL ADD COLUMN IF NOT EXISTS TENDER_REF_NO varchar(255);
-- The workflow level's stage rights (ManageWorkflowSecurity, GENERIC 1015/1016) name the team of a controlled workflow.
ALTER TABLE SECURITY_RIGHTS ADD COLUMN IF NOT EXISTS WF_TEAM_ID integer;
-- CSecurity.CheckBOMObjectSecurity checks a product structure's rights on the part it is built for.
CREATE TABLE IF NOT EXISTS BOM_HDR (BOM_ID integer PRIMARY KEY, PARENT_PART_ID integer);
-- Property level: a custom property of an object type kept for users or groups (CSecurity.CreatePropertySecurity),
-- within projects or genealogy nodes (the object details); CSecurity.CheckCustomPropertySecurity reads them (CORE 4).
CREATE TABLE IF NOT EXISTS SEC_USER_PROPERTY_HDR (SEC_USER_PROPERTY_ID integer PRIMARY KEY, USER_ID integer NOT NULL, PROPERTY_ID integer NOT NULL,
    PROPERTY_TYPE integer, CUSTOM_OBJECT_TYPE integer);
CREATE TABLE IF NOT EXISTS SEC_USER_PROPERTY_OBJECT_DTL (SEC_OBJECT_DTL_ID integer PRIMARY KEY, SEC_USER_PROPERTY_ID integer NOT NULL, ORDER_ID integer,
    GENO_KEY integer, EXCLUDE_ACTIVE_WF_USER integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS SEC_GROUP_PROPERTY_HDR (SEC_GROUP_PROPERTY_ID integer PRIMARY KEY, GROUP_CODE integer NOT NULL, PROPERTY_ID integer NOT NULL,
    PROPERTY_TYPE integer, CUSTOM_OBJECT_TYPE integer);
CREATE TABLE IF NOT EXISTS SEC_GROUP_PROPERTY_OBJECT_DTL (SEC_OBJECT_DTL_ID integer PRIMARY KEY, SEC_GROUP_PROPERTY_ID integer NOT NULL, ORDER_ID integer,
    GENO_KEY integer, EXCLUDE_ACTIVE_WF_USER integer NOT NULL DEFAULT 0);
-- The record queries that BizLogic #1 gives each calling class (CProjects, CDocument, CRequestForInformation, CWorkflow)
-- The WBS reference number (WORKBREAKDOWNSTRUCTURE #1 for CWorkBreakdownStructure.ValidateUpdateWBS) and the user caches (Utilities #5 for CUtility.GetCacheDetails)
ALTER TABLE CACHE_DETAILS ADD COLUMN IF NOT EXISTS LOGIN_NAME varchar(100), ADD COLUMN IF NOT EXISTS CACHE_TYPE integer, ADD COLUMN IF NOT EXISTS CACHE_ITEM_TYPE integer,
    ADD COLUMN IF NOT EXISTS CACHE_ITEM_ID varchar(200), ADD COLUMN IF NOT EXISTS CACHE_VALUE text;
-- Origins (companies) as CMaster.ManageOrigin keeps them: ORIGIN the origin type (DOC_ORG_MSTR.ID), ORIGIN_STR its code and
-- ORIGIN_TYPE its description, the address and contacts; DOC_ORG_MSTR the origin types.
ALTER TABLE ORIGIN ALTER COLUMN ORIGIN_TYPE TYPE varchar(200) USING ORIGIN_TYPE::varchar;
ALTER TABLE ORIGIN ADD COLUMN IF NOT EXISTS ORIGIN_STR varchar(50), ADD COLUMN IF NOT EXISTS ADDR1 varchar(400), ADD COLUMN IF NOT EXISTS ADDR2 varchar(400),
    ADD COLUMN IF NOT EXISTS ADDR3 varchar(400), ADD COLUMN IF NOT EXISTS CITY varchar(200), ADD COLUMN IF NOT EXISTS PHONE varchar(100),
    ADD COLUMN IF NOT EXISTS MOBILE varchar(100), ADD COLUMN IF NOT EXISTS FAX varchar(100), ADD COLUMN IF NOT EXISTS EMAIL varchar(200),
    ADD COLUMN IF NOT EXISTS ADDL_CONTACT_DETAILS varchar(4000), ADD COLUMN IF NOT EXISTS DOC_ORIGIN integer, ADD COLUMN IF NOT EXISTS USED_IN_DOCCAT integer,
    ADD COLUMN IF NOT EXISTS MAXIMUM_ALLOWED_FILE_SIZE bigint, ADD COLUMN IF NOT EXISTS DEFAULT_USER_ID integer, ADD COLUMN IF NOT EXISTS SRV_ID integer,
    ADD COLUMN IF NOT EXISTS LAST_EDITED_BY varchar(100), ADD COLUMN IF NOT EXISTS LAST_EDITED_ON timestamp;
CREATE TABLE IF NOT EXISTS DOC_ORG_MSTR (ID integer PRIMARY KEY, CODE varchar(50) NOT NULL, DESCR varchar(200) NOT NULL);
ALTER TABLE DOC_ORG_MSTR ADD COLUMN IF NOT EXISTS CAN_MODIFY_PERSONAL_EMAILID integer NOT NULL DEFAULT 1;
CREATE TABLE IF NOT EXISTS ORIGIN_LOCATION_LINK (ORIGIN_ID integer NOT NULL, LOCATION_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS ORIGIN_SPECIALISATION_LINK (ORIGIN_ID integer NOT NULL, SPECIALISATION_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS WRENCH_XCHANGE_ORIGIN_DETAILS (ORIGIN_ID integer NOT NULL, SYSTEM_ID varchar(100), STATUS integer, CONNECTION_TYPE integer, SERVER_URL varchar(400));
-- The origins linked under an origin (CMaster.ManageSubOrigin).
CREATE TABLE IF NOT EXISTS ORIGIN_SUB_ORIGIN (ORIGIN_ID integer NOT NULL, SUB_ORIGIN_ID integer NOT NULL);
-- The results a checklist item can be checked with (GetChecklistResultMasterList; CHECK_RESULT of a checklist's items).
CREATE TABLE IF NOT EXISTS CHECKLIST_CHECK_RESULT_MASTER (
    CHECK_RESULT_ID integer PRIMARY KEY, CHECK_RESULT_CODE varchar(50) NOT NULL, CHECK_RESULT_DESC varchar(200), IS_ACTIVE integer NOT NULL DEFAULT 1);
-- Meeting types, two levels (CMaster.CreateMeetingType, .UpdateMeetingType, .RemoveMeetingType); ids from the meeting counters (MEETING_SETTING_ID).
CREATE TABLE IF NOT EXISTS MEETING_TYPE_MASTER (
    MEETING_TYPE_ID integer PRIMARY KEY, MEETING_TYPE_PARENT_ID integer, LEVEL_NUMBER integer NOT NULL DEFAULT 0, MEETING_TYPE_NAME varchar(200) NOT NULL,
    SL_NO integer, CREATED_USER_ID integer, CREATED_ON timestamp, LAST_EDITED_USER_ID integer, LAST_EDITED_ON timestamp);
CREATE TABLE IF NOT EXISTS MEETING_TYPE_MAIL_OPERATION_LINK (MEETING_TYPE_ID integer NOT NULL);
ALTER TABLE COUNTERS_MEETING ADD COLUMN IF NOT EXISTS NEXT_MEETING_TYPE_ID integer NOT NULL DEFAULT 1;
-- RFI types, kept through the master engine (master 120, CMaster.CreateRFIType) with the user groups that handle them.
CREATE TABLE IF NOT EXISTS RFI_TYPE_MASTER (
    RFI_TYPE_ID integer PRIMARY KEY, RFI_TYPE integer NOT NULL, DESCRIPTION varchar(400), RFI_CATEGORY integer,
    AGEING_DAYS_HIGH integer, AGEING_DAYS_MEDIUM integer, AGEING_DAYS_LOW integer, CREATED_BY varchar(100), CREATED_ON timestamp,
    LAST_EDITED_BY varchar(100), LAST_EDITED_ON timestamp);
CREATE TABLE IF NOT EXISTS RFI_TYPE_USER_GROUPS (RFI_TYPE_ID integer NOT NULL, USER_GROUP_CODE integer NOT NULL, CREATED_BY integer, CREATED_ON timestamp);
CREATE TABLE IF NOT EXISTS ORDER_RFI_TYPES (ORDER_ID integer NOT NULL, RFI_TYPE_ID integer NOT NULL);
ALTER TABLE RFI_HDR ADD COLUMN IF NOT EXISTS RFI_TYPE_ID integer;
-- Activity masters (CMaster.CreateActivityMaster to .GetActivityMasterDetails): the activity's code, its sub-activities, disciplines, project types and workflow stages;
-- ids from SYS_COUNTERS.NEXT_ACTIVITY_ID (activities and sub-activities).
ALTER TABLE SYS_COUNTERS ADD COLUMN IF NOT EXISTS NEXT_ACTIVITY_ID integer NOT NULL DEFAULT 100;
ALTER TABLE TSHT_ACTIVITY_MASTER ADD COLUMN IF NOT EXISTS ACTIVITY_CODE varchar(100), ADD COLUMN IF NOT EXISTS IS_DELETED integer NOT NULL DEFAULT 0;
ALTER TABLE TSHT_ACTIVITY_DETAILS ADD COLUMN IF NOT EXISTS IS_DELETED integer NOT NULL DEFAULT 0;
CREATE TABLE IF NOT EXISTS TSHT_ACTIVITY_DISCIPLINE (ACTIVITY_ID integer NOT NULL, DISCPLINE_CODE varchar(50) NOT NULL, IS_DELETED integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS TSHT_ACTIVITY_ORDER_TYPE (ACTIVITY_ID integer NOT NULL, ORDER_TYPE_ID integer NOT NULL, IS_DELETED integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS TSHT_ACTIVITY_WORKFLOW (ACTIVITY_ID integer NOT NULL, WF_TEAM_ID integer, STAGE_ID integer, IS_DELETED integer NOT NULL DEFAULT 0);
-- The project (order) types and the cost codes linked with them; a link made on a parent and applied to its
-- children names the cost code it was inherited from.
CREATE TABLE IF NOT EXISTS ORDER_TYPE_MSTR (ORDER_TYPE_ID integer PRIMARY KEY, ORDER_TYPE_DESC varchar(200) NOT NULL);
-- The project types are kept by CMaster.ProjectTypesMaintenance (the legacy admin facade's activity catalogues: ActivityProjectTypes, whose
-- ORDER_TYPE_ID CMaster.ValidateCreateActivityMaster checks here; its ORDER_TYPE_NAME is ORDER_TYPE_DESC); a new type takes the next id.
ALTER TABLE ORDER_TYPE_MSTR ALTER COLUMN ORDER_TYPE_ID ADD GENERATED BY DEFAULT AS IDENTITY, ADD COLUMN IF NOT EXISTS PLANT_ID integer,
    ADD COLUMN IF NOT EXISTS CA_CODE integer, ADD COLUMN IF NOT EXISTS FNA_ID integer, ADD COLUMN IF NOT EXISTS OTC_ID integer,
    ADD COLUMN IF NOT EXISTS SOW_ID integer, ADD COLUMN IF NOT EXISTS LOB varchar(100), ADD COLUMN IF NOT EXISTS IS_ACTIVE integer NOT NULL DEFAULT 1;
CREATE TABLE IF NOT EXISTS COST_CODE_ORDER_TYPE_LINK (COST_CODE_ID integer NOT NULL, ORDER_TYPE_ID integer NOT NULL, INHERITED_FROM_COST_CODE_ID integer);
-- The classes that group characteristics (CMaster.CreateCustomCharClassMaster); ids max + 1 (CMaster.GetNextId).
CREATE TABLE IF NOT EXISTS CUSTOM_CLASS_MSTR (CLASS_ID integer PRIMARY KEY, CLASS_NAME varchar(200) NOT NULL, INHERIT_ON_REVISE integer NOT NULL DEFAULT 0);
-- The list of values of a characteristic within a class (CMaster.ManageCustomCharLOVMaster), the projects a value is
-- kept for, the values chosen on objects, and how a value is shown (SYS_CONFIG.FORMAT_CUST_LOV: 0 value, 1 description, 2 both).
ALTER TABLE SYS_CONFIG ADD COLUMN IF NOT EXISTS FORMAT_CUST_LOV integer NOT NULL DEFAULT 0;
ALTER TABLE COUNTERS_MASTER ADD COLUMN IF NOT EXISTS NEXT_CUSTOM_LOV_ID integer NOT NULL DEFAULT 1;
CREATE TABLE IF NOT EXISTS CUSTOM_LOV_MSTR (
    LOV_ID integer PRIMARY KEY, CLASS_ID integer, CHAR_ID integer NOT NULL, LOV_VALUE varchar(1024) NOT NULL, LOV_DESCRIPTION varchar(1024), LOV_DISPLAY varchar(2100));
CREATE TABLE IF NOT EXISTS CUSTOM_PROJECT_LOV (LOV_ID integer NOT NULL, ORDER_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS CUSTOM_OBJECT_CHAR_LOV_VALUES_REV (OBJECT_TYPE integer NOT NULL, OBJECT_ID integer NOT NULL, OBJECT_REV_NO integer NOT NULL DEFAULT 0, CHAR_ID integer NOT NULL, LOV_ID integer, CHAR_VALUE text);
-- The list of values a number block of type list offers (CMaster.ManagePredefinedLov).
CREATE TABLE IF NOT EXISTS BLOCK_PREDEFINED_LOV (BLOCK_LOV_ID integer PRIMARY KEY, BLOCK_ID integer NOT NULL, LOV_VALUE varchar(400) NOT NULL);
ALTER TABLE COUNTERS_MASTER ADD COLUMN IF NOT EXISTS NEXT_BLOCK_LOV_ID integer NOT NULL DEFAULT 1;   -- ids of a block's value-list rows (CMaster.GetNextId BLOCK_LOV_ID)
-- Who holds a workflow design open for editing (UpdateWFDesignMaster and ReleaseWFDesignMaster set and clear it).
ALTER TABLE WF_MST ADD COLUMN IF NOT EXISTS LOCKED_BY varchar(100), ADD COLUMN IF NOT EXISTS LOCKED_ON timestamp;
-- The settings a workflow team keeps for the workflow form designer and the WBS (panels, action buttons, fields and
-- their users, settings, options, scheduler, progress levels, WBS configurations, consolidated attributes and user
-- visibility, view users); CMaster.RemoveWFteamMaster removes them with the team.
CREATE TABLE IF NOT EXISTS WF_PANELS (WF_TEAM_ID integer NOT NULL, PANEL_ID integer);
CREATE TABLE IF NOT EXISTS WF_ACTION_BTNS (WF_TEAM_ID integer NOT NULL, ACTION_ID integer);
CREATE TABLE IF NOT EXISTS WF_FIELD_DETAILS (WF_TEAM_ID integer NOT NULL, FIELD_ID integer);
CREATE TABLE IF NOT EXISTS WF_FIELD_USERS (WF_TEAM_ID integer NOT NULL, FIELD_ID integer, USER_ID integer);
CREATE TABLE IF NOT EXISTS WF_SETTINGS (WF_TEAM_ID integer NOT NULL, SETTING_ID integer, VALUE varchar(400));
CREATE TABLE IF NOT EXISTS WF_OPTIONS (WF_TEAM_ID integer NOT NULL, OPTION_ID integer, VALUE varchar(400));
CREATE TABLE IF NOT EXISTS WF_SCHEDULER (WF_TEAM_ID integer NOT NULL, SCHEDULE_ID integer);
CREATE TABLE IF NOT EXISTS PPS_LEVEL (WF_TEAM_ID integer NOT NULL, LEVEL_ID integer);
CREATE TABLE IF NOT EXISTS WBS_CONFIGURATIONS (WF_TEAM_ID integer NOT NULL, CONFIG_ID integer, VALUE varchar(400));
CREATE TABLE IF NOT EXISTS WBS_CONSOLIDATED_ATTRIBUTES (WF_TEAM_ID integer NOT NULL, ATTRIBUTE_ID integer);
CREATE TABLE IF NOT EXISTS WBS_USER_VISIBILITY (WF_TEAM_ID integer NOT NULL, USER_ID integer);
CREATE TABLE IF NOT EXISTS WORKFLOW_VIEW_USERS (WF_TEAM_ID integer NOT NULL, USER_ID integer);
ALTER TABLE WBS_DETAILS ADD COLUMN IF NOT EXISTS WF_TEAM_ID integer;
ALTER TABLE WF_TEAM_MST ADD COLUMN IF NOT EXISTS LOCKED_BY varchar(100), ADD COLUMN IF NOT EXISTS LOCKED_ON timestamp;
-- Un-guided workflow stages are stages of the system workflow 1 and its team 1 (seeded with their start stage 1);
-- each links back to the start stage. The stage and user rules of the un-guided workflow (WOW) are removed with a stage.
ALTER TABLE WF_STAGE_DET ADD COLUMN IF NOT EXISTS USER_ACCESS_COMMENT integer, ADD COLUMN IF NOT EXISTS USER_ACCESS_COMMENT_MARKUP integer;
ALTER TABLE WF_TEAM_STAGE_DET ADD COLUMN IF NOT EXISTS USER_ACCESS_COMMENT integer, ADD COLUMN IF NOT EXISTS USER_ACCESS_COMMENT_MARKUP integer;
CREATE TABLE IF NOT EXISTS WF_WOW_STAGE_RULE_DET (STAGE_ID integer NOT NULL, RULE_ID integer, NEXT_STAGE_ID integer);
CREATE TABLE IF NOT EXISTS WF_WOW_USER_RULE_DET (STAGE_ID integer NOT NULL, RULE_ID integer, USER_ID integer);
ALTER TABLE WF_TEAM_STAGE_DET ALTER COLUMN WF_ID DROP NOT NULL;
ALTER TABLE WF_TEAM_LINK_DET ALTER COLUMN WF_ID DROP NOT NULL;
-- Holiday ids (CMaster.GetNextId HOLIDAY_ID) for the holidays UpdateCalendarMaster adds.
ALTER TABLE COUNTERS_MASTER ADD COLUMN IF NOT EXISTS NEXT_HOLIDAY_ID integer NOT NULL DEFAULT 0;
-- A user's personal settings (CMaster.GetDistributionListForCorrespondance reads whether he may use the public lists).
CREATE TABLE IF NOT EXISTS USER_PERSONAL_SETTINGS (LOGIN_NAME varchar(100) NOT NULL);
ALTER TABLE USER_PERSONAL_SETTINGS ADD COLUMN IF NOT EXISTS CAN_USE_PUBLIC_DISTRIBUTION_LIST integer NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS TRACK_MAIL integer, ADD COLUMN IF NOT EXISTS PROMPT_TRACK_MAIL integer, ADD COLUMN IF NOT EXISTS SL_NO integer;
-- Mail templates (ids from NEXT_TRANS_MAIL_TMPL_ID of SYS_COUNTERS) and the properties each one shows.
ALTER TABLE SYS_COUNTERS ADD COLUMN IF NOT EXISTS NEXT_TRANS_MAIL_TMPL_ID integer NOT NULL DEFAULT 0;
CREATE TABLE IF NOT EXISTS TRANS_MAIL_TMPL_MSTR (
    TRANS_MAIL_TMPL_ID integer PRIMARY KEY, CODE varchar(100) NOT NULL, DESCRIPTION varchar(400), OBJECT_TYPE integer, SUBJECT varchar(1000),
    HEADER_MESSAGE text);
CREATE TABLE IF NOT EXISTS TRANS_MAIL_TMPL_DTLS (TRANS_MAIL_TMPL_ID integer NOT NULL, SLNO integer, PROPERTY_ID integer NOT NULL, PROPERTY_TYPE integer NOT NULL);
-- Documents: the servers' vaults and the credentials a server is reached with (CTools.GetServerRow), the file
-- record's upload, check-out and location columns, the revisions (DOC_INFO_REV, the document's columns with the revision
-- date) and versions (DOC_INFO_VER) of a document, and the file types that may be linked (DOC_LINK_TYPES; ORDER_ID NULL
-- for all projects). Columns added to DOC_INFO later are added to DOC_INFO_REV too.
ALTER TABLE SERVER_MST ADD COLUMN IF NOT EXISTS SERVER_USER_NAME varchar(200), ADD COLUMN IF NOT EXISTS SERVER_PASSWORD varchar(400),
    ADD COLUMN IF NOT EXISTS SERVER_DOMAIN varchar(200), ADD COLUMN IF NOT EXISTS SERVER_VAULT_PATH varchar(1000), ADD COLUMN IF NOT EXISTS WRENCH_DRIVE_SHARED_PATH varchar(1000),
    ADD COLUMN IF NOT EXISTS WRENCH_DRIVE_LETTER varchar(20), ADD COLUMN IF NOT EXISTS IS_VAULT_IN_DIFF_DOMAIN integer NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS VAULT_USER_NAME varchar(200), ADD COLUMN IF NOT EXISTS VAULT_PASSWORD varchar(400);
ALTER TABLE FILE_INDEX ADD COLUMN IF NOT EXISTS IS_CHECKEDOUT integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS COUT_BY varchar(100), ADD COLUMN IF NOT EXISTS COUT_ON timestamp,
    ADD COLUMN IF NOT EXISTS COUT_MCID varchar(200), ADD COLUMN IF NOT EXISTS COUT_PATH varchar(1000), ADD COLUMN IF NOT EXISTS CIN_COMMENT varchar(2000),
    ADD COLUMN IF NOT EXISTS IS_ENCRYPTED integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS SOURCE_LOCATION varchar(1000), ADD COLUMN IF NOT EXISTS RELATED_FILE_ID integer,
    ADD COLUMN IF NOT EXISTS CACHE_FILE_ID integer, ADD COLUMN IF NOT EXISTS IS_DELETED integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS FILE_UPLOADED_ON timestamp,
    ADD COLUMN IF NOT EXISTS UPLOADED_BY integer, ADD COLUMN IF NOT EXISTS FILE_SIZE_B bigint, ADD COLUMN IF NOT EXISTS FILE_SIZE_KB bigint,
    ADD COLUMN IF NOT EXISTS GPS_LATITUDE numeric, ADD COLUMN IF NOT EXISTS GPS_LONGITUDE numeric, ADD COLUMN IF NOT EXISTS GPS_ALTITUDE double precision,
    ADD COLUMN IF NOT EXISTS GPS_LOCATION varchar(400), ADD COLUMN IF NOT EXISTS CREATED_ON timestamp NOT NULL DEFAULT getdate();
CREATE TABLE IF NOT EXISTS DOC_INFO_REV (LIKE DOC_INFO INCLUDING DEFAULTS);
ALTER TABLE DOC_INFO_REV ADD COLUMN IF NOT EXISTS REVISED_ON timestamp;
ALTER TABLE DOC_INFO ADD COLUMN IF NOT EXISTS REVISED_ON timestamp;
CREATE TABLE IF NOT EXISTS DOC_INFO_VER (IDOC_ID integer NOT NULL, INT_REV_NO integer NOT NULL, VERSION_NO integer NOT NULL, FILE_ID integer NOT NULL,
    CREATED_BY varchar(100), CREATED_ON timestamp NOT NULL DEFAULT getdate(), COMMENTS varchar(2000), PRIMARY KEY (IDOC_ID, INT_REV_NO, VERSION_NO));
CREATE TABLE IF NOT EXISTS DOC_LINK_TYPES (EXTENSION varchar(50) NOT NULL, ALLOW_LINKING integer NOT NULL DEFAULT 0, ORDER_ID integer);
-- The objects a WBS task's progress follows (a document: OBJECT_TYPE and LINK_TYPE 0, Objects.DOCUMENT)
CREATE TABLE IF NOT EXISTS WBS_OBJECTS (TASK_ID integer NOT NULL);
ALTER TABLE WBS_OBJECTS ADD COLUMN IF NOT EXISTS TASK_REV_NO integer, ADD COLUMN IF NOT EXISTS LINK_TYPE integer, ADD COLUMN IF NOT EXISTS OBJECT_ID integer,
    ADD COLUMN IF NOT EXISTS OBJECT_TYPE integer, ADD COLUMN IF NOT EXISTS WEIGHTAGE numeric, ADD COLUMN IF NOT EXISTS PERCENTAGE_PROGRESS numeric,
    ADD COLUMN IF NOT EXISTS WORK_PERCENT numeric, ADD COLUMN IF NOT EXISTS LAST_EDITED_BY varchar(100), ADD COLUMN IF NOT EXISTS LAST_EDITED_ON timestamp;
ALTER TABLE SYS_CONFIG ADD COLUMN IF NOT EXISTS MAX_UPLOAD_FILE_SIZE bigint NOT NULL DEFAULT 0;
-- Copies of files kept on other servers (STATUS 2 when the copy is there), the servers a project's files are replicated to,
-- and whether the application servers share one vault (DISTRIBUTED_APP_SERVER 1)
CREATE TABLE IF NOT EXISTS FILE_REPLICA (FILE_ID integer NOT NULL, SERVER_ID integer NOT NULL);
ALTER TABLE FILE_REPLICA ADD COLUMN IF NOT EXISTS VAULT_PATH varchar(1000), ADD COLUMN IF NOT EXISTS STATUS integer, ADD COLUMN IF NOT EXISTS FROM_SERVER_ID integer,
    ADD COLUMN IF NOT EXISTS HIT_COUNT integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS LAST_ACCESSED timestamp, ADD COLUMN IF NOT EXISTS PROCESSED_ON timestamp,
    ADD COLUMN IF NOT EXISTS REMARKS varchar(2000);
CREATE TABLE IF NOT EXISTS ORDER_REPLICATION_SERVER (ORDER_ID integer NOT NULL, SERVER_ID integer NOT NULL);
ALTER TABLE SYS_CONFIG ADD COLUMN IF NOT EXISTS DISTRIBUTED_APP_SERVER integer NOT NULL DEFAULT 0;
-- Document settings read by check-out and check-in (publishing, the common folder of drawing references), the revision rule of a
-- genealogy node, the links between documents (drawing references: no LINK_TYPE) and the files of live comment sessions
ALTER TABLE CONFIG_DOC ADD COLUMN IF NOT EXISTS ENABLE_PUBLISHING integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS COMMON_XREF_LOCATION varchar(1000);
ALTER TABLE DP_LEVEL_DOC ADD COLUMN IF NOT EXISTS INC_REV_NO_ON_REPLACE integer NOT NULL DEFAULT 0;
CREATE TABLE IF NOT EXISTS DOC_INFO_LINKS (IDOC_ID integer NOT NULL, INT_REV_NO integer, X_IDOC_ID integer NOT NULL, X_INT_REV_NO integer);
ALTER TABLE DOC_INFO_LINKS ADD COLUMN IF NOT EXISTS LINK_TYPE integer, ADD COLUMN IF NOT EXISTS QUANTITY varchar(100), ADD COLUMN IF NOT EXISTS MATERIAL text,
    ADD COLUMN IF NOT EXISTS LINK_FILE_LOCATION varchar(1000), ADD COLUMN IF NOT EXISTS RESET_XREF_PATH integer;
CREATE TABLE IF NOT EXISTS LIVE_COMMENT_SESSION (SESSION_ID integer PRIMARY KEY);
ALTER TABLE LIVE_COMMENT_SESSION ADD COLUMN IF NOT EXISTS SESSION_NAME varchar(400), ADD COLUMN IF NOT EXISTS EXPIRY_DATE timestamp, ADD COLUMN IF NOT EXISTS REMINDER_DAYS integer,
    ADD COLUMN IF NOT EXISTS VIEWER_TYPE_ID integer, ADD COLUMN IF NOT EXISTS REMARKS varchar(2000), ADD COLUMN IF NOT EXISTS SESSION_STATUS integer,
    ADD COLUMN IF NOT EXISTS CREATED_BY varchar(100), ADD COLUMN IF NOT EXISTS CREATED_ON timestamp, ADD COLUMN IF NOT EXISTS LAST_EDITED_BY varchar(100), ADD COLUMN IF NOT EXISTS LAST_EDITED_ON timestamp;
CREATE TABLE IF NOT EXISTS LIVE_COMMENT_SESSION_FILES (SESSION_ID integer NOT NULL, FILE_ID integer NOT NULL, RELATED_IDOC_ID integer);
-- Check-in: the versions a genealogy node keeps, the empty-file flag and revision remarks of a document, and the origins a file is shared with
ALTER TABLE DP_LEVEL_DOC ADD COLUMN IF NOT EXISTS NUMBER_OF_VERSIONS integer;
ALTER TABLE DOC_INFO ADD COLUMN IF NOT EXISTS IS_EMPTY_FILE integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS REVISION_REMARKS varchar(2000);
ALTER TABLE DOC_INFO_REV ADD COLUMN IF NOT EXISTS IS_EMPTY_FILE integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS REVISION_REMARKS varchar(2000);
ALTER TABLE SYS_CONFIG ADD COLUMN IF NOT EXISTS PRSRV_TRANS_RELEASE_DOC integer NOT NULL DEFAULT 0;
CREATE TABLE IF NOT EXISTS FILE_ORIGIN (FILE_ID integer NOT NULL, ORIGIN_ID integer NOT NULL, SHARE_TYPE integer, SHARED_ON timestamp, SHARED_BY integer);
-- File types that may not be uploaded: for an object type, object and sub-type, or (OBJECT_TYPE NULL) throughout the system;
-- IS_MODULE_RESTRICTION_EXIST 1 when a module restricts them rather than the object itself
CREATE TABLE IF NOT EXISTS RESTRICTED_FILE_TYPES (FILE_TYPE varchar(50) NOT NULL, OBJECT_TYPE integer, OBJECT_ID integer, OBJECT_SUB_TYPE integer,
    IS_MODULE_RESTRICTION_EXIST integer NOT NULL DEFAULT 0);
-- The check-out comment of a file, and the drawing references kept for files not stored yet (by name, in a project or -2)
ALTER TABLE FILE_INDEX ADD COLUMN IF NOT EXISTS COUT_COMMENT varchar(2000);
CREATE TABLE IF NOT EXISTS DOC_INFO_LINKS_PRESERV (ID integer PRIMARY KEY, PARENT_FILE_NAME varchar(1000), LINK_FILE_NAME varchar(1000), ORDER_ID integer);
ALTER TABLE DOC_INFO_LINKS_PRESERV ADD COLUMN IF NOT EXISTS QUANTITY varchar(100), ADD COLUMN IF NOT EXISTS MATERIAL text,
    ADD COLUMN IF NOT EXISTS LINK_FILE_LOCATION varchar(1000), ADD COLUMN IF NOT EXISTS RESET_XREF_PATH integer;
ALTER TABLE CONFIG_DOC ADD COLUMN IF NOT EXISTS RESTRICT_ORIGIN_WISE_DOC_ACCESS integer NOT NULL DEFAULT 0;
-- Packages of documents (a document in a package is checked in by the package's creator only)
CREATE TABLE IF NOT EXISTS PACKAGE_HDR (PACKAGE_ID integer NOT NULL, VERSION_NO integer NOT NULL DEFAULT 0);
ALTER TABLE PACKAGE_HDR ADD COLUMN IF NOT EXISTS PACKAGE_NUMBER varchar(200), ADD COLUMN IF NOT EXISTS STATUS integer, ADD COLUMN IF NOT EXISTS ORDER_ID integer,
    ADD COLUMN IF NOT EXISTS CREATED_BY varchar(100), ADD COLUMN IF NOT EXISTS CREATED_ON timestamp;
CREATE TABLE IF NOT EXISTS PACKAGE_DOC_DET (PACKAGE_ID integer NOT NULL, VERSION_NO integer NOT NULL DEFAULT 0, IDOC_ID integer NOT NULL);
ALTER TABLE PACKAGE_DOC_DET ADD COLUMN IF NOT EXISTS INT_REV_NO integer, ADD COLUMN IF NOT EXISTS DOC_VERSION_NO integer;
ALTER TABLE FILE_INDEX ADD COLUMN IF NOT EXISTS FILE_LAST_MODIFIED_ON timestamp;
-- The file types converted to PDF when checked in (none by default: there is no PDF renderer here)
CREATE TABLE IF NOT EXISTS PDF_CONVERTABLE_FILETYPES (FILE_TYPE varchar(50) NOT NULL);
-- Checklist rules of an object type (VALIDATE_EVENT, RULE_TEXT), and the checklists triggered on objects with their items
CREATE TABLE IF NOT EXISTS CHECKLIST_RULE_HEADER (RULE_ID integer PRIMARY KEY, CHECKLIST_ID integer, OBJECT_TYPE integer, GENO_KEY integer, VALIDATE_EVENT integer, RULE_TEXT text);
CREATE TABLE IF NOT EXISTS CHECKLIST_TRIGGER_HDR (CHECKLIST_TRIGGER_ID integer PRIMARY KEY, CHECKLIST_ID integer, OBJECT_ID integer, OBJECT_TYPE integer, STATUS integer);
CREATE TABLE IF NOT EXISTS CHECKLIST_TRIGGER_DTL (CHECKLIST_TRIGGER_ID integer NOT NULL, CHECKLIST_ITEM_ID integer NOT NULL);
-- Documents attached to documents and other objects (the file and document associations write them), files registered against documents, batches of files
CREATE TABLE IF NOT EXISTS DOC_INFO_ASSO (ASSO_ID integer PRIMARY KEY);
ALTER TABLE DOC_INFO_ASSO ADD COLUMN IF NOT EXISTS DOC_ID_ASSO integer, ADD COLUMN IF NOT EXISTS ASSOCIATION_TYPE integer, ADD COLUMN IF NOT EXISTS ASSO_VER_NO integer,
    ADD COLUMN IF NOT EXISTS LINK_OBJECT_ID integer, ADD COLUMN IF NOT EXISTS LINK_OBJECT_INT_REV_NO integer, ADD COLUMN IF NOT EXISTS LINK_OBJECT_VER_NO integer,
    ADD COLUMN IF NOT EXISTS RUN_ID integer, ADD COLUMN IF NOT EXISTS ROUTING_ID integer, ADD COLUMN IF NOT EXISTS ROUTING_SUB_ID integer, ADD COLUMN IF NOT EXISTS DESCRIPTION varchar(2000),
    ADD COLUMN IF NOT EXISTS FILE_ID integer, ADD COLUMN IF NOT EXISTS CREATED_BY varchar(100), ADD COLUMN IF NOT EXISTS CREATED_ON timestamp,
    ADD COLUMN IF NOT EXISTS LAST_EDITED_BY varchar(100), ADD COLUMN IF NOT EXISTS LAST_EDITED_ON timestamp, ADD COLUMN IF NOT EXISTS ASSOC_PURPOSE varchar(400),
    ADD COLUMN IF NOT EXISTS ASSO_INT_REV_NO integer, ADD COLUMN IF NOT EXISTS AUTO_ATTACH integer, ADD COLUMN IF NOT EXISTS ASSOCIATION_SUB_TYPE integer, ADD COLUMN IF NOT EXISTS IS_DEFAULT integer;
ALTER TABLE CONFIG_DOC ADD COLUMN IF NOT EXISTS NEXT_REGISTER_FILE_DTL_ID integer NOT NULL DEFAULT 0;
CREATE TABLE IF NOT EXISTS REGISTER_FILE_DETAILS (REGISTER_FILE_DTL_ID integer PRIMARY KEY, ORDER_ID integer, FILE_PATH varchar(2000), IDOC_ID integer, FILE_ID integer);
CREATE TABLE IF NOT EXISTS FILE_BATCH (BATCH_ID bigint PRIMARY KEY, CREATED_BY varchar(100), CREATED_ON timestamp, EXPIRE_ON timestamp, REMARKS varchar(2000), VERSION_SPECIFIC integer);
CREATE TABLE IF NOT EXISTS FILE_BATCH_DTL (BATCH_ID bigint NOT NULL, FILE_ID bigint NOT NULL, LINK_OBJECT_ID bigint, LINK_OBJECT_TYPE integer);
-- Property groups (CUtility.CreatePropertyGroup/UpdatePropertyGroup/RemovePropertyGroup): a group of the properties of an object type
CREATE TABLE IF NOT EXISTS PROPERTY_GROUP_MASTER (PROPERTY_GROUP_ID integer PRIMARY KEY, PROPERTY_GROUP_NAME varchar(200), OBJECT_TYPE integer, GROUP_TYPE integer);
ALTER TABLE SYS_COUNTERS ADD COLUMN IF NOT EXISTS NEXT_PROPERTY_GROUP_ID integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS NEXT_PROPERTY_SET_ID integer NOT NULL DEFAULT 0;
-- Custom views of a screen (CUtility.ManageCustomUIView): the view, its properties, its links to genealogy nodes and its property sets
CREATE TABLE IF NOT EXISTS CUSTOM_UI_VIEW_HEADER (CUST_UI_VIEW_ID integer PRIMARY KEY, CUST_UI_VIEW_NAME varchar(200), UI_ID integer, SYSTEM_VIEW integer, CREATED_BY varchar(100), CREATED_ON timestamp);
CREATE TABLE IF NOT EXISTS CUSTOM_UI_VIEW_DTL (CUST_UI_VIEW_ID integer, PROPERTY_ID integer, CUST_UI_VIEW_PROPERTY_DISPLAY_NAME varchar(200), PROPERTY_TYPE integer, MANDATORY integer, PROPERTY_GROUP_ID integer, DISPLAY_ORDER integer);
-- The properties of the object types (ManagePropertyRestriction checks a restricted property is one)
CREATE TABLE IF NOT EXISTS PROPERTY_MASTER (PROPERTY_ID integer PRIMARY KEY, OBJECT_TYPE_ID integer, DISPLAY_FIELD_NAME varchar(200), MANDATORY integer NOT NULL DEFAULT 0);
ALTER TABLE PROPERTY_MASTER ADD COLUMN IF NOT EXISTS OBJECT_TYPE integer;
ALTER TABLE PROPERTY_MASTER ADD COLUMN IF NOT EXISTS MANDATORY integer NOT NULL DEFAULT 0;
CREATE TABLE IF NOT EXISTS CUSTOM_UI_VIEW_LINK (CUST_UI_VIEW_LINK_ID integer PRIMARY KEY, GENO_KEY integer, CUST_UI_VIEW_ID integer);
CREATE TABLE IF NOT EXISTS CUSTOM_UI_VIEW_PROPERTY_SET (PROPERTY_SET_ID integer PRIMARY KEY, PROPERTY_SET_NAME varchar(200), CUST_UI_VIEW_LINK_ID integer, ACTIVE_PROPERTY_SET integer);
CREATE TABLE IF NOT EXISTS CUSTOM_UI_VIEW_PROPERTY_SET_DTL (CUST_UI_VIEW_PROPERTY_SET_DTL_ID integer, PROPERTY_SET_ID integer, PROPERTY_ID integer, PROPERTY_TYPE integer,
    PROPERTY_VALUE varchar(4000), PROPERTY_KEY_VALUE varchar(4000));
ALTER TABLE SYS_COUNTERS ADD COLUMN IF NOT EXISTS NEXT_CUST_UI_VIEW_ID integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS NEXT_CUST_UI_VIEW_LINK_ID integer NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS NEXT_CUST_UI_VIEW_PROPERTY_SET_DTL_ID integer NOT NULL DEFAULT 0;
-- A personal folder's first and default published views (CUtility.ManagePublishView/UnPublishView)
ALTER TABLE PERSONAL_FOLDER ADD COLUMN IF NOT EXISTS FIRST_VIEW_ID integer, ADD COLUMN IF NOT EXISTS DEFAULT_VIEW_ID integer;

-- Xchange: the organisation this system enrols under and the state of its enrolment (CWrenchXchange)
ALTER TABLE SYS_CONFIG ADD COLUMN IF NOT EXISTS ORGANISATION_NAME varchar(200);
ALTER TABLE SYS_CONFIG ADD COLUMN IF NOT EXISTS ORG_EMAIL varchar(200);
ALTER TABLE SYS_CONFIG ADD COLUMN IF NOT EXISTS WRENCH_XCHANGE_ENABLED integer;
-- The counters of the one-time passwords (CUtility.GetNextId: OTPId, OTPDetailsId)
ALTER TABLE WRENCH_OTP_DTL ADD COLUMN IF NOT EXISTS DTL_TYPE integer;   -- 1 the code checked, 2 the code spent (ValidateOTP)
ALTER TABLE WRENCH_OTP_DTL ADD COLUMN IF NOT EXISTS STATUS integer;
-- The system's mail server (CMail.FetchMails, ValidateFetchMails): how mail is fetched and the cloud sign-in it uses.
ALTER TABLE CONFIG_MAIL ADD COLUMN IF NOT EXISTS MAIL_SERVER_TYPE integer, ADD COLUMN IF NOT EXISTS MAIL_SERVER_NAME varchar(400), ADD COLUMN IF NOT EXISTS MAIL_PORT integer,
    ADD COLUMN IF NOT EXISTS MAIL_FETCH_SERVER_NAME varchar(400), ADD COLUMN IF NOT EXISTS MAIL_FETCH_PORT integer, ADD COLUMN IF NOT EXISTS FETCH_MAIL_AUTHENTICATION_TYPE integer,
    ADD COLUMN IF NOT EXISTS CLIENT_ID varchar(400), ADD COLUMN IF NOT EXISTS TENANT_ID varchar(400), ADD COLUMN IF NOT EXISTS CLIENT_SECRET varchar(4000),
    ADD COLUMN IF NOT EXISTS SCOPE varchar(400), ADD COLUMN IF NOT EXISTS OAUTH_TOKEN_URL varchar(400);
ALTER TABLE DP_LEVEL_DOC ADD COLUMN IF NOT EXISTS IN_MAIL_ID varchar(400), ADD COLUMN IF NOT EXISTS PASSWORD varchar(4000), ADD COLUMN IF NOT EXISTS USE_GENO_EMAIL_ID_FOR_EXT_MAILS integer NOT NULL DEFAULT 0;
-- Notification rules (CNotifications) and what processing them sent; the counters of CUtility.GetNextId kept in COUNTERS_CONFIG.
CREATE TABLE IF NOT EXISTS COUNTERS_CONFIG (
    NEXT_OPERATION_LOG_ID integer NOT NULL DEFAULT 0, NEXT_NOTIFICATION_ID integer NOT NULL DEFAULT 0, NEXT_NOTIFICATION_LOG_ID integer NOT NULL DEFAULT 0,
    NEXT_OTP_ID integer NOT NULL DEFAULT 0, NEXT_NOTIFICATION_PROCESS_ID integer NOT NULL DEFAULT 0, NEXT_OTP_DTL_ID integer NOT NULL DEFAULT 0);
ALTER TABLE COUNTERS_CONFIG ADD COLUMN IF NOT EXISTS NEXT_OPERATION_LOG_ID integer NOT NULL DEFAULT 0;
ALTER TABLE COUNTERS_CONFIG ADD COLUMN IF NOT EXISTS NEXT_NOTIFICATION_ID integer NOT NULL DEFAULT 0;
ALTER TABLE COUNTERS_CONFIG ADD COLUMN IF NOT EXISTS NEXT_NOTIFICATION_LOG_ID integer NOT NULL DEFAULT 0;
ALTER TABLE COUNTERS_CONFIG ADD COLUMN IF NOT EXISTS NEXT_NOTIFICATION_PROCESS_ID integer NOT NULL DEFAULT 0;
CREATE TABLE IF NOT EXISTS NOTIFICATION_CONFIG (
    NOTIFICATION_ID integer PRIMARY KEY, OBJECT_TYPE integer, OBJECT_ID integer, OBJECT_SUB_TYPE integer, OBJECT_SUB_ID integer, NOTIFICATION_EVENT_TYPE integer,
    NOTIFICATION_TRIGGERING_TYPE integer, DURATION numeric(18,4), DESCRIPTION varchar(2000), MAIL_TEMPLATE_ID integer, STATUS integer NOT NULL DEFAULT 1,
    LAST_EDITED_BY integer, LAST_EDITED_ON timestamp);
CREATE TABLE IF NOT EXISTS NOTIFICATION_RESOURCE (NOTIFICATION_ID integer NOT NULL, RESOURCE_TYPE integer, RESOURCE_MODE integer, RESOURCE_ID integer);
CREATE TABLE IF NOT EXISTS NOTIFICATION_ACTIONEE_TYPE (NOTIFICATION_ID integer NOT NULL, ACTIONEE_TYPE integer);
CREATE TABLE IF NOT EXISTS NOTIFICATION_MORE_INFO (NOTIFICATION_ID integer NOT NULL, MORE_INFO_TYPE integer);
CREATE TABLE IF NOT EXISTS NOTIFICATION_OPERATION_LOG (ID integer PRIMARY KEY, OPERATION_TYPE integer, NOTIFICATION_ID integer, USER_ID integer, LOG_TIME timestamp, DESCRIPTION text);
CREATE TABLE IF NOT EXISTS NOTIFICATION_PROCESS (
    NOTIFICATION_PROCESS_ID integer PRIMARY KEY, NOTIFICATION_ID integer, OBJECT_TYPE integer, OBJECT_ID integer, OBJECT_SUB_TYPE integer, OBJECT_SUB_ID integer,
    NOTIFICATION_EVENT_TYPE integer, MAIL_ID integer, PROCESSED_ON timestamp);
CREATE TABLE IF NOT EXISTS NOTIFICATION_PROCESS_RESOURCE (
    NOTIFICATION_PROCESS_ID integer NOT NULL, RESOURCE_TYPE integer, RESOURCE_MODE integer, RESOURCE_ID integer, PROCESS_STATUS integer, RESOURCE_GROUP_ID integer);
-- Push notification registrations of users' devices (CNotifications.ManagePushNotificationRegister).
ALTER TABLE SYS_COUNTERS ADD COLUMN IF NOT EXISTS NEXT_PUSH_NOTIFICATION_REGISTER_ID integer NOT NULL DEFAULT 0;
CREATE TABLE IF NOT EXISTS PUSH_NOTIFICATION_REGISTER (PUSH_NOTIFICATION_REGISTER_ID integer PRIMARY KEY, REGISTRATION_TOKEN varchar(4000) NOT NULL, USER_ID integer NOT NULL);

-- A WBS removed (the header kept in WBS_HEADER_DEL), revised, locked, baselined, completed and reopened (CWorkBreakdownStructure)
ALTER TABLE WBS_HEADER ADD COLUMN IF NOT EXISTS WBS_NAME varchar(400), ADD COLUMN IF NOT EXISTS APPROVED_BY varchar(200), ADD COLUMN IF NOT EXISTS APPROVED_ON timestamp,
    ADD COLUMN IF NOT EXISTS CLOSED_BY varchar(200), ADD COLUMN IF NOT EXISTS CLOSED_ON timestamp, ADD COLUMN IF NOT EXISTS REVISED_BY varchar(200),
    ADD COLUMN IF NOT EXISTS REVISED_ON timestamp, ADD COLUMN IF NOT EXISTS REVISED_REASON varchar(4000), ADD COLUMN IF NOT EXISTS LOCKED_ON timestamp,
    ADD COLUMN IF NOT EXISTS NO_OF_DAYS integer, ADD COLUMN IF NOT EXISTS AUTO_SCHEDULED_BY varchar(200), ADD COLUMN IF NOT EXISTS AUTO_SCH_OPTION integer,
    ADD COLUMN IF NOT EXISTS BASELINE_ID integer, ADD COLUMN IF NOT EXISTS PROGRESS_AS_ON_DATE timestamp, ADD COLUMN IF NOT EXISTS PROGRESS_EDITED_ON timestamp;
CREATE TABLE IF NOT EXISTS WBS_HEADER_DEL (
    WBS_ID integer, WBS_REF_NO varchar(100), WBS_NAME varchar(400), STATUS integer, WBS_REVNO integer, ORDER_ID integer, TENANT_ID integer,
    LAST_EDITED_BY varchar(200), LAST_EDITED_ON timestamp, APPROVED_BY varchar(200), APPROVED_ON timestamp, CLOSED_BY varchar(200), CLOSED_ON timestamp,
    REVISED_BY varchar(200), REVISED_ON timestamp, REVISED_REASON varchar(4000), REMARKS varchar(4000), LOCKED_BY varchar(200), LOCKED_ON timestamp);
-- A removed task's row, kept as RemoveWBS keeps a header (RemoveTask, BIZLOGIC #3012@CWorkBreakdownStructure.RemoveTask)
CREATE TABLE IF NOT EXISTS WBS_DETAILS_DEL (TASK_ID integer NOT NULL, WBS_ID integer, WBS_REVNO integer, TASK_REVNO integer, PARENT_ID integer, SLNO integer,
    TASK_NAME varchar(4000), LAST_EDITED_BY varchar(200), LAST_EDITED_ON timestamp);
CREATE TABLE IF NOT EXISTS WBS_XSPONSORSHIPS (WBS_ID integer NOT NULL, SPONSORED_TO varchar(400), SPONSORED_ON timestamp);
CREATE TABLE IF NOT EXISTS X_IMPACTS (OBJECT_TYPE integer NOT NULL, OBJECT_ID integer NOT NULL, IMPACT varchar(4000), RECORDED_ON timestamp);
ALTER TABLE WBS_DETAILS ADD COLUMN IF NOT EXISTS BASELINE_START_DATE timestamp, ADD COLUMN IF NOT EXISTS BASELINE_FINISH_DATE timestamp,
    ADD COLUMN IF NOT EXISTS BASELINE_DURATION numeric(18,4);
CREATE TABLE IF NOT EXISTS WBS_BASELINE_HEADER (
    BASELINE_ID integer PRIMARY KEY, WBS_ID integer NOT NULL, BASELINE_NO integer NOT NULL, COMMENTS varchar(4000), BASELINE_BY varchar(200),
    BASELINE_ON timestamp, PROGRESS_AS_ON_DATE timestamp);
CREATE TABLE IF NOT EXISTS WBS_BASELINE_DETAILS (
    BASELINE_ID integer NOT NULL, TASK_ID integer NOT NULL, TASK_REVNO integer, PARENT_ID integer, SLNO integer, TASK_NAME varchar(4000),
    PLAN_START_DATE timestamp, PLAN_FINISH_DATE timestamp, FORECAST_START_DATE timestamp, FORECAST_FINISH_DATE timestamp,
    BUDGETED_DURATION numeric(18,4), WEIGHTAGE numeric(18,4), BUDGETED_COST numeric(18,4), FORECAST_COST numeric(18,4), ACTUAL_COST numeric(18,4));

-- Rules of a project (rule sets, rules, their attribute and custom-property details, access and date criteria;
-- CProjects.ManageRuleSet/ManageRule/ManageRuleAccess/ManageRuleCriteria) and of its tasks (CWorkBreakdownStructure.CreateTaskRule,
-- ProcessTaskRule, ...); the counters GetNextId raises for them
ALTER TABLE CONFIG_ORDER ADD COLUMN IF NOT EXISTS NEXT_RULE_SET_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_RULE_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NEXT_CUSTOM_RULE_ID integer NOT NULL DEFAULT 1;
ALTER TABLE WBS_COUNTERS ADD COLUMN IF NOT EXISTS NEXT_WBS_TASK_RULE_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NEXT_WBS_TASK_RULE_NOTIFICATION_ID integer NOT NULL DEFAULT 1;
CREATE TABLE IF NOT EXISTS ORDER_RULE_SET_MSTR (
    RULE_SET_ID integer PRIMARY KEY, ORDER_ID integer NOT NULL, RULE_SET_NAME varchar(400) NOT NULL, TASK_LINK_CRITERIA_DISPLAY varchar(4000),
    TASK_LINK_CRITERIA varchar(4000), RULE_SET_TYPE integer, PROGRESS_VALUE_TYPE integer);
CREATE TABLE IF NOT EXISTS ORDER_RULE (
    RULE_ID integer PRIMARY KEY, RULE_SET_ID integer NOT NULL, SL_NO integer, RULE_DESCRIPTION varchar(4000) NOT NULL, RULE_TEXT varchar(4000),
    RULE_TEXT_INTERNAL varchar(4000), COMPLETION_PERCENTAGE_RULE numeric(18,4), COMPLETION_CUST_PERCENTAGE_RULE numeric(18,4),
    FORECAST_FINISH_DATE timestamp, PLAN_FINISH_DATE timestamp, APPLY_ONLY_WHILE_ROUTING integer, ACT_DATE_MODE integer);
CREATE TABLE IF NOT EXISTS ORDER_RULE_DTLS (RULE_ID integer NOT NULL, ATTRIBUTE_ID integer NOT NULL, ATTRIBUTE_VALUE varchar(4000));
CREATE TABLE IF NOT EXISTS ORDER_RULE_CUSTOM_DTLS (
    CUSTOM_RULE_ID integer PRIMARY KEY, RULE_ID integer NOT NULL, OBJECT_TYPE integer, CHAR_ID integer, CLASS_ID integer, CONSIDER_ALL_LOV integer, VALUE varchar(4000));
CREATE TABLE IF NOT EXISTS ORDER_RULE_CUSTOM_LOV_DTLS (CUSTOM_RULE_ID integer NOT NULL, LOV_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS ORDER_RULE_ACCESS_USER_GROUP (RULE_ID integer NOT NULL, GROUP_ID integer NOT NULL, CREATED_BY integer, CREATED_ON timestamp);
CREATE TABLE IF NOT EXISTS ORDER_RULE_DATE_CRITERIA (RULE_SET_ID integer NOT NULL, CALENDAR_ID integer, IS_PLANNED_AS_FORECAST integer);
CREATE TABLE IF NOT EXISTS ORDER_RULE_DATE_CRITERIA_DTL (
    RULE_SET_ID integer NOT NULL, RULE_ID integer NOT NULL, SL_NO integer, REF_TYPE integer, REF_ID integer, REF_CRITERIA_DATE_TYPE integer,
    CRITERIA_OPERATOR varchar(10), DURATION numeric(18,4), CONSTRAINT_OPERATOR varchar(10), CONSTRAINT_REF_TYPE integer, CONSTRAINT_REF_ID integer,
    CONSTRAINT_REF_DATE_TYPE integer);
CREATE TABLE IF NOT EXISTS WBS_RULE_DATE_CRITERIA (TASK_ID integer NOT NULL, RULE_SET_ID integer, CALENDAR_ID integer, IS_PLANNED_AS_FORECAST integer);
CREATE TABLE IF NOT EXISTS WBS_RULE_DATE_CRITERIA_DTL (
    TASK_ID integer NOT NULL, RULE_ID integer NOT NULL, SL_NO integer, REF_TYPE integer, REF_ID integer, REF_CRITERIA_DATE_TYPE integer,
    CRITERIA_OPERATOR varchar(10), DURATION numeric(18,4), CONSTRAINT_OPERATOR varchar(10), CONSTRAINT_REF_TYPE integer, CONSTRAINT_REF_ID integer,
    CONSTRAINT_REF_DATE_TYPE integer);
ALTER TABLE WBS_TASK_RULES ADD COLUMN IF NOT EXISTS RULE_TEXT varchar(4000), ADD COLUMN IF NOT EXISTS RULE_TEXT_INTERNAL varchar(4000),
    ADD COLUMN IF NOT EXISTS COMPLETION_PERCENTAGE numeric(18,4), ADD COLUMN IF NOT EXISTS PLANNED_VALUE numeric(18,4), ADD COLUMN IF NOT EXISTS SL_NO integer,
    ADD COLUMN IF NOT EXISTS FORECAST_FINISH_DATE timestamp, ADD COLUMN IF NOT EXISTS SCHEDULE_CODE varchar(100), ADD COLUMN IF NOT EXISTS EARNED_VALUE numeric(18,4),
    ADD COLUMN IF NOT EXISTS PARENT_RULE_ID integer, ADD COLUMN IF NOT EXISTS FORECASTED_VALUE numeric(18,4), ADD COLUMN IF NOT EXISTS CUST_PLANNED_VALUE numeric(18,4),
    ADD COLUMN IF NOT EXISTS REMARKS varchar(4000), ADD COLUMN IF NOT EXISTS EARLY_FINISH_DATE timestamp, ADD COLUMN IF NOT EXISTS LATE_FINISH_DATE timestamp,
    ADD COLUMN IF NOT EXISTS CREATED_ON timestamp, ADD COLUMN IF NOT EXISTS CREATED_BY varchar(200), ADD COLUMN IF NOT EXISTS PREVIOUS_ACTUAL_VALUE numeric(18,4),
    ADD COLUMN IF NOT EXISTS CUM_PERCENTAGE_PROGRESS numeric(18,4);
CREATE TABLE IF NOT EXISTS WBS_TASK_RULES_DTL (TASK_ID integer NOT NULL, TASK_REV_NO integer, RULE_ID integer NOT NULL, ATTRIBUTE_ID integer, ATTRIBUTE_VALUE varchar(4000));
CREATE TABLE IF NOT EXISTS WBS_TASK_RULE_CUSTOM_DTLS (
    TASK_ID integer NOT NULL, TASK_REV_NO integer, RULE_ID integer NOT NULL, CUSTOM_RULE_ID integer, OBJECT_TYPE integer, CLASS_ID integer, CHAR_ID integer,
    CONSIDER_ALL_LOV integer, VALUE varchar(4000));
CREATE TABLE IF NOT EXISTS WBS_TASK_RULE_CUSTOM_LOV_DTLS (TASK_ID integer NOT NULL, TASK_REV_NO integer, RULE_ID integer NOT NULL, CUSTOM_RULE_ID integer, LOV_ID integer);
CREATE TABLE IF NOT EXISTS WBS_TASK_RULE_SET (TASK_ID integer NOT NULL, TASK_REV_NO integer, RULE_SET_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS WBS_TASK_RULE_NOTIFICATION (
    NOTIFICATION_ID integer PRIMARY KEY, TASK_ID integer NOT NULL, LOGIN_NAME varchar(200), RULE_ID integer, NOTIFICATION_EVENT_TYPE integer, ON_EVENT integer,
    BEFORE_EVENT timestamp, AFTER_EVENT timestamp, ON_DELAY_EVENT integer, CREATED_BY varchar(200), CREATED_ON timestamp, LAST_EDITED_BY varchar(200), LAST_EDITED_ON timestamp);
-- The settings of a genealogy level for its tasks (CreateTaskRule reads VALIDATE_CUST_PROPERTY_ONLY_ON_RULE_CLOSURE) and the
-- balances the progress of a task keeps (CalculatePercentageProgress clears the manual ones)
ALTER TABLE DP_LEVEL_TASK ADD COLUMN IF NOT EXISTS VALIDATE_CUST_PROPERTY_ONLY_ON_RULE_CLOSURE integer NOT NULL DEFAULT 0;
CREATE TABLE IF NOT EXISTS WBS_TASK_BALANCE (TASK_ID integer NOT NULL, AS_ON_DATE timestamp, BALANCE numeric(18,4), IS_MANUAL integer NOT NULL DEFAULT 0);
ALTER TABLE WBS_DETAILS ADD COLUMN IF NOT EXISTS REMAINING_DURATION numeric(18,4), ADD COLUMN IF NOT EXISTS PERCENT_COMPLETED numeric(18,4),
    ADD COLUMN IF NOT EXISTS ACT_START_DATE timestamp, ADD COLUMN IF NOT EXISTS ACT_FINISH_DATE timestamp;
ALTER TABLE CONFIG_WBS ADD COLUMN IF NOT EXISTS ACT_QTY_CAN_EXCEED_PLANNED_QTY integer NOT NULL DEFAULT 0;
CREATE TABLE IF NOT EXISTS WBS_TASK_USERS (TASK_ID integer NOT NULL, LOGIN_NAME varchar(200) NOT NULL, TASK_REVNO integer, LAST_EDITED_BY varchar(200), LAST_EDITED_ON timestamp);
ALTER TABLE WBS_DETAILS ADD COLUMN IF NOT EXISTS LAST_ACCESS_BY varchar(200), ADD COLUMN IF NOT EXISTS LAST_ACCESS_ON timestamp;

-- Resource loading of a project and of its tasks (bookings of roles and resources, their distributions over time,
-- the actual effort booked by resource and by role), role costs and line items (CProjects and CWorkBreakdownStructure)
ALTER TABLE CONFIG_ORDER ADD COLUMN IF NOT EXISTS NEXT_ORD_LINE_ITEM_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NEXT_ORDER_RESOURCE_BOOKING_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_RESOURCE_DISTRIBUTION_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NEXT_ORDER_GROUP_ACTUAL_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_ORDER_RESOURCE_ACTUAL_ID integer NOT NULL DEFAULT 1;
ALTER TABLE WBS_COUNTERS ADD COLUMN IF NOT EXISTS NEXT_RESOURCE_BOOKING_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NEXT_RESOURCE_DISTRIBUTION_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_WBS_TASK_GROUP_ACTUAL_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NEXT_WBS_TASK_RESOURCE_ACTUAL_ID integer NOT NULL DEFAULT 1;
ALTER TABLE ORDER_MASTER ADD COLUMN IF NOT EXISTS TIME_BOOKING_MODE integer, ADD COLUMN IF NOT EXISTS TIME_BOOKING_LEVEL integer;
CREATE TABLE IF NOT EXISTS ORDER_GROUP_BOOKING (
    ORDER_GROUP_BOOKING_ID integer PRIMARY KEY, ORDER_ID integer NOT NULL, GROUP_ID integer NOT NULL, PLAN_START_DATE timestamp, PLAN_FINISH_DATE timestamp,
    FORECAST_START_DATE timestamp, FORECAST_FINISH_DATE timestamp, ACTIVITY_ID integer, DISCIPLINE_CODE varchar(50), BUDGETED_DURATION numeric(18,4),
    FORECAST_DURATION numeric(18,4), ACTUAL_DURATION numeric(18,4) NOT NULL DEFAULT 0, DISTRIBUTION integer, LOADING_TYPE integer, DISTRIBUTION_MODE integer,
    ALPHA_VALUE numeric(18,4), BETA_VALUE numeric(18,4), WEEK integer, MONTH_END integer, DISTRIBUTION_DATE timestamp, EARNED_PERCENTAGE numeric(18,4),
    DISTRIBUTION_INTERVAL integer, BETA_DISTRIBUTION_TYPE integer);
CREATE TABLE IF NOT EXISTS ORDER_RESOURCE_BOOKING (
    ORDER_RESOURCE_BOOKING_ID integer PRIMARY KEY, ORDER_ID integer NOT NULL, LOGIN_NAME varchar(200) NOT NULL, PLAN_START_DATE timestamp, PLAN_FINISH_DATE timestamp,
    FORECAST_START_DATE timestamp, FORECAST_FINISH_DATE timestamp, ACTIVITY_ID integer, DISCIPLINE_CODE varchar(50), BUDGETED_DURATION numeric(18,4),
    FORECAST_DURATION numeric(18,4), ACTUAL_DURATION numeric(18,4) NOT NULL DEFAULT 0, DISTRIBUTION integer, LOADING_TYPE integer, DISTRIBUTION_MODE integer,
    ALPHA_VALUE numeric(18,4), BETA_VALUE numeric(18,4), WEEK integer, MONTH_END integer, DISTRIBUTION_DATE timestamp, EARNED_PERCENTAGE numeric(18,4),
    DISTRIBUTION_INTERVAL integer, BETA_DISTRIBUTION_TYPE integer);
CREATE TABLE IF NOT EXISTS ORDER_GROUP_BOOKING_DISTRIBUTION (GROUP_DISTRIBUTION_ID integer PRIMARY KEY, ORDER_GROUP_BOOKING_ID integer NOT NULL, SL_NO integer,
    DISTRIBUTION_DATE timestamp, BUDGETED_DURATION numeric(18,4), FORECAST_DURATION numeric(18,4));
CREATE TABLE IF NOT EXISTS ORDER_RESOURCE_BOOKING_DISTRIBUTION (RESOURCE_DISTRIBUTION_ID integer PRIMARY KEY, ORDER_RESOURCE_BOOKING_ID integer NOT NULL, SL_NO integer,
    DISTRIBUTION_DATE timestamp, BUDGETED_DURATION numeric(18,4), FORECAST_DURATION numeric(18,4));
CREATE TABLE IF NOT EXISTS WBS_TASK_GROUP_BOOKING (
    WBS_TASK_GROUP_BOOKING_ID integer PRIMARY KEY, TASK_ID integer NOT NULL, GROUP_ID integer NOT NULL, PLAN_START_DATE timestamp, PLAN_FINISH_DATE timestamp,
    FORECAST_START_DATE timestamp, FORECAST_FINISH_DATE timestamp, ACTIVITY_ID integer, DISCIPLINE_CODE varchar(50), BUDGETED_DURATION numeric(18,4),
    FORECAST_DURATION numeric(18,4), ACTUAL_DURATION numeric(18,4) NOT NULL DEFAULT 0, EARNED_DURATION numeric(18,4), ETC_DURATION numeric(18,4), DISTRIBUTION integer,
    LOADING_TYPE integer, DISTRIBUTION_MODE integer, ALPHA_VALUE numeric(18,4), BETA_VALUE numeric(18,4), WEEK integer, MONTH_END integer, DISTRIBUTION_DATE timestamp,
    EARNED_PERCENTAGE numeric(18,4), DISTRIBUTION_INTERVAL integer, BETA_DISTRIBUTION_TYPE integer);
CREATE TABLE IF NOT EXISTS WBS_TASK_RESOURCE_BOOKING (
    WBS_TASK_RESOURCE_BOOKING_ID integer PRIMARY KEY, TASK_ID integer NOT NULL, LOGIN_NAME varchar(200) NOT NULL, PLAN_START_DATE timestamp, PLAN_FINISH_DATE timestamp,
    FORECAST_START_DATE timestamp, FORECAST_FINISH_DATE timestamp, ACTIVITY_ID integer, DISCIPLINE_CODE varchar(50), BUDGETED_DURATION numeric(18,4),
    FORECAST_DURATION numeric(18,4), ACTUAL_DURATION numeric(18,4) NOT NULL DEFAULT 0, EARNED_DURATION numeric(18,4), ETC_DURATION numeric(18,4), DISTRIBUTION integer,
    LOADING_TYPE integer, DISTRIBUTION_MODE integer, ALPHA_VALUE numeric(18,4), BETA_VALUE numeric(18,4), WEEK integer, MONTH_END integer, DISTRIBUTION_DATE timestamp,
    EARNED_PERCENTAGE numeric(18,4), DISTRIBUTION_INTERVAL integer, BETA_DISTRIBUTION_TYPE integer);
CREATE TABLE IF NOT EXISTS WBS_TASK_GROUP_BOOKING_DISTRIBUTION (GROUP_DISTRIBUTION_ID integer PRIMARY KEY, WBS_TASK_GROUP_BOOKING_ID integer NOT NULL, SL_NO integer,
    DISTRIBUTION_DATE timestamp, BUDGETED_DURATION numeric(18,4), FORECAST_DURATION numeric(18,4));
CREATE TABLE IF NOT EXISTS WBS_TASK_RESOURCE_BOOKING_DISTRIBUTION (RESOURCE_DISTRIBUTION_ID integer PRIMARY KEY, WBS_TASK_RESOURCE_BOOKING_ID integer NOT NULL, SL_NO integer,
    DISTRIBUTION_DATE timestamp, BUDGETED_DURATION numeric(18,4), FORECAST_DURATION numeric(18,4));
ALTER TABLE ORDER_MASTER ADD COLUMN IF NOT EXISTS VALIDATE_RESOURCE_BOOKING integer;
CREATE TABLE IF NOT EXISTS ORDER_RESOURCE_ACTUAL (
    ORDER_RESOURCE_ACTUAL_ID integer PRIMARY KEY, ORDER_ID integer NOT NULL, LOGIN_NAME varchar(200) NOT NULL, GROUP_ID integer, ACTIVITY_ID integer,
    DISCIPLINE_CODE varchar(50), ACTUAL_DATE timestamp, ACTUAL_DURATION numeric(18,4), BOOKING_CODE_ID integer, LAST_EDITED_BY varchar(200), LAST_EDITED_ON timestamp);
CREATE TABLE IF NOT EXISTS ORDER_GROUP_ACTUAL (
    ORDER_GROUP_ACTUAL_ID integer PRIMARY KEY, ORDER_ID integer NOT NULL, GROUP_ID integer NOT NULL, ACTIVITY_ID integer, DISCIPLINE_CODE varchar(50),
    ACTUAL_DATE timestamp, ACTUAL_DURATION numeric(18,4), BOOKING_CODE_ID integer, LAST_EDITED_BY varchar(200), LAST_EDITED_ON timestamp);
-- ORDER_RULE may have been made earlier with fewer columns: the rule's actual-date mode ManageRule writes
ALTER TABLE ORDER_RULE ADD COLUMN IF NOT EXISTS ACT_DATE_MODE integer;
-- The discipline and its origin as the booking-code checks name them (CProjects.IsBookingCodeValid, CProjects.RemoveNonProjectResources)
ALTER TABLE DISCIPLINE_MSTR ADD COLUMN IF NOT EXISTS DISPLN_CODE varchar(50) GENERATED ALWAYS AS (DISCPLINE_CODE) STORED, ADD COLUMN IF NOT EXISTS ORIGIN_ID integer;
CREATE TABLE IF NOT EXISTS ORDER_TIMELOG_BOOKINGCODE_ORIGIN (BOOKING_CODE_ORIGIN_ID integer, BOOKING_CODE_ID integer, ORIGIN_ID integer);
CREATE TABLE IF NOT EXISTS ORDER_TIMELOG_BOOKINGCODE_ACTIVITY_DTL (BOOKING_CODE_ORIGIN_ID integer, ACTIVITY_ID integer);
CREATE TABLE IF NOT EXISTS ORDER_TIMELOG_BOOKINGCODE_ROLE_DTL (BOOKING_CODE_ORIGIN_ID integer, GROUP_CODE integer);
-- The counters of a project's set-up rows kept apart from CONFIG_ORDER (CProjects.GetNextId: role costs)
CREATE TABLE IF NOT EXISTS COUNTERS_ORDER (NEXT_ORDER_GROUP_ID integer NOT NULL DEFAULT 1);
ALTER TABLE COUNTERS_ORDER ADD COLUMN IF NOT EXISTS NEXT_ORDER_GROUP_ID integer NOT NULL DEFAULT 1;
-- The custom property values of projects (one column per custom field, added when a field is set up), and their revisions
CREATE TABLE IF NOT EXISTS CUSTOM_PROJECT_CHAR_DETAILS (OBJECT_ID integer NOT NULL, INT_REV_NO integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS CUSTOM_PROJECT_CHAR_DETAILS_REV (OBJECT_ID integer NOT NULL, INT_REV_NO integer NOT NULL DEFAULT 0);
-- The defects (snags, issues, NCRs) and vendor prequalifications of a project, which RemoveProject removes with it (their modules add the other columns)
CREATE TABLE IF NOT EXISTS SNAG_HDR (SNAG_ID integer PRIMARY KEY, ORDER_ID integer);
CREATE TABLE IF NOT EXISTS ISSUE_HDR (ISSUE_ID integer PRIMARY KEY, ORDER_ID integer);
CREATE TABLE IF NOT EXISTS NCR_HDR (NCR_ID integer PRIMARY KEY, ORDER_ID integer);
CREATE TABLE IF NOT EXISTS VENDOR_PREQUALIFICATION_HDR (PREQUALIFICATION_ID integer PRIMARY KEY, ORDER_ID integer);
ALTER TABLE ORDER_RES_GROUP ADD COLUMN IF NOT EXISTS BUDGETED_DURATION numeric(18,2);
-- UpdateDocument and the WBS auto-link read whether a document's genealogy node passes to the tasks it is linked to
ALTER TABLE CONFIG_WBS ADD COLUMN IF NOT EXISTS INHERIT_DOC_GENO_KEY_ON_AUTO_LINK integer NOT NULL DEFAULT 0;
-- Transmittals as UpdateDocument reads and updates them for a document revision (Wrench_Radar 37/1002): the transmittal and the revisions sent with it
CREATE TABLE IF NOT EXISTS TRANSMITTAL_MST (TRANS_ID integer PRIMARY KEY);
ALTER TABLE TRANSMITTAL_MST ADD COLUMN IF NOT EXISTS TRANS_STATUS integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS TRANS_REF_NO varchar(200), ADD COLUMN IF NOT EXISTS PROJECT_ID integer;
CREATE TABLE IF NOT EXISTS TRANSMITTAL_DETAILS (TRANS_ID integer NOT NULL, IDOC_ID integer NOT NULL, INT_REV_NO integer NOT NULL);
ALTER TABLE TRANSMITTAL_DETAILS ADD COLUMN IF NOT EXISTS APP_STAT_CODE varchar(100), ADD COLUMN IF NOT EXISTS CLIENT_REF varchar(1000), ADD COLUMN IF NOT EXISTS RECIVE_BACK_ON timestamp,
    ADD COLUMN IF NOT EXISTS EXPECTED_RECEIVE_BACK_DATE timestamp;
-- Where a correspondence came from (CORR_SOURCE: the correspondence module or a document), read by UpdateDocument (PelvaNix 407)
ALTER TABLE DOC_CORRESPONDENCE ADD COLUMN IF NOT EXISTS CORR_SOURCE integer;
-- Release of a document (ValidateRelease, BIZ_DOCUMENT #1): whether a genealogy node's documents need a transmittal, or an uploaded file, to be released
ALTER TABLE DP_LEVEL_DOC ADD COLUMN IF NOT EXISTS TRANSMITTAL_NEEDED integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS FILE_UPLOAD_MANDATORY_FOR_APPROVE integer NOT NULL DEFAULT 0;
ALTER TABLE DP_LEVEL_DOC ADD COLUMN IF NOT EXISTS CONSIDER_DEPENDENT integer NOT NULL DEFAULT 0;
ALTER TABLE WBS_DETAILS ADD COLUMN IF NOT EXISTS WF_MANDATORY_FOR_LINKED_DOC integer NOT NULL DEFAULT 0;
-- Revise reads whether a revision clears the customer workspace details of a document (1) or keeps them
ALTER TABLE CONFIG_DOC ADD COLUMN IF NOT EXISTS CLEAR_CUST_WS_DET_ON_REV integer NOT NULL DEFAULT 0;
-- Distribution list masters (CMaster.Create/Update/RemoveDLMaster); their users and groups go to DISTRIBUTION_LIST_USERS/GROUP.
CREATE TABLE IF NOT EXISTS DISTRIBUTION_LIST_MSTR (DIST_LIST_ID integer PRIMARY KEY, DIST_LIST_CODE varchar(100) NOT NULL, DIST_LIST_DESC varchar(400));
-- The counters of the number generator (template ids, list ids, automatic numbers), one row.
CREATE TABLE IF NOT EXISTS CONFIG_NGEN (NEXT_NGEN_TEMPLATE_ID integer NOT NULL DEFAULT 1, NGEN_LIST_ID integer NOT NULL DEFAULT 1, NGEN_AUTO_ID integer NOT NULL DEFAULT 1);
-- The values automatic blocks gave (per template and block, with the values of the blocks they depend on) and the numbers generated.
CREATE TABLE IF NOT EXISTS NGEN_AUTO_VALUE (NGEN_AUTO_ID integer PRIMARY KEY, TEMPLATE_ID integer NOT NULL, BLOCK_ID integer NOT NULL, BLOCK_RESERVE_ID integer, VALUE varchar(100) NOT NULL,
    IS_USED integer NOT NULL DEFAULT 0, DEPENDENT_BLOCK_ID_1 integer, DEPENDENT_BLOCK_VALUE_1 varchar(400), DEPENDENT_BLOCK_ID_2 integer, DEPENDENT_BLOCK_VALUE_2 varchar(400),
    DEPENDENT_BLOCK_ID_3 integer, DEPENDENT_BLOCK_VALUE_3 varchar(400), DEPENDENT_BLOCK_ID_4 integer, DEPENDENT_BLOCK_VALUE_4 varchar(400), DEPENDENT_BLOCK_ID_5 integer, DEPENDENT_BLOCK_VALUE_5 varchar(400));
CREATE TABLE IF NOT EXISTS NGEN_NUMBER_DETAILS (TEMPLATE_ID integer NOT NULL, GEN_NO varchar(200) NOT NULL, IS_USED integer NOT NULL DEFAULT 0, IS_DELETED integer NOT NULL DEFAULT 0,
    WRENCH_GEN_NO varchar(400), WRENCH_BLOCK_ID varchar(400), OBJECT_TYPE integer, LAST_EDITED_BY varchar(100), LAST_EDITED_ON timestamp);
-- A revision series says whether its revisions carry a minor number and keeps its highest internal revision number.
ALTER TABLE REV_SERIES_HDR_MST ADD COLUMN IF NOT EXISTS USE_MINOR integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS MAX_INTERNAL_REV_NO integer;
-- DESCR is the series name under the first commit's name (CDocument.ManageLog logs it for an edit of REV_SERIES_ID, CProjects.ManageLog and CUtility.SaveControlSettings read it).
ALTER TABLE REV_SERIES_HDR_MST ADD COLUMN IF NOT EXISTS DESCR varchar(200) GENERATED ALWAYS AS (REV_SERIES_NAME) STORED;
-- A series documents take (a life-cycle status names only such a series: CMaster.AdditionalValidateAddMaster/.AdditionalValidateUpdateMaster count it with IS_DOC_SERIES 1).
ALTER TABLE REV_SERIES_HDR_MST ADD COLUMN IF NOT EXISTS IS_DOC_SERIES integer NOT NULL DEFAULT 0;
ALTER TABLE REV_SERIES_DTL_MSTR ADD COLUMN IF NOT EXISTS EXTERNAL_REV_NO_MINOR varchar(20);
-- The list values of a value block of a numbering template, with the values of the blocks they depend on.
CREATE TABLE IF NOT EXISTS NGEN_LIST_VALUE (NGEN_LIST_ID integer PRIMARY KEY, TEMPLATE_ID integer NOT NULL, BLOCK_ID integer NOT NULL, VALUE varchar(400) NOT NULL, DESCRIPTION varchar(1000),
    DEPENDENT_BLOCK_ID_1 integer, DEPENDENT_BLOCK_VALUE_1 varchar(400), DEPENDENT_BLOCK_ID_2 integer, DEPENDENT_BLOCK_VALUE_2 varchar(400), DEPENDENT_BLOCK_ID_3 integer, DEPENDENT_BLOCK_VALUE_3 varchar(400),
    DEPENDENT_BLOCK_ID_4 integer, DEPENDENT_BLOCK_VALUE_4 varchar(400), DEPENDENT_BLOCK_ID_5 integer, DEPENDENT_BLOCK_VALUE_5 varchar(400));
-- The fields a link of an object type gives when it is opened (CUtility.GetLinkConfiguredDetails, ManageLink ACCESS_LINK),
-- and the counters of link accesses and link one-time passwords
CREATE TABLE IF NOT EXISTS LINK_CONFIG_FIELDS (OBJECT_TYPE integer NOT NULL, FIELD_NAME varchar(100) NOT NULL, DESCRIPTION varchar(200), DISPLAY_ORDER integer NOT NULL DEFAULT 0,
    PRIMARY KEY (OBJECT_TYPE, FIELD_NAME));
ALTER TABLE SYS_COUNTERS ADD COLUMN IF NOT EXISTS NEXT_LINK_ACCESS_ID integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS NEXT_LINK_OTP_ID integer NOT NULL DEFAULT 0;
-- The projects a custom view linked to a genealogy node is given to (CUtility.CustomUIViewOrderLink / DeLink)
CREATE TABLE IF NOT EXISTS CUSTOM_UI_GENEALOGY_VIEW_ORDER_LINK (GENO_KEY integer NOT NULL, CUST_UI_VIEW_ID integer NOT NULL, ORDER_ID integer NOT NULL);
ALTER TABLE CUSTOM_UI_VIEW_LINK ADD COLUMN IF NOT EXISTS IS_DEFAULT integer NOT NULL DEFAULT 0;
-- SMS: the configuration and its primary provider, the providers, a provider's account, the templates per operation and
-- their counters (CShortMessage, CNotifications.SendSMS); CONFIG_MAIL.ALLOW_SMS turns sending on.
CREATE TABLE IF NOT EXISTS CONFIG_SMS (SMS_PROVIDER_ID integer);
CREATE TABLE IF NOT EXISTS SMS_PROVIDERS (SMS_PROVIDER_ID integer PRIMARY KEY, SMS_PROVIDER_NAME varchar(200));
CREATE TABLE IF NOT EXISTS SMS_PROVIDER_DETAILS (
    SMS_PROVIDER_ID integer PRIMARY KEY, SMS_ACCOUNT_USER_NAME varchar(400), SMS_ACCOUNT_PASSWORD varchar(4000), SMS_VERSION varchar(50),
    SMS_PRINCIPLE_ENTITY_ID varchar(200), SMS_AUTH_SCHEME varchar(100), SMS_METHOD varchar(100), SMS_FROMAT varchar(100));
CREATE TABLE IF NOT EXISTS SMS_OPERATIONS (SMS_OPERATION_ID integer PRIMARY KEY, SMS_OPERATION_NAME varchar(200));
CREATE TABLE IF NOT EXISTS SMS_TEMPLATE_MASTER (SMS_TEMPLATE_ID integer PRIMARY KEY, SMS_OPERATION_ID integer NOT NULL, SMS_CONTENT varchar(4000));
CREATE TABLE IF NOT EXISTS SMS_COUNTERS (NEXT_SMS_ID integer NOT NULL DEFAULT 1, NEXT_SMS_TEMPLATE_ID integer NOT NULL DEFAULT 1);
ALTER TABLE CONFIG_MAIL ADD COLUMN IF NOT EXISTS ALLOW_SMS integer NOT NULL DEFAULT 0;
-- Devices registered to a user (CUtility.RegisterDivice/RemoveDivice): the encrypted registration code handed back identifies the row.
ALTER TABLE SYS_COUNTERS ADD COLUMN IF NOT EXISTS NEXT_DEVICE_REGISTRATION_ID integer NOT NULL DEFAULT 0;
CREATE TABLE IF NOT EXISTS EXTERNAL_DEVICE_REGISTRATION (
    REGISTRATION_ID integer PRIMARY KEY, USER_ID integer NOT NULL, EXTERNAL_DEVICE_ID varchar(400), REGISTRATION_CODE varchar(4000) NOT NULL,
    DEVICE_TYPE integer, REGISTERED_BY integer, REGISTERED_ON timestamp);
-- The counters CProjects.GetNextId reads for a project's set-up rows (CONFIG_ORDER; COUNTERS_ORDER for specialisations and groups; SYS_COUNTERS for block reservations)
ALTER TABLE CONFIG_ORDER ADD COLUMN IF NOT EXISTS NEXT_RULE_SET_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_RULE_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NEXT_ORD_LCS_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_ORD_ITEM_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NEXT_ORD_LINE_ITEM_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_ORD_SYS_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NEXT_ORD_AREA_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_FILE_MATCHING_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NEXT_CUSTOM_RULE_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_ORDER_RESOURCE_BOOKING_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NEXT_RESOURCE_DISTRIBUTION_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_ORDER_GROUP_ACTUAL_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NEXT_ORDER_TRANS_TYPE_MAIL_TMPL_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_ORDER_RESOURCE_ACTUAL_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NEXT_ORDER_GENO_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_ORDER_FILE_PATH_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NEXT_ORDER_IP_ADDRESS_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_BOOKING_CODE_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NEXT_BOOKING_CODE_ORIGIN_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_TIMELOG_LOCK_EXCEPTION_ID integer NOT NULL DEFAULT 1;
CREATE TABLE IF NOT EXISTS COUNTERS_ORDER (NEXT_ORDER_SPECIALISATION_ID integer NOT NULL DEFAULT 1, NEXT_ORDER_GROUP_ID integer NOT NULL DEFAULT 1);
ALTER TABLE COUNTERS_ORDER ADD COLUMN IF NOT EXISTS NEXT_ORDER_SPECIALISATION_ID integer NOT NULL DEFAULT 1;
ALTER TABLE SYS_COUNTERS ADD COLUMN IF NOT EXISTS BLK_RESERVE_ID integer NOT NULL DEFAULT 1;
-- A project system's level (ManageSystemLevel adds a LEVEL_n and LEVEL_DESC_n column per level); the part groups a system code names
ALTER TABLE ORDER_SYSTEM ADD COLUMN IF NOT EXISTS LEVEL integer;
CREATE TABLE IF NOT EXISTS PART_GROUP_MSTR (GROUP_ID integer PRIMARY KEY, GROUP_CODE varchar(100) NOT NULL, GROUP_DESC varchar(400));
CREATE TABLE IF NOT EXISTS VENDOR_HDR_MST (VENDOR_CODE varchar(100) PRIMARY KEY, VENDOR_NAME varchar(400));
ALTER TABLE ORDER_MASTER ADD COLUMN IF NOT EXISTS AREA_RELEASED integer;
-- A project area's level (ManageAreaLevel adds a LEVEL_n and LEVEL_DESC_n column per level)
ALTER TABLE ORDER_AREA ADD COLUMN IF NOT EXISTS LEVEL integer;
-- Xchange: the counters of CWrenchXchange.GetNextId (SYSMGMT #15 advances the column it names)
CREATE TABLE IF NOT EXISTS COUNTERS_WRENCH_XCHANGE (NEXT_PROPERTY_MAP_ID integer NOT NULL DEFAULT 0);
ALTER TABLE COUNTERS_WRENCH_XCHANGE ADD COLUMN IF NOT EXISTS NEXT_PROPERTY_MAP_ID integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS NEXT_MAP_DTL_ID integer NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS NEXT_XCHANGE_ID integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS NEXT_XCHANGE_OBJECT_LINK_ID integer NOT NULL DEFAULT 0;
-- The property mappings of Xchange (ManageWrenchXchangePropertyMapping): a mapping row (MAP_DTL_ID null) and its value pairs
-- (MAP_DTL_ID set) in one table, their ids from one counter
CREATE TABLE IF NOT EXISTS WRENCH_XCHANGE_PROPERTY_MAP (PROPERTY_MAP_ID integer NOT NULL, MAP_DTL_ID integer, OBJECT_TYPE bigint, SOURCE_SYSTEM_ID bigint,
    SOURCE_PROPERTY_ID bigint, SOURCE_PROPERTY_TYPE bigint, DESTINATION_PROPERTY_ID bigint, DESTINATION_PROPERTY_TYPE bigint,
    SOURCE_VALUE bigint, SOURCE_VALUE_INTERNAL varchar(4000), DESTINATION_VALUE varchar(4000), DESTINATION_VALUE_INTERNAL bigint);
-- Xchange inbox: the requests this system has seen from others (FetchXChangeInbox writes one per code and source system;
-- GetXChangeHistory reads them), and the Xchange system id of an origin (the organisation a partner system belongs to)
CREATE TABLE IF NOT EXISTS WRENCH_XCHANGE_HISTORY (XCHANGE_CODE varchar(200), SOURCE_SYSTEM_ID varchar(100), CREATED_ON timestamp, STATUS integer, REMARKS varchar(4000));
ALTER TABLE ORIGIN ADD COLUMN IF NOT EXISTS SYSTEM_ID varchar(100);
-- When and by whom the task rules of a project were last refreshed (RefreshTaskRule, CWorkBreakdownStructure.ManageLastRefreshDate)
ALTER TABLE ORDER_MASTER ADD COLUMN IF NOT EXISTS LAST_REFRESH_ON timestamp, ADD COLUMN IF NOT EXISTS LAST_REFRESH_BY varchar(200);
-- COUNTERS_CONFIG is made earlier with the OTP counters alone: the counters CUtility.GetNextId and the notifications read (seed.sql fills NEXT_NOTIFICATION_ID)
ALTER TABLE COUNTERS_CONFIG ADD COLUMN IF NOT EXISTS NEXT_OPERATION_LOG_ID integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS NEXT_NOTIFICATION_ID integer NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS NEXT_NOTIFICATION_LOG_ID integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS NEXT_NOTIFICATION_PROCESS_ID integer NOT NULL DEFAULT 0;
-- COUNTERS_ORDER may be made first with the role-cost counter alone: the specialisation counter beside it (seed.sql fills both)
-- The type of a task (CONFIGURE_TYPE: 1 a milestone, 2 a summary task), which takes no role or resource bookings (CWorkBreakdownStructure.ValidateManageResourceLoading)
ALTER TABLE WBS_DETAILS ADD COLUMN IF NOT EXISTS CONFIGURE_TYPE integer;
-- Xchange receipts: the objects a received request was taken in as (UpdateXChangeReceiptDetails, GetXChangeReceiptDetails)
CREATE TABLE IF NOT EXISTS WRENCH_XCHANGE_OBJECT_LINK (XCHANGE_OBJECT_LINK_ID integer PRIMARY KEY, XCHANGE_CODE varchar(200),
    SOURCE_OBJECT_ID integer, SOURCE_OBJECT_TYPE integer, SOURCE_OBJECT_REV_NO integer, SOURCE_OBJECT_VER_NO integer, SOURCE_OBJECT_INT_REV_NO integer,
    SOURCE_OBJECT_REV_NO_VALUE varchar(100), DESTINATION_OBJECT_ID integer, DESTINATION_OBJECT_TYPE integer, DESTINATION_OBJECT_REV_NO integer,
    DESTINATION_OBJECT_VER_NO integer, DESTINATION_OBJECT_INT_REV_NO integer, CREATED_BY integer, CREATED_ON timestamp);
-- Registered custom APIs (CUtility.InvokeCustomAPI): the class and method a configured web extension runs, and the
-- registrations (by id, inside the registration code) that may call it while active
CREATE TABLE IF NOT EXISTS WEI_CONFIG (WEI_CONFIG_ID integer PRIMARY KEY, WEI_SRV_CLASS_NAME varchar(200), WEI_SRV_METHOD_NAME varchar(200), WEI_SRV_MODULE_ID integer);
CREATE TABLE IF NOT EXISTS WEI_REGISTRATION (REGISTRATION_ID integer PRIMARY KEY, WEI_CONFIG_ID integer NOT NULL, LOGIN_NAME varchar(100), IS_ACTIVE integer NOT NULL DEFAULT 1);
-- Xchange outbox: the requests this system sent (CreateXchangeRequest writes them; GetXChangeOutbox reads them), the systems each
-- went to with their answer (STATUS 0: none yet) and the files sent with it
CREATE TABLE IF NOT EXISTS WRENCH_XCHANGE_INFO (XCHANGE_ID integer PRIMARY KEY, XCHANGE_CODE varchar(200), OBJECT_ID integer, OBJECT_TYPE integer, CREATED_ON timestamp, CREATED_BY integer);
CREATE TABLE IF NOT EXISTS WRENCH_XCHANGE_SYSTEMS (XCHANGE_ID integer NOT NULL, SYSTEM_ID varchar(100), STATUS integer, XCHANGED_ON timestamp);
CREATE TABLE IF NOT EXISTS WRENCH_XCHANGE_FILE_INFO (XCHANGE_ID integer NOT NULL, FILE_ID integer, FILE_TYPE integer, STATUS integer, FILE_NAME varchar(1000), FILE_URL varchar(4000));
ALTER TABLE WBS_DETAILS ADD COLUMN IF NOT EXISTS LEVEL_CODE_0 varchar(4000), ADD COLUMN IF NOT EXISTS LEVEL_DESC_0 varchar(4000),
    ADD COLUMN IF NOT EXISTS LEVEL_CODE_1 varchar(4000), ADD COLUMN IF NOT EXISTS LEVEL_DESC_1 varchar(4000),
    ADD COLUMN IF NOT EXISTS LEVEL_CODE_2 varchar(4000), ADD COLUMN IF NOT EXISTS LEVEL_DESC_2 varchar(4000),
    ADD COLUMN IF NOT EXISTS LEVEL_CODE_3 varchar(4000), ADD COLUMN IF NOT EXISTS LEVEL_DESC_3 varchar(4000),
    ADD COLUMN IF NOT EXISTS LEVEL_CODE_4 varchar(4000), ADD COLUMN IF NOT EXISTS LEVEL_DESC_4 varchar(4000),
    ADD COLUMN IF NOT EXISTS LEVEL_CODE_5 varchar(4000), ADD COLUMN IF NOT EXISTS LEVEL_DESC_5 varchar(4000),
    ADD COLUMN IF NOT EXISTS LEVEL_CODE_6 varchar(4000), ADD COLUMN IF NOT EXISTS LEVEL_DESC_6 varchar(4000),
    ADD COLUMN IF NOT EXISTS LEVEL_CODE_7 varchar(4000), ADD COLUMN IF NOT EXISTS LEVEL_DESC_7 varchar(4000),
    ADD COLUMN IF NOT EXISTS LEVEL_CODE_8 varchar(4000), ADD COLUMN IF NOT EXISTS LEVEL_DESC_8 varchar(4000),
    ADD COLUMN IF NOT EXISTS LEVEL_CODE_9 varchar(4000), ADD COLUMN IF NOT EXISTS LEVEL_DESC_9 varchar(4000),
    ADD COLUMN IF NOT EXISTS LEVEL_CODE_10 varchar(4000), ADD COLUMN IF NOT EXISTS LEVEL_DESC_10 varchar(4000),
    ADD COLUMN IF NOT EXISTS LEVEL_CODE_11 varchar(4000), ADD COLUMN IF NOT EXISTS LEVEL_DESC_11 varchar(4000),
    ADD COLUMN IF NOT EXISTS LEVEL_CODE_12 varchar(4000), ADD COLUMN IF NOT EXISTS LEVEL_DESC_12 varchar(4000);
ALTER TABLE DP_LEVEL_TASK ADD COLUMN IF NOT EXISTS AUTO_LINK_DOC integer;
-- Change requests (CChangeManagement), columns as CreateCR/UpdateCR/GetCRDetails name them
CREATE TABLE IF NOT EXISTS CR_CATEGORY_MSTR (CATEGORY_ID integer PRIMARY KEY, CATEGORY_NAME varchar(500));
CREATE TABLE IF NOT EXISTS CR_MST (CR_ID integer PRIMARY KEY, CR_REF_NO varchar(500), CR_CATEGORY integer, REMARKS varchar(4000),
    CREATED_BY varchar(100), CREATED_ON timestamp, STATUS integer, LAST_EDITED_BY varchar(100), LAST_EDITED_ON timestamp,
    CR_MODE integer, ORDER_ID integer, EXPECTED_COMP_DATE timestamp);
CREATE TABLE IF NOT EXISTS CR_OBJECTS (CR_OBJ_ID integer PRIMARY KEY, CR_ID integer, OBJECT_ID integer, OBJECT_TYPE integer,
    INT_REV_NO varchar(100), NEXT_USER_REV_NO_VALUE varchar(100), NEXT_USER_REV_NO_INDEX integer, NEXT_LCS_CODE varchar(100),
    NEXT_REV_NO_INDEX integer, NEXT_LCS_REV_SERIES_ID integer, IS_LCS_USER_REV_NO_OVERRIDEN integer, WF_TEAM_ID integer,
    OVERRIDEN_BY varchar(100), OBJECT_STATUS integer, CREATED_BY varchar(100), CREATED_ON timestamp);
CREATE TABLE IF NOT EXISTS CR_REQUESTS (REQUEST_ID integer PRIMARY KEY, CR_OBJ_ID integer, CR_ID integer, CHANGE_DESCRIPTION varchar(4000),
    REASON_FOR_CHANGE varchar(4000), CAUSE_CODE integer, PRIORITY integer, REQUEST_REMARKS varchar(4000), REQUEST_BY varchar(100),
    REQUEST_ON timestamp, LAST_EDITED_BY varchar(100), LAST_EDITED_ON timestamp, REQUEST_STATUS integer);
ALTER TABLE CONFIG_CR ADD COLUMN IF NOT EXISTS NEXT_CR_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_REQUEST_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NEXT_CR_OBJ_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_COMMENT_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS REV_HDR_SHT_WITH_DOCS integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS AUTO_CN integer NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS CN_REL_TYPE integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS PROJECT_MANDATORY_FOR_CR integer NOT NULL DEFAULT 0;
-- ApproveCR (CChangeManagement.ApproveCR): whether the approval revises the objects only as each approval asks (OBJECT_REVISE_REQUIRED); who approved a change request, when.
ALTER TABLE CONFIG_CR ADD COLUMN IF NOT EXISTS IS_OBJ_REV_CR_APP integer NOT NULL DEFAULT 0;
ALTER TABLE CR_MST ADD COLUMN IF NOT EXISTS APPROVED_BY integer, ADD COLUMN IF NOT EXISTS APPROVED_ON timestamp;
CREATE TABLE IF NOT EXISTS CUSTOM_TASK_CHAR_DETAILS (OBJECT_ID integer NOT NULL, INT_REV_NO integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS CUSTOM_TASK_CHAR_DETAILS_REV (OBJECT_ID integer NOT NULL, INT_REV_NO integer NOT NULL DEFAULT 0); -- a removed task's kept custom property revisions (RemoveCustomProperties under SQLObjectTypes.ActionMaster)
-- Snag groups and snags of a project: CreateSnagGroup/CreateSnag write them, the group list/details and snag details read them
CREATE TABLE IF NOT EXISTS SNAG_GROUP_HDR (SNAG_GROUP_ID integer PRIMARY KEY, ORDER_ID integer NOT NULL, GROUP_NAME varchar(500) NOT NULL,
    ORD_AREA_ID integer, ORIGIN_ID integer, APPROVER integer, SPECIALISATION_ID integer, VENDOR_ID integer, OPERATION_ID integer, IS_PPA_ENABLED varchar(1),
    CREATED_BY integer, CREATED_ON timestamp, LAST_EDITED_BY integer, LAST_EDITED_ON timestamp);
CREATE TABLE IF NOT EXISTS SNAG_GROUP_RESOLVE_USERS (SNAG_GROUP_ID integer NOT NULL, USER_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS SNAG_GROUP_NOTIFICATION_USERS (SNAG_GROUP_ID integer NOT NULL, USER_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS SNAG_GROUP_CLOSURE_USERS (SNAG_GROUP_ID integer NOT NULL, USER_ID integer NOT NULL);
ALTER TABLE SNAG_HDR ADD COLUMN IF NOT EXISTS SNAG_REF_NO varchar(200), ADD COLUMN IF NOT EXISTS SNAG_DESCRIPTION varchar(4000),
    ADD COLUMN IF NOT EXISTS ORIGIN_ID integer, ADD COLUMN IF NOT EXISTS DEFECT_CATEGORY_ID integer, ADD COLUMN IF NOT EXISTS ORD_AREA_ID integer,
    ADD COLUMN IF NOT EXISTS SNAG_LOCATION varchar(4000), ADD COLUMN IF NOT EXISTS SNAG_PRIORITY integer, ADD COLUMN IF NOT EXISTS TARGET_DATE timestamp,
    ADD COLUMN IF NOT EXISTS SNAG_REMARKS varchar(4000), ADD COLUMN IF NOT EXISTS SEVERITY integer, ADD COLUMN IF NOT EXISTS APPROVER integer,
    ADD COLUMN IF NOT EXISTS SPECIALISATION_ID integer, ADD COLUMN IF NOT EXISTS VENDOR_ID integer, ADD COLUMN IF NOT EXISTS BOQ_ITEM_ID integer,
    ADD COLUMN IF NOT EXISTS SNAG_STATUS integer, ADD COLUMN IF NOT EXISTS CREATED_BY integer, ADD COLUMN IF NOT EXISTS CREATED_ON timestamp,
    ADD COLUMN IF NOT EXISTS LAST_EDITED_BY integer, ADD COLUMN IF NOT EXISTS LAST_EDITED_ON timestamp, ADD COLUMN IF NOT EXISTS PENALTY varchar(4000),
    ADD COLUMN IF NOT EXISTS ROOT_CAUSE varchar(4000), ADD COLUMN IF NOT EXISTS COMPLIANCE_DURATION numeric(18,2), ADD COLUMN IF NOT EXISTS COMPLIANCE_DURATION_TYPE integer,
    ADD COLUMN IF NOT EXISTS PARENT_TASK_ID integer;
CREATE TABLE IF NOT EXISTS SNAG_RESOLVE_USERS (SNAG_ID integer NOT NULL, USER_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS SNAG_NOTIFICATION_USERS (SNAG_ID integer NOT NULL, USER_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS SNAG_CLOSURE_USERS (SNAG_ID integer NOT NULL, USER_ID integer NOT NULL);

-- Certificates of payment (CCertificateOfPayment) and the commitment they are raised on
CREATE TABLE IF NOT EXISTS COST_COMMITMENT (COMMITMENT_ID int PRIMARY KEY, ORDER_ID int);
ALTER TABLE COST_COMMITMENT ADD COLUMN IF NOT EXISTS COMMITMENT_REF_NO varchar(100);
ALTER TABLE COST_COMMITMENT ADD COLUMN IF NOT EXISTS COMMITMENT_DESCRIPTION varchar(4000);
ALTER TABLE COST_COMMITMENT ADD COLUMN IF NOT EXISTS COMMITMENT_STATUS int;
CREATE TABLE IF NOT EXISTS COP_HDR (COP_ID int PRIMARY KEY, ORDER_ID int, COMMITMENT_ID int, COP_REF_NO varchar(100), COP_STATUS int, CURRENCY_ID int, CERTIFIED_ON timestamp, CLAIMED_AMOUNT numeric(28,8), CERTIFICATION_AMOUNT numeric(28,8), REJECT_REMARKS varchar(4000), CREATED_BY int, CREATED_ON timestamp, LAST_EDITED_BY int, LAST_EDITED_ON timestamp);
CREATE TABLE IF NOT EXISTS COP_OPERATION_LOG (COP_ID int, OPERATION_TYPE int, REMARKS varchar(4000), CREATED_BY int, CREATED_ON timestamp);
CREATE TABLE IF NOT EXISTS CURRENCY_MASTER (CURRENCY_ID int PRIMARY KEY);
ALTER TABLE CURRENCY_MASTER ADD COLUMN IF NOT EXISTS CURRENCY_CODE varchar(20);
ALTER TABLE CURRENCY_MASTER ADD COLUMN IF NOT EXISTS DESCRIPTION varchar(255);
ALTER TABLE CURRENCY_MASTER ADD COLUMN IF NOT EXISTS CURRENCY varchar(255);
CREATE TABLE IF NOT EXISTS COUNTERS_COP (NEXT_COP_ID integer NOT NULL DEFAULT 0);
ALTER TABLE COUNTERS_COP ADD COLUMN IF NOT EXISTS NEXT_COP_ITEM_ID integer NOT NULL DEFAULT 0;
ALTER TABLE COUNTERS_COP ADD COLUMN IF NOT EXISTS NEXT_COP_OTHER_PAYMENT_ITEM_ID integer NOT NULL DEFAULT 0;
ALTER TABLE COUNTERS_COP ADD COLUMN IF NOT EXISTS NEXT_COP_BANK_INSTRUMENT_DTL_ID integer NOT NULL DEFAULT 0;
ALTER TABLE COUNTERS_COP ADD COLUMN IF NOT EXISTS NEXT_OPERATION_LOG_ID integer NOT NULL DEFAULT 0;
CREATE TABLE IF NOT EXISTS COP_ITEMS (COP_ITEM_ID int PRIMARY KEY, COP_ID int, COMMITMENT_BOQ_ID int, JMS_ITEM_ID int, ITEM_SLNO int, OPENING_QUANTITY numeric(28,8), QUANTITY numeric(28,8), RATE numeric(28,8), AMOUNT numeric(28,8));
CREATE TABLE IF NOT EXISTS COP_OBJECTS (COP_ID int, OBJECT_ID int, OBJECT_TYPE int, CERTIFYING_AMOUNT numeric(28,8));
CREATE TABLE IF NOT EXISTS COP_ATTACHMENTS (COP_ID int, OBJECT_ID int, OBJECT_TYPE int, OBJECT_REV_NO int, FILE_NAME varchar(4000), FILE_URL varchar(4000), DESCRIPTION varchar(4000));
-- Budget line items of a project (CCost), their operation log and the cost counters they take ids from.
CREATE TABLE IF NOT EXISTS COST_BUDGET_LINEITEM (BUDGET_LINEITEM_ID integer PRIMARY KEY, BUDGET_LINEITEM_NO varchar(255), BUDGET_LINEITEM_DESC varchar(4000), ORDER_ID integer, COST_CODE_ID integer, BUDGET_REVISION integer, BUDGET_QUANTITY numeric(28,8), BUDGET_RATE numeric(28,8), BUDGET_AMOUNT numeric(28,8), PR_VALUE numeric(28,8), RULE_SET_ID integer, CREATED_USER_ID integer, CREATED_ON timestamp, LAST_EDITED_USER_ID integer, LAST_EDITED_ON timestamp);
CREATE TABLE IF NOT EXISTS COST_OPERATION_LOG (OPERATION_LOG_ID integer, OPERATION_TYPE integer, OBJECT_ID integer, OBJECT_TYPE integer, USER_ID integer, LOG_TIME timestamp, LOG_DESCRIPTION varchar(4000), IP_ADDRESS varchar(255));
ALTER TABLE COUNTERS_COST ADD COLUMN IF NOT EXISTS NEXT_OPERATION_LOG_ID integer NOT NULL DEFAULT 1;
-- What RemoveBudgetLineItem looks at and removes with a line item (commitments on it, its time distribution);
-- the other columns of these tables come with the entries that write them.
CREATE TABLE IF NOT EXISTS COST_COMMITMENT (COMMITMENT_ID integer);
ALTER TABLE COST_COMMITMENT ADD COLUMN IF NOT EXISTS BUDGET_LINEITEM_ID integer;
CREATE TABLE IF NOT EXISTS COST_BUDGET_DISTRIBUTION_HDR (BUDGET_LINEITEM_ID integer);
CREATE TABLE IF NOT EXISTS COST_BUDGET_DISTRIBUTION_DTL (BUDGET_LINEITEM_ID integer);
-- Checklists (GW CChecklist.CreateCheckList, GetCheckListDetails); ids from COUNTERS_CHECKLIST (CChecklist.GetNextId).
CREATE TABLE IF NOT EXISTS COUNTERS_CHECKLIST (NEXT_CHECKLIST_ITEM_ID integer NOT NULL DEFAULT 1);
ALTER TABLE COUNTERS_CHECKLIST ADD COLUMN IF NOT EXISTS NEXT_RULE_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_RULE_DETAIL_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NEXT_RULE_DETAIL_FILTER_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_CHECKLIST_ASSIGN_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NEXT_CHECKLIST_TRIGGER_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_OPERATION_LOG_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NEXT_TRIGGER_ATTACHMENTS_ID integer NOT NULL DEFAULT 1;
CREATE TABLE IF NOT EXISTS CHECKLIST_MASTER (CHECKLIST_ID integer PRIMARY KEY);
ALTER TABLE CHECKLIST_MASTER ADD COLUMN IF NOT EXISTS RECURRING_TYPE integer, ADD COLUMN IF NOT EXISTS CHECKLIST_HEADER varchar(4000), ADD COLUMN IF NOT EXISTS CHECKLIST_FOOTER varchar(4000);
CREATE TABLE IF NOT EXISTS CHECKLIST_ITEM_DETAILS (CHECKLIST_ITEM_ID integer PRIMARY KEY);
ALTER TABLE CHECKLIST_ITEM_DETAILS ADD COLUMN IF NOT EXISTS CHECKLIST_ID integer, ADD COLUMN IF NOT EXISTS PARENT_ITEM_ID integer, ADD COLUMN IF NOT EXISTS ITEM_LEVEL integer,
    ADD COLUMN IF NOT EXISTS ITEM_LEVEL_CODE varchar(500), ADD COLUMN IF NOT EXISTS ITEM_LEVEL_CODE_INT varchar(500), ADD COLUMN IF NOT EXISTS SL_NO integer,
    ADD COLUMN IF NOT EXISTS ITEM_TYPE integer, ADD COLUMN IF NOT EXISTS ITEM_DESCRIPTION varchar(4000), ADD COLUMN IF NOT EXISTS ITEM_REMARKS varchar(4000),
    ADD COLUMN IF NOT EXISTS CHECK_POINT_ID integer;
-- Workflow runs (CWorkflow.WFOperations). 1: a workflow other than the folder's default team may be started.
ALTER TABLE SYS_CONFIG ADD COLUMN IF NOT EXISTS CAN_CHANGE_DEFAULT_WF_TEAM integer NOT NULL DEFAULT 1;
-- A run of a workflow team on an object (WF_RUN), its routings (WF_RUN_STAGE_STATUS, STATUS 0 open), the resources
-- and CC users of its stages, the routing history (one row per user a routing is sent to), the run's lock and the
-- message texts of routing comments. Ids from WF_IDS / SYS_COUNTERS (CWorkflow.GetNextId).
ALTER TABLE WF_IDS ADD COLUMN IF NOT EXISTS NEXT_RUN_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_ROUTING_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NEXT_LOG_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_CONFIG_ERR_LOG_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NEXT_WF_RES_PRES_ID integer NOT NULL DEFAULT 1;
ALTER TABLE SYS_COUNTERS ADD COLUMN IF NOT EXISTS NEXT_MESSAGE_CONTENT_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_WF_CONFIG_MAP_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NEXT_WF_CONFIG_ACTIVATE_ID integer NOT NULL DEFAULT 1;
ALTER TABLE WF_RUN ADD COLUMN IF NOT EXISTS STATUS integer, ADD COLUMN IF NOT EXISTS GUIDED_UNGUIDED integer, ADD COLUMN IF NOT EXISTS ROUTING_SUB_ID integer,
    ADD COLUMN IF NOT EXISTS PERCENTAGE_PROGRESS numeric(18,2), ADD COLUMN IF NOT EXISTS SERVER_ID integer, ADD COLUMN IF NOT EXISTS COMPLETED_ON timestamp,
    ADD COLUMN IF NOT EXISTS LAST_EDITED_BY varchar(100), ADD COLUMN IF NOT EXISTS LAST_EDITED_ON timestamp;
CREATE TABLE IF NOT EXISTS WF_RUN_STAGE_STATUS (ROUTING_ID integer PRIMARY KEY);
ALTER TABLE WF_RUN_STAGE_STATUS ADD COLUMN IF NOT EXISTS RUN_ID integer, ADD COLUMN IF NOT EXISTS STAGE_ID integer, ADD COLUMN IF NOT EXISTS STATUS integer,
    ADD COLUMN IF NOT EXISTS IS_HELD integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS ACTIVATED_ON timestamp, ADD COLUMN IF NOT EXISTS COMPLETED_ON timestamp,
    ADD COLUMN IF NOT EXISTS CONSIDER_ENTRY integer, ADD COLUMN IF NOT EXISTS APPROVAL_OF_STAGE integer, ADD COLUMN IF NOT EXISTS STAGE_TYPE integer,
    ADD COLUMN IF NOT EXISTS IS_EXTERNAL integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS INT_REV_NO integer, ADD COLUMN IF NOT EXISTS INT_USER_REV_NO integer,
    ADD COLUMN IF NOT EXISTS VERSION_NO integer, ADD COLUMN IF NOT EXISTS PERCENTAGE numeric(18,2), ADD COLUMN IF NOT EXISTS PREV_ROUTING_ID integer;
-- A routing's hold (who and when, ProcessHold/ProcessResume, read by GetStageHeldUser), its acknowledgement (ProcessAcknowledge),
-- and the held-run rows of each hold (WF_RUN_HELD: opened by ProcessHold, closed by ProcessResume).
ALTER TABLE WF_RUN_STAGE_STATUS ADD COLUMN IF NOT EXISTS HELD_BY varchar(100), ADD COLUMN IF NOT EXISTS HELD_DATE timestamp,
    ADD COLUMN IF NOT EXISTS OPERATION_ID integer, ADD COLUMN IF NOT EXISTS OPERATION_ON timestamp,
    ADD COLUMN IF NOT EXISTS LAST_EDITED_BY varchar(100), ADD COLUMN IF NOT EXISTS LAST_EDITED_ON timestamp;
CREATE TABLE IF NOT EXISTS WF_RUN_HELD (ROUTING_ID integer NOT NULL, ROUTING_SUB_ID integer NOT NULL, HELD_FROM timestamp NOT NULL, HELD_TO timestamp);
-- The "ref count" of a routing and of its entries that a forward updates (WF #4/#3@CWorkflow.ProcessForward): how many entries the routing holds.
ALTER TABLE WF_RUN_STAGE_STATUS ADD COLUMN IF NOT EXISTS REF_CNT integer;
CREATE TABLE IF NOT EXISTS WF_RUN_STAGE_RES_LIST (RUN_ID integer NOT NULL, STAGE_ID integer NOT NULL, LOGIN_NAME varchar(100) NOT NULL);
ALTER TABLE WF_RUN_STAGE_RES_LIST ADD COLUMN IF NOT EXISTS SEQUENCE integer, ADD COLUMN IF NOT EXISTS SEND_MAIL integer, ADD COLUMN IF NOT EXISTS LOCK_SEQUENCE integer,
    ADD COLUMN IF NOT EXISTS PLAN_DATE timestamp, ADD COLUMN IF NOT EXISTS MANUALLY_ADDED integer NOT NULL DEFAULT 0;
CREATE TABLE IF NOT EXISTS WF_RUN_STAGE_CC_RES_LIST (RUN_ID integer NOT NULL, STAGE_ID integer NOT NULL, LOGIN_NAME varchar(100) NOT NULL);
ALTER TABLE WF_RUN_STAGE_CC_RES_LIST ADD COLUMN IF NOT EXISTS MANUALLY_ADDED integer NOT NULL DEFAULT 0;
CREATE TABLE IF NOT EXISTS WF_RUN_ROUTING_HISTORY (ROUTING_ID integer NOT NULL, ROUTING_SUB_ID integer NOT NULL, RUN_ID integer, PRIMARY KEY (ROUTING_ID, ROUTING_SUB_ID));
ALTER TABLE WF_RUN_ROUTING_HISTORY ADD COLUMN IF NOT EXISTS SENT_BY varchar(100), ADD COLUMN IF NOT EXISTS SENT_DATE timestamp, ADD COLUMN IF NOT EXISTS SENT_TO_STAGE_ID integer,
    ADD COLUMN IF NOT EXISTS SENT_TO varchar(100), ADD COLUMN IF NOT EXISTS STATUS integer, ADD COLUMN IF NOT EXISTS ROUTING_COMMENTS_ID integer, ADD COLUMN IF NOT EXISTS USR_ACCESS integer,
    ADD COLUMN IF NOT EXISTS REQUEST varchar(4000), ADD COLUMN IF NOT EXISTS GUIDED_UNGUIDED integer, ADD COLUMN IF NOT EXISTS PROGRESS_MODE integer, ADD COLUMN IF NOT EXISTS SEQUENCE integer,
    ADD COLUMN IF NOT EXISTS PLAN_DATE timestamp, ADD COLUMN IF NOT EXISTS ALERT_STATUS integer, ADD COLUMN IF NOT EXISTS SEND_MAIL integer, ADD COLUMN IF NOT EXISTS ROUTE_SUB_TYPE integer,
    ADD COLUMN IF NOT EXISTS WF_OPERATION_ID integer, ADD COLUMN IF NOT EXISTS EXTERNAL_OPERATION_ID integer, ADD COLUMN IF NOT EXISTS FROM_STAGE_ID integer, ADD COLUMN IF NOT EXISTS ACTION_DATE timestamp, ADD COLUMN IF NOT EXISTS ACTION_TAKEN integer,
    ADD COLUMN IF NOT EXISTS RESPONSE_COMMENTS_ID integer, ADD COLUMN IF NOT EXISTS IS_READ integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS PERCENTAGE numeric(18,2),
    ADD COLUMN IF NOT EXISTS LAST_EDITED_BY varchar(100), ADD COLUMN IF NOT EXISTS LAST_EDITED_ON timestamp;
ALTER TABLE WF_RUN_ROUTING_HISTORY ADD COLUMN IF NOT EXISTS REF_CNT integer;
CREATE TABLE IF NOT EXISTS WF_RUN_LOCK (RUN_ID integer PRIMARY KEY, LOCKED_BY varchar(100), LOCKED_ON timestamp);
CREATE TABLE IF NOT EXISTS MESSAGE_CONTENT_MASTER (MESSAGE_CONTENT_ID integer PRIMARY KEY, MESSAGE_CONTENT text, OBJECT_ID integer, OBJECT_TYPE integer);
-- What a stage asks of its users before they route on (CWorkflow.GetDefaultMailMessage: 1 mandatory).
ALTER TABLE WF_TEAM_STAGE_DET ADD COLUMN IF NOT EXISTS USER_ACCESS_ATTACHMENT_MANDATORY integer, ADD COLUMN IF NOT EXISTS USER_ACCESS_CLIENT_COMMENTS_MANDATORY integer,
    ADD COLUMN IF NOT EXISTS USER_ACCESS_COMMENT_MARKUP_MANDATORY integer, ADD COLUMN IF NOT EXISTS USER_ACCESS_SPECTER_MANDATORY integer,
    ADD COLUMN IF NOT EXISTS USER_ACCESS_SQUADCHECK_MANDATORY integer, ADD COLUMN IF NOT EXISTS USER_ACCESS_LINK_MANDATORY integer,
    ADD COLUMN IF NOT EXISTS USER_ACCESS_REFER_MANDATORY integer, ADD COLUMN IF NOT EXISTS USER_ACCESS_REFER_DOCUMENT_MANDATORY integer,
    ADD COLUMN IF NOT EXISTS USER_ACCESS_INT_APPR_STATUS_CODE_MANDATORY integer;

-- Associations: an association made by AddAssoDocument links a document (LINK_OBJECT_ID is its IDOC_ID, Objects.DOCUMENT 0);
-- ValidateAddAssoDocument finds an existing one by LINK_OBJECT_TYPE
ALTER TABLE DOC_INFO_ASSO ADD COLUMN IF NOT EXISTS LINK_OBJECT_TYPE integer NOT NULL DEFAULT 0;
-- File associations (CDocument.AddAssoFile/UpdateAssoFile/DeleteAssoFile, read by GetAssoFileDetails): a file's
-- related files, external links and documents, numbered from CONFIG_DOC.NEXT_FILE_ASSO_ID
CREATE TABLE IF NOT EXISTS FILE_INFO_ASSO (FILE_ASSO_ID integer PRIMARY KEY, FILE_ID integer NOT NULL);
ALTER TABLE FILE_INFO_ASSO ADD COLUMN IF NOT EXISTS PARENT_FILE_ASSO_ID integer, ADD COLUMN IF NOT EXISTS ASSO_FILE_ID integer, ADD COLUMN IF NOT EXISTS FILE_ASSO_TYPE integer,
    ADD COLUMN IF NOT EXISTS FILE_ASSO_INFO varchar(4000), ADD COLUMN IF NOT EXISTS REMARKS varchar(4000), ADD COLUMN IF NOT EXISTS CREATED_BY varchar(100),
    ADD COLUMN IF NOT EXISTS CREATED_ON timestamp;
ALTER TABLE CONFIG_DOC ADD COLUMN IF NOT EXISTS NEXT_FILE_ASSO_ID integer NOT NULL DEFAULT 0;
-- Live comment sessions - the viewer types, the configuration of a viewer type, the resources and activities of a session,
-- the session log, and the counters of sessions and log rows
CREATE TABLE IF NOT EXISTS LIVE_COMMENT_VIEWER_TYPES (VIEWER_TYPE_ID integer PRIMARY KEY, VIEWER_TYPE_NAME varchar(200));
CREATE TABLE IF NOT EXISTS CONFIG_LIVE_COMMENT_SESSION (VIEWER_TYPE_ID integer PRIMARY KEY, NUMBERING_TEMPLATE_ID integer, IS_DEFAULT_VIEWER integer NOT NULL DEFAULT 0,
    USE_SPECTOR_BY_DEFAULT integer NOT NULL DEFAULT 0, DENY_FILE_EDIT integer NOT NULL DEFAULT 0, INVITE_WF_STAGE_CC_RESOURCES integer NOT NULL DEFAULT 0,
    INVITE_TRANSMITTAL_CC_RESOURCES integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS LIVE_COMMENT_SESSION_RESOURCES (SESSION_ID integer NOT NULL, USER_ID integer NOT NULL, RESOURCE_TYPE integer);
CREATE TABLE IF NOT EXISTS LIVE_COMMENT_SESSION_ACTVITIES (SESSION_ID integer NOT NULL, FILE_ID integer, COMMENT_FILE_ID integer, FILE_TYPE integer,
    USER_ID integer, REMARKS varchar(2000));
CREATE TABLE IF NOT EXISTS LIVE_COMMENT_OPERATION_LOG (OPERATION_LOG_ID integer PRIMARY KEY, OPERATION_TYPE integer, SESSION_ID integer, IP_ADDRESS varchar(100),
    USER_ID integer, LOG_TIME timestamp, DESCRIPTION varchar(2000));
ALTER TABLE CONFIG_DOC ADD COLUMN IF NOT EXISTS NEXT_LIVE_COMMENT_SESSION_ID integer NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS NEXT_LIVE_COMMENT_LOG_ID integer NOT NULL DEFAULT 0;
-- Replication requests of files to satellite servers (the request log and its counter)
CREATE TABLE IF NOT EXISTS FILE_REPLICATION_LOG (FILE_REPLICATION_LOG_ID integer PRIMARY KEY, FILE_ID integer, RAISED_FROM_SERVER_ID integer, RAISED_ON timestamp,
    RAISED_BY varchar(100), RAISED_FROM_MACHINE varchar(200), PROCESSED_ON timestamp);
ALTER TABLE CONFIG_DOC ADD COLUMN IF NOT EXISTS NEXT_FILE_REPLICATION_LOG_ID integer NOT NULL DEFAULT 0;
CREATE TABLE IF NOT EXISTS DENY_REPLICATION_SERVER (SOURCE_SERVER_ID integer NOT NULL, DEST_SERVER_ID integer NOT NULL);
-- How files travel between servers (0 through the client's share, 1 over HTTP) and the size of the chunks they travel in
ALTER TABLE SYS_CONFIG ADD COLUMN IF NOT EXISTS FILE_TRANSPORT integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS FILE_CHUNK_SIZE integer NOT NULL DEFAULT 1048576;
-- The comment markers a user keeps on a document's revision and version (ManageDocumentCommenting)
CREATE TABLE IF NOT EXISTS DOCUMENT_COMMENTING (DOC_COMMENT_ID integer PRIMARY KEY, IDOC_ID integer NOT NULL, INT_REV_NO integer, VERSION_NO integer,
    USER_ID integer, LOGIN_NAME varchar(100), COMMENT_TYPE integer, PATH varchar(1000), MACHINE_NAME varchar(200));
ALTER TABLE CONFIG_DOC ADD COLUMN IF NOT EXISTS NEXT_COMMENT_ID integer NOT NULL DEFAULT 0;
-- Transmittals: the counters of CTransmittal.GetNextId, the transmittal types, the transmittal header, its recipients,
-- documents, attachments, distribution options and their files, acknowledgement attachments, the origins that may see it and its log
ALTER TABLE CONFIG_TRANSMITTAL ADD COLUMN IF NOT EXISTS NEXT_QUEUE_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_TRANS_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NEXT_OPERATION_LOG_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_TRANSMITTAL_DISTRIBUTION_OPTION_FILES_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NEXT_TRANS_DOC_DET_DEL_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_TRANS_ORIGIN_ID integer NOT NULL DEFAULT 1;
CREATE TABLE IF NOT EXISTS TRANSMITTAL_TYPE_MSTR (TRANS_TYPE_ID integer PRIMARY KEY, TRANS_CODE varchar(50) NOT NULL, TRANS_DESC varchar(400), CATEGORY integer NOT NULL DEFAULT 0);
ALTER TABLE TRANSMITTAL_TYPE_MSTR ADD COLUMN IF NOT EXISTS IS_LCS_MANDATORY integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS IS_TRANS_REPORT_MANDATORY integer NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS ALLOW_TRANS_ACK_ONLY_TO_RECIPIENTS smallint NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS TRANSMITTAL_CODE_ID integer;
ALTER TABLE TRANSMITTAL_MST ADD COLUMN IF NOT EXISTS TRANS_CATEGORY integer, ADD COLUMN IF NOT EXISTS TRANS_TYPE_CODE varchar(50),
    ADD COLUMN IF NOT EXISTS TRANS_DESC varchar(4000), ADD COLUMN IF NOT EXISTS CREATED_BY varchar(100), ADD COLUMN IF NOT EXISTS CREATED_ON timestamp, ADD COLUMN IF NOT EXISTS SERVER_ID integer,
    ADD COLUMN IF NOT EXISTS LAST_EDITED_BY varchar(100), ADD COLUMN IF NOT EXISTS LAST_EDITED_ON timestamp, ADD COLUMN IF NOT EXISTS CREATED_ON_SYS timestamp,
    ADD COLUMN IF NOT EXISTS LCS_CODE varchar(255), ADD COLUMN IF NOT EXISTS REPORT_FILE_ID integer, ADD COLUMN IF NOT EXISTS REMARKS varchar(4000),
    ADD COLUMN IF NOT EXISTS DISTRIBUTION_LIST_ID integer, ADD COLUMN IF NOT EXISTS XCHANGE_CODE varchar(255), ADD COLUMN IF NOT EXISTS TRANSMIT_OLD_REVISION integer,
    ADD COLUMN IF NOT EXISTS IS_LEGACY integer NOT NULL DEFAULT 0;
ALTER TABLE TRANSMITTAL_MST ADD COLUMN IF NOT EXISTS RELEASED_BY varchar(100), ADD COLUMN IF NOT EXISTS RELEASED_ON timestamp,
    ADD COLUMN IF NOT EXISTS ACKNOWLEDGED_BY varchar(100), ADD COLUMN IF NOT EXISTS ACKNOWLEDGED_ON timestamp, ADD COLUMN IF NOT EXISTS ACK_REMARKS varchar(4000);
CREATE TABLE IF NOT EXISTS TRANS_TO_CC_DL_DET (TRANS_ID integer NOT NULL, USER_ID varchar(100) NOT NULL, TO_CC_DL integer, NO_OF_COPIES integer, SL_NO integer);
CREATE TABLE IF NOT EXISTS TRANS_DOC_DET (TRANS_ID integer NOT NULL, IDOC_ID integer NOT NULL, INT_REV_NO integer, FILE_ID integer);
CREATE TABLE IF NOT EXISTS TRANSMITTAL_ATTACHMENT (TRANS_ID integer NOT NULL, FILE_ID integer NOT NULL, DESCRIPTION varchar(4000), ATTACHED_BY integer, ATTACHED_ON timestamp,
    IDOC_ID integer, INT_REV_NO integer);
CREATE TABLE IF NOT EXISTS DISTRIBUTION_OPTION_TRANSMITTAL (TRANS_ID integer NOT NULL, TRANS_TYPE_CODE varchar(50), DOC_TYPE integer, NEED_REF_DOC integer);
CREATE TABLE IF NOT EXISTS TRANSMITTAL_DISTRIBUTION_OPTION_FILES (TRANSMITTAL_DISTRIBUTION_OPTION_FILES_ID integer, TRANS_ID integer NOT NULL, DOC_TYPE integer, IDOC_ID integer, FILE_ID integer,
    IS_CHECKED integer, REMARKS varchar(4000));
CREATE TABLE IF NOT EXISTS TRANS_ACK_ATTACHMENT (TRANS_ID integer NOT NULL, ACK_FILE_ID integer NOT NULL, ACK_FILE_REMARKS varchar(4000));
CREATE TABLE IF NOT EXISTS TRANS_ORIGIN (TRANS_ORIGIN_ID integer PRIMARY KEY, TRANS_ID integer NOT NULL, ORIGIN_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS TRANSMITTAL_OPERATION_LOG (ID integer PRIMARY KEY, OPERATION_TYPE integer, TRANS_ID integer, LOGIN_NAME varchar(100), LOG_TIME timestamp,
    DESCRIPTION varchar(4000), IP_ADDRESS varchar(100));
-- The distribution options of a transmittal type in a project, as ORDER_TRANSMITTAL_TYPES sets the type up
CREATE TABLE IF NOT EXISTS ORDER_TRANS_DISTRIBUTION_OPTION (ORDER_ID integer NOT NULL, TRANS_TYPE_CODE varchar(50) NOT NULL, DOC_TYPE integer, NEED_REF_DOC integer);
ALTER TABLE ORDER_TRANSMITTAL_TYPES ADD COLUMN IF NOT EXISTS IS_OVERRIDE_DISTRIBUTION_OPTION integer NOT NULL DEFAULT 1;
-- LAST_GENERATED_NO holds the reference number last generated for a project's transmittal type, as its callers write it (text)
ALTER TABLE ORDER_TRANSMITTAL_TYPES ALTER COLUMN LAST_GENERATED_NO TYPE varchar(200);
ALTER TABLE PACKAGE_HDR ADD COLUMN IF NOT EXISTS TRANS_ID integer, ADD COLUMN IF NOT EXISTS LAST_EDITED_BY varchar(100), ADD COLUMN IF NOT EXISTS LAST_EDITED_ON timestamp;
-- Submittals: their counters, header, recipients, files and log
CREATE TABLE IF NOT EXISTS COUNTERS_SUBMITTAL (NEXT_SUBMITTAL_ID integer NOT NULL DEFAULT 1);
CREATE TABLE IF NOT EXISTS CONFIG_SUBMITTAL (NEXT_OPERATION_LOG_ID integer NOT NULL DEFAULT 1);
ALTER TABLE CONFIG_SUBMITTAL ADD COLUMN IF NOT EXISTS CAN_EDIT_IN_SUBMITTED_STATUS integer NOT NULL DEFAULT 0;
CREATE TABLE IF NOT EXISTS SUBMITTAL_MST (SUBMITTAL_ID integer PRIMARY KEY);
ALTER TABLE SUBMITTAL_MST ADD COLUMN IF NOT EXISTS SUBMITTAL_REF_NO varchar(200), ADD COLUMN IF NOT EXISTS SUBMITTAL_DESC varchar(4000), ADD COLUMN IF NOT EXISTS SUBMITTAL_TYPE varchar(50),
    ADD COLUMN IF NOT EXISTS ORDER_ID integer, ADD COLUMN IF NOT EXISTS SUBMITTAL_STATUS integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS CREATED_BY varchar(100), ADD COLUMN IF NOT EXISTS CREATED_ON timestamp,
    ADD COLUMN IF NOT EXISTS LAST_EDITED_BY varchar(100), ADD COLUMN IF NOT EXISTS LAST_EDITED_ON timestamp, ADD COLUMN IF NOT EXISTS REPORT_FILE_ID integer, ADD COLUMN IF NOT EXISTS EXT_AGENCY_TRN_NO varchar(200);
CREATE TABLE IF NOT EXISTS SUBMITTAL_RECIPIENTS (SUBMITTAL_ID integer NOT NULL, LOGIN_NAME varchar(100) NOT NULL, RECIPIENT_TYPE integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS SUBMITTAL_DET (SUBMITTAL_ID integer NOT NULL, FILE_ID integer, SUBMITTAL_DOC_TYPE_ID integer, REMARKS varchar(4000));
CREATE TABLE IF NOT EXISTS SUBMITTAL_OPERATION_LOG (ID integer PRIMARY KEY, OPERATION_TYPE integer, SUBMITTAL_ID integer, LOGIN_NAME varchar(100), LOG_TIME timestamp,
    DESCRIPTION varchar(4000), IP_ADDRESS varchar(100));
-- Issue groups and issues of a project: CreateIssueGroup/CreateIssue write them, the group list/details and issue list/details read them
CREATE TABLE IF NOT EXISTS ISSUE_GROUP_HDR (ISSUE_GROUP_ID integer PRIMARY KEY, ORDER_ID integer NOT NULL, GROUP_NAME varchar(500) NOT NULL,
    ORD_AREA_ID integer, ORIGIN_ID integer, APPROVER integer, SPECIALISATION_ID integer, VENDOR_ID integer, OPERATION_ID integer,
    CREATED_BY integer, CREATED_ON timestamp, LAST_EDITED_BY integer, LAST_EDITED_ON timestamp);
CREATE TABLE IF NOT EXISTS ISSUE_GROUP_RESOLVE_USERS (ISSUE_GROUP_ID integer NOT NULL, USER_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS ISSUE_GROUP_NOTIFICATION_USERS (ISSUE_GROUP_ID integer NOT NULL, USER_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS ISSUE_GROUP_CLOSURE_USERS (ISSUE_GROUP_ID integer NOT NULL, USER_ID integer NOT NULL);
ALTER TABLE ISSUE_HDR ADD COLUMN IF NOT EXISTS ISSUE_REF_NO varchar(200), ADD COLUMN IF NOT EXISTS ISSUE_DESCRIPTION varchar(4000),
    ADD COLUMN IF NOT EXISTS ORIGIN_ID integer, ADD COLUMN IF NOT EXISTS DEFECT_CATEGORY_ID integer, ADD COLUMN IF NOT EXISTS ORD_AREA_ID integer,
    ADD COLUMN IF NOT EXISTS ISSUE_LOCATION varchar(4000), ADD COLUMN IF NOT EXISTS ISSUE_PRIORITY integer, ADD COLUMN IF NOT EXISTS TARGET_DATE timestamp,
    ADD COLUMN IF NOT EXISTS ISSUE_REMARKS varchar(4000), ADD COLUMN IF NOT EXISTS SEVERITY integer, ADD COLUMN IF NOT EXISTS APPROVER integer,
    ADD COLUMN IF NOT EXISTS SPECIALISATION_ID integer, ADD COLUMN IF NOT EXISTS VENDOR_ID integer, ADD COLUMN IF NOT EXISTS BOQ_ITEM_ID integer,
    ADD COLUMN IF NOT EXISTS ISSUE_STATUS integer, ADD COLUMN IF NOT EXISTS CREATED_BY integer, ADD COLUMN IF NOT EXISTS CREATED_ON timestamp,
    ADD COLUMN IF NOT EXISTS LAST_EDITED_BY integer, ADD COLUMN IF NOT EXISTS LAST_EDITED_ON timestamp, ADD COLUMN IF NOT EXISTS PENALTY varchar(4000),
    ADD COLUMN IF NOT EXISTS ROOT_CAUSE varchar(4000), ADD COLUMN IF NOT EXISTS COMPLIANCE_DURATION numeric(18,2), ADD COLUMN IF NOT EXISTS COMPLIANCE_DURATION_TYPE integer,
    ADD COLUMN IF NOT EXISTS PARENT_TASK_ID integer;
CREATE TABLE IF NOT EXISTS ISSUE_RESOLVE_USERS (ISSUE_ID integer NOT NULL, USER_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS ISSUE_NOTIFICATION_USERS (ISSUE_ID integer NOT NULL, USER_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS ISSUE_CLOSURE_USERS (ISSUE_ID integer NOT NULL, USER_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS ISSUE_IMAGES (ISSUE_ID integer NOT NULL, FILE_ID integer NOT NULL, IMAGE_TYPE integer);
CREATE TABLE IF NOT EXISTS ISSUE_DOCS (ISSUE_ID integer NOT NULL, IDOC_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS ISSUE_FILES (ISSUE_ID integer NOT NULL, FILE_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS ISSUE_TASKS (ISSUE_ID integer NOT NULL, TASK_ID integer NOT NULL);
-- NCR groups and NCRs of a project, of quality or safety (NCR_TYPE_ID)
CREATE TABLE IF NOT EXISTS NCR_GROUP_HDR (NCR_GROUP_ID integer PRIMARY KEY, NCR_TYPE_ID integer, ORDER_ID integer NOT NULL, GROUP_NAME varchar(500) NOT NULL,
    ORD_AREA_ID integer, ORIGIN_ID integer, APPROVER integer, SPECIALISATION_ID integer, VENDOR_ID integer, OPERATION_ID integer,
    CREATED_BY integer, CREATED_ON timestamp, LAST_EDITED_BY integer, LAST_EDITED_ON timestamp);
CREATE TABLE IF NOT EXISTS NCR_GROUP_RESOLVE_USERS (NCR_GROUP_ID integer NOT NULL, USER_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS NCR_GROUP_NOTIFICATION_USERS (NCR_GROUP_ID integer NOT NULL, USER_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS NCR_GROUP_CLOSURE_USERS (NCR_GROUP_ID integer NOT NULL, USER_ID integer NOT NULL);
ALTER TABLE NCR_HDR ADD COLUMN IF NOT EXISTS NCR_TYPE_ID integer, ADD COLUMN IF NOT EXISTS NCR_REF_NO varchar(200), ADD COLUMN IF NOT EXISTS NCR_DESCRIPTION varchar(4000),
    ADD COLUMN IF NOT EXISTS ORIGIN_ID integer, ADD COLUMN IF NOT EXISTS DEFECT_CATEGORY_ID integer, ADD COLUMN IF NOT EXISTS ORD_AREA_ID integer,
    ADD COLUMN IF NOT EXISTS NCR_LOCATION varchar(4000), ADD COLUMN IF NOT EXISTS NCR_PRIORITY integer, ADD COLUMN IF NOT EXISTS TARGET_DATE timestamp,
    ADD COLUMN IF NOT EXISTS NCR_REMARKS varchar(4000), ADD COLUMN IF NOT EXISTS SEVERITY integer, ADD COLUMN IF NOT EXISTS APPROVER integer,
    ADD COLUMN IF NOT EXISTS SPECIALISATION_ID integer, ADD COLUMN IF NOT EXISTS VENDOR_ID integer,
    ADD COLUMN IF NOT EXISTS NCR_STATUS integer, ADD COLUMN IF NOT EXISTS CREATED_BY integer, ADD COLUMN IF NOT EXISTS CREATED_ON timestamp,
    ADD COLUMN IF NOT EXISTS LAST_EDITED_BY integer, ADD COLUMN IF NOT EXISTS LAST_EDITED_ON timestamp, ADD COLUMN IF NOT EXISTS PENALTY varchar(4000),
    ADD COLUMN IF NOT EXISTS ROOT_CAUSE varchar(4000), ADD COLUMN IF NOT EXISTS COMPLIANCE_DURATION numeric(18,2), ADD COLUMN IF NOT EXISTS COMPLIANCE_DURATION_TYPE integer,
    ADD COLUMN IF NOT EXISTS PARENT_TASK_ID integer;
CREATE TABLE IF NOT EXISTS NCR_RESOLVE_USERS (NCR_ID integer NOT NULL, USER_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS NCR_NOTIFICATION_USERS (NCR_ID integer NOT NULL, USER_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS NCR_CLOSURE_USERS (NCR_ID integer NOT NULL, USER_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS NCR_IMAGES (NCR_ID integer NOT NULL, FILE_ID integer NOT NULL, IMAGE_TYPE integer);
CREATE TABLE IF NOT EXISTS NCR_DOCS (NCR_ID integer NOT NULL, IDOC_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS NCR_FILES (NCR_ID integer NOT NULL, FILE_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS NCR_TASKS (NCR_ID integer NOT NULL, TASK_ID integer NOT NULL);
-- The status changes of issues and NCRs (ProcessIssue/ProcessNCR), read back as their history
CREATE TABLE IF NOT EXISTS ISSUE_PROCESS_LOG (ISSUE_PROCESS_ID integer PRIMARY KEY, ISSUE_ID integer NOT NULL, USER_ID integer, ISSUE_STATUS integer,
    ISSUE_PREVIOUS_STATUS integer, COMMENTS varchar(4000), LOG_DATE timestamp, IS_ACTIVE varchar(1), RECTIFICATION_STATUS integer);
ALTER TABLE ISSUE_IMAGES ADD COLUMN IF NOT EXISTS ISSUE_PROCESS_ID integer;
CREATE TABLE IF NOT EXISTS NCR_PROCESS_LOG (NCR_PROCESS_ID integer PRIMARY KEY, NCR_ID integer NOT NULL, USER_ID integer, NCR_STATUS integer,
    NCR_PREVIOUS_STATUS integer, COMMENTS varchar(4000), LOG_DATE timestamp, IS_ACTIVE varchar(1), RECTIFICATION_STATUS integer);
ALTER TABLE NCR_IMAGES ADD COLUMN IF NOT EXISTS NCR_PROCESS_ID integer;
-- The operation log of the defect module (CDefectManagement.LogOperation): snags, issues, NCRs
CREATE TABLE IF NOT EXISTS DEFECT_OPERATION_LOG (OPERATION_LOG_ID integer PRIMARY KEY, OPERATION_TYPE integer, OBJECT_ID integer, OBJECT_TYPE integer,
    USER_ID integer, LOG_TIME timestamp, LOG_DESCRIPTION varchar(4000), IP_ADDRESS varchar(100));
-- CCost.GetNextId: the counters of commitment BOQ rows, attachments, invoices and change request/order items.
ALTER TABLE COUNTERS_COST ADD COLUMN IF NOT EXISTS NEXT_COMMITMENT_BOQ_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_COMMITMENT_ATTACHMENT_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NEXT_COMMITMENT_INVOICE_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_COMMITMENT_INVOICE_ATTACHMENT_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NEXT_CHANGE_REQUEST_DTL_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_CHANGE_ORDER_DTL_ID integer NOT NULL DEFAULT 1;
-- Commitments (CCost.CreateCommitment/UpdateCommitment), their BOQ rows and attachments, payment terms and their distribution.
ALTER TABLE COST_COMMITMENT ADD COLUMN IF NOT EXISTS COMMITMENT_TYPE integer, ADD COLUMN IF NOT EXISTS TOTAL_AMOUNT numeric(28,8), ADD COLUMN IF NOT EXISTS COMMITMENT_DATE timestamp,
    ADD COLUMN IF NOT EXISTS CONVERSION_DATE timestamp, ADD COLUMN IF NOT EXISTS PO_NO varchar(255), ADD COLUMN IF NOT EXISTS ORIGIN_ID integer, ADD COLUMN IF NOT EXISTS PAYMENT_DAYS integer,
    ADD COLUMN IF NOT EXISTS PR_RAISED_VALUE numeric(28,8), ADD COLUMN IF NOT EXISTS PR_NO varchar(255), ADD COLUMN IF NOT EXISTS CHANGE_ORDER_ID integer, ADD COLUMN IF NOT EXISTS QUANTITY numeric(28,8),
    ADD COLUMN IF NOT EXISTS RATE numeric(28,8), ADD COLUMN IF NOT EXISTS CONVERSION_RATE numeric(28,8), ADD COLUMN IF NOT EXISTS CURRENCY_ID integer, ADD COLUMN IF NOT EXISTS CATEGORY_ID integer,
    ADD COLUMN IF NOT EXISTS COST_CODE_ID integer, ADD COLUMN IF NOT EXISTS TENDER_ID integer, ADD COLUMN IF NOT EXISTS CREATED_USER_ID integer, ADD COLUMN IF NOT EXISTS CREATED_ON timestamp,
    ADD COLUMN IF NOT EXISTS LAST_EDITED_USER_ID integer, ADD COLUMN IF NOT EXISTS LAST_EDITED_ON timestamp;
CREATE TABLE IF NOT EXISTS COST_COMMITMENT_BOQ (COMMITMENT_BOQ_ID integer PRIMARY KEY, COMMITMENT_ID integer, BOQ_ITEM_ID integer, QUANTITY numeric(28,8), RATE numeric(28,8), BUDGET_LINEITEM_ID integer);
CREATE TABLE IF NOT EXISTS COST_COMMITMENT_ATTACHMENTS (COMMITMENT_ATTACHMENT_ID integer PRIMARY KEY, COMMITMENT_ID integer, OBJECT_ID integer, OBJECT_TYPE integer, OBJECT_REV_NO integer,
    FILE_NAME varchar(4000), FILE_URL varchar(4000), ATTACHMENT_DESCRIPTION varchar(4000), ATTACHED_BY integer, ATTACHED_ON timestamp);
CREATE TABLE IF NOT EXISTS COST_COMMITMENT_PAYMENT_TERMS (PAYMENT_TERM_ID integer PRIMARY KEY, OBJECT_ID integer, OBJECT_TYPE integer, COMMITMENT_ID integer, BUDGET_LINEITEM_ID integer,
    PARENT_PAYMENT_TERM_ID integer, PAYMENT_TERM_LEVEL integer, SL_NO integer, IS_SUMMARY integer, PAYMENT_TERM_DESC varchar(4000), PAYMENT_TERM_TYPE integer, PAYMENT_PERCENTAGE numeric(28,8),
    TASK_ID integer, RULE_ID integer, JMS_ID integer, CERT_PLAN_START_DATE timestamp, CERT_PLAN_FINISH_DATE timestamp, CERT_FORECAST_START_DATE timestamp, CERT_FORECAST_FINISH_DATE timestamp,
    CERT_ACTUAL_DATE timestamp, CERT_PLAN_AMOUNT numeric(28,8), CERT_FORECAST_AMOUNT numeric(28,8), CERT_ACTUAL_AMOUNT numeric(28,8), CERT_VOWD_AMOUNT numeric(28,8), VOWD_PERCENTAGE numeric(28,8),
    VOWD_APPROVAL_DATE timestamp, SPENT_PLAN_DATE timestamp, SPENT_FORECAST_DATE timestamp, SPENT_ACTUAL_DATE timestamp, SPENT_AMOUNT numeric(28,8), IS_BETA_DISTRIBUTED integer);
CREATE TABLE IF NOT EXISTS COST_COMMITMENT_PAYMENT_DISTRIBUTION_HDR (PAYMENT_TERM_ID integer, PAYMENT_DISTRIBUTION integer, PAYMENT_DISTRIBUTION_MODE integer, PAYMENT_LOADING_TYPE integer,
    PAYMENT_DIST_FROM timestamp, PAYMENT_DIST_TO timestamp, PAYMENT_ALPHA_VALUE numeric(28,8), PAYMENT_BETA_VALUE numeric(28,8), PAYMENT_WEEK_START integer, PAYMENT_MONTH_MODE integer,
    PAYMENT_DISTRIBUTION_DATE timestamp, PAYMENT_DISTRIBUTED integer, PAYMENT_DISTRIBUTION_INTERVAL integer, PAYMENT_MONTH_DAY integer, PAYMENT_DISTRIBUTION_TYPE integer, SHOW_CUMULATIVE integer);
CREATE TABLE IF NOT EXISTS COST_CHANGE_ORDER_HDR (CHANGE_ORDER_ID integer PRIMARY KEY, ORDER_ID integer, CHANGE_ORDER_STATUS integer);
-- Commitment invoices (CCost.CreateCommitmentInvoice/BulkImportCommitmentInvoice) and their attachments.
CREATE TABLE IF NOT EXISTS COST_COMMITMENT_INVOICE_REGISTER (INVOICE_ID integer PRIMARY KEY, INVOICE_REF_NO varchar(255), INVOICE_DESC varchar(4000), INVOICE_DATE timestamp, COMMITMENT_ID integer,
    PAYMENT_TERM_ID integer, PAYMENT_STATUS integer, INVOICE_AMOUNT numeric(28,8), PAID_AMOUNT numeric(28,8), CONVERSION_RATE numeric(28,8), EXPECTED_PAYMENT_DATE timestamp,
    CREATED_USER_ID integer, CREATED_ON timestamp, LAST_EDITED_USER_ID integer, LAST_EDITED_ON timestamp);
CREATE TABLE IF NOT EXISTS COST_COMMITMENT_INVOICE_ATTACHMENTS (INVOICE_ATTACHMENT_ID integer PRIMARY KEY, INVOICE_ID integer, OBJECT_ID integer, OBJECT_TYPE integer, OBJECT_REV_NO integer,
    FILE_NAME varchar(4000), FILE_URL varchar(4000), INVOICE_ATTACHMENTS_REMARKS varchar(4000), ATTACHED_BY integer, ATTACHED_ON timestamp);
-- UpdateCommitment and RemoveCommitment look for the joint measurement sheets of a commitment.
CREATE TABLE IF NOT EXISTS JMS_HDR (JMS_ID integer PRIMARY KEY);
ALTER TABLE JMS_HDR ADD COLUMN IF NOT EXISTS COMMITMENT_ID integer;
-- Cost change requests and change orders (CCost) with their items.
CREATE TABLE IF NOT EXISTS COST_CHANGE_REQUEST_HDR (CHANGE_REQUEST_ID integer PRIMARY KEY, CHANGE_REQUEST_REF_NO varchar(255), CHANGE_REQUEST_TYPE integer, CHANGE_REQUEST_STATUS integer,
    CHANGE_REQUEST_REMARKS varchar(4000), ORDER_ID integer, CATEGORY_ID integer, COMMITMENT_ID integer, CREATED_ON timestamp, CREATED_USER_ID integer, CREATED_USER_ID_SYS integer,
    LAST_EDITED_USER_ID integer, LAST_EDITED_ON timestamp);
CREATE TABLE IF NOT EXISTS COST_CHANGE_REQUEST_DTL (CHANGE_REQUEST_DTL_ID integer PRIMARY KEY, CHANGE_REQUEST_ID integer, OBJECT_ID integer, QUANTITY numeric(28,8), RATE numeric(28,8),
    AMOUNT numeric(28,8), CHANGE_REQUEST_DTL_REMARKS varchar(4000));
ALTER TABLE COST_CHANGE_ORDER_HDR ADD COLUMN IF NOT EXISTS CHANGE_ORDER_REF_NO varchar(255), ADD COLUMN IF NOT EXISTS CHANGE_ORDER_TYPE integer, ADD COLUMN IF NOT EXISTS CHANGE_ORDER_REMARKS varchar(4000),
    ADD COLUMN IF NOT EXISTS CATEGORY_ID integer, ADD COLUMN IF NOT EXISTS COMMITMENT_ID integer, ADD COLUMN IF NOT EXISTS CREATED_ON timestamp, ADD COLUMN IF NOT EXISTS CREATED_USER_ID integer,
    ADD COLUMN IF NOT EXISTS CREATED_USER_ID_SYS integer, ADD COLUMN IF NOT EXISTS LAST_EDITED_USER_ID integer, ADD COLUMN IF NOT EXISTS LAST_EDITED_ON timestamp;
CREATE TABLE IF NOT EXISTS COST_CHANGE_ORDER_DTL (CHANGE_ORDER_DTL_ID integer PRIMARY KEY, CHANGE_ORDER_ID integer, OBJECT_ID integer, QUANTITY numeric(28,8), RATE numeric(28,8),
    AMOUNT numeric(28,8), CHANGE_ORDER_DTL_REMARKS varchar(4000), REFERED_CHANGE_REQUEST_DTL_ID integer);
ALTER TABLE COST_CHANGE_ORDER_HDR ADD COLUMN IF NOT EXISTS APPROVED_REJECTED_USER_ID integer, ADD COLUMN IF NOT EXISTS APPROVED_REJECTED_ON timestamp;
-- Tenders (CTender): a tender's header, settings and lists, its vendors, bids and recommendations;
-- COUNTERS_TENDER gives their ids (CTender.GetNextId).
CREATE TABLE IF NOT EXISTS COUNTERS_TENDER (NEXT_TENDER_ID integer NOT NULL DEFAULT 1);
ALTER TABLE COUNTERS_TENDER ADD COLUMN IF NOT EXISTS NEXT_TENDER_ATTACHMENT_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_TENDER_BOQ_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NEXT_TENDER_VENDOR_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_BID_DTL_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NEXT_BID_ATTACHMENT_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_RECOMMENDATION_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NEXT_RECOMMENDATION_ATTACHMENT_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_OPERATION_LOG_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NEXT_BID_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_BID_PARTICIPANT_ID integer NOT NULL DEFAULT 1;
ALTER TABLE TENDER_DTL ADD COLUMN IF NOT EXISTS INT_REV_NO integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS REVISION varchar(20),
    ADD COLUMN IF NOT EXISTS TENDER_DESCRIPTION varchar(4000), ADD COLUMN IF NOT EXISTS CATEGORY integer, ADD COLUMN IF NOT EXISTS TENDER_STATUS integer,
    ADD COLUMN IF NOT EXISTS EXTENDED_STATUS integer, ADD COLUMN IF NOT EXISTS BID_SUBMISSION_DATE timestamp, ADD COLUMN IF NOT EXISTS TENDER_CLOSING_DATE timestamp,
    ADD COLUMN IF NOT EXISTS BID_OPENING_DATE timestamp, ADD COLUMN IF NOT EXISTS BID_START_DATE timestamp, ADD COLUMN IF NOT EXISTS BID_END_DATE timestamp,
    ADD COLUMN IF NOT EXISTS COST_CODE_ID integer, ADD COLUMN IF NOT EXISTS TASK_ID integer, ADD COLUMN IF NOT EXISTS CURRENCY_ID integer,
    ADD COLUMN IF NOT EXISTS REMARKS varchar(4000), ADD COLUMN IF NOT EXISTS SESSION_TIME integer, ADD COLUMN IF NOT EXISTS MIN_BID_DECREMENT numeric(28,8),
    ADD COLUMN IF NOT EXISTS MAX_BID_DECREMENT numeric(28,8), ADD COLUMN IF NOT EXISTS BID_EVAL_OTP_VERIFIED integer, ADD COLUMN IF NOT EXISTS DRAFT_BY integer,
    ADD COLUMN IF NOT EXISTS DRAFT_ON timestamp, ADD COLUMN IF NOT EXISTS LAST_EDITED_BY integer, ADD COLUMN IF NOT EXISTS LAST_EDITED_ON timestamp;
CREATE TABLE IF NOT EXISTS TENDER_SETTINGS (TENDER_ID integer NOT NULL);
ALTER TABLE TENDER_SETTINGS ADD COLUMN IF NOT EXISTS ALLOW_VENDOR_TO_CHANGE_MAKE_MODEL integer, ADD COLUMN IF NOT EXISTS BID_INVITATION_MANDATORY integer,
    ADD COLUMN IF NOT EXISTS RECOMMENDATION_MANDATORY integer, ADD COLUMN IF NOT EXISTS REMINDER_MAIL_REQUIRED integer, ADD COLUMN IF NOT EXISTS REMINDER_MAIL_DAYS integer,
    ADD COLUMN IF NOT EXISTS BIDDING_INSTRUCTION varchar(4000), ADD COLUMN IF NOT EXISTS BID_RECEIPT_ACKNOWLEDGEMENT varchar(4000), ADD COLUMN IF NOT EXISTS PROJECT_INFORMATION varchar(4000),
    ADD COLUMN IF NOT EXISTS BID_SUBMISSION_REPLY_TEMPLATE_ID integer, ADD COLUMN IF NOT EXISTS INVITATION_TEMPLATE_ID integer, ADD COLUMN IF NOT EXISTS PUBLISHING_TEMPLATE_ID integer,
    ADD COLUMN IF NOT EXISTS REPUBLISHING_TEMPLATE_ID integer, ADD COLUMN IF NOT EXISTS REMINDER_TEMPLATE_ID integer, ADD COLUMN IF NOT EXISTS CLOSURE_TEMPLATE_ID integer,
    ADD COLUMN IF NOT EXISTS OBSOLETE_TEMPLATE_ID integer, ADD COLUMN IF NOT EXISTS PO_ISSUED_TEMPLATE_ID integer, ADD COLUMN IF NOT EXISTS INVITATION_EXPIRE_ON timestamp,
    ADD COLUMN IF NOT EXISTS RATE_SPLITUP_REQUIRED integer, ADD COLUMN IF NOT EXISTS TAX_FOR_ITEM integer, ADD COLUMN IF NOT EXISTS BID_EVAL_OTP_EXPIRY_DUR_MIN integer,
    ADD COLUMN IF NOT EXISTS AUTO_CLOSE_BID_AFTER_FIRST_UNCHALLENGED_SESSION integer, ADD COLUMN IF NOT EXISTS EXTEND_BID_HAS_WIN_BIDS_IN_LAST_SESSION integer;
CREATE TABLE IF NOT EXISTS TENDER_SPECIALISATION (TENDER_ID integer NOT NULL, SPECIALISATION_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS TENDER_LOCATION (TENDER_ID integer NOT NULL, LOCATION_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS TENDER_INT_DISTRIBUTION_LIST (TENDER_ID integer NOT NULL, USER_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS TENDER_ATTACHMENTS (TENDER_ATTACHMENT_ID integer PRIMARY KEY, TENDER_ID integer NOT NULL);
ALTER TABLE TENDER_ATTACHMENTS ADD COLUMN IF NOT EXISTS CATEGORY integer, ADD COLUMN IF NOT EXISTS ATTACHMENT_SOURCE integer, ADD COLUMN IF NOT EXISTS ATTACHMENT_DESCRIPTION varchar(4000),
    ADD COLUMN IF NOT EXISTS FILE_ID integer, ADD COLUMN IF NOT EXISTS IDOC_ID integer, ADD COLUMN IF NOT EXISTS DOC_INT_REV_NO integer, ADD COLUMN IF NOT EXISTS ATTACHED_BY integer,
    ADD COLUMN IF NOT EXISTS ATTACHED_ON timestamp;
CREATE TABLE IF NOT EXISTS TENDER_BOQ (TENDER_BOQ_ID integer PRIMARY KEY, TENDER_ID integer NOT NULL, BOQ_ITEM_ID integer);
CREATE TABLE IF NOT EXISTS TENDER_VENDORS (TENDER_VENDOR_ID integer PRIMARY KEY, TENDER_ID integer NOT NULL, ORIGIN_ID integer, VENDOR_STATUS integer);
CREATE TABLE IF NOT EXISTS TENDER_MANAGEMENT_TEAM (TENDER_ID integer NOT NULL, USER_ID integer);
ALTER TABLE TENDER_MANAGEMENT_TEAM ADD COLUMN IF NOT EXISTS CREATED_BY integer, ADD COLUMN IF NOT EXISTS CREATED_ON timestamp;
CREATE TABLE IF NOT EXISTS TENDER_BID_EVALUATORS (TENDER_ID integer NOT NULL, USER_ID integer NOT NULL, CREATED_BY integer, CREATED_ON timestamp);
CREATE TABLE IF NOT EXISTS TENDER_OPERATION_LOG (OPERATION_LOG_ID integer PRIMARY KEY, TENDER_ID integer, INT_REV_NO integer, OPERATION_TYPE integer,
    LOG_DESCRIPTION varchar(4000), USER_ID integer, LOG_TIME timestamp, IP_ADDRESS varchar(100));
CREATE TABLE IF NOT EXISTS SPECIALISATION_MASTER (SPECIALISATION_ID integer PRIMARY KEY);
CREATE TABLE IF NOT EXISTS LOCATION_MASTER (LOCATION_ID integer PRIMARY KEY);
CREATE TABLE IF NOT EXISTS BOQ_ITEM_RATE_SPLITUP (BOQ_ITEM_ID integer NOT NULL);
ALTER TABLE BOQ_ITEM_RATE_SPLITUP ADD COLUMN IF NOT EXISTS RATE_TYPE_ID integer, ADD COLUMN IF NOT EXISTS BOQ_ITEM_RATE numeric(28,8),
    ADD COLUMN IF NOT EXISTS BOQ_ITEM_TAX_PERCENTAGE numeric(28,8), ADD COLUMN IF NOT EXISTS BOQ_ITEM_TAX_AMOUNT numeric(28,8);
-- The logged properties of object types that CUtility.LogOperation reads (Log #1) before it writes an audit list.
CREATE TABLE IF NOT EXISTS OPERATION_LOG_SETTINGS (OBJECT_TYPE integer NOT NULL, TABLE_NAME varchar(200), FIELD_NAME varchar(200), PROPERTY_ID integer);
ALTER TABLE ORDER_MASTER ADD COLUMN IF NOT EXISTS BID_EVAL_OTP_EXPIRY_DUR_MIN integer;
ALTER TABLE COST_COMMITMENT ADD COLUMN IF NOT EXISTS TENDER_ID integer, ADD COLUMN IF NOT EXISTS PO_NO varchar(100), ADD COLUMN IF NOT EXISTS ORIGIN_ID integer,
    ADD COLUMN IF NOT EXISTS COMMITMENT_DATE timestamp;
ALTER TABLE TENDER_OPERATION_LOG ADD COLUMN IF NOT EXISTS OBJECT_ID integer, ADD COLUMN IF NOT EXISTS OBJECT_TYPE integer;
-- Vendor self-registration (CVendorManagement): the counters of the module (GetNextId), the registrations with
-- their log, the register indexes a registration is filed under (on a template of category 5), the property values and
-- attachments of a registration, and the vendor's own sign-in (CUtility.CreateGuestAuthentication)
CREATE TABLE IF NOT EXISTS COUNTERS_VENDOR_MANAGEMENT (NEXT_REGISTRATION_ID integer NOT NULL DEFAULT 1);
ALTER TABLE COUNTERS_VENDOR_MANAGEMENT ADD COLUMN IF NOT EXISTS NEXT_REGISTRATION_OPERATION_LOG_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NEXT_PREQUALIFICATION_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_PREQUALIFICATION_DTL_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NEXT_PREQUALIFICATION_OPERATION_LOG_ID integer NOT NULL DEFAULT 1;
ALTER TABLE COUNTERS_MASTER ADD COLUMN IF NOT EXISTS NEXT_VENDOR_REGISTER_INDEX_ID integer NOT NULL DEFAULT 1;
CREATE TABLE IF NOT EXISTS VENDOR_REGISTRATION (VENDOR_REGISTRATION_ID integer PRIMARY KEY);
ALTER TABLE VENDOR_REGISTRATION ADD COLUMN IF NOT EXISTS REG_EMAIL_ID varchar(400), ADD COLUMN IF NOT EXISTS STATUS integer,
    ADD COLUMN IF NOT EXISTS ORGANISATION_NAME varchar(400), ADD COLUMN IF NOT EXISTS ADDRESS_1 varchar(400), ADD COLUMN IF NOT EXISTS ADDRESS_2 varchar(400),
    ADD COLUMN IF NOT EXISTS ADDRESS_3 varchar(400), ADD COLUMN IF NOT EXISTS CITY varchar(200), ADD COLUMN IF NOT EXISTS COUNTRY varchar(200),
    ADD COLUMN IF NOT EXISTS PHONE_1 varchar(100), ADD COLUMN IF NOT EXISTS PHONE_2 varchar(100), ADD COLUMN IF NOT EXISTS EMAIL varchar(400),
    ADD COLUMN IF NOT EXISTS FAX varchar(100), ADD COLUMN IF NOT EXISTS VENDOR_REGISTER_INDEX_ID integer, ADD COLUMN IF NOT EXISTS FILE_ID integer,
    ADD COLUMN IF NOT EXISTS VENDOR_ID integer, ADD COLUMN IF NOT EXISTS REMARKS varchar(4000), ADD COLUMN IF NOT EXISTS SUBMITTED_ON timestamp,
    ADD COLUMN IF NOT EXISTS CERTIFIED_BY integer, ADD COLUMN IF NOT EXISTS CERTIFIED_ON timestamp, ADD COLUMN IF NOT EXISTS REJECTED_BY integer,
    ADD COLUMN IF NOT EXISTS REJECTED_ON timestamp, ADD COLUMN IF NOT EXISTS CREATED_BY integer, ADD COLUMN IF NOT EXISTS CREATED_ON timestamp,
    ADD COLUMN IF NOT EXISTS LAST_EDITED_BY integer, ADD COLUMN IF NOT EXISTS LAST_EDITED_ON timestamp;
CREATE TABLE IF NOT EXISTS VENDOR_REGISTRATION_OPERATION_LOG (OPERATION_LOG_ID integer PRIMARY KEY, OPERATION_TYPE integer, VENDOR_REGISTRATION_ID integer,
    USER_ID integer, LOG_TIME timestamp, DESCRIPTION varchar(4000), IP_ADDRESS varchar(100));
CREATE TABLE IF NOT EXISTS VENDOR_REGISTER_INDEX (VENDOR_REGISTER_INDEX_ID integer PRIMARY KEY, REGISTER_NAME varchar(400), REGISTER_URL varchar(4000),
    REMARKS varchar(4000), TEMPLATE_ID integer);
CREATE TABLE IF NOT EXISTS VENDOR_REGISTRATION_ATTACHMENT (VENDOR_REGISTRATION_ID integer, FILE_ID integer, ATTACHMENT_DESC varchar(4000));
CREATE TABLE IF NOT EXISTS GUEST_USER_AUTHENTICATION (GUEST_USER_ID integer PRIMARY KEY, OBJECT_ID integer, OBJECT_TYPE integer,
    AUTHENTICATION_ID varchar(400), PASSWORD varchar(400), IS_ACTIVE integer, CREATED_ON timestamp, LAST_EDITED_ON timestamp);
-- Vendor prequalification (CVendorManagement): the prequalification of a project on a template (object type VENDOR_MANAGEMENT),
-- the vendors asked to prequalify (one detail row each) and the log
ALTER TABLE VENDOR_PREQUALIFICATION_HDR ADD COLUMN IF NOT EXISTS PREQUALIFICATION_REF_NO varchar(400), ADD COLUMN IF NOT EXISTS PREQUALIFICATION_DESCR varchar(4000),
    ADD COLUMN IF NOT EXISTS TEMPLATE_ID integer, ADD COLUMN IF NOT EXISTS SUBMISSION_DUE_DATE timestamp, ADD COLUMN IF NOT EXISTS STATUS integer,
    ADD COLUMN IF NOT EXISTS CREATED_BY integer, ADD COLUMN IF NOT EXISTS CREATED_ON timestamp, ADD COLUMN IF NOT EXISTS LAST_EDITED_BY integer,
    ADD COLUMN IF NOT EXISTS LAST_EDITED_ON timestamp;
CREATE TABLE IF NOT EXISTS VENDOR_PREQUALIFICATION_DTL (PREQUALIFICATION_DTL_ID integer PRIMARY KEY, PREQUALIFICATION_ID integer, VENDOR_ID integer, STATUS integer,
    LAST_EDITED_BY integer, LAST_EDITED_ON timestamp);
CREATE TABLE IF NOT EXISTS VENDOR_PREQUALIFICATION_OPERATION_LOG (OPERATION_LOG_ID integer PRIMARY KEY, OPERATION_TYPE integer, PREQUALIFICATION_ID integer,
    USER_ID integer, LOG_TIME timestamp, DESCRIPTION varchar(4000), IP_ADDRESS varchar(100), TEMPLATE_FILE_ID integer);
-- The users told of vendor registrations (ManageVendorRegistrationNotificationPool); the prequalification rights ask for them
CREATE TABLE IF NOT EXISTS VENDOR_REGISTRATION_NOTIFICATION_POOL (USER_ID integer, IS_ACTIVE integer);
ALTER TABLE TENDER_BID_EVALUATORS ADD COLUMN IF NOT EXISTS BID_EVAL_OTP_VALIDATED_ON timestamp;
-- The prequalification templates a project offers (CProjects.ManageOrderPrequalificationTemplate)
CREATE TABLE IF NOT EXISTS ORDER_PREQUALIFICATION_TEMPLATE (ORDER_ID integer NOT NULL, TEMPLATE_ID integer NOT NULL);
ALTER TABLE DOC_INFO_ASSO ADD COLUMN IF NOT EXISTS LINK_OBJECT_TYPE integer;
-- CAD xrefs (CDocument.AddXrefFiles): the versions a drawing's reference was made between, and the counter of references
-- kept by file name until the referenced file is stored
CREATE TABLE IF NOT EXISTS DOC_INFO_LINKS_VERSIONS (IDOC_ID integer NOT NULL, INT_REV_NO integer, VERSION_NO integer, X_IDOC_ID integer NOT NULL, X_INT_REV_NO integer,
    X_VERSION_NO integer);
ALTER TABLE DOC_INFO_LINKS_VERSIONS ADD COLUMN IF NOT EXISTS LINK_FILE_LOCATION varchar(1000), ADD COLUMN IF NOT EXISTS RESET_XREF_PATH integer;
ALTER TABLE CONFIG_DOC ADD COLUMN IF NOT EXISTS NEXT_DOC_INFO_LINKS_PRESERV_ID integer NOT NULL DEFAULT 0;
-- ProcessIssue: who rectified an issue and when, and which closure users closed it
ALTER TABLE ISSUE_HDR ADD COLUMN IF NOT EXISTS USER_ID integer, ADD COLUMN IF NOT EXISTS RECTIFICATION_STATUS integer,
    ADD COLUMN IF NOT EXISTS RECTIFICATION_REMARKS varchar(4000), ADD COLUMN IF NOT EXISTS RECTIFIED_BY integer, ADD COLUMN IF NOT EXISTS RECTIFIED_ON timestamp,
    ADD COLUMN IF NOT EXISTS ACTUAL_FINISH_DATE timestamp;
ALTER TABLE ISSUE_CLOSURE_USERS ADD COLUMN IF NOT EXISTS IS_CLOSED integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS CLOSED_ON timestamp;
-- What was done on a workflow run, one row per user of a routing (CWorkflow.LogOperation; ids from WF_IDS.NEXT_LOG_ID).
CREATE TABLE IF NOT EXISTS WF_OPERATION_LOG (LOG_ID integer PRIMARY KEY, OPERATION_TYPE integer, OPERATION_SUB_TYPE integer, RUN_ID integer, ROUTING_ID integer,
    ROUTING_SUB_ID integer, USER_ID integer, LOG_TIME timestamp, IP_ADDRESS varchar(100), COMMENTS_ID integer);
-- Documents attached to transmittals: what AttachTransmittalDocs writes, and the transmittal queue it reads
ALTER TABLE TRANS_DOC_DET ADD COLUMN IF NOT EXISTS DOC_STATUS integer, ADD COLUMN IF NOT EXISTS COPIES integer, ADD COLUMN IF NOT EXISTS REMARKS varchar(4000), ADD COLUMN IF NOT EXISTS ROUTE_ON_RELEASE integer,
    ADD COLUMN IF NOT EXISTS PRINT_SIZE integer, ADD COLUMN IF NOT EXISTS SL_NO integer, ADD COLUMN IF NOT EXISTS EXPECTED_RCPT_DATE timestamp, ADD COLUMN IF NOT EXISTS EXPECTED_RECEIVE_BACK_DATE timestamp,
    ADD COLUMN IF NOT EXISTS QUEUE_ID integer, ADD COLUMN IF NOT EXISTS LAST_EDITED_BY varchar(100), ADD COLUMN IF NOT EXISTS LAST_EDITED_ON timestamp, ADD COLUMN IF NOT EXISTS USER_REV_SERIES_ID integer,
    ADD COLUMN IF NOT EXISTS USER_REV_NO_INDEX integer, ADD COLUMN IF NOT EXISTS USER_REV_NO_VALUE varchar(50), ADD COLUMN IF NOT EXISTS REV_NO_VALUE varchar(50), ADD COLUMN IF NOT EXISTS PREV_REV_NO_VALUE varchar(50),
    ADD COLUMN IF NOT EXISTS PREV_USER_REV_NO_VALUE varchar(50), ADD COLUMN IF NOT EXISTS PREV_CLIENT_APPROVAL_STATUS_CODE varchar(50), ADD COLUMN IF NOT EXISTS CLIENT_APPROVAL_STATUS_CODE varchar(50),
    ADD COLUMN IF NOT EXISTS USER_REV_NO_STATUS integer, ADD COLUMN IF NOT EXISTS OVERRIDEN_BY varchar(100), ADD COLUMN IF NOT EXISTS INT_APPR_STATUS_CODE varchar(50), ADD COLUMN IF NOT EXISTS VERSION_NO integer,
    ADD COLUMN IF NOT EXISTS DOC_NO varchar(200), ADD COLUMN IF NOT EXISTS DOC_DESCRIPTION varchar(4000), ADD COLUMN IF NOT EXISTS IS_OLD_REVISION integer;
CREATE TABLE IF NOT EXISTS TRANS_QUEUE (QUEUE_ID integer PRIMARY KEY, IDOC_ID integer, QUEUE_TYPE integer, STATUS integer);
-- CBillOfQuantity.GetNextId: the counters of BOQs, their items, revisions and operation logs.
CREATE TABLE IF NOT EXISTS COUNTERS_BOQ (NEXT_BOQ_ID integer NOT NULL DEFAULT 1);
ALTER TABLE COUNTERS_BOQ ADD COLUMN IF NOT EXISTS NEXT_BOQ_ITEM_ID integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS NEXT_BOQ_REV_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NEXT_OPERATION_LOG_ID integer NOT NULL DEFAULT 1;
-- The BOQ header of a project's specialisation (CBillOfQuantity.CreateBOQ), one per ORDER_ID and ORDER_SPECIALISATION_ID.
CREATE TABLE IF NOT EXISTS BOQ_HDR (BOQ_ID integer PRIMARY KEY);
ALTER TABLE BOQ_HDR ADD COLUMN IF NOT EXISTS ORDER_ID integer, ADD COLUMN IF NOT EXISTS ORDER_SPECIALISATION_ID integer, ADD COLUMN IF NOT EXISTS INT_REV_NO integer,
    ADD COLUMN IF NOT EXISTS CREATED_BY integer, ADD COLUMN IF NOT EXISTS CREATED_ON timestamp, ADD COLUMN IF NOT EXISTS MODIFIED_BY integer, ADD COLUMN IF NOT EXISTS MODIFIED_ON timestamp;
-- Requests for information (CRequestForInformation): the request, its conversations, recipients, linked objects and references, its counters and operation log.
ALTER TABLE RFI_HDR ADD COLUMN IF NOT EXISTS INT_REV_NO integer, ADD COLUMN IF NOT EXISTS REVISION varchar(20), ADD COLUMN IF NOT EXISTS RFI_REF_NO varchar(200),
    ADD COLUMN IF NOT EXISTS RFI_SUBJECT varchar(4000), ADD COLUMN IF NOT EXISTS RFI_CATEGORY integer, ADD COLUMN IF NOT EXISTS IS_CONFIDENTIAL integer, ADD COLUMN IF NOT EXISTS PRIORITY integer,
    ADD COLUMN IF NOT EXISTS TARGET_DATE timestamp, ADD COLUMN IF NOT EXISTS HAS_SCHEDULE_IMPACT integer, ADD COLUMN IF NOT EXISTS SCHEDULE_IMPACT_DAYS numeric(28,8), ADD COLUMN IF NOT EXISTS TASK_ID integer,
    ADD COLUMN IF NOT EXISTS HAS_COST_IMPACT integer, ADD COLUMN IF NOT EXISTS COST_CODE_ID integer, ADD COLUMN IF NOT EXISTS COST_IMPACT_AMOUNT numeric(28,8),
    ADD COLUMN IF NOT EXISTS CREATED_BY integer, ADD COLUMN IF NOT EXISTS CREATED_ON timestamp, ADD COLUMN IF NOT EXISTS LAST_EDITED_BY integer, ADD COLUMN IF NOT EXISTS LAST_EDITED_ON timestamp;
ALTER TABLE RFI_TYPE_MASTER ADD COLUMN IF NOT EXISTS IS_RFI_COORDINATOR_MANDATORY integer;
CREATE TABLE IF NOT EXISTS COUNTERS_RFI (NEXT_RFI_ID integer NOT NULL DEFAULT 1, NEXT_RFI_CONVERSATION_ID integer NOT NULL DEFAULT 1, NEXT_OPERATION_LOG_ID integer NOT NULL DEFAULT 1);
CREATE TABLE IF NOT EXISTS RFI_CONVERSATIONS (RFI_CONVERSATION_ID integer PRIMARY KEY, RFI_ID integer NOT NULL, INT_REV_NO integer, PARENT_RFI_CONVERSATION_ID integer,
    CONVERSATION_TYPE integer, CONVERSATION_TEXT text, OPERATION_TYPE integer, SEND_BY integer, SEND_ON timestamp, CREATED_BY integer, CREATED_ON timestamp, LAST_EDITED_BY integer, LAST_EDITED_ON timestamp);
CREATE TABLE IF NOT EXISTS RFI_CONVERSATION_RECIPIENTS (RFI_CONVERSATION_ID integer NOT NULL, RFI_ID integer, USER_ID integer, RECIPIENT_TYPE integer, OPERATION_TYPE integer);
CREATE TABLE IF NOT EXISTS RFI_CONVERSATION_ATTACHMENTS (RFI_CONVERSATION_ID integer NOT NULL, RFI_ID integer, FILE_ID integer, IDOC_ID integer, ATTACHMENT_DESCRIPTION varchar(4000),
    EXT_LINK_ID integer, EXT_LINK_TYPE integer, ATTACHED_BY integer, ATTACHED_ON timestamp);
CREATE TABLE IF NOT EXISTS RFI_RECIPIENTS (RFI_ID integer NOT NULL, INT_REV_NO integer, USER_ID integer, RECIPIENT_TYPE integer, OPERATION_TYPE integer, CREATED_BY integer, CREATED_ON timestamp);
CREATE TABLE IF NOT EXISTS RFI_OBJECTS (RFI_ID integer NOT NULL, INT_REV_NO integer, OBJECT_ID integer, OBJECT_TYPE integer, OBJECT_REV_NO integer, CREATED_BY integer, CREATED_ON timestamp);
CREATE TABLE IF NOT EXISTS RFI_REFFERENCES (RFI_ID integer NOT NULL, INT_REV_NO integer, OBJECT_ID integer, OBJECT_TYPE integer, OBJECT_REV_NO integer, CREATED_BY integer, CREATED_ON timestamp);
CREATE TABLE IF NOT EXISTS RFI_OPERATION_LOG (OPERATION_LOG_ID integer PRIMARY KEY, RFI_ID integer, INT_REV_NO integer, OPERATION_TYPE integer, OBJECT_ID integer, OBJECT_TYPE integer,
    LOG_DESCRIPTION varchar(4000), USER_ID integer, LOG_TIME timestamp, IP_ADDRESS varchar(100));
ALTER TABLE RFI_CONVERSATION_ATTACHMENTS ADD COLUMN IF NOT EXISTS OBJECT_ID integer, ADD COLUMN IF NOT EXISTS OBJECT_TYPE integer, ADD COLUMN IF NOT EXISTS FILE_NAME varchar(1000), ADD COLUMN IF NOT EXISTS FILE_URL varchar(4000);
-- A checklist assigned to an object (a document, task or user), by hand (ASSIGN_TYPE 1) or by rule (0).
CREATE TABLE IF NOT EXISTS CHECKLIST_ASSIGNMENT_HDR (CHECKLIST_ASSIGN_ID integer PRIMARY KEY, CHECKLIST_ID integer NOT NULL, OBJECT_ID integer, OBJECT_TYPE integer,
    IS_ACTIVE integer DEFAULT 1, ASSIGN_TYPE integer, RECURRING_TYPE integer, ASSIGNED_ON timestamp, INHERITED_OBJECT_ID integer, INHERITED_OBJECT_TYPE integer);
-- The check points added by hand to a checklist assignment (CChecklist.ValidateManageManualCheckpointAssignment/.ManageManualCheckpointAssignment).
CREATE TABLE IF NOT EXISTS CHECKLIST_ASSIGNMENT_DTL (CHECKLIST_ASSIGN_ID integer NOT NULL, CHECKLIST_ITEM_ID integer NOT NULL, PARENT_ITEM_ID integer,
    IS_MANUAL integer, MANUAL_ITEM_DESCRIPTION varchar(2000), PRIMARY KEY (CHECKLIST_ASSIGN_ID, CHECKLIST_ITEM_ID));
-- Certificates of payment: their other payments, bank instruments, and the columns CCertificateOfPayment.ManageCOP writes.
CREATE TABLE IF NOT EXISTS COP_OTHER_PAYMENT_ITEMS (COP_OTHER_PAYMENT_ITEM_ID int PRIMARY KEY, COP_ID int, PAYMENT_HEAD_ID int, PERCENTAGE numeric(28,8), AMOUNT numeric(28,8), LAST_EDITED_BY int, LAST_EDITED_ON timestamp);
CREATE TABLE IF NOT EXISTS COP_BANK_INSTRUMENT_DTL (COP_BANK_INSTRUMENT_DTL_ID int PRIMARY KEY, COP_ID int, BANK_INSTRUMENT_TYPE int, BANK_INSTRUMENT_DESC varchar(4000), BANK_INSTRUMENT_DATE timestamp, LAST_EDITED_BY int, LAST_EDITED_ON timestamp);
ALTER TABLE COP_ATTACHMENTS ADD COLUMN IF NOT EXISTS ATTACHMENT_DESCRIPTION varchar(4000), ADD COLUMN IF NOT EXISTS ATTACHED_BY int, ADD COLUMN IF NOT EXISTS ATTACHED_ON timestamp;
ALTER TABLE COP_ITEMS ADD COLUMN IF NOT EXISTS APPROVED_QTY numeric(28,8), ADD COLUMN IF NOT EXISTS LAST_EDITED_BY int, ADD COLUMN IF NOT EXISTS LAST_EDITED_ON timestamp;
ALTER TABLE COP_OBJECTS ADD COLUMN IF NOT EXISTS CREATED_BY int, ADD COLUMN IF NOT EXISTS CREATED_ON timestamp;
-- The operation log of certificates of payment as CUtility.LogOperation writes it (ObjectType.COP).
ALTER TABLE COP_OPERATION_LOG ADD COLUMN IF NOT EXISTS OPERATION_LOG_ID integer, ADD COLUMN IF NOT EXISTS INT_REV_NO integer, ADD COLUMN IF NOT EXISTS OBJECT_ID integer, ADD COLUMN IF NOT EXISTS OBJECT_TYPE integer,
    ADD COLUMN IF NOT EXISTS LOG_DESCRIPTION varchar(4000), ADD COLUMN IF NOT EXISTS USER_ID integer, ADD COLUMN IF NOT EXISTS LOG_TIME timestamp, ADD COLUMN IF NOT EXISTS IP_ADDRESS varchar(100);
CREATE TABLE IF NOT EXISTS COP_OPERATION_LOG_DTL (OPERATION_LOG_ID integer, PROPERTY_ID integer, ACTION_ID integer, NEW_VALUE varchar(4000), OLD_VALUE varchar(4000));
-- The lifecycle status codes a project's lifecycle and its transmittal types draw on
CREATE TABLE IF NOT EXISTS LIFECYCLE_STATUS_MASTER (STATUS_CODE varchar(255) NOT NULL, STATUS_DESC varchar(4000), REV_SERIES_ID integer);
-- The comments and follow-up due date a correspondence is registered with (INPUT_DOC_CORRESPONDENCE), read back when it is released.
ALTER TABLE DOC_CORRESPONDENCE ADD COLUMN IF NOT EXISTS COMMENTS varchar(4000), ADD COLUMN IF NOT EXISTS FOLLOWUP_DUE_DATE timestamp;
ALTER TABLE CONFIG_DOC ADD COLUMN IF NOT EXISTS CLEAR_FOLLOW_UP_ON_REPLY smallint NOT NULL DEFAULT 0;
ALTER TABLE DOC_INFO ADD COLUMN IF NOT EXISTS APPROVED_BY varchar(100), ADD COLUMN IF NOT EXISTS APPROVED_ON timestamp;
ALTER TABLE DOC_CORRESPONDENCE ADD COLUMN IF NOT EXISTS CORR_STATUS integer;

-- Minutes of meetings and their action items (ManageMeeting edit with minutes, GetMinutesDetails); ids from COUNTERS_MEETING.
ALTER TABLE COUNTERS_MEETING ADD COLUMN IF NOT EXISTS NEXT_MINUTES_ID integer NOT NULL DEFAULT 1;
ALTER TABLE COUNTERS_MEETING ADD COLUMN IF NOT EXISTS NEXT_MEETING_MINUTES_ESCALATION_ID integer NOT NULL DEFAULT 1;
ALTER TABLE COUNTERS_MEETING ADD COLUMN IF NOT EXISTS NEXT_MINUTES_COMMENT_ID integer NOT NULL DEFAULT 1;
CREATE TABLE IF NOT EXISTS MEETING_MINUTES (
    MINUTES_ID           integer PRIMARY KEY,
    MEETING_ID           integer NOT NULL,
    TITLE                varchar(400),
    DESCRIPTION          text,
    DUE_DATE             timestamp,
    REMARKS              text,
    PRIORITY             integer,
    REF_MINUTES_ID       integer,
    AGENDA_ID            integer,
    COMPLETION_TYPE      integer,
    STATUS               integer,                          -- Meeting.MinutesStatus
    CREATED_ON           timestamp,
    CREATED_BY           varchar(100),
    LAST_EDITED_ON       timestamp,
    LAST_EDITED_BY       varchar(100)
);
CREATE TABLE IF NOT EXISTS MEETING_MINUTES_ACTIONEE (
    MINUTES_ID           integer NOT NULL,
    MEETING_ID           integer,
    ACTIONEE             varchar(100),
    STATUS               integer,
    ACTIONEE_TYPE        integer
);
CREATE TABLE IF NOT EXISTS MEETING_MINUTES_NON_INVITEE (
    MINUTES_ID           integer NOT NULL,
    MEETING_ID           integer,
    LOGIN_NAME           varchar(100)
);
CREATE TABLE IF NOT EXISTS MEETING_MINUTES_ATTACHMENTS (
    MINUTES_ID           integer NOT NULL,
    MEETING_ID           integer,
    OBJECT_ID            varchar(100),
    OBJECT_TYPE          varchar(20),
    ATTACHMENT_TYPE      varchar(20),
    INT_REV_NO           varchar(20),
    VERSION_NO           varchar(20),
    ATTACHMENT_DESCRIPTION varchar(4000),
    CREATED_ON           timestamp,
    CREATED_BY           varchar(100)
);
CREATE TABLE IF NOT EXISTS MEETING_MINUTES_ESCALATION (
    MINUTES_ESCALATION_ID integer PRIMARY KEY,
    MINUTES_ID           integer NOT NULL,
    MEETING_ID           integer,
    USER_ID              integer,
    DURATION             numeric,
    CREATED_USER_ID      integer,
    CREATED_ON           timestamp
);
CREATE TABLE IF NOT EXISTS MEETING_MINUTES_COMMENTS (
    COMMENT_ID           integer PRIMARY KEY,
    MINUTES_ID           integer NOT NULL,
    MEETING_ID           integer,
    COMMENTS             varchar(4000),
    OPERATION_TYPE       integer,
    USER_ID              varchar(100),
    COMMENTED_ON         timestamp
);
ALTER TABLE WBS_DETAILS ADD COLUMN IF NOT EXISTS BOQ_ITEM_ID integer, ADD COLUMN IF NOT EXISTS APP_STATUS_CODE integer, ADD COLUMN IF NOT EXISTS ACT_START_DATE_MANUAL timestamp, ADD COLUMN IF NOT EXISTS REV_REQ integer;
ALTER TABLE WBS_DETAILS ADD COLUMN IF NOT EXISTS IS_LOCKED integer, ADD COLUMN IF NOT EXISTS LOCKED_BY varchar(200), ADD COLUMN IF NOT EXISTS AUTO_SCH_OPTION integer,
    ADD COLUMN IF NOT EXISTS NO_OF_DAYS integer, ADD COLUMN IF NOT EXISTS AUTO_SCHEDULED_BY integer, ADD COLUMN IF NOT EXISTS START_DATE timestamp, ADD COLUMN IF NOT EXISTS END_DATE timestamp,
    ADD COLUMN IF NOT EXISTS CLIENT_REF varchar(4000), ADD COLUMN IF NOT EXISTS RECIVE_BACK_ON timestamp, ADD COLUMN IF NOT EXISTS WORK_PERCENT numeric;
-- Joint measurement sheets (CJointMeasurementSheet): the sheet, its measured items, attachments and references, its counters (GetNextId) and
-- the operation log GetJMSDetails reads; and the BOQ items (BOQ_ITEM_DTL as ManageBOQ writes it) that commitment BOQ lines name.
ALTER TABLE JMS_HDR ADD COLUMN IF NOT EXISTS ORDER_ID integer, ADD COLUMN IF NOT EXISTS JMS_REF_NO varchar(200), ADD COLUMN IF NOT EXISTS JMS_DESCRIPTION varchar(4000),
    ADD COLUMN IF NOT EXISTS JMS_STATUS integer, ADD COLUMN IF NOT EXISTS CREATED_BY integer, ADD COLUMN IF NOT EXISTS CREATED_ON timestamp, ADD COLUMN IF NOT EXISTS LAST_EDITED_BY integer,
    ADD COLUMN IF NOT EXISTS LAST_EDITED_ON timestamp, ADD COLUMN IF NOT EXISTS SUBMITTED_BY integer, ADD COLUMN IF NOT EXISTS SUBMITTED_ON timestamp, ADD COLUMN IF NOT EXISTS APPROVED_BY integer,
    ADD COLUMN IF NOT EXISTS APPROVED_ON timestamp;
CREATE TABLE IF NOT EXISTS JMS_DTL (JMS_ITEM_ID integer PRIMARY KEY);
ALTER TABLE JMS_DTL ADD COLUMN IF NOT EXISTS JMS_ID integer, ADD COLUMN IF NOT EXISTS COMMITMENT_BOQ_ID integer, ADD COLUMN IF NOT EXISTS ITEM_SLNO integer,
    ADD COLUMN IF NOT EXISTS WORK_DESCRIPTION varchar(4000), ADD COLUMN IF NOT EXISTS SUBMITTED_QTY numeric(28,8), ADD COLUMN IF NOT EXISTS SUBMITTER_REMARKS varchar(4000),
    ADD COLUMN IF NOT EXISTS SUBMITTED_NUMBER numeric(28,8), ADD COLUMN IF NOT EXISTS SUBMITTED_LENGTH numeric(28,8), ADD COLUMN IF NOT EXISTS SUBMITTED_BREADTH numeric(28,8),
    ADD COLUMN IF NOT EXISTS SUBMITTED_HEIGHT numeric(28,8), ADD COLUMN IF NOT EXISTS APPROVED_QTY numeric(28,8), ADD COLUMN IF NOT EXISTS APPROVER_REMARKS varchar(4000),
    ADD COLUMN IF NOT EXISTS APPROVED_NUMBER numeric(28,8), ADD COLUMN IF NOT EXISTS APPROVED_LENGTH numeric(28,8), ADD COLUMN IF NOT EXISTS APPROVED_BREADTH numeric(28,8),
    ADD COLUMN IF NOT EXISTS APPROVED_HEIGHT numeric(28,8), ADD COLUMN IF NOT EXISTS CREATED_BY integer, ADD COLUMN IF NOT EXISTS CREATED_ON timestamp,
    ADD COLUMN IF NOT EXISTS LAST_EDITED_BY integer, ADD COLUMN IF NOT EXISTS LAST_EDITED_ON timestamp;
CREATE TABLE IF NOT EXISTS JMS_ATTACHMENTS (JMS_ID integer NOT NULL, OBJECT_ID integer, OBJECT_TYPE integer, OBJECT_REV_NO integer, ATTACHMENT_DESCRIPTION varchar(4000),
    ATTACHED_BY integer, ATTACHED_ON timestamp);
CREATE TABLE IF NOT EXISTS JMS_REFFERENCES (JMS_ITEM_ID integer NOT NULL, OBJECT_ID integer, OBJECT_TYPE integer, OBJECT_REV_NO integer, CREATED_BY integer, CREATED_ON timestamp);
CREATE TABLE IF NOT EXISTS JMS_OPERATION_LOG (OPERATION_LOG_ID integer PRIMARY KEY, JMS_ID integer, OPERATION_TYPE integer);
CREATE TABLE IF NOT EXISTS COUNTERS_JMS (NEXT_JMS_ID integer NOT NULL DEFAULT 1, NEXT_JMS_ITEM_ID integer NOT NULL DEFAULT 1, NEXT_OPERATION_LOG_ID integer NOT NULL DEFAULT 1);
CREATE TABLE IF NOT EXISTS BOQ_ITEM_DTL (BOQ_ITEM_ID integer PRIMARY KEY);
ALTER TABLE BOQ_ITEM_DTL ADD COLUMN IF NOT EXISTS BOQ_ID integer, ADD COLUMN IF NOT EXISTS BOQ_ITEM_TYPE integer, ADD COLUMN IF NOT EXISTS BOQ_PARENT_ITEM_ID integer,
    ADD COLUMN IF NOT EXISTS LEVEL integer, ADD COLUMN IF NOT EXISTS BOQ_ITEM_CODE varchar(200), ADD COLUMN IF NOT EXISTS BOQ_ITEM_DESCRIPTION varchar(4000),
    ADD COLUMN IF NOT EXISTS BOQ_ITEM_SHORT_DESCRIPTION varchar(1000), ADD COLUMN IF NOT EXISTS BOQ_ITEM_STATUS integer, ADD COLUMN IF NOT EXISTS BOQ_TYPE_ID integer,
    ADD COLUMN IF NOT EXISTS BUDGET_LINEITEM_ID integer, ADD COLUMN IF NOT EXISTS UOM_ID integer, ADD COLUMN IF NOT EXISTS CURRENCY_ID integer, ADD COLUMN IF NOT EXISTS QTY numeric(28,8),
    ADD COLUMN IF NOT EXISTS RATE numeric(28,8), ADD COLUMN IF NOT EXISTS ESTIMATED_RATE numeric(28,8), ADD COLUMN IF NOT EXISTS TAX_PERCENTAGE numeric(28,8),
    ADD COLUMN IF NOT EXISTS TAX_AMOUNT numeric(28,8), ADD COLUMN IF NOT EXISTS MAKE varchar(1000), ADD COLUMN IF NOT EXISTS MODEL varchar(1000), ADD COLUMN IF NOT EXISTS MATERIAL_CODE varchar(1000),
    ADD COLUMN IF NOT EXISTS REMARKS varchar(4000), ADD COLUMN IF NOT EXISTS CREATED_BY integer, ADD COLUMN IF NOT EXISTS CREATED_ON timestamp;
ALTER TABLE JMS_OPERATION_LOG ADD COLUMN IF NOT EXISTS INT_REV_NO integer, ADD COLUMN IF NOT EXISTS OBJECT_ID integer, ADD COLUMN IF NOT EXISTS OBJECT_TYPE integer,
    ADD COLUMN IF NOT EXISTS LOG_DESCRIPTION varchar(4000), ADD COLUMN IF NOT EXISTS USER_ID integer, ADD COLUMN IF NOT EXISTS LOG_TIME timestamp, ADD COLUMN IF NOT EXISTS IP_ADDRESS varchar(100);
-- The documents as ManageFile reads them (CEnumerator.ViewDoc.Tables.DOCUMENT_INFO: a file's document and project)
CREATE OR REPLACE VIEW DOCUMENT_INFO AS SELECT IDOC_ID, ORDER_ID, FILE_ID FROM DOC_INFO;
-- The thumbnails of image files (ManageThumbnail), as base64 text
CREATE TABLE IF NOT EXISTS FILE_THUMBNAIL_INDEX (FILE_ID integer NOT NULL);
ALTER TABLE FILE_THUMBNAIL_INDEX ADD COLUMN IF NOT EXISTS BASE64_STRING text;
-- The users, user groups and files of a custom UI view, which RemoveCustomUIView (DEL_CUST_VIEW) removes with the view.
CREATE TABLE IF NOT EXISTS CUSTOM_UI_VIEW_USERS (CUST_UI_VIEW_ID integer NOT NULL, LOGIN_NAME varchar(100) NOT NULL);
CREATE TABLE IF NOT EXISTS CUSTOM_UI_VIEW_GROUPS (CUST_UI_VIEW_ID integer NOT NULL, GROUP_CODE integer NOT NULL);
CREATE TABLE IF NOT EXISTS CUSTOM_UI_VIEW_FILES (CUST_UI_VIEW_ID integer NOT NULL, FILE_ID integer NOT NULL);
-- The security rights checks: a measurement sheet's project (CheckJointMeasurementSheetObjectSecurity) and whether only a
-- comment's creator may change its attachments (CheckCommentManageSecurity, CDocument.ValidateCheckin; 1 = only the creator).
ALTER TABLE JMS_HDR ADD COLUMN IF NOT EXISTS ORDER_ID integer;
ALTER TABLE CONFIG_DOC ADD COLUMN IF NOT EXISTS ONLY_CREATOR_CAN_MODIFY_ATTACHMENT integer NOT NULL DEFAULT 0;
-- The document types a genealogy node's review stages ask for in response (CheckCommentManageSecurity, CDocument.ValidateDeleteAssoDocument).
CREATE TABLE IF NOT EXISTS DP_LEVEL_STAGE_RES_DOC_TYPES (GENO_KEY integer NOT NULL, DOC_TYPE integer NOT NULL);
-- The mails of a workflow team's stage moves (CUtility.AddMailMappingDetails / RemoveMailMappingDetails): one
-- mapping per team, object type, source and destination stage, response and mail type, with the mail fields
-- (MAIL_MAP_FIELDS) placed in it per content type; ids from NEXT_WF_MAIL_MAPPING_ID of SYS_COUNTERS.
CREATE TABLE IF NOT EXISTS WF_TEAM_MAIL_MAPPING_DTLS (WF_MAIL_MAPPING_ID integer PRIMARY KEY, WF_TEAM_ID integer NOT NULL, OBJECT_TYPE integer NOT NULL,
    SOURCE_STAGE_ID integer, DESTINATION_STAGE_ID integer, RESPONSE integer, SUBJECT text, MESSAGE text, SUBJECT_BULK text, MESSAGE_BULK text,
    WF_MAIL_TYPE integer, LAST_EDITED_BY varchar(200), LAST_EDITED_ON timestamp);
CREATE TABLE IF NOT EXISTS WF_TEAM_MAIL_MAPPING_PROPERTY_DTLS (WF_MAIL_MAPPING_ID integer NOT NULL, FIELD_ID integer NOT NULL, SL_NO integer, CONTENT_TYPE integer);
ALTER TABLE SYS_COUNTERS ADD COLUMN IF NOT EXISTS NEXT_WF_MAIL_MAPPING_ID integer NOT NULL DEFAULT 0;
-- The workflow stages at which a characteristic of a class linked with an object is asked for
-- (CCustomProperties.ManageCustomCharClassObjectLink; O_C_LINK_ID the object's class link).
CREATE TABLE IF NOT EXISTS CUSTOM_CLASS_WORKFLOW_LINK (O_C_LINK_ID integer NOT NULL, CLASS_ID integer NOT NULL, CHAR_ID integer NOT NULL, WF_ID integer,
    WF_TEAM_ID bigint, SOURCE_STAGE_ID integer, IS_MODIFIED integer);
-- Task links (predecessors) written by ManageTask's task linking and read by the schedule
CREATE TABLE IF NOT EXISTS TASK_LINKED_WBS_DTL (TASK_ID integer NOT NULL, PRE_TASK_ID integer NOT NULL, TYPE varchar(20), LAG varchar(50), ELAG varchar(50),
    TASK_REVNO integer, CREATED_BY varchar(200), CREATED_ON timestamp);
-- The actual value a task rule has reached (ForecastDistribution reads it back with the rule's actual finish)
ALTER TABLE WBS_TASK_RULES ADD COLUMN IF NOT EXISTS ACTUAL_VALUE numeric(18,4);
-- A routing's progress/closure recipient kind (ProgressClosureType) that IsProgressBlocked/IsClosureBlocked read
ALTER TABLE WF_RUN_ROUTING_HISTORY ADD COLUMN IF NOT EXISTS PROGRESS_AND_CLOSURE integer;
ALTER TABLE WF_TEAM_STAGE_DET ADD COLUMN IF NOT EXISTS GENERAL_TRANS_MANDATORY integer;
-- The responses a team stage offers (ValidateSend asks for one where the stage has any)
CREATE TABLE IF NOT EXISTS WF_TEAM_STAGE_RESPONSE_DET (WF_TEAM_ID integer NOT NULL, STAGE_ID integer NOT NULL, RESPONSE_ID integer NOT NULL);
-- A meeting edited (SEND_MAIL: its details mail is due), scheduled (CMeetings.ScheduleMeeting) and closed (CMeeting.CloseMeeting).
ALTER TABLE MEETING_HEADER ADD COLUMN IF NOT EXISTS SEND_MAIL integer;
ALTER TABLE MEETING_HEADER ADD COLUMN IF NOT EXISTS SCHEDULED_ON timestamp;
ALTER TABLE MEETING_HEADER ADD COLUMN IF NOT EXISTS SCHEDULED_BY varchar(100);
ALTER TABLE MEETING_HEADER ADD COLUMN IF NOT EXISTS CLOSED_ON timestamp;
ALTER TABLE MEETING_HEADER ADD COLUMN IF NOT EXISTS CLOSED_BY varchar(100);
-- Minutes of meeting as the number generator (CNumberGenerator.ValidateGeneratedNumber, object type MoM 9) and CWorkflow.GetStatus_ActionItem read them.
CREATE TABLE IF NOT EXISTS MOM_MASTER (MOM_ID integer PRIMARY KEY, MOM_REF_NO varchar(100), STATUS integer);
-- The document types given to a meeting's invitees (CMeeting.CloseMeeting removes them when the meeting closes).
CREATE TABLE IF NOT EXISTS MEETING_INVITEE_DOCUMENT_TYPES (MEETING_ID integer NOT NULL, LOGIN_NAME varchar(100), DOCUMENT_TYPE_ID integer);
-- Attendance (CMeeting.ValidateMarkAttendance/.UnMarkAttendance) on meeting users and on the meeting's external users (CMeeting.UpdateMeeting adds them).
ALTER TABLE MEETING_USERS ADD COLUMN IF NOT EXISTS ATTENDED integer;
ALTER TABLE MEETING_USERS ADD COLUMN IF NOT EXISTS EMAIL_SENT integer;
CREATE TABLE IF NOT EXISTS MEETING_EXT_USERS (MEETING_ID integer NOT NULL, EXTERNAL_EMAIL_ID varchar(200) NOT NULL, ATTENDED integer);
-- The users of an approved meeting sign it off (CMeeting.ApproveMeeting).
ALTER TABLE MEETING_USERS ADD COLUMN IF NOT EXISTS SIGNOFF_ON timestamp;
-- The agenda of a meeting (CMeeting.UpdateMeeting adds items; CMeeting.ProcessMomEscalation checks them before the meeting is processed).
CREATE TABLE IF NOT EXISTS MEETING_AGENDA (AGENDA_ID integer, MEETING_ID integer NOT NULL, SL_NO integer, DESCRIPTION varchar(4000), STATUS integer, MINUTES_ID integer);
-- Meeting types linked per meeting operation to mail templates (CMeeting.ManageMeetingTypeOperationLink; CMail.GetConfiguredMail reads HEADER_MESSGE).
CREATE TABLE IF NOT EXISTS MAIL_TEMPLATE_MSTR (MAIL_TEMPLATE_ID integer PRIMARY KEY, TEMPLATE_NAME varchar(200), SUBJECT varchar(400), HEADER_MESSGE text);
ALTER TABLE MEETING_TYPE_MAIL_OPERATION_LINK ADD COLUMN IF NOT EXISTS MEETING_OPERATION_ID integer;
ALTER TABLE MEETING_TYPE_MAIL_OPERATION_LINK ADD COLUMN IF NOT EXISTS MAIL_TEMPLATE_ID integer;
-- Xchange: the Xchange state of a transmittal sent (CreateXchangeRequest, WRENCH_TRANSMITTAL #1) and a file's remark
ALTER TABLE TRANSMITTAL_MST ADD COLUMN IF NOT EXISTS XCHANGE_STATUS integer;
ALTER TABLE WRENCH_XCHANGE_FILE_INFO ADD COLUMN IF NOT EXISTS REMARKS varchar(4000);
-- Who submitted, answered and closed a request, and when.
ALTER TABLE RFI_HDR ADD COLUMN IF NOT EXISTS SUBMITTED_BY integer, ADD COLUMN IF NOT EXISTS SUBMITTED_ON timestamp, ADD COLUMN IF NOT EXISTS RESPONDED_BY integer, ADD COLUMN IF NOT EXISTS RESPONDED_ON timestamp,
    ADD COLUMN IF NOT EXISTS CLOSED_BY integer, ADD COLUMN IF NOT EXISTS CLOSED_ON timestamp;
ALTER TABLE RFI_HDR ADD COLUMN IF NOT EXISTS REOPENED_BY integer, ADD COLUMN IF NOT EXISTS REOPENED_ON timestamp;
-- A project's RFI types (CProjects.ManageProjectRFITypes) with their settings and the user groups that handle them.
ALTER TABLE ORDER_RFI_TYPES ADD COLUMN IF NOT EXISTS NUM_TEMPLATE_ID integer, ADD COLUMN IF NOT EXISTS RFI_COORDINATOR integer, ADD COLUMN IF NOT EXISTS IS_RFI_COORDINATOR_MANDATORY integer,
    ADD COLUMN IF NOT EXISTS AGEING_DAYS_HIGH integer, ADD COLUMN IF NOT EXISTS AGEING_DAYS_LOW integer, ADD COLUMN IF NOT EXISTS AGEING_DAYS_MEDIUM integer,
    ADD COLUMN IF NOT EXISTS CREATED_BY integer, ADD COLUMN IF NOT EXISTS CREATED_ON timestamp;
CREATE TABLE IF NOT EXISTS ORDER_RFI_TYPE_USER_GROUPS (ORDER_ID integer NOT NULL, RFI_TYPE_ID integer NOT NULL, USER_GROUP_CODE integer NOT NULL);
-- The tables RemoveRFI clears of a request's rows besides its conversations (CRequestForInformation.SubmitRFI names them).
CREATE TABLE IF NOT EXISTS RFI_FILE_DELIVERY (RFI_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS RFI_NOTIFICATIONS (RFI_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS RFI_HIST (RFI_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS RFI_SUPPORTING_FILES (RFI_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS RFI_ODAC (RFI_ID integer NOT NULL);
-- The revision history of documents: a revision cancelled, or taken for a transmittal, as the detach of a transmittal's documents reads it
CREATE TABLE IF NOT EXISTS DOC_LCS_HISTORY (IDOC_ID integer NOT NULL, INT_REV_NO integer, USER_REV_NO_VALUE varchar(100), REVISION_STATUS integer, TRANS_ID integer);
ALTER TABLE DOC_INFO ADD COLUMN IF NOT EXISTS PREV_APP_STAT_CODE varchar(50);
-- Checklist rules, their details and item filters (CChecklist.CreateCheckListRule, ManageChecklistRuleFilter, GetCheckListRules).
ALTER TABLE CHECKLIST_RULE_HEADER ADD COLUMN IF NOT EXISTS RULE_NAME varchar(500), ADD COLUMN IF NOT EXISTS RULE_TYPE integer, ADD COLUMN IF NOT EXISTS RECURRING_TYPE integer,
    ADD COLUMN IF NOT EXISTS RELATED_RULE_ID integer, ADD COLUMN IF NOT EXISTS LINKED_ACT_RULE_ID integer;
CREATE TABLE IF NOT EXISTS CHECKLIST_RULE_DETAILS (RULE_DETAIL_ID integer PRIMARY KEY, RULE_ID integer NOT NULL, PROPERTY_ID integer, OPERATOR integer, PROPERTY_VALUE varchar(4000),
    PROPERTY_KEY_VALUE varchar(4000), PROPERTY_TYPE integer, CONDITION1 varchar(4000), CONDITION2 varchar(4000), CONDITION3 varchar(4000), SL_NO integer);
CREATE TABLE IF NOT EXISTS CHECKLIST_RULE_FILTER (RULE_FILTER_ID integer PRIMARY KEY, RULE_ID integer NOT NULL, CHECKLIST_ITEM_ID integer NOT NULL, INHERITED_FROM_ITEM_ID integer);
CREATE TABLE IF NOT EXISTS CHECKLIST_USER_GROUP_LINK (CHECKLIST_ITEM_ID integer NOT NULL, GROUP_CODE integer NOT NULL, INHERITED_FROM_ITEM_ID integer);
CREATE TABLE IF NOT EXISTS CHECKLIST_RULE_DETAILS_PERSON (RULE_ID integer NOT NULL, RULE_DETAIL_ID integer, USER_ID integer);
-- Triggered checklists filled in, closed and read back (CChecklist.UpdateTriggeredChecklist, CloseChecklist, GetCheckListHistory).
ALTER TABLE CHECKLIST_TRIGGER_HDR ADD COLUMN IF NOT EXISTS CHECKLIST_STATUS integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS CHECKLIST_ASSIGN_ID integer,
    ADD COLUMN IF NOT EXISTS TRIGGERED_USER_ID integer, ADD COLUMN IF NOT EXISTS TRIGGERED_ON timestamp, ADD COLUMN IF NOT EXISTS VALIDATE_EVENT integer,
    ADD COLUMN IF NOT EXISTS CHECKLIST_REMARKS text, ADD COLUMN IF NOT EXISTS LAST_EDITED_USER_ID integer, ADD COLUMN IF NOT EXISTS LAST_EDITED_ON timestamp,
    ADD COLUMN IF NOT EXISTS OBJECT_REV_NO integer, ADD COLUMN IF NOT EXISTS CLOSED_USER_ID integer, ADD COLUMN IF NOT EXISTS CLOSED_ON timestamp, ADD COLUMN IF NOT EXISTS IS_ATTENDED integer;
ALTER TABLE CHECKLIST_TRIGGER_DTL ADD COLUMN IF NOT EXISTS ITEM_STATUS integer, ADD COLUMN IF NOT EXISTS ITEM_REMARKS text, ADD COLUMN IF NOT EXISTS CHECK_RESULT integer;
CREATE TABLE IF NOT EXISTS CHECKLIST_TRIGGER_USERS (CHECKLIST_TRIGGER_ID integer NOT NULL, TRIGGERED_USER_ID integer NOT NULL, USER_TRIGGER_STATUS integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS CHECKLIST_TRIGGER_REMINDER (CHECKLIST_TRIGGER_ID integer NOT NULL, USER_ID integer, REMINDER_STATUS integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS CHECKLIST_TRIGGER_ATTACHMENTS (TRIGGER_ATTACHMENTS_ID integer PRIMARY KEY, CHECKLIST_TRIGGER_ID integer NOT NULL, CHECKLIST_ITEM_ID integer, FILE_ID integer,
    ATTACHED_BY integer, ATTACHED_ON timestamp);
ALTER TABLE SYS_CONFIG ADD COLUMN IF NOT EXISTS CHKLST_TOBE_COMPLETED integer NOT NULL DEFAULT 0;
-- The internal recipients of a correspondence, as AddDocument writes them (CDocument.AddDocument) and SaveAsDocument copies them.
CREATE TABLE IF NOT EXISTS CORRESPONDENCE_RECIPIENTS (CORR_ID integer NOT NULL, SL_NO integer, RECIPIENTS varchar(400), RECIPIENTS_TYPE integer, READ_STATUS integer NOT NULL DEFAULT 0, GROUP_ID integer, GROUP_TYPE integer);
-- Cost baselines (CCost.CreateBaseline, GetBaselines, GetBaselineDetails, GetBaselineItemDetails): the header and
-- what CostManagement SQLs 3001-3008 freeze of an order's budget line items, their amounts, distribution and payment terms.
CREATE TABLE IF NOT EXISTS COST_BASELINE_HDR (BASELINE_ID integer PRIMARY KEY, BASELINE_NO varchar(255), BASELINE_DESC varchar(4000), BASELINE_REMARKS varchar(4000),
    ORDER_ID integer, BASELINE_USER_ID integer, BASELINE_DATE timestamp);
CREATE TABLE IF NOT EXISTS COST_BASELINE_DTL (BASELINE_ID integer NOT NULL, BUDGET_LINEITEM_ID integer NOT NULL, BUDGET_LINEITEM_NO varchar(255), BUDGET_LINEITEM_DESC varchar(4000),
    COST_CODE_ID integer, BUDGET_QUANTITY numeric(28,8), BUDGET_RATE numeric(28,8), BUDGET_AMOUNT numeric(28,8), COMMITTED_AMOUNT numeric(28,8), INVOICED_AMOUNT numeric(28,8),
    PAID_AMOUNT numeric(28,8), CHANGE_REQUEST_AMOUNT numeric(28,8), CHANGE_ORDER_AMOUNT numeric(28,8));
CREATE TABLE IF NOT EXISTS COST_BASELINE_COMMITMENT (BASELINE_ID integer NOT NULL, COMMITMENT_ID integer NOT NULL, BUDGET_LINEITEM_ID integer, COMMITMENT_REF_NO varchar(100),
    COMMITMENT_DESCRIPTION varchar(4000), TOTAL_AMOUNT numeric(28,8));
CREATE TABLE IF NOT EXISTS COST_BASELINE_DISTRIBUTION (BASELINE_ID integer NOT NULL, BUDGET_LINEITEM_ID integer NOT NULL, BUDGET_DIST_DATE timestamp, BUDGET_DIST_QUANTITY numeric(28,8),
    BUDGET_DIST_RATE numeric(28,8), BUDGET_DIST_AMOUNT numeric(28,8));
CREATE TABLE IF NOT EXISTS COST_BASELINE_PAYMENT_TERMS (BASELINE_ID integer NOT NULL, PAYMENT_TERM_ID integer NOT NULL, COMMITMENT_ID integer, BUDGET_LINEITEM_ID integer,
    PAYMENT_TERM_DESC varchar(4000), PAYMENT_PERCENTAGE numeric(28,8), CERT_PLAN_FINISH_DATE timestamp, CERT_PLAN_AMOUNT numeric(28,8));
ALTER TABLE COUNTERS_COST ADD COLUMN IF NOT EXISTS NEXT_BASELINE_ID integer NOT NULL DEFAULT 1;
ALTER TABLE COST_BUDGET_DISTRIBUTION_DTL ADD COLUMN IF NOT EXISTS BUDGET_DISTRIBUTION_DTL_ID integer, ADD COLUMN IF NOT EXISTS DISTRIBUTION_RULE_ID integer,
    ADD COLUMN IF NOT EXISTS BUDGET_DIST_DATE timestamp, ADD COLUMN IF NOT EXISTS BUDGET_DIST_QUANTITY numeric(28,8), ADD COLUMN IF NOT EXISTS BUDGET_DIST_RATE numeric(28,8),
    ADD COLUMN IF NOT EXISTS BUDGET_DIST_AMOUNT numeric(28,8), ADD COLUMN IF NOT EXISTS SL_NO integer;
-- The time distribution of a budget line item (CCost.ManageBudgetLineItemDistribution, GetBudgetLineItemDistributionDetails).
ALTER TABLE COST_BUDGET_DISTRIBUTION_HDR ADD COLUMN IF NOT EXISTS BUDGET_DISTRIBUTION integer, ADD COLUMN IF NOT EXISTS BUDGET_DISTRIBUTION_MODE integer,
    ADD COLUMN IF NOT EXISTS BUDGET_LOADING_TYPE integer, ADD COLUMN IF NOT EXISTS BUDGET_DIST_FROM timestamp, ADD COLUMN IF NOT EXISTS BUDGET_DIST_TO timestamp,
    ADD COLUMN IF NOT EXISTS BUDGET_ALPHA_VALUE numeric(28,8), ADD COLUMN IF NOT EXISTS BUDGET_BETA_VALUE numeric(28,8), ADD COLUMN IF NOT EXISTS BUDGET_WEEK_START integer,
    ADD COLUMN IF NOT EXISTS BUDGET_MONTH_MODE integer, ADD COLUMN IF NOT EXISTS BUDGET_DISTRIBUTION_DATE timestamp, ADD COLUMN IF NOT EXISTS BUDGET_DISTRIBUTED integer,
    ADD COLUMN IF NOT EXISTS BUDGET_DISTRIBUTION_INTERVAL integer, ADD COLUMN IF NOT EXISTS RULE_ID integer;
ALTER TABLE COUNTERS_COST ADD COLUMN IF NOT EXISTS NEXT_BUDGET_DISTRIBUTION_DTL_ID integer NOT NULL DEFAULT 1;
-- What RemoveCommitment (CCosts) clears with a commitment: its cost notes and temporary detail rows, the tender request of its
-- joint measurement sheets; the other columns of these tables come with the entries that write them.
CREATE TABLE IF NOT EXISTS COST_COMMITMENT_NOTES (COMMITMENT_ID integer);
CREATE TABLE IF NOT EXISTS COST_COMMITMENT_TEMP_DTL (COMMITMENT_ID integer);
ALTER TABLE JMS_HDR ADD COLUMN IF NOT EXISTS TENDER_ID integer;
ALTER TABLE ISSUE_HDR ADD COLUMN IF NOT EXISTS NOTIFICATION_STATUS integer NOT NULL DEFAULT 0;
-- The columns AddDocument writes when it registers a correspondence (DOC_TYPE 28), and its recipient display lists
ALTER TABLE DOC_CORRESPONDENCE ADD COLUMN IF NOT EXISTS LETTER_DATE timestamp, ADD COLUMN IF NOT EXISTS GROUP_CAPTION varchar(400), ADD COLUMN IF NOT EXISTS CORR_MODE integer,
    ADD COLUMN IF NOT EXISTS IS_READ integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS FETCH_MAIL_INFO_ID integer, ADD COLUMN IF NOT EXISTS TRACK_MAIL integer,
    ADD COLUMN IF NOT EXISTS SHORT_MESSAGE varchar(4000), ADD COLUMN IF NOT EXISTS EXPECTED_REPLY_RECEIPT_DATE timestamp, ADD COLUMN IF NOT EXISTS REPLAY_EXPECTED_FROM varchar(400),
    ADD COLUMN IF NOT EXISTS REPLY_RECEIVED_BY varchar(400), ADD COLUMN IF NOT EXISTS CORR_ISSUE_DATE timestamp, ADD COLUMN IF NOT EXISTS CORR_RECEIPT_DATE timestamp,
    ADD COLUMN IF NOT EXISTS TO_BE_REPLIED_BY varchar(400), ADD COLUMN IF NOT EXISTS EXPECTED_REPLY_DATE timestamp, ADD COLUMN IF NOT EXISTS AGEING_DAYS_PRIORITY integer,
    ADD COLUMN IF NOT EXISTS FETCH_MODE integer, ADD COLUMN IF NOT EXISTS ORIGINAL_FILE_ID integer, ADD COLUMN IF NOT EXISTS USE_DISTRIBUTION_OPTION integer,
    ADD COLUMN IF NOT EXISTS RECIPIENTS_TO varchar(1023), ADD COLUMN IF NOT EXISTS RECIPIENTS_CC varchar(1023), ADD COLUMN IF NOT EXISTS RECIPIENTS_BCC varchar(1023);

-- The search-criteria and search-display configuration of each searchable object (CSearch.GetSearchCriteria, GetSearchDisplayDetails; WRENCH_WEBUI #10, #11, #62)
CREATE TABLE IF NOT EXISTS SEARCH_CRITERIA (SEARCH_CRITERIA_ID integer PRIMARY KEY);
ALTER TABLE SEARCH_CRITERIA ADD COLUMN IF NOT EXISTS SEARCHABLE_OBJECT integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS OBJECT_TYPE integer NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS BRANCH_SEARCH integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS SL_NO integer, ADD COLUMN IF NOT EXISTS CRITERIA_FIELD_NAME varchar(100),
    ADD COLUMN IF NOT EXISTS CRITERIA_NAME varchar(200), ADD COLUMN IF NOT EXISTS CRITERIA_DATA_TYPE integer, ADD COLUMN IF NOT EXISTS CRITERIA_FIELD_SIZE integer;
CREATE TABLE IF NOT EXISTS SEARCH_DISPLAY_DETAILS (SEARCH_DISPLAY_ID integer PRIMARY KEY);
ALTER TABLE SEARCH_DISPLAY_DETAILS ADD COLUMN IF NOT EXISTS SEARCHABLE_OBJECT integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS OBJECT_TYPE integer NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS BRANCH_SEARCH integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS SL_NO integer, ADD COLUMN IF NOT EXISTS FIELD_NAME varchar(100),
    ADD COLUMN IF NOT EXISTS DISPLAY_FIELD_NAME varchar(200);
-- ReSubmitTimeSheet: the general lists of values (GENLOVType: 1 time log status); LOV_VALUE is the status a list entry stands for.
CREATE TABLE IF NOT EXISTS GEN_LOV (LOV_TYPE integer NOT NULL, LOV_ID integer NOT NULL, LOV_VALUE integer, LOV_DESC varchar(100), PRIMARY KEY (LOV_TYPE, LOV_ID));
-- the mail handler of vendor registrations (CMail.FrameMailStructure) reads the vendor's name
ALTER TABLE VENDOR_REGISTRATION ADD COLUMN IF NOT EXISTS VENDOR_NAME varchar(400);
CREATE TABLE IF NOT EXISTS VENDOR_OFFICE (VENDOR_REGISTRATION_ID integer NOT NULL, EMAIL_ID varchar(400));
-- The default mail of a module operation, sub-operation and content type (CMail.GetDefaultMail: ModuleOperations, ModuleSubOperations, MessageType)
CREATE TABLE IF NOT EXISTS MAIL_DEFAULT_MESSAGE (OPERATION_ID integer NOT NULL, SUB_OPERATION_ID integer NOT NULL, CONTENT_TYPE integer NOT NULL,
    SUBJECT varchar(1000), MESSAGE text, PRIMARY KEY (OPERATION_ID, SUB_OPERATION_ID, CONTENT_TYPE));
-- Post (CMail.Post through Wrench_SQLBank.ProcessManager CMailDA, PMActionDA, TL): the process manager's keys of a mail
-- (its process, stage, workflow run and transmission), its transmissions with their tokens, the actions a transmission waits
-- for, and the e-mail log of the posted mails (one row per internal recipient and per external address).
ALTER TABLE MAIL_BOX ADD COLUMN IF NOT EXISTS PROCESS_ID integer, ADD COLUMN IF NOT EXISTS STAGE_ID integer, ADD COLUMN IF NOT EXISTS RUN_ID integer,
    ADD COLUMN IF NOT EXISTS TL_ID integer;
CREATE TABLE IF NOT EXISTS PM_TRANSMISSION (TL_ID integer PRIMARY KEY, PROCESS_ID integer, TL_TOKEN varchar(100), BY_MAIL integer, POSTED_ON timestamp);
CREATE TABLE IF NOT EXISTS PM_ACTION (ACTION_ID integer PRIMARY KEY, PROCESS_ID integer, TL_ID integer, STATUS integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS PM_EMAIL_LOG (EMAIL_LOG_ID serial PRIMARY KEY, MAIL_ID integer NOT NULL, TL_ID integer, PROCESS_ID integer, STAGE_ID integer,
    RUN_ID integer, RECIPIENT varchar(400) NOT NULL, IS_INTERNAL integer NOT NULL, SL_NO integer, MAIL_MODE integer, MAIL_OPERATION_IDS varchar(400),
    ENABLE_LINK integer, LOGGED_BY varchar(100), LOGGED_ON timestamp NOT NULL DEFAULT getdate());
-- CMailDA.getMailDetailById: cursor 1 one row per internal recipient of the mail (MAIL_ID as text; one row without MAIL_ID when it
-- has none), each with the comma list of its external addresses; cursor 2 the mail settings of its operation (object level: OPERATION_ID 0).
CREATE OR REPLACE FUNCTION pr_wr_get_mail_detail_by_id(i_mail_id integer) RETURNS SETOF refcursor AS $$
DECLARE c_recipients refcursor := 'mail_detail_recipients'; c_settings refcursor := 'mail_detail_settings';
BEGIN
    OPEN c_recipients FOR
        SELECT CASE WHEN R.MAIL_TO IS NULL THEN NULL ELSE B.MAIL_ID::text END AS MAIL_ID, B.TL_ID,
               (SELECT string_agg(E.EXTERNAL_EMAIL_ID, ',' ORDER BY E.EXTERNAL_EMAIL_ID) FROM MAIL_RECIPIENTS_EXTERNAL E WHERE E.MAIL_ID = B.MAIL_ID) AS RECIPIENTS,
               coalesce(B.PROCESS_ID, 0) AS PROCESS_ID, coalesce(B.STAGE_ID, 0) AS STAGE_ID, coalesce(B.RUN_ID, 0) AS RUN_ID, R.MAIL_TO AS LOGIN_NAME, R.SL_NO,
               lower(coalesce(NULLIF(U.EXT_MAIL_ID, ''), NULLIF(U.EMAIL_ADDRESS, ''), R.MAIL_TO)) AS EXTERNAL_MAIL_ID, coalesce(R.MAIL_MODE, 0) AS MAIL_MODE
        FROM MAIL_BOX B LEFT JOIN MAIL_RECIPIENTS R ON R.MAIL_ID = B.MAIL_ID LEFT JOIN USER_MSTR U ON upper(U.LOGIN_NAME) = upper(R.MAIL_TO)
        WHERE B.MAIL_ID = i_mail_id ORDER BY R.SL_NO;
    RETURN NEXT c_recipients;
    OPEN c_settings FOR
        SELECT S.OPERATION_ID AS MAIL_OPERATION_ID, 0 AS OPERATION_ID, S.OPERATION_NAME AS MAIL_SUBJECT, S.ENABLE_INT_MAIL, S.ENABLE_EXT_MAIL,
               S.IMMEDIATE_EXT_MAIL_REQD, S.ENABLE_SMS, S.ENABLE_SUBJECT_PREFIX, S.ENABLE_LINK_IN_INT_MAIL, S.ENABLE_LINK_IN_EXT_MAIL
        FROM MAIL_BOX B JOIN MAIL_SETTINGS_SYS S ON S.OPERATION_ID = B.OPERATION_ID WHERE B.MAIL_ID = i_mail_id;
    RETURN NEXT c_settings;
END $$ LANGUAGE plpgsql;
-- CMailDA.savePostMailData: logs the post of a mail to its internal recipients (the logins of the mails given) and its external
-- addresses, with the reply slots (SL_NO, mode) of each; gives back the token of its transmission, the ids of the log rows and the
-- substituted fields (none: a JSON list).
CREATE OR REPLACE FUNCTION pr_wr_save_post_mail_data(i_mail_id integer, i_user_id text, i_internal_mail_ids text, i_single_mail text,
    i_external_mail_ids text, i_tl_id text, i_stage_id integer, i_internal_reply_mail_ids text, i_external_reply_mail_ids text,
    i_run_id integer, i_process_id integer, i_mail_operation_ids text, i_enable_link integer)
RETURNS TABLE (O_TL_TOKEN varchar, O_EMAIL_LOG_IDS text, O_SUBSTITUTED_FIELDS text) AS $$
DECLARE v_tl_id integer := NULLIF(i_tl_id, '')::integer; v_ids text;
BEGIN
    WITH logged AS (
        INSERT INTO PM_EMAIL_LOG (MAIL_ID, TL_ID, PROCESS_ID, STAGE_ID, RUN_ID, RECIPIENT, IS_INTERNAL, SL_NO, MAIL_MODE, MAIL_OPERATION_IDS, ENABLE_LINK, LOGGED_BY)
        SELECT i_mail_id, v_tl_id, i_process_id, i_stage_id, i_run_id, R.MAIL_TO, 1, R.SL_NO, R.MAIL_MODE, i_mail_operation_ids, i_enable_link, NULLIF(i_user_id, '')
        FROM MAIL_RECIPIENTS R WHERE R.MAIL_ID = ANY (string_to_array(NULLIF(i_internal_mail_ids, ''), ',')::integer[])
        UNION ALL
        SELECT i_mail_id, v_tl_id, i_process_id, i_stage_id, i_run_id, X.ADDRESS, 0, NULL, NULL, i_mail_operation_ids, i_enable_link, NULLIF(i_user_id, '')
        FROM unnest(string_to_array(NULLIF(i_external_mail_ids, ''), ',')) AS X(ADDRESS) WHERE X.ADDRESS <> ''
        RETURNING EMAIL_LOG_ID)
    SELECT string_agg(EMAIL_LOG_ID::text, ',' ORDER BY EMAIL_LOG_ID) INTO v_ids FROM logged;
    RETURN QUERY SELECT coalesce((SELECT T.TL_TOKEN FROM PM_TRANSMISSION T WHERE T.TL_ID = v_tl_id), ''::varchar), coalesce(v_ids, ''), '[]'::text;
END $$ LANGUAGE plpgsql;
-- PMActionDA.getCompletedActionCount: 1 when the transmission exists and no action of it (and of the process, when given) is open.
CREATE OR REPLACE FUNCTION pr_wr_get_completed_action_count(i_process_id integer, i_tl_id text) RETURNS TABLE (SUCCESSFUL_RESULT integer) AS $$
    SELECT CASE WHEN EXISTS (SELECT 1 FROM PM_TRANSMISSION T WHERE T.TL_ID = NULLIF(i_tl_id, '')::integer)
                 AND NOT EXISTS (SELECT 1 FROM PM_ACTION A WHERE A.TL_ID = NULLIF(i_tl_id, '')::integer
                                 AND (i_process_id IS NULL OR A.PROCESS_ID = i_process_id) AND A.STATUS = 0) THEN 1 ELSE 0 END
$$ LANGUAGE sql;
-- TL.Post: posts a transmission (by mail or not) and gives its token, made on its first post.
CREATE OR REPLACE FUNCTION pr_wr_post_transmission(i_tl_id integer, i_by_mail integer) RETURNS TABLE (O_TL_TOKEN varchar) AS $$
    UPDATE PM_TRANSMISSION SET TL_TOKEN = coalesce(TL_TOKEN, md5(TL_ID::text || clock_timestamp()::text)), BY_MAIL = i_by_mail, POSTED_ON = getdate()
    WHERE TL_ID = i_tl_id RETURNING TL_TOKEN
$$ LANGUAGE sql;
-- ProcessMailReply (CMailReplyDA.getMailReplyPostInfo): the mail settings of a process action (whether its replies go on
-- internally or by e-mail, and the envelope of the sender), the performers a reply to it is passed on to, the replies taken,
-- and the mails each reply passes on (one per performer, with its mail id in the mailbox).
CREATE TABLE IF NOT EXISTS PM_ACTION_MAIL_CONFIG (ACTION_ID integer PRIMARY KEY, EXECUTIONINFO_ID integer NOT NULL DEFAULT 0,
    INTERNAL_REPLY integer NOT NULL DEFAULT 0, EXTERNAL_MAIL integer NOT NULL DEFAULT 0, ADDITIONAL_SENDER_NAME varchar(200),
    ADDITIONAL_SENDER_MAIL_ID varchar(400), BATCH_OUT_HANDLER varchar(200) NOT NULL DEFAULT '', OBJECT_CAPTION_VARIABLE_NAME varchar(200) NOT NULL DEFAULT '',
    SENDER_NAME_VAR varchar(200) NOT NULL DEFAULT '', SENDER_MAIL_ID_VAR varchar(200) NOT NULL DEFAULT '', SENDER_MAIL_ID_VAR2 varchar(200) NOT NULL DEFAULT '',
    OBJECT_PROOF_ID integer NOT NULL DEFAULT 0, ACTION_PROOF_ID integer NOT NULL DEFAULT 0, PDF_BANK_ID integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS PM_ACTION_PERFORMER (ACTION_ID integer NOT NULL, RECIPIENT_USERID varchar(100) NOT NULL, MAIL_MODE integer NOT NULL DEFAULT 0,
    APPROVER integer NOT NULL DEFAULT 0, PROC_NAME varchar(200), RUN_ID integer NOT NULL DEFAULT 0, PROCESS_ID integer NOT NULL DEFAULT 0,
    FIELD_NAME varchar(200), FIELD_NAME_TL varchar(400));
CREATE TABLE IF NOT EXISTS PM_MAIL_REPLY (REPLY_ID serial PRIMARY KEY, PROCESS_INSTANCE_ID varchar(100), STAGE_ID integer, CONFIG_STAGE_ID varchar(100),
    ROUTING_ID varchar(100), CONFIG_ASSOCIATION_OBJECT_TYPE varchar(50), FIELD_NAME_STRING_XML text, CONNECTED_USER_ID varchar(100),
    EXTERNAL_EMAIL_ID varchar(400), SL_NO varchar(50), ACTION_ID integer, LOGINFO_ID integer, REPLIED_ON timestamp NOT NULL DEFAULT getdate());
CREATE TABLE IF NOT EXISTS PM_MAIL_REPLY_MAIL (REPLY_ID integer NOT NULL, MAIL_ID integer NOT NULL, EXECUTIONINFO_ID integer NOT NULL DEFAULT 0,
    PROCESS_INSTANCE_ID varchar(100), RUN_ID integer NOT NULL DEFAULT 0, PROCESS_ID integer NOT NULL DEFAULT 0, MAIL_MODE integer NOT NULL DEFAULT 0,
    STAGE_ID integer NOT NULL DEFAULT 0, RECIPIENT_USERID varchar(100), REGISTRATION_TOKEN varchar(100), MAIL_CONTENT text, MAIL_SUBJECT varchar(1000),
    FROM_USER varchar(400), MAIL_TO varchar(100), MAIL_CC varchar(1000), MAIL_BCC varchar(1000), APPROVER integer NOT NULL DEFAULT 0, PROC_NAME varchar(200),
    FIELD_NAME varchar(200), FIELD_NAME_TL varchar(400));
-- CMailReplyDA.getMailReplyPostInfo: records a reply to action {i_action_id} and gives cursor 1 the action's mail settings, cursor 2 the
-- reply, cursor 3 the mails it passes on to the action's performers (each with a new mail id and registration token).
CREATE OR REPLACE FUNCTION pr_wr_post_mail_reply(i_process_instance_id text, i_stage_id integer, i_config_stage_id text, i_routing_id text,
    i_config_association_object_type text, i_field_name_string_xml text, i_connected_user_id text, i_external_email_id text, i_sl_no text,
    i_action_id integer, i_loginfo_id integer) RETURNS SETOF refcursor AS $$
DECLARE v_reply_id integer; v_mail_id integer; r record;
    c_config refcursor := 'mail_reply_config'; c_reply refcursor := 'mail_reply'; c_mails refcursor := 'mail_reply_mails';
BEGIN
    INSERT INTO PM_MAIL_REPLY (PROCESS_INSTANCE_ID, STAGE_ID, CONFIG_STAGE_ID, ROUTING_ID, CONFIG_ASSOCIATION_OBJECT_TYPE, FIELD_NAME_STRING_XML,
        CONNECTED_USER_ID, EXTERNAL_EMAIL_ID, SL_NO, ACTION_ID, LOGINFO_ID)
    VALUES (i_process_instance_id, i_stage_id, i_config_stage_id, i_routing_id, i_config_association_object_type, i_field_name_string_xml,
        NULLIF(i_connected_user_id, ''), i_external_email_id, i_sl_no, i_action_id, i_loginfo_id) RETURNING REPLY_ID INTO v_reply_id;
    FOR r IN SELECT P.*, coalesce(C.EXECUTIONINFO_ID, 0) AS EXECUTIONINFO_ID FROM PM_ACTION_PERFORMER P LEFT JOIN PM_ACTION_MAIL_CONFIG C ON C.ACTION_ID = P.ACTION_ID
             WHERE P.ACTION_ID = i_action_id ORDER BY P.RECIPIENT_USERID LOOP
        -- a mail id as CMail.GetNextId makes it: the server id, 0, the counter before its rise
        UPDATE CONFIG_MAIL SET NEXT_MAIL_ID = NEXT_MAIL_ID + 1 RETURNING NEXT_MAIL_ID - 1 INTO v_mail_id;
        v_mail_id := ((SELECT NATIVE_SERVER_ID FROM SYS_CONFIG LIMIT 1)::text || '0' || v_mail_id::text)::integer;
        INSERT INTO PM_MAIL_REPLY_MAIL (REPLY_ID, MAIL_ID, EXECUTIONINFO_ID, PROCESS_INSTANCE_ID, RUN_ID, PROCESS_ID, MAIL_MODE, STAGE_ID, RECIPIENT_USERID,
            REGISTRATION_TOKEN, MAIL_CONTENT, MAIL_SUBJECT, FROM_USER, MAIL_TO, APPROVER, PROC_NAME, FIELD_NAME, FIELD_NAME_TL)
        VALUES (v_reply_id, v_mail_id, r.EXECUTIONINFO_ID, i_process_instance_id, r.RUN_ID, r.PROCESS_ID, r.MAIL_MODE, i_stage_id, r.RECIPIENT_USERID,
            md5(v_reply_id::text || '.' || v_mail_id::text || clock_timestamp()::text), i_field_name_string_xml,
            'Reply from ' || coalesce(i_external_email_id, '') || ' on ' || coalesce(i_process_instance_id, ''), coalesce(i_external_email_id, ''),
            r.RECIPIENT_USERID, r.APPROVER, r.PROC_NAME, r.FIELD_NAME, r.FIELD_NAME_TL);
    END LOOP;
    OPEN c_config FOR SELECT C.EXECUTIONINFO_ID, C.INTERNAL_REPLY, C.EXTERNAL_MAIL, C.ADDITIONAL_SENDER_NAME, C.ADDITIONAL_SENDER_MAIL_ID, C.BATCH_OUT_HANDLER,
        C.OBJECT_CAPTION_VARIABLE_NAME, C.SENDER_NAME_VAR, C.SENDER_MAIL_ID_VAR, C.SENDER_MAIL_ID_VAR2, C.OBJECT_PROOF_ID, C.ACTION_PROOF_ID, C.PDF_BANK_ID
        FROM PM_ACTION_MAIL_CONFIG C WHERE C.ACTION_ID = i_action_id;
    RETURN NEXT c_config;
    OPEN c_reply FOR SELECT * FROM PM_MAIL_REPLY WHERE REPLY_ID = v_reply_id;
    RETURN NEXT c_reply;
    OPEN c_mails FOR SELECT M.EXECUTIONINFO_ID, M.FIELD_NAME, M.FIELD_NAME_TL, M.PROCESS_INSTANCE_ID, M.RUN_ID, M.PROCESS_ID, M.MAIL_MODE, M.STAGE_ID,
        M.RECIPIENT_USERID, M.REGISTRATION_TOKEN, M.MAIL_CONTENT, M.MAIL_SUBJECT, M.FROM_USER, M.MAIL_TO, M.MAIL_CC, M.MAIL_BCC, M.MAIL_ID::text AS MAIL_ID,
        M.APPROVER, M.PROC_NAME FROM PM_MAIL_REPLY_MAIL M WHERE M.REPLY_ID = v_reply_id ORDER BY M.MAIL_ID;
    RETURN NEXT c_mails;
END $$ LANGUAGE plpgsql;
-- CMailReplyDA (pr_wr_insert_ext_mail_reply): a mail a reply passes on goes into the mailbox of its performer (read by GetMailList).
CREATE OR REPLACE FUNCTION pr_wr_insert_ext_mail_reply(i_process_instance_id text, i_run_id integer, i_process_id integer, i_mail_mode integer,
    i_stage_id integer, i_recipient_userid text, i_registration_token text, i_mail_content text, i_mail_subject text, i_from_user text, i_mail_to text,
    i_mail_cc text, i_mail_bcc text, i_mail_id text, i_approver integer, i_config_stage_id text, i_routing_id text, i_proc_name text, i_action_id integer,
    i_loginfo_id integer) RETURNS integer AS $$
BEGIN
    INSERT INTO MAIL_BOX (MAIL_ID, MAIL_FROM, SUBJECT, MESSAGE, PROCESS_ID, STAGE_ID, RUN_ID)
    VALUES (i_mail_id::integer, i_from_user, i_mail_subject, i_mail_content, i_process_id, i_stage_id, i_run_id);
    INSERT INTO MAIL_RECIPIENTS (MAIL_ID, MAIL_TO, FOLDER_ID, MAIL_MODE) VALUES (i_mail_id::integer, i_mail_to, 1, i_mail_mode);
    RETURN 1;
END $$ LANGUAGE plpgsql;
-- GetMeetingMails (CMeeting.GetMeetingMail): a meeting's deliverables (CMeeting.CreateMeeting writes them), its external users as
-- CMeeting.CreateMeeting writes them, and the mail texts of the meeting operations (APPLICATION_CONFIGURATION #1: the operation's
-- mail; MEETING #8@CMeeting.GetMeetingMail: its reply to external users, CONFIG_OPERATION Meeting.ConfigOperations.REPLY_MINUTES).
CREATE TABLE IF NOT EXISTS MEETING_DELIVERABLES (MEETING_ID integer NOT NULL, OBJECT_ID integer, OBJECT_TYPE integer, OBJECT_REV_NO integer, REMARKS varchar(4000));
ALTER TABLE MEETING_EXT_USERS ADD COLUMN IF NOT EXISTS MEETING_EXT_USER_ID integer, ADD COLUMN IF NOT EXISTS USER_TYPE integer,
    ADD COLUMN IF NOT EXISTS CREATED_ON timestamp, ADD COLUMN IF NOT EXISTS CREATED_BY varchar(100);
CREATE TABLE IF NOT EXISTS MEETING_MAIL_CONFIG (OPERATION_ID integer NOT NULL, CONFIG_OPERATION integer, SUBJECT varchar(1000), MESSAGE text);
-- Hold/ResumeMinute (CMeeting.ValidateResumeMinutes/.ValidateCommentMinutes): the status history of minutes, who held or resumed them (ACTIONEE), when and why.
CREATE TABLE IF NOT EXISTS MEETING_MINUTES_STATUS_HISTORY (HISTORY_ID serial PRIMARY KEY, MINUTES_ID integer NOT NULL, ACTIONEE varchar(100),
    STATUS integer, ACTION_TAKEN_ON timestamp, ACTION_TAKEN varchar(4000));
-- The date format that ManageCommitmentPaymentTermDistribution names distributed payment terms with (empty: dd/MM/yyyy).
ALTER TABLE SYS_CONFIG ADD COLUMN IF NOT EXISTS CUSTOM_DATE_FORMAT_WITH_OUT_TIME varchar(50);
-- The code masters a project's document-control codes are chosen from: approval status codes, per customer and
-- active (ManageApprovalStatusCode, PMGMT #5; also read by documents, genealogy settings and rules), internal status codes
-- (ManageInternalStatusCode, COMM #39), approval requirement codes (ManageApprovalRequirementCode, COMMON_QUERIES #1; the
-- WBS reads APR_REQ_DESC) and the document link types' ids (CMaster numbers LINK_TYPE_ID; ManageDocLinkTypes checks them).
CREATE TABLE IF NOT EXISTS APPROV_STAT_MSTR (APP_STAT_CODE varchar(50) NOT NULL, DESCRIPTION varchar(4000), CUSTOMER varchar(255), ACTIVE integer NOT NULL DEFAULT 1);
CREATE TABLE IF NOT EXISTS INT_STAT_MSTR (INTR_STAT_CODE varchar(50) NOT NULL, DESCRIPTION varchar(4000));
CREATE TABLE IF NOT EXISTS APR_REQ_MSTR (APR_REQ_CODE varchar(50) NOT NULL, APR_REQ_DESC varchar(4000));
ALTER TABLE DOC_LINK_TYPES ADD COLUMN IF NOT EXISTS LINK_TYPE_ID integer;
-- ManageGroupWiseLCSForProject: the user groups a lifecycle status of a project is given to (GetGroupWiseLCSForProject reads them)
CREATE TABLE IF NOT EXISTS ORDER_LCS_GRP_LINK (ORDER_ID integer NOT NULL, GROUP_CODE integer NOT NULL, STATUS_CODE varchar(255) NOT NULL);
-- ManageCorrespondence: the caption of the group a correspondence is attached to a project under
ALTER TABLE ORDER_CORRESPONDENCE ADD COLUMN IF NOT EXISTS GROUP_CAPTION varchar(4000);
-- A genealogy setting may be linked to another (CGenealogy.InheritOrExtendGenealogySettings selects by either id).
ALTER TABLE CONFIG_MSTR ADD COLUMN IF NOT EXISTS LINK_CONFIG_ID integer;
-- ProcessNCR: who rectified an NCR and when, and which closure users closed it
ALTER TABLE NCR_HDR ADD COLUMN IF NOT EXISTS USER_ID integer, ADD COLUMN IF NOT EXISTS RECTIFICATION_STATUS integer,
    ADD COLUMN IF NOT EXISTS RECTIFICATION_REMARKS varchar(4000), ADD COLUMN IF NOT EXISTS RECTIFIED_BY integer, ADD COLUMN IF NOT EXISTS RECTIFIED_ON timestamp,
    ADD COLUMN IF NOT EXISTS ACTUAL_FINISH_DATE timestamp;
ALTER TABLE NCR_CLOSURE_USERS ADD COLUMN IF NOT EXISTS IS_CLOSED integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS CLOSED_ON timestamp;
-- UpdateNCR: an NCR's notification status, and images removed from an NCR but kept with its status changes
ALTER TABLE NCR_HDR ADD COLUMN IF NOT EXISTS NOTIFICATION_STATUS integer NOT NULL DEFAULT 0;
ALTER TABLE NCR_IMAGES ADD COLUMN IF NOT EXISTS IS_DELETED integer NOT NULL DEFAULT 0;
-- Snags: their images, documents, files, tasks and status changes (GetSnagDetails, ProcessSnag, RemoveSnag)
CREATE TABLE IF NOT EXISTS SNAG_IMAGES (SNAG_ID integer NOT NULL, FILE_ID integer NOT NULL, IMAGE_TYPE integer);
ALTER TABLE SNAG_IMAGES ADD COLUMN IF NOT EXISTS SNAG_PROCESS_ID integer, ADD COLUMN IF NOT EXISTS IS_DELETED integer NOT NULL DEFAULT 0;
CREATE TABLE IF NOT EXISTS SNAG_DOCS (SNAG_ID integer NOT NULL, IDOC_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS SNAG_FILES (SNAG_ID integer NOT NULL, FILE_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS SNAG_TASKS (SNAG_ID integer NOT NULL, TASK_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS SNAG_PROCESS_LOG (SNAG_PROCESS_ID integer PRIMARY KEY, SNAG_ID integer NOT NULL, USER_ID integer, SNAG_STATUS integer,
    SNAG_PREVIOUS_STATUS integer, COMMENTS varchar(4000), LOG_DATE timestamp, IS_ACTIVE varchar(1), RECTIFICATION_STATUS integer);
ALTER TABLE SNAG_HDR ADD COLUMN IF NOT EXISTS USER_ID integer, ADD COLUMN IF NOT EXISTS RECTIFICATION_STATUS integer,
    ADD COLUMN IF NOT EXISTS RECTIFICATION_REMARKS varchar(4000), ADD COLUMN IF NOT EXISTS RECTIFIED_BY integer, ADD COLUMN IF NOT EXISTS RECTIFIED_ON timestamp,
    ADD COLUMN IF NOT EXISTS ACTUAL_FINISH_DATE timestamp, ADD COLUMN IF NOT EXISTS NOTIFICATION_STATUS integer NOT NULL DEFAULT 0;
ALTER TABLE SNAG_CLOSURE_USERS ADD COLUMN IF NOT EXISTS IS_CLOSED integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS CLOSED_ON timestamp;
-- Risks of a register (CRiskManagement.CreateRisk, UpdateRisk, GetRiskDetails)
ALTER TABLE RISK_REGISTER_DTL ADD COLUMN IF NOT EXISTS RISK_NUMBER varchar(100), ADD COLUMN IF NOT EXISTS RISK_NAME varchar(400),
    ADD COLUMN IF NOT EXISTS RISK_DESC varchar(4000), ADD COLUMN IF NOT EXISTS RISK_SOURCE_ID integer, ADD COLUMN IF NOT EXISTS RISK_DUE_DATE timestamp,
    ADD COLUMN IF NOT EXISTS RISK_REMARKS varchar(4000), ADD COLUMN IF NOT EXISTS RISK_APPROACH integer, ADD COLUMN IF NOT EXISTS RISK_OWNER integer,
    ADD COLUMN IF NOT EXISTS RISK_STATUS integer, ADD COLUMN IF NOT EXISTS SL_NO integer,
    ADD COLUMN IF NOT EXISTS WORST_PROBABILITY_VALUE numeric(18,4), ADD COLUMN IF NOT EXISTS NET_PROBABILITY_VALUE numeric(18,4), ADD COLUMN IF NOT EXISTS FUTURE_PROBABILITY_VALUE numeric(18,4),
    ADD COLUMN IF NOT EXISTS WORST_CONSEQUENCE_VALUE varchar(400), ADD COLUMN IF NOT EXISTS NET_CONSEQUENCE_VALUE varchar(400), ADD COLUMN IF NOT EXISTS FUTURE_CONSEQUENCE_VALUE varchar(400),
    ADD COLUMN IF NOT EXISTS WORST_SCORE_VALUE varchar(400), ADD COLUMN IF NOT EXISTS NET_SCORE_VALUE varchar(400), ADD COLUMN IF NOT EXISTS FUTURE_SCORE_VALUE varchar(400),
    ADD COLUMN IF NOT EXISTS CREATED_BY integer, ADD COLUMN IF NOT EXISTS CREATED_ON timestamp, ADD COLUMN IF NOT EXISTS LAST_EDITED_BY integer, ADD COLUMN IF NOT EXISTS LAST_EDITED_ON timestamp;
-- A risk's cause and consequence analysis, objects, actions (actionees, users notified) and responses
CREATE TABLE IF NOT EXISTS RISK_CAUSE_ANALYSIS (RISK_CAUSE_ANALYSIS_ID integer PRIMARY KEY, RISK_ID integer NOT NULL, RISK_CAUSE_ID integer, CAUSE_ANALYSIS_COMMENTS varchar(4000));
ALTER TABLE RISK_CONSEQUENCE_ANALYSIS ADD COLUMN IF NOT EXISTS RISK_CONSEQUENCE_ANALYSIS_ID integer, ADD COLUMN IF NOT EXISTS CONSEQUENCE_ANALYSIS_COMMENTS varchar(4000),
    ADD COLUMN IF NOT EXISTS WORST_CONSEQUENCE_VALUE varchar(400), ADD COLUMN IF NOT EXISTS NET_CONSEQUENCE_VALUE varchar(400), ADD COLUMN IF NOT EXISTS FUTURE_CONSEQUENCE_VALUE varchar(400);
CREATE TABLE IF NOT EXISTS RISK_OBJECTS (RISK_ID integer NOT NULL, OBJECT_ID integer, OBJECT_TYPE integer);
CREATE TABLE IF NOT EXISTS RISK_ACTION (RISK_ACTION_ID integer PRIMARY KEY, RISK_ID integer NOT NULL, RISK_ACTION_NAME varchar(400), RISK_ACTION_DESC varchar(4000),
    RISK_ACTION_COMMENTS varchar(4000), RISK_ACTION_DUE_DATE timestamp, RISK_ACTION_MODE integer, RISK_ACTION_PRIORITY integer, RISK_ACTION_RESPONSE varchar(4000),
    RISK_ACTION_STATUS integer, CREATED_BY integer, CREATED_ON timestamp, LAST_EDITED_BY integer, LAST_EDITED_ON timestamp);
CREATE TABLE IF NOT EXISTS RISK_ACTIONEE (RISK_ACTION_ID integer NOT NULL, ACTIONEE integer NOT NULL);
CREATE TABLE IF NOT EXISTS RISK_ACTION_NOTIFICATION (RISK_ACTION_ID integer NOT NULL, NOTIFY_USER_ID integer NOT NULL, NOTIFICATION_TYPE integer);
CREATE TABLE IF NOT EXISTS RISK_REGISTER_RESPONSE_DTL (RISK_REGISTER_RESPONSE_ID integer PRIMARY KEY, RISK_ID integer NOT NULL, RISK_RESPONSE varchar(4000), RISK_STATUS integer,
    CLOSED_BY integer, CLOSED_ON timestamp, CREATED_ON timestamp, LAST_EDITED_ON timestamp);
ALTER TABLE RISK_ACTIONEE ADD COLUMN IF NOT EXISTS RISK_ACTIONEE_STATUS integer;
-- Files being uploaded for an object (CDocument.UpdateUploadDetails writes them; a transmittal is not released while one is in process)
CREATE TABLE IF NOT EXISTS UPLOAD_DETAILS (FILE_UPLOAD_ID integer, OBJECT_ID integer, OBJECT_TYPE integer, STATUS integer, LOGIN_NAME varchar(100),
    FILE_NAME varchar(1000), ORIGINAL_F_NAME varchar(1000), SERVER_ID integer, UPLOADED_ON timestamp);
-- Whether documents are shown only to the users they are visible to (MakeQueryCreation of CSearch reads it; 0 off)
ALTER TABLE SYS_CONFIG ADD COLUMN IF NOT EXISTS RESTRICT_DOC_VISIBLITY_TO_USER integer NOT NULL DEFAULT 0;
-- ValidateRelease: who holds a transmittal locked, and the type of a lifecycle state (read with the transmittal header as
-- LCS_TYPE; ValidateTransmittalProperties and ValidateTransmittalDocs name it STATUS_TYPE)
ALTER TABLE TRANSMITTAL_MST ADD COLUMN IF NOT EXISTS LOCKED_BY varchar(100);
ALTER TABLE LIFECYCLE_STATUS_MASTER ADD COLUMN IF NOT EXISTS STATUS_TYPE integer;
-- Who submitted a submittal and when (SubmitSubmittal writes them; the submittal workspace reads them)
ALTER TABLE SUBMITTAL_MST ADD COLUMN IF NOT EXISTS SUBMITTED_BY varchar(100), ADD COLUMN IF NOT EXISTS SUBMITTED_ON timestamp;
-- A submittal's file rows as AttachSubmittalFiles writes them and RemoveSubmittal reads them
ALTER TABLE SUBMITTAL_DET ADD COLUMN IF NOT EXISTS SUBMITTAL_FILE_ID integer, ADD COLUMN IF NOT EXISTS UPLOADED_BY varchar(100), ADD COLUMN IF NOT EXISTS UPLOADED_ON timestamp;
-- DeleteDocument (DocTransformationBank #36 and following): a deleted document, its revisions, versions and the rows
-- that hang on it are marked deleted (IS_DELETED 1), with who deleted it and when; the tables the batch names beside them.
ALTER TABLE DOC_INFO ADD COLUMN IF NOT EXISTS IS_DELETED integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS DELETED_BY integer, ADD COLUMN IF NOT EXISTS DELETED_ON timestamp;
ALTER TABLE DOC_INFO_REV ADD COLUMN IF NOT EXISTS IS_DELETED integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS DELETED_BY integer, ADD COLUMN IF NOT EXISTS DELETED_ON timestamp;
ALTER TABLE DOC_INFO_VER ADD COLUMN IF NOT EXISTS IS_DELETED integer NOT NULL DEFAULT 0;
ALTER TABLE DOC_CORRESPONDENCE ADD COLUMN IF NOT EXISTS IS_DELETED integer NOT NULL DEFAULT 0;
ALTER TABLE DOC_OPERATION_LOG ADD COLUMN IF NOT EXISTS IS_DELETED integer NOT NULL DEFAULT 0;
ALTER TABLE TRANS_DOC_DET ADD COLUMN IF NOT EXISTS IS_DELETED integer NOT NULL DEFAULT 0;
ALTER TABLE TRANSMITTAL_MST ADD COLUMN IF NOT EXISTS IS_DELETED integer NOT NULL DEFAULT 0;
ALTER TABLE DOC_INFO_LINKS ADD COLUMN IF NOT EXISTS IS_DELETED integer NOT NULL DEFAULT 0;
ALTER TABLE DOCUMENT_COMMENTING ADD COLUMN IF NOT EXISTS IS_DELETED integer NOT NULL DEFAULT 0;
ALTER TABLE DOC_LCS_HISTORY ADD COLUMN IF NOT EXISTS IS_DELETED integer NOT NULL DEFAULT 0;
CREATE TABLE IF NOT EXISTS DOC_DXML (IDOC_ID integer NOT NULL, INT_REV_NO integer, IS_DELETED integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS DOC_INFO_ROM (IDOC_ID integer NOT NULL, INT_REV_NO integer, IS_DELETED integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS DOC_MARKUP_FILES (IDOC_ID integer NOT NULL, INT_REV_NO integer, FILE_ID integer, IS_DELETED integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS DOC_DISTRIBUTION (IDOC_ID integer NOT NULL, INT_REV_NO integer, IS_DELETED integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS DOC_REVIEW (IDOC_ID integer NOT NULL, INT_REV_NO integer, IS_DELETED integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS DOC_SUBSCRIPTIONS (IDOC_ID integer NOT NULL, USER_ID integer, IS_DELETED integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS DOC_FAVOURITES (IDOC_ID integer NOT NULL, USER_ID integer, IS_DELETED integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS DOC_ATTRIBUTES (IDOC_ID integer NOT NULL, INT_REV_NO integer, IS_DELETED integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS DOC_TAGS (IDOC_ID integer NOT NULL, TAG varchar(400), IS_DELETED integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS DOC_NOTES (IDOC_ID integer NOT NULL, NOTES text, IS_DELETED integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS DOC_LATEST_INFO (IDOC_ID integer NOT NULL, INT_REV_NO integer, IS_DELETED integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS BUNDLE_DOC_DET (BUNDLE_ID integer, IDOC_ID integer NOT NULL, IS_DELETED integer NOT NULL DEFAULT 0);
-- The custom property rows of documents (GetCustomObjectTableName: a document, object type 0), as those of projects.
CREATE TABLE IF NOT EXISTS CUSTOM_DOC_CHAR_DETAILS (OBJECT_ID integer NOT NULL, INT_REV_NO integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS CUSTOM_DOC_CHAR_DETAILS_REV (OBJECT_ID integer NOT NULL, INT_REV_NO integer NOT NULL DEFAULT 0);
-- DeleteDocument removes its files through DeleteFile (FILE #2/#3, Document #6@CDocument.DeleteFile): who deleted a file and
-- when, the recycle bin a deleted file is recorded in, the rows of FILE_INDEX_DEL_DTL, and whether files are deleted for good.
ALTER TABLE FILE_INDEX ADD COLUMN IF NOT EXISTS DELETED_BY integer, ADD COLUMN IF NOT EXISTS DELETED_ON timestamp;
CREATE TABLE IF NOT EXISTS FILE_RECYCLE_BIN (FILE_ID integer NOT NULL, SERVER_ID integer, MOVED_ON timestamp);
CREATE TABLE IF NOT EXISTS FILE_INDEX_DEL_DTL (FILE_ID integer NOT NULL, OBJECT_ID integer, OBJECT_TYPE integer, REMARKS varchar(2000), INT_REV_NO integer, VERSION_NO integer);
ALTER TABLE SYS_CONFIG ADD COLUMN IF NOT EXISTS PERMENANT_DELETE_DOCUMENT integer NOT NULL DEFAULT 0;
-- Obsolete and Revoke: who made a document obsolete or revoked it, when and why, and the status it had when made obsolete.
ALTER TABLE DOC_INFO ADD COLUMN IF NOT EXISTS OBSOLETE_COMMENTS varchar(2000), ADD COLUMN IF NOT EXISTS OBSOLETE_BY varchar(100), ADD COLUMN IF NOT EXISTS OBSOLETE_ON timestamp,
    ADD COLUMN IF NOT EXISTS REVOKE_COMMENTS varchar(2000), ADD COLUMN IF NOT EXISTS REVOKED_BY varchar(100), ADD COLUMN IF NOT EXISTS REVOKED_ON timestamp,
    ADD COLUMN IF NOT EXISTS STATUS_ON_OBSOLETE integer NOT NULL DEFAULT 0;
ALTER TABLE DOC_INFO_REV ADD COLUMN IF NOT EXISTS OBSOLETE_COMMENTS varchar(2000), ADD COLUMN IF NOT EXISTS OBSOLETE_BY varchar(100), ADD COLUMN IF NOT EXISTS OBSOLETE_ON timestamp,
    ADD COLUMN IF NOT EXISTS REVOKE_COMMENTS varchar(2000), ADD COLUMN IF NOT EXISTS REVOKED_BY varchar(100), ADD COLUMN IF NOT EXISTS REVOKED_ON timestamp,
    ADD COLUMN IF NOT EXISTS STATUS_ON_OBSOLETE integer NOT NULL DEFAULT 0;
-- GetRevisionInfo (and ValidateGetRevisionInfo): a life-cycle status is known by its id and says whether it uses the external revision series.
ALTER TABLE LIFECYCLE_STATUS_MASTER ADD COLUMN IF NOT EXISTS STATUS_ID integer, ADD COLUMN IF NOT EXISTS USE_EXT_REV_SERIES integer NOT NULL DEFAULT 0;
-- Release: whether a life-cycle status keeps a transmittal from overriding the revision of the documents it releases (CTransmittal.Release).
ALTER TABLE LIFECYCLE_STATUS_MASTER ADD COLUMN IF NOT EXISTS RESTRICT_OVERRIDING_ON_TRANSMITTAL integer;
-- IssueDocument: who issued (released) a document and when.
ALTER TABLE DOC_INFO ADD COLUMN IF NOT EXISTS RELEASED_BY varchar(100), ADD COLUMN IF NOT EXISTS RELEASED_ON timestamp;
ALTER TABLE DOC_INFO_REV ADD COLUMN IF NOT EXISTS RELEASED_BY varchar(100), ADD COLUMN IF NOT EXISTS RELEASED_ON timestamp;
-- The threads correspondences are linked into (LinkCorrespondence writes them; GetCorrespondenceHierarchy, Document #217 and
-- following, reads them): a correspondence, the one it replies to (-1 for the first of a thread), the thread's first correspondence and caption,
-- the object the thread belongs to, and who linked the reply when.
CREATE TABLE IF NOT EXISTS DOC_CORRESPONDENCE_DET (CORR_ID integer NOT NULL, PARENT_CORR_ID integer, GROUP_CORR_ID integer, GROUP_CAPTION varchar(400),
    OBJECT_TYPE integer, OBJECT_ID integer, REPLIED_BY varchar(100), REPLIED_ON timestamp);
-- LinkCorrespondence: the numbers of the documents a correspondence replies to.
ALTER TABLE DOC_CORRESPONDENCE ADD COLUMN IF NOT EXISTS PARENT_CORRESPONDENCE_REF_NUMBERS varchar(1024);
-- ManageCorrespondenceReadStatus and HideReplyPending: when a recipient read a correspondence, and whether its pending reply is hidden for the recipient.
ALTER TABLE CORRESPONDENCE_RECIPIENTS ADD COLUMN IF NOT EXISTS READ_ON timestamp, ADD COLUMN IF NOT EXISTS HIDE_REPLY_PENDING integer NOT NULL DEFAULT 0;
-- Delegations (CDelegation): who cancelled one that had started, the objects (projects, OBJECT_TYPE 5) one is limited to, the items
-- a user may delegate (DELEGATION_ITEM_ID 1: every item), whether users other than the administrator may delegate, the id counter.
ALTER TABLE DELEGATION_REQUEST ADD COLUMN IF NOT EXISTS CANCELLED_BY integer, ADD COLUMN IF NOT EXISTS CANCELLED_ON timestamp;
CREATE TABLE IF NOT EXISTS DELEGATION_FILTER_OBJECTS (DELEGATION_ID integer NOT NULL, OBJECT_TYPE integer NOT NULL, OBJECT_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS DELEGATION_ITEMS (DELEGATION_ITEM_ID integer PRIMARY KEY, DELEGATION_ITEM_DESC varchar(200) NOT NULL);
ALTER TABLE SYS_CONFIG ADD COLUMN IF NOT EXISTS CAN_NON_ADMIN_DELEGATE integer NOT NULL DEFAULT 0;
ALTER TABLE COUNTERS_MASTER ADD COLUMN IF NOT EXISTS NEXT_DELEGATION_ID integer NOT NULL DEFAULT 1;

ALTER TABLE WBS_DETAILS ADD COLUMN IF NOT EXISTS WBS_CODE_COUNTER integer;
-- Bids: a vendor's acceptance of the invitation (AcceptTender) and the bid headers it makes (CreateBid), one per
-- tender vendor and revision, with the bidding session it belongs to.
ALTER TABLE TENDER_VENDORS ADD COLUMN IF NOT EXISTS INVITATION_ACCEPTED_ON timestamp;
CREATE TABLE IF NOT EXISTS TENDER_BID_HDR (BID_ID integer NOT NULL, BID_INT_REV_NO integer NOT NULL DEFAULT 1, TENDER_VENDOR_ID integer NOT NULL);
ALTER TABLE TENDER_BID_HDR ADD COLUMN IF NOT EXISTS TENDER_INT_REV_NO integer, ADD COLUMN IF NOT EXISTS SESSION_ID integer, ADD COLUMN IF NOT EXISTS CREATED_BY integer,
    ADD COLUMN IF NOT EXISTS CREATED_ON timestamp, ADD COLUMN IF NOT EXISTS LAST_EDITED_BY integer, ADD COLUMN IF NOT EXISTS LAST_EDITED_ON timestamp;
-- The bid room of a reverse auction (CTender.EnterBidRoom): who is in the room of a live tender, and since when.
CREATE TABLE IF NOT EXISTS TENDER_BID_PARTICIPANTS (BID_PARTICIPANT_ID integer PRIMARY KEY, TENDER_ID integer NOT NULL, LOGIN_ID integer, USER_ID integer, LIVE_ON timestamp);
-- The bidding session a reverse auction was closed in (CTender.AutoCloseBid).
ALTER TABLE TENDER_DTL ADD COLUMN IF NOT EXISTS SESSION_ID integer;
-- Who opened the bids of a tender and when (CTender.GetTenderComparisonDetails).
ALTER TABLE TENDER_DTL ADD COLUMN IF NOT EXISTS BID_OPENED_BY integer, ADD COLUMN IF NOT EXISTS BID_OPENED_ON timestamp;
-- When the bid evaluators' one-time passwords of a tender were made (GenerateBidEvaluatorsOTP; ReviseTender clears it).
ALTER TABLE TENDER_DTL ADD COLUMN IF NOT EXISTS BID_EVAL_OTP_GENERATED_ON timestamp;
-- Who obsoleted a tender and when (ObsoleteTender, CConstants OBSOLETED_BY/OBSOLETED_ON, TENDER #1001).
ALTER TABLE TENDER_DTL ADD COLUMN IF NOT EXISTS OBSOLETED_BY integer, ADD COLUMN IF NOT EXISTS OBSOLETED_ON timestamp;
-- Whether a vendor may still edit a submitted bid (CTender.ValidateUpdateBid reads it; 0 refuses, empty allows).
ALTER TABLE SYS_CONFIG ADD COLUMN IF NOT EXISTS CAN_EDIT_IN_SUBMITTED_STATUS integer;
-- The end of the next bidding session of a reverse auction when the last one was challenged (CTender.UpdateSessionStatus).
ALTER TABLE TENDER_DTL ADD COLUMN IF NOT EXISTS NEXT_BID_END_DATE timestamp;
-- The PDF server licence (ValidatePdfGenerationLicence reads its mode and expiry date, stored encrypted). None ships.
CREATE TABLE IF NOT EXISTS PDF_SERVER_LICENSE (PDF_SERVER_LICENSE_MODE varchar(500), LICENSE_EXPIRY_DATE varchar(500));
-- A server whose drive check-out list (Checkout.xml) is to be written again (ManageWrenchDriveCheckOutXml).
ALTER TABLE SERVER_MST ADD COLUMN IF NOT EXISTS DOC_DIRTY integer NOT NULL DEFAULT 0;
ALTER TABLE SERVER_MST ADD COLUMN IF NOT EXISTS CONTENT_SEARCH_MODE integer, ADD COLUMN IF NOT EXISTS DT_SEARCH_APP_PATH varchar(1000),
    ADD COLUMN IF NOT EXISTS DT_SEARCH_INDEX_REPOSITORY varchar(1000);   -- CSearch ContentSearch (ADMINISTRATION #15): 0 or none reads the vault's files, 1 the dtSearch index
-- The operation logs of risk registers and risks as CUtility.LogOperation writes them (ObjectType.RiskRegister/Risks).
CREATE TABLE IF NOT EXISTS RISK_REGISTER_OPERATION_LOG (OPERATION_LOG_ID integer PRIMARY KEY, RISK_REGISTER_ID integer, INT_REV_NO integer, OPERATION_TYPE integer, OBJECT_ID integer, OBJECT_TYPE integer,
    LOG_DESCRIPTION varchar(4000), USER_ID integer, LOG_TIME timestamp, IP_ADDRESS varchar(100));
CREATE TABLE IF NOT EXISTS RISK_REGISTER_OPERATION_LOG_DTL (OPERATION_LOG_ID integer NOT NULL, PROPERTY_ID integer, ACTION_ID integer, NEW_VALUE varchar(4000), OLD_VALUE varchar(4000));
CREATE TABLE IF NOT EXISTS RISK_OPERATION_LOG (OPERATION_LOG_ID integer PRIMARY KEY, RISK_ID integer, INT_REV_NO integer, OPERATION_TYPE integer, OBJECT_ID integer, OBJECT_TYPE integer,
    LOG_DESCRIPTION varchar(4000), USER_ID integer, LOG_TIME timestamp, IP_ADDRESS varchar(100));
CREATE TABLE IF NOT EXISTS RISK_OPERATION_LOG_DTL (OPERATION_LOG_ID integer NOT NULL, PROPERTY_ID integer, ACTION_ID integer, NEW_VALUE varchar(4000), OLD_VALUE varchar(4000));
-- ManageCorrespondenceFollowUp: the follow-up status of a correspondence and who changed it last.
ALTER TABLE DOC_CORRESPONDENCE ADD COLUMN IF NOT EXISTS FOLLOWUP_STATUS integer, ADD COLUMN IF NOT EXISTS LAST_EDITED_BY varchar(100), ADD COLUMN IF NOT EXISTS LAST_EDITED_ON timestamp;
-- ManageTransmitalQueue: a queue entry of a task or document for the next routing step of its workflow.
ALTER TABLE TRANS_QUEUE ADD COLUMN IF NOT EXISTS LOGIN_NAME varchar(100), ADD COLUMN IF NOT EXISTS OBJECT_ID integer, ADD COLUMN IF NOT EXISTS OBJECT_TYPE varchar(100),
    ADD COLUMN IF NOT EXISTS ROUTING_ID integer, ADD COLUMN IF NOT EXISTS ROUTING_SUB_ID integer, ADD COLUMN IF NOT EXISTS NEXT_ROUTING_ID integer, ADD COLUMN IF NOT EXISTS NEXT_ROUTING_SUB_ID integer,
    ADD COLUMN IF NOT EXISTS CREATED_DATE timestamp, ADD COLUMN IF NOT EXISTS GUIDED_UNGUIDED integer, ADD COLUMN IF NOT EXISTS RUN_ID integer, ADD COLUMN IF NOT EXISTS NEXT_STAGE_USER_COUNT integer,
    ADD COLUMN IF NOT EXISTS REQUEST text;
-- A task issued with its documents (IssueTask): who issued it, when, and whether it needs a revision
ALTER TABLE WBS_DETAILS ADD COLUMN IF NOT EXISTS REVISION_REQUIRED varchar(50), ADD COLUMN IF NOT EXISTS RELEASED_BY varchar(100), ADD COLUMN IF NOT EXISTS RELEASED_ON timestamp;
-- The BOM view links of a task (ValidateSend, WORKFLOW #6@CWorkflow.ValidateSend): a document it references at a revision.
CREATE TABLE IF NOT EXISTS TASK_BOM_VIEW_LINK (TASK_ID integer NOT NULL, REF_IDOC_ID integer NOT NULL, REF_USER_REV_NO_VALUE varchar(50));
-- RUN_ROUTE (CWorkflow.ProcessRoute): a routing closed, the operation its users took on it, and whether force-closed entries show.
ALTER TABLE WF_RUN_STAGE_STATUS ADD COLUMN IF NOT EXISTS CLOSED_ON timestamp, ADD COLUMN IF NOT EXISTS REDIRECTED_BY varchar(100), ADD COLUMN IF NOT EXISTS REDIRECTED_ON timestamp;
ALTER TABLE WF_RUN_ROUTING_HISTORY ADD COLUMN IF NOT EXISTS OPERATION_ID integer, ADD COLUMN IF NOT EXISTS OPERATION_ON timestamp, ADD COLUMN IF NOT EXISTS PERCENT_USER_COMPLETED numeric(18,2),
    ADD COLUMN IF NOT EXISTS RECEIVERS_COMMENTS_ID integer, ADD COLUMN IF NOT EXISTS RESPONSE_ID integer, ADD COLUMN IF NOT EXISTS CLOSED_ON timestamp, ADD COLUMN IF NOT EXISTS BATCH_DELEGATION_ID integer,
    ADD COLUMN IF NOT EXISTS FROM_ROUTING_ID integer, ADD COLUMN IF NOT EXISTS FROM_ROUTING_SUB_ID integer;
-- RUN_UPDATE_ROUTING_DETAILS (CWorkflow.ProcessUpdateRoutingDetails): a routing entry's note on its user's percentage, one of the entry's columns CWorkflow.GetSchemaDelegation lists as editable.
ALTER TABLE WF_RUN_ROUTING_HISTORY ADD COLUMN IF NOT EXISTS USER_PERCENT_DESC varchar(4000);
ALTER TABLE SYS_CONFIG ADD COLUMN IF NOT EXISTS SHOW_FC_WF_ENTRY integer NOT NULL DEFAULT 0;
ALTER TABLE DP_LEVEL_DOC ADD COLUMN IF NOT EXISTS FORCE_CLOSE_CC_STAGE_EXIT integer NOT NULL DEFAULT 0;
ALTER TABLE DP_LEVEL_TASK ADD COLUMN IF NOT EXISTS FORCE_CLOSE_CC_STAGE_EXIT integer NOT NULL DEFAULT 0;
ALTER TABLE WF_RUN ADD COLUMN IF NOT EXISTS ROUTING_ID integer;
-- RUN_ROUTE (IsTransmittalAvailableInStage): the workflow routing a transmittal is sent in.
ALTER TABLE TRANSMITTAL_MST ADD COLUMN IF NOT EXISTS RUN_ID integer, ADD COLUMN IF NOT EXISTS ROUTING_ID integer;
-- Document change notices (CWorkflow.ValidateCustomProperties names DCN_MST, CDocument.GetRevisionInfoBulkObsoleted DCN_OBJECTS) as GetUsageInformation reads them (Document #91)
CREATE TABLE IF NOT EXISTS DCN_MST (DCN_ID integer PRIMARY KEY, DCN_REF_NO varchar(200), STATUS integer);
CREATE TABLE IF NOT EXISTS DCN_OBJECTS (DCN_ID integer NOT NULL, OBJECT_ID integer NOT NULL, OBJECT_TYPE integer NOT NULL DEFAULT 0, INT_REV_NO integer);
-- NotifySnag (CDefectManagement.NotifySnag): when a closed or cancelled snag was notified
ALTER TABLE SNAG_HDR ADD COLUMN IF NOT EXISTS NOTIFICATION_SENT_ON timestamp;
-- NotifyIssue (CDefectManagement.NotifyIssue): when an issue was notified
ALTER TABLE ISSUE_HDR ADD COLUMN IF NOT EXISTS NOTIFICATION_SENT_ON timestamp;
-- ManageLifecycle: the check lists, their failure causes and movements, and the control lists of a project's lifecycle status (removed with it)
CREATE TABLE IF NOT EXISTS ORDER_LCS_CHKLIST (ORDER_ID integer NOT NULL, STATUS_CODE varchar(255) NOT NULL);
CREATE TABLE IF NOT EXISTS ORDER_LCS_CHKLIST_FAILED_CAUSE (ORDER_ID integer NOT NULL, STATUS_CODE varchar(255) NOT NULL);
CREATE TABLE IF NOT EXISTS ORDER_LCS_CHKLIST_MVMNT (ORDER_ID integer NOT NULL, STATUS_CODE varchar(255) NOT NULL);
CREATE TABLE IF NOT EXISTS ORDER_LCS_CNTRL_LIST (ORDER_ID integer NOT NULL, STATUS_CODE varchar(255) NOT NULL);
-- SearchDocument: whether a user with project security sees documents outside projects (COMMON #30063@CDocument.BulkCopyFile)
ALTER TABLE USER_MSTR ADD COLUMN IF NOT EXISTS SHOW_PROJ_INDEPENDENT_DOCS integer NOT NULL DEFAULT 0;
-- LogSearch: the criteria of a log search of each searchable object (WRENCH_WEBUI #17@CSearch.GetSearchCriteria)
CREATE TABLE IF NOT EXISTS LOG_SEARCH_CRITERIA (LOG_SEARCH_CRITERIA_ID integer PRIMARY KEY, SEARCHABLE_OBJECT integer NOT NULL, SL_NO integer,
    CRITERIA_FIELD_NAME varchar(100), CRITERIA_NAME varchar(200), CRITERIA_DATA_TYPE integer, CRITERIA_FIELD_SIZE integer);
-- ReviseTask (CWorkBreakdownStructure.ProcessReviseTask, PRSchedule #3002-#3029): a task and its details as they stood before each revision
CREATE TABLE IF NOT EXISTS WBS_DETAILS_REV (TASK_ID integer NOT NULL, TASK_REVNO integer, WBS_ID integer, PARENT_ID integer, SLNO integer, TASK_NAME varchar(4000), STATUS integer,
    PLAN_START_DATE timestamp, PLAN_FINISH_DATE timestamp, ACT_START_DATE timestamp, ACT_FINISH_DATE timestamp, PERCENT_COMPLETED numeric(18,4),
    REVISED_BY varchar(200), REVISED_ON timestamp, IS_WBS_REVISED integer, REVISE_WITH_WBS integer);
CREATE TABLE IF NOT EXISTS WBS_TASK_RULES_REV (WBS_TASK_RULE_ID integer, TASK_ID integer NOT NULL, TASK_REV_NO integer, RULE_ID integer, RULE_TYPE integer, RULE_DESCRIPTION varchar(4000),
    PLAN_START_DATE timestamp, PLAN_FINISH_DATE timestamp, ACT_START_DATE timestamp, ACT_FINISH_DATE timestamp, REVISED_BY varchar(200), REVISED_ON timestamp, IS_WBS_REVISED integer, REVISE_WITH_WBS integer);
CREATE TABLE IF NOT EXISTS WBS_OBJECTS_REV (TASK_ID integer NOT NULL, TASK_REV_NO integer, OBJECT_ID integer, OBJECT_TYPE integer, LINK_TYPE integer,
    REVISED_BY varchar(200), REVISED_ON timestamp, IS_WBS_REVISED integer, REVISE_WITH_WBS integer);
CREATE TABLE IF NOT EXISTS TASK_LINKED_WBS_DTL_REV (TASK_ID integer NOT NULL, PRE_TASK_ID integer, TYPE varchar(20), LAG varchar(50), TASK_REVNO integer,
    REVISED_BY varchar(200), REVISED_ON timestamp, IS_WBS_REVISED integer, REVISE_WITH_WBS integer);
CREATE TABLE IF NOT EXISTS WBS_TASK_RULES_DTL_REV (TASK_ID integer NOT NULL, TASK_REV_NO integer, RULE_ID integer, ATTRIBUTE_ID integer, ATTRIBUTE_VALUE varchar(4000));
CREATE TABLE IF NOT EXISTS WBS_TASK_RULE_CUSTOM_DTLS_REV (TASK_ID integer NOT NULL, TASK_REV_NO integer, RULE_ID integer, CUSTOM_RULE_ID integer, OBJECT_TYPE integer, CLASS_ID integer,
    CHAR_ID integer, CONSIDER_ALL_LOV integer, VALUE varchar(4000));
CREATE TABLE IF NOT EXISTS WBS_TASK_RULE_CUSTOM_LOV_DTLS_REV (TASK_ID integer NOT NULL, TASK_REV_NO integer, RULE_ID integer, CUSTOM_RULE_ID integer, LOV_ID integer);
CREATE TABLE IF NOT EXISTS WBS_TASK_RULE_SET_REV (TASK_ID integer NOT NULL, TASK_REV_NO integer, RULE_SET_ID integer);
CREATE TABLE IF NOT EXISTS WBS_TASK_GROUP_BOOKING_REV (WBS_TASK_GROUP_BOOKING_ID integer, TASK_ID integer NOT NULL, TASK_REV_NO integer, GROUP_ID integer,
    PLAN_START_DATE timestamp, PLAN_FINISH_DATE timestamp, BUDGETED_DURATION numeric(18,4), ACTUAL_DURATION numeric(18,4));
CREATE TABLE IF NOT EXISTS WBS_TASK_RESOURCE_BOOKING_REV (WBS_TASK_RESOURCE_BOOKING_ID integer, TASK_ID integer NOT NULL, TASK_REV_NO integer, LOGIN_NAME varchar(200),
    PLAN_START_DATE timestamp, PLAN_FINISH_DATE timestamp, BUDGETED_DURATION numeric(18,4), ACTUAL_DURATION numeric(18,4));
CREATE TABLE IF NOT EXISTS WBS_RULE_DATE_CRITERIA_REV (TASK_ID integer NOT NULL, TASK_REV_NO integer, RULE_SET_ID integer, CALENDAR_ID integer, IS_PLANNED_AS_FORECAST integer);
CREATE TABLE IF NOT EXISTS WBS_RULE_DATE_CRITERIA_DTL_REV (TASK_ID integer NOT NULL, TASK_REV_NO integer, RULE_ID integer, SL_NO integer, REF_TYPE integer, REF_ID integer,
    REF_CRITERIA_DATE_TYPE integer, CRITERIA_OPERATOR varchar(10), DURATION numeric(18,4));
CREATE TABLE IF NOT EXISTS WBS_TASK_USERS_REV (TASK_ID integer NOT NULL, TASK_REV_NO integer, LOGIN_NAME varchar(200));
-- The revision the rows of a task's details carry (PRSchedule #1045-#1050)
ALTER TABLE WBS_TASK_RULES ADD COLUMN IF NOT EXISTS LAST_EDITED_BY varchar(200), ADD COLUMN IF NOT EXISTS LAST_EDITED_ON timestamp;
ALTER TABLE TASK_LINKED_WBS_DTL ADD COLUMN IF NOT EXISTS LAST_EDITED_BY varchar(200), ADD COLUMN IF NOT EXISTS LAST_EDITED_ON timestamp;
ALTER TABLE WBS_TASK_RULE_NOTIFICATION ADD COLUMN IF NOT EXISTS TASK_REVNO integer;
ALTER TABLE WBS_RULE_DATE_CRITERIA ADD COLUMN IF NOT EXISTS TASK_REVNO integer;
-- The columns ReviseTask sets on the revised task (PRSchedule #1003); AUTO_SCHEDULED_BY holds a login name, as every caller sets it
ALTER TABLE WBS_DETAILS ADD COLUMN IF NOT EXISTS PLAN_STATUS integer, ADD COLUMN IF NOT EXISTS ACT_FINISH_DATE_MANUAL timestamp;
ALTER TABLE WBS_DETAILS ALTER COLUMN AUTO_SCHEDULED_BY TYPE varchar(200);
-- DeleteDocument of one old revision (MarkupBank #2, MdrReportBank #1-#3): the markups and the MDR report rows of a
-- document's revision, in their plainest form (nothing here fills them yet)
CREATE TABLE IF NOT EXISTS DOC_MARKUPS (IDOC_ID integer NOT NULL, INT_REV_NO integer NOT NULL, FILE_ID integer);
CREATE TABLE IF NOT EXISTS MDR_REPORT (OBJECT_ID integer NOT NULL, OBJECT_TYPE integer NOT NULL DEFAULT 0, INT_REV_NO integer);
CREATE TABLE IF NOT EXISTS MDR_REPORT_VER_HIST (OBJECT_ID integer NOT NULL, OBJECT_TYPE integer NOT NULL DEFAULT 0, INT_REV_NO integer);
CREATE TABLE IF NOT EXISTS MDR_REPORT_SETTINGS_VER_HIST (OBJECT_ID integer NOT NULL, OBJECT_TYPE integer NOT NULL DEFAULT 0, INT_REV_NO integer);
-- The lines of a bid, one per BOQ item of the tender (CTender.ManageBidDetails), with their rate split-up, and the
-- vendor's submission time (SubmitBid; its status is TENDER_VENDORS.VENDOR_STATUS).
CREATE TABLE IF NOT EXISTS TENDER_BID_DTL (TENDER_BID_DTL_ID integer PRIMARY KEY, BID_ID integer NOT NULL, BOQ_ITEM_ID integer);
ALTER TABLE TENDER_BID_DTL ADD COLUMN IF NOT EXISTS RATE numeric(28,8), ADD COLUMN IF NOT EXISTS TAX_PERCENTAGE numeric(28,8), ADD COLUMN IF NOT EXISTS TAX_AMOUNT numeric(28,8),
    ADD COLUMN IF NOT EXISTS AMOUNT numeric(28,8), ADD COLUMN IF NOT EXISTS MAKE varchar(1000), ADD COLUMN IF NOT EXISTS MODEL varchar(1000), ADD COLUMN IF NOT EXISTS SUBMITTED_ON timestamp,
    ADD COLUMN IF NOT EXISTS SUBMISSION integer;
CREATE TABLE IF NOT EXISTS TENDER_BID_DTL_RATE_SPLITUP (TENDER_BID_DTL_ID integer, BID_ID integer NOT NULL, BOQ_ITEM_ID integer, RATE_TYPE_ID integer);
ALTER TABLE TENDER_BID_DTL_RATE_SPLITUP ADD COLUMN IF NOT EXISTS RATE numeric(28,8), ADD COLUMN IF NOT EXISTS TAX_PERCENTAGE numeric(28,8), ADD COLUMN IF NOT EXISTS TAX_AMOUNT numeric(28,8);
ALTER TABLE TENDER_VENDORS ADD COLUMN IF NOT EXISTS SUBMITTED_ON timestamp;
-- The side tables of a bid that ReviseBid clears before the revised lines are written (CTender.ReviseBid): its currencies, other
-- charges, terms and conditions and the vendor's communications.
CREATE TABLE IF NOT EXISTS TENDER_BID_CURRENCY (BID_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS TENDER_BID_OTHER_CHARGES (BID_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS TENDER_BID_TC (BID_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS TENDER_BID_VENDOR_COMM (BID_ID integer NOT NULL);
-- CreateReverseBid: SubmitTender writes who submitted a tender and when (TENDER #1001 with CREATED_BY/ON), and
-- DraftTender of a reverse auction reads the scheduler's interval (minutes; none set: 60 seconds) for its bid-start notice.
ALTER TABLE TENDER_DTL ADD COLUMN IF NOT EXISTS CREATED_BY integer, ADD COLUMN IF NOT EXISTS CREATED_ON timestamp;
ALTER TABLE SYS_CONFIG ADD COLUMN IF NOT EXISTS SCHEDULER_INTERVAL integer;
-- CloseRisk (CRiskManagement.CloseRisk): who closed a risk and when
ALTER TABLE RISK_REGISTER_DTL ADD COLUMN IF NOT EXISTS CLOSED_BY integer, ADD COLUMN IF NOT EXISTS CLOSED_ON timestamp;
-- CloseRiskAction (CRiskManagement.CloseRiskAction): who closed a risk action and when; what an actionee did and when
ALTER TABLE RISK_ACTION ADD COLUMN IF NOT EXISTS CLOSED_BY integer, ADD COLUMN IF NOT EXISTS CLOSED_ON timestamp;
ALTER TABLE RISK_ACTIONEE ADD COLUMN IF NOT EXISTS ACTION_TAKEN varchar(4000), ADD COLUMN IF NOT EXISTS ACTION_TAKEN_ON timestamp;
-- ManageRiskRegisterResponseDetails (CRiskManagement.ManageRiskRegisterResponseDetails): who wrote and last edited a risk response
ALTER TABLE RISK_REGISTER_RESPONSE_DTL ADD COLUMN IF NOT EXISTS CREATED_BY integer, ADD COLUMN IF NOT EXISTS LAST_EDITED_BY integer;
-- The reschedule and calendar state of a task that UpdateCriticalPath reads
ALTER TABLE WBS_DETAILS ADD COLUMN IF NOT EXISTS RESUME_DATE timestamp, ADD COLUMN IF NOT EXISTS RESCHEDULE_START_DATE timestamp,
    ADD COLUMN IF NOT EXISTS RESCHEDULE_PERCENT_COMPLETE numeric(18,4), ADD COLUMN IF NOT EXISTS TASK_CALENDAR_ID integer;
-- The workflow operation log CWorkflow.LogOperation writes (one row per routing an operation touches)
CREATE TABLE IF NOT EXISTS OPERATION_LOG (RUN_ID integer, ROUTING_ID integer);
ALTER TABLE OPERATION_LOG ADD COLUMN IF NOT EXISTS RUN_ID integer, ADD COLUMN IF NOT EXISTS ROUTING_ID integer, ADD COLUMN IF NOT EXISTS ROUTING_SUB_ID integer,
    ADD COLUMN IF NOT EXISTS OPERATION_TYPE integer, ADD COLUMN IF NOT EXISTS OBJECT_TYPE integer, ADD COLUMN IF NOT EXISTS OBJECT_ID integer,
    ADD COLUMN IF NOT EXISTS REVISION_NO integer, ADD COLUMN IF NOT EXISTS VERSION_NO integer, ADD COLUMN IF NOT EXISTS LOGIN_NAME varchar(100),
    ADD COLUMN IF NOT EXISTS LOG_TIME timestamp, ADD COLUMN IF NOT EXISTS DESCRIPTION varchar(4000), ADD COLUMN IF NOT EXISTS IP_ADDRESS varchar(100);
-- SaveCustomProperties: an object's custom property row names its object type, object and revision (OBJECT_TYPE, OBJECT_ID, OBJECT_REV_NO).
ALTER TABLE CUSTOM_DOC_CHAR_DETAILS ADD COLUMN IF NOT EXISTS OBJECT_TYPE integer, ADD COLUMN IF NOT EXISTS OBJECT_REV_NO integer;
ALTER TABLE CUSTOM_DOC_CHAR_DETAILS_REV ADD COLUMN IF NOT EXISTS OBJECT_TYPE integer, ADD COLUMN IF NOT EXISTS OBJECT_REV_NO integer;
-- Custom property values of task rules and rule templates (CCustomProperties.GetCustomObjectTableName: taskTemplate/TaskTemplateMaster)
CREATE TABLE IF NOT EXISTS CUSTOM_TASK_RULE_CHAR_DETAILS (OBJECT_TYPE integer, OBJECT_ID integer NOT NULL, OBJECT_REV_NO integer, INT_REV_NO integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS CUSTOM_TASK_RULE_CHAR_DETAILS_REV (OBJECT_TYPE integer, OBJECT_ID integer NOT NULL, OBJECT_REV_NO integer, INT_REV_NO integer NOT NULL DEFAULT 0);
ALTER TABLE DP_LEVEL_DOC ADD COLUMN IF NOT EXISTS WORK_FLOW_TEAM_ID integer;
-- Modify stage resources (CWorkflow.ProcessModifyStageResource ProcessModifyStageResource): a stage resource's reassignment note, and the routing-history columns it copies and sets
ALTER TABLE WF_RUN_STAGE_RES_LIST ADD COLUMN IF NOT EXISTS REASSIGN_DETAILS varchar(4000);
ALTER TABLE WF_RUN_ROUTING_HISTORY ADD COLUMN IF NOT EXISTS REASSIGN_TYPE integer, ADD COLUMN IF NOT EXISTS ROUTE_STATUS integer, ADD COLUMN IF NOT EXISTS HELD_ON timestamp,
    ADD COLUMN IF NOT EXISTS HOLD_DURATION numeric(18,2), ADD COLUMN IF NOT EXISTS HELD_DETAILS varchar(4000), ADD COLUMN IF NOT EXISTS CHECK_OUT_DURATION numeric(18,2),
    ADD COLUMN IF NOT EXISTS ALERT_DATE timestamp, ADD COLUMN IF NOT EXISTS DUE_DATE timestamp, ADD COLUMN IF NOT EXISTS REASSIGNED_USER varchar(100),
    ADD COLUMN IF NOT EXISTS REASSIGN_DETAILS varchar(4000), ADD COLUMN IF NOT EXISTS REASSIGNED_ON timestamp;
-- A vendor registration's answers to the properties of its register index's template and their pick-list values
-- (CVendorManagement.ManageVendorRegistrationTemplate writes them; GetVendorRegistrationDetails reads them)
CREATE TABLE IF NOT EXISTS VENDOR_REGISTRATION_TEMPLATE_PROPERTIES (VENDOR_REGISTRATION_ID integer, PROPERTY_ID integer, PROPERTY_VALUE varchar(4000));
CREATE TABLE IF NOT EXISTS VENDOR_REGISTRATION_TEMPLATE_PROPERTY_LOV (VENDOR_REGISTRATION_ID integer, PROPERTY_ID integer, LOV_ID integer, LOV_VALUE varchar(4000));
-- When a prequalification was published (CVendorManagement.PublishPrequalificationDetails)
ALTER TABLE VENDOR_PREQUALIFICATION_HDR ADD COLUMN IF NOT EXISTS PUBLISHED_ON timestamp;
-- The vendor's answered prequalification template (UpdatePrequalificationRequest) and when it was submitted (SubmitPrequalificationRequest)
ALTER TABLE VENDOR_PREQUALIFICATION_DTL ADD COLUMN IF NOT EXISTS TEMPLATE_FILE_ID integer, ADD COLUMN IF NOT EXISTS SUBMITTED_ON timestamp;
-- A vendor's answers to its prequalification template and their pick-list values (ManagePrequalificationProperties)
CREATE TABLE IF NOT EXISTS VENDOR_PREQUALIFICATION_PROPERTY (PREQUALIFICATION_DTL_ID integer, PROPERTY_ID integer, PROPERTY_VALUE varchar(4000), SCORE numeric(18, 2));
CREATE TABLE IF NOT EXISTS VENDOR_PREQUALIFICATION_PROPERTY_LOV (PREQUALIFICATION_DTL_ID integer, PROPERTY_ID integer, LOV_ID integer, LOV_VALUE varchar(4000));
ALTER TABLE TENDER_DTL ADD COLUMN IF NOT EXISTS PUBLISHED_BY integer, ADD COLUMN IF NOT EXISTS PUBLISHED_ON timestamp;
-- Drive folders (CUtility.WrenchDriveCreateFolder): the folder options of an order or of lots (ORDER_ID -1) per display style (CONFIG_TYPE 1 lot, 2 work order),
-- and the log of each folder made (header and its path nodes), numbered from SYS_COUNTERS
CREATE TABLE IF NOT EXISTS SYSTEM_OPTION (ORDER_ID integer NOT NULL, CONFIG_TYPE integer NOT NULL, ROOT_PATH varchar(1000), PATH_CREATION_TYPE integer NOT NULL DEFAULT 0, GEN_DISP_STYLE integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS WRENCH_DRIVE_PATH_LOG (LOG_ID integer PRIMARY KEY, ORDER_ID integer, GENO_KEY integer, FOLDER_PATH varchar(4000), CONFIG_TYPE integer, CREATED_BY varchar(100), CREATED_ON timestamp);
CREATE TABLE IF NOT EXISTS WRENCH_DRIVE_PATH_LOG_DET (LOG_ID integer NOT NULL, PATH_NODE_TYPE integer, PATH_NODE_FIELD_NAME varchar(400), PATH_NODE_FIELD_VALUE varchar(4000));
ALTER TABLE SYS_COUNTERS ADD COLUMN IF NOT EXISTS NEXT_WRENCH_DRIVE_LOG_ID integer NOT NULL DEFAULT 0;
-- The files related to a task (GetRelatedFileDetails, BIZ_WorkBreakdown #1; RELATED_FILE_ID, PURPOSE_ID and REMARKS are read and updated).
CREATE TABLE IF NOT EXISTS WBS_TASK_RELATED_FILES (RELATED_FILE_ID integer PRIMARY KEY, TASK_ID integer NOT NULL, TASK_REV_NO integer, FILE_ID integer, PURPOSE_ID integer, REMARKS varchar(4000),
    LAST_EDITED_BY varchar(200), LAST_EDITED_ON timestamp);
-- A flushed workflow's routing kept per object (CWorkflow.SaveOldRoutingDetails): its last stage resources and CC users, its routings (stage status)
-- and, per cycle, every routing entry with the names of its stages and users
CREATE TABLE IF NOT EXISTS WF_RUN_STAGE_RES_LIST_PRES (WF_RES_PRES_ID integer, FROM_SERVER_ID integer, OBJECT_TYPE varchar(20), OBJECT_ID integer, RUN_ID integer, STAGE_ID integer,
    LOGIN_NAME varchar(100), SEQUENCE integer, SEND_MAIL integer, PLAN_DATE timestamp, LOCK_SEQUENCE integer, WF_TEAM_ID integer);
CREATE TABLE IF NOT EXISTS WF_RUN_STAGE_CC_RES_LIST_PRES (OBJECT_TYPE varchar(20), OBJECT_ID integer, RUN_ID integer, STAGE_ID integer, LOGIN_NAME varchar(100), WF_TEAM_ID integer);
CREATE TABLE IF NOT EXISTS WF_RUN_STAGE_STATUS_PRES (ROUTING_ID integer, RUN_ID integer, STAGE_ID integer, STATUS integer, IS_HELD integer, ACTIVATED_ON timestamp, COMPLETED_ON timestamp,
    CONSIDER_ENTRY integer, APPROVAL_OF_STAGE integer, STAGE_TYPE integer, IS_EXTERNAL integer, INT_REV_NO integer, INT_USER_REV_NO integer, VERSION_NO integer, PERCENTAGE numeric(18,2),
    PREV_ROUTING_ID integer, CLOSED_ON timestamp, REDIRECTED_BY varchar(100), REDIRECTED_ON timestamp);
CREATE TABLE IF NOT EXISTS WF_RUN_ROUTING_HISTORY_REV (CYCLE integer, SL_NO integer, OBJECT_TYPE varchar(20), OBJECT_ID integer, WF_TEAM_ID integer, WF_TEAM_NAME varchar(200), CLIP integer,
    ROUTING_ID integer, ROUTING_SUB_ID integer, RUN_ID integer, SENT_TO_STAGE_ID integer, SEQUENCE varchar(20), PLAN_DATE timestamp, STAGE_NAME varchar(200), SENT_TO varchar(100),
    SENTTO varchar(200), USER_NAME varchar(200), SENT_BY varchar(100), SENTBY varchar(200), SENT_DATE timestamp, STATUS integer, ROUTING_COMMENTS text, REASSIGN_DETAILS varchar(4000),
    LAST_EDITED_ON timestamp, REQUEST varchar(4000), FROM_STAGE_NAME varchar(200), PERCENT_USER_COMPLETED numeric(18,2), USER_PERCENT_DESC varchar(4000), DUR_HH_MM varchar(20),
    TIME_SPENT_FORMAT varchar(100), FROM_ROUTING_ID integer, FROM_ROUTING_SUB_ID integer, FROM_STAGE_ID integer, ROUTE_SUB_TYPE integer, CHECK_OUT_DURATION numeric(18,2),
    GUIDED_UNGUIDED integer, PROGRESS_MODE integer, RESPONSE integer, USR_ACCESS integer, LAST_EDITED_BY varchar(100), ALERT_DATE timestamp, DUE_DATE timestamp, ALERT_STATUS integer,
    SEND_MAIL integer, ROUTE_STATUS integer, HELD_ON timestamp, HOLD_DURATION numeric(18,2), IS_READ integer, HELD_DETAILS varchar(4000), IS_REDIRECTED integer, WF_ON_HOLD integer,
    OPERATION_ID integer, OPERATION_ON timestamp, IS_FORWARDED integer, INT_USER_REV_NO integer, INT_REV_NO integer, VERSION_NO integer, RECEIVERS_COMMENTS text, CLOSED_ON timestamp,
    ROUTING_COMMENTS_ID integer, RECEIVERS_COMMENTS_ID integer, RESPONSE_ID integer);
-- A vendor's consolidated prequalification score (CVendorManagement.ProcessPrequalificationRequest)
ALTER TABLE VENDOR_PREQUALIFICATION_DTL ADD COLUMN IF NOT EXISTS CONSOLIDATED_SCORE numeric(18, 2);
ALTER TABLE WF_RUN_ROUTING_HISTORY ADD COLUMN IF NOT EXISTS IS_FORWARDED integer, ADD COLUMN IF NOT EXISTS FORWARD_PURPOSE_ID integer;
-- The attributes a task rule carries and its manual override (WrenchIPS #49/#1023, CWorkBreakdownStructure.UpdateTaskRule)
ALTER TABLE WBS_TASK_RULES ADD COLUMN IF NOT EXISTS USER_REV_NO_VALUE varchar(100), ADD COLUMN IF NOT EXISTS APP_STAT_CODE varchar(100),
    ADD COLUMN IF NOT EXISTS INTR_STAT_CODE varchar(100), ADD COLUMN IF NOT EXISTS LCS_CODE varchar(100), ADD COLUMN IF NOT EXISTS WF_TEAM_ID integer,
    ADD COLUMN IF NOT EXISTS STAGE_NAME varchar(200), ADD COLUMN IF NOT EXISTS WF_STAGE_MODE integer, ADD COLUMN IF NOT EXISTS DOCUMENT_ATTACHED integer,
    ADD COLUMN IF NOT EXISTS ASSOCIATION_TYPE integer, ADD COLUMN IF NOT EXISTS LINK_TYPE integer, ADD COLUMN IF NOT EXISTS DOC_GENO_KEY integer,
    ADD COLUMN IF NOT EXISTS RULE_OVERRIDEN varchar(400), ADD COLUMN IF NOT EXISTS OVERRIDDEN_BY varchar(200), ADD COLUMN IF NOT EXISTS OVERRIDDEN_ON timestamp;

-- Planned progress roll-up of a WBS (CWorkBreakdownStructure.UpdatePlannedCompletionPercentage, BIZLOGIC_TASK #1-#3/#13/#14/#17-#20) ------------------------------
CREATE TABLE IF NOT EXISTS WBSGANTT_PLAN (
    WBS_ID               integer NOT NULL,
    TASK_ID              integer NOT NULL,
    PLANNED_PERCENT      numeric(18,4),
    BASELINE_PERCENT     numeric(18,4)
);
ALTER TABLE WBS_DETAILS ADD COLUMN IF NOT EXISTS PLANNED_PERCENT numeric(18,4), ADD COLUMN IF NOT EXISTS BASELINE_PERCENT numeric(18,4);
-- The user revision history that ValidateObsoleteRevision reads (its latest revision and its LCS code; a revision obsoleted)
ALTER TABLE DOC_LCS_HISTORY ADD COLUMN IF NOT EXISTS INT_USER_REV_NO integer, ADD COLUMN IF NOT EXISTS LCS_CODE varchar(50), ADD COLUMN IF NOT EXISTS OBSOLETED_ON timestamp;
-- The status and user revision index and series an entry keeps (as the edits of CDocument.AddDocument/.UpdateDocument write them), which
-- ObsoleteRevision gives back to the document, and who obsoleted it and why.
ALTER TABLE DOC_LCS_HISTORY ADD COLUMN IF NOT EXISTS DOC_STATUS integer, ADD COLUMN IF NOT EXISTS USER_REV_NO_INDEX integer,
    ADD COLUMN IF NOT EXISTS USER_REV_SERIES_ID integer, ADD COLUMN IF NOT EXISTS OBSOLETED_USER_ID integer, ADD COLUMN IF NOT EXISTS OBSOLETED_REMARKS varchar(4000);
-- What the edits of CDocument.AddDocument/.UpdateDocument write besides into an entry: its life-cycle revision counter, the file and date of
-- the revision it records and the user revision's remarks.
ALTER TABLE DOC_LCS_HISTORY ADD COLUMN IF NOT EXISTS INT_LCS_REV_NO integer, ADD COLUMN IF NOT EXISTS FILE_ID integer, ADD COLUMN IF NOT EXISTS DOC_REVISED_ON timestamp,
    ADD COLUMN IF NOT EXISTS REVISION_REMARKS varchar(2000);
-- The award recommendation of a tender and its attachments (CTender.CreateRecommendation, RemoveRecommendation, Add/Update/RemoveRecommendationAttachment)
CREATE TABLE IF NOT EXISTS TENDER_RECOMMENDATION (RECOMMENDATION_ID integer PRIMARY KEY, TENDER_ID integer, ORIGIN_ID integer, RECOMMENDED_BY integer, RECOMMENDED_ON timestamp);
CREATE TABLE IF NOT EXISTS TENDER_RECOMMENDATION_ATTACHMENTS (RECOMMENDATION_ATTACHMENT_ID integer PRIMARY KEY, TENDER_ID integer, OBJECT_ID integer, OBJECT_REV_NO integer,
    OBJECT_TYPE integer, DESCRIPTION varchar(4000), ATTACHED_BY integer, ATTACHED_ON timestamp);
-- The attachments of a vendor's prequalification answers (CVendorManagement.ManagePrequalificationAttachment ManagePrequalificationAttachment, read by GetVendorPrequalificationDetails)
CREATE TABLE IF NOT EXISTS VENDOR_PREQUALIFICATION_ATTACHMENT (PREQUALIFICATION_DTL_ID integer NOT NULL, FILE_ID integer, ATTACHMENT_DESC varchar(4000));
ALTER TABLE MEETING_MINUTES ADD COLUMN IF NOT EXISTS COMPLETED_ON timestamp, ADD COLUMN IF NOT EXISTS COMPLETED_BY varchar(100);
-- Forecast progress roll-up of a WBS (CWorkBreakdownStructure.UpdateSummaryTaskDetailsForWBS, BusinessLogic #1014/#1071/#1019/#1096/#1100/#1015/#1112/#1113)
CREATE TABLE IF NOT EXISTS WBSGANTT_FORECAST (
    WBS_ID               integer NOT NULL,
    TASK_ID              integer NOT NULL,
    FORECAST_PERCENT     numeric(18,4)
);
ALTER TABLE WBS_DETAILS ADD COLUMN IF NOT EXISTS FORECAST_PERCENT numeric(18,4);
ALTER TABLE CONFIG_WBS ADD COLUMN IF NOT EXISTS CALCULATE_EARLY_PROGRESS integer, ADD COLUMN IF NOT EXISTS CALCULATE_LATE_PROGRESS integer;
ALTER TABLE WBS_DETAILS ADD COLUMN IF NOT EXISTS CLOSED_ON timestamp;
ALTER TABLE WBS_DETAILS ADD COLUMN IF NOT EXISTS SCHEDULE_VIOLATION integer;
ALTER TABLE WBS_DETAILS ADD COLUMN IF NOT EXISTS IS_EXPORTABLE integer;
-- A task's external link (PasteTask copies it with the task: TASK #387)
CREATE TABLE IF NOT EXISTS WBS_TASK_EXTERNAL_LINKS (TASK_ID integer NOT NULL);
ALTER TABLE WBS_TASK_EXTERNAL_LINKS ADD COLUMN IF NOT EXISTS EXT_LINK_ID varchar(255), ADD COLUMN IF NOT EXISTS EXT_LINK_TYPE integer,
    ADD COLUMN IF NOT EXISTS REF_OBJECT_ID varchar(255), ADD COLUMN IF NOT EXISTS REF_OBJECT_TYPE varchar(255);
-- A task's user notifications (CWorkBreakdownStructure.ManageNotification).
CREATE TABLE IF NOT EXISTS WBS_TASK_NOTIFICATION (NOTIFICATION_ID integer PRIMARY KEY, TASK_ID integer, LOGIN_NAME varchar(255), NOTIFICATION_EVENT_TYPE integer, ON_EVENT integer, BEFORE_EVENT timestamp, AFTER_EVENT timestamp, ON_DELAY_EVENT integer, CREATED_BY varchar(255), CREATED_ON timestamp, LAST_EDITED_BY varchar(255), LAST_EDITED_ON timestamp);
-- The custom property values kept on a genealogy node (SQLObjectTypes.GenericMaster, the Independant_Column key CreateCR validates on)
CREATE TABLE IF NOT EXISTS CUSTOM_GENO_CHAR_DETAILS (OBJECT_TYPE integer, OBJECT_ID integer NOT NULL, OBJECT_REV_NO integer);
CREATE TABLE IF NOT EXISTS CUSTOM_GENO_CHAR_DETAILS_REV (OBJECT_TYPE integer, OBJECT_ID integer NOT NULL, OBJECT_REV_NO integer);

-- Review packages (CPackage.CreatePackage): the header's columns, its users and transmittal users, and the id counters (CONFIG_PACKAGE).
ALTER TABLE PACKAGE_HDR ADD COLUMN IF NOT EXISTS PACKAGE_CATEGORY integer, ADD COLUMN IF NOT EXISTS DESCRIPTION varchar(2000), ADD COLUMN IF NOT EXISTS PACKAGE_TYPE varchar(50),
    ADD COLUMN IF NOT EXISTS LEAD_REVIEWER varchar(100), ADD COLUMN IF NOT EXISTS COMPLETION_DUE_ON timestamp, ADD COLUMN IF NOT EXISTS APPROVAL_DUE_ON timestamp,
    ADD COLUMN IF NOT EXISTS TRANS_CATEGORY integer, ADD COLUMN IF NOT EXISTS TRANS_TYPE varchar(50), ADD COLUMN IF NOT EXISTS LCS_CODE varchar(50),
    ADD COLUMN IF NOT EXISTS TRANS_DESCRIPTION varchar(2000), ADD COLUMN IF NOT EXISTS TRANS_REAMARKS varchar(2000), ADD COLUMN IF NOT EXISTS NEXT_PACKAGE_SUB_ID integer;
CREATE TABLE IF NOT EXISTS PACKAGE_USERS_HISTORY (PACKAGE_ID integer NOT NULL, PACKAGE_SUB_ID integer NOT NULL, VERSION_NO integer NOT NULL DEFAULT 0);
ALTER TABLE PACKAGE_USERS_HISTORY ADD COLUMN IF NOT EXISTS LOGIN_NAME varchar(100), ADD COLUMN IF NOT EXISTS TYPE integer, ADD COLUMN IF NOT EXISTS SEQUENCE integer,
    ADD COLUMN IF NOT EXISTS PLAN_FINISH_DATE timestamp, ADD COLUMN IF NOT EXISTS STATUS integer;
CREATE TABLE IF NOT EXISTS PACKAGE_TRANS_USERS (PACKAGE_ID integer NOT NULL, LOGIN_NAME varchar(100) NOT NULL, TYPE integer);
CREATE TABLE IF NOT EXISTS CONFIG_PACKAGE (NEXT_PACKAGE_ID integer NOT NULL DEFAULT 1, NEXT_OPERATION_LOG_ID integer NOT NULL DEFAULT 1);
CREATE TABLE IF NOT EXISTS PACKAGE_OPERATION_LOG (OPERATION_LOG_ID integer PRIMARY KEY, OPERATION_TYPE integer, PACKAGE_ID integer, VERSION_NO integer, LOGIN_NAME varchar(100),
    LOG_TIME timestamp, DESCRIPTION varchar(4000), IP_ADDRESS varchar(100));
-- Release (TRANSMITTAL #7@CTransmittal.ValidateRelease): a document's disposition (1 accepted) and whether its level wants receipt details for external documents.
ALTER TABLE DOC_INFO ADD COLUMN IF NOT EXISTS SPECTER_DISPOSITION integer NOT NULL DEFAULT 0;
ALTER TABLE DP_LEVEL_DOC ADD COLUMN IF NOT EXISTS RECEIPT_DETAILS integer NOT NULL DEFAULT 0;
-- Release (DOCUMENT_INDEX #2@CTransmittal.ValidateRelease): whether older versions may be sent, and whether release-category transmittals skip the document status checks
-- (a document setting: ValidateTransmittalDocs reads CONFIG_DOC.ALLOW_STATUS_INDPNDNT_LCS).
ALTER TABLE CONFIG_DOC ADD COLUMN IF NOT EXISTS ALLOW_OLD_VERSION_DOCUMENTS integer NOT NULL DEFAULT 0;
ALTER TABLE CONFIG_DOC ADD COLUMN IF NOT EXISTS ALLOW_STATUS_INDPNDNT_LCS integer NOT NULL DEFAULT 0;
-- ManageTransmitalQueue, task branch: a routing's stage counter, parallel flag and step (read with the routing details, BIZLOGIC #69@CWorkflow.ValidateCustomProperties) and a task's version counters (TASK_VERSION).
ALTER TABLE WF_RUN_STAGE_STATUS ADD COLUMN IF NOT EXISTS STAGE_MAX_COUNTER integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS IS_PARALLEL_TASK integer NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS STAGE_SEQ_NO integer;
-- The automatic route attempts of a routing (ProcessAutoRoute counts one more on each, AUTO_CLOSE_ATTEMPT + 1).
ALTER TABLE WF_RUN_STAGE_STATUS ADD COLUMN IF NOT EXISTS AUTO_CLOSE_ATTEMPT integer NOT NULL DEFAULT 0;
CREATE TABLE IF NOT EXISTS TASK_VERSION (TASK_ID integer NOT NULL, TASK_TYPE integer, TV_COUNTER integer NOT NULL DEFAULT 0, TV_MAX_COUNTERS integer NOT NULL DEFAULT 1);
ALTER TABLE DP_LEVEL_TASK ADD COLUMN IF NOT EXISTS WF_MANDATORY_FOR_LINKED_DOC integer NOT NULL DEFAULT 0;
-- The change request's detail tables, columns as UpdateCR, AcceptRequest and RejectRequest write them
CREATE TABLE IF NOT EXISTS CR_ATTACHMENTS (CR_ID integer, OBJECT_ID integer, OBJECT_TYPE integer, INT_REV_NO integer, VERSION_NO integer,
    ATTACHED_BY integer, ATTACHED_ON timestamp);
CREATE TABLE IF NOT EXISTS CR_OBJECT_RESOURCES (CR_ID integer, CR_OBJ_ID integer, SEQUENCE integer, APPROVE_TYPE integer, USER_ID integer);
-- GetCRDetails reads the attachments of the CR's objects (CR_OBJECT_ATTACHMENTS, section 4); nothing in the code writes them
CREATE TABLE IF NOT EXISTS CR_OBJECT_ATTACHMENTS (CR_ID integer, CR_OBJ_ID integer, OBJECT_ID integer, OBJECT_TYPE integer);
CREATE TABLE IF NOT EXISTS CR_REQUEST_ATTACHMENTS (REQUEST_ID integer, OBJECT_ID integer, OBJECT_TYPE integer, REMARKS varchar(4000),
    LAST_EDITED_BY integer, LAST_EDITED_ON timestamp);
CREATE TABLE IF NOT EXISTS CR_REQUEST_COMMENTS (REQUEST_ID integer, COMMENT_ID integer, COMMENT_TYPE integer, COMMENT varchar(4000),
    COMMENTED_BY integer, COMMENTED_ON timestamp);
ALTER TABLE CR_CATEGORY_MSTR ADD COLUMN IF NOT EXISTS APPROVE_CR_WITHOUT_SUBMISSION integer NOT NULL DEFAULT 0;
ALTER TABLE CONFIG_PART ADD COLUMN IF NOT EXISTS REV_PART_ON_BOM_REV integer NOT NULL DEFAULT 0;
ALTER TABLE CR_MST ADD COLUMN IF NOT EXISTS CANCELLED_BY integer, ADD COLUMN IF NOT EXISTS CANCELLED_ON timestamp;
-- T-SQL compatibility: SQL Server converts a character value (e.g. the N'5' of CUtility.MakingCondition) to the number it is compared with; integer and numeric against character
CREATE OR REPLACE FUNCTION tsql_int_eq(integer, bpchar) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$ SELECT $1 = $2::integer $$;
CREATE OR REPLACE FUNCTION tsql_int_ne(integer, bpchar) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$ SELECT $1 <> $2::integer $$;
CREATE OR REPLACE FUNCTION tsql_int_lt(integer, bpchar) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$ SELECT $1 < $2::integer $$;
CREATE OR REPLACE FUNCTION tsql_int_le(integer, bpchar) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$ SELECT $1 <= $2::integer $$;
CREATE OR REPLACE FUNCTION tsql_int_gt(integer, bpchar) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$ SELECT $1 > $2::integer $$;
CREATE OR REPLACE FUNCTION tsql_int_ge(integer, bpchar) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$ SELECT $1 >= $2::integer $$;
CREATE OR REPLACE FUNCTION tsql_num_eq(numeric, bpchar) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$ SELECT $1 = $2::numeric $$;
CREATE OR REPLACE FUNCTION tsql_num_ne(numeric, bpchar) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$ SELECT $1 <> $2::numeric $$;
CREATE OR REPLACE FUNCTION tsql_num_lt(numeric, bpchar) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$ SELECT $1 < $2::numeric $$;
CREATE OR REPLACE FUNCTION tsql_num_le(numeric, bpchar) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$ SELECT $1 <= $2::numeric $$;
CREATE OR REPLACE FUNCTION tsql_num_gt(numeric, bpchar) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$ SELECT $1 > $2::numeric $$;
CREATE OR REPLACE FUNCTION tsql_num_ge(numeric, bpchar) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$ SELECT $1 >= $2::numeric $$;
DROP OPERATOR IF EXISTS = (integer, bpchar);
DROP OPERATOR IF EXISTS <> (integer, bpchar);
DROP OPERATOR IF EXISTS < (integer, bpchar);
DROP OPERATOR IF EXISTS <= (integer, bpchar);
DROP OPERATOR IF EXISTS > (integer, bpchar);
DROP OPERATOR IF EXISTS >= (integer, bpchar);
DROP OPERATOR IF EXISTS = (numeric, bpchar);
DROP OPERATOR IF EXISTS <> (numeric, bpchar);
DROP OPERATOR IF EXISTS < (numeric, bpchar);
DROP OPERATOR IF EXISTS <= (numeric, bpchar);
DROP OPERATOR IF EXISTS > (numeric, bpchar);
DROP OPERATOR IF EXISTS >= (numeric, bpchar);
CREATE OPERATOR = (LEFTARG = integer, RIGHTARG = bpchar, FUNCTION = tsql_int_eq);
CREATE OPERATOR <> (LEFTARG = integer, RIGHTARG = bpchar, FUNCTION = tsql_int_ne);
CREATE OPERATOR < (LEFTARG = integer, RIGHTARG = bpchar, FUNCTION = tsql_int_lt);
CREATE OPERATOR <= (LEFTARG = integer, RIGHTARG = bpchar, FUNCTION = tsql_int_le);
CREATE OPERATOR > (LEFTARG = integer, RIGHTARG = bpchar, FUNCTION = tsql_int_gt);
CREATE OPERATOR >= (LEFTARG = integer, RIGHTARG = bpchar, FUNCTION = tsql_int_ge);
CREATE OPERATOR = (LEFTARG = numeric, RIGHTARG = bpchar, FUNCTION = tsql_num_eq);
CREATE OPERATOR <> (LEFTARG = numeric, RIGHTARG = bpchar, FUNCTION = tsql_num_ne);
CREATE OPERATOR < (LEFTARG = numeric, RIGHTARG = bpchar, FUNCTION = tsql_num_lt);
CREATE OPERATOR <= (LEFTARG = numeric, RIGHTARG = bpchar, FUNCTION = tsql_num_le);
CREATE OPERATOR > (LEFTARG = numeric, RIGHTARG = bpchar, FUNCTION = tsql_num_gt);
CREATE OPERATOR >= (LEFTARG = numeric, RIGHTARG = bpchar, FUNCTION = tsql_num_ge);
-- SubmitCR marks the change request submitted (CHANGEMGMT #1011), FlushCRWorkflow clears it
ALTER TABLE CR_MST ADD COLUMN IF NOT EXISTS SUBMITTED_ON timestamp, ADD COLUMN IF NOT EXISTS SUBMITTED_BY integer;
-- The field links ManageObjectCustomProperty adds per object type carry no object (OBJECT_ID is set only on per-object links)
ALTER TABLE CUSTOM_OBJECT_TYPE_CHAR_LINK ALTER COLUMN OBJECT_ID DROP NOT NULL;
-- RejectRequest writes the rejection on the request and on its object (unit) row
ALTER TABLE CR_REQUESTS ADD COLUMN IF NOT EXISTS REJECTED_ON timestamp, ADD COLUMN IF NOT EXISTS REJECTED_BY integer, ADD COLUMN IF NOT EXISTS REJECTED_REMARKS varchar(4000);
ALTER TABLE CR_OBJECTS ADD COLUMN IF NOT EXISTS REQUEST_STATUS integer, ADD COLUMN IF NOT EXISTS REJECTED_ON timestamp, ADD COLUMN IF NOT EXISTS REJECTED_BY integer,
    ADD COLUMN IF NOT EXISTS REJECTED_REMARKS varchar(4000);
-- AcceptRequest's acceptance of a change request's request and its object row (CHANGEMANAGEMENT #1004/#1005).
ALTER TABLE CR_REQUESTS ADD COLUMN IF NOT EXISTS ACCEPTED_BY integer, ADD COLUMN IF NOT EXISTS ACCEPTED_ON timestamp, ADD COLUMN IF NOT EXISTS ACCEPTED_REMARKS varchar(4000);
-- RevokeRequest's revocation of a request and its object row (CHANGEMANAGEMENT #20239/#20240).
ALTER TABLE CR_REQUESTS ADD COLUMN IF NOT EXISTS REVOKED_ON timestamp, ADD COLUMN IF NOT EXISTS REVOKED_BY integer, ADD COLUMN IF NOT EXISTS REVOKED_REMARKS varchar(4000);
ALTER TABLE CR_OBJECTS ADD COLUMN IF NOT EXISTS REVOKED_ON timestamp, ADD COLUMN IF NOT EXISTS REVOKED_BY integer, ADD COLUMN IF NOT EXISTS REVOKED_REMARKS varchar(4000);
ALTER TABLE CR_OBJECTS ADD COLUMN IF NOT EXISTS ACCEPTED_BY integer, ADD COLUMN IF NOT EXISTS ACCEPTED_ON timestamp, ADD COLUMN IF NOT EXISTS ACCEPTED_REMARKS varchar(4000);
-- T-SQL's nvarchar for the given SQL's CAST(x AS NVARCHAR) (CChecklist.RemoveAllExistingCustomPropertyColumnNames, ADMINISTRATION #82).
DO $$ BEGIN IF NOT EXISTS (SELECT 1 FROM pg_type WHERE typname = 'nvarchar') THEN CREATE DOMAIN nvarchar AS varchar; END IF; END $$;
-- SQL Server's tinyint (0 to 255), a column its callers read as a byte: CDBManager.GetData gives a column of this domain
-- back as Byte (PostgreSQL reports it as smallint). ValidateManageRiskNotify reads NOTIFICATION_TYPE as Field<byte>.
DO $$ BEGIN IF NOT EXISTS (SELECT 1 FROM pg_type WHERE typname = 'tinyint') THEN CREATE DOMAIN tinyint AS smallint CHECK (VALUE BETWEEN 0 AND 255); END IF; END $$;
ALTER TABLE RISK_ACTION_NOTIFICATION ALTER COLUMN NOTIFICATION_TYPE TYPE tinyint;
-- The mail template a correspondence is sent with (Document #304@CDocument.SendCorrespondenceInternalMail), the uniform correspondence mail setting SendCorrespondenceInternalMail reads, and the distribution option files AddDocument writes (#326).
ALTER TABLE DOC_CORRESPONDENCE ADD COLUMN IF NOT EXISTS CORR_MAIL_TEMPLATE_ID integer;
ALTER TABLE CONFIG_DOC ADD COLUMN IF NOT EXISTS UNIFORM_CORRESPONDENCE_MAIL integer NOT NULL DEFAULT 0;
CREATE TABLE IF NOT EXISTS CORRESPONDENCE_DISTRIBUTION_OPTION_FILES (CORR_DISTRIBUTION_FILES_ID integer PRIMARY KEY, CORR_ID integer NOT NULL, DOC_TYPE integer, IDOC_ID integer,
    FILE_ID integer, IS_CHECKED integer, REMARKS varchar(4000));
ALTER TABLE CONFIG_DOC ADD COLUMN IF NOT EXISTS NEXT_CORR_DISTRIBUTION_FILES_ID integer NOT NULL DEFAULT 0;
-- The revisions of a BOQ header (CBillOfQuantity.ReviseBOQ writes them, RemoveBOQRevision reads them by BOQ_REV_ID).
CREATE TABLE IF NOT EXISTS BOQ_HDR_REV (BOQ_REV_ID integer PRIMARY KEY);
ALTER TABLE BOQ_HDR_REV ADD COLUMN IF NOT EXISTS REV_NUMBER varchar(200), ADD COLUMN IF NOT EXISTS REV_DESCRIPTION varchar(4000), ADD COLUMN IF NOT EXISTS BOQ_ID integer,
    ADD COLUMN IF NOT EXISTS INT_REV_NO integer, ADD COLUMN IF NOT EXISTS REMARKS varchar(4000), ADD COLUMN IF NOT EXISTS ORDER_SPECIALISATION_ID integer, ADD COLUMN IF NOT EXISTS ORDER_ID integer,
    ADD COLUMN IF NOT EXISTS CREATED_BY integer, ADD COLUMN IF NOT EXISTS CREATED_ON timestamp;
-- A BOQ as it stood at each internal revision, kept by ReviseBOQ (BILL_OF_QUANTITIES #3001-#3004: the header, its items, their rate
-- split-ups and area quantities) and removed with the revision (RemoveBOQRevision, BOQ #3/#5/#6/#7@CBillOfQuantity.RemoveBOQRevision).
CREATE TABLE IF NOT EXISTS BOQ_HDR_HIST (BOQ_ID integer NOT NULL, INT_REV_NO integer NOT NULL, ORDER_ID integer, ORDER_SPECIALISATION_ID integer, CREATED_BY integer,
    CREATED_ON timestamp, MODIFIED_BY integer, MODIFIED_ON timestamp, LAST_EDITED_BY integer, LAST_EDITED_ON timestamp);
CREATE TABLE IF NOT EXISTS BOQ_ITEM_DTL_HIST (BOQ_ITEM_ID integer NOT NULL, BOQ_ID integer NOT NULL, INT_REV_NO integer NOT NULL, BOQ_ITEM_TYPE integer, BOQ_PARENT_ITEM_ID integer,
    LEVEL integer, BOQ_ITEM_CODE varchar(200), BOQ_ITEM_DESCRIPTION varchar(4000), BOQ_ITEM_SHORT_DESCRIPTION varchar(1000), BOQ_ITEM_STATUS integer, BOQ_TYPE_ID integer,
    BUDGET_LINEITEM_ID integer, UOM_ID integer, CURRENCY_ID integer, QTY numeric(28,8), RATE numeric(28,8), ESTIMATED_RATE numeric(28,8), TAX_PERCENTAGE numeric(28,8),
    TAX_AMOUNT numeric(28,8), MAKE varchar(1000), MODEL varchar(1000), MATERIAL_CODE varchar(1000), REMARKS varchar(4000), CREATED_BY integer, CREATED_ON timestamp,
    LAST_EDITED_BY integer, LAST_EDITED_ON timestamp, TENDER_FLAG integer);
CREATE TABLE IF NOT EXISTS BOQ_ITEM_RATE_SPLITUP_HIST (BOQ_ITEM_ID integer NOT NULL, BOQ_ID integer NOT NULL, INT_REV_NO integer NOT NULL, RATE_TYPE_ID integer,
    BOQ_ITEM_RATE numeric(28,8), BOQ_ITEM_TAX_PERCENTAGE numeric(28,8), BOQ_ITEM_TAX_AMOUNT numeric(28,8), LAST_EDITED_BY integer, LAST_EDITED_ON timestamp);
CREATE TABLE IF NOT EXISTS BOQ_ITEM_AREA_QTY_HIST (BOQ_ITEM_ID integer NOT NULL, BOQ_ID integer NOT NULL, INT_REV_NO integer NOT NULL, ORD_AREA_ID integer, QTY numeric(28,8),
    LAST_EDITED_BY integer, LAST_EDITED_ON timestamp);
-- Acknowledge (Biz_Transmittal #1): the acknowledgement a recipient records on the transmittal.
ALTER TABLE TRANSMITTAL_MST ADD COLUMN IF NOT EXISTS ACKNOWLEDGE_BY varchar(100), ADD COLUMN IF NOT EXISTS ACKNOWLEDGE_ON timestamp, ADD COLUMN IF NOT EXISTS ACK_REF varchar(400),
    ADD COLUMN IF NOT EXISTS ACK_BY_SYS varchar(100), ADD COLUMN IF NOT EXISTS ACK_ON_SYS timestamp;
-- ManageTranstype (CProjects.ManageTranstype): the numbering blocks reserved for a project's transmittal types, one BLK_RESERVE_ID each
-- (SYS_COUNTERS.BLK_RESERVE_ID), changed and taken off by that id (BizLogic #17/#30214@CProjects.ManageTranstype), read back as TRANS_AUTO_GEN_VALUES
CREATE TABLE IF NOT EXISTS ORDER_TRANS_AUTO_GEN_VALUES (BLK_RESERVE_ID integer PRIMARY KEY, ORDER_ID integer NOT NULL, TRANS_TYPE_CODE varchar(50) NOT NULL,
    NUM_TEMPLATE_ID integer, BLK_ID integer, START_SERIAL_NO integer);
-- ManageTranstype adds a type's distribution options under this name; they are the project's options that ORDER_TRANS_DISTRIBUTION_OPTION holds
CREATE OR REPLACE VIEW DISTRIBUTION_OPTION_ORDER AS SELECT ORDER_ID, TRANS_TYPE_CODE, DOC_TYPE, NEED_REF_DOC FROM ORDER_TRANS_DISTRIBUTION_OPTION;
-- SaveGenealogySettings (CGenealogy.SaveGenealogySettings/.ValidateSaveGenealogySettings): a document level's numbering from file properties, approval-code map, copy-out and check-out
-- paths per project, user/group notification and resource pools, distribution options and default levels; read back by GetGenealogySettings.
-- CONFIG_SYS_LOV: the system value lists the object-number setting (CONFIG_ID 204) is checked against.
CREATE TABLE IF NOT EXISTS CONFIG_SYS_LOV (CONFIG_SYS_LOV_ID integer PRIMARY KEY, VALUE varchar(400));
CREATE TABLE IF NOT EXISTS DP_LEVEL_DOC_AD_NUMBER_OPTION (GENO_KEY integer NOT NULL, OBJECT_PROPERTIES varchar(200) NOT NULL, NUMBER_FROM varchar(100), NUMBER_LENGTH varchar(100),
    NUMBER_TO integer, POSITION_FROM integer, POSITION_TO integer, LAST_EDITED_BY varchar(100), LAST_EDITED_ON timestamp);
CREATE TABLE IF NOT EXISTS DP_LEVEL_DOC_APPR_MAP (GENO_KEY integer NOT NULL, APP_STAT_CODE varchar(50) NOT NULL, DESCRIPTION varchar(4000), CLIENT_CODE varchar(200),
    RESPONSE_VALUE integer, FIRST_ANTICIPATED integer, REVISION_REQUIRED integer);
CREATE TABLE IF NOT EXISTS DOC_COPYOUT_PATH_CONFIG (GENO_KEY integer NOT NULL, PROJECT_ID integer NOT NULL, COPYOUT_PATH varchar(1000), IS_OVERRIDE_PATH integer);
CREATE TABLE IF NOT EXISTS DOC_CHECKOUT_PATH_CONFIG (GENO_KEY integer NOT NULL, PROJECT_ID integer NOT NULL, CHKOUT_PATH varchar(1000), IS_OVERRIDE_PATH integer);
ALTER TABLE DP_LEVEL_DOC_NOTIFICATION_RESOURCE_POOL ADD COLUMN IF NOT EXISTS FILTER_PROJECTS integer, ADD COLUMN IF NOT EXISTS NOTIFY_ON_OBSOLETE integer,
    ADD COLUMN IF NOT EXISTS NOTIFY_ON_REVOKE integer, ADD COLUMN IF NOT EXISTS NOTIFY_ON_RELEASE integer, ADD COLUMN IF NOT EXISTS NOTIFY_ON_CLENT_COMMENT integer,
    ADD COLUMN IF NOT EXISTS NOTIFY_ON_LIVE_COMMENT_EXPIRY integer, ADD COLUMN IF NOT EXISTS NOTIFY_DOC_MODIFIED_USERS integer, ADD COLUMN IF NOT EXISTS LOGIN_NAME varchar(100);
CREATE TABLE IF NOT EXISTS DP_LEVEL_DOC_NOTIFICATION_GROUP_POOL (GENO_KEY integer NOT NULL, GROUP_CODE integer NOT NULL, FILTER_PROJECTS integer, NOTIFY_ON_ADD integer,
    NOTIFY_ON_EDIT integer, NOTIFY_ON_OBSOLETE integer, NOTIFY_ON_REVOKE integer, NOTIFY_ON_RELEASE integer, NOTIFY_ON_CLENT_COMMENT integer, NOTIFY_ON_LIVE_COMMENT_EXPIRY integer,
    NOTIFY_DOC_MODIFIED_USERS integer, NOTIFY_ON_DELETE integer, NOTIFY_ON_REPLACE integer, NOTIFY_ON_CHECKIN integer);
-- The resource pools: DURATION is read by CProjects (the task resources of a document task's level).
CREATE TABLE IF NOT EXISTS DP_LEVEL_DOC_RESOURCE_POOL (GENO_KEY integer NOT NULL, USER_ID integer NOT NULL, LOGIN_NAME varchar(100), USER_TYPE integer, FLTR_WF_RES integer,
    IS_MODIFIED integer, DURATION integer);
CREATE TABLE IF NOT EXISTS DP_LEVEL_DOC_GRP_RESOURCE_POOL (GENO_KEY integer NOT NULL, GROUP_CODE integer NOT NULL, USER_TYPE integer, FLTR_WF_RES integer, IS_MODIFIED integer,
    DURATION integer);
CREATE TABLE IF NOT EXISTS DISTRIBUTION_OPTION_GENEALOGY (GENO_KEY integer NOT NULL, DOC_TYPE integer NOT NULL, NEED_REF_DOC integer);
CREATE TABLE IF NOT EXISTS DP_LEVEL_DOC_DEFAULT_GENO_KEY (GENO_KEY integer NOT NULL, DEF_GENO_TYPE integer NOT NULL, DEF_GENO_KEY integer NOT NULL);
-- Tables the document paths name that stop before them or read them only (tab_docs list; see README rows 3, 18, 27, 28, 30, 31, 33, 61):
-- DOC_REF_DOC: reference links LinkDocument/UpdateAssoDocumentWithLatest write and check (behind their rights check).
CREATE TABLE IF NOT EXISTS DOC_REF_DOC (IDOC_ID integer NOT NULL, DOC_INT_REV_NO integer, REF_IDOC_ID integer NOT NULL, REF_INT_REV_NO integer, REF_VERSION_NO integer,
    REF_FILE_ID integer, REF_USER_REV_NO_VALUE varchar(200), DESCRIPTION varchar(4000), LOGIN_NAME varchar(100), REFERRED_BY integer, REFERRED_ON timestamp,
    LAST_EDITED_BY varchar(100), LAST_EDITED_ON timestamp);
-- DOC_ANNOT_COMMENTS: comments AddAssoDocument copies with a replicated associated document (behind its rights check).
CREATE TABLE IF NOT EXISTS DOC_ANNOT_COMMENTS (COMMENT_ID integer PRIMARY KEY, ASSO_ID integer, IDOC_ID_ASSO integer, ASSOCIATION_TYPE integer, COMMENT_TEXT varchar(4000),
    COMMENT_BY varchar(200), LAST_EDITED_BY varchar(100), LAST_EDITED_ON timestamp);
-- DOC_INFO_DEL: deleted documents (ValidateTimeSheet looks a document up here when DOC_INFO has it no longer; GetDeletedDocumentDetails).
CREATE TABLE IF NOT EXISTS DOC_INFO_DEL (IDOC_ID integer NOT NULL);
-- GTT_INFO: the GTT a GTT document belongs to (ValidateCheckin).
CREATE TABLE IF NOT EXISTS GTT_INFO (GTT_ID integer NOT NULL, DOC_ID integer);
-- PDF_CONVERSION_INSTANCES: which object operations convert to PDF (NeedPDFConversion on Checkin/Release); PDF_CONVERSION_REQUEST: the queue CreatePDFRequest writes (behind its PDF licence check).
CREATE TABLE IF NOT EXISTS PDF_CONVERSION_INSTANCES (OBJECT_TYPE integer NOT NULL, OPERATION_ID integer NOT NULL, CHECK_STATE integer);
CREATE TABLE IF NOT EXISTS PDF_CONVERSION_REQUEST (QUEUE_ID integer PRIMARY KEY, PROCESS_QUEUE integer, FILE_ID integer, IS_MAIN integer, LOGIN_NAME varchar(100), STATUS integer,
    CREATED_BY varchar(100), CREATED_ON timestamp, ORIGINAL_FILENAME varchar(1000), PUBLISH_SERV_ID integer, OBJECT_TYPE integer, OBJECT_ID integer, OBJECT_ASSO_TYPE integer,
    PARENT_ID integer, DOC_REV_NO integer, DOC_VER_NO integer, PRIORITY integer);
-- TEMPLATE_HDR: templates AddDocument/UpdateDocument accept beside TEMPLATE_HEADER; TEMPLATE_HTML_LINK: a correspondence template's HTML file (Checkin).
CREATE TABLE IF NOT EXISTS TEMPLATE_HDR (TEMPLATE_ID integer PRIMARY KEY);
CREATE TABLE IF NOT EXISTS TEMPLATE_HTML_LINK (TEMPLATE_ID integer NOT NULL, FILE_ID integer);
-- WRENCH_DRIVE_AFFECTIVITY(_STATUS): drive access changes CreateWindowsAffectivityFlag records per user and per server (UpdateDocument, ManageResource,
-- ManageGenealogySecurity when the drive integration is on; it stops before them at WRENCH_DRIVE #55).
CREATE TABLE IF NOT EXISTS WRENCH_DRIVE_AFFECTIVITY (WS_ID integer NOT NULL, OBJECT_ID integer, OBJECT_TYPE integer, SERVER_ID integer, LOGIN_ID integer, OPERATION_ID integer,
    MODIFIED_DATE timestamp);
CREATE TABLE IF NOT EXISTS WRENCH_DRIVE_AFFECTIVITY_STATUS (WS_ID integer NOT NULL, SERVER_ID integer, STATUS integer, ATTEMPTS integer, REMARKS varchar(4000));
-- Risk sources a risk may name (RISK_REGISTER_DTL.RISK_SOURCE_ID): CreateRisk/UpdateRisk check the id (CRiskManagement.ValidateCreateRisk/.ValidateUpdateRisk), the risk log names its code (CUtility.GetRefrenceValue)
CREATE TABLE IF NOT EXISTS RISK_SOURCE_MASTER (RISK_SOURCE_ID integer PRIMARY KEY, RISK_SOURCE_CODE varchar(100));
-- Files put on a bid (ManageBidAttachments, CTender.GetTenderVendorList, from CreateBid/UpdateBid); ids from the tender counter NEXT_BID_ATTACHMENT_ID
CREATE TABLE IF NOT EXISTS TENDER_BID_ATTACHMENTS (BID_ATTACHMENT_ID integer PRIMARY KEY, FILE_ID integer, BID_ID integer, DESCRIPTION varchar(4000));
-- A user's mail signature file, by login name and correspondence mode (GetConfiguredMail, CMail.GetConfiguredMail, for a template holding <<Signature>>)
CREATE TABLE IF NOT EXISTS CORRESPONDENCE_SIGNATURE (LOGIN_NAME varchar(100), CORR_MODE integer, FILE_ID integer);
-- Message contents held as defaults: a mail naming one keeps its id (ProcessInternalMail, CMail.ProcessInternalMail); the scheduled move of contents skips them (CUtility.ManageScheduledProcess)
CREATE TABLE IF NOT EXISTS MESSAGE_CONTENT_MASTER_DEFAULT (MESSAGE_CONTENT_ID integer PRIMARY KEY);
-- Rate types of a rate split-up (BOQ_ITEM_RATE_SPLITUP, TENDER_BID_DTL_RATE_SPLITUP .RATE_TYPE_ID): ManageBOQ checks and names them (CBillOfQuantity.ValidateManageBOQ/.LogOperation), ValidateManageBidDetails checks a bid's (TENDER #68@CTender.ValidateManageBidDetails)
CREATE TABLE IF NOT EXISTS RATE_TYPE_MASTER (RATE_TYPE_ID integer PRIMARY KEY, RATE_TYPE_DESCRIPTION varchar(400));
-- Who may hand out a user group: ValidateCreateUser/ValidateUpdateUser/ValidateManageUsersInGroup count a non-superuser
-- caller's row for the group, then the group's rows (a group with rows is refused to callers without one)
CREATE TABLE IF NOT EXISTS USER_GROUP_ACCESS (GROUP_CODE integer NOT NULL, USER_ID integer NOT NULL);
-- Transmittal (report) templates: ValidateCreateTypeMaster checks a document type's TEMPLATE_ID against those of object type
-- TRANSMITTAL_DOCUMENT_LINKS, ValidateUpdateTypeMaster whether one is taken, and the project log names a REPORT_TEMPLATE_ID by TEMPLATE_NAME
CREATE TABLE IF NOT EXISTS TRANSMITTAL_TEMPLATE (TEMPLATE_ID integer PRIMARY KEY, TEMPLATE_NAME varchar(200), OBJECT_TYPE integer);
-- The files attached to a meeting (CMeeting.CreateMeeting/UpdateMeeting through CDocument.ManageFile), read by MEETING #18
CREATE TABLE IF NOT EXISTS MEETING_ATTACHMENTS (MEETING_ID integer NOT NULL, FILE_ID integer NOT NULL, REMARKS varchar(4000));
-- The cause codes a change request's requests may name (ValidateCreateCR, ValidateUpdateCR count the code; no entry writes them)
CREATE TABLE IF NOT EXISTS CAUSE_CODE_MSTR (CAUSE_CODE integer PRIMARY KEY);
-- The shapes and sources a part may name (CPart.ValidatePartProperties counts the id; no entry writes them)
CREATE TABLE IF NOT EXISTS SHAPE_MASTER (SHAPE_ID integer PRIMARY KEY);
CREATE TABLE IF NOT EXISTS SOURCE_MASTER (SOURCE_ID integer PRIMARY KEY);
-- The product structure usages a class may be linked to (ValidateManageCustomCharClassObjectLink counts the id; no entry writes them)
CREATE TABLE IF NOT EXISTS BOM_USAGE_MASTER (BOM_USAGE_ID integer PRIMARY KEY);
-- The documents (at their revision) linked to a project's line items (CProjects.ManageLineItems)
CREATE TABLE IF NOT EXISTS ORDER_LINE_ITEMS_DOCUMENTS (ORD_LINE_ITEM_ID integer NOT NULL, IDOC_ID integer NOT NULL, INT_REV_NO integer);
-- Task level: the actual effort booked on a task by role (CWorkBreakdownStructure.ManageRoleActualDuration) and by
-- resource (ManageResourceActualDuration); ids from WBS_COUNTERS, as their project-level twins ORDER_GROUP_ACTUAL/ORDER_RESOURCE_ACTUAL.
CREATE TABLE IF NOT EXISTS WBS_TASK_GROUP_ACTUAL (
    WBS_TASK_GROUP_ACTUAL_ID integer PRIMARY KEY, TASK_ID integer NOT NULL, GROUP_ID integer NOT NULL, ACTIVITY_ID integer, DISCIPLINE_CODE varchar(50),
    ACTUAL_DATE timestamp, ACTUAL_DURATION numeric(18,4), BOOKING_CODE_ID integer);
CREATE TABLE IF NOT EXISTS WBS_TASK_RESOURCE_ACTUAL (
    WBS_TASK_RESOURCE_ACTUAL_ID integer PRIMARY KEY, TASK_ID integer NOT NULL, LOGIN_NAME varchar(200) NOT NULL, GROUP_ID integer, ACTIVITY_ID integer,
    DISCIPLINE_CODE varchar(50), ACTUAL_DATE timestamp, ACTUAL_DURATION numeric(18,4), BOOKING_CODE_ID integer);
-- The files related to a task. The code writes and checks them under TASK_RELATED_FILES (ManageTask's related-file create:
-- ValidateAttachRelatedFile, AttachRelatedFile; RemoveRelatedFile) and the task details read them under WBS_TASK_RELATED_FILES
-- (BIZ_WorkBreakdown #1): one table, the view gives it the code's name.
ALTER TABLE WBS_TASK_RELATED_FILES ADD COLUMN IF NOT EXISTS REF_OBJECT_ID varchar(400), ADD COLUMN IF NOT EXISTS REF_OBJECT_TYPE varchar(100),
    ADD COLUMN IF NOT EXISTS ATTACHED_BY integer, ADD COLUMN IF NOT EXISTS ATTACHED_ON timestamp;
CREATE OR REPLACE VIEW TASK_RELATED_FILES AS SELECT * FROM WBS_TASK_RELATED_FILES;
-- AttachRelatedFile numbers each related file from WBS_COUNTERS (GetNextId RelatedFileId: NEXT_RELATED_FILE_ID).
ALTER TABLE WBS_COUNTERS ADD COLUMN IF NOT EXISTS NEXT_RELATED_FILE_ID integer NOT NULL DEFAULT 1;
-- The purposes a file is related to a task for (PURPOSE_ID checked by ValidateAttachRelatedFile/ValidateUpdateRelatedFile; the task log names ASSOC_PURPOSE).
CREATE TABLE IF NOT EXISTS ASSOCIATION_PURPOSE (PURPOSE_ID integer PRIMARY KEY, ASSOC_PURPOSE varchar(400));
-- The check points a checklist item (ITEM_TYPE 0) may name (UpdateCheckList checks CHECK_POINT_ID and takes CHECK_POINT_DESCRIPTION for its log).
CREATE TABLE IF NOT EXISTS CHECK_POINT_MASTER (CHECK_POINT_ID integer PRIMARY KEY, CHECK_POINT_DESCRIPTION varchar(4000));
-- The other units a task's origin of type OTHERS names (ValidateCreateTask/ValidateUpdateTask check ORGIN_NAME_CODE against OTHER_UNIT_CODE).
CREATE TABLE IF NOT EXISTS OTHUNIT_HDR_MSTR (OTHER_UNIT_CODE varchar(100) PRIMARY KEY);
-- The checklist a task names (WBS_DETAILS.CHECKLIST_ID): ValidateCompleteTask refuses to complete the task while its STATUS is 0, the task log names it by DESCR.
CREATE TABLE IF NOT EXISTS CHKL_TRN_HDR (CHKL_TRN_ID integer PRIMARY KEY, STATUS integer, DESCR varchar(4000));
-- A task's resources with their share of its duration (AddTaskResource on ManageTask's INPUT_TASK_RESOURCES_CREATE; PasteTask copies them).
CREATE TABLE IF NOT EXISTS WBS_TASK_RESOURCE_DUR (TASK_ID integer NOT NULL, LOGIN_NAME varchar(200) NOT NULL, TASK_REVNO integer, DURATION numeric(18,4),
    GROUP_CODE integer, LAST_EDITED_BY varchar(200), LAST_EDITED_ON timestamp);
-- The correspondence attached to a task (ManageTask's update through ManageCorrespondence; PasteTask copies them).
CREATE TABLE IF NOT EXISTS TASK_CORRESPONDENCE (TASK_ID integer NOT NULL, INT_REV_NO integer, CORR_ID integer NOT NULL, GROUP_CAPTION varchar(400));
-- The action items of minutes a task may be related to (ValidateAttachRelatedItem checks ITEM_ID; the task log names ITEM_HEADER;
-- CWorkflow.GetStatus_ActionItem reads STATUS).
CREATE TABLE IF NOT EXISTS MOM_DETAILS (ITEM_ID integer PRIMARY KEY, ITEM_HEADER varchar(4000), STATUS integer);
-- The purposes a routing may be forwarded for (ValidateForward refuses a FORWARD_PURPOSE_ID with no active row, IS_ACTIVE 1).
CREATE TABLE IF NOT EXISTS FORWARD_PURPOSE_MASTER (FORWARD_PURPOSE_ID integer PRIMARY KEY, IS_ACTIVE integer NOT NULL DEFAULT 1);
-- Risk causes, master 109 of the master engine (MASTER_HEADER names this table; CMaster.AdditionalValidateRemoveMaster refuses to remove a cause
-- RISK_CAUSE_ANALYSIS uses); ManageRiskCauseAnalysis checks and names the causes by RISK_CAUSE_ID and RISK_CAUSE_CODE.
CREATE TABLE IF NOT EXISTS RISK_CAUSE_MASTER (RISK_CAUSE_ID integer PRIMARY KEY, RISK_CAUSE_CODE varchar(100) NOT NULL);
-- Who completed a submittal and when (CompleteSubmittal sets them; GetSubmittalDetails reads the header).
ALTER TABLE SUBMITTAL_MST ADD COLUMN IF NOT EXISTS COMPLETED_BY varchar(100), ADD COLUMN IF NOT EXISTS COMPLETED_ON timestamp;
-- RegisterSubmittalFiles writes a submittal file's registration (REGISTERED_BY/ON, the registered FILE_ID and its document
-- IDOC_ID, SUBMITTALS #6@CSubmittal.RegisterSubmittalFiles) and reads the submittal's external agency transmission number (EXT_AGENCY_TRN_NO).
ALTER TABLE SUBMITTAL_MST ADD COLUMN IF NOT EXISTS EXT_AGENCY_TRN_NO varchar(200);
ALTER TABLE SUBMITTAL_DET ADD COLUMN IF NOT EXISTS REGISTERED_BY varchar(100), ADD COLUMN IF NOT EXISTS REGISTERED_ON timestamp, ADD COLUMN IF NOT EXISTS IDOC_ID integer;
-- A package user's approval result (ApprovePackage writes RESPONSE; GetPackageWorkspace's lists read it).
ALTER TABLE PACKAGE_USERS_HISTORY ADD COLUMN IF NOT EXISTS RESPONSE integer;
-- SubmitPackage: the day a package was submitted.
ALTER TABLE PACKAGE_HDR ADD COLUMN IF NOT EXISTS SUBMITTED_ON timestamp;
-- ApprovePackage: the day a package was approved, the day each reviewer finished, and the process mark it clears.
ALTER TABLE PACKAGE_HDR ADD COLUMN IF NOT EXISTS APPROVED_ON timestamp;
ALTER TABLE PACKAGE_USERS_HISTORY ADD COLUMN IF NOT EXISTS COMPLETED_ON timestamp, ADD COLUMN IF NOT EXISTS PROCESS_ID integer;
-- A mail's push notification is sent once (CMail.PushNotification reads the status and sets it to 1 once sent).
ALTER TABLE MAIL_BOX ADD COLUMN IF NOT EXISTS PUSH_NOTIFICATION_STATUS integer NOT NULL DEFAULT 0;
-- DetachTransmittalDocs: a document detached from a released transmittal is logged (its id from CONFIG_TRANSMITTAL's
-- NEXT_TRANS_DOC_DET_DEL_ID, the detaching user's id and the time).
CREATE TABLE IF NOT EXISTS TRANS_DOC_DET_DEL (ID integer PRIMARY KEY, DELETED_BY integer, DELETED_ON timestamp, IDOC_ID integer, TRANS_ID integer);
-- A specialisation's name, read by CProjects.ManageOrderSpecialisation for its log line.
ALTER TABLE SPECIALISATION_MASTER ADD COLUMN IF NOT EXISTS SPECIALISATION_NAME varchar(255);
-- ManageBOQ marks the BOQ header whose items it changed (BILLOFQUANTITY #12) and checks a component's BOQ type against its master.
ALTER TABLE BOQ_HDR ADD COLUMN IF NOT EXISTS LAST_EDITED_BY integer, ADD COLUMN IF NOT EXISTS LAST_EDITED_ON timestamp;
CREATE TABLE IF NOT EXISTS BOQ_TYPE_MASTER (BOQ_TYPE_ID integer PRIMARY KEY, BOQ_TYPE_NAME varchar(200));
-- ManageBOQ's area quantities of a BOQ item (BOQ_ITEM_AREA_QTY, read by BILLOFQUANTITY #13) and who last edited a rate split-up row (#14 reads only those).
CREATE TABLE IF NOT EXISTS BOQ_ITEM_AREA_QTY (BOQ_ITEM_ID integer NOT NULL, ORD_AREA_ID integer NOT NULL, QTY numeric(28,8), LAST_EDITED_BY integer, LAST_EDITED_ON timestamp);
ALTER TABLE BOQ_ITEM_RATE_SPLITUP ADD COLUMN IF NOT EXISTS LAST_EDITED_BY integer, ADD COLUMN IF NOT EXISTS LAST_EDITED_ON timestamp;
-- Who approved or rejected a certificate of payment, and when (ApproveCOP/RejectCOP set them through CERTIFICATE_OF_PAYMENT #1@CCertificateOfPayment.ApproveCOP).
ALTER TABLE COP_HDR ADD COLUMN IF NOT EXISTS SUBMITTED_BY integer, ADD COLUMN IF NOT EXISTS APPROVED_BY integer, ADD COLUMN IF NOT EXISTS APPROVED_ON timestamp, ADD COLUMN IF NOT EXISTS REJECTED_BY varchar(100), ADD COLUMN IF NOT EXISTS REJECTED_ON timestamp;
-- The log of mails sent through SMTP (CMail.SendMailUsingSMTP writes a row before each send of a saved mail, numbered by
-- CONFIG_MAIL.NEXT_EXT_MAIL_LOG_ID, and puts the error, at most 1000 characters, on it when the send fails)
CREATE TABLE IF NOT EXISTS EXT_MAIL_LOG (LOG_ID integer PRIMARY KEY, MAIL_ID integer NOT NULL, MAIL_FROM varchar(400), MAIL_TO text,
    SUBJECT varchar(1000), SEND_DATE timestamp, ERROR varchar(1000));
-- Who last edited a BOQ item (ManageBOQ's edit, UPDATE_BOQ_ITEM_DTL) and the images and attachments ManageBOQ links to
-- BOQ items (BOQ_ITEM_RELATED_OBJECTS, LINK_TYPE BillOfQuantity.LinkTypes; read back by GetOldData, BIZLOGIC #4/#5@CBillOfQuantity.GetOldData).
ALTER TABLE BOQ_ITEM_DTL ADD COLUMN IF NOT EXISTS LAST_EDITED_BY integer, ADD COLUMN IF NOT EXISTS LAST_EDITED_ON timestamp;
-- ManageBOQ on a tender flags the BOQ item of a tender BOQ line put on a tender (1) or taken off (0) (TENDER #1003@CTender.ManageBOQ).
ALTER TABLE BOQ_ITEM_DTL ADD COLUMN IF NOT EXISTS TENDER_FLAG integer;
CREATE TABLE IF NOT EXISTS BOQ_ITEM_RELATED_OBJECTS (BOQ_ITEM_ID integer NOT NULL, OBJECT_ID integer NOT NULL, OBJECT_TYPE integer NOT NULL, LINK_TYPE integer NOT NULL,
    DESCRIPTION varchar(4000), CREATED_BY integer, CREATED_ON timestamp);
-- Custom properties of a BOQ item (GetCustomObjectTableName of oBILLOFQUANTITY; BizLogic #10@CCustomProperties.ValidateSaveCustomProperties).
CREATE TABLE IF NOT EXISTS CUSTOM_BOQ_CHAR_DETAILS (OBJECT_TYPE integer, OBJECT_ID integer NOT NULL, OBJECT_REV_NO integer);
CREATE TABLE IF NOT EXISTS CUSTOM_BOQ_CHAR_DETAILS_REV (OBJECT_TYPE integer, OBJECT_ID integer NOT NULL, OBJECT_REV_NO integer);
-- The mail map of an external contact and its rows, which ManageResource clears when it takes the contact off a project (RESOURCE #2/#15/#16).
CREATE TABLE IF NOT EXISTS EMAIL_MAP (EMAIL_ADDRESS_ID integer NOT NULL);
CREATE TABLE IF NOT EXISTS EMAIL_MAP_DTL (EMAIL_ADDRESS_ID integer NOT NULL);
-- SubmitCOP records when a certificate was submitted; CertifyCOP who certified it and when it ran. REJECTED_BY
-- (above) is text: SubmitCOP and CertifyCOP blank it as a text, ApproveCOP and RejectCOP write it as a number.
ALTER TABLE COP_HDR ADD COLUMN IF NOT EXISTS SUBMITTED_ON timestamp, ADD COLUMN IF NOT EXISTS CERTIFIED_BY integer, ADD COLUMN IF NOT EXISTS CERTIFIED_ON_SYS timestamp;
-- Scheduled processes run (CUtility.ManageScheduledProcess): one row per request processed, with the status its operation left.
CREATE TABLE IF NOT EXISTS SCHEDULED_PROCESS_HISTORY (
    BACKGROUND_PROCESS_ID integer, OBJECT_ID integer, OBJECT_TYPE integer, OPERATION_ID integer, PARENT_PROCESS_ID integer, PROCESS_DATE timestamp, STATUS integer);
-- GetRoleBasedMeetingMail (CONFIG #1@CMeeting.GetRoleBasedMeetingMail) reads the meeting operations' texts per sub-operation (role or event); ProcessMomEscalation marks a mailed escalation.
ALTER TABLE MEETING_MAIL_CONFIG ADD COLUMN IF NOT EXISTS SUB_OPERATION_ID integer;
ALTER TABLE MEETING_MINUTES_ESCALATION ADD COLUMN IF NOT EXISTS MINUTES_ESCALATION_STATUS integer NOT NULL DEFAULT 0;
-- ManageScheduledProcess (operation 3) moves a workflow message content's text into a file of the vault (MAIL #1034@CUtility.ManageScheduledProcess); GetWFCommentLogDetails reads it back from there.
ALTER TABLE MESSAGE_CONTENT_MASTER ADD COLUMN IF NOT EXISTS MESSAGE_FILE_ID integer;
-- A task started or completed before its predecessor met the link keeps the warning on the link (BIZLOGIC_WBS #7, ProcessTaskLinkingConstraints).
ALTER TABLE TASK_LINKED_WBS_DTL ADD COLUMN IF NOT EXISTS WARNING varchar(1000);
-- A task's event log (ManageTaskEventLog writes each entry with its version; GetTaskDetails' EventDetails reads them back),
-- its ids from WBS_COUNTERS (GetNextId: NEXT_EVENT_LOG_ID, NEXT_EVENT_LOG_VER_ID).
CREATE TABLE IF NOT EXISTS WBS_TASK_EVENT_LOG (
    EVENT_LOG_ID integer PRIMARY KEY, TASK_ID integer NOT NULL, TASK_REV_NO integer, CREATED_ON timestamp, USER_ID integer, VERSION_NO integer,
    REMARKS_HTML text, REMARKS_TEXT text, SOURCE_EVENT_LOG_ID integer, SOURCE_EVENT_LOG_VERSION_NO integer, STATUS integer,
    LAST_EDITED_BY integer, LAST_EDITED_ON timestamp);
ALTER TABLE WBS_COUNTERS ADD COLUMN IF NOT EXISTS NEXT_EVENT_LOG_ID integer NOT NULL DEFAULT 1,
    ADD COLUMN IF NOT EXISTS NEXT_EVENT_LOG_VER_ID integer NOT NULL DEFAULT 1;
-- Whether a document revision may take more than one squad check (derived-from association; 0: one at most), ValidateAddAssoDocument.
ALTER TABLE SYS_CONFIG ADD COLUMN IF NOT EXISTS ALLOW_MULTIPLE_SQUAD_CHECK integer NOT NULL DEFAULT 0;
-- The counter of document associations (DOC_INFO_ASSO.ASSO_ID, GetNextId Identifiers.Asso_Id; AddAssoDocument).
ALTER TABLE CONFIG_DOC ADD COLUMN IF NOT EXISTS NEXT_ASSO_ID integer NOT NULL DEFAULT 0;
-- Whether the documents of a folder are specters (SpecterDisposition; 0: none), which a reference to a specter needs (ValidateAddAssoDocument).
ALTER TABLE DP_LEVEL_DOC ADD COLUMN IF NOT EXISTS SPECTER_DISPOSITION integer NOT NULL DEFAULT 0;
-- The document registered for an association and who registered it when (UpdateAssoDocument, ASSOCIATION #229/#1019).
ALTER TABLE DOC_INFO_ASSO ADD COLUMN IF NOT EXISTS REGD_IDOC_ID integer, ADD COLUMN IF NOT EXISTS REGD_IDOC_ID_INT_REV_NO integer,
    ADD COLUMN IF NOT EXISTS REGISTERED_BY integer, ADD COLUMN IF NOT EXISTS REGISTERED_ON timestamp;
-- The most references to specters a document may hold (0: no limit), ValidateAddAssoDocument.
ALTER TABLE CONFIG_DOC ADD COLUMN IF NOT EXISTS SPECTER_COUNT integer NOT NULL DEFAULT 0;
-- A tender vendor sent its submission reminder (CTender.ProcessTenderReminderNotification, BIZLOGIC #1007@CTender.IsTenderAdministrativeUser).
ALTER TABLE TENDER_VENDORS ADD COLUMN IF NOT EXISTS REMINDER_MAIL_STATUS integer;
-- A correspondence's reply status, written by UpdateDocument (CDocument.UpdateDocument) and read by CDocument.ValidateReplace and SaveAsDocument.
ALTER TABLE DOC_CORRESPONDENCE ADD COLUMN IF NOT EXISTS REPLY_STATUS integer;
-- Whether a routing entry went to the user's workspace, which CMail.GetMailSendApproveRejectButton filters a document's open routings on (SENT_TO_WS = 2) and the workspaces list (CDocument.DeleteXrefFiles, CWorkBreakdownStructure.GetTaskWorkspace)
ALTER TABLE WF_RUN_ROUTING_HISTORY ADD COLUMN IF NOT EXISTS SENT_TO_WS integer;
-- The mail events a WBS notification is kept for (ValidateUpdateWBS reads an event's OBJECT_TYPE; GetWBSDetails lists them)
-- and a WBS's notification contents, written by UpdateWBS (CWorkBreakdownStructure.LogOperation) and read back by GetWBSDetails.
CREATE TABLE IF NOT EXISTS WBS_NOTIFICATION_EVENTS_MASTER (NOTIFICATION_EVENT_ID integer PRIMARY KEY, OBJECT_TYPE integer);
CREATE TABLE IF NOT EXISTS WBS_NOTIFICATION_CONTENTS (WBS_ID integer NOT NULL, MAIL_EVENT integer NOT NULL, MAIL_SUBJECT varchar(4000), MAIL_MESSAGE varchar(4000));
-- Whether a task node asks a document task's number before the task is scheduled (CWorkBreakdownStructure.ValidateUpdateTask/.ValidateTaskScheduleAndStartWorkflow/.ValidateStartExistingWorkflow read it).
ALTER TABLE DP_LEVEL_TASK ADD COLUMN IF NOT EXISTS DOC_NO_REQ_SCHE integer NOT NULL DEFAULT 0;
-- What a revise keeps of the revision it leaves (CDocument.Revise writes PREV_* from BIZLOGIC #421).
ALTER TABLE DOC_INFO ADD COLUMN IF NOT EXISTS PREV_INTR_STAT_ID integer, ADD COLUMN IF NOT EXISTS PREV_LCS_STATUS_ID integer, ADD COLUMN IF NOT EXISTS PREV_USER_REV_NO_VALUE varchar(50);
-- What a transmittal's release writes on its header (QMS #14/#12@CTransmittal.Release).
ALTER TABLE TRANSMITTAL_MST ADD COLUMN IF NOT EXISTS RELEASED_ON_SYS timestamp, ADD COLUMN IF NOT EXISTS HAS_TRANS_WF_RUN_STARTED integer NOT NULL DEFAULT 0;
-- Who revised a tender's revision and when (ReviseTender, CTender.ReviseTender, writes them through TENDER #1001; GetTenderRevisions #12 reads them).
ALTER TABLE TENDER_DTL ADD COLUMN IF NOT EXISTS REVISED_BY integer, ADD COLUMN IF NOT EXISTS REVISED_ON timestamp;
-- T-SQL's + of two texts in the given SQL (ReviseTender's REVISION, CTender.ReviseTender: RIGHT('00' + CAST(... as NVARCHAR), 2)).
DO $$ BEGIN IF NOT EXISTS (SELECT 1 FROM pg_operator WHERE oprname = '+' AND oprleft = 'text'::regtype AND oprright = 'text'::regtype) THEN CREATE OPERATOR + (LEFTARG = text, RIGHTARG = text, FUNCTION = textcat); END IF; END $$;
-- ManagePackageDocsResponse: a package document's response, its comments and the package user (PACKAGE_SUB_ID) who gave it;
-- the "Closed By" user row's response type; CompletePackage's completing user and day on the header.
ALTER TABLE PACKAGE_DOC_DET ADD COLUMN IF NOT EXISTS RESPONSE integer, ADD COLUMN IF NOT EXISTS COMMENTS varchar(4000), ADD COLUMN IF NOT EXISTS PACKAGE_SUB_ID integer;
ALTER TABLE PACKAGE_USERS_HISTORY ADD COLUMN IF NOT EXISTS RESPONSE_TYPE integer;
ALTER TABLE PACKAGE_HDR ADD COLUMN IF NOT EXISTS COMPLETED_BY varchar(100), ADD COLUMN IF NOT EXISTS COMPLETED_ON timestamp;
-- A checklist triggered on a workflow routing of its object (CChecklist.TriggerChecklist TriggerChecklist, CChecklistManager): the header
-- keeps the routing it was triggered on (TRIGGER_OBJECT_TYPE 12) and whether it recurs, the items the rule that triggered them.
ALTER TABLE CHECKLIST_TRIGGER_HDR ADD COLUMN IF NOT EXISTS TRIGGER_OBJECT_TYPE integer, ADD COLUMN IF NOT EXISTS TRIGGER_OBJECT_ID integer,
    ADD COLUMN IF NOT EXISTS RECURRING_ENTRY integer;
ALTER TABLE CHECKLIST_TRIGGER_DTL ADD COLUMN IF NOT EXISTS PARENT_ITEM_ID integer, ADD COLUMN IF NOT EXISTS IS_ACTIVE integer,
    ADD COLUMN IF NOT EXISTS MANUAL_ITEM_DESCRIPTION varchar(2000), ADD COLUMN IF NOT EXISTS RULE_ID integer;
-- A triggered checklist is written with its assignment (CHECKLIST_ASSIGN_ID: CChecklist.TriggerChecklist, CChecklistManager) and read by its
-- checklist and object (CChecklist.GetTriggeredCheckLists/.BulkImportChecklist/.CloseChecklist/.ManageTriggerUser, CChecklistManager): they are its assignment's, one value under both names.
CREATE OR REPLACE FUNCTION checklist_trigger_hdr_object() RETURNS trigger LANGUAGE plpgsql AS $$
BEGIN
    IF NEW.CHECKLIST_ASSIGN_ID IS NOT NULL AND NEW.OBJECT_ID IS NULL THEN
        SELECT A.CHECKLIST_ID, A.OBJECT_ID, A.OBJECT_TYPE INTO NEW.CHECKLIST_ID, NEW.OBJECT_ID, NEW.OBJECT_TYPE FROM CHECKLIST_ASSIGNMENT_HDR A WHERE A.CHECKLIST_ASSIGN_ID = NEW.CHECKLIST_ASSIGN_ID;
    END IF;
    RETURN NEW;
END $$;
CREATE OR REPLACE TRIGGER CHECKLIST_TRIGGER_HDR_OBJECT BEFORE INSERT ON CHECKLIST_TRIGGER_HDR FOR EACH ROW EXECUTE FUNCTION checklist_trigger_hdr_object();
-- The view over the object types' custom property tables, which CCustomProperties.ModifyCustomObjectView builds again with
-- their fields once a class is linked to an object type. A fresh installation has it with its keys alone, so that the checklist rule
-- queries that join it (#4@CChecklist.ManageAutoChecklistAssignment, #14@CChecklist.TriggerChecklist) run before any class is linked.
CREATE OR REPLACE VIEW CUSTOM_OBJECT_CHAR_DETAILS AS SELECT CAST(NULL AS integer) AS OBJECT_TYPE, CAST(NULL AS integer) AS OBJECT_ID, CAST(NULL AS integer) AS OBJECT_REV_NO WHERE false;
