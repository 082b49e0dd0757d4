/*
 * Compares the parsed bundled version with a version text fetched over HTTP and, when the remote
 * version is higher, writes an update-info file and launches an updater executable. Start runs the
 * work as a coroutine that yields each frame while the response and its body load. m_done, read by
 * Finished and GetProgress, is set after the check, after the hand-off, or when a task faults.
 */
using System.Collections;
using UnityEngine;
using System.Net;
using System.IO;
using System;
using System.Reflection;
using Fendavex.RundownExperiment.Utilities;
using Fendavex.RundownExperiment.Utils;
using MTFO.Managers;
using System.Text;
using System.Diagnostics;

namespace Fendavex.RundownExperiment.CoolStuff.LoadTasks
{
    class VersionCheckTask : LoadTask
    {
        private bool m_done;
        

        public override bool Finished()
        {
            return m_done;
        }

        public override void Start()
        {
            base.Start();
            m_done = false;
            CoroutineHandler.Add(RequestRoutine(), false);
        }
        IEnumerator RequestRoutine()
        {
            var current = CustomAssetLoader.Resources.RundownExperiment.parsedVersion;
            var request = (HttpWebRequest)WebRequest.Create("https://raw.githubusercontent.com/Welvitia/GTFO-RundownExperiment/master/version.txt");

            request.Method = "GET";

            var requestTask = request.GetResponseAsync();
            // Polling IsCompleted and yielding null waits one frame per check, so the request
            // never blocks the game's main thread.
            while (!requestTask.IsCompleted)
            {
                yield return null;
            }

            // A failed request or read ends the check without a comparison, so loading goes on.
            if (Failed(requestTask)) yield break;
            using var response = (HttpWebResponse)requestTask.Result;
            using var reader = new StreamReader(response.GetResponseStream());
            var readTask = reader.ReadToEndAsync();
            while (!readTask.IsCompleted) yield return null;
            if (Failed(readTask)) yield break;
            VersionInfo newest = VersionInfo.Parse(readTask.Result);

            Log.Message("Current version: " + current.Version.ToString() + "-" + current.State.ToString());
            Log.Message("Newest version: " + newest.Version.ToString() + "-" + newest.State.ToString());
            bool needsUpdate = false;
            // Only Version is compared, never State, so 1.2.0-alpha against 1.2.0-release counts
            // as latest; an absent component ranks lower, so a remote 1.2 is below a current
            // 1.2.0.
            if (current.Version > newest.Version)
            {
                Log.Message("We're so good we're above the newest version. Kinda wack...");
            }
            else if (current.Version < newest.Version)
            {
                Log.Warn("Outdated version detected! Will update rundown experiment after closing the game!");
                needsUpdate = true;
            }
            else
            {
                Log.Message("On latest version!");
            }

            // Location is this assembly's file, so the updater is looked for in an Updater folder
            // next to the plugin.
            string pluginsPath = Path.GetDirectoryName(Assembly.GetAssembly(typeof(VersionCheckTask)).Location);
            string updaterPath = Path.Combine(pluginsPath, "Updater");

            if (needsUpdate)
            {
                // A hand-off that fails is logged, and loading goes on.
                try
                {
                    string updateInfoPath = Path.Combine(updaterPath, "update-info.txt");
                    // A new file starts with AUTO_UPDATE_ON_OPEN, while an existing one keeps its
                    // first line. Either way, the next three lines are the new version-state, the
                    // game data path and the plugin path.
                    if (!File.Exists(updateInfoPath))
                    {
                        File.WriteAllText(updateInfoPath, "AUTO_UPDATE_ON_OPEN\n" + newest.Version.ToString() + "-" + newest.State.ToString() + "\n" + ConfigManager.GameDataPath + "\n" + pluginsPath);
                    }
                    else
                    {
                        try
                        {
                            // The text is split on '\n' alone, so a '\r' from Windows line endings
                            // stays on the kept first line, and an empty file keeps an empty first
                            // line.
                            string[] contents = Encoding.UTF8.GetString(File.ReadAllBytes(updateInfoPath)).Split(new char[] { '\n' });
                            string firstLine = contents.Length == 0 ? "AUTO_UPDATE_ON_OPEN" : contents[0];
                            File.WriteAllText(updateInfoPath, firstLine + "\n" + newest.Version.ToString() + "-" + newest.State.ToString() + "\n" + ConfigManager.GameDataPath + "\n" + pluginsPath);
                        }
                        catch (Exception e)
                        {
                            // If reading the old file throws, the file is overwritten with the
                            // default first line.
                            File.WriteAllText(updateInfoPath, "AUTO_UPDATE_ON_OPEN\n" + newest.Version.ToString() + "-" + newest.State.ToString() + "\n" + ConfigManager.GameDataPath + "\n" + pluginsPath);
                        }
                    }

                    var startInfo = new ProcessStartInfo(Path.Combine(updaterPath, "RundownExperimentUpdater.exe"));
                    startInfo.UseShellExecute = true;
                    startInfo.CreateNoWindow = true;
                    startInfo.WindowStyle = ProcessWindowStyle.Normal;
                    // Process.Start returns once the updater is launched; this coroutine does not
                    // wait for it to exit.
                    Process.Start(startInfo);
                }
                catch (Exception e)
                {
                    Log.Error("Failed to hand the update to the updater: " + e.Message);
                }
            }
            // Also reached when the versions match or the current one is newer.
            m_done = true;
        }

        /// <summary>
        /// A faulted task is logged and finishes the check.
        /// </summary>
        private bool Failed(System.Threading.Tasks.Task task)
        {
            if (task.IsFaulted)
            {
                // GetBaseException unwraps the task's AggregateException to its root error for the
                // log message.
                Log.Warn("Version check failed: " + task.Exception.GetBaseException().Message);
                m_done = true;
            }
            return task.IsFaulted;
        }

        /// <summary>
        /// Only 0 or 1: reading the response reports no partial progress.
        /// </summary>
        public override float GetProgress()
        {
            if (m_done)
            {
                return 1.0f;
            }

            return 0.0f;
        }
    }
}
