using System.Reflection;
using System.Windows;

namespace CalHydra.Updater
{
    /// <summary>
    /// Checks for a newer version of the program. No update source is set up, so there is never
    /// one to offer.
    /// </summary>
    public class Update
    {
        /// <summary>
        /// An automatic check stays silent; a check the user asked for shows its result.
        /// </summary>
        public void CheckForUpdates(bool automatic)
        {
            if (!automatic)
            {
                MessageBox.Show("Keine Updatequelle eingerichtet. Installierte Version: " +
                    Assembly.GetExecutingAssembly().GetName().Version, "CalHydra");
            }
        }
    }
}
