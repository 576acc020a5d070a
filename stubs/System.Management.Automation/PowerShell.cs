// Stand-in for Windows PowerShell (System.Management.Automation), which cannot be had on net48
// here: only the members that RENRILIO.PowerShellMgr calls, and the Cmdlet base class through
// which a snap-in provides its cmdlets. "Add-PsSnapin <name>" loads the assembly of that name and
// its cmdlets into the runspace; a command runs the loaded cmdlet of that name.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Management.Automation.Runspaces;

namespace System.Management.Automation
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CmdletAttribute : Attribute
    {
        public CmdletAttribute(string verbName, string nounName)
        {
            Name = verbName + "-" + nounName;
        }

        internal string Name { get; private set; }
    }

    // A cmdlet of a snap-in: its parameters are its public properties, and it writes its output
    // with WriteObject.
    public abstract class Cmdlet
    {
        private List<object> output;

        protected abstract void ProcessRecord();

        protected void WriteObject(object sendToPipeline)
        {
            output.Add(sendToPipeline);
        }

        internal List<object> Run()
        {
            output = new List<object>();
            ProcessRecord();
            return output;
        }
    }

    public sealed class PSCommand
    {
        internal readonly List<KeyValuePair<string, List<KeyValuePair<string, object>>>> Commands =
            new List<KeyValuePair<string, List<KeyValuePair<string, object>>>>();

        public PSCommand AddCommand(string command)
        {
            Commands.Add(new KeyValuePair<string, List<KeyValuePair<string, object>>>(command, new List<KeyValuePair<string, object>>()));
            return this;
        }

        // A switch parameter
        public PSCommand AddParameter(string parameterName)
        {
            return AddParameter(parameterName, true);
        }

        public PSCommand AddParameter(string parameterName, object value)
        {
            Commands.Last().Value.Add(new KeyValuePair<string, object>(parameterName, value));
            return this;
        }
    }

    public sealed class PowerShell : IDisposable
    {
        private readonly List<string> scripts = new List<string>();

        private PowerShell()
        {
            Commands = new PSCommand();
        }

        public static PowerShell Create()
        {
            return new PowerShell();
        }

        public Runspace Runspace { get; set; }

        public PSCommand Commands { get; set; }

        // Only the script "Add-PsSnapin <name>" is understood.
        public PowerShell AddScript(string script)
        {
            scripts.Add(script);
            return this;
        }

        public Collection<PSObject> Invoke()
        {
            return Invoke<PSObject>();
        }

        // Runs the scripts, then the commands, and gives the output of the last one
        public Collection<T> Invoke<T>()
        {
            List<object> output = new List<object>();
            foreach (string script in scripts)
            {
                string[] words = script.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length != 2 || !words[0].Equals("Add-PSSnapin", StringComparison.OrdinalIgnoreCase))
                {
                    throw new NotSupportedException("Only Add-PsSnapin scripts can be run: " + script);
                }
                Runspace.AddSnapin(words[1]);
            }
            scripts.Clear();
            // Each command runs alone here and only the last one's output is kept, whereas
            // PowerShell pipes each command's output into the next command.
            foreach (var command in Commands.Commands)
            {
                output = Runspace.Run(command.Key, command.Value);
            }
            return new Collection<T>(output.Select(o => (T)(object)new PSObject(o)).ToList());
        }

        public void Dispose()
        {
        }
    }

    // An output object whose members are the public properties of the object it wraps
    public sealed class PSObject
    {
        private readonly object baseObject;

        internal PSObject(object baseObject)
        {
            this.baseObject = baseObject;
        }

        public PSMemberInfoCollection Members
        {
            get { return new PSMemberInfoCollection(baseObject); }
        }

        public override string ToString()
        {
            return baseObject.ToString();
        }
    }

    public sealed class PSMemberInfoCollection
    {
        private readonly object baseObject;

        internal PSMemberInfoCollection(object baseObject)
        {
            this.baseObject = baseObject;
        }

        // null when there is no such member
        public PSMemberInfo this[string name]
        {
            get
            {
                PropertyInfo property = baseObject.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                return property == null ? null : new PSMemberInfo(property.GetValue(baseObject, null));
            }
        }
    }

    public sealed class PSMemberInfo
    {
        internal PSMemberInfo(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }
}

namespace System.Management.Automation.Runspaces
{
    public static class RunspaceFactory
    {
        public static Runspace CreateRunspace()
        {
            return new Runspace();
        }
    }

    public sealed class Runspace : IDisposable
    {
        private readonly Dictionary<string, Type> cmdlets = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        internal Runspace()
        {
        }

        public void Open()
        {
        }

        public void Close()
        {
        }

        public void Dispose()
        {
        }

        internal void AddSnapin(string name)
        {
            // The name is loaded as an assembly name here, whereas Add-PSSnapin in PowerShell
            // takes the name of a registered snap-in.
            foreach (Type type in Assembly.Load(new AssemblyName(name)).GetExportedTypes())
            {
                CmdletAttribute cmdlet = (CmdletAttribute)Attribute.GetCustomAttribute(type, typeof(CmdletAttribute));
                if (cmdlet != null && typeof(Cmdlet).IsAssignableFrom(type))
                {
                    cmdlets[cmdlet.Name] = type;
                }
            }
        }

        // Runs a loaded cmdlet with its parameters set; an unknown command or parameter throws.
        internal List<object> Run(string name, List<KeyValuePair<string, object>> parameters)
        {
            Type type;
            if (!cmdlets.TryGetValue(name, out type))
            {
                throw new InvalidOperationException("The term '" + name + "' is not recognized as the name of a cmdlet.");
            }
            Cmdlet cmdlet = (Cmdlet)Activator.CreateInstance(type);
            foreach (KeyValuePair<string, object> parameter in parameters)
            {
                // Any public property takes a parameter in this stub, while PowerShell binds only
                // properties marked with ParameterAttribute. PowerShell also throws
                // CommandNotFoundException and ParameterBindingException rather than these plain
                // exceptions.
                PropertyInfo property = type.GetProperty(parameter.Key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (property == null)
                {
                    throw new ArgumentException("A parameter cannot be found that matches parameter name '" + parameter.Key + "'.");
                }
                property.SetValue(cmdlet, parameter.Value, null);
            }
            return cmdlet.Run();
        }
    }
}
