/*
 * Serializable table types that map SubCommand keys to GameObjects.
 */
using UnityEngine;

namespace Selririx.Moefan.Controllers.Common.GlobalMenu {
	[System.Serializable]
	public class SubCommandTable : TableBase<SubCommand,GameObject,SubCommandPair> {}

	[System.Serializable]
	public class SubCommandPair : KeyAndValue<SubCommand,GameObject> {
		/// <summary>
		/// Hands key and value to the base pair.
		/// </summary>
		public SubCommandPair(SubCommand key, GameObject value) : base (key, value) {}
	}
}
