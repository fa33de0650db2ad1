--#7 IsFinalTransmittalNeeded: whether the node of document {0} (IDOC_ID) asks for a transmittal before its workflow is completed
SELECT isnull(P.TRANSMITTAL_NEEDED, 0) AS TRANSMITTAL_NEEDED FROM DOC_INFO D LEFT JOIN DP_LEVEL_DOC P ON P.GENO_KEY = D.GENO_KEY WHERE D.IDOC_ID = {0}
