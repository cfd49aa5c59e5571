/*
 * Records, once at construction, which of the main window's thirteen pane groups held each tool
 * pane, so the group can be looked up for a pane later; only items that are RadPane count, and a
 * pane not seen then gives null.
 */
using System.Collections.Generic;
using System.Linq;
using Talrovel.Common.ViewManagement;
using Telerik.Windows.Controls;

namespace CalHydra.Docking
{
    /// <summary>
    /// The pane groups that the tool views stand in when the window is built.
    /// </summary>
    public class ToolViewDefaults : IToolViewDefaults
    {
        private readonly Dictionary<RadPane, RadPaneGroup> _defaultGroups = new Dictionary<RadPane, RadPaneGroup>();

        public ToolViewDefaults(MainWindow window)
        {
            var groups = new[]
            {
                window.LeftTopPane, window.LeftPane, window.LeftBottomPane,
                window.TopLeftPane, window.TopPane, window.TopRightPane,
                window.BottomLeftPane, window.BottomPane, window.BottomRightPane,
                window.RightTopPane, window.RightPane, window.RightBottomPane,
                window.MainPane
            };
            foreach (var group in groups)
            {
                foreach (var pane in group.Items.OfType<RadPane>())
                {
                    // The indexer instead of Add means a pane found in two groups keeps the later
                    // group of the array rather than throwing.
                    _defaultGroups[pane] = group;
                }
            }
        }

        public RadPaneGroup GetDefaultPaneGroup(RadPane pane)
        {
            return _defaultGroups.TryGetValue(pane, out var group) ? group : null;
        }
    }
}
