using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace SubHubWpf
{
    /// <summary>
    /// Plain holder of the values for the progress display. It touches no UI control itself.
    /// </summary>
    public class BackgrounderProgressState
    {
        public String StatusText = String.Empty;
        public Boolean ProgressBarIsIndeterminate = false;
        public int ProgressBarMinimum = 0;
        public int ProgressBarValue = 0;
        /// <summary>
        /// The defaults give empty text and a determinate bar from 0 to 100, starting at 0.
        /// </summary>
        public int ProgressBarMaximum = 100;

        public BackgrounderProgressState()
        {
        }

        public BackgrounderProgressState(string statusText, bool isIndeterminate, int minimum, int value, int maximum)
        {
            this.StatusText = statusText;
            this.ProgressBarIsIndeterminate = isIndeterminate;
            this.ProgressBarMinimum = minimum;
            this.ProgressBarValue = value;
            this.ProgressBarMaximum = maximum;
        }

        // this is for updating both progress status text and progress bar value
        public void Set(string statusText, Boolean isIndeterminate, int minimum, int value, int maximum)
        {
            this.StatusText = statusText;
            this.ProgressBarIsIndeterminate = isIndeterminate;
            this.ProgressBarMinimum = minimum;
            this.ProgressBarValue = value;
            this.ProgressBarMaximum = maximum;
        }

        // this is for updating only the progress status text and progress bar value (but not indeterminate, minimum or maximum)
        public void Update(string statusText, int value)
        {
            this.StatusText = statusText;
            this.ProgressBarValue = value;
        }

    }
}
