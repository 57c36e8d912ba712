/*
 * Fetches stock journal entries and reference lists from a SOAP web service, shows them in the
 * dgStock grid and stores them in SQL Server, either from the window's buttons or through the
 * automatic methods, which only log. Each request method picks a Circuit from the "CircuitsList"
 * config section and builds the XML with XmlRequestGenerator. It sends that XML with
 * RequestSender, saves the response under the current directory and reads the file back with
 * XmlSerializer. A dbTable* builder turns the result into a DataTable, which goes to the grid and
 * to the matching DbWrite* method. The fields circuit, willWrite, _connection, stockList and
 * productItemList carry state between these steps, so a writer works only after a request method
 * has set them. The stock journal uses a submit-then-poll exchange, while the reference lists use
 * a single request.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Xml.Linq;
using System.Xml.Serialization;
using VetisApiGetter.DBTableGenerator;
using ProductByTypeList = VetisApiGetter.ResponseClassesDeclaration.ProductByTypeList;
using VetisApiGetter.ResponseClassesDeclaration.ProductItem;
using UnitList = VetisApiGetter.ResponseClassesDeclaration.UnitList;
using StockListResponse = VetisApiGetter.ResponseClassesDeclaration.StockList.Envelope;
using SubProductListResponse = VetisApiGetter.ResponseClassesDeclaration.SubProductByProductList.Envelope;
using Excel = Microsoft.Office.Interop.Excel;

namespace VetisApiGetter {
    /// <summary>
    ///     Логика взаимодействия для MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window {
        /// <summary>
        /// Most request methods replace this with a new SqlConnection built from the
        /// "ConnectionString" setting. Most DbWrite* methods open and close it themselves, but
        /// DbWriteSubProductsByProductGuid does neither, so it relies on the connection that
        /// DbWriteProductsByType has already opened.
        /// </summary>
        private SqlConnection _connection;

        /// <summary>
        /// Log sink for both modes. The automatic methods report through it only, where the
        /// interactive ones would show a MessageBox.
        /// </summary>
        private LogWriter lw = new LogWriter();
        /// <summary>
        /// Starts as a default instance. sendReq, sendReqProductItemList and
        /// sendReqProductItemListAuto never reset it, so when no configured name matches they keep
        /// the previous circuit. sendReqAuto and prepareRequest set it to null first, so a failed
        /// match ends their work.
        /// </summary>
        private Circuit circuit = new Circuit();
        /// <summary>
        /// Recomputed at the start of each request from the cbWillWrite checkbox, and cleared when
        /// building the SqlConnection throws. Every DbWrite* call site checks it.
        /// </summary>
        private bool willWrite = true;

        /// <summary>
        /// Circuit name used by the automatic methods. prepareRequest also matches it alongside the
        /// combo box text.
        /// </summary>
        private string _vetisServer;

        /// <summary>
        /// Last deserialized stock journal, replaced on every COMPLETED result. It is handed to
        /// DetailWindow on a double-click.
        /// </summary>
        private StockListResponse stockList;
        /// <summary>
        /// Last deserialized product item list, of the Envelope type imported from the ProductItem
        /// namespace.
        /// </summary>
        private Envelope productItemList;
        
        /// <summary>
        /// Interactive constructor, which fills the circuit combo box from configuration.
        /// </summary>
        public MainWindow() {
            InitializeComponent();
            fillServers();
        }

        /// <summary>
        /// Constructor for automatic use. It does not call fillServers, so prepareRequest can fall
        /// back to the given vetisServer name when the combo text is empty.
        /// </summary>
        public MainWindow(SqlConnection connection, string vetisServer) {
            InitializeComponent();
            _connection = connection;
            _vetisServer = vetisServer;
        }

        /// <summary>
        /// Adds each configured circuit's name in config order. The request methods later find
        /// their circuit by comparing against this text.
        /// </summary>
        private void fillServers() {
            var section = (StartupCircuitConfigSection) ConfigurationManager.GetSection("CircuitsList");

            // The cast assumes "CircuitsList" is declared as a StartupCircuitConfigSection. A
            // missing section gives null here, and the foreach then throws.
            foreach (Circuit item in section.Circuits) cbChooseServer.Items.Add(item.name);
        }

        /// <summary>
        /// Returns true only when TestInetConnection reports the fixed URL reachable. Otherwise it
        /// shows a message, and the button handlers skip the request.
        /// </summary>
        private bool HasInetConnection() {
            if (TestInetConnection.ConnectionAvailable("http://www.google.com")) return true;

            MessageBox.Show("no internet connection");
            return false;
        }

        private void BtSendRequest_Click(object sender, RoutedEventArgs e) {
            // ItemsSource is cleared before Items.Clear because WPF throws
            // InvalidOperationException when Items is changed while ItemsSource is set.
            dgStock.ItemsSource = null;
            dgStock.Items.Clear();
            dgStock.Items.Refresh();
            if (HasInetConnection()) sendReq();
        }

        private void BtSendRequest_2_Click(object sender, RoutedEventArgs e) {
            // Same reset as the first button: unbind the grid first, then clear and refresh it.
            dgStock.ItemsSource = null;
            dgStock.Items.Clear();
            dgStock.Items.Refresh();
            if (HasInetConnection()) sendReqProductItemList();
        }

        /// <summary>
        /// Column 0 of the selected row is taken as the entry GUID, and `stockList` is the last
        /// deserialized stock list. No current row, the new-row placeholder, or a row whose first
        /// cell is not a string, such as DBNull, only shows a message.
        /// </summary>
        private void DgStock_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            if (dgStock.CurrentItem is DataRowView item && item.Row.ItemArray[0] is string guid) {
                var detailWindow = new DetailWindow(guid, stockList);
                detailWindow.Show();
            }
            else {
                MessageBox.Show("GUID не указан.");
            }
        }

        /// <summary>
        /// Interactive stock journal request. It submits an application and keeps its applicationId
        /// in tbApplicationId. It then polls for the result up to requestAttempts times, pausing
        /// requestTimeInterval seconds between polls. A COMPLETED result is saved, shown and
        /// written. When the attempts run out, only the request header is recorded.
        /// </summary>
        public void sendReq() {
            willWrite = true;

            // Only an explicit false disables writing. An indeterminate (null) checkbox still
            // writes.
            if (cbWillWrite.IsChecked == false) {
                willWrite = false;
                lw.Write($"{DateTime.Now} Запись в базу отключена");
            }

            // With no circuit chosen the method stops here, and nothing is sent.
            if (cbChooseServer.Text == "") {
                MessageBox.Show("Выберите контур");
            }
            else {
                var section = (StartupCircuitConfigSection) ConfigurationManager.GetSection("CircuitsList");

                // The last config entry whose name equals the combo text wins. When nothing
                // matches, circuit is left as it was.
                foreach (Circuit item in section.Circuits)
                    if (item.name == cbChooseServer.Text)
                        circuit = item;

                // This only reads the setting and constructs the connection; nothing is opened. A
                // missing "ConnectionString" entry (null reference) or a malformed string lands in
                // the catch. Open failures surface later, inside the DbWrite* methods.
                try {
                    var connectionStringSettings = ConfigurationManager.ConnectionStrings["ConnectionString"];
                    _connection = new SqlConnection(connectionStringSettings.ConnectionString);
                }
                catch {
                    willWrite = false;
                    MessageBox.Show("Ошибка при подключении к БД. Запись в БД осуществляться не будет.");
                }

                if (circuit != null) {
                    var requestGenerator = new XmlRequestGenerator(circuit);

                    // Step one of the exchange: send the submit request and extract the
                    // applicationId that the result polls need.
                    var xmldoc = requestGenerator.submitApplicationRequest();
                    var response = RequestSender.CallWebService(xmldoc, circuit);
                    using (var s = response.GetResponseStream()) {
                        var xDoc = XDocument.Load(s);
                        // Elements are matched by LocalName, so namespace prefixes in the SOAP
                        // response do not matter. The first application element anywhere in the
                        // document is used.
                        var appl = xDoc.Descendants().Where(element => element.Name.LocalName == "application")
                            .FirstOrDefault();
                        var appId = appl?.Descendants()
                            .Where(element => element.Name.LocalName == "applicationId")
                            .FirstOrDefault();
                        // A missing application or applicationId element leaves the box empty. The
                        // textbox is then read back below as the carrier of the id.
                        tbApplicationId.Text = appId?.Value ?? "";
                    }

                    if (tbApplicationId.Text != "") {
                        var applRes = requestGenerator.receiveApplicationResultRequest(tbApplicationId.Text);
                        var status = false;
                        var requestNumber = 1;
                        // Throws FormatException when requestAttempts in the config is not an
                        // integer.
                        var attempts = int.Parse(circuit.requestAttempts);
                        XDocument documentResult;

                        pbSend.Value = 5;
                        pbSend.Visibility = Visibility.Visible;
                        tbProcess.Visibility = Visibility.Visible;

                        // Appending "000" to the configured text turns seconds into milliseconds
                        // for Thread.Sleep. For example, "5" becomes "5000", which is 5000 ms. A
                        // value such as "1.5" would become "1.5000" and fail int.Parse.
                        var timeOut = int.Parse($"{circuit.requestTimeInterval}000");
                        // Example with attempts = 3: polls 1, 2 and 3 run. After a third
                        // non-COMPLETED answer requestNumber is 4 and the loop ends.
                        while (!status && !(requestNumber > attempts)) {
                            // Each pass sends a fresh receive-result request for the same
                            // applicationId.
                            var response2 = RequestSender.CallWebService(applRes, circuit);
                            using (var s = response2.GetResponseStream()) {
                                documentResult = XDocument.Load(s);
                                var appl2 = documentResult.Descendants()
                                    .Where(element => element.Name.LocalName == "application").FirstOrDefault();
                                // The result must contain an application element with a status
                                // descendant. Both are dereferenced without null checks.
                                var applicationStatus = appl2.Descendants()
                                    .Where(element => element.Name.LocalName == "status")
                                    .FirstOrDefault();
                                // Only the exact text "COMPLETED" ends polling. Any other status
                                // value is treated as not ready and retried.
                                if (applicationStatus.Value == "COMPLETED") {
                                    status = true;

                                    pbSend.Value = 100;
                                    pbSend.Visibility = Visibility.Hidden;
                                    tbProcess.Visibility = Visibility.Hidden;

                                    // The relative path resolves against the current directory,
                                    // which is the same file that the FileStream below opens. The
                                    // typed object is read from that file, not from the XDocument
                                    // in memory.
                                    documentResult.Save("stockEntryElementList.xml");

                                    var serializer = new XmlSerializer(typeof(StockListResponse));
                                    DataTable dbTable;
                                    using (var fs = new FileStream(
                                        Environment.CurrentDirectory + "/stockEntryElementList.xml", FileMode.Open)
                                    ) {
                                        stockList = (StockListResponse) serializer.Deserialize(fs);
                                    }

                                    // The same DataTable is bound to the grid and passed to
                                    // DbWriter. DbWriter reads columns 0 to 24 by position, so the
                                    // builder's column order must match its insert list.
                                    dbTable = new dbTableStockEntry(stockList).CreateDbTable();
                                    dgStock.AutoGenerateColumns = true;
                                    dgStock.ItemsSource = dbTable.DefaultView;
                                    dgStock.Items.Refresh();

                                    if (willWrite) DbWriter(documentResult, dbTable);
                                }
                                else {
                                    // Invoking at Background priority from the UI thread lets the
                                    // dispatcher process higher-priority work, such as rendering,
                                    // before the delegate runs. This allows the bar to repaint
                                    // before Thread.Sleep blocks the thread. The value is the
                                    // attempt number × 20, so attempt 2 shows 40, and values above
                                    // the bar's Maximum are coerced down to it.
                                    pbSend.Dispatcher.Invoke(() => pbSend.Value = requestNumber * 20,
                                        System.Windows.Threading.DispatcherPriority.Background);
                                    requestNumber++;
                                    Thread.Sleep(timeOut);
                                }
                            }

                            // The loop ended on attempts. documentResult holds the last
                            // non-COMPLETED response, and its applicationId and status are stored
                            // under a fixed "no answer" description.
                            if (!status && requestNumber > attempts) {
                                pbSend.Visibility = Visibility.Hidden;
                                tbProcess.Visibility = Visibility.Hidden;
                                MessageBox.Show($"Ответ не получен. Количество попыток {requestNumber - 1}");
                                if (willWrite) DbWriter(documentResult);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Interactive product item list request. It sends one request, saves the response as
        /// productItemList.xml, deserializes it, shows it and optionally passes it to
        /// DbWriteProducts. Circuit selection and connection setup match sendReq.
        /// </summary>
        public void sendReqProductItemList() {
            willWrite = true;

            if (cbWillWrite.IsChecked == false) {
                willWrite = false;
                lw.Write($"{DateTime.Now} Запись в базу отключена");
            }

            if (cbChooseServer.Text == "") {
                MessageBox.Show("Выберите контур");
            }
            else {
                var section = (StartupCircuitConfigSection) ConfigurationManager.GetSection("CircuitsList");

                foreach (Circuit item in section.Circuits)
                    if (item.name == cbChooseServer.Text)
                        circuit = item;

                try {
                    var connectionStringSettings = ConfigurationManager.ConnectionStrings["ConnectionString"];
                    _connection = new SqlConnection(connectionStringSettings.ConnectionString);
                }
                catch {
                    willWrite = false;
                    MessageBox.Show("Ошибка при подключении к БД. Запись в БД осуществляться не будет.");
                }

                if (circuit != null) {
                    var requestGenerator = new XmlRequestGenerator(circuit);
                    // Unlike the stock journal, this list comes back in the direct response, so
                    // there is no applicationId and no second polling request.
                    var xmldoc = requestGenerator.getProductItemListRequest();

                    XDocument documentResult;
                    // Same config parsing as sendReq: attempts must be an integer, and "000" is
                    // appended to turn the interval from seconds into milliseconds.
                    var attempts = int.Parse(circuit.requestAttempts);
                    var timeOut = int.Parse($"{circuit.requestTimeInterval}000");
                    var requestNumber = 1;

                    pbSend.Value = 5;
                    pbSend.Visibility = Visibility.Visible;
                    tbProcess.Visibility = Visibility.Visible;


                    var response = RequestSender.CallWebService(xmldoc, circuit);
                    using (var s = response.GetResponseStream()) {
                        documentResult = new XDocument();
                        // As in the stock journal loop, at most `attempts` loads are tried. Every
                        // retry reads the same response stream again rather than sending a new
                        // request.
                        while (documentResult.Root == null && requestNumber <= attempts) {
                            documentResult = XDocument.Load(s);
                            if (documentResult.Root == null) {
                                pbSend.Dispatcher.Invoke(() => pbSend.Value = requestNumber * 20,
                                    System.Windows.Threading.DispatcherPriority.Background);
                                requestNumber++;
                                Thread.Sleep(timeOut);
                            }
                            else {
                                pbSend.Value = 100;
                                pbSend.Visibility = Visibility.Hidden;
                                tbProcess.Visibility = Visibility.Hidden;

                                
                                // The file is written before deserialization, and the message
                                // tells the user where it was saved.
                                documentResult.Save("productItemList.xml");
                                MessageBox.Show("Файл productItemList.xml сохранен в " +
                                                Environment.CurrentDirectory);
                                var serializer = new XmlSerializer(typeof(Envelope));
                                DataTable dbTable;


                                using (var fs = new FileStream(
                                    Environment.CurrentDirectory + "/productItemList.xml", FileMode.Open)) {
                                    productItemList = (Envelope) serializer.Deserialize(fs);
                                }

                                // The dbTableProductItem column order must match DbWriteProducts.
                                // That method uses columns 0 to 11 for the insert, column 1 as the
                                // active flag, and columns 2 and 4 for lookups.
                                dbTable = new dbTableProductItem(productItemList).CreateDbTable();
                                dgStock.AutoGenerateColumns = true;
                                dgStock.ItemsSource = dbTable.DefaultView;
                                dgStock.Items.Refresh();

                                if (willWrite) DbWriteProducts(documentResult, dbTable);
                            }
                        }
                    }
                }
            }
        }

        //метод для автоматического запроса справочника с которым работаем
        public void sendReqProductItemListAuto() {
            // Overwrites the shared field with a fixed circuit name before anything else. Any
            // later call in the same window that reads _vetisServer, such as sendReqAuto or
            // prepareRequest, then uses this name too.
            _vetisServer = "testProduct";
            willWrite = true;

            // Headless counterpart of sendReqProductItemList: no dialogs, no progress bar and no
            // grid, only log entries.
            if (!TestInetConnection.ConnectionAvailable("http://www.google.com"))
                lw.Write($"{DateTime.Now} no internet connection");
            else if (_vetisServer == "" || _vetisServer == null)
                lw.Write($"{DateTime.Now} не выбран контур (sendReqProductItemListAuto)");
            else {
                var section = (StartupCircuitConfigSection) ConfigurationManager.GetSection("CircuitsList");

                // Matching works as in sendReq; when nothing matches, the previous circuit stays
                // in effect.
                foreach (Circuit item in section.Circuits)
                    if (item.name == _vetisServer)
                        circuit = item;

                // A failure here is only logged, and the request still runs without writing.
                try {
                    var connectionStringSettings = ConfigurationManager.ConnectionStrings["ConnectionString"];
                    _connection = new SqlConnection(connectionStringSettings.ConnectionString);
                }
                catch {
                    willWrite = false;
                    lw.Write($"{DateTime.Now} Ошибка при подключении к БД. Запись в БД осуществляться не будет.");
                }

                if (circuit != null) {
                    var requestGenerator = new XmlRequestGenerator(circuit);
                    var xmldoc = requestGenerator.getProductItemListRequest();

                    XDocument documentResult = new XDocument();

                    var attempts = int.Parse(circuit.requestAttempts);
                    var timeOut = int.Parse($"{circuit.requestTimeInterval}000");
                    var requestNumber = 1;

                    // Only the single direct response is read; there is no submit-and-poll step
                    // here.
                    var response = RequestSender.CallWebService(xmldoc, circuit);
                    using (var s = response.GetResponseStream())
                        while (documentResult.FirstNode == null && requestNumber <= attempts) {
                            documentResult = XDocument.Load(s);
                            if (documentResult.Root == null) {
                                requestNumber++;
                                Thread.Sleep(timeOut);
                            }
                            else {
                                // Saves to the same productItemList.xml file as the interactive
                                // method, so the two overwrite each other's output.
                                documentResult.Save("productItemList.xml");

                                lw.Write($"{DateTime.Now} Документ сохранен");
                                var serializer = new XmlSerializer(typeof(Envelope));
                                DataTable dbTable;

                                using (var fs =
                                    new FileStream(Environment.CurrentDirectory + "/productItemList.xml",
                                        FileMode.Open)) {
                                    productItemList = (Envelope) serializer.Deserialize(fs);
                                }

                                dbTable = new dbTableProductItem(productItemList).CreateDbTable();
                                // The DataTable is built only for writing and is never shown.
                                if (willWrite) DbWriteProducts(documentResult, dbTable);
                            }
                        }
                }
            }
        }

        //метод для автоматического запроса журнала с которым мы работаем
        public void sendReqAuto() {
            // Headless counterpart of sendReq. It logs each poll attempt together with the
            // applicationId, and when the attempts run out it logs the count and records the
            // header row without specs.
            willWrite = true;

            if (!TestInetConnection.ConnectionAvailable("http://www.google.com")) {
                lw.Write($"{DateTime.Now} no internet connection");
            }
            else {
                // Only an empty name stops here. A null name passes and then matches no circuit
                // whose configured name is non-null, which ends in the "not found" branch below.
                if (_vetisServer == "") {
                    lw.Write($"{DateTime.Now} не выбран контур");
                }
                else {
                    var section = (StartupCircuitConfigSection) ConfigurationManager.GetSection("CircuitsList");

                    // Resetting first makes a name with no config entry reach the else branch,
                    // instead of reusing the circuit from an earlier call.
                    circuit = null;
                    foreach (Circuit item in section.Circuits)
                        if (item.name == _vetisServer)
                            circuit = item;

                    try {
                        var connectionStringSettings = ConfigurationManager.ConnectionStrings["ConnectionString"];
                        _connection = new SqlConnection(connectionStringSettings.ConnectionString);
                    }
                    catch {
                        willWrite = false;
                        lw.Write($"{DateTime.Now} Ошибка при подключении к БД. Запись в БД осуществляться не будет.");
                    }

                    if (circuit != null) {
                        // An empty applicationId, as from a response with no application or
                        // applicationId element, skips polling entirely.
                        var applicationId = "";

                        var requestGenerator = new XmlRequestGenerator(circuit);
                        var xmldoc = requestGenerator.submitApplicationRequest();
                        var response = RequestSender.CallWebService(xmldoc, circuit);
                        using (var s = response.GetResponseStream()) {
                            var xDoc = XDocument.Load(s);
                            var appl = xDoc.Descendants()
                                .Where(element => element.Name.LocalName == "application")
                                .FirstOrDefault();
                            var appId = appl?.Descendants()
                                .Where(element => element.Name.LocalName == "applicationId")
                                .FirstOrDefault();
                            applicationId = appId?.Value ?? "";
                        }

                        if (applicationId != "") {
                            var applRes = requestGenerator.receiveApplicationResultRequest(applicationId);
                            var status = false;
                            var requestNumber = 1;
                            // Parsing rules are the same as in sendReq: an integer attempt count,
                            // and an interval in seconds made into milliseconds by appending
                            // "000".
                            var attempts = int.Parse(circuit.requestAttempts);
                            var timeOut = int.Parse($"{circuit.requestTimeInterval}000");
                            while (!status && !(requestNumber > attempts)) {
                                lw.Write(
                                    $"{DateTime.Now} Контур {_vetisServer}. Попытка запроса {requestNumber}. applicationId = {applicationId}");
                                XDocument documentResult;
                                var response2 = RequestSender.CallWebService(applRes, circuit);
                                using (var s = response2.GetResponseStream()) {
                                    documentResult = XDocument.Load(s);
                                    var appl2 = documentResult.Descendants()
                                        .Where(element => element.Name.LocalName == "application").FirstOrDefault();
                                    var applicationStatus = appl2.Descendants()
                                        .Where(element => element.Name.LocalName == "status")
                                        .FirstOrDefault();
                                    // On COMPLETED, stockList is refreshed here as well, so a
                                    // window that is open interactively sees the last automatic
                                    // result on double-click.
                                    if (applicationStatus.Value == "COMPLETED") {
                                        status = true;

                                        documentResult.Save("stockEntryElementList.xml");
                                        lw.Write($"{DateTime.Now} Документ сохранен");

                                        var serializer = new XmlSerializer(typeof(StockListResponse));
                                        DataTable dbTable;

                                        using (var fs = new FileStream(
                                            Environment.CurrentDirectory + "/stockEntryElementList.xml",
                                            FileMode.Open)) {
                                            stockList = (StockListResponse) serializer.Deserialize(fs);
                                        }

                                        dbTable = new dbTableStockEntry(stockList).CreateDbTable();
                                        if (willWrite) DbWriter(documentResult, dbTable);
                                    }
                                    else {
                                        requestNumber++;
                                        Thread.Sleep(timeOut);
                                    }
                                }

                                // When attempts run out, the last response is stored through the
                                // header-only DbWriter overload, as in sendReq.
                                if (!status && requestNumber > attempts) {
                                    lw.Write($"{DateTime.Now} Ответ не получен. Количество попыток {requestNumber - 1}");
                                    if (willWrite) DbWriter(documentResult);
                                }
                            }
                        }
                    }
                    else {
                        // This is reached only when no configured circuit name equals
                        // _vetisServer.
                        lw.Write($"{DateTime.Now} Выбранный контур не найден в настройках приложения");
                    }
                }
            }
        }

        /// <summary>
        /// Unit list request. prepareRequest resolves circuit, willWrite and _connection, and also
        /// clears the grid when fromInterface is true. With fromInterface false nothing is shown,
        /// and only log entries, the saved file and the database writes remain.
        /// </summary>
        public void sendReqUnitList(bool fromInterface) {
            prepareRequest(fromInterface);

            // prepareRequest leaves circuit null when no name is chosen or none matches, and then
            // nothing is sent.
            if (circuit != null) {
                var requestGenerator = new XmlRequestGenerator(circuit);
                var xmldoc = requestGenerator.getUnitListRequest();

                XDocument documentResult;
                var attempts = int.Parse(circuit.requestAttempts);
                var timeOut = int.Parse($"{circuit.requestTimeInterval}000");
                var requestNumber = 1;

                if (fromInterface) {
                    pbSend.Value = 5;
                    pbSend.Visibility = Visibility.Visible;
                    tbProcess.Visibility = Visibility.Visible;
                }

                var response = RequestSender.CallWebService(xmldoc, circuit);
                using (var s = response.GetResponseStream()) {
                    documentResult = new XDocument();
                    while (documentResult.Root == null && requestNumber <= attempts) {
                        documentResult = XDocument.Load(s);
                        if (documentResult.Root == null) {
                            pbSend.Dispatcher.Invoke(() => pbSend.Value = requestNumber * 20,
                                System.Windows.Threading.DispatcherPriority.Background);

                            requestNumber++;
                            Thread.Sleep(timeOut);
                        }
                        else {
                            if (fromInterface) {
                                pbSend.Value = 100;
                                pbSend.Visibility = Visibility.Hidden;
                                tbProcess.Visibility = Visibility.Hidden;
                            }

                            // The file is saved under the current directory. Later runs overwrite
                            // it.
                            documentResult.Save("unitList.xml");
                            if (fromInterface)
                                MessageBox.Show("Файл unitList.xml сохранен в " + Environment.CurrentDirectory);

                            lw.Write(
                                $"{DateTime.Now} Файл unitList.xml сохранен в {Environment.CurrentDirectory}");

                            UnitList.Envelope result;
                            var serializer = new XmlSerializer(typeof(UnitList.Envelope));
                            DataTable dbTable;

                            using (var fs = new FileStream(
                                Environment.CurrentDirectory + "/unitList.xml", FileMode.Open)) {
                                result = (UnitList.Envelope) serializer.Deserialize(fs);
                            }

                            // DbWriteUnits reads column 0 as the GUID, column 1 as the code and
                            // column 2 as the name.
                            dbTable = new dbTableUnit(result).CreateDbTable();


                            if (fromInterface) {
                                dgStock.AutoGenerateColumns = true;
                                dgStock.ItemsSource = dbTable.DefaultView;
                                dgStock.Items.Refresh();
                            }

                            // The whole table is written in one open/close cycle of _connection.
                            if (willWrite) DbWriteUnits(dbTable);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Product list request for one product type. The type goes into the request and the file
        /// name, so type "3" is saved as productList_type_3.xml.
        /// </summary>
        public void sendReqProductList(string productType, bool fromInterface) {
            prepareRequest(fromInterface);

            if (circuit != null) {
                var requestGenerator = new XmlRequestGenerator(circuit);
                // Parsing of attempts and interval below follows sendReq.
                var xmldoc = requestGenerator.getProductByTypeListRequest(productType);

                XDocument documentResult;
                var attempts = int.Parse(circuit.requestAttempts);
                var timeOut = int.Parse($"{circuit.requestTimeInterval}000");
                var requestNumber = 1;

                if (fromInterface) {
                    pbSend.Value = 5;
                    pbSend.Visibility = Visibility.Visible;
                    tbProcess.Visibility = Visibility.Visible;
                }

                var response = RequestSender.CallWebService(xmldoc, circuit);
                using (var s = response.GetResponseStream()) {
                    documentResult = new XDocument();
                    while (documentResult.Root == null && requestNumber <= attempts) {
                        documentResult = XDocument.Load(s);
                        if (documentResult.Root == null) {
                            if (fromInterface) pbSend.Dispatcher.Invoke(() => pbSend.Value = requestNumber * 20,
                                System.Windows.Threading.DispatcherPriority.Background);

                            requestNumber++;
                            Thread.Sleep(timeOut);
                        }
                        else {
                            if (fromInterface) {
                                pbSend.Value = 100;
                                pbSend.Visibility = Visibility.Hidden;
                                tbProcess.Visibility = Visibility.Hidden;
                            }

                            documentResult.Save($"productList_type_{productType}.xml");
                            if (fromInterface)
                                MessageBox.Show(
                                    $"Файл productList_type_{productType}.xml сохранен в {Environment.CurrentDirectory}");

                            lw.Write(
                                $"{DateTime.Now} Файл productList_type_{productType}.xml сохранен в {Environment.CurrentDirectory}");

                            ProductByTypeList.Envelope result;
                            var serializer = new XmlSerializer(typeof(ProductByTypeList.Envelope));
                            DataTable dbTable;

                            using (var fs = new FileStream(
                                Environment.CurrentDirectory + $"/productList_type_{productType}.xml",
                                FileMode.Open)) {
                                result = (ProductByTypeList.Envelope) serializer.Deserialize(fs);
                            }

                            // DbWriteProductsByType reads column 0 as the GUID, column 1 as the
                            // code, column 2 as the name and column 3 as the external code.
                            dbTable = new dbTableProductList(result).CreateDbTable();


                            if (fromInterface) {
                                dgStock.AutoGenerateColumns = true;
                                dgStock.ItemsSource = dbTable.DefaultView;
                                dgStock.Items.Refresh();
                            }

                            // true is passed for fromInterface here whatever this method received,
                            // so DbWriteProductsByType drives the progress bar and text during
                            // writing.
                            if (willWrite) DbWriteProductsByType(dbTable, true, productType);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fetches one page of sub-products for a product and writes it. It does not call
        /// prepareRequest, so circuit, willWrite and an already open _connection must come from the
        /// caller, which is DbWriteProductsByType here. offSet is the page start as decimal text.
        /// </summary>
        public void sendReqSubProductList(string productGuid, string productNrec, bool fromInterface,
            string productType, string offSet) {
            if (circuit != null) {
                var requestGenerator = new XmlRequestGenerator(circuit);
                var xmldoc =
                    requestGenerator.getSubProductByProductListRequest(productGuid, offSet);

                XDocument documentResult = new XDocument();
                var attempts = int.Parse(circuit.requestAttempts);
                var timeOut = int.Parse($"{circuit.requestTimeInterval}000");
                var requestNumber = 1;

                var response = RequestSender.CallWebService(xmldoc, circuit);
                using (var s = response.GetResponseStream()) {
                    while (documentResult.Root == null && requestNumber <= attempts) {
                        documentResult = XDocument.Load(s);
                        if (documentResult.Root == null) {
                            requestNumber++;
                            Thread.Sleep(timeOut);
                        }
                        else {
                            // CreateDirectory does nothing when the folder already exists.
                            Directory.CreateDirectory(Environment.CurrentDirectory + "/subProducts");

                            // Every page of the same product and type goes to the same file name,
                            // so each page overwrites the previous one before being read back.
                            documentResult.Save(Environment.CurrentDirectory +
                                                $"/subProducts/subProductList_{productType}_{productGuid}.xml");

                            SubProductListResponse result;
                            var serializer = new XmlSerializer(typeof(SubProductListResponse));
                            DataTable dbTable;

                            using (var fs = new FileStream(
                                Environment.CurrentDirectory +
                                $"/subProducts/subProductList_{productType}_{productGuid}.xml",
                                FileMode.Open)) {
                                result = (SubProductListResponse) serializer.Deserialize(fs);
                            }

                            dbTable = new dbTableSubProductList(result).CreateDbTable();

                            // Each page is written before the next one is requested, so an
                            // exception on a later page leaves the earlier pages stored.
                            if (willWrite) DbWriteSubProductsByProductGuid(productGuid, productNrec, dbTable);

                            // Count and Total arrive as strings and must be integer text, or
                            // int.Parse throws.
                            var cnt = int.Parse(result.Body.GetSubProductByProductListResponse.SubProductList.Count);
                            var total =
                                int.Parse(result.Body.GetSubProductByProductListResponse.SubProductList.Total);

                            // Example: total 2500. Offset 0 returns 1000, and 1000 < 2500, so
                            // offset 1000 follows. That returns 1000, and 2000 < 2500, so offset
                            // 2000 follows. That returns 500, and 2500 is not < 2500, so paging
                            // stops. The step is a fixed 1000 whatever cnt is, and each page is a
                            // nested call made while this response stream is still open.
                            if (int.Parse(offSet) + cnt < total) {
                                lw.Write($"{DateTime.Now} Запрос sendReqSubProductList со сдвигом {int.Parse(offSet) + 1000}");
                                sendReqSubProductList(productGuid, productNrec, fromInterface, productType,
                                    (int.Parse(offSet) + 1000).ToString());
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shared setup for the unit and product list requests. It clears the grid when interactive
        /// and resets circuit to null. It then sets willWrite from the checkbox and the connection
        /// string, and finally picks the circuit by the combo text or _vetisServer.
        /// </summary>
        public void prepareRequest(bool fromInterface) {
            if (fromInterface) {
                dgStock.ItemsSource = null;
                dgStock.Items.Clear();
                dgStock.Items.Refresh();
            }

            circuit = null;
            willWrite = true;

            // With writing disabled, _connection is not rebuilt and keeps whatever an earlier call
            // assigned.
            if (cbWillWrite.IsChecked == false) {
                willWrite = false;
                lw.Write($"{DateTime.Now} Запись в базу отключена");
            }
            else {
                try {
                    var connectionStringSettings = ConfigurationManager.ConnectionStrings["ConnectionString"];
                    _connection = new SqlConnection(connectionStringSettings.ConnectionString);
                }
                catch {
                    willWrite = false;
                    lw.Write($"{DateTime.Now} Ошибка при подключении к БД. Запись в БД осуществляться не будет");
                    if (fromInterface)
                        MessageBox.Show("Ошибка при подключении к БД. Запись в БД осуществляться не будет");
                }
            }

            // Only when both the combo text and _vetisServer are empty does circuit stay null. The
            // caller then skips the request.
            if (cbChooseServer.Text == "" && string.IsNullOrEmpty(_vetisServer)) {
                lw.Write($"{DateTime.Now} Не выбран контур");
                if (fromInterface) MessageBox.Show("Выберите контур");
            }
            else {
                var section = (StartupCircuitConfigSection) ConfigurationManager.GetSection("CircuitsList");

                // A circuit matches when its name equals either the combo text or _vetisServer,
                // and the last match in config order wins. With combo "A" and _vetisServer "B",
                // where "B" is listed after "A", circuit ends up as "B". The log line still shows
                // "A" in that case, because it prints the combo text whenever that text is
                // non-empty.
                foreach (Circuit item in section.Circuits)
                    if (item.name == cbChooseServer.Text || item.name == _vetisServer) {
                        lw.Write(
                            $"{DateTime.Now} vetis Контур - {(cbChooseServer.Text == "" ? _vetisServer : cbChooseServer.Text)}");
                        circuit = item;
                    }
            }
        }

        /// <summary>
        /// Exports the grid through Excel COM interop into a new workbook. Headers go in bold into
        /// row 1 and data starts at row 2, since Excel cells are 1-based.
        /// </summary>
        private void BtExportExcel_Click(object sender, RoutedEventArgs e) {
            var app = new Excel.Application();
            var wb = app.Workbooks.Add(Missing.Value);
            var ws = (Excel.Worksheet) wb.Sheets[1];


            for (var i = 0; i < dgStock.Columns.Count; i++) {
                Excel.Range range = ws.Cells[1, i + 1];
                ws.Cells[1, i + 1].Font.Bold = true;
                range.Value2 = dgStock.Columns[i].Header;
            }

            // The values are read from the rows' data, not from the drawn cells, so rows that
            // virtualization has not drawn are written too. The new-row placeholder is skipped.
            for (var i = 0; i < dgStock.Columns.Count; i++)
                for (var j = 0; j < dgStock.Items.Count; j++)
                    if (dgStock.Items[j] is DataRowView row) {
                        Excel.Range range = ws.Cells[j + 2, i + 1];
                        range.Value2 = Convert.ToString(row[dgStock.Columns[i].SortMemberPath]);
                    }

            // The workbook is left open and unsaved in a visible Excel window for the user.
            ws.Columns.AutoFit();
            app.Visible = true;
        }

        /// <summary>
        /// Stores a completed stock journal. First it inserts a request header with the
        /// applicationId and status. Then it reads that header's nrec back by applicationId and
        /// inserts one spec row per table row that refers to it. The connection is opened here and
        /// closed at the end.
        /// </summary>
        public void DbWriter(XDocument document, DataTable table) {
            var appl = document.Descendants().Where(element => element.Name.LocalName == "application")
                .FirstOrDefault();
            var appId = appl.Descendants()
                .Where(element => element.Name.LocalName == "applicationId").FirstOrDefault();
            var status = appl.Descendants()
                .Where(element => element.Name.LocalName == "status").FirstOrDefault();

            // The table name comes from the circuit config and is pasted into the SQL text, while
            // the applicationId and status go in as parameters. The request date and time come
            // from database functions applied to getDATE().
            var sqlExpression =
                $"insert into {circuit.dbRequestTn} ([f$name],[f$REQUESTDATE],[f$REQUESTTIME],[f$APPLICATIONID],[f$REQUESTSTATUS]) values ('mercury-g2b.service',dbo.ToAtlDate(getDATE()),dbo.ToAtlTime(getDATE()),@applicationId,@status)";

            var command = new SqlCommand(sqlExpression, _connection);
            command.Parameters.AddWithValue("@applicationId", appId.Value);
            command.Parameters.AddWithValue("@status", status.Value);
            _connection.Open();
            command.ExecuteNonQuery();

            var sqlExpression2 =
                $"select dbo.toint64(f$nrec) from {circuit.dbRequestTn} where f$applicationid = @applicationId";

            var command2 = new SqlCommand(sqlExpression2, _connection);
            command2.Parameters.AddWithValue("@applicationId", appId.Value);
            // ExecuteScalar returns the first column of the first row, so if several headers share
            // an applicationId, the first one returned is used. The cast to long expects
            // dbo.toint64 to yield a bigint.
            var nrec = (long) command2.ExecuteScalar();
            if (nrec != 0) {
                foreach (DataRow row in table.Rows) {
                    // The column list has 26 entries: the header's nrec first, then @value0 to
                    // @value24, mapped to table columns 0 to 24 in the order listed.
                    var sqlExpression3 =
                        $"insert into {circuit.dbRequestSpecTn} ([f$REQUESTNREC],[f$GUID],[f$ENTRYNUMBER],[f$NAME],[f$VOLUME],[f$DATEOFPRODUCTION],[f$EXPIRYDATE],[f$PERISHABLE],[f$QUANTITY2],[f$QUANTITY4],[f$STATUS],[f$CREATEDATE],[f$UPDATEDATE],[f$PRODUCTTYPE],[f$PRODUCTGUID],[f$SUBPRODUCTGUID],[f$GLOBALID],[f$BATCHID],[f$LEVEL2],[f$PACKINGTYPEID_2],[f$PRODUCTMARKSEAN_2],[f$LEVEL4],[f$PACKINGTYPEID_4],[f$PRODUCTMARKSEAN_4],[f$PRODUCTMARKS_4],[f$VETDOCUMENTUUID] ) values (" +
                        $"dbo.toComp({nrec}),"
                        + string.Join(",", Enumerable.Range(0, 25).Select(index => $"@value{index}")) +
                        " )";
                    var command3 = new SqlCommand(sqlExpression3, _connection);
                    for (var index = 0; index < 25; index++)
                        command3.Parameters.AddWithValue($"@value{index}", Convert.ToString(row.ItemArray[index]));
                    command3.ExecuteNonQuery();
                }
            }
            else {
                // Reached when the header's nrec reads back as 0. No spec rows are written, but
                // the header stays inserted.
                MessageBox.Show("Не найден nrec запроса");
            }

            _connection.Close();
        }

        /// <summary>
        /// Header-only variant used when polling ended without COMPLETED. It stores the last
        /// applicationId and status under a fixed "no answer" description.
        /// </summary>
        public void DbWriter(XDocument document) {
            var appl = document.Descendants().Where(element => element.Name.LocalName == "application")
                .FirstOrDefault();
            var appId = appl.Descendants()
                .Where(element => element.Name.LocalName == "applicationId").FirstOrDefault();
            var status = appl.Descendants()
                .Where(element => element.Name.LocalName == "status").FirstOrDefault();

            var sqlExpression =
                $"insert into {circuit.dbRequestTn} ([f$name],[f$REQUESTDATE],[f$REQUESTTIME],[f$APPLICATIONID],[f$DESCRIPTION],[f$REQUESTSTATUS]) values ('mercury-g2b.service',dbo.ToAtlDate(getDATE()),dbo.ToAtlTime(getDATE()),@applicationId,'Ответ не получен',@status)";

            var command = new SqlCommand(sqlExpression, _connection);
            command.Parameters.AddWithValue("@applicationId", appId.Value);
            command.Parameters.AddWithValue("@status", status.Value);
            _connection.Open();
            command.ExecuteNonQuery();
            _connection.Close();
        }

        /// <summary>
        /// Upserts units into T$SPKAU within the circuit's kodGrKau group. A row is matched by its
        /// name (column 2), not its GUID. The GUID (column 0) is stored as an attribute through
        /// sp_Set_AttrValue, keyed by the record's nrec.
        /// </summary>
        public void DbWriteUnits(DataTable table) {
            _connection.Open();
            foreach (DataRow row in table.Rows) {
                // CONVERT style 1 renders binary values as a 0x-prefixed hex string. That string
                // is pasted unquoted into the later UPDATE and procedure call as a literal.
                string SQLExpression =
                    $"select CONVERT(nvarchar(50), t.F$NREC, 1) from T$SPKAU t where t.F$KODGRKAU = {circuit.kodGrKau} and t.F$NAME = @name";
                var command = new SqlCommand(SQLExpression, _connection);
                command.Parameters.AddWithValue("@name", Convert.ToString(row.ItemArray[2]));
                // ExecuteScalar yields null when no row matches. When one matches, the same query
                // runs a second time to read the nrec.
                if ((string) command.ExecuteScalar() != null) {
                    var nrec = (string) command.ExecuteScalar();

                    // Refreshes the code. The name is set to the same value it was matched on.
                    string updateKau =
                        $"update T$SPKAU set [F$CODE] = @code, [F$NAME] = @name where [F$NREC] = {nrec}";
                    var commandUpdate = new SqlCommand(updateKau, _connection);
                    commandUpdate.Parameters.AddWithValue("@code", Convert.ToString(row.ItemArray[1]));
                    commandUpdate.Parameters.AddWithValue("@name", Convert.ToString(row.ItemArray[2]));
                    commandUpdate.ExecuteNonQuery();

                    string updateGuid =
                        $"execute dbo.[sp_Set_AttrValue] @WTABLE=8512, @NameAttr='GUID', @CREC={nrec}, @Type=0, @VALUE=@value, @svalue = ''";
                    var commandUpdateGuid = new SqlCommand(updateGuid, _connection);
                    commandUpdateGuid.Parameters.AddWithValue("@value", Convert.ToString(row.ItemArray[0]));
                    commandUpdateGuid.ExecuteNonQuery();
                }
                else {
                    // No unit with this name exists yet. The row is inserted, then found again by
                    // the same name to get its generated nrec for the GUID attribute.
                    string insertIntoKau =
                        $"insert into T$SPKAU ([F$KODGRKAU], [F$CODE], [F$NAME]) values ({circuit.kodGrKau}, @code, @name)";
                    var commandInsert = new SqlCommand(insertIntoKau, _connection);
                    commandInsert.Parameters.AddWithValue("@code", Convert.ToString(row.ItemArray[1]));
                    commandInsert.Parameters.AddWithValue("@name", Convert.ToString(row.ItemArray[2]));
                    commandInsert.ExecuteNonQuery();

                    string SQLExpression2 =
                        $"select CONVERT(nvarchar(50), t.F$NREC, 1) from T$SPKAU t where t.F$KODGRKAU = {circuit.kodGrKau} and t.F$NAME = @name";
                    var command2 = new SqlCommand(SQLExpression2, _connection);
                    command2.Parameters.AddWithValue("@name", Convert.ToString(row.ItemArray[2]));

                    if ((string) command2.ExecuteScalar() != null) {
                        string nrec = (string) command2.ExecuteScalar();

                        string insertGuid =
                            $"execute dbo.[sp_Set_AttrValue] @WTABLE=8512, @NameAttr='GUID', @CREC={nrec}, @Type=0, @VALUE=@value, @svalue = ''";
                        var commandInsertGuid = new SqlCommand(insertGuid, _connection);
                        commandInsertGuid.Parameters.AddWithValue("@value", Convert.ToString(row.ItemArray[0]));
                        commandInsertGuid.ExecuteNonQuery();
                    }
                    else {
                        // Reached when the just-inserted row cannot be found by its name. The row
                        // stays without a GUID attribute.
                        lw.Write($"{DateTime.Now} не найден nrec unita: '{row.ItemArray[2]}'");
                    }
                }
            }

            lw.Write($"{DateTime.Now} DbWriteUnits записано в базу.");
            _connection.Close();
        }

        /// <summary>
        /// Writes product items. It counts existing rows by GUID (column 0), and rows whose column
        /// 1 is not exactly "true" are skipped. Column 1 must hold a string, or the cast throws. A
        /// new GUID is inserted, and an existing GUID only gets its two link columns refreshed.
        /// </summary>
        public void DbWriteProducts(XDocument document, DataTable table) {
            _connection.Open();
            foreach (DataRow row in table.Rows) {
                var SQLExpression =
                    $"select count(*) from {circuit.dbProductItemsTn} t where t.f$GUID = @guid";
                var command = new SqlCommand(SQLExpression, _connection);
                command.Parameters.AddWithValue("@guid", Convert.ToString(row.ItemArray[0]));
                var checkRows = (int) command.ExecuteScalar();

                if (checkRows == 0 && (string) row.ItemArray[1] == "true") {
                    var SQLExpression2 =
                        "select dbo.toint64(t.f$nrec) from t$KATMC t where t.f$BARKOD2 = @barcode";
                    var command2 = new SqlCommand(SQLExpression2, _connection);
                    command2.Parameters.AddWithValue("@barcode", Convert.ToString(row.ItemArray[4]));
                    // Both link nrecs default to 0. When a lookup fails, the insert still happens,
                    // with dbo.toComp(0) in those columns.
                    long katmcNrec = 0;
                    long katotpedNrec = 0;

                    // Column 4 is matched against t$KATMC.f$BARKOD2. The first match's nrec is
                    // then used together with column 2 to look up t$KATOTPED.
                    if (command2.ExecuteScalar() == null) {
                        lw.Write($"{DateTime.Now} не найден nrec МЦ. Баркод {row.ItemArray[4]}");
                    }
                    else {
                        katmcNrec = (long) command2.ExecuteScalar();

                        string SQLExpression3 =
                            $"select dbo.toint64(t.f$nrec) from t$KATOTPED t where t.F$CMCUSL = dbo.toComp({katmcNrec}) and t.f$BKOD = @code";
                        var command3 = new SqlCommand(SQLExpression3, _connection);
                        command3.Parameters.AddWithValue("@code", Convert.ToString(row.ItemArray[2]));

                        if (command3.ExecuteScalar() == null) {
                            katotpedNrec = 0;
                            lw.Write(
                                $"{DateTime.Now} При загрузке справочника продукции, при обработке продукта {row.ItemArray[3]} возникла ошибка - не сопоставлен GTIN в Галактике");
                        }
                        else {
                            katotpedNrec = (long) command3.ExecuteScalar();
                        }
                    }

                    // @value0 to @value11 map to table columns 0 to 11 in the order of the column
                    // list. The two link nrecs are appended as dbo.toComp literals.
                    string insertProduct =
                        $"insert into {circuit.dbProductItemsTn} ([f$GUID],[f$ACTIVE],[f$GLOBALID],[f$NAME],[f$CODE],[f$PRODUCTTYPE],[f$PRODUCTIONGUID],[f$PRODUCTIONTYPEGUID],[f$PACKAGEGUID],[f$QUANTITY],[f$VOLUME],[f$MEASUREGUID],[f$katmcnrec],[f$katotpednrec]) values (" +
                        string.Join(",", Enumerable.Range(0, 12).Select(index => $"@value{index}")) + ","
                        + $"dbo.toComp({katmcNrec}),"
                        + $"dbo.toComp({katotpedNrec})"
                        + ")";
                    var commandInsert = new SqlCommand(insertProduct, _connection);
                    for (var index = 0; index < 12; index++)
                        commandInsert.Parameters.AddWithValue($"@value{index}", Convert.ToString(row.ItemArray[index]));
                    commandInsert.ExecuteNonQuery();
                }
                else if (checkRows > 0 && (string) row.ItemArray[1] == "true") {
                    lw.Write($"{DateTime.Now} Обновление записи {row.ItemArray[0]}");

                    var SQLExpression2 =
                        "select dbo.toint64(t.f$nrec) from t$KATMC t where t.f$BARKOD2 = @barcode";
                    var command2 = new SqlCommand(SQLExpression2, _connection);
                    command2.Parameters.AddWithValue("@barcode", Convert.ToString(row.ItemArray[4]));
                    long katmcNrec = 0;
                    long katotpedNrec = 0;

                    if (command2.ExecuteScalar() == null) {
                        lw.Write($"{DateTime.Now} не найден nrec МЦ при обновлении. Баркод {row.ItemArray[4]}");
                    }
                    else {
                        katmcNrec = (long) command2.ExecuteScalar();

                        string SQLExpression3 =
                            $"select dbo.toint64(t.f$nrec) from t$KATOTPED t where t.F$CMCUSL = dbo.toComp({katmcNrec}) and t.f$BKOD = @code";
                        var command3 = new SqlCommand(SQLExpression3, _connection);
                        command3.Parameters.AddWithValue("@code", Convert.ToString(row.ItemArray[2]));

                        if (command3.ExecuteScalar() == null) {
                            lw.Write(
                                $"{DateTime.Now} При обновлении справочника продукции, при обработке продукта {row.ItemArray[3]} возникла ошибка - KATOTPED.nrec не найден.");
                        }
                        else {
                            katotpedNrec = (long) command3.ExecuteScalar();
                        }

                        // The update runs even when the t$KATOTPED lookup failed, and then writes
                        // 0 for that link.
                        string updateProduct =
                            $"update {circuit.dbProductItemsTn} set f$katmcnrec = dbo.toComp({katmcNrec}),f$katotpedNrec = dbo.toComp({katotpedNrec}) where f$GUID = @guid";
                        var commandUpdate = new SqlCommand(updateProduct, _connection);
                        commandUpdate.Parameters.AddWithValue("@guid", Convert.ToString(row.ItemArray[0]));
                        commandUpdate.ExecuteNonQuery();
                    }
                }
            }

            _connection.Close();
        }

        /// <summary>
        /// Upserts products of one type, and for each product fetches and writes its sub-products.
        /// Progress steps by 100 / row count: with 8 rows each step is 12.5, and the bar shows 0
        /// for the first row and 87.5 for the last. An empty table gives +Infinity in double
        /// arithmetic without an exception, and the loop does not run.
        /// </summary>
        public void DbWriteProductsByType(DataTable table, bool fromInterface, string productType) {
            double percentValue = 0;
            double value = 0;
            int cnt = 0;
            int iter = 0;
            if (fromInterface) {
                percentValue = 100d / table.Rows.Count;
                cnt = table.Rows.Count;
                iter = 0;
                pbSend.Value = 0;
                pbSend.Visibility = Visibility.Visible;
                tbProcess.Visibility = Visibility.Visible;
                tbProcess.Text = "Запись продуктов";
            }

            // The connection stays open for the whole loop. The nested sendReqSubProductList calls
            // write their pages through it before it is closed below.
            _connection.Open();
            foreach (DataRow row in table.Rows) {
                if (fromInterface) {
                    iter++;
                    pbSend.Dispatcher.Invoke(() => pbSend.Value = value,
                        System.Windows.Threading.DispatcherPriority.Background);
                    tbProcess.Dispatcher.Invoke(() => tbProcess.Text = $"Запись продуктов {iter} из {cnt}",
                        System.Windows.Threading.DispatcherPriority.Background);
                    value += percentValue;
                }

                // Looks up the nrec of the 'GUID' attribute name for the table code 8512, which
                // the next query filters on. The same query runs once per row.
                string SQLExpression =
                    "select CONVERT(nvarchar(50), a.F$NREC, 1) from T$ATTRNAM a where a.F$WTABLE = 8512 and a.F$NAME = 'GUID'";
                var command = new SqlCommand(SQLExpression, _connection);
                var nrec = (string) command.ExecuteScalar();

                // An existing product is found through vetis_productsByType by group, attribute,
                // name (column 2) and GUID (column 0). On a hit, T$SPKAU is updated and both
                // attributes are set again. On a miss, the product is inserted.
                string SQLExpression2 =
                    $"select CONVERT(nvarchar(50), t.F$NREC, 1) from vetis_productsByType t where t.F$KODGRKAU = {circuit.kodGrKau} and t.F$CATTRNAM = {nrec} and t.F$NAME = @name and t.F$VSTRING = @guid";
                var command2 = new SqlCommand(SQLExpression2, _connection);
                command2.Parameters.AddWithValue("@name", Convert.ToString(row.ItemArray[2]));
                command2.Parameters.AddWithValue("@guid", Convert.ToString(row.ItemArray[0]));
                if (command2.ExecuteScalar() != null) {
                    var nrecKod = (string) command2.ExecuteScalar();

                    string updateKod =
                        $"update T$SPKAU set [F$CODE] = @code, [F$NAME] = @name where [F$NREC] = {nrecKod}";
                    var commandUpdate = new SqlCommand(updateKod, _connection);
                    commandUpdate.Parameters.AddWithValue("@code", Convert.ToString(row.ItemArray[1]));
                    commandUpdate.Parameters.AddWithValue("@name", Convert.ToString(row.ItemArray[2]));
                    commandUpdate.ExecuteNonQuery();

                    string updateGuid =
                        $"execute dbo.[sp_Set_AttrValue] @WTABLE=8512, @NameAttr='GUID', @CREC={nrecKod}, @Type=0, @VALUE=@value, @svalue = ''";
                    var commandUpdateGuid = new SqlCommand(updateGuid, _connection);
                    commandUpdateGuid.Parameters.AddWithValue("@value", Convert.ToString(row.ItemArray[0]));
                    commandUpdateGuid.ExecuteNonQuery();

                    string updateExt =
                        $"execute dbo.[sp_Set_AttrValue] @WTABLE=8512, @NameAttr='ExternalCode', @CREC={nrecKod}, @Type=0, @VALUE=@value, @svalue = ''";
                    var commandUpdateExt = new SqlCommand(updateExt, _connection);
                    commandUpdateExt.Parameters.AddWithValue("@value", Convert.ToString(row.ItemArray[3]));
                    commandUpdateExt.ExecuteNonQuery();

                    // Each product's sub-products are fetched from offset "0". nrecKod becomes the
                    // parent link (F$CNODE) for newly inserted sub-products.
                    sendReqSubProductList((string) row.ItemArray[0], nrecKod, false, productType, "0");
                }
                else {
                    // New product: it is inserted, then found again by name within the group to
                    // obtain the nrec for its GUID and ExternalCode attributes.
                    string insertIntoKau =
                        $"insert into T$SPKAU ([F$KODGRKAU], [F$CODE], [F$NAME]) values ({circuit.kodGrKau}, @code, @name)";
                    var commandInsert = new SqlCommand(insertIntoKau, _connection);
                    commandInsert.Parameters.AddWithValue("@code", Convert.ToString(row.ItemArray[1]));
                    commandInsert.Parameters.AddWithValue("@name", Convert.ToString(row.ItemArray[2]));
                    commandInsert.ExecuteNonQuery();

                    string SQLExpression3 =
                        $"select CONVERT(nvarchar(50), t.F$NREC, 1) from T$SPKAU t where t.F$KODGRKAU = {circuit.kodGrKau} and t.F$NAME = @name";
                    var command3 = new SqlCommand(SQLExpression3, _connection);
                    command3.Parameters.AddWithValue("@name", Convert.ToString(row.ItemArray[2]));

                    if (command3.ExecuteScalar() != null) {
                        string nrecKau = (string) command3.ExecuteScalar();

                        string updateGuid =
                            $"execute dbo.[sp_Set_AttrValue] @WTABLE=8512, @NameAttr='GUID', @CREC={nrecKau}, @Type=0, @VALUE=@value, @svalue = ''";
                        var commandInsertGuid = new SqlCommand(updateGuid, _connection);
                        commandInsertGuid.Parameters.AddWithValue("@value", Convert.ToString(row.ItemArray[0]));
                        commandInsertGuid.ExecuteNonQuery();

                        string updateExt =
                            $"execute dbo.[sp_Set_AttrValue] @WTABLE=8512, @NameAttr='ExternalCode', @CREC={nrecKau}, @Type=0, @VALUE=@value, @svalue = ''";
                        var insertUpdateExt = new SqlCommand(updateExt, _connection);
                        insertUpdateExt.Parameters.AddWithValue("@value", Convert.ToString(row.ItemArray[3]));
                        insertUpdateExt.ExecuteNonQuery();

                        sendReqSubProductList((string) row.ItemArray[0], nrecKau, false, productType, "0");
                    }
                    else {
                        // Without an nrec, no attributes are set and no sub-products are requested
                        // for this product.
                        lw.Write($"{DateTime.Now} не найден nrec Product: '{row.ItemArray[2]}'");
                    }
                }
            }

            lw.Write($"{DateTime.Now} DbWriteProductsByType записано в базу.");
            _connection.Close();
            // Restores the progress UI and the default status text once all rows and their
            // sub-product pages are done.
            if (fromInterface) {
                pbSend.Visibility = Visibility.Hidden;
                tbProcess.Visibility = Visibility.Hidden;
                tbProcess.Text = "Выполнение";
            }
        }

        /// <summary>
        /// Upserts one page of sub-products under productNrec. It does not open or close the
        /// connection, so it must run while _connection is open, as it does inside
        /// DbWriteProductsByType. Matching uses the same attribute and view lookup as products.
        /// </summary>
        public void DbWriteSubProductsByProductGuid(string productGuid, string productNrec, DataTable table) {
            var SQLExpression2 =
                "select CONVERT(nvarchar(50), a.F$NREC, 1) from T$ATTRNAM a where a.F$WTABLE = 8512 and a.F$NAME = 'GUID'";
            var command = new SqlCommand(SQLExpression2, _connection);
            // The 'GUID' attribute-name nrec is read once per page here, rather than once per row
            // as in DbWriteProductsByType.
            var nrec = (string) command.ExecuteScalar();

            foreach (DataRow row in table.Rows) {
                var SQLExpression =
                    $"select CONVERT(nvarchar(50), t.F$NREC, 1) from vetis_productsByType t where t.F$KODGRKAU = {circuit.kodGrKau} and t.F$CATTRNAM = {nrec} and t.F$NAME = @name and t.F$VSTRING = @guid";
                var command2 = new SqlCommand(SQLExpression, _connection);
                command2.Parameters.AddWithValue("@name", Convert.ToString(row.ItemArray[2]));
                command2.Parameters.AddWithValue("@guid", Convert.ToString(row.ItemArray[0]));

                if (command2.ExecuteScalar() != null) {
                    string nrecKau = (string) command2.ExecuteScalar();

                    string updateKau =
                        $"update T$SPKAU set [F$CODE] = @code, [F$NAME] = @name where [F$NREC] = {nrecKau}";
                    var commandUpdateKau = new SqlCommand(updateKau, _connection);
                    commandUpdateKau.Parameters.AddWithValue("@code", Convert.ToString(row.ItemArray[1]));
                    // Apostrophes in the name are replaced with double quotes before storing. The
                    // match above still used the unchanged name.
                    commandUpdateKau.Parameters.AddWithValue("@name", row.ItemArray[2].ToString().Replace('\'', '"'));
                    commandUpdateKau.ExecuteNonQuery();

                    string updateGuid =
                        $"execute dbo.[sp_Set_AttrValue] @WTABLE=8512, @NameAttr='GUID', @CREC={nrecKau}, @Type=0, @VALUE=@value, @svalue = ''";
                    var commandUpdateGuid = new SqlCommand(updateGuid, _connection);
                    commandUpdateGuid.Parameters.AddWithValue("@value", Convert.ToString(row.ItemArray[0]));
                    commandUpdateGuid.ExecuteNonQuery();

                    string updateExt =
                        $"execute dbo.[sp_Set_AttrValue] @WTABLE=8512, @NameAttr='ExternalCode', @CREC={nrecKau}, @Type=0, @VALUE=@value, @svalue = ''";
                    var commandUpdateExt = new SqlCommand(updateExt, _connection);
                    commandUpdateExt.Parameters.AddWithValue("@value", Convert.ToString(row.ItemArray[3]));
                    commandUpdateExt.ExecuteNonQuery();
                }
                else {
                    // New sub-products are inserted with column 0 as a temporary name, then found
                    // again by that value within the group. The update at the end replaces it with
                    // column 2, with apostrophes replaced. productNrec is pasted unquoted as
                    // F$CNODE and must be the hex literal produced by the product step.
                    string insertIntoKau =
                        $"insert into T$SPKAU ([F$KODGRKAU], [F$CODE], [F$NAME], [F$CNODE]) values ({circuit.kodGrKau}, @code, @name, {productNrec})";
                    var commandInsert = new SqlCommand(insertIntoKau, _connection);
                    commandInsert.Parameters.AddWithValue("@code", Convert.ToString(row.ItemArray[1]));
                    commandInsert.Parameters.AddWithValue("@name", Convert.ToString(row.ItemArray[0]));
                    commandInsert.ExecuteNonQuery();

                    string SQLExpression3 =
                        $"select CONVERT(nvarchar(50), t.F$NREC, 1) from T$SPKAU t where t.F$KODGRKAU = {circuit.kodGrKau} and t.F$NAME = @name";
                    var command3 = new SqlCommand(SQLExpression3, _connection);
                    command3.Parameters.AddWithValue("@name", Convert.ToString(row.ItemArray[0]));

                    if (command3.ExecuteScalar() != null) {
                        string nrecKau = (string) command3.ExecuteScalar();

                        string updateGuid =
                            $"execute dbo.[sp_Set_AttrValue] @WTABLE=8512, @NameAttr='GUID', @CREC={nrecKau}, @Type=0, @VALUE=@value, @svalue = ''";
                        var commandInsertGuid = new SqlCommand(updateGuid, _connection);
                        commandInsertGuid.Parameters.AddWithValue("@value", Convert.ToString(row.ItemArray[0]));
                        commandInsertGuid.ExecuteNonQuery();

                        string updateExt =
                            $"execute dbo.[sp_Set_AttrValue] @WTABLE=8512, @NameAttr='ExternalCode', @CREC={nrecKau}, @Type=0, @VALUE=@value, @svalue = ''";
                        var insertUpdateExt = new SqlCommand(updateExt, _connection);
                        insertUpdateExt.Parameters.AddWithValue("@value", Convert.ToString(row.ItemArray[3]));
                        insertUpdateExt.ExecuteNonQuery();

                        string updateKau =
                            $"update T$SPKAU set [F$CODE] = @code, [F$NAME] = @name where [F$NREC] = {nrecKau}";
                        var commandUpdateKau = new SqlCommand(updateKau, _connection);
                        commandUpdateKau.Parameters.AddWithValue("@code", Convert.ToString(row.ItemArray[1]));
                        commandUpdateKau.Parameters.AddWithValue("@name", row.ItemArray[2].ToString().Replace('\'', '"'));
                        commandUpdateKau.ExecuteNonQuery();
                    }
                    else {
                        // The sub-product then stays under its temporary name without attributes.
                        lw.Write($"{DateTime.Now} не найден nrec subProduct: '{row.ItemArray[2]}'");
                    }
                }
            }
        }

        /// <summary>
        /// Unit list in interactive mode: the grid is shown, message boxes are used, and the
        /// progress bar runs.
        /// </summary>
        private void BtSendRequest_3_Click(object sender, RoutedEventArgs e) {
            if (HasInetConnection()) sendReqUnitList(true);
        }

        private void BtSendRequest_4_Click(object sender, RoutedEventArgs e) {
            if (HasInetConnection()) {
                // Requests types 1 to 8 in turn. Each call runs prepareRequest again, which clears
                // the grid, so only type 8's table is visible at the end. Each type is written,
                // together with its sub-product pages, before the next type starts.
                for (var i = 1; i < 9; i++) sendReqProductList($"{i}", true);
            }
        }
    }
}
