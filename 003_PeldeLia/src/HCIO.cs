/*
 * Static helpers copy embedded resources, byte arrays, streams and text into files, and read files
 * back as bytes or text. Each writer opens its target through FileOpenWrite, whose FileMode.Create
 * makes a new file or truncates an existing one. Load opens through FileOpenRead, which lets other
 * handles keep reading and writing the file meanwhile.
 */
using System.IO;
using System.Reflection;

namespace PeldeLia
{
    public class HCIO
    {
        /// <summary>
        /// The name is matched as the full manifest resource name in the entry assembly, and the
        /// data is copied in chunks of up to 1024 bytes.
        /// </summary>
        public static void SaveResourceContent(string ResFilename, string ToFilename)
        {
            Assembly ass = Assembly.GetEntryAssembly();
            Stream str = ass.GetManifestResourceStream(ResFilename);
            BinaryReader r = new BinaryReader(str);
            byte[] data = new byte[1024];
            FileStream fs = HCIO.FileOpenWrite(ToFilename);
            int i = r.Read(data, 0, 1024);
            while (i > 0)
            {
                fs.Write(data, 0, i);
                i = r.Read(data, 0, 1024);
            }
            fs.Close();
            r.Close();
        }

        public static byte[] LoadBytes(string Filename)
        {
            return File.ReadAllBytes(Filename);
        }

        public static void SaveBytes(string FileName, byte[] Source)
        {
            // A null array leaves any existing file untouched instead of creating an empty one.
            if (Source != null)
                File.WriteAllBytes(FileName, Source);
        }

        public static void SaveStream(string FileName, System.IO.Stream Source)
        {
            FileStream dest = FileOpenWrite(FileName);
            int i = 0;
            byte[] buffer = new byte[1024];
            // Seeking to the start first means the whole stream is written whatever its current
            // position, so Source must support seeking.
            Source.Seek(0, SeekOrigin.Begin);
            do
            {
                i = Source.Read(buffer, 0, 1024);
                dest.Write(buffer, 0, i);
            } while (i > 0);
            dest.Close();
        }


        public static void Save(string FileName, string Source)
        {
            FileStream fs = HCIO.FileOpenWrite(FileName);
            StreamWriter sw = new StreamWriter(fs);
            sw.Write(Source);
            sw.Close();
            fs.Close();
            fs.Dispose();
        }

        public static string Load(string FileName)
        {
            FileStream fs = HCIO.FileOpenRead(FileName);
            StreamReader sr = new StreamReader(fs);
            string Result = sr.ReadToEnd();
            sr.Close();
            fs.Close();
            fs.Dispose();
            return Result;
        }

        public static FileStream FileOpenWrite(string Filename)
        {
            return File.Open(Filename, FileMode.Create, FileAccess.Write);
        }

        public static FileStream FileOpenRead(string Filename)
        {
            return File.Open(Filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }

    }

}
