/*
 * Flattens a unit list response envelope into a three-column DataTable named UnitList, with one
 * row per unit holding its guid, active flag and name; the stored envelope is reread on each
 * CreateDbTable call.
 */
using System;
using System.Data;

namespace VetisApiGetter.DBTableGenerator
{
    class dbTableUnit
    {
        private VetisApiGetter.ResponseClassesDeclaration.UnitList.Envelope envelope;
        public dbTableUnit(VetisApiGetter.ResponseClassesDeclaration.UnitList.Envelope envelope) { this.envelope = envelope; }

        public DataTable CreateDbTable()
        {
            DataTable table = new DataTable("UnitList");
            // Опишем будующие столбцы предствленного документа -----------------------------------
            {
                table.Columns.Add("Глобальный идентификатор единицы измерения");
                table.Columns.Add("Активная");
                table.Columns.Add("Наименование единицы измерения");
            }
            {
                // A null Unit collection yields an empty table, but the objects above it must be
                // non-null or this line throws.
                if (this.envelope.Body.GetUnitListResponse.UnitList.Unit != null) foreach (var unit in this.envelope.Body.GetUnitListResponse.UnitList.Unit)
                    {
                        DataRow row = table.NewRow();
                        row["Глобальный идентификатор единицы измерения"] = unit.Guid;
                        row["Активная"] = unit.Active;
                        row["Наименование единицы измерения"] = unit.Name;
                        table.Rows.Add(row);
                    }
            }
            return table;
        }

    }
}
