namespace Em
{
    partial class PurchForm
    {
        #region Component Designer generated code

        /// <summary> 
        /// Απαιτούμενη μέθοδος για την υποστήριξη του σχεδιαστή - μην αλλάξετε 
        /// το περιεχόμενο αυτής της μεθόδου με τον επεξεργαστή κώδικα.
        /// </summary>
        private void InitializeComponent()
        {
            this.AutoScaleBaseSize = new System.Drawing.Size( 8, 14 );
            this.ClientSize = new System.Drawing.Size( 1001, 590 );
            this.Location = new System.Drawing.Point( 0, 0 );
            this.Name = "PurchForm";
        }
        #endregion
    }
}
