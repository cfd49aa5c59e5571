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
        /// This is registered without metadata or a change callback, so setting AvailableItems does
        /// not refresh the list by itself.
        /// </summary>
        public static readonly DependencyProperty AvailableItemsDependencyProperty =
            DependencyProperty.Register(nameof(AvailableItems), typeof(string[]), typeof(SubsetSelectionControl));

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
        /// The list shows the array exactly as it is when the list's DataContext changes; later
        /// changes to AvailableItems are not picked up.
        /// </summary>
        private void ReloadItems()
        {
            ListBox.ItemsSource = AvailableItems;
        }
    }
}
