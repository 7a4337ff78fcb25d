using System;
using System.IO;
using System.Linq;
using System.Threading;
using ComicDown.Model;
using Utilities;
using Xunit;

namespace ComicDown.Tests
{
    [Collection("stand-in")]
    public class SiteTests
    {
        readonly StandIn _standIn;

        /// <summary>
        /// xUnit builds a new instance for every test, so the database setup and Config.BasePath
        /// assignment run again before each one.
        /// </summary>
        public SiteTests(StandIn standIn)
        {
            _standIn = standIn;
            WorkDirectory.InitData();
            Config.BasePath = WorkDirectory.Path;
        }

        /// <summary>
        /// Finds a bundled comic by name (First throws if none matches), asks it to read its page,
        /// and blocks until the GetData callback fires; no callback within a minute fails the test
        /// with the comic's name.
        /// </summary>
        static Comic Load(string name)
        {
            Comic comic = SystemData.ComicList.First(c => c.Name.Name == name);
            var loaded = new ManualResetEvent(false);
            comic.GetData(c => loaded.Set());
            Assert.True(loaded.WaitOne(TimeSpan.FromMinutes(1)), name + " was not read");
            return comic;
        }

        [Theory]
        [InlineData("星海旅人", "林一")]
        [InlineData("风云少年", "陈大河")]
        [InlineData("白夜行者", "张三")]
        [InlineData("火车日记", "吴青")]
        [InlineData("雪山小镇", "孙五")]
        [InlineData("春天来信", "钱七")]
        [InlineData("东方大陆", "何九")]
        public void EachSiteGivesTheComicAndSavesAnEpisode(string name, string author)
        {
            Comic comic = Load(name);
            // Episode names are compared from their first '第' on, so any prefix a site puts before
            // the number is ignored, e.g. "xx 第1话" becomes "第1话"; a name with no '第' gives IndexOf
            // -1 and Substring throws.
            Assert.Equal(new[] { "第1话", "第2话", "第3话" }, comic.Episodes.Select(e => e.Name.Substring(e.Name.IndexOf('第'))));
            Assert.Equal(author, comic.Author);
            // Mapping 未完结 to 连载 lets one assertion accept either wording of an ongoing series.
            Assert.Contains("连载", comic.FinishStatus.Replace("未完结", "连载"));
            Assert.Contains("冒险", comic.Introduction);
            Assert.Equal(Uri.UriSchemeHttp, comic.CoverImageUri.Scheme);
            Assert.Equal(3, comic.NewestEpisode.Index);

            Episode episode = comic.Episodes[0];
            int ended = 0;
            // Only the last handler is given; it counts images whose save ended, with Interlocked
            // so the count stays right if callbacks run on several threads at once.
            episode.SetAnalyseAndSaveEvents(null, null, null, image => Interlocked.Increment(ref ended));
            episode.Save();
            // The test does not rely on Save having finished when it returns: it polls until three
            // images are known and all three callbacks have run.
            StandIn.WaitFor(() => episode.Images.Count == 3 && ended == 3);

            // Sorting by name makes the comparison independent of directory enumeration order; a
            // first byte of 0x89 is the start of the PNG signature.
            string[] files = Directory.GetFiles(episode.GetPath()).OrderBy(f => f).ToArray();
            Assert.Equal(new[] { "001.png", "002.png", "003.png" }, files.Select(Path.GetFileName));
            Assert.All(files, f => Assert.Equal(0x89, File.ReadAllBytes(f)[0]));
        }

        [Fact]
        public void UpdateAddsTheMakersList()
        {
            // Starting from an empty list means the 14 comics counted afterwards come from the
            // refresh.
            SystemData.ComicList = new ComicList();
            var done = new ManualResetEvent(false);
            SystemData.RefreshComicList(() => done.Set());
            Assert.True(done.WaitOne(TimeSpan.FromMinutes(1)));
            StandIn.WaitFor(() => SystemData.ComicList.Count == 14);
            Assert.Equal("漫漫看", SystemData.ComicList.First(c => c.Name.Name == "明月故事").Site.Name);

            // With the service out of reach the update still ends.
            NetworkConfig.SetProxy("127.0.0.1", "1", "", "");
            try
            {
                var failed = new ManualResetEvent(false);
                SystemData.RefreshComicList(() => failed.Set());
                Assert.True(failed.WaitOne(TimeSpan.FromMinutes(1)));
            }
            finally
            {
                // Restored in finally so later tests still reach the server even when this part
                // fails.
                NetworkConfig.SetProxy("127.0.0.1", _standIn.Port.ToString(), "", "");
            }
        }

