--#8@CChecklist UPDATE_NEXT_IDENTIFIER: reserves {2} ids of a counter and returns the counter after the increment ({0} counter table, {1} counter column, {2} count)
UPDATE {0} SET {1} = {1} + {2} RETURNING {1}
--#9@CCost.ManageCommitmentPaymentTermDistribution ManageCommitmentPaymentTermDistribution of CCost (SQLId.S_GET_DATE_FORMAT_PREFERENCE): the date format (without time) that names distributed terms; empty: dd/MM/yyyy
SELECT CUSTOM_DATE_FORMAT_WITH_OUT_TIME FROM SYS_CONFIG
--#8@CGenealogy GET_GENEALOGY_HEADER: a genealogy level's object type, level code and parent (-1 for a root level) ({0} GENO_KEY)
SELECT GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, COALESCE(PARENT_GENO_KEY, -1) AS PARENT_GENO_KEY FROM GENEALOGY WHERE GENO_KEY = {0}
--#7@CGenealogy GET_DP_PRIVILEGE: the levels of an object type whose settings take part ({0} GENO_KEY, PARENT_GENO_KEY or LEVEL_CODE, {1} its value, {2} object type)
SELECT GENO_KEY, PARENT_GENO_KEY, LEVEL_CODE FROM GENEALOGY WHERE CAST({0} AS varchar) = '{1}' AND OBJECT = {2}
--#1@CWorkBreakdownStructure.ValidateManageResourceActualDuration SYS_CONFIG: the time sheet settings (IS_PROJECT_MANDATORY, BLOCK_OLD_TIMELOG_DAYS, DISALLOW_OVERTIME_HOLIDAY_TIMELOG, DISALLOW_NORMAL_HOLIDAY_TIMELOG are kept)
SELECT * FROM CONFIG_TIMESHEET
