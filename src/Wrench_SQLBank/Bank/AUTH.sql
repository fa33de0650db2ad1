--#208 ManageResDistributionDetails: the booking of a project (a role or a resource) with its mode (0 a role, 1 a resource), project and hours ({0} booking id)
SELECT * FROM (SELECT ORDER_GROUP_BOOKING_ID AS BOOKING_ID, 0 AS BOOKING_MODE, ORDER_ID, BUDGETED_DURATION, FORECAST_DURATION, ACTUAL_DURATION FROM ORDER_GROUP_BOOKING
UNION ALL SELECT ORDER_RESOURCE_BOOKING_ID, 1, ORDER_ID, BUDGETED_DURATION, FORECAST_DURATION, ACTUAL_DURATION FROM ORDER_RESOURCE_BOOKING) B WHERE B.BOOKING_ID = {0}
--#2110 ManageResDistributionDetails: removes the distribution of a role booking of a project before it is written again ({0} booking id)
DELETE FROM ORDER_GROUP_BOOKING_DISTRIBUTION WHERE ORDER_GROUP_BOOKING_ID = {0}
--#2111 ManageResDistributionDetails: removes the distribution of a resource booking of a project before it is written again ({0} booking id)
DELETE FROM ORDER_RESOURCE_BOOKING_DISTRIBUTION WHERE ORDER_RESOURCE_BOOKING_ID = {0}
