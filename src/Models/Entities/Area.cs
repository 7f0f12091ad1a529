/*
 * Area turns a raw area record into typed answers on demand: the times, the comma-separated
 * weekday text, the optional key, the open ranges and the quest-point overrides are reparsed or
 * wrapped on every read. IsOpened combines the BaseEntity time window with openRanges. IsLocked
 * layers the key and weekday tests on top of IsOpened. The quest-point helpers pick the lowest
 * override rate that is open and allowed for a user level, then apply it to a point value, falling
 * back to the value unchanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UniLinq;

namespace Selririx.Moefan.Models.Entities
{
    public class Area : BaseEntity
    {
        public enum Category
        {
            Normal,
            Special,
            Castle
        }

        public long id;

        public string name;

        /// <summary>
        /// Matched exactly against the Category names by GetCategory(string); any other text
        /// throws.
        /// </summary>
        public string category;

        public string description;

        public string timeline;

        public string voiceId;

        public int displayOrder;

        /// <summary>
        /// Null means no key is required; NeedsAreaKey and the AreaKey option both test only for
        /// null.
        /// </summary>
        public AreaKey areaKey;

        /// <summary>
        /// Null means no range restriction, while an empty list makes IsInOpenRanges false for
        /// every time.
        /// </summary>
        public List<OpenRange> openRanges;

        /// <summary>
        /// Comma-separated weekday text parsed by the DaysOfWeek property; null switches the
        /// weekday check off.
        /// </summary>
        public string daysOfWeek;

        public long backgroundImageId;

        /// <summary>
        /// Must follow BaseEntity.DateFormat, or the OpenTime getter throws from ParseExact;
        /// closeTime follows the same rule.
        /// </summary>
        public string openTime;

        public string closeTime;

        public List<AreaTeamCapacity> capacities;

        public QuestInrushCondition questInrushCondition;

        /// <summary>
        /// Null is read as no overrides through the QuestPointOverrides property.
        /// </summary>
        public List<QuestPointOverrides> questPointOverrides;

        /// <summary>
        /// Builds a fresh list on each read by splitting on commas and trimming each piece, so "a,
        /// b" gives lookups of "a" and "b"; an empty string is not null and still yields one empty
        /// piece.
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

        /// <summary>
        /// Reparsed on every read, so a null or badly formatted openTime throws here and in
        /// IsOpened.
        /// </summary>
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

        public bool NeedsAreaKey()
        {
            if (areaKey == null)
            {
                return false;
            }
            return true;
        }

        public Option<AreaKey> AreaKey
        {
            get
            {
                if (areaKey == null)
                {
                    return new None<AreaKey>();
                }
                return new Some<AreaKey>(areaKey);
            }
        }

        public Option<QuestInrushCondition> QuestInrushCondition
        {
            get
            {
                if (questInrushCondition == null)
                {
                    return new None<QuestInrushCondition>();
                }
                return new Some<QuestInrushCondition>(questInrushCondition);
            }
        }

        /// <summary>
        /// Returns the stored list itself when set, so changes to it affect this entity; on null a
        /// new empty list is returned and additions to it are lost.
        /// </summary>
        public List<QuestPointOverrides> QuestPointOverrides
        {
            get
            {
                if (questPointOverrides == null)
                {
                    return new List<QuestPointOverrides>();
                }
                return questPointOverrides;
            }
        }

        /// <summary>
        /// Null daysOfWeek lets every day pass; otherwise the parsed list is checked by DateUtil.
        /// </summary>
        public bool IsInDaysOfWeek(DateTime time)
        {
            if (daysOfWeek == null)
            {
                return true;
            }
            return DateUtil.IsInDaysOfWeek(DaysOfWeek, time);
        }

        /// <summary>
        /// Null openRanges passes every time, but an empty list fails every time because no range
        /// can match.
        /// </summary>
        private bool IsInOpenRanges(DateTime time)
        {
            if (openRanges == null)
            {
                return true;
            }
            foreach (OpenRange rng in openRanges)
            {
                if (rng.IsInRange(time))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gives the first range in list order that contains time, or None when none does or
        /// openRanges is null.
        /// </summary>
        public Option<OpenRange> CurrentOpenRange(DateTime time)
        {
            if (openRanges == null)
            {
                return new None<OpenRange>();
            }
            foreach (OpenRange rng in openRanges)
            {
                if (rng.IsInRange(time))
                {
                    return new Some<OpenRange>(rng);
                }
            }
            return new None<OpenRange>();
        }

        /// <summary>
        /// The window is half-open: an area closing at 18:00:00 is already closed at 18:00:00;
        /// weekdays are not consulted here.
        /// </summary>
        public bool IsOpened(DateTime time)
        {
            if (OpenTime <= time && time < CloseTime && IsInOpenRanges(time))
            {
                return true;
            }
            return false;
        }

        public global::Selririx.Moefan.Models.Entities.Area.Category GetCategory()
        {
            return GetCategory(category);
        }

        /// <summary>
        /// Case-sensitive exact match; null or unknown text falls through to an
        /// InvalidEnumArgumentException without a message.
        /// </summary>
        public static global::Selririx.Moefan.Models.Entities.Area.Category GetCategory(string name)
        {
            switch (name)
            {
                case "Normal":
                    return global::Selririx.Moefan.Models.Entities.Area.Category.Normal;
                case "Special":
                    return global::Selririx.Moefan.Models.Entities.Area.Category.Special;
                case "Castle":
                    return global::Selririx.Moefan.Models.Entities.Area.Category.Castle;
            }
            throw new InvalidEnumArgumentException();
        }

        /// <summary>
        /// The first entry whose level equals the argument wins; with entries only for levels 1 and
        /// 2, asking for level 3 throws.
        /// </summary>
        public int GetCapacity(int level)
        {
            foreach (AreaTeamCapacity team_capacity in capacities)
            {
                if (team_capacity.level == level)
                {
                    return team_capacity.capacity;
                }
            }
            throw new InvalidOperationException("There is no value to match the level.");
        }

        /// <summary>
        /// Locked only when a key is required, the area is open at now, and either no weekdays are
        /// listed or now falls outside them.
        /// </summary>
        public bool IsLocked(DateTime now)
        {
            return NeedsAreaKey() && IsOpened(now) && (!DaysOfWeek.NonEmpty() || !IsInDaysOfWeek(now));
        }

        public bool HasOverriddenQuestPointRate(int userLevel, DateTime now)
        {
            return FindOverriddenQuestPointRate(userLevel, now).IsDefined();
        }

        /// <summary>
        /// Keeps overrides open at now whose maxUserLevel is at least userLevel and wraps the
        /// smallest questPointRate; qualifying rates 50 and 80 give Rate(50), and no qualifying
        /// override gives None.
        /// </summary>
        public Option<Rate> FindOverriddenQuestPointRate(int userLevel, DateTime now)
        {
            List<QuestPointOverrides> list = (from o in QuestPointOverrides.Filter((QuestPointOverrides o) => o.IsOpened(now))
                                              where o.maxUserLevel >= userLevel
                                              select o).ToList();
            if (list.NonEmpty())
            {
                Rate val = new Rate(list.Min((QuestPointOverrides o) => o.questPointRate));
                return new Some<Rate>(val);
            }
            return new None<Rate>();
        }

        /// <summary>
        /// Converts through convertWithFloor when an override applies; otherwise returns questPoint
        /// unchanged.
        /// </summary>
        public int GetOverriddenQuestPoint(int userLevel, int questPoint, DateTime now)
        {
            return FindOverriddenQuestPointRate(userLevel, now).Map((Rate rate) => rate.convertWithFloor(questPoint)).GetOrElse(questPoint);
        }
    }
}
