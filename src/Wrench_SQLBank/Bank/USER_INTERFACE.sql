--#34@CProjects.ManageTransTypeLCS ValidateManageTransTypeLCS: whether project {0} exists, as COUNT
SELECT count(*) AS COUNT FROM ORDER_MASTER WHERE ORDER_ID = {0}
--#31@CProjects.ManageTransTypeLCS ValidateManageTransTypeLCS: how many of the transmittal type codes {0} (a quoted comma list) the master names, as COUNT
SELECT count(DISTINCT TRANS_CODE) AS COUNT FROM TRANSMITTAL_TYPE_MSTR WHERE TRANS_CODE IN ({0})
--#40@CProjects.ManageTransTypeLCS ValidateManageTransTypeLCS: how many of the status codes {0} (a quoted comma list) the lifecycle master names, as COUNT
SELECT count(DISTINCT STATUS_CODE) AS COUNT FROM LIFECYCLE_STATUS_MASTER WHERE STATUS_CODE IN ({0})
