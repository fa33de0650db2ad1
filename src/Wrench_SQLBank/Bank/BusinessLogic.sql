--#1 a WBS with its own status and the progress settings of its project ({0} WBS_ID; CWorkBreakdownStructure.53 reads STATUS and CALC_PROGRESS_BASED_ON)
SELECT * FROM (SELECT H.WBS_ID, H.ORDER_ID, H.STATUS, O.IS_PACKAGE_BASED_PROGRESS, O.CALC_PROGRESS_BASED_ON
               FROM WBS_HEADER H JOIN ORDER_MASTER O ON O.ORDER_ID = H.ORDER_ID) W
WHERE W.WBS_ID = {0}
