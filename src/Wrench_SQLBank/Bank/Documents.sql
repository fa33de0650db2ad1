--#182 GenerateWebLink: the documents of the ids given ({0}, comma separated) with their number, revision, version and transmittal (documents kept here come from no correspondence)
SELECT IDOC_ID, DOC_NO, INT_REV_NO, VERSION_NO, TRANS_ID, 0 AS CORR_SOURCE, NULL AS CORR_ID FROM DOC_INFO WHERE IDOC_ID IN ({0})
