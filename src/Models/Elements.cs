using System;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models
{
    /// <summary>
    /// Element lookup, display order, display names and the strength and weakness cycle.
    /// </summary>
    public class Elements
    {
        public Elements()
        {
        }

        public static Element GetElement(string name)
        {
            Option<Element> result = Enum<Element>.ParseOption(name, true);

            if (result.IsDefined())
            {
                return result.Get();
            }
            throw new System.ComponentModel.InvalidEnumArgumentException(name);
        }

        /// <summary>
        /// Gets the sort number.
        /// </summary>
        /// <returns>The sort number.</returns>
        /// <param name="element">Element.</param>
        public static int GetSortNum(Element element)
        {
            // All has no sort number and throws here, although it has a display name.
            switch (element)
            {
                case Element.Fire:
                    return 1;
                case Element.Water:
                    return 2;
                case Element.Air:
                    return 3;
                case Element.Earth:
                    return 4;
                default:
                    throw new System.ComponentModel.InvalidEnumArgumentException();
            }
        }

        /// <summary>
        /// Gets the name of the view.
        /// </summary>
        /// <returns>画面表示用のName</returns>
        /// <param name="element">Element.</param>
        public static string GetViewName(Element element)
        {
            switch (element)
            {
                case Element.Fire:
                    return "火";
                case Element.Water:
                    return "水";
                case Element.Air:
                    return "風";
                case Element.Earth:
                    return "土";
                case Element.All:
                    return "全";
                default:
                    throw new System.ComponentModel.InvalidEnumArgumentException();
            }
        }

        /// <summary>
        /// 属性(a, b) が アシストか?
        /// </summary>
        /// <remarks>
        /// 火 &lt; 土 &lt; 風 &lt; 水 &lt; 火
        /// </remarks>
        /// <returns><c>true</c> 属性A & Bが属性関係にある場合</returns>
        /// <param name="a">属性A</param>
        /// <param name="b">属性B</param>
        public static bool IsEnhanced(Element a, Element b)
        {
            // Each element is strong against exactly one other; All and any other value are never
            // enhanced.
            switch (a)
            {
                case Element.Fire:
                    return (b == Element.Earth);
                case Element.Earth:
                    return (b == Element.Air);
                case Element.Air:
                    return (b == Element.Water);
                case Element.Water:
                    return (b == Element.Fire);
                default:
                    return false;
            }
        }

        /// <summary>
        /// 属性(a, b) が 減衰か?
        /// </summary>
        /// <remarks>
        /// 火 &lt; 土 &lt; 風 &lt; 水 &lt; 火
        /// </remarks>
        /// <returns><c>true</c> 属性A &lt; Bが属性関係にある場合</returns>
        /// <param name="a">属性A</param>
        /// <param name="b">属性B</param>
        public static bool IsWeaken(Element a, Element b)
        {
            // The inverse of IsEnhanced: IsWeaken(a, b) holds exactly when IsEnhanced(b, a) does.
            switch (a)
            {
                case Element.Fire:
                    return b == Element.Water;
                case Element.Earth:
                    return b == Element.Fire;
                case Element.Air:
                    return b == Element.Earth;
                case Element.Water:
                    return b == Element.Air;
                default:
                    return false;
            }
        }
    }
}
