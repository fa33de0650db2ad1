--#1301 sqlMC_GET_MISSING_MEETING_TYPE: the meeting types among the given ids ({0}: comma list); fewer rows than ids means one is missing
SELECT MEETING_TYPE_ID FROM MEETING_TYPE_MASTER WHERE MEETING_TYPE_ID IN ({0})
--#1302 sqlMC_GET_MISSING_MAIL_TEMPLATE_TYPE: the mail templates among the given ids ({0}: comma list)
SELECT MAIL_TEMPLATE_ID FROM MAIL_TEMPLATE_MSTR WHERE MAIL_TEMPLATE_ID IN ({0})
--#1303 sqlMC_MANAGE_MEETING_TYPE_MAIL_OPERATIONLINK_DELETE: removes the mail templates linked to a meeting type ({0}) and operation ({1})
DELETE FROM MEETING_TYPE_MAIL_OPERATION_LINK WHERE MEETING_TYPE_ID = {0} AND MEETING_OPERATION_ID = {1}
