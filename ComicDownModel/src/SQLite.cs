/*
 * Keeps a local SQLite database with two tables: Comics, for the comic catalogue and its per-comic
 * usage counters, and KeyValues, for string settings. A single shared instance opens one
 * connection when it is built, and every method issues its commands through that connection. At
 * startup, CreateTables makes any missing table. InitComics then loads the catalogue bundled as a
 * gzip resource and compares its size with the row count. If the database holds fewer rows, it
 * carries stored usage data over to matching entries by page URL and rewrites the whole table in
 * one transaction. The batch methods wrap their work in a transaction and roll it back on any
 * exception.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.IO.Compression;

namespace ComicDown.Model
{
    /// <summary>
    /// Wraps the one connection; the constructors are private, so the only way in is Instance.
    /// </summary>
    public class SQLite : IDisposable
    {
        /// <summary>
        /// Built during static initialisation, so the database file is created if needed and the
        /// connection is opened the first time the type is touched.
        /// </summary>
        public static readonly SQLite Instance = new SQLite();

        #region init & release
        private SQLite() : this(null)
        {
        }

        /// <summary>
        /// Catalogue entries parsed from the bundled resource. NeedToInsertComics fills this and
        /// reuses it on later calls while it is non-empty; InitComics empties it after writing it
        /// out.
        /// </summary>
        private List<Comic> _comics = new List<Comic>();
        /// <summary>
        /// A null path falls back to Config.DBPath. A missing file is created empty first, so the
        /// open below finds a file and the tables can be added later by CreateTables.
        /// </summary>
        private SQLite(string path)
        {
            var p = path ?? Config.DBPath;
            if (!File.Exists(p)) { SQLiteConnection.CreateFile(p); }
            Connection = new SQLiteConnection();
            Connection.ConnectionString = "Data Source="   // 数据库位置
                + p
                + ";Pooling=true;";                       // 连接池
            Connection.Open();
        }

        /// <summary>
        /// Shared by every command in the class; transactions begun on it cover whatever commands
        /// run on it until commit or rollback.
        /// </summary>
        private SQLiteConnection Connection;
        #endregion

        #region manage tables
        /// <summary>
        /// Cached table names; reloaded by Tables only while the cache is null or empty, so a table
        /// created after a non-empty load does not show up here.
        /// </summary>
        private ArrayList _tables;
        public ArrayList Tables {
            get {
                if (_tables == null || _tables.Count == 0)
                        _tables = GetTables();
                return _tables;
            }
        }

        /// <summary>
        /// Returns the sorted names of all tables and views in the main and temp schemas, skipping
        /// SQLite's own internal tables. The query runs fresh on every call, unlike the Tables
        /// property.
        /// </summary>
        public ArrayList GetTables()
        {
            //It is string constant for retrieving table names
            string sql = "SELECT name FROM sqlite_master WHERE type IN ('table','view') AND name NOT LIKE 'sqlite_%'" +
                                "UNION ALL " +
                                "SELECT name FROM sqlite_temp_master WHERE type IN ('table','view') " +
                                "ORDER BY 1";

            using (SQLiteCommand command = Connection.CreateCommand())
            {
                //List for storing table names
                ArrayList tableNames =  new ArrayList();
                command.CommandText = sql;

                using (IDataReader records = command.ExecuteReader())
                {
                    while (records.Read())
                        // read and add the tablename from the first column of the record row.
                        tableNames.Add(records.GetString(0));
                 
                    return tableNames;

                }
            }
        }

        /// <summary>
        /// Case-sensitive lookup through the cached Tables list, not a fresh query.
        /// </summary>
        public bool ExistTable(string table)
        {
            return Tables.Contains(table);
        }

        /// <summary>
        /// True when either KeyValues or Comics is missing; both must exist for it to be false.
        /// </summary>
        public bool NeedToCreateTable {
            get {
                // 几张表是否存在
                var hasEssentialTables = ExistTable("KeyValues") && ExistTable("Comics");
                return !hasEssentialTables;
            }
        }

        public void CreateTables()
        {
            // Returns early only when both tables exist. Otherwise both CREATE statements run, and
            // "if not exists" leaves an existing table and its rows untouched.
            if (!NeedToCreateTable) return;

            using (SQLiteCommand command = Connection.CreateCommand())  
            {
                string sql = "create table if not exists KeyValues(\r\n" +  // 创建一个表
                             "id integer primary key not null,\r\n" +       // id编号，整数类型，主键，不能为空
                             "key nvarchar(256) not null,\r\n" +            // 一个键，定长字符串类型，不能为空
                             "value ntext not null,\r\n" +                  // 一个值，长文本，不能为空
                             "ref_id integer\r\n" +                         // 引用（暂时没用过）
                             ")";                                           // 表结束
                command.CommandText = sql;
                command.ExecuteNonQuery();
                
                // Column order here fixes the ordinals GetComics reads with SELECT *: 0 id, 1
                // name, 2 pinyin, 3 url, 4 site_name, 5 site_url, 6 down_times, 7
                // episodes_down_times, 8 favourite, 9 last_down_episode. The last_down_episode
                // default is the same text UpdateComics treats as "never downloaded".
                sql =   "create table if not exists Comics(\r\n" +
                        "id integer primary key not null,\r\n" +
                        "name ntext not null,\r\n" +
                        "pinyin ntext not null,\r\n" +
                        "url ntext not null,\r\n" +
                        "site_name ntext not null,\r\n" +
                        "site_url ntext not null,\r\n" +
                        "down_times integer not null default 0,\r\n" +
                        "episodes_down_times integer not null default 0,\r\n" +
                        "favourite boolean not null default 0,\r\n" +
                        "last_down_episode ntext not null default '没有记录'\r\n" +
                        ")";
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Parses the bundled catalogue into _comics only when that list is empty, then reports
        /// whether the Comics table has fewer rows than the list. Example: 120 stored rows against
        /// 150 parsed entries gives true; 150 against 150 gives false.
        /// </summary>
        public bool NeedToInsertComics {
            get {

                // 如果SQLite数据库中的数据实例 少于 内存中存储的数据实例数目，就需要插入
                if (_comics.Count > 0) return CountComics() < _comics.Count;

                // 否则，读取数据，计算需要不需要插入
                // 格式参照 /Resources/allcomics.txt
                using (StreamReader sr = new StreamReader(
                           new GZipStream(
                               new MemoryStream(global::Model.ResourceComics.GZipedAllComics), CompressionMode.Decompress)))
                {
                    string line;
                    // Reading stops at the first empty line or at end of stream, when ReadLine
                    // returns null, so anything after a blank line is ignored.
                    while ((line = sr.ReadLine()) != "" && !String.IsNullOrEmpty(line))
                    {
                        // RemoveEmptyEntries drops empty segments, so an empty field shifts the
                        // later ones down. For example, if the name segment is empty, the pinyin
                        // lands in fields[2], and a line with only four non-empty segments is
                        // skipped.
                        string[] fields = line.Split(new string[]{"|||"}, StringSplitOptions.RemoveEmptyEntries);
                        // 一行记录为一个数据实例，用"|||"分割，如果数据格式正确，那么分割出来的字段至少5条，一般情况下7条。
                        // 0: site.Name，1:site.URL，2:name，3:pinyinName，4:pageUrl，5:lastDownloadUrl，6:downwonloadDate，允许空(新增))
                        if (fields.Length >= 5) {
                            // The site is looked up from the site URL in fields[1]. The Comic is
                            // built from name, pinyin and page URL in fields[2] to fields[4];
                            // fields beyond index 4 are not used here. A malformed URL makes the
                            // Uri constructor throw out of the property.
                            Site site = SystemData.GetSite(new Uri(fields[1]));
                            _comics.Add(new Comic(fields[2], fields[3], new Uri(fields[4]), site));
                        }
                        
                    }
                }

                // 如果SQLite数据库中的数据实例 少于 内存中存储的数据实例数目，就需要插入
                return CountComics() < _comics.Count;
            }
        }

        /// <summary>
        /// Runs the merge-and-rewrite only when NeedToInsertComics says rows are missing. When
        /// nothing is needed it returns before the clear, so the parsed list stays in memory.
        /// </summary>
        public void InitComics(ThreadEvent finishUpdate)
        {
            if (!NeedToInsertComics) return;
            UpdateComics(_comics, finishUpdate);
            _comics.Clear();
        }

        /// <summary>
        /// Carries usage data from stored rows onto the incoming list, then replaces the table's
        /// contents with that list. GetComics is lazy, so the reader stays open through this loop
        /// and is finished before RefreshAll deletes rows.
        /// </summary>
        protected void UpdateComics(List<Comic> comicList, ThreadEvent finishUpdate)
        {
            // 需要下载数据记录
            IEnumerable<Comic> oldComics = GetComics();

            foreach (var oldComic in oldComics) {
                // Rows still at all defaults (placeholder episode name, not favourite, both
                // counters zero) are skipped because they carry nothing worth keeping. Any row
                // with a download count, a favourite flag or a real episode name is copied.
                if (!("没有记录".Equals(oldComic.LastDownloadEpisodeName)
                    && !oldComic.IsFavourite
                    && 0 == oldComic.EpisodeDownloadTimes
                    && 0 == oldComic.DownloadTimes)) {
                    // Matches on page URL only; an incoming comic with no stored counterpart keeps
                    // its own values, and with several URL matches only the first one in the list
                    // is updated.
                    var tobeUpdatedLive = comicList.Find(o => o.PageUrl.Equals(oldComic.PageUrl));
                    if (tobeUpdatedLive != null) {
                        tobeUpdatedLive.LastDownloadEpisodeName = oldComic.LastDownloadEpisodeName;
                        tobeUpdatedLive.IsFavourite = oldComic.IsFavourite;
                        tobeUpdatedLive.EpisodeDownloadTimes = oldComic.EpisodeDownloadTimes;
                        tobeUpdatedLive.DownloadTimes = oldComic.DownloadTimes;
                    }
                }
            }

            // 回调
            if (finishUpdate != null)
                finishUpdate();

            // 更新数据库
            RefreshAll(comicList);

        }

        #endregion
        #region add comic info

        /// <summary>
        /// Same merge and rewrite with no callback.
        /// </summary>
        public void UpdateComics(List<Comic> comics)
        {
            UpdateComics(comics, null);
        }

        /// <summary>
        /// Lazily yields one Comic per row; the query runs when enumeration starts, and the reader
        /// and command are released when it ends or the enumerator is disposed. With no Comics
        /// table it yields nothing.
        /// </summary>
        public IEnumerable<Comic> GetComics()
        {
            if (!ExistTable("Comics")) yield break;

            using (SQLiteCommand command = Connection.CreateCommand())  
            {
                String defaultSql = "SELECT * FROM Comics";
                command.CommandText = defaultSql;
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // 读出数据
                        string name = reader.GetString(1);
                        string pinyin = reader.GetString(2);
                        // Columns are read by position, relying on the CREATE TABLE column order;
                        // a table with a different layout would read the wrong fields.
                        Uri url = new Uri(reader.GetString(3));
                        new Uri(reader.GetString(5));

                        Site site = SystemData.GetSite(url);
                        // A stored URL with no matching Site stops the enumeration with an
                        // exception instead of skipping the row.
                        if (site == null) throw new Exception();
                        // 创建对象
                        Comic comic = new Comic(name, pinyin, url, site);
                        comic.LastDownloadEpisodeName = reader.GetString(9);
                        comic.IsFavourite = reader.GetBoolean(8);
                        comic.EpisodeDownloadTimes = reader.GetInt32(7);
                        comic.DownloadTimes = reader.GetInt32(6);

                        yield return comic;
                    }
                    
                }
            }
        }

        /// <summary>
        /// Adds only comics not already stored, all inside one transaction; the return value is the
        /// number of rows inserted, and any failure rolls back every insert made in this call.
        /// </summary>
        public int InsertAllIfNotExist(IEnumerable<Comic> comics)
        {
            int ret = 0;

            // Locks on the collection object itself, so it only excludes other code that locks on
            // the same instance.
            lock (comics)
            {
                using (SQLiteTransaction transaction = Connection.BeginTransaction())  
                {
                    try
                    {
                        foreach (var data in comics)
                        {
                            ret += InsertIfNotExist(data);
                        }
                        transaction.Commit();
                    }
                    catch
                    {
                        transaction.Rollback();
                        throw;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Checks with Exist (same name and page URL) first; returns 0 for a duplicate, otherwise
        /// the rows inserted by Insert, normally 1.
        /// </summary>
        public int InsertIfNotExist(Comic comic)
        {
            if (Exist(comic))
                return 0;
            else
                return Insert(comic);
        }

        /// <summary>
        /// Empties Comics and inserts the given list inside one transaction, so a failed insert
        /// restores the previous rows instead of leaving the table half filled. Returns the number
        /// of rows inserted.
        /// </summary>
        public int RefreshAll(IEnumerable<Comic> comics)
        {
            int ret = 0;
            
            SQLiteTransaction transaction = Connection.BeginTransaction();  
            try
            {
                DeleteAllComics();
                // Uses the variant without its own transaction, so the inserts join the one begun
                // above.
                ret = InsertAllOutterTrans(comics);
                transaction.Commit();
            }
            catch
            {
                transaction.Rollback();
                throw;
            }
            finally
            {
                transaction.Dispose();
            }
            
            return ret;
        }

        /// <summary>
        /// Inserts each comic without opening a transaction; atomicity depends on one the caller
        /// has already begun on the connection.
        /// </summary>
        public int InsertAllOutterTrans(IEnumerable<Comic> comics)
        {
            int ret = 0;
            lock (comics)
            {
                foreach (var data in comics)
                {
                    ret += Insert(data);
                }
            }

            return ret;
        }
        
        /// <summary>
        /// Inserts every comic without a duplicate check, inside its own transaction; a failure
        /// undoes all inserts from this call.
        /// </summary>
        public int InsertAll(IEnumerable<Comic> comics)
        {
            int ret = 0;

            lock (comics)
            {
                using (SQLiteTransaction transaction = Connection.BeginTransaction())  
                {
                    try
                    {
                        foreach (var data in comics)
                        {
                            ret += Insert(data);
                        }
                        transaction.Commit();
                    }
                    catch
                    {
                        transaction.Rollback();
                        throw;
                    }
                }
            }
            
            return ret;
        }
        
        /// <summary>
        /// Inserts one row with every column set from the comic, including the counters and flag,
        /// so the table defaults are not used here. Returns the rows affected, 1 on success.
        /// </summary>
        public int Insert(Comic comic)
        {
            using (SQLiteCommand command = Connection.CreateCommand())
            {
                string sql = string.Format("insert into Comics({0}) values({1})",
                    "name, pinyin, url, site_name, site_url, down_times, episodes_down_times, favourite, last_down_episode",
                    "@name, @pinyin, @url, @site_name, @site_url, @down_times, @episodes_down_times, @favourite, @last_down_episode");

                command.CommandText = sql;
                // 明确常量类型，防止存储时候出现难以查出的错误!!!
                SQLiteParameter nameParam = command.CreateParameter();
                nameParam.ParameterName = "name";
                nameParam.DbType = DbType.String;
                command.Parameters.Add(nameParam);
                SQLiteParameter pinyinParam = command.CreateParameter();
                pinyinParam.ParameterName = "pinyin";
                pinyinParam.DbType = DbType.String;
                command.Parameters.Add(pinyinParam);
                SQLiteParameter pageUrlParam = command.CreateParameter();
                pageUrlParam.ParameterName = "url";
                pageUrlParam.DbType = DbType.String;
                command.Parameters.Add(pageUrlParam);
                SQLiteParameter siteNameParam = command.CreateParameter();
                siteNameParam.ParameterName = "site_name";
                siteNameParam.DbType = DbType.String;
                command.Parameters.Add(siteNameParam);
                SQLiteParameter siteUrlParam = command.CreateParameter();
                siteUrlParam.ParameterName = "site_url";
                siteUrlParam.DbType = DbType.String;
                command.Parameters.Add(siteUrlParam);
                SQLiteParameter downTimesParam = command.CreateParameter();
                downTimesParam.ParameterName = "down_times";
                downTimesParam.DbType = DbType.Int32;
                command.Parameters.Add(downTimesParam);
                SQLiteParameter episodesDownParam = command.CreateParameter();
                episodesDownParam.ParameterName = "episodes_down_times";
                episodesDownParam.DbType = DbType.Int32;
                command.Parameters.Add(episodesDownParam);
                SQLiteParameter favouriteParam = command.CreateParameter();
                favouriteParam.ParameterName = "favourite";
                favouriteParam.DbType = DbType.Boolean;
                command.Parameters.Add(favouriteParam);
                SQLiteParameter lastDownEpisodeParam = command.CreateParameter();
                lastDownEpisodeParam.ParameterName = "last_down_episode";
                lastDownEpisodeParam.DbType = DbType.String;
                command.Parameters.Add(lastDownEpisodeParam);
                // 赋值
                nameParam.Value = comic.Name.Name;
                pinyinParam.Value = comic.Name.PinYinName;
                // The page and site URLs are passed as objects to parameters typed as strings;
                // Exist and Update bind the page URL the same way, so stored and compared values
                // match.
                pageUrlParam.Value = comic.PageUrl;
                siteNameParam.Value = comic.Site.Name;
                siteUrlParam.Value = comic.Site.Url;
                downTimesParam.Value = comic.DownloadTimes;
                episodesDownParam.Value = comic.EpisodeDownloadTimes;
                favouriteParam.Value = comic.IsFavourite;
                lastDownEpisodeParam.Value = comic.LastDownloadEpisodeName;
                
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Changes only the usage columns of rows whose name and page URL both match. Returns the
        /// number of rows changed, 0 when the comic is not stored, so the caller can tell whether
        /// anything was written.
        /// </summary>
        public int Update(Comic comic)
        {
            using (SQLiteCommand command = Connection.CreateCommand())
            {
                String sql =
                    "update Comics\r\n" +
                    "set down_times=@down_times,\r\n" +
                    "episodes_down_times=@episodes_down_times,\r\n" +
                    "favourite=@favourite,\r\n" +
                    "last_down_episode=@last_down_episode\r\n" +
                    "where name=@name and url=@url";

                command.CommandText = sql;
                SQLiteParameter nameParam = command.CreateParameter();
                nameParam.ParameterName = "name";
                nameParam.DbType = DbType.String;
                command.Parameters.Add(nameParam);
                SQLiteParameter pageUrlParam = command.CreateParameter();
                pageUrlParam.ParameterName = "url";
                pageUrlParam.DbType = DbType.String;
                command.Parameters.Add(pageUrlParam);
                SQLiteParameter downTimesParam = command.CreateParameter();
                downTimesParam.ParameterName = "down_times";
                downTimesParam.DbType = DbType.Int32;
                command.Parameters.Add(downTimesParam);
                SQLiteParameter episodesDownParam = command.CreateParameter();
                episodesDownParam.ParameterName = "episodes_down_times";
                episodesDownParam.DbType = DbType.Int32;
                command.Parameters.Add(episodesDownParam);
                SQLiteParameter favouriteParam = command.CreateParameter();
                favouriteParam.ParameterName = "favourite";
                favouriteParam.DbType = DbType.Boolean;
                command.Parameters.Add(favouriteParam);
                SQLiteParameter lastDownEpisodeParam = command.CreateParameter();
                lastDownEpisodeParam.ParameterName = "last_down_episode";
                lastDownEpisodeParam.DbType = DbType.String;
                command.Parameters.Add(lastDownEpisodeParam);
                // 赋值
                nameParam.Value = comic.Name.Name;
                pageUrlParam.Value = comic.PageUrl;
                downTimesParam.Value = comic.DownloadTimes;
                episodesDownParam.Value = comic.EpisodeDownloadTimes;
                favouriteParam.Value = comic.IsFavourite;
                lastDownEpisodeParam.Value = comic.LastDownloadEpisodeName;

                return command.ExecuteNonQuery();
            }
        }
        
        #endregion
        #region query from db

        /// <summary>
        /// Counts rows with the same name and page URL; any count above zero means the comic is
        /// already stored. The fallback false is reached only if the reader yields no row.
        /// </summary>
        public bool Exist(Comic comic)
        {
            using (SQLiteCommand command = Connection.CreateCommand())
            {
                var sql = string.Format("select count(*) from Comics where name=@name and url=@url");
                command.CommandText = sql;
                SQLiteParameter nameParam = command.CreateParameter();
                nameParam.ParameterName = "name";
                nameParam.DbType = DbType.String;
                command.Parameters.Add(nameParam);
                SQLiteParameter pageUrlParam = command.CreateParameter();
                pageUrlParam.ParameterName = "url";
                pageUrlParam.DbType = DbType.String;
                command.Parameters.Add(pageUrlParam);
                nameParam.Value = comic.Name.Name;
                pageUrlParam.Value = comic.PageUrl;
                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // 读出数据
                        return reader.GetInt32(0) > 0;
                    }
                    
                }
            }

            return false;
        }
        
        /// <summary>
        /// Returns the total row count of Comics; the return inside the loop takes the single row
        /// count(*) produces.
        /// </summary>
        public int CountComics()
        {
            using (SQLiteCommand command = Connection.CreateCommand())  
            {
                var sql = string.Format("select count(*) from Comics");
                command.CommandText = sql;
                using (IDataReader reader = command.ExecuteReader())
                while (reader.Read()) {
                    // 读出数据
                    return reader.GetInt32(0);
                }
            }

            return 0;
        }

        /// <summary>
        /// Removes every row from Comics and returns how many were deleted. On its own it runs
        /// without a transaction; RefreshAll calls it inside one.
        /// </summary>
        public int DeleteAllComics()
        {
            using (SQLiteCommand command = Connection.CreateCommand())  
            {
                String sql = string.Format("delete from Comics");
                command.CommandText = sql;
                return command.ExecuteNonQuery();
            }
        }

        #endregion
        #region manage configs

        /// <summary>
        /// Returns an empty collection when KeyValues is missing. Assigning through the indexer
        /// replaces earlier values, so for a key stored more than once the last row read wins.
        /// </summary>
        public NameValueCollection GetConfigs()
        {
            NameValueCollection ret = new NameValueCollection();
            if (!ExistTable("KeyValues")) return ret;
            using (SQLiteCommand command = Connection.CreateCommand())  
            {
                String sql = "SELECT key,value FROM KeyValues ";
                command.CommandText = sql;
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        ret[reader.GetString(0)] = reader.GetString(1);
                    }
                }
            }
            
            return ret;
        }

        /// <summary>
        /// Lazily yields every value stored under the key, since the table does not make keys
        /// unique; nothing is queried until the result is enumerated.
        /// </summary>
        public IEnumerable<string> QueryAll(string key)
        {
            using (SQLiteCommand dbcmd = Connection.CreateCommand())  
            {
                string sql = "SELECT value FROM KeyValues where key=@key";
                dbcmd.CommandText = sql;
                SQLiteParameter keyParam = dbcmd.CreateParameter();
                keyParam.ParameterName = "key";
                keyParam.DbType = DbType.String;
                dbcmd.Parameters.Add(keyParam);
                keyParam.Value = key;
                using (SQLiteDataReader reader = dbcmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // 读出数据
                        yield return reader.GetString(0);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first value for the key, or an empty string when none exists. Returning from
        /// inside the foreach disposes the iterator, which closes its reader and command. There is
        /// no ORDER BY, so with duplicate keys SQLite decides which row comes first.
        /// </summary>
        public string Query(string key)
        {
            foreach (var value in QueryAll(key))
            {
                return value;
            }

            return string.Empty;
        }
        
        /// <summary>
        /// Always adds a new row, even if the key already exists; InsertOrUpdate is the path that
        /// avoids duplicates.
        /// </summary>
        public int Insert(string key, string value)
        {
            using (SQLiteCommand command = Connection.CreateCommand())
            {
                var sql = string.Format("insert into KeyValues(key, value) values(@key, @value)");
                command.CommandText = sql;
                SQLiteParameter keyParam = command.CreateParameter();
                keyParam.ParameterName = "key";
                keyParam.DbType = DbType.String;
                command.Parameters.Add(keyParam);
                SQLiteParameter valueParam = command.CreateParameter();
                valueParam.ParameterName = "value";
                valueParam.DbType = DbType.String;
                command.Parameters.Add(valueParam);
                keyParam.Value = key;
                valueParam.Value = value;
                return command.ExecuteNonQuery();
            }
            
        }
        
        /// <summary>
        /// Inserts every key in one transaction. For a key holding several values, the indexer
        /// returns them joined with commas, so they are stored as one string.
        /// </summary>
        public int InsertAll(NameValueCollection keyValues)
        {
            int count = 0;
            using (SQLiteTransaction transaction = Connection.BeginTransaction())  
            {
                try
                {
                    foreach (var key in keyValues.AllKeys)
                    {
                        count += Insert(key, keyValues[key]);
                    }
                    transaction.Commit();
                }
                catch
                {
                    transaction.Rollback();
                    throw;
                }
            }
            return count;
        }
        
        /// <summary>
        /// Sets the value on every row with this key and returns how many rows changed, 0 when the
        /// key is absent.
        /// </summary>
        public int Update(string key, string value)
        {
            using (SQLiteCommand command = Connection.CreateCommand())
            {
                var sql = string.Format("update KeyValues set value=@value where key=@key");
                command.CommandText = sql;
                SQLiteParameter keyParam = command.CreateParameter();
                keyParam.ParameterName = "key";
                keyParam.DbType = DbType.String;
                command.Parameters.Add(keyParam);
                SQLiteParameter valueParam = command.CreateParameter();
                valueParam.ParameterName = "value";
                valueParam.DbType = DbType.String;
                command.Parameters.Add(valueParam);
                keyParam.Value = key;
                valueParam.Value = value;
                return command.ExecuteNonQuery();
            }
        }
        
        /// <summary>
        /// Applies each update inside one transaction; keys that do not exist add 0 to the count
        /// and create nothing.
        /// </summary>
        public int UpdateAll(Dictionary<string, string> keyValues)
        {
            int count = 0;
            using (SQLiteTransaction transaction = Connection.BeginTransaction())  
            {
                try
                {
                    foreach (var keyValue in keyValues)
                    {
                        count += Update(keyValue.Key, keyValue.Value);
                    }
                    transaction.Commit();
                }
                catch
                {
                    transaction.Rollback();
                    throw;
                }
            }
            return count;
        }

        /// <summary>
        /// Tries an update first and inserts only when no row matched. Example: an existing key
        /// returns 1 from Update and Insert is skipped; a new key returns 0, so Insert adds it and
        /// returns 1. If the key is stored twice, the update returns 2.
        /// </summary>
        public int InsertOrUpdate(string key, string value)
        {
            int count = 0;
            if ((count = Update(key, value)) == 0)
            {
                count = Insert(key, value);
            }

            return count;
        }
        
        /// <summary>
        /// Runs InsertOrUpdate for each key in one transaction; the total counts updated rows plus
        /// inserted rows.
        /// </summary>
        public int InsertOrUpdateAll(NameValueCollection keyValues)
        {
            int count = 0;
            using (SQLiteTransaction transaction = Connection.BeginTransaction())  
            {
                try
                {
                    foreach (var key in keyValues.AllKeys)
                    {
                        count += InsertOrUpdate(key, keyValues[key]);
                    }
                    transaction.Commit();
                }
                catch
                {
                    transaction.Rollback();
                    throw;
                }
            }
            return count;
        }
        
        /// <summary>
        /// Deletes every row with this key and returns how many were removed.
        /// </summary>
        public int Delete(string key)
        {
            using (SQLiteCommand command = Connection.CreateCommand())  
            {
                String sql = string.Format("delete from KeyValues where key=@key");
                command.CommandText = sql;
                SQLiteParameter keyParam = command.CreateParameter();
                keyParam.ParameterName = "key";
                keyParam.DbType = DbType.String;
                command.Parameters.Add(keyParam);
                keyParam.Value = key;
                return command.ExecuteNonQuery();
            }
        }

        #endregion

        #region other
        /// <summary>
        /// Closes the shared connection unless it is already closed; any later call on Instance
        /// then runs against a closed connection.
        /// </summary>
        public void Dispose()
        {
            if (Connection != null && Connection.State != ConnectionState.Closed)
                Connection.Close();
        }

        #endregion
    }
}
