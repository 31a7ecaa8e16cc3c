// Scene 0 in code: the objects and the inspector's values that the scene file would hold, with
// blank placeholders for the sounds and clips that are missing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Scene
{
	/// <summary>
	/// appUniqueName goes into the downloader's private field at build time, so a test can change
	/// it just before Program.Start.
	/// </summary>
	public static string feedUrl, appUniqueName = "TrainApp";
	public static Promo promo;

	public static void Build()
	{
		var train = Make("Train");
		// Four wheel children of Train, each with a disabled Animator and no clip; train_anim_stop
		// and GameManager both get all four and switch them on and off.
		var wheels = Enumerable.Range(1, 4).Select(i => Make("Wheel" + i, parent: train).AddComponent<Animator>(a => a.enabled = false)).ToArray();
		var trainPlay = Make("TrainPlay", active: false);
		// 24 name clips of 1.5 s, "name sound 1" to "name sound 24", which the Train's AudioSource
		// takes in turn at each stop.
		var names = Enumerable.Range(1, 24).Select(i => new AudioClip { name = "name sound " + i, length = 1.5f }).ToArray();
		// TrainAnim is 24 s long and loops; it sends train_stop to Train's behaviours at 4, 10, 16
		// and 22 s.
		train.AddComponent<Animation>().AddClip(Clip("TrainAnim", 24, true, (4, "train_stop"), (10, "train_stop"), (16, "train_stop"), (22, "train_stop")), "TrainAnim");
		var sounds = train.AddComponent<AudioSource>();
		train.AddComponent<train_anim_stop>(t => { t.trainbtnplay = trainPlay; t.sounds = sounds; t.clip = names; (t.wheelanimator, t.wheelanimator1, t.wheelanimator2, t.wheelanimator3) = (wheels[0], wheels[1], wheels[2], wheels[3]); });

		// The camera is 10 units in front of the Train at the origin and looks along +z.
		var camera = Make("Main Camera", new Vector3(0, 0, -10));
		camera.AddComponent<Camera>();
		camera.AddComponent<MouseRotating>(m => { m.enabled = false; m.target = train.transform; });
		// 1 << 8 is 256, a mask holding only layer 8, which the fruits use below.
		camera.AddComponent<TapAnimation>(t => t.DetectionLayer = 1 << 8);

		foreach (var (name, x, y) in new[] { ("Apple", -4f, 2f), ("Banana", 4f, 2f), ("Carrot", -4f, -2f) })
		{
			var fruit = Make(name, new Vector3(x, y, 0));
			fruit.layer = 8;
			fruit.AddComponent<Collider>();
			// The Animator plays this 1 s clip while its Play bool is set, and the clip's
			// Stop_Anim event fires at 1 s.
			fruit.AddComponent<Animator>(a => { a.clip = Clip("Play", 1, false, (1, "Stop_Anim")); a.playWhile = "Play"; });
			fruit.AddComponent<StopAnim>();
			fruit.AddComponent<AudioSource>(a => a.clip = new AudioClip { name = name + " tap sound", length = 1 });
			fruit.AddComponent<soundtap>();
		}
		// Signpost keeps layer 0, so rays with the camera's mask pass through it.
		Make("Signpost", new Vector3(4, -2, 0)).AddComponent<Collider>();

		// Exit and Cancel are children of this inactive panel, so Find reaches them only after the
		// panel is shown.
		var exitPanel = Make("ExitPanel", active: false);
		// The setup sets GameManager's fields before its Awake runs.
		var manager = Make("GameManager").AddComponent<GameManager>(g =>
		{
			(g.PlayBtn, g.TrainPlay, g.TrainAnimator, g.Logos, g.xmlCanvas) = (Make("PlayBtn"), trainPlay, train, Make("Logos"), Make("xmlCanvas"));
			(g.wheelanimator, g.wheelanimator1, g.wheelanimator2, g.wheelanimator3) = (wheels[0], wheels[1], wheels[2], wheels[3]);
			(g.MainScreenPanel, g.ExitPanel) = (Make("MainScreenPanel", active: false), exitPanel);
		});
		// Buttons are bound after AddComponent returns, so GameManager's Awake has already run by
		// then.
		manager.PlayBtn.AddComponent<Button>(b => b.onClick = manager.Play);
		trainPlay.AddComponent<Button>(b => b.onClick = manager.Trainplayy);
		Make("Exit", parent: exitPanel).AddComponent<Button>(b => b.onClick = manager.Exit);
		Make("Cancel", parent: exitPanel).AddComponent<Button>(b => b.onClick = manager.Cancel);

		// Both private fields are set in setup, so they are in place before the downloader's Awake
		// reads them; feedUrl is set by Program.Start before Engine.Load calls Build.
		Make("XmlDownloader").AddComponent<XmlDownloaderUnityScript>(x => { Inspect(x, "urlOf_XML", feedUrl); Inspect(x, "theseAppUniqueName", appUniqueName); });
		// Promo is made after the downloader, so its Awake subscribes once that object exists.
		promo = Make("Promo").AddComponent<Promo>();
	}

	static GameObject Make(string name, Vector3 position = default, GameObject parent = null, bool active = true)
	{
		var o = new GameObject(name);
		o.transform.position = position;
		o.transform.parent = parent?.transform;
		o.SetActive(active);
		return o;
	}

	static AnimationClip Clip(string name, float length, bool loop, params (float, string)[] events) => new AnimationClip { name = name, length = length, loop = loop, events = events };

	/// <summary>Sets a private [SerializeField] field, as the inspector does.</summary>
	static void Inspect(object target, string field, object value) => target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
}

