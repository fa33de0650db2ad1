--#1@CWorkBreakdownStructure.ValidateManageRoleActualDuration a project ({0} ORDER_ID; START_DATE and END_DATE are kept)
SELECT * FROM ORDER_MASTER WHERE ORDER_ID = {0}
