/*
 * Reads the hold-up key from scripts\Executions.ini into a static field that Main checks,
 * defaulting to J.
 */
using System.Windows.Forms;
using GTA;

namespace Executions
{
    public class Settings : Script
    {
        private ScriptSettings iniFile;

        public static Keys executionKey;

        public Settings()
        {
            iniFile = ScriptSettings.Load(@"scripts\Executions.ini");

            executionKey = iniFile.GetValue<Keys>("keys", "execution_key", Keys.J);
        }
    }
}
