// Stand-in for the `java` launcher: `java <full class name> <args...>` runs that class's
// static main(string[]) from the project's assembly. Not the real launcher.
using System;
using System.Linq;
using System.Reflection;

public static class Launcher
{
    public static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("Uso: java <classe> [argumentos...]");
            return 1;
        }
        Type type = typeof(com.zaldera.utils.Verbosity).Assembly.GetType(args[0].Replace('$', '+'));
        MethodInfo main = type?.GetMethod("main", BindingFlags.Public | BindingFlags.Static, null, new Type[] { typeof(string[]) }, null);
        if (main == null)
        {
            Console.Error.WriteLine("Error: Could not find or load main class " + args[0]);
            return 1;
        }
        try
        {
            main.Invoke(null, new object[] { args.Skip(1).ToArray() });
        }
        catch (TargetInvocationException ex)
        {
            Console.Error.WriteLine("Exception in thread \"main\" " + ex.InnerException);
            return 1;
        }
        return 0;
    }
}
