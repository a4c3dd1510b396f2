/*
 * Supplies ad-network identifiers, ad-related constants and a statistics endpoint as static
 * settings. The Chartboost and Unity Ads game-id properties choose between two values on every
 * read, depending on AdsSdkController.isMT.
 */
using Services;

namespace Config
{
    public static class Settings
    {
        public static class ChartBoost
        {
            /// <summary>
            /// The flag is checked on every read rather than cached, so a change to
            /// AdsSdkController.isMT after startup affects later reads.
            /// </summary>
            public static string ChartBoostAppId
            {
                get
                {

                    if (AdsSdkController.isMT)
                        return "CHARTBOOST_APP_ID_MT";
                    return "CHARTBOOST_APP_ID";
                }

            }

            /// <summary>
            /// This reads the flag separately from ChartBoostAppId, so the id and secret come from
            /// the same branch only if the flag does not change between the two reads.
            /// </summary>
            public static string ChartBoostAppSecret
            {
                get
                {
                    if (AdsSdkController.isMT)
                        return "CHARTBOOST_APP_SECRET_MT";
                    return "CHARTBOOST_APP_SECRET";
                }
            }
        }

        public static class MoneyTapp
        {
            /// <summary>
            /// Const values are copied into calling assemblies when they compile, so changing them
            /// needs a rebuild of those callers; the static fields below are read at runtime
            /// instead.
            /// </summary>
            public const int DefaultNoAdsCount = 2;
            public const int DefaultAdsStep = 1;
            public const int GoldForVideo = 1;
            public const int MT_PERCENT = 50;
            public const string AdColonyVersion = "1.0";

            public const int adcRepeat = 3;

            public const string SERVER = "https://api.moneytapp.com";
            public const string VideoPlaceId = "MONEYTAPP_VIDEO_PLACE_ID";
            public const string FullscreenPlaceId = "MONEYTAPP_FULLSCREEN_PLACE_ID";
            /// <summary>
            /// These two place ids are null, so any code that reads them has to handle null.
            /// </summary>
            public const string TopPlaceId = null;
            public const string BottomPlaceId = null;
            public const string AdColonyAppId = "ADCOLONY_APP_ID";
            public const string AdColonyZone = "ADCOLONY_ZONE_ID";
            /// <summary>
            /// These are mutable static fields rather than consts, so other code can reassign them
            /// at runtime.
            /// </summary>
            public static string RevMobID = "REVMOB_APP_ID";
            public static string RevMobPlacementID = "REVMOB_PLACEMENT_ID";


            public static string UnityAds
            {
                get
                {
                    if (AdsSdkController.isMT)
                    {
                        return "UNITY_ADS_GAME_ID_MT";
                    }
                    return "UNITY_ADS_GAME_ID";
                }
            }

            /// <summary>
            /// Both branches return the same zone name, so the flag has no effect on this value.
            /// </summary>
            public static string UnityAdsZoneId
            {
                get
                {
                    if (AdsSdkController.isMT)
                    {
                        return "defaultVideoAndPictureZone";
                    }
                    return "defaultVideoAndPictureZone";
                }
            }


            /// <summary>
            /// This property returns string.Empty on every read and does not depend on the flag.
            /// </summary>
            public static string UnityAdsBanner
            {
                get
                {
                    return string.Empty;
                }
            }
        }

        public static class Stats
        {
            public const string ME_STATS_URL = "http://stats.example/rs1/statistics.php";
        }
    }
}
