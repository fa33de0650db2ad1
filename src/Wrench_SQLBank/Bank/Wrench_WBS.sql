--#129@CWorkBreakdownStructure.GetSchemaManageCorrespondence ValidateManageCorrespondence: how many of the correspondences given ({0}, "CORR_ID=n OR ...") are already attached to task {1}, as COUNT
SELECT count(*) AS "COUNT" FROM TASK_CORRESPONDENCE WHERE ({0}) AND TASK_ID = {1}
