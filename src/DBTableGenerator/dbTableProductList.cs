/*
 * Turns a deserialized product by type envelope into a four-column string DataTable. Each product
 * in the response list becomes one row, filled by column name.
 */
using System;
using System.Data;

namespace VetisApiGetter.DBTableGenerator
{
    /// <summary>
    /// Builds the "ProductList" table from a product by type response: one row per product with
    /// its identifier, active flag, name and code.
    /// </summary>
    class dbTableProductList
    {
        private VetisApiGetter.ResponseClassesDeclaration.ProductByTypeList.Envelope envelope;
        public dbTableProductList(VetisApiGetter.ResponseClassesDeclaration.ProductByTypeList.Envelope envelope) { this.envelope = envelope; }

        public DataTable CreateDbTable()
        {
            DataTable table = new DataTable("ProductList");
            // Опишем будующие столбцы предствленного документа -----------------------------------
            {
                table.Columns.Add("Глобальный идентификатор продукции");
                table.Columns.Add("Активная");
                table.Columns.Add("Название продукции");
                table.Columns.Add("Код ТН ВЭД продукции");
            }
            {
                // A response with no product elements gives a table with its columns and no rows.
                // The wrapper elements above the list are not checked and must be present.
                if (this.envelope.Body.GetProductByTypeListResponse.ProductList.Product != null) foreach (var product in this.envelope.Body.GetProductByTypeListResponse.ProductList.Product)
                    {
                        DataRow row = table.NewRow();
                        // Every value is copied as the raw string from the XML. For example,
                        // active stays the text "true" and is not converted to a boolean.
                        row["Глобальный идентификатор продукции"] = product.Guid;
                        row["Активная"] = product.Active;
                        row["Название продукции"] = product.Name;
                        row["Код ТН ВЭД продукции"] = product.Code;
                        table.Rows.Add(row);
                    }
            }
            return table;
        }

    }
}
