--#2095@CWorkBreakdownStructure.UpdateLateDates UpdateTotalFloat: the staging table of the floats ({0} #WBS_DETAILS5) goes before it is loaded again
DROP TABLE IF EXISTS pg_temp.WBS_DETAILS5
