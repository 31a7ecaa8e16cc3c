/*
 * Tests that drive the scene through the same input lines the console host reads, then check game
 * objects, clip state and printed output. StartTest's constructor runs before each test: it
 * captures console output, removes the per-frame sleep, resets the platform and device, and
 * rebuilds scene 0 through Program.Start. Engine, Input and Program hold static state, so parallel
 * test runs are turned off.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Builds the start's scene and feeds it the start's input lines, keeping what it prints.</summary>
public abstract class StartTest
{
	readonly StringWriter output = new StringWriter();

	protected StartTest()
	{
		Console.SetOut(output);
		// With no sleep per frame, WaitFor sleeps for 1 ms itself so that background downloads can
		// finish.
		Program.pace = 0;
		Application.platform = RuntimePlatform.LinuxPlayer;
		SystemInfo.deviceModel = "PC";
		Program.Start("");
	}

	protected string Log => output.ToString();

	protected static void Do(params string[] lines) => Array.ForEach(lines, Program.Do);

	protected static bool Active(string name) => GameObject.Find(name) != null;

	/// <summary>Runs frames until the text has been printed count times; downloads finish in the background.</summary>
	protected void WaitFor(string text, int count = 1)
	{
		// Each try runs one frame, since round(0.02 / 0.02) is 1, so giving up takes 1000 frames,
		// or 20 s of game time.
		for (int i = 0; i < 1000 && Regex.Matches(Log, Regex.Escape(text)).Count < count; i++) { Do("wait 0.02"); Thread.Sleep(1); }
		// The count must match exactly, so a text printed too often also fails.
		Assert.Equal(count, Regex.Matches(Log, Regex.Escape(text)).Count);
	}
}

public class GameTests : StartTest
{
	static AnimationState TrainClip => GameObject.Find("Train").GetComponent<Animation>()["TrainAnim"];
	static AudioSource Sound(string name) => GameObject.Find(name).GetComponent<AudioSource>();
	static Animator Animator(string name) => GameObject.Find(name).GetComponent<Animator>();

	[Fact]
	public void PlayStartsTheTrainAndLeavesTheStartScreen()
	{
		Do("click PlayBtn");
		Assert.True(TrainClip.playing && TrainClip.speed == 1 && Animator("Wheel4").enabled);
		Assert.False(Active("PlayBtn") || Active("Logos") || Active("xmlCanvas") || Active("TrainPlay"));
		Assert.True(Active("MainScreenPanel") && Camera.main.GetComponent<MouseRotating>().enabled);
	}

	[Fact]
	public void TrainStopsAtAStationAndSaysTheNextName()
	{
		// "wait 4" runs 200 frames and reaches the train_stop event at 4 s in TrainAnim.
		Do("click PlayBtn", "wait 4");
		Assert.True(TrainClip.playing && TrainClip.speed == 0 && !Animator("Wheel1").enabled && Active("TrainPlay"));
		Assert.True(Sound("Train").isPlaying);
		Assert.Equal("name sound 1", Sound("Train").clip.name);
		// Resuming from the stop near 4 s, 6 more seconds reach the next event at 10 s.
		Do("click TrainPlay", "wait 6");
		Assert.Equal("name sound 2", Sound("Train").clip.name);
	}

	[Fact]
	public void NameSoundsStartAgainAfterTwentyFourStops()
	{
		// The test sends train_stop straight to the Train without running frames; the 25th call
		// wraps back to the first clip.
		for (int i = 0; i < 24; i++) GameObject.Find("Train").SendMessage("train_stop");
		Assert.Equal("name sound 24", Sound("Train").clip.name);
		GameObject.Find("Train").SendMessage("train_stop");
		Assert.Equal("name sound 1", Sound("Train").clip.name);
	}

	[Fact]
	public void TrainPlayResumesWhereTheTrainStood()
	{
		// The extra second passes while speed is 0, so clip time stays where the train stood.
		Do("click PlayBtn", "wait 4", "wait 1");
		float stoodAt = TrainClip.time;
		Do("click TrainPlay");
		Assert.True(TrainClip.speed == 1 && Animator("Wheel2").enabled && !Active("TrainPlay"));
		// One frame at speed 1 moves the clip on by exactly one deltaTime.
		Assert.Equal(stoodAt + Engine.deltaTime, TrainClip.time, 3);
	}

	[Fact]
	public void EscapeShowsTheExitPanelBeforePlayAndReloadsAfter()
	{
		Do("key escape");
		Assert.True(Active("ExitPanel"));
		// After Play, Escape reloads the scene, so Find returns new objects: PlayBtn is active
		// again and TrainAnim starts from 0.
		Do("click Cancel", "click PlayBtn", "key escape");
		Assert.False(Active("ExitPanel"));
		Assert.True(Active("PlayBtn") && !Active("MainScreenPanel") && TrainClip.time == 0);
		Do("key escape", "click Exit");
		Assert.True(Active("ExitPanel") && Application.quit);
	}

	[Fact]
	public void OneFingerDragOrbitsTheCameraAroundTheTrainAfterPlay()
	{
		// The first drag comes while MouseRotating is still disabled; the third drag uses two
		// touches.
		Do("drag 1 0", "click PlayBtn", "drag 2 -1", "drag 3 3 2");
		var camera = Camera.main.transform;
		Assert.Equal(10, (camera.position - GameObject.Find("Train").transform.position).magnitude, 3);
		Assert.Equal((2.4, 10), (Math.Round(camera.eulerAngles.x, 3), Math.Round(camera.eulerAngles.y, 3)));
		Do("drag 0 -100");
		// Pitch is expected to stay between -20 and 80 degrees however far the drag goes.
		Assert.Equal(80, camera.eulerAngles.x);
		Do("drag 0 200");
		Assert.Equal(-20, camera.eulerAngles.x);
	}

	[Fact]
	public void TapPlaysTheAnimationUntilItsEndEvent()
	{
		// (-2, 1, -5) lies on the ray toward Apple, but Signpost is on layer 0, outside the mask,
		// so Apple must still be hit.
		GameObject.Find("Signpost").transform.position = new Vector3(-2, 1, -5);
		// Pixel (192, 404) gives a ray direction of about (-0.400, 0.200, 1) from (0, 0, -10),
		// which meets z = 0 near (-4, 2), where Apple is.
		Do("tap 192 404");
		Assert.True(Animator("Apple").GetBool("Play"));
		Do("wait 1.1");
		Assert.False(Animator("Apple").GetBool("Play"));
		Do("tap 192 404");
		Assert.True(Animator("Apple").GetBool("Play"));
	}

	[Fact]
	public void TapPlaysTheObjectsOwnSoundOnceWithoutRestart()
	{
		Do("tap 192 404");
		Assert.True(Sound("Apple").isPlaying && !Sound("Banana").isPlaying && !Sound("Carrot").isPlaying);
		// 1.1 s after the first tap the 1 s sound has ended, so the second tap did not restart it.
		Do("wait 0.6", "tap 192 404", "wait 0.5");
		Assert.False(Sound("Apple").isPlaying);
	}

	[Fact]
	public void TapOnAPlainObjectOrOnNothingChangesNothing()
	{
		// (608, 196) aims at Signpost, which is outside the mask; (400, 300) aims at the origin,
		// more than one unit from every fruit.
		Do("tap 608 196", "tap 400 300");
		Assert.DoesNotContain(Engine.objects, o => o.GetComponent<Animator>()?.GetBool("Play") == true || o.GetComponent<AudioSource>()?.isPlaying == true);
	}
}
