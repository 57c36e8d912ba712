/*
 * Flattens a deserialized product item envelope into a DataTable. It declares twelve columns
 * first, each holding strings because no type is given, then adds one row per product item in the
 * response list and fills each cell by column name. The envelope is set by the constructor and
 * only read, so each call to CreateDbTable builds and returns a new table.
 */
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
                // Only the item list is checked for null, so an answer without items gives a table
                // with its columns and no rows. Body, the response element and the list wrapper
                // must all be present, or this path throws NullReferenceException.
                if (this.envelope.Body.GetProductItemListResponse.ProductItemList.ProductItem != null) foreach (var productItem in this.envelope.Body.GetProductItemListResponse.ProductItemList.ProductItem)
                    {
                        DataRow row = table.NewRow();
                        row["Глобальный идентификатор продукции"] = productItem.Guid;
                        row["Активная"] = productItem.Active;
                        row["GTIN"] = productItem.GlobalID;
                        row["Наименование продукции"] = productItem.Name;
                        row["Артикул"] = productItem.Code;
                        row["Тип продукции"] = productItem.ProductType;
                        // The nested parts are reached through ?., so an item missing product,
                        // subProduct or packaging assigns null to those cells instead of stopping
                        // the loop.
                        row["GUID продукции"] = productItem.Product?.Guid;
                        row["GUID вида продукции"] = productItem.SubProduct?.Guid;
                        row["GUID типа упаковки"] = productItem.Packaging?.PackagingType?.Guid;
                        // In the test data, item g-1 has packaging quantity 10, volume 1.5 and
                        // unit kg, and these end up in the last three cells in that order.
                        row["Количество единиц в упаковке"] = productItem.Packaging?.Quantity;
                        row["Объём единицы"] = productItem.Packaging?.Volume;
                        row["GUID единицы измерения"] = productItem.Packaging?.Unit?.Guid;
                        table.Rows.Add(row);
                    }
            }
            return table;
        }

    }
}
