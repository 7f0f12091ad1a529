/*
 * Banner keeps its schedule, category and action as strings and its messages and action payload as
 * JSON, converting them on demand. IsOpened requires both the open/close window and the weekday
 * list. GetMessages and GetActionValue deserialize with JsonReader on each call. The category, the
 * action and the ActionValue name are parsed into enums through Enum ParseOption, with an
 * InvalidEnumArgumentException naming the text handed to GetOrException for the no-value case.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using JsonFx.Json;

namespace Selririx.Moefan.Models.Entities
{
    public class Banner : BaseEntity
    {
        public enum Category
        {
            Gacha,
            Home,
            Quest,
            GachaWide
        }

        public enum Action
        {
            Scene,
            WebView,
            OfferWall
        }

        /// <summary>
        /// JSON payload of a banner action: a name read as Name, plus an id and a url.
        /// </summary>
        public class ActionValue
        {
            public enum Name
            {
                MainArea,
                SpecialArea,
                Quest,
                Date,
                Gacha,
                EnhancementMonster,
                EvolutionMonster,
                MonsterList,
                Friend,
                SerialCode,
                Notice,
                CastleQuestTop,
                Browser,
            }

            public string name;

            public long id;

            public string url;

            public ActionValue.Name GetName()
            {
                return GetName(name);
            }

            private ActionValue.Name GetName(string name)
            {
                return Enum<ActionValue.Name>.ParseOption(name, true).GetOrException(new InvalidEnumArgumentException(name));
            }
        }

        public long id;

        public string name;

        public long priority;

        public string category;

        /// <summary>
        /// JSON array of BannerMessage; null or empty text means no messages.
        /// </summary>
        public string messages;

        public string action;

        /// <summary>
        /// JSON object for ActionValue, deserialized anew by every GetActionValue call.
        /// </summary>
        public string actionValue;

        /// <summary>
        /// Null switches the weekday check in IsOpened off.
        /// </summary>
        public string daysOfWeek;

        public string openTime;

        public string closeTime;

        public string hash;

        /// <summary>
        /// Same comma split and trim as Area.DaysOfWeek, producing a new list on each read.
        /// </summary>
        public List<DayOfWeek> DaysOfWeek
        {
            get
            {
                if (daysOfWeek == null)
                {
                    return new List<DayOfWeek>();
                }
                List<DayOfWeek> list = new List<DayOfWeek>();
                string[] array = daysOfWeek.Split(new char[] { ',' });
                string[] array2 = array;
                foreach (string day in array2)
                {
                    list.Add(DateUtil.GetDayOfWeek(day.Trim()));
                }
                return list;
            }
        }

        public DateTime OpenTime
        {
            get
            {
                return Parse(openTime);
            }
        }

        public DateTime CloseTime
        {
            get
            {
                return Parse(closeTime);
            }
        }

        /// <summary>
        /// Unlike Area.IsOpened, this checks weekdays and has no range list; the window still
        /// excludes CloseTime itself.
        /// </summary>
        public bool IsOpened(DateTime time)
        {
            if (OpenTime <= time && time < CloseTime && IsInDaysOfWeek(time))
            {
                return true;
            }
            return false;
        }

        private bool IsInDaysOfWeek(DateTime time)
        {
            if (daysOfWeek == null)
            {
                return true;
            }
            return DateUtil.IsInDaysOfWeek(DaysOfWeek, time);
        }

        /// <summary>
        /// Returns None for null or empty text and otherwise a new list filled from the
        /// deserialized array, so changing it leaves the stored JSON untouched.
        /// </summary>
        public Option<List<BannerMessage>> GetMessages()
        {
            if (messages.IsNullOrEmpty())
            {
                return new None<List<BannerMessage>>();
            }
            BannerMessage[] source = JsonReader.Deserialize<BannerMessage[]>(messages);
            List<BannerMessage> list = new List<BannerMessage>();
            list.AddRange(source);
            return new Some<List<BannerMessage>>(list);
        }

        public global::Selririx.Moefan.Models.Entities.Banner.Category GetCategory()
        {
            return GetCategory(category);
        }

        public global::Selririx.Moefan.Models.Entities.Banner.Action GetAction()
        {
            return GetAction(action);
        }

        public global::Selririx.Moefan.Models.Entities.Banner.ActionValue GetActionValue()
        {
            return JsonReader.Deserialize<global::Selririx.Moefan.Models.Entities.Banner.ActionValue>(actionValue);
        }

        public static global::Selririx.Moefan.Models.Entities.Banner.Category GetCategory(string category)
        {
            return Enum<global::Selririx.Moefan.Models.Entities.Banner.Category>.ParseOption(category, true).GetOrException(new InvalidEnumArgumentException(category));
        }

        public static global::Selririx.Moefan.Models.Entities.Banner.Action GetAction(string action)
        {
            return Enum<global::Selririx.Moefan.Models.Entities.Banner.Action>.ParseOption(action, true).GetOrException(new InvalidEnumArgumentException(action));
        }
    }
}
