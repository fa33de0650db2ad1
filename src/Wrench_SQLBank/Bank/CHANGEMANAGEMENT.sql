--#44 the custom property fields (characteristics) of object type {0} with their list type
SELECT CHAR_ID, LOV_TYPE FROM CUSTOM_CHAR_MSTR WHERE CHAR_ID IN (SELECT CC.CHAR_ID FROM CUSTOM_CLASS_CHAR_MSTR CC
JOIN CUSTOM_OBJ_TYPE_CLASS_LINK L ON L.CLASS_ID = CC.CLASS_ID WHERE L.OBJ_TYPE = {0})
--#11 GetCR (UpdateCR): the change request header of CR id {0}
SELECT CR_ID, CR_REF_NO, CR_CATEGORY, STATUS, ORDER_ID, REMARKS, CREATED_BY FROM CR_MST WHERE CR_ID = {0}
--#12 UpdateChangeRequest (UpdateCR): sets the header columns of SET list {0} on CR id {1}
UPDATE CR_MST SET {0} WHERE CR_ID = {1}
--#17 GET_CR_DETAILS_FOR_VALIDATIONS (ValidateUpdateCR): owner and project of CR id {0}
SELECT CR_ID, CREATED_BY, ORDER_ID, STATUS FROM CR_MST WHERE CR_ID = {0}
