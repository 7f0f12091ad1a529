/*
 * Declares a serializable table type keyed by Element with GameObject values, along with its
 * serializable key and value pair type.
 */
using Selririx.Moefan.Models;
using UnityEngine;


namespace Selririx.Moefan.Controllers.Battle
{

    [System.Serializable]
    public class CutInEffectTable : TableBase<Element, GameObject, CutInEffectPair>
    {
        
    }

    [System.Serializable]
    public class CutInEffectPair : KeyAndValue<Element, GameObject>
    {
        public CutInEffectPair(Element key, GameObject value) : base(key, value) { }
    }
}
