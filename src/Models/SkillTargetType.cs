// Rewritten from its callers: how a skill's attack element meets an enemy's element (target marker).
namespace Selririx.Moefan.Models
{
    /// <summary>
    /// Good: the element is enhanced against the enemy, Bad: weakened, Even: neither, NA: the
    /// element does not count for the skill.
    /// </summary>
    public enum SkillTargetType
    {
        NA,
        Good,
        Bad,
        Even,
    }
}
