--#278 ManagePublishView: the number of view publications of a folder ({0}) that are copied to a new folder ({1})
SELECT count(*) AS COUNT FROM VIEW_PUBLISH WHERE OBJECT_ID = {0}
--#3015 ManagePublishView: copies the view publications of a folder ({3}) to a new folder ({2}) by a user ({1}), with ids from {0} on
INSERT INTO VIEW_PUBLISH (VIEW_PUBLISH_ID, VIEW_ID, OBJECT_ID, GROUP_CODE, IS_DEFAULT, PUBLISHED_ON, PUBLISHED_BY)
SELECT {0} - 1 + row_number() OVER (ORDER BY VIEW_PUBLISH_ID), VIEW_ID, {2}, GROUP_CODE, IS_DEFAULT, getdate(), '{1}' FROM VIEW_PUBLISH WHERE OBJECT_ID = {3}
--#1 a WBS with its own status and the progress settings of its project ({0} WBS_ID; CWorkBreakdownStructure.UpdateSummaryTaskDetailsForWBS reads STATUS and CALC_PROGRESS_BASED_ON)
SELECT * FROM (SELECT H.WBS_ID, H.ORDER_ID, H.STATUS, O.IS_PACKAGE_BASED_PROGRESS, O.CALC_PROGRESS_BASED_ON
               FROM WBS_HEADER H JOIN ORDER_MASTER O ON O.ORDER_ID = H.ORDER_ID) W
WHERE W.WBS_ID = {0}
--#274 CreateGuestPassword (CUtility.CreateGuestPassword): the one-time code {1} given to authentication id {0}, with the object it was given for and the guest already made for that id and object (0: none yet)
SELECT O.OBJECT_ID, O.OBJECT_TYPE, coalesce((SELECT max(G.GUEST_USER_ID) FROM GUEST_USER_AUTHENTICATION G WHERE upper(G.AUTHENTICATION_ID) = upper(O.AUTHENTICATION_ID) AND G.OBJECT_ID = O.OBJECT_ID AND G.OBJECT_TYPE = O.OBJECT_TYPE), 0) AS GUEST_USER_ID FROM WRENCH_OTP O WHERE O.AUTHENTICATION_ID = {0} AND O.OTP = {1}
--#1101 UpdateActualCompletionPercentage (CWorkBreakdownStructure.UpdateSummaryTaskDetailsForWBS): the actual percentage of the quantity tasks of WBS {0} (not summary tasks) from their actual against their budgeted quantity, at most 100
UPDATE WBS_DETAILS SET PERCENT_COMPLETED = least(100, round(100 * ACTUAL_QUANTITY / BUDGETED_QUANTITY, 4))
WHERE WBS_ID = {0} AND coalesce(IS_SUMMARY, 0) = 0 AND coalesce(BUDGETED_QUANTITY, 0) > 0 AND ACTUAL_QUANTITY IS NOT NULL
--#1016 UpdateActualCompletionPercentage (CWorkBreakdownStructure.UpdateSummaryTaskDetailsForWBS): the actual percentage of the other tasks of WBS {0} (not summary tasks) from their work percentage
UPDATE WBS_DETAILS SET PERCENT_COMPLETED = coalesce(WORK_PERCENT, PERCENT_COMPLETED, 0)
WHERE WBS_ID = {0} AND coalesce(IS_SUMMARY, 0) = 0 AND NOT (coalesce(BUDGETED_QUANTITY, 0) > 0 AND ACTUAL_QUANTITY IS NOT NULL)
--#1014 UpdateForecastCompletionPercentage (CWorkBreakdownStructure.UpdateSummaryTaskDetailsForWBS): refreshes the forecast work table of WBS {0}: each task that is not a summary task with the share of its forecast period gone by today (0 before its forecast start or with no forecast dates, 100 from its forecast finish on)
DELETE FROM WBSGANTT_FORECAST WHERE WBS_ID = {0};
INSERT INTO WBSGANTT_FORECAST (WBS_ID, TASK_ID, FORECAST_PERCENT)
SELECT WBS_ID, TASK_ID,
       CASE WHEN FORECAST_START_DATE IS NULL OR FORECAST_FINISH_DATE IS NULL OR getdate() < FORECAST_START_DATE THEN 0
            WHEN getdate() >= FORECAST_FINISH_DATE OR FORECAST_FINISH_DATE <= FORECAST_START_DATE THEN 100
            ELSE round(100 * extract(epoch FROM getdate() - FORECAST_START_DATE) / extract(epoch FROM FORECAST_FINISH_DATE - FORECAST_START_DATE), 4) END
