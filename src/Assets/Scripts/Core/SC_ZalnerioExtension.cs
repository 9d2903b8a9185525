using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Core
{
    /// <summary>
    /// Small helpers shared by the scripts: a linear remap and the direct children of a transform.
    /// </summary>
    public static class SC_ZalnerioExtension
    {
        /// <summary>
        /// Linear remap of p_value from [p_fromMin, p_fromMax] to [p_toMin, p_toMax], not clamped;
        /// e.g. 40 from 0..80 to 0..3 gives 1.5.
        /// </summary>
        public static float Map(float p_value, float p_fromMin, float p_fromMax, float p_toMin, float p_toMax)
        {
            return p_toMin + (p_value - p_fromMin) * (p_toMax - p_toMin) / (p_fromMax - p_fromMin);
        }

        public static List<Transform> GetChildren(this Transform p_transform)
        {
            List<Transform> l_children = new List<Transform>();
            foreach (Transform l_child in p_transform)
            {
                l_children.Add(l_child);
            }
            return l_children;
        }
    }
}
