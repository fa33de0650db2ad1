--#3@CProjects.ManageProjectReference ValidateManageProjectReference (ORDER_SELECTVALIDITYREF): how many of the projects {0} (a comma list of ORDER_IDs) project {1} already refers to, as COUNT (an addition refuses any, a removal wants them all)
SELECT COUNT(DISTINCT REF_ORDER_ID) AS "COUNT" FROM ORDER_REFERENCE WHERE REF_ORDER_ID IN ({0}) AND ORDER_ID = {1}
--#1@CProjects.ManageProjectReference ManageProjectReference (ORDERREFERENCE_DELETE): project {0} no longer refers to project {1}
DELETE FROM ORDER_REFERENCE WHERE ORDER_ID = {0} AND REF_ORDER_ID = {1}
