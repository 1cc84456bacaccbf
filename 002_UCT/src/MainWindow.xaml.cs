/*
 * Window code-behind that fixes the UI culture, connects the register view's remote read/write and
 * polling hooks to the view model, and forwards menu clicks to it. The view model is taken from
 * DataContext, so these hookups need DataContext to be set when InitializeComponent runs.
 */
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml.Schema;
using System.Xml.Serialization;
using UCT;
using DX80;
using UCT.Utilities;

namespace UCT
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            // WPF bindings use the element's Language for number and date conversion, so this
            // makes bound values format as en-us whatever the system culture.
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.GetCultureInfo("en-us").IetfLanguageTag);
            InitializeComponent();

            // Runs after InitializeComponent because RegisterView and the DataContext only exist
            // once the XAML has loaded.
            RegisterView.RemoteReadFunctionAsync = VM.ReadRegistersAsync;
            RegisterView.RemoteWriteFunctionAsync = VM.WriteRegistersAsync;
            // Polling runs on the token source of the command that started it, so running the
            // command again stops it.
            RegisterView.GetTokenSource = () => RegisterView.TokenSource = VM.CommandTokenSource;
            RegisterViewControl.CancellationAction = RegisterView.StopPolling;
        }

        /// <summary>
        /// The cast throws if DataContext is set to anything other than a MainVM.
        /// </summary>
        private ViewModels.MainVM VM => (ViewModels.MainVM)DataContext;

        private void ConfigureComms_Click(object sender, RoutedEventArgs e)
        {
            VM.ConfigureComms(this);
        }

        private void TrafficWatcher_Click(object sender, RoutedEventArgs e)
        {
            VM.OpenTrafficWatcher(this);
        }

        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            VM.Reset();
        }
    }
}
