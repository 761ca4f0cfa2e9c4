using System;

namespace TiAssist.Core.Utils
{
    /// <summary>
    /// One step of an <see cref="AsyncExecuter"/> chain; the executer stops at the first task that
    /// is not successful.
    /// </summary>
    public interface IAsyncTask
    {
        string Description { get; }
        Exception Error { get; }
        bool IsSuccessfull { get; }
        bool IsExecuted { get; set; }

        void DoExecute();
        void Failure(string error);
        void Failure(Exception error);
    }
}
