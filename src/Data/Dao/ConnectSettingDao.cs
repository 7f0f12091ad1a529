using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using System;
using UnityEngine;

namespace Selririx.Moefan.Data.Dao
{
	public class ConnectSetting
	{
		public string connectType;
		public ConnectSetting(){}
	}

	public class ConnectSettingDao : DaoBase<ConnectSetting>
	{
		public ConnectSettingDao()
			:base("ConnectSetting.dat"){}

		public void SaveByConnectType(ConnectType connectType)
		{
			var setting = new ConnectSetting ();
			// The enum is stored as its name string, so Get has to parse it back.
			setting.connectType = connectType.ToString ();
			Save (setting);
		}

		public ConnectType Get()
		{
			var setting = Load ();
			if (setting.IsDefined ())
				return Enum<ConnectType>.Parse (setting.Get ().connectType, true);
			// When nothing is stored, the setting defaults to Release.
			return ConnectType.Release;
		}

	}
}
