/*
 * Shows a chain count as plain text; Initialize writes the number unformatted.
 */
namespace Selririx.Moefan.Controllers.Battle
{
    using Selririx.Framework;
    using UnityEngine.UI;
    using UnityEngine;

    public class ChainCountEffectController : SelririxMonoBehaviour
    {
        public Text countValue;
        
        public void Initialize(int count)
        {
            countValue.text = count.ToString();
        }
    }
}
