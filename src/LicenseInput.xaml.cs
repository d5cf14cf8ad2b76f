/*
 * License entry window. OK accepts the typed key if either license check passes, saves it to the
 * user settings, sets the shared license mode and closes. Otherwise it shows an error box and
 * stays open.
 */
using System.Windows;
using ZalveLia.Resources;
using ZalveLia.Util;
using ZalveLia.ViewModel;

namespace ZalveLia
{
    /// <summary>
    /// LicenseInput.xaml の相互作用ロジック
    /// </summary>
    public partial class LicenseInput : Window
    {
        public LicenseInput()
        {
            InitializeComponent();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            string key = LicenseKey.Text;
            if (LicenceManager.checklicence(key) || LicenceManager.checkNormalLicence(key))
            {
                Properties.Settings.Default.licence = key;
                Properties.Settings.Default.Save();
                // The unlimited check is asked first, so a key passing both checks gives infinite
                // mode.
                ViewModelBase.LicenseMode = LicenceManager.checklicence(key) ? LicenseMode.infinite : LicenseMode.normal;
                Close();
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("ライセンスキーが正しくありません。", Caption.err, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }
    }
}
