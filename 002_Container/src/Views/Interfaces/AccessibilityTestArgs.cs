using System.Threading.Tasks;

namespace Container.Views.Interfaces
{
    /// <summary>
    /// Carries a path to test from a view to its presenter, which puts the running test into
    /// Result for the view to await; an unhandled test resolves to false.
    /// </summary>
    public class AccessibilityTestArgs
    {
        public AccessibilityTestArgs(string remotePath, bool hideOnSuccess)
        {
            RemotePath = remotePath;
            HideOnSucces = hideOnSuccess;
            Result = Task.FromResult(false);
        }

        public string RemotePath { get; private set; }

        /// <summary>
        /// True to hide the tester view when the test succeeds.
        /// </summary>
        public bool HideOnSucces { get; private set; }

        public Task<bool> Result { get; set; }
    }
}
