/*
 * Holds the app's fixed settings as static read-only values: display caps, nickname bounds, battle
 * tuning numbers and Rate values, and server hosts. The Auth, Api and Payment properties build a
 * fresh GlobalSettingService on each read. That service parses the host into a Uri and builds
 * request URIs from it.
 */
using System;

using UnityEngine;
using Selririx.Moefan.Utils;
namespace Selririx.Moefan.Managers
{
	public class GlobalSetting
	{
		public static readonly string ApplicationVersion = "4.3.0";
		public static readonly int BundleVersionCode = 49;
		public static readonly string SupportMailAdress = "support@app.example";
		
		public static readonly string ClientId = "YOUR_CLIENT_ID";
		public static readonly string ClientSecret = "YOUR_CLIENT_SECRET";
		public static readonly string GooglePlayLicenseKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
		
		public static readonly string StoreURL = "market://details?id=com.example.app";
		public static readonly string OfficialSiteURL = "http://www.game.example/";

		public static readonly int NickNameMinLength = 2;
		public static readonly int NickNameMaxLength = 10;

		// 表記上のお気に入りMAX
		public static readonly int DatePointMax = 3;

		/// <summary>
		/// DisplayablePresentMax and DisplayableReceivePetitionMax are the caps applied by the two
		/// clamping methods below.
		/// </summary>
		public static readonly long DisplayableGoldMax = 99999999;
		public static readonly long DisplayableStaminaMax = 999;
		public static readonly long DisplayableCurrencyItemCountMax = 99999999;
		public static readonly long DisplayablePresentMax = 100;
		public static readonly long DisplayableReceivePetitionMax = 99;

		public static readonly long TutorialAreaId = 100001;

		public static readonly int EncKey = 56168580;

		public static readonly int LifePointPlusPerOne = 10;
		public static readonly int AttackPowerPlusPerOne = 3;
		public static readonly int CurePowerPerOne = 3;
		public static readonly int SpeedPlusPerOne = 1;
		public static readonly int ActiveGaugeMaxLength = 720;
		public static readonly float ActiveGaugePenartyTimeSec = 0.8f;

		// 連携パートナー必要時間
		public static readonly int ChainSkillTimeLimitSec = 3;

		// 属性ボーナス 確率計算(攻撃側)で使用
		public static readonly Rate BattleElementEnhanced = Rate.toRate( 50 );
		// 弱体化 確率計算(被攻撃側)で使用
		public static readonly Rate BattleElementWeaken = Rate.toRate( -34 );

		// クリティカル
		public static readonly Rate BattleCriticalRate = Rate.toRate( 20 );// 基本値
		public static readonly Rate BattleCriticalEnhanced = Rate.toRate( 20 ); // 確率計算時にかかる

		// 料理レアリティ上限
		public static readonly int FoodMaxRarity = 4;

		/// <summary>
		/// Each read creates a new service, which logs its host. When the GAME_SERVER environment
		/// variable is set, Auth, Api and Payment all use that one host instead of their own
		/// defaults.
		/// </summary>
		public static GlobalSettingService Auth {
			get {
				return new GlobalSettingService( Environment.GetEnvironmentVariable( "GAME_SERVER" ) ?? "https://auth.game.example" );
			}
		}

		public static GlobalSettingService Api {
			get {
				return new GlobalSettingService( Environment.GetEnvironmentVariable( "GAME_SERVER" ) ?? "https://api.game.example" );
			}
		}

		public static GlobalSettingService Payment {
			get {
				return new GlobalSettingService( Environment.GetEnvironmentVariable( "GAME_SERVER" ) ?? "https://payment.game.example" );
			}
		}

		/// <summary>
		/// 画面表記上の取得可能なプレゼント数
		/// </summary>
		/// <returns>The presentable present count.</returns>
		/// <param name="count">Count.</param>
		public static long DisplayablePresentCount( long count )
		{
			// Clamps only from above: 150 gives 100, 42 gives 42, and a negative count passes
			// through unchanged.
			return Math.Min( DisplayablePresentMax, count );
		}

		/// <summary>
		/// 画面表記上の承認許可待ち数
		/// </summary>
		/// <returns>The displayable receive petition count.</returns>
		/// <param name="count">Count.</param>
		public static long DisplayableReceivePetitionCount( long count ) 
		{
			// Same clamp with a cap of 99: 120 gives 99 and 5 gives 5.
			return Math.Min( DisplayableReceivePetitionMax, count );
		}

	}

	public class GlobalSettingService 
	{
		public GlobalSettingService( string h ) 
		{
			Debug.Log (":::::::::::::::::connectHost ----> " + h);
			// new Uri throws on a string that is not a valid absolute URI, so a bad GAME_SERVER
			// value surfaces when a host property is read.
			Host = new Uri( h );
		}
			
		public Uri Host { get; private set; }

		/// <summary>
		/// Setting Path replaces whatever path Host had rather than appending to it, while the
		/// scheme, host and port are kept.
		/// </summary>
		public Uri HostWithPath( string path ) {
			var builder = new UriBuilder( Host );
			builder.Path = path;
			return builder.Uri;
		}
	}
}
