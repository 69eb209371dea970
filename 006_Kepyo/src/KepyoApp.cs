/*
 * Declares static slots holding one Em, Gl and Sx database each, reachable application-wide.
 */
using System.Windows.Forms;
using EvriRio;
using Em;
using Gl;
using Sx;

namespace Kepyo
{
    class KepyoApp
    {
        public static EmDatabase EmExecutionEnvironment;
        public static GlDatabase GlExecutionEnvironment;
        public static SxDatabase SxExecutionEnvironment;

    }
}
