/*
 * Shows a radial loading indicator during the intro while a stack of LoadTasks runs one at a time.
 * Create builds the indicator's two images and registers the component with IntroManager. Setup,
 * through BaseSetup, fills the stack and hooks asset-shard events that set three flags the nested
 * tasks read through their loadingPage reference. Each frame Update starts the top task if needed,
 * draws overall progress, ticks the task and pops it once finished. When the stack empties,
 * FadeOutEnumerator fades both images, sets Done and deactivates the object, which IsDone reports
 * to the caller.
 */
using Fendavex.RundownExperiment.CoolStuff.LoadTasks;
using Fendavex.RundownExperiment.CoolStuff;
using Fendavex.RundownExperiment.Utilities;
using Fendavex.RundownExperiment.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Fendavex.RundownExperiment.UI
{
    internal class UI_IntroLoading : UI_IntroBase
    {
        public bool Done { get; private set; } 

        public override bool IsDone() => Done;

        protected override void BaseSetup()
        {
            Debug.LogWarning("Base setup...");

            tasks = new Stack<LoadTask>();
            m_startupAssetsLoaded = false;
            m_enemyAssetsLoaded = false;
            m_sharedAssetsLoaded = false;
            sound = new CellSoundPlayer();
            sound.Post(AK.EVENTS.SCOUT_FEELERS_IN_DETECT);

            // These handlers only set flags; the tasks poll the flags from Tick, so an event that
            // fires before a task starts is not lost as long as it fires after this subscription.
            AssetShards.AssetShardManager.OnSharedAsssetLoaded += (Il2CppSystem.Action)(() => m_sharedAssetsLoaded = true);
            AssetShards.AssetShardManager.OnEnemyAssetsLoaded += (Il2CppSystem.Action)(() => m_enemyAssetsLoaded = true);
            AssetShards.AssetShardManager.OnStartupAssetsLoaded += (Il2CppSystem.Action)(() => m_startupAssetsLoaded = true);

            // A stack runs the most recently pushed task first, so the networking or PlayFab task
            // on top runs before VersionCheckTask, which is always last.
            tasks.Push(new VersionCheckTask());

            if (Globals.Global.SkipIntro)
            {
                tasks.Push(new NetworkingTask(this));
            }
            else if (Globals.Global.ShowStartupScreen)
            {
                tasks.Push(new PlayfabTask(this));
            }

            // taskCount is fixed here, so each finished task adds 1/taskCount to the fill. With 2
            // tasks, one popped and the current one at 0.5: (2 - 1 + 0.5) / 2 = 0.75.
            m_loading = tasks.Count > 0;
            taskCount = tasks.Count;

            // With an empty stack, Update does nothing, so the fade-out has to start here instead.
            if (!m_loading)
            {
                CoroutineHandler.Add(FadeOutEnumerator(0.5f, 1f), false);
            }
        }

        /// <summary>
        /// Waits for startup, enemy and shared assets, then runs ItemSpawnManagerReadyTask to
        /// completion and after it NetworkingReadyTask. Both subtasks are started together in Start
        /// but ticked one after the other.
        /// </summary>
        private class NetworkingTask : LoadTask
        {
            public NetworkingTask(UI_IntroLoading loadingPage)
            {
                this.loadingPage = loadingPage;
            }

            public override bool Finished()
            {
                // A finished subtask is set to null, so both nulls plus the asset flag mean every
                // stage has passed.
                return m_assetsLoaded && networkingTask == null && itemTask == null;
            }

            public override float GetProgress()
            {
                // Progress rises in fixed steps: 0 until assets are in, 0.3 while the item task
                // runs, 0.6 while networking runs, then 1.
                if (m_assetsLoaded)
                {
                    if (itemTask != null)
                    {
                        return 0.3f;
                    }
                    else if (networkingTask != null)
                    {
                        return 0.6f;
                    }
                    else
                    {
                        return 1;
                    }
                }
                return 0;
            }

            public override void Start()
            {
                base.Start();
                m_assetsLoaded = false;
                networkingTask = new NetworkingReadyTask();
                networkingTask.Start();
                itemTask = new ItemSpawnManagerReadyTask();
                itemTask.Start();
            }

            public override void Tick()
            {
                // Nothing advances until all three asset events have fired; each frame only one
                // subtask is ticked, the item task first.
                if (loadingPage.m_startupAssetsLoaded && loadingPage.m_enemyAssetsLoaded && loadingPage.m_sharedAssetsLoaded)
                {
                    m_assetsLoaded = true;

                    if (itemTask != null)
                    {
                        itemTask.Tick();

                        if (itemTask.Finished())
                        {
                            itemTask = null;
                        }
                    }
                    else if (networkingTask != null)
                    {
                        networkingTask.Tick();
                        if (networkingTask.Finished())
                        {
                            networkingTask = null;
                        }
                    }
                }
            }

            private bool m_assetsLoaded;
            private UI_IntroLoading loadingPage;
            private NetworkingReadyTask networkingTask;
            private ItemSpawnManagerReadyTask itemTask;
        }

        /// <summary>
        /// Runs the PlayFab login task, then the title-data task, then polls each frame until
        /// startup assets are loaded and startup screen data exists for
        /// Globals.Global.StartupScreenKeyToLoad.
        /// </summary>
        private class PlayfabTask : LoadTask
        {
            public PlayfabTask(UI_IntroLoading loadingPage)
            {
                this.loadingPage = loadingPage;
            }

            public override bool Finished()
            {
                return loginTask == null && titleDataTask == null && m_hasStartupScreen;
            }

            public override float GetProgress()
            {
                // Steps are 0 during login, 0.3 during title-data loading, 0.6 while waiting for
                // startup screen data and 1 once it is found.
                if(loginTask != null)
                {
                    return 0; 
                }
                else if (titleDataTask != null)
                {
                    return 0.3f;
                }
                else if (!m_hasStartupScreen)
                {
                    return 0.6f;
                }
                else
                {
                    return 1; 
                }
            }

            public override void Start()
            {
                base.Start();
                loginTask = new PlayfabLoggedInTask();
                loginTask.Start();
                titleDataTask = new PlayfabGlobalTitleDataLoadedTask();
                titleDataTask.Start();
            }

            public override void Tick()
            {
                if (loginTask != null)
                {
                    loginTask.Tick();

                    if (loginTask.Finished())
                    {
                        loginTask = null;
                    }
                }
                else if (titleDataTask != null)
                {
                    titleDataTask.Tick();
                    if (titleDataTask.Finished())
                    {
                        titleDataTask = null;
                    }
                }
                else
                {
                    // Retried on every Tick until it succeeds; each failed attempt writes a log
                    // message, so this may log once per frame while waiting.
                    if(loadingPage.m_startupAssetsLoaded && PlayFabManager.TryGetStartupScreenData(Globals.Global.StartupScreenKeyToLoad, out var _))
                    {
                        m_hasStartupScreen = true; 
                    }
                    else
                    {
                        Log.Message("BRUHHH"); 
                    }
                }
            }

            private bool m_hasStartupScreen;
            private UI_IntroLoading loadingPage;
            private PlayfabLoggedInTask loginTask;
            private PlayfabGlobalTitleDataLoadedTask titleDataTask;
        }

        /// <summary>
        /// Finishes 5 seconds after Start; progress stays 0 for the first 3 seconds and then grows
        /// by 1 per second, so Update's Clamp01 holds it at 1 from 4 seconds on.
        /// </summary>
        private class InitialWaitTask : LoadTask
        {
            public override void Start()
            {
                base.Start();
                m_startTime = Time.time;
            }

            public override bool Finished() => Time.time - m_startTime >= 5f;

            public override float GetProgress()
            {
                float duration = Time.time - m_startTime;
                if (duration >= 3.0f)
                {
                    return duration - 3.0f;
                }

                return 0;
            }

            private float m_startTime;
        }

        public static void Create(IntroManager manager)
        {
            // The root is a 128 by 128 box anchored at the centre of the manager's object and
            // starts inactive; the two circles stretch to fill it.
            GameObject loadingRoot = UIUtil.Instantiate(manager.gameObject,
                    align: UIAlign.MiddleCenter,
                    pos: new Vector3(0, 0, 0),
                    size: new Vector2(128, 128),
                    anchorMin: new Vector2(0.5f, 0.5f),
                    anchorMax: new Vector2(0.5f, 0.5f),
                    pivot: new Vector2(0.5f, 0.5f),
                    rotation: Vector3.zero,
                    scale: Vector3.one,
                    name: "Loading");


            loadingRoot.SetActive(false);

            GameObject bgCircle = UIUtil.Instantiate(
                loadingRoot,
                name: "BG Circle",
                align: UIAlign.StretchStretch,
                pos: new Vector3(0, 0, 0),
                size: new Vector2(0.0f, 0.0f),
                anchorMin: Vector2.zero,
                anchorMax: Vector2.one,
                pivot: new Vector2(0.5f, 0.5f),
                rotation: Vector3.zero,
                scale: Vector3.one
                );

            // The dark background circle is a Simple image, so it always shows whole behind the
            // fill.
            Image bgCircleImage = bgCircle.AddComponent<Image>();
            bgCircleImage.color = new Color(0.2f, 0.2f, 0.2f, 1.0f);
            bgCircleImage.raycastTarget = false;
            bgCircleImage.maskable = true;
            bgCircleImage.sprite = CustomAssetLoader.Resources.RundownExperiment.Resources.Icons.loading_circle;
            bgCircleImage.type = Image.Type.Simple;
            bgCircleImage.preserveAspect = false;
            bgCircleImage.fillCenter = true;
            bgCircleImage.fillMethod = Image.FillMethod.Radial360;
            bgCircleImage.fillAmount = 1.0f;
            bgCircleImage.fillClockwise = false;
            bgCircleImage.fillOrigin = (int)Image.Origin360.Top;
            bgCircleImage.useSpriteMesh = false;
            bgCircleImage.pixelsPerUnitMultiplier = 1f;

            GameObject loadingCircle = UIUtil.Instantiate(
                loadingRoot,
                name: "Loading Circle",
                align: UIAlign.StretchStretch,
                pos: new Vector3(0, 0, 0),
                size: new Vector2(0.0f, 0.0f),
                anchorMin: Vector2.zero,
                anchorMax: Vector2.one,
                pivot: new Vector2(0.5f, 0.5f),
                rotation: Vector3.zero,
                scale: Vector3.one
                );

            Image loadingImage = loadingCircle.AddComponent<Image>();
            loadingImage.color = new Color(0.5f, 0.5f, 0.5f, 1f);
            loadingImage.raycastTarget = false;
            loadingImage.maskable = true;
            loadingImage.sprite = CustomAssetLoader.Resources.RundownExperiment.Resources.Icons.loading_circle;
            // Filled with Radial360 from the top, counter-clockwise: Update's fillAmount between 0
            // and 1 sets how much of this lighter circle shows.
            loadingImage.type = Image.Type.Filled;
            loadingImage.preserveAspect = false;
            loadingImage.fillCenter = true;
            loadingImage.fillMethod = Image.FillMethod.Radial360;
            loadingImage.fillAmount = 1.0f;
            loadingImage.fillClockwise = false;
            loadingImage.fillOrigin = (int)Image.Origin360.Top;
            loadingImage.useSpriteMesh = false;
            loadingImage.pixelsPerUnitMultiplier = 1f;

            // The images are assigned right after AddComponent because Update and
            // FadeOutEnumerator rely on both being set.
            var loader = loadingRoot.AddComponent<UI_IntroLoading>();
            loader.sliderImage = loadingImage;
            loader.backgroundImage = bgCircleImage;
            manager.Add(loader);
        }

        /// <summary>
        /// Waits waitTime seconds, then lowers both images' alpha linearly over the given seconds;
        /// for example, with seconds = 1, alpha is 0.6 at 0.4 seconds in.
        /// </summary>
        private IEnumerator FadeOutEnumerator(float waitTime, float seconds)
        {
            yield return new WaitForSeconds(waitTime);

            float startTime = Time.time;
            while (Time.time - startTime < seconds)
            {
                float progress = (Time.time - startTime) / seconds;
                var imgColor = sliderImage.color;
                imgColor.a = 1.0f - progress;
                sliderImage.color = imgColor;
                imgColor = backgroundImage.color;
                imgColor.a = 1.0f - progress;
                backgroundImage.color = imgColor;
                yield return null;
            }

            // The loop stops on a frame where progress is still below 1, so alpha is forced to 0
            // here before Done is set.
            Color transparentColor = sliderImage.color;
            transparentColor.a = 0f;
            sliderImage.color = transparentColor;
            transparentColor = backgroundImage.color;
            transparentColor.a = 0f;
            backgroundImage.color = transparentColor;
            Done = true;
            gameObject.SetActive(false);
        }

        private void Update()
        {
            if (m_loading)
            {
                // Peek, not Pop: the task stays on the stack across frames until it reports
                // Finished.
                var task = tasks.Peek();

                if (!task.Started)
                    task.Start();

                // Fill equals finished tasks plus the current task's clamped progress, over
                // taskCount. It is computed before Tick, so it shows the previous frame's
                // progress; for example, with taskCount 2, both still queued and the current one
                // at 0.3: (2 - 2 + 0.3) / 2 = 0.15.
                sliderImage.fillAmount = (taskCount - tasks.Count + Mathf.Clamp01(task.GetProgress())) / taskCount;

                task.Tick();

                if (task.Finished())
                {
                    tasks.Pop();
                    // Once the stack is empty, progress is set to 1 so the check below stops
                    // loading; without it the next frame would call Peek on an empty stack, which
                    // throws.
                    if (tasks.Count == 0) 
                    {
                        progress = 1.0f;
                        sliderImage.fillAmount = 1;
                    }
                }

                // Loading ends, and the 0.5 second wait plus 1 second fade starts, on the frame
                // the last task finishes.
                if (progress == 1.0f)
                {
                    m_loading = false;
                    CoroutineHandler.Add(FadeOutEnumerator(0.5f, 1f), false);
                }
            }
        }

        public UI_IntroLoading(IntPtr value) : base(value) { }

        Image sliderImage;
        Image backgroundImage;
        Stack<LoadTask> tasks;
        bool m_startupAssetsLoaded;
        bool m_enemyAssetsLoaded;
        bool m_sharedAssetsLoaded;
        bool m_loading;
        int taskCount;
        /// <summary>
        /// Only set to 1 when the last task is popped; it acts as the end-of-loading signal for
        /// Update.
        /// </summary>
        float progress;
        CellSoundPlayer sound;
    }
}
