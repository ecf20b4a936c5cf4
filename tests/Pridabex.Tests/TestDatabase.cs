using System;
using System.Globalization;
using System.IO;
using System.Threading;
using ixsaNex.Pridabex.Biz;
using Xunit;

// The database folders and the connection string are static settings of the program (Consts), so
// the tests that use them run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Pridabex.Tests
{
    // Gives a test a fresh database of its own, made the way the program makes it at start-up:
    // the data folders of Consts (database, backup, log, forecast) and the connection string are
    // pointed at a new temp folder, and DBCEManager.Init creates PRIDABEX.sdf there from the
    // install scripts. The thread runs in the installation's culture (es-ES, as the seeded
    // language parameter), which the program takes for granted (the sales sync reads its region).
    // Dispose deletes the folder and gives the thread back its culture.
    //
    //     using (new TestDatabase())
    //     {
    //         ... calls to services or data access, all on the fresh database ...
    //     }
    public sealed class TestDatabase : IDisposable
    {
        readonly CultureInfo culture = Thread.CurrentThread.CurrentCulture, uiCulture = Thread.CurrentThread.CurrentUICulture;

        public TestDatabase()
        {
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo("es-ES");
            Folder = Path.Combine(Path.GetTempPath(), "pridabex-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Consts.COMMON_DATABASE_APP_DATA = Sub("DataBase");
            Consts.COMMON_BACKUP_APP_DATA = Sub("Backup");
            Consts.COMMON_LOG_APP_DATA = Sub("Log");
            Consts.COMMON_FORECAST_APP_DATA = Sub("Forecast");
            Consts.COMMON_FORECAST_SCRIPT_ROLLBACK_APP_DATA = Sub("Forecast" + Path.DirectorySeparatorChar + "Temp");
            Consts.ConnectionString = string.Format("Data Source={0}PRIDABEX.sdf", Consts.COMMON_DATABASE_APP_DATA);
            DBCEManager.Init();
        }

        public string Folder { get; private set; }

        string Sub(string name)
        {
            return Folder + name + Path.DirectorySeparatorChar;
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = uiCulture;
            // A timer of the program may still be writing there; the folder is then left behind.
            try
            {
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
