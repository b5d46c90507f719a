/*
 * Code-behind for the title banner user control; its constructor only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace sheep.src.Windows.Controls
{
    /// <summary>
    /// Interaction logic for TitleBannerControl.xaml
    /// </summary>
    public partial class TitleBannerControl : UserControl
    {
        public TitleBannerControl()
        {
            InitializeComponent();
        }
    }
}
