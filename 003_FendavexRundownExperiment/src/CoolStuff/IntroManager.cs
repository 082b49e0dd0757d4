/*
 * Builds a screen-space overlay canvas holding a full-screen black image, a camera and an
 * IntroManager, registers the intro screens, then runs them one after another in a coroutine. Each
 * item is activated, set up and waited on until IsDone reports true. Once all finish, the static
 * IntroDone flag is set, the camera is switched off, the rundown overlay menu is entered and the
 * black image fades out over half a second. Create is the entry point, since it fills the private
 * fields the sequence reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Fendavex.RundownExperiment.UI;
using Fendavex.RundownExperiment.Utilities;
using Fendavex.RundownExperiment.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Fendavex.RundownExperiment.CoolStuff;

internal class IntroManager : MonoBehaviour
{
    private List<UI_IntroBase> allItems;
    private Image darkness;
    private Camera camera;

    public static bool FirstView { get; private set; }
    public static bool IntroDone { get; private set; }
    public static bool ManagerCreated { get; private set; }
    
    /// <summary>
    /// Lets the IL2CPP runtime wrap a native instance of this component, as AddComponent does.
    /// </summary>
    public IntroManager(IntPtr value) : base(value)
    {
    }

    public void Add(UI_IntroBase item)
    {
        allItems.Add(item);
    }

    private void Run()
    {
        CustomAssetLoader.Init();
        CoroutineHandler.Add(IntroSequence());
    }

    private IEnumerator IntroSequence()
    {
        foreach (var element in allItems)
        {
            // Items flagged ShowForFirstTimeOnly are skipped when FirstView is false; Create sets
            // it to true.
            if(element.ShowForFirstTimeOnly && !FirstView) continue;
            
            element.gameObject.SetActive(true);
            Log.Warn($"Handling {element.GetType().Name}");
            element.Setup();

            // Polls once per frame; an item whose IsDone never returns true stalls the whole
            // sequence.
            while (!element.IsDone())
            {
                yield return null;
            }
        }
        
        // IntroDone is already true while the black image is still fading.
        IntroDone = true;
        camera.gameObject.SetActive(false);
        FocusStateManager.EnterMenu(eCM_MenuPage.RundownOverlay);
        
        // Alpha falls linearly: 0.25 s in, progress is 0.5 and alpha is 0.5.
        float startTime = Time.time;
        while (Time.time - startTime < 0.5f)
        {
            float progress = (Time.time - startTime) / 0.5f;
            var col = darkness.color;
            col.a = 1 - progress;
            darkness.color = col;
            yield return null;            
        }
        
        // The loop exits on the first frame past 0.5 s without writing that frame, so alpha is
        // forced to 0 here before the image is disabled.
        var transparentColor = darkness.color;
        transparentColor.a = 0;
        darkness.color = transparentColor;
        darkness.enabled = false;
    }

    public static void Create()
    {
        var canvasObject = new GameObject("Canvas");
        var canvas = canvasObject.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        canvas.additionalShaderChannels = AdditionalCanvasShaderChannels.TexCoord1 | AdditionalCanvasShaderChannels.TexCoord2 | AdditionalCanvasShaderChannels.TexCoord3 | AdditionalCanvasShaderChannels.Normal | AdditionalCanvasShaderChannels.Tangent;
        canvas.sortingLayerID = 10;
        canvasObject.AddComponent<CanvasScaler>();
        canvasObject.AddComponent<GraphicRaycaster>();
        
        // Intro
        var obj = UIUtil.Instantiate(canvasObject, UIAlign.StretchStretch, new Vector3(0,0,0), new Vector2(0,0), Vector2.zero, Vector2.one, new Vector2(0.5f, 0.5f), Vector3.zero,  Vector3.one, "Intro");
        var darkness = obj.AddComponent<Image>();
        darkness.color = new Color(0, 0, 0, 1);
        darkness.raycastTarget = false;
        darkness.maskable = true;
        darkness.type = Image.Type.Simple;
        darkness.preserveAspect = false;
        darkness.fillCenter = true;
        darkness.fillMethod = Image.FillMethod.Radial360;
        darkness.fillAmount = 1;
        darkness.fillClockwise = false;
        darkness.fillOrigin = 2;
        darkness.useSpriteMesh = false;
        darkness.pixelsPerUnitMultiplier = 1;

        var camObj = new GameObject("Camera");
        var cam = camObj.AddComponent<Camera>();
        
        var manager = obj.AddComponent<IntroManager>();
        // Fields are filled before the intro screens are created with this manager and before Run,
        // since Add and IntroSequence use them.
        manager.allItems = new List<UI_IntroBase>();
        manager.camera = cam;
        manager.darkness = darkness;
        
        UI_IntroLoading.Create(manager);
        UI_IntroVideo.Create(manager);
        UI_IntroChangelog.Create(manager);
        
        ManagerCreated = true;
        IntroDone = false;
        FirstView = true;
        
        // Keeps the canvas, and with it the Intro child holding this manager, alive across scene
        // loads.
        DontDestroyOnLoad(canvasObject);
        
        manager.Run();
    }
}
