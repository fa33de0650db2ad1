--#4 UpdatePackage: package {0} as PACKAGE_HDR keeps it, narrowed by the caller to VERSION_NO, PACKAGE_NUMBER, PACKAGE_CATEGORY, STATUS
SELECT * FROM PACKAGE_HDR WHERE PACKAGE_ID = {0}
--#1002 UpdatePackage: sets {0} (a SET list) on package {1}
UPDATE PACKAGE_HDR SET {0} WHERE PACKAGE_ID = {1}
--#1007 UpdatePackage: sets {0} (a SET list: login, type, sequence, planned finish) on the user {2} (PACKAGE_SUB_ID) of package {1}
UPDATE PACKAGE_USERS_HISTORY SET {0} WHERE PACKAGE_ID = {1} AND PACKAGE_SUB_ID = {2}
--#1011 UpdatePackage: the user row of type {3} (the lead reviewer's) of package {1} at version {2} takes {0} (a SET list: the lead reviewer's LOGIN_NAME)
UPDATE PACKAGE_USERS_HISTORY SET {0} WHERE PACKAGE_ID = {1} AND VERSION_NO = {2} AND TYPE = {3}
--#2013 UpdatePackage: a package of category 0 (no lead reviewer) loses the user row of type {2} of package {0} at version {1}
DELETE FROM PACKAGE_USERS_HISTORY WHERE PACKAGE_ID = {0} AND VERSION_NO = {1} AND TYPE = {2}
--#2009 UpdatePackage: removes transmittal user {1} of type {2} from package {0}
DELETE FROM PACKAGE_TRANS_USERS WHERE PACKAGE_ID = {0} AND LOGIN_NAME = '{1}' AND TYPE = {2}
