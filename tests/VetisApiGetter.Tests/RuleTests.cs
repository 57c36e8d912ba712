/*
 * Checks edge rules of the stock table and the request sender. It edits a deserialized answer
 * before building the table, and it points the sender at a server that answers with an error.
 */
using System;
using System.Data;
using System.Net;
using VetisApiGetter.ResponseClassesDeclaration.StockList;
using Xunit;

namespace VetisApiGetter.Tests
{
    public class RuleTests
    {
        [Fact]
        public void StockEntryTableKeepsItsPackageAndListRules()
        {
            Envelope envelope = JobTests.Read<Envelope>("stockEntryList.xml");
            StockEntryList list = envelope.Body.ReceiveApplicationResultResponse.Application.Result.GetStockEntryListResponse.StockEntryList;
            // Entry 0 gains a level-3 package with an empty mark list. Entry 1 gains one with no
            // marks, and its first package loses its marks, so both null and empty mark lists
            // reach the table.
            list.StockEntry[0].Batch.PackageList.Package.Add(new Package { Level = "3", PackingType = new PackingType(), ProductMarks = new System.Collections.Generic.List<ProductMarks>() });
            list.StockEntry[1].Batch.PackageList.Package.Add(new Package { Level = "3", PackingType = new PackingType() });
            list.StockEntry[1].Batch.PackageList.Package[0].ProductMarks = null;

            DataTable table = JobTests.StockTable(envelope);
            DataRow row = table.Rows[0];
            Assert.Equal(new object[] { "24", "2", "2", "4" }, new[] { row["Количество штук"], row["Количество коробок"], row["Уровень упаковки(2)"], row["Уровень упаковки(4)"] });
            Assert.Equal(new object[] { "", "3", DBNull.Value }, new[] { table.Rows[1]["Количество штук"], table.Rows[1]["Количество коробок"], table.Rows[1]["EAN128(4)"] });

            // A null entry list must still give all 25 columns and no rows.
            list.StockEntry = null;
            DataTable empty = JobTests.StockTable(envelope);
            Assert.Equal(25, empty.Columns.Count);
            Assert.Equal(0, empty.Rows.Count);
        }

        [Fact]
        public void RequestSenderThrowsWhenTheEndpointAnswersWithAnError()
        {
            using (var server = new TestServer(500, "<fault/>"))
            {
                // A 500 answer surfaces as a WebException thrown from CallWebService, not as a
                // response object the caller has to check.
                Assert.Throws<WebException>(() => RequestSender.CallWebService(JobTests.Envelope(), new Circuit { endpointUrl = server.Url }));
            }
        }
    }
}
