--#1@CWorkBreakdownStructure.ValidateManageResourceActualDuration LOGIN_EVENTS: a user ({0} login name; CALENDAR_ID is kept)
SELECT * FROM USER_MSTR WHERE LOGIN_NAME = '{0}'
