--#6203@CMail.11 ValidateFetchMails: the mail account project {0} receives its mail on
SELECT MAIL_GENO_KEY, MAIL_ID, MAIL_PASSWORD, DOC_REV_SERIES_ID FROM ORDER_MASTER WHERE ORDER_ID = {0}
