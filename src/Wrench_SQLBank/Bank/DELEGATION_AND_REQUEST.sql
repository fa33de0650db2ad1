--#196 the login names of the user ids {0} (a comma list)
SELECT USER_ID, LOGIN_NAME, USER_NAME FROM USER_MSTR WHERE USER_ID IN ({0})
--#1074 CreateDistributionList: sets {0} (its SL_NO) on external contact {2} of distribution list {1}, as WELRILIX #1074 for the update
UPDATE DISTRIBUTION_LIST_USERS_EXTERNAL SET {0} WHERE DL_ID = {1} AND EXTERNAL_USER_ID = {2}
--#2067 CreateDistributionList: removes external contact {1} from distribution list {0}, as WELRILIX #2067 for the update
DELETE FROM DISTRIBUTION_LIST_USERS_EXTERNAL WHERE DL_ID = {0} AND EXTERNAL_USER_ID = {1}
