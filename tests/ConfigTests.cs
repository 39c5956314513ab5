/*
 * Checks that ConfigSystem.LoadConfig fills static fields from the shipped app.cnf, and that
 * values written by SaveConfig come back on the next load.
 */
using System.IO;
using SearchEngine;
using Xunit;

namespace SearchEngine.Tests
{
    // Tests that change ConfigSystem's or DataProvider's static fields share one collection,
    // so they never run in parallel.
    [Collection("Static state")]
    public class ConfigTests
    {
        [Fact]
        public void LoadConfigReadsShippedFile()
        {
            ConfigSystem.LoadConfig();

            // Loading sets DataProvider.CONECTION_STRING as well as ConfigSystem's own fields.
            Assert.Contains("Server=127.0.0.1;Database=story_db", DataProvider.CONECTION_STRING);
            Assert.Equal(new[] { 10, 4, 10, 4 },
                new[] { ConfigSystem._PLEFT, ConfigSystem._PTOP, ConfigSystem._PRIGHT, ConfigSystem._PBOTTOM });
        }

        [Fact]
        public void SavedSettingsLoadBack()
        {
            // The shipped text is kept so the finally block can write it back even when an
            // assertion fails, leaving the file unchanged for other tests.
            string shipped = File.ReadAllText("app.cnf");
            try
            {
                ConfigSystem.LoadConfig();
                ConfigSystem._FONT_SIZE = 26;
                ConfigSystem._EDITOR_MARGIN = "1 2 3 4";
                ConfigSystem.SaveConfig();

                // Clearing both fields first shows that the values after reloading come from the
                // file and not from memory.
                ConfigSystem._FONT_SIZE = 0;
                ConfigSystem._EDITOR_MARGIN = "";
                ConfigSystem.LoadConfig();

                Assert.Equal(26, ConfigSystem._FONT_SIZE);
                Assert.Equal("1 2 3 4", ConfigSystem._EDITOR_MARGIN);
                // After loading, the margin string "1 2 3 4" reads back as _MLEFT 1, _MTOP 2,
                // _MRIGHT 3, _MBOTTOM 4.
                Assert.Equal(new[] { 1, 2, 3, 4 },
                    new[] { ConfigSystem._MLEFT, ConfigSystem._MTOP, ConfigSystem._MRIGHT, ConfigSystem._MBOTTOM });
            }
            finally
            {
                File.WriteAllText("app.cnf", shipped);
                // Reloading the restored file resets the static fields for the rest of the
                // collection.
                ConfigSystem.LoadConfig();
            }
        }
    }
}
