/*
 * Names a downloadable file by kind and hash; kind is stored as text matching a Kind name.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class DownloadResource
    {
        public enum Kind
        {
            Monster,
            NPC,
            AreaBackground,
            SkillIcon,
            QuestScenario,
            SystemSound,
            CurrencyItem,
            SystemImage,
            FoodIcon,
            FoodAbilityIcon,
            MealWord,
            SystemBackground,
        }

        public string kind;
        public string file;
        public string hash;

        /// <summary>
        /// Picks Kind.NPC when isNPC is true and Kind.Monster otherwise.
        /// </summary>
        public static Kind GetMonsterKind(bool isNPC)
        {
            Kind k = Kind.Monster;
            if (isNPC)
            {
                k = Kind.NPC;
            }
            return k;
        }
    }
}
