--#1 the project (order) row ({0} ORDER_ID); ValidateReopenProject and ValidateManageuserDiscipline keep the columns they read with FilterFields
SELECT * FROM ORDER_MASTER WHERE ORDER_ID = {0}
--#19 how many of the given (user, discipline) pairs a project already holds ({0} the pairs as an OR of (LOGIN_NAME = .. AND DISCIPLINE_CODE = ..), {1} ORDER_ID)
SELECT COUNT(*) AS "COUNT" FROM ORDER_RES_DISCIPLINE WHERE ORDER_ID = {1} AND ({0})
