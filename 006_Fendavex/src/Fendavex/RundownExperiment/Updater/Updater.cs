/*
 * Builds update tasks that download a versioned release zip into a temp folder inside the target
 * folder, extract it there and delete the temp folder. Each public factory returns an Info whose
 * OnStart handler, fired when a queue starts the task, launches the download without awaiting it.
 * The download then writes progress, operation text and completion into that Info, and the queue
 * sees them by reading its properties on later ticks, since Info.Tick does nothing. Extraction
 * rejects any entry that resolves outside the target folder and creates the entry's folders before
 * writing its file.
 */
using System;
using System.IO;
using System.Net;
using System.IO.Compression;

namespace Fendavex.RundownExperiment.Updater
{
    public static class Updater
    {
        private static void ExtractZipToFolder(string zipPath, string folderPath)
        {
            using var zip = ZipFile.OpenRead(zipPath);
            // The trailing separator matters. With target C:\x\plug, a path such as C:\x\plugins\f
            // would pass a bare prefix test, but it fails against C:\x\plug\.
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(folderPath) ? "." : folderPath);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;
            foreach (var entry in zip.Entries)
            {
                // Resolving the full path folds '..' segments before the prefix check, so an entry
                // like '../a.dll' lands outside and throws.
                string destinationPath = Path.GetFullPath(Path.Combine(folderPath ?? "", entry.FullName));
                if (!destinationPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                    throw new IOException("Zip entry '" + entry.FullName + "' is outside of the target folder.");
                string directoryName = Path.GetDirectoryName(entry.FullName);
                CreateDirectoryIfNotExist(folderPath, directoryName);
                // A directory entry has no name and no content; its folder is made above.
                if (string.IsNullOrEmpty(entry.Name))
                    continue;
                // An existing file at the destination is overwritten.
                entry.ExtractToFile(destinationPath, true);
            }
        }
        /// <summary>
        /// Builds the folder chain top-down. For 'a/b' under P it recurses to 'a', whose parent is
        /// empty, so P is made first, then P/a, then P/a/b. An empty folderPath creates nothing.
        /// </summary>
        private static void CreateDirectoryIfNotExist(string folderPath, string directoryPath)
        {
            if (string.IsNullOrEmpty(folderPath))
                return;

            if (string.IsNullOrEmpty(directoryPath))
            {
                if (!Directory.Exists(folderPath))
                    Directory.CreateDirectory(folderPath);
                return;
            }
            string newPath = Path.Combine(folderPath, directoryPath);
            if (!Directory.Exists(newPath))
            {
                // Ancestor
                CreateDirectoryIfNotExist(folderPath, Path.GetDirectoryName(directoryPath));
                // This folder
                Directory.CreateDirectory(newPath);
            }
        }
        /// <summary>
        /// Being async void, this hands control back to its caller at the first await, and
        /// exceptions never reach the caller. The Info object is the only channel for results.
        /// </summary>
        private static async void DownloadZipAsync(string downloadUrl, string tempFolder, string extractPath, string zipName, Info info)
        {
            // A failure is shown as the task's operation, and the task stays unfinished.
            try
            {
                // Clearing the temp folder first drops any zip left by an earlier run.
                if (Directory.Exists(tempFolder))
                    Directory.Delete(tempFolder, true);
                Directory.CreateDirectory(tempFolder);
                string zipFileName = Path.Combine(tempFolder, zipName + ".zip");
                var downloadRequest = (HttpWebRequest)WebRequest.Create(downloadUrl);
                downloadRequest.Method = "GET";
                // Progress goes to 0.33 before the request, 0.66 after the download and 1 at
                // completion; there is no per-byte progress.
                info.SetProgress(0.33f);
                info.NewOperation("Download " + zipName + " zip");
                using var downloadResponse = await downloadRequest.GetResponseAsync();
                using var downloadStream = downloadResponse.GetResponseStream();

                int bufferSize = 1024;
                byte[] buffer = new byte[bufferSize];
                using var fileStream = File.Create(zipFileName);
                int bytesRead;
                while((bytesRead = downloadStream.Read(buffer, 0, bufferSize)) != 0)
                {
                    fileStream.Write(buffer, 0, bytesRead);
                }
                // The file is closed before extraction so ZipFile.OpenRead can open it and the
                // temp folder can later be deleted.
                fileStream.Flush();
                fileStream.Close();
                info.SetProgress(0.66f);
                info.NewOperation("Extract " + zipName + " zip");
                ExtractZipToFolder(zipFileName, extractPath);
                // The temp folder sits inside the extract path, so removing it keeps it out of the
                // installed files.
                Directory.Delete(tempFolder, true);
                info.SetCompleted();
            }
            catch (Exception e)
            {
                info.NewOperation("Failed: " + e.Message);
            }
        }

        public static IUpdateTask DownloadPluginsZip(string versionString, string pluginsPath)
        {
            var info = new Info("Plugins");
            // The handler captures info, so the download reports into the same object the queue
            // holds.
            info.OnStart += () => DownloadPluginsZip(versionString, pluginsPath, info);
            return info;
        }
        private static void DownloadPluginsZip(string versionString, string pluginsPath, Info info)
        {
            string requestUri = "https://github.com/example-owner/GTFO-RundownExperiment/releases/download/" + versionString + "/plugins.zip";
            // The plugins download uses a temp folder named TempDownload, while the rundown uses
            // Temp.
            string tempFolder = Path.Combine(pluginsPath, "TempDownload");
            DownloadZipAsync(requestUri, tempFolder, pluginsPath, "plugins", info);
        }

        public static IUpdateTask DownloadRundownZip(string versionString, string rundownFilePath)
        {
            var info = new Info("Rundown");
            info.OnStart += () => DownloadRundownZip(versionString, rundownFilePath, info);
            return info;
        }
        private static void DownloadRundownZip(string versionString, string rundownFilePath, Info info)
        {
            string requestUri = "https://github.com/example-owner/GTFO-RundownExperiment/releases/download/" + versionString + "/rundown.zip";
            string tempFolder = Path.Combine(rundownFilePath, "Temp");
            DownloadZipAsync(requestUri, tempFolder, rundownFilePath, "rundown", info);
        }

        /// <summary>
        /// Passive task whose state DownloadZipAsync sets from outside; the queue only reads it.
        /// </summary>
        private sealed class Info : IUpdateTask
        {
            internal event Action OnStart;

            private bool completed;
            private float progress;
            private string operationName;

            private readonly string taskName;

            public float TaskProgress => progress;
            public string TaskName => taskName;
            public string CurrentOperationName => operationName;
            public bool Completed => completed;

            internal Info(string name)
            {
                taskName = name;
                operationName = "Init";
            }

            public void Start(IUpdateTaskQueue queue)
            {
                OnStart?.Invoke();
            }
            /// <summary>
            /// Empty because all the work runs in the download that Start launches.
            /// </summary>
            public void Tick(IUpdateTaskQueue queue)
            {

            }

            internal void NewOperation(string name) => operationName = name;
            internal void SetProgress(float progress) => this.progress = progress;
            /// <summary>
            /// Setting progress to 1 together with completed means QueueProgress counts the task in
            /// full once the queue retires it.
            /// </summary>
            internal void SetCompleted()
            {
                this.progress = 1;
                this.completed = true;
            }
        }
    }
}
