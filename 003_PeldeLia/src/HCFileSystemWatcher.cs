/*
 * Watches one directory, without subdirectories, and passes each Changed notification on as
 * OnChanged, with this wrapper as sender and the changed entry's name relative to that directory.
 */
using System.IO;

namespace PeldeLia
{
    public class HCFileSystemWatcher
    {
        private FileSystemWatcher MyWatcher=new FileSystemWatcher();

        public HCFileSystemWatcher()
        {
        }

        public event VObjectString OnChanged;

        /// <summary>
        /// Each call adds another Changed subscription, so calling Start twice makes every change
        /// raise OnChanged twice.
        /// </summary>
        public void Start(string Dir)
        {
            MyWatcher.Path = Dir;
            MyWatcher.IncludeSubdirectories = false;
            MyWatcher.Changed += new FileSystemEventHandler(MyWatcher_Changed);
            MyWatcher.EnableRaisingEvents = true;
        }

        public bool EnableRaisingEvents
        {
            get
            {
                return MyWatcher.EnableRaisingEvents;
            }

            set
            {
                MyWatcher.EnableRaisingEvents = value;
            }
        }



        void MyWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            if (OnChanged != null)
                OnChanged(this, e.Name);
        }
    }

}
