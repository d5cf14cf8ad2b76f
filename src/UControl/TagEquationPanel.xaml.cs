/*
 * Code-behind for a panel that only loads its XAML markup; it holds no state or logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using ZalveLia.ViewModel;
using ZalveLia.Resources;

namespace ZalveLia.UControl
{
    /// <summary>
    /// TagEquationPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class TagEquationPanel : UserControl
    {
        public TagEquationPanel()
        {
            InitializeComponent();
        }

    }
}
