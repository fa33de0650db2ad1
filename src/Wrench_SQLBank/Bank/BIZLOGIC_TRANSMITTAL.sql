--#5@CWorkflow.IsExternalAgencyTransmittalAvailable IsTransmittalAvailableInStage (GET_TRANSMITTAL_STATUS_AVAILABILITY_IN_STAGE): the status of the transmittal sent in routing {1} of run {0}; no row when none is
SELECT TRANS_ID, TRANS_STATUS AS STATUS FROM TRANSMITTAL_MST WHERE RUN_ID = {0} AND ROUTING_ID = {1} ORDER BY TRANS_ID DESC
