--#1 sValidateDestinationLinkTypes: how many of the document link type ids given ({0}, comma-separated) exist
SELECT count(DISTINCT LINK_TYPE_ID) AS "COUNT" FROM DOC_LINK_TYPES WHERE LINK_TYPE_ID IN ({0})
