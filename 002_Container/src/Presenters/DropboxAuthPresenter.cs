/*
 * Runs the Dropbox sign-in view as a dialog and keeps the token it reports through AuthCompleted.
 * Because the view is modal, callers read the token with GetAccessToken after Run returns.
 */
using System;
using Container.Presenters.Interfaces;
using Container.Views.Interfaces;
using Container.StaticData;

namespace Container.Presenters
{
    public class DropboxAuthPresenter : IDropboxAuthPresenter
    {
        private string token = String.Empty;
        private IDropboxAuthView view = null;

        public DropboxAuthPresenter(IDropboxAuthView view, object parentView, IStaticData staticData)
        {
            this.view = view;
            this.view.Initialize(parentView, staticData);
            this.view.AuthCompleted += (string token) =>
            {
                this.token = token;
            };
        }

        public string GetAccessToken()
        {
            return this.token;
        }

        public void Run()
        {
            // Cleared first, so a run that ends without AuthCompleted yields an empty token, not
            // an older one.
            this.token = String.Empty;
            this.view.ShowView(true);
        }
    }
}
