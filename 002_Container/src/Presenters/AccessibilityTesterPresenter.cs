namespace Container.Presenters
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Container.Services.BackupEngine;

    /// <summary>
    /// Test backup destination for accessibility
    /// </summary>
    public class AccessibilityTesterPresenter : Interfaces.IAccessibilityTesterPresenter
    {
        private AccessibilityTester accessibilityTester = null;
        private Views.Interfaces.IAccessibilityTesterView view = null;

        /// <summary>
        /// Builder method
        /// </summary>
        /// <param name="tempDirectory">temp direcotry (is needed to create contento test accessibility)</param>
        public AccessibilityTesterPresenter(string tempDirectory, Views.Interfaces.IAccessibilityTesterView view, object parentView, StaticData.ITexts texts)
        {
            // The tester uses tempDirectory to create content for the accessibility test.
            this.accessibilityTester = new AccessibilityTester(tempDirectory);
            this.view = view;
            // The view is initialized once here, and every Run call reuses it.
            this.view.Initialize(parentView, texts);
        }

        /// <summary>
        /// Test accessibility
        /// </summary>
        /// <param name="backupDestination">backup destination to test</param>
        /// <param name="hideOnSuccess">true - hide view if there were no errors</param>
        /// <returns></returns>
        public async Task<bool> Run(Services.BackupEngine.BackupDestinations.IBackupDestination backupDestination, bool hideOnSuccess)
        {
            // when this method can be invoked from different windows/tabs in UI we need to have one responce place (view in this case)
            // that is why I return result and hide view inside of this method

            bool result = false;

            // The in-progress state is shown before awaiting. If the test throws, neither success
            // nor failure is shown and the exception reaches the caller.
            this.view.ShowTestInProgress();

            result = await this.accessibilityTester.IsDestinationAccessible(backupDestination);
            if (result)
            {
                this.view.ShowTestSuccess();
                if (hideOnSuccess)
                {
                    this.view.HideView();
                }
            }
            else
            {
                // A failed test leaves the view open whatever hideOnSuccess is, so the failure
                // stays visible.
                this.view.ShowTestFailure();
            }

            return result;
        }
    }
}
