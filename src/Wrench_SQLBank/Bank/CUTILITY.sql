--#2017 ManagePropertyRestriction: property {0} is no longer restricted for user group {1}
DELETE FROM PROPERTY_USER_GROUP_RESTRICTED_LIST WHERE PROPERTY_ID = {0} AND GROUP_CODE = {1}
--#126 CreatePropertySet/UpdatePropertySet: how many of the properties {0} (ids, comma separated) custom view {1} shows ({2} the kind of the properties, system or custom, told apart by the ids given)
SELECT COUNT(DISTINCT PROPERTY_ID) AS COUNT FROM CUSTOM_UI_VIEW_DTL WHERE CUST_UI_VIEW_ID = {1} AND PROPERTY_ID IN ({0})
--#1024 UpdatePropertySet: no property set of view link {0} is the active one
UPDATE CUSTOM_UI_VIEW_PROPERTY_SET SET ACTIVE_PROPERTY_SET = 0 WHERE CUST_UI_VIEW_LINK_ID = {0}
--#1013 UpdatePropertySet: sets ({0} the SET list) property set {1}
UPDATE CUSTOM_UI_VIEW_PROPERTY_SET SET {0} WHERE PROPERTY_SET_ID = {1}
--#2015 UpdatePropertySet: property {0} leaves property set {1}
DELETE FROM CUSTOM_UI_VIEW_PROPERTY_SET_DTL WHERE PROPERTY_ID = {0} AND PROPERTY_SET_ID = {1}
