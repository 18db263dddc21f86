/*
 * Drives timed auto-saves and rotating backup copies for one form. A timer calls OnTick every few
 * seconds. The owner reports user activity through Move and subscribes to OnSave to do the actual
 * save. SaveBackups is called separately with the file being saved. Settings are reread on every
 * tick and every backup, so changes apply without rebuilding the object, and Dispose stops the
 * timer.
 */
#region Using Directives

using System;
using System.IO;

using PeldeLia;
using PeldeLia.Languages;

#endregion

namespace LordaNo.Utilities {
    public class SaveManager {
        public event VEmpty OnSave;
        /// <summary>
        /// Starts at construction time, so the first auto-save comes no sooner than the configured
        /// interval after the manager is created.
        /// </summary>
        private DateTime MyLastSave = DateTime.Now;
        private DateTime MyLastMove = DateTime.Now;
        private HCSafeTimer MyTimer = null;
        private HCBaseForm MyForm = null;

        public SaveManager(HCBaseForm NewForm) {
            MyForm = NewForm;
            // OnTick is handed to the timer as its callback, with 5000 for both numeric arguments.
            MyTimer = new HCSafeTimer(OnTick, 5000, 5000);
        }

        public void Dispose() {
            if (MyTimer != null) {
                MyTimer.Dispose();
                MyTimer = null;
            }
        }

        public void Move() {
            // Each call pushes the next possible auto-save back, because OnTick waits until 3
            // seconds have passed since the last move.
            MyLastMove = DateTime.Now;
        }

        private void OnTick(object State) {
            // Saves only when all of these hold: this form is the active one, auto-save is on,
            // there was no Move in the last 3 seconds, and at least AutoSaveMinutes (default 5)
            // have passed since the last save. Example: interval 5, last save 10:00:00, last move
            // 10:04:50, tick at 10:05:02 raises OnSave and records 10:05:02. A zero or negative
            // interval saves on every idle tick.
            if (MyForm == HCBaseForm.ActiveForm) {
                bool Enabled = SoftwareSettings.GetBoolean("AutoSave", false);
                DateTime Now = DateTime.Now;
                if (Enabled) {
                    if ((Now - MyLastMove).TotalSeconds > 3) {
                        int Minutes = SoftwareSettings.GetInteger("AutoSaveMinutes", 5);
                        if (Enabled) {
                            if ((Now - MyLastSave).TotalMinutes >= Minutes) {
                                // Recorded before the event is raised, so a handler that throws
                                // still restarts the interval.
                                MyLastSave = Now;
                                if (OnSave != null) {
                                    OnSave();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shifts the numbered copies up by one and copies Filename into slot 1, keeping Revisions
        /// - 1 copies. With Revisions of 1 or less nothing is copied.
        /// </summary>
        public void SaveBackups(string Filename) {
            bool Enabled = SoftwareSettings.GetBoolean("AutoBackup", false);
            if (Enabled) {
                int Revisions = SoftwareSettings.GetInteger("AutoBackupRevisions", 3);
                bool UseMovieFolder = SoftwareSettings.GetBoolean("AutoBackupMovieFolder", false);
                string BackupFolder = SoftwareSettings.GetString("AutoBackupFolder", SystemInformation.MyDocumentsFolder + Path.DirectorySeparatorChar + SoftwareSettings.FullSoftwareName + " Backup" + Path.DirectorySeparatorChar);
                string CopyAs = Lang.Get("Copy");
                string NewName = Path.GetFileNameWithoutExtension(Filename);
                // Drops a trailing " Copy(n)" suffix, using the localized word, so backing up an
                // existing backup does not stack suffixes.
                int AsIndex = NewName.IndexOf(" " + CopyAs + "(");
                if ((AsIndex > -1) && NewName.EndsWith(")")) {
                    NewName = NewName.Substring(0, AsIndex);
                }
                string MovieFolder = Path.GetDirectoryName(Filename) + Path.DirectorySeparatorChar;
                if (UseMovieFolder) {
                    BackupFolder = MovieFolder;
                }
                string Ext = Path.GetExtension(Filename);
                if (!Directory.Exists(BackupFolder)) {
                    Directory.CreateDirectory(BackupFolder);
                }
                string NewPath;
                string OldPath;
                // Runs from the highest slot down so each older copy is moved before it is
                // overwritten. Example with Revisions 3: Copy(1) goes to Copy(2), then Filename
                // goes to Copy(1).
                for (int As = Revisions - 1; As > 0; As--) {
                    NewPath = BackupFolder + NewName + " " + CopyAs + "(" + As + ")" + Ext;
                    if (As == 1) {
                        OldPath = Filename;
                    } else {
                        OldPath = BackupFolder + NewName + " " + CopyAs + "(" + (As - 1) + ")" + Ext;
                    }
                    // A failed copy is skipped silently and the remaining slots are still
                    // processed.
                    try {
                        if (File.Exists(OldPath)) {
                            File.Copy(OldPath, NewPath, true);
                        }
                    } catch {
                    }
                }
            }
        }
    }
}
