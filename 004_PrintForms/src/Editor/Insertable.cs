/*
 * Describes one thing the editor can insert. It is either a macro string or a variable from a
 * variable group, and all three fields are null for an empty entry.
 */
using EvriRio.PrintForms.Laser;

namespace PrintForms.Editor
{
    class Insertable
    {
        public string Macro = null;
        public VariableGroup VariableGroup;
        public Variable Variable;

        public Insertable()
            : base()
        {
            Macro = null;
            this.Variable = null;
            this.VariableGroup = null;
        }

        public Insertable(VariableGroup group, Variable var) : base()
        {
            Macro = null;
            this.VariableGroup = group;
            this.Variable = var;
        }

        public Insertable(string macro)
            : base()
        {
            Macro = macro;
            this.Variable = null;
            this.VariableGroup = null;
        }

        /// <summary>
        /// True for everything except the exact macro "[canvas]", including variables and the empty
        /// entry.
        /// </summary>
        public bool NeedsCanvas
        {
            get { return (Macro == null || Macro != "[canvas]"); }
        }

        /// <summary>
        /// Null when no group is set, as with macros and the empty entry.
        /// </summary>
        public string GetRelationName()
        {
            if (this.VariableGroup == null) return null;
            return this.VariableGroup.RelationName;
        }
    }
}
