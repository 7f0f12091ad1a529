/*
 * Holds the display data of the current skill's monster: portrait, element icon, and skill
 * indicator lamp sprites and colors, set once by the constructor and read-only from outside.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerSkillCurrentMonster
{
	public Sprite MugShot { get; private set; }
	public Sprite ElementIcon { get; private set; }

	public List<Sprite> SkillIndicatorLampSprites { get; private set; }
	public List<Color> SkillIndicatorLampColors { get; private set; }

	public PlayerSkillCurrentMonster(Sprite mugShot, Sprite elementIcon, List<Sprite> skillIndicatorLampSprites, List<Color> skillIndicatorLampColors)
	{
		this.MugShot = mugShot;
		this.ElementIcon = elementIcon;
		this.SkillIndicatorLampSprites = skillIndicatorLampSprites;
		this.SkillIndicatorLampColors = skillIndicatorLampColors;
	}
}
