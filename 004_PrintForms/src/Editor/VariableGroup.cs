/*
 * Groups Variable entries under a caption and a relation name; callers add to the list that
 * Variables returns.
 */
using System.Collections.Generic;

namespace PrintForms.Editor
{
    public class VariableGroup
    {
        public string Caption;
        public string RelationName;

        List<Variable> variables = new List<Variable>();

        public VariableGroup(string caption)
        {
            Caption = caption;
            // Starts with an empty string rather than null, while the two-argument constructor
            // stores whatever it is given.
            RelationName = string.Empty;
        }

        public VariableGroup(string caption, string relationName)
        {
            Caption = caption;
            RelationName = relationName;
        }

        public List<Variable> Variables { get { return variables; } }
    }
}
