/*
 * Builds an in-memory DataTable named StockEntry from a stock-entry-list response envelope, with
 * one row per stock entry. The constructor only stores the envelope, and CreateDbTable reads it
 * and returns a new table on each call. Each row copies identifiers, status and dates from the
 * entry and its batch, formats the production and expiry dates, and turns the perishable flag into
 * a label. It also spreads the batch's package records into piece-level and box-level columns by
 * package level. A null entry list yields a table with its 25 columns and no rows.
 */
using System;
using System.Data;
using System.Globalization;

namespace VetisApiGetter.DBTableGenerator
{
    class dbTableStockEntry
    {
        /// <summary>
        /// Set by the constructor and only read afterwards; CreateDbTable walks it anew on every
        /// call.
        /// </summary>
        private VetisApiGetter.ResponseClassesDeclaration.StockList.Envelope envelope;
        public dbTableStockEntry(VetisApiGetter.ResponseClassesDeclaration.StockList.Envelope envelope) { this.envelope = envelope; }

        /// <summary>
        /// Nothing is cached, so each call reads the envelope's objects as they are at that moment
        /// and returns a separate table.
        /// </summary>
        public DataTable CreateDbTable()
        { 
            DataTable table = new DataTable("StockEntry");
            // Опишем будующие столбцы предствленного документа -----------------------------------
            {
                // Columns.Add with only a name creates columns of type string; cells a row never
                // sets stay DBNull.
                table.Columns.Add("GUID записи складского журнала");
                table.Columns.Add("Номер записи складского журнала");
                table.Columns.Add("Наименование продукции");
                table.Columns.Add("Объём в КГ");
                table.Columns.Add("Дата производства");
                table.Columns.Add("Срок годности");
                table.Columns.Add("Скоропорт");
                table.Columns.Add("Количество штук");
                table.Columns.Add("Количество коробок");
                table.Columns.Add("Статус версии записи журнала");
                table.Columns.Add("Дата создания записи журнала");
                table.Columns.Add("Дата изменения записи журнала");
                table.Columns.Add("Тип продукции");
                table.Columns.Add("GUID продукции");
                table.Columns.Add("GUID вида продукции");
                table.Columns.Add("GTIN");
                table.Columns.Add("BatchNumber");
                table.Columns.Add("Уровень упаковки(2)");
                table.Columns.Add("Идентификатор упаковки");
                table.Columns.Add("EAN13");
                table.Columns.Add("Уровень упаковки(4)");
                table.Columns.Add("Идентификатор упаковки по классификатору ЕК 013 - 2010(ред.1)");
                table.Columns.Add("EAN13(4)");
                table.Columns.Add("EAN128(4)");
                table.Columns.Add("GUID связанного  ВСД.");
            }
            {
                // Only the final StockEntry collection is checked for null; every level above it,
                // from Body down to StockEntryList, must exist or this line throws
                // NullReferenceException.
                if (this.envelope.Body.ReceiveApplicationResultResponse.Application.Result.GetStockEntryListResponse.StockEntryList.StockEntry != null) foreach (var stockEntry in this.envelope.Body.ReceiveApplicationResultResponse.Application.Result.GetStockEntryListResponse.StockEntryList.StockEntry)
                    {
                        // NewRow gives a detached row with this table's columns; it joins the
                        // table only at Rows.Add, after all packages have been read.
                        DataRow row = table.NewRow();
                        row["GUID записи складского журнала"] = stockEntry.Guid;
                        row["Номер записи складского журнала"] = stockEntry.EntryNumber;
                        // Batch, ProductItem, Product and SubProduct are dereferenced without
                        // checks, so each entry needs them all present.
                        row["Наименование продукции"] = stockEntry.Batch.ProductItem.Name;
                        row["Объём в КГ"] = stockEntry.Batch.Volume;
                        row["Статус версии записи журнала"] = stockEntry.Status;
                        row["Дата создания записи журнала"] = stockEntry.CreateDate;
                        row["Дата изменения записи журнала"] = stockEntry.UpdateDate;
                        row["Тип продукции"] = stockEntry.Batch.ProductType;
                        row["GUID продукции"] = stockEntry.Batch.Product.Guid;
                        row["GUID вида продукции"] = stockEntry.Batch.SubProduct.Guid;
                        row["GTIN"] = stockEntry.Batch.ProductItem.GlobalID;
                        row["BatchNumber"] = stockEntry.Batch.BatchID;
                        // Only a null FirstDate is skipped; the cell is then left empty. The
                        // date is parsed from a "day.month.year" string under the Russian
                        // culture, e.g. 5, 3, 2020 gives "5.3.2020", 5 March, on any machine.
                        if (stockEntry.Batch.DateOfProduction.FirstDate != null)
                        {
                            // ToShortDateString formats by the current thread culture, so the text
                            // stored in the cell follows the machine's date pattern even though
                            // parsing is fixed to ru-RU.
                            row["Дата производства"] = DateTime.Parse(stockEntry.Batch.DateOfProduction.FirstDate.Day + "."
                                                     + stockEntry.Batch.DateOfProduction.FirstDate.Month + "."
                                                     + stockEntry.Batch.DateOfProduction.FirstDate.Year, CultureInfo.GetCultureInfo("ru-RU")).ToShortDateString();
                        }
                        // Same rule as the production date: a null FirstDate leaves the
                        // shelf-life cell empty, otherwise the text is parsed under the
                        // Russian culture.
                        if (stockEntry.Batch.ExpiryDate.FirstDate != null)
                        {
                            row["Срок годности"] = DateTime.Parse(stockEntry.Batch.ExpiryDate.FirstDate.Day + "."
                                                     + stockEntry.Batch.ExpiryDate.FirstDate.Month + "."
                                                     + stockEntry.Batch.ExpiryDate.FirstDate.Year, CultureInfo.GetCultureInfo("ru-RU")).ToShortDateString();
                        }
                        // Only the exact string "true" counts as perishable; "True", null or any
                        // other value gives the non-perishable label.
                        row["Скоропорт"] = stockEntry.Batch.Perishable == "true" ? "Скоропортящаяся" : "Не скоропортящаяся";
                        // PackageList itself must be non-null; only its Package collection may be
                        // null, and that leaves every package column DBNull. Packages of the same
                        // level overwrite each other's cells, so the last one in order wins.
                        if(stockEntry.Batch.PackageList.Package != null) foreach(var item in stockEntry.Batch.PackageList.Package)
                            {
                                // Level is matched as text, so only "2" and "4" fill columns:
                                // level 2 feeds the piece columns and level 4 the box columns.
                                switch (item.Level)
                                {
                                    case "2":
                                        {
                                            row["Количество штук"] = item.Quantity;
                                            row["Уровень упаковки(2)"] = item.Level;
                                            row["Идентификатор упаковки"] = item.PackingType.GlobalID;
                                            // At this level, marks of any class other than EAN13
                                            // are ignored; with several EAN13 marks, the last one
                                            // is kept.
                                            if (item.ProductMarks != null) foreach (var marks in item.ProductMarks)
                                            {
                                                if(marks.Class == "EAN13")
                                                {
                                                    row["EAN13"] = marks.Text;
                                                }
                                            }
                                        }
                                        break;

                                    case "4":
                                        {
                                            row["Количество коробок"] = item.Quantity;
                                            row["Уровень упаковки(4)"] = item.Level;
                                            row["Идентификатор упаковки по классификатору ЕК 013 - 2010(ред.1)"] = item.PackingType.GlobalID;
                                            // Box-level packages keep both EAN13 and EAN128 marks,
                                            // each in its own column, with the last mark of each
                                            // class winning.
                                            if (item.ProductMarks != null) foreach (var marks in item.ProductMarks)
                                            {
                                                if (marks.Class == "EAN13")
                                                {
                                                    row["EAN13(4)"] = marks.Text;
                                                }
                                                else if (marks.Class == "EAN128")
                                                {
                                                    row["EAN128(4)"] = marks.Text;
                                                }
                                            }
                                        }
                                        break;

                                    // Any other level marks the quantity columns that no
                                    // level "2" or "4" package has filled as empty.
                                    default:
                                        {
                                            // IsNull keeps a quantity set by an earlier level-2 or
                                            // level-4 package, but a later such package still
                                            // overwrites the empty string: with levels "3" then
                                            // "2", both columns first become "", then the piece
                                            // count replaces its "" while the box count stays "".
                                            if (row.IsNull("Количество штук")) row["Количество штук"] = "";
                                            if (row.IsNull("Количество коробок")) row["Количество коробок"] = "";
                                        }
                                        break;
                                }
                            }
                        // The row is added once per entry, after every package has been applied,
                        // so the table has exactly as many rows as the entry list has entries.
                        table.Rows.Add(row);
                    }
            }
            
            return table;
        }

    }
}
