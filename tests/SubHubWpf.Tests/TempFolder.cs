/*
 * Gives each test a uniquely named folder under the system temp path, writes files into it in a
 * chosen encoding, and can load a written file straight into a Subtitle. Dispose deletes the
 * folder recursively.
 */
using System;
using System.IO;
using System.Text;

namespace SubHubWpf.Tests
{
    /// <summary>
    /// A folder of its own for each test, removed afterwards.
    /// </summary>
    public sealed class TempFolder : IDisposable
    {
        /// <summary>
        /// A GUID in the name keeps tests that run in parallel from sharing a folder.
        /// </summary>
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "subhub-" + Guid.NewGuid().ToString("N"));

        public TempFolder()
        {
            Directory.CreateDirectory(Path);
        }

        public string Write(string name, string text, Encoding encoding)
        {
            string path = System.IO.Path.Combine(Path, name);
            File.WriteAllText(path, text, encoding);
            return path;
        }

        public Subtitle Load(string name, string text)
        {
            // Written as UTF-8 without a byte order mark, then loaded at once so callers get
            // parsed items, errors and statistics.
            Subtitle subtitle = new Subtitle(null, Write(name, text, new UTF8Encoding(false)));
            subtitle.Load();
            return subtitle;
        }

        public void Dispose()
        {
            Directory.Delete(Path, true);
        }
    }
}
