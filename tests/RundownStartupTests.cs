/*
 * Checks the rundown plugin's boot behaviour inside the running game. The startup menu page is
 * held back until the intro's loading ring, video and changelog are done. The tests also cover the
 * ring's fill steps, the video's skip fade, the bundled version and changelog, the version check
 * that writes the updater's info file, and the startup screen's text and buttons. The plugin's
 * types are reached through reflection helpers that look them up by full name and read static
 * properties. All tests share one game collection, so tests that change static or file state put
 * it back in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using CellMenu;
using TMPro;
using UnityEngine;
using Xunit;

namespace Fendavex.Tests
{
    [Collection(GameCollection.Name)]
    public class RundownStartupTests
    {
        private static readonly Assembly Rundown = typeof(RundownExperimentCore.RundownExperimentPlugin).Assembly;

        /// <summary>
        /// Resolves a type under the plugin's own namespace; passing true makes a wrong name throw
        /// at once instead of returning null.
        /// </summary>
        private static Type Internal(string name) => Rundown.GetType("Fendavex.RundownExperiment." + name, true);

        /// <summary>
        /// Reads a static property of any visibility; if the property is missing, GetProperty
        /// returns null and the call throws.
        /// </summary>
        private static object Static(string type, string member) => Internal(type).GetProperty(member, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);

        [Fact]
        public void StartupPageWaitsForTheIntroWhichEndsOnTheRundown()
        {
            // Nothing has finished the intro yet, so the page change below is expected to be held
            // back.
            Assert.False((bool)Static("CoolStuff.IntroManager", "IntroDone"));
            // Clearing the page first lets the null check after EnterMenu show that the startup
            // page was refused, not left over from earlier.
            FocusStateManager.CurrentPage = null;
            FocusStateManager.EnterMenu(eCM_MenuPage.Startup);
            Assert.Null(FocusStateManager.CurrentPage);

            // The changelog comes after the loading ring and the video, and waits for a key.
            var changelog = UnityEngine.Object.FindObjectsOfType<TextMeshProUGUI>().Single(t => t.text.Contains("Changelog for")).gameObject;
            Assert.True(GameFixture.FramesUntil(() => changelog.activeInHierarchy));
            // Ten more frames with the changelog shown still leave no page, so the changelog waits
            // for input rather than for time.
            GameBoot.Frames(10);
            Assert.Null(FocusStateManager.CurrentPage);
            Input.PressKey(KeyCode.Space);
            // The key press ends the intro and lands on the rundown overlay, not on the startup
            // page that was asked for.
            Assert.True(GameFixture.FramesUntil(() => FocusStateManager.CurrentPage == eCM_MenuPage.RundownOverlay));
            Input.ReleaseKey(KeyCode.Space);
            Assert.False(changelog.activeSelf);
            Assert.True((bool)Static("CoolStuff.IntroManager", "IntroDone"));

            // Once IntroDone is true, the startup page is no longer held back.
            FocusStateManager.EnterMenu(eCM_MenuPage.Startup);
            Assert.Equal(eCM_MenuPage.Startup, FocusStateManager.CurrentPage);
        }

        /// <summary>
        /// An intro item made by a new intro manager, shown and set up.
        /// </summary>
        private static Component IntroItem(string name)
        {
            var managerType = Internal("CoolStuff.IntroManager");
            var manager = new GameObject("Intro").AddComponent(managerType);
            // The new manager's private allItems gets an empty list of UI_IntroBase before Create
            // is called with that manager.
            managerType.GetField("allItems", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(Internal("UI.UI_IntroBase"))));
            var type = Internal("UI." + name);
            type.GetMethod("Create", BindingFlags.Static | BindingFlags.Public).Invoke(null, new object[] { manager });
            // Finds the item that Create added by its exact type; First throws if none was added.
            var item = (Component)manager.gameObject.GetComponentsInChildren<MonoBehaviour>().First(b => b.GetType() == type);
            item.gameObject.SetActive(true);
            // Setup runs only after the object is active.
            type.GetMethod("Setup").Invoke(item, null);
            return item;
        }

        [Fact]
        public void LoadingRingFillsByTasksDoneAndTheCurrentOnesProgress()
        {
            var loading = IntroItem("UI_IntroLoading");
            var loadingType = loading.GetType();
            // Reads the private ring image whose fillAmount is sampled each frame.
            var ring = (UnityEngine.UI.Image)loadingType.GetField("sliderImage", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(loading);

            var fills = new System.Collections.Generic.List<float>();
            // Records the fill only when it differs from the last recorded value, so fills ends up
            // as the list of distinct steps rather than one entry per frame.
            void Frame()
            {
                GameBoot.Frames(1);
                // Sleeps a millisecond so wall-clock time also moves between frames.
                System.Threading.Thread.Sleep(1);
                if (fills.Count == 0 || fills[^1] != ring.fillAmount)
                {
                    fills.Add(ring.fillAmount);
                }
            }
            Frame();
            Frame();
            // With no assets loaded yet, the ring stays empty across two frames.
            Assert.Equal(new[] { 0f }, fills);

            // The game's asset shards load; the item spawner and the network are ready already.
            AssetShards.AssetShardManager.OnSharedAsssetLoaded.Invoke();
            AssetShards.AssetShardManager.OnEnemyAssetsLoaded.Invoke();
            AssetShards.AssetShardManager.OnStartupAssetsLoaded.Invoke();
            // Runs until the item reports Done, capped at 3000 frames so a stuck task fails the
            // assert instead of hanging.
            for (int i = 0; i < 3000 && !(bool)loadingType.GetProperty("Done").GetValue(loading); i++)
            {
                Frame();
            }
            // Four distinct values mean the ring jumped straight between these steps, with no
            // value in between.
            Assert.Equal(new[] { 0f, 0.3f, 0.5f, 1f }, fills);
        }

        [Fact]
        public void IntroVideoComesBackWhenTheSkipKeyIsLetGoEarly()
        {
            var video = IntroItem("UI_IntroVideo");
            var player = video.GetComponent<UnityEngine.Video.VideoPlayer>();
            // Reads the private raw image whose alpha shows the video's fade.
            var render = (UnityEngine.UI.RawImage)video.GetType().GetField("render", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(video);
            // A ten second clip.
            player.clip.frameCount = 600;
            try
            {
                Input.PressKey(KeyCode.Space);
                // After sixty frames with the key held, the image has faded to about half; the
                // assert compares to one decimal place.
                GameBoot.Frames(60);
                Assert.Equal(0.5f, render.color.a, 1);
                // Letting go before the skip completes brings the image back to full alpha within
                // another sixty frames.
                Input.ReleaseKey(KeyCode.Space);
                GameBoot.Frames(60);
                Assert.Equal(1f, render.color.a);
            }
            finally
            {
                // Releasing again and zeroing the clip length restore the shared input and clip
                // even if an assert failed; destroying the parent removes the item with it.
                Input.ReleaseKey(KeyCode.Space);
                player.clip.frameCount = 0;
                UnityEngine.Object.Destroy(video.transform.parent.gameObject);
            }
        }

        [Fact]
        public void BundleGivesTheVersionAndTheChangelog()
        {
            // The loader's Resources object holds a field per bundle; this reads the plugin's own
            // entry.
            var info = Static("CoolStuff.CustomAssetLoader", "Resources").GetType().GetField("RundownExperiment").GetValue(Static("CoolStuff.CustomAssetLoader", "Resources"));
            var parsed = info.GetType().GetField("parsedVersion").GetValue(info);
            // The version and build time are read from the bundle as parsed fields.
            Assert.Equal(new Version(1, 0, 0), parsed.GetType().GetProperty("Version").GetValue(parsed));
            Assert.Equal(new DateTime(2026, 12, 1, 12, 0, 0), parsed.GetType().GetProperty("BuildTime").GetValue(parsed));

            var changelog = UnityEngine.Object.FindObjectsOfType<TextMeshProUGUI>().Single(t => t.text.Contains("Changelog for"));
            Assert.Contains("remember what earlier expeditions achieved", changelog.text);
        }

        [Fact]
        public void OlderBundledVersionHandsTheUpdateToTheUpdater()
        {
            var updater = Path.Combine(AppContext.BaseDirectory, "Updater");
            var updateInfo = Path.Combine(updater, "update-info.txt");
            var release = Path.Combine(Path.GetTempPath(), "release-" + Guid.NewGuid());
            Directory.CreateDirectory(updater);
            Directory.CreateDirectory(release);
            try
            {
                // Writes version.txt only when a version is given, serves the folder, starts a
                // fresh version check task and reports whether it finished within the frame limit.
                bool Check(string published, string newLine = "\n")
                {
                    if (published != null)
                    {
                        File.WriteAllText(Path.Combine(release, "version.txt"), $"Version: {published}{newLine}Build Date: 2-12-2026{newLine}Build Time: 10:00:00.000");
                    }
                    ReleaseServer.Serve(release);
                    // Passing true lets Activator use the task's non-public constructor.
                    var task = Activator.CreateInstance(Internal("CoolStuff.LoadTasks.VersionCheckTask"), true);
                    task.GetType().GetMethod("Start").Invoke(task, null);
                    return GameFixture.FramesUntil(() => (bool)task.GetType().GetMethod("Finished").Invoke(task, null));
                }

                // A release server without the version text ends the check, and loading goes on.
                Assert.True(Check(null));
                // A published version equal to the bundled 1.0.0 writes no update info.
                Check("1.0.0-release");
                Assert.False(File.Exists(updateInfo));

                // The file starts with one first line and three stale ones, so the assert shows
                // which line is kept and which are replaced.
                File.WriteAllText(updateInfo, "MANUAL\nold\nold\nold");
                // Windows line endings and blank lines are read too. The updater can't start here; the check
                // still ends.
                Assert.True(Check("2.1.0-beta", "\r\n\r\n"));
                // Splitting on newline alone gives exactly four entries, so the file must use
                // plain newlines with no trailing one.
                var lines = File.ReadAllText(updateInfo).Split('\n');
                // The first line is kept; the rest become the published version, the game data
                // path and the plugin's folder.
                Assert.Equal(new[] { "MANUAL", "2.1.0-beta", MTFO.Managers.ConfigManager.GameDataPath, Path.GetDirectoryName(Rundown.Location) }, lines);
            }
            finally
            {
                // Points the release server back at the default folder for later tests.
                ReleaseServer.Serve(Path.Combine(AppContext.BaseDirectory, "release"));
                Directory.Delete(updater, true);
                Directory.Delete(release, true);
            }
        }

        [Fact]
        public void StartupScreenShowsTheRundownsTextAndLinks()
        {
            var page = new GameObject("PageIntro").AddComponent<CM_PageIntro>();
            var screen = page.m_startupScreen = new GameObject("StartupScreen").AddComponent<CM_StartupScreen>();
            // Activating the page sets up the startup screen, whose own object stays hidden while
            // its text and buttons are filled in.
            page.SetPageActive(true);

            Assert.Contains("Experimental Version", screen.m_text);
            Assert.False(screen.gameObject.activeSelf);
            Assert.Equal(CM_IntroStep.StartupScreen, page.m_step);
            Assert.False(screen.m_btnCopySteamID.gameObject.activeSelf);
            screen.m_btnDiscord.OnBtnPressCallback(0);
            // The last entry in the opened-URL list is the link this button sent.
            Assert.Equal("https://discord.com/invite/example", Application.m_openedURLs[^1]);

            // failedToLoad is the plugin's static load flag; setting it switches the screen's text
            // to the error version.
            var failed = Internal("RundownExperimentCoreMain").GetField("failedToLoad", BindingFlags.Static | BindingFlags.NonPublic);
            failed.SetValue(null, true);
            try
            {
                screen.SetText("");
                Assert.Contains("AN INTERNAL ERROR", screen.m_text);
                Assert.Equal("START GAME ANYWAY", screen.m_btnStart.m_text);
            }
            finally
            {
                // Reset in finally so later tests in the shared collection see a normal load.
                failed.SetValue(null, false);
            }
        }
    }
}
