/*
 * Fixed message keys for log entries about startup, backups and closing.
 */
namespace Utils.Logging
{
    public enum LogMessages { startup, shutdown, documents, pictures, started_backup_thread, nothing_to_backup, started_manual_backup, 
        exception_at_perform_backup, end_backup, closed_in_tray, closed_btn_click, started, started_minimized }
}
