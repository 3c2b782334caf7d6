using System.Threading;

namespace SubHubWpf.Support
{
    /// <summary>
    /// A task that runs on its own background thread. Start runs DoTask and then OnCompleted on a
    /// new thread, and Status moves from Unstarted to InProgress to Completed.
    /// </summary>
    public abstract class ThreadWrapperBase
    {
        private ThreadWrapperStatusState _Status = ThreadWrapperStatusState.Unstarted;
        public ThreadWrapperStatusState Status
        {
            get { return _Status; }
        }

        private bool _SupportsProgress;
        public bool SupportsProgress
        {
            get { return _SupportsProgress; }
            protected set { _SupportsProgress = value; }
        }

        public void Start()
        {
            Thread thread = new Thread(Run);
            // A background thread does not keep the application alive when the window closes.
            thread.IsBackground = true;
            _Status = ThreadWrapperStatusState.InProgress;
            thread.Start();
        }

        private void Run()
        {
            DoTask();
            _Status = ThreadWrapperStatusState.Completed;
            OnCompleted();
        }

        protected abstract void DoTask();

        protected abstract void OnCompleted();
    }
}
