using System;
using System.IO;
using System.Reflection;
using ElroMex.Forms;

// Windows Forms under Mono: the tests' windows are made one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ElroMex.Tests
{
    /// <summary>
    /// Builds FormGeneral as Program does, from ElroMex's output folder (ElroMex.exe with
    /// plugins/ beside it), and reaches its parts and handlers by name.
    /// </summary>
    static class ProgramDriver
    {
        public static readonly string OutputFolder = Path.GetFullPath(Path.Combine(
            Path.GetDirectoryName(new Uri(typeof(ProgramDriver).Assembly.CodeBase).LocalPath), "..", "..", "..", "003_ElroMex", "bin", "Debug"));

        public static FormGeneral Start()
        {
            Environment.CurrentDirectory = OutputFolder;
            return new FormGeneral();
        }

        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static T Get<T>(object _Object, string _Field)
        {
            return (T)_Object.GetType().GetField(_Field, Any).GetValue(_Object);
        }

        public static object Call(object _Object, string _Method, params object[] _Args)
        {
            return _Object.GetType().GetMethod(_Method, Any).Invoke(_Object, _Args);
        }
    }
}
