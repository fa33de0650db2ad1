--#1 RemoveDocTemplate: document template {0} from the tender stages that use it
DELETE FROM TENDER_STAGE_DOC_TEMPLATES WHERE TEMPLATE_ID = {0}
