namespace Container.StatusControl
{
    /// <summary>
    /// State of the backup system as the status view shows it; Message carries the friendly error
    /// text, kept on Stopped so the reason of the stop stays visible.
    /// </summary>
    public class SystemStatusText
    {
        public enum SystemStatus
        {
            Running,
            BackingUp,
            Stopped,
            Error
        }

        public SystemStatusText(SystemStatus status, string message)
        {
            this.Status = status;
            this.Message = message ?? string.Empty;
        }

        public SystemStatus Status { get; private set; }

        public string Message { get; private set; }

        /// <summary>
        /// The text shown, e.g. "Stopped: Backup is not performed".
        /// </summary>
        public string Text
        {
            get
            {
                switch (this.Status)
                {
                    case SystemStatus.Running:
                        return "Running";
                    case SystemStatus.BackingUp:
                        return "Backing up...";
                    case SystemStatus.Stopped:
                        return string.IsNullOrEmpty(this.Message) ? "Stopped" : "Stopped: " + this.Message;
                    default:
                        return "Error: " + this.Message;
                }
            }
        }
    }
}
