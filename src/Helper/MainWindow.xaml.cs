/*
 * Runs maintenance work against a SQL Server instance from a WPF window, using the server, user
 * and password typed into the window. The work covers backups, restores from .bak or zipped .bak
 * files, attaching unattached .mdf files, multi-user resets, log shrinks, repairs, drops, stored
 * fix scripts and collation changes. Nearly every handler copies the three boxes into the shared
 * `con` object, calls OpenConnection and SqlQuery, then runs QueryEx, NonQueryEx or a reader, so a
 * change in the boxes takes effect on the next action. Grids get an added boolean "Checkbox"
 * column, and the batch handlers act only on checked rows, reading the database name from the
 * first column. connectionButton_Click has to run first because it fills the grids and lists;
 * several handlers call it again to refresh.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Data.SqlClient;
using System.IO.Compression;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Common;
using System.Configuration;
using System.Text;
using System.ServiceProcess;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Media;
using System.Diagnostics;
using System.Security.AccessControl;
using Microsoft.Win32;

namespace Helper
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Built only by connectionButton_Click, so it stays null until the connect button or a
        /// handler that calls it has run. It feeds the SqlHelper login test and the adapter in
        /// loadForAtachButton_Click.
        /// </summary>
        private string connectionString;

        // sql conneciton string
        private string sqlConnString = string.Format(
                    "Server={0};Database=master;User ID={1};Password={2};TrustServerCertificate=True;",
                    ConfigurationManager.AppSettings["server"], ConfigurationManager.AppSettings["user"], ConfigurationManager.AppSettings["pass"]);

        /// <summary>
        /// First-stage folder for the collation change: changeCollationButton_Click writes one
        /// `&lt;database&gt;.sql` here, and executeFiles runs each file and then deletes it.
        /// </summary>
        string myDir = Environment.GetEnvironmentVariable("TEMP") + "\\RDBS\\Satage1\\";
        /// <summary>
        /// Second-stage folder. The script built by CollationQuery makes the SQL Server process
        /// itself append statements to `&lt;database&gt;.sql` here, which is why the constructor
        /// grants rights to the service group rather than only to the current user.
        /// </summary>
        string myDirSecondStage = Environment.GetEnvironmentVariable("TEMP") + "\\RDBS\\Satage2\\";
        /// <summary>
        /// Scratch folder for zipped backups: restoreButton_Click extracts archives here, the
        /// server reads the .bak files from this path, and the top-level files are deleted after
        /// each restore pass.
        /// </summary>
        string ArchiveFolder = Environment.GetEnvironmentVariable("TEMP") + "\\HelperArchives\\";

        /// <summary>
        /// Shared by almost every handler. Each one reassigns server, user and password before
        /// OpenConnection, so the object never keeps stale credentials from an earlier action.
        /// </summary>
        Connection con = new Connection();
        /// <summary>
        /// Used only by the collation pipeline. executeFiles overwrites its connection string on
        /// every call, so whatever the object held before is irrelevant.
        /// </summary>
        SqlConnection sqlConn = new SqlConnection();

        /// <summary>
        /// The constructor prepares the three temp folders, shows the version and forces English
        /// culture. It then starts the updater, and keeps a registry DisplayVersion equal to the
        /// running version; each risky step has its own try, so one failure does not stop the
        /// window from opening.
        /// </summary>
        public MainWindow()
        {
            //Initilization
            InitializeComponent();
           
            // The folder is created and given the extra access rule only when it is missing. A
            // folder that already exists keeps whatever access list it has.
            if (!Directory.Exists(myDir))
            {
                Directory.CreateDirectory(myDir);

                // The access list is read, extended in memory and written back. Without the later
                // SetAccessControl call the new rule would never reach the disk.
                DirectoryInfo directoryInfo = new DirectoryInfo(myDir);
                var directorySecurity = directoryInfo.GetAccessControl();
                // Grants full control to the well-known SERVICE group, so processes running as
                // services can read and write here. Container and object inheritance pass the rule
                // to subfolders and files, while NoPropagateInherit stops it beyond the direct
                // children.
                directorySecurity.AddAccessRule(
                     new FileSystemAccessRule(
                        new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.ServiceSid, null),
                            System.Security.AccessControl.FileSystemRights.FullControl,
                            System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit,
                            System.Security.AccessControl.PropagationFlags.NoPropagateInherit,
                            System.Security.AccessControl.AccessControlType.Allow));

                // Commits the edited access list to the directory; only from this point does the
                // rule take effect.
                directoryInfo.SetAccessControl(directorySecurity);
            }

            // Same create-and-grant step for the second-stage folder. This is the folder the
            // server process writes generated scripts into, so the grant matters most here.
            if (!Directory.Exists(myDirSecondStage))
            {
                Directory.CreateDirectory(myDirSecondStage);

                DirectoryInfo directoryInfo = new DirectoryInfo(myDirSecondStage);
                var directorySecurity = directoryInfo.GetAccessControl();
                directorySecurity.AddAccessRule(
                     new FileSystemAccessRule(
                        new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.ServiceSid, null),
                            System.Security.AccessControl.FileSystemRights.FullControl,
                            System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit,
                            System.Security.AccessControl.PropagationFlags.NoPropagateInherit,
                            System.Security.AccessControl.AccessControlType.Allow));

                directoryInfo.SetAccessControl(directorySecurity);
            }

            // Same create-and-grant step for the archive folder. SQL Server reads extracted .bak
            // files from it through the @bakPath parameter of the restore script.
            if (!Directory.Exists(ArchiveFolder))
            {
                Directory.CreateDirectory(ArchiveFolder);

                DirectoryInfo directoryInfo = new DirectoryInfo(ArchiveFolder);
                var directorySecurity = directoryInfo.GetAccessControl();
                directorySecurity.AddAccessRule(
                     new FileSystemAccessRule(
                        new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.ServiceSid, null),
                            System.Security.AccessControl.FileSystemRights.FullControl,
                            System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit,
                            System.Security.AccessControl.PropagationFlags.NoPropagateInherit,
                            System.Security.AccessControl.AccessControlType.Allow));

                directoryInfo.SetAccessControl(directorySecurity);
            }


            // The entry assembly's version is read once and reused below for both the label and
            // the registry DisplayVersion.
            System.Reflection.Assembly Assembly = System.Reflection.Assembly.GetEntryAssembly();

            LabelVersion.Content = "Current Version : " + Assembly.GetName().Version;


            // Sets both culture and UI culture to English on the UI thread only. Formatting and
            // .NET messages in handlers that run on this thread follow English rules whatever the
            // machine's regional settings are.
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.CreateSpecificCulture("en");

            // GetExternalIp returns the raw response text, trailing newline included. That is why
            // the comparison value ends in "\n"; an empty string from a failed lookup takes the
            // else branch.
            string externalIp = GetExternalIp();
            // A match with the fixed address selects the internal host name for the update feed;
            // any other result uses the address directly. Each Start call is wrapped so that a
            // failing updater only shows its message.
            if (externalIp == "203.0.113.10\n")
            {
                try
                {
                    AutoUpdaterDotNET.AutoUpdater.Start("https://intranet.example/accountHelperUpdater.xml");
                }
                catch (Exception xc)
                {
                    MessageBox.Show(xc.Message);                   
                }
            }
            else
            {
                try
                {
                    AutoUpdaterDotNET.AutoUpdater.Start("https://203.0.113.10/accountHelperUpdater.xml");

                }
                catch (Exception xc)
                {
                    MessageBox.Show(xc.Message);                   
                }
            }
            try
            {
                // Makes sure an uninstall entry exists under the 32-bit view of HKLM. Writing
                // there needs administrative rights; without them CreateSubKey or the writable
                // OpenSubKey throws and the catch shows the message.
                if(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{60680FEC-A16A-40A4-8060-920DA2CCB4A5}") == null)
                {
                    Registry.LocalMachine.CreateSubKey(@"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{60680FEC-A16A-40A4-8060-920DA2CCB4A5}");
                }
                // Reopened with writable set to true. The first OpenSubKey call is read-only and
                // serves only as an existence check.
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{60680FEC-A16A-40A4-8060-920DA2CCB4A5}",true);
                
                // A missing value is treated like a first run: the version is written
                // unconditionally.
                if(key.GetValue("DisplayVersion",null) == null)
                {
                    key.SetValue("DisplayVersion", Assembly.GetName().Version, RegistryValueKind.String);
                }
                else
                {
                    string displayVersion = key.GetValue("DisplayVersion").ToString();
                    if(displayVersion != Assembly.GetName().Version.ToString())
                    {
                        key.SetValue("DisplayVersion", Assembly.GetName().Version, RegistryValueKind.String);
                    }
                }
                // Closing releases the writable handle; values were already written by SetValue.
                key.Close();
            }
            catch (Exception xc)
            {
                MessageBox.Show(xc.Message);
            }
            
        }

        // empty when the lookup fails, e.g. with no internet access
        private static string GetExternalIp()
        {
            // Only WebException is caught here. Any other exception from WebClient goes up to the
            // caller, and the constructor calls this outside any try.
            try
            {
                // Downloads the whole response body from a public address-echo service; the text
                // includes a trailing newline that callers have to match.
                return new System.Net.WebClient().DownloadString("http://icanhazip.com");
            }
            catch (System.Net.WebException)
            {
                return "";
            }
        }

        #region Properties

        /// <summary>
        /// Every read calls callAllResources again, and nothing caches the list, so each binding
        /// refresh gets a new collection.
        /// </summary>
        public ObservableCollection<string> resourcesListBox
        {
            get 
            {
                // The result is handed out directly; the window keeps no reference to it.
                var list = callResources.callAllResources();
                return list;
            }
        }

        /// <summary>
        /// Thin wrapper over the server text box; handlers read it at the moment they run, not at
        /// connect time.
        /// </summary>
        public string server
        {
            get
            {
                return serverBOX.Text;
            }
            set
            {
                serverBOX.Text = value;
            }
        }

        /// <summary>
        /// Thin wrapper over the user text box, read on every action in the same way as server.
        /// </summary>
        public string user
        {
            get
            {
                return userBOX.Text;
            }
            set
            {
                userBOX.Text = value;
            }
        }

        /// <summary>
        /// Reads and writes PasswordBox.Password, which is plain text once read here and is passed
        /// into each connection the handlers build.
        /// </summary>
        public string password
        {
            get
            {
                return passwordBox.Password;
            }
            set
            {
                passwordBox.Password = value;
            }
        }
        /// <summary>
        /// Passed to GetTemporaryServicePassword by both service-password handlers; its setter is
        /// private, so nothing outside the class can change it.
        /// </summary>
        public string Hour
        {
            get; private set;
        }


        #endregion Properties

        #region ChangeCollation
        /// <summary>
        /// Copies the reported percentage straight onto progressBar1. The value is expected to be
        /// between 0 and 100.
        /// </summary>
        private void ChangeCollation_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            progressBar1.Value = e.ProgressPercentage;
        }
        /// <summary>
        /// Runs the two-stage collation pipeline once over whatever .sql files are currently in the
        /// two stage folders, using the shared sqlConn.
        /// </summary>
        private void ChangeCollation_DoWork(object sender, DoWorkEventArgs e)
        {
            executeFiles(myDir, myDirSecondStage, sqlConn);

        }

        /// <summary>
        /// Stops the indeterminate animation, shows the completion message and resets the bar to
        /// zero for the next run.
        /// </summary>
        private void ChangeCollation_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            progressBar1.IsIndeterminate = false;
            MessageBox.Show("Колацията е сменена!");
            progressBar1.Value = 0;
        }
        #endregion

        #region Variables, Constructor, Properties, Events

        /// <summary>
        /// Connects and fills the window in separate steps: login test, catalog grid, database list
        /// for ad-hoc queries, service start and temporary password, collation list, version label,
        /// and instance list. Each step has its own try, so a failure in one does not stop the
        /// rest; several catches are empty, so those failures stay silent.
        /// </summary>
        private void connectionButton_Click(object sender, RoutedEventArgs e)
        {
            // No database is named, so each connection starts in the login's default database. The
            // values are joined as typed, and string.Format only returns the joined text because
            // it has no placeholders.
            connectionString =
                    string.Format("Data Source=" + server + ";User ID=" + user + ";Password=" + password + ";TrustServerCertificate=True;");

            
            try
            {

                // Only a true IsConnection shows the success message. A false result shows
                // nothing, while an exception shows the login error and clears the catalog grid's
                // columns.
                var connect = new SqlHelper(connectionString);

                if (connect.IsConnection)
                {

                    MessageBox.Show("Връзката е направена успешно!", "Success", MessageBoxButton.OK);
                }
            }
            catch (Exception ex)
            {
       
                MessageBox.Show("Невалидно име или парола! \r\n                " + ex.Message,"Грешка", MessageBoxButton.OK);
                // Clearing the columns leaves an empty grid after a failed login, so rows from an
                // earlier server are not left on screen.
                databaseDataGrid.Columns.Clear();
            }
         
            

            try
            {
                // The same three values are pushed into con again before each block below, because
                // every block opens its own connection.
                con.server = server;
                con.user = user;
                con.password = password;
                con.OpenConnection();
                
                // QueryEx returns the catalog as a DataTable. Its first column is the database
                // name and its second the company; the batch handlers read both by position.
                con.SqlQuery(Helper.Properties.Resources.databaseCatalogResource);
                DataTable table = con.QueryEx();

                // The check column is appended after the query columns, so Row[0] and Row[1] keep
                // their query positions. The false default means every row starts unchecked, and
                // batch handlers act only on rows whose value is true.
                DataColumn checkedColumn = new DataColumn("Checkbox", typeof(bool));
                checkedColumn.DefaultValue = false;
                table.Columns.Add(checkedColumn);


                // The DataView is what the batch handlers later cast back from ItemsSource.
                // Replacing ItemsSource with something else makes those casts yield null.
                databaseDataGrid.ItemsSource = table.DefaultView;
                // Pointing DataContext at the window lets the XAML bindings reach window
                // properties such as resourcesListBox.
                this.DataContext = this;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Не е създаден TelbebexDatabaseCatalog. \r\n                " + ex.Message,"Грешка");
                
            }



            try
            {



                con.server = server;
                con.user = user;
                con.password = password;
                con.OpenConnection();
                // The variable starts as the query text and is overwritten by each row. If the
                // query returns no rows, the query text itself is what gets added to the combo
                // after the loop.
                string oneDatabase = Helper.Properties.Resources.AllDatabasesQuery;



                con.SqlQuery(Helper.Properties.Resources.AllDatabasesQuery);
                // Marks the command as plain text before the reader runs the query against master.
                con.cmd.CommandType = CommandType.Text;
                // Each row's first column is a database name that later becomes the `use <name>`
                // prefix in executeWritenQueryButton_Click.
                SqlDataReader dataReader = con.cmd.ExecuteReader();
                while (dataReader.Read())
                {
                    oneDatabase = dataReader[0].ToString();
                    databaseForQueryComboBox.Items.Add(oneDatabase);
                    // Reapplied on each row, but it only takes effect once "master" has been
                    // added, so the final selection is master whenever that database is listed.
                    databaseForQueryComboBox.SelectedValue = "master";

                }
                // Preselects a stored script if it exists in the list. The resulting
                // SelectionChanged event loads its text through listBox_SelectionChanged.
                queryListBox.SelectedItem = "DeltaPro_SP_RebuildAccountsTree";
                // After the loop oneDatabase holds the last name read, so that name is added a
                // second time. The combo is not cleared first, so each new connect appends the
                // whole list again.
                databaseForQueryComboBox.Items.Add(oneDatabase);
                databaseForQueryComboBox.SelectedValue = "master";

                // Called directly with null arguments: it produces the temporary service password
                // and copies it to the clipboard.
                servicePasswordButton_Click(this, null);
                // Runs "net start MSSQLSERVER" through ServerStatus and sets the status box to
                // "Running"; the empty catch below hides any failure in this block.
                startServiceButton_Click(this, null);

            }
            catch
            {

            }



            try
            {
                con.server = server;
                con.user = user;
                con.password = password;
                con.OpenConnection();



                // sys.fn_HelpCollations lists every collation the server supports. cbCollation is
                // not cleared first, so repeated connects append the list again.
                con.SqlQuery("select name from sys.fn_HelpCollations()");
                
                SqlDataReader dataReader = con.cmd.ExecuteReader();

                while (dataReader.Read())
                {
                    cbCollation.Items.Add(dataReader[0].ToString());
                    // Reapplied per row, it takes effect once that name has been added.
                    // changeCollationButton_Click reads cbCollation.SelectedItem, so this becomes
                    // the default target collation.
                    cbCollation.SelectedItem = "Cyrillic_General_CI_AS";

                }

            }
            catch (Exception)
            {
            }



            #region SQLVersion
            try
            {
                con.server = server;
                con.user = user;
                con.password = password;
                con.OpenConnection();


                // CASE maps the leading digits of ProductVersion to a release name. For example,
                // '13.0.5026.0' matches '13%' and gives 'SQL2016', and '10.50.x' matches '10.5%';
                // a prefix not listed, such as '15.0.x', gives 'unknown'.
                string sqlVersion = "SELECT\r\n" +
                    "  CASE \r\n" +
                    "     WHEN CONVERT(VARCHAR(128), SERVERPROPERTY ('productversion')) like '8%' THEN 'SQL2000'\r\n" +
                    "     WHEN CONVERT(VARCHAR(128), SERVERPROPERTY ('productversion')) like '9%' THEN 'SQL2005'\r\n" +
                    "     WHEN CONVERT(VARCHAR(128), SERVERPROPERTY ('productversion')) like '10.0%' THEN 'SQL2008'\r\n" +
                    "     WHEN CONVERT(VARCHAR(128), SERVERPROPERTY ('productversion')) like '10.5%' THEN 'SQL2008 R2'\r\n" +
                    "     WHEN CONVERT(VARCHAR(128), SERVERPROPERTY ('productversion')) like '11%' THEN 'SQL2012'\r\n" +
                    "     WHEN CONVERT(VARCHAR(128), SERVERPROPERTY ('productversion')) like '12%' THEN 'SQL2014'\r\n" +
                    "     WHEN CONVERT(VARCHAR(128), SERVERPROPERTY ('productversion')) like '13%' THEN 'SQL2016'     \r\n" +
                    "     WHEN CONVERT(VARCHAR(128), SERVERPROPERTY ('productversion')) like '14%' THEN 'SQL2017' \r\n" +
                    "     ELSE 'unknown'\r\n" +
                    "  END AS MajorVersion,\r\n" +
                    "  SERVERPROPERTY('ProductLevel') AS ProductLevel,\r\n" +
                    "  SERVERPROPERTY('Edition') AS Edition,\r\n" +
                    "  SERVERPROPERTY('ProductVersion') AS ProductVersion";



                // The query returns one row, so the loop below writes the label once.
                con.SqlQuery(sqlVersion);
                SqlDataReader dataReader = con.cmd.ExecuteReader();

                while (dataReader.Read())
                {
                    // The four columns are joined with single spaces: release name, service level,
                    // edition and full version number.
                    sqlVersion = dataReader[0] + " " + dataReader[1] + " " + dataReader[2] + " " + dataReader[3];
                    sqlVersionShowLabel.Content = sqlVersion;

                }
            }
            catch (Exception)
            {

                
            }
            #endregion

            // Cleared before refilling, unlike the database and collation combos, so the instance
            // list never holds duplicates across connects.
            InstancesComboBox.Items.Clear();
            #region GetInstanceS

            try
            {

                con.server = server;
                con.user = user;
                con.password = password;
                con.OpenConnection();
                // xp_regread reads InstalledInstances from the server machine's registry, and
                // INSERT ... EXEC captures its result into the table variable. The second column
                // of that table holds the instance names. The login needs permission on
                // xp_regread, otherwise the empty catch hides the failure.
                string instances = "DECLARE @GetInstances TABLE\r\n" +
                    "( Value nvarchar(100),\r\n" +
                    " InstanceNames nvarchar(100),\r\n" +
                    " Data nvarchar(100))\r\n" +
                    "\r\n" +
                    "Insert into @GetInstances\r\n" +
                    "EXECUTE xp_regread\r\n" +
                    "  @rootkey = 'HKEY_LOCAL_MACHINE',\r\n" +
                    "  @key = 'SOFTWARE\\Microsoft\\Microsoft SQL Server',\r\n" +
                    "  @value_name = 'InstalledInstances'\r\n" +
                    "\r\n" +
                    "Select InstanceNames from @GetInstances";
                con.SqlQuery(instances);

                SqlDataReader dataReader = con.cmd.ExecuteReader();

                while (dataReader.Read())
                {
                    InstancesComboBox.Items.Add(dataReader[0].ToString());
                }
                // Leaves the list with no selection, so InstancesComboBox_SelectionChanged does
                // not offer to reconnect on its own.
                InstancesComboBox.SelectedIndex = -1;
                
                


            }
            catch (Exception)
            {
            }

            #endregion

        }

        #endregion
       

        #region QueryOpoeration captions for Query tab
        //selectd item for query
        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // The selected entry's name goes into nameOfQueryForSaveTextBox and is then matched
            // against resource names of the same spelling. executeExistingQueryButton_Click later
            // branches on that name box, so the two must stay in step. A name with no branch here
            // leaves queryForSaveTextBox showing the previous script.
            if (queryListBox.SelectedItems != null)
            {
                //selected item into textblock
                this.nameOfQueryForSaveTextBox.Text = queryListBox.SelectedValue.ToString();

                // Each branch loads the resource whose name equals the list entry. Adding a new
                // stored script needs both a list entry and a branch here.
                if (this.nameOfQueryForSaveTextBox.Text == "archiveAllDatabasesResource")
                {
                    queryForSaveTextBox.Text = Helper.Properties.Resources.archiveAllDatabasesResource;
                }

                else if (this.nameOfQueryForSaveTextBox.Text == "TRZPro_FIX_FormulaSalaryHistory_Duplication")
                {
                    queryForSaveTextBox.Text = Helper.Properties.Resources.TRZPro_FIX_FormulaSalaryHistory_Duplication;
                }

                else if (this.nameOfQueryForSaveTextBox.Text == "InvoicePro_Fix__database_conversion_from_1_xx_to_2_xx")
                {
                    queryForSaveTextBox.Text = Helper.Properties.Resources.InvoicePro_Fix__database_conversion_from_1_xx_to_2_xx;
                }

                else if (this.nameOfQueryForSaveTextBox.Text == "TRZPro_UpdateEKATTE")
                {
                    queryForSaveTextBox.Text = Helper.Properties.Resources.TRZPro_UpdateEKATTE;
                }

                else if (this.nameOfQueryForSaveTextBox.Text == "DeltaPro_SP_RebuildAccountsTree")
                {
                    queryForSaveTextBox.Text = Helper.Properties.Resources.DeltaPro_SP_RebuildAccountsTree;
                }

                else if (this.nameOfQueryForSaveTextBox.Text == "DeltaPro_fix_Разлика_в_начални_и_крайни_салда")
                {
                    queryForSaveTextBox.Text = Helper.Properties.Resources.DeltaPro_fix_Разлика_в_начални_и_крайни_салда;
                }

                else if (this.nameOfQueryForSaveTextBox.Text == "DeltaPro_spPartnerDebtsReport1")
                {
                    // This script is stored in four resource parts and shown joined by spaces for
                    // reading. executeExistingQueryButton_Click does not run this text; it runs
                    // the four parts as separate commands.
                    queryForSaveTextBox.Text = Helper.Properties.Resources.DeltaPro_spPartnerDebtsReport1 + " " + Helper.Properties.Resources.DeltaPro_spPartnerDebtsReport2 + " " + Helper.Properties.Resources.DeltaPro_spPartnerDebtsReport3 + " " + Helper.Properties.Resources.DeltaPro_spPartnerDebtsReport4;
                }

                else if (this.nameOfQueryForSaveTextBox.Text == "DeltaPro_FixCashBookReport")
                {
                    queryForSaveTextBox.Text = Helper.Properties.Resources.DeltaPro_FixCashBookReport;
                }

                else if (this.nameOfQueryForSaveTextBox.Text == "WarehousePro_Insert_Templates")
                {
                    queryForSaveTextBox.Text = Helper.Properties.Resources.WarehousePro_Insert_Templates;
                }
                else if (this.nameOfQueryForSaveTextBox.Text == "WarehousePro_Calculate_VAT")
                {
                    queryForSaveTextBox.Text = Helper.Properties.Resources.WarehousePro_Calculate_VAT;
                }

                else if (this.nameOfQueryForSaveTextBox.Text == "WarehousePro_Rebuild_Diff")
                {
                    queryForSaveTextBox.Text = Helper.Properties.Resources.WarehousePro_Rebuild_Diff;
                }

                else if (this.nameOfQueryForSaveTextBox.Text == "WarehousePro_Rebuild_Store")
                {
                    queryForSaveTextBox.Text = Helper.Properties.Resources.WarehousePro_Rebuild_Store;
                }

                else if (this.nameOfQueryForSaveTextBox.Text == "WarehousePro_Dublicate_Docs")
                {
                    queryForSaveTextBox.Text = Helper.Properties.Resources.WarehousePro_Dublicate_Docs;
                }

                else if (this.nameOfQueryForSaveTextBox.Text == "WarehousePro___Qtty_Diff")
                {
                    queryForSaveTextBox.Text = Helper.Properties.Resources.WarehousePro___Qtty_Diff;
                }

                else if (this.nameOfQueryForSaveTextBox.Text == "TRZPro_UpdateSalaryMonthTime")
                {
                    queryForSaveTextBox.Text = Helper.Properties.Resources.TRZPro_UpdateSalaryMonthTime;
                }

                else if (this.nameOfQueryForSaveTextBox.Text == "TRZPro___Delete_Възнаграждение_за_отработени_дни_СОЛ")
                {
                    queryForSaveTextBox.Text = Helper.Properties.Resources.TRZPro___Delete_Възнаграждение_за_отработени_дни_СОЛ;
                }

                else if (this.nameOfQueryForSaveTextBox.Text == "TRZPro_Delete_Code_999")
                {
                    queryForSaveTextBox.Text = Helper.Properties.Resources.TRZPro_Delete_Code_999;
                }

                else if (this.nameOfQueryForSaveTextBox.Text == "TRZPro_Update_SalaryMonth_Days")
                {
                    queryForSaveTextBox.Text = Helper.Properties.Resources.TRZPro_Update_SalaryMonth_Days;
                }

                else if (this.nameOfQueryForSaveTextBox.Text == "TRZPro_Delete_Фиксиран_Доход_ТД")
                {
                    queryForSaveTextBox.Text = Helper.Properties.Resources.TRZPro_Delete_Фиксиран_Доход_ТД;
                }

                else if (this.nameOfQueryForSaveTextBox.Text == "TRZPro_EnumDekl1Fix")
                {
                    queryForSaveTextBox.Text = Helper.Properties.Resources.TRZPro_EnumDekl1Fix;
                }

                else if (this.nameOfQueryForSaveTextBox.Text == "DeltaPro_Редакция_на_контиране")
                {
                    queryForSaveTextBox.Text = Helper.Properties.Resources.DeltaPro_Редакция_на_контиране;
                }

                else if (this.nameOfQueryForSaveTextBox.Text == "DeltaPro_FixAccountingPaymentDetail")
                {
                    queryForSaveTextBox.Text = Helper.Properties.Resources.DeltaPro_FixAccountingPaymentDetail;
                }

                else if (this.nameOfQueryForSaveTextBox.Text == "TRZPro_change_collation1")
                {
                    // Also stored in four parts and shown joined for reading only. Execution again
                    // sends the parts separately, then returns the database to multi-user mode.
                    queryForSaveTextBox.Text = Helper.Properties.Resources.TRZPro_change_collation1 + " " + Helper.Properties.Resources.TRZPro_change_collation2 + " " + Helper.Properties.Resources.TRZPro_change_collation3 + " " + Helper.Properties.Resources.TRZPro_change_collation4;
                }

                else if (this.nameOfQueryForSaveTextBox.Text == "DeltaPro_Премахване_на_дублирани_основания_и_забележки")
                {
                    queryForSaveTextBox.Text = Helper.Properties.Resources.DeltaPro_Премахване_на_дублирани_основания_и_забележки;
                }

                else if (this.nameOfQueryForSaveTextBox.Text == "RebuildIndexes")
                {
                    queryForSaveTextBox.Text = Helper.Properties.Resources.RebuildIndexes;
                }

                else if (this.nameOfQueryForSaveTextBox.Text == "TrzPro_Изтриване_на_отпуск_от_минали_години_за_списък_от_служители")
                {
                    queryForSaveTextBox.Text = Helper.Properties.Resources.TrzPro_Изтриване_на_отпуск_от_минали_години_за_списък_от_служители;
                }

                else if (this.nameOfQueryForSaveTextBox.Text == "TrzPro_Copy_Salary_Month")
                {
                    queryForSaveTextBox.Text = Helper.Properties.Resources.TrzPro_Copy_Salary_Month;
                }

                else if (this.nameOfQueryForSaveTextBox.Text == "TRZPro___update_calendar_03_04_2019")
                {
                    queryForSaveTextBox.Text = Helper.Properties.Resources.TRZPro___update_calendar_03_04_2019;
                }

                else if (this.nameOfQueryForSaveTextBox.Text == "TRZPro_RepairDifferencesBetweenEventsAndEventPayments")
                {
                    queryForSaveTextBox.Text = Helper.Properties.Resources.TRZPro_RepairDifferencesBetweenEventsAndEventPayments;
                }

            }

        }
        #endregion

        #region Advanced Operation Tab

        /// <summary>
        /// Starts whatever target the resource string names through the shell; an unknown target
        /// throws out of the handler, since there is no try.
        /// </summary>
        private void openControlPanelButton_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(Helper.Properties.Resources.openControlPanelResource);
        }
        private void openFirewallButton_Click(object sender, RoutedEventArgs e)
        {
            // Environment.SystemDirectory has no trailing separator. The resource must therefore
            // begin with a backslash, as in "C:\Windows\system32" + "\name".
            System.Diagnostics.Process.Start(Environment.SystemDirectory + Helper.Properties.Resources.openFireWallResource);
        }
        private void openRegionAndLanguageButton_Click(object sender, RoutedEventArgs e)
        {
            // Same system-folder concatenation rule as the firewall button: the resource supplies
            // the leading separator and file name.
            System.Diagnostics.Process.Start(Environment.SystemDirectory + Helper.Properties.Resources.openRegionAndLanguageResource);
        }
        private void openProgramsAndFeaturesButton_Click(object sender, RoutedEventArgs e)
        {
            // Same system-folder concatenation rule; any start failure throws out of the handler.
            System.Diagnostics.Process.Start(Environment.SystemDirectory + Helper.Properties.Resources.openProgramsAndFeaturesResource);
        }
        private void openCMDAdminButton_Click(object sender, RoutedEventArgs e)
        {
            // A Process object is built by hand because a verb can only be set through StartInfo.
            System.Diagnostics.Process proc = new System.Diagnostics.Process();
            proc.StartInfo.FileName = Helper.Properties.Resources.openCMDResource;
            // Verb is honoured only when UseShellExecute is true; with it false the resource verb
            // would be ignored.
            proc.StartInfo.UseShellExecute = true;
            proc.StartInfo.Verb = Helper.Properties.Resources.openCMDRunAsResource;
            proc.Start();
        }
        private void openServicesButton_Click(object sender, RoutedEventArgs e)
        {
            // Starts the resource target through the shell with no error handling.
            System.Diagnostics.Process.Start(Helper.Properties.Resources.openServicesResource);
        }
        private void openSQLDirectoryButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens the resource path through the shell, so a folder path opens in the file
            // browser.
            System.Diagnostics.Process.Start(Helper.Properties.Resources.openSQLDirResource);
        }
        private void autoOpenSQLPortsButton_Click(object sender, RoutedEventArgs e)
        {
            // The success message appears whenever startProcess returns without throwing; an
            // exception leaves the handler before the message.
            ProcessStart.startProcess(Helper.Properties.Resources.openSQLPortsResource);
            MessageBox.Show("Порт 1433 и 80 са отворени успешно!", "Succesful!", MessageBoxButton.OK);



        }



        #endregion


        #region DatabaseOperation

        /// <summary>
        /// Backs up every non-system database into one chosen folder with a single server-side
        /// script.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            var folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();

            // Any dialog result other than Cancel proceeds, so the script can run with whatever
            // SelectedPath the dialog returned.
            if (folderBrowserDialog1.ShowDialog() != System.Windows.Forms.DialogResult.Cancel)
            {

                try
                {
                    con.server = server;
                    con.user = user;
                    con.password = password;
                    con.OpenConnection();

                    // The path is read by the SQL Server process, so the folder must exist and be
                    // writable for the service account, not just the current user. Each file is
                    // named `<folder>\<database>.BAK`, for example D:\Bk plus Sales gives
                    // D:\Bk\Sales.BAK. BACKUP without INIT appends to an existing file of that
                    // name. Names longer than 50 characters are cut by VARCHAR(50).
                    con.SqlQuery("DECLARE @name VARCHAR(50) -- database name  \r\n" +
                        "DECLARE @path VARCHAR(256) -- path for backup files  \r\n" +
                        "DECLARE @fileName VARCHAR(256) -- filename for backup  \r\n" +
                        "DECLARE @fileDate VARCHAR(20) -- used for file name\r\n" +
                        "\r\n" +
                        " \r\n" +
                        "-- specify database backup directory\r\n" +
                        "SET @path = '" + folderBrowserDialog1.SelectedPath + "\\'  \r\n" +
                        "\r\n" +
                        " \r\n" +
                        "-- specify filename format\r\n" +
                        "SELECT @fileDate = CONVERT(VARCHAR(20),GETDATE(),112) \r\n" +
                        "\r\n" +
                        " \r\n" +
                        "DECLARE db_cursor CURSOR FOR  \r\n" +
                        "SELECT name \r\n" +
                        "FROM master.dbo.sysdatabases \r\n" +
                        "WHERE name NOT IN ('master','model','msdb','tempdb')  -- exclude these databases\r\n" +
                        "\r\n" +
                        " \r\n" +
                        "OPEN db_cursor   \r\n" +
                        "FETCH NEXT FROM db_cursor INTO @name   \r\n" +
                        "\r\n" +
                        " \r\n" +
                        "WHILE @@FETCH_STATUS = 0   \r\n" +
                        "BEGIN   \r\n" +
                        "       SET @fileName = @path + @name + '.BAK'  \r\n" +
                        "       BACKUP DATABASE @name TO DISK = @fileName  \r\n" +
                        "\r\n" +
                        " \r\n" +
                        "       FETCH NEXT FROM db_cursor INTO @name   \r\n" +
                        "END   \r\n" +
                        "\r\n" +
                        " \r\n" +
                        "CLOSE db_cursor   \r\n" +
                        "DEALLOCATE db_cursor");
                    // QueryEx runs the script even though it returns no result set. Any server
                    // error, including one failed database, reaches the catch and shows its
                    // message.
                    con.QueryEx();


                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }

        }

        //execute query for selected databases
        private void executeExistingQueryButton_Click(object sender, RoutedEventArgs e)
        {

            // Two stored scripts need their resource parts sent as separate commands, so they get
            // their own branches. Every other script runs the text of queryForSaveTextBox as one
            // command.
            if (nameOfQueryForSaveTextBox.Text == "DeltaPro_spPartnerDebtsReport1")
            {

                try
                {
                    // ItemsSource is null until connectionButton_Click has filled the grid. The
                    // foreach then throws, and the catch shows the connect-first message.
                    var dataView = databaseDataGrid.ItemsSource as DataView;

                    // One exception anywhere in the loop ends it, so checked rows after a failing
                    // one are not processed.
                    foreach (DataRowView rowView in dataView)
                    {
                        // Only rows whose appended Checkbox value is true are processed; the
                        // others are skipped silently.
                        if (Convert.ToBoolean(rowView["Checkbox"]))
                        {
                            con.server = server;
                            con.user = user;
                            con.password = password;
                            con.OpenConnection();

                            // Only parts 1 and 3 carry the USE prefix. Parts 2 and 4 run on the
                            // same open connection, and a USE changes the session's database, so
                            // they inherit the database context the previous command set.
                            SqlCommand command1 = new SqlCommand(
                                @"USE " + rowView.Row[0].ToString() + " " + Helper.Properties.Resources.DeltaPro_spPartnerDebtsReport1, con.conn);
                            SqlCommand command2 = new SqlCommand(
                                Helper.Properties.Resources.DeltaPro_spPartnerDebtsReport2, con.conn);
                            SqlCommand command3 = new SqlCommand(
                                @"USE " + rowView.Row[0].ToString() + " " + Helper.Properties.Resources.DeltaPro_spPartnerDebtsReport3, con.conn);
                            SqlCommand command4 = new SqlCommand(
                                Helper.Properties.Resources.DeltaPro_spPartnerDebtsReport4, con.conn);

                            // The four commands run strictly in order, and each must succeed
                            // before the next starts.
                            command1.ExecuteNonQuery();
                            command2.ExecuteNonQuery();
                            command3.ExecuteNonQuery();
                            command4.ExecuteNonQuery();

                            // The connection is closed explicitly because these commands were
                            // built directly on con.conn rather than through con's own execution
                            // methods.
                            con.conn.Close();

                            // One confirmation per database, showing the name from Row[0] and the
                            // company from Row[1].
                            MessageBox.Show("Executed on " + rowView.Row[0].ToString() + "  \r\n    " + rowView.Row[1].ToString());
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Моля, първо натиснете бутон Свързване, изберете база и изберете заявка за изъплнение. \r\n                " + ex.Message);
                }
            }

            else if (nameOfQueryForSaveTextBox.Text == "TRZPro_change_collation1")
            {
                


                try
                {
                    var dataView = databaseDataGrid.ItemsSource as DataView;

                    foreach (DataRowView rowView in dataView)
                    {
                        if (Convert.ToBoolean(rowView["Checkbox"]))
                        {
                            con.server = server;
                            con.user = user;
                            con.password = password;
                            con.OpenConnection();

                            // The first part is prefixed with USE for the row's database; the
                            // following parts rely on that session context, as in the branch
                            // above.
                            SqlCommand command1 = new SqlCommand(
                                "USE " + rowView.Row[0].ToString() + " " + Helper.Properties.Resources.TRZPro_change_collation1 + " ", con.conn);
                            SqlCommand command2 = new SqlCommand(
                                Helper.Properties.Resources.TRZPro_change_collation2 + " ", con.conn);
                            SqlCommand command3 = new SqlCommand(
                                Helper.Properties.Resources.TRZPro_change_collation3 + " ", con.conn);
                            // After part four, the connection switches to master and sets the
                            // database back to multi-user, whatever user-access mode the earlier
                            // parts used.
                            SqlCommand command4 = new SqlCommand(
                                Helper.Properties.Resources.TRZPro_change_collation4 + " use master alter database " + rowView.Row[0].ToString() + " set multi_user", con.conn);

                            // The order matters: the final multi-user step runs only when the
                            // first three parts succeeded.
                            command1.ExecuteNonQuery();
                            command2.ExecuteNonQuery();
                            command3.ExecuteNonQuery();
                            command4.ExecuteNonQuery();

                            con.conn.Close();

                            MessageBox.Show("Executed on " + rowView.Row[0].ToString() + "  \r\n    " + rowView.Row[1].ToString());
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Моля, първо натиснете бутон Свързване, изберете база и изберете заявка за изъплнение. \r\n                " + ex.Message);
                }
            }
            
            else
            {

                try
                {
                    // Same null-grid behaviour as the branches above: without a loaded catalog the
                    // catch shows the connect-first message.
                    var dataView = databaseDataGrid.ItemsSource as DataView;

                    foreach (DataRowView rowView in dataView)
                    {
                        if (Convert.ToBoolean(rowView["Checkbox"]))
                        {
                            con.server = server;
                            con.user = user;
                            con.password = password;
                            con.OpenConnection();
                            // The edited box text is what runs, not the resource, so changes typed
                            // into the box take effect. The whole text is one command, so it must
                            // not contain GO separators, which are not T-SQL statements.
                            con.SqlQuery(@"USE " + rowView.Row[0].ToString() + " " + queryForSaveTextBox.Text);
                            // Reports each database separately, so a long checked list produces
                            // one message per database.
                            con.NonQueryEx();

                            MessageBox.Show("Executed on " + rowView.Row[0].ToString() + "  \r\n                    " + rowView.Row[1].ToString());
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Моля, първо натиснете бутон Свързване, изберете база и изберете заявка за изъплнение. \r\n                " + ex.Message);
                }

            }

        }

        private void dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void queryForSaveTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
        #endregion



        /// <summary>
        /// Lists .mdf files under a chosen folder that are not attached yet, paired with matching
        /// .ldf files, in dataGrid1 for atachButton_Click.
        /// </summary>
        private void loadForAtachButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.FolderBrowserDialog folderDlg = new System.Windows.Forms.FolderBrowserDialog();

                //get instance location
                con.server = server;
                con.user = user;
                con.password = password;
                con.OpenConnection();
                // Cuts physical_name just before 'master.mdf' to get the data folder; for example
                // 'C:\Data\master.mdf' gives 'C:\Data\'. LOWER makes the match case-insensitive.
                // The path comes from the server, so it is only meaningful as a local start folder
                // when the tool runs on that machine.
                con.SqlQuery(@"SELECT SUBSTRING(physical_name, 1, CHARINDEX(N'master.mdf', LOWER(physical_name)) - 1)
                  FROM master.sys.master_files
                  WHERE database_id = 1 AND file_id = 1");


                SqlDataReader dataReader = con.cmd.ExecuteReader();
                while (dataReader.Read())
                {
                    // Only the last row read would win, but this query returns a single row for
                    // master's primary data file.
                    folderDlg.SelectedPath = dataReader[0].ToString();
                }

                //select folder to show in datagrid
                folderDlg.ShowDialog();

                // Process all files in the directory
                string[] fileEntries = Directory.GetFiles(folderDlg.SelectedPath, "*.mdf", SearchOption.AllDirectories);
                // The dialog result is not checked, so Cancel still searches the preselected
                // folder. The names are taken without extension, for example ...\Sales.mdf gives
                // Sales; the query runs lazily at Except.
                var mdfNames = from fileName in fileEntries
                                         select Path.GetFileNameWithoutExtension(fileName);




                // This table first holds attached databases and is then emptied and reused as the
                // grid source. Its column order decides what atachButton_Click reads.
                DataTable dataTableSelectDatabases = new DataTable();

                con.server = server;
                con.user = user;
                con.password = password;
                con.OpenConnection();
                // Uses the connectionString field, so connectionButton_Click must have run. The
                // adapter opens and closes this connection itself during Fill.
                SqlConnection myConnection = new SqlConnection(connectionString);
                SqlCommand myCommand = new SqlCommand("SELECT name , filename  FROM master.dbo.sysdatabases", myConnection);
                SqlDataAdapter da2 = new SqlDataAdapter(myCommand);
                // sysdatabases returns columns name and filename for every attached database.
                da2.Fill(dataTableSelectDatabases);



                // The DataTable finds "Name" even though the query returns "name", because column
                // lookup falls back to a case-insensitive match.
                var attachedNames = dataTableSelectDatabases.AsEnumerable().Select(x => x.Field<string>("Name")).ToArray();



                // Except uses ordinal, case-sensitive comparison and drops duplicates. A file
                // "sales.mdf" is therefore listed even if "Sales" is attached, and two Sales.mdf
                // files in different subfolders yield one name.
                var noMatchingNames = mdfNames.Except(attachedNames).ToArray();

                // Clear removes rows but keeps the name and filename columns. The second column
                // now holds the .mdf directory and the added column holds the .ldf path.
                dataTableSelectDatabases.Clear();

                dataTableSelectDatabases.Columns.Add("ldfs", typeof(string));

                

                // Each unattached name produces one row per matching log file. A name with no .ldf
                // produces no row and cannot be attached from this grid.
                foreach (var mdfName in noMatchingNames)
                {
                    // The pattern matches any .ldf whose name starts with the database name. For
                    // example, "Sales*.ldf" matches both Sales_log.ldf and SalesOld_log.ldf,
                    // giving two rows.
                    string[] ldfFiles = Directory.GetFiles(folderDlg.SelectedPath, mdfName + "*.ldf", SearchOption.AllDirectories);
                    // Takes the folder of the first .mdf with that name; later duplicates in other
                    // folders are ignored.
                    string mdfDirectory = Path.GetDirectoryName(fileEntries.First(fileName => Path.GetFileNameWithoutExtension(fileName) == mdfName));
                    foreach (var ldfFile in ldfFiles)
                    {


                        // Row layout is (name, .mdf folder, .ldf full path), which
                        // atachButton_Click reads by position 0, 1 and 2.
                        dataTableSelectDatabases.Rows.Add(mdfName, mdfDirectory, ldfFile);
                    }
                }

                dataGrid1.ColumnWidth = 150;

                // Appended as the fourth column so positions 0 to 2 stay as atachButton_Click
                // expects.
                DataColumn checkedColumn = new DataColumn("Checkbox", typeof(bool));
                checkedColumn.DefaultValue = false;
                dataTableSelectDatabases.Columns.Add(checkedColumn);


                dataGrid1.ItemsSource = dataTableSelectDatabases.DefaultView;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Моля, първо натиснете бутон Свързвне.  \r\n" + ex.Message);
            }
        }

        /// <summary>
        /// Attaches each checked row of dataGrid1 with sp_attach_db. The grid is shared with the
        /// restore, shrink, collation and query views, so the button acts on whatever was loaded
        /// last.
        /// </summary>
        private void atachButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var dataView = dataGrid1.ItemsSource as DataView;

                foreach (DataRowView rowView in dataView)
                {
                    if (Convert.ToBoolean(rowView["Checkbox"]))
                    {
                        // Skips rows named MSDBData, which is the data file name of the msdb
                        // system database.
                        if (rowView.Row[0].ToString() != "MSDBData")
                        {
                            con.server = server;
                            con.user = user;
                            con.password = password;
                            con.OpenConnection();
                            // The values are passed as parameters, not spliced into the text, so
                            // quotes in paths do not break the call.
                            con.SqlQuery("sp_attach_db @name, @mdf, @ldf;");
                            con.cmd.Parameters.AddWithValue("@name", rowView.Row[0].ToString());
                            // Rebuilds the .mdf path from folder and name; for example D:\Data
                            // plus Sales gives D:\Data\Sales.mdf.
                            con.cmd.Parameters.AddWithValue("@mdf", rowView.Row[1].ToString() + "\\" + rowView.Row[0].ToString() + ".mdf");
                            con.cmd.Parameters.AddWithValue("@ldf", rowView.Row[2].ToString());
                            con.NonQueryEx();

                        }

                    }
                }


                // Shown after the loop even when no row was checked. Answering Yes runs the
                // catalog refresh and then a full reconnect.
                System.Windows.Forms.DialogResult result2 = System.Windows.Forms.MessageBox.Show("Всички избрани бази са прикачени! Желаете ли обновяване на DatabaseCatalog?", "Success!", System.Windows.Forms.MessageBoxButtons.YesNo);
                if (result2 == System.Windows.Forms.DialogResult.Yes)
                {
                    refreshDBCatalogButton_Click(this, null);
                }



            }


            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// Loads the resource query's rows into dataGrid1 and appends an unchecked Checkbox column
        /// for singleuserButton_Click.
        /// </summary>
        private void loadSingleUserButton_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                con.server = server;
                con.user = user;
                con.password = password;
                con.OpenConnection();
                DataColumn checkedColumn = new DataColumn("Checkbox", typeof(bool));
                checkedColumn.DefaultValue = false;

                con.SqlQuery(Helper.Properties.Resources.SelectSingleUserQuery);
                DataTable load = con.QueryEx();
                // The check column is added after QueryEx, so the query's own columns keep
                // positions 0 onward.
                load.Columns.Add(checkedColumn);

                dataGrid1.ItemsSource = load.DefaultView;




            }
            catch (Exception ex)
            {
                MessageBox.Show("\r\n" + ex.Message);
            }
        }

        /// <summary>
        /// Sets each checked database in dataGrid1 to MULTI_USER. The name is not bracketed, so it
        /// must be a plain identifier without spaces or special characters.
        /// </summary>
        private void singleuserButton_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                var dataView = dataGrid1.ItemsSource as DataView;

                foreach (DataRowView rowView in dataView)
                {
                    if (Convert.ToBoolean(rowView["Checkbox"]))
                    {
                        con.server = server;
                        con.user = user;
                        con.password = password;
                        con.OpenConnection();
                        // USE MASTER first keeps the connection out of the database whose access
                        // mode is being changed.
                        con.SqlQuery(" USE MASTER\r\n" +
                                     "ALTER DATABASE " + rowView.Row[0].ToString() + "\r\n" +
                                     "SET MULTI_USER");
                        con.NonQueryEx();
                    }
                }

                System.Windows.Forms.DialogResult result2 = System.Windows.Forms.MessageBox.Show("Всички избрани бази са MULTI_USER! Желаете ли обновяване на DatabaseCatalog?", "Success!", System.Windows.Forms.MessageBoxButtons.YesNo);
                if (result2 == System.Windows.Forms.DialogResult.Yes)
                {
                    refreshDBCatalogButton_Click(this, null);
                }


            }
            catch (Exception ex)
            {
                MessageBox.Show("Моля, първо натиснете бутон Свързване. \r\n" + ex.Message);
            }
        }

        /// <summary>
        /// Lists every .bak and .zip file under a chosen folder in dataGrid1 for
        /// restoreButton_Click.
        /// </summary>
        private void loadForRestoreButton_Click(object sender, RoutedEventArgs e)
        {
            //select folder
            System.Windows.Forms.FolderBrowserDialog folderDlg = new System.Windows.Forms.FolderBrowserDialog();
            System.Windows.Forms.DialogResult result = folderDlg.ShowDialog();

            // Cancel or a blank path leaves the grid unchanged.
            if (result != System.Windows.Forms.DialogResult.OK || string.IsNullOrWhiteSpace(folderDlg.SelectedPath))
            {
                return;

            }



            // A three-letter pattern such as "*.bak" also matches longer extensions that start
            // with those letters, for example ".bak1", following the documented Directory.GetFiles
            // behaviour.
            string[] files = Directory.GetFiles(folderDlg.SelectedPath, "*.bak", SearchOption.AllDirectories);
            string[] filesZip = Directory.GetFiles(folderDlg.SelectedPath, "*.zip", SearchOption.AllDirectories);

            
            // The extra braces below are only a scope. The three columns hold the name without
            // extension, the folder and the full file name.
            var table = new DataTable();
            {
                table.Columns.Add("File Name");
                table.Columns.Add("Path");
                table.Columns.Add("aaa");
                
            }

            for (int i = 0; i < files.Length; ++i)
            {
                FileInfo myFile = new FileInfo(files[i]);
                // For example D:\B\Sales.bak becomes ("Sales", "D:\B", "Sales.bak").
                // restoreButton_Click uses the third value to choose the branch and the first two
                // to rebuild the path.
                table.Rows.Add(Path.GetFileNameWithoutExtension(myFile.Name), myFile.DirectoryName, myFile.Name);
            }

            // Zip rows use the same layout, for example ("Set1", "D:\B", "Set1.zip").
            for (int i = 0; i < filesZip.Length; ++i)
            {
                FileInfo myFile = new FileInfo(filesZip[i]);
                table.Rows.Add(Path.GetFileNameWithoutExtension(myFile.Name), myFile.DirectoryName, myFile.Name);
            }


            //search checkbox
            DataColumn checkedColumn = new DataColumn("Checkbox", typeof(bool));
            // Appended as the fourth column so the file columns keep positions 0 to 2.
            checkedColumn.DefaultValue = false;
            table.Columns.Add(checkedColumn);


            //load
            dataGrid1.ItemsSource = table.DefaultView;

        }

        /// <summary>
        /// Restores each checked row: a .bak file directly, or every file extracted from a .zip.
        /// The database is always named after the backup file.
        /// </summary>
        private void restoreButton_Click(object sender, RoutedEventArgs e)
        {





            try
            {
                // Null if the grid has not been loaded; the catch then shows the connect-first
                // message.
                var dataView = dataGrid1.ItemsSource as DataView;


                foreach (DataRowView rowView in dataView)
                {
                    if (Convert.ToBoolean(rowView["Checkbox"]))
                    {
                        // The third column holds the full file name, which decides the branch.
                        String fileName = rowView.Row[2].ToString();

                            // The test is a case-insensitive substring check, so "x.bak.zip" also
                            // takes the .bak branch.
                            if (fileName.ToLower().Contains(".bak"))
                            {
                                con.server = server;
                                con.user = user;
                                con.password = password;
                                con.OpenConnection();
                                // The data folder comes from the SQLArg1 registry value, or
                                // SQLDataRoot plus \DATA\ when that value is absent. The script
                                // then kills sessions on the target, sets it single-user and drops
                                // any existing database of that name before restoring. A failing
                                // restore therefore leaves neither copy. The path variables are
                                // nvarchar(100), so longer paths are cut. A backup with more than
                                // one data or log file makes the Type='D' or Type='L' subquery
                                // return several rows, which raises an error.
                                con.SqlQuery("   USE MASTER\r\n" +
                        "declare @dir nvarchar(4000) \r\n" +
                        "\r\n" +
                        "exec master.dbo.xp_instance_regread N'HKEY_LOCAL_MACHINE',N'Software\\Microsoft\\MSSQLServer\\MSSQLServer',N'SQLArg1', @dir output, 'no_output' \r\n" +
                        "\r\n" +
                        "if @dir is null \r\n" +
                        "begin\r\n" +
                        "exec master.dbo.xp_instance_regread N'HKEY_LOCAL_MACHINE',N'Software\\Microsoft\\MSSQLServer\\Setup',N'SQLDataRoot', @dir output, 'no_output'\r\n" +
                        "select @dir = @dir + N'\\DATA\\'\r\n" +
                        "end\r\n" +
                        "\r\n" +
                        "declare @path nvarchar(100);\r\n" +
                        "set @path = @dir + @name;\r\n" +
                        "declare @path2 nvarchar(100);\r\n" +
                        "set @path2 = @dir + @name + '.mdf';\r\n" +
                        "declare @path3 nvarchar(100);\r\n" +
                        "set @path3 = @dir + @name + '_log.ldf';\r\n" +
                        @"                                                    Declare @dbname sysname

                                                    Set @dbname = @name
                                                    Declare @quotedDbname nvarchar(258) = QUOTENAME(@dbname)

                                                    Declare @spid int
                                                    Select @spid = min(spid) from master.dbo.sysprocesses
                                                    where dbid = db_id(@dbname)
                                                    While @spid Is Not Null
                                                    Begin
                                                            Execute ('Kill ' + @spid)
                                                            Select @spid = min(spid) from master.dbo.sysprocesses
                                                            where dbid = db_id(@dbname) and spid > @spid
                                                    End
                                                    IF EXISTS (SELECT 1 FROM master.dbo.sysdatabases WHERE name = ''+@dbname+'')
                                                    BEGIN
                                                        EXEC('ALTER DATABASE ' + @quotedDbname + '
                                                        SET SINGLE_USER WITH 
                                                        ROLLBACK IMMEDIATE')
                                                    END
                                                    IF EXISTS (SELECT 1 FROM master.dbo.sysdatabases WHERE name = @dbname)
                                                    BEGIN
                                                        EXEC('DROP DATABASE ' + @quotedDbname)
                                                    END
-------------------------------------------------------------------------------------
DECLARE @Path4 VARCHAR(1000)= @bakPath "
                        +  @"

DECLARE @Table TABLE
    (
      LogicalName VARCHAR(128) ,
      [PhysicalName] VARCHAR(128) ,
      [Type] VARCHAR ,
      [FileGroupName] VARCHAR(128) ,
      [Size] VARCHAR(128) ,
      [MaxSize] VARCHAR(128) ,
      [FileId] VARCHAR(128) ,
      [CreateLSN] VARCHAR(128) ,
      [DropLSN] VARCHAR(128) ,
      [UniqueId] VARCHAR(128) ,
      [ReadOnlyLSN] VARCHAR(128) ,
      [ReadWriteLSN] VARCHAR(128) ,
      [BackupSizeInBytes] VARCHAR(128) ,
      [SourceBlockSize] VARCHAR(128) ,
      [FileGroupId] VARCHAR(128) ,
      [LogGroupGUID] VARCHAR(128) ,
      [DifferentialBaseLSN] VARCHAR(128) ,
      [DifferentialBaseGUID] VARCHAR(128) ,
      [IsReadOnly] VARCHAR(128) ,
      [IsPresent] VARCHAR(128) ,
      [TDEThumbprint] VARCHAR(128)
    )

DECLARE @LogicalNameData VARCHAR(128) ,
    @LogicalNameLog VARCHAR(128)
INSERT  INTO @table
        EXEC sp_executesql N'
RESTORE FILELISTONLY 
   FROM DISK = @Path4
   ', N'@Path4 VARCHAR(1000)', @Path4
			SET @LogicalNameData=(SELECT LogicalName FROM @Table WHERE Type='D')
   SET @LogicalNameLog=(SELECT LogicalName FROM @Table WHERE Type='L')


-------------------------------------------------------------------------------------
                                                                            RESTORE DATABASE @dbname
                                                                            FROM DISK = @Path4
                                                                            WITH
                                                                            MOVE @LogicalNameData  TO  @path2,
                                                                            MOVE @LogicalNameLog TO @path3
,stats=10,replace
                                                    ");
                                // The database name equals the backup file name, for example
                                // Sales.bak restores into database Sales with files Sales.mdf and
                                // Sales_log.ldf.
                                con.cmd.Parameters.AddWithValue("@name", rowView.Row[0].ToString());
                                // Rebuilt with a lowercase ".bak"; on Windows a file named
                                // Sales.BAK is still found because names are case-insensitive.
                                con.cmd.Parameters.AddWithValue("@bakPath", rowView.Row[1].ToString() + "\\" + rowView.Row[0].ToString() + ".bak");
                                // One exception ends the outer loop, so checked rows after a
                                // failed restore are not processed.
                                con.NonQueryEx();


                            }

                           

                        else if (fileName.ToLower().Contains(".zip"))
                        {

                            // The archive path is rebuilt from the folder and full file name
                            // columns.
                            var zipPath = rowView.Row[1].ToString() + "\\"+ rowView.Row[2].ToString();
                            //open zip and get look inside 
                            using (var zipArchive = ZipFile.OpenRead(zipPath))
                            if (zipArchive.Entries != null && zipArchive.Entries.Count > 0)
                            {
                                // The entries are read without extracting; a .bak entry triggers a
                                // full extraction below.
                                foreach (ZipArchiveEntry entry in zipArchive.Entries)
                                {
                                    // The whole archive is extracted once per .bak entry. With two
                                    // .bak entries the restore pass runs twice, and the second
                                    // pass restores the same databases again.
                                    if(entry.FullName.Contains(".bak"))
                                    {
                                        // This overload throws if a file of the same name already
                                        // exists in the folder. Leftovers from an interrupted run
                                        // therefore stop the restore and reach the outer catch.
                                        ZipFile.ExtractToDirectory(zipPath, ArchiveFolder);
                                        DirectoryInfo archiveDir = new DirectoryInfo(ArchiveFolder);
                                        // Only top-level files are listed; files in subfolders of
                                        // the archive are neither restored nor deleted.
                                        System.IO.FileInfo[] archiveFiles = archiveDir.GetFiles();
                                        for (int i = 0; i < archiveFiles.Length; i++)
                                        {
                                            System.IO.FileInfo archiveFile = archiveFiles[i];
                                            // Only ".bak" and ".BAK" match; a mixed-case extension
                                            // such as ".Bak" is skipped.
                                            if (archiveFile.Extension == ".bak" || archiveFile.Extension == ".BAK")
                                            {
                                                // Every top-level file is restored, not only .bak
                                                // files. A non-backup file in the zip becomes a
                                                // restore attempt that fails and shows its message
                                                // through the inner catch.
                                                foreach (FileInfo file in archiveDir.GetFiles())
                                                {
                                                    try
                                                    {



                                                        // The database name is the extracted file name
                                                        // without extension.
                                                        string databaseName = System.IO.Path.GetFileNameWithoutExtension(file.Name);
                                                        con.server = server;
                                                        con.user = user;
                                                        con.password = password;
                                                        con.OpenConnection();
                                                        // Same data-folder, drop-and-replace and file-list
                                                        // logic as the .bak branch above, with the same
                                                        // truncation and single-file limits.
                                                        con.SqlQuery("  USE MASTER\r\n" +
                        "declare @dir nvarchar(4000) \r\n" +
                        "\r\n" +
                        "exec master.dbo.xp_instance_regread N'HKEY_LOCAL_MACHINE',N'Software\\Microsoft\\MSSQLServer\\MSSQLServer',N'SQLArg1', @dir output, 'no_output' \r\n" +
                        "\r\n" +
                        "if @dir is null \r\n" +
                        "begin\r\n" +
                        "exec master.dbo.xp_instance_regread N'HKEY_LOCAL_MACHINE',N'Software\\Microsoft\\MSSQLServer\\Setup',N'SQLDataRoot', @dir output, 'no_output'\r\n" +
                        "select @dir = @dir + N'\\DATA\\'\r\n" +
                        "end\r\n" +
                        "\r\n" +
                        "declare @path nvarchar(100);\r\n" +
                        "set @path = @dir + @name;\r\n" +
                        "declare @path2 nvarchar(100);\r\n" +
                        "set @path2 = @dir + @name + '.mdf';\r\n" +
                        "declare @path3 nvarchar(100);\r\n" +
                        "set @path3 = @dir + @name + '_log.ldf';\r\n" +
                                                    @"                                                    Declare @dbname sysname

                                                    Set @dbname = @name
                                                    Declare @quotedDbname nvarchar(258) = QUOTENAME(@dbname)

                                                    Declare @spid int
                                                    Select @spid = min(spid) from master.dbo.sysprocesses
                                                    where dbid = db_id(@dbname)
                                                    While @spid Is Not Null
                                                    Begin
                                                            Execute ('Kill ' + @spid)
                                                            Select @spid = min(spid) from master.dbo.sysprocesses
                                                            where dbid = db_id(@dbname) and spid > @spid
                                                    End
                                                     IF EXISTS (SELECT 1 FROM master.dbo.sysdatabases WHERE name = ''+@dbname+'')
                                                    BEGIN
                                                        EXEC('ALTER DATABASE ' + @quotedDbname + '
                                                        SET SINGLE_USER WITH 
                                                        ROLLBACK IMMEDIATE')
                                                    END
                                                    IF EXISTS (SELECT 1 FROM master.dbo.sysdatabases WHERE name = @dbname)
                                                    BEGIN
                                                        EXEC('DROP DATABASE ' + @quotedDbname)
                                                    END
                                                    -------------------------------------------------------------------------------------
                                                    DECLARE @Path4 VARCHAR(1000)= @bakPath" +
                                                          @"

                                                    DECLARE @Table TABLE
                                                        (
                                                          LogicalName VARCHAR(128) ,
                                                          [PhysicalName] VARCHAR(128) ,
                                                          [Type] VARCHAR ,
                                                          [FileGroupName] VARCHAR(128) ,
                                                          [Size] VARCHAR(128) ,
                                                          [MaxSize] VARCHAR(128) ,
                                                          [FileId] VARCHAR(128) ,
                                                          [CreateLSN] VARCHAR(128) ,
                                                          [DropLSN] VARCHAR(128) ,
                                                          [UniqueId] VARCHAR(128) ,
                                                          [ReadOnlyLSN] VARCHAR(128) ,
                                                          [ReadWriteLSN] VARCHAR(128) ,
                                                          [BackupSizeInBytes] VARCHAR(128) ,
                                                          [SourceBlockSize] VARCHAR(128) ,
                                                          [FileGroupId] VARCHAR(128) ,
                                                          [LogGroupGUID] VARCHAR(128) ,
                                                          [DifferentialBaseLSN] VARCHAR(128) ,
                                                          [DifferentialBaseGUID] VARCHAR(128) ,
                                                          [IsReadOnly] VARCHAR(128) ,
                                                          [IsPresent] VARCHAR(128) ,
                                                          [TDEThumbprint] VARCHAR(128)
                                                        )

                                                    DECLARE @LogicalNameData VARCHAR(128) ,
                                                        @LogicalNameLog VARCHAR(128)
                                                    INSERT  INTO @table
                                                            EXEC sp_executesql N'
                                                    RESTORE FILELISTONLY 
                                                       FROM DISK = @Path4
                                                       ', N'@Path4 VARCHAR(1000)', @Path4
			                                                    SET @LogicalNameData=(SELECT LogicalName FROM @Table WHERE Type='D')
                                                       SET @LogicalNameLog=(SELECT LogicalName FROM @Table WHERE Type='L')


                                                    -------------------------------------------------------------------------------------

                                                                            RESTORE DATABASE @dbname
                                                                            FROM DISK = @Path4
                                                                            WITH
                                                                            MOVE @LogicalNameData TO  @path2,
                                                                            MOVE @LogicalNameLog TO @path3
,stats=10,replace");
                                                        con.cmd.Parameters.AddWithValue("@name", databaseName);
                                                        // Points the restore at the extracted copy in
                                                        // ArchiveFolder, which the server process must be
                                                        // able to read.
                                                        con.cmd.Parameters.AddWithValue("@bakPath", ArchiveFolder + databaseName + ".bak");
                                                        // The inner try keeps one failed file from stopping
                                                        // the restores of the other extracted files.
                                                        con.NonQueryEx();


                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        // Reports the failed file and moves on to the next
                                                        // one.
                                                        System.Windows.MessageBox.Show(ex.Message);
                                                    }
                                                }

                                                // Clears the folder so the next extraction does not
                                                // fail on existing files.
                                                foreach (FileInfo file in archiveDir.GetFiles())
                                                {

                                               
                                               
                                                        // Deletes each top-level file, successfully restored
                                                        // or not.
                                                        File.Delete(file.FullName);

                                                   
                                                }
                                            }

                                        }
                                    }
                                }
                            }

                        }

                    }


                }
                // Shown after the loop even if nothing was checked or every restore failed inside
                // the inner catch.
                System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show("Всички избрани бази са възстановени! Желаете ли обновяване на DatabaseCatalog?", "Success!", System.Windows.Forms.MessageBoxButtons.YesNo);
                if (result == System.Windows.Forms.DialogResult.Yes)
                {
                    refreshDBCatalogButton_Click(this, null);
                }

            }

            


            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Моля, първо натиснете бутон Свързване. \r\n" + ex.Message);
            }
        }

        /// <summary>
        /// Backs up each checked database from the catalog grid into
        /// `&lt;folder&gt;\&lt;database&gt;.bak`.
        /// </summary>
        private void archiveSelectedButton_Click(object sender, RoutedEventArgs e)
        {
            var folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            // The extra braces below only form a scope; the work runs when the dialog returns OK.
            System.Windows.Forms.DialogResult result = folderBrowserDialog1.ShowDialog();
            {
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    try
                    {
                        var dataView = databaseDataGrid.ItemsSource as DataView;


                        foreach (DataRowView rowView in dataView)
                        {
                            if (Convert.ToBoolean(rowView["Checkbox"]))
                            {



                                con.server = server;
                                con.user = user;
                                con.password = password;
                                con.OpenConnection();
                                // The folder path sits inside a quoted literal, so it must not
                                // contain a single quote. BACKUP without INIT appends to an
                                // existing file of the same name.
                                con.SqlQuery("USE MASTER BACKUP DATABASE " + rowView.Row[0].ToString() + " TO DISK = '" + folderBrowserDialog1.SelectedPath + "\\" + rowView.Row[0].ToString() + ".bak' ");
                                con.NonQueryEx();
                            }
                        }

                       

                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Моля, първо натиснете бутон Свързване. \r\n"  + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Drops each checked database from the catalog grid without a confirmation prompt; only
        /// the refresh question follows.
        /// </summary>
        private void deleteSelectedButton_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                var dataView = databaseDataGrid.ItemsSource as DataView;


                foreach (DataRowView rowView in dataView)
                {
                    if (Convert.ToBoolean(rowView["Checkbox"]))
                    {

                        con.server = server;
                        con.user = user;
                        con.password = password;
                        con.OpenConnection();
                        // SINGLE_USER WITH ROLLBACK IMMEDIATE rolls back and disconnects other
                        // sessions, so the DROP is not blocked by open connections.
                        con.SqlQuery("USE MASTER USE master;\r\n\r\nALTER DATABASE " + rowView.Row[0].ToString() +" SET SINGLE_USER WITH ROLLBACK IMMEDIATE;\r\n DROP DATABASE "+ rowView.Row[0].ToString());
                        con.NonQueryEx();
                    }
                }

                System.Windows.Forms.DialogResult result2 = System.Windows.Forms.MessageBox.Show("Всички избрани бази са изтрити! Желаете ли обновяване на DatabaseCatalog?", "Success!", System.Windows.Forms.MessageBoxButtons.YesNo);
                if (result2 == System.Windows.Forms.DialogResult.Yes)
                {
                    refreshDBCatalogButton_Click(this, null);
                }



            }
            catch (Exception ex)
            {
                MessageBox.Show("Моля, първо натиснете бутон Свързване. \r\n"  + ex.Message);
            }
        }

        /// <summary>
        /// Runs the catalog refresh script and then reconnects, which reloads every list the
        /// connect handler fills.
        /// </summary>
        private void refreshDBCatalogButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                con.server = server;
                con.user = user;
                con.password = password;
                con.OpenConnection();
                // The RefreshDBCatalog resource is run with NonQueryEx, so any rows it returns are
                // ignored.
                con.SqlQuery(Helper.Properties.Resources.RefreshDBCatalog);

                con.NonQueryEx();
                // A full reconnect; it also appends the database and collation lists again.
                connectionButton_Click(this, null);





            }
            catch (Exception ex)
            {
                MessageBox.Show("Няма създаден TelbebexDatabaseCatalog. \r\n" + ex.Message);
            }

        }

        /// <summary>
        /// Runs the ad-hoc query against the database chosen in the combo and shows the first
        /// result set in dataGrid1.
        /// </summary>
        private void executeWritenQueryButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                con.server = server;
                con.user = user;
                con.password = password;
                DataTable table = new DataTable();

                con.OpenConnection();
                // The database name is put after "use" without brackets, so it must be a plain
                // identifier.
                SqlCommand command = new SqlCommand("use " + databaseForQueryComboBox.Text + " " + queryTextBox.Text, con.conn);
                // Removes lines that hold only "go", in any case and with surrounding whitespace.
                // For example "select 1\nGO\nselect 2" becomes two statements in one batch.
                // Statements that must start a batch, such as CREATE PROCEDURE, therefore fail
                // after merging.
                command.CommandText = System.Text.RegularExpressions.Regex.Replace(command.CommandText, @"^\s*go\s*$", "", System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                SqlDataAdapter da = new SqlDataAdapter(command);

                // Fill loads only the first result set into the table; later result sets are not
                // shown.
                da.Fill(table);


                dataGrid1.AutoGenerateColumns = true;
                dataGrid1.ItemsSource = table.DefaultView;



                con.conn.Close();
                MessageBox.Show("Заявката е изпълнена.");



            }
            catch (Exception ex)
            {
                MessageBox.Show("Въведете заявка вляво от бутона. \r\n"  + ex.Message);
            }
        }

        private void queryTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        /// <summary>
        /// Loads the catalog into dataGrid1 with an unchecked Checkbox column for
        /// shrinkButton_Click.
        /// </summary>
        private void loadForShringLogButton_Click(object sender, RoutedEventArgs e)
        {
            //load database

            try
            {
                con.server = server;
                con.user = user;
                con.password = password;
                con.OpenConnection();
                con.SqlQuery(Helper.Properties.Resources.databaseCatalogResource);


                DataTable table = con.QueryEx();

                DataColumn checkedColumn = new DataColumn("Checkbox", typeof(bool));
                checkedColumn.DefaultValue = false;
                table.Columns.Add(checkedColumn);

                dataGrid1.ItemsSource = table.DefaultView;


            }
            catch (Exception ex)
            {
                MessageBox.Show("Моля, първо натиснете бутон Свързване \r\n" + ex.Message);
            }

        }

        /// <summary>
        /// For each checked database: set single user without ROLLBACK, so it waits for other
        /// sessions. Then it switches to SIMPLE recovery, shrinks the log, returns to FULL recovery
        /// and sets multi-user.
        /// </summary>
        private void shrinkButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var dataView = dataGrid1.ItemsSource as DataView;


                foreach (DataRowView rowView in dataView)
                {
                    if (Convert.ToBoolean(rowView["Checkbox"]))
                    {



                        con.server = server;
                        con.user = user;
                        con.password = password;
                        con.OpenConnection();
                        // DBCC targets the logical log name `<database>_log` with a 1 MB target.
                        // If the log has another logical name, DBCC fails and the catch leaves the
                        // database in the single-user and simple-recovery state set before it.
                        con.SqlQuery("use [" + rowView.Row[0].ToString() +@"]
                                ALTER DATABASE [" + rowView.Row[0].ToString()+ @"] SET SINGLE_USER 
                                ALTER DATABASE [" + rowView.Row[0].ToString()+ @"] 
                                SET RECOVERY SIMPLE;
                                DBCC SHRINKFILE (" + rowView.Row[0].ToString() + @"_log,1)
                                ALTER DATABASE [" + rowView.Row[0].ToString()+@"]
                                SET RECOVERY FULL;
                                ALTER DATABASE [" + rowView.Row[0].ToString() +"] SET MULTI_USER");
                        con.NonQueryEx();

                        MessageBox.Show("Лог файла е шринкнът.");



                    }
                }

                
               
            }
            catch (Exception ex)
            {
                MessageBox.Show("Моля, първо натиснете бутон Свързване.  \r\n"  + ex.Message);
            }

        }

        // the script that changes the collation of one database; it writes the second-stage script into FileDir
        private string CollationQuery(string DBName, string FileDir , string CollationName)
        {


            // The returned text holds many GO-separated batches, so it needs a GO-aware runner
            // such as SMO. It creates usp_OLEWriteFile, which writes through sp_OA procedures, so
            // those must be enabled on the server. The script appends to `FileDir + DBName +
            // ".sql"` a USE line, ALTER COLUMN ... COLLATE statements for every char and text
            // column not already in the target collation, then the re-creation of key and unique
            // constraints, foreign keys, indexes, modules and check constraints. It then drops
            // those objects and changes the database collation. DBName must not contain ']' or a
            // quote.
            return @"Use [" + DBName + @"]
--0. Create proc 
          /****** Object:  StoredProcedure [dbo].[usp_OLEWriteFile]    Script Date: 28.03.2016 15:47:24 ******/ 
         IF object_id('usp_OLEWriteFile') IS NOT NULL 
         EXEC ('DROP PROCEDURE [dbo].[usp_OLEWriteFile]') 
         GO 
         /****** Object:  StoredProcedure [dbo].[usp_OLEWriteFile]    Script Date: 28.03.2016 15:47:24 ******/ 
         SET ANSI_NULLS ON 
         GO
         SET QUOTED_IDENTIFIER ON 
         GO
         --Usage 
         --DECLARE @destinationpath NVARCHAR(1000)  
         --DECLARE @destinationfilename NVARCHAR(1000)  
         --SET @destinationpath = N'C:\SQL Scripts'   
         --SET @destinationfilename = @destinationpath + '' + N'filename.txt'  
         --exec utils.usp_OLEwritefile  @FileName =@destinationfilename  
         --, @TextData ='blah! blah! blah!'  
        --, @FileAction = 'APPEND' -- CREATENEW or APPEND (to allow appends if the file exists, both options create the file if it doesn't).  
         Create PROCEDURE [dbo].[usp_OLEWriteFile] (@FileName varchar(1000), @TextData NVARCHAR(MAX),@FileAction VARCHAR(12)) AS  
         BEGIN  
         DECLARE @OLEfilesytemobject INT  
         DECLARE @OLEResult INT  
         DECLARE @FileID INT  
         EXECUTE @OLEResult =   
         sp_OACreate 'Scripting.FileSystemObject', @OLEfilesytemobject OUT  
         IF @OLEResult <> 0   
         PRINT 'Error: Scripting.FileSystemObject'  
         -- check if file exists  
         EXEC sp_OAMethod @OLEfilesytemobject, 'FileExists', @OLEresult OUT, @FileName   
         -- if file esists  
         IF (@OLEresult=1 AND @FileAction = 'APPEND') OR (@OLEresult=0)   
         BEGIN     
         IF (@FileAction = 'CREATENEW')  
         PRINT 'New file specified, creating...'  
         IF (@OLEresult=1 AND @FileAction = 'APPEND')   
         PRINT 'File exists, appending...'  
         IF (@OLEresult=0 AND @FileAction = 'APPEND')   
         PRINT 'File doesnt exist, creating...'     
         -- open file  
         EXECUTE @OLEResult = sp_OAMethod @OLEfilesytemobject, 'OpenTextFile', @FileID OUT,  
         @FileName, 8, 1  
         IF @OLEResult <>0 PRINT 'Error: OpenTextFile'  
         -- write Text1 to the file  
         EXECUTE @OLEResult = sp_OAMethod @FileID, 'WriteLine', Null, @TextData  
         IF @OLEResult <> 0   
         PRINT 'Error : WriteLine'  
         ELSE  
         PRINT 'Success'   
         END  
         IF (@OLEresult=1 AND @FileAction = 'CREATENEW')  
         PRINT 'File Exists, specify APPEND if this is the desired action'  
         EXECUTE @OLEResult = sp_OADestroy @FileID  
         EXECUTE @OLEResult = sp_OADestroy @OLEfilesytemobject  
         END  
         GO
         Declare @dbuse nvarchar(max)
         set @dbuse = 'USE [" + DBName + @"]' + char(10) + 'GO' +char(10) 
  exec dbo.usp_OLEWriteFile  @FileName = N'" + FileDir + DBName + @".sql', @TextData = @dbuse , @FileAction = 'APPEND'
 --1. START Generate Change Column Collation 
 SET TRANSACTION ISOLATION LEVEL SERIALIZABLE
 GO
 Begin transaction
 Declare @dbName as varchar(max)
 Declare @myCommand as varchar(max)
 Declare @fnName as varchar(max)
 DECLARE @destinationpath NVARCHAR(1000)  
 DECLARE @destinationfilename NVARCHAR(1000)  
 declare @toCollation sysname 
 set @dbName = '" + DBName + @".sql'
 SET @destinationpath = N'" + FileDir + @"' 
 SET @destinationfilename = @destinationpath + '' + @dbName 
 SET @toCollation = '" + CollationName + @"' -- Database default collate
 DECLARE myCommands CURSOR FOR  
 SELECT 'ALTER TABLE ' + QUOTENAME(INFORMATION_SCHEMA.COLUMNS.TABLE_NAME) +
 ' ALTER COLUMN ' + QUOTENAME(COLUMN_NAME) + ' ' + DATA_TYPE +
 CASE WHEN CHARACTER_MAXIMUM_LENGTH = -1 then '(max)'
 WHEN DATA_TYPE in ('text','ntext') then ''
 WHEN CHARACTER_MAXIMUM_LENGTH IS NOT NULL 
 THEN '('+(CONVERT(VARCHAR,CHARACTER_MAXIMUM_LENGTH)+')' )
 ELSE isnull(CONVERT(VARCHAR,CHARACTER_MAXIMUM_LENGTH),' ') END
 +' COLLATE ' + @toCollation + ' ' + CASE IS_NULLABLE
 WHEN 'YES' THEN 'NULL'
 WHEN 'NO' THEN 'NOT NULL' 
 END + ';'
 FROM INFORMATION_SCHEMA.COLUMNS INNER JOIN INFORMATION_SCHEMA.TABLES
 ON INFORMATION_SCHEMA.COLUMNS.TABLE_NAME = INFORMATION_SCHEMA.TABLES.TABLE_NAME
 AND INFORMATION_SCHEMA.COLUMNS.TABLE_SCHEMA = INFORMATION_SCHEMA.TABLES.TABLE_SCHEMA
 WHERE DATA_TYPE IN ('varchar' ,'char','nvarchar','nchar','text','ntext')
 AND TABLE_TYPE = 'BASE TABLE'
 and COLLATION_NAME <> @toCollation ;
     OPEN myCommands
     FETCH NEXT FROM myCommands INTO @myCommand
    WHILE @@FETCH_STATUS = 0
     BEGIN				
         exec dbo.usp_OLEWriteFile  @FileName = @destinationfilename, @TextData = @myCommand , @FileAction = 'APPEND'
     FETCH NEXT FROM myCommands INTO @myCommand
     END
 CLOSE myCommands
 DEALLOCATE myCommands
 commit TRANSACTION;
 GO
 --1. END
 --2. Start Generate_Primary_Key_Contraints
 SET TRANSACTION ISOLATION LEVEL SERIALIZABLE
 GO
 Begin transaction
         Declare @dbName as varchar(max)
         Declare @myCommand as varchar(max)
         Declare @fnName as varchar(max)
         DECLARE @destinationpath NVARCHAR(1000)  
         DECLARE @destinationfilename NVARCHAR(1000)  
         declare @toCollation sysname 
         set @dbName = '" + DBName + @".sql'
         SET @destinationpath = N'" + FileDir + @"' 
         SET @destinationfilename = @destinationpath + '' + @dbName 
         SET @toCollation = '" + CollationName + @"' -- Database default collate
         --- SCRIPT TO GENERATE THE CREATION SCRIPT OF ALL PK AND UNIQUE CONSTRAINTS.
        declare @SchemaName varchar(100)
        declare @TableName varchar(256)
        declare @IndexName varchar(256)
        declare @ColumnName varchar(100)
        declare @is_unique_constraint varchar(100)
        declare @IndexTypeDesc varchar(100)
        declare @FileGroupName varchar(100)
        declare @is_disabled varchar(100)
        declare @IndexOptions varchar(max)
        declare @IndexColumnId int
        declare @IsDescendingKey int 
        declare @IsIncludedColumn int
        declare @TSQLScripCreationIndex varchar(max)
        declare @TSQLScripDisableIndex varchar(max)
        declare @is_primary_key varchar(100)
        declare CursorIndex cursor for
         select schema_name(t.schema_id) [schema_name], t.name, ix.name,
         case when ix.is_unique_constraint = 1 then ' UNIQUE ' else '' END 
            ,case when ix.is_primary_key = 1 then ' PRIMARY KEY ' else '' END 
         , ix.type_desc,
          case when ix.is_padded=1 then 'PAD_INDEX = ON, ' else 'PAD_INDEX = OFF, ' end
         + case when ix.allow_page_locks=1 then 'ALLOW_PAGE_LOCKS = ON, ' else 'ALLOW_PAGE_LOCKS = OFF, ' end
         + case when ix.allow_row_locks=1 then  'ALLOW_ROW_LOCKS = ON, ' else 'ALLOW_ROW_LOCKS = OFF, ' end
         + case when INDEXPROPERTY(t.object_id, ix.name, 'IsStatistics') = 1 then 'STATISTICS_NORECOMPUTE = ON, ' else 'STATISTICS_NORECOMPUTE = OFF, ' end
         + case when ix.ignore_dup_key=1 then 'IGNORE_DUP_KEY = ON, ' else 'IGNORE_DUP_KEY = OFF, ' end
           + 'SORT_IN_TEMPDB = OFF, FILLFACTOR =' + CAST(case when ix.fill_factor =0  then 1 else 2 end  AS VARCHAR(3)) AS IndexOptions
         , FILEGROUP_NAME(ix.data_space_id) FileGroupName
         from sys.tables t 
         inner join sys.indexes ix on t.object_id=ix.object_id
         where ix.type>0 and  (ix.is_primary_key=1 or ix.is_unique_constraint=1) --and schema_name(tb.schema_id)= @SchemaName and tb.name=@TableName
         and t.is_ms_shipped=0 and t.name<>'sysdiagrams'
         order by schema_name(t.schema_id), t.name, ix.name
        open CursorIndex
        fetch next from CursorIndex into  @SchemaName, @TableName, @IndexName, @is_unique_constraint, @is_primary_key, @IndexTypeDesc, @IndexOptions, @FileGroupName
        while (@@fetch_status=0)
        begin
         declare @IndexColumns varchar(max)
         declare @IncludedColumns varchar(max)
         set @IndexColumns=''
         set @IncludedColumns=''
         declare CursorIndexColumn cursor for 
         select col.name, ixc.is_descending_key, ixc.is_included_column
         from sys.tables tb 
         inner join sys.indexes ix on tb.object_id=ix.object_id
         inner join sys.index_columns ixc on ix.object_id=ixc.object_id and ix.index_id= ixc.index_id
         inner join sys.columns col on ixc.object_id =col.object_id  and ixc.column_id=col.column_id
         where ix.type>0 and (ix.is_primary_key=1 or ix.is_unique_constraint=1)
         and schema_name(tb.schema_id)=@SchemaName and tb.name=@TableName and ix.name=@IndexName
         order by ixc.index_column_id
         open CursorIndexColumn 
         fetch next from CursorIndexColumn into  @ColumnName, @IsDescendingKey, @IsIncludedColumn
         while (@@fetch_status=0)
         begin
          if @IsIncludedColumn=0 
            set @IndexColumns=@IndexColumns + @ColumnName  + case when @IsDescendingKey=1  then ' DESC, ' else  ' ASC, ' end
          else 
           set @IncludedColumns=@IncludedColumns  + @ColumnName  +', ' 
          fetch next from CursorIndexColumn into @ColumnName, @IsDescendingKey, @IsIncludedColumn
         end
         close CursorIndexColumn
          deallocate CursorIndexColumn
         set @IndexColumns = substring(@IndexColumns, 1, len(@IndexColumns)-1)
         set @IncludedColumns = case when len(@IncludedColumns) >0 then substring(@IncludedColumns, 1, len(@IncludedColumns)-1) else '' end
        --  print @IndexColumns
        --  print @IncludedColumns
        set @TSQLScripCreationIndex =''
        set @TSQLScripDisableIndex =''
        set  @TSQLScripCreationIndex='ALTER TABLE '+  QUOTENAME(@SchemaName) +'.'+ QUOTENAME(@TableName)+ ' ADD CONSTRAINT ' +  QUOTENAME(@IndexName) + @is_unique_constraint + @is_primary_key + +@IndexTypeDesc +  '('+@IndexColumns+') '+ 
         case when len(@IncludedColumns)>0 then CHAR(13) +'INCLUDE (' + @IncludedColumns+ ')' else '' end + CHAR(13)+'WITH (' + @IndexOptions+ ') ON ' + QUOTENAME(@FileGroupName) + ';' + char(10) + 'GO' + char(10)
        --print @TSQLScripCreationIndex 
        --print @TSQLScripDisableIndex
        set  @TSQLScripCreationIndex += + CHAR(13) +' ' + isnull(@TSQLScripDisableIndex,' ')
        -- Inset the satement in the sql file 
        exec dbo.usp_OLEWriteFile  @FileName = @destinationfilename, @TextData= @TSQLScripCreationIndex , @FileAction = 'APPEND' 
        fetch next from CursorIndex into  @SchemaName, @TableName, @IndexName, @is_unique_constraint, @is_primary_key, @IndexTypeDesc, @IndexOptions, @FileGroupName
        end
        close CursorIndex
        deallocate CursorIndex
        commit TRANSACTION;
        GO
--2. End
--3 Start .Generate ALL FOREIGN KEY CONSTRAINTS
SET TRANSACTION ISOLATION LEVEL SERIALIZABLE
GO
Begin transaction
Declare @dbName as varchar(max)
        Declare @myCommand as varchar(max)
        Declare @fnName as varchar(max)
        DECLARE @destinationpath NVARCHAR(1000)  
        DECLARE @destinationfilename NVARCHAR(1000)  
        declare @toCollation sysname 
        set @dbName = '" + DBName + @".sql'
        SET @destinationpath = N'" + FileDir + @"' 
        SET @destinationfilename = @destinationpath + '' + @dbName 
        SET @toCollation = '" + CollationName + @"' -- Database default collate
        --- SCRIPT TO GENERATE THE CREATION SCRIPT OF ALL FOREIGN KEY CONSTRAINTS
        declare @ForeignKeyID int
        declare @ForeignKeyName varchar(4000)
        declare @ParentTableName varchar(4000)
        declare @ParentColumn varchar(4000)
        declare @ReferencedTable varchar(4000)
        declare @ReferencedColumn varchar(4000)
        declare @StrParentColumn varchar(max)
        declare @StrReferencedColumn varchar(max)
        declare @ParentTableSchema varchar(4000)
        declare @ReferencedTableSchema varchar(4000)
        declare @TSQLCreationFK varchar(max)
        --Written by Sam Sample www.sample-author.example
        declare CursorFK cursor for select object_id--, name, object_name( parent_object_id) 
        from sys.foreign_keys
        open CursorFK
        fetch next from CursorFK into @ForeignKeyID
        while (@@FETCH_STATUS=0)
        begin
         set @StrParentColumn=''
         set @StrReferencedColumn=''
         declare CursorFKDetails cursor for
          select  fk.name ForeignKeyName, schema_name(t1.schema_id) ParentTableSchema,
          object_name(fkc.parent_object_id) ParentTable, c1.name ParentColumn,schema_name(t2.schema_id) ReferencedTableSchema,
           object_name(fkc.referenced_object_id) ReferencedTable,c2.name ReferencedColumn
          from --sys.tables t inner join 
          sys.foreign_keys fk 
          inner join sys.foreign_key_columns fkc on fk.object_id=fkc.constraint_object_id
          inner join sys.columns c1 on c1.object_id=fkc.parent_object_id and c1.column_id=fkc.parent_column_id 
          inner join sys.columns c2 on c2.object_id=fkc.referenced_object_id and c2.column_id=fkc.referenced_column_id 
          inner join sys.tables t1 on t1.object_id=fkc.parent_object_id 
          inner join sys.tables t2 on t2.object_id=fkc.referenced_object_id 
          where fk.object_id=@ForeignKeyID
         open CursorFKDetails
         fetch next from CursorFKDetails into  @ForeignKeyName, @ParentTableSchema, @ParentTableName, @ParentColumn, @ReferencedTableSchema, @ReferencedTable, @ReferencedColumn
         while (@@FETCH_STATUS=0)
         begin    
          set @StrParentColumn=@StrParentColumn + ', ' + quotename(@ParentColumn)
          set @StrReferencedColumn=@StrReferencedColumn + ', ' + quotename(@ReferencedColumn)
             fetch next from CursorFKDetails into  @ForeignKeyName, @ParentTableSchema, @ParentTableName, @ParentColumn, @ReferencedTableSchema, @ReferencedTable, @ReferencedColumn
         end
         close CursorFKDetails
         deallocate CursorFKDetails
         set @StrParentColumn=substring(@StrParentColumn,2,len(@StrParentColumn)-1)
         set @StrReferencedColumn=substring(@StrReferencedColumn,2,len(@StrReferencedColumn)-1)
         set @TSQLCreationFK='ALTER TABLE '+quotename(@ParentTableSchema)+'.'+quotename(@ParentTableName)+' WITH CHECK ADD CONSTRAINT '+quotename(@ForeignKeyName)
         + ' FOREIGN KEY('+ltrim(@StrParentColumn)+') '+ char(10) +'REFERENCES '+quotename(@ReferencedTableSchema)+'.'+quotename(@ReferencedTable)+' ('+ltrim(@StrReferencedColumn)+') ' + ';'  + char(10) + 'GO' + char(10)
        --print @TSQLCreationFK
        -- Print the foreign key statement
        exec dbo.usp_OLEWriteFile  @FileName = @destinationfilename, @TextData= @TSQLCreationFK , @FileAction = 'APPEND' 
        fetch next from CursorFK into @ForeignKeyID 
        end
        close CursorFK
        deallocate CursorFK
commit TRANSACTION;
GO
--3.END
--4.START .Generate Indexes and Constraints
SET TRANSACTION ISOLATION LEVEL SERIALIZABLE
GO
Begin transaction
        Declare @dbName as varchar(max)
        Declare @myCommand as varchar(max)
        Declare @fnName as varchar(max)
        DECLARE @destinationpath NVARCHAR(1000)  
        DECLARE @destinationfilename NVARCHAR(1000)  
        declare @toCollation sysname 
       set @dbName = '" + DBName + @".sql'
       SET @destinationpath = N'" + FileDir + @"' 
       SET @destinationfilename = @destinationpath + '' + @dbName 
       SET @toCollation = '" + CollationName + @"' -- Database default collate
        declare @SchemaName varchar(100)declare @TableName varchar(256)
        declare @IndexName varchar(256)
        declare @ColumnName varchar(100)
        declare @is_unique varchar(100)
        declare @IndexTypeDesc varchar(100)
        declare @FileGroupName varchar(100)
        declare @is_disabled varchar(100)
        declare @IndexOptions varchar(max)
        declare @IndexColumnId int
        declare @IsDescendingKey int 
        declare @IsIncludedColumn int
        declare @TSQLScripCreationIndex varchar(max)
        declare @TSQLScripDisableIndex varchar(max)
        declare CursorIndex cursor for
         select schema_name(t.schema_id) [schema_name], t.name, ix.name,
         case when ix.is_unique = 1 then 'UNIQUE ' else '' END 
         , ix.type_desc,
         case when ix.is_padded=1 then 'PAD_INDEX = ON, ' else 'PAD_INDEX = OFF, ' end
         + case when ix.allow_page_locks=1 then 'ALLOW_PAGE_LOCKS = ON, ' else 'ALLOW_PAGE_LOCKS = OFF, ' end
         + case when ix.allow_row_locks=1 then  'ALLOW_ROW_LOCKS = ON, ' else 'ALLOW_ROW_LOCKS = OFF, ' end
         + case when INDEXPROPERTY(t.object_id, ix.name, 'IsStatistics') = 1 then 'STATISTICS_NORECOMPUTE = ON, ' else 'STATISTICS_NORECOMPUTE = OFF, ' end
         + case when ix.ignore_dup_key=1 then 'IGNORE_DUP_KEY = ON, ' else 'IGNORE_DUP_KEY = OFF, ' end
         + 'SORT_IN_TEMPDB = OFF, FILLFACTOR =' + CAST(case when ix.fill_factor =0  then 1 else 2 end AS VARCHAR(3)) AS IndexOptions
         , ix.is_disabled , FILEGROUP_NAME(ix.data_space_id) FileGroupName
         from sys.tables t 
         inner join sys.indexes ix on t.object_id=ix.object_id
         where ix.type>0 and ix.is_primary_key=0 and ix.is_unique_constraint=0 --and schema_name(tb.schema_id)= @SchemaName and tb.name=@TableName
        and t.is_ms_shipped=0 and t.name<>'sysdiagrams'
         order by schema_name(t.schema_id), t.name, ix.name
        open CursorIndex
        fetch next from CursorIndex into  @SchemaName, @TableName, @IndexName, @is_unique, @IndexTypeDesc, @IndexOptions,@is_disabled, @FileGroupName
        while (@@fetch_status=0)
        begin
         declare @IndexColumns varchar(max)
         declare @IncludedColumns varchar(max)
         set @IndexColumns=''
         set @IncludedColumns=''
         declare CursorIndexColumn cursor for 
          select col.name, ixc.is_descending_key, ixc.is_included_column
          from sys.tables tb 
          inner join sys.indexes ix on tb.object_id=ix.object_id
          inner join sys.index_columns ixc on ix.object_id=ixc.object_id and ix.index_id= ixc.index_id
          inner join sys.columns col on ixc.object_id =col.object_id  and ixc.column_id=col.column_id
          where ix.type>0 and (ix.is_primary_key=0 or ix.is_unique_constraint=0)
          and schema_name(tb.schema_id)=@SchemaName and tb.name=@TableName and ix.name=@IndexName
          order by ixc.index_column_id
         open CursorIndexColumn 
         fetch next from CursorIndexColumn into  @ColumnName, @IsDescendingKey, @IsIncludedColumn
         while (@@fetch_status=0)
         begin
          if @IsIncludedColumn=0 
           set @IndexColumns=@IndexColumns + QUOTENAME(@ColumnName)  + case when @IsDescendingKey=1  then ' DESC, ' else  ' ASC, ' end
          else 
           set @IncludedColumns=@IncludedColumns  + QUOTENAME(@ColumnName)  +', ' 
          fetch next from CursorIndexColumn into @ColumnName, @IsDescendingKey, @IsIncludedColumn
         end
         close CursorIndexColumn
         deallocate CursorIndexColumn
         set @IndexColumns = substring(@IndexColumns, 1, len(@IndexColumns)-1)
         set @IncludedColumns = case when len(@IncludedColumns) >0 then substring(@IncludedColumns, 1, len(@IncludedColumns)-1) else '' end
         --  print @IndexColumns
         --  print @IncludedColumns
         set @TSQLScripCreationIndex =''
         set @TSQLScripDisableIndex =''
         set @TSQLScripCreationIndex='CREATE '+ @is_unique  +@IndexTypeDesc + ' INDEX ' +QUOTENAME(@IndexName)+' ON ' + QUOTENAME(@SchemaName) +'.'+ QUOTENAME(@TableName)+ '('+@IndexColumns+') '+ 
          case when len(@IncludedColumns)>0 then CHAR(13) +'INCLUDE (' + @IncludedColumns+ ')' else '' end + CHAR(13)+'WITH (' + @IndexOptions+ ') ON ' + QUOTENAME(@FileGroupName) + ';' + char(10) + 'GO' + char(10)
         if @is_disabled=1 
          set  @TSQLScripDisableIndex=  CHAR(13) +'ALTER INDEX ' + QUOTENAME(@IndexName) + ' ON ' + QUOTENAME(@SchemaName) + '.' + QUOTENAME(@TableName) + ' DISABLE;' + char(10) + 'GO' + char(10)
         --print @TSQLScripCreationIndex
         --print @TSQLScripDisableIndex
         set @TSQLScripCreationIndex  +=  CHAR(13)  + ' ' + isnull(@TSQLScripDisableIndex,' ')
         exec dbo.usp_OLEWriteFile  @FileName = @destinationfilename, @TextData= @TSQLScripCreationIndex , @FileAction = 'APPEND' 
         fetch next from CursorIndex into  @SchemaName, @TableName, @IndexName, @is_unique, @IndexTypeDesc, @IndexOptions,@is_disabled, @FileGroupName
        end
        close CursorIndex
        deallocate CursorIndex
Commit TRANSACTION;	
------4.END
GO
--5. Start Export Stored Procedures Functions
SET TRANSACTION ISOLATION LEVEL SERIALIZABLE
GO
Begin transaction
        Declare @dbName as varchar(max)
        Declare @myCommandFunctions as varchar(max)
        Declare @fnName as varchar(max)
        DECLARE @destinationpath NVARCHAR(1000)  
        DECLARE @destinationfilename NVARCHAR(1000)  
        declare @toCollation sysname 
        Declare @myCommandConstrain as varchar(max)
        set @dbName = '" + DBName + @".sql'
        SET @destinationpath = N'" + FileDir + @"' 
        SET @destinationfilename = @destinationpath + '' + @dbName 
        SET @toCollation = '" + CollationName + @"' -- Database default collate
        DECLARE myFunctions CURSOR FOR 
        SELECT OBJECT_NAME(sm.object_id) AS object_name,sm.definition 
        -- using the two system tables sys.sql_modules and sys.objects
        FROM sys.sql_modules AS sm
        JOIN sys.objects AS o ON sm.object_id = o.object_id
        LEFT JOIN sys.objects as obj on sm.object_id = obj.object_id and  obj.type in   ('FN', 'IF', 'TF','P','AF','FT') 
        ORDER BY o.type;
            OPEN myFunctions
            FETCH NEXT FROM myFunctions INTO @fnName,@myCommandFunctions
           IF @@FETCH_STATUS <> 0 
                 PRINT '         <<None>>'     
             WHILE @@FETCH_STATUS = 0
            BEGIN		
                set @myCommandFunctions += char(10) + 'GO' + char(10)
                exec dbo.usp_OLEWriteFile  @FileName = @destinationfilename, @TextData= @myCommandFunctions , @FileAction = 'APPEND'
                FETCH NEXT FROM myFunctions INTO @fnName,@myCommandFunctions
            END
            CLOSE myFunctions
            DEALLOCATE myFunctions
Commit TRANSACTION;
GO
--6. End
--7. Create script for Constrains
SET TRANSACTION ISOLATION LEVEL SERIALIZABLE
GO
Begin transaction
        Declare @dbName as nvarchar(max)
        DECLARE @destinationpath NVARCHAR(max)  
        DECLARE @destinationfilename NVARCHAR(max)  
        SET @dbName = '" + DBName + @".sql'
        SET @destinationpath = N'" + FileDir + @"' 
        SET @destinationfilename = @destinationpath + '' + @dbName 
        --- SCRIPT TO GENERATE THE CONSTRAINTS
        declare @ConstrainName varchar(4000)
        declare @ParentTableName varchar(4000)
        declare @ReferencedTable varchar(4000)
        declare @ParentTableSchema varchar(4000)
        declare @ConstraintType varchar(max)
        declare @ConstraintTypeDesc varchar(max)
        declare @ConstraintDefinition varchar(max)
        declare @TSQLCreationCK varchar(max)
        declare CursorCK cursor for select  ck.name ConstraintName, schema_name(t1.schema_id) ParentTableSchema,
        object_name(ck.parent_object_id) ParentTable,ck.[type] [ConstraintType], ck.type_desc [ConstraintTypeDesc]
        ,ck.[definition] [CKConstraintDefinition]
        from  sys.check_constraints ck 
        inner join sys.tables t1 on t1.object_id=ck.parent_object_id 
        open CursorCK
        fetch next from CursorCK into @ConstrainName,@ParentTableSchema,@ParentTableName,@ConstraintType,@ConstraintTypeDesc,@ConstraintDefinition
        while (@@FETCH_STATUS=0)
        begin		 
        set @TSQLCreationCK = 'ALTER TABLE '+ QUOTENAME(@ParentTableSchema) +'.' + QUOTENAME(@ParentTableName) + ' WITH '+ case when @ConstraintType = 'C' then ' CHECK' end +' ADD CONSTRAINT '+  QUOTENAME(@ConstrainName) + ' CHECK ' + @ConstraintDefinition  + ';' +char(10)
        set @TSQLCreationCK += 'ALTER TABLE '+ QUOTENAME(@ParentTableSchema) +'.' + QUOTENAME(@ParentTableName) + case when @ConstraintType = 'C' then ' CHECK' end +' CONSTRAINT ' + QUOTENAME(@ConstrainName) + '; ' +char(10) + 'GO' + char(10)
       exec dbo.usp_OLEWriteFile  @FileName = @destinationfilename, @TextData= @TSQLCreationCK , @FileAction = 'APPEND' 
        fetch next from CursorCK into @ConstrainName,@ParentTableSchema,@ParentTableName,@ConstraintType,@ConstraintTypeDesc,@ConstraintDefinition
        end
        close CursorCK
        deallocate CursorCK
Commit TRANSACTION;
GO
--7. End
--8. Drop all objects that are problem 
SET TRANSACTION ISOLATION LEVEL SERIALIZABLE
GO
Begin transaction
    Declare @dbName as nvarchar(max)
        SET @dbName = '" + DBName + @"'
    -- Drop Indexes
    DECLARE @SchemaName VARCHAR(4000)DECLARE @TableName VARCHAR(4000)
    DECLARE @IndexName VARCHAR(4000)
    DECLARE @TSQLDropIndex VARCHAR(MAX)
    DECLARE CursorIndexes CURSOR FOR
     SELECT schema_name(t.schema_id), t.name,  i.name 
     FROM sys.indexes i
     INNER JOIN sys.tables t ON t.object_id= i.object_id
     WHERE i.type>0 and t.is_ms_shipped=0 and t.name<>'sysdiagrams'
     and (is_primary_key=0 and is_unique_constraint=0)
    OPEN CursorIndexes
    FETCH NEXT FROM CursorIndexes INTO @SchemaName,@TableName,@IndexName
    WHILE @@fetch_status = 0
    BEGIN
     SET @TSQLDropIndex = 'DROP INDEX '+QUOTENAME(@SchemaName)+ '.' + QUOTENAME(@TableName) + '.' +QUOTENAME(@IndexName)+ '; ' 
     execute ('Use '+@dbName +'; ' + @TSQLDropIndex)
     FETCH NEXT FROM CursorIndexes INTO @SchemaName,@TableName,@IndexName
    END
    CLOSE CursorIndexes
    DEALLOCATE CursorIndexes
commit TRANSACTION;
GO
SET TRANSACTION ISOLATION LEVEL SERIALIZABLE
GO
Begin transaction
    --Drop FK 
    --- SCRIPT TO GENERATE THE DROP SCRIPT OF ALL FOREIGN KEY CONSTRAINTS
    Declare @dbName as nvarchar(max)
        SET @dbName = '" + DBName + @"'
    declare @ForeignKeyName varchar(4000)
    declare @ParentTableName varchar(4000)
    declare @ParentTableSchema varchar(4000)
    declare @TSQLDropFK varchar(max)
    declare CursorFK cursor for select fk.name ForeignKeyName, schema_name(t.schema_id) ParentTableSchema, t.name ParentTableName
    from sys.foreign_keys fk  inner join sys.tables t on fk.parent_object_id=t.object_id
    open CursorFK
    fetch next from CursorFK into  @ForeignKeyName, @ParentTableSchema, @ParentTableName
    while (@@FETCH_STATUS=0)
    begin
     set @TSQLDropFK ='ALTER TABLE '+quotename(@ParentTableSchema)+'.'+quotename(@ParentTableName)+' DROP CONSTRAINT '+quotename(@ForeignKeyName)+ '; ' 
     execute ('Use '+@dbName +'; ' + @TSQLDropFK)
   fetch next from CursorFK into  @ForeignKeyName, @ParentTableSchema, @ParentTableName
    end
    close CursorFK
    deallocate CursorFK
commit TRANSACTION;
GO
SET TRANSACTION ISOLATION LEVEL SERIALIZABLE
GO
Begin transaction
    --Drop PK
    Declare @dbName as nvarchar(max)
        SET @dbName = '" + DBName + @"'
    --- SCRIPT TO GENERATE THE DROP SCRIPT OF ALL PK AND UNIQUE CONSTRAINTS.
    DECLARE @SchemaName VARCHAR(4000)
    DECLARE @TableName VARCHAR(4000)
    DECLARE @IndexName VARCHAR(4000)
    DECLARE @TSQLDropIndex VARCHAR(MAX)
    DECLARE CursorIndexes CURSOR FOR
    SELECT  schema_name(t.schema_id), t.name,  i.name 
    FROM sys.indexes i
    INNER JOIN sys.tables t ON t.object_id= i.object_id
    WHERE i.type>0 and t.is_ms_shipped=0 and t.name<>'sysdiagrams'
    and (is_primary_key=1 or is_unique_constraint=1)
    OPEN CursorIndexes
    FETCH NEXT FROM CursorIndexes INTO @SchemaName,@TableName,@IndexName
    WHILE @@fetch_status = 0
    BEGIN
      SET @TSQLDropIndex = 'ALTER TABLE '+QUOTENAME(@SchemaName)+ '.' + QUOTENAME(@TableName) + ' DROP CONSTRAINT ' + QUOTENAME(@IndexName) + ';'
      execute ('Use '+@dbName +'; ' + @TSQLDropIndex)
      FETCH NEXT FROM CursorIndexes INTO @SchemaName,@TableName,@IndexName
    END
    CLOSE CursorIndexes
    DEALLOCATE CursorIndexes
commit TRANSACTION;
GO
--8. RemoveFuncions SPs
SET TRANSACTION ISOLATION LEVEL SERIALIZABLE
GO
Begin transaction
declare @n char(1)
set @n = char(10)
declare @stmt nvarchar(max)
-- procedures
select @stmt = isnull( @stmt + @n, '' ) +
    'drop procedure [' + schema_name(schema_id) + '].[' + name + ']'
from sys.procedures
-- functions
select @stmt = isnull( @stmt + @n, '' ) +
    'drop function [' + schema_name(schema_id) + '].[' + name + ']'
from sys.objects
where type in  ('FN','IF', 'TF','AF','FT') 
-- Constrains 
select @stmt = isnull( @stmt + @n, '' ) + 'ALTER TABLE '+ QUOTENAME(schema_name(t1.schema_id)) + '.'+QUOTENAME(object_name(ck.parent_object_id)) +' DROP CONSTRAINT [' +  ck.name + '];'  
        from  sys.check_constraints ck 
        inner join sys.tables t1 on t1.object_id=ck.parent_object_id 
exec sp_executesql @stmt
commit TRANSACTION;
GO
--8. ChangeCollation
ALTER DATABASE [" + DBName + @"] SET SINGLE_USER WITH ROLLBACK IMMEDIATE
ALTER DATABASE [" + DBName + @"] COLLATE " + CollationName + @"
ALTER DATABASE [" + DBName + @"] SET MULTI_USER
GO" ;
		}

        /// <summary>
        /// Runs every .sql file in the first-stage folder and then every .sql file in the second
        /// stage. When a first-stage script generates its second-stage file, both are applied in
        /// one call.
        /// </summary>
        private void executeFiles(string targetDirFirstStage, string targetDirSecondStage, SqlConnection sqlConn)
        {
            // The connection string comes from appSettings server, user and pass against master.
            // The pipeline therefore runs on the configured server, not on the server typed into
            // the window.
            this.sqlConn.ConnectionString = sqlConnString;

           

            // Only top-level files are considered, and only extensions ".sql" or ".SQL" are run.
            DirectoryInfo firstStageDir = new DirectoryInfo(targetDirFirstStage);
            System.IO.FileInfo[] firstStageFiles = firstStageDir.GetFiles();
            for (int i = 0; i < firstStageFiles.Length; i++)
            {
                System.IO.FileInfo file = firstStageFiles[i];
                if (file.Extension == ".sql" || file.Extension == ".SQL")
                {


                    // A new SMO Server wraps the same SqlConnection for each file.
                    // ServerConnection.ExecuteNonQuery splits the text on GO lines, which the
                    // generated scripts depend on.
                    Server server = new Microsoft.SqlServer.Management.Smo.Server(new ServerConnection(sqlConn));
                    

                    try
                    {

                        // ReadAllText detects the encoding from a byte-order mark, or uses UTF-8,
                        // matching the StreamWriter default used to write these files.
                        string script = File.ReadAllText(file.FullName);


                        // A failure shows its message, and the loop moves on to the next file.
                        server.ConnectionContext.ExecuteNonQuery(script);
                        server.ConnectionContext.Disconnect();
                    }

                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                    // First-stage files are deleted even when they failed, so a failed script is
                    // not retried.
                    file.Delete();

                }
            }
            // Runs after all first-stage files, so second-stage files written by the scripts just
            // executed are picked up in the same call.
            DirectoryInfo secondStageDir = new DirectoryInfo(targetDirSecondStage);
            System.IO.FileInfo[] secondStageFiles = secondStageDir.GetFiles();
            for (int i = 0; i < secondStageFiles.Length; i++)
            {
                System.IO.FileInfo file = secondStageFiles[i];
                if (file.Extension == ".sql" || file.Extension == ".SQL")
                {


                    Server server = new Microsoft.SqlServer.Management.Smo.Server(new ServerConnection(sqlConn));


                    try
                    {
                        // Read as windows-1251 because these files are written by the server
                        // process through the OLE file procedure, not by this program.
                        StreamReader sr = new StreamReader(file.FullName, Encoding.GetEncoding("windows-1251"));
                        string script = sr.ReadToEnd();
                        sr.Close();

                        // The statements alter columns first and re-create constraints, indexes
                        // and modules afterwards, in the order the first stage appended them.
                        server.ConnectionContext.ExecuteNonQuery(script);
                        // Deleted only after success; a failing file stays in the folder and is
                        // retried by the next executeFiles call.
                        file.Delete();
                       
                        server.ConnectionContext.Disconnect();
                    }

                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                        
                    }

                }
            }


        }

        /// <summary>
        /// Changes the collation of each checked database in dataGrid1. Each database gets a script
        /// in the first-stage folder, and executeFiles runs it at once, which also applies the
        /// second-stage file it generates. Everything runs on the UI thread.
        /// </summary>
        private void changeCollationButton_Click(object sender, RoutedEventArgs e)
        {
            // The indeterminate bar is set first, before the synchronous work below starts.
            progressBar1.IsIndeterminate = true;

            //Opens progres bar popup/ threeding
            BackgroundWorker worker = new BackgroundWorker();
            // Only the completion and progress handlers are attached, so the RunWorkerAsync call
            // below has no DoWork step. Its completion message is not tied to the scripts run by
            // this method.
            worker.RunWorkerCompleted += ChangeCollation_RunWorkerCompleted;
            worker.WorkerReportsProgress = true;

            // Flushes files left from an earlier run before new ones are written.
            executeFiles(myDir, myDirSecondStage, sqlConn);
            worker.ProgressChanged += ChangeCollation_ProgressChanged;
            worker.RunWorkerAsync();

            try
            {
                var dataView = dataGrid1.ItemsSource as DataView;


                foreach (DataRowView rowView in dataView)
                {
                    // Row[0] is the database name from the select_collations resource loaded by
                    // loadForChangeCollation_Click.
                    if (Convert.ToBoolean(rowView["Checkbox"]))
                    {
                        try
                        {
                            // Passes the second-stage folder as the place the server should write
                            // to, and the collation selected in cbCollation. A null selection
                            // throws here and the inner catch shows the message.
                            string collationScript = CollationQuery(rowView.Row[0].ToString(), myDirSecondStage, cbCollation.SelectedItem.ToString());

                            // The false argument overwrites any existing file for the same
                            // database.
                            StreamWriter outputFile = new StreamWriter(myDir + rowView.Row[0].ToString() + ".sql", false);

                            outputFile.WriteLine(collationScript);

                            outputFile.Close();
                            // Runs immediately, so each database is fully processed before the
                            // next checked row is written.
                            executeFiles(myDir, myDirSecondStage, sqlConn);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    }

                }
                try
                {
                    // Final sweep for second-stage files that failed earlier and were left in the
                    // folder.
                    executeFiles(myDir, myDirSecondStage, sqlConn);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                // By the time this message appears, the scripts above have already run on the UI
                // thread.
                MessageBox.Show("След потвърждаване на съобщението ще започна смяна на колацията. Моля, изчакайте съобщение за потвърждене, че е смена колацията.");
            }
            catch (Exception ex)
            {

                MessageBox.Show("Възможни грешки:\r\n" +
                  "            1. Нужно е предварително да изтриете файловете в папки:\r\n" +
                  "                -%TEMP%\\RDBS\\Satage1\r\n" +
                  "                -%TEMP%\\RDBS\\Satage2\r\n" +
                  "            2.Посочените папки нямат необходимите права.\r\n" +
                  "            3.Посочената база данни няма никаква колация.\r\n" +
                  ex.Message);
            }

        }

        private void loadData(System.Windows.Forms.ListView mylist, System.Windows.Forms.ComboBox myCombo, SqlConnection conn)
        {

        }

        /// <summary>
        /// Loads the select_collations resource into dataGrid1 with an unchecked Checkbox column
        /// for changeCollationButton_Click.
        /// </summary>
        private void loadForChangeCollation_Click(object sender, RoutedEventArgs e)
        {
            //load databases

            try
            {
                con.server = server;
                con.user = user;
                con.password = password;
                con.OpenConnection();
                // The resource is expected to return the database name in the first column, since
                // that is what the collation handler reads.
                con.SqlQuery(Helper.Properties.Resources.select_collations);

                DataTable table = con.QueryEx();

                DataColumn checkedColumn = new DataColumn("Checkbox", typeof(bool));
                checkedColumn.DefaultValue = false;
                table.Columns.Add(checkedColumn);


                dataGrid1.ItemsSource = table.DefaultView;

            }

            catch (Exception ex)
            {
                MessageBox.Show("Моля, първо натиснете бутон Свързване.\r\n" + ex.Message);
            }
        }

        /// <summary>
        /// Toggles the box between encrypted and plain text, then copies the result to the
        /// clipboard. The current temporary service password is copied unchanged.
        /// </summary>
        private void cryptDecryptButton_Click(object sender, RoutedEventArgs e)
        {
            if (ServiceTextBox.Text != ServicePassword.GetTemporaryServicePassword(Hour))
            {
                try
                {
                    // Text that decrypts is replaced by its plain form; text that Decrypt rejects
                    // with an exception falls through to Encrypt.
                    ServiceTextBox.Text = Cryptography.Decrypt(ServiceTextBox.Text);
                }
                catch
                {
                    // Anything that is not valid ciphertext is encrypted, so pressing the button
                    // twice returns to the original text.
                    ServiceTextBox.Text = Cryptography.Encrypt(ServiceTextBox.Text);
                }

            }

            // Copies whatever the box holds after the toggle, or the unchanged temporary password.
            Clipboard.SetText(ServiceTextBox.Text);

        }

        /// <summary>
        /// Fills the box with the temporary service password and copies it; connectionButton_Click
        /// also calls this on every connect.
        /// </summary>
        private void servicePasswordButton_Click(object sender, RoutedEventArgs e)
        {

            ServiceTextBox.Text = ServicePassword.GetTemporaryServicePassword(Hour);
            Clipboard.SetText(ServiceTextBox.Text);


        }

        private void fixRegTRZPro_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // Passes a fixed file path to GiveAccess.SetFullAccessPermissionsForEveryone. The
                // success message appears only if that call returns without throwing.
                GiveAccess.SetFullAccessPermissionsForEveryone(@"C:\Windows\Microsoft.NET\assembly\GAC_MSIL\Profiler\v4.0_4.0.0.0__6b054cd77bda5ff5\Profiler.dll");
                MessageBox.Show("Успешно зададохте пълни права на файл за регистрация - ТРЗ Про.");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Неуспешно зададохте пълни права на файл за регистрация - ТРЗ Про!\r\n" + ex.Message);
            }
        }

        private void fixRegDeltaProButton_Click(object sender, RoutedEventArgs e)
        {

            try
            {

                // Same call for a second fixed file path, with the same success and failure
                // messages.
                GiveAccess.SetFullAccessPermissionsForEveryone(@"C:\Windows\Microsoft.NET\assembly\GAC_MSIL\Core\v4.0_4.0.0.0__6b054cd77bda5ff5\core.dll");

                MessageBox.Show("Успешно зададохте пълни права на файл за регистрация - Делта Про.");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Неуспешно зададохте пълни права на файл за регистрация - Делта Про! \r\n" + ex.Message);
            }

        }

        private void textBox3_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Reads the local default-instance service only; named instances are not checked.
            // There is no try, so a machine without a service of that name throws out of the
            // handler.
            var sc = new ServiceController("MSSQLSERVER");
            serverStatusTextbox.Text =sc.Status.ToString();

            // Green only for Running; any other state, including start or stop pending, shows red.
            if (sc.Status == ServiceControllerStatus.Running)
            {
                serverStatusTextbox.Background = Brushes.GreenYellow;                
            }
            else
            {
                serverStatusTextbox.Background = Brushes.IndianRed;
            }
        }

        private void stopServiceButton_Click(object sender, RoutedEventArgs e)
        {
            // The status text is set to the expected state without reading the service back, so a
            // failed command still shows "Stopped".
            ServerStatus.SQLServiceStatus("net stop MSSQLSERVER");
            serverStatusTextbox.Clear();
            serverStatusTextbox.Text = "Stopped";
        }

        private void startServiceButton_Click(object sender, RoutedEventArgs e)
        {
            // As with stop, the text shows "Running" whatever the command's actual outcome.
            ServerStatus.SQLServiceStatus("net start MSSQLSERVER");
            serverStatusTextbox.Clear();
            serverStatusTextbox.Text = "Running";
        }

        private void changeSAPasswordButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                con.server = server;
                con.user = user;
                con.password = password;
                con.OpenConnection();


                // Quotes are doubled so the typed password stays inside the literal, for example
                // ab'c becomes 'ab''c'. The second ALTER turns off policy and expiration checks
                // for sa.
                con.SqlQuery("USE Master\r\n" +
                "        ALTER LOGIN sa WITH PASSWORD = '"+ changeSAPasswordTextBox.Text.Replace("'", "''") + "'\r\n" +
                "        ALTER LOGIN sa WITH\r\n" +
                "              CHECK_POLICY = OFF,\r\n" +
                "              CHECK_EXPIRATION = OFF;");
                con.NonQueryEx();
                // The new password is shown in the confirmation text.
                MessageBox.Show("Паролата е сменена на "+  changeSAPasswordTextBox.Text+ ".");
            }
            catch(Exception ex)
            {
                MessageBox.Show("Паролата не е сменена!  \r\n"+ ex.Message);
            }



        }

        private void fixRegistrationDeltaProButton_Click(object sender, RoutedEventArgs e)
        {

            var baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // Located next to the application binaries through BaseDirectory, not the working
            // directory. A missing file throws out of the handler, since there is no try.
            var exePath = System.IO.Path.Combine(baseDirectory, "Fix_DeltaPro.exe");

            System.Diagnostics.Process proc = new System.Diagnostics.Process();
            ProcessStartInfo info = new ProcessStartInfo();
            info.FileName = exePath;
            proc.StartInfo = info;
            proc.Start();
        }

        private void fixRegistrationTRZPro_Click(object sender, RoutedEventArgs e)
        {
            var baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // Same launch pattern for the second helper executable in the application folder.
            var exePath = System.IO.Path.Combine(baseDirectory, "FixReg_TRZ.exe");

            System.Diagnostics.Process proc = new System.Diagnostics.Process();
            ProcessStartInfo info = new ProcessStartInfo();
            info.FileName = exePath;
            proc.StartInfo = info;
            proc.Start();

        }

        /// <summary>
        /// Searches the catalog table by name or company, returning at most 1000 rows. The grid
        /// then has no Checkbox column, so batch handlers on databaseDataGrid fail and show their
        /// catch message until the catalog is reloaded.
        /// </summary>
        private void srcInDatabasesButton_Click(object sender, RoutedEventArgs e)
        {
            con.server = server;
            con.user = user;
            con.password = password;
            DataTable table = new DataTable();
            con.OpenConnection();
            // The search text is bound as a parameter and wrapped in % inside SQL. For example
            // 'abc' becomes '%abc%'. @name is nvarchar(50), so search text beyond 48 characters is
            // cut.
            SqlCommand command = new SqlCommand(@"declare @name as nvarchar(50)
set @name = '%' + @search + '%'
SELECT TOP 1000 [Name]
      ,[CompanyName]
      ,[ProductID]
      ,[Version]
      ,[Code]
  FROM [TelbebexDatabasesCatalog].[dbo].[TelbebexDatabases]
  where name like @name or CompanyName like @name", con.conn);
            // Parameter binding keeps quotes in the search text from ending the SQL literal.
            command.Parameters.AddWithValue("@search", this.srcDataGridTextBox.Text);
            SqlDataAdapter da = new SqlDataAdapter(command);

            da.Fill(table);


            databaseDataGrid.AutoGenerateColumns = true;
            databaseDataGrid.ItemsSource = table.DefaultView;
            con.conn.Close();
        }

        /// <summary>
        /// Runs on every keystroke. The first block repeats the button's parameterized search, then
        /// the second block runs and replaces the grid with its own result, which includes the
        /// Checkbox column.
        /// </summary>
        private void srcDataGridTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Skipped for empty text; the second block below still runs and, with '%%', matches
            // every row whose name is not null.
            if (srcDataGridTextBox.Text != "")
            {
                try
                {
                    con.server = server;
                    con.user = user;
                    con.password = password;
                    DataTable table = new DataTable();
                    con.OpenConnection();
                    SqlCommand command = new SqlCommand(@"declare @name as nvarchar(50)
set @name = '%' + @search + '%'
SELECT TOP 1000 [Name]
      ,[CompanyName]
      ,[ProductID]
      ,[Version]
      ,[Code]
  FROM [TelbebexDatabasesCatalog].[dbo].[TelbebexDatabases]
  where name like @name or CompanyName like @name", con.conn);
                    command.Parameters.AddWithValue("@search", this.srcDataGridTextBox.Text);

                    SqlDataAdapter da = new SqlDataAdapter(command);

                    da.Fill(table);


                    databaseDataGrid.AutoGenerateColumns = true;
                    databaseDataGrid.ItemsSource = table.DefaultView;
                    con.conn.Close();
                }
                catch(Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }

            }

            // This block runs for empty text too, and its result overwrites the one from the block
            // above.
            if (this.srcDataGridTextBox.Text != null)
            {
                try
                {
                    con.server = server;
                    con.user = user;
                    con.password = password;
                    con.OpenConnection();

                    // Single quotes are doubled because this text is put into the SQL, for example
                    // O'Neil becomes O''Neil.
                    string searchText = this.srcDataGridTextBox.Text.Replace("'", "''");

                    // If the catalog database exists, it is searched by name, company or version.
                    // Otherwise every database with a System table holding ProductID and Version
                    // is copied into a global ## table and searched there; a database without
                    // CompanyName uses its own name as company and NULL as code. SET ROWCOUNT 1
                    // walks #AllDatabases one id at a time, deleting each id after use, until the
                    // SELECT finds no row. Two sessions running this branch at once collide on the
                    // shared ## table name.
                    con.SqlQuery(@"
                    if exists(select name from master.dbo.sysdatabases where name='TelbebexDatabasesCatalog')
                    begin
                    SELECT TOP 1000 [Name]
                          ,[CompanyName]
                          ,[ProductID]
                          ,[Version]
                          ,[Code]
                      FROM [TelbebexDatabasesCatalog].[dbo].[TelbebexDatabases]
                      where name like '%" + searchText + "%' or CompanyName like '%" + searchText + "%' or version like '%" + searchText + @"%'
                    end
                    if not exists(select name from master.dbo.sysdatabases where name='TelbebexDatabasesCatalog')
                    begin
                        DECLARE @db_id AS int 
                        DECLARE @db_name AS sysname
                     CREATE TABLE ##TelbebexCompatibleDatabases
                    	(	  	
                    	  Name sysname, 
                    	  CompanyName nvarchar(255),
                    	  ProductID smallint,
                    	  [Version] nvarchar(20),
                          [Code] int
                    	)

                    	SET ROWCOUNT 0
                    	SELECT  dbid AS [ID], Name AS [Name] INTO #AllDatabases FROM master..sysdatabases
                    		SET ROWCOUNT 1
                    	SELECT @db_id = [ID] FROM #AllDatabases
                    		WHILE @@rowcount <> 0
                    	BEGIN

                    		SET ROWCOUNT 0

                    		BEGIN TRY

                    			SET @db_name = db_name(@db_id)

                    			EXEC ('IF (
                    				EXISTS ( SELECT * FROM [' + @db_name + '].INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME=''System'') AND
                    				EXISTS ( SELECT * FROM [' + @db_name + '].INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME=''System'' AND COLUMN_NAME=''ProductID'' ) AND
                    				EXISTS ( SELECT * FROM [' + @db_name + '].INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME=''System'' AND COLUMN_NAME=''Version'' ) 
                    			)
                    			BEGIN
                    				DECLARE @insertStatement nvarchar(500)

                    				IF (EXISTS ( SELECT * FROM [' + @db_name + '].INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME=''System'' AND COLUMN_NAME=''CompanyName'' ) )
                    					SET @insertStatement=''INSERT INTO ##TelbebexCompatibleDatabases SELECT ''''' + @db_name + ''''' AS Name, CompanyName, ProductID, [Version], [Code] FROM [' + @db_name + '].dbo.System''
                    				ELSE
                    					SET @insertStatement=''INSERT INTO ##TelbebexCompatibleDatabases SELECT ''''' + @db_name + ''''' AS Name,''''' + @db_name + ''''' AS CompanyName, ProductID, [Version], NULL AS Code FROM [' + @db_name + '].dbo.System''

                    				EXEC(@insertStatement) 
                    			END')

                    		END TRY

                    		BEGIN CATCH

                    		END CATCH

                    		DELETE #AllDatabases WHERE [ID] = @db_id

                    		SET ROWCOUNT 1
                    		SELECT @db_id = [ID] FROM #AllDatabases		
                    	END

                    	SET ROWCOUNT 0
                    	select * from ##TelbebexCompatibleDatabases
                    	where name like '%" + searchText + "%' or CompanyName like '%" + searchText + "%' or version like '%" + searchText + @"%'

                    	DROP TABLE #AllDatabases
                        DROP TABLE ##TelbebexCompatibleDatabases
                    end");

                    // QueryEx returns the last branch's rows; the check column is then appended
                    // for the batch handlers.
                    DataTable load = con.QueryEx();

                    DataColumn checkedColumn = new DataColumn("Checkbox", typeof(bool));
                    checkedColumn.DefaultValue = false;
                    load.Columns.Add(checkedColumn);

                    databaseDataGrid.ItemsSource = load.DefaultView;
                    this.DataContext = this;
                }
                catch(Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }


            }
        }

        private void InstancesComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Runs even when the selection is cleared, which empties the server box.
            serverBOX.Clear();
            // Index 0 always becomes plain "localhost", whatever instance name is listed there.
            // Indexes 1 to 7 become "localhost\<name>", and higher indexes only clear the box.
            if (InstancesComboBox.SelectedIndex == 0)
            {
                var selectedInstances = "localhost";
                serverBOX.Clear();
                serverBOX.Text = selectedInstances;


               System.Windows.Forms.DialogResult answer = System.Windows.Forms.MessageBox.Show("Жеалете ли свързване с инстанция на сървър "+ InstancesComboBox.SelectedValue.ToString(), "", System.Windows.Forms.MessageBoxButtons.YesNo);
               if (answer == System.Windows.Forms.DialogResult.Yes)
               {
                   connectionButton_Click(this, null);
               }

            }
            else if (InstancesComboBox.SelectedIndex == 1)
            {
                // For example "SQLEXPRESS" at index 1 gives "localhost\SQLEXPRESS"; answering Yes
                // reconnects through connectionButton_Click.
                var selectedInstances = "localhost\\" +InstancesComboBox.SelectedValue.ToString();
                serverBOX.Clear();
                serverBOX.Text = selectedInstances;

                System.Windows.Forms.DialogResult answer = System.Windows.Forms.MessageBox.Show("Жеалете ли свързване с инстанция на сървър " + InstancesComboBox.SelectedValue.ToString(), "", System.Windows.Forms.MessageBoxButtons.YesNo);
                if (answer == System.Windows.Forms.DialogResult.Yes)
                {
                    connectionButton_Click(this, null);
                }

            }
            else if (InstancesComboBox.SelectedIndex == 2)
            {
                var selectedInstances = "localhost\\" + InstancesComboBox.SelectedValue.ToString();
                serverBOX.Clear();
                serverBOX.Text = selectedInstances;

                System.Windows.Forms.DialogResult answer = System.Windows.Forms.MessageBox.Show("Жеалете ли свързване с инстанция на сървър " + InstancesComboBox.SelectedValue.ToString(), "", System.Windows.Forms.MessageBoxButtons.YesNo);
                if (answer == System.Windows.Forms.DialogResult.Yes)
                {
                    connectionButton_Click(this, null);
                }

            }
            else if (InstancesComboBox.SelectedIndex == 3)
            {
                var selectedInstances = "localhost\\" + InstancesComboBox.SelectedValue.ToString();
                serverBOX.Clear();
                serverBOX.Text = selectedInstances;

                System.Windows.Forms.DialogResult answer = System.Windows.Forms.MessageBox.Show("Жеалете ли свързване с инстанция на сървър " + InstancesComboBox.SelectedValue.ToString(), "", System.Windows.Forms.MessageBoxButtons.YesNo);
                if (answer == System.Windows.Forms.DialogResult.Yes)
                {
                    connectionButton_Click(this, null);
                }

            }
            else if (InstancesComboBox.SelectedIndex == 4)
            {
                var selectedInstances = "localhost\\" + InstancesComboBox.SelectedValue.ToString();
                serverBOX.Clear();
                serverBOX.Text = selectedInstances;

                System.Windows.Forms.DialogResult answer = System.Windows.Forms.MessageBox.Show("Жеалете ли свързване с инстанция на сървър " + InstancesComboBox.SelectedValue.ToString(), "", System.Windows.Forms.MessageBoxButtons.YesNo);
                if (answer == System.Windows.Forms.DialogResult.Yes)
                {
                    connectionButton_Click(this, null);
                }

            }
            else if (InstancesComboBox.SelectedIndex == 5)
            {
                var selectedInstances = "localhost\\" + InstancesComboBox.SelectedValue.ToString();
                serverBOX.Clear();
                serverBOX.Text = selectedInstances;

                System.Windows.Forms.DialogResult answer = System.Windows.Forms.MessageBox.Show("Жеалете ли свързване с инстанция на сървър " + InstancesComboBox.SelectedValue.ToString(), "", System.Windows.Forms.MessageBoxButtons.YesNo);
                if (answer == System.Windows.Forms.DialogResult.Yes)
                {
                    connectionButton_Click(this, null);
                }

            }
            else if (InstancesComboBox.SelectedIndex == 6)
            {
                var selectedInstances = "localhost\\" + InstancesComboBox.SelectedValue.ToString();
                serverBOX.Clear();
                serverBOX.Text = selectedInstances;

                System.Windows.Forms.DialogResult answer = System.Windows.Forms.MessageBox.Show("Жеалете ли свързване с инстанция на сървър " + InstancesComboBox.SelectedValue.ToString(), "", System.Windows.Forms.MessageBoxButtons.YesNo);
                if (answer == System.Windows.Forms.DialogResult.Yes)
                {
                    connectionButton_Click(this, null);
                }

            }
            else if (InstancesComboBox.SelectedIndex == 7)
            {
                var selectedInstances = "localhost\\" + InstancesComboBox.SelectedValue.ToString();
                serverBOX.Clear();
                serverBOX.Text = selectedInstances;

                System.Windows.Forms.DialogResult answer = System.Windows.Forms.MessageBox.Show("Жеалете ли свързване с инстанция на сървър " + InstancesComboBox.SelectedValue.ToString(), "", System.Windows.Forms.MessageBoxButtons.YesNo);
                if (answer == System.Windows.Forms.DialogResult.Yes)
                {
                    connectionButton_Click(this, null);
                }

            }
        }




        /// <summary>
        /// Checks every row of dataGrid1. With no grid loaded, or with a grid that has no Checkbox
        /// column such as query results, the exception is caught and shown.
        /// </summary>
        private void CheckBoxChecked(object sender, RoutedEventArgs e)
        {
            try
            { 
                var dataView = dataGrid1.ItemsSource as DataView;


                foreach (DataRowView rowView in dataView)
                {

                   if (!Convert.ToBoolean(rowView["Checkbox"]))
                   {
                        rowView["Checkbox"] = true;
                   }
                        
                }
            } catch (Exception rr)
            {
                MessageBox.Show(rr.Message);
            }
            
        }

        /// <summary>
        /// Unchecks every row of dataGrid1, with the same exception handling as the check-all
        /// handler.
        /// </summary>
        private void CheckBoxUnchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                var dataView = dataGrid1.ItemsSource as DataView;


                foreach (DataRowView rowView in dataView)
                {
                    if (Convert.ToBoolean(rowView["Checkbox"]))
                    {
                        rowView["Checkbox"] = false;

                    }

                }
            }
            catch (Exception rr)
            {
                MessageBox.Show (rr.Message);
            }
            
        }

        /// <summary>
        /// Checks every row of the catalog grid. After a plain search, which has no Checkbox
        /// column, the indexer throws and the message is shown.
        /// </summary>
        private void SelectAllCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                var dataView = databaseDataGrid.ItemsSource as DataView;


                foreach (DataRowView rowView in dataView)
                {

                    if (!Convert.ToBoolean(rowView["Checkbox"]))
                    {
                        rowView["Checkbox"] = true;
                    }

                }
            }
            catch (Exception rr)
            {
                MessageBox.Show(rr.Message);
            }


        }

        /// <summary>
        /// Unchecks every row of the catalog grid under the same rules as the check-all handler
        /// above.
        /// </summary>
        private void SelectAllCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                var dataView = databaseDataGrid.ItemsSource as DataView;


                foreach (DataRowView rowView in dataView)
                {
                    if (Convert.ToBoolean(rowView["Checkbox"]))
                    {
                        rowView["Checkbox"] = false;

                    }

                }
            }
            catch (Exception rr)
            {
                MessageBox.Show(rr.Message);
            }

        }

        private void dataGrid1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Walks visual parents starting above the item and returns the first TreeViewItem or
        /// TreeView found. An item outside any tree reaches a null parent, and GetParent then
        /// throws.
        /// </summary>
        public ItemsControl GetSelectedTreeViewItemParent(TreeViewItem item)
        {
            DependencyObject parent = VisualTreeHelper.GetParent(item);
            while (!(parent is TreeViewItem || parent is TreeView))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }

            return parent as ItemsControl;
        }


        private void TreeViewItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Finds the TreeViewItem under the mouse even when the click lands on its text or
            // another inner element.
            TreeViewItem treeViewItem = VisualUpwardSearch<TreeViewItem>(e.OriginalSource as DependencyObject);
            if (treeViewItem != null)
            {

                // Selecting on right-click lets selectAllMenuItem_Click, which reads SelectedItem,
                // act on the item that was clicked. Handled stops further routing of this mouse
                // event.
                treeViewItem.IsSelected = true;
                e.Handled = true;
            }

            
        }

        /// <summary>
        /// Climbs from the source to the first ancestor of type T and returns null if none exists.
        /// </summary>
        static T VisualUpwardSearch<T>(DependencyObject source) where T : DependencyObject
        {

            DependencyObject returnVal = source;

            while (returnVal != null && !(returnVal is T))
            {
                DependencyObject tempReturnVal = null;
                // Content elements such as a text Run are not Visuals and have no visual parent,
                // so the logical parent is used for them. For example, a Run climbs to its
                // TextBlock and then up the visual tree to the TreeViewItem.
                if (returnVal is Visual || returnVal is System.Windows.Media.Media3D.Visual3D)
                {
                    tempReturnVal = VisualTreeHelper.GetParent(returnVal);
                }
                if (tempReturnVal == null)
                {
                    returnVal = LogicalTreeHelper.GetParent(returnVal);
                }
                else returnVal = tempReturnVal;
            }

            return returnVal as T;
        }

        private void selectAllMenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The selected node must be a table node from SelectDatabaseTablesButton_Click,
                // whose Parent is its database node.
                TreeViewItem selectedItem = (TreeViewItem)databasesTreeView.SelectedItem;
                // When a database node is selected, its Parent is the TreeView itself. The cast
                // then throws, the empty catch hides it, and nothing happens.
                TreeViewItem parent = (TreeViewItem)selectedItem.Parent;
                con.server = server;
                con.user = user;
                con.password = password;
                DataTable table = new DataTable();
                con.OpenConnection();
                // Builds "use <database> select * from <table>" with unbracketed names, so names
                // with spaces fail silently in the empty catch.
                SqlCommand command = new SqlCommand("use " + parent.Header.ToString() + " select * from " + selectedItem.Header.ToString(), con.conn);
                // The text is copied into queryTextBox so it can be edited and rerun through
                // executeWritenQueryButton_Click.
                queryTextBox.Text = command.CommandText;
                SqlDataAdapter da = new SqlDataAdapter(command);

                da.Fill(table);


                dataGrid1.AutoGenerateColumns = true;
                dataGrid1.ItemsSource = table.DefaultView;
                con.conn.Close();


            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Repairs each checked database in dataGrid1 in this order: emergency mode, a check,
        /// single user with rollback, a check with REPAIR_ALLOW_DATA_LOSS, which can remove data,
        /// and then multi-user.
        /// </summary>
        private void repairProblemDatabases_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                var dataView = dataGrid1.ItemsSource as DataView;


                foreach (DataRowView rowView in dataView)
                {
                    if (Convert.ToBoolean(rowView["Checkbox"]))
                    {


                        con.server = server;
                        con.user = user;
                        con.password = password;
                        con.OpenConnection();
                        // Names appear unbracketed in ALTER and quoted inside DBCC, so they must
                        // be plain identifiers without quotes.
                        con.SqlQuery(@"
ALTER DATABASE " + rowView.Row[0].ToString() + @" SET EMERGENCY;
DBCC CHECKDB ( '" + rowView.Row[0].ToString() + @"' ) ;
ALTER DATABASE " + rowView.Row[0].ToString() + @" SET SINGLE_USER WITH ROLLBACK IMMEDIATE;
DBCC CHECKDB ( '" + rowView.Row[0].ToString() + @"' , REPAIR_ALLOW_DATA_LOSS);
ALTER DATABASE " + rowView.Row[0].ToString() + @" SET MULTI_USER;");
                        con.NonQueryEx();
                    }
                }

                System.Windows.Forms.DialogResult result2 = System.Windows.Forms.MessageBox.Show("Всички избрани бази са поправени! Желаете ли обновяване на DatabaseCatalog?", "Success!", System.Windows.Forms.MessageBoxButtons.YesNo);
                if (result2 == System.Windows.Forms.DialogResult.Yes)
                {
                    refreshDBCatalogButton_Click(this,null);
                }



            }
            catch(Exception)
            {
                // Any exception, including errors reported by DBCC, shows the same text as a
                // successful repair and reloads the problem list.
                MessageBox.Show("Базата данни е поправена.");
                loadProblemDatabases_Click(this, null);
            }



        }

        /// <summary>
        /// Loads the ProblemDatabases resource into dataGrid1 with an unchecked Checkbox column for
        /// the repair button.
        /// </summary>
        private void loadProblemDatabases_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                con.server = server;
                con.user = user;
                con.password = password;
                con.OpenConnection();

                DataColumn checkedColumn = new DataColumn("Checkbox", typeof(bool));
                checkedColumn.DefaultValue = false;
                // The resource's first column must be the database name, since
                // repairProblemDatabases_Click reads Row[0].
                con.SqlQuery(Helper.Properties.Resources.ProblemDatabases);
                DataTable load = con.QueryEx();
                load.Columns.Add(checkedColumn);
                dataGrid1.ItemsSource = load.DefaultView;



            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }


        }

        /// <summary>
        /// Resets the server's stored local name when it differs from the machine-based name.
        /// </summary>
        private void fixGDPRButton_Click(object sender, RoutedEventArgs e)
        {



            try
            {
                con.server = server;
                con.user = user;
                con.password = password;
                con.OpenConnection();

                // For example, @@SERVERNAME 'OLDPC' against ServerName 'NEWPC' drops OLDPC with
                // its remote logins and adds NEWPC as the local server. The new name takes effect
                // after the service restarts, which the final message asks for.
                con.SqlQuery(" Use Master\r\n" +
                    "IF (select SERVERPROPERTY('ServerName')) <> (SELECT @@Servername )\r\n" +
                    "begin\r\n" +
                    "DECLARE @SQL VARCHAR(256), @oldsvrname varchar(128), @newsvrname varchar(128)\r\n" +
                    "select @oldsvrname = cast(@@servername as varchar(128)), @newsvrname = cast(SERVERPROPERTY('ServerName') as varchar(128))\r\n" +
                    "set @SQL = 'Sp_DropServer @server = ''' + @oldsvrname + ''', @droplogins =''droplogins'''\r\n" +
                    "exec( @SQL)\r\n" +
                    "SET @SQL = 'Sp_Addserver @server =''' + @newsvrname + ''', @local= ''LOCAL'' , @duplicate_ok = ''duplicate_OK'' ' \r\n" +
                    "exec(@SQL )\r\n" +
                    "end\r\n" +

                    "print 'RESTART SERVICES OR REBOOT' ");


                con.NonQueryEx();
                con.conn.Close();
                System.Windows.MessageBox.Show("Заявкат е изпълнена. Нужно е да се рестартира service на SQL Server.");

            }
            catch (Exception ex1)
            {
                System.Windows.MessageBox.Show(ex1.Message);
            }





        }


        public string WindowTitle
        {
            get
            {
                Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                return "MyTitle v" + version;
            }
        }

        private void fixWarehouseProButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // Runs three shell commands through ProcessStart.startProcess: two file deletions
                // and one registry value deletion under the 32-bit HKLM view. The catch sees only
                // exceptions that startProcess itself throws.
                ProcessStart.startProcess("del \"C:\\windows\\assembly\\GAC_MSIL\\Operations\\3.0.1.0__14a76cee500f0423\\Integration.dll\"");
                ProcessStart.startProcess("del \"C:\\Program Files(x86)\\Telbebex\\Warehouse Pro\\Integration.res\"");
                ProcessStart.startProcess("reg delete HKEY_LOCAL_MACHINE\\SOFTWARE\\WOW6432Node\\Telbebex  /v Integration /f");
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }


        }

        private void DatabaseForQueryComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }



        /// <summary>
        /// Builds a two-level tree of user databases and their tables, in name order;
        /// selectAllMenuItem_Click depends on this parent-child layout.
        /// </summary>
        private void SelectDatabaseTablesButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Cleared first so that a repeated click rebuilds the tree instead of appending to
                // it.
                databasesTreeView.Items.Clear();
                con.server = server;
                con.user = user;
                con.password = password;
                con.OpenConnection();

                // The four system databases are excluded, as in the backup-all script.
                con.SqlQuery("SELECT name FROM master..sysdatabases\r\nWHERE name NOT IN ('master', 'tempdb', 'model', 'msdb')  order by name");
                SqlDataReader dataReader = con.cmd.ExecuteReader();
                while (dataReader.Read())
                {
                    TreeViewItem treeViewItemDatabases = new TreeViewItem();
                    treeViewItemDatabases.Header = dataReader["name"].ToString();
                    databasesTreeView.Items.Add(treeViewItemDatabases);
                }


                // Opens a fresh connection per database. One failing database ends the loop, and
                // the catch reports it.
                foreach (TreeViewItem row in databasesTreeView.Items)
                {

                    //get tables for one database
                    con.server = server;
                    con.user = user;
                    con.password = password;
                    con.OpenConnection();
                    // INFORMATION_SCHEMA.TABLES includes views as well as tables, so both appear
                    // as children.
                    con.SqlQuery("use " + row.Header.ToString() + " SELECT table_name FROM INFORMATION_SCHEMA.TABLES order by table_name");
                    SqlDataReader dR = con.cmd.ExecuteReader();
                    while (dR.Read())
                    {
                        TreeViewItem treeViewItemTables = new TreeViewItem();
                        treeViewItemTables.Header = dR["table_name"].ToString();
                        row.Items.Add(treeViewItemTables);
                    }
                }
            }
            catch(Exception c)
            {
                MessageBox.Show("Грешка при база "+c.Message);
            }

        }

        private void SendMailButton_Click(object sender, RoutedEventArgs e)
        {

            // Empty entries, which the drop-down inserts between names, send nothing. A null
            // selection throws out of the handler.
            if(AccountingQuestionsCombobox.SelectedValue.ToString() != "")
            {
                Microsoft.Office.Interop.Outlook.Application oApp = new Microsoft.Office.Interop.Outlook.Application();

                Microsoft.Office.Interop.Outlook.MailItem oMsg = (Microsoft.Office.Interop.Outlook.MailItem)oApp.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem);
                oMsg.To = emailTextBox.Text;
                oMsg.Subject = "Тест за автоматизация";
                oMsg.Body = "Тест за автоматизация брак меее";

                // Attaches `<working folder>\PDF\Accounting\<selected name>.pdf`, which must
                // exist, by value at position 1 in the message body.
                oMsg.Attachments.Add(System.IO.Directory.GetCurrentDirectory()+"\\PDF\\Accounting\\"+AccountingQuestionsCombobox.SelectedValue.ToString()+".pdf", Microsoft.Office.Interop.Outlook.OlAttachmentType.olByValue, 1);
                            oMsg.Send();
            }
          



        }

        private void SearchEmailEIKButton_Click(object sender, RoutedEventArgs e)
        {
            //check for internal users
            string externalIp = GetExternalIp();
            // Same public-address check as the constructor: the internal host name is used on a
            // match, and the address directly otherwise.
            if (externalIp == "203.0.113.10\n")
            {
                try
                {

                    // Connects with the appSettings keys eikUser and eikPass, not with the
                    // window's credentials.
                    string eikConnectionString = "Server=intranet.example;Database=FAKTURI2017;User Id=" + ConfigurationManager.AppSettings["eikUser"] + ";Password=" + ConfigurationManager.AppSettings["eikPass"] + ";TrustServerCertificate=True;";
                    SqlConnection connection = new SqlConnection(eikConnectionString);
                    // The ID typed into the email box is bound as @bulstat, and only the first
                    // matching email is read.
                    string script = "select top(1) email from partners where Bulstat=@bulstat";



                    connection.Open();

                    SqlCommand cmd = new SqlCommand(script, connection);
                    cmd.Parameters.AddWithValue("@bulstat", emailTextBox.Text);
                    // When a row is found, the box's ID is replaced by the email; with no match
                    // the box keeps the typed ID.
                    SqlDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        emailTextBox.Clear();
                        emailTextBox.Text = dr["email"].ToString();
                    }
                    connection.Close();
                }
                catch (Exception r)
                {
                    MessageBox.Show(r.Message);
                }
            }
            else
            {
                try
                {
                    // Same lookup as the branch above, differing only in the server host.
                    string eikConnectionString = "Server=203.0.113.10;Database=FAKTURI2017;User Id=" + ConfigurationManager.AppSettings["eikUser"] + ";Password=" + ConfigurationManager.AppSettings["eikPass"] + ";TrustServerCertificate=True;";
                    SqlConnection connection = new SqlConnection(eikConnectionString);
                    string script = "select top(1) email from partners where Bulstat=@bulstat";



                    connection.Open();

                    SqlCommand cmd = new SqlCommand(script, connection);
                    cmd.Parameters.AddWithValue("@bulstat", emailTextBox.Text);
                    SqlDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        emailTextBox.Clear();
                        emailTextBox.Text = dr["email"].ToString();
                    }
                    connection.Close();
                }
                catch (Exception r)
                {
                    MessageBox.Show(r.Message);
                }
            }

        }

        private void AccountingQuestionsCombobox_DropDown(object sender, EventArgs e)
        {
            // Rebuilt on every drop-down so files added since the last opening appear.
            AccountingQuestionsCombobox.Items.Clear();
            // Uses the working directory, not the application folder, so the PDF folder must sit
            // under wherever the program was started from.
            var names = Directory.GetFiles(Directory.GetCurrentDirectory()+ "\\PDF\\Accounting\\", "*.pdf");
            foreach (var name in names)
            {
                // Takes the file name after the last backslash and drops the final extension, for
                // example "Q1.v2.pdf" gives "Q1.v2".
                var fileName = name.Substring(name.LastIndexOf("\\") +1);
                var questionName= fileName.Substring(0, fileName.LastIndexOf("."));

                // An empty entry precedes each name, so the list alternates "", "A", "", "B";
                // SendMailButton_Click ignores the empty ones.
                AccountingQuestionsCombobox.Items.Add("");
                AccountingQuestionsCombobox.Items.Add(questionName);
            }

        }

        /// <summary>
        /// Same listing as the accounting drop-down, from the Warehouse PDF folder, with the same
        /// alternating empty entries.
        /// </summary>
        private void WarehouseQuestionsCombobox_DropDown(object sender, EventArgs e)
        {
            WarehouseQuestionsCombobox.Items.Clear();
            var names = Directory.GetFiles(Directory.GetCurrentDirectory() + "\\PDF\\Warehouse\\", "*.pdf");
            foreach (var name in names)
            {
                var fileName = name.Substring(name.LastIndexOf("\\") + 1);
                var questionName = fileName.Substring(0, fileName.LastIndexOf("."));

                WarehouseQuestionsCombobox.Items.Add("");
                WarehouseQuestionsCombobox.Items.Add(questionName);
            }
        }
    }
}
