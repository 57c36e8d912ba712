/*
 * Runs the program's jobs against saved XML answers, a TestServer and a shipped configuration
 * file. RuleTests shares the static helpers: DataPath finds files copied beside the test assembly,
 * Read deserializes one of them, StockTable builds the stock table under a fixed culture, and
 * Envelope supplies a small SOAP document to send. The tests that change the current culture or
 * the working directory put them back in finally blocks.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml;
using System.Xml.Serialization;
using VetisApiGetter.DBTableGenerator;
using Xunit;
using ProductByTypeList = VetisApiGetter.ResponseClassesDeclaration.ProductByTypeList;
using ProductItem = VetisApiGetter.ResponseClassesDeclaration.ProductItem;
using StockList = VetisApiGetter.ResponseClassesDeclaration.StockList;
using SubProductByProductList = VetisApiGetter.ResponseClassesDeclaration.SubProductByProductList;
using UnitList = VetisApiGetter.ResponseClassesDeclaration.UnitList;

namespace VetisApiGetter.Tests
{
    public class JobTests
    {
        public static string DataPath(string file)
        {
            // The path is resolved against the assembly's base directory rather than the working
            // directory, which the log test changes.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", file);
        }

        /// <summary>
        /// Reads a saved response the way MainWindow reads its saved file.
        /// </summary>
        public static T Read<T>(string file)
        {
            var serializer = new XmlSerializer(typeof(T));
            // FileMode.Open throws when the file is missing, so a data file absent from the output
            // folder fails the test here instead of producing an empty envelope.
            using (var fs = new FileStream(DataPath(file), FileMode.Open))
            {
                return (T)serializer.Deserialize(fs);
            }
        }

        public static DataTable StockTable(StockList.Envelope envelope)
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // The table is built under ru-RU so that the expected strings hold on any machine.
            // CurrentCulture is set per thread.
            CultureInfo.CurrentCulture = new CultureInfo("ru-RU");
            try
            {
                return new dbTableStockEntry(envelope).CreateDbTable();
            }
            finally
            {
                // Restoring the culture in finally keeps the change out of later tests on the same
                // thread, even when building the table throws.
                CultureInfo.CurrentCulture = culture;
            }
        }

        public static XmlDocument Envelope()
        {
            var document = new XmlDocument();
            // Each call returns a fresh document, so a test can compare what was sent with an
            // untouched copy.
            document.LoadXml("<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\"><soapenv:Body><ping/></soapenv:Body></soapenv:Envelope>");
            return document;
        }

        [Fact]
        public void StockJournalGivesTheRowsThatDbWriterBinds()
        {
            DataTable table = StockTable(Read<StockList.Envelope>("stockEntryList.xml"));

            // Both rows are compared whole, so moving, adding or dropping a stock table column
            // fails here. DBNull in the expected arrays marks cells that hold no value.
            Assert.Equal(25, table.Columns.Count);
            Assert.Equal(new object[] { "g-1", "N-1", "Колбаса", "120.5", "05.03.2020", "25.04.2020", "Скоропортящаяся", "24", "2",
                "100", "2020-03-05T10:00:00+03:00", "2020-03-06T10:00:00+03:00", "1", "p-1", "s-1", "4600000000017", "B-1",
                "2", "PK", "4600000000017", "4", "BX", "4600000000024", "0104600000000024", DBNull.Value }, table.Rows[0].ItemArray);
            Assert.Equal(new object[] { "g-2", "N-2", "Сыр", "7", "01.12.2020", "31.01.2021", "Не скоропортящаяся", DBNull.Value, "3",
                "200", "2020-03-07T10:00:00+03:00", "2020-03-08T10:00:00+03:00", "2", "p-2", "s-2", "4600000000031", "B-2",
                DBNull.Value, DBNull.Value, DBNull.Value, "4", "BX", DBNull.Value, "0104600000000031", DBNull.Value }, table.Rows[1].ItemArray);
        }

        [Fact]
        public void ProductItemsGiveColumnsInTheOrderOfDbWriteProducts()
        {
            DataTable table = new dbTableProductItem(Read<ProductItem.Envelope>("productItemList.xml")).CreateDbTable();

            // Twelve columns plus a whole-row comparison fix the column order as well as the
            // values.
            Assert.Equal(12, table.Columns.Count);
            Assert.Equal(new object[] { "g-1", "true", "4600000000017", "Колбаса", "A-1", "1", "p-1", "s-1", "pt-1", "10", "1.5", "kg" }, table.Rows[0].ItemArray);
            Assert.Equal(new object[] { "g-2", "false", "4600000000031", "Сыр", "A-2", "2", "p-2", "s-2", "pt-2", "4", "0.25", "l" }, table.Rows[1].ItemArray);
        }

        [Fact]
        public void UnitsGiveOneRowEach()
        {
            DataTable table = new dbTableUnit(Read<UnitList.Envelope>("unitList.xml")).CreateDbTable();

            // Flattening all rows into one sequence checks row count, order and values at once:
            // two units of three cells each.
            Assert.Equal(new[] { "g-1", "true", "кг", "g-2", "false", "л" }, table.Rows.Cast<DataRow>().SelectMany(row => row.ItemArray));
        }

        [Fact]
        public void ProductsByTypeAndTheirSubProductsGiveRowsAndPaging()
        {
            DataTable products = new dbTableProductList(Read<ProductByTypeList.Envelope>("productByTypeList.xml")).CreateDbTable();
            var subProducts = Read<SubProductByProductList.Envelope>("subProductList.xml");
            DataTable subTable = new dbTableSubProductList(subProducts).CreateDbTable();

            Assert.Equal(new[] { "g-1", "true", "Мясо", "0201", "g-2", "true", "Рыба", "0302" }, products.Rows.Cast<DataRow>().SelectMany(row => row.ItemArray));
            Assert.Equal(new[] { "g-1", "true", "Говядина", "0201100001", "g-2", "false", "Телятина", "0201100002" }, subTable.Rows.Cast<DataRow>().SelectMany(row => row.ItemArray));
            Assert.Equal("2", subProducts.Body.GetSubProductByProductListResponse.SubProductList.Count);
            Assert.Equal("2500", subProducts.Body.GetSubProductByProductListResponse.SubProductList.Total);
        }

        [Fact]
        public void RequestSenderPostsTheEnvelopeAndHandsBackTheAnswer()
        {
            using (var server = new TestServer(200, "<answer/>"))
            using (WebResponse response = RequestSender.CallWebService(Envelope(), new Circuit { endpointUrl = server.Url, login = "l", password = "p" }))
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                Assert.Equal("<answer/>", reader.ReadToEnd());
                Assert.Equal("GetResponse", server.SoapAction);
                var sent = new XmlDocument();
                sent.LoadXml(server.Body);
                // Only the root elements are compared after reparsing, so an XML declaration or
                // whitespace around the sent envelope does not affect the result.
                Assert.Equal(Envelope().DocumentElement.OuterXml, sent.DocumentElement.OuterXml);
            }
        }

        [Fact]
        public void ConnectionChecksPassOnlyWhatAnswers()
        {
            using (var server = new TestServer(200, "ok"))
            {
                Assert.True(TestInetConnection.ConnectionAvailable(server.Url));
            }
            // An address built from FreePort must give false, as must a null connection and a SQL
            // Server address on such a port. Connect Timeout=2 keeps that last attempt to two
            // seconds.
            Assert.False(TestInetConnection.ConnectionAvailable($"http://127.0.0.1:{TestServer.FreePort()}/"));
            Assert.False(TestDbConnection.Test(null));
            Assert.False(TestDbConnection.Test(new SqlConnection($"Data Source=127.0.0.1,{TestServer.FreePort()};Connect Timeout=2")));
        }

        [Fact]
        public void LogWriterAppendsEachMessageUnderTheWorkingDirectory()
        {
            string directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(directory);
            string current = Environment.CurrentDirectory;
            // LogWriter is given no path, so the location of the file shows that it writes
            // relative to the current directory. That directory is process-wide, which is why it
            // is restored in finally.
            Environment.CurrentDirectory = directory;
            try
            {
                var log = new LogWriter();
                log.Write("первая");
                log.Write("вторая");
            }
            finally
            {
                Environment.CurrentDirectory = current;
            }

            // Two writes must give exactly two lines, in call order.
            Assert.Equal(new[] { "первая", "вторая" }, File.ReadAllLines(Path.Combine(directory, "vetisApiLogs", "logfile.txt")));
        }

        [Fact]
        public void ShippedConfigurationHasAProfileForEachAutoRun()
        {
            // App.config is opened from the test data folder through a file map, not from the test
            // host's own configuration.
            var map = new ExeConfigurationFileMap { ExeConfigFilename = DataPath("App.config") };
            Configuration config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            // Circuits are keyed by name. ToDictionary throws on a duplicate name, so every name
            // in the shipped file must be unique.
            var circuits = ((StartupCircuitConfigSection)config.GetSection("CircuitsList")).Circuits.Cast<Circuit>().ToDictionary(circuit => circuit.name);

            Assert.NotNull(config.ConnectionStrings.ConnectionStrings["ConnectionString"]);
            Assert.Equal("https://api.vetrf.ru/platform/services/2.1/ProductService", circuits["testProduct"].endpointUrl);
            // testProduct must name a product items table, while products leaves that setting as
            // an empty string.
            Assert.NotEqual("", circuits["testProduct"].dbProductItemsTn);
            Assert.Equal("https://api.vetrf.ru/platform/services/2.1/DictionaryService", circuits["units"].endpointUrl);
            Assert.Equal("https://api.vetrf.ru/platform/services/2.1/ProductService", circuits["products"].endpointUrl);
            Assert.Equal("", circuits["products"].dbProductItemsTn);
            Assert.EndsWith("/ApplicationManagementService", circuits["stock"].endpointUrl);
            // DoesNotContain("") requires the stock service ID and both request table names to be
            // non-empty.
            Assert.DoesNotContain("", new[] { circuits["stock"].serviceID, circuits["stock"].dbRequestTn, circuits["stock"].dbRequestSpecTn });
            Assert.Equal("5", circuits["products"].kodGrKau);
        }
    }
}
