--#165 ValidateCustomUIViewOrderLink: custom view {1} as it is linked to genealogy node {0}; the caller picks the fields
SELECT * FROM (SELECT L.GENO_KEY, H.CUST_UI_VIEW_ID, H.CUST_UI_VIEW_NAME FROM CUSTOM_UI_VIEW_LINK L INNER JOIN CUSTOM_UI_VIEW_HEADER H ON H.CUST_UI_VIEW_ID = L.CUST_UI_VIEW_ID) LINKED_VIEW
WHERE GENO_KEY = {0} AND CUST_UI_VIEW_ID = {1}
--#166 ValidateCustomUIViewOrderLink: the projects linked already to custom view {1} under genealogy node {0}; the caller picks the fields
SELECT * FROM (SELECT K.GENO_KEY, K.CUST_UI_VIEW_ID, O.ORDER_ID, O.ORDER_NO FROM CUSTOM_UI_GENEALOGY_VIEW_ORDER_LINK K INNER JOIN ORDER_MASTER O ON O.ORDER_ID = K.ORDER_ID) LINKED_ORDERS
WHERE GENO_KEY = {0} AND CUST_UI_VIEW_ID = {1}
