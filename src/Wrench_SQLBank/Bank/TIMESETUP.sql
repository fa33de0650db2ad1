--#3 CanSubmitTimeSheet (Config): the timesheet's submission-locking settings
SELECT ENABLE_SUBMISSION_LOCKING, LOCK_EFFECT_FROM, SUBMISSION_MODE FROM CONFIG_TIMESHEET
--#5 CanSubmitTimeSheet (GetTimeSheetDetails): whether time log {0} lies in a timesheet created by default (none is here, so the locks apply)
SELECT TL_ID, 0 AS ENABLE_TIMESHEET_LOCKING FROM TSHT_TIME_LOGS WHERE TL_ID = {0}
--#6 CanSubmitTimeSheet (GetTLEnterDate): time log {0} when its day is on or after {2}, the day locking takes effect ({1} is the client's UTC offset)
SELECT TL_ID, TL_DATE, CAST('{2}' AS timestamp) AS EFFECT_FROM FROM TSHT_TIME_LOGS WHERE TL_ID = {0} AND TL_DATE >= CAST('{2}' AS timestamp)
--#2 CheckGroupOperationPossible (CheckMultiSelection): the time logs of group {0} that differ from the new or edited log in one of its given fields ({1}: "FIELD <> value" joined by OR), of the statuses {2}
SELECT COUNT(*) AS CNT FROM TSHT_TIME_LOGS WHERE GROUP_ID = {0} AND ({1}) {2}
