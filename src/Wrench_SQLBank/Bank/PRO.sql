--#6203@CMail.ValidateFetchMails ValidateFetchMails: the mail account project {0} receives its mail on
SELECT MAIL_GENO_KEY, MAIL_ID, MAIL_PASSWORD, DOC_REV_SERIES_ID FROM ORDER_MASTER WHERE ORDER_ID = {0}
--#1 GetResourceActualDurationDetails: an actual duration a resource booked on a project ({0} ORDER_RESOURCE_ACTUAL_ID)
SELECT A.*, O.ORDER_NO FROM ORDER_RESOURCE_ACTUAL A JOIN ORDER_MASTER O ON O.ORDER_ID = A.ORDER_ID WHERE A.ORDER_RESOURCE_ACTUAL_ID = {0}
--#2 GetResourceActualDurations: the actual durations resources booked on projects ({0} a condition on them that starts with AND, or nothing)
SELECT * FROM ORDER_RESOURCE_ACTUAL WHERE 1 = 1 {0} ORDER BY ACTUAL_DATE, ORDER_RESOURCE_ACTUAL_ID
--#3 ManageResourceActualDuration: changes an actual duration ({0} SET list, {1} ORDER_RESOURCE_ACTUAL_ID)
UPDATE ORDER_RESOURCE_ACTUAL SET {0} WHERE ORDER_RESOURCE_ACTUAL_ID = {1}
--#4 ManageResourceActualDurationRemove: removes an actual duration ({0} ORDER_RESOURCE_ACTUAL_ID)
DELETE FROM ORDER_RESOURCE_ACTUAL WHERE ORDER_RESOURCE_ACTUAL_ID = {0}
