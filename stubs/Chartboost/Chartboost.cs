// Stand-in for Chartboost's ad service, which is not rebuilt here: it shows no ad and logs the call.
using UnityEngine;

namespace ChartboostSDK
{
    public class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation("Default");

        private readonly string _name;

        private CBLocation(string name)
        {
            _name = name;
        }

        public override string ToString()
        {
            return _name;
        }
    }

    public static class Chartboost
    {
        public static void showInterstitial(CBLocation location)
        {
            Debug.Log("Chartboost (no ad service here): showInterstitial " + location);
        }

        public static void showMoreApps(CBLocation location)
        {
            Debug.Log("Chartboost (no ad service here): showMoreApps " + location);
        }
    }
}
