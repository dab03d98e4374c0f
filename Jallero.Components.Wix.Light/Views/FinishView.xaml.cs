/*
 * Code-behind for the finish page view: clicking its hyperlink opens the link's address through
 * Process.Start.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Jallero.Components.Wix.Core;

namespace Jallero.Components.Wix.Light.Views
{
    public partial class FinishView : Grid
    {
        public FinishView()
        {
            InitializeComponent();
        }


        public void OnLinkClick(object sender, RoutedEventArgs e)
        {
            var link = (Hyperlink)sender;
            try
            {
                // Only a Win32Exception, such as when no program can open the address, is caught
                // and reported in a message box; other exceptions propagate.
                Process.Start(link.NavigateUri.ToString());
            }
            catch (Win32Exception)
            {
                MessageBox.Show(SR.CannotOpenLink, SR.ErrorMessageTitle);
            }
        }
    }
}
