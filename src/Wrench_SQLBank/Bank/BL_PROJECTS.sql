--#235 the project rows already holding ageing days for the genealogy nodes of {0} (an OR of GENO_KEY/ORDER_ID pairs)
SELECT COUNT(*) AS COUNT FROM ORDER_GENO_AGEING_DAYS WHERE {0}
