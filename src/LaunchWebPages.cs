/*
 * Opens three external pages through Application.OpenURL, one private parameterless method for
 * each: the app store listing and two social pages.
 */
using UnityEngine;

// attach to some sort of button
public class LaunchWebPages : MonoBehaviour 
{
    private void LaunchAppStorePage()
    {
        Application.OpenURL("http://itunes.apple.com/app/major-mayhem/idAPP_STORE_ID?mt=8");
    }

    private void LaunchFacebookPage()
    {
        Application.OpenURL("http://www.facebook.com/pages/Major-Mayhem/FACEBOOK_PAGE_ID");
    }

    private void LaunchTwitterFeed()
    {
        Application.OpenURL("http://twitter.com/#!/TWITTER_HANDLE");
    }
}
