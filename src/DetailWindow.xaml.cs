/*
 * Shows one stock entry from a stock-entry list response that the caller already holds. The
 * constructor stores the row GUID and the parsed Envelope, creates the controls and then calls
 * FillFields. FillFields finds the entry whose Guid equals the row GUID and copies its values into
 * text controls. Package levels "2" and "4" each have their own controls, filled from that level's
 * packing type, quantity and product marks. Nothing is sent to the service from this window.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using VetisApiGetter.ResponseClassesDeclaration.StockList;

namespace VetisApiGetter
{
    /// <summary>
    /// Логика взаимодействия для DetailWindow.xaml
    /// </summary>
    public partial class DetailWindow : Window
    {
        /// <summary>
        /// Matched against StockEntry.Guid with ==, so the match is exact and case-sensitive.
        /// </summary>
        private string rowGuid;
        /// <summary>
        /// The whole parsed response; only its stock entry list is read.
        /// </summary>
        Envelope envelope;
        public DetailWindow(string rowGuid, Envelope envelope)
        {
            this.rowGuid = rowGuid;
            this.envelope = envelope;
            // FillFields must run after InitializeComponent, because the named controls it writes
            // to are created there.
            InitializeComponent();
            FillFields();
        }

        private void FillFields()
        {
            // When the list has no StockEntry items, every field stays empty and no message is
            // shown.
            if (envelope.Body.ReceiveApplicationResultResponse.Application.Result.GetStockEntryListResponse.StockEntryList.StockEntry != null)
            {
                // FirstOrDefault gives the first entry with that Guid, or null when none matches.
                StockEntry stockEntry = envelope.Body.ReceiveApplicationResultResponse.Application.Result.GetStockEntryListResponse.StockEntryList.StockEntry.Where(t => t.Guid == rowGuid).FirstOrDefault();
                if (stockEntry != null)
                {
                    // Values are copied as the strings they arrive in, without conversion.
                    entryNumber.Text = stockEntry.EntryNumber;
                    guid.Text = stockEntry.Guid;
                    status.Text = stockEntry.Status;
                    createDate.Text = stockEntry.CreateDate;
                    updateDate.Text = stockEntry.UpdateDate;
                    productType.Text = stockEntry.Batch.ProductType;
                    productGuid.Text = stockEntry.Batch.Product.Guid;
                    subproductGuid.Text = stockEntry.Batch.SubProduct.Guid;
                    globalID.Text = stockEntry.Batch.ProductItem.GlobalID;
                    name.Text = stockEntry.Batch.ProductItem.Name;
                    volume.Text = stockEntry.Batch.Volume;
                    // Only FirstDate is tested for null; the result is shown in the current
                    // culture's short date format, which can differ from the ru-RU input order.
                    if (stockEntry.Batch.DateOfProduction.FirstDate != null)
                    {
                        // Builds a "day.month.year" string and parses it with the Russian culture.
                        // For example, Day 5, Month 3, Year 2020 gives "5.3.2020", 5 March.
                        dateOfProduction.Text = DateTime.Parse(stockEntry.Batch.DateOfProduction.FirstDate.Day + "." + stockEntry.Batch.DateOfProduction.FirstDate.Month + "." + stockEntry.Batch.DateOfProduction.FirstDate.Year, CultureInfo.GetCultureInfo("ru-RU")).ToShortDateString();
                    }
                    // Parsed the same way as the production date: day, month and year joined with
                    // dots and read with ru-RU.
                    if (stockEntry.Batch.ExpiryDate.FirstDate != null)
                    {
                        expiryDate.Text = DateTime.Parse(stockEntry.Batch.ExpiryDate.FirstDate.Day + "." + stockEntry.Batch.ExpiryDate.FirstDate.Month + "." + stockEntry.Batch.ExpiryDate.FirstDate.Year, CultureInfo.GetCultureInfo("ru-RU")).ToShortDateString();
                    }
                    // Only the exact string "true" counts as perishable; "True", an empty string
                    // or null gives the other text.
                    perishable.Text = stockEntry.Batch.Perishable == "true" ? "Скоропортящаяся" : "Не скоропортящаяся";
                    batchID.Text = stockEntry.Batch.BatchID;
                    // Each package fills the controls of its level, so a later package of the same
                    // level overwrites an earlier one.
                    if (stockEntry.Batch.PackageList.Package != null)
                    {
                        foreach (Package package in stockEntry.Batch.PackageList.Package)
                        {
                            switch (package.Level)
                            {
                                case "2":
                                    {
                                        level2.Text = package.Level;
                                        globalID2.Text = package.PackingType.GlobalID;
                                        quantity2.Text = package.Quantity;
                                        // Level 2 shows only EAN13 marks; when several are
                                        // present, the last one stays.
                                        if (package.ProductMarks != null) foreach (ProductMarks productMark in package.ProductMarks)
                                        {
                                            if (productMark.Class == "EAN13")
                                            {
                                                productMarksEAN13_2.Text = productMark.Text;
                                            }
                                        }
                                    }
                                    break;
                                case "4":
                                    {
                                        level4.Text = package.Level;
                                        globalID4.Text = package.PackingType.GlobalID;
                                        quantity4.Text = package.Quantity;
                                        // Level 4 shows both EAN13 and EAN128 marks, and for each
                                        // class the last mark wins.
                                        if (package.ProductMarks != null) foreach (ProductMarks productMark in package.ProductMarks)
                                        {
                                            if (productMark.Class == "EAN13")
                                            {
                                                productMarksEAN13_4.Text = productMark.Text;
                                            }
                                            else if (productMark.Class == "EAN128")
                                            {
                                                productMarksEAN128_4.Text = productMark.Text;
                                            }
                                        }
                                    }
                                    break;
                                // Any other level sets to "--" the level fields that no level 2
                                // or 4 package has filled.
                                default:
                                    {
                                        // The result depends on order: with packages at levels "3"
                                        // then "2", level2 first becomes "--" and is then
                                        // overwritten with "2".
                                        if (level2.Text == "") level2.Text = "--";
                                        if (level4.Text == "") level4.Text = "--";
                                    }
                                    break;
                            }
                        }
                    }
                    // Cleared for every entry that is found.
                    uuid.Text = "";
                }
                else
                {
                    // Shown when no entry has the requested GUID.
                    MessageBox.Show("Сток не найден.");
                }

            }
        }
    }
}
