--#2073 ManageProjectUserGroup: brings the roles a user holds on projects in line with his user groups, dropping those of a group he is no longer in ({0} login name)
DELETE FROM ORDER_RES_GROUP R WHERE upper(R.LOGIN_NAME) = upper('{0}')
AND NOT EXISTS (SELECT 1 FROM USERS_IN_GROUP G WHERE G.GROUP_CODE = R.USER_GROUP_ID AND upper(G.LOGIN_NAME) = upper(R.LOGIN_NAME))
--#149@CProjects.CopyPasteProjectRule RULE_SET_MSTR of CopyPasteProjectRule: the rule set that is copied ({0} RULE_SET_ID)
SELECT * FROM ORDER_RULE_SET_MSTR WHERE RULE_SET_ID = {0}
--#150@CProjects.CopyPasteProjectRule RULE of CopyPasteProjectRule: the rules of the rule set that is copied ({0} RULE_SET_ID)
SELECT * FROM ORDER_RULE WHERE RULE_SET_ID = {0} ORDER BY SL_NO, RULE_ID
--#151@CProjects.CopyPasteProjectRule RULE_DTL of CopyPasteProjectRule: the attribute details of the rules of the rule set that is copied, by rule description ({0} RULE_SET_ID)
SELECT D.ATTRIBUTE_ID, D.ATTRIBUTE_VALUE, R.RULE_DESCRIPTION FROM ORDER_RULE_DTLS D JOIN ORDER_RULE R ON R.RULE_ID = D.RULE_ID WHERE R.RULE_SET_ID = {0} ORDER BY R.SL_NO, D.ATTRIBUTE_ID
--#190@CProjects.CopyPasteProjectRule CUSTOM_RULE_DTL of CopyPasteProjectRule: the custom-property details (with their list values) of the rules of the rule set that is copied ({0} RULE_SET_ID)
SELECT R.RULE_DESCRIPTION, C.OBJECT_TYPE, C.CONSIDER_ALL_LOV, C.CLASS_ID, C.CHAR_ID, L.LOV_ID, C.VALUE
FROM ORDER_RULE_CUSTOM_DTLS C JOIN ORDER_RULE R ON R.RULE_ID = C.RULE_ID LEFT JOIN ORDER_RULE_CUSTOM_LOV_DTLS L ON L.CUSTOM_RULE_ID = C.CUSTOM_RULE_ID
WHERE R.RULE_SET_ID = {0} ORDER BY R.SL_NO, C.CUSTOM_RULE_ID
