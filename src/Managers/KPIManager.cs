/*
 * Forwards gameplay analytics to two SDKs. Partytrack receives the startup call, custom-parameter
 * events, payments and the tutorial-finish event. Tapjoy receives purchases, the user id and
 * level, and named custom events. Initialize must run before the send methods because it starts
 * Partytrack with the class's app id and key. Custom tracking goes from SetCustomTrack to
 * SendCustomTrackEvent and then to GetCustomTrackSetting, which maps a TrackTarget to a category
 * and name pair; a target with no mapping is dropped without any log.
 */
namespace Selririx.Moefan.Managers
{
    using Selririx.Framework;
    using UnityEngine;
    using Selririx.Moefan.Utils.Extensions;
    using System;
    using TapjoyUnity;
    using UniRx = System;

    public class KPIManager : ApplicationSelririxMonoBehaviour<KPIManager>
    {
        public static readonly int PARTY_TRACK_APP_ID = 0;
        public static readonly string PARTY_TRACK_APP_KEY = "YOUR_PARTY_TRACK_APP_KEY";

        /// <summary>
        /// Turns Tapjoy debug output off and starts Partytrack with the two static constants; call
        /// it once before any Send method.
        /// </summary>
        public void Initialize()
        {
            Tapjoy.SetDebugEnabled(false);
            Partytrack.start(PARTY_TRACK_APP_ID, PARTY_TRACK_APP_KEY);
        }

        /// <summary>
        /// The order matters: the client-id configuration and the one custom parameter are set on
        /// Partytrack before sendEvent fires the given event id.
        /// </summary>
        public void SendCroProLink(string userId, string parameterName, string parameterValue, int eventId)
        {
            Partytrack.setConfigure(Partytrack.ClientID, "{0}".Formats(userId));
            Partytrack.setCustomEventParameter(parameterName, parameterValue);
            Partytrack.sendEvent(eventId);
        }

        /// <summary>
        /// Reports one purchase to both SDKs with the same key, currency and price; the Partytrack
        /// quantity is fixed at 1, and Tapjoy gets null as its last argument.
        /// </summary>
        public void SendPaymentAction(string key, string currency, double price)
        {
            Partytrack.sendPayment(key, 1, currency, price);
            Tapjoy.TrackPurchase(key, currency, price, null);
        }

        public void SendTutorialFinishEventTracking()
        {
            int eventID = 66793;
            Partytrack.sendEvent(eventID);
        }

        /// <summary>
        /// Every public custom-track call ends here. A null pair from GetCustomTrackSetting means
        /// nothing is logged or sent. Otherwise the target and value go to the Unity console, then
        /// category, name and value go to Tapjoy with 0 as the final numeric argument. The value
        /// may be null because of SetCustomTrack's default.
        /// </summary>
        private void SendCustomTrackEvent(TrackTarget trackTarget, string value)
        {
            UniRx.Tuple<string, string> customTrackSetting = this.GetCustomTrackSetting(trackTarget);
            if (customTrackSetting != null)
            {
                string[] textArray1 = new string[] { "!!!!!!!!!!SendCustomTrackEvent ::: ", trackTarget.ToString(), ", ", value };
                Debug.Log(string.Concat(textArray1), null);
                Tapjoy.TrackEvent(customTrackSetting.Item1, customTrackSetting.Item2, value, null, 0L);
            }
        }

        /// <summary>
        /// Builds a new tuple on each call. All thirteen TrackTarget members have a case, so the
        /// null default is reached only by an integer cast to the enum outside its defined range.
        /// </summary>
        private UniRx.Tuple<string, string> GetCustomTrackSetting(TrackTarget trackTarget)
        {
            switch (trackTarget)
            {
                case TrackTarget.QuestStart:
                    return new UniRx.Tuple<string, string>("クエスト", "クエスト実行");
                case TrackTarget.QuestWin:
                    return new UniRx.Tuple<string, string>("クエスト", "クエスト勝利");
                case TrackTarget.QuestLose:
                    return new UniRx.Tuple<string, string>("クエスト", "クエスト敗北");
                case TrackTarget.GachaDrew:
                    return new UniRx.Tuple<string, string>("ガチャ", "ガチャ実行");
                case TrackTarget.EnhancementMonster:
                    return new UniRx.Tuple<string, string>("モンスター", "強化実行");
                case TrackTarget.EvolutionMonster:
                    return new UniRx.Tuple<string, string>("モンスター", "進化実行");
                case TrackTarget.DateStart:
                    return new UniRx.Tuple<string, string>("デート", "デート実行");
                case TrackTarget.DateLevelUp1to2:
                    return new UniRx.Tuple<string, string>("デート", "デート親愛度アップ1-2");
                case TrackTarget.DateLevelUp2to3:
                    return new UniRx.Tuple<string, string>("デート", "デート親愛度アップ2-3");
                case TrackTarget.DateLevelUp3to4:
                    return new UniRx.Tuple<string, string>("デート", "デート親愛度アップ3-4");
                case TrackTarget.DateLevelUp4to5:
                    return new UniRx.Tuple<string, string>("デート", "デート親愛度アップ4-5");
                case TrackTarget.Tutorial:
                    return new UniRx.Tuple<string, string>("チュートリアル", "進行度");
                case TrackTarget.SkipTutorial:
                    return new UniRx.Tuple<string, string>("チュートリアル", "スキップ実行");
                default:
                    return null;
            }
        }

        /// <summary>
        /// Converts the number to its decimal text, e.g. 5 becomes "5", then uses the string
        /// overload.
        /// </summary>
        public void SetCustomTrack(TrackTarget trackTarget, long value)
        {
            this.SetCustomTrack(trackTarget, value.ToString());
        }

        /// <summary>
        /// With no value given, null is passed on to Tapjoy as the event value.
        /// </summary>
        public void SetCustomTrack(TrackTarget trackTarget, string value = null)
        {
            this.SendCustomTrackEvent(trackTarget, value);
        }

        /// <summary>
        /// Formats the id as plain decimal text, e.g. 42 becomes "42", because Tapjoy takes the
        /// user id as a string.
        /// </summary>
        public void SetUserId(long userId)
        {
            string str = string.Format("{0}", userId);
            Tapjoy.SetUserID(str);
        }

        public void SetUserLevel(int level)
        {
            Tapjoy.SetUserLevel(level);
        }

        /// <summary>
        /// Members take the implicit values 0 to 12. A new member needs a matching case in
        /// GetCustomTrackSetting, or its events are silently skipped.
        /// </summary>
        public enum TrackTarget
        {
            QuestStart,
            QuestWin,
            QuestLose,
            GachaDrew,
            EnhancementMonster,
            EvolutionMonster,
            DateStart,
            DateLevelUp1to2,
            DateLevelUp2to3,
            DateLevelUp3to4,
            DateLevelUp4to5,
            Tutorial,
            SkipTutorial
        }
    }
}
