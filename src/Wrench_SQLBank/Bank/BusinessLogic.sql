--#278 ManagePublishView: the number of view publications of a folder ({0}) that are copied to a new folder ({1})
SELECT count(*) AS COUNT FROM VIEW_PUBLISH WHERE OBJECT_ID = {0}
--#3015 ManagePublishView: copies the view publications of a folder ({3}) to a new folder ({2}) by a user ({1}), with ids from {0} on
INSERT INTO VIEW_PUBLISH (VIEW_PUBLISH_ID, VIEW_ID, OBJECT_ID, GROUP_CODE, IS_DEFAULT, PUBLISHED_ON, PUBLISHED_BY)
SELECT {0} - 1 + row_number() OVER (ORDER BY VIEW_PUBLISH_ID), VIEW_ID, {2}, GROUP_CODE, IS_DEFAULT, getdate(), '{1}' FROM VIEW_PUBLISH WHERE OBJECT_ID = {3}
--#1 a WBS with its own status and the progress settings of its project ({0} WBS_ID; CWorkBreakdownStructure.53 reads STATUS and CALC_PROGRESS_BASED_ON)
SELECT * FROM (SELECT H.WBS_ID, H.ORDER_ID, H.STATUS, O.IS_PACKAGE_BASED_PROGRESS, O.CALC_PROGRESS_BASED_ON
               FROM WBS_HEADER H JOIN ORDER_MASTER O ON O.ORDER_ID = H.ORDER_ID) W
WHERE W.WBS_ID = {0}
--#274 CreateGuestPassword (CUtility.55): the one-time code {1} given to authentication id {0}, with the object it was given for and the guest already made for that id and object (0: none yet)
SELECT O.OBJECT_ID, O.OBJECT_TYPE, coalesce((SELECT max(G.GUEST_USER_ID) FROM GUEST_USER_AUTHENTICATION G WHERE upper(G.AUTHENTICATION_ID) = upper(O.AUTHENTICATION_ID) AND G.OBJECT_ID = O.OBJECT_ID AND G.OBJECT_TYPE = O.OBJECT_TYPE), 0) AS GUEST_USER_ID FROM WRENCH_OTP O WHERE O.AUTHENTICATION_ID = {0} AND O.OTP = {1}
--#1101 UpdateActualCompletionPercentage (CWorkBreakdownStructure.53): the actual percentage of the quantity tasks of WBS {0} (not summary tasks) from their actual against their budgeted quantity, at most 100
UPDATE WBS_DETAILS SET PERCENT_COMPLETED = least(100, round(100 * ACTUAL_QUANTITY / BUDGETED_QUANTITY, 4))
WHERE WBS_ID = {0} AND coalesce(IS_SUMMARY, 0) = 0 AND coalesce(BUDGETED_QUANTITY, 0) > 0 AND ACTUAL_QUANTITY IS NOT NULL
--#1016 UpdateActualCompletionPercentage (CWorkBreakdownStructure.53): the actual percentage of the other tasks of WBS {0} (not summary tasks) from their work percentage
UPDATE WBS_DETAILS SET PERCENT_COMPLETED = coalesce(WORK_PERCENT, PERCENT_COMPLETED, 0)
WHERE WBS_ID = {0} AND coalesce(IS_SUMMARY, 0) = 0 AND NOT (coalesce(BUDGETED_QUANTITY, 0) > 0 AND ACTUAL_QUANTITY IS NOT NULL)
