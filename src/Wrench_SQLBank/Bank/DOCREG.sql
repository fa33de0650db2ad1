--#1@CWorkBreakdownStructure.ManageCorrespondence ManageCorrespondence: correspondence {0} and the current internal revision of its document (the caller keeps INT_REV_NO)
SELECT * FROM (SELECT C.CORR_ID, D.INT_REV_NO FROM DOC_CORRESPONDENCE C JOIN DOC_INFO D ON D.IDOC_ID = C.IDOC_ID) X WHERE CORR_ID = {0}
--#4@CWorkBreakdownStructure.ManageCorrespondence ManageCorrespondence: correspondence {0} as linked into a thread (the caller keeps PARENT_CORR_ID and GROUP_CORR_ID for CDocument.DeLinkCorrespondence)
SELECT * FROM (SELECT CORR_ID, PARENT_CORR_ID, GROUP_CORR_ID FROM DOC_CORRESPONDENCE_DET) X WHERE CORR_ID = {0}
