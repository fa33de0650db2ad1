--#167 CustomUIViewDeLink: the links of custom views {1} (a comma list) to genealogy node {0}, one row per view
SELECT CUST_UI_VIEW_LINK_ID, GENO_KEY, CUST_UI_VIEW_ID FROM CUSTOM_UI_VIEW_LINK WHERE GENO_KEY = {0} AND CUST_UI_VIEW_ID IN ({1})
--#2043 CustomUIViewDeLink: the property sets (with their values) of the link of custom view {1} to genealogy node {0}
WITH S AS (DELETE FROM CUSTOM_UI_VIEW_PROPERTY_SET WHERE CUST_UI_VIEW_LINK_ID IN (SELECT CUST_UI_VIEW_LINK_ID FROM CUSTOM_UI_VIEW_LINK WHERE GENO_KEY = {0} AND CUST_UI_VIEW_ID = {1}) RETURNING PROPERTY_SET_ID)
DELETE FROM CUSTOM_UI_VIEW_PROPERTY_SET_DTL WHERE PROPERTY_SET_ID IN (SELECT PROPERTY_SET_ID FROM S)
--#2044 CustomUIViewDeLink: the projects linked to custom view {1} under genealogy node {0}
DELETE FROM CUSTOM_UI_GENEALOGY_VIEW_ORDER_LINK WHERE GENO_KEY = {0} AND CUST_UI_VIEW_ID = {1}
--#2040 CustomUIViewDeLink: custom view {1} is no longer linked to genealogy node {0}
DELETE FROM CUSTOM_UI_VIEW_LINK WHERE GENO_KEY = {0} AND CUST_UI_VIEW_ID = {1}
