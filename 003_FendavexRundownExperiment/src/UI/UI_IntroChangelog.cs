/*
 * Builds an intro screen that shows the loaded changelog text between a fixed header and footer,
 * and reports itself done on the first key press. Create makes the object under the manager, adds
 * the text and this component, hides the object and registers it with the manager. BaseSetup
 * clears Done, Update sets it and hides the object on a key press, and IsDone passes the flag on.
 */
namespace Fendavex.RundownExperiment.UI
{
	using Utilities;

	using System;
	using UnityEngine;
	using UnityEngine.UI;

	using TMPro;

	using GameData;
	using LevelGeneration;
	using ChainedPuzzles;

	using Fendavex.RundownExperiment.CoolStuff;

    class UI_IntroChangelog : UI_IntroBase
	{
		public UI_IntroChangelog(IntPtr value) : base(value)
		{
		}

		public bool Done { get; private set; }
		public override bool IsDone() => Done;

		protected override void BaseSetup()
		{
			Done = false;
		}

        // Update is called once per frame
        void Update()
        {
			if (UnityEngine.Input.anyKeyDown)
			{
				Done = true;
				// Deactivating the object also stops Unity calling Update on it, so no further key
				// presses are read until it is activated again.
				this.gameObject.SetActive(false);
			}
        }

		public static void Create(IntroManager manager)
		{
			Log.Message("READY!!!!");

			var gameobj = UIUtil.Instantiate(manager.gameObject, UIAlign.StretchStretch, new Vector3(20, 20), new Vector2(20, 20), Vector2.zero, Vector2.one, new Vector2(0.5f, 0.5f), Vector3.zero, Vector3.one, "Changelog");

			var rt = gameobj.GetComponent<RectTransform>();
			// The offsets that Instantiate set are saved here and written back after the text
			// component is added and configured, so they end as Instantiate left them.
			var offsetMin = rt.offsetMin;
			var offsetMax = rt.offsetMax;

			var text = gameobj.AddComponent<TextMeshProUGUI>();
			text.text = "<size=50%><color=#888>:// ORDERS FROM WARDEN</color>\n\n</size><size=150%><b>Changelog for <color=orange>Rundown Experiment</color></b></size>\n<color=#ccc><size=90%>" + CoolStuff.CustomAssetLoader.Resources.RundownExperiment.changelog.text + "</size></color>\n\n<u>Press any key to start playing</u>";
			text.font = CoolStuff.CustomAssetLoader.Resources.RundownExperiment.Resources.Fonts.stardosstencil_bold_sdf;
			text.fontSize = 20;

            rt.offsetMin = offsetMin;
			rt.offsetMax = offsetMax;

			var intro = gameobj.AddComponent<UI_IntroChangelog>();

			// The screen is created hidden, so Update reads no keys until something activates it.
			gameobj.SetActive(false);
			manager.Add(intro);
		}
	}
}
