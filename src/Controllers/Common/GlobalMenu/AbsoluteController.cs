using UnityEngine;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.Common.GlobalMenu {
	public class AbsoluteController : SelririxMonoBehaviour {

		#region MonoBehaviour method
		private void Awake() {

		}

		// Use this for initialization
		private void Start () {
        }
	
		// Update is called once per frame
		private void Update () {
	
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Activates or deactivates the whole GameObject; while it is inactive, its Update does not
		/// run.
		/// </summary>
		public void SetDisplay(bool display) {
			base.gameObject.SetActive(display);
		}

		#endregion
	}
}
