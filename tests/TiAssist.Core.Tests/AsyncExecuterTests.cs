/*
 * Checks how AsyncExecuter sequences its tasks. Tasks added with addTask run one after another,
 * ExecutionFinished marks the end of the chain, TaskFailed stops it, and
 * StopExecution/ContinueExecution pause and resume it. Tests with tasks wait on a ManualResetEvent
 * because the chain runs asynchronously. The empty-chain test reads its flags straight after
 * execute, so that case must finish before execute returns.
 */
using System.Collections.Generic;
using System.Threading;
using TiAssist.Core.Utils;
using Xunit;

namespace TiAssist.Core.Tests
{
    public class AsyncExecuterTests
    {
        /// <summary>
        /// Upper bound in milliseconds for each wait; a WaitOne that times out returns false and
        /// fails its assertion instead of hanging the test.
        /// </summary>
        private const int Timeout = 10000;

        [Fact]
        public void RunsTasksInOrderAndFinishes()
        {
            var ran = new List<int>();
            var finished = new ManualResetEvent(false);
            var executer = new AsyncExecuter();
            executer.ExecutionFinished += (sender, e) => finished.Set();
            for (int i = 1; i <= 3; i++)
            {
                // The for-loop variable is shared by all iterations, so without this copy each
                // lambda would add the value i has when it runs, which is 4 after the loop,
                // instead of 1, 2 and 3.
                int number = i;
                executer.addTask("Schritt " + number, task => ran.Add(number));
            }
            // Uses the other addTask overload with a prebuilt task whose action takes no argument,
            // so both overloads are checked for order.
            executer.addTask(new AsyncTask<object>("Schritt 4", () => ran.Add(4)));

            executer.execute();

            Assert.True(finished.WaitOne(Timeout));
            Assert.Equal(new[] { 1, 2, 3, 4 }, ran);
            Assert.True(executer.IsFinished);
            Assert.True(executer.IsExecutionSuccessfull);
        }

        [Fact]
        public void StopsAtFirstFailure()
        {
            var ran = new List<int>();
            var failed = new ManualResetEvent(false);
            IAsyncTask failedTask = null;
            bool finished = false;
            var executer = new AsyncExecuter();
            // TaskFailed hands over the failing task; it is stored before the event is set, so the
            // test thread can read it after WaitOne.
            executer.TaskFailed += (sender, task) => { failedTask = task; failed.Set(); };
            executer.ExecutionFinished += (sender, e) => finished = true;
            executer.addTask("eins", task => ran.Add(1));
            // The task reports failure through Failure("kaputt") rather than throwing; that text
            // comes back as Error.Message.
            executer.addTask("zwei", task => { ran.Add(2); task.Failure("kaputt"); });
            executer.addTask("drei", task => ran.Add(3));

            executer.execute();

            // After TaskFailed the executer starts nothing more.
            Assert.True(failed.WaitOne(Timeout));
            Assert.Equal("zwei", failedTask.Description);
            Assert.Equal("kaputt", failedTask.Error.Message);
            Assert.Equal(new[] { 1, 2 }, ran);
            Assert.False(finished);
            Assert.False(executer.IsFinished);
            Assert.False(executer.IsSuccessfull);
            Assert.True(executer.IsExecutionFailed);
        }

        [Fact]
        public void FinishesAtOnceWithoutTasks()
        {
            bool finished = false;
            var executer = new AsyncExecuter();
            executer.ExecutionFinished += (sender, e) => finished = true;

            // No wait here: with no tasks, ExecutionFinished has to be raised before execute
            // returns.
            executer.execute();

            Assert.True(finished);
            Assert.True(executer.IsFinished);
        }

        [Fact]
        public void PausesOnStopAndResumesOnContinue()
        {
            var ran = new List<int>();
            var completed = new ManualResetEvent(false);
            var finished = new ManualResetEvent(false);
            // The stop is requested from inside the task's own action; the cast is needed because
            // StopExecution belongs to AsyncTask<object>, not to the IAsyncTask the action
            // receives.
            var first = new AsyncTask<object>("eins", task => { ran.Add(1); ((AsyncTask<object>)task).StopExecution(); });
            var executer = new AsyncExecuter();
            executer.TaskCompleted += (sender, task) => completed.Set();
            executer.ExecutionFinished += (sender, e) => finished.Set();
            executer.addTask(first);
            executer.addTask("zwei", task => ran.Add(2));

            executer.execute();

            // The stop was requested during the task, so the chain pauses after its completion.
            Assert.True(completed.WaitOne(Timeout));
            Assert.Equal(new[] { 1 }, ran);
            Assert.False(executer.IsFinished);

            // Resuming through the task that stopped the chain lets the second task run and the
            // chain finish.
            first.ContinueExecution();

            Assert.True(finished.WaitOne(Timeout));
            Assert.Equal(new[] { 1, 2 }, ran);
        }

        [Fact]
        public void ResumesOnceWhenContinuedFromTaskCompleted()
        {
            var ran = new List<string>();
            string[] ranAtFinish = null;
            int finishedCount = 0;
            var finished = new ManualResetEvent(false);
            var finishedAgain = new ManualResetEvent(false);
            var first = new AsyncTask<object>("Anmeldung", task => { ran.Add(task.Description); ((AsyncTask<object>)task).StopExecution(); });
            var executer = new AsyncExecuter();
            // Resumes from inside the TaskCompleted handler, while the executer is still handling
            // that completion; the test checks that this neither runs a task twice nor finishes
            // twice.
            executer.TaskCompleted += (sender, task) => { if (task == first) first.ContinueExecution(); };
            executer.ExecutionFinished += (sender, e) =>
            {
                // Interlocked counts the finish events; a second one sets finishedAgain, which the
                // last assertion requires to stay unset for 500 ms.
                if (Interlocked.Increment(ref finishedCount) > 1) { finishedAgain.Set(); return; }
                // Snapshot taken at the first finish, so a finish raised before the last task
                // recorded itself shows up as a shorter list.
                ranAtFinish = ran.ToArray();
                finished.Set();
            };
            executer.addTask(first);
            executer.addTask("Firmware", task => ran.Add(task.Description));
            // The 200 ms sleep keeps the last task running, so a premature finish event would fire
            // before "Neustart" is added and be caught by the snapshot.
            executer.addTask("Neustart", task => { Thread.Sleep(200); ran.Add(task.Description); });

            executer.execute();

            // Each task runs once, in order, and the chain finishes once, after the last task.
            Assert.True(finished.WaitOne(Timeout));
            Assert.Equal(new[] { "Anmeldung", "Firmware", "Neustart" }, ranAtFinish);
            Assert.False(finishedAgain.WaitOne(500));
        }
    }
}
