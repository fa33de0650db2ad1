--#102 how many of the genealogy nodes {0} (a list of keys) exist
SELECT COUNT(*) AS COUNT FROM GENEALOGY WHERE GENO_KEY IN ({0})
