--#2@CWorkflow.GetDefaultMailMessage the change request of a workflow mail (DCR NUMBER): the number and remarks of CR id {0}
SELECT CR_REF_NO AS Object_Number, REMARKS AS Object_Desc FROM CR_MST WHERE CR_ID = {0}
