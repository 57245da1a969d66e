using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ObdaLin
{
    /// <summary>
    /// Base of the measurement panels of the initialize dialog: a tab control with a
    /// Measurements, a Settings and an Alerts page, which the subclass's designer code fills.
    /// A control's Tag is { help text, display name, saved states, error message }; only the
    /// measurement check boxes carry the last two. The name given is the panel's Text.
    /// </summary>
    public abstract class MeasurementPanel : UserControl
    {
        protected Panel pnlMeasurement;
        protected TabControl tabSettings;
        protected TabPage tabPageMeasurements;
        protected TabPage tabPageSettings;
        protected TabPage tabPageAlerts;

        protected MeasurementPanel(string Name)
        {
            pnlMeasurement = new Panel();
            tabSettings = new TabControl();
            tabPageMeasurements = new TabPage("Measurements");
            tabPageSettings = new TabPage("Settings");
            tabPageAlerts = new TabPage("Alerts");

            SuspendLayout();
            tabSettings.Dock = DockStyle.Fill;
            tabSettings.TabPages.Add(tabPageMeasurements);
            tabSettings.TabPages.Add(tabPageSettings);
            tabSettings.TabPages.Add(tabPageAlerts);
            pnlMeasurement.Dock = DockStyle.Fill;
            pnlMeasurement.Controls.Add(tabSettings);
            Controls.Add(pnlMeasurement);
            Size = new Size(360, 240);
            Text = Name;
            ResumeLayout(false);
        }

        /// <summary>
        /// Drops the pages the designer left empty and, when none is left, says so in place of
        /// the tabs. It also sends F1 on the pages' controls to MeasurementPanel_HelpRequested.
        /// </summary>
        protected void UpdateNoPanel()
        {
            foreach (TabPage page in new TabPage[] { tabPageMeasurements, tabPageSettings, tabPageAlerts })
            {
                if (page.Controls.Count == 0)
                    tabSettings.TabPages.Remove(page);
                foreach (Control c in page.Controls)
                    c.HelpRequested += new HelpEventHandler(MeasurementPanel_HelpRequested);
            }
            if (tabSettings.TabPages.Count == 0)
            {
                Label none = new Label();
                none.Text = "This measurement has no parameters to set.";
                none.Dock = DockStyle.Fill;
                none.TextAlign = ContentAlignment.MiddleCenter;
                tabSettings.Visible = false;
                pnlMeasurement.Controls.Add(none);
            }
        }

        /// <summary>
        /// Runs all three checks, each of which also enables or disables controls, so none is
        /// skipped after a failure. Measurements go first: the other two read what it sets.
        /// </summary>
        public bool ValidateParameters()
        {
            bool measurements = ValidateMeasurements();
            bool settings = ValidateSettings();
            bool alerts = ValidateAlerts();
            return measurements && settings && alerts;
        }

        protected void validate_control(object sender, EventArgs e)
        {
            ValidateParameters();
        }

        /// <summary>
        /// Never cancels, so focus can leave a box that holds a bad value; the box shows red.
        /// </summary>
        protected void cancel_validate_control(object sender, CancelEventArgs e)
        {
            ValidateParameters();
        }

        protected void MeasurementPanel_HelpRequested(object sender, HelpEventArgs hevent)
        {
            Control ctrl = sender as Control;
            string[] tag = ctrl == null ? null : ctrl.Tag as string[];
            if (tag == null || tag.Length < 2)
                return;
            HelpPopup.DisplayHelpPopup(ctrl, tag.Length > 3 ? tag[3] : "", tag[0], tag[1], "");
            hevent.Handled = true;
        }

        protected virtual bool ValidateMeasurements()
        {
            return true;
        }

        protected abstract bool ValidateSettings();

        protected abstract bool ValidateAlerts();

        /// <summary>
        /// Called whenever the panel is switched on or off through Enabled; switched back on, it
        /// checks its values again.
        /// </summary>
        protected virtual void EnableDisable(bool enable)
        {
            if (enable)
                ValidateParameters();
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            EnableDisable(Enabled);
        }
    }
}
