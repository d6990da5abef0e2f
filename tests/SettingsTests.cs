/*
 * Checks where the hotkey comes from. Each case writes scripts\Executions.ini into a new temporary
 * folder, makes that folder the current directory and reloads the scripts, which read
 * execution_key under [keys]. A missing entry or an unknown key name leaves J.
 */
using System;
using System.IO;
using System.Windows.Forms;
using GTA;
using Xunit;

// The scripts share static state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Executions.Tests
{
    public class SettingsTests
    {
        [Theory]
        [InlineData("[keys]\nexecution_key = K", Keys.K)]
        [InlineData("[keys]\nother_key = K", Keys.J)]
        [InlineData("[keys]\nexecution_key = NoSuchKey", Keys.J)]
        public void HotkeyIsReadFromExecutionsIniElseJ(string ini, Keys expected)
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(folder, "scripts"));
            File.WriteAllText(Path.Combine(folder, "scripts", "Executions.ini"), ini);
            string previous = Environment.CurrentDirectory;
            try
            {
                // The settings path is relative, so the current directory decides which file is
                // read; the finally block restores the directory and deletes the folder.
                Environment.CurrentDirectory = folder;
                Host.Load(typeof(Settings).Assembly);
                Assert.Equal(expected, Settings.executionKey);
            }
            finally
            {
                Environment.CurrentDirectory = previous;
                Directory.Delete(folder, true);
            }
        }
    }
}
