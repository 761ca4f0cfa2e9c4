/*
 * Runs a list of IAsyncTask objects one after another, each on its own BackgroundWorker, and
 * reports progress through events and property-change notifications. execute starts the first
 * task. The worker's completion handler marks that task executed and, on success, starts the next,
 * so the chain advances from RunWorkerCompleted rather than from a loop. A failed task ends the
 * chain, and StopExecution and ContinueExecution let the chain pause after the current task and
 * later resume. currentTaskIndex is the shared cursor that both worker handlers read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace TiAssist.Core.Utils
{
    public class AsyncExecuter: INotifyPropertyChanged
    {
        /// <summary>
        /// A value of -1 means nothing has started; CurrentTaskNumber turns it into a 1-based
        /// number, so it reads 0 before execute and 2 while the second task runs.
        /// </summary>
        private int currentTaskIndex = -1;

        public event EventHandler<IAsyncTask> TaskStarted;
        public event EventHandler<IAsyncTask> TaskCompleted;
        public event EventHandler<IAsyncTask> TaskFailed;
        public event EventHandler ExecutionFinished;
        public event PropertyChangedEventHandler PropertyChanged;

        private bool IsExecutionStopped { get; set; }

        private bool _isFinished;
        public bool IsFinished
        {
            get => _isFinished;

            set 
            { 
                _isFinished = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsFinished)));
            }
        }

        private bool _isSuccessfull;

        public bool IsSuccessfull
        {
            get => _isSuccessfull;

            set 
            { 
                _isSuccessfull = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSuccessfull)));
            }
        }

        /// <summary>
        /// True once any task that has run reported failure; false for an empty list or while
        /// nothing has failed.
        /// </summary>
        public bool IsExecutionFailed {
            get {
                foreach (var task in Tasks)
                {
                    if (task.IsExecuted && !task.IsSuccessfull) return true;
                }
                return false;
            }            
        }

        /// <summary>
        /// Requires every task to be executed and successful, so it stays false while any task is
        /// pending and is true for an empty list.
        /// </summary>
        public bool IsExecutionSuccessfull
        {
            get
            {
                foreach (var task in Tasks)
                {
                    if (!task.IsExecuted || !task.IsSuccessfull) return false;
                }
                return true;
            }
        }

        public List<IAsyncTask> Tasks { get; internal set; }

        public int TaskCount => Tasks.Count;

        public int CurrentTaskNumber => currentTaskIndex+1;

        private int _processedTasks;
        public int ProcessedTasks
        {
            get => _processedTasks;
            set 
            {
                _processedTasks = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ProcessedTasks)));
                // TaskCount and IsExecutionFailed are computed values, so their change is
                // announced here together with ProcessedTasks.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TaskCount)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsExecutionFailed)));
            }
        }

        public AsyncExecuter()
        {
            Tasks = new List<IAsyncTask>();
            // Starts true and, within this class, is only set to false when a task fails; nothing
            // here resets it.
            IsSuccessfull = true;
            IsFinished = false;
        }

        private void Worker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {

            // The outcome comes only from task.IsSuccessfull; the event args, including any
            // exception DoExecute threw, are not read.
            ProcessedTasks++;
            IAsyncTask task = Tasks[currentTaskIndex];
            task.IsExecuted = true;
            if (task.IsSuccessfull)
            {
                // When StopExecution was called during the task, the chain pauses here after
                // reporting completion; the stop is read before TaskCompleted, so a
                // ContinueExecution from its handler or later resumes the chain exactly once.
                bool stopped = IsExecutionStopped;
                TaskCompleted?.Invoke(this, task);                
                if (stopped)
                {
                    return;
                }
                internalExecuteNext();
            }
            else
            {
                // No next task is started, so IsFinished stays false and ExecutionFinished is not
                // raised after a failure.
                this.IsSuccessfull = false;
                TaskFailed?.Invoke(this, task);
                
            }
        }

        private void Worker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            IAsyncTask task = Tasks[currentTaskIndex];
            // Runs on the worker thread, so TaskStarted handlers run there, while TaskCompleted
            // and TaskFailed come from RunWorkerCompleted.
            TaskStarted?.Invoke(this, task);
            task.DoExecute();
        }


        private void internalExecuteNext()
        {
            
            // With 3 tasks and the index at 2, 3 >= 3 ends the run; an empty list finishes at once
            // when execute is called.
            if (currentTaskIndex + 1>= Tasks.Count)
            {
                this.IsFinished = true;
                ExecutionFinished?.Invoke(this, null);
                return;
            }
            currentTaskIndex++;
            // A new worker is created for each task, and it runs whatever task sits at
            // currentTaskIndex once the index has been advanced.
            var worker = new System.ComponentModel.BackgroundWorker();
            worker.DoWork += Worker_DoWork;            
            worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
            worker.RunWorkerAsync();
        }

        public void execute()
        {   
            internalExecuteNext();
        }

        private void doAddTask(IAsyncTask task)
        {
            Tasks.Add(task);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ProcessedTasks)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TaskCount)));
        }

        public void addTask(IAsyncTask task)
        {
            doAddTask(task);
        }
        public void addTask(string description, Action<IAsyncTask> action)
        {
            // This overload stores a null parameter under AsyncTask<object>.
            doAddTask(new AsyncTask<object>(description, action, this, null));
        }

        public void addTask<T>(string description, Action<IAsyncTask> action, T param = null) where T : class
        {
            doAddTask(new AsyncTask<T>(description, action,this, param));
        }

        public void addTask<T>(AsyncTask<T> asyncTask) where T:class
        {
            // A task built elsewhere gets this executer assigned before it is added.
            asyncTask.Executer = this;
            doAddTask(asyncTask);
        }

        internal void ContinueExecution()
        {
            // Clears the pause and immediately starts the task after currentTaskIndex, or finishes
            // the run if none remains.
            this.IsExecutionStopped = false;
            internalExecuteNext();
        }

        internal void StopExecution()
        {
            // Only sets the flag; the running task is not interrupted, and the pause takes effect
            // when a successful task completes.
            this.IsExecutionStopped = true;
        }
    }
}