FROM WBS_DETAILS WHERE WBS_ID = {0} AND coalesce(IS_SUMMARY, 0) = 0
--#1071 UpdateForecastCompletionPercentage (CWorkBreakdownStructure.UpdateSummaryTaskDetailsForWBS): a task of WBS {0} with task rules of its revision takes, in the forecast work table, the completion percentage of its rules whose forecast finish is gone by today (0 while none is)
UPDATE WBSGANTT_FORECAST G
SET FORECAST_PERCENT = coalesce((SELECT max(R.COMPLETION_PERCENTAGE) FROM WBS_TASK_RULES R WHERE R.TASK_ID = D.TASK_ID AND R.TASK_REV_NO = coalesce(D.TASK_REVNO, 0) AND R.FORECAST_FINISH_DATE <= getdate()), 0)
FROM WBS_DETAILS D
WHERE D.TASK_ID = G.TASK_ID AND G.WBS_ID = {0}
  AND EXISTS (SELECT 1 FROM WBS_TASK_RULES R WHERE R.TASK_ID = D.TASK_ID AND R.TASK_REV_NO = coalesce(D.TASK_REVNO, 0) AND R.FORECAST_FINISH_DATE IS NOT NULL)
--#1019 UpdateForecastCompletionPercentage (CWorkBreakdownStructure.UpdateSummaryTaskDetailsForWBS): the forecast percentage of the tasks of WBS {0} from the forecast work table
UPDATE WBS_DETAILS D SET FORECAST_PERCENT = G.FORECAST_PERCENT FROM WBSGANTT_FORECAST G WHERE G.TASK_ID = D.TASK_ID AND G.WBS_ID = {0}
--#1096 UpdateForecastCompletionPercentage (CWorkBreakdownStructure.UpdateSummaryTaskDetailsForWBS): a task of WBS {0} (not a summary task) that has finished is at its full forecast
UPDATE WBS_DETAILS SET FORECAST_PERCENT = 100 WHERE WBS_ID = {0} AND coalesce(IS_SUMMARY, 0) = 0 AND ACT_FINISH_DATE IS NOT NULL
--#1100 UpdateForecastCompletionPercentage (CWorkBreakdownStructure.UpdateSummaryTaskDetailsForWBS): tasks of WBS {0} that got no forecast figure (summary tasks before their roll-up) start from 0
UPDATE WBS_DETAILS SET FORECAST_PERCENT = coalesce(FORECAST_PERCENT, 0) WHERE WBS_ID = {0}
--#1015 UpdateForecastCompletionPercentage (CWorkBreakdownStructure.UpdateSummaryTaskDetailsForWBS): the forecast work table of WBS {0} is emptied once its figures are on the tasks
DELETE FROM WBSGANTT_FORECAST WHERE WBS_ID = {0}
--#36 UpdateSummaryTaskDetailsForWBS / UpdateForecastCompletionPercentage (CWorkBreakdownStructure.UpdateSummaryTaskDetailsForWBS): the deepest task level of WBS {0} (no row for a WBS with no tasks)
SELECT max(TASK_LEVEL) AS TASK_LEVEL FROM WBS_DETAILS WHERE WBS_ID = {0} HAVING count(*) > 0
--#1112 UpdateForecastCompletionPercentage (CWorkBreakdownStructure.UpdateSummaryTaskDetailsForWBS), progress by manual weightage: summary tasks ({0} = IS_SUMMARY 1) at level {1} of WBS {2} take the forecast percentages of their children weighted by their weightage (equal weights where none has one)
UPDATE WBS_DETAILS S
SET FORECAST_PERCENT = coalesce((SELECT CASE WHEN sum(coalesce(C.WEIGHTAGE, 0)) > 0 THEN sum(coalesce(C.FORECAST_PERCENT, 0) * coalesce(C.WEIGHTAGE, 0)) / sum(coalesce(C.WEIGHTAGE, 0)) ELSE avg(coalesce(C.FORECAST_PERCENT, 0)) END FROM WBS_DETAILS C WHERE C.PARENT_ID = S.TASK_ID AND C.WBS_ID = S.WBS_ID), 0)
WHERE S.IS_SUMMARY = {0} AND S.TASK_LEVEL = {1} AND S.WBS_ID = {2}
--#1113 UpdateForecastCompletionPercentage (CWorkBreakdownStructure.UpdateSummaryTaskDetailsForWBS), progress by effort: summary tasks ({0} = IS_SUMMARY 1) at level {1} of WBS {2} take the forecast percentages of their children weighted by their budgeted duration (equal weights where none has one)
UPDATE WBS_DETAILS S
SET FORECAST_PERCENT = coalesce((SELECT CASE WHEN sum(coalesce(C.BUDGETED_DURATION, 0)) > 0 THEN sum(coalesce(C.FORECAST_PERCENT, 0) * coalesce(C.BUDGETED_DURATION, 0)) / sum(coalesce(C.BUDGETED_DURATION, 0)) ELSE avg(coalesce(C.FORECAST_PERCENT, 0)) END FROM WBS_DETAILS C WHERE C.PARENT_ID = S.TASK_ID AND C.WBS_ID = S.WBS_ID), 0)
WHERE S.IS_SUMMARY = {0} AND S.TASK_LEVEL = {1} AND S.WBS_ID = {2}
--#1006 UpdateSummaryTaskDetailsForWBS (CWorkBreakdownStructure.UpdateSummaryTaskDetailsForWBS), progress by manual weightage: summary tasks ({0} = IS_SUMMARY 1) at level {1} of WBS {2} take the actual percentages of their children weighted by their weightage (equal weights where none has one)
UPDATE WBS_DETAILS S
SET PERCENT_COMPLETED = coalesce((SELECT CASE WHEN sum(coalesce(C.WEIGHTAGE, 0)) > 0 THEN sum(coalesce(C.PERCENT_COMPLETED, 0) * coalesce(C.WEIGHTAGE, 0)) / sum(coalesce(C.WEIGHTAGE, 0)) ELSE avg(coalesce(C.PERCENT_COMPLETED, 0)) END FROM WBS_DETAILS C WHERE C.PARENT_ID = S.TASK_ID AND C.WBS_ID = S.WBS_ID), 0)
WHERE S.IS_SUMMARY = {0} AND S.TASK_LEVEL = {1} AND S.WBS_ID = {2}
--#1104 UpdateSummaryTaskDetailsForWBS (CWorkBreakdownStructure.UpdateSummaryTaskDetailsForWBS), progress by effort: summary tasks ({0} = IS_SUMMARY 1) at level {1} of WBS {2} take the actual percentages of their children weighted by their budgeted duration (equal weights where none has one)
UPDATE WBS_DETAILS S
SET PERCENT_COMPLETED = coalesce((SELECT CASE WHEN sum(coalesce(C.BUDGETED_DURATION, 0)) > 0 THEN sum(coalesce(C.PERCENT_COMPLETED, 0) * coalesce(C.BUDGETED_DURATION, 0)) / sum(coalesce(C.BUDGETED_DURATION, 0)) ELSE avg(coalesce(C.PERCENT_COMPLETED, 0)) END FROM WBS_DETAILS C WHERE C.PARENT_ID = S.TASK_ID AND C.WBS_ID = S.WBS_ID), 0)
WHERE S.IS_SUMMARY = {0} AND S.TASK_LEVEL = {1} AND S.WBS_ID = {2}
--#1139 UpdateSummaryTaskDetailsForWBS (CWorkBreakdownStructure.UpdateSummaryTaskDetailsForWBS): summary tasks ({0} = IS_SUMMARY 1) at level {1} of WBS {2} whose roll-up just written shows progress take their children's earliest actual start, and at 100 their latest actual finish
UPDATE WBS_DETAILS S
SET ACT_START_DATE = coalesce((SELECT min(C.ACT_START_DATE) FROM WBS_DETAILS C WHERE C.PARENT_ID = S.TASK_ID AND C.WBS_ID = S.WBS_ID), S.ACT_START_DATE),
    ACT_FINISH_DATE = CASE WHEN S.PERCENT_COMPLETED >= 100 THEN coalesce((SELECT max(C.ACT_FINISH_DATE) FROM WBS_DETAILS C WHERE C.PARENT_ID = S.TASK_ID AND C.WBS_ID = S.WBS_ID), S.ACT_FINISH_DATE) ELSE NULL END
