// The start, which does the host's part: registers the scene code as scene 0, runs the engine's
// frames and reads input lines until the input ends or Application.Quit is called.
// Settings: --platform (LinuxPlayer, Android, IPhonePlayer), --device MODEL, --feed URL, and --port N
// of the promotion server that serves the sample feed when no --feed is given.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	/// <summary>Milliseconds of real time a frame takes, so that downloads keep pace with game time.</summary>
	public static int pace = 20;

	public static void Main(string[] args)
	{
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		string Setting(string name, string fallback) => Array.IndexOf(args, "--" + name) is int i && i >= 0 ? args[i + 1] : fallback;
		Application.platform = Enum.Parse<RuntimePlatform>(Setting("platform", Application.platform.ToString()));
		SystemInfo.deviceModel = Setting("device", SystemInfo.deviceModel);
		Start(Setting("feed", null) ?? PromoServer.Start("127.0.0.1", int.Parse(Setting("port", "8765"))) + "feed.xml");
		string line;
		while (!Application.quit && (line = Console.ReadLine()) != null) Do(line);
	}

	public static void Start(string feedUrl)
	{
		Engine.Reset();
		Scene.feedUrl = feedUrl;
		Engine.scenes = new List<Action> { Scene.Build };
		Engine.Load(0);
	}

	/// <summary>Sets one input line's input and runs a frame, or as many frames as a wait takes.</summary>
	public static void Do(string line)
	{
		var word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		float Number(int i) => float.Parse(word[i], CultureInfo.InvariantCulture);
		switch (word.FirstOrDefault())
		{
			case null: return;
			case "click":
				var button = GameObject.Find(word[1])?.GetComponent<Button>();
				if (button != null && button.enabled) button.onClick();
				else Console.WriteLine("no button " + word[1] + " on screen");
				break;
			case "key": Input.keyDown = Enum.Parse<KeyCode>(word[1], true); break;
			case "tap": Input.mouseDown = true; Input.mousePosition = new Vector3(Number(1), Number(2), 0); break;
			case "drag":
				(Input.mouseX, Input.mouseY) = (Number(1), Number(2));
				Input.touches = Enumerable.Repeat(new Touch { phase = TouchPhase.Moved }, word.Length > 3 ? int.Parse(word[3]) : 1).ToArray();
				break;
			case "wait":
				for (int frames = (int)MathF.Round(Number(1) / Engine.deltaTime); frames > 0 && !Application.quit; frames--) Frame();
				return;
			case "show": Show(); return;
			case "moreapps": Scene.promo.MoreApps(); break;
			case "ad": XmlDownloaderUnityScript.instance.LoadInterstialAd(); break;
			case "adclick": case "adclose": XmlDownloaderUnityScript.instance.AdClickedOrCloseBtnClicked(word[0] == "adclick"); break;
			default: Console.WriteLine("unknown input: " + line); return;
		}
		Frame();
	}

	static void Frame()
	{
		Engine.Frame();
		Thread.Sleep(pace);
	}

	static void Show()
	{
		Console.WriteLine("active: " + string.Join(", ", Engine.objects.Where(o => o.activeInHierarchy).Select(o => o.name)));
		var clip = GameObject.Find("Train").GetComponent<Animation>()["TrainAnim"];
		Console.WriteLine($"TrainAnim time {clip.time:0.00} speed {clip.speed}");
		foreach (var o in Engine.objects)
		{
			var sound = o.GetComponent<AudioSource>();
			if (sound != null && sound.isPlaying) Console.WriteLine("sound playing on " + o.name + ": " + sound.clip.name);
			var animator = o.GetComponent<Animator>();
			if (animator != null) Console.WriteLine("animator " + o.name + (animator.enabled ? " on" : " off") + ", Play " + animator.GetBool("Play"));
		}
		var camera = Camera.main.transform;
		Console.WriteLine("camera position " + camera.position + " angles " + camera.eulerAngles);
	}
}
