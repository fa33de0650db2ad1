--#1 GET_GENEALOGY: the genealogy node {0} (genealogy key): its object type (OBJECT) and parent (PARENT_GENO_KEY) among its columns
SELECT * FROM GENEALOGY WHERE GENO_KEY = {0}
