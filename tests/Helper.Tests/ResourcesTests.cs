/*
 * Checks the project's resources: every stored query name must be listed by callAllResources and
 * have non-blank text, the listed names must be in strict ordinal order, and the query and tool
 * command strings must be present.
 */
using Helper.Properties;
using Xunit;

namespace Helper.Tests
{
    public class ResourcesTests
    {
        // the names that MainWindow.listBox_SelectionChanged handles
        private static readonly string[] StoredQueries =
        {
            "archiveAllDatabasesResource", "TRZPro_FIX_FormulaSalaryHistory_Duplication",
            "InvoicePro_Fix__database_conversion_from_1_xx_to_2_xx", "TRZPro_UpdateEKATTE",
            "DeltaPro_SP_RebuildAccountsTree", "DeltaPro_fix_Разлика_в_начални_и_крайни_салда",
            "DeltaPro_spPartnerDebtsReport1", "DeltaPro_spPartnerDebtsReport2",
            "DeltaPro_spPartnerDebtsReport3", "DeltaPro_spPartnerDebtsReport4",
            "DeltaPro_FixCashBookReport", "WarehousePro_Insert_Templates", "WarehousePro_Calculate_VAT",
            "WarehousePro_Rebuild_Diff", "WarehousePro_Rebuild_Store", "WarehousePro_Dublicate_Docs",
            "WarehousePro___Qtty_Diff", "TRZPro_UpdateSalaryMonthTime",
            "TRZPro___Delete_Възнаграждение_за_отработени_дни_СОЛ", "TRZPro_Delete_Code_999",
            "TRZPro_Update_SalaryMonth_Days", "TRZPro_Delete_Фиксиран_Доход_ТД", "TRZPro_EnumDekl1Fix",
            "DeltaPro_Редакция_на_контиране", "DeltaPro_FixAccountingPaymentDetail",
            "TRZPro_change_collation1", "TRZPro_change_collation2", "TRZPro_change_collation3",
            "TRZPro_change_collation4", "DeltaPro_Премахване_на_дублирани_основания_и_забележки",
            "RebuildIndexes", "TrzPro_Изтриване_на_отпуск_от_минали_години_за_списък_от_служители",
            "TrzPro_Copy_Salary_Month", "TRZPro___update_calendar_03_04_2019",
            "TRZPro_RepairDifferencesBetweenEventsAndEventPayments",
        };

        [Fact]
        public void StoredQueriesAreListedAndHaveText()
        {
            var listed = callResources.callAllResources();
            Assert.All(StoredQueries, name =>
            {
                // Contains matches the exact name, so a renamed resource fails here, and
                // Assert.All names the item that failed.
                Assert.Contains(name, listed);
                // GetString with Resources.Culture looks the text up the same way the generated
                // properties do, and the name is passed as the failure message, so a blank entry
                // names itself.
                Assert.False(string.IsNullOrWhiteSpace(Resources.ResourceManager.GetString(name, Resources.Culture)), name);
            });
        }

        [Fact]
        public void StoredQueriesListIsSorted()
        {
            var names = callResources.callAllResources();
            // Strict less-than also rejects two equal neighbours; with zero or one name the loop
            // never runs and the test passes.
            for (int i = 1; i < names.Count; i++)
            {
                // The message shows the pair that is out of order, such as "b / a".
                Assert.True(string.CompareOrdinal(names[i - 1], names[i]) < 0, names[i - 1] + " / " + names[i]);
            }
        }

        [Fact]
        public void QueriesAndToolsCommandsHaveText()
        {
            // Reading each generated property fails the build if a resource is removed; the check
            // below catches the ones left empty.
            string[] texts =
            {
                Resources.AllDatabasesQuery, Resources.databaseCatalogResource, Resources.RefreshDBCatalog,
                Resources.SelectSingleUserQuery, Resources.select_collations, Resources.ProblemDatabases,
                Resources.openControlPanelResource, Resources.openFireWallResource,
                Resources.openRegionAndLanguageResource, Resources.openProgramsAndFeaturesResource,
                Resources.openCMDResource, Resources.openCMDRunAsResource, Resources.openServicesResource,
                Resources.openSQLDirResource, Resources.openSQLPortsResource,
            };
            // A null, empty or whitespace-only string fails, and Assert.All reports every failing
            // index, not just the first.
            Assert.All(texts, text => Assert.False(string.IsNullOrWhiteSpace(text)));
        }
    }
}
