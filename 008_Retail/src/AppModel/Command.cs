/*
 * Pairs a CommandType with an optional parameter object. The parameterless constructor gives
 * CommandType.None, and ToString shows the type followed by the parameter in parentheses when one
 * is set.
 */
using System;

namespace Retail.AppModel
{
    class Command
    {
        private CommandType type;
        private object param;

        public Command()
            : this(CommandType.None)
        {
        }

        public Command(CommandType type, object param = null)
        {
            this.type = type;
            this.param = param;
        }

        public CommandType Type { get { return type; } }
        public object Param { get { return param; } }

        public override string ToString()
        {
            string s = type.ToString();
            if (param != null)
                s = s + " (" + param.ToString() + ")";

            return s;
        }
    }
}
