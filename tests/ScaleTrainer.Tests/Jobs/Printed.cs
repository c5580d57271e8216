using System;
using System.IO;
using System.Linq;

namespace ScaleTrainer.Tests.Jobs
{
    /// <summary>
    /// What the host's stand-ins print (what a person would see: pages, notifications, toasts,
    /// ads, analytics) while this is open.
    /// </summary>
    public sealed class Printed : IDisposable
    {
        readonly TextWriter _original = Console.Out;
        readonly StringWriter _seen = new StringWriter();

        public Printed()
        {
            Console.SetOut(TextWriter.Synchronized(_seen));
        }

        public string[] Lines => _seen.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);

        public string[] Starting(string prefix) => Lines.Where(l => l.StartsWith(prefix)).ToArray();

        public void Dispose()
        {
            Console.SetOut(_original);
        }
    }
}
