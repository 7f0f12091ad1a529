/*
 * Groups rectangles behind accessors that return the stored references without copying. mbp is an
 * Option, so that rectangle may be absent.
 */
using Selririx.Moefan.Utils;
using UnityEngine;

namespace Selririx.Moefan.Models
{
	public class MonsterPosition
	{
		public MonsterPositionRect l;
		
		public MonsterPositionRect s;
		
		public MonsterPositionRect br;
		
		public global::Selririx.Moefan.Utils.Option<global::Selririx.Moefan.Models.MonsterPositionRect> mbp;
		
		public MonsterPosition()
		{
		}
		
		public MonsterPositionRect Large()
		{
			return this.l;
		}
		
		public MonsterPositionRect Short()
		{
			return this.s;
		}
		
		public MonsterPositionRect BattleResult()
		{
			return this.br;
		}
		
		public Option<MonsterPositionRect> BattlePoseOption()
		{
			return this.mbp;
		}
	}
	
	public class MonsterPositionRect
	{
		public int w;
		
		public int h;
		
		public int x;
		
		public int y;
		
		public MonsterPositionRect()
		{
		}
		
		/// <summary>
		/// Returns x and y unchanged as a Vector2; no offset by w or h is applied.
		/// </summary>
		public Vector2 MiddleCenter()
		{
			return new Vector2((float)this.x, (float)this.y);
		}
		
		public Vector2 Size()
		{
			return new Vector2((float)this.w, (float)this.h);
		}
	}
}
