/*
 * Keeps a monster's last-dated time as a string and exposes it as an Option<DateTime>, which is
 * None when the string is null or empty.
 */
using System;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Entities
{
	public class UserMonsterLocalInfo
	{
		public long userMonsterId;
		public string lastDatedTime;
		
		public Option<DateTime> LastDatedTime
		{
			get
			{
				if (lastDatedTime.IsNullOrEmpty())
				{
					return new None<DateTime>();
				}
				else
				{
					return new Some<DateTime>(DateTime.Parse(lastDatedTime));
				}
			}
		}
	}
}
