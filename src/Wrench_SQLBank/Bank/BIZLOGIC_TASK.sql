--#14 UPDATE_WBSGANTT_PLAN_TEMP_TABLE (CWorkBreakdownStructure.UpdatePlannedCompletionPercentage): refreshes the plan work table of WBS {0}: each task that is not a summary task with the share of its plan period gone by today (0 before its plan start or with no plan dates, 100 from its plan finish on)
DELETE FROM WBSGANTT_PLAN WHERE WBS_ID = {0};
INSERT INTO WBSGANTT_PLAN (WBS_ID, TASK_ID, PLANNED_PERCENT)
SELECT WBS_ID, TASK_ID,
       CASE WHEN PLAN_START_DATE IS NULL OR PLAN_FINISH_DATE IS NULL OR getdate() < PLAN_START_DATE THEN 0
            WHEN getdate() >= PLAN_FINISH_DATE OR PLAN_FINISH_DATE <= PLAN_START_DATE THEN 100
            ELSE round(100 * extract(epoch FROM getdate() - PLAN_START_DATE) / extract(epoch FROM PLAN_FINISH_DATE - PLAN_START_DATE), 4) END
FROM WBS_DETAILS WHERE WBS_ID = {0} AND coalesce(IS_SUMMARY, 0) = 0
--#13 UPDATE_WBSGANTT_PLAN_BASELINE_TEMP_TABLE (CWorkBreakdownStructure.UpdatePlannedCompletionPercentage): the same share over the baseline dates, into the plan work table of WBS {0}
UPDATE WBSGANTT_PLAN G
SET BASELINE_PERCENT = CASE WHEN D.BASELINE_START_DATE IS NULL OR D.BASELINE_FINISH_DATE IS NULL OR getdate() < D.BASELINE_START_DATE THEN 0
                            WHEN getdate() >= D.BASELINE_FINISH_DATE OR D.BASELINE_FINISH_DATE <= D.BASELINE_START_DATE THEN 100
                            ELSE round(100 * extract(epoch FROM getdate() - D.BASELINE_START_DATE) / extract(epoch FROM D.BASELINE_FINISH_DATE - D.BASELINE_START_DATE), 4) END
FROM WBS_DETAILS D WHERE D.TASK_ID = G.TASK_ID AND G.WBS_ID = {0}
--#18 UPDATE_WBSPLANBYWBS (CWorkBreakdownStructure.UpdatePlannedCompletionPercentage): the planned percentage of the tasks of WBS {0} from the plan work table
UPDATE WBS_DETAILS D SET PLANNED_PERCENT = G.PLANNED_PERCENT FROM WBSGANTT_PLAN G WHERE G.TASK_ID = D.TASK_ID AND G.WBS_ID = {0}
--#17 UPDATE_WBSPLANBASELINEINFORMATIONBYWBS (CWorkBreakdownStructure.UpdatePlannedCompletionPercentage): the baseline planned percentage of the tasks of WBS {0} from the plan work table
UPDATE WBS_DETAILS D SET BASELINE_PERCENT = G.BASELINE_PERCENT FROM WBSGANTT_PLAN G WHERE G.TASK_ID = D.TASK_ID AND G.WBS_ID = {0}
--#20 UPDATE_WBSPLANTASKINFORMATIONBYWBS (CWorkBreakdownStructure.UpdatePlannedCompletionPercentage): tasks of WBS {0} that got no figure (summary tasks before their roll-up) start from 0
UPDATE WBS_DETAILS SET PLANNED_PERCENT = coalesce(PLANNED_PERCENT, 0), BASELINE_PERCENT = coalesce(BASELINE_PERCENT, 0) WHERE WBS_ID = {0}
--#19 UPDATE_WBSPLANINFORMATIONBYWBS (CWorkBreakdownStructure.UpdatePlannedCompletionPercentage): the plan work table of WBS {0} is emptied once its figures are on the tasks
DELETE FROM WBSGANTT_PLAN WHERE WBS_ID = {0}
--#1 GET_WBSGANTT_BY_WBSID / GET_WBSGANTT_BY_WBS_ID (CWorkBreakdownStructure.UpdatePlannedCompletionPercentage): the tasks of WBS {0}, deepest level first, with the progress basis of its project (CALC_PROGRESS_BASED_ON: 1 manual weightage, else formula)
SELECT * FROM (SELECT D.TASK_ID, D.TASK_LEVEL, D.WBS_ID, O.CALC_PROGRESS_BASED_ON
               FROM WBS_DETAILS D JOIN WBS_HEADER H ON H.WBS_ID = D.WBS_ID LEFT JOIN ORDER_MASTER O ON O.ORDER_ID = H.ORDER_ID) W
