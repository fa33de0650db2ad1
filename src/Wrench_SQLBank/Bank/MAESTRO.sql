--#1 GENEALOGY_LOG: the projects, to name them in the genealogy settings log
SELECT ORDER_ID, ORDER_NO FROM ORDER_MASTER
--#3 WF_USER_GRP_USER_LIST: the users, to name them in the genealogy settings log
SELECT USER_ID, USER_NAME FROM USER_MSTR
--#2 WF_USER_GRP_GRP_LIST: the user groups, to name them in the genealogy settings log
SELECT GROUP_CODE, GROUP_DESC FROM USER_GROUP_MSTR
