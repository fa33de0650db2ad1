--#4 the project of task {0} (CWorkflow.ValidateAssign ValidateAssign: FilterFields keeps ORDER_ID, the project whose resources the run's users must be)
SELECT * FROM (SELECT D.TASK_ID, H.ORDER_ID FROM WBS_DETAILS D JOIN WBS_HEADER H ON H.WBS_ID = D.WBS_ID) T WHERE T.TASK_ID = {0}
