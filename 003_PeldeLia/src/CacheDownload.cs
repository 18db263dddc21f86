/*
 * Downloads one URL into a local file by way of a temporary ".tmp" file beside it. The progress
 * and the outcome are kept in fields that callers read through the public properties. The
 * constructor stores the URL and the target name and hands Start to HCSafeThread.Start. Start
 * fills Length, advances Position as bytes arrive, and ends by setting Success, or on any
 * exception sets Failed and Error. Abort releases the request, response, streams and temporary
 * file, and Start calls it itself after a failure. The target name appears only once the copy is
 * complete, because the data goes to the temporary file and is moved into place at the end.
 */
using System; 
using Sys = System; 
using Drawing = System.Drawing; 
using Drawing2D = System.Drawing.Drawing2D; 
using Text = System.Text; 
using Diagnostics = System.Diagnostics; 
using Threading = System.Threading; 
using IO = System.IO; 
using Net = System.Net; 
using Linq = System.Linq; 
using MonoMac.Foundation; 
using MonoMac.AppKit; 
using PeldeLia.Utilities; 
namespace PeldeLia
{
    public class CacheDownload
    {
         private string MyUrl; 
         private string FN; 
         private string MyError; 
         private bool MyFailed; 
         private bool MySuccess; 
         private Net.WebRequest myRequest; 
         private Net.WebResponse myResponse; 
         private IO.Stream DownStream; 
         private IO.FileStream FS; 
         /// <summary>
         /// Taken from the response's ContentLength before any data is read; Start fails the
         /// download when this is -1.
         /// </summary>
         private Int64 MyLength; 
         /// <summary>
         /// Running total of bytes written to the temporary file, so it equals the number of bytes
         /// received once the copy loop ends.
         /// </summary>
         private Int64 MyPosition;
         public CacheDownload(string NewUrl, string NewFN)
        {
            MyUrl = NewUrl;
            FN = NewFN;
            HCSafeThread.Start(Start); 
        }
        
        public Int64 Position
        {
            get
            {
                return MyPosition;
            }
        }
        
        public Int64 Length
        {
            get
            {
                return MyLength;
            }
        }
         
         /// <summary>
         /// Each resource is released in its own try block, so a failing close still lets the later
         /// steps run. The file stream is closed before the temporary file is deleted. After a
         /// successful download the temporary file has already been moved, so the finished file is
         /// left alone.
         /// </summary>
         public void Abort()
        {
            try
            {
                if (myRequest != null)
                {
                    myRequest.Abort();
                }
            }
            catch
            {
            }
            try
            {
                if (myResponse != null)
                {
                    myResponse.Close();
                }
            }
            catch
            {
            }
            try
            {
                if (DownStream != null)
                {
                    DownStream.Close();
                }
            }
            catch
            {
            }
            try
            {
                if (FS != null)
                {
                    FS.Close();
                }
            }
            catch
            {
            }
            try
            {
                if (IO.File.Exists(FN + ".tmp"))
                {
                    IO.File.Delete(FN + ".tmp");
                }
            }
            catch
            {
            }
        }
        
        public string Url
        {
            get
            {
                return MyUrl;
            }
        }
        
        public string Filename
        {
            get
            {
                return FN;
            }
        }
        
        public bool Success
        {
            get
            {
                return MySuccess;
            }
        }
        
        public bool Failed
        {
            get
            {
                return MyFailed;
            }
        }
        
        public string Error
        {
            get
            {
                return MyError;
            }
        }
         
         private void Start()
        {
try { 
            string Folder = IO.Path.GetDirectoryName(FN);
            if (!IO.Directory.Exists(Folder))
            {
                IO.Directory.CreateDirectory(Folder);
            }
            myRequest = Tools.CreateWebRequest(MyUrl);
            myResponse = myRequest.GetResponse();
            MyLength = myResponse.ContentLength;
            // ContentLength is -1 when the response reports no length; this case is treated as a
            // failure with the message "~DownloadEmpty".
            if (MyLength == -1L)
            {
                throw new Exception("~DownloadEmpty");
            }
            DownStream = myResponse.GetResponseStream();
            // A leftover temporary file from an earlier attempt is removed so the new data starts
            // in an empty file.
            if (IO.File.Exists(FN + ".tmp"))
            {
                IO.File.Delete(FN + ".tmp");
            }
            FS = HCIO.FileOpenWrite(FN + ".tmp");
            byte[] Bytes = new byte[1024];
            int Size = 0;
            // Copies in 1024-byte chunks until Read returns 0; that last pass writes zero bytes
            // and adds nothing to Position.
            do
            {
                Size = DownStream.Read(Bytes, 0, 1024);
                FS.Write(Bytes, 0, Size);
                MyPosition += Size;
            }
            while (Size > 0);
            FS.Close();
            DownStream.Close();
            // The old target is deleted first so the move can put the finished file under the
            // final name.
            if (IO.File.Exists(FN))
            {
                IO.File.Delete(FN);
            }
            IO.File.Move(FN + ".tmp", FN);
           MySuccess = true;
        } catch ( Exception ex )  { 
            MyFailed = true;
            MyError = ex.Message;
            Abort();
        }
    }

    }
}
