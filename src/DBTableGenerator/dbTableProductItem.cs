using System;
using System.Data;

namespace VetisApiGetter.DBTableGenerator
{
    /// <summary>
    /// Builds the "ProductItemList" table from a product item list response: one row per product
    /// item. DbWriteProducts binds columns 0–11 by position, so the column order is fixed.
    /// </summary>
    class dbTableProductItem
    {
        private VetisApiGetter.ResponseClassesDeclaration.ProductItem.Envelope envelope;
        public dbTableProductItem(VetisApiGetter.ResponseClassesDeclaration.ProductItem.Envelope envelope) { this.envelope = envelope; }

        public DataTable CreateDbTable()
        {
            DataTable table = new DataTable("ProductItemList");
            // Опишем будующие столбцы предствленного документа -----------------------------------
            {
                table.Columns.Add("Глобальный идентификатор продукции");
                table.Columns.Add("Активная");
                table.Columns.Add("GTIN");
                table.Columns.Add("Наименование продукции");
                table.Columns.Add("Артикул");
                table.Columns.Add("Тип продукции");
                table.Columns.Add("GUID продукции");
                table.Columns.Add("GUID вида продукции");
                table.Columns.Add("GUID типа упаковки");
                table.Columns.Add("Количество единиц в упаковке");
                table.Columns.Add("Объём единицы");
                table.Columns.Add("GUID единицы измерения");
            }
            {
                if (this.envelope.Body.GetProductItemListResponse.ProductItemList.ProductItem != null) foreach (var row_0 in this.envelope.Body.GetProductItemListResponse.ProductItemList.ProductItem)
                    {
                        DataRow row = null;
                        {
                            row = table.NewRow();
                            row["Глобальный идентификатор продукции"] = row_0.Guid;
                            row["Активная"] = row_0.Active;
                            row["GTIN"] = row_0.GlobalID;
                            row["Наименование продукции"] = row_0.Name;
                            row["Артикул"] = row_0.Code;
                            row["Тип продукции"] = row_0.ProductType;
                            row["GUID продукции"] = row_0.Product?.Guid;
                            row["GUID вида продукции"] = row_0.SubProduct?.Guid;
                            row["GUID типа упаковки"] = row_0.Packaging?.PackagingType?.Guid;
                            row["Количество единиц в упаковке"] = row_0.Packaging?.Quantity;
                            row["Объём единицы"] = row_0.Packaging?.Volume;
                            row["GUID единицы измерения"] = row_0.Packaging?.Unit?.Guid;
                            table.Rows.Add(row);
                        }
                    }
            }
            return table;
        }

    }
}
