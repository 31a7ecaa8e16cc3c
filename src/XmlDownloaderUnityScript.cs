/*
 * Fetches a promotional XML feed and turns its entries into sprites and links for cross-promotion
 * UI. One instance persists across scene loads. Calling DownloadImgOfApp before any feed is loaded
 * starts DownloadXMLFromServer, which reads the entry counts, fetches this app's background image
 * and queues an interstitial. Interstitials download one at a time: LoadInterstialAd starts one
 * only when none is pending, and AdClickedOrCloseBtnClicked clears that state. Results go out
 * through static events and through the callback passed to DownloadImgOfApp.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Xml;
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine.UI;

public class XmlDownloaderUnityScript : MonoBehaviour
{
	[SerializeField] string urlOf_XML;
	/// <summary>
	/// Names this app's own element in the feed (background URL and value list) and is matched
	/// against each entry's fifth child so this app is never picked by either picker.
	/// </summary>
	[SerializeField] string theseAppUniqueName;
	
	
	/// <summary>
	/// Read from NumberOfApps and NumberOfBGApps; entries are tagged app1..appN and
	/// IntstialApp1..IntstialAppN.
	/// </summary>
	private int totalNumbOfAppsAvaialbeInXML = 0;
	private int totalNumbOfBgAppsAvailableInXML = 0;
	

	private XmlDocument maDocument;
	/// <summary>
	/// Handed as the fourth argument of every successful DownloadImgOfApp callback; null until
	/// DownloadBgImg succeeds or the feed lacks this app's element.
	/// </summary>
	private Sprite bgImgSprite = null;
	
	private   bool isLoadingInterstialAd = false;//	Coz agar multiple click ho jye to jitna click ho we have to download one by one
	
	/// <summary>
	/// The list passed to an earlier callback is cleared before a new one is built, so receivers
	/// must copy it if they keep it.
	/// </summary>
	private List<string> textAndRGB_container;
	
	public delegate void OnDownloadingComplete(bool finished);
	public delegate void ParentalGate_Handler();
	public delegate void SlowConnection_Handler();
	public delegate void nelInterStialAd(bool _status);
	public static event OnDownloadingComplete finishedDownloadingXML;
	public static event OnDownloadingComplete finishedDownloadingImg;
	public static event nelInterStialAd finishedLoading;
	public static event ParentalGate_Handler show_ParentalGate;
	public static event SlowConnection_Handler checkslowconnection;
	
	public static XmlDownloaderUnityScript instance = null;
	
	[HideInInspector]
	public string interstialClickableURL;
	[HideInInspector]
	public string Clicked_Adtype = null;
	[HideInInspector]
	public string interstitial_ads_name = null;
	public static bool interstitial_ipad = false;
	public static bool interstitial_general = false;
	
	/// <summary>
	/// -1 means nothing shown yet, so the first pick is never rejected as a repeat.
	/// </summary>
	private int currentInterstialAdNumb = -1;//	To check ki kya same numbera gaya vapas 
	
	public bool interstialImgDownloaded{
		get;
		private set;
	}
	public Sprite interstialImg{
		get;
		private set;
	}
	public Sprite interstialImg2{
		get;
		private set;
	}
	
	private bool isBgImgPresent = true;
	
	void Awake()
	{
		// Keeps the first instance; a later copy, e.g. from reloading a scene that holds one,
		// destroys its own GameObject before it can claim instance.
		if(instance){
			Destroy(gameObject);
			return;
		}
		
		instance = this;
		DontDestroyOnLoad(this);
		if(theseAppUniqueName == string.Empty){
			Debug.LogError("Please enter unique name of the app");
		}
	}
	
	
	
	/// <summary>
	/// Polls the request each frame until done. On error it clears maDocument and reports false. On
	/// success it parses the bytes, records the counts, reports true and queues an interstitial.
	/// </summary>
	IEnumerator DownloadXMLFromServer()
	{
		Debug.Log("Downloading xml from server " + gameObject.name);
		WWW _myClient = new WWW(instance.urlOf_XML);
		while(!_myClient.isDone)
		{
			yield return null;
		}
		
		if(_myClient.error != null)
		{
			Debug.Log("Error while download XML "+ _myClient.error + " and url is "+urlOf_XML);
			maDocument = null;
			if(finishedDownloadingXML != null)
			{
				finishedDownloadingXML(false);
			}
		}
		else
		{
			Debug.Log("XmL downloaded");
			
			MemoryStream ms = new MemoryStream(_myClient.bytes);
			
			XmlDocument _document = new XmlDocument();
			// A null resolver stops the parser from fetching external DTDs or entities during
			// Load.
			_document.XmlResolver = null;
			_document.Load(ms);
			maDocument = _document;
			// The first child of this app's element is the background image URL; without that
			// element a zero-size sprite is assigned so callbacks still get a non-null background.
			if(maDocument.GetElementsByTagName(theseAppUniqueName).Count > 0)
			{
				isBgImgPresent = true;
				string _bgUrl= maDocument.GetElementsByTagName(theseAppUniqueName)[0].ChildNodes.Item(0).InnerText;
				StartCoroutine(DownloadBgImg(_bgUrl));
			}
			else
			{
				isBgImgPresent = false;
				bgImgSprite = Sprite.Create(new Texture2D(1,1),new Rect(0,0,0,0) , Vector2.zero );
			}
			
			
			// int.Parse throws on missing or non-numeric text, which ends the coroutine before
			// finishedDownloadingXML(true) is raised.
			totalNumbOfAppsAvaialbeInXML = int.Parse(maDocument.GetElementsByTagName("NumberOfApps")[0].ChildNodes.Item(0).InnerText);
			totalNumbOfBgAppsAvailableInXML = int.Parse(maDocument.GetElementsByTagName("NumberOfBGApps")[0].ChildNodes.Item(0).InnerText);
			
			if(finishedDownloadingXML != null)
			{
				finishedDownloadingXML(true);
			}

			LoadInterstialAd();


		}
		
	}

	/// <summary>
	/// checkslowconnection is raised on every call, even when the method then returns early because
	/// no feed is loaded or there are no interstitial entries.
	/// </summary>
	public void LoadInterstialAd()
	{

		if(checkslowconnection != null)
			checkslowconnection();

		Debug.Log ("Load Interstitial");
		if (maDocument == null) {
			Debug.Log("madocument null");
			return;
		}

		if(totalNumbOfBgAppsAvailableInXML <1){
			Debug.Log("bg available less than 1");
			return;
		}
		Debug.Log("isLoadingInterstialAd="+isLoadingInterstialAd);
		// The flag stays set until AdClickedOrCloseBtnClicked or a failed download, so repeat calls
		// start no parallel download and don't replace an ad that is still on screen.
		if(!isLoadingInterstialAd)
		{
			Debug.Log("Downloading Interstitial");
			// The sprites and URL are cleared first, so readers see null until the new ad is
			// ready.
			interstialImg = null;
			interstialImg2 = null;
			interstialClickableURL = string.Empty;
			isLoadingInterstialAd = true;
			StartCoroutine(DownloadInterstialAd());
		}
	}
	
	/// <summary>
	/// On a click, Android opens the ad link directly, while other platforms record the ad type and
	/// raise show_ParentalGate so a listener can confirm. Either way both flags are cleared so the
	/// next LoadInterstialAd fetches a new ad.
	/// </summary>
	public void AdClickedOrCloseBtnClicked(bool _adClicked)
	{
		if(_adClicked){
			if(Application.platform == RuntimePlatform.Android){
				NavigateToInterstitialUrl();
			}
			else{
				Clicked_Adtype = "Interstitial";
				show_ParentalGate();
			}
		}
		
		
		isLoadingInterstialAd = false;
		interstialImgDownloaded = false;
	}
	
	/// <summary>
	/// Opens the stored link and logs an analytics event that carries the current ad's name.
	/// </summary>
	public void NavigateToInterstitialUrl(){
		Application.OpenURL(interstialClickableURL);
		
		
		
		FlurryAnalytics.Instance().LogEvent("More Apps Interstitial Clicked - " + interstitial_ads_name);
		
	}
	IEnumerator DownloadInterstialAd()
	{
		
		int appNumber = 0;
		string _uniqueName = string.Empty;
		
		
		string appName = string.Empty;
		
		XmlNodeList _nodeList;
		// Re-rolls until the entry is not this app and not the one shown last. E.g. with 3 entries
		// and index 1 shown last, only 0 or 2 can be accepted; the last one only if it is all there is.
		bool _onlyOne = Enumerable.Range(1,totalNumbOfBgAppsAvailableInXML).Count(i => maDocument.GetElementsByTagName("IntstialApp"+i)[0].ChildNodes.Item(4).InnerText != theseAppUniqueName) < 2;
		do{
			// Integer Random.Range excludes its upper bound, so appNumber is 0..N-1 and tags run
			// IntstialApp1..IntstialAppN.
			appNumber = UnityEngine.Random.Range(0,totalNumbOfBgAppsAvailableInXML);
			appName = "IntstialApp"+(appNumber+1); //App1,App2,to App(totalNumbOfAppsAvaialbeInXML)  
			_nodeList = maDocument.GetElementsByTagName(appName);
			_uniqueName = _nodeList[0].ChildNodes.Item(4).InnerText;//5th node is for uniqueAppName
		}while(_uniqueName == theseAppUniqueName || (appNumber == currentInterstialAdNumb && !_onlyOne));
		
		Debug.Log("Unique Name interStial "+appNumber+" and current Inter Numbe "+currentInterstialAdNumb);
		currentInterstialAdNumb = appNumber;
		string _downloadImgLinkName = null;
		// iPads and all non-iOS platforms use the seventh child's image, and only iOS devices
		// without iPad in their model use the sixth. The static flags tell listeners which layout
		// the image is for.
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			if(SystemInfo.deviceModel.Contains("iPad"))
			{
				_downloadImgLinkName = _nodeList[0].ChildNodes.Item(6).InnerText;//_downloadImgLinkName is for image
				interstitial_ipad = true;
				interstitial_general = false;
			}
			else
			{
				_downloadImgLinkName = _nodeList[0].ChildNodes.Item(5).InnerText;//_downloadImgLinkName is for image
				interstitial_ipad = false;
				interstitial_general = true;
			}
		}
		else
		{
			_downloadImgLinkName = _nodeList[0].ChildNodes.Item(6).InnerText;//_downloadImgLinkName is for image
			interstitial_ipad = false;
			interstitial_general = true;
		}
		// Android takes the second child's link; iOS and every other platform take the third.
		if(Application.platform == RuntimePlatform.Android) {
			interstialClickableURL = _nodeList[0].ChildNodes.Item(1).InnerText;
		}else if(Application.platform == RuntimePlatform.IPhonePlayer) {
			interstialClickableURL = _nodeList[0].ChildNodes.Item(2).InnerText;
		}else {
			interstialClickableURL= _nodeList[0].ChildNodes.Item(2).InnerText;
		}
		interstitial_ads_name = _nodeList[0].ChildNodes.Item(3).InnerText;

		
		
		
		WWW _interstialDlingClient = new WWW(_downloadImgLinkName);
		while(!_interstialDlingClient.isDone)
		{
			yield return null;
		}
		if(_interstialDlingClient.error != null)
		{
			Debug.Log("Error while downloading icon Img"+ _interstialDlingClient.error + " and iconImg Url "+_downloadImgLinkName);
			interstialImgDownloaded = false;
			// Clearing the flag on failure lets a later LoadInterstialAd try again.
			isLoadingInterstialAd = false;
			if(finishedLoading != null){
				finishedLoading(false);
			}
		}
		else
		{
			// LoadImageIntoTexture resizes the 1x1 texture to the downloaded image, so the rect
			// covers the whole image with a centred pivot.
			Texture2D _myTexture = new Texture2D(1,1);
			_interstialDlingClient.LoadImageIntoTexture(_myTexture);
			// Both sprites share one texture, so destroying the old one frees what was behind
			// interstialImg2 as well.
			if(interstialImg != null) Destroy(interstialImg.texture);
			interstialImg = null;
			interstialImg2 = null;
			
			interstialImg = Sprite.Create(_myTexture,new Rect(0,0,_myTexture.width,_myTexture.height),new Vector2(0.5f,0.5f));
			interstialImg2 = Sprite.Create(_myTexture,new Rect(0,0,_myTexture.width,_myTexture.height),new Vector2(0.5f,0.5f));
			
			interstialImgDownloaded = true;
			if(finishedLoading != null){
				finishedLoading(true);
			}
		}
	}
	
	/// <summary>
	/// Builds bgImgSprite from imgUrl and raises finishedDownloadingImg with the result; on failure
	/// bgImgSprite keeps its earlier value.
	/// </summary>
	IEnumerator DownloadBgImg(string imgUrl)
	{
		WWW _myClient = new WWW(imgUrl);
		
		while(!_myClient.isDone)
		{
			yield return null;
		}
		
		
		if(_myClient.error != null)
		{
			Debug.Log("Error while download Bg Image ....... "+ _myClient.error + " and BgImg Url is "+ imgUrl);
			if(finishedDownloadingImg != null)
				finishedDownloadingImg(false);
		}
		else
		{
			Debug.Log("bg img downloaded");
			Texture2D _myTexture= new Texture2D(1,1,TextureFormat.RGBA32,false);
			_myClient.LoadImageIntoTexture(_myTexture);
			
			bgImgSprite =  Sprite.Create(_myTexture,new Rect(0,0,_myTexture.width,_myTexture.height),new Vector2(0.5f,0.5f));
			
			if(finishedDownloadingImg != null)
			{
				finishedDownloadingImg(true);
			}
		}
		
	}
	
	/// <summary>
	/// Picks a random entry that is not this app and passes its icon sprite, platform link, text
	/// values and the background sprite to DownloadingFinished. With no feed loaded it only starts
	/// the feed download and ends without calling back, so callers must call again, e.g. after
	/// finishedDownloadingXML(true). A failed icon download calls back with four nulls.
	/// </summary>
	public IEnumerator DownloadImgOfApp(Action<Sprite, string,List<string>, Sprite> DownloadingFinished)
	{
		if( maDocument == null )
		{
			StartCoroutine(DownloadXMLFromServer());
			yield break;
		}
		int appNumber = 0;
		string _uniqueName = string.Empty;
		

		
		string appName = string.Empty;
		
		XmlNodeList _nodeList;
		// Unlike the interstitial picker, this loop only skips this app, so the same entry can
		// come back on later calls.
		do{
			appNumber = UnityEngine.Random.Range(0,totalNumbOfAppsAvaialbeInXML);
			appName = "app"+(appNumber+1); //App1,App2,to App(totalNumbOfAppsAvaialbeInXML)  
			_nodeList = maDocument.GetElementsByTagName(appName);
			_uniqueName = _nodeList[0].ChildNodes.Item(4).InnerText;//5th node is for uniqueAppName
			Debug.Log("Unique Name " + _uniqueName);
		}while(_uniqueName == theseAppUniqueName);
		
		
		string _downloadImgLinkName = null;
		string _clickableLink = null;
		
		
		string _txtTodisplay = null;
		
		string[] colorValues = null;
		
		
		
		
		if(isBgImgPresent)
		{
			// The second child of this app's element is a comma-separated list, e.g. "255,128,0"
			// becomes "255", "128" and "0".
			colorValues = maDocument.GetElementsByTagName(theseAppUniqueName)[0].ChildNodes.Item(1).InnerText.Split(','); 
		}
		_downloadImgLinkName = _nodeList[0].ChildNodes.Item(0).InnerText;//_downloadImgLinkName is for image	
		
		if(Application.platform == RuntimePlatform.Android) {
			_clickableLink = _nodeList[0].ChildNodes.Item(1).InnerText;
		}else if(Application.platform == RuntimePlatform.IPhonePlayer) {
			_clickableLink = _nodeList[0].ChildNodes.Item(2).InnerText;
		}else {
			_clickableLink = _nodeList[0].ChildNodes.Item(2).InnerText;
		}
		
		_txtTodisplay = _nodeList[0].ChildNodes.Item(3).InnerText;
		
		
		
		WWW _imgDlingClient = new WWW(_downloadImgLinkName);
		while(!_imgDlingClient.isDone)
		{
			yield return null;
		}
		
		if(_imgDlingClient.error != null)
		{
			Debug.Log("Error while downloading icon Img"+ _imgDlingClient.error + " and iconImg Url "+_downloadImgLinkName);
			DownloadingFinished(null,null,null,null);
		}
		else
		{
			Debug.Log("Icon Downloaded");
			
			Texture2D _myTexture = new Texture2D(1,1);
			_imgDlingClient.LoadImageIntoTexture(_myTexture);
			
			Sprite _createdSprite = Sprite.Create(_myTexture,new Rect(0,0,_myTexture.width,_myTexture.height),new Vector2(0.5f,0.5f));
			
			if(isBgImgPresent)
			{
				if(textAndRGB_container != null){
					textAndRGB_container.Clear();
					textAndRGB_container = null;
				}
				
				// Index 0 is the display text and the split values follow, so text plus three
				// values fills the capacity of 4.
				textAndRGB_container = new List<string>(4);
				textAndRGB_container.Add(_txtTodisplay);
				for(int i=0;i<colorValues.Length;i++)
				{
					textAndRGB_container.Add(colorValues[i]);
					
				}
				DownloadingFinished(_createdSprite,_clickableLink,textAndRGB_container,bgImgSprite);
			}
			else
			{
				// Without this app's element the text list is null and the background is the
				// zero-size sprite.
				DownloadingFinished(_createdSprite,_clickableLink,null,bgImgSprite);
			}
		}
	}
}
