--#3 the genealogy level ({0}) whose control settings are saved, with its OBJECT (CUtility.ValidateSaveControlSettings picks the right checked by it)
SELECT GENO_KEY, OBJECT FROM GENEALOGY WHERE GENO_KEY = {0}
