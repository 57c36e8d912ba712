/*
 * Flattens a sub-product list response envelope into a four-column DataTable named SubProductList,
 * with one row per sub-product holding its guid, active flag, name and code. The constructor
 * stores the envelope, and CreateDbTable builds a new table from it on each call.
 */
using System;
using System.Data;

namespace VetisApiGetter.DBTableGenerator
{
    class dbTableSubProductList
    {
        private VetisApiGetter.ResponseClassesDeclaration.SubProductByProductList.Envelope envelope;
        public dbTableSubProductList(VetisApiGetter.ResponseClassesDeclaration.SubProductByProductList.Envelope envelope) { this.envelope = envelope; }

        public DataTable CreateDbTable()
        {
            DataTable table = new DataTable("SubProductList");
            // Опишем будующие столбцы предствленного документа -----------------------------------
            {
                table.Columns.Add("Глобальный идентификатор вида продукции");
                table.Columns.Add("Активная");
                table.Columns.Add("Название вида продукции");
                table.Columns.Add("Код ТН ВЭД вида продукции");
            }
            {
                // Only the final SubProduct collection is null-checked, and a null there gives an
                // empty table; Body, the response and SubProductList must all be non-null.
                if (this.envelope.Body.GetSubProductByProductListResponse.SubProductList.SubProduct != null) foreach (var subProduct in this.envelope.Body.GetSubProductByProductListResponse.SubProductList.SubProduct)
                    {
                        DataRow row = table.NewRow();
                        row["Глобальный идентификатор вида продукции"] = subProduct.Guid;
                        row["Активная"] = subProduct.Active;
                        row["Название вида продукции"] = subProduct.Name;
                        row["Код ТН ВЭД вида продукции"] = subProduct.Code;
                        table.Rows.Add(row);
                    }
            }
            return table;
        }

    }
}
