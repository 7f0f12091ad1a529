/*
 * Empty component with no behaviour beyond SelririxMonoBehaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.Battle
{
	public class PlayerStatusPanelLevelBarController : SelririxMonoBehaviour
	{
	}
}
