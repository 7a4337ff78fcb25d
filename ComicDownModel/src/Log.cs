/*
 * Buffers log entries in a shared queue and sends them, encoded, as a form POST to Config.LogUrl.
 * Every Add enqueues under a lock. Once the queue holds at least SyncLogSaveAmount items, Add
 * schedules Save on the class's ThreadPool. Save drains the whole queue, joins the entries with
 * $$$, encodes them and hands them to SaveEncoded. SaveAll waits for the pool to go idle and then
 * flushes what is left, while SaveLocal writes a single error to a file instead.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using Utilities;
using System;

namespace ComicDown.Model
{
    public static class Log
    {
        #region Log Variable

        /// <summary>
        /// Queue size that triggers a background send; it is read from Config once, when the class
        /// is initialized.
        /// </summary>
        public static int SyncLogSaveAmount = Config.LogBufferAmount;
        /// <summary>
        /// 15 * 1024 = 15360 bytes per second, passed to WriteInLimitSpeed.
        /// </summary>
        public const int LogSpeedLimit = 15 * 1024; // 15K/s

        static ThreadPool ThreadPool = new ThreadPool(1, 1);
        static Queue<LogItem> _logs = new Queue<LogItem>();
        /// <summary>
        /// Comics listed here are written by the LogItem classes with empty cover URL and
        /// introduction fields.
        /// </summary>
        internal static List<Comic> LoggedComics = new List<Comic>();

        #endregion

        #region Add
        #region Add Actions

        public static void Add(string action)
        {
            Add(new ActionLog(action));
        }

        public static void Add(Episode episode)
        {
            Add(new EpisodeLog(episode));
        }

        public static void Add(Image image)
        {
            Add(new ImageLog(image));
        }

        public static void Add(Exception e)
        {
            Add(new ErrorLog(e));
        }

        public static void Add(Comic c, LogType lt)
        {
            switch (lt)
            {
                case LogType.Favourite:
                    Add(new FavouriteLog(c));
                    break;
                case LogType.Inform:
                    Add(new InformLog(c));
                    break;
                default:
                    break;
            }
        }
        #endregion

        private static void Add(LogItem item)
        {
            // Entries come from the UI and from the download threads at once.
            lock (_logs)
                _logs.Enqueue(item);
            SyncSave();
        }

        #endregion

        #region Save

        public static void SaveLocal(Exception e)
        {
            ErrorLog error = new ErrorLog(e);

            string data = CryptHelper.Encode(error.ToString());

            // The file name is the local time as year_month_day_hour_minute_second plus .log. Two
            // errors in the same second therefore share one path, and WriteAllText keeps only the
            // later one.
            string path = Path.Combine(Environment.CurrentDirectory, DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss")) + ".log";

            File.WriteAllText(path, data);
        }

        static void SyncSave()
        {
            // A background send swallows all exceptions, so a failed send never reaches the caller
            // of Add.
            if (_logs.Count >= SyncLogSaveAmount)
            {
                ThreadPool.Add(o=>{
                    try
                    {
                        Save();
                    }
                    catch { }
                });
            }
        }

        public static void Save()
        {
            if(_logs.Count <= 0)
                return ;

            List<string> ls = new List<string>();

            string str;
            // Entries are dequeued before sending, so a send that throws does not put them back in
            // the queue.
            lock (_logs)
            {
                while (_logs.Count > 0)
                    ls.Add(_logs.Dequeue().ToString());
            }
            str = string.Join("$$$", ls.ToArray());
            if (string.IsNullOrEmpty(str))
                return;

            str = CryptHelper.Encode(str);
            SaveEncoded(str);
        }

        public static void SaveEncoded(string data)
        {
            // The encoded data becomes the single form field v, and the body is written as ASCII
            // under the speed limit.
            string str = "v=" + UriHelper.Encode(data);

            WebClient wc = new WebClient();
            wc.Headers["Content-Type"] = "application/x-www-form-urlencoded";
            using (Stream ms = wc.OpenWrite(Config.LogUrl, "post"))
            {
                ms.WriteInLimitSpeed(LogSpeedLimit, System.Text.Encoding.ASCII.GetBytes(str));
            }
        }

        public static void SaveAll()
        {
            // Polls every 500 ms until no send is running or waiting, then sends whatever remains
            // below the threshold.
            while (ThreadPool.RunningCount > 0 || ThreadPool.WaitingCount > 0)
                System.Threading.Thread.Sleep(500);
            Save();
        }

        static void Debug()
        {
            using (FileStream fs = new FileStream("log.txt", FileMode.Append))
            {
                StreamWriter sw = new StreamWriter(fs);
                while (_logs.Count > 0)
                    sw.WriteLine(_logs.Dequeue().ToString());
                sw.Close();
            }
        }
        #endregion
    }
}
