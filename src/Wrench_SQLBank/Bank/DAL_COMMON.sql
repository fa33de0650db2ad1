--#1 ValidateApproveJMS of CJointMeasurementSheet: a project's header ({0} order id); the caller keeps the fields it needs with FilterFields
SELECT OM.* FROM ORDER_MASTER OM WHERE OM.ORDER_ID = {0}
