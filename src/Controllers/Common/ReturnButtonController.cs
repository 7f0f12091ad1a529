/*
 * Sends the player back to the home scene by asking the SceneManager singleton to load it.
 */
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Controllers.Common
{
    public class ReturnButtonController : SelririxMonoBehaviour
    {
        public void ReturnHomeScene(){
            SceneManager.Instance.Load (SceneNames.Home);
        }
    }
}
