--#3 DeleteMDRReportVerHist: the MDR report history rows of a deleted revision removed ({0} IDOC_ID, {1} object type 0, {2} INT_REV_NO)
DELETE FROM MDR_REPORT_VER_HIST WHERE OBJECT_ID = {0} AND OBJECT_TYPE = {1} AND INT_REV_NO = {2}
--#1 DeleteMDRReport: the MDR report rows of a deleted revision removed ({0} IDOC_ID, {1} object type 0, {2} INT_REV_NO)
DELETE FROM MDR_REPORT WHERE OBJECT_ID = {0} AND OBJECT_TYPE = {1} AND INT_REV_NO = {2}
--#2 DeleteMDRReportSettingsVerHist: the MDR report settings history of a deleted revision removed ({0} IDOC_ID, {1} object type 0, {2} INT_REV_NO)
DELETE FROM MDR_REPORT_SETTINGS_VER_HIST WHERE OBJECT_ID = {0} AND OBJECT_TYPE = {1} AND INT_REV_NO = {2}
