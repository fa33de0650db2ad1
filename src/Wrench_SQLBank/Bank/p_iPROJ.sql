--#13 the WBS settings a new project reads: whether its WBS is made at once
SELECT AUTO_GEN_WBS, AUTO_GEN_ENQ_WBS FROM CONFIG_WBS
--#14 the project settings of a genealogy node ({0} GENO_KEY)
SELECT GENO_KEY, PROJECT_REVISION_SERIES_ID, TIMESHEET_LEVEL_ID FROM DP_LEVEL_PROJECT WHERE GENO_KEY = {0}
--#3001 the folder row of a new project ({0} ORDER_ID)
INSERT INTO ORDER_FOLDER (ORDER_ID) VALUES ({0})
--#3002 the enquiry code row of a new project ({0} ORDER_ID, {1} customer code)
INSERT INTO ORDER_ENQUIRY_CODE (ORDER_ID, CUSTOMER) VALUES ({0}, '{1}')
