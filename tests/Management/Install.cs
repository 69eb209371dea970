using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using EvriRio;

namespace Tests.Management
{
    /// <summary>
    /// A fresh installation as Management's onStartup leaves it behind the licence check: root
    /// created and migrated, an empty licence, the first user made by UserSelection. Forms of the
    /// program (internal classes) are made and their handlers called by name.
    /// </summary>
    public sealed class Install : IDisposable
    {
        public readonly SqliteFolder Folder = new SqliteFolder();
        public readonly global::Em.EmEnvironment Environment;
        static readonly Assembly Program = typeof(global::Management.MainForm).Assembly;

        public Install()
        {
            Environment = (global::Em.EmEnvironment)Folder.Prepare(new global::Em.EmEnvironment());
            Environment.License = new global::EvriRio.License.QuarofenLicense();
            Environment.User = QuarofenUi.UserSelection(Environment.RootTables, null, UserRight.None, true);
        }

        public RootDatabase Root { get { return Environment.RootTables; } }

        public static object New(string typeName, params object[] args)
        {
            return Activator.CreateInstance(Program.GetType("Management." + typeName, true),
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
        }

        public static object Call(object target, string name, params object[] args)
        {
            var type = target as Type ?? target.GetType();
            var method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            try { return method.Invoke(target is Type ? null : target, args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }

        public static object Field(object target, string name)
        {
            return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        public static object Property(object target, string name)
        {
            return target.GetType().GetProperty(name).GetValue(target, null);
        }

        /// <summary>Types into a dialog's text boxes in order, as the user would before OK.</summary>
        public static Action<Form> Typing(params string[] texts)
        {
            return form =>
            {
                var boxes = form.Controls.OfType<TextBox>().ToList();
                for (int i = 0; i < texts.Length && i < boxes.Count; i++) boxes[i].Text = texts[i];
                form.ValidateChildren();
            };
        }

        /// <summary>The program's main form as onStartup leaves it (its environment set).</summary>
        public static global::Management.MainForm Main(global::Em.EmEnvironment environment)
        {
            var main = new global::Management.MainForm();
            typeof(global::Management.MainForm).GetField("environment", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(main, environment);
            return main;
        }

        /// <summary>ManageCompaniesForm, as the Εταιρίες menu opens it.</summary>
        public QuarofenForm Companies()
        {
            var form = (QuarofenForm)New("ManageCompaniesForm", Environment);
            form.Show();
            return form;
        }

        public void Dispose()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList()) form.Dispose();
            Environment.RootTables.CloseDatabase();
            Folder.Dispose();
        }
    }
}
