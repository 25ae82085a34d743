using System.Reflection;
using System.Windows.Forms;
using Xunit;

// WinForms under Mono wants one form at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VFD_Setup.Tests
{
    /// <summary>
    /// Reaches Form1's controls and handlers as the designer and the program wire them.
    /// </summary>
    static class Ui
    {
        public static T Find<T>(Form1 f, string name) where T : class
        {
            return typeof(Form1).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f) as T;
        }

        public static object Call(Form1 f, string method, params object[] args)
        {
            return typeof(Form1).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(f, args);
        }
    }
}
