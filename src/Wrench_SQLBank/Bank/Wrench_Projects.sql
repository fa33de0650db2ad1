--#1 DeleteOrderPrequalificationTemplate (ManageOrderPrequalificationTemplate): unlinks template {1} from project {0}
DELETE FROM ORDER_PREQUALIFICATION_TEMPLATE WHERE ORDER_ID = {0} AND TEMPLATE_ID = {1}
--#2 GetOrderPrequalificationTemplate (GetOrderPrequalificationTemplates): the prequalification templates linked to project {0}, with their names; {1} further conditions on them (" AND ( ... )") or empty
SELECT * FROM (SELECT OPT.ORDER_ID, OPT.TEMPLATE_ID, TH.TEMPLATE_NAME, TH.TEMPLATE_CATEGORY_ID, TH.REMARKS FROM ORDER_PREQUALIFICATION_TEMPLATE OPT
JOIN TEMPLATE_HEADER TH ON TH.TEMPLATE_ID = OPT.TEMPLATE_ID) T WHERE ORDER_ID = {0} {1} ORDER BY TEMPLATE_NAME
--#3 GetPrequalificationTempList (GetPrequalificationTemplateList): the templates a project may offer for prequalification, those of object type 84 (the type ValidateManageOrderPrequalificationTemplate takes); {0} further conditions on them (" AND ( ... )") or empty
SELECT * FROM (SELECT TEMPLATE_ID, TEMPLATE_NAME, TEMPLATE_CATEGORY_ID, TEMPLATE_OBJECT_TYPE, REMARKS FROM TEMPLATE_HEADER) T WHERE TEMPLATE_OBJECT_TYPE = 84 {0} ORDER BY TEMPLATE_NAME
