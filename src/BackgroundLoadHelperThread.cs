/*
 * Loads each subtitle in the given list, in list order, as this wrapper's background task. It
 * counts finished loads so callers can read progress from RemainingToProcess and TotalToProcess.
 * Its OnCompleted override then raises Completed.
 */
using System;
using System.Collections.Generic;
using SubHubWpf.Support;
using System.Windows;

namespace SubHubWpf
{
    public class BackgroundLoadHelperThread : ThreadWrapperBase
    {
        public event BackgroundLoadThreadCompletedEventHandler Completed;

        public List<Subtitle> SubtitleList;
        /// <summary>
        /// Index of the last subtitle whose Load returned. It starts at -1, so nothing counts as
        /// done before DoTask runs.
        /// </summary>
        public int LastCompletedPosition;

        // constructor
        public BackgroundLoadHelperThread(List<Subtitle> subtitleList)
        {
            if (subtitleList == null)
            {
                throw new NullReferenceException();
            }

            SubtitleList = subtitleList;
            LastCompletedPosition = -1;

            SupportsProgress = true;
        }

        public int RemainingToProcess
        {
            // Counts the items after LastCompletedPosition; e.g. 10 subtitles with position 3
            // (four loaded) give 10 - (3 + 1) = 6.
            get { return (SubtitleList.Count - (LastCompletedPosition + 1)); }
        }

        public int TotalToProcess
        {
            get { return SubtitleList.Count; }
        }

        // This method is called when the thread is started
        protected override void DoTask()
        {
            foreach (Subtitle sub in SubtitleList)
            {
                sub.Load();
                // Advanced only after Load returns, so if Load throws, the loop stops and that
                // subtitle is not counted.
                LastCompletedPosition++;
            }
        }

        protected override void OnCompleted()
        {
            // Raise the completed event indicating that we've completed the threaded task.
            if (Completed != null)
            {
                Completed(this, new BackgroundLoadHelperThreadCompletedEventArgs());
            }
        }


    }

    public class BackgroundLoadHelperThreadCompletedEventArgs : EventArgs
    {
        public BackgroundLoadHelperThreadCompletedEventArgs()
        {
        }
    }
}
