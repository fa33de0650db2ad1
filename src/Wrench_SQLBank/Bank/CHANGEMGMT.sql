--#14@CChangeManagement.CloseCR ValidateRejectCR: status and category of CR id {0}
SELECT CR_ID, STATUS, CR_CATEGORY FROM CR_MST WHERE CR_ID = {0}
--#1011 SubmitCR: sets the columns of SET list {0} (STATUS, SUBMITTED_ON, SUBMITTED_BY) on CR id {1}
UPDATE CR_MST SET {0} WHERE CR_ID = {1}
--#1006 CloseCR: sets the SET list {0} (STATUS Closed, LAST_EDITED_BY/ON) on CR id {1}
UPDATE CR_MST SET {0} WHERE CR_ID = {1}
