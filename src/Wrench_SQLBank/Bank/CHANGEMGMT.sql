--#14@CChangeManagement.5 ValidateRejectCR: status and category of CR id {0}
SELECT CR_ID, STATUS, CR_CATEGORY FROM CR_MST WHERE CR_ID = {0}
