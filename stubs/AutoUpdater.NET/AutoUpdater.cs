// Stand-in for the AutoUpdater.NET library (package Autoupdater.NET.Official), which no
// registry here serves. It does only what Helper calls: Start(url) reads the update XML at
// url and, when its <version> is newer than the running program's, offers its <url>.
using System;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;

namespace AutoUpdaterDotNET
{
    public static class AutoUpdater
    {
        public static void Start(string url)
        {
            XDocument document = XDocument.Parse(new WebClient().DownloadString(url));
            Version latest = new Version(document.Root.Element("version").Value.Trim());
            string download = document.Root.Element("url").Value.Trim();

            if (latest > Assembly.GetEntryAssembly().GetName().Version)
            {
                DialogResult answer = MessageBox.Show("Има нова версия " + latest + ". Желаете ли да я изтеглите?", "Обновяване", MessageBoxButtons.YesNo);
                if (answer == DialogResult.Yes)
                {
                    Process.Start(download);
                }
            }
        }
    }
}
