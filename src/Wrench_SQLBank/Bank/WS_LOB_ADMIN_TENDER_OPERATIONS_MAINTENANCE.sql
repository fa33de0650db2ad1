--#15 RemoveTender: reference, revision and category of tender {0} at its latest revision
SELECT T.TENDER_ID, T.INT_REV_NO, T.TENDER_REF_NO, T.CATEGORY, T.TENDER_STATUS, T.ORDER_ID FROM TENDER_DTL T WHERE T.TENDER_ID = {0} ORDER BY T.INT_REV_NO DESC LIMIT 1
--#1002 RemoveTender: the header rows (every revision) of tender {0}
DELETE FROM TENDER_DTL WHERE TENDER_ID = {0}
--#2001 RemoveTender: the settings of tender {0}
DELETE FROM TENDER_SETTINGS WHERE TENDER_ID = {0}
--#2002 RemoveTender: the specialisations of tender {0}
DELETE FROM TENDER_SPECIALISATION WHERE TENDER_ID = {0}
--#2003 RemoveTender: the locations of tender {0}
DELETE FROM TENDER_LOCATION WHERE TENDER_ID = {0}
--#2004 RemoveTender: the internal distribution list of tender {0}
DELETE FROM TENDER_INT_DISTRIBUTION_LIST WHERE TENDER_ID = {0}
--#2005 RemoveTender: the attachments of tender {0}
DELETE FROM TENDER_ATTACHMENTS WHERE TENDER_ID = {0}
--#2006 RemoveTender: the bill-of-quantity items of tender {0}
DELETE FROM TENDER_BOQ WHERE TENDER_ID = {0}
--#2007 RemoveTender: the vendors of tender {0}
DELETE FROM TENDER_VENDORS WHERE TENDER_ID = {0}
--#2008 RemoveTender: the management team and the bid evaluators of tender {0}
WITH M AS (DELETE FROM TENDER_MANAGEMENT_TEAM WHERE TENDER_ID = {0}) DELETE FROM TENDER_BID_EVALUATORS WHERE TENDER_ID = {0}
