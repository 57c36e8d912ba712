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
                if (this.envelope.Body.GetProductByTypeListResponse.ProductList.Product != null) foreach (var row_0 in this.envelope.Body.GetProductByTypeListResponse.ProductList.Product)
                    {
                        DataRow row = null;
                        {
                            row = table.NewRow();
                            row["Глобальный идентификатор продукции"] = row_0.Guid;
                            row["Активная"] = row_0.Active;
                            row["Название продукции"] = row_0.Name;
                            row["Код ТН ВЭД продукции"] = row_0.Code;
                            table.Rows.Add(row);
                        }
                    }
            }
            return table;
        }

    }
}
