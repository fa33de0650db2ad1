--#1 GetProductLineScope: the order line items of the given product lines ({0}: comma list of ids) for a preference mode ({1})
SELECT ORD_LINE_ITEM_ID FROM ORDER_LINE_ITEMS
WHERE PRODUCT_LINE_ID = ANY (string_to_array({0}, ',')::integer[]) AND MODE_CODE = {1}::integer
