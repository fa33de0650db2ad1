--#1@CWorkBreakdownStructure.ValidateManageResourceActualDuration DISCIPLINE_CODE_RESULTANT: the discipline of a task's actual duration ({0} DISCIPLINE_CODE; a row when it exists)
SELECT DISCPLINE_ID, DISCPLINE_CODE FROM DISCIPLINE_MSTR WHERE DISCPLINE_CODE = '{0}'
