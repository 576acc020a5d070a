// The outside checker's part: loads the two RENRILIO libraries as a CLR host does, calls their
// static methods by name, in the order given, and prints what each returns.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;

static class CheckerHost
{
    static readonly Type[] Libraries = {
        Type.GetType("RENRILIO.ExchangeSupport, ExchangeSupport", true),
        Type.GetType("RENRILIO.SharePoint_Control, SharePoint_Control", true) };

    // CheckerHost Method [argument ...] [-- Method [argument ...]] ...
    static void Main(string[] args)
    {
        for (int start = 0; start < args.Length; )
        {
            int end = Array.IndexOf(args, "--", start);
            if (end < 0)
            {
                end = args.Length;
            }
            Call(args[start], args.Skip(start + 1).Take(end - start - 1).ToArray());
            start = end + 1;
        }
    }

    // Arguments are converted to the parameter types (string, bool, char[]); an ArrayList
    // parameter gets a new empty list, printed after the call.
    static void Call(string name, string[] texts)
    {
        MethodInfo method = Libraries.Select(t => t.GetMethod(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            .First(m => m != null);
        ParameterInfo[] parameters = method.GetParameters();
        object[] arguments = new object[parameters.Length];
        int text = 0;
        for (int i = 0; i < parameters.Length; i++)
        {
            Type type = parameters[i].ParameterType;
            arguments[i] = type == typeof(ArrayList) ? new ArrayList()
                : type == typeof(char[]) ? texts[text++].ToCharArray()
                : Convert.ChangeType(texts[text++], type);
        }
        object result = method.Invoke(null, arguments);
        Console.WriteLine(name + " returned:");
        Print(result);
        for (int i = 0; i < parameters.Length; i++)
        {
            if (arguments[i] is ArrayList)
            {
                Console.WriteLine(parameters[i].Name + ":");
                Print(arguments[i]);
            }
        }
    }

    // Array items one a line
    static void Print(object value)
    {
        if (value is IEnumerable && !(value is string))
        {
            foreach (object item in (IEnumerable)value)
            {
                Console.WriteLine(item);
            }
        }
        else
        {
            Console.WriteLine(value ?? "null");
        }
    }
}
