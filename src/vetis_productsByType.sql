-- Представление, по которому DbWriteProductsByType и DbWriteSubProductsByProductGuid ищут
-- продукцию и виды продукции: строки T$SPKAU со значениями их атрибутов (sp_Set_AttrValue, WTABLE = 8512).
create view vetis_productsByType as
select k.F$NREC, k.F$KODGRKAU, k.F$NAME, v.F$CATTRNAM, v.F$VSTRING
from T$SPKAU k
join T$ATTRVAL v on v.F$WTABLE = 8512 and v.F$CREC = k.F$NREC
