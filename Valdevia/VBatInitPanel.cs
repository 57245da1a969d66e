using ObdaLin;
namespace Valdevia
{
    public partial class VBatInitPanel : MeasurementPanel
    {
        public VBatInitPanel() : this("VBatInitPanel") { }

        public VBatInitPanel(string Name)
            : base(Name)
        {
            InitializeComponent();
            // Runs after InitializeComponent so the designer-created tab pages exist.
            UpdateNoPanel();
        }

        // There are no dynamic controls in this panel

        public void SetSettings()
        {
            ValidateParameters();
        }

        /// <summary>
        /// Empty because the panel holds no settings; alerts below likewise.
        /// </summary>
        public void GetSettings()
        {
        }

        public void SetAlerts()
        {
            ValidateParameters();
        }

        public void GetAlerts()
        {
        }

        /// <summary>
        /// Always passes, so the base ValidateParameters call from SetSettings and SetAlerts
        /// succeeds whenever the base checks succeed.
        /// </summary>
        protected override bool ValidateSettings()
        {
            // This panel has no settings to validate
            return true;
        }

        protected override bool ValidateAlerts()
        {
            // This panel has no alerts to validate
            return true;
        }
    }
}
