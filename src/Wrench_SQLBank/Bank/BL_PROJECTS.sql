--#235 the project rows already holding ageing days for the genealogy nodes of {0} (an OR of GENO_KEY/ORDER_ID pairs)
SELECT COUNT(*) AS COUNT FROM ORDER_GENO_AGEING_DAYS WHERE {0}
--#1@CProjects.ManageTenderInternalDistributionList ManageTenderInternalDistributionList: how many of the users {0} (a quoted comma list of USER_IDs) are on project {1}'s internal tender distribution list, as COUNT
SELECT COUNT(*) AS COUNT FROM ORDER_TENDER_INT_DISTRIBUTION_LIST WHERE USER_ID IN ({0}) AND ORDER_ID = {1}
--#2@CProjects.ManageTenderInternalDistributionList ManageTenderInternalDistributionList: how many of the users {0} (a quoted comma list of USER_IDs) exist, as COUNT
SELECT COUNT(*) AS COUNT FROM USER_MSTR WHERE USER_ID IN ({0})
--#3@CProjects.ManageTenderInternalDistributionList ManageTenderInternalDistributionList: takes user {1} off project {0}'s internal tender distribution list
DELETE FROM ORDER_TENDER_INT_DISTRIBUTION_LIST WHERE ORDER_ID = {0} AND USER_ID = {1}
--#227@CProjects.GetRoleActualDurationList GetRoleActualDurationList: the actual durations roles booked on projects ({0} a condition on them that starts with AND, or nothing; as PRO #2 gives the resources')
SELECT * FROM ORDER_GROUP_ACTUAL WHERE 1 = 1 {0} ORDER BY ACTUAL_DATE, ORDER_GROUP_ACTUAL_ID
--#228@CProjects.GetRoleActualDurationList GetRoleActualDurationDetails: an actual duration a role booked on a project ({0} ORDER_GROUP_ACTUAL_ID; as PRO #1 gives a resource's)
SELECT A.*, O.ORDER_NO FROM ORDER_GROUP_ACTUAL A JOIN ORDER_MASTER O ON O.ORDER_ID = A.ORDER_ID WHERE A.ORDER_GROUP_ACTUAL_ID = {0}
