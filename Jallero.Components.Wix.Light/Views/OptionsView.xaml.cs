/*
 * Code-behind of the options view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Jallero.Components.Wix.Light.Views
{
    public partial class OptionsView : Grid
    {
        public OptionsView()
        {
            InitializeComponent();
        }
    }
}
