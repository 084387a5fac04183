namespace Helper
{
    public class ServerStatus
    {
        // runs "net start" or "net stop" for the SQL Server service
        public static void SQLServiceStatus(string command)
        {
            ProcessStart.startProcess(command);
        }
    }
}
