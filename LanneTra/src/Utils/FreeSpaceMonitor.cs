/*
 * Polls a set of drive letters on a timer and raises LowDiskSpace once when a ready fixed or
 * removable drive falls below the threshold, then re-arms after the drive recovers. The timer
 * starts in the constructor. Each tick stops the timer, checks the drives while holding syncObj
 * and restarts the timer in finally, so ticks never overlap. Add and remove upper-case the letter
 * and take the same lock, so changes wait for a running check. The event is raised on the timer's
 * thread while syncObj is held.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using LanneTra.Model;
using System.Timers;
using System.IO;

namespace LanneTra.Utils
{
    public class FreeSpaceMonitor
    {
        public delegate void LowDiskSpaceDelegate(char letter);
        public event LowDiskSpaceDelegate LowDiskSpace = null;
        /// <summary>
        /// Threshold in decimal megabytes: the default 50 means 50,000,000 bytes.
        /// </summary>
        private long minFreeSpaceMb;
        private System.Timers.Timer updateTimer = new System.Timers.Timer();

        /// <summary>
        /// Drives already reported as low; a drive stays listed until its free space reaches the
        /// threshold again.
        /// </summary>
        private List<char> detectedDrives = new List<char>();
        private List<char> monitoringDrives = new List<char>();

        private object syncObj = new object();

        public FreeSpaceMonitor() 
            : this(50, 5000) // MinFreeSpaceMb: 50Mb Update interval: 5 sec
        {
        }

        public FreeSpaceMonitor(long minFreeSpaceMb, double updateInterval)
        {
            this.minFreeSpaceMb = minFreeSpaceMb;
            // Interval is in milliseconds.
            updateTimer.Interval = updateInterval;
            updateTimer.Elapsed += new ElapsedEventHandler(updateTimer_Elapsed);
            updateTimer.Start();
        }

        public void AddMonitoringDrive(char driveLetter)
        {
            driveLetter = Char.ToUpper(driveLetter);
            lock (syncObj)
            {
                if (monitoringDrives.Contains(driveLetter))
                    return;             
                monitoringDrives.Add(driveLetter);
            }
        }

        public void RemoveMonitoringDrive(char driveLetter)
        {
            driveLetter = Char.ToUpper(driveLetter);
            lock (syncObj)
            {
                monitoringDrives.Remove(driveLetter);
            }
        }

        void updateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                updateTimer.Stop();
                lock (syncObj)
                {
                    // Example with threshold 50: drive C at 40,000,000 bytes is reported once and
                    // added to detectedDrives. Later ticks stay quiet until C reaches 50,000,000
                    // or more, after which a new drop reports it again.
                    foreach (char letter in monitoringDrives)
                    {
                        DriveInfo info = new DriveInfo(letter + ":");
                        if (info.IsReady && (info.DriveType == DriveType.Removable || info.DriveType == DriveType.Fixed))
                        {
                            if (info.AvailableFreeSpace < (minFreeSpaceMb * 1000 * 1000)) // low space
                            {
                                // With no subscriber the drive is not marked, so a handler that
                                // subscribes later still receives the notice.
                                if (LowDiskSpace != null && !detectedDrives.Contains(letter))
                                {
                                    detectedDrives.Add(letter);
                                    LowDiskSpace(letter);
                                }
                            }
                            else if (detectedDrives.Contains(letter)) // OK now
                            {
                                detectedDrives.Remove(letter);
                            }
                        }
                    }
                }
            }
            catch (Exception ex) 
            {
                // An exception ends the loop, so drives after the failing one are skipped until
                // the next tick.
                Model.Model.MainModel.OnProcessException(ex);
            }
            finally
            {
                // Runs on every path, so polling resumes even after an exception.
                updateTimer.Start();
            }
        }

        public long MinFreeSpaceMb
        {
            get
            {
                return minFreeSpaceMb;
            }
        }
    }
}
