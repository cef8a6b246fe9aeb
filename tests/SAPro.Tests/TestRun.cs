using System;
using System.IO;
using System.Linq;
using SimpleInjector;

namespace Dk.Zentevia.Tax.SAPro.Tests
{
    /// <summary>The program's ISaProApp for tests: Program itself holds the WPF App, which Mono cannot load.</summary>
    internal sealed class TestSaProApp : ISaProApp
    {
        public Container Container { get; set; }
        public DateTime AppStartedAt { get; } = DateTime.Now;
        public bool IsShutDown { get; private set; }
        public void Shutdown() => IsShutDown = true;
        public TService GetInstance<TService>() where TService : class => Container.GetInstance<TService>();
        public void RestartWithOtherPerson() => throw new NotSupportedException();
    }

    /// <summary>A folder with the calling program's files (Data/) and the command line it starts SAPro with.</summary>
    internal sealed class TestRun : IDisposable
    {
        public TestRun()
        {
            Folder = Path.Combine(Path.GetTempPath(), "sapro-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Folder, "log"));
            foreach (var file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data")))
                File.Copy(file, Path.Combine(Folder, Path.GetFileName(file)));
        }

        public string Folder { get; }
        public string DataFile => Path.Combine(Folder, "Resultat.xml");
        public string LayoutFile => Path.Combine(Folder, "Saprolayout.xml");
        public string LogPath => Path.Combine(Folder, "log");
        public string ResultFile => Path.Combine(Folder, "SaProResult.xml");

        /// <summary>The whole command line; a pair in <paramref name="changes"/> replaces or adds a parameter, null drops it.</summary>
        public string[] Args(params string[] changes)
        {
            var args = new[]
            {
                "-aar", "2023", "-cpr", "0101701234", "-data", DataFile, "-layout", LayoutFile, "-logpath", LogPath,
                "-person", "1", "-production", "false", "-filepath", ResultFile, "-dateformat", "dd-MM-yyyy", "-se_nummer", "19552101"
            }.ToList();
            for (var i = 0; i < changes.Length; i += 2)
            {
                var at = args.IndexOf(changes[i]);
                if (at < 0) { args.Add(changes[i]); args.Add(changes[i + 1]); }
                else if (changes[i + 1] == null) args.RemoveRange(at, 2);
                else args[at + 1] = changes[i + 1];
            }
            return args.ToArray();
        }

        public void Dispose()
        {
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
