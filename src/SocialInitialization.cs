/*
 * True when Unity reports any carrier or local network, not proven internet access.
 */
using UnityEngine;

public class SocialInitialization
{
    public static bool isInternet()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }
}
