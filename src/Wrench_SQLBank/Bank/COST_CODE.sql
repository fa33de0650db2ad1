--#100 the last serial number among the children of cost code {0}
SELECT coalesce(max(SL_NO), 0) AS SL_NO FROM COST_CODE_MASTER WHERE COST_CODE_PARENT_ID = {0}
--#101 the last serial number among the root cost codes
SELECT coalesce(max(SL_NO), 0) AS SL_NO FROM COST_CODE_MASTER WHERE COST_CODE_PARENT_ID IS NULL
