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
CREATE TABLE IF NOT EXISTS COUNTERS_MASTER (NEXT_OPERATION_LOG_ID integer NOT NULL DEFAULT 0);
ALTER TABLE COUNTERS_MASTER ADD COLUMN IF NOT EXISTS NEXT_OPERATION_LOG_ID integer NOT NULL DEFAULT 0;
CREATE TABLE IF NOT EXISTS MASTER_OPERATION_LOG (
    OPERATION_LOG_ID    integer PRIMARY KEY,
    OPERATION_TYPE      integer NOT NULL,
    MASTER_ID           integer NOT NULL,
    OBJECT_ID           integer,
    USER_ID             integer,
    LOG_TIME            timestamp,
    DESCRIPTION         varchar(2000),
    IP_ADDRESS          varchar(64)
);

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
ALTER TABLE CONFIG_MAIL ADD COLUMN IF NOT EXISTS NEXT_MAIL_ID integer NOT NULL DEFAULT 0;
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
