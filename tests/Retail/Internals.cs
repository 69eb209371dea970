using System;
using System.Linq;
using System.Reflection;

namespace Tests.Retail
{
    /// <summary>
    /// Retail, WebServer and PrintForms keep their classes internal (App, SalesScreen,
    /// ServerListener, ...): the tests reach them by name, the way the programs' own code calls them.
    /// </summary>
    public static class Internals
    {
        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        public static Type Type(Assembly assembly, string name)
        {
            return assembly.GetType(name, true);
        }

        public static object New(Assembly assembly, string name, params object[] args)
        {
            return Activator.CreateInstance(Type(assembly, name), All, null, args, null);
        }

        /// <summary>An enum member of an internal enum, e.g. Enum(asm, "Retail.AppModel.CommandType", "EnterQty").</summary>
        public static object Enum(Assembly assembly, string name, string member)
        {
            return System.Enum.Parse(Type(assembly, name), member);
        }

        /// <summary>A method (instance, or static when target is a Type) chosen by name and argument count.</summary>
        public static object Call(object target, string method, params object[] args)
        {
            Type type = target as Type ?? target.GetType();
            MethodInfo m = null;
            for (; m == null; type = type.BaseType)
                m = type.GetMethods(All).FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
            try { return m.Invoke(target is Type ? null : target, args); }
            catch (TargetInvocationException ex) { throw ex.InnerException; }
        }

        public static object Get(object target, string member)
        {
            Type type = target as Type ?? target.GetType();
            object instance = target is Type ? null : target;
            PropertyInfo p = type.GetProperty(member, All);
            return p != null ? p.GetValue(instance) : field(type, member).GetValue(instance);
        }

        public static void Set(object target, string member, object value)
        {
            Type type = target as Type ?? target.GetType();
            object instance = target is Type ? null : target;
            PropertyInfo p = type.GetProperty(member, All);
            if (p != null) p.SetValue(instance, value); else field(type, member).SetValue(instance, value);
        }

        /// <summary>A field of the type or of a base type (private fields are not inherited by reflection).</summary>
        static FieldInfo field(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                FieldInfo f = type.GetField(name, All);
                if (f != null) return f;
            }
            throw new MissingFieldException(name);
        }
    }
}
