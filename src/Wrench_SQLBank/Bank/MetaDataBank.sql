--#1 DeleteCustomObjectRevHist: the custom property history of an object's revision removed from the object type's _REV table ({0} object type, {1} object id, {2} INT_REV_NO, {3} the custom object table)
DELETE FROM {3}_REV WHERE OBJECT_ID = {1} AND INT_REV_NO = {2}
--#2 DeleteCustomPropVerHist: the custom property values of an object's revision removed from the history (CUSTOM_OBJECT_CHAR_LOV_VALUES_REV) ({0} object type, {1} object id, {2} INT_REV_NO, {3} the custom object table)
DELETE FROM CUSTOM_OBJECT_CHAR_LOV_VALUES_REV WHERE OBJECT_TYPE = {0} AND OBJECT_ID = {1} AND OBJECT_REV_NO = {2}
--#3 DeleteCustomProperty: the custom property row of an object's revision removed ({0} object type, {1} object id, {2} INT_REV_NO, {3} the custom object table)
DELETE FROM {3} WHERE OBJECT_ID = {1} AND INT_REV_NO = {2}
--#4 DeleteCustomPropertyValue: the custom property values of an object's revision removed ({0} object type, {1} object id, {2} INT_REV_NO, {3} the custom object table)
DELETE FROM CUSTOM_OBJECT_CHAR_LOV_VALUES WHERE OBJECT_TYPE = {0} AND OBJECT_ID = {1} AND OBJECT_REV_NO = {2}
