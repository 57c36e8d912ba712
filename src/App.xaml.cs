/*
 * Starts the program either as a WPF window or, with the arguments "-auto <circuit name>", as an
 * unattended run that sends one kind of request and returns. In auto mode Main reads the
 * "ConnectionString" connection string and the "CircuitsList" section, picks the circuit whose
 * name matches the second argument, and tests the database connection. It then chooses which
 * MainWindow request method to call by comparing the circuit's endpoint URL. The SQL connection
 * lives in a static field and is passed to MainWindow with the circuit name. Every outcome and
 * error goes through one LogWriter, created before anything else.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Windows;

namespace VetisApiGetter
{
    /// <summary>
    /// Логика взаимодействия для App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Set only in auto mode; it stays null if reading the connection string throws before the
        /// assignment.
        /// </summary>
        private static SqlConnection _connection;
        /// <summary>
        /// Private, so App is only built inside Main; InitializeComponent loads the resources
        /// declared in App.xaml.
        /// </summary>
        private App()
        {
            InitializeComponent();
        }
        /// <summary>
        /// WPF needs the thread that creates windows to be a single-threaded apartment.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            // Created before the outer try so both catch blocks can log; its constructor creates
            // the log folder.
            LogWriter logSender = new LogWriter();
            try
            {
                // Built in both modes, but only window mode calls Run, so auto mode starts no
                // message loop.
                App app = new App();
                // Keeps default values unless a configured circuit with the requested name is
                // found below.
                Circuit circuit = new Circuit();

                if (args.Length > 0)
                {
                    // Auto mode needs "-auto" first and a non-empty circuit name second; extra
                    // arguments are ignored, and any other first argument is only logged.
                    if (args[0] == "-auto" && args.Length > 1 && args[1] != "")
                    {
                        bool isValidCircuit = false;
                        //Подключение к базе
                        try
                        {
                            //Получение строки подключения из настроек конфигурации 
                            ConnectionStringSettings connectionString = ConfigurationManager.ConnectionStrings["ConnectionString"];
                            _connection = new SqlConnection(connectionString.ConnectionString);

                            //Получение списка контуров из настроек конфигурации
                            StartupCircuitConfigSection CircuitsList = (StartupCircuitConfigSection)ConfigurationManager.GetSection("CircuitsList");
                            // Names are compared with ==, so the match is exact and
                            // case-sensitive.
                            foreach (Circuit item in CircuitsList.Circuits)
                            {
                                if (item.name == args[1])
                                {
                                    isValidCircuit = true;
                                    circuit = item;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // Configuration errors are only logged; execution still goes on to the
                            // connection test below.
                            logSender.Write(System.DateTime.Now.ToString() + " Ошибка при выполнении... " + e.Message);
                        }

                        //Выполнение запросов
                        if (TestDbConnection.Test(_connection))
                        {
                            // The circuit name is checked only after the connection test, so with
                            // no database an unknown name logs just "No connection".
                            logSender.Write(System.DateTime.Now.ToString() + " Connected to " + _connection.DataSource);
                            if (isValidCircuit)
                            {
                                MainWindow main = new MainWindow(_connection, args[1]);
                                // Order matters: a ProductService URL with a non-empty
                                // dbProductItemsTn takes this branch, while the same URL with an
                                // empty dbProductItemsTn falls through to the third branch.
                                if ((circuit.endpointUrl == "https://api.vetrf.ru/platform/services/2.1/ProductService" || circuit.endpointUrl == "https://api2.vetrf.ru:8002/platform/services/2.1/ProductService") && circuit.dbProductItemsTn != "")
                                {
                                    main.sendReqProductItemListAuto();
                                }
                                else if (circuit.endpointUrl == "https://api2.vetrf.ru:8002/platform/services/2.1/DictionaryService" || circuit.endpointUrl == "https://api.vetrf.ru/platform/services/2.1/DictionaryService")
                                {
                                    main.sendReqUnitList(false);
                                }
                                else if (circuit.endpointUrl == "https://api2.vetrf.ru:8002/platform/services/2.1/ProductService" || circuit.endpointUrl == "https://api.vetrf.ru/platform/services/2.1/ProductService")
                                {
                                    // i runs from 1 to 8, so eight product-list requests go out in
                                    // turn, with types "1" through "8".
                                    for (int i = 1; i < 9; i++)
                                    {
                                        main.sendReqProductList(i.ToString(), false);
                                    }
                                }
                                else
                                {
                                    // Any endpoint URL not matched above uses the generic auto
                                    // request.
                                    main.sendReqAuto();
                                }
                            }
                            else
                            {
                                logSender.Write(System.DateTime.Now.ToString() + " Контур с именем " + args[1] + " не найден в настройках конфигурации");
                            }
                        }
                        else
                        {
                            logSender.Write(System.DateTime.Now.ToString() + " No connection");
                        }
                    }
                    else
                    {
                        logSender.Write(System.DateTime.Now.ToString() + " Неправильный набор аргументов");
                    }
                }
                else
                {
                    // With no arguments the window is shown and Run blocks until it closes.
                    MainWindow main = new MainWindow();
                    app.Run(main);
                }
            }
            catch (Exception e)
            {
                // Catches whatever the inner code does not, including exceptions from the request
                // methods; Main then returns.
                logSender.Write(System.DateTime.Now.ToString() + " Что то пошло не так. " + e.Message);
            }
        }
        /// <summary>
        /// Returns null when no connection string with that name is configured.
        /// </summary>
        private static string GetConnectionStringByName(string name)
        {
            string returnValue = null;
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[name];
            if (settings != null) returnValue = settings.ConnectionString;
            return returnValue;
        }
    }
}
