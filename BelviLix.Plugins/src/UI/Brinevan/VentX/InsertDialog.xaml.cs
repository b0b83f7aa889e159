using System.Windows;
using System.Windows.Controls;

namespace BelviLix.Plugins.UI.Brinevan.VentX
{
    /// <summary>
    /// Asks for the user code and the air flow of the device to insert.
    /// </summary>
    public partial class InsertDialog : Window
    {
        public string UserCode { get; private set; }
        public float AirFlow { get; private set; }

        public InsertDialog(string applicationName_, string userCode_, float airFlow_)
        {
            InitializeComponent();
            Title = applicationName_;
            UserCodeBox.Text = userCode_;
            AirFlowBox.Text = airFlow_.ToString();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            float airFlow;
            if (ReadNumber(AirFlowBox, "Air flow", out airFlow))
            {
                UserCode = UserCodeBox.Text;
                AirFlow = airFlow;
                DialogResult = true;
            }
        }

        /// <summary>False, after telling the user, when the box holds no number.</summary>
        internal static bool ReadNumber(TextBox box, string name, out float value)
        {
            if (float.TryParse(box.Text, out value))
            {
                return true;
            }
            MessageBox.Show(name + " must be a number.", Window.GetWindow(box).Title, MessageBoxButton.OK, MessageBoxImage.Warning);
            return false;
        }
    }
}
