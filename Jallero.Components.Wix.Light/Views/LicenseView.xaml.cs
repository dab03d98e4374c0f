/*
 * Code-behind for the license page view. It fills the rich text box with the license RTF whenever
 * the data context becomes a license view model, and clears it for any other data context.
 */
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Jallero.Components.Wix.Light.ViewModels;

namespace Jallero.Components.Wix.Light.Views
{
    /// <summary>
    /// Логика взаимодействия для LicenseView.xaml
    /// </summary>
    public partial class LicenseView : Grid
    {
        public LicenseView()
        {
            DataContextChanged += OnDataContextChanged;
            InitializeComponent();
        }


        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(e.NewValue is LicenseViewModel))
            {
                // Clearing on any other data context means the box never shows stale license text.
                LicenseText.Document.Blocks.Clear();
                return;
            }

            // The RTF resource string is turned back into bytes with the system default encoding
            // so Selection.Load can read it as an RTF stream.
            using (var stream = new MemoryStream(Encoding.Default.GetBytes(Light.Resources.Resources.License)))
            {
                LicenseText.Selection.Load(stream, DataFormats.Rtf);
            }
        }
    }
}
