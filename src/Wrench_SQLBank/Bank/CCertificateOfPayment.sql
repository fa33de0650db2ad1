--#3 GetCOPInfo (CCertificateOfPayment.ValidateManageCOP): the stored header of certificate {0}
SELECT COP_ID, ORDER_ID, COMMITMENT_ID, COP_STATUS, CERTIFICATION_AMOUNT FROM COP_HDR WHERE COP_ID = {0}
--#4 GetCOPItems (CCertificateOfPayment.ValidateManageCOP): the stored items of certificate {0} ({1}: further conditions)
SELECT COP_ITEM_ID, COMMITMENT_BOQ_ID, JMS_ITEM_ID, OPENING_QUANTITY, QUANTITY, ITEM_SLNO FROM COP_ITEMS WHERE COP_ID = {0} {1}
