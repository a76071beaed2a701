/*
 * Shows a user's profile picture in the attached RawImage. SetProfileData stores the login id,
 * platform and optional URL, stops any running download and starts Download. Download asks the
 * platform protocol for the image URL and shows a texture cached in Spawner if one exists.
 * Otherwise it shows the placeholder while fetching the URL with WWW, then caches the result.
 * aIsDone turns true once Download finishes, whether or not an image was obtained.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using static GamePlatformProtocol;

[RequireComponent(typeof(RawImage))]
public class DownloadProfileImage : MonoBehaviour
{
	public RawImage                     vPortrait;
    private Texture                     mBasicImage;
    public GamePlatformProtocol.PLATFORM_TYPE aPlatformType { get; private set; }
    public string                       aLoginId { get; private set; }
    public string                       aProfileUrl { get; private set; }
	public bool 						aIsDone { get; private set; }
    private Coroutine                   mCoroutine;

	private void Awake()
	{
        vPortrait = gameObject.GetComponent<RawImage>();
        // The texture set on the RawImage at Awake is kept as the placeholder restored on each
        // cache miss.
        mBasicImage = vPortrait.texture;
	    aIsDone = false;
        aLoginId = string.Empty;
    }

    private void Start()
    {
	}

    private void Update()
    {

    }

    void OnEnable()
    {

    }

    private void OnDisable()
    {
    }

    public void SetProfileData(string pLoginId, GamePlatformProtocol.PLATFORM_TYPE pPlatformType, string pProfileUrl = "")
    {
        aLoginId = pLoginId;
        aPlatformType = pPlatformType;
        aProfileUrl = pProfileUrl;

        // Stopping first means a slower earlier download cannot overwrite the portrait of a newer
        // profile.
        StopProfileData();
        mCoroutine = StartCoroutine(Download());
    }

    public void StopProfileData()
    {
        if (mCoroutine != null)
        {
            StopCoroutine(mCoroutine);
        }
    }

    public IEnumerator Download()
    {
        IGamePlatformProtocol lPlatformProtocol = GameManager.main.GetPlatformProtocol(aPlatformType);

        string lUrl = lPlatformProtocol.GetProfileImageURL(aLoginId, aProfileUrl);
        
        Texture lProfileImage = Spawner.sGetProfileImage(lUrl);

        if (lProfileImage != null)
        {
            vPortrait.texture = lProfileImage;
            
            aIsDone = true;

            yield return null;
        }
        else
        {
            // The placeholder replaces any previous user's picture while the download runs.
            vPortrait.texture = mBasicImage;

            if (!string.IsNullOrEmpty(lUrl))
            {
                //# Download Profile
                WWW lDownloadProfile = new WWW(lUrl);
                yield return lDownloadProfile;

                // On error the placeholder stays and nothing is cached. aIsDone is still set
                // below, so it marks completion, not success.
                if (lDownloadProfile.error == null)
                {
                    vPortrait.texture = lDownloadProfile.texture;
                    // Caching by URL lets later requests for the same picture skip the download.
                    Spawner.sAddProfileImage(lUrl, lDownloadProfile.texture);
                }
            }

            aIsDone = true;
        }
    }
}