        [Fact]
        public void VersionCheckReportsTheNewerVersion()
        {
            Version found = null;
            var done = new ManualResetEvent(false);
            VersionHelper.HasNewVersion((current, newest) => { found = newest; done.Set(); });
            Assert.True(done.WaitOne(TimeSpan.FromMinutes(1)));
            Assert.Equal(new Version("1.7.0.0"), found);
            Assert.True(Config.Version < found);
        }

        [Fact]
        public void UsageLogReachesTheService()
        {
            Log.Add("click folder button");
            Log.Add(new InvalidOperationException("broken page"));
            // The file is read right after Save, so Save must have delivered both entries by the
            // time it returns.
            Log.Save();

            string[] received = File.ReadAllLines(_standIn.ReceivedLog);
            // Fields in a received line are separated by "|||": a usage line starts with the
            // unique key and version and ends with the message, while an exception's message sits
            // between separators.
            Assert.Contains(received, l => l.StartsWith(Config.UniqueKey + "|||" + Config.Version) && l.EndsWith("click folder button"));
            Assert.Contains(received, l => l.Contains("|||broken page|||"));
        }

        [Fact]
        public void CrawlFindsTheComicsOnEverySite()
        {
            SystemData.ComicList = new ComicList();
            SystemData.RefreshComicListFromSource();
            // The crawl counts pages under analysis in SystemStatus.AnalyseingPageCount, and its
            // return to 0 is taken as the end of the crawl.
            StandIn.WaitFor(() => SystemStatus.AnalyseingPageCount == 0);

            foreach (Site site in SystemData.SiteList)
                Assert.Equal(2, SystemData.ComicList.Count(c => c.Site == site));
            Comic comic = SystemData.ComicList.First(c => c.Name.Name == "黑猫侦探");
            Assert.Equal("http://www.veryim.com/comic/112/", comic.PageUrl.AbsoluteUri);
            // The pinyin name holds the full syllables, then a space, then the initials.
            Assert.Equal("heimaozhentan hmzt", comic.Name.PinYinName);
        }

        [Fact]
        public void SubscriptionSeesANewEpisode()
        {
            Comic comic = Load("山城剑客");
            Assert.Equal(2, comic.NewestEpisode.Index);
            var informed = new ManualResetEvent(false);
            // The isDownload argument is ignored; any call of the callback ends the wait.
            comic.StartInform(1, isDownload => informed.Set(), false);

            string catalogue = File.ReadAllText(_standIn.Catalogue);
            // Finds the first "episodes": [ at or after the comic's name and adds the marker's
            // length, so the new entry lands just inside the bracket before the first existing
            // one; the trailing comma keeps the JSON array valid.
            int episodes = catalogue.IndexOf("\"episodes\": [", catalogue.IndexOf("山城剑客")) + "\"episodes\": [".Length;
            File.WriteAllText(_standIn.Catalogue, catalogue.Insert(episodes, "{\"number\": 3, \"title\": \"第3话\", \"pages\": 3},"));
            Assert.True(informed.WaitOne(TimeSpan.FromMinutes(1)));
            comic.StopInform();
            Assert.Equal(3, comic.NewestEpisode.Index);
            Assert.Equal("第3话", comic.Newest.Substring(comic.Newest.IndexOf('第')));
        }

        [Fact]
        public void AComicThatCannotBeReadStaysUnfilled()
        {
            var comic = new Comic("不存在", new Uri("http://www.dm5.com/manhua-999/"), SystemData.SiteList[6]);
            var loaded = new ManualResetEvent(false);
            // GetData still calls back when the page cannot be read, so the wait ends and the
            // comic is then checked to be unfilled with no episodes.
            comic.GetData(c => loaded.Set());
            Assert.True(loaded.WaitOne(TimeSpan.FromMinutes(1)));
            // ComicViewControl.Bind shows "读取数据失败" for such a comic.
            Assert.False(comic.IsFilled);
            Assert.Empty(comic.Episodes);
        }

        [Fact]
        public void PagesFindTheirSiteByDomain()
        {
            // Hosts that are subdomains of a site's domain resolve to that site, and an unknown
            // host gives null rather than throwing.
            Assert.Equal("漫漫看", SystemData.GetSite(new Uri("http://manhua.manmankan.com/html/105/1.html")).Name);
            Assert.Equal("Kukudm", SystemData.GetSite(new Uri("http://comic2.kukudm.com/comiclist/1/")).Name);
            Assert.Null(SystemData.GetSite(new Uri("http://www.example.com/")));
        }
    }
}

