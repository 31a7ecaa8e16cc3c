using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class PromoTests : StartTest
{
	/// <summary>Writes the sample feed, with file:// links to the placeholder images, to a temporary folder.</summary>
	static string Feed(string from = "", string to = "")
	{
		// Each call makes a new temporary folder, so a changed feed never overwrites another.
		string images = Path.Combine(AppContext.BaseDirectory, "promo"), feed = Path.Combine(Directory.CreateTempSubdirectory().FullName, "feed.xml");
		string xml = File.ReadAllText(Path.Combine(images, "feed.xml")).Replace("$BASE", new Uri(images).AbsoluteUri);
		File.WriteAllText(feed, from == "" ? xml : xml.Replace(from, to));
		return new Uri(feed).AbsoluteUri;
	}

	void StartWithFeed(string from = "", string to = "")
	{
		Program.Start(Feed(from, to));
		Do("moreapps");
		// The wait accepts either a True or a False interstitial result.
		WaitFor("finishedLoading(");
	}

	[Fact]
	public void FeedObjectSurvivesTheReloadAndRaisesEventsOnce()
	{
		Program.Start(Feed());
		var feed = XmlDownloaderUnityScript.instance;
		// Escape after Play reloads the scene, and two frames let that reload happen before the
		// request.
		Do("click PlayBtn", "key escape", "wait 0.04", "moreapps");
		WaitFor("finishedDownloadingImg(True)");
		Assert.Same(feed, XmlDownloaderUnityScript.instance);
		Assert.Single(Engine.objects, o => o.GetComponent<XmlDownloaderUnityScript>() != null);
		Assert.Single(Regex.Matches(Log, "finishedDownloadingXML"));
		// The empty name is reported as the scene starts; the static name is put back so that
		// later tests see the usual value.
		Scene.appUniqueName = "";
		Program.Start(Feed());
		Scene.appUniqueName = "TrainApp";
		Assert.Contains("Please enter unique name of the app", Log);
	}

	[Fact]
	public void MoreAppsGivesAnotherAppOnceTheFeedIsIn()
	{
		Program.Start(Feed());
		// The first request only starts the feed's downloads; a result is printed only on the
		// request after the images are in.
		Do("moreapps");
		WaitFor("finishedDownloadingImg(True)");
		Assert.Contains("finishedDownloadingXML(True)", Log);
		Assert.Contains("Downloading Interstitial", Log);
		Assert.DoesNotContain("more apps:", Log);
		Do("moreapps");
		WaitFor("more apps:");
		Assert.Matches(@"more apps: icon 8x8 link \S+/ios/SampleApp[23] text and colours \[Sample App [23], 255, 200, 0\] background 16x10", Log);
	}

	[Theory]
	[InlineData("TrainApp>", "Other>", "text and colours [none] background 1x1")]
	[InlineData("icon.png", "missing.png", "more apps: all null")]
	public void MoreAppsWithoutThisAppsElementOrIcon(string from, string to, string expected)
	{
		StartWithFeed(from, to);
		Do("moreapps");
		WaitFor(expected);
	}

	[Fact]
	public void FeedThatFailsToDownloadIsReported()
	{
		// A file that does not exist makes the feed's download fail.
		Program.Start(new Uri(Path.Combine(Path.GetTempPath(), "no-such-feed.xml")).AbsoluteUri);
		Do("ad", "moreapps");
		Assert.Contains("madocument null", Log);
		WaitFor("finishedDownloadingXML(False)");
		// Removing the closing tag makes the XML invalid; the parse error comes out of the
		// coroutine step inside a frame and up through WaitFor.
		Program.Start(Feed("</feed>", ""));
		Do("moreapps");
		Assert.Throws<System.Xml.XmlException>(() => WaitFor("?"));
		// A further request after the parse failure must not throw.
		Do("moreapps");
	}

	[Fact]
	public void InterstitialLoadsOnceUntilClickedOrClosed()
	{
		StartWithFeed();
		Assert.Matches(@"finishedLoading\(True\) interstitial 12x16 link \S+/ios/SampleApp[23] name Sample App [23]", Log);
		// A second ad request 0.2 s later must not start another interstitial download.
		Do("ad", "wait 0.2");
		Assert.Single(Regex.Matches(Log, "Downloading Interstitial"));
		// A missing interstitial image gives finishedLoading(False), and each later ad request
		// tries again and reports False again.
		Program.Start(Feed("ipad.png", "missing.png"));
		Do("moreapps");
		WaitFor("finishedLoading(False)");
		Do("ad");
		WaitFor("finishedLoading(False)", 2);
	}

	[Fact]
	public void EachInterstitialSkipsThisAppAndTheLastOneShown()
	{
		StartWithFeed();
		// i is the running total of successful interstitial loads expected in the log.
		for (int i = 2; i <= 6; i++)
		{
			Do("adclose", "ad");
			WaitFor("finishedLoading(True)", i);
		}
		var names = Regex.Matches(Log, @"finishedLoading\(True\).* name (.+)").Select(m => m.Groups[1].Value.Trim()).ToList();
		Assert.DoesNotContain("Train App", names);
		// Each name must differ from the one printed just before it.
		Assert.All(names.Skip(1).Zip(names), pair => Assert.NotEqual(pair.First, pair.Second));
		Program.Start(Feed("BGApps>3", "BGApps>2"));
		Do("moreapps");
		// The count of 7 includes the six loads from the feed used earlier in this test.
		WaitFor("finishedLoading(True)", 7);
		Do("adclose", "ad");
		WaitFor("finishedLoading(True)", 8);
	}

	[Theory]
	[InlineData(RuntimePlatform.IPhonePlayer, "iPhone", "10x16 link \\S+/ios/")]
	[InlineData(RuntimePlatform.IPhonePlayer, "iPad", "12x16 link \\S+/ios/")]
	[InlineData(RuntimePlatform.Android, "iPad", "12x16 link \\S+/android/")]
	public void InterstitialImageAndLinkFollowPlatformAndDevice(RuntimePlatform platform, string device, string expected)
	{
		(Application.platform, SystemInfo.deviceModel) = (platform, device);
		// The platform and device set above pick the interstitial image size, 10x16 on iPhone and
		// 12x16 on iPad, and whether the link is for ios or android.
		StartWithFeed();
		Assert.Matches(@"finishedLoading\(True\) interstitial " + expected, Log);
	}

	[Fact]
	public void AdClickOpensTheLinkOnAndroidAndAsksForTheParentalGateElsewhere()
	{
		Application.platform = RuntimePlatform.Android;
		StartWithFeed();
		Do("adclick");
		Assert.Matches(@"OpenURL \S+/android/\w+\s+Flurry event: More Apps Interstitial Clicked - Sample App [23]", Log);
		Do("ad");
		WaitFor("finishedLoading(True)", 2);
		// Off Android, the same click asks for the parental gate and does not open the link.
		Application.platform = RuntimePlatform.LinuxPlayer;
		Do("adclick");
		Assert.Contains("parental gate asked for, Clicked_Adtype Interstitial", Log);
	}
}
