/*
 * Wraps a material array in a serializable class, so that nested material arrays can be fields.
 */
using UnityEngine;

public class CarCustomization
{
    [System.Serializable]
    public class MaterialArray2D
    {
        public Material[] materialArray;
    }
}
