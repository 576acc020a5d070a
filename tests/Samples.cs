using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

// The tests share the process's environment, registry and current folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The sample files of examples/, written as a test needs them, and a registry of the tests' own.
static class Samples
{
    static readonly string Folder = Path.Combine(Path.GetTempPath(), "cfgchk-tests-" + Guid.NewGuid().ToString("N"));

    static Samples()
    {
        // Mono's registry lives under this folder from its first use on.
        Directory.CreateDirectory(Folder);
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Folder);
        Environment.CurrentDirectory = Folder;
    }

    public static string Text(string sample)
    {
        return File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, sample));
    }

    // Writes the text to a file of the tests' own and points the stand-in's setting at it; null unsets it.
    public static void Use(string variable, string text)
    {
        string path = Path.Combine(Folder, variable);
        if (text != null)
        {
            File.WriteAllText(path, text);
        }
        Environment.SetEnvironmentVariable(variable, text == null ? null : path);
    }

    // Empties HKEY_LOCAL_MACHINE\SOFTWARE, then sets the value if one is given. Flushed, since Mono
    // reads a path written with a trailing backslash from the files.
    public static void Registry(string key = null, string name = null, string value = null)
    {
        Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE", false);
        if (key != null)
        {
            using (RegistryKey created = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\" + key))
            {
                created.SetValue(name, value);
                created.Flush();
            }
        }
    }
}
