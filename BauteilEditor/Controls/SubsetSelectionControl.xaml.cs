using System.Windows;
using System.Windows.Controls;

namespace BauteilEditor.Controls
{
    /// <summary>
    /// Interaction logic for SubsetSelectionControl.xaml
    /// </summary>
    public partial class SubsetSelectionControl : UserControl
    {
        /// <summary>
        /// Setting AvailableItems, or an update of its binding, reloads the list.
        /// </summary>
        public static readonly DependencyProperty AvailableItemsDependencyProperty =
            DependencyProperty.Register(nameof(AvailableItems), typeof(string[]), typeof(SubsetSelectionControl),
                new PropertyMetadata((d, e) => ((SubsetSelectionControl) d).ReloadItems()));

        public SubsetSelectionControl()
        {
            InitializeComponent();
        }

        public string[] AvailableItems
        {
            get => (string[]) GetValue(AvailableItemsDependencyProperty);
            set => SetValue(AvailableItemsDependencyProperty, value);
        }

        private void ListBox_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ReloadItems();
        }

        /// <summary>
        /// The list shows the array as it is when AvailableItems or the list's DataContext changes;
        /// changes inside the same array are not picked up.
        /// </summary>
        private void ReloadItems()
        {
            ListBox.ItemsSource = AvailableItems;
        }
    }
}
