/*
 * Keeps the updater window hidden until a watched game process exits, then reads the version and
 * target folders from a text file beside the assembly and shows them. The update starts from the
 * button, or at once when the file asks for it. It builds an UpdateQueue holding a plugins task
 * and a rundown task and polls it from the UI every 50 ms. UpdateQueue takes tasks in order,
 * starting one per tick and then ticking it until it reports completion, and works out progress
 * from finished, current and waiting tasks. When the queue drains, the window shows a done message
 * and closes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Fendavex.RundownExperiment.Updater
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Tasks run one at a time. Callers learn that all work is over from m_isEmpty, not from
        /// the list count, and m_isEmpty only turns true on a tick that finds no current task and
        /// nothing queued.
        /// </summary>
        private class UpdateQueue : IUpdateTaskQueue
        {
            private List<IUpdateTask> m_queue;
            /// <summary>
            /// Number of tasks finished since the queue last went from empty to non-empty; AddTask
            /// resets it.
            /// </summary>
            private int m_totalProcessedItems;

            private IUpdateTask m_currentItem;
            private bool m_isEmpty;

            public bool Empty => m_isEmpty;
            public bool HasTask => m_currentItem != null;
            public string TaskName => m_currentItem?.TaskName;
            public string TaskOperationName => m_currentItem?.CurrentOperationName;
            /// <summary>
            /// With no current task this reports 1, so between tasks the value reads as full.
            /// </summary>
            public float TaskProgress => m_currentItem?.TaskProgress ?? 1;
            public float QueueProgress
            {
                get
                {
                    if (Empty)
                        return 1;
                    // Example: one task done, one waiting and the current one at 0.5 give a total
                    // of 3 and progress of 1.5, so 0.5.
                    int total = m_totalProcessedItems + m_queue.Count;
                    float progress = m_totalProcessedItems;
                    if (HasTask)
                    {
                        total++;
                        progress += m_currentItem.TaskProgress;
                    }
                    return progress / total;
                }
            }
            public string ProcessingName
            {
                get
                {
                    if (Empty)
                        return "";
                    if (HasTask)
                    {
                        // Without a task name nothing is shown, even if an operation name is set;
                        // a null operation drops the separator.
                        if (!string.IsNullOrEmpty(TaskName))
                        {
                            string op = TaskOperationName;
                            if (op != null)
                                return TaskName + " - " + op;
                            return TaskName;
                        }
                    }
                    return "";
                }
            }

            public UpdateQueue()
            {
                m_queue = new List<IUpdateTask>();
                m_isEmpty = true;
            }

            public void Tick()
            {
                if (m_isEmpty)
                    return;
                // A tick either dequeues and starts the next task or ticks the current one. A task
                // started here is not checked for completion until the next tick.
                if (m_currentItem == null)
                {
                    if (m_queue.Count > 0)
                    {
                        m_currentItem = m_queue[0];
                        m_queue.RemoveAt(0);
                        m_currentItem.Start(this);
                    }
                    else
                        m_isEmpty = true;
                }
                else
                {
                    m_currentItem.Tick(this);
                    if (m_currentItem.Completed)
                    {
                        // A finished task counts as one whole unit in QueueProgress.
                        m_totalProcessedItems++;
                        m_currentItem = null;
                    }
                }
            }
            public void AddTask(IUpdateTask task)
            {
                if (task == null)
                    throw new ArgumentNullException("task");
                m_queue.Add(task);
                // Adding to a drained queue starts a fresh count, so tasks finished in an earlier
                // run don't skew the new run's progress.
                if (m_isEmpty)
                {
                    m_totalProcessedItems = 0;
                    m_isEmpty = false;
                }
            }
        }

        /// <summary>
        /// Set by the process Exited handler and read by the background wait loop.
        /// </summary>
        private bool gtfoClosed;

        private string rundownDir;
        private string pluginsDir;
        private string versionStr;

        /// <summary>
        /// Blocks a second start. It is never cleared, because the window closes after one run.
        /// </summary>
        private bool updating;

        public MainWindow()
        {
            InitializeComponent();
            Hide();
            AwaitGTFOClose();
        }

        /// <summary>
        /// Only the first process with that name is watched; if none is running, the wait ends at
        /// once. The poll runs off the UI thread, and the await resumes on the UI context, so
        /// OnGTFOClose can touch controls.
        /// </summary>
        private async void AwaitGTFOClose()
        {
            gtfoClosed = false;
            var processes = Process.GetProcessesByName("GTFO");
            if (processes.Length > 0)
            {
                processes[0].EnableRaisingEvents = true;
                processes[0].Exited += (_, __) => gtfoClosed = true;
            }
            else
            {
                gtfoClosed = true;
            }
            var task = new Task(() =>
            {
                while (!gtfoClosed)
                    Thread.Sleep(1000);
            });
            task.Start();
            await task;
            OnGTFOClose();
        }
        private void OnGTFOClose()
        {
            gtfoClosed = true;
            var assembly = Assembly.GetAssembly(typeof(MainWindow));
            string assemblyLoc = Path.GetDirectoryName(assembly.Location);
            // The file needs at least four lines, in this order: mode flag, version, rundown
            // folder, plugins folder.
            string[] args = File.ReadAllLines(Path.Combine(assemblyLoc, "update-info.txt"));
            bool instantUpdate = args[0] == "AUTO_UPDATE_ON_OPEN";
            versionStr = args[1];
            rundownDir = args[2];
            pluginsDir = args[3];
            pluginPath.Text = pluginsDir;
            rundownPath.Text = rundownDir;
            // The async handler runs up to its first await before Show, so the window opens with
            // the update already under way.
            if (instantUpdate)
                updateBtn_Click(null, null);
            Show();
            Activate();
            Focus();
            // So it targets the window.
            Topmost = true;
            Topmost = false;
        }

        private async void updateBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!updating)
            {
                updateBtn.IsEnabled = false;
                updating = true;
                var updaterQueue = new UpdateQueue();
                // Plugins download before the rundown because the tasks are added in that order.
                updaterQueue.AddTask(Updater.DownloadPluginsZip(versionStr, pluginsDir));
                updaterQueue.AddTask(Updater.DownloadRundownZip(versionStr, rundownDir));
                while (!updaterQueue.Empty)
                {
                    updaterQueue.Tick();
                    // The wait keeps the UI responsive while the download runs in its own async
                    // continuation. Example: plugins at 0.66 with the rundown still waiting gives
                    // a bar value of 0.33.
                    await Wait(50);
                    updateInfo.Content = updaterQueue.ProcessingName;
                    updateProgressBar.Value = updaterQueue.QueueProgress;
                }
                updateProgressBar.Value = 1;
                updateInfo.Content = "Done!";
                await Wait(1000);
                Close();
            }
        }
        /// <summary>
        /// Sleeps on a thread-pool thread, so awaiting it doesn't block the dispatcher.
        /// </summary>
        private static Task Wait(int milliseconds)
        {
            var task = new Task(() =>
            {
                Thread.Sleep(milliseconds);
            });
            task.Start();
            return task;
        }
    }
}
