--#235 the project rows already holding ageing days for the genealogy nodes of {0} (an OR of GENO_KEY/ORDER_ID pairs)
SELECT COUNT(*) AS COUNT FROM ORDER_GENO_AGEING_DAYS WHERE {0}
--#1@CProjects.85 ManageTenderInternalDistributionList: how many of the users {0} (a quoted comma list of USER_IDs) are on project {1}'s internal tender distribution list, as COUNT
SELECT COUNT(*) AS COUNT FROM ORDER_TENDER_INT_DISTRIBUTION_LIST WHERE USER_ID IN ({0}) AND ORDER_ID = {1}
--#2@CProjects.85 ManageTenderInternalDistributionList: how many of the users {0} (a quoted comma list of USER_IDs) exist, as COUNT
SELECT COUNT(*) AS COUNT FROM USER_MSTR WHERE USER_ID IN ({0})
--#3@CProjects.85 ManageTenderInternalDistributionList: takes user {1} off project {0}'s internal tender distribution list
DELETE FROM ORDER_TENDER_INT_DISTRIBUTION_LIST WHERE ORDER_ID = {0} AND USER_ID = {1}
