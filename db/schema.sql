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

-- Users and user groups (job 2) ----------------------------------------------------------------------
ALTER TABLE SYS_CONFIG ADD COLUMN IF NOT EXISTS AUTHENTICATION_METHOD integer NOT NULL DEFAULT 0;            -- 1: two-factor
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
-- The plants (sites) a user works at, one of them the default
CREATE TABLE IF NOT EXISTS USER_PLANTS (
    USER_ID              integer NOT NULL,
    LOGIN_NAME           varchar(100),
    PLANT_ID             integer NOT NULL,
    IS_DEFAULT           integer NOT NULL DEFAULT 0
);
-- User groups and their members
CREATE TABLE IF NOT EXISTS USER_GROUP_MSTR (
    GROUP_CODE           integer PRIMARY KEY,
    GROUP_DESC           varchar(200) NOT NULL
);
CREATE TABLE IF NOT EXISTS USERS_IN_GROUP (
    GROUP_CODE           integer NOT NULL,
    USER_ID              integer NOT NULL,
    LOGIN_NAME           varchar(100),
    IS_PRIMARY           integer NOT NULL DEFAULT 0
);
-- Counters of the masters (CMaster.GetNextId), one row
CREATE TABLE IF NOT EXISTS COUNTERS_MASTER (
    NEXT_OPERATION_LOG_ID        integer NOT NULL DEFAULT 1,
    NEXT_USER_AUTHENTICATION_ID  integer NOT NULL DEFAULT 1,
    NEXT_USER_COST_ID            integer NOT NULL DEFAULT 1
);
-- What was done to the masters, by whom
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
-- Custom properties: fields, the classes that group them, the object types/modules a class is linked to, values
CREATE TABLE IF NOT EXISTS CUSTOM_CHAR_MSTR (
    CHAR_ID              integer PRIMARY KEY,
    CHAR_NAME            varchar(200) NOT NULL,
    CHAR_FIELD           varchar(100) NOT NULL,
    DATA_TYPE            integer NOT NULL DEFAULT 1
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
-- Control settings: what each setting is (object type, the table and column that keep it, its kind), list values
CREATE TABLE IF NOT EXISTS CONFIG_MSTR (
    CONFIG_ID            integer PRIMARY KEY,
    CONFIG_DESCRIPTION   varchar(400) NOT NULL,
    OBJECT_TYPE          integer NOT NULL,                 -- 10 genealogy level, 20 user, 38 origin
    CONFIG_TYPE          integer NOT NULL DEFAULT 0,       -- 1: saving it needs the security check
    CONFIG_TABLE_NAME    varchar(100) NOT NULL,
    CONFIG_FIELD_NAME    varchar(100) NOT NULL,
    CONFIG_DATA_TYPE     integer NOT NULL DEFAULT 1,
    REFERENCE_TABLE      varchar(100),
    REFERENCE_FIELD      varchar(100),
    IS_LOV               integer NOT NULL DEFAULT 0,
    IS_MANDATORY         varchar(1),
    DEFAULT_VALUE        varchar(400)
);
CREATE TABLE IF NOT EXISTS CONFIG_LOV (
    CONFIG_ID            integer NOT NULL,
    LOV_VALUE            varchar(400) NOT NULL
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
