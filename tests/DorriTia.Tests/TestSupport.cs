using System;
using System.IO;
using System.Reflection;
using Xunit;

// Windows Forms objects are used from one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorriTia.Tests
{
    /// <summary>
    /// A fresh folder under the temp path, deleted on Dispose.
    /// </summary>
    public sealed class TempFolder : IDisposable
    {
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "dorritia-" + Guid.NewGuid().ToString("N"));

        public TempFolder()
        {
            Directory.CreateDirectory(Path);
        }

        /// <summary>Writes the bytes under the folder, making its parent folders, and returns the full path.</summary>
        public string Write(string relativePath, byte[] bytes)
        {
            string file = System.IO.Path.Combine(Path, relativePath);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
            File.WriteAllBytes(file, bytes);
            return file;
        }

        public string Write(string relativePath, string text)
        {
            return Write(relativePath, System.Text.Encoding.ASCII.GetBytes(text));
        }

        public void Dispose()
        {
            try { Directory.Delete(Path, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// Runs a static method in a fresh AppDomain, apart from the games the other checks made, and
    /// hands back its result.
    /// </summary>
    public class FreshDomain : MarshalByRefObject
    {
        public static string Run(Func<string, string> check, string argument)
        {
            AppDomain domain = AppDomain.CreateDomain("check", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                FreshDomain runner = (FreshDomain)domain.CreateInstanceAndUnwrap(typeof(FreshDomain).Assembly.FullName, typeof(FreshDomain).FullName);
                return runner.Call(check.Method.DeclaringType.AssemblyQualifiedName, check.Method.Name, argument);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        public string Call(string typeName, string methodName, string argument)
        {
            MethodInfo method = Type.GetType(typeName).GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
            return (string)method.Invoke(null, new object[] { argument });
        }
    }
}
