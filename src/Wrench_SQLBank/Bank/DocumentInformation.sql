--#44@CWorkBreakdownStructure.ManageLog ManageLog CORRESPONDENCE: the document number of correspondence {0} (attached or detached by ManageCorrespondence; the caller keeps DOC_NO, empty when no row comes back)
SELECT * FROM (SELECT C.CORR_ID, D.DOC_NO FROM DOC_CORRESPONDENCE C JOIN DOC_INFO D ON D.IDOC_ID = C.IDOC_ID) X WHERE CORR_ID = {0}
