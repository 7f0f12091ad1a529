/*
 * A bonus gained from a date, stored with its kind as text, a text value and an optional monster.
 * GetKind converts the kind by exact, case-sensitive match and throws InvalidEnumArgumentException
 * naming unknown text. IsSKillOpen and the UserMonster option build on that conversion and on a
 * null test.
 */
using Selririx.Moefan.Utils;
using System.ComponentModel;

namespace Selririx.Moefan.Models.Entities
{
    public class GotBonus : BaseEntity
    {
        public enum Kind
        {
            Skill2Open,
            Skill3Open,
            Skill4Open,
            Stone,
            SkillHeart
        }

        public string kind;

        public string value;

        public GotUserMonster userMonster;

        /// <summary>
        /// Wraps userMonster so a null field reads as None instead of a null reference.
        /// </summary>
        public Option<GotUserMonster> UserMonster
        {
            get
            {
                if (userMonster == null)
                {
                    return new None<GotUserMonster>();
                }
                return new Some<GotUserMonster>(userMonster);
            }
        }

        /// <summary>
        /// True only for the three skill-open kinds; Stone and SkillHeart give false, and unknown
        /// kind text throws from GetKind before any case is reached.
        /// </summary>
        public bool IsSKillOpen()
        {
            switch (GetKind())
            {
                case global::Selririx.Moefan.Models.Entities.GotBonus.Kind.Skill2Open:
                    return true;
                case global::Selririx.Moefan.Models.Entities.GotBonus.Kind.Skill3Open:
                    return true;
                case global::Selririx.Moefan.Models.Entities.GotBonus.Kind.Skill4Open:
                    return true;
                default:
                    return false;
            }
        }

        public global::Selririx.Moefan.Models.Entities.GotBonus.Kind GetKind()
        {
            return GetKind(kind);
        }

        /// <summary>
        /// Exact match on each Kind name; null or text differing only in letter case falls through
        /// to the exception.
        /// </summary>
        public static global::Selririx.Moefan.Models.Entities.GotBonus.Kind GetKind(string name)
        {
            switch (name)
            {
                case "Skill2Open":
                    return global::Selririx.Moefan.Models.Entities.GotBonus.Kind.Skill2Open;
                case "Skill3Open":
                    return global::Selririx.Moefan.Models.Entities.GotBonus.Kind.Skill3Open;
                case "Skill4Open":
                    return global::Selririx.Moefan.Models.Entities.GotBonus.Kind.Skill4Open;
                case "Stone":
                    return global::Selririx.Moefan.Models.Entities.GotBonus.Kind.Stone;
                case "SkillHeart":
                    return global::Selririx.Moefan.Models.Entities.GotBonus.Kind.SkillHeart;
            }
            throw new InvalidEnumArgumentException(name);
        }
    }
}
