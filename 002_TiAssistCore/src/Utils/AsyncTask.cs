/*
 * Wraps a caller-supplied action as a task whose state views can observe through
 * INotifyPropertyChanged. DoExecute marks it started and passes the task itself to the action,
 * which reports its outcome through Success or Failure. The derived status flags are computed from
 * IsSuccessfull, IsStarted and IsExecuted. Pausing and resuming go through the assigned
 * AsyncExecuter.
 */
using System;

namespace TiAssist.Core.Utils
{
    public class AsyncTask<T> : IAsyncTask, System.ComponentModel.INotifyPropertyChanged where T:class
    {
        private Action<IAsyncTask> action;
        private bool _isSuccessfull;
        private bool _isStarted;
        private bool _isExecuted;
        private string text;
        private Action checkLogin;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public bool IsSuccessfull
        {
            get
            {
                return _isSuccessfull;
            }
            set
            {
                _isSuccessfull = value;
                // Events are also raised for the derived flags, because they have no setters of
                // their own and read this value.
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("IsSuccessfull"));
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("IsExecutedSuccessfully"));
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("IsExecutionFailed"));
            }
        }

        public bool IsStarted
        {
            get
            {
                return _isStarted;
            }
            set
            {
                _isStarted = value;
                // Only the derived in-progress flag is announced; no event carries the name
                // IsStarted.
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("IsExecutionInProgress"));
            }
        }

        public bool IsExecuted
        {
            get
            {
                return _isExecuted;
            }
            set
            {
                _isExecuted = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("IsExecuted"));
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("IsExecutedSuccessfully"));
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("IsExecutionFailed"));
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("IsExecutionInProgress"));
            }
        }

        public string Description { get; set; }
        public object Param { get; set; }
        public AsyncExecuter Executer { get; set; }
        public Exception Error { get; internal set; }
        public bool IsExecutedSuccessfully { get => IsSuccessfull && IsExecuted; }
        /// <summary>
        /// True only once IsExecuted is set and a Failure call has cleared IsSuccessfull.
        /// </summary>
        public bool IsExecutionFailed { get => !IsSuccessfull && IsExecuted; }
        public bool IsExecutionInProgress { get => IsStarted && !IsExecuted; }
        public bool IsExecutionStopped { get; set; }

        public AsyncTask(string description, Action<IAsyncTask> action, AsyncExecuter executer = null, T param = null)
        {
            this.action = action;
            Description = description;
            Param = param;
            Executer = executer;
            // Tasks start as successful, so IsExecutionFailed stays false unless the action calls
            // Failure.
            IsSuccessfull = true;
        }

        /// <summary>
        /// Runs checkLogin as the task's action; the text is its description.
        /// </summary>
        public AsyncTask(string text, Action checkLogin) : this(text, task => checkLogin())
        {
            this.text = text;
            this.checkLogin = checkLogin;
        }

        public void Failure(string error)
        {
            Failure(new Exception(error));
        }

        public void Failure(Exception error)
        {
            // The change events fire before Error is assigned, so a handler reacting to them still
            // reads the previous Error.
            IsSuccessfull = false;
            Error = error;
        }

        public void Success()
        {
            IsSuccessfull = true;
        }

        public void DoExecute()
        {
            // Set before invoking so IsExecutionInProgress reads true while the action runs; this
            // class never sets IsExecuted itself.
            IsStarted = true;
            action.Invoke(this);
        }

        public void StopExecution()
        {
             // Requires Executer to be assigned, since the first constructor defaults it to null.
             Executer.StopExecution();
        }

        public void ContinueExecution()
        {
            Executer.ContinueExecution();
        }
    }
}
