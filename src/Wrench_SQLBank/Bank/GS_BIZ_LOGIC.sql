--#1 the project row; the area release and revoke keep PROJECT_ENQUIRY, ORDER_STATUS and AREA_RELEASED with FilterFields ({0} ORDER_ID)
SELECT * FROM ORDER_MASTER WHERE ORDER_ID = {0}
--#146 the areas of a project; a project with none has no areas to release ({0} ORDER_ID)
SELECT ORD_AREA_ID FROM ORDER_AREA WHERE ORDER_ID = {0}
--#1001 changes a project row ({0} the SET list, {1} ORDER_ID)
UPDATE ORDER_MASTER SET {0} WHERE ORDER_ID = {1}
