--#1 ConfSettings (ValidateCreateCR): the change request settings, fields chosen by FilterFields
SELECT * FROM CONFIG_CR
--#4 PartStatus (ValidateCreateCR): the status of part {0} and the run of the part's workflow (RUN_ID, empty when none)
SELECT P.PART_STATUS, (SELECT max(R.RUN_ID) FROM WF_RUN R WHERE R.OBJECT_ID = P.PART_ID AND R.OBJECT_TYPE = 'PART') AS RUN_ID FROM PART_MASTER P WHERE P.PART_ID = {0}::int
