using System.Windows;
using System.Windows.Controls;

namespace RenreLia.Views
{
    /// <summary>
    /// ViewMainTemp.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ViewMainTemp : UserControl
    {
        // MainWindow.xaml 페이지
        MainWindow main = System.Windows.Application.Current.MainWindow as MainWindow;
        public ViewMainTemp()
        {
            InitializeComponent();

            // The main window is hidden as soon as this view is built.
            main.Hide();
        }
    }
}
