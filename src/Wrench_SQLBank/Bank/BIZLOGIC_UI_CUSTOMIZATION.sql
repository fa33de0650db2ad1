--#2041 CustomUIViewOrderDeLink: project {2} is no longer linked to custom view {1} under genealogy node {0}
DELETE FROM CUSTOM_UI_GENEALOGY_VIEW_ORDER_LINK WHERE GENO_KEY = {0} AND CUST_UI_VIEW_ID = {1} AND ORDER_ID = {2}
--#163 GetUICustomizationViewList: the custom views linked to genealogy node {0} whose screen is of UI category {1} (-1: any node, any category; {2} the user interface, which no column keeps)
SELECT L.CUST_UI_VIEW_LINK_ID, L.GENO_KEY, L.CUST_UI_VIEW_ID, L.IS_DEFAULT, H.CUST_UI_VIEW_NAME, H.UI_ID, H.SYSTEM_VIEW, U.UI_CATEGORY FROM CUSTOM_UI_VIEW_LINK L
JOIN CUSTOM_UI_VIEW_HEADER H ON H.CUST_UI_VIEW_ID = L.CUST_UI_VIEW_ID LEFT JOIN UI_MASTER U ON U.UI_ID = H.UI_ID
WHERE ({0} < 0 OR L.GENO_KEY = {0}) AND ({1} < 0 OR U.UI_CATEGORY = {1})
