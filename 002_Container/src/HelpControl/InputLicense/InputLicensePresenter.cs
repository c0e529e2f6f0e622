using System;

namespace Container.HelpControl.InputLicense
{
    /// <summary>
    /// Hands the entered key to the licence controller: a valid key closes the dialog, any other
    /// key is refused with a message and the dialog stays open.
    /// </summary>
    internal class InputLicensePresenter
    {
        private LicenseController licenseController = null;
        private IInputLicenseView view = null;

        public InputLicensePresenter(LicenseController licenseController, IInputLicenseView view)
        {
            this.licenseController = licenseController;
            this.view = view;
            this.view.KeyInserted += new Action(view_KeyInserted);
        }

        private void view_KeyInserted()
        {
            if (this.licenseController.SetNewLicenseKey(this.view.Key))
            {
                this.view.CloseView();
            }
            else
            {
                this.view.ShowError("The license key is not valid.");
            }
        }
    }
}
