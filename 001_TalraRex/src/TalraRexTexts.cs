namespace TalraRex
{
    class TalraRexTexts : Container.StaticData.Texts
    {
        /// <summary>
        /// Overrides the base default so that cloud backups are stored under this fixed folder
        /// name.
        /// </summary>
        public override string DropboxDefaultChangeablePath { get => "TalraRex_Storage"; }
    }
}
