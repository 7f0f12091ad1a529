/*
 * Receives deeplink strings and keeps only those whose query part equals "pcode", saving each one
 * through a DeeplinkDao. Parse splits a link into scheme, query and key=value parameters,
 * returning null for empty links or links without the expected scheme prefix. The object survives
 * scene loads, so links can be handled at any point after its Awake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Data.Dao;

namespace Selririx.Moefan.Controllers.Common
{
	public class UnityDeeplinks : SelririxMonoBehaviour
	{
		private DeeplinkDao deeplinkDao;

		protected void Awake()
		{
			Debug.Log ("---- UnityDeeplinks Awake");
			// Keeps this object across scene loads so the same handler and DAO stay available.
			UnityEngine.Object.DontDestroyOnLoad (this.gameObject);

			this.deeplinkDao = new DeeplinkDao ();
		}
		public void OnDeeplink(string deeplink)
		{
			Debug.Log ("---- UnityDeeplinks OnDeeplink " + deeplink + " f: " + Time.frameCount);

			Models.Entities.Deeplink entity = this.Parse (deeplink);
			if (entity == null) {
				return;
			}

			// Links that do not parse or whose query is not exactly "pcode" are dropped without
			// saving.
			if (entity.query == null || entity.query != "pcode") {
				return;
			}

			Debug.Log ("---- UnityDeeplinks OnDeeplink save pcode" + deeplink);

			List<Models.Entities.Deeplink> entities = new List<Models.Entities.Deeplink> ();
			entities.Add (entity);
			this.deeplinkDao.Save (entities);
		}

		protected Deeplink Parse(string deeplink)
		{
			if (deeplink == null || deeplink == string.Empty) {
				return null;
			}
			
			if (!deeplink.StartsWith("moefan://")) {
				return null;
			}

			string[] deeplinks = deeplink.Split(new string[] {"://"}, System.StringSplitOptions.RemoveEmptyEntries);
			if (deeplinks.Length  == 0) {
				return null;
			}

			Deeplink entity = new Deeplink ();
			entity.absolute = deeplink;
			entity.scheme = deeplinks[0];
			// A link with nothing after "://" returns with only scheme and absolute set.
			if (deeplinks.Length < 2) {
				return entity;
			}

			string[] queries = deeplinks[1].Split(new string[] {"?"}, System.StringSplitOptions.RemoveEmptyEntries);
			if (queries.Length  == 0) {
				return entity;
			}

			entity.query = queries[0];
			if (queries.Length < 2) {
				return entity;
			}

			List<Deeplink.Parameter> parameters = new List<Deeplink.Parameter> ();

			string[] parametersBranchUp = queries [1].Split (new string[]{ "&" }, System.StringSplitOptions.RemoveEmptyEntries);
			foreach (string parametersBranchDown in parametersBranchUp) {
				string[] parameter = parametersBranchDown.Split(new string[]{"="}, System.StringSplitOptions.RemoveEmptyEntries);
				// Pairs that do not split into exactly two non-empty pieces, such as "a=" or
				// "a=b=c", are skipped.
				if (parameter.Length == 2) {
					Deeplink.Parameter param = new Deeplink.Parameter(parameter[0], parameter[1]);
					parameters.Add(param);
				}
			}

			entity.parameters = parameters;

			return entity;
		}
	}
}
