using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ComicDown.Tests
{
    /// <summary>
    /// The program keeps its database (Config.DBPath) and files in the working directory, and
    /// its SQLite connection is opened once per process; so every test runs in one fresh
    /// temporary directory, with the first-run tables and bundled comics in place.
    /// </summary>
    public static class WorkDirectory
    {
        public static readonly string Path = Create();

        static string Create()
        {
            string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "comicdown-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            Environment.CurrentDirectory = path;
            return path;
        }

        public static void InitData()
        {
            Environment.CurrentDirectory = Path;
            Model.SQLite.Instance.CreateTables();
            Model.SQLite.Instance.InitComics(null);
            Model.SystemData.InitComicList();
        }
    }
}
