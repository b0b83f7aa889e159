using System.Windows;

namespace BelviLix.Plugins.UI.Brinevan.VentX
{
    /// <summary>
    /// Asks for the insertion height and the air flow of the device to insert into Revit.
    /// </summary>
    public partial class InsertDialogRevit : Window
    {
        public float Offset { get; private set; }
        public float AirFlow { get; private set; }

        public InsertDialogRevit(string applicationName_, float airFlow_)
        {
            InitializeComponent();
            Title = applicationName_;
            AirFlowBox.Text = airFlow_.ToString();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            float offset, airFlow;
            if (InsertDialog.ReadNumber(OffsetBox, "Offset", out offset) && InsertDialog.ReadNumber(AirFlowBox, "Air flow", out airFlow))
            {
                Offset = offset;
                AirFlow = airFlow;
                DialogResult = true;
            }
        }
    }
}
