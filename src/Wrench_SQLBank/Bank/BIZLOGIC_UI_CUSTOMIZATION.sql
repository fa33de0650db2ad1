--#2041 CustomUIViewOrderDeLink: project {2} is no longer linked to custom view {1} under genealogy node {0}
DELETE FROM CUSTOM_UI_GENEALOGY_VIEW_ORDER_LINK WHERE GENO_KEY = {0} AND CUST_UI_VIEW_ID = {1} AND ORDER_ID = {2}
