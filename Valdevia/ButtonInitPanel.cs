/*
 * Provides a MeasurementPanel that adds no controls of its own: construction only sizes the
 * inherited tab pages and then switches the panel to its empty view, and the two set methods just
 * hand off to the inherited ValidateParameters.
 */
using System.ComponentModel;
using ObdaLin;

namespace Valdevia
{
    /// <summary>
    /// Panel for button-started recording. It has no settings or alerts of its own, so validation
    /// always passes and the get methods do nothing.
    /// </summary>
    public class ButtonInitPanel : MeasurementPanel
    {
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Chains to the named constructor, so both ways of creating the panel lay it out and show
        /// the empty view.
        /// </summary>
        public ButtonInitPanel() : this ("ButtonInitPanel")
        {
            
        }

        public ButtonInitPanel(string Name) : base(Name)
        {
            InitializeComponent();
            // Runs after InitializeComponent, because the base tab controls must be laid out
            // before the panel is shown with no content.
            this.UpdateNoPanel();
        }

        public void SetSettings()
        {
            this.ValidateParameters();
        }

        public void GetSettings()
        {

        }

        public void SetAlerts()
        {
            this.ValidateParameters();
        }

        public void GetAlerts()
        {

        }

        protected override bool ValidateSettings()
        {
            return true;
        }

        protected override bool ValidateAlerts()
        {
            return true;
        }
               
        /// <summary>
        /// Nothing here assigns components, so it stays null and only the base disposal does any
        /// work.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Component Designer generated code

        /// <summary>
        /// Layout of the inherited tab control and panel is suspended first, so that the three page
        /// sizes are applied together when it resumes.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabSettings.SuspendLayout();
            this.pnlMeasurement.SuspendLayout();
            this.SuspendLayout();

            this.tabSettings.TabIndex = 0;
            this.tabSettings.TabStop = false;

            this.tabPageSettings.Location = new System.Drawing.Point(4, 23);
            this.tabPageSettings.Size = new System.Drawing.Size(352, 213);
            this.tabPageAlerts.Location = new System.Drawing.Point(4, 23);
            this.tabPageAlerts.Size = new System.Drawing.Size(352, 213);
            this.tabPageMeasurements.Location = new System.Drawing.Point(4, 23);
            this.tabPageMeasurements.Size = new System.Drawing.Size(352, 213);

            //Configuration Panel            
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ButtonInitPanel";
            this.tabSettings.ResumeLayout(false);
            this.pnlMeasurement.ResumeLayout(false);

            this.ResumeLayout(false);

        }

        #endregion
    }
}
