/*
 * Maps URLs to files in a cache folder under SystemInformation.AppFolder. It starts a
 * CacheDownload for any URL not yet stored and tracks these downloads in a static dictionary keyed
 * by URL. Get returns a local path when the URL is a file URI or its cached file already exists.
 * Otherwise Get returns null after making sure a download is under way, so callers call Get again
 * later or poll GetStatus. Clean runs at the start of each Get for a non-file URL and deletes
 * files older than the CacheDays setting, while Clear deletes every file and Abort stops every
 * download. File names come from GetFilename, which keeps only letters, digits, '-' and '_' and
 * shortens long URLs.
 */
using System; 
using Sys = System; 
using System.Collections; 
using System.Collections.Generic; 
using System.Runtime.InteropServices; 
using Drawing = System.Drawing; 
using Drawing2D = System.Drawing.Drawing2D; 
using Text = System.Text; 
using Diagnostics = System.Diagnostics; 
using Threading = System.Threading; 
using IO = System.IO; 
using Net = System.Net; 
using Linq = System.Linq; 
namespace PeldeLia
{
    public class HCCache
    {
         /// <summary>
         /// Holds at most one entry per URL. A failed entry is replaced on the next Get, and
         /// entries otherwise leave only through Clear or Abort.
         /// </summary>
         private static Dictionary<string, CacheDownload> MyDownloads = new Dictionary<string, CacheDownload>() ;
         public static string Get(string Url, ref string Error)
        {
            return (HCCache.Get(Url, "cache", ref Error)) ;
        }
         
         /// <summary>
         /// Error is set only when the URL cannot be parsed. A null return with Error unchanged
         /// means the file is not cached yet, and a null DefaultExt falls back to "cache".
         /// </summary>
         public static string Get(string Url, string DefaultExt, ref string Error)
        {
            Uri ur = null ;
try { 
            ur = new Uri(Url) ;
            if (ur.IsFile)
            {
                return (Url) ;
            }
        } catch ( Exception ex )  { 
            Error = ex.Message ;
            return (null) ;
        } 
            Clean();
            if (DefaultExt == null)
            {
                DefaultExt = "cache";
            }
            // A leading dot is removed so that ".png" and "png" give the same file name.
            if (DefaultExt.StartsWith("."))
            {
                DefaultExt = DefaultExt.Substring(1);
            }
            string Folder = SystemInformation.AppFolder + IO.Path.DirectorySeparatorChar + "Drarevex Studios" + IO.Path.DirectorySeparatorChar + "Cache" + IO.Path.DirectorySeparatorChar;
            string FN = Folder + GetFilename(Url.ToString(), DefaultExt);
            Console.WriteLine("Cache " + FN);
            // CacheDownload writes to a ".tmp" name and moves the file into place only at the end,
            // so a file found here is a finished download.
            if (IO.File.Exists(FN))
            {
                Console.WriteLine("Cache Found");
                return (FN) ;
            }
            else
            {
                Console.WriteLine("Cache Not Found");
                if (IO.Directory.Exists(Folder))
                {
                    string[] Files = IO.Directory.GetFiles(Folder);
                    Console.WriteLine(Files.Length);
                    for (int I = 0; I <= Files.Length - 1; I++)
                    {
                        Console.WriteLine(Files[I]);
                    }
                }
                // A download that is still running or already finished for this URL is left as it
                // is; only a failed one is started again.
                if (!MyDownloads.ContainsKey(Url))
                {
                    Console.WriteLine("Cache Download");
                    MyDownloads.Add(Url, new CacheDownload(Url, FN));
                }
                else
                {
                    CacheDownload D = MyDownloads[Url];
                    if (D.Failed)
                    {
                        MyDownloads.Remove(Url);
                        Console.WriteLine("ReCache Download");
                        MyDownloads.Add(Url, new CacheDownload(Url, FN));
                    }
                }

            }
            return (null) ;
        }
         
