/*
 * Code-behind for the MTBA view that only loads its XAML-defined components.
 */
using System.Windows;
using System.Windows.Controls;
using Zallavo.SemiFramework.MTBA.ViewModel;

namespace Zallavo.SemiFramework.MTBA.View
{
    /// <summary>
    /// MTBAView.xaml 的互動邏輯
    /// </summary>
    public partial class MTBAView
    {
        public MTBAView()
        {
            InitializeComponent();
        }
        
    }
}
