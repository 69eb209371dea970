namespace EvriRio.Backup
{
    /// <summary>contains info about how a backup will be restored</summary>
    public class RestoreOptions
    {
        /// <summary>
        /// Plain holder; all fields start as their defaults until the caller sets them.
        /// </summary>
        public RestoreType RestoreType;
        public string CompanyId;
        public string DatabaseName;

        public RestoreOptions()
        {
            
        }

    }
}