         public static void Clean()
        {
            string Folder = SystemInformation.AppFolder + IO.Path.DirectorySeparatorChar + "Drarevex Studios" + IO.Path.DirectorySeparatorChar + "Cache" + IO.Path.DirectorySeparatorChar;
            if (IO.Directory.Exists(Folder))
            {
                DateTime OOT = DateTime.Now;
                // The cut-off is now minus CacheDays, with 30 passed as the default. Files created
                // before that moment are deleted, and a file that cannot be deleted is skipped.
                OOT = OOT.AddDays((double)(-SoftwareSettings.GetInteger("CacheDays", 30)));
                string[] Files = IO.Directory.GetFiles(Folder);
                for (int I = 0; I <= Files.Length - 1; I++)
                {
                    if (new IO.FileInfo(Files[I]).CreationTime < OOT)
                    {
                        try
                        {
                            IO.File.Delete(Files[I]);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }
         
         /// <summary>
         /// After the files are deleted, the dictionary entries whose file is gone are collected
         /// first and removed afterwards, because removing from a Dictionary while enumerating it
         /// invalidates the enumerator.
         /// </summary>
         public static void Clear()
        {
            string Folder = SystemInformation.AppFolder + IO.Path.DirectorySeparatorChar + "Drarevex Studios" + IO.Path.DirectorySeparatorChar + "Cache" + IO.Path.DirectorySeparatorChar;
            if (IO.Directory.Exists(Folder))
            {
                string[] Files = IO.Directory.GetFiles(Folder);
                for (int I = 0; I <= Files.Length - 1; I++)
                {
                    try
                    {
                        IO.File.Delete(Files[I]);
                    }
                    catch
                    {
                    }
                }
                try
                {
                    IEnumerator<KeyValuePair<string, CacheDownload>> ER = MyDownloads.GetEnumerator() ;
                    List<string> Todo = new List<string>();
while( ER.MoveNext() )
                    {
                        try
                        {
                            var Entry = ER.Current;
                            if (!IO.File.Exists(Entry.Value.Filename))
                            {
                                Todo.Add(ER.Current.Key);
                            }
                        }
                        catch
                        {
                        }
                    }
                    for (int X = 0; X <= Todo.Count - 1; X++)
                    {
                        try
                        {
                            MyDownloads.Remove(Todo[X]);
                        }
                        catch
                        {
                        }
                    }

                }
                catch
                {
                }

            }
        }
         
         /// <summary>
         /// Returns null for a URL that Get never started a download for, or whose entry has been
         /// removed.
         /// </summary>
         public static CacheDownload GetStatus(string Url)
        {
            if (MyDownloads.ContainsKey(Url))
            {
                return (MyDownloads[Url]) ;
            }
            return (null) ;
        }
        
        /// <summary>
        /// Aborts each download, then empties the dictionary, so the next Get for any URL starts a
        /// new download.
        /// </summary>
        public static void Abort()
        {
            IEnumerator<KeyValuePair<string, CacheDownload>> ER = MyDownloads.GetEnumerator() ;
while( ER.MoveNext() )
            {
                ER.Current.Value.Abort();
            }
            MyDownloads.Clear();
        }
         
         private static string GetFilename(string Url, string DefaultExt)
        {
            if (string.IsNullOrEmpty(Url))
            {
                return (Url) ;
            }
            int LastPeriod = Url.LastIndexOf('.');
            if (LastPeriod > (Url.Length - 5))
            {
                DefaultExt = Url.Substring(LastPeriod + 1);
                Url = Url.Substring(0, LastPeriod);
            }
            HCStringBuilder SB = new HCStringBuilder();
            char C;
            int I;
            for (I = 0; I <= Url.Length - 1; I++)
            {
                C = Url[I];
                if (char.IsLetterOrDigit(C) || C == '-' || C == '_')
                {
                    SB.Append(C);
                }
            }
            string Test = SB.ToString();
            // Names over 100 characters become 20 letters computed from the last 80 characters,
            // followed by the last 30 characters unchanged, 50 characters in all.
            if (Test.Length > 100)
            {
                string Work = Test.Substring(Test.Length - 80);
                int Numeric;
                // Work is always 80 characters long, so Interval is 4 and the loop makes 20 groups
                // that end exactly at the last character.
                int Interval = (int)Math.Ceiling(Work.Length / 20D);
                int Lucky = 0;
                HCStringBuilder LetterPattern = new HCStringBuilder();
                int Select = 0;
                while (Select < Work.Length)
                {
                    Lucky = 0;
                    for (int Q = 0; Q <= Interval - 1; Q++)
                    {
                        // Adds the Interval characters starting at Select, so each letter
                        // depends on every character in its group.
                        Lucky += Work[Select + Q];
                    }
                    // The group sum picks one of 52 letters, A to Z and then a to z. A sum of 400
                    // leaves 36, which is 10 past 26, so the letter is 'k'.
                    Numeric = Lucky % 52 ;
                    if (Numeric < 26)
                    {
                        LetterPattern.Append((char)(65 + Numeric));
                    }
                    else
                    {
                        LetterPattern.Append((char)(97 + Numeric - 26));
                    }
                    Select += Interval;
                }
                Test = LetterPattern + Test.Substring(Test.Length - 30);

            }
            return (Test + "." + DefaultExt) ;
        }

    }
}
