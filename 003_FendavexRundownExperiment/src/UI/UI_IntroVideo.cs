/*
 * Plays the intro video into a temporary RenderTexture shown by a RawImage, and reports through
 * IsDone when it has ended. Create builds the layer, its VideoPlayer and this component, then
 * registers it with IntroManager inactive; Setup then sizes the texture to the clip and starts
 * playback. Update ends the video in one of two ways: when playback stops it fades out in
 * DisableSequence, and when a key has been held for 2 seconds it hides the video at once.
 * OnDisable and OnDestroy return the texture to Unity's pool.
 */
using Fendavex.RundownExperiment.CoolStuff;
using Fendavex.RundownExperiment.Utilities;
using Fendavex.RundownExperiment.Utils;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Fendavex.RundownExperiment.UI
{
    internal class UI_IntroVideo : UI_IntroBase
    {
        public bool Done { get; private set; }

        public override bool IsDone() => Done;

        protected override void BaseSetup()
        {
            Done = false;
            // Width and height come from the clip, with depth buffer 0; the texture is borrowed
            // with GetTemporary and has to be released with ReleaseTemporary.
            renderTexture = RenderTexture.GetTemporary((int)intro.width, (int)intro.height, 0);
            render.texture = renderTexture;
            player.clip = intro;
            player.targetTexture = renderTexture;
            player.enabled = true;
            player.Play();
        }

        private void Update()
        {
            if (!Done && player.enabled)
            {
                // Reaching the last frame or no longer playing both count as the end; OnFinished
                // is then called on every later frame until Done, and its finishedPlay guard keeps
                // the fade from starting twice.
                if (player.frame == (long)player.frameCount || !player.isPlaying)
                {
                    OnFinished(true);
                }
                else
                {
                    // Holding any key fades the picture over 2 seconds of held time; at full fade
                    // the video is skipped with no further animation.
                    if (Input.anyKey)
                    {
                        fadeOutTime += Time.deltaTime;
                        var color = render.color;
                        color.a = Mathf.Clamp01(1.0f - (fadeOutTime / 2.0f));
                        render.color = color;

                        if (fadeOutTime >= 2f)
                        {
                            OnFinished(playAnimation: false);
                            fadeOutTime = 0f;
                        }
                    }
                    else if (fadeOutTime > 0)
                    {
                        // Releasing the keys undoes the fade at twice the rate; for example, after
                        // 1 second held (alpha 0.5) the picture is fully back 0.5 seconds later.
                        fadeOutTime -= Time.deltaTime * 2f;
                        if (fadeOutTime < 0) fadeOutTime = 0;
                        var color = render.color;
                        color.a = Mathf.Clamp01(1.0f - (fadeOutTime / 2.0f));
                        render.color = color;
                    }
                }
            }
        }

        public static void Create(IntroManager manager)
        {
            GameObject videoLayer = UIUtil.Instantiate(
                   manager.gameObject,
                   name: "Intro Video",
                   align: UIAlign.StretchStretch,
                   pos: new Vector3(0, 0, 0),
                   size: new Vector2(0.0f, 0.0f),
                   anchorMin: Vector2.zero,
                   anchorMax: Vector2.one,
                   pivot: new Vector2(0.5f, 0.5f),
                   rotation: Vector3.zero,
                   scale: Vector3.one
            );

            GameObject child = UIUtil.Instantiate(
                    videoLayer,
                    name: "Render Texture",
                    align: UIAlign.StretchStretch,
                    pos: new Vector3(0, 0, 0),
                    size: new Vector2(0.0f, 0.0f),
                    anchorMin: Vector2.zero,
                    anchorMax: Vector2.one,
                    pivot: new Vector2(0.5f, 0.5f),
                    rotation: Vector3.zero,
                    scale: Vector3.one
                    );

            RawImage renderImage = child.AddComponent<RawImage>();

            var videoPlayer = videoLayer.AddComponent<VideoPlayer>();
            videoPlayer.enabled = false;
            videoPlayer.renderMode = VideoRenderMode.RenderTexture;

            var introVideo = videoLayer.AddComponent<UI_IntroVideo>();
            introVideo.intro = CustomAssetLoader.Resources.RundownExperiment.Resources.Videos.intro_video;
            introVideo.player = videoPlayer;
            introVideo.render = renderImage;

            videoLayer.SetActive(false);
            manager.Add(introVideo);
        }

        private void OnFinished(bool playAnimation)
        {
            // Only the first natural end starts the fade coroutine; a skip sets Done and hides the
            // object right away.
            if(playAnimation && !finishedPlay)
            {
                CoroutineHandler.Add(DisableSequence(), false);
            }

            if (!playAnimation)
            {
                Done = true;
                base.gameObject.SetActive(false);
            }

            finishedPlay = true;
        }

        private IEnumerator DisableSequence()
        {
            // Continues from the current fadeOutTime, so a fade partly built by holding a key is
            // not restarted.
            while (fadeOutTime < 2f)
            {
                fadeOutTime += Time.deltaTime;
                var color = render.color;
                color.a = Mathf.Clamp01(1.0f - (fadeOutTime / 2.0f));
                render.color = color;
                yield return null;
            }

            {
                Color color = render.color;
                color.a = 0f;
                render.color = color;
                Done = true;
                gameObject.SetActive(false);
            }
        }

        private void OnDestroy()
        {
            if (renderTexture != null)
            {
                RenderTexture.ReleaseTemporary(renderTexture);
            }
        }

        private void OnDisable()
        {
            // Nulling the field after release lets OnDestroy, which checks for null, skip a second
            // release of the same texture.
            RenderTexture.ReleaseTemporary(renderTexture);
            renderTexture = null;
        }

        public UI_IntroVideo(IntPtr value) : base(value) { }

        private RawImage render;
        private RenderTexture renderTexture;
        private VideoClip intro;
        private VideoPlayer player;
        private float fadeOutTime;
        private bool finishedPlay;
    }

    
}
