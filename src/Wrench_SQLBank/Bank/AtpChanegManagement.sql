--#1 ConfSettings (ValidateCreateCR): the change request settings, fields chosen by FilterFields
SELECT * FROM CONFIG_CR