WHERE W.WBS_ID = {0} ORDER BY W.TASK_LEVEL DESC, W.TASK_ID
--#2 UPDATE_PROGRESS_BASED_ON_FORMULA (CWorkBreakdownStructure.UpdatePlannedCompletionPercentage): summary tasks ({0} = IS_SUMMARY 1) at level {1} of WBS {2} take the planned percentages of their children weighted by their budgeted duration (equal weights where none has one)
UPDATE WBS_DETAILS S
SET PLANNED_PERCENT = coalesce((SELECT CASE WHEN sum(coalesce(C.BUDGETED_DURATION, 0)) > 0 THEN sum(coalesce(C.PLANNED_PERCENT, 0) * coalesce(C.BUDGETED_DURATION, 0)) / sum(coalesce(C.BUDGETED_DURATION, 0)) ELSE avg(coalesce(C.PLANNED_PERCENT, 0)) END FROM WBS_DETAILS C WHERE C.PARENT_ID = S.TASK_ID AND C.WBS_ID = S.WBS_ID), 0),
    BASELINE_PERCENT = coalesce((SELECT CASE WHEN sum(coalesce(C.BUDGETED_DURATION, 0)) > 0 THEN sum(coalesce(C.BASELINE_PERCENT, 0) * coalesce(C.BUDGETED_DURATION, 0)) / sum(coalesce(C.BUDGETED_DURATION, 0)) ELSE avg(coalesce(C.BASELINE_PERCENT, 0)) END FROM WBS_DETAILS C WHERE C.PARENT_ID = S.TASK_ID AND C.WBS_ID = S.WBS_ID), 0)
WHERE S.IS_SUMMARY = {0} AND S.TASK_LEVEL = {1} AND S.WBS_ID = {2}
--#3 UPDATE_PROGRESS_BASED_ON_MANUAL (CWorkBreakdownStructure.UpdatePlannedCompletionPercentage): summary tasks ({0} = IS_SUMMARY 1) at level {1} of WBS {2} take the planned percentages of their children weighted by their weightage (equal weights where none has one)
UPDATE WBS_DETAILS S
SET PLANNED_PERCENT = coalesce((SELECT CASE WHEN sum(coalesce(C.WEIGHTAGE, 0)) > 0 THEN sum(coalesce(C.PLANNED_PERCENT, 0) * coalesce(C.WEIGHTAGE, 0)) / sum(coalesce(C.WEIGHTAGE, 0)) ELSE avg(coalesce(C.PLANNED_PERCENT, 0)) END FROM WBS_DETAILS C WHERE C.PARENT_ID = S.TASK_ID AND C.WBS_ID = S.WBS_ID), 0),
    BASELINE_PERCENT = coalesce((SELECT CASE WHEN sum(coalesce(C.WEIGHTAGE, 0)) > 0 THEN sum(coalesce(C.BASELINE_PERCENT, 0) * coalesce(C.WEIGHTAGE, 0)) / sum(coalesce(C.WEIGHTAGE, 0)) ELSE avg(coalesce(C.BASELINE_PERCENT, 0)) END FROM WBS_DETAILS C WHERE C.PARENT_ID = S.TASK_ID AND C.WBS_ID = S.WBS_ID), 0)
WHERE S.IS_SUMMARY = {0} AND S.TASK_LEVEL = {1} AND S.WBS_ID = {2}
