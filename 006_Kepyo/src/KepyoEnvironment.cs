/*
 * Extends the shared environment with the current KepyoDatabase and raises KepyoTablesChanged
 * whenever a different instance is assigned.
 */
using System;
using System.Windows.Forms;
using EvriRio;

namespace Kepyo
{
    public class KepyoEnvironment : QuarofenEnvironment
    {
        private KepyoDatabase kepyoTables;

        public event EventHandler KepyoTablesChanged;

        public KepyoEnvironment()
        {
        }

        public KepyoEnvironment(QuarofenEnvironment other) : base(other)
        {
        }

        public KepyoDatabase KepyoTables
        {
            get { return kepyoTables; }

            set
            {
                // Reassigning the same instance raises nothing; replacing it with null or with
                // another instance does.
                if (ReferenceEquals(kepyoTables, value) == false)
                {
                    kepyoTables = value;
                    onKepyoTablesChanged();
                }
            }
        }

        protected virtual void onKepyoTablesChanged()
        {
            // The delegate is null when no handler is subscribed.
            if (KepyoTablesChanged != null)
            {
                KepyoTablesChanged(this, EventArgs.Empty);
            }
        }

    }
}
