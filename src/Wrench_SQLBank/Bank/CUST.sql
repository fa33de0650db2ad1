--#3 GetUIObjLinksInfo: the type of screen {0} whose object links are managed
SELECT UI_ID, UI_TYPE, STATUS FROM UI_MASTER WHERE UI_ID = {0}
