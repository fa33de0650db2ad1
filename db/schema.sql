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
    MAN_HOUR_RATE                                    integer,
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
CREATE TABLE GENEALOGY (
    GENO_KEY             integer PRIMARY KEY,
    PARENT_GENO_KEY      integer,
    GENO_NAME            varchar(400),
    GENO_TYPE            integer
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
CREATE TABLE PERSONAL_FOLDER (
    FOLDER_ID            integer PRIMARY KEY,
    FOLDER_NAME          varchar(400)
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
