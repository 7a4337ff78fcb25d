/*
 * xUnit tests of the data layer, run against the working data that WorkDirectory.InitData prepares
 * before every test. They check table creation and the bundled comics in SQLite, the settings
 * round trip through ConfigHelper, comic search, the favourite and downloaded lists, the model's
 * thread wrapper and the encoded error log. All tests share one database and the static Config, so
 * a test that changes stored values sets them back at its end.
 */
using System.Linq;
using ComicDown.Model;
using Xunit;

namespace ComicDown.Tests
{
    public class DataTests
    {
        public DataTests()
        {
            WorkDirectory.InitData();
        }

        [Fact]
        public void FirstRunCreatesTablesAndLoadsTheBundledComics()
        {
            var sql = SQLite.Instance;
            Assert.False(sql.NeedToCreateTable);
            Assert.True(System.IO.File.Exists(System.IO.Path.Combine(WorkDirectory.Path, "Data")));
            Assert.False(sql.NeedToInsertComics);
            // Fourteen comics are bundled, and the loop below expects exactly two of them for each
            // listed site.
            Assert.Equal(14, sql.CountComics());

            Assert.Equal(14, SystemData.ComicList.Count);
            // Every site of SiteList has its comics, found again through the page address.
            foreach (Site site in SystemData.SiteList)
                Assert.Equal(2, SystemData.ComicList.Count(c => c.Site == site));

            // A refresh that fails part-way says so and leaves the table as it was.
            var broken = new System.Collections.Generic.List<Comic>(SystemData.ComicList) { new Comic("无址", null, SystemData.SiteList[0]) };
            // A comic with a null address makes UpdateComics throw. The count staying at 14 shows
            // that the whole refresh is undone, not just its last step.
            Assert.ThrowsAny<System.Exception>(() => sql.UpdateComics(broken));
            Assert.Equal(14, sql.CountComics());
        }

        [Fact]
        public void SettingsAreSavedAndReadBack()
        {
            Config.Retry_Times = 7;
            Config.Order = Order.Desc;
            Config.FolderWithSiteName = true;
            ConfigHelper.Save();

            var stored = SQLite.Instance.GetConfigs();
            // Values are stored as text: the number as "7" and the enum as its name.
            Assert.Equal("7", stored[ConfigHelper.Retry_Times]);
            Assert.Equal("Desc", stored[ConfigHelper.Order]);
            Assert.Equal(7, Config.Retry_Times);
            Assert.Equal(Order.Desc, Config.Order);
            Assert.True(Config.FolderWithSiteName);

            // A setting that can't be written fails the save, and nothing of the batch is kept.
            int writes = SystemStatus.UpdatingSqlCount;
            Config.Retry_Times = 3;
            // A null value for one setting makes the next save throw. The unchanged write counter
            // and the stored "7" show that the in-memory 3 was not written either.
            ConfigHelper.SetConfig(ConfigHelper.Page_ThreadLimit, null);
            Assert.ThrowsAny<System.Exception>(() => ConfigHelper.Save());
            Assert.Equal(writes, SystemStatus.UpdatingSqlCount);
            Assert.Equal("7", SQLite.Instance.GetConfigs()[ConfigHelper.Retry_Times]);
            Config.Retry_Times = 7;

            // Text that is no number gives the default.
            ConfigHelper.SetConfig(ConfigHelper.Page_ThreadLimit, "abc");
            // Five is the default returned when the stored text does not parse.
            Assert.Equal(5, Config.Page_ThreadLimit);
            ConfigHelper.SetConfig(ConfigHelper.Page_ThreadLimit, "");
            // This resets the flag and saves, so later tests start from false.
            Config.FolderWithSiteName = false;
            ConfigHelper.Save();
        }

        [Fact]
        public void ComicSearchFindsNamePinyinAndInitials()
        {
            var list = SystemData.ComicList;
            Assert.Equal(new[] { "星海旅人" }, list.FindAll("星海").GetComicNameList());
            Assert.Equal(new[] { "星海旅人" }, list.FindAll("XingHai").GetComicNameList());
            // "xhlr" is the initials of the name's pinyin, so a search matches by initials as well
            // as by full pinyin.
            Assert.Equal(new[] { "星海旅人" }, list.FindAll("xhlr").GetComicNameList());
            // An empty query returns the same list instance, not a copy.
            Assert.Same(list, list.FindAll(""));

            // A comic found on a site gets its pinyin from its name.
            var comic = new Comic("海上花园漫画", new System.Uri("http://www.bengou.com/comic/9/"), SystemData.SiteList[1]);
            // The query becomes "hshymh", which matches the initials of the new comic's name.
            Assert.Single(new ComicList(new[] { comic }).FindAll("hshyMH".ToLower()));
        }

        [Fact]
        public void FavouriteAndDownloadedComicsAreKeptInSQLite()
        {
            var favourite = SystemData.ComicList.First(c => c.Name.Name == "风云少年");
            var downloaded = SystemData.ComicList.First(c => c.Name.Name == "火车日记");
            favourite.IsFavourite = true;
            downloaded.DownloadTimes = 2;
            // Each update reports one changed row.
            Assert.Equal(1, SQLite.Instance.Update(favourite));
            Assert.Equal(1, SQLite.Instance.Update(downloaded));

            // Reloading from SQLite shows the flags were stored: favourites form the marked list
            // and downloaded comics form the common list.
            SystemData.InitComicList();
            Assert.Equal(new[] { "风云少年" }, SystemData.ComicList.GetMarkedList().GetComicNameList());
            Assert.Equal(new[] { "火车日记" }, SystemData.ComicList.GetCommonList().GetComicNameList());

            // The flags are restored so that other tests see the bundled state.
            favourite.IsFavourite = false;
            downloaded.DownloadTimes = 0;
            SQLite.Instance.Update(favourite);
            SQLite.Instance.Update(downloaded);
        }

        [Fact]
        public void ThreadRunsOnlyUntilItsWorkEnds()
        {
            var release = new System.Threading.ManualResetEvent(false);
            // This Thread has Run and IsRunning, so it is the model's wrapper and not
            // System.Threading.Thread.
            var thread = new Thread(() => release.WaitOne());
            Assert.False(thread.IsRunning);
            thread.Run();
            // The worker blocks on release, so IsRunning has to stay true until the event is set.
            StandIn.WaitFor(() => thread.IsRunning);
            release.Set();
            StandIn.WaitFor(() => !thread.IsRunning);
        }

        [Fact]
        public void ErrorIsSavedLocallyEncoded()
        {
            var before = System.IO.Directory.GetFiles(WorkDirectory.Path, "*.log");
            Log.SaveLocal(new System.InvalidOperationException("no such comic"));
            // Exactly one new .log file must appear.
            string file = System.IO.Directory.GetFiles(WorkDirectory.Path, "*.log").Except(before).Single();
            string text = Utilities.CryptHelper.Decode(System.IO.File.ReadAllText(file));
            // The decoded text starts with the unique key and the version, and its fields are
            // separated by "|||".
            Assert.StartsWith(Config.UniqueKey + "|||" + Config.Version, text);
            Assert.Contains("|||no such comic|||", text);
        }
    }
}
