/*
 * A Unity component with empty Awake, Start and Update methods and no other members. Unlike the
 * other classes here, it does not implement AbilityCommand, and Create never returns it.
 */
using Selririx.Framework;
using UnityEngine;

using Status = Selririx.Moefan.Models.Battle.Status;
using Utils = Selririx.Moefan.Utils;

using DateTime = System.DateTime;
using GameObject = UnityEngine.GameObject;

namespace Selririx.Moefan.Models.Battle.Ability
{
	/// <summary>
	/// デバフ用アビリティ
	/// 状態異常
	/// </summary>
	public class DebuffAbilityCommand : SelririxMonoBehaviour
	{
		//==================================================
		// Constructors

		public DebuffAbilityCommand()
		{
		}

		//==================================================

		void Awake()
		{
		}

		void Start()
		{
		}

		void Update()
		{
		}
	}

}