WHERE S.IS_SUMMARY = {0} AND S.TASK_LEVEL = {1} AND S.WBS_ID = {2} AND coalesce(S.PERCENT_COMPLETED, 0) > 0
--#1007 UpdateSummaryTaskDetailsForWBS (CWorkBreakdownStructure.UpdateSummaryTaskDetailsForWBS): summary tasks ({0} = IS_SUMMARY 1) at level {1} of WBS {2} show their rolled-up actual percentage as their work percentage
UPDATE WBS_DETAILS SET WORK_PERCENT = coalesce(PERCENT_COMPLETED, 0) WHERE IS_SUMMARY = {0} AND TASK_LEVEL = {1} AND WBS_ID = {2}
--#39 UpdateSummaryTaskDetailsForWBS (CWorkBreakdownStructure.UpdateSummaryTaskDetailsForWBS): the summary tasks ({0} = IS_SUMMARY 1) at level {1} of WBS {2}, whose status follows their children (TASK_ID is kept)
SELECT * FROM WBS_DETAILS WHERE IS_SUMMARY = {0} AND TASK_LEVEL = {1} AND WBS_ID = {2} ORDER BY TASK_ID
--#196 UpdateSummaryTaskDetailsForWBS (CWorkBreakdownStructure.UpdateSummaryTaskDetailsForWBS), progress by manual weightage: the percentage of WBS {0} from its top-level tasks weighted by their weightage (equal weights where none has one)
SELECT coalesce(CASE WHEN sum(coalesce(WEIGHTAGE, 0)) > 0 THEN sum(coalesce(PERCENT_COMPLETED, 0) * coalesce(WEIGHTAGE, 0)) / sum(coalesce(WEIGHTAGE, 0)) ELSE avg(coalesce(PERCENT_COMPLETED, 0)) END, 0) AS PERCENTAGE
FROM WBS_DETAILS WHERE WBS_ID = {0} AND coalesce(TASK_LEVEL, 0) = 0
--#226 UpdateSummaryTaskDetailsForWBS (CWorkBreakdownStructure.UpdateSummaryTaskDetailsForWBS), progress by effort with summary tasks: the percentage of WBS {0} from its top-level tasks weighted by their budgeted duration (equal weights where none has one)
SELECT coalesce(CASE WHEN sum(coalesce(BUDGETED_DURATION, 0)) > 0 THEN sum(coalesce(PERCENT_COMPLETED, 0) * coalesce(BUDGETED_DURATION, 0)) / sum(coalesce(BUDGETED_DURATION, 0)) ELSE avg(coalesce(PERCENT_COMPLETED, 0)) END, 0) AS PERCENTAGE
FROM WBS_DETAILS WHERE WBS_ID = {0} AND coalesce(TASK_LEVEL, 0) = 0
--#197 UpdateSummaryTaskDetailsForWBS (CWorkBreakdownStructure.UpdateSummaryTaskDetailsForWBS), progress by effort on a flat WBS: the percentage of WBS {0} from all its tasks weighted by their budgeted duration (equal weights where none has one)
SELECT coalesce(CASE WHEN sum(coalesce(BUDGETED_DURATION, 0)) > 0 THEN sum(coalesce(PERCENT_COMPLETED, 0) * coalesce(BUDGETED_DURATION, 0)) / sum(coalesce(BUDGETED_DURATION, 0)) ELSE avg(coalesce(PERCENT_COMPLETED, 0)) END, 0) AS PERCENTAGE
FROM WBS_DETAILS WHERE WBS_ID = {0}
--#1020 UpdateSummaryTaskDetailsForWBS (CWorkBreakdownStructure.UpdateSummaryTaskDetailsForWBS): the completed percentage {0} of WBS {1} stands on its project (PERCENTAGE_COMPLETED_ORDER)
UPDATE ORDER_MASTER SET PERCENTAGE_COMPLETED_ORDER = round(CAST({0} AS numeric)) WHERE ORDER_ID = (SELECT ORDER_ID FROM WBS_HEADER WHERE WBS_ID = {1})
--#279 GetCalenderStartEnd, by day: the day of {1} (FROM_DATE its start, TO_DATE its last second) in calendar {0}
SELECT C.CALENDAR_ID, '{1}'::date::timestamp AS FROM_DATE, '{1}'::date + interval '1 day' - interval '1 second' AS TO_DATE FROM CALENDAR_MASTER C WHERE C.CALENDAR_ID = {0}
--#280 GetCalenderStartEnd, by week: the week of calendar {0} that holds {1}, from the calendar's first day of the week (WEEK_STARTS_ON, 1 Sunday .. 7 Saturday) to the last second of its seventh day
SELECT C.CALENDAR_ID, W.FROM_DATE, W.FROM_DATE + interval '7 days' - interval '1 second' AS TO_DATE FROM CALENDAR_MASTER C
CROSS JOIN LATERAL (SELECT ('{1}'::date - ((extract(dow FROM '{1}'::date)::int + 1 - coalesce(C.WEEK_STARTS_ON, 1) + 7) % 7))::timestamp AS FROM_DATE) W WHERE C.CALENDAR_ID = {0}
--#281 GetCalenderStartEnd, by month: the month of {1} (FROM_DATE its first day, TO_DATE the last second of its last day) in calendar {0}
SELECT C.CALENDAR_ID, date_trunc('month', '{1}'::date::timestamp) AS FROM_DATE, date_trunc('month', '{1}'::date::timestamp) + interval '1 month' - interval '1 second' AS TO_DATE FROM CALENDAR_MASTER C WHERE C.CALENDAR_ID = {0}
