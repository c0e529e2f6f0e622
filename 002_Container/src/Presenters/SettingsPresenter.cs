/*
 * Fills the settings view with five fixed backup-period choices and the current period, and can
 * also host a product's custom settings control. The user's choice is turned back into a TimeSpan
 * for the model. Labels and day counts are converted both ways by exact match, so the list and
 * both converters must stay in step.
 */
using System;
using System.Collections.Generic;
using Container.Models.Interfaces;
using Container.Views.Interfaces;
using Container.Presenters.Interfaces;

namespace Container.Presenters
{
    public class SettingsPresenter
    {
        private const string OneDay = "1 day";
        private const string ThreeDays = "3 days";
        private const string OneWeek = "1 week";
        private const string TwoWeeks = "2 weeks";
        private const string OneMonth = "1 month";

        private ISettingsModelOut model = null;
        private ISettingsView view = null;

        private List<string> backupPeriods = new List<string>() { OneDay, ThreeDays, OneWeek, TwoWeeks, OneMonth };

        public SettingsPresenter(ISettingsModel model, ISettingsView view, IRunnable backupDestinationsPresenter, ICustomSettingsPresenter customSettingsPresenter)
        {
            this.model = model;
            this.view = view;

            // Without a custom presenter, the view gets an empty group name and no control.
            if(customSettingsPresenter != null)
            {
                // Throws InvalidOperationException if the stored period is not one of the five,
                // for example 2 days, so the presenter cannot be built for such a config.
                this.view.Setup(backupPeriods, GetStringFromTimeSpan(model.GetCurrentBackupPeriod()), 
                    customSettingsPresenter.CustomSettingsModel.CustomSettingsGroupName,
                    customSettingsPresenter.CustomSettingsView);
            }
            else
            {
                this.view.Setup(backupPeriods, GetStringFromTimeSpan(model.GetCurrentBackupPeriod()), String.Empty, null);
            }
            
            this.view.ShowBackupDestinationsRequested += () => backupDestinationsPresenter.Run(); 
            // The chosen label is converted back into days, so "2 weeks" becomes 14 days; the
            // model only raises an event with it.
            this.view.BackupPeriodChanged += (string p) => model.ChangeBackupPeriod(GetTimeSpanFromText(p));
        }

        private TimeSpan GetTimeSpanFromText(string text)
        {
            if (text == OneDay)
                return TimeSpan.FromDays(1);
            if (text == ThreeDays)
                return TimeSpan.FromDays(3);

            if (text == OneWeek)
                return TimeSpan.FromDays(7);

            if (text == TwoWeeks)
                return TimeSpan.FromDays(14);

            // A month is a flat 30 days, not a calendar month.
            if (text == OneMonth)
                return TimeSpan.FromDays(30);

            throw new InvalidOperationException(String.Format("Can't get TimeSpan from text: {0}", text));
        }

        private string GetStringFromTimeSpan(TimeSpan ts)
        {
            // Exact equality: 1 day plus one second matches nothing and ends in the exception.
            if (ts == TimeSpan.FromDays(1))
                return OneDay;
            if (ts == TimeSpan.FromDays(3))
                return ThreeDays;
            if (ts == TimeSpan.FromDays(7))
                return OneWeek;
            if (ts == TimeSpan.FromDays(14))
                return TwoWeeks;
            if (ts == TimeSpan.FromDays(30))
                return OneMonth;
            throw new InvalidOperationException(String.Format("Can't get stirng from TimeSpan: {0}", ts));
        }
    }
}