/// <summary>The promotion feed's caller: subscribes to its events and prints what they give.</summary>
public class Promo : MonoBehaviour
{
	void Awake()
	{
		XmlDownloaderUnityScript.finishedDownloadingXML += Xml;
		XmlDownloaderUnityScript.finishedDownloadingImg += Img;
		XmlDownloaderUnityScript.finishedLoading += Loaded;
		XmlDownloaderUnityScript.show_ParentalGate += Gate;
		XmlDownloaderUnityScript.checkslowconnection += Slow;
	}

	/// <summary>
	/// Unsubscribing matters because the events are static: after a scene reload, a new Promo
	/// subscribes again, and the old handlers would print each event twice.
	/// </summary>
	void OnDestroy()
	{
		XmlDownloaderUnityScript.finishedDownloadingXML -= Xml;
		XmlDownloaderUnityScript.finishedDownloadingImg -= Img;
		XmlDownloaderUnityScript.finishedLoading -= Loaded;
		XmlDownloaderUnityScript.show_ParentalGate -= Gate;
		XmlDownloaderUnityScript.checkslowconnection -= Slow;
	}

	/// <summary>
	/// The download runs as a coroutine on this object, and Got prints its result.
	/// </summary>
	public void MoreApps() => StartCoroutine(XmlDownloaderUnityScript.instance.DownloadImgOfApp(Got));

	static void Xml(bool finished) => Debug.Log("finishedDownloadingXML(" + finished + ")");

	static void Img(bool finished) => Debug.Log("finishedDownloadingImg(" + finished + ")");

	static void Slow() => Debug.Log("checkslowconnection");

	static void Gate() => Debug.Log("parental gate asked for, Clicked_Adtype " + XmlDownloaderUnityScript.instance.Clicked_Adtype);

	static void Loaded(bool status)
	{
		var ad = XmlDownloaderUnityScript.instance;
		// Only a successful load reads the interstitial's image, link and name from the shared
		// instance.
		Debug.Log("finishedLoading(" + status + ")" + (status ? $" interstitial {Size(ad.interstialImg)} link {ad.interstialClickableURL} name {ad.interstitial_ads_name}" : ""));
	}

	/// <summary>
	/// A null icon stands for a missing result; a null text list prints as "none".
	/// </summary>
	static void Got(Sprite icon, string link, List<string> textAndRGB, Sprite background) => Debug.Log(icon == null ? "more apps: all null"
		: $"more apps: icon {Size(icon)} link {link} text and colours [{(textAndRGB == null ? "none" : string.Join(", ", textAndRGB))}] background {Size(background)}");

	/// <summary>
	/// Prints the texture's size in pixels, such as "8x8".
	/// </summary>
	static string Size(Sprite sprite) => sprite.texture.width + "x" + sprite.texture.height;
}
